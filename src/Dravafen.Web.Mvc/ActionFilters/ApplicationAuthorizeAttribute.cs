/*
 * For AJAX requests that fail authorization, this sends a bare status code and ends the response
 * instead of the forms-login redirect. The base handling is still called afterwards for every
 * request.
 */
using System.Web;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.ActionFilters
{
    public class ApplicationAuthorizeAttribute : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            var httpContext = filterContext.HttpContext;

            HttpRequestBase request = httpContext.Request;
            HttpResponseBase response = httpContext.Response;
            var user = httpContext.User;
            if (request.IsAjaxRequest())
            {
                // User is unauthorized
                if (!user.Identity.IsAuthenticated)
                {
                    response.StatusCode = 401;
                }
                else
                {
                    response.StatusCode = 403;
                }
                // Otherwise forms authentication would turn the 401 into a redirect to the login
                // page.
                response.SuppressFormsAuthenticationRedirect = true;
                response.End();
            }
            base.HandleUnauthorizedRequest(filterContext);
        }

    }
}
