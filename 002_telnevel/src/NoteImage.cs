/*
 * Loads a bitmap from a file into a NoteObject. The note is sized to at most 200 pixels wide at
 * the file's aspect ratio and centred on the base's Width and Height. It is painted by stretching
 * the whole image into Bounds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace telnevel
{
    public class NoteImage:NoteObject
    {
        System.Drawing.Bitmap m_img;
        public NoteImage(string filename){
            EqualZoom = true;
            m_Inflate = m_GripWidth;
            this.m_SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            m_img = new System.Drawing.Bitmap(filename);
            // Example: an 800 × 600 file gives rate 0.75, width 200 and height 150; a 120-wide
            // file keeps its own width.
            float rate = (float)m_img.Height / (float)m_img.Width;
            int bmpwidth = Math.Min(m_img.Width, 200);
            int bmpheight =(int) (bmpwidth * rate);
            this.Bounds = new Rectangle(
                Width / 2 - bmpwidth / 2,
                Height / 2 - bmpheight / 2,
                bmpwidth,
                bmpheight);
        }
        public override void Paint(Graphics g)
        {
            GraphicsState gs = g.Save();
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawImage(m_img,
                this.Bounds,
                new Rectangle(0, 0, m_img.Width, m_img.Height),
                GraphicsUnit.Pixel);
            g.Restore(gs);
        }
        public override bool ShowActivityBorder { 
            get {
                // Hides the border while the mouse is down and MouseDownBounds is empty.
                if (this.MouseDownBounds.IsEmpty && this.IsMouseDown) return false;
                return m_ShowActivityBorder; 
            } 
            protected set{
                m_ShowActivityBorder = value;
            }}
    }
}
