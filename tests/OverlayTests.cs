/*
 * Tests the capture overlay end to end: each test opens a new overlay with Overlay.Start, drives
 * it with simulated mouse and key input, and checks the selection and notes in NoteManager, the
 * undo history, the clipboard, saved files and screen pixels. NoteManager and NoteHistory are
 * static, so state carries over until Start clears it. A step that opens a modal window blocks
 * until that window closes, so a timer started beforehand finds the window and works it from the
 * message loop.
 */
extern alias shot;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;
using App = shot::telnevel.App;
using NoteHistory = shot::telnevel.NoteHistory;
using NoteManager = shot::telnevel.NoteManager;
using NoteRectangle = shot::telnevel.NoteRectangle;
using NoteEllipse = shot::telnevel.NoteEllipse;
using NoteColor = shot::telnevel.NoteColor;

namespace telnevel.Tests
{
    public class OverlayTests
    {
        /// <summary>
        /// Bounds of the shared selection note, in overlay client coordinates, the same ones the
        /// drags use.
        /// </summary>
        static Rectangle Selection { get { return NoteManager.Selection.Bounds; } }

        /// <summary>
        /// Runs the action once the modal window the next step opens is up.
        /// </summary>
        static void WhenShown<T>(Action<T> action) where T : Form
        {
            // The Windows Forms timer ticks on the UI thread, which a modal window's own message
            // loop keeps serving; each tick looks for a visible T and does nothing until one
            // exists.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // Disposing first stops further ticks, so the action runs once even if it outlasts
                // a tick.
                timer.Dispose();
                action(form);
            };
            // Must be called before the step that opens the window, since that step returns only
            // once the window is closed.
            timer.Start();
        }

        [Fact]
        public void S1_StartShowsTheCaptureDimmedOverEveryScreen()
        {
            // The white backdrop lies under (50,50): the capture in App.AllScreenBitmap keeps it
            // white, while the overlay shows a red channel of 125 to 129, about half of 255, so
            // the capture is shown darkened.
            using (TestSupport.ShowBackdrop(Color.White, new Rectangle(0, 0, 300, 200)))
            using (var overlay = Overlay.Start("[UserSetting]", "SelectedPenWidth=5", "SelectedColor=#00FF00"))
            {
                Assert.Equal(SystemInformation.VirtualScreen, overlay.Bounds);
                Assert.True(overlay.TopMost);
                using (Bitmap shown = overlay.Screen())
                {
                    Assert.Equal(Color.White.ToArgb(), App.AllScreenBitmap.GetPixel(50, 50).ToArgb());
                    Assert.InRange(shown.GetPixel(50, 50).R, 125, 129);
                }
                var tools = overlay.Part<shot::telnevel.NoteDrawTypeControl>("ToolType");
                Assert.Equal(5f, tools.SelectedPenWidth);
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), tools.SelectedColor.ToArgb());
            }
        }

        [Fact]
        public void S1_RemembersTheRegionOnlyWhenAskedAndKeepsItOnScreen()
        {
            // Without RemenberRegionEnable the saved [Selection] is ignored and the overlay starts
            // with no selection.
            using (Overlay.Start("[Selection]", "X=10", "Y=20", "Width=300", "Height=200")) { }
            Assert.True(NoteManager.Selection.IsEmpty);
            using (Overlay.Start("[Switch]", "RemenberRegionEnable=True", "[Selection]", "X=1200", "Y=20", "Width=300", "Height=2000"))
            {
                Size screen = SystemInformation.VirtualScreen.Size;
                // A region reaching past the screen is moved back so its right edge meets the
                // screen's, and its 2000-pixel height is cut to the screen height, which puts its
                // top at 0.
                Assert.Equal(new Rectangle(screen.Width - 300, 0, 300, screen.Height), Selection);
            }
        }

        [Fact]
        public void S2_DragSelectsThenGripsArrowsAndCtrlAShapeIt()
        {
            using (var overlay = Overlay.Start())
            {
                // Dragging up and left is normalised: corners (300,250) and (100,100) give a 200 x
                // 150 rectangle at (100,100), shown in the size label.
                overlay.Drag(new Point(300, 250), new Point(100, 100));
                Assert.Equal(new Rectangle(100, 100, 200, 150), Selection);
                Assert.True(overlay.Part<Panel>("plInfo").Visible);
                Assert.EndsWith("200 x 150", overlay.Part<Label>("lbSize").Text);
                Assert.True(overlay.Part<Control>("ToolType").Visible);

                // A drag starting inside the selection moves it by the drag's offset, (20,10), to
                // (120,110).
                overlay.Drag(new Point(150, 150), new Point(170, 160));
                Assert.Equal(new Rectangle(120, 110, 200, 150), Selection);
                // (320,260) is the bottom-right corner of (120,110,200,150); dragging it to
                // (400,300) gives 280 x 190 at the same origin.
                overlay.Drag(new Point(320, 260), new Point(400, 300));
                Assert.Equal(new Rectangle(120, 110, 280, 190), Selection);

                // Shift+arrow moves the selection by 10 pixels, 120 to 130, and Command returns
                // true as the key is handled.
                Assert.True(overlay.Command(Keys.Right | Keys.Shift));
                Assert.Equal(130, Selection.X);
                // Alt+Up moves the top edge up one pixel, 110 to 109; Alt+Shift+Left then pulls
                // the right edge in one pixel, 410 to 409.
                overlay.Command(Keys.Up | Keys.Alt);
                Assert.Equal(Rectangle.FromLTRB(130, 109, 410, 300), Selection);
                overlay.Command(Keys.Left | Keys.Alt | Keys.Shift);
                Assert.Equal(Rectangle.FromLTRB(130, 109, 409, 300), Selection);

                overlay.Key(Keys.A | Keys.Control);
                Assert.Equal(new Rectangle(Point.Empty, overlay.Size), Selection);
            }
        }

        [Fact]
        public void S2_ColourNamesBelongToTheirValues()
        {
            Assert.Equal("MintCream", NoteColor.ToName(Color.FromArgb(245, 255, 250)));
            Assert.Equal("OliveDrab", NoteColor.ToName(Color.FromArgb(107, 142, 35)));
        }

        [Fact]
        public void S2_HoverAndClickSnapToTheWindowUnderTheCursor()
        {
            // xmessage opens a 300 x 200 window at (400,300); the one-second sleep lets it appear
            // before the overlay captures the screen.
            using (var window = System.Diagnostics.Process.Start("xmessage", "-geometry 300x200+400+300 snap"))
            {
                Thread.Sleep(1000);
                using (var overlay = Overlay.Start())
                {
                    // The snapped rectangle is the window's screen position in client coordinates,
                    // two pixels larger each way than the geometry asked for.
                    Rectangle expected = new Rectangle(overlay.PointToClient(new Point(400, 300)), new Size(300 + 2, 200 + 2));
                    overlay.Hover(new Point(500, 400));
                    overlay.Click(new Point(500, 400));
                    Assert.Equal(expected, Selection);
                    // After Escape clears the selection, a click at (100,900) selects the bounds
                    // of the monitor under that point.
                    overlay.Key(Keys.Escape);
                    overlay.Click(new Point(100, 900));
                    Assert.Equal(Screen.FromPoint(overlay.PointToScreen(new Point(100, 900))).Bounds, Selection);
                }
                window.Kill();
            }
        }

        [Fact]
        public void S3_ToolsDrawNotesThatUndoAndDeleteRemove()
        {
            using (var overlay = Overlay.Start())
            {
                // Notes are drawn inside a selection from (50,50) to (450,350); the rectangle drag
                // from (100,100) to (200,180) gives a 100 x 80 note.
                overlay.Drag(new Point(50, 50), new Point(450, 350));
                overlay.Tool("btnRectangle");
                overlay.Drag(new Point(100, 100), new Point(200, 180));
                var rectangle = Assert.IsType<NoteRectangle>(NoteManager.ActivityNote);
                Assert.Equal(new Rectangle(100, 100, 100, 80), rectangle.Bounds);

                overlay.Tool("btnEllipse");
                overlay.Drag(new Point(250, 100), new Point(300, 150));
                Assert.IsType<NoteEllipse>(NoteManager.ActivityNote);
                // Ctrl+Z removes the ellipse, so (275,125) falls through to the selection while
                // the rectangle is still hit at (100,140).
                overlay.Key(Keys.Z | Keys.Control);
                Assert.Same(rectangle, NoteManager.GetNoteObject(new Point(100, 140)));
                Assert.Same(NoteManager.Selection, NoteManager.GetNoteObject(new Point(275, 125)));

                NoteManager.ActivityNote = rectangle;
                overlay.Key(Keys.Delete);
                Assert.Same(NoteManager.Selection, NoteManager.GetNoteObject(new Point(100, 140)));

                // Equal zoom (Shift) goes on when a corner drag passes a zero width.
                overlay.Tool("btnRectangle");
                overlay.Drag(new Point(100, 100), new Point(200, 180));
                NoteManager.ActivityNote.EqualZoom = true;
                // Traced: the 100 x 80 note spans x 100 to 200; its top-left corner dragged to x
                // 300 crosses the right edge at 200, so the note starts at 200 with width 300 -
                // 200 = 100 and keeps its height of 80.
                overlay.Drag(new Point(100, 100), new Point(300, 100));
                Assert.Equal(new Rectangle(200, 100, 100, 80), NoteManager.ActivityNote.Bounds);
            }
        }

        [Fact]
        public void S3_MosaicPaintsTheCaptureInBlocks()
        {
            using (TestSupport.ShowBackdrop(Color.Blue, new Rectangle(0, 0, 121, 400)))
            using (var overlay = Overlay.Start())
            {
                overlay.Drag(new Point(50, 50), new Point(250, 250));
                var tools = overlay.Part<shot::telnevel.NoteDrawTypeControl>("ToolType");
                // A fully transparent colour with pen width 10 makes the rectangle tool paint the
                // capture in 10-pixel blocks.
                tools.SelectedColor = Color.FromArgb(0, 0, 0, 0);
                tools.SelectedPenWidth = 10;
                overlay.Tool("btnRectangle");
                overlay.Drag(new Point(100, 100), new Point(200, 200));
                // GetLastImage returns the selection's image, so a point (x,y) of the capture is
                // read at (x-50, y-50).
                using (Bitmap image = (Bitmap)typeof(shot::telnevel.NoteForm).GetMethod("GetLastImage",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(overlay, null))
                {
                    // The block from (120,150) to (130,160) crosses the backdrop's right edge.
                    int r = 0, g = 0, b = 0;
                    // Sums the 100 captured pixels of that block; their mean is the colour the
                    // whole block must be painted.
                    for (int y = 150; y < 160; y++)
                        for (int x = 120; x < 130; x++)
                        {
                            Color c = App.AllScreenBitmap.GetPixel(x, y);
                            r += c.R; g += c.G; b += c.B;
                        }
                    Assert.Equal(Color.FromArgb(r / 100, g / 100, b / 100).ToArgb(), image.GetPixel(125 - 50, 155 - 50).ToArgb());
                    // The block from 110 to 120 lies wholly on the backdrop and stays pure blue,
                    // while (121,151) sits in the straddling block and carries its mean.
                    Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(110 - 50, 150 - 50).ToArgb());
                    Assert.Equal(Color.FromArgb(r / 100, g / 100, b / 100).ToArgb(), image.GetPixel(121 - 50, 151 - 50).ToArgb());
                }
            }
        }

        [Fact]
        public void S4_CtrlCCopiesTheSelectionAndLeaves()
        {
            using (var overlay = Overlay.Start())
            {
                // Putting text on the clipboard first means the image check can only pass through
                // this copy.
                Clipboard.SetText("before");
                overlay.Drag(new Point(10, 10), new Point(110, 60));
                overlay.Key(Keys.C | Keys.Control);
                // Mono's clipboard takes an image but gives none back in the same process.
                Assert.True(Clipboard.ContainsImage());
                Assert.True(TestSupport.WaitFor(() => !overlay.Visible || overlay.IsDisposed));
            }
        }

        [Fact]
        public void S4_CopiesAsBase64DataUri()
        {
            using (var overlay = Overlay.Start())
            {
                overlay.Drag(new Point(10, 10), new Point(30, 30));
                // The menu item copies the 20 x 20 selection as text; 22 is the length of the
                // "data:image/png;base64," prefix cut off before decoding.
                overlay.Part<ToolStripMenuItem>("savetobasd64ToolStripMenuItem").PerformClick();
                string text = Clipboard.GetText();
                Assert.StartsWith("data:image/png;base64,", text);
                using (var image = Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(text.Substring(22)))))
                    Assert.Equal(new Size(20, 20), image.Size);
            }
        }

        [Fact]
        public void S5_SaveDialogExtensionPicksTheFormat()
        {
            string folder = TestSupport.NewFolder();
            // Each file name is paired with the two bytes its saved file must begin with.
            foreach (var kind in new[] { Tuple.Create("shot.JPG", new byte[] { 0xFF, 0xD8 }), Tuple.Create("shot.gif", new byte[] { 0x47, 0x49 }),
                Tuple.Create("shot.png", new byte[] { 0x89, 0x50 }), Tuple.Create("shot.webp", new byte[] { 0x42, 0x4D }) })
            {
                string path = System.IO.Path.Combine(folder, kind.Item1);
                using (var overlay = Overlay.Start())
                {
                    overlay.Drag(new Point(10, 10), new Point(50, 40));
                    var timer = new Timer { Interval = 300 };
                    timer.Tick += (s, e) =>
                    {
                        // The save dialog is the first visible form other than the overlay;
                        // xdotool points at its centre, selects all, types the full path and
                        // presses Return.
                        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != overlay && f.Visible);
                        if (dialog == null) return;
                        timer.Dispose();
                        Point centre = dialog.PointToScreen(new Point(dialog.Width / 2, dialog.Height / 2));
                        System.Diagnostics.Process.Start("sh", "-c \"xdotool mousemove " + centre.X + " " + centre.Y +
                            "; xdotool key ctrl+a; xdotool type --delay 5 '" + path + "'; xdotool key Return\"");
                    };
                    timer.Start();
                    // Ctrl+S opens the dialog and blocks until it closes, which is why the timer
                    // is started first.
                    overlay.Key(Keys.S | Keys.Control);
                    Assert.True(TestSupport.WaitFor(() => System.IO.File.Exists(path)));
                    Assert.Equal(kind.Item2, System.IO.File.ReadAllBytes(path).Take(2).ToArray());
                }
            }
        }

        [Fact]
        public void S6_CopiesTheColourUnderTheLastClick()
        {
            using (TestSupport.ShowBackdrop(Color.FromArgb(255, 128, 0), new Rectangle(0, 0, 100, 100)))
            using (var overlay = Overlay.Start())
            {
                overlay.Drag(new Point(10, 10), new Point(200, 200));
                // The right click at (50,50), on the orange backdrop, sets the point whose colour
                // the two menu items copy, first as hex and then as comma-separated RGB.
                overlay.Click(new Point(50, 50), MouseButtons.Right);
                overlay.Part<ToolStripMenuItem>("formatFFFFFFToolStripMenuItem").PerformClick();
                Assert.Equal("FF8000", Clipboard.GetText());
                overlay.Part<ToolStripMenuItem>("formatRGBToolStripMenuItem").PerformClick();
                Assert.Equal("255,128,0", Clipboard.GetText());
            }
        }

        [Fact]
        public void S7_DoubleClickPinsTheImageInPlace()
        {
            using (var overlay = Overlay.Start())
            {
                overlay.Drag(new Point(100, 80), new Point(260, 200));
                // The pin window is expected one pixel up and left of the selection's corner, in
                // screen coordinates, with an image of the selection's size: 260-100 = 160 by
                // 200-80 = 120.
                Point origin = overlay.PointToScreen(new Point(100 - 1, 80 - 1));
                Rectangle pinned = Rectangle.Empty;
                WhenShown<shot::telnevel.ShowForm>(pin =>
                {
                    pinned = new Rectangle(pin.Location, pin.BackgroundImage.Size);
                    pin.Close();
                });
                // WhenShown is set up first because the double click returns only once the pin
                // window is closed.
                overlay.DoubleClick(new Point(150, 150));
                Assert.Equal(new Rectangle(origin, new Size(160, 120)), pinned);
                Assert.True(overlay.IsDisposed || !overlay.Visible);
            }
        }

        [Fact]
        public void S14_EscapeStepsBackThenLeaves()
        {
            using (var overlay = Overlay.Start())
            {
                overlay.Drag(new Point(10, 10), new Point(200, 200));
                overlay.Tool("btnRectangle");
                overlay.Drag(new Point(20, 20), new Point(60, 50));
                // Each Escape steps back one level: the first returns activity from the rectangle
                // to the selection, the second empties the selection and the undo history, the
                // third closes the overlay.
                overlay.Key(Keys.Escape);
                Assert.Same(NoteManager.Selection, NoteManager.ActivityNote);
                overlay.Key(Keys.Escape);
                Assert.True(NoteManager.Selection.IsEmpty);
                Assert.False(NoteHistory.CanUndo);
                overlay.Key(Keys.Escape);
                Assert.True(TestSupport.WaitFor(() => !overlay.Visible || overlay.IsDisposed));
            }
        }

        [Fact]
        public void HistoryKeepsOnlyTheFirstStepOfATransaction()
        {
            using (Overlay.Start())
            {
                var note = new NoteRectangle();
                note.Bounds = new Rectangle(1, 1, 10, 10);
                // The change to (1,1) happens outside the transaction; inside it only the state
                // before its first change is kept, so one Undo goes from (3,3) straight back to
                // (1,1).
                NoteHistory.BeginTransation();
                note.Bounds = new Rectangle(2, 2, 10, 10);
                note.Bounds = new Rectangle(3, 3, 10, 10);
                NoteHistory.EndTransation();
                NoteHistory.Undo();
                Assert.Equal(new Rectangle(1, 1, 10, 10), note.Bounds);
                // Two more undos step back past the first Bounds change, after which the hit test
                // at (5,5) no longer returns the note.
                NoteHistory.Undo();
                NoteHistory.Undo();
                Assert.False(NoteManager.GetNoteObject(new Point(5, 5)) == note);
            }
        }

        [Fact]
        public void HitTestFindsTheTopmostNoteAndFallsBackToTheSelection()
        {
            using (Overlay.Start())
            {
                var lower = new NoteRectangle { Bounds = new Rectangle(0, 0, 50, 50) };
                var upper = new NoteEllipse { Bounds = new Rectangle(25, 25, 50, 50) };
                // The ellipse, created later, lies on top where the two overlap at (30,30);
                // SendToBack puts it under the rectangle.
                Assert.Same(upper, NoteManager.GetNoteObject(new Point(30, 30)));
                NoteManager.SendToBack(upper);
                Assert.Same(lower, NoteManager.GetNoteObject(new Point(30, 30)));
                NoteManager.ActivityNote = NoteManager.Selection;
                // Making the selection active leaves the hit test unchanged, and (300,300),
                // outside both notes, returns the selection.
                Assert.Same(lower, NoteManager.GetNoteObject(new Point(30, 30)));
                Assert.Same(NoteManager.Selection, NoteManager.GetNoteObject(new Point(300, 300)));
            }
        }
    }
}
