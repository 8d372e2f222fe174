/*
 * Adds CustomHandleErrorAttribute and CustomAuthorizeAttribute as global MVC filters, so both
 * apply to every controller action.
 */
using System.Web.Mvc;
using Dravafen.Web.Frame.Mvc.ActionFilters;
using Dravafen.Web.Mvc.ActionFilters;

namespace Dravafen.Automotive.WebClient
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new CustomHandleErrorAttribute());
            filters.Add(new CustomAuthorizeAttribute());
        }
    }
}
