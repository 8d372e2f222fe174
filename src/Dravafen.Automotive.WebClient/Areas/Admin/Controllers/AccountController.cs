/*
 * Serves the admin area's profile, users and roles pages; each action only returns its view, and
 * Profile does not use its optional id.
 */
using System.Web.Mvc;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Common;
using Dravafen.Common.Collections;
using Dravafen.Web.Frame.Mvc.Controllers;

namespace Dravafen.Automotive.WebClient.Areas.Admin.Controllers
{
    public class AccountController : MvcControllerBase
    {
        public AccountController()
    	{}

		public ActionResult Profile(long? id = null)
		{
			return View();
		}

		public ActionResult Users()
		{
			return View();
		}

		public ActionResult Roles()
		{
			return View();
		}
	}
}
