/*
 * Exercises the image and drawing helpers on small generated bitmaps: resizing within a box, JPEG
 * and PNG output to streams and files, the quality range check, rounded rectangle paths and a
 * two-colour checker tile. Written images are read back with Image.FromStream or Image.FromFile to
 * check their format and size, and temporary files are deleted afterwards.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dravafen.Drawing.Utility;
using Xunit;

namespace Dravafen.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Returns a solid red bitmap of the given size; the Graphics is disposed before returning,
        /// while the bitmap goes to the caller.
        /// </summary>
        private static Bitmap Picture(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Red);
            }
            return bitmap;
        }

        [Fact]
        public void ResizeKeepsTheAspectRatioInsideTheBox()
        {
            // A 400 by 200 picture fitted into a 100 by 100 box uses the smaller scale factor,
            // 0.25, so it comes out at 100 by 50.
            using (var resized = ImageHelper.ResizeImage(Picture(400, 200), 100, 100))
            {
                Assert.Equal(new Size(100, 50), resized.Size);
            }
        }

        [Fact]
        public void WritesAJpegOfTheGivenSizeToAStreamAndAFile()
        {
            var stream = new MemoryStream();
            var picture = Picture(64, 48);
            // The source keeps its 64-pixel width afterwards, so WriteToStream writes a resized
            // copy without altering the picture.
            ImageHelper.WriteToStream(picture, stream, new Size(32, 24), 80);
            Assert.Equal(64, picture.Width);
            // The stream is rewound so that Image.FromStream reads what was just written.
            stream.Position = 0;
            using (var image = Image.FromStream(stream))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(32, 24), image.Size);
            }

            var file = Path.GetTempFileName();
            // Size.Empty keeps the source size, so the file is 64 by 48.
            ImageHelper.ResizeAndSave(Picture(64, 48), file, Size.Empty, 50);
            using (var image = Image.FromFile(file))
            {
                Assert.Equal(new Size(64, 48), image.Size);
            }
            File.Delete(file);
        }

        [Fact]
        public void QualityOutsideZeroToHundredIsRefused()
        {
            // 101 is one step above the allowed range.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => ImageHelper.WriteToStream(Picture(4, 4), new MemoryStream(), Size.Empty, 101));
        }

        [Fact]
        public void ThumbnailIsSavedAndReturned()
        {
            var file = Path.GetTempFileName();
            var bytes = ImageHelper.SaveImageThumb(Picture(100, 100), file, new Size(20, 20), ImageFormat.Png);
            // The returned bytes must equal the file content exactly.
            Assert.Equal(bytes, File.ReadAllBytes(file));
            using (var image = Image.FromStream(new MemoryStream(bytes)))
            {
                Assert.Equal(new Size(20, 20), image.Size);
            }
            File.Delete(file);
        }

        [Fact]
        public void RoundRectangleHasRoundCornersAndSquareWithoutRadius()
        {
            // One overload takes a RectangleF and the other the same box as four numbers; a radius
            // of 0 gives a plain rectangle.
            using (var round = DrawingHelper.GetRoundRect(new RectangleF(0, 0, 100, 50), 10))
            using (var square = DrawingHelper.GetRoundRect(0, 0, 100, 50, 0))
            {
                Assert.True(round.IsVisible(50, 25));
                // Point (1,1) falls in the corner that a radius of 10 cuts away, but it lies
                // inside the square path.
                Assert.False(round.IsVisible(1, 1));
                Assert.True(square.IsVisible(1, 1));
                Assert.Equal(new RectangleF(0, 0, 100, 50), round.GetBounds());
            }
        }

        [Fact]
        public void BoxTileAlternatesTheTwoColours()
        {
            // A cell size of 4 gives an 8 by 8 tile of four cells: white at top left and bottom
            // right, black in the other two.
            using (var tile = DrawingHelper.CreateBoxTile(4, Color.Black, Color.White))
            {
                Assert.Equal(new Size(8, 8), tile.Size);
                Assert.Equal(Color.White.ToArgb(), tile.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), tile.GetPixel(5, 1).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), tile.GetPixel(1, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), tile.GetPixel(5, 5).ToArgb());
            }

            using (var canvas = new Bitmap(16, 16))
            using (var g = Graphics.FromImage(canvas))
            {
                // The asserted pixels match the tile repeated from the origin: (9,9) is local
                // (1,1) of the second tile and white, while (13,9) is local (5,1) and black.
                DrawingHelper.DrawBoxTile(4, Color.Black, Color.White, g, new Rectangle(0, 0, 16, 16));
                Assert.Equal(Color.Black.ToArgb(), canvas.GetPixel(13, 9).ToArgb());
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(9, 9).ToArgb());
            }
        }
    }
}
