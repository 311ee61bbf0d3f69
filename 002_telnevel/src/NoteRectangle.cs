using System.Drawing;
using System.Drawing.Drawing2D;

namespace telnevel
{
    class NoteRectangle : NoteObject
    {
        public NoteRectangle()
        {
            m_Inflate = 0;
            this.Color = Color.LightYellow;

            m_SmoothingMode = SmoothingMode.HighQuality;
        }

        public override void Paint(Graphics g)
        {
            // A fully transparent black pen marks the mosaic: the area is filled with the mask
            // brush instead of outlined.
            if (Pen.Color.A == 0 && Pen.Color.R == 0 && Pen.Color.G == 0 && Pen.Color.B == 0)
            {
                g.FillRectangle(App.MaskBrush(this.RenderPenSize), this.Bounds);
                return;
            }

            g.DrawRectangle(Pen, Parent.RectangleToScreen(this.Bounds));
        }

        /// <summary>
        /// Hidden while a new rectangle is being dragged out, as for NoteEllipse.
        /// </summary>
        public override bool ShowActivityBorder
        {
            get
            {
                if (this.MouseDownBounds.IsEmpty && this.IsMouseDown)
                    return false;
                return m_ShowActivityBorder;
            }
            protected set
            {
                m_ShowActivityBorder = value;
            }
        }
    }
}
