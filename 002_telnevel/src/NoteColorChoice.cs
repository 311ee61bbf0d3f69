/*
 * Turns NoteChoice into a color picker with thirteen fixed swatches. Each row is painted as a dark
 * or hovered band holding an inset, white-outlined swatch. Two fully transparent sentinel colors
 * are drawn with localized text labels. Show first measures a label to enlarge the rows and width
 * through SetItemMetrics, then hands over to the base Show, which scrolls to the selected swatch.
 * SetSelectColor chooses that starting swatch.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace telnevel
{
    public class NoteColorChoice : NoteChoice
    {
        private IContainer components;

        /// <summary>
        /// Shared format for the sentinel labels: centered both ways, one line, cut with an
        /// ellipsis. Dispose releases it.
        /// </summary>
        StringFormat sf = new StringFormat();

        public NoteColorChoice()
        {
            this.InitializeComponent();
            this.InitItems();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
            sf.Trimming = StringTrimming.EllipsisCharacter;
        }

        protected override void PaintItem(Graphics g, NoteChoiceItem item, Rectangle bounds, int index, bool isMouseOn)
        {
            int inset = ScalePixel(g, 7);
            int top = ScalePixel(g, 3);
            int rightInset = ScalePixel(g, 8);
            int bottomInset = ScalePixel(g, 4);
            int borderWidth = ScalePixel(g, 1);

            Rectangle colorRect = Rectangle.FromLTRB(
                bounds.X + inset,
                bounds.Y + top,
                bounds.Right - rightInset,
                bounds.Bottom - bottomInset);

            int clipTop = 0;
            // Only a row sitting exactly at the top keeps its first border-width pixels free of
            // the dark fill.
            if (bounds.Y == 0)
            {
                clipTop = borderWidth;
            }

            if (isMouseOn)
            {
                // Hover fills the full row height, excluding the left and right border strips.
                g.FillRectangle(Brushes.DeepSkyBlue, bounds.X + borderWidth, bounds.Y, Math.Max(0, bounds.Width - borderWidth * 2), bounds.Height);
            }
            else
            {
                using (Brush b = new SolidBrush(Color.FromArgb(23, 23, 23)))
                {
                    g.FillRectangle(b, bounds.X + borderWidth, bounds.Y + clipTop, Math.Max(0, bounds.Width - borderWidth * 2), Math.Max(0, bounds.Height - clipTop));
                }
            }

            

            using (Brush brush = new SolidBrush(item.Color))
            using (Pen p = new Pen(Color.White, borderWidth))
            {
                g.FillRectangle(brush, colorRect);
                g.DrawRectangle(p, colorRect);

                // The transparent entry ARGB(0,0,0,0) is not equal to the opaque black entry, so
                // only the last item gets the ColorMosaics label.
                if (item.Color == Color.FromArgb(0, 0, 0, 0))
                {                   
                    g.DrawString(Lang.t("ColorMosaics"), this.Font, Brushes.WhiteSmoke, colorRect, sf);
                }
                else if (item.Color == Color.FromArgb(0, 0, 0, 1))
                {
                    g.DrawString(Lang.t("GaussianBlur"), this.Font, Brushes.WhiteSmoke, colorRect, sf);
                }
            }
        }

        public override void Show()
        {
            using (Graphics g = CreateGraphics())
            {
                // Only the ColorMosaics label is measured.
                string longestLabel = Lang.t("ColorMosaics");
                Size labelSize = TextRenderer.MeasureText(g, longestLabel, this.Font);
                // The row is at least the label height plus 12 scaled pixels, and the width at
                // least the label width plus 20; neither goes below its current value.
                int itemHeight = Math.Max(ItemHeight, labelSize.Height + ScalePixel(g, 12));
                int width = Math.Max(this.Width, labelSize.Width + ScalePixel(g, 20));
                // Set before base.Show so that its height and scroll target use the new row
                // height.
                this.SetItemMetrics(itemHeight, width);
            }

            base.Show();
        }

        private void InitItems()
        {
            // Clearing first keeps the list at exactly these thirteen entries.
            m_Items.Clear();
            
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(246, 52, 63), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(242, 125, 41), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(255, 93, 149), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(205, 85, 207), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(26, 169, 209), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(160, 157, 153), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(21, 161, 71), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(251, 202, 80), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(251, 102, 48), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(151, 151, 151), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(0, 0, 0), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(255, 255, 255), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(0, 0, 0, 0), 1));
        }

        /// <summary>
        /// Sets the field directly and bypasses the setter, so nothing scrolls until the next Show,
        /// whose re-assignment lays out and animates to this row. The first match wins, and an
        /// unknown color leaves the selection as it was.
        /// </summary>
        public void SetSelectColor(Color color)
        {
            for (int i = 0; i < this.m_Items.Count; i++)
            {
                if (this.m_Items[i].Color == color)
                {
                    this.m_SelectedIndex = i;
                    break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The StringFormat is created by this control and released here.
            if (disposing)
            {
                sf.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NoteColorChoice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NoteColorChoice";
            this.Size = new System.Drawing.Size(66, 234);
            this.ResumeLayout(false);

        }
        
    }
}
