/*
 * Renders the admin company list page without passing any model.
 */
using System.Web.Mvc;

namespace Dravafen.Automotive.WebClient.Areas.Admin.Controllers
{
	public class CompanyController : Controller
	{
		public ActionResult List()
		{
			return View();
		}
	}
}
