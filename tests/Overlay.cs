extern alias shot;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App = shot::telnevel.App;
using IniFile = shot::telnevel.IniFile;
using NoteHistory = shot::telnevel.NoteHistory;
using NoteManager = shot::telnevel.NoteManager;

namespace telnevel.Tests
{
    /// <summary>
    /// The capture overlay as the program shows it, driven the way a user drives it: the real
    /// cursor is moved before each mouse event, since the notes read it.
    /// </summary>
    class Overlay : shot::telnevel.NoteForm
    {
        /// <summary>
        /// Clears the notes, the undo history and the selection a previous overlay left, points
        /// the settings at a new conf.ini with the given lines, and shows a new overlay.
        /// </summary>
        public static Overlay Start(params string[] settings)
        {
            IniFile.path = TestSupport.NewSettings(settings);
            while (NoteHistory.CanUndo) NoteHistory.Undo();
            NoteManager.ActivityNote = NoteManager.Selection;
            NoteManager.Selection.Bounds = Rectangle.Empty;
            var overlay = new Overlay();
            overlay.Show();
            Application.DoEvents();
            return overlay;
        }

        /// <summary>
        /// One of the overlay's own controls or menu items, by its field name.
        /// </summary>
        public T Part<T>(string field)
        {
            return (T)typeof(shot::telnevel.NoteForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        MouseEventArgs At(Point p, int clicks = 1, MouseButtons button = MouseButtons.Left)
        {
            Cursor.Position = PointToScreen(p);
            return new MouseEventArgs(button, clicks, p.X, p.Y, 0);
        }

        public void Drag(Point from, Point to)
        {
            OnMouseDown(At(from));
            OnMouseMove(At(new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2)));
            OnMouseMove(At(to));
            OnMouseUp(At(to));
        }

        public void Click(Point p, MouseButtons button = MouseButtons.Left)
        {
            OnMouseDown(At(p, 1, button));
            OnMouseUp(At(p, 1, button));
        }

        public void Hover(Point p)
        {
            OnMouseMove(At(p, 0, MouseButtons.None));
        }

        public void DoubleClick(Point p)
        {
            OnMouseDoubleClick(At(p, 2));
        }

        public void Key(Keys keyData)
        {
            OnKeyUp(new KeyEventArgs(keyData));
        }

        /// <summary>
        /// What the overlay shows, read back from the window.
        /// </summary>
        public Bitmap Screen()
        {
            Application.DoEvents();
            var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
            }
            return bitmap;
        }
    }
}
