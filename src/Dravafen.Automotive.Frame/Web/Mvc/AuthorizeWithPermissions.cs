/*
 * MVC authorization filter that needs an authenticated request and every listed permission. When a
 * request is denied, an ordinary request gets an unauthorized result and an AJAX request gets a
 * redirect to the access-denied page. A static helper runs the same permission test on any
 * reflected member that carries the attribute, without checking authentication.
 */
using Dravafen.Automotive.Common.Security;
using Dravafen.Web.Frame;
using Dravafen.Web.Mvc.ActionResults;
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
namespace Dravafen.Automotive.Frame.Web.Mvc
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class AuthorizeWithPermissions : AuthorizeAttribute
    {
        public AuthorizeWithPermissions(params string[] permissions)
        {
            Permissions = permissions;
        }

        public string[] Permissions { get; }

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            if (!httpContext.Request.IsAuthenticated)
            {
                return false;
            }
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            // All stops at the first denied name: with {"A","B"} and only A granted, the result is
            // false. An attribute built with no names lets any authenticated request through.
            return Permissions.All(permissionService.Authorize);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            base.HandleUnauthorizedRequest(filterContext);
            if (filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.Result = new AjaxAwareRedirectResult("~/account/accessdenied");
            }
            else
            {
                filterContext.Result = new UnathorizedActionResult();
            }
        }

        public static bool Authorize(ICustomAttributeProvider provider)
        {
            var permissionService = EngineContext.Current.Resolve<IPermissionService>();
            var authAttribute = provider.GetCustomAttributes(typeof(AuthorizeWithPermissions), false)
                .OfType<AuthorizeWithPermissions>()
                .FirstOrDefault();

            // A member without the attribute counts as authorized, and inherited attributes are
            // not checked.
            return authAttribute == null || authAttribute.Permissions.All(permissionService.Authorize);
        }
    }
}
