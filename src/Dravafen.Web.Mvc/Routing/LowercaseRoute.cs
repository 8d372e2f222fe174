using System.Web.Routing;

namespace Dravafen.Web.Mvc.Routing
{
    /// <summary>
    /// A route whose generated URLs have their path in lower case; the query string is kept as it is.
    /// </summary>
    public class LowercaseRoute : Route
    {
        public LowercaseRoute(string url, IRouteHandler routeHandler) : base(url, routeHandler)
        {
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            var path = base.GetVirtualPath(requestContext, values);
            if (path != null)
            {
                var query = path.VirtualPath.IndexOf('?');
                path.VirtualPath = query < 0
                    ? path.VirtualPath.ToLowerInvariant()
                    : path.VirtualPath.Substring(0, query).ToLowerInvariant() + path.VirtualPath.Substring(query);
            }
            return path;
        }
    }
}
