/*
 * Image and content location constants; as const values they are compiled into each caller, so
 * changing one means rebuilding callers.
 */
namespace Dravafen.Automotive.Common.Configuration
{
    public class DefaultConfig
    {
        public const string CarLocalImageUrl = "~/Content/saved/pic";

        public const string CarImagesUrl = "http://media-host.example/media/images/cars";

        public const string ContentImagesUrl = "~/Content/img";

        public const string FtpMixImagesUrl = "~/Content/img";

        public const string FtpImagesPath = "/images/cars";

    }
}
