using System;
using System.Web.Http;
using Autofac.Integration.WebApi;
using Autofac.Integration.WebApi.Owin;
using Dravafen.Automotive.Frame.OAuth;
using Dravafen.Web.Frame;
using Microsoft.Owin.Security.OAuth;
using Owin;

namespace Dravafen.Automotive.WebClient
{
	public class OAuthConfig
	{
		public static OAuthBearerAuthenticationOptions OAuthBearerOptions { get; private set; }

		public static OAuthAuthorizationServerOptions OAuthOptions { get; private set; }

		public static void Configure(IAppBuilder builder)
		{
			HttpConfiguration config = GlobalConfiguration.Configuration;

			// Configure the application for OAuth based flow
			OAuthBearerOptions = new OAuthBearerAuthenticationOptions();
			OAuthOptions = new OAuthAuthorizationServerOptions
			{
				AllowInsecureHttp = false,
				TokenEndpointPath = new Microsoft.Owin.PathString("/api/token"),
				AccessTokenExpireTimeSpan = TimeSpan.FromDays(14),
				Provider = new AppAuthorizationServerProvider()
			};

			// Enable the application to use bearer tokens to authenticate users
			builder.UseOAuthAuthorizationServer(OAuthOptions);
			builder.UseOAuthBearerAuthentication(OAuthBearerOptions);


			//Configure WebApi correctly with CustomAuthorize features
			config.SuppressDefaultHostAuthentication();
			config.Filters.Add(new HostAuthenticationFilter(OAuthOptions.AuthenticationType));

            // Register the Autofac middleware FIRST. This also adds
            // Autofac-injected middleware registered with the container.
            builder.UseAutofacMiddleware(EngineContext.Current.ContainerManager.Container);

            // Make sure the Autofac lifetime scope is passed to Web API.
            builder.UseAutofacWebApi(GlobalConfiguration.Configuration);

			var httpConfig = new HttpConfiguration();

			// and lastly, the Katana Web API middleware
			builder.UseWebApi(httpConfig);

        }
	}
}
