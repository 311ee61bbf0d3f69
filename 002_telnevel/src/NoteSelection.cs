using System;
using System.Drawing;

namespace telnevel
{
    /// <summary>
    /// The capture region. It paints the captured pixels of its bounds, so the region shows bright
    /// inside the veil and GetLastImage renders the capture under the notes. While it is empty it
    /// outlines the window under the cursor instead, and stays due for refresh so the outline
    /// follows the cursor. It lives on a page of its own behind every note page, so notes cover it
    /// even after it is brought to front.
    /// </summary>
    public class NoteSelection : NoteObject
    {
        public event EventHandler SizeChanged;

        public NoteSelection()
        {
            m_EnableRotation = false;
            PageIndex = int.MaxValue;
        }

        public bool IsEmpty
        {
            get { return Bounds.Size.IsEmpty; }
        }

        public override Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                Size oldSize = base.Bounds.Size;
                base.Bounds = value;
                if (oldSize != value.Size && SizeChanged != null) SizeChanged(this, EventArgs.Empty);
            }
        }

        public override void Paint(Graphics g)
        {
            m_NeedRefresh = IsEmpty;
            if (IsEmpty)
            {
                // Within the 3-px strips NoteForm repaints along the outline's edges.
                using (Pen pen = new Pen(Color.FromArgb(0, 174, 255), 2))
                {
                    Rectangle fit = NoteWindow.GetFitRectangle(App.MousePositionClient);
                    g.DrawRectangle(pen, fit.X + 1, fit.Y + 1, fit.Width - 2, fit.Height - 2);
                }
                return;
            }
            g.DrawImage(App.AllScreenBitmap, Bounds, Bounds, GraphicsUnit.Pixel);
        }
    }
}
