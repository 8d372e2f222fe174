/*
 * HTML helpers that render navigation links as anchor tags. The public overloads resolve a URL
 * from a controller and action through routing, then pass it to private builders. The builders set
 * the id, href and any extra attributes, and fill the inner HTML with either plain text or a span
 * that puts an emphasized header before the text.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Dravafen.Web.Mvc.Utility;

namespace Dravafen.Web.Mvc.Navigation
{
	public static class NavigationExtensions
	{
		public static MvcHtmlString NavItem(this HtmlHelper helper, string id, string text, string action, string controller,
			System.Func<bool> isActive = null,
			params KeyValuePair<string, string>[] additionals
			)
		{
			// Only the controller and action are given as explicit route values, so the URL comes
			// from whichever registered route first matches them.
			var url = new UrlHelper(helper.ViewContext.RequestContext).RouteUrl(new {controller, action});
			return NavItem(id, url, text, additionals);
		}

		private static MvcHtmlString NavItem(string id, string url, string text, params KeyValuePair<string, string>[] additionals)
		{
			var bookmark = new TagBuilder("a");

			bookmark.Attributes.Add("id", id);
			bookmark.Attributes.Add("href", url);

			if (additionals != null)
			{
				foreach (var pair in additionals)
				{
					// Attributes.Add throws on a duplicate key, so passing "id" or "href" among
					// the extra pairs raises an exception.
					bookmark.Attributes.Add(pair.Key, pair.Value);
				}
			}

			// InnerHtml is not encoded, so markup in the text is rendered as HTML.
			bookmark.InnerHtml = text;

			return new MvcHtmlString(bookmark.ToString());
		}

		public static MvcHtmlString HeaderedNavItem(this HtmlHelper helper, string id, string text, string headerText, string action, string controller,
			System.Func<bool> isActive = null,
			params KeyValuePair<string, string>[] additionals
			)
		{
			var url = new UrlHelper(helper.ViewContext.RequestContext).RouteUrl(new {controller, action});
			return HeaderedNavItem(id, url, text, headerText, additionals);
		}

		private static MvcHtmlString HeaderedNavItem(string id, string url, string text, string headerText, params KeyValuePair<string, string>[] additionals)
		{
			var bookmark = new TagBuilder("a");

			bookmark.Attributes.Add("id", id);
			bookmark.Attributes.Add("href", url);

			if (additionals != null)
			{
				foreach (var pair in additionals)
				{
					bookmark.Attributes.Add(pair.Key, pair.Value);
				}
			}

			// For example, header "News" and text "Latest" give <span><em>News</em>Latest</span>;
			// neither value is encoded.
			var innerHtml = string.Format("<span><em>{0}</em>{1}</span>", headerText, text);

			bookmark.InnerHtml = innerHtml;

			return new MvcHtmlString(bookmark.ToString());
		}
	}
}
