/*
 * Serves the not-found page outside normal MVC dispatch. It wraps the request in a
 * ControllerContext around an empty controller, which ViewResult requires, and runs
 * NotFoundViewResult to render the 404 view.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Web.Mvc.Controllers
{
    public class NotFoundController : IController
    {
        public void Execute(RequestContext requestContext)
        {
            ExecuteNotFound(requestContext);
        }

        public void ExecuteNotFound(RequestContext requestContext)
        {
            var ctrl = new FakeController();
            var controllerContext = new ControllerContext(requestContext, ctrl);
            new NotFoundViewResult().ExecuteResult(controllerContext);
        }

        private class FakeController : Controller
        {
        }
    }
}
