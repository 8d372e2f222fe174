/*
 * Describes one node of a navigation tree: display and header text, extra attributes, route data
 * for its link, a selection flag, and child nodes.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Mvc.Navigation
{
	public class NavigationItem
	{
		private ICollection<NavigationItem> _children;

		public bool IsSelected { get; set; }
		public string Text { get; set; }
		public string HeaderText { get; set; }
		public KeyValuePair<string, string>[] Attributes { get; set; }
		public RouteValueDictionary RouteValues { get; set; }
		public string RouteName { get; set; }

		public ICollection<NavigationItem> Children
		{
			// Created on first read, so Children is never null and callers can add to it directly.
			get { return _children ?? (_children = new List<NavigationItem>()); }
		}
	}
}
