using System.Web.Http;

namespace Dravafen.Automotive.WebClient
{
	public static class WebApiConfig
	{
		public static void Register(HttpConfiguration config)
		{
			// Web API configuration and services

			// Web API routes
			config.MapHttpAttributeRoutes();

			config.Routes.MapHttpRoute(
				name: "DefaultApi",
				routeTemplate: "api/{controller}/{action}/{id}",
				defaults: new { id = RouteParameter.Optional }
			);

			config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;

			//authorize all webapi endpoints
			config.Filters.Add(new AuthorizeAttribute());

			config.Formatters.Remove(config.Formatters.XmlFormatter);
		}
	}
}
