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
        /// The program makes one overlay a run; earlier test overlays leave their handlers on the
        /// static note events and may keep their share server open.
        /// </summary>
        public static void ReleaseEarlierOverlays()
        {
            FieldInfo changed = typeof(NoteManager).GetField("ActivityNoteChanged", BindingFlags.NonPublic | BindingFlags.Static);
            var earlier = (System.Delegate)changed.GetValue(null);
            foreach (System.Delegate handler in earlier == null ? new System.Delegate[0] : earlier.GetInvocationList())
                typeof(shot::telnevel.NoteForm).GetMethod("StopHttpServer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler.Target, null);
            changed.SetValue(null, null);
            typeof(shot::telnevel.NoteSelection).GetField("SizeChanged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(NoteManager.Selection, null);
        }

        /// <summary>
        /// Clears the notes, the undo history (and a transaction left open) and the selection a
        /// previous overlay left, points
        /// the settings at a new conf.ini with the given lines, and shows a new overlay.
        /// </summary>
        public static Overlay Start(params string[] settings)
        {
            IniFile.path = TestSupport.NewSettings(settings);
            ReleaseEarlierOverlays();
            NoteHistory.EndTransation();
            while (NoteHistory.CanUndo) NoteHistory.Undo();
            NoteManager.ActivityNote = NoteManager.Selection;
            NoteManager.Selection.Bounds = Rectangle.Empty;
            // Lets windows of earlier tests leave the screen before it is captured.
            TestSupport.WaitFor(() => false, 200);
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

        /// <summary>
        /// Clicks a toolbar button by its field name, such as "btnRectangle".
        /// </summary>
        public void Tool(string button)
        {
            var tools = Part<shot::telnevel.NoteDrawTypeControl>("ToolType");
            var item = (ToolStripItem)typeof(shot::telnevel.NoteDrawTypeControl).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tools);
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
        }

        /// <summary>
        /// A command key as the form's key handling gets it before any control.
        /// </summary>
        public bool Command(Keys keyData)
        {
            Message msg = Message.Create(Handle, 0x100, new System.IntPtr((int)(keyData & Keys.KeyCode)), System.IntPtr.Zero);
            return ProcessCmdKey(ref msg, keyData);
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
            Refresh();
            TestSupport.WaitFor(() => false, 300);
            var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
            }
            return bitmap;
        }
    }
}
