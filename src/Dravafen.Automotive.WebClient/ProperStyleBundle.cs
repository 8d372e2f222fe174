using System.Web.Optimization;

namespace Dravafen.Automotive.WebClient
{
    /// <summary>
    /// A style bundle whose files keep working relative URLs (images, fonts) once bundled.
    /// </summary>
    public class ProperStyleBundle : StyleBundle
    {
        public ProperStyleBundle(string virtualPath) : base(virtualPath)
        {
        }

        public override Bundle Include(params string[] virtualPaths)
        {
            foreach (var virtualPath in virtualPaths)
            {
                base.Include(virtualPath, new CssRewriteUrlTransform());
            }
            return this;
        }
    }
}
