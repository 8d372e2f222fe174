using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Dravafen.Drawing.Utility
{
    /// <summary>
    /// Provides several easy-to-use static methods for creating drawing content.
    /// </summary>
    public static class DrawingHelper
    {
        #region Public methods

        /// <summary>
        /// Gets a linear gradient brush.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="positions">The positions.</param>
        /// <param name="colors">The colors.</param>
        /// <returns></returns>
        public static LinearGradientBrush GetLinearGradientBrush(Point @from, Point to, float[] positions, Color[] colors)
        {
            if (positions == null)
            {
                throw new ArgumentNullException("positions");
            }

            if (colors == null)
            {
                throw new ArgumentNullException("colors");
            }

            if (colors.Length == 0)
            {
                return null;
            }

            if (@from.X == to.X && @from.Y == to.Y)
            {
                //set y-axis 1 pixel downward to force calculate a valid gradient and avoid
                //ArgumentException = Parameter is not valid
                to = new Point(to.X, to.Y + 1);
            }

            var brush = new LinearGradientBrush(@from, to, colors[0], colors[colors.Length - 1]);

            var colorBlend = new ColorBlend { Colors = colors, Positions = positions };

            brush.InterpolationColors = colorBlend;

            return brush;
        }

        /// <summary>
        /// Gets a <see cref="GraphicsPath"/>.
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="radius">The width and height of the <see cref="GraphicsPath"/>.</param>
        /// <returns></returns>
        public static GraphicsPath GetRoundRect(RectangleF rect, float radius)
        {
            return DrawingHelper.GetRoundRect(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }

        /// <summary>
        /// Gets a <see cref="GraphicsPath"/>.
        /// </summary>
        /// <param name="left">The x-coordinate of the upper-left corner of the <see cref="GraphicsPath"/>.</param>
        /// <param name="top">The y-coordinate of the upper-left corner of the <see cref="GraphicsPath"/>.</param>
        /// <param name="width">The width of the <see cref="GraphicsPath"/>.</param>
        /// <param name="height">The height of the <see cref="GraphicsPath"/>.</param>
        /// <param name="radius">The radius.</param>
        /// <returns></returns>
        public static GraphicsPath GetRoundRect(float left, float top, float width, float height, float radius)
        {
            var path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(new RectangleF(left, top, width, height));
                return path;
            }

            path.AddLine(left + radius, top, left + width - radius, top);
            path.AddArc(left + width - radius * 2, top, radius * 2, radius * 2, 270, 90);
            path.AddLine(left + width, top + radius, left + width, top + height - radius);
            path.AddArc(left + width - radius * 2, top + height - radius * 2, radius * 2, radius * 2, 0, 90);
            path.AddLine(left + width - radius, top + height, left + radius, top + height);
            path.AddArc(left, top + height - radius * 2, radius * 2, radius * 2, 90, 90);
            path.AddLine(left, top + height - radius, left, top + radius);
            path.AddArc(left, top, radius * 2, radius * 2, 180, 90);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Gets a <see cref="GraphicsPath"/>.
        /// </summary>
        /// <param name="left">The x-coordinate of the upper-left corner of the <see cref="GraphicsPath"/>.</param>
        /// <param name="top">The y-coordinate of the upper-left corner of the <see cref="GraphicsPath"/>.</param>
        /// <param name="width">The width of the <see cref="GraphicsPath"/>.</param>
        /// <param name="height">The height of the <see cref="GraphicsPath"/>.</param>
        /// <param name="radiusTopLeft">The radius of the top left corner.</param>
        /// <param name="radiusTopRight">The radius of the top right corner.</param>
        /// <param name="radiusBottomRight">The radius of the bottom right corner.</param>
        /// <param name="radiusBottomLeft">The radius of the bottom left corner.</param>
        /// <returns></returns>
        public static GraphicsPath GetRoundRect(float left, float top, float width, float height, float radiusTopLeft, float radiusTopRight, float radiusBottomRight, float radiusBottomLeft)
        {
            var path = new GraphicsPath();

            path.AddLine(left + radiusTopLeft, top, left + width - radiusTopRight, top);
            if (radiusTopRight > 0)
            {
                path.AddArc(left + width - radiusTopRight * 2, top, radiusTopRight * 2, radiusTopRight * 2, 270, 90);
            }

            path.AddLine(left + width, top + radiusTopRight, left + width, top + height - radiusBottomRight);
            if (radiusBottomRight > 0)
            {
                path.AddArc(left + width - radiusBottomRight * 2, top + height - radiusBottomRight * 2, radiusBottomRight * 2, radiusBottomRight * 2, 0, 90);
            }

            path.AddLine(left + width - radiusBottomRight, top + height, left + radiusBottomLeft, top + height);
            if (radiusBottomLeft > 0)
            {
                path.AddArc(left, top + height - radiusBottomLeft * 2, radiusBottomLeft * 2, radiusBottomLeft * 2, 90, 90);
            }

            path.AddLine(left, top + height - radiusBottomLeft, left, top + radiusTopLeft);
            if (radiusTopLeft > 0)
            {
                path.AddArc(left, top, radiusTopLeft * 2, radiusTopLeft * 2, 180, 90);
            }

            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Creates the <see cref="Pen"/> used as dashed line pen.
        /// </summary>
        /// <returns></returns>
        public static Pen CreateDashedPen()
        {
            return new Pen(Color.DarkGray)
            {
                DashStyle = DashStyle.Dash,
            };
        }

        /// <summary>
        /// Creates the <see cref="Pen"/> used as line pen, must dispose the pen when done using it.
        /// </summary>
        /// <returns></returns>
        public static Pen CreateLinePen()
        {
            return new Pen(Color.Black, 2f);
        }

        /// <summary>
        /// Creates the <see cref="Pen"/> used as line pen with arrow at end, must dispose the pen when done using it.
        /// </summary>
        /// <returns></returns>
        public static Pen CreateLineArrowPen()
        {
            return new Pen(Color.Black, 2f)
            {
                CustomEndCap = new AdjustableArrowCap(5f, 5f),
            };
        }

        /// <summary>
        /// Draws a tile onto the specified graphics with a checkerboard pattern
        /// and the specified cell size/colour.
        /// </summary>
        /// <param name="cellSize">Size of one cell in the checkboard.</param>
        /// <param name="cellColor">The cell colour.</param>
        /// <param name="alternateCellColor">The alternate cell colour.</param>
        /// <param name="gp">The <see cref="T:Graphics"/> surface to draw the tile on.</param>
        /// <param name="fillRectangle">The <see cref="Rectangle"/> that will bound the tile being drawn.</param>
        public static void DrawBoxTile(int cellSize, Color cellColor, Color alternateCellColor, Graphics gp, Rectangle fillRectangle)
        {
            using (var tile = CreateBoxTile(cellSize, cellColor, alternateCellColor))
            using (var brush = new TextureBrush(tile))
            {
                gp.FillRectangle(brush, fillRectangle);
            }
        }

        /// <summary>
        /// Creates a tile with a checkerboard pattern with the specified
        /// cell size and cell colour.
        /// </summary>
        /// <param name="cellSize">Size of one cell in the checkboard.</param>
        /// <param name="cellColor">The cell colour.</param>
        /// <param name="alternateCellColor">The alternate cell colour.</param>
        /// <returns>A bitmap containing the tile.</returns>
        public static Bitmap CreateBoxTile(int cellSize, Color cellColor, Color alternateCellColor)
        {
            var width = cellSize * 2;
            var height = cellSize * 2;

            var bitmap = new Bitmap(width, height);

            using (Graphics gp = Graphics.FromImage(bitmap))
            {
                // Draw alternate color cells
                using (Brush otherCellColor = new SolidBrush(cellColor))
                {
                    // These two rectangles are drawn diagonally beside the central
                    // cell (same colour as default) as a background.
                    gp.FillRectangle(otherCellColor, new Rectangle(cellSize, 0, cellSize, cellSize));
                    gp.FillRectangle(otherCellColor, new Rectangle(0, cellSize, cellSize, cellSize));
                }

                // Create the central cell where the user colour can be identified.
                using (Brush defaultCellColor = new SolidBrush(alternateCellColor))
                {
                    gp.FillRectangle(defaultCellColor, new Rectangle(0, 0, cellSize, cellSize));
                    gp.FillRectangle(defaultCellColor, new Rectangle(cellSize, cellSize, cellSize, cellSize));
                }
            }

            return bitmap;
        }

        #endregion
    }
}
