using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SD = System.Drawing;

namespace Dravafen.Drawing.Utility
{
    public class ImageHelper
    {
        public static SD.Image ResizeImage(SD.Image imgToResize, int width, int height, InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic)
        {
            return ResizeImage(imgToResize, new Size(width, height), interpolationMode);
        }

        public static SD.Image ResizeImage(SD.Image imgToResize, Size size, InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic)
        {
            var sourceWidth = imgToResize.Width;
            var sourceHeight = imgToResize.Height;

            const int targetX = 0;
            const int targetY = 0;

            float nPercent;
            float nPercentW;
            float nPercentH;

            nPercentW = size.Width / (float)sourceWidth;
            nPercentH = size.Height / (float)sourceHeight;

            nPercent = nPercentH < nPercentW ? nPercentH : nPercentW;

            var destWidth = (int)(sourceWidth * nPercent);
            var destHeight = (int)(sourceHeight * nPercent);

            var resized = new Bitmap(destWidth, destHeight);

            using (Graphics g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = interpolationMode;

                g.DrawImage(imgToResize, targetX, targetY, destWidth, destHeight);

                g.Dispose();
            }

            return resized;
        }

        /// <summary>
        /// Resize the image to the specified width and height.
        /// </summary>
        /// <param name="imgToResize">The image to resize.</param>
        /// <param name="saveAs">The file name, and path, to save the image as.</param>
        /// <param name="size">The size the image should be when it is resized.</param>
        /// <param name="quality">The quality of the resulting image, valid values are: 0-100.</param>
        public static void ResizeAndSave(SD.Image imgToResize, string saveAs, Size size, int quality)
        {
            if (quality < 0 || quality > 100)
                throw new ArgumentOutOfRangeException("quality", "Quality must be between 0 and 100.");

            if (size == Size.Empty)
                size = imgToResize.Size;

            var qualityParam = new EncoderParameter(Encoder.Quality, (long)quality);
            var jpegCodec = ImageHelper.GetEncoderInfo("image/jpeg");

            var encoderParams = new EncoderParameters(1)
            {
                Param = { [0] = qualityParam }
            };

            using (Bitmap resizedImage = new Bitmap(imgToResize, size.Width, size.Height))
            {
                resizedImage.Save(saveAs, jpegCodec, encoderParams);
            }
        }

        /// <summary>
        /// Writes the image to the stream as a JPEG of the given size and quality (0-100).
        /// </summary>
        public static void WriteToStream(SD.Image imgToResize, Stream outputStream, Size size, int quality)
        {
            if (quality < 0 || quality > 100)
                throw new ArgumentOutOfRangeException("quality", "Quality must be between 0 and 100.");

            if (size == Size.Empty)
                size = imgToResize.Size;

            var qualityParam = new EncoderParameter(Encoder.Quality, (long)quality);
            var jpegCodec = ImageHelper.GetEncoderInfo("image/jpeg");

            var encoderParams = new EncoderParameters(1)
            {
                Param = { [0] = qualityParam }
            };

            using (Bitmap resizedImage = new Bitmap(imgToResize, size.Width, size.Height))
            {
                resizedImage.Save(outputStream, jpegCodec, encoderParams);
            }
        }

        /// <summary>
        /// Resize the image to the specified width and height.
        /// </summary>
        /// <param name="path">The pathname of the image to open.</param>
        /// <param name="saveAs">The file name, and path, to save the image as.</param>
        /// <param name="size">The size the image should be when it is resized.</param>
        /// <param name="quality">The quality of the resulting image, valid values are: 0-100.</param>
        public static void ResizeAndSave(string path, string saveAs, Size size, int quality)
        {
            using (var image = SD.Image.FromFile(path))
            {
                ImageHelper.ResizeAndSave(image, saveAs, size, quality);
            }
        }

        /// <summary>
        /// Finds and retrieves a <see cref="ImageCodecInfo"/> object that corresponds to a specified format.
        /// </summary>
        /// <param name="imageFormat">The format for which to retrieve the codec.</param>
        /// <returns>An <see cref="ImageCodecInfo"/> object that represents the image codec for the specified image format, or if no suitable codec is available; <c>null</c>.</returns>
        public static ImageCodecInfo GetEncoderInfo(Guid imageFormat)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(t => t.FormatID == imageFormat);
        }

        /// <summary>
        /// Finds and retrieves a <see cref="ImageCodecInfo"/> object that corresponds to a specified MIME type.
        /// </summary>
        /// <param name="mimeType">A string that has the MIME type (also called media type) of the image format.</param>
        /// <returns>An <see cref="ImageCodecInfo"/> object that represents the image codec for the specified image format, or if no suitable codec is available, <c>null</c>.</returns>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(t => t.MimeType == mimeType);
        }

        /// <summary>
        /// Saves an <see cref="SD.Image"/> in the specified <see cref="ImageFormat"/>, returning a byte array of the result.
        /// </summary>
        /// <param name="image">The image to save.</param>
        /// <param name="saveAs">The path for where to save the file.</param>
        /// <param name="size">The size of the saved image.</param>
        /// <param name="format">
        /// The format for which to save the file, or <c>null</c> to save it as a 
        /// JPEG.
        /// </param>
        /// <returns></returns>
        public static byte[] SaveImageThumb(SD.Image image, string saveAs, Size size, ImageFormat format = null)
        {
            using (var thumbnail = image.GetThumbnailImage(size.Width, size.Height, () => false, IntPtr.Zero))
            {
                using (var memory = new MemoryStream())
                {
                    thumbnail.Save(memory, format ?? ImageFormat.Jpeg);

                    var bytes = new byte[memory.Length];

                    memory.Position = 0;
                    memory.Read(bytes, 0, bytes.Length);

                    using (var fotostream = File.Create(saveAs))
                    {
                        memory.WriteTo(fotostream);
                    }

                    return bytes;
                }
            }
        }
    }
}
