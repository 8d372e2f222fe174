/*
 * Extensions that move errors into MVC or Web API model state, read them back as strings, turn
 * them into text or HTML, and build select lists from enums and sequences. The error readers
 * flatten the errors of every model-state entry, and the HTML writers encode each one before
 * wrapping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.Routing;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;
using Dravafen.Web.Utility;

namespace Dravafen.Web.Mvc.Extensions
{
	public static class CommonExtensions
	{
		/// <summary>
		/// The message fills the {0} slot of the format, so "Name" with "{0} is required" adds
		/// "Name is required".
		/// </summary>
		public static void AddModelError(this ModelStateDictionary state, string key, string message, string format)
		{
			state.AddModelError(key, string.Format(format, message));
		}

		/// <summary>
		/// The empty key files each message as a model-level error, not one tied to a property.
		/// </summary>
		public static void AddModelErrors(this ModelStateDictionary state, IEnumerable<EntityError> errors)
		{
			foreach (var error in errors)
			{
				state.AddModelError("", error.Message);
			}
		}

		public static void AddModelErrors(this ModelStateDictionary state, IEnumerable<string> errors)
		{
			foreach (var error in errors)
			{
				state.AddModelError("", error);
			}
		}

		/// <summary>
		/// Flattens the errors of every entry into one list, taken at once with ToList; a valid
		/// state gives an empty sequence.
		/// </summary>
		public static IEnumerable<string> Errors(this ModelStateDictionary modelState)
		{
			if (!modelState.IsValid)
			{
				return modelState.SelectMany(state => state.Value.Errors, (state, error) => error.ErrorMessage).ToList();
			}
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// When an error has no message, the message of its exception is used instead.
		/// </summary>
		public static IEnumerable<string> Errors(this System.Web.Http.ModelBinding.ModelStateDictionary modelState)
		{
			if (!modelState.IsValid)
			{
				return modelState.SelectMany(state => state.Value.Errors, (state, error) => string.IsNullOrEmpty(error.ErrorMessage) ? error.Exception.Message : error.ErrorMessage).ToList();
			}
			return Enumerable.Empty<string>();
		}

		public static string ToFriendlyString(this ICollection<EntityError> errors)
		{
			return errors.Select(x => x.Message).ToJoinedLine();
		}

		/// <summary>
		/// Each error is HTML-encoded and put in its own paragraph, so "a&lt;b" becomes
		/// &lt;p&gt;a&amp;lt;b&lt;/p&gt;; no errors give an empty string.
		/// </summary>
		public static string ToFriendlyString(this ModelStateDictionary modelState)
		{
			var errors = Errors(modelState);

			var builder = new StringBuilder();

			foreach (var error in errors)
			{
				builder.AppendFormat("<p>{0}</p>", HttpUtility.HtmlEncode(error));
			}

			return builder.ToString();
		}

		public static string ErrorsString(this System.Web.Http.ModelBinding.ModelStateDictionary modelState)
		{
			var errors = Errors(modelState);

			var builder = new StringBuilder();

			foreach (var error in errors)
			{
				builder.AppendFormat("<p>{0}</p>", HttpUtility.HtmlEncode(error));
			}

			return builder.ToString();
		}

		public static SelectList ToSelectList<TEnum>(this TEnum enumObj)
		{
			var values = from TEnum e in Enum.GetValues(typeof(TEnum))
						 select new {Id = e, Name = e.ToString()};

			return new SelectList(values, "Id", "Name", enumObj);
		}

		/// <summary>
		/// The items are built lazily. An item is selected only when its string value equals
		/// selectedValue as an object, so an int 5 does not match "5".
		/// </summary>
		public static IEnumerable<SelectListItem> ToSelectListItems<T>(this IEnumerable<T> enumerable, Func<T, string> value, Func<T, string> text, object selectedValue)
		{
			return enumerable.Select(f => new SelectListItem
			                              {
			                              	Value = value(f),
			                              	Text = text(f),
			                              	Selected = value(f).Equals(selectedValue)
			                              });
		}

		public static UrlHelper GetUrlHelper(this IWebHelper webHelper, RequestContext context)
		{
			return new UrlHelper(context);
		}
	}
}
