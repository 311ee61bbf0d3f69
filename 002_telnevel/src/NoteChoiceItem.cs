/*
 * Holds the data for one entry of a choice list: fill color, background color, image, pen width
 * and a selected flag. NoteChoice draws from Color, and each constructor fills only the fields it
 * takes.
 */
using System.Drawing;

namespace telnevel
{
    public class NoteChoiceItem
    {
        public Color Color = Color.FromArgb(0xff, 0x80, 0x80);
        public Color BackColor = Color.White;
        public bool Selected = false;
        /// <summary>
        /// Items built without an image all share the one static 1×1 bitmap.
        /// </summary>
        public Bitmap Image = m_ImageEmpty;
        private static Bitmap m_ImageEmpty = new Bitmap(1, 1);
        public int PenWidth = 2;

        public NoteChoiceItem()
        {
            
        }

        /// <summary>
        /// Uses the one color for both fill and background.
        /// </summary>
        public NoteChoiceItem(Color color, int size)
        {
            this.Color = color;
            this.BackColor = color;
            this.PenWidth = size;
        }

        public NoteChoiceItem(Bitmap img)
        {
            this.Image = img;
        }

        public NoteChoiceItem(Color color, Color backColor, int size)
        {
            this.Color = color;
            this.BackColor = backColor;
            this.PenWidth = size;
        }
    }
}
