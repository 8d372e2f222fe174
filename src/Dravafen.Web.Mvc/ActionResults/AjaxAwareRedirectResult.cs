/*
 * Redirects as usual, but for AJAX requests it instead sends a script that calls App.Web.Goto with
 * the resolved URL, because the XHR itself would follow a 302.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Mvc.ActionResults
{
    public class AjaxAwareRedirectResult : RedirectResult
    {
        public AjaxAwareRedirectResult(string url) : base(url) { }

        public override void ExecuteResult(ControllerContext context)
        {
            if (context.RequestContext.HttpContext.Request.IsAjaxRequest())
            {
                // Resolves ~/ paths against the application root.
                string redirectUrl = UrlHelper.GenerateContentUrl(Url, context.HttpContext);
                new JavaScriptResult { Script = string.Format("App.Web.Goto('{0}');", HttpUtility.JavaScriptStringEncode(redirectUrl)) }.ExecuteResult(context);
                return;
            }

            base.ExecuteResult(context);
        }
    }

}
