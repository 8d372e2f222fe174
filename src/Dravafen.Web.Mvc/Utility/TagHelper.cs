/*
 * Builds TagBuilder instances for script includes, stylesheet links and simple text elements,
 * leaving rendering to the caller.
 */
using System;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.Utility
{
	public static class TagHelper
	{
		public static TagBuilder BuildJavaScript(string src)
		{
			// An empty string is rejected as well as null, both with ArgumentNullException.
			if (string.IsNullOrEmpty(src))
			{
				throw new ArgumentNullException("src");
			}

			var script = new TagBuilder("script");

			script.MergeAttribute("type", "text/javascript");
			script.MergeAttribute("src", src);

			return script;
		}

		public static TagBuilder BuildCss(string href)
		{
			if (string.IsNullOrEmpty(href))
			{
				// Same rule as the script builder: an empty href throws ArgumentNullException.
				throw new ArgumentNullException("href");
			}

			var link = new TagBuilder("link");

			link.MergeAttribute("href", href);
			link.MergeAttribute("rel", "stylesheet");
			link.MergeAttribute("type", "text/css");

			return link;
		}

		public static TagBuilder BuildTag(string tagName, string innerText)
		{
			// TagBuilder rejects a null or empty tag name.
			var tag = new TagBuilder(tagName);

			// SetInnerText HTML-encodes the text, unlike the raw InnerHtml used by the navigation
			// helpers.
			tag.SetInnerText(innerText);

			return tag;
		}
	}
}
