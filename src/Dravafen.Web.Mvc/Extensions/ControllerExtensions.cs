/*
 * Helpers for MVC controllers that derive a controller's short name by stripping a trailing
 * "Controller" suffix, compare controllers by that name without regard to case, and build
 * redirects that follow only local URLs. When the URL is not local, the redirect falls back to a
 * caller-supplied delegate or to a default URL.
 */
using System;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.Extensions
{
	public static class ControllerExtensions
	{
		public static string GetShortName(this IController controller)
		{
			return GetShortName(controller.GetType());
		}

		public static string GetShortName(Type controllerType)
		{
			var controllerName = controllerType.Name;
			// The suffix test ignores case: "OrderController" and "Ordercontroller" both become
			// "Order", a type named just "Controller" becomes an empty string, and "OrderService"
			// is returned unchanged.
			return !controllerName.EndsWith("Controller", StringComparison.OrdinalIgnoreCase) ? controllerName : controllerName.Substring(0, controllerName.Length - "Controller".Length);
		}

		public static bool EqualsByName(this IController currentController, IController controller)
		{
			return String.Compare(currentController.GetShortName(), controller.GetShortName(), StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static bool EqualsByName(this IController currentController, string controllerName)
		{
			return String.Compare(currentController.GetShortName(), controllerName, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static ActionResult RedirectLocal(this Controller controller, string redirectUrl, Func<ActionResult> invalidUrlBehavior)
		{
			if (!string.IsNullOrWhiteSpace(redirectUrl) && controller.Url.IsLocalUrl(redirectUrl))
			{
				return new RedirectResult(redirectUrl);
			}

			// With no fallback delegate the result is null, so the caller must handle a null
			// ActionResult.
			return invalidUrlBehavior == null ? null : invalidUrlBehavior();
		}

		public static ActionResult RedirectLocal(this Controller controller, string redirectUrl)
		{
			// The cast selects the string overload, because a bare null would be ambiguous with
			// the delegate overload, so an invalid URL ends at "~/".
			return RedirectLocal(controller, redirectUrl, (string)null);
		}

		public static ActionResult RedirectLocal(this Controller controller, string redirectUrl, string defaultUrl)
		{
			if (!string.IsNullOrWhiteSpace(redirectUrl) && controller.Url.IsLocalUrl(redirectUrl))
			{
				return new RedirectResult(redirectUrl);
			}

			// A null default sends the user to the application root.
			return new RedirectResult(defaultUrl ?? "~/");
		}
	}
}
