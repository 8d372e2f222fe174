/*
 * Serves the item-related HTTP API actions of the controller, passing each request to _itemService
 * or _mediaService and turning the returned results into HTTP responses. Read actions build an
 * orderer from the request's sort settings, query the service and map entities to view models.
 * Batch save actions walk a posted list and choose add, delete or update for each row from its
 * IsNew, IsDeleted and IsDirty flags. Item add and update actions stamp audit users and times from
 * CurrentUser and DateTime.Now before handing the item and its options, expenses, issues and
 * payments to the service. Most actions catch exceptions and answer with InternalServerError,
 * while validation and service failures become BadRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Data;
using Dravafen.Common.Domain;
using Dravafen.Common.Utility;
using Dravafen.Web.Http;
using Newtonsoft.Json.Linq;

namespace Dravafen.Automotive.WebClient.Areas.Api.Controllers
{
    public partial class ItemController
    {
        /// <summary>
        /// Returns one page of plate trucking records. The request's sort settings become an
        /// orderer, the service applies the search text plus skip and take, and the page is mapped
        /// with Mappings.ToModel. Anonymous callers are allowed.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetPlateTruckings([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.PlateTrucking>();
                // Only Paged is read from the service result and its failure state is not
                // examined, so only an exception reaches the catch below.
                var result = _itemService.GetPlateTruckings(request.Search, orderer, request.Skip, request.Take).Paged;
                return Content(result.Convert(Common.ViewModels.Mappings.ToModel));
            }
            catch (Exception ex)
            {
                // Any exception from the query or the mapping is answered as a 500 built from that
                // exception.
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the distinct plate trucking numbers. The bound request parameter is never read.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetPlateTruckingNos([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var data = _itemService.GetDistinctPlateTruckingNos();
                return Content(data);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Applies a batch of plate trucking edits. New rows that are not deleted are added, new
        /// rows that are deleted are skipped, existing deleted rows are removed by Id, and existing
        /// dirty rows are reloaded, overwritten and updated. Rows with none of these flags are left
        /// alone.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SavePlateTruckings([FromBody]IEnumerable<Common.ViewModels.Auto.PlateTruckingModel> models)
        {
            try
            {
                // Failed binding or a null body gives BadRequest with the ModelState errors. An
                // empty list passes and is echoed back unchanged.
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        // IsNew is tested before IsDeleted, so a row created and then removed on
                        // the client never reaches the service.
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddPlateTrucking(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeletePlateTrucking(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            // The stored entity is loaded and the posted values are copied onto
                            // it, instead of saving the posted model directly. An Id that no
                            // longer exists is skipped without an error.
                            var plateTrucking = _itemService.GetPlateTrucking(model.Id, false);
                            if (plateTrucking != null)
                            {
                                Common.ViewModels.Mappings.ApplyValuesToEntity(model, plateTrucking);
                                _itemService.UpdatePlateTrucking(plateTrucking);
                            }
                        }
                    }
                    // The response echoes the submitted models as succeeded. The return values of
                    // the add, delete and update calls are not inspected, so only an exception
                    // changes the outcome.
                    var result = EntitySetResult<PlateTruckingModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        /// <summary>
        /// Returns the whole manufacturer set, not a page, filtered by the search text and ordered
        /// per the request. Each entity is mapped with its ToModel extension.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetManufacturers([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.Manufacturer>();
                var result = _itemService.GetManufacturers(request.Search, orderer, true).Set;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Uses the same flag-driven batch routine as SavePlateTruckings, here for manufacturers.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveManufacturers([FromBody]IEnumerable<Common.ViewModels.Auto.ManufacturerViewModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddManufacturer(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteManufacturer(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            // Only Name is copied onto the stored manufacturer, so other posted
                            // fields have no effect on an update.
                            var item = _itemService.GetManufacturer(model.Id, false).Entity;
                            if (item != null)
                            {
                                item.Name = model.Name;
                                _itemService.UpdateManufacturer(item);
                            }
                        }
                    }
                    var result = EntitySetResult<ManufacturerViewModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the unpaged set of ManufacturerModel entities matching the search, ordered per
        /// the request.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetModels([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.ManufacturerModel>();
                var result = _itemService.GetManufacturerModels(request.Search, orderer, true).Set;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for manufacturer models. The parameter has no FromBody attribute, but Web API
        /// binds a complex collection parameter from the request body by default.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveModels(IEnumerable<Common.ViewModels.Auto.ManufacturerModelViewModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddManufacturerModel(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteManufacturerModel(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetManufacturerModel(model.Id, false).Entity;
                            if (item != null)
                            {
                                // An update copies both Name and ManufacturerId, so a posted row
                                // can reassign its manufacturer.
                                item.Name = model.Name;
                                item.ManufacturerId = model.ManufacturerId;
                                _itemService.UpdateManufacturerModel(item);
                            }
                        }
                    }

                    var result = EntitySetResult<ManufacturerModelViewModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the unpaged set of title statuses matching the search, ordered per the request.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetTitleStatuses([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.ItemTitleStatus>();
                var result = _itemService.GetItemTitleStatuses(request.Search, orderer, true).Set;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for title statuses, routed by the same IsNew, IsDeleted and IsDirty rules as
        /// the other save actions.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveTitleStatuses(IEnumerable<Common.ViewModels.Auto.ItemTitleStatusModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddItemTitleStatus(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteItemTitleStatus(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetItemTitleStatus(model.Id, false).Entity;
                            if (item != null)
                            {
                                // Name is the only field copied onto the stored title status.
                                item.Name = model.Name;
                                _itemService.UpdateItemTitleStatus(item);
                            }
                        }
                    }
                    var result = EntitySetResult<ItemTitleStatusModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the unpaged set of expense types matching the search, ordered per the request.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetExpenseTypes([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.ExpenseType>();
                var result = _itemService.GetExpenseTypes(request.Search, orderer, true).Set;
                return Content(result.Convert(x=>x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for expense types. New rows are converted with the model's own ToEntity
        /// extension rather than Mappings.ToEntity.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveExpenseTypes(IEnumerable<Common.ViewModels.Auto.ExpenseTypeModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddExpenseType(model.ToEntity());
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteExpenseType(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetExpenseType(model.Id, false).Entity;
                            if (item != null)
                            {
                                // Name is the only field copied onto the stored expense type.
                                item.Name = model.Name;
                                _itemService.UpdateExpenseType(item);
                            }
                        }
                    }
                    var result = EntitySetResult<ExpenseTypeModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the unpaged set of title brands matching the search, ordered per the request.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetTitleBrands([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.TitleBrand>();
                var result = _itemService.GetTitleBrands(request.Search, orderer, true).Set;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for title brands, using the same flag routing as the other save actions.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveTitleBrands([FromBody] IEnumerable<Common.ViewModels.Auto.TitleBrandModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddTitleBrand(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteTitleBrand(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetTitleBrand(model.Id, false).Entity;
                            if (item != null)
                            {
                                // Title brands copy Description on update, not Name as the
                                // neighbouring lookups do.
                                item.Description = model.Description;
                                _itemService.UpdateTitleBrand(item);
                            }
                        }
                    }
                    var result = EntitySetResult<TitleBrandModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        /// <summary>
        /// Returns the unpaged set of warranties matching the search, ordered per the request.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetWarranties([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.Warranty>();
                var result = _itemService.GetWarranties(request.Search, orderer, true).Set;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for warranties, using the same flag routing as the other save actions.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveWarranties([FromBody] IEnumerable<Common.ViewModels.Auto.WarrantyModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddWarranty(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteWarranty(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetWarranty(model.Id, false).Entity;
                            if (item != null)
                            {
                                // Name is the only field copied onto the stored warranty.
                                item.Name = model.Name;
                                _itemService.UpdateWarranty(item);
                            }
                        }
                    }
                    var result = EntitySetResult<WarrantyModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }



        /// <summary>
        /// Returns all item options wrapped by Succeeded. There is no try block here, so an
        /// exception goes to the Web API pipeline instead of becoming the InternalServerError
        /// response the other actions build.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetCarOptions([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            var result = _itemService.GetItemOptions(request.Search, request.CreateOrderer<Common.Domain.Auto.ItemOption>()).Set
                .Convert(x => x.ToModel()).Succeeded();

            if (!result.Success)
                return BadRequest(result.Errors);

            return Content(result);
        }

        /// <summary>
        /// Batch save for item options, routed by IsNew, IsDeleted and IsDirty like the other save
        /// actions.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveCarOptions([FromBody]IEnumerable<ItemOptionModel> options)
        {
            try
            {
                if (ModelState.IsValid && options != null)
                {
                    foreach (var model in options)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                _itemService.AddItemOption(Common.ViewModels.Mappings.ToEntity(model));
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteItemOption(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            // The update is gated on the lookup's Success flag rather than a null
                            // entity check. When it succeeds, both Name and Category are copied.
                            var optionResult = _itemService.GetItemOption(model.Id, false);
                            var item = optionResult.Entity;
                            if (optionResult.Success)
                            {
                                item.Name = model.Name;
                                item.Category = model.Category;
                                _itemService.UpdateItemOption(item);
                            }
                        }
                    }
                    var result = EntitySetResult<ItemOptionModel>.Succeeded(options);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns one page of items for the request's document type, search text, date range and
        /// filter. Sorting happens either in the entity query or on the mapped models, depending on
        /// the sort key.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetList([FromUri]ItemRequestModel model)
        {
            try
            {
                // The request's host name is passed through to GetItems together with the filters.
                var host = Request.RequestUri.Host;
                Action<Orderable<Common.Domain.Auto.Item>> orderer = null;
                // PurchasedAgoDays and OnSaleAgoDays are sorted on the mapped ItemModel, not in
                // the entity query, so for them the entity orderer stays null. For example,
                // OrderBy "OnSaleAgoDays" leaves orderer null here and builds modelOrderer below,
                // so the page is sorted during Convert.
                if (model.OrderBy != "PurchasedAgoDays" && model.OrderBy != "OnSaleAgoDays")
                {
                    orderer = model.CreateOrderer<Common.Domain.Auto.Item>();
                }
                
                // The two display filters are passed as null, and cached is passed as true.
                var items = _itemService.GetItems(host, model.DocType, search: model.Search, from: model.From, to: model.To, displayAtHome: null, displayInCarList: null, filterBy: model.FilterBy, skip: model.Skip, take: model.Take, order: orderer, cached: true);
                if (!items.Success)
                    return BadRequest(items.Errors);

                // For every other sort key modelOrderer stays null, and the page keeps the order
                // produced by the entity query.
                Action<Orderable<ItemModel>> modelOrderer = null;
                if (model.OrderBy == "PurchasedAgoDays" || model.OrderBy == "OnSaleAgoDays")
                {
                    modelOrderer = model.CreateOrderer<ItemModel>();
                }

                // Each item is mapped with _itemSettings. A non-null modelOrderer is applied to
                // the converted models.
                var result = items.Paged.Convert(x => x.ToModel(_itemSettings), modelOrderer);
                return Content(result.Succeeded());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Public search by make, model, color, and price, mileage and year ranges. Unlike GetList,
        /// it always builds the orderer for the entity query and maps items with
        /// ItemRetrievalOptions.Minimal.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult FindItems([FromUri]ItemRequestModel requestModel)
        {
            var host = Request.RequestUri.Host;

            try
            {
                var items = _itemService.GetItems(host, requestModel.DocType, requestModel.Search, requestModel.Make, requestModel.Model, requestModel.Color,
                    requestModel.MinPrice, requestModel.MaxPrice, requestModel.MinMileage, requestModel.MaxMileage, requestModel.MinYear, requestModel.MaxYear, null, true, requestModel.FilterBy,
                    requestModel.Skip, requestModel.Take, requestModel.CreateOrderer<Common.Domain.Auto.Item>(), true);

                // A failed service result is answered with its errors as BadRequest rather than an
                // empty page.
                if (!items.Success)
                    return BadRequest(items.Errors);

                var result = items.Paged.Convert(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Minimal)).Succeeded();
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the advertisement data from the service as it comes.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetAds()
        {
            try
            {
                var images = _itemService.GetAdvertisements();
                return Content(images);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns one item mapped with Detailed options. A service failure returns its errors, and
        /// a null entity returns the text Item not found, both as BadRequest. There is no try block
        /// here.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetItem(long id)
        {
            var item = _itemService.GetItem(id);
            if (!item.Success)
                return BadRequest(item.Errors);

            if (item.Entity == null)
                return BadRequest("Item not found");

            var result = EntityResult<ItemModel>.Succeeded(
                item.Entity.ToModel(_itemSettings, ItemRetrievalOptions.Detailed)
            );
            return Content(result);
        }

        /// <summary>
        /// Returns the best-offer items for the request host, each mapped with Minimal options. The
        /// mapped sequence is wrapped by Succeeded.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetItemsOfBestOffer()
        {
            var host = Request.RequestUri.Host;
            var items = _itemService.GetItemsOfBestOffer(host);
            if (!items.Success)
                return BadRequest(items.Errors);

            var result = items.Set.Select(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Minimal)).Succeeded();
            return Content(result);
        }

        /// <summary>
        /// Asks GetItemsOfLatestOffer for 20 items for the request host and maps each one with
        /// Minimal options.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetItemsLatestOffer()
        {
            var host = Request.RequestUri.Host;
            var items = _itemService.GetItemsOfLatestOffer(host, 20);
            if (!items.Success)
                return BadRequest(items.Errors);

            var result = items.Set.Select(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Minimal)).Succeeded();
            return Content(result);
        }

        /// <summary>
        /// Runs the same query as GetItemsLatestOffer with a count of 30 instead of 20.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetItemsForHomePage()
        {
            var host = Request.RequestUri.Host;
            var items = _itemService.GetItemsOfLatestOffer(host, 30);
            if (!items.Success)
                return BadRequest(items.Errors);

            var result = items.Set.Select(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Minimal)).Succeeded();
            return Content(result);
        }

        /// <summary>
        /// Returns statistics for the same filters GetList uses, read from the request body. There
        /// is no ModelState check, and false is passed as the last argument.
        /// </summary>
        [HttpPost, AllowAnonymous]
        public IHttpActionResult GetStatistics(ItemRequestModel model)
        {
            var host = Request.RequestUri.Host;

            try
            {
                var result = _itemService.GetStatisticData(host, model.DocType, model.Search, model.From, model.To, model.FilterBy, false);
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Sets flags on one item, identified by request.Item.Id, to request.Flags. The service
        /// result is returned on success, and its errors as BadRequest otherwise.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SetFlags([FromBody]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    var result = _itemService.SetFlag(request.Item.Id, request.Flags);
                    if (result.Success)
                        return Content(result);
                    return BadRequest(result.Errors);
                }

                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Sets the sell-ready state of one item. On success the returned entity is mapped with
        /// Images, TitleStatus and Options combined into one flags value and wrapped in a succeeded
        /// result.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SetSellReady([FromBody]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    var result = _itemService.SetSellReady(request.Item.Id, request.IsSellReady);
                    if (result.Success)
                    {
                        var item = result.Entity.ToModel(_itemSettings,
                            ItemRetrievalOptions.Images | ItemRetrievalOptions.TitleStatus |
                            ItemRetrievalOptions.Options);

                        return Content(EntityResult<Model>.Succeeded(item));
                    }
                        
                    return BadRequest(result.Errors);
                }

                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Creates an item from the posted model. Creation audit fields are stamped, Description is
        /// built, and the child collections are attached before AddItem is called.
        /// </summary>
        [HttpPost]
        public IHttpActionResult AddPublished([FromBody]ItemModel itemModel)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    var item = itemModel.ToEntity();
                    // The creator is the current user's Id read as a long. The creation time is
                    // local time from DateTime.Now.
                    item.CreatedBy = CurrentUser.GetIdValue<long>();
                    item.CreatedOn = DateTime.Now;
                    // Any posted Description is replaced. For example, Year 2015, Make Honda and
                    // Model Civic give "2015 Honda Civic".
                    item.Description = $"{item.Year} {item.Make} {item.Model}";

                    // A null child list skips that call, so the entity keeps whatever ToEntity
                    // produced for that collection.
                    if (itemModel.Options != null)
                    {
                        _itemService.ChangeItemOptions(item, itemModel.Options.Select(x => x.ToEntity()));
                    }

                    if (itemModel.ExpenseList != null)
                    {
                        // The Select is lazy, so each expense is stamped as created by the current
                        // user only when the service enumerates the sequence. Every expense gets
                        // creation stamps, including rows flagged as deleted, because no filtering
                        // happens on the add path.
                        _itemService.ChangeItemExpenses(item,
                            itemModel.ExpenseList.Select(x =>
                            {
                                var expense = x.ToEntity();
                                expense.CreatedOn = DateTime.Now;
                                expense.CreatedBy = CurrentUser.GetIdValue<long>();
                                return expense;
                            }));
                    }

                    if (itemModel.Issues != null)
                    {
                        _itemService.ChangeItemIssues(item,
                            itemModel.Issues.Select(x =>
                            {
                                var issue = x.ToEntity();
                                issue.CreatedOn = DateTime.Now;
                                issue.CreatedBy = CurrentUser.GetIdValue<long>();
                                return issue;
                            }));
                    }

                    if (itemModel.Payments != null)
                    {
                        _itemService.UpdateItemPayments(item,
                            itemModel.Payments.Select(x =>
                            {
                                var payment = x.ToEntity();
                                payment.CreatedOn = DateTime.Now;
                                payment.CreatedBy = CurrentUser.GetIdValue<long>();
                                return payment;
                            }));
                    }

                    // AddItem's result is converted to a Detailed ItemModel result. On failure the
                    // errors of the original AddItem result are returned.
                    var result = _itemService.AddItem(item);

                    var addResult = result.ToModelResult(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Detailed));
                    if (addResult.Success)
                        return Content(addResult);
                    return BadRequest(result.Errors);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        /// <summary>
        /// Updates a stored item from the posted model. Audit fields are stamped, Description is
        /// rebuilt, and the surviving child rows are handed to the service before UpdateItem is
        /// called.
        /// </summary>
        [HttpPost]
        public IHttpActionResult UpdatePublished([FromBody]ItemModel itemModel)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // A failed load returns its errors as BadRequest, and nothing is changed.
                    var existingResult = _itemService.GetItem(itemModel.Id, false);
                    if (existingResult.Success)
                    {
                        var existing = existingResult.Entity;

                        // These comparisons must run before ApplyValues, while existing still
                        // holds the stored values. The title status audit fields are written onto
                        // the incoming model, not onto existing.
                        if (itemModel.TitStatus != existing.TitStatus)
                        {
                            itemModel.TitStatusLastEditBy = CurrentUser.GetIdValue<long>();
                            itemModel.TitStatusLastEditOn = DateTime.Now;
                        }

                        if (itemModel.TitleStatusId != existing.TitleStatusId)
                        {
                            itemModel.TitleStatusIdLastEditBy = CurrentUser.GetIdValue<long>();
                            itemModel.TitleStatusIdLastEditOn = DateTime.Now;
                        }

                        // The previous price is kept before ApplyValues runs. For example, a
                        // stored 12000 and a posted 11500 give RetailCostOld 12000 and a change
                        // time of now.
                        if (existing.RetailCost != itemModel.RetailCost)
                        {
                            existing.RetailCostOld = existing.RetailCost;
                            existing.RetailCostChangedOn = DateTime.Now;
                        }

                        itemModel.ApplyValues(existing);
                        existing.LastEditBy = CurrentUser.GetIdValue<long>();
                        existing.LastEditOn = DateTime.Now;

                        // Description is rebuilt after ApplyValues so that it reflects the year,
                        // make and model after the update.
                        existing.Description = $"{existing.Year} {existing.Make} {existing.Model}";

                        if (itemModel.Options != null)
                        {
                            _itemService.ChangeItemOptions(existing, itemModel.Options.Select(x => x.ToEntity()));
                        }

                        // Rows flagged IsDeleted are filtered out, so the service receives only
                        // the surviving expenses. New rows get creation stamps and dirty rows get
                        // edit stamps; a row that is both gets both.
                        if (itemModel.ExpenseList != null)
                        {
                            _itemService.ChangeItemExpenses(existing,
                                itemModel.ExpenseList.Where(x => !x.IsDeleted).Select(x =>
                                {
                                    var expense = x.ToEntity();
                                    if (x.IsNew)
                                    {
                                        expense.CreatedBy = CurrentUser.GetIdValue<long>();
                                        expense.CreatedOn = DateTime.Now;
                                    }
                                        

                                    if (x.IsDirty)
                                    {
                                        expense.LastEditOn = DateTime.Now;
                                        expense.LastEditBy = CurrentUser.GetIdValue<long>();
                                    }

                                    return expense;
                                }));
                        }

                        // Issues are filtered and stamped by the same rules as expenses.
                        if (itemModel.Issues != null)
                        {
                            _itemService.ChangeItemIssues(existing,
                                itemModel.Issues.Where(x => !x.IsDeleted).Select(x =>
                                {
                                    var issue = x.ToEntity();
                                    if (x.IsNew)
                                    {
                                        issue.CreatedBy = CurrentUser.GetIdValue<long>();
                                        issue.CreatedOn = DateTime.Now;
                                    }

                                    if (x.IsDirty)
                                    {
                                        issue.LastEditOn = DateTime.Now;
                                        issue.LastEditBy = CurrentUser.GetIdValue<long>();
                                    }

                                    return issue;
                                }));
                        }

                        // Payments are filtered and stamped by the same rules as expenses, then
                        // passed to UpdateItemPayments.
                        if (itemModel.Payments != null)
                        {
                            _itemService.UpdateItemPayments(existing,
                                itemModel.Payments.Where(x => !x.IsDeleted).Select(x =>
                                {
                                    var payment = x.ToEntity();
                                    if (x.IsNew)
                                    {
                                        payment.CreatedBy = CurrentUser.GetIdValue<long>();
                                        payment.CreatedOn = DateTime.Now;
                                    }

                                    if (x.IsDirty)
                                    {
                                        payment.LastEditOn = DateTime.Now;
                                        payment.LastEditBy = CurrentUser.GetIdValue<long>();
                                    }

                                    return payment;
                                }));
                        }

                        // The mapped update result is returned as content whether or not it
                        // succeeded, unlike AddPublished, which switches to BadRequest on failure.
                        var updateResult = _itemService.UpdateItem(existing);
                        var result = updateResult.ToModelResult(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Detailed));

                        return Content(result);
                    }

                    return BadRequest(existingResult.Errors);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Looks up vehicle data for a VIN through VehicleDecoder. Success is true exactly when a
        /// vehicle came back, so an unknown VIN gives a result with Success false rather than a
        /// BadRequest.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Import([FromUri]string vin)
        {
            try
            {
                var item = VehicleDecoder.GetVehicle(vin);
                var result = new EntityResult<ImportItem>(item, item != null);
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the PaymentMethod enum as a dictionary built by EnumToDictionary.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetPaymentMethods()
        {
            var result = EnumExtensions.EnumToDictionary<Common.Domain.Finance.PaymentMethod>();
            return Content(result);
        }

        /// <summary>
        /// Returns the PaymentType enum as a dictionary built by EnumToDictionary.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetPaymentTypes()
        {
            var result = EnumExtensions.EnumToDictionary<Common.Domain.Finance.PaymentType>();
            return Content(result);
        }

        /// <summary>
        /// Deletes an item, but only for a fixed set of three user names. Any other user gets
        /// BadRequest before the item is even loaded.
        /// </summary>
        [HttpPost]
        public IHttpActionResult Delete(ItemModel itemModel)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    if (CurrentUser.UserName != "jane.doe" && CurrentUser.UserName != "john.roe" && CurrentUser.UserName != "admin")
                    {
                        return BadRequest("Invalid operations for current user");
                    }
                    // The loaded entity is passed straight to DeleteItem. The service's result
                    // then decides between returning content and returning its errors as
                    // BadRequest.
                    var item = _itemService.GetItem(itemModel.Id, false);
                    var result = _itemService.DeleteItem(item.Entity);

                    if (result.Success)
                        return Content(result);
                    return BadRequest(result.Errors);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Reads itemId and picUrl from a loose JSON body through dynamic, then sets the item's
        /// ImageUrl and saves it. Update errors are merged into the load result, and any failure
        /// then answers Item not found.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SetAsMainImage(JObject jsonData)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    dynamic data = jsonData;
                    var itemId = (long) data.itemId;
                    string picUrl = data.picUrl;

                    var itemResult = _itemService.GetItem(itemId, false);
                    var item = itemResult.Entity;
                    if (item == null)
                        return BadRequest("Item not found");

                    item.ImageUrl = picUrl;
                    var itemUpdateResult = _itemService.UpdateItem(item);
                    itemResult.AddErrors(itemUpdateResult.Errors);

                    if (!itemResult.Success)
                        return BadRequest("Item not found");

                    // True is returned only when picUrl is non-empty and every step succeeded. For
                    // example, an empty picUrl is still written to ImageUrl and saved, but the
                    // response is false.
                    if (!string.IsNullOrEmpty(picUrl) && itemResult.Success)
                    {
                        return Content(true);
                    }
                }

                return Content(false);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Either makes one media record the item's main image, or moves that media to another
        /// folder. Both the item and the media changes are checked, and errors from both are
        /// gathered in ModelState.
        /// </summary>
        [HttpPost]
        public IHttpActionResult UpdateMedia(Common.ViewModels.Common.MediaModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // ItemId.Value throws when ItemId is null, and the catch below turns that into
                    // a 500.
                    var itemResult = _itemService.GetItem(model.ItemId.Value, false);
                    if (!itemResult.Success)
                        return BadRequest("Item not found");

                    if (string.IsNullOrEmpty(model.MediaFolder))
                    {
                        return BadRequest("Invalid media folder");
                    }

                    var media = _mediaService.FindMedia(model.MediaId);
                    var item = itemResult.Entity;

                    // When this media is promoted, the item is updated right away. Otherwise the
                    // media is moved, and ImageUrl is changed first if it pointed at this media.
                    if (model.SetAsMainImage.HasValue && model.SetAsMainImage.Value)
                    {
                        item.ImageUrl = media.MediaPath;
                        var itemUpdateResult = _itemService.UpdateItem(item);
                        if (!itemUpdateResult.Success)
                            ModelState.AddModelErrors(itemUpdateResult.Errors);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(item.ImageUrl) && media.MediaPath == item.ImageUrl)
                        {
                            // The replacement is the oldest other media with size lg in the client
                            // folder. For example, if B is the main image and A is an older lg
                            // client image, moving B sets ImageUrl to A's path. If no such media
                            // exists, ImageUrl stays as it was.
                            var nextMedia = item.MediaList.OrderBy(x=>x.CreatedOn).FirstOrDefault(x => x.MediaSize == "lg" && x.MediaId != media.MediaId && x.MediaFolder == "client");
                            if (nextMedia != null)
                            {
                                item.ImageUrl = nextMedia.MediaPath;
                            }
                        }

                        media.MediaFolder = model.MediaFolder;
                    }

                    // The media record is saved on both paths. Its errors join any item errors, so
                    // a single BadRequest reports all of them.
                    var mediaUpdateResult = _mediaService.UpdateMedia(media);

                    if (!mediaUpdateResult.Success)
                        ModelState.AddModelErrors(mediaUpdateResult.Errors);

                    if (!ModelState.IsValid)
                        return BadRequest(ModelState);

                    // On success the response combines the mapped media and the item's current
                    // ImageUrl into one aggregate result.
                    return Content(AggregateResult<object>.Aggregate(new object[] { media.ToModel(), item.ImageUrl }));
                }

                // Reached only when the posted model fails validation, and the answer is false
                // rather than BadRequest.
                return Content(false);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Writes new display orders for a list of media records, one update per entry. Each entry
        /// is validated and saved on its own.
        /// </summary>
        [HttpPost]
        public IHttpActionResult UpdateMediaOrders([FromBody]List<Common.ViewModels.Common.MediaModel> medias)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    foreach (var model in medias)
                    {
                        // A negative order records an error and skips only that entry, so the
                        // others are still saved. For example, orders 0, -1 and 2 save the first
                        // and third, but the response is BadRequest because of the second.
                        if (model.MediaOrder < 0)
                        {
                            ModelState.AddModelError(nameof(model.MediaOrder), "Invalid media order");
                            continue;
                        }

                        // The stored media record is looked up by MediaId, and only MediaOrder is
                        // changed on it.
                        var media = _mediaService.FindMedia(model.MediaId);
                        media.MediaOrder = model.MediaOrder;

                        var mediaUpdateResult = _mediaService.UpdateMedia(media);

                        if (!mediaUpdateResult.Success)
                            ModelState.AddModelErrors(mediaUpdateResult.Errors);
                    }

                    if (!ModelState.IsValid)
                        return BadRequest(ModelState);

                    return Content(true);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the plate trucking statistics from the service. The posted model is bound but
        /// never read.
        /// </summary>
        [HttpPost, AllowAnonymous]
        public IHttpActionResult GetPlateTruckingStats(ItemRequestModel model)
        {
            try
            {
                var result = _itemService.GetPlateTrackingStats();
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        /// <summary>
        /// Returns one page of title status tracking entries for request.ItemId. A null ItemId
        /// makes Value throw, which becomes a 500.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetTitleStatusTrackings([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var orderer = request.CreateOrderer<Common.Domain.Auto.ItemTitleStatusTrack>();
                var result = _itemService.GetTitleStatusTrackList(request.ItemId.Value, request.Search, orderer, request.Skip, request.Take).Paged;
                return Content(result.Convert(x => x.ToModel()));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }


        /// <summary>
        /// Batch save for title status tracking entries. It uses the usual flag routing, stamps
        /// audit fields, and then recomputes the item's title status.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveTitleStatusTrackings([FromBody]IEnumerable<ItemTitleStatusTrackModel> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                // CreatedBy is set on the posted model before conversion, so the
                                // new entity carries the current user.
                                model.CreatedBy = CurrentUser.GetIdValue<long>();
                                _itemService.AddTitleStatusTrack(model.ToEntity());
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteTitleStatusTrack(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            // Edit stamps are written on the posted model before its values are
                            // applied to the stored entry.
                            model.LastEditOn = DateTime.Now;
                            model.LastEditBy = CurrentUser.GetIdValue<long>();

                            var item = _itemService.GetTitleStatusTrack(model.Id, false);
                            if (item != null)
                            {
                                model.ApplyValuesToEntity(item);
                                _itemService.UpdateTitleStatusTrack(item);
                            }
                        }
                    }

                    // The recomputation uses the ItemId of the first model, so the whole batch is
                    // treated as belonging to one item. An empty batch skips this step.
                    if (models.Any())
                    {
                        var res = _itemService.UpdateItemTitStatus(models.FirstOrDefault().ItemId);
                        if (!res.Success)
                            ModelState.AddModelErrors(res.Errors);
                    }
                        

                    // A failure from the recomputation is returned as BadRequest, even though the
                    // individual rows were already processed.
                    if (!ModelState.IsValid)
                    {
                        return BadRequest(ModelState);
                    }

                    var result = EntitySetResult<ItemTitleStatusTrackModel>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns the cart lines for a token and cart status, ordered per the request. The result
        /// is wrapped in an object with a Models property.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetShoppingCart([FromUri]Common.ViewModels.Common.HttpRequestModel model)
        {
            try
            {
                var shoppingCarts = _itemService.GetCartItems(model.Token, model.CartStatus, model.CreateOrderer<Common.Domain.Auto.ShoppingCart>());

                var result = shoppingCarts.Convert(x => x.ToModel());
                return Content(new { Models = result });
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        /// <summary>
        /// Runs the same query as GetShoppingCart but returns the converted result without the
        /// Models wrapper.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetShoppingCartList([FromUri]Common.ViewModels.Common.HttpRequestModel model)
        {
            try
            {
                var shoppingCarts = _itemService.GetCartItems(model.Token, model.CartStatus, model.CreateOrderer<Common.Domain.Auto.ShoppingCart>());

                var result = shoppingCarts.Convert(x => x.ToModel());
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Saves a cart for the posted token, which is required. Anonymous callers are allowed, so
        /// user stamps are applied only when CurrentUser is present.
        /// </summary>
        [HttpPost, AllowAnonymous]
        public IHttpActionResult SaveCart([FromBody]Common.ViewModels.Common.HttpRequestModel model)
        {
            try
            {
                if (string.IsNullOrEmpty(model.Token))
                {
                    return BadRequest("Token not provided");
                }

                // Every cart line gets the request token plus creation and edit times of now
                // before conversion, whatever values were posted.
                foreach (var cartModel in model.Cart)
                {
                    if (CurrentUser != null)
                    {
                        var curUserId = CurrentUser.GetIdValue<long>();
                        cartModel.CreatedBy = curUserId;
                        cartModel.LastEditBy = curUserId;
                    }

                    cartModel.CreatedOn = DateTime.Now;
                    cartModel.LastEditOn = DateTime.Now;
                    cartModel.Token = model.Token;
                }

                // The service receives the token together with the converted lines.
                var result = _itemService.SaveCart(model.Token, model.Cart.Select(x => x.ToEntity()));
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns inventory part sales matching the search, ordered per the request and limited by
        /// skip and take.
        /// </summary>
        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetInventoryPartSales([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var result = _itemService.GetInventoryPartSales(request.Search, request.CreateOrderer<Common.Domain.Auto.InventoryPartSale>(), request.Skip, request.Take);
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        /// <summary>
        /// Returns statistics for inventory part sales. The search, skip and take values are read
        /// from the request body.
        /// </summary>
        [HttpPost, AllowAnonymous]
        public IHttpActionResult GetInventoryPartSaleStats([FromBody]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                var result = _itemService.GetInventoryPartSalesStatisticData(request.Search, request.Skip, request.Take);
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for inventory part sales. The domain entities are bound from the body
        /// directly, with no view-model mapping.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveInventoryPartSales([FromBody]IEnumerable<Common.Domain.Auto.InventoryPartSale> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                // New rows are stamped on the posted entity itself, which is then
                                // passed to the service.
                                model.CreatedBy = CurrentUser.GetIdValue<long>();
                                model.CreatedOn = DateTime.Now;
                                _itemService.AddInventoryPartSale(model);
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteInventoryPartSale(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetInventoryPartSale(model.Id, false).Entity;
                            if (item != null)
                            {
                                // Edit stamps go onto the stored entity before the posted values
                                // are applied to it.
                                item.LastEditBy = CurrentUser.GetIdValue<long>();
                                item.LastEditOn = DateTime.Now;
                                Common.ViewModels.Mappings.ApplyValuesToEntity(model, item);
                                _itemService.UpdateInventoryPartSale(item);
                            }
                        }
                    }
                    var result = EntitySetResult<Common.Domain.Auto.InventoryPartSale>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpGet, AllowAnonymous]
        public IHttpActionResult GetTitleStatusDue([FromUri]Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                // Returns title status due entries matching the search, ordered per the request
                // and limited by skip and take.
                var result = _itemService.GetTitleStatusDue(request.Search, request.CreateOrderer<Common.Domain.Auto.TitleStatusDue>(), request.Skip, request.Take);
                return Content(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Batch save for title status due entries. It follows the same flag routing and audit
        /// stamping as SaveInventoryPartSales.
        /// </summary>
        [HttpPost]
        public IHttpActionResult SaveTitleStatusDue([FromBody]IEnumerable<Common.Domain.Auto.TitleStatusDue> models)
        {
            try
            {
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                model.CreatedBy = CurrentUser.GetIdValue<long>();
                                model.CreatedOn = DateTime.Now;
                                _itemService.AddTitleStatusDue(model);
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            _itemService.DeleteTitleStatusDue(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            var item = _itemService.GetTitleStatusDue(model.Id, false).Entity;
                            if (item != null)
                            {
                                item.LastEditBy = CurrentUser.GetIdValue<long>();
                                item.LastEditOn = DateTime.Now;
                                // The posted values are applied after the edit stamps are set.
                                Common.ViewModels.Mappings.ApplyValuesToEntity(model, item);
                                _itemService.UpdateTitleStatusDue(item);
                            }
                        }
                    }
                    var result = EntitySetResult<Common.Domain.Auto.TitleStatusDue>.Succeeded(models);
                    return Content(result);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
