using System;
using System.IO;
using System.Linq;
using System.Web;
using Dravafen.Web.Utility;

namespace Dravafen.Web.Frame
{
    public class WebHelper : IWebHelper
    {
        private static readonly string[] StaticExtensions = { ".css", ".js", ".gif", ".jpg", ".jpeg", ".png", ".ico", ".svg", ".woff", ".woff2", ".ttf", ".eot", ".map", ".html", ".htm", ".txt" };

        /// <summary>
        /// Whether the request asks for a static file, by the extension of its path.
        /// </summary>
        public bool IsStaticResource(HttpRequestBase request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            var extension = Path.GetExtension(request.Path);
            return extension != null && StaticExtensions.Contains(extension.ToLowerInvariant());
        }
    }
}
