/*
 * Holds a location and a visibility flag. Paint returns at once when hidden and otherwise draws
 * nothing, so only the two properties carry state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
namespace telnevel
{
    public class NoteInfo
    {
        Point m_Location;
        public Point Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }
        bool m_Visible;
        public bool Visible
        {
            get
            {
                return m_Visible;
            }
            set
            {
                m_Visible = value;
            }
        }
        public void Paint(Graphics g)
        {
            if (Visible == false) return;
        }
        public NoteInfo()
        {
        }
    }
}
