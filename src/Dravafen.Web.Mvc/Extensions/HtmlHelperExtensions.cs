/*
 * HTML helpers for views: text that is shortened or swapped when empty, submit and button inputs,
 * stylesheet and script tags, partial views that can be localized, a script that starts a
 * paginator, select lists with one added item, the anti-forgery token pair, and a CSS class for
 * the current route. Text from callers is HTML-encoded before it is written, but formats are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Routing;
using Dravafen.Common.Collections;
using Dravafen.Web.Mvc.Utility;

namespace Dravafen.Web.Mvc.Extensions
{
	public static class HtmlHelperExtensions
	{
		/// <summary>
		/// Text longer than length is cut to length minus three characters plus "...", so a
		/// 12-character text with length 10 keeps 7 and ends at 10; length must then be at least 3,
		/// or Substring throws.
		/// </summary>
		public static MvcHtmlString Ellipsis(this HtmlHelper helper, string text, int length)
		{
			return MvcHtmlString.Create(HttpUtility.HtmlEncode((text.Length > length) ? text.Substring(0, length - 3) + "..." : text));
		}

		/// <summary>
		/// A null or empty text is replaced by alternateText and formatted with alternateFormat;
		/// only the text is encoded, so a format may carry markup such as "&lt;b&gt;{0}&lt;/b&gt;".
		/// </summary>
		public static MvcHtmlString OptionalText(this HtmlHelper helper, string text, string format = "{0}", string alternateText = "", string alternateFormat = "{0}")
		{
			var resultText = text;
			var resultFormat = format;

			if (string.IsNullOrEmpty(resultText))
			{
				resultText = alternateText;
				resultFormat = alternateFormat;
			}

			return MvcHtmlString.Create(string.Format(resultFormat, HttpUtility.HtmlEncode(resultText)));
		}

		public static MvcHtmlString Submit(this HtmlHelper helper, string name)
		{
			return Submit(helper, name, name);
		}

		public static MvcHtmlString Submit(this HtmlHelper helper, string name, string caption)
		{
			var value = caption ?? name;
			return Submit(helper, name, value, null);
		}

		/// <summary>
		/// Attributes from htmlAttributes are merged first, and MergeAttribute without replacing
		/// keeps them, so a given type or value wins; id and name are always set to name.
		/// </summary>
		public static MvcHtmlString Submit(this HtmlHelper helper, string name, string caption, object htmlAttributes)
		{
			var value = caption ?? name;

			var attributes = new RouteValueDictionary(htmlAttributes);

			var tag = new TagBuilder("input");

			tag.MergeAttributes(attributes);
			tag.MergeAttribute("type", "submit");
			tag.MergeAttribute("value", value);
			tag.MergeAttribute("id", name, true);
			tag.MergeAttribute("name", name, true);

			return MvcHtmlString.Create(tag.ToString(TagRenderMode.SelfClosing));
		}

		public static MvcHtmlString Button(this HtmlHelper helper, string name)
		{
			return Button(helper, name, name);
		}

		public static MvcHtmlString Button(this HtmlHelper helper, string name, string caption)
		{
			var value = caption ?? name;
			return Button(helper, name, value, null);
		}

		/// <summary>
		/// Same merge order as Submit, with the input typed as a button.
		/// </summary>
		public static MvcHtmlString Button(this HtmlHelper helper, string name, string caption, object htmlAttributes)
		{
			var value = caption ?? name;

			var attributes = new RouteValueDictionary(htmlAttributes);

			var tag = new TagBuilder("input");

			tag.MergeAttributes(attributes);
			tag.MergeAttribute("type", "button");
			tag.MergeAttribute("value", value);
			tag.MergeAttribute("id", name, true);
			tag.MergeAttribute("name", name, true);

			return MvcHtmlString.Create(tag.ToString(TagRenderMode.SelfClosing));
		}

		public static MvcHtmlString Css(string href)
		{
			var tag = TagHelper.BuildCss(href);

			return MvcHtmlString.Create(tag.ToString(TagRenderMode.SelfClosing));
		}

		public static MvcHtmlString JavaScript(string src)
		{
			var script = TagHelper.BuildJavaScript(src);

			return MvcHtmlString.Create(script.ToString(TagRenderMode.SelfClosing));
		}

		/// <summary>
		/// With localizable set, the current UI language goes before the extension through
		/// UrlHelper.GetLocalizedUrl, so "_Menu.cshtml" becomes "_Menu.de.cshtml" under German.
		/// </summary>
		public static MvcHtmlString Partial(this HtmlHelper htmlHelper, string partialViewName, object model, ViewDataDictionary viewData, bool localizable = false)
		{
			var name = partialViewName;

			if (localizable)
			{
				name = GetLocalizedViewName(htmlHelper, name);
			}

			return PartialExtensions.Partial(htmlHelper, name, model, viewData);
		}

		public static MvcHtmlString Partial(this HtmlHelper htmlHelper, string partialViewName, bool localizable = false)
		{
			var name = partialViewName;

			if (localizable)
			{
				name = GetLocalizedViewName(htmlHelper, name);
			}

			// Passes false so the name, already localized, is not localized a second time.
			return htmlHelper.Partial(name, null, htmlHelper.ViewData, false);
		}

		public static string GetLocalizedViewName(HtmlHelper htmlHelper, string partialViewName)
		{
			var url = new UrlHelper(htmlHelper.ViewContext.RequestContext);

			return url.GetLocalizedUrl(partialViewName);
		}

		/// <summary>
		/// The page count rounds up: 45 items at 10 per page give 5 pages.
		/// </summary>
		public static string PaginatorX(this HtmlHelper helper, string name, string routeName, int totalCount, int perPage, int currentPage)
		{
			var countPages = Math.Ceiling((double) totalCount/perPage);

			var url = new UrlHelper(helper.ViewContext.RequestContext);

			// The route URL is built with int.MaxValue as the page and those digits are replaced
			// by {0}, so /news/2147483647 turns into the template /news/{0}.
			var template = url.RouteUrl(routeName, new {page = int.MaxValue}).Replace(int.MaxValue.ToString(), "{0}");

			return "<script type=\"text/javascript\" language=\"javascript\">" +
			       "(function(){delete new Paginator('" + name + "'," + countPages + "," + 14 + "," + currentPage + ",'" + template +
			       "');})();" +
			       "</script>";
		}

		/// <summary>
		/// The new item goes before the items of the list, which is read once into a new list.
		/// </summary>
		public static SelectList PreAppend(this IEnumerable<SelectListItem> list, string dataTextField, string selectedValue, bool selected = false)
		{
			var newList = new List<SelectListItem>
			              {
			              	new SelectListItem
			              	{
			              		Selected = selected,
			              		Text = dataTextField,
			              		Value = selectedValue
			              	}
			              };

			newList.AddRange(list.ToList());

			return new SelectList(newList, "Value", "Text");
		}

		public static SelectList Append(this IEnumerable<SelectListItem> list, string dataTextField, string selectedValue, bool selected = false)
		{
			var newList = list.ToList();

			newList.Add(new SelectListItem
			            {
			            	Selected = selected,
			            	Text = dataTextField,
			            	Value = selectedValue
			            });

			return new SelectList(newList, "Value", "Text");
		}

		public static SelectList Default(this IEnumerable<SelectListItem> list, string dataTextField, string selectedValue)
		{
			// Same as PreAppend, with the new item marked selected.
			return PreAppend(list, dataTextField, selectedValue, true);
		}

		public static string RequestVerificationToken(this HtmlHelper helper)
		{
			string cookieToken, formToken;
			// Passing null as the old cookie token asks for a new pair; the result is the cookie
			// token and the form token joined by a colon.
			AntiForgery.GetTokens(null, out cookieToken, out formToken);
			return cookieToken + ":" + formToken;
		}

		/// <summary>
		/// A null or empty action or controller stands for the current one, and both are compared
		/// with the route values ignoring case, so IsSelected("Index") gives cssClass on Home/Index
		/// and an empty string on Home/About.
		/// </summary>
		public static string IsSelected(this HtmlHelper html, string action = null, string controller = null, string cssClass = "active")
		{
			var currentAction = (string)html.ViewContext.RouteData.Values["action"];
			var currentController = (string)html.ViewContext.RouteData.Values["controller"];

			if (string.IsNullOrEmpty(controller))
				controller = currentController;

			if (string.IsNullOrEmpty(action))
				action = currentAction;

			return String.Compare(controller, currentController, StringComparison.CurrentCultureIgnoreCase) == 0 &&
			       String.Compare(action, currentAction, StringComparison.CurrentCultureIgnoreCase) == 0
			       			? cssClass
			       			: string.Empty;
		}

		/// <summary>
		/// A null array accepts any current value; "active" comes back only when both the
		/// controller and the action pass, compared ignoring case.
		/// </summary>
		public static string IsSelected(this HtmlHelper html, string[] actions = null, string[] controllers = null)
		{
			var comparer = new LambdaComparer<string>((lhs, rhs) => lhs.Equals(rhs, StringComparison.InvariantCultureIgnoreCase));

			var currentAction = (string)html.ViewContext.RouteData.Values["action"];
			var currentController = (string)html.ViewContext.RouteData.Values["controller"];

			if (!(controllers == null || controllers.Contains(currentController, comparer)) || !(actions == null || actions.Contains(currentAction, comparer)))
			{
				return string.Empty;
			}

			return "active";
		}
	}
}
