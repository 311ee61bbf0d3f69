/*
 * Turns a Label into a toggle: each click flips Checked, which swaps between black on transparent
 * and white on black and repaints. The background pass shades the label grey while the cursor is
 * over it, darker when checked. It then draws a black frame whose width comes from
 * ScreenExtensions.ScalePixel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace telnevel
{
    public class NoteLabelCode : Label
    {
        bool m_Checked;
        private IContainer components;
        public NoteLabelCode()
        {
            InitializeComponent();
        }

        public bool Checked
        {
            get { return m_Checked; }
            set
            {
                // Setting the current value again does nothing, so no repaint is queued.
                if (m_Checked != value)
                {
                    m_Checked = value;
                    if (m_Checked)
                    {
                        this.BackColor = Color.Black;
                        this.ForeColor = Color.White;
                    }
                    else
                    {
                        this.BackColor = Color.Transparent;
                        this.ForeColor = Color.Black;
                    }
                    Invalidate();
                }
            }
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            var rect = new Rectangle(0, 0, Width, Height);
            // Tests the live cursor position rather than stored hover state; OnMouseEnter and
            // OnMouseLeave only invalidate so this check reruns.
            if (rect.Contains(PointToClient(Control.MousePosition)))
            {
                if (Checked)
                {
                    pevent.Graphics.Clear(Color.DimGray);
                }
                else
                {
                    pevent.Graphics.Clear(Color.DarkGray);
                }
            }
            var pixel = ScreenExtensions.ScalePixel(1, pevent.Graphics);
            using (var pen = new Pen(Color.Black, pixel))
            {
                // Insetting by half the pen width keeps the stroke inside the control. With a pen
                // 2 wide, the frame sits at (1, 1) and spans Width - 3 by Height - 3. Math.Max
                // stops very small sizes from going negative.
                var offset = pixel / 2;
                pevent.Graphics.DrawRectangle(pen, offset, offset, Math.Max(0, Width - 1 - offset * 2), Math.Max(0, Height - 1 - offset * 2));
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Checked = !Checked;
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Invalidate();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "NoteLabelCode";
            this.Size = new Size(80, 24);
            this.ResumeLayout(false);
        }
    }
}
