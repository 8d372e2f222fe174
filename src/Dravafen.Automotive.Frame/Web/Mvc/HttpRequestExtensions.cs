/*
 * Request helpers for role checks and for a page title chosen by host name.
 */
using System.Web;

namespace Dravafen.Automotive.Frame.Web.Mvc
{
    public static class HttpRequestExtensions
    {
        public static bool IsAdmin(this HttpRequest request)
        {
            // Sends HttpRequest through its wrapper in RequestContext, so both overloads share one
            // check.
            return IsAdmin(request.RequestContext.HttpContext.Request);
        }

        public static bool IsAdmin(this HttpRequestBase request)
        {
            var user = request.RequestContext.HttpContext.User;
            // A missing user means "not an administrator" and raises no exception.
            return user != null && user.IsInRole("Administrators");
        }

        public static bool IsRestricted(this HttpRequestBase request)
        {
            var user = request.RequestContext.HttpContext.User;
            return user != null && user.Identity.Name == "jsample";
        }

        public static string GetTitle(this HttpRequestBase request)
        {
            string host = request.Url.Host;
            string title = "";
            // The substring checks run in order and the first match wins; a host that matches none
            // gets an empty title.
            if (host.Contains("first-tracking.example"))
            {
                title = "Example Hauling Co";
            }
            else if (host.Contains("second-tracking.example"))
            {
                title = "Sample Freight Co";
            }
            else if (host.Contains("motors-one.example") || host.Contains("motors-two.example"))
            {
                title = "Demo Motors";
            }
            return title;
        }
    }
}
