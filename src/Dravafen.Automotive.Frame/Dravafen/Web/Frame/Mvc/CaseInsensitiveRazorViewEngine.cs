using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Web.Mvc;

namespace Dravafen.Web.Frame.Mvc
{
    /// <summary>
    /// The Razor view engine with view paths matched without regard to case, as on Windows, so
    /// that the lowercase URLs of the application find their views on a case-sensitive file system.
    /// </summary>
    public class CaseInsensitiveRazorViewEngine : RazorViewEngine
    {
        private static readonly ConcurrentDictionary<string, string> Resolved = new ConcurrentDictionary<string, string>();

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
        {
            return Resolve(virtualPath) != null;
        }

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
        {
            return base.CreateView(controllerContext, Resolve(viewPath) ?? viewPath, string.IsNullOrEmpty(masterPath) ? masterPath : Resolve(masterPath) ?? masterPath);
        }

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath)
        {
            return base.CreatePartialView(controllerContext, Resolve(partialPath) ?? partialPath);
        }

        /// <summary>
        /// The application-relative path as the file system spells it, or null when no file matches.
        /// </summary>
        private static string Resolve(string virtualPath)
        {
            return Resolved.GetOrAdd(virtualPath, path =>
            {
                var physical = HostingEnvironment.MapPath("~/");
                var real = "~";
                foreach (var segment in path.TrimStart('~', '/').Split('/'))
                {
                    var match = Directory.Exists(physical)
                        ? Directory.GetFileSystemEntries(physical).Select(Path.GetFileName)
                            .FirstOrDefault(n => string.Equals(n, segment, System.StringComparison.OrdinalIgnoreCase))
                        : null;
                    if (match == null)
                    {
                        return null;
                    }
                    physical = Path.Combine(physical, match);
                    real += "/" + match;
                }
                return File.Exists(physical) ? real : null;
            });
        }
    }
}
