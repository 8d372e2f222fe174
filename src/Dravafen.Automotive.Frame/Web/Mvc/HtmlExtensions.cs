/*
 * Razor helpers that give views the current action name, a page title based on the host, image
 * URLs and checks on the signed-in user.
 */
using System.Web.Mvc;
using Dravafen.Web.Frame;
using System.Web;
using Dravafen.Web.Http;
using Dravafen.Web.Mvc.ActionResults;

namespace Dravafen.Automotive.Frame.Web.Mvc
{
    public static class HtmlExtensions
    {
        public static string PageClass(this HtmlHelper html)
        {
            // The result is null when the route has no action value, and a value that is not a
            // string throws on the cast.
            string actionName = (string) html.ViewContext.RouteData.Values["action"];
            return actionName;
        }


        public static string Title(this HtmlHelper html)
        {
            return html.ViewContext.RequestContext.HttpContext.Request.GetTitle();
        }

        public static string CarImg(this HtmlHelper html, string name,string dir)
        {
            // UrlHelper.Content returns paths that do not start with ~ unchanged, so this stays an
            // absolute URL on the image host.
            return new UrlHelper(html.ViewContext.RequestContext).Content($"http://images.example/media/images/cars/{dir}/{name}");
        }

        public static string MixImg(this HtmlHelper html, string name)
        {
            return new UrlHelper(html.ViewContext.RequestContext).Content(
                $"~/Content/img/{name}");
        }

        public static bool IsAdmin<T>(this HtmlHelper<T> html)
        {

            var result= html.ViewContext.RequestContext.HttpContext.User.IsInRole("Administrators");
            return result;
        }

        public static bool IsRestricted<T>(this HtmlHelper<T> html)
        {
            // Case-sensitive: true for one fixed account name or for any name containing "user".
            // This is broader than HttpRequestExtensions.IsRestricted, which checks only the fixed
            // name.
            var result =html.ViewContext.RequestContext.HttpContext.User.Identity.Name == "jsample"|| html.ViewContext.RequestContext.HttpContext.User.Identity.Name.Contains("user");
            return result;
        }
    }
}
