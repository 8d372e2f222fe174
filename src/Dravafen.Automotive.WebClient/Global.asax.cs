/*
 * MVC application class built on MvcApp. For the custom output-cache key "mobile" it varies cached
 * output by the browser, possibly overridden through BrowserHelpers, matching the Mobile display
 * mode that Startup installs.
 */
using System;
using System.Web;
using System.Web.Helpers;
using System.Web.Http;
using Dravafen.Web.Frame;
using Dravafen.Web.Utility;

namespace Dravafen.Automotive.WebClient
{
	public class MvcApplication : MvcApp
    {
		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
		}

		protected void SetWorkingCulture()
		{
			var webHelper = EngineContext.Current.Resolve<IWebHelper>();
			webHelper.IsStaticResource(Request.RequestContext.HttpContext.Request);
		}

		public override string GetVaryByCustomString(System.Web.HttpContext context, string custom)
		{

            if (string.Equals(custom, "mobile", StringComparison.OrdinalIgnoreCase))
            {
                return System.Web.WebPages.BrowserHelpers.GetVaryByCustomStringForOverriddenBrowser(context);
            }

			// Any other custom key is left to the base class.
			return base.GetVaryByCustomString(context,custom);
		}
    }
}
