/*
 * Writes a SyndicationFeed to the HTTP response as RSS 2.0 XML. It sets the RSS content type
 * first, then serializes through an XmlWriter over the response output.
 */
using System.ServiceModel.Syndication;
using System.Web.Mvc;
using System.Xml;

namespace Dravafen.Web.Mvc.Feeds
{
	public class SyndicationFeedResult : ActionResult
	{
		public SyndicationFeed RssFeed { get; set; }

		public override void ExecuteResult(ControllerContext context)
		{
			var response = context.HttpContext.Response;
			response.ContentType = "application/rss+xml";

			var formatter = new Rss20FeedFormatter(RssFeed);

			// Disposing the writer flushes the buffered XML into the response before the method
			// returns.
			using (var writer = XmlWriter.Create(response.Output))
			{
				formatter.WriteTo(writer);
			}
		}

		public SyndicationFeedResult(SyndicationFeed feed)
		{
			RssFeed = feed;
		}
	}
}
