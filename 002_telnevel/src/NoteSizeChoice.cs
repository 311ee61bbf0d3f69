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

            // Nine rows are shown at once, while Load adds fifteen widths.
            m_ShowItemCount = 9;
        }

        protected override void PaintItem(Graphics g, NoteChoiceItem item, Rectangle bounds, int index, bool isMouseOn)
        {
            var p3 = ScalePixel(g, 3);
            var p4 = ScalePixel(g, 4);
            var p1 = ScalePixel(g, 1);

            var center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            float scale = telnevel.ScreenExtensions.GetAnnotationScalingFactor(this, center);
            // The scaled width is never below 1: width 5 at scale 1.5 rounds 7.5 to 8.
            int lw = Math.Max(1, Convert.ToInt32(Math.Round(item.PenWidth * scale)));
            // It is also capped at the row width minus two side pixels: 48 at scale 1.5 gives 72,
            // cut to 58 in a 60-pixel row.
            lw = Math.Min(lw, Math.Max(1, bounds.Width - p1 * 2));

            // Centred on the control's width, not the row's.
            var pen_rect = new Rectangle(bounds.X + (this.Bounds.Width - lw) / 2, bounds.Y + p3,
                    lw, Math.Max(0, bounds.Height - p3 - p4));
            var ty = 0;
            if (bounds.Y == 0) { ty = p1; }
            
            if (isMouseOn)
            {
                g.FillRectangle(Brushes.DeepSkyBlue, bounds.X + p1, bounds.Y,
                    Math.Max(0, bounds.Width - p1 * 2), bounds.Height);
            }
            else
            {
                using (Brush bg = new SolidBrush(Color.FromArgb(23, 23, 23)))
                {
                    g.FillRectangle(bg, bounds.X + p1, bounds.Y + ty, 
                        Math.Max(0, bounds.Width - p1 * 2), Math.Max(0, bounds.Height - ty));
                }
            }


            using (Pen pen = new Pen(item.Color, lw))
            using (Brush brush = new SolidBrush(item.BackColor))
            {
                g.FillRectangle(Brushes.White, pen_rect);
                g.DrawLine(pen, bounds.X + bounds.Width / 2, bounds.Y + p3, 
                    bounds.X + bounds.Width / 2, bounds.Bottom - p4);
            }
        }

        /// <summary>
        /// Items are added on Load, not in the constructor, so SetSelectPenWidth finds nothing
        /// before the control first loads.
        /// </summary>
        private void NoteColorChoice_Load(object sender, EventArgs e)
        {
            // The selection is an index into this list, so the designer's SelectedIndex of 5 means
            // width 17; after 48 the widths run back down.
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 1));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 3));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 5));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 9));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 13));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 17));

            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 23));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 32));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 48));

            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 26));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 20));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 16));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 10));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 6));
            m_Items.Add(new NoteChoiceItem(Color.White, Color.Black, 2));
        }

        /// <summary>
        /// This is an exact float match; a width not in the list leaves the selection unchanged.
        /// </summary>
        public void SetSelectPenWidth(float penWidth)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].PenWidth == penWidth)
                {
                    m_SelectedIndex = i;
                    return;
                }
            }
        }
    
    }

}
