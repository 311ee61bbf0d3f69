/*
 * Offers a vertical list of pen widths built on NoteChoice. The designer sets SelectedIndex to 5,
 * and the Load handler fills the shared item list with fifteen widths. PaintItem draws each width
 * as a vertical line in the item's color over a white strip of the same width. The drawn thickness
 * follows the annotation scaling at the item's center and is capped so the line fits inside the
 * item. SetSelectPenWidth maps a width back to its index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace telnevel
{
    public partial class NoteSizeChoice : NoteChoice

    {
        public NoteSizeChoice()
        {
            InitializeComponent();

            m_ShowItemCount = 9;
        }

        protected override void PaintItem(Graphics g, NoteChoiceItem item, Rectangle bounds, int index, bool isMouseOn)
        {
            var topInset = ScalePixel(g, 3);
            var bottomInset = ScalePixel(g, 4);
            var borderWidth = ScalePixel(g, 1);

            var center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            float scale = ScreenExtensions.GetAnnotationScalingFactor(this, center);
            // Math.Round uses banker's rounding by default. For example, PenWidth 9 at scale 1.5
            // gives 13.5, which rounds to 14. PenWidth 1 at scale 0.4 rounds to 0 and is then
            // raised to 1.
            int lineWidth = Math.Max(1, Convert.ToInt32(Math.Round(item.PenWidth * scale)));
            // The width is then capped at the item width minus both borders. For example, PenWidth
            // 48 at scale 2 gives 96, which is limited to 64 when bounds is 66 wide with 1-pixel
            // borders.
            lineWidth = Math.Min(lineWidth, Math.Max(1, bounds.Width - borderWidth * 2));

            // The horizontal offset comes from the control's own width added to bounds.X, and the
            // height keeps the same top and bottom insets as the line.
            var lineBackRect = new Rectangle(bounds.X + (this.Bounds.Width - lineWidth) / 2, bounds.Y + topInset,
                    lineWidth, Math.Max(0, bounds.Height - topInset - bottomInset));
            var clipTop = 0;
            // As in the other choice lists, only an item at the top edge shifts its dark fill down
            // by one border width.
            if (bounds.Y == 0) { clipTop = borderWidth; }
            
            if (isMouseOn)
            {
                g.FillRectangle(Brushes.DeepSkyBlue, bounds.X + borderWidth, bounds.Y,
                    Math.Max(0, bounds.Width - borderWidth * 2), bounds.Height);
            }
            else
            {
                using (Brush bg = new SolidBrush(Color.FromArgb(23, 23, 23)))
                {
                    g.FillRectangle(bg, bounds.X + borderWidth, bounds.Y + clipTop, 
                        Math.Max(0, bounds.Width - borderWidth * 2), Math.Max(0, bounds.Height - clipTop));
                }
            }


            using (Pen pen = new Pen(item.Color, lineWidth))
            {
                // The white strip is filled first so the colored line is drawn over it.
                g.FillRectangle(Brushes.White, lineBackRect);
                g.DrawLine(pen, bounds.X + bounds.Width / 2, bounds.Y + topInset, 
                    bounds.X + bounds.Width / 2, bounds.Bottom - bottomInset);
            }
        }

        /// <summary>
        /// Items are added in Load rather than the constructor, so the list stays empty until the
        /// control first loads. Index 5, set by the designer, then refers to width 17.
        /// </summary>
        private void NoteSizeChoice_Load(object sender, EventArgs e)
        {
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 1));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 3));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 5));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 9));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 13));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 17));

            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 23));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 32));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 48));

            // After peaking at 48, the widths fall back through 26 down to 2, so the list is not
            // ordered by size.
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 26));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 20));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 16));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 10));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 6));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 2));
        }

        public void SetSelectPenWidth(float penWidth)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                // The comparison is an exact float equality, and the first match wins. For
                // example, 17f selects index 5, while a width not in the list leaves the selection
                // unchanged.
                if (m_Items[i].PenWidth == penWidth)
                {
                    m_SelectedIndex = i;
                    return;
                }
            }
        }
    
    }

}
