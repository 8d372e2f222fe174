using System.Globalization;
using System.IO;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.Extensions
{
    public static class UrlHelperExtensions
    {
        /// <summary>
        /// The path of the current UI culture's version of a view: its language's two-letter name
        /// put before the extension (Index.cshtml for English, Index.de.cshtml for German).
        /// </summary>
        public static string GetLocalizedUrl(this UrlHelper url, string path)
        {
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (language == "en" || language == "iv")
            {
                return path;
            }
            var extension = Path.GetExtension(path);
            return path.Substring(0, path.Length - extension.Length) + "." + language + extension;
        }
    }
}
