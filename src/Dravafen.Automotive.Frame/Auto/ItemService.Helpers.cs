using System;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common.Search;
using Dravafen.Common.Collections.Linq;

namespace Dravafen.Automotive.Frame.Auto
{
    public partial class ItemService : IItemService
    {
        #region Helpers

        /// <summary>
        /// Gets the manufacturer with the given name; adds it first when there is none.
        /// </summary>
        /// <param name="make">The manufacturer name.</param>
        /// <returns>The manufacturer, or null when no name is given.</returns>
        public Manufacturer AddMakeIfNotExists(string make)
        {
            if (string.IsNullOrWhiteSpace(make))
            {
                return null;
            }

            make = make.Trim();
            var manufacturer = _manufacturerRepository.Get(x => x.Name == make);
            if (manufacturer != null)
            {
                return manufacturer;
            }

            return AddManufacturer(new Manufacturer { Name = make }).Entity;
        }

        /// <summary>
        /// Gets the manufacturer model with the given name; adds it first when there is none,
        /// under the make that the items of this model carry (added too when it is new).
        /// </summary>
        /// <param name="model">The model name.</param>
        /// <returns>The model, or null when no name is given or no item tells its make.</returns>
        public ManufacturerModel AddModelIfNotExists(string model)
        {
            if (string.IsNullOrWhiteSpace(model))
            {
                return null;
            }

            model = model.Trim();
            var manufacturerModel = GetManufacturerModel(model).Entity;
            if (manufacturerModel != null)
            {
                return manufacturerModel;
            }

            var make = _itemRepository.Table
                .Where(x => x.Model == model && x.Make != null && x.Make != "")
                .OrderByDescending(x => x.CreatedOn)
                .Select(x => x.Make)
                .FirstOrDefault();
            var manufacturer = AddMakeIfNotExists(make);
            if (manufacturer == null)
            {
                return null;
            }

            return AddManufacturerModel(new ManufacturerModel { Name = model, ManufacturerId = manufacturer.Id }).Entity;
        }

        #endregion

        #region Statistics utilities

        /// <summary>
        /// The items that a statistics report covers: those of its document type and affiliate.
        /// </summary>
        private IQueryable<Item> GetStatistic(ItemSearchCriteria searchCriteria)
        {
            var docType = searchCriteria.ReportType;
            var affiliate = searchCriteria.Affiliate;

            Expression<Func<Item, bool>> selector = x => x.DocType == docType;
            if (!string.IsNullOrEmpty(affiliate))
            {
                selector = selector.And(x => x.Affiliate.Contains(affiliate));
            }

            return _itemRepository.Table.Where(selector);
        }

        /// <summary>
        /// Applies the report's sort filter: the date range on the date field that it names
        /// (by default the purchase date for purchases and the sold date for sales).
        /// </summary>
        private IQueryable<Item> GetSortFilter(IQueryable<Item> queryable, ItemSearchCriteria searchCriteria)
        {
            if (queryable == null)
            {
                return null;
            }

            var filterBy = searchCriteria.ReportBy;
            if (string.IsNullOrEmpty(filterBy))
            {
                if (searchCriteria.ReportType == DocType.Purchase)
                    filterBy = "PurchaseDate";
                else if (searchCriteria.ReportType == DocType.Sold)
                    filterBy = "SoldDate";
            }

            // Whole days: from the start of the first day to before the start of the day after the last.
            DateTime? from = searchCriteria.ReportFrom.HasValue ? searchCriteria.ReportFrom.Value.Date : (DateTime?)null;
            DateTime? to = searchCriteria.ReportTo.HasValue ? searchCriteria.ReportTo.Value.Date.AddDays(1) : (DateTime?)null;

            if (filterBy == "LotDate")
            {
                if (from.HasValue)
                    queryable = queryable.Where(x => x.LotDate.HasValue && x.LotDate.Value >= from.Value);
                if (to.HasValue)
                    queryable = queryable.Where(x => x.LotDate.HasValue && x.LotDate.Value < to.Value);
            }
            else if (filterBy == "PurchaseDate")
            {
                if (from.HasValue)
                    queryable = queryable.Where(x => x.PurchaseDate >= from.Value);
                if (to.HasValue)
                    queryable = queryable.Where(x => x.PurchaseDate < to.Value);
            }
            else if (filterBy == "SoldDate")
            {
                if (from.HasValue)
                    queryable = queryable.Where(x => x.SoldDate.HasValue && x.SoldDate.Value >= from.Value);
                if (to.HasValue)
                    queryable = queryable.Where(x => x.SoldDate.HasValue && x.SoldDate.Value < to.Value);
            }

            return queryable;
        }

        #endregion
    }
}
