/*
 * Web API authorization that builds on the RolesAttribute check: once that check passes, a named
 * user must also be found and must not be on the user manager's blacklist.
 */
using System.Web;
using Dravafen.Automotive.Frame.Security;
using Dravafen.Web.Frame;
using Dravafen.Web.Http;

namespace Dravafen.Automotive.Frame.Web.Http
{
    public class CustomHttpAuthorizeAttribute:RolesAttribute
    {
        public CustomHttpAuthorizeAttribute(params string[] roles) : base(roles)
        {
        }

        protected override bool IsAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            var result = base.IsAuthorized(actionContext);
            if (result)
            {
                var userManager = EngineContext.Current.Resolve<ApplicationUserManager>();
                var identity = actionContext.RequestContext.Principal.Identity;
                // An identity with no name keeps the base result, and no account lookup is made.
                if (!string.IsNullOrEmpty(identity?.Name))
                {
                    var user = userManager.FindByName(identity.Name, true);
                    result = user.Success && !userManager.IsInBlackList(user.Entity);
                }
            }

            return result;
        }
    }
}
