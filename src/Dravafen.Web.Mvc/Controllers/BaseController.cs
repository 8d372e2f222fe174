/*
 * Base for controllers. It adds a redirect that sets the area route value, so actions in another
 * MVC area can be reached.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Mvc.Controllers
{
    public abstract class BaseController : Controller
    {
        #region redirect methods
        protected virtual ActionResult RedirectInsideArea(string action, string controller, string area)
        {
            return RedirectToAction(action, controller, new RouteValueDictionary(new {area = area}));
        }

        #endregion
    }
}
