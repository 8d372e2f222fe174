/*
 * Serves anonymous car pages and JSON item queries for the vehicle site. The page actions return
 * their views with no model. FindItems and GetCarFilterData both pass the request's host name to
 * the injected item service, map each returned Item to a view model using the injected settings,
 * and return the result as JSON. A failed service result is answered with its errors through
 * BadRequest. Any thrown exception is answered through InternalServerError with just its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Automotive.Common.Services.Auto;

using Dravafen.Common.Collections;
using Dravafen.Web.Frame.Mvc.Controllers;

using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.WebClient.Controllers
{
    [AllowAnonymous]
    public class CarController: MvcControllerBase
    {
        private readonly IItemService _itemService;
        private readonly ItemSettings _itemSettings;

        public CarController(IItemService itemService, ItemSettings itemSettings)
        {
            this._itemService = itemService;
            this._itemSettings = itemSettings;
        }

        // GET: Items
        public ActionResult List(string search)
        {
            return View();
        }

        /// <summary>
        /// Has no view of its own; it redirects to List and passes the search term along as a route
        /// value.
        /// </summary>
        public ActionResult Damaged(string search)
        {
            return RedirectToAction("List", new { search = search });
        }

        public ActionResult FindItems(ItemRequestModel requestModel)
        {
            try
            {
                // The request's host name goes to the service with every query, so results depend
                // on which host name the site was reached through.
                string host = Request.Url.Host;
                // Filters and paging come straight from the request model, and the sort order is
                // built from it for Item.
                var results = _itemService.GetItems(host, requestModel.DocType,
                    requestModel.Search,
                    requestModel.Make, requestModel.Model,
                    requestModel.Color,
                    requestModel.MinPrice, requestModel.MaxPrice,
                    requestModel.MinMileage, requestModel.MaxMileage,
                    requestModel.MinYear, requestModel.MaxYear,
                    null, true,
                    requestModel.FilterBy,
                    requestModel.Skip, requestModel.Take,
                    requestModel.CreateOrderer<Item>(), true);

                // A failed result stops here, before any conversion, and its service errors go
                // back through BadRequest.
                if (!results.Success) return BadRequest(results.Errors);

                // Each item is mapped to its view model with the default retrieval options, and
                // the converted page is marked succeeded before serialization.
                var paged = results.Paged.Convert(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Default)).Succeeded();
                
                return JsonContent(paged);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the caller, not the stack trace.
                return InternalServerError(ex.Message);
            }
        }


        public ActionResult GetCarFilterData()
        {
            
            try
            {
                string host = Request.Url.Host;

                // Passes no filter or paging arguments, only the web-lot document type and an
                // ascending sort by Id, and converts the whole returned set.
                var results = _itemService.GetItems(host, DocType.WebLot, 
                    Orderable<Item>.CreateHandler(nameof(Item.Id), SortDirection.Ascending),
                    true)
                    .Set
                    .Convert(x => x.ToModel(_itemSettings, ItemRetrievalOptions.Default))
                    .Succeeded();
                
                return JsonContent(results);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex.Message);
            }
        }

        public ActionResult Details(long id)
        {
            return View();
        }
		
		public ActionResult det()
		{
			return View();
		}

        public ActionResult Filter()
        {
            return View();
        }

        public ActionResult ShoppingCart()
        {
            return View();
        }

        public ActionResult ApplyOnline()
        {
            return View();
        }
    }
}
