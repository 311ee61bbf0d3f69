/*
 * Draws and manages a short list of clip swatches on top of the NoteChoice base. The constructor
 * fills the shared item list and sets up a text format that centers captions and sets them against
 * the bottom edge. PaintItem draws each entry as a white-bordered swatch over either a hover
 * highlight or a dark background. Two special colors, fully transparent black and alpha-1 black,
 * also get a localized caption drawn on top. SetSelectColor maps a color back to an item index,
 * and moving the mouse out of the control hides it.
 */
using System.Drawing;

namespace telnevel
{
    public partial class NoteClipsChoice : NoteChoice
    {
        /// <summary>
        /// Shared by every PaintItem call, and configured once in the constructor.
        /// </summary>
        System.Drawing.StringFormat sf = new System.Drawing.StringFormat();

        public NoteClipsChoice()
        {
            InitializeComponent();
            InitItems();
            sf.Alignment = System.Drawing.StringAlignment.Center;
            sf.LineAlignment = System.Drawing.StringAlignment.Far;
        }

        protected override void PaintItem(Graphics g, NoteChoiceItem item, Rectangle bounds, int index, bool isMouseOn)
        {
            // The insets go through ScalePixel so the swatch keeps its proportions at other DPI
            // settings. Before scaling, the right and bottom margins are one unit larger than the
            // left and top ones.
            var inset = ScalePixel(g, 7);
            var top = ScalePixel(g, 3);
            var rightInset = ScalePixel(g, 8);
            var bottomInset = ScalePixel(g, 4);
            var borderWidth = ScalePixel(g, 1);

            var inner = Rectangle.FromLTRB(
                bounds.X + inset, bounds.Y + top, bounds.Right - rightInset, bounds.Bottom - bottomInset);
            var clipTop = 0;
            // Only an item at the top edge starts its dark fill one border width lower, which
            // keeps the control's top border line visible. The hover fill does not apply this
            // offset.
            if (bounds.Y == 0){ clipTop = borderWidth; }

            if (isMouseOn)
            {
                // The width leaves out one border on each side and is clamped at zero, so a very
                // narrow item gets an empty fill rather than a negative width.
                g.FillRectangle(Brushes.DeepSkyBlue, bounds.X + borderWidth, bounds.Y, 
                    System.Math.Max(0, bounds.Width - borderWidth * 2), bounds.Height);
            }
            else
            {
                using (Brush bg = new SolidBrush(Color.FromArgb(23, 23, 23)))                
                {
                    g.FillRectangle(bg, 
                        bounds.X + borderWidth, bounds.Y + clipTop, System.Math.Max(0, bounds.Width - borderWidth * 2), System.Math.Max(0, bounds.Height - clipTop));
                }
            }

            using (Brush brush = new SolidBrush(item.Color))
            using (Pen pen = new Pen(Color.White, borderWidth))
            {
                g.FillRectangle(brush, inner);
                g.DrawRectangle(pen, inner);

                if (item.Color == Color.FromArgb(0,0,0,0))
                {
                    // Rectangle is a struct, so moving inner down two scaled pixels affects only
                    // the caption, not the swatch already drawn.
                    inner.Y += ScalePixel(g, 2);
                    g.DrawString(Lang.t("ColorMosaics"), Font, Brushes.WhiteSmoke, inner, sf);
                }
                else if (item.Color == Color.FromArgb(0, 0, 0, 1))
                {
                    g.DrawString(Lang.t("GaussianBlur"), Font, Brushes.WhiteSmoke, inner, sf);
                }
            }
        }

        void InitItems()
        {
            // Clearing first means a second call rebuilds the same five entries instead of
            // appending duplicates.
            m_Items.Clear();
            m_Items.Add(new NoteChoiceItem());
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(255, 93, 149), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(205, 85, 207), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(26, 169, 209), 1));
            m_Items.Add(new NoteChoiceItem(Color.FromArgb(0,0,0,0), 1));
        }

        public void SetSelectColor(Color color)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                // The first match wins. If no item matches, m_SelectedIndex keeps its previous
                // value.
                if (m_Items[i].Color == color)
                {
                    m_SelectedIndex = i;
                    return;
                }
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Hide();
        }
    }
}
