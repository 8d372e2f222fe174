using System;
using System.Web;
using System.Web.Helpers;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;
using System.Web.WebPages;
using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Frame.Jobs;
using Dravafen.Automotive.Frame.Logging;
using Dravafen.Automotive.Frame.Security;
using Dravafen.Common.Logging;
using Dravafen.Web.Frame;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Extensions;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataProtection;
using Owin;
using Hangfire;
using Hangfire.Dashboard;
using Newtonsoft.Json;
using System.Web.Hosting;

namespace Dravafen.Automotive.WebClient
{
	public class Startup
	{

		private static bool IsAjaxRequest(IOwinRequest request)
		{
			var query = request.Query;
			if ((query != null) && (query["X-Requested-With"] == "XMLHttpRequest"))
			{
				return true;
			}
			var headers = request.Headers;
			return (headers != null) && (headers["X-Requested-With"] == "XMLHttpRequest");
		}

		public void ConfigureAuth(IAppBuilder app)
		{
			// Configure the db context, user manager and signin manager to use a single instance per request
			app.CreatePerOwinContext(() => EngineContext.Current.Resolve<ApplicationDbContext>());
			app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);

			// Enable the application to use a cookie to store information for the signed in user
			app.UseCookieAuthentication(new CookieAuthenticationOptions
			{
				AuthenticationMode = Microsoft.Owin.Security.AuthenticationMode.Active,
				AuthenticationType = "ApplicationCookie",
				ExpireTimeSpan = TimeSpan.FromHours(1),
				SlidingExpiration = false,
				ReturnUrlParameter = "returnUrl",
				LoginPath = new Microsoft.Owin.PathString("/account/login"),
				Provider = new CookieAuthenticationProvider
				{
					// Enables the application to validate the security stamp when the user logs in.
					// This is a security feature which is used when you change a password or add an external login to your account.
					OnValidateIdentity =
						Microsoft.AspNet.Identity.Owin.SecurityStampValidator.OnValidateIdentity<ApplicationUserManager, ApplicationUser, long>
							(
								TimeSpan.FromHours(1),
								(manager, user) => user.GenerateUserIdentityAsync(manager),
								id => int.Parse(id.GetUserId())
							),
					OnApplyRedirect = ctx =>
					{
						if (!IsAjaxRequest(ctx.Request))
						{
							ctx.Response.Redirect(ctx.RedirectUri);
						}
					}
				},
			});
		}


		internal static IDataProtectionProvider DataProtectionProvider { get; private set; }


		public void Configuration(IAppBuilder app)
		{
			ConfigureLogging();

            DisplayModeProvider.Instance.Modes[0] = new DefaultDisplayMode("Mobile")
            {
                ContextCondition = context =>
                {
                    return BrowserHelpers.GetOverriddenBrowser(context).IsMobileDevice;
                }
            };


            ConfigureAuth(app);

			OAuthConfig.Configure(app);

			System.Web.Http.GlobalConfiguration.Configure(WebApiConfig.Register);

			BundleConfig.RegisterBundles(BundleTable.Bundles);

			RouteConfig.RegisterRoutes(RouteTable.Routes);

			FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);

			AntiForgeryConfig.SuppressIdentityHeuristicChecks = true;

			DataProtectionProvider = app.GetDataProtectionProvider();
			EngineContext.Current.ContainerManager.AddComponentInstance(typeof(IDataProtectionProvider), DataProtectionProvider);

			Hangfire.GlobalConfiguration.Configuration.UseInMemoryStorage().UseActivator(new ContainerJobActivator());
			app.UseHangfireDashboard("/hangfire", new DashboardOptions { Authorization = new[] { new HangfireAuthorizationFilter() } });
			// The middleware above runs before MVC maps its handler: at the default stage (PreHandlerExecute)
			// Mono at times ran MVC's handler after the dashboard had answered (404 for /hangfire).
			app.UseStageMarker(PipelineStage.ResolveCache);
			app.UseHangfireServer();
			QueueJobs();
		}


		private void ConfigureLogging()
		{
			var logPath = HostingEnvironment.MapPath("~/Content/logs/all.txt");
			LoggerConfiguration.WriteTo(logPath);

			LogManager.LogFactory = new DatabaseLogFactory();
		}


		public void QueueJobs()
		{
			// Schedule image copy job
			var job = EngineContext.Current.Resolve<CopyImagesToCloud>();
			RecurringJob.AddOrUpdate(() => job.TrySync(), Cron.Daily());
		}

		public class HangfireAuthorizationFilter : IDashboardAuthorizationFilter
		{
			public bool Authorize(DashboardContext context)
			{
				var ctx = new OwinContext(context.GetOwinEnvironment());
				return ctx.Authentication.User.Identity.IsAuthenticated;
			}
		}
	}
}
