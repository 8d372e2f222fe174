/*
 * Renders the admin SQL manager and partners pages; neither action passes a model.
 */
using System.Web.Mvc;
using Dravafen.Web.Frame.Mvc.Controllers;

namespace Dravafen.Automotive.WebClient.Areas.Admin.Controllers
{
	public class ManagementController : MvcControllerBase
	{
		public ActionResult SqlManager()
		{
			return View();
		}

		public ActionResult Partners()
		{
			return View();
		}

	}
}
