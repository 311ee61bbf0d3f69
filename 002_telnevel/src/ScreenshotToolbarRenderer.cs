/*
 * Paints a dark screenshot toolbar by overriding ToolStripRenderer hooks for the strip background
 * and border in one pass, the button states and the separators. The button pictures are drawn here
 * by DrawButtonImage, which picks one by the button's Name: a vector shape, an icon-font glyph, a
 * colour swatch or a width bar. Every fixed pixel measure goes through Scale so the layout follows
 * display scaling. Each pen, brush and font is created during the paint and disposed right after
 * it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace telnevel
{
    internal class ScreenshotToolbarRenderer : ToolStripRenderer
    {
        /// <summary>
        /// BorderColor serves the strip frame and the separators, CheckedColor the checked
        /// highlight, and ActionColor and ExitColor the coloured glyphs.
        /// </summary>
        private static readonly Color BorderColor = Color.FromArgb(91, 97, 84);
        private static readonly Color CheckedColor = Color.DarkOliveGreen;
        private static readonly Color ActionColor = Color.FromArgb(98, 216, 116);
        private static readonly Color ExitColor = Color.FromArgb(215, 117, 121);

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            Rectangle bounds = e.AffectedBounds;
            // The black fill lies under the tile, so any transparent pixels in the tile show as
            // black.
            e.Graphics.FillRectangle(Brushes.Black, bounds);

            if (bounds.Width <= 0 || bounds.Height <= 0) { return; }

            Image backgroundTile = Properties.Resources.ToolBarBg;
            // Only the top rows of the tile, at most 32, are used as the repeating pattern.
            Rectangle sourceBounds = new Rectangle(
                0,
                0,
                backgroundTile.Width,
                Math.Min(32, backgroundTile.Height));

            // Each read decodes a new bitmap, so it is disposed after the paint.
            using (backgroundTile)
            using (TextureBrush backgroundBrush = new TextureBrush(backgroundTile, WrapMode.Tile, sourceBounds))
            using (Pen borderPen = new Pen(BorderColor, Scale(e.Graphics, 1)))
            {
                // Stretches those rows vertically to the strip height while tiling them
                // horizontally; for example, a 64-pixel strip with a 32-row source gives a
                // vertical scale of 2.
                backgroundBrush.ScaleTransform(1f, (float)bounds.Height / sourceBounds.Height);
                e.Graphics.FillRectangle(backgroundBrush, bounds);

                // A pen stroke is centred on the rectangle edge, so the rectangle is pulled in by
                // half the pen width, rounded up and at least 1, to keep the whole stroke inside
                // the strip; a 3-pixel pen gives an inset of 2.
                int borderInset = Math.Max(1, Convert.ToInt32(Math.Ceiling(borderPen.Width / 2f)));
                Rectangle outside = Rectangle.FromLTRB(
                    bounds.Left + borderInset,
                    bounds.Top + borderInset,
                    bounds.Right - borderInset,
                    bounds.Bottom - borderInset);

                e.Graphics.DrawRectangle(borderPen, outside);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The border is drawn in OnRenderToolStripBackground.
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // Items that are not a ToolStripButton get the default background.
            ToolStripButton button = e.Item as ToolStripButton;
            if (button == null)
            {
                base.OnRenderButtonBackground(e);
                return;
            }

            if (button.Checked)
            {
                // The checked highlight is as wide as the strip is high and a scaled 5 pixels
                // shorter, clamped at zero, and is drawn from the button's top-left corner.
                Rectangle highlight = new Rectangle(
                    0,
                    0,
                    e.ToolStrip.Height,
                    Math.Max(0, e.ToolStrip.Height - Scale(e.Graphics, 5)));

                using (Brush brush = new SolidBrush(CheckedColor))
                {
                    e.Graphics.FillRectangle(brush, highlight);
                }

                // The thin translucent outline appears only while the checked button is not being
                // pressed.
                if (!button.Pressed)
                {
                    using (Pen pen = new Pen(Color.FromArgb(128, 100, 100, 100), Scale(e.Graphics, 1)))
                    {
                        e.Graphics.DrawRectangle(pen, 0, 0, button.Width - 1, button.Height - 1);
                    }
                }
            }
            else if (button.Selected)
            {
                // A hovered but unchecked button gets a plain black block the full height of the
                // strip.
                e.Graphics.FillRectangle(Brushes.Black, 0, 0, button.Width, e.ToolStrip.Height);
            }

            // The button's picture is drawn on top of whichever state fill was chosen above, or on
            // the bare background if neither applied.
            DrawButtonImage(e.Graphics, button);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Rectangle bounds = e.Item.ContentRectangle;
            // The separator is two vertical gradients that meet at the middle, each fading from
            // fully transparent at its outer end to BorderColor at the centre.
            int topHeight = bounds.Height / 2;

            // A separator under 2 pixels high gives a topHeight of 0 and is skipped, which also
            // keeps the gradient rectangles from being empty.
            if (bounds.Width <= 0 || topHeight <= 0) { return; }

            using (LinearGradientBrush topBrush = new LinearGradientBrush(
                new Rectangle(bounds.X, bounds.Y, bounds.Width, topHeight + 1),
                Color.FromArgb(0, BorderColor),
                BorderColor,
                LinearGradientMode.Vertical))
            using (LinearGradientBrush bottomBrush = new LinearGradientBrush(
                new Rectangle(bounds.X, bounds.Y + topHeight, bounds.Width, Math.Max(1, bounds.Height - topHeight)),
                BorderColor,
                Color.FromArgb(0, BorderColor),
                LinearGradientMode.Vertical))
            {
                // The top band is one row taller than half so it overlaps the bottom band and no
                // gap shows at the seam; a height of 9 gives a top of 5 rows from Y and a bottom
                // of 5 rows from Y+4.
                e.Graphics.FillRectangle(topBrush, bounds.X, bounds.Y, bounds.Width, topHeight + 1);
                e.Graphics.FillRectangle(bottomBrush, bounds.X, bounds.Y + topHeight, bounds.Width, bounds.Height - topHeight);
            }
        }

        /// <summary>
        /// Dispatches on the button's Name, and a name not listed here draws nothing, so a new
        /// button needs its own branch to show a picture.
        /// </summary>
        private static void DrawButtonImage(Graphics g, ToolStripButton button)
        {
            Rectangle rect = button.ContentRectangle;
            string name = button.Name;

            if (name == "btnRectangle")
            {
                DrawRectangle(g, button);
            }
            else if (name == "btnEllipse")
            {
                DrawEllipse(g, button);
            }
            else if (name == "btnText")
            {
                // Glyph buttons pass a code point in the icon font, a point size and a colour;
                // undo and save use ActionColor, and exit uses ExitColor.
                DrawIcon(g, rect, "\uF031", 15f, Color.White);
            }
            else if (name == "btnArrow")
            {
                DrawIcon(g, rect, "\uF065", 16f, Color.White);
            }
            else if (name == "btnBrush")
            {
                DrawIcon(g, rect, "\uF1FC", 14f, Color.White);
            }
            else if (name == "btnUndo")
            {
                DrawIcon(g, rect, "\uF0E2", 16f, ActionColor);
            }
            else if (name == "btnSave")
            {
                DrawIcon(g, rect, "\uF00C", 14f, ActionColor);
            }
            else if (name == "btnExit")
            {
                DrawIcon(g, rect, "\uF00D", 16f, ExitColor);
            }
            else if (name == "btnQrCode")
            {
                DrawIcon(g, rect, "\uF029", 18f, Color.White);
            }
            else if (name == "btnColor")
            {
                DrawColor(g, button);
            }
            else if (name == "btnSize")
            {
                DrawSize(g, button);
            }
        }

        private static void DrawRectangle(Graphics g, ToolStripButton button)
        {
            // Fills the ring between an outer rectangle inset by a scaled 4 and an inner one inset
            // by 7, giving a 3-pixel frame shaded from white to light gray downward.
            int outsideMargin = Scale(g, 4);
            int insideMargin = Scale(g, 7);
            Rectangle outside = Rectangle.FromLTRB(
                outsideMargin,
                outsideMargin,
                button.Width - outsideMargin - Scale(g, 1),
                button.Height - outsideMargin - Scale(g, 1));
            Rectangle inside = Rectangle.FromLTRB(
                insideMargin,
                insideMargin,
                button.Width - insideMargin - Scale(g, 1),
                button.Height - insideMargin - Scale(g, 1));

            using (LinearGradientBrush brush = new LinearGradientBrush(button.ContentRectangle, Color.White, Color.LightGray, 90f))
            using (Region region = new Region(outside))
            {
                region.Exclude(inside);
                g.FillRegion(brush, region);
            }
        }

        private static void DrawEllipse(Graphics g, ToolStripButton button)
        {
            // The Graphics is shared with the rest of the strip paint, so the smoothing mode is
            // restored after the ellipse is drawn.
            SmoothingMode oldMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (LinearGradientBrush brush = new LinearGradientBrush(button.ContentRectangle, Color.White, Color.LightGray, 90f))
            using (Pen pen = new Pen(brush, Scale(g, 3)))
            {
                int margin = Scale(g, 5);
                g.DrawEllipse(pen, Rectangle.FromLTRB(
                    margin,
                    margin,
                    button.Width - margin - Scale(g, 2),
                    button.Height - margin - Scale(g, 2)));
            }

            g.SmoothingMode = oldMode;
        }

        private static void DrawIcon(Graphics g, Rectangle rect, string text, float size, Color color)
        {
            // A new font is built for each glyph at the requested size from the font held by App,
            // and the text is laid out in rect using App.IconStringFormat.
            using (Font font = new Font(App.FontAwesome, size))
            using (Brush brush = new SolidBrush(color))
            {
                g.DrawString(text, font, brush, rect, App.IconStringFormat);
            }
        }

        private static void DrawColor(Graphics g, ToolStripButton button)
        {
            // A fully transparent BackColor shows the localized "ColorMosaics" text instead of a
            // swatch, starting a scaled 2 pixels left of the button edge.
            if (button.BackColor.A == 0)
            {
                g.DrawString(Lang.t("ColorMosaics"), SystemFonts.MessageBoxFont, Brushes.White, -Scale(g, 2), Scale(g, 6));
            }
            else
            {
                using (Brush brush = new SolidBrush(button.BackColor))
                {
                    int margin = Scale(g, 2);
                    int verticalMargin = Scale(g, 6);
                    // Otherwise the swatch is inset a scaled 2 pixels from the sides and 6 from
                    // the top and bottom.
                    g.FillRectangle(brush, margin, verticalMargin, button.Width - margin * 2, button.Height - verticalMargin * 2);
                }
            }
        }

        private static void DrawSize(Graphics g, ToolStripButton button)
        {
            // Tag holds the line width, and 3 is used when Tag is missing or cannot be converted
            // to a number.
            float baseSize = 3f;
            if (button.Tag != null)
            {
                try { baseSize = Convert.ToSingle(button.Tag); } catch { }
            }

            Point center = new Point(
                button.Bounds.Left + button.Bounds.Width / 2,
                button.Bounds.Top + button.Bounds.Height / 2);
            // The preview width is scaled by the annotation factor of the screen at the button's
            // centre, then rounded and kept at least 1; a Tag of 5 with a factor of 1.5 gives 7.5,
            // which rounds to 8.
            float scale = ScreenExtensions.GetAnnotationScalingFactor(button.Owner, center);
            int size = Math.Max(1, Convert.ToInt32(Math.Round(baseSize * scale)));
            // The bar is capped so it leaves a scaled 4 pixels of button width, and it never drops
            // below 1.
            size = Math.Min(size, Math.Max(1, button.Width - Scale(g, 4)));

            // For an even size a half pixel is added before Convert.ToInt32, which rounds halves
            // to even; a width of 25 and a size of 8 give 8.5 + 0.5 = 9, where 8.5 alone would
            // round to 8.
            float subPixelAdjust = (size % 2 == 0) ? 0.5f : 0f;
            int left = Convert.ToInt32((button.Width - size) / 2.0f + subPixelAdjust);
            int verticalMargin = Scale(g, 6);

            g.FillRectangle(Brushes.White, left, verticalMargin, size, button.Height - verticalMargin * 2);
        }

        /// <summary>
        /// Wraps ScreenExtensions.ScalePixel so every fixed pixel measure in this class is
        /// converted for the target Graphics in one place.
        /// </summary>
        private static int Scale(Graphics graphics, int value)
        {
            return ScreenExtensions.ScalePixel(value, graphics);
        }
    }
}
