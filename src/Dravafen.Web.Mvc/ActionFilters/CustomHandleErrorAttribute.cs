/*
 * Turns unhandled action exceptions into a 500 response. AJAX requests get a JSON error object and
 * other requests get the configured error view with a HandleErrorInfo model. It acts only when
 * custom errors are enabled, no earlier filter has handled the exception, the exception maps to
 * status 500 and it matches ExceptionType. Entity validation failures are first flattened into a
 * single message string.
 */
using System;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Web.Mvc.ActionFilters
{
    public class CustomHandleErrorAttribute: HandleErrorAttribute
    {
        public override void OnException(ExceptionContext filterContext)
        {
            if (filterContext.Exception is DbEntityValidationException)
            {
                var deve = filterContext.Exception as DbEntityValidationException;
                // Produces one entry per property error, each tagged with the CLR type name of the
                // entity that failed.
                var errors = deve.EntityValidationErrors
                    .Select(eve => new { eve, entity = eve.Entry.Entity.GetType().Name})
                    .SelectMany(c => c.eve.ValidationErrors, (c, ev) => new { Entity = c.entity, ev.PropertyName, ev.ErrorMessage });
                string messages = string.Join("; ",
                    errors.Select(e =>
                            string.Format("[Entity: {0}, Property: {1}] {2}", e.Entity, e.PropertyName, e.ErrorMessage)));

                var detailedErrorMessage = deve.Message + " The validation errors are: " + messages;
            }

            // Wrapping the exception in an HttpException gives the wrapped exception's own code
            // when it is an HttpException (for example 404) and 500 otherwise. Only true server
            // errors therefore reach the handling below.
            if (filterContext.ExceptionHandled || !filterContext.HttpContext.IsCustomErrorEnabled)
                return;

            // unhandled exceptions
            if (new HttpException(null, filterContext.Exception).GetHttpCode() != 500)
                return;

            // is of the right type for error handling
            if (!ExceptionType.IsInstanceOfType(filterContext.Exception))
                return;

            // is the action an ajax call?
            if (filterContext.HttpContext.Request.IsAjaxRequest())
            {
                // return json content
                filterContext.Result = new JsonResult
                {
                    Data = new HttpError(filterContext.Exception, false),
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            // do normal exception handling (returns html)
            else
            {
                string controllerName = (string)filterContext.RouteData.Values["controller"];
                string actionName = (string)filterContext.RouteData.Values["action"];
                var model = new HandleErrorInfo(filterContext.Exception, controllerName, actionName);
                filterContext.Result = new ViewResult
                {
                    ViewName = View,
                    MasterName = Master,
                    ViewData = new ViewDataDictionary<HandleErrorInfo>(model),
                    TempData = filterContext.Controller.TempData
                };
            }

            // Marking the exception handled keeps it from ASP.NET's own error page. Clearing the
            // response drops any output written before the failure, and the status stays 500 even
            // though the result renders normally.
            filterContext.ExceptionHandled = true;
            filterContext.HttpContext.Response.Clear();
            filterContext.HttpContext.Response.StatusCode = 500;

            // IIS 7.0 handles error itself for Ajax
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
        }
    }
}
