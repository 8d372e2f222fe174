using System;
using System.Web;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.ActionResults
{
    public class NotFoundViewResult : HttpNotFoundResult
    {
        public NotFoundViewResult()
        {
            ViewName = "NotFound";
            ViewData = new ViewDataDictionary();
        }
        public string ViewName { get; set; }
        public ViewDataDictionary ViewData { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;
            HttpRequestBase request = context.HttpContext.Request;
            ViewData["RequestedUrl"] = GetRequestedUrl(request);
            ViewData["ReferrerUrl"] = GetReferrerUrl(request, request.Url.OriginalString);

            response.StatusCode = 404;

            // Don't let IIS intercept our response
            response.TrySkipIisCustomErrors = true;

            var result = new ViewResult
            {
                ViewName = ViewName,
                ViewData = ViewData
            };

            response.Clear();
            result.ExecuteResult(context);
        }

        private static string GetRequestedUrl(HttpRequestBase request)
        {
            // If the current request is NOT for the not found path, 
            // then the request wasn't transferred ("true not found" e.g. top-level 404).
            if (request.AppRelativeCurrentExecutionFilePath != "~/notfound")
            {
                // Just use the URL as it appears
                return request.Url.OriginalString;
            }

            // Extract original URL from the current request's query string.
            return ExtractOriginalUrlFromExecuteUrlModeErrorRequest(request.Url);
        }

        private static string GetReferrerUrl(HttpRequestBase request, string url)
        {
            // Supress unnecesary Referrer link for "true not found" e.g. top-level 404 
            if (request.UrlReferrer != null && request.UrlReferrer.OriginalString != url)
                return request.UrlReferrer.OriginalString;

            return null;
        }

        private static string ExtractOriginalUrlFromExecuteUrlModeErrorRequest(Uri url)
        {
            int fromIndex = url.Query.IndexOf(';');
            if (0 <= fromIndex && fromIndex < url.Query.Length - 1)
                return url.Query.Substring(fromIndex + 1);

            return url.ToString();
        }
    }
}
