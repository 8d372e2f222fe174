/*
 * Exposes companies over a web API for paged listing and batch saving. The three GET actions read
 * search, skip, take and ordering from the query string and pass them to the company service's
 * FindCompanies. The customer and supplier actions also pass a filter. Each converts the paged
 * entities to models before returning them. SaveList walks the posted models and sends each one to
 * the service's add, delete or update call according to its flags, then returns the posted
 * collection as a success result. Every action turns any exception into a 500 response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;
using Dravafen.Web.Frame.Http;

namespace Dravafen.Automotive.WebClient.Areas.Api.Controllers
{
    public class CompanyController : AdvancedApiController
    {
        /// <summary>
        /// Set once by the constructor, and the only route through which every action reads or
        /// writes companies.
        /// </summary>
        private readonly ICompanyService _companyService;

        public CompanyController(ICompanyService companyService)
        {
            _companyService = companyService;
        }

        [HttpGet]
        public IHttpActionResult GetList([FromUri] Dravafen.Automotive.Common.ViewModels.Common.HttpRequestModel request)
        {
            try
            {
                // Built for the Company entity type from the request, so the sort applies to
                // entities before they are converted to models.
                var applyOrdering = request.CreateOrderer<Dravafen.Automotive.Common.Domain.Common.Company>();
                // No filter is passed here, so every company matching the search can appear in the
                // page.
                var results = _companyService.FindCompanies(search: request.Search, 
                                                                       skip: request.Skip,
                                                                       take: request.Take, 
                                                                       order: applyOrdering)
                                                        .Paged.Convert(x => x.ToModel());
                return Content(results);
            }
            catch (Exception ex)
            {
                // Any failure from ordering, the query or the conversion ends up here as a 500
                // that carries the exception.
                return InternalServerError(ex);
            }
        }

        [HttpGet]
        public IHttpActionResult GetCustomers([FromUri] HttpRequestModel request)
        {
            try
            {
                var applyOrdering = request.CreateOrderer<Dravafen.Automotive.Common.Domain.Common.Company>();
                // The customer filter runs before paging, so a page holds up to Take customers and
                // the total counts customers only.
                var results = _companyService.FindCompanies(search: request.Search, skip: request.Skip,
                                                                        take: request.Take, order: applyOrdering, where: x => x.IsCustomer).Paged
                                                                                        .Convert(x => x.ToModel());
                return Content(results);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpGet]
        public IHttpActionResult GetSuppliers([FromUri] HttpRequestModel request)
        {
            try
            {
                var applyOrdering = request.CreateOrderer<Dravafen.Automotive.Common.Domain.Common.Company>();
                // As with customers, the supplier filter runs before paging, so the total counts
                // suppliers only.
                var results = _companyService.FindCompanies(search: request.Search, skip: request.Skip,
                                                                        take: request.Take, order: applyOrdering, where: x => x.IsSupplier).Paged
                                                                                        .Convert(x => x.ToModel());
                return Content(results);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpPost]
        public IHttpActionResult SaveList([FromBody] IEnumerable<CompanyModel> models)
        {
            try
            {
                // A null body or invalid model state makes no service calls and falls through to
                // the 400 response below.
                if (ModelState.IsValid && models != null)
                {
                    foreach (var model in models)
                    {
                        // The flags are checked in this order, so a model marked both new and
                        // deleted is discarded, and a deleted model is never updated.
                        if (model.IsNew)
                        {
                            if (!model.IsDeleted)
                            {
                                // The entity is built from the whole model by ToEntity, unlike the
                                // update branch, which copies selected fields.
                                _companyService.AddCompany(model.ToEntity());
                            }
                        }
                        else if (model.IsDeleted)
                        {
                            // Only the Id is used, and the other fields of a deleted model are
                            // ignored.
                            _companyService.DeleteCompany(model.Id);
                        }
                        else if (model.IsDirty)
                        {
                            // The read asks for cached: false. If no company has this Id, the
                            // model is skipped silently but is still returned below as succeeded.
                            var company = _companyService.GetCompany(model.Id, cached: false);
                            if (company != null)
                            {
                                // Only these six fields are copied from the model, and every other
                                // field of the stored company keeps its current value.
                                company.Name = model.Name;
                                company.Description = model.Description;
                                company.OperationAuthority = model.OperationAuthority;
                                company.IsSupplier = model.IsSupplier;
                                company.IsCustomer = model.IsCustomer;
                                company.IsOurCompany = model.IsOurCompany;
                                _companyService.UpdateCompany(company);
                            }
                        }
                    }

                    // Wraps the same models that were posted, including new-and-deleted ones that
                    // were discarded and dirty ones whose company was not found.
                    var results = EntitySetResult<CompanyModel>.Succeeded(models);
                    return Content(results);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                // An exception stops the loop at the model that raised it, and no success result
                // is returned.
                return InternalServerError(ex);
            }
        }
    }
}
