/*
 * Draws a thin two-tone separator: a line in ForeColor along the top row and a line in BackColor
 * just below it, each as thick as the scaled weight for the current Graphics.
 */
using System;
using System.Windows.Forms;

namespace telnevel
{
    public class ControlLine : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public ControlLine()
        {
            InitializeComponent();
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int lineWeight = ScreenExtensions.ScalePixel(1, e.Graphics);
            using (System.Drawing.Pen darkLinePen = new System.Drawing.Pen(ForeColor, lineWeight))
            using (System.Drawing.Pen lightLinePen = new System.Drawing.Pen(BackColor, lineWeight))
            {
                // Keeps the lower line inside the control: with Height 2 and a weight of 1, y is
                // min(1, 1) = 1; with a weight of 2 it is still min(1, 2) = 1.
                int bottomLineY = Math.Min(Math.Max(0, Height - 1), lineWeight);
                e.Graphics.DrawLine(darkLinePen, 0, 0, Width, 0);
                e.Graphics.DrawLine(lightLinePen, 0, bottomLineY, Width, bottomLineY);
            }
        }

        /// <summary>
        /// Left empty so no background is filled; the two lines are the only pixels this control
        /// paints.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ControlLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MaximumSize = new System.Drawing.Size(3800, 2);
            this.Name = "ControlLine";
            this.Size = new System.Drawing.Size(582, 2);
            this.ResumeLayout(false);
        }

    }
}
