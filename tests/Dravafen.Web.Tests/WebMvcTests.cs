/*
 * Runs the MVC extensions against real HttpContext objects without a web server. Request feeds a
 * verb, headers and a form body to ASP.NET and records the status, headers and bytes sent back.
 * Context adds a session, sets HttpContext.Current and builds a ControllerContext, and Body
 * flushes the response and reads it as text. The tests use these to check the captcha image and
 * filter, lowercase routes, the Ajax-aware redirect, JSON output, model state text, the paginator,
 * the not-found result and the error filter. Some tests change process-wide state:
 * RouteTable.Routes and ViewEngines.Engines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Dravafen.Web.Mvc.ActionFilters;
using Dravafen.Web.Mvc.ActionResults;
using Dravafen.Web.Mvc.Captcha;
using Dravafen.Web.Mvc.Extensions;
using Dravafen.Web.Mvc.Routing.Extensions;
using Xunit;

namespace Dravafen.Tests
{
    public class WebMvcTests
    {
        /// <summary>
        /// A request as the ASP.NET host hands it over: verb, headers and a form body.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string _verb;
            private readonly byte[] _body;
            private readonly Dictionary<string, string> _headers;
            /// <summary>
            /// Output, Status and ResponseHeaders collect what ASP.NET sends, so tests can inspect
            /// the response after a flush.
            /// </summary>
            public readonly MemoryStream Output = new MemoryStream();
            public int Status;
            public readonly Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>();

            /// <summary>
            /// The physical path is the test's base directory, and the form string becomes the
            /// preloaded body.
            /// </summary>
            public Request(string page, string verb = "GET", string form = "", Dictionary<string, string> headers = null)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, page, "", TextWriter.Null)
            {
                _verb = verb;
                _body = Encoding.UTF8.GetBytes(form);
                _headers = headers ?? new Dictionary<string, string>();
                // These entries are always set, overwriting any of the same name passed in, so
                // HttpRequest.Form parses the body; an empty form gives a length of 0.
                _headers["Content-Type"] = "application/x-www-form-urlencoded";
                _headers["Content-Length"] = _body.Length.ToString();
            }

            public override string GetHttpVerbName() { return _verb; }
            public override byte[] GetPreloadedEntityBody() { return _body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            /// <summary>
            /// ASP.NET asks for standard headers by index, and the index is turned back into the
            /// header name to look it up in the dictionary.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                string value;
                return _headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
            }
            public override string GetUnknownRequestHeader(string name)
            {
                string value;
                return _headers.TryGetValue(name, out value) ? value : null;
            }
            /// <summary>
            /// Only headers without a known index are listed, because the known ones are served by
            /// GetKnownRequestHeader; X-Requested-With and Captcha arrive this way.
            /// </summary>
            public override string[][] GetUnknownRequestHeaders()
            {
                var list = new List<string[]>();
                foreach (var header in _headers)
                {
                    if (GetKnownRequestHeaderIndex(header.Key) < 0) list.Add(new[] { header.Key, header.Value });
                }
                return list.ToArray();
            }
            /// <summary>
            /// Only the status code is recorded; the description is dropped.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { ResponseHeaders[GetKnownResponseHeaderName(index)] = value; }
            public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders[name] = value; }
            /// <summary>
            /// Body bytes are appended, so Output holds everything flushed so far.
            /// </summary>
            public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
        }

        /// <summary>
        /// A request from another machine, which gets the site's own error pages.
        /// </summary>
        private class CustomErrorsOn : HttpContextWrapper
        {
            public CustomErrorsOn(HttpContext context) : base(context) { }
            public override bool IsCustomErrorEnabled { get { return true; } }
        }

        /// <summary>
        /// An empty controller that gives each context a Controller with its own ViewData and
        /// ModelState.
        /// </summary>
        private class HomeController : Controller
        {
        }

        // These tests run in their own assembly, whose process looks hosted at "/".
        static WebMvcTests()
        {
            // The AppDomain data makes the runtime see an application rooted at / in the base
            // directory; the tests that resolve ~/account/login to /account/login depend on this.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Attaches an in-process session and sets HttpContext.Current, because the tests read and
        /// write the session through it; each call replaces the current context. The route data
        /// defaults to empty.
        /// </summary>
        private static ControllerContext Context(Request request, RouteData route = null)
        {
            var context = new HttpContext(request);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return new ControllerContext(new CustomErrorsOn(context), route ?? new RouteData(), new HomeController());
        }

        private static string Body(Request request, ControllerContext context)
        {
            // Flushing pushes the buffered output through SendResponseFromMemory into Output, and
            // those bytes are then decoded as UTF-8.
            context.HttpContext.Response.Flush();
            return Encoding.UTF8.GetString(request.Output.ToArray());
        }

        /// <summary>
        /// Runs the captcha filter once and returns whether ModelState stayed valid; with storeCode
        /// the session holds 123456 beforehand. Each call also asserts that the filter removed the
        /// session code, whatever the outcome.
        /// </summary>
        private static bool CaptchaAccepted(Request request, bool storeCode)
        {
            var context = Context(request);
            if (storeCode)
            {
                HttpContext.Current.Session[CaptchaOptions.CaptchaSessionKey] = "123456";
            }
            // The descriptor only needs some real method, so ToString is used under the action
            // name ContactUs.
            var executing = new ActionExecutingContext(context, new ReflectedActionDescriptor(typeof(HomeController).GetMethod("ToString"), "ContactUs",
                new ReflectedControllerDescriptor(typeof(HomeController))), new Dictionary<string, object>());
            new ValidateCaptchaAttribute().OnActionExecuting(executing);
            Assert.Null(HttpContext.Current.Session[CaptchaOptions.CaptchaSessionKey]);
            return executing.Controller.ViewData.ModelState.IsValid;
        }

        [Fact]
        public void CaptchaImageCarriesTheCodeThatTheFormMustSendBack()
        {
            var request = new Request("captcha");
            var context = Context(request);
            // GetCaptcha stores a fresh code in the session before its result runs, so the code
            // can be read first.
            var result = ((Controller)context.Controller).GetCaptcha();
            var code = (string)HttpContext.Current.Session[CaptchaOptions.CaptchaSessionKey];
            Assert.Matches("^[0-9]{6}$", code);
            // Executing the result writes a JPEG into the response body.
            result.ExecuteResult(context);
            context.HttpContext.Response.Flush();
            using (var image = Image.FromStream(new MemoryStream(request.Output.ToArray())))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
            }

            // A matching code passes, while a different code, a missing field or no stored code
            // fails. An Ajax request with an empty form passes when the code comes in a Captcha
            // header.
            Assert.True(CaptchaAccepted(new Request("contactus", "POST", "Captcha=123456"), true));
            Assert.False(CaptchaAccepted(new Request("contactus", "POST", "Captcha=654321"), true));
            Assert.False(CaptchaAccepted(new Request("contactus", "POST", ""), true));
            Assert.False(CaptchaAccepted(new Request("contactus", "POST", "Captcha=123456"), false));
            Assert.True(CaptchaAccepted(new Request("contactus", "POST", "", new Dictionary<string, string> { { "X-Requested-With", "XMLHttpRequest" }, { "Captcha", "123456" } }), true));
        }

        [Fact]
        public void LowercaseRoutesMakeLowercasePathsAndKeepTheQuery()
        {
            // A private RouteCollection keeps these routes out of RouteTable.Routes.
            var routes = new RouteCollection();
            routes.MapRouteLowercase("Default", "{controller}/{action}/{id}", new { id = UrlParameter.Optional });
            var context = Context(new Request("x"));
            var url = new UrlHelper(new RequestContext(context.HttpContext, new RouteData()), routes);
            // Controller and action come out lowercased, while the extra value Sort=Price stays in
            // the query string with its case kept.
            Assert.Equal("/car/details/42?Sort=Price", url.Action("Details", "Car", new { id = 42, Sort = "Price" }));

            // Mapping through the area context should record the area name, the namespaces and a
            // disabled namespace fallback in DataTokens.
            var area = new AreaRegistrationContext("Admin", routes);
            area.Namespaces.Add("Admin.Controllers");
            var route = area.MapRouteLowercase("Admin_default", "admin/{controller}/{action}");
            Assert.Equal("Admin", route.DataTokens["area"]);
            Assert.Equal(new[] { "Admin.Controllers" }, route.DataTokens["Namespaces"]);
            Assert.Equal(false, route.DataTokens["UseNamespaceFallback"]);
            // A null URL pattern is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => routes.MapRouteLowercase("Bad", null));
        }

        [Fact]
        public void RedirectIsAScriptForAjaxAndALocationOtherwise()
        {
            var ajax = new Request("x", "GET", "", new Dictionary<string, string> { { "X-Requested-With", "XMLHttpRequest" } });
            var context = Context(ajax);
            new AjaxAwareRedirectResult("~/account/login").ExecuteResult(context);
            // An Ajax request gets a script that calls App.Web.Goto with the app-relative path
            // resolved.
            Assert.Equal("App.Web.Goto('/account/login');", Body(ajax, context));

            var quoted = new Request("x", "GET", "", new Dictionary<string, string> { { "X-Requested-With", "XMLHttpRequest" } });
            context = Context(quoted);
            new AjaxAwareRedirectResult("~/car/list?make=O'Brien").ExecuteResult(context);
            Assert.Equal("App.Web.Goto('/car/list?make=O\\u0027Brien');", Body(quoted, context));

            var plain = new Request("x");
            context = Context(plain);
            // Without the header, a normal 302 with a Location header is sent; the flush makes the
            // status and headers reach Request.
            new AjaxAwareRedirectResult("~/account/login").ExecuteResult(context);
            context.HttpContext.Response.Flush();
            Assert.Equal(302, plain.Status);
            Assert.Equal("/account/login", plain.ResponseHeaders["Location"]);
        }

        [Fact]
        public void JsonNetResultWritesTheDataAsJson()
        {
            var request = new Request("x");
            var context = Context(request);
            // The output is indented JSON; the expected text uses the platform's newline.
            new JsonNetResult { Data = new { Make = "Volvo", Year = 1999 } }.ExecuteResult(context);
            Assert.Equal("application/json", context.HttpContext.Response.ContentType);
            Assert.Equal("{\r\n  \"Make\": \"Volvo\",\r\n  \"Year\": 1999\r\n}".Replace("\r\n", Environment.NewLine), Body(request, context));
        }

        [Fact]
        public void ValidModelStatesReadAsNoErrors()
        {
            // The extensions for MVC and Web API model state both give an empty string when there
            // are no errors.
            Assert.Equal("", new ModelStateDictionary().ToFriendlyString());
            Assert.Equal("", new System.Web.Http.ModelBinding.ModelStateDictionary().ErrorsString());
        }

        /// <summary>
        /// A minimal view data container, needed only to construct HtmlHelper.
        /// </summary>
        private class Page : IViewDataContainer
        {
            public ViewDataDictionary ViewData { get; set; }
        }

        [Fact]
        public void PaginatorTemplateReplacesOnlyThePageNumber()
        {
            // The route is added to the global RouteTable.Routes and stays there for the rest of
            // the test run.
            RouteTable.Routes.MapRoute("CarsOf2010", "cars/2010/{page}");
            var context = Context(new Request("cars/2010/1"));
            var html = new HtmlHelper(new ViewContext(context, new NamedViews(), new ViewDataDictionary(), new TempDataDictionary(), TextWriter.Null), new Page());
            // The script text ends in the route's URL with {0} standing for the page number; only
            // the page segment is replaced.
            Assert.Contains(",'/cars/2010/{0}');", html.PaginatorX("cars", "CarsOf2010", 30, 10, 1));
        }

        /// <summary>
        /// Finds every view and writes its name and view data.
        /// </summary>
        private class NamedViews : IViewEngine, IView
        {
            /// <summary>
            /// Holds the last requested view name, so Render writes whichever name was asked for
            /// most recently.
            /// </summary>
            private string _name;
            public ViewEngineResult FindPartialView(ControllerContext context, string name, bool useCache) { return FindView(context, name, null, useCache); }
            public ViewEngineResult FindView(ControllerContext context, string name, string master, bool useCache) { _name = name; return new ViewEngineResult(this, this); }
            public void ReleaseView(ControllerContext context, IView view) { }
            public void Render(ViewContext context, TextWriter writer)
            {
                // Writes the name, a colon and the RequestedUrl view data, followed by the
                // exception message when the model is a HandleErrorInfo.
                writer.Write(_name + ":" + context.ViewData["RequestedUrl"] + (context.ViewData.Model as HandleErrorInfo)?.Exception.Message);
            }
        }

        [Fact]
        public void NotFoundRendersTheNotFoundViewWithStatus404()
        {
            // The global engines are replaced so that every view lookup resolves to NamedViews.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new NamedViews());
            var request = new Request("cars/unknown");
            var context = Context(request);
            new NotFoundViewResult().ExecuteResult(context);
            Assert.Equal(404, context.HttpContext.Response.StatusCode);
            // The expected body shows that a view named NotFound was rendered with the request's
            // URL as RequestedUrl and no error model.
            Assert.Equal("NotFound:" + context.HttpContext.Request.Url.OriginalString, Body(request, context));
        }

        [Fact]
        public void ErrorFilterAnswersAjaxWithJsonAndPagesWithTheErrorView()
        {
            // HandleErrorInfo needs controller and action names, so both route values are set.
            var route = new RouteData();
            route.Values["controller"] = "Home";
            route.Values["action"] = "Index";
            var ajax = new ExceptionContext(Context(new Request("x", "GET", "", new Dictionary<string, string> { { "X-Requested-With", "XMLHttpRequest" } }), route), new InvalidOperationException("boom"));
            new CustomHandleErrorAttribute().OnException(ajax);
            Assert.True(ajax.ExceptionHandled);
            // An Ajax request gets a JsonResult whose HttpError holds only a Message key, with
            // status 500.
            Assert.Equal(new[] { "Message" }, ((HttpError)Assert.IsType<JsonResult>(ajax.Result).Data).Keys);
            Assert.Equal(500, ajax.HttpContext.Response.StatusCode);

            var page = new ExceptionContext(Context(new Request("x"), route), new InvalidOperationException("boom"));
            new CustomHandleErrorAttribute().OnException(page);
            // A normal request gets the Error view, whose HandleErrorInfo carries the original
            // exception.
            Assert.Equal("Error", ((ViewResult)page.Result).ViewName);
            Assert.Equal("boom", ((HandleErrorInfo)((ViewResult)page.Result).Model).Exception.Message);

            var handled = new ExceptionContext(Context(new Request("x"), route), new InvalidOperationException("boom")) { ExceptionHandled = true };
            new CustomHandleErrorAttribute().OnException(handled);
            // An exception already marked handled is left alone, so Result stays the empty
            // default.
            Assert.IsType<EmptyResult>(handled.Result);
        }
    }
}
