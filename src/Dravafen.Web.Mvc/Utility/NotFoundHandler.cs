/*
 * An IHttpHandler that renders the not-found view outside normal MVC routing. It builds route data
 * naming the NotFound controller, wraps the raw HttpContext in a ControllerContext around an empty
 * controller, and executes NotFoundViewResult against that context.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Web.Mvc.Utility
{
	public class NotFoundHandler : IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
			var routeData = new RouteData();
			routeData.Values.Add("controller", "NotFound");

			var controller = new FakeController();
			var controllerContext = new ControllerContext(new HttpContextWrapper(context), routeData, controller);

			var result = new NotFoundViewResult();
			result.ExecuteResult(controllerContext);
		}

		public bool IsReusable
		{
			// Returning false tells ASP.NET not to reuse one handler instance across requests.
			get { return false; }
		}

		private class FakeController : Controller
		{
		}
	}
}
