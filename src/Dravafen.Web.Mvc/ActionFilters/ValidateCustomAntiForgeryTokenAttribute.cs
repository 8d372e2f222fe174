using System;
using System.Web.Helpers;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.ActionFilters
{
    /// <summary>
    /// Checks the anti-forgery token of a post: from the form, or, for an AJAX request, from the
    /// request header __RequestVerificationToken.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ValidateCustomAntiForgeryTokenAttribute : FilterAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            if (request.IsAjaxRequest())
            {
                var cookie = request.Cookies[AntiForgeryConfig.CookieName];
                AntiForgery.Validate(cookie != null ? cookie.Value : null, request.Headers["__RequestVerificationToken"]);
            }
            else
            {
                AntiForgery.Validate();
            }
        }
    }
}
