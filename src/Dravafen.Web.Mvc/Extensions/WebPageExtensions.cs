/*
 * Renders a named layout section when the page defines it and otherwise renders the supplied
 * default markup. This lets layouts give sections fallback content.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace Dravafen.Web.Mvc.Extensions
{
    // ReSharper disable once InconsistentNaming
    public static class WebPageExtensions
    {
        public static HelperResult RenderSection(this WebViewPage thePage, string sectionName, Func<dynamic, HelperResult> funcDefaultContent)
        {
            if (!thePage.IsSectionDefined(sectionName))
                return funcDefaultContent.Invoke(null);
            return thePage.RenderSection(sectionName);
        }
    }
}
