/*
 * Registers routes that use LowercaseRoute with the MVC route handler, in overloads matching
 * MapRoute. Each shorter overload forwards with nulls to the full overload for either a
 * RouteCollection or an AreaRegistrationContext. The area version fills in the area's namespaces
 * when none are given and delegates to the collection version. It then tags the resulting route
 * with the area name and a namespace-fallback flag.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Mvc.Routing.Extensions
{
	public static class RouteCollectionExtension
	{
		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url)
		{
			return MapRouteLowercase(routes, name, url, null, null);
		}

		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url, object defaults)
		{
			return MapRouteLowercase(routes, name, url, defaults, null);
		}

		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url, string[] namespaces)
		{
			return MapRouteLowercase(routes, name, url, null, null, namespaces);
		}

		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url, object defaults, object constraints)
		{
			return MapRouteLowercase(routes, name, url, defaults, constraints, null);
		}

		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url, object defaults, string[] namespaces)
		{
			return MapRouteLowercase(routes, name, url, defaults, null, namespaces);
		}

		public static Route MapRouteLowercase(this RouteCollection routes, string name, string url, object defaults, object constraints, string[] namespaces)
		{
			if (routes == null)
			{
				throw new ArgumentNullException("routes");
			}

			if (url == null)
			{
				throw new ArgumentNullException("url");
			}

			// A RouteValueDictionary built from null is empty, so Defaults and Constraints are
			// never null. DataTokens is created here so that later writes, including those from
			// the area overload, have a dictionary to use.
			var route = new LowercaseRoute(url, new MvcRouteHandler())
			            {
			            	Defaults = new RouteValueDictionary(defaults),
			            	Constraints = new RouteValueDictionary(constraints),
			            	DataTokens = new RouteValueDictionary()
			            };

			// An empty array is treated like null, and no Namespaces token is stored.
			if ((namespaces != null) && (namespaces.Length > 0))
			{
				route.DataTokens["Namespaces"] = namespaces;
			}

			// Adding a name that is already in the collection makes Add throw.
			routes.Add(name, route);

			return route;
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url)
		{
			return MapRouteLowercase(context, name, url, null, null);
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url, object defaults)
		{
			return MapRouteLowercase(context, name, url, defaults, null);
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url, string[] namespaces)
		{
			return MapRouteLowercase(context, name, url, null, null, namespaces);
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url, object defaults, object constraints)
		{
			return MapRouteLowercase(context, name, url, defaults, constraints, null);
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url, object defaults, string[] namespaces)
		{
			return MapRouteLowercase(context, name, url, defaults, null, namespaces);
		}

		public static Route MapRouteLowercase(this AreaRegistrationContext context, string name, string url, object defaults, object constraints, string[] namespaces)
		{
			// Only a null argument falls back to the area's namespaces; an explicit array, even an
			// empty one, is kept.
			if ((namespaces == null) && (context.Namespaces != null))
			{
				namespaces = context.Namespaces.ToArray();
			}

			var route = context.Routes.MapRouteLowercase(name, url, defaults, constraints, namespaces);
			// This is set after mapping, relying on the DataTokens dictionary created by the
			// collection overload.
			route.DataTokens["area"] = context.AreaName;

			// The flag is true when neither the argument nor the area supplied any namespace. For
			// example, an area whose Namespaces collection is empty yields a zero-length array, so
			// the flag is true.
			var useNamespaceFallback = ((namespaces == null) || (namespaces.Length == 0));
			route.DataTokens["UseNamespaceFallback"] = useNamespaceFallback;

			return route;
		}
	}
}
