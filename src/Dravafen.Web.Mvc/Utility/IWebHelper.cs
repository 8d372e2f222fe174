using System.Web;

namespace Dravafen.Web.Utility
{
    /// <summary>
    /// Answers questions about the current web request.
    /// </summary>
    public interface IWebHelper
    {
        bool IsStaticResource(HttpRequestBase request);
    }
}
