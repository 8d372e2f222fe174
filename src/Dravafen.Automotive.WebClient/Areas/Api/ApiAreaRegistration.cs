/*
 * Registers an MVC area named "Api" whose registration step adds no routes, so the area
 * contributes only its name.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace Dravafen.Automotive.WebClient.Areas.Api
{
    public class ApiAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Api";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
        }

    }
}
