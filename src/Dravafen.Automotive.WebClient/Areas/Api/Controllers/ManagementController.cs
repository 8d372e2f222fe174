/*
 * Web API actions for management tasks: clearing one named static cache, running raw SQL for
 * admins, and listing and batch-saving partners. Each action wraps its work in try/catch and turns
 * any exception into a server error response. RunSql uses the Item repository's context only to
 * reach the database.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Dravafen.Data.Entity;
using Dravafen.Automotive.Common;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Web.Frame;
using Dravafen.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Drawing.Utility;
using Dravafen.Web.Frame.Http;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.WebClient.Areas.Api.Controllers
{
	public class ManagementController : AdvancedApiController
	{
		private readonly IPartnerService _partnerService;
		private readonly IWorkContext _workContext;
		private readonly IRepository<Item> _itemRepository;

		public ManagementController(IPartnerService partnerService, IWorkContext workContext, IRepository<Item> itemRepository)
		{
			_partnerService = partnerService;
			_workContext = workContext;
			_itemRepository = itemRepository;
		}

		[HttpPost]
		public IHttpActionResult ResetCache()
		{
			try
			{
				// Resolves the cache registered under project_cache_static from the engine
				// container and empties only that cache.
				EngineContext.Current.Resolve<Dravafen.Common.Caching.ICacheManager>("project_cache_static").Clear();
				return Content(true);
			}
			catch (Exception e)
			{
				return InternalServerError(e);
			}
		}

		[HttpPost]
		public IHttpActionResult RunSql(JObject jsonData)
		{
			try
			{
				dynamic data = jsonData;
				string sql = data.sql;
				// For a non-admin caller, the thrown exception reaches the catch and comes back as
				// a server error before any SQL is run.
				if (!_workContext.IsAdmin)
				{
					throw new InvalidOperationException("Permission denied!");
				}

				Guard.NotNullOrEmpty(sql, "sql");

				// The statement text runs as given; the response carries the rows as Set and the
				// column names, copied out of the DataTable, as Columns.
				var dataTable = _itemRepository.Context.Database.RunSql(sql);

				dynamic result = new System.Dynamic.ExpandoObject();
				result.Set = dataTable;
				var columns = new DataColumn[dataTable.Columns.Count];
				dataTable.Columns.CopyTo(columns, 0);
				result.Columns = columns.Select(x => x.ColumnName);
				return Content(result);
			}
			catch (Exception e)
			{
				return InternalServerError(e);
			}
		}

		[HttpGet]
		public IHttpActionResult GetPartners([FromUri]HttpRequestModel request)
		{
			try
			{
				// Sort options come from the query string, and each Partner in the result set is
				// mapped to a PartnerModel.
				var orderer = request.CreateOrderer<Partner>();
				var result = _partnerService.GetPartners(orderer, true).Convert(x => x.ToModel());
				return Content(result);
			}
			catch (Exception e)
			{
				return InternalServerError(e);
			}
		}

		[HttpPost]
		public IHttpActionResult SavePartners([FromBody]IEnumerable<PartnerModel> models)
		{
			try
			{
				// Each model is handled by its flags: new and not deleted is added, new and
				// deleted is ignored, existing and deleted is removed, and existing and dirty has
				// Name and Ratio copied onto the stored partner, skipped if that partner is
				// missing.
				if (ModelState.IsValid && models != null)
				{
					foreach (var model in models)
					{
						if (model.IsNew)
						{
							if (!model.IsDeleted)
							{
								_partnerService.AddPartner(model.ToEntity());
							}
						}
						else if (model.IsDeleted)
						{
							_partnerService.DeletePartner(model.Id);
						}
						else if (model.IsDirty)
						{
							var partner = _partnerService.GetPartner(model.Id);
							if (partner != null)
							{
								partner.Name = model.Name;
								partner.Ratio = model.Ratio;
								_partnerService.UpdatePartner(partner);
							}
						}
					}
					// The posted models are returned unchanged as the success payload.
					var result = EntitySetResult<PartnerModel>.Succeeded(models);
					return Content(result);
				}
				else
				{
					return BadRequest(ModelState);
				}
			}
			catch (Exception e)
			{
				return InternalServerError(e);
			}
		}
		
	}
}
