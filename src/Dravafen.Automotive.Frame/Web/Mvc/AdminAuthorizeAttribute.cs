/*
 * MVC filter that admits a request only when the permission service grants the admin panel
 * permission; it does not read the httpContext argument.
 */
using System.Web.Mvc;
using Dravafen.Automotive.Common.Security;
using Dravafen.Automotive.Frame.Security;
using Dravafen.Web.Frame;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Automotive.Frame.Web.Mvc
{
    public class AdminAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(System.Web.HttpContextBase httpContext)
        {
            var permissionService =EngineContext.Current.Resolve<IPermissionService>();
            return permissionService.Authorize(StandardPermissionProvider.AccessAdminPanel);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            base.HandleUnauthorizedRequest(filterContext);
            // This replaces the 401 result that the base call set.
            filterContext.Result = new UnathorizedActionResult();
        }
    }
}
