using System;
using System.Collections.Generic;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Services.Auto
{
    /// <summary>
    /// Represents the item service for managing car items.
    /// </summary>
    public interface IItemService
    {
        /// <summary>
        /// Sets the status flag for item.
        /// <para></para>
        /// See <see cref="ItemFlags"/> for flags.
        /// </summary>
        /// <param name="itemId">The item to set to.</param>
        /// <param name="value">The flag value to set.</param>
        EntityResult<Item> SetFlag(long itemId, ItemFlags value);

        /// <summary>
        /// Change the current sell status of item.
        /// </summary>
        /// <param name="itemId">The item to assign the sell state.</param>
        /// <param name="ready">True to mark ready otherwise false.</param>
        EntityResult<Item> SetSellReady(long itemId, bool ready = true);

        /// <summary>
        /// Adds an item to the repository. The item object will be updated with a generated id.
        /// <para></para>
        /// If the item already exists then an <see cref="System.Data.DataException"/> will be thrown.
        /// </summary>
        /// <param name="item">The item to add.</param>
        EntityResult<Item> AddItem(Item item);

        /// <summary>
        /// Update item.
        /// </summary>
        /// <param name="item">The item to update.</param>
        EntityResult<Item> UpdateItem(Item item);

        /// <summary>
        /// Deletes an item from the repository.
        /// </summary>
        /// <param name="item">The item to delete.</param>
        EntityResult<Item> DeleteItem(Item item);

        /// <summary>
        /// Gets an item by its unique id.
        /// </summary>
        /// <param name="id">The id of the item to search.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntityResult<Item> GetItem(long id, bool cached = false);

        /// <summary>
        /// Gets an item based on the specified name.
        /// </summary>
        /// <param name="name">The name to search.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntityResult<Item> GetItem(string name, bool cached = false);

        /// <summary>
        /// Gets a set of items based on the affiliate name.
        /// </summary>
        /// <param name="affiliate">The affiliate to search.</param>
        /// <param name="docType">The document type to search.</param>
        /// <param name="order">Sort order.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntitySetResult<Item> GetItems(string affiliate, DocType docType, Action<Orderable<Item>> order, bool cached = false);

        /// <summary>
        /// Gets a set of items based on multiple search criteria.
        /// </summary>
        /// <param name="affiliates">Comma separated list of affiliates.</param>
        /// <param name="docType">The document type to search.</param>
        /// <param name="search">The name, make, model, vin or plateno to search.</param>
        /// <param name="from">Start of the date range.</param>
        /// <param name="to">End of the date range.</param>
        /// <param name="displayAtHome">True to filter home items otherwise false.</param>
        /// <param name="displayInCarList">True to filter car list items otherwise false.</param>
        /// <param name="filterBy">Sort filter.</param>
        /// <param name="skip">Skip so many items.</param>
        /// <param name="take">Take so many items.</param>
        /// <param name="order">Sort order.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntityPagedResult<Item> GetItems(string affiliates, DocType docType, string search,
            DateTime? from, DateTime? to, bool? displayAtHome, bool? displayInCarList,
            string filterBy, int skip, int take, Action<Orderable<Item>> order, bool cached = false);

        /// <summary>
        /// Gets a set of items based on multiple search criteria.
        /// </summary>
        /// <param name="affiliates">Comma separated list of affiliates.</param>
        /// <param name="docType">The document type to search.</param>
        /// <param name="search">The vin to search.</param>
        /// <param name="make">The make to search.</param>
        /// <param name="model">The model to search.</param>
        /// <param name="color">The color to search.</param>
        /// <param name="minPrice">Minimum price.</param>
        /// <param name="maxPrice">Maximum price.</param>
        /// <param name="minMileage">Minimum mileage.</param>
        /// <param name="maxMileage">Maximum mileage.</param>
        /// <param name="minYear">Minimum year.</param>
        /// <param name="maxYear">Maximum year.</param>
        /// <param name="displayAtHome">True to filter home items otherwise false.</param>
        /// <param name="displayInCarList">True to filter car list items otherwise false.</param>
        /// <param name="filterBy">Sort filter.</param>
        /// <param name="skip">Skip so many items.</param>
        /// <param name="take">Take so many items.</param>
        /// <param name="order">Sort order.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntityPagedResult<Item> GetItems(string affiliates, DocType docType, string search,
            string make, string model, string color, decimal? minPrice, decimal? maxPrice, decimal? minMileage, decimal? maxMileage, int? minYear, int? maxYear,
            bool? displayAtHome, bool? displayInCarList, string filterBy, int skip, int take, Action<Orderable<Item>> order, bool cached = false);

        /// <summary>
        /// Gets a list of advertisement.
        /// </summary>
        IEnumerable<string> GetAdvertisements();

        /// <summary>
        /// Gets the full aggregated summation by the given filter.
        /// </summary>
        /// <param name="cached">True to bypass cache.</param>
        ItemStatisticData GetStatisticData(string affiliates, DocType docType, string search,
            DateTime? from, DateTime? to, string filterBy, bool cached = false);

        /// <summary>
        /// Gets the best offer for affiliate.
        /// </summary>
        /// <param name="affiliates">Comma separated list of affiliates.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntitySetResult<Item> GetItemsOfBestOffer(string affiliates, bool cached = false);

        /// <summary>
        /// Gets the latest offer for affiliate.
        /// </summary>
        /// <param name="affiliates">Comma separated list of affiliates.</param>
        /// <param name="take">Number items to take.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntitySetResult<Item> GetItemsOfLatestOffer(string affiliates, int take, bool cached = false);

        /// <summary>
        /// Determines whether the specified vin exists.
        /// </summary>
        /// <param name="vin">The vin.</param>
        bool ItemExists(string vin);
        #region =============================================================================================================
        #region Item options
        
        /// <summary>
        /// Adds an item option to the repository. The item option object will be auto updated with a generated ID.
        /// </summary>
        /// <param name="option">The option to add.</param>
        /// <returns>The result with added option.</returns>
        EntityResult<ItemOption> AddItemOption(ItemOption option);

        /// <summary>
        /// Updates the item option from repository.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <returns>The result with updated option.</returns>
        EntityResult<ItemOption> UpdateItemOption(ItemOption option);

        /// <summary>
        /// Deletes the item option with specified ID.
        /// </summary>
        /// <param name="id">The option to delete.</param>
        /// <returns>The result with deleted option.</returns>
        EntityResult<ItemOption> DeleteItemOption(int id);

        /// <summary>
        /// Deletes the specified item option.
        /// </summary>
        /// <param name="option">The option to delete.</param>
        /// <returns>The result with deleted option.</returns>
        EntityResult<ItemOption> DeleteItemOption(ItemOption option);

        /// <summary>
        /// Gets the available item options.
        /// </summary>
        /// <param name="search">The search option.</param>
        /// <param name="order">The sort options.</param>
        /// <param name="cached">True to bypass cache.</param>
        /// <returns>The set containing the available item options.</returns>
        EntitySetResult<ItemOption> GetItemOptions(string search, Action<Orderable<ItemOption>> order, bool cached = false);

        /// <summary>
        /// Gets the item option with specified ID.
        /// </summary>
        /// <param name="id">The option to search.</param>
        /// <param name="cached">True to bypass cache.</param>
        /// <returns>The result containing the available item option.</returns>
        EntityResult<ItemOption> GetItemOption(long id, bool cached = false);

        /// <summary>
        /// Gets the item option for specified name.
        /// </summary>
        /// <param name="name">The option to search.</param>
        /// <param name="cached">True to bypass cache.</param>
        /// <returns>The result containing the matched item option.</returns>
        EntityResult<ItemOption> GetItemOption(string name, bool cached = false);
        #endregion
        #region Item aggregates
        /// <summary>
        /// Changes the item option; new options will be added and not included options will be deleted.
        /// </summary>
        /// <param name="item">The item to modify.</param>
        /// <param name="options">The input options.</param>
        void ChangeItemOptions(Item item, IEnumerable<ItemOption> options);

        /// <summary>
        /// Changes the item expense; new expenses will be added and not included options will be deleted.
        /// </summary>
        /// <param name="item">The item to modify.</param>
        /// <param name="expenses">The input expenses.</param>
        void ChangeItemExpenses(Item item, IEnumerable<ItemExpense> expenses);

        /// <summary>
        /// Changes the item issues; new issues will be added and not included options will be deleted.
        /// </summary>
        /// <param name="item">The item to modify.</param>
        /// <param name="issues">The input issues.</param>
        void ChangeItemIssues(Item item, IEnumerable<ItemIssue> issues);
        void UpdateItemPayments(Item item, IEnumerable<ItemPayment> payments);
        #endregion
        #region Auto settings
        EntitySetResult<Manufacturer> GetManufacturers(string search, Action<Orderable<Manufacturer>> order, bool cached = false);
        EntityResult<Manufacturer> GetManufacturer(long id, bool cached = false);
        EntityResult<Manufacturer> AddManufacturer(Manufacturer manufacturer);
        EntityResult<Manufacturer> UpdateManufacturer(Manufacturer manufacturer);
        EntityResult<Manufacturer> DeleteManufacturer(long id);
        EntityResult<Manufacturer> DeleteManufacturer(Manufacturer manufacturer);

        EntitySetResult<ManufacturerModel> GetManufacturerModels(string search, Action<Orderable<ManufacturerModel>> order, bool cached = false);
        EntityResult<ManufacturerModel> GetManufacturerModel(long id, bool cached = false);
        EntityResult<ManufacturerModel> AddManufacturerModel(ManufacturerModel manufacturerModel);
        EntityResult<ManufacturerModel> UpdateManufacturerModel(ManufacturerModel manufacturerModel);
        EntityResult<ManufacturerModel> DeleteManufacturerModel(long id);
        EntityResult<ManufacturerModel> DeleteManufacturerModel(ManufacturerModel manufacturerModel);

        EntityResult<ItemTitleStatus> AddItemTitleStatus(ItemTitleStatus itemStatus);
        EntityResult<ItemTitleStatus> UpdateItemTitleStatus(ItemTitleStatus itemStatus);
        EntityResult<ItemTitleStatus> DeleteItemTitleStatus(long id);
        EntityResult<ItemTitleStatus> DeleteItemTitleStatus(ItemTitleStatus itemStatus);
        EntityResult<ItemTitleStatus> GetItemTitleStatus(long id, bool cached = false);
        EntitySetResult<ItemTitleStatus> GetItemTitleStatuses(string search, Action<Orderable<ItemTitleStatus>> order, bool cached = false);

        EntityResult<ExpenseType> AddExpenseType(ExpenseType expenseType);
        EntityResult<ExpenseType> UpdateExpenseType(ExpenseType expenseType);
        EntityResult<ExpenseType> DeleteExpenseType(long id);
        EntityResult<ExpenseType> DeleteExpenseType(ExpenseType expenseType);
        EntityResult<ExpenseType> GetExpenseType(long id, bool cached = false);
        EntityResult<ExpenseType> GetExpenseType(string name, bool cached = false);
        EntitySetResult<ExpenseType> GetExpenseTypes(string search, Action<Orderable<ExpenseType>> order, bool cached = false);

        EntityResult<Warranty> AddWarranty(Warranty warranty);
        EntityResult<Warranty> UpdateWarranty(Warranty warranty);
        EntityResult<Warranty> DeleteWarranty(long id);
        EntityResult<Warranty> DeleteWarranty(Warranty warranty);
        EntityResult<Warranty> GetWarranty(long id, bool cached = false);
        EntityResult<Warranty> GetWarranty(string name, bool cached = false);
        EntitySetResult<Warranty> GetWarranties(string search, Action<Orderable<Warranty>> order, bool cached = false);

        EntityResult<TitleBrand> AddTitleBrand(TitleBrand titleBrand);
        EntityResult<TitleBrand> UpdateTitleBrand(TitleBrand titleBrand);
        EntityResult<TitleBrand> DeleteTitleBrand(long id);
        EntityResult<TitleBrand> DeleteTitleBrand(TitleBrand titleBrand);
        EntityResult<TitleBrand> GetTitleBrand(long id, bool cached = false);
        EntitySetResult<TitleBrand> GetTitleBrands(string search, Action<Orderable<TitleBrand>> order, bool cached = false);

        EntityPagedResult<PlateTrucking> GetPlateTruckings(string search,
            Action<Orderable<PlateTrucking>> order, int skip, int take,
            bool cached = false);
        IEnumerable<string> GetDistinctPlateTruckingNos(bool cached = false);
        PlateTrucking GetPlateTrucking(long id, bool cached = false);
        EntityResult<PlateTrucking> AddPlateTrucking(PlateTrucking trucking);
        EntityResult<PlateTrucking> UpdatePlateTrucking(PlateTrucking trucking);
        EntityResult<PlateTrucking> DeletePlateTrucking(long id);
        EntityResult<PlateTrucking> DeletePlateTrucking(PlateTrucking trucking);
        PlateTruckingStats GetPlateTrackingStats(bool cached = false);

        EntityPagedResult<ItemTitleStatusTrack> GetTitleStatusTrackList(long itemId,
            string search, Action<Orderable<ItemTitleStatusTrack>> order, int skip, int take,
            bool cached = false);
        ItemTitleStatusTrack GetTitleStatusTrack(long id, bool cached = false);
        EntityResult<ItemTitleStatusTrack> AddTitleStatusTrack(ItemTitleStatusTrack track);
        EntityResult<ItemTitleStatusTrack> UpdateTitleStatusTrack(ItemTitleStatusTrack track);
        EntityResult<ItemTitleStatusTrack> DeleteTitleStatusTrack(long id);
        EntityResult<ItemTitleStatusTrack> DeleteTitleStatusTrack(ItemTitleStatusTrack track);
        #endregion
        #region Helpers
        Manufacturer AddMakeIfNotExists(string make);
        ManufacturerModel AddModelIfNotExists(string model);
        EntityResult<Item> UpdateItemTitStatus(long itemId);
        #endregion
        #region Cart
        EntityResult<ShoppingCart> AddToCart(IEnumerable<ShoppingCart> carts);
        EntityResult<ShoppingCart> AddToCart(ShoppingCart cart);
        EntityResult<ShoppingCart> DeleteCart(string token);
        EntityResult<ShoppingCart> SaveCart(string token, IEnumerable<ShoppingCart> carts);
        IEnumerable<ShoppingCart> GetCartItems(long userId, CartItemStatus status, Action<Orderable<ShoppingCart>> orderable, bool cached = false);
        IEnumerable<ShoppingCart> GetCartItems(string token, CartItemStatus? status, Action<Orderable<ShoppingCart>> orderable, bool cached = false);
        #endregion
        #region Parts and sales
        EntityResult<InventoryPartSale> AddInventoryPartSale(InventoryPartSale entity);
        EntityResult<InventoryPartSale> UpdateInventoryPartSale(InventoryPartSale entity);
        EntityResult<InventoryPartSale> DeleteInventoryPartSale(long id);
        EntityResult<InventoryPartSale> DeleteInventoryPartSale(InventoryPartSale entity);
        EntityResult<InventoryPartSale> GetInventoryPartSale(long id, bool cached = false);
        EntityPagedResult<InventoryPartSale> GetInventoryPartSales(string search, Action<Orderable<InventoryPartSale>> orderer, int skip, int take, bool cached = false);
        #endregion
        #region Title status due
        EntityPagedResult<TitleStatusDue> GetTitleStatusDue(string search, Action<Orderable<TitleStatusDue>> orderer, int skip, int take, bool cached = false);
        EntityResult<TitleStatusDue> AddTitleStatusDue(TitleStatusDue entity);
        EntityResult<TitleStatusDue> UpdateTitleStatusDue(TitleStatusDue entity);
        EntityResult<TitleStatusDue> DeleteTitleStatusDue(long id);
        EntityResult<TitleStatusDue> DeleteTitleStatusDue(TitleStatusDue entity);
        EntityResult<TitleStatusDue> GetTitleStatusDue(long id, bool cached = false);
        
        #endregion

        InventoryPartSaleStatisticData GetInventoryPartSalesStatisticData(string search, int skip, int take);
        #endregion      
    }
}
