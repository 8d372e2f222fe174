using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace Dravafen.Web.Mvc.Captcha
{
    public class CaptchaOptions
    {
        private string _text;
        private static readonly Random Random = new Random();
        public const string CaptchaSessionKey = "Captcha";

        private int _width;
        private int _height;
        private Bitmap _image;

        public string FontName { get; set; }
        public string Text { get { return _text; } set { _text = value; } }
        public string BackColor { get; set; }
        public string ForeColor { get; set; }

        public Bitmap Image
        {
            get
            {
                // GenerateImage only if Text property is set and both 
                // dimensions are greater than zero.
                if (!String.IsNullOrEmpty(_text) && _height > 0 && _width > 0)
                {
                    GenerateImage();
                }
                return _image;
            }
        }

        public int Width { get { return _width; } set { _width = value; } }

        public int Height { get { return _height; } set { _height = value; } }

        public CaptchaOptions()
        {
            BackColor = "#5E90B1";
            ForeColor = "#FFFFFF";
            FontName = FontFamily.GenericSerif.Name;
        }

        ~CaptchaOptions()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _image != null)
            {
                _image.Dispose();
            }
        }

        /// <summary>
        /// Sets the image width and height.
        /// </summary>
        /// <param name="width">The width to set.</param>
        /// <param name="height">The height to set.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If either <paramref name="width"/> or <paramref name="height"/> 
        /// is less than or equal to zero.
        /// </exception>
        public void SetDimensions(int width, int height)
        {
            if (width <= 0)
                throw new ArgumentOutOfRangeException("width", width,
                    "Argument out of range, must be greater than zero.");
            if (height <= 0)
                throw new ArgumentOutOfRangeException("height", height,
                    "Argument out of range, must be greater than zero.");

            _width = width;
            _height = height;
        }

        /// <summary>
        /// Sets the font used for the image text. Falls back to the generic 
        /// serif font if the font cannot be created.
        /// </summary>
        /// <param name="familyName">The font's family name.</param>
        public void SetFontName(string familyName)
        {
            try
            {
                var font = new Font(familyName, 16F);
                FontName = familyName;
                font.Dispose();
            }
            catch
            {
                FontName = FontFamily.GenericSerif.Name;
            }
        }

        /// <summary>
        /// Creates a CAPTCHA image using the text and the graphic attributes 
        /// set with the properties.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// If either the <see cref="ForeColor"/> or <see cref="BackColor"/> 
        /// properties are empty strings ("").
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// If either the <see cref="ForeColor"/>, <see cref="BackColor"/> or 
        /// <see cref="FontName"/> properties are null.
        /// </exception>
        public void GenerateImage()
        {
            // Create a new 32-bit bitmap image.
            var bitmap = new Bitmap(_width, _height, PixelFormat.Format32bppArgb);

            // Create a graphics object for drawing.
            Graphics g = Graphics.FromImage(bitmap);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var rect = new Rectangle(0, 0, _width, _height);

            // Fill in the background.
            var hatchBrush = new HatchBrush(
                HatchStyle.SmallConfetti,
                ColorTranslator.FromHtml(BackColor),
                ColorTranslator.FromHtml(BackColor));
            g.FillRectangle(hatchBrush, rect);

            SizeF size;
            float fontSize = _height + 4;
            Font font = null;
            // Adjust the font size until the text fits within the image.
            do
            {
                fontSize--;
                if (font != null) font.Dispose();
                font = new Font(FontName, fontSize, FontStyle.Bold);
                size = g.MeasureString(_text, font);
            } while (size.Width > _width);

            var format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // Create a path using the text and warp it randomly.
            var path = new GraphicsPath();
            path.AddString(_text, font.FontFamily, (int)font.Style, font.Size, rect, format);

            // Select a random value for the amount of warping for each
            // corner of the text.
            float v = 4F;
            PointF[] points =
				{
					new PointF(Random.Next(_width) / v, Random.Next(_height) / v),
					new PointF(_width - Random.Next(_width) / v, Random.Next(_height) / v),
					new PointF(Random.Next(_width) / v, _height - Random.Next(_height) / v),
					new PointF(_width - Random.Next(_width) / v, _height - Random.Next(_height) / v)
				};
            var matrix = new Matrix();
            matrix.Translate(0F, 0F);
            // libgdiplus (Mono) has no warp and leaves a path of a few points: the text stays as it was.
            var unwarped = (GraphicsPath)path.Clone();
            path.Warp(points, rect, matrix, WarpMode.Perspective, 0F);
            if (path.PointCount < unwarped.PointCount / 2)
            {
                path.Dispose();
                path = unwarped;
            }

            // Draw the text.
            hatchBrush.Dispose();
            hatchBrush = new HatchBrush(HatchStyle.SmallConfetti,
                ColorTranslator.FromHtml(ForeColor),
                ColorTranslator.FromHtml(ForeColor));
            g.FillPath(hatchBrush, path);

            // Add some random noise.
            int max = Math.Max(_width, _height);
            for (int i = 0; i < (int)(_width * _height / 30F); i++)
            {
                int x = Random.Next(_width);
                int y = Random.Next(_height);
                int w = Random.Next(max / 50);
                int h = Random.Next(max / 50);
                g.FillEllipse(hatchBrush, x, y, w, h);
            }

            font.Dispose();
            hatchBrush.Dispose();
            format.Dispose();
            path.Dispose();
            unwarped.Dispose();
            matrix.Dispose();
            g.Dispose();
            if (_image != null) _image.Dispose();
            _image = bitmap;
        }
        /// <summary>
        /// Returns a random CAPTCHA code
        /// </summary>
        public static string GenerateRandomCode()
        {
            string s = "";
            using (var rng = RandomNumberGenerator.Create())
            {
                var buffer = new byte[1];
                for (int i = 0; i < 6; i++)
                {
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    s = String.Concat(s, (buffer[0] % 10).ToString());
                }
            }
            return s;
        }
    }

}
