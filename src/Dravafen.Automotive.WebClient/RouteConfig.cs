/*
 * Maps lowercase MVC routes limited to the WebClient controllers namespace: a fixed
 * order/services/{service} URL to the Order controller's Services action, then the conventional
 * controller/action/id route with Home and Index as defaults.
 */
using System.Web.Mvc;
using System.Web.Routing;
using Dravafen.Web.Mvc.Routing.Extensions;

namespace Dravafen.Automotive.WebClient
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            var namespaces = new[]
                                 {
                                     "Dravafen.Automotive.WebClient.Controllers"
                                 };

            // Registered before Default because routes match in the order they are added;
            // otherwise Default would take order/services/x as controller Order, action Services,
            // id x.
            routes.MapRouteLowercase("Services", "order/services/{service}",
                new { controller = "Order", action = "Services" }, namespaces);

            routes.MapRouteLowercase(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }, namespaces);
            
            routes.LowercaseUrls = true;
        }
    }
}
