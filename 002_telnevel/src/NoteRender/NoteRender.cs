/*
 * Static rendering helper: Render ignores its item list and passes the points (0,0) and (10,10) to
 * DrawBeziers with a blue pen.
 */
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace telnevel.NoteRender
{
    public class NoteRender
    {
        public static void Render(Graphics g, List<object> noteDrawItemList) 
        {
            g.DrawBeziers(Pens.Blue, new Point[]{new Point(0,0), new Point(10, 10)});
        }

        protected static void TextRender(Graphics g, object noteDrawItem) 
        {
        
        }
    }
}
