/*
 * Maps URLs under admin/ to controllers in the Admin controllers namespace, defaulting to
 * Item/Published with an optional id.
 */
using System.Web.Mvc;

namespace Dravafen.Automotive.WebClient.Areas.Admin
{
    public class AdminAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Admin";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The namespace list keeps same-named controllers elsewhere, such as the Api
            // ManagementController, from matching this route.
            context.MapRoute(
                "Admin_default",
                "admin/{controller}/{action}/{id}",
                new { controller="Item", action = "Published", id = UrlParameter.Optional },
				new[] { "Dravafen.Automotive.WebClient.Areas.Admin.Controllers" }
            );
        }
    }
}
