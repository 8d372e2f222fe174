/*
 * A route redirect that, when built without arguments, targets the accessdenied action of the
 * account controller. The other constructors pass route data straight to RedirectToRouteResult.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Mvc.ActionResults
{
    public class UnathorizedActionResult : RedirectToRouteResult
    {
        public const string ActionName = "accessdenied";
        public const string ControllerName = "account";

        public UnathorizedActionResult (RouteValueDictionary routeValues)
            : base(routeValues)
        { }
        public UnathorizedActionResult(string routeName, RouteValueDictionary routeValues)
            : base(routeName, routeValues)
        { }
        public UnathorizedActionResult(string routeName, RouteValueDictionary routeValues, bool permanent)
            : base(routeName, routeValues, permanent)
        { }

        /// <summary>
        /// No area or route name is given, so the first route matching these two values is used.
        /// </summary>
        public UnathorizedActionResult()
            : base(new RouteValueDictionary{{ "action", ActionName}, {"controller", ControllerName}})
        { }
    }
}
