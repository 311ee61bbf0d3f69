/*
 * Keeps every added note in a sorted list keyed by page index, and each page's list is in draw
 * order, with the end of the list drawn last. Add subscribes to each note's page-change event so
 * the note moves between page lists, and Remove unsubscribes and drops pages that become empty.
 * The active note is tracked with a history stack, and setting it also brings the new note to the
 * front of its page. Hit testing walks pages in ascending key order, while painting walks them in
 * descending order, so the lowest page index is drawn last and hit first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace telnevel {
    public static class NoteManager {

        /// <summary>
        /// This is the number of Add calls minus the number of successful Remove calls.
        /// </summary>
        static int m_Count = 0;
        static SortedList<int, List<NoteObject>> m_Pages = new SortedList<int, List<NoteObject>>(8);
        static List<NoteObject> m_Notes = new List<NoteObject>(32);
        public static NoteSelection Selection = new NoteSelection();
        /// <summary>
        /// Selection is the starting active note and the fallback result for hit tests and history
        /// lookups.
        /// </summary>
        static NoteObject m_ActivityNote = Selection;
        public static Stack<NoteObject> m_ActivityHistory = new Stack<NoteObject>(32);

        public delegate void NoteSwitchHandler(NoteObject newNote, NoteObject oldNote);
        public static event NoteSwitchHandler ActivityNoteChanged = null;
        
        public static NoteObject ActivityNote {
            get { return m_ActivityNote; }
            set {
                if (m_ActivityNote != value) {
                    // Selection is not pushed, so the history holds only the notes that were
                    // replaced.
                    if (m_ActivityNote != Selection) m_ActivityHistory.Push(m_ActivityNote);

                    // Moving the note to the end of its page list makes it drawn last and
                    // hit-tested first.
                    BringToFront(value); //画顺序和焦点在一起好了                    

                    NoteObject oldNote = m_ActivityNote;
                    m_ActivityNote = value;
                    if (ActivityNoteChanged != null) ActivityNoteChanged(value, oldNote);
                }
            }
        }

        /// <summary>
        /// Pops entries until one is still registered in its page list, skipping notes removed
        /// since they were pushed. Popped entries are discarded either way, and Selection is
        /// returned when the stack runs out.
        /// </summary>
        public static NoteObject GetLastActivityNote() {
            NoteObject note = NoteObject.Empty;
            while (m_ActivityHistory.Count > 0) {
                note = m_ActivityHistory.Pop();
                if (m_Pages.ContainsKey(note.PageIndex) && m_Pages[note.PageIndex].Contains(note)) return note;
            }

            return NoteManager.Selection;
        }

        public static void Add(NoteObject note) {
            if (!m_Pages.ContainsKey(note.PageIndex)) m_Pages.Add(note.PageIndex, new List<NoteObject>(16));
            
            m_Pages[note.PageIndex].Add(note);

            //处理当PageIndex改变后索引的移动
            note.OnPageIndexChanged += new NoteObject.NoteObjectEventHandle(note_PageIndexChanged);
            m_Count++;
        }

        /// <summary>
        /// The note is moved from the old page list to the new one, an emptied old page is dropped,
        /// and a missing new page is created.
        /// </summary>
        static void note_PageIndexChanged(object sender, EventArgs args) {
            NoteObject note = (NoteObject)sender;
            NoteObject.PageIndexEventArgs e = (NoteObject.PageIndexEventArgs)args;

            m_Pages[e.OldPageIndex].Remove(note);
            if (m_Pages[e.OldPageIndex].Count == 0) {
                m_Pages.Remove(e.OldPageIndex);
            }

            if (!m_Pages.ContainsKey(e.NewPageIndex)) m_Pages.Add(e.NewPageIndex, new List<NoteObject>(16));

            m_Pages[e.NewPageIndex].Add(note);
        }

        public static void Remove(NoteObject note) {
            if (m_Pages.ContainsKey(note.PageIndex) && m_Pages[note.PageIndex].Contains(note)) {
                note.OnPageIndexChanged -= new NoteObject.NoteObjectEventHandle(note_PageIndexChanged);
                m_Pages[note.PageIndex].Remove(note);
                if (m_Pages[note.PageIndex].Count == 0) {
                    m_Pages.Remove(note.PageIndex);
                }
                m_Count--;
            }
        }

        public static int Count { get { return m_Count; } }

        /// <summary>
        /// Returns the topmost note containing the point. Pages are checked in ascending key order,
        /// and within a page from the end of the list. For example, if notes on pages 0 and 2 both
        /// contain the point, the page 0 note wins.
        /// </summary>
        public static NoteObject GetNoteObject(Point point) {
            foreach (int pageIndex in m_Pages.Keys) {
                for (int i = m_Pages[pageIndex].Count - 1; i >= 0; i--) {
                    if (m_Pages[pageIndex][i].Contains(point)) return m_Pages[pageIndex][i];
                }
            }

            return Selection;
        }

        public static void Paint(Graphics g) {
            Selection.Paint(g);

            foreach (KeyValuePair<int, List<NoteObject>> page in m_Pages.Reverse()) {
                for (int n = 0; n < page.Value.Count; n++) {
                    // Each note is rotated about its own center by translating to the center,
                    // rotating, and translating back. The saved state keeps this transform from
                    // reaching the next note.
                    System.Drawing.Drawing2D.GraphicsState state = g.Save();

                    g.SmoothingMode = page.Value[n].SmoothingMode;

                    g.TranslateTransform(
                        page.Value[n].X + page.Value[n].Width / 2,
                        page.Value[n].Y + page.Value[n].Height / 2
                        );
                    g.RotateTransform(page.Value[n].Rotation);
                    g.TranslateTransform(
                        -page.Value[n].X - page.Value[n].Width / 2,
                        -page.Value[n].Y - page.Value[n].Height / 2
                        );
                    try {
                        page.Value[n].Paint(g);

                        g.Restore(state);
                    } catch {
                        g.ResetClip();
                        g.ResetTransform();
                    }
                }
            }            
        }

        public static void BringToFront(NoteObject note) {
            m_Pages[note.PageIndex].Remove(note);
            m_Pages[note.PageIndex].Add(note);
        }

        public static void SendToBack(NoteObject note) {
            m_Pages[note.PageIndex].Remove(note);
            // Index 0 is painted first, so the note ends up beneath the others on its page.
            m_Pages[note.PageIndex].Insert(0, note);
        }

    }
}
