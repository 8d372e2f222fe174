using System.Web.Mvc;
using Dravafen.Common.Security;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Web.Frame.Mvc.ActionFilters
{
    /// <summary>
    /// Lets only signed-in users that are not black-listed reach an action (unless it allows
    /// anonymous users); a signed-in user who may not is sent to the access-denied page.
    /// </summary>
    public class CustomAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(System.Web.HttpContextBase httpContext)
        {
            if (!base.AuthorizeCore(httpContext))
            {
                return false;
            }
            var userManager = EngineContext.Current.Resolve<IUserManager>();
            var user = userManager.FindByName(httpContext.User.Identity.Name, true);
            return user != null && !userManager.IsInBlackList(user);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            if (filterContext.HttpContext.User.Identity.IsAuthenticated)
            {
                filterContext.Result = new UnathorizedActionResult();
                return;
            }
            base.HandleUnauthorizedRequest(filterContext);
        }
    }
}
