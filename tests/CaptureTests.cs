extern alias shot;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using App = shot::telnevel.App;
using AppSetting = shot::telnevel.AppSetting;
using TimerForm = shot::telnevel.TimerForm;

namespace telnevel.Tests
{
    public class CaptureTests
    {
        /// <summary>
        /// The backdrop colour a test looks for in the capture. Its green of 160 shows as about 80
        /// once the overlay dims it.
        /// </summary>
        static readonly Color Paint = Color.FromArgb(20, 160, 90);

        /// <summary>
        /// A tall picture whose rows all differ: each row is one colour made from its index.
        /// </summary>
        static Bitmap Tall(int width, int height)
        {
            // Red is the row index modulo 256 and green is 40 per block of 256 rows, so together
            // they name the row: row 300 is (44, 40, 155). From row 1792 on, green would pass 255
            // and FromArgb would throw.
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
                for (int y = 0; y < height; y++)
                    using (var pen = new Pen(Color.FromArgb(y % 256, y / 256 * 40, 255 - y % 200)))
                        g.DrawLine(pen, 0, y, width, y);
            return bitmap;
        }

        static void AssertRows(Bitmap expected, int fromRow, Bitmap actual)
        {
            // Compares only the middle column of each row. actual must be no taller than
            // expected.Height - fromRow.
            for (int y = 0; y < actual.Height; y++)
                Assert.Equal(expected.GetPixel(expected.Width / 2, fromRow + y).ToArgb(), actual.GetPixel(actual.Width / 2, y).ToArgb());
        }

        /// <summary>
        /// A saved picture: the selection's size, in the backdrop's colour.
        /// </summary>
        static void AssertPicture(byte[] png, Size size, Color color)
        {
            using (var picture = new Bitmap(new MemoryStream(png)))
            {
                Assert.Equal(size, picture.Size);
                // Only the centre pixel is checked, which is enough for a one-colour backdrop.
                Assert.Equal(color.ToArgb(), picture.GetPixel(size.Width / 2, size.Height / 2).ToArgb());
            }
        }

        static byte[] Hex(string hex)
        {
            // RtfPicture allows CRLF inside a hex run, so those breaks are dropped first. "0a1B"
            // gives { 0x0A, 0x1B }, and an odd last digit is ignored.
            hex = hex.Replace("\r\n", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        static string[] Pictures(string file, string pattern)
        {
            // Returns group 1 of each match in file order, so the first picture saved comes first.
            return Regex.Matches(File.ReadAllText(file), pattern).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        const string HtmlPicture = "<br/><img src=\"data:image/png;base64,([A-Za-z0-9+/=]+)\"></img>";
        const string RtfPicture = @"\{\\pict\\pngblip\\picw\d+\\pich\d+\\hex ([0-9A-F\r\n]+)\}";

        /// <summary>
        /// Auto-save hides the overlay and closes every form 1.5 s later; waits for that, so it
        /// does not reach the next test's windows. Returns the tip shown meanwhile.
        /// </summary>
        static string WaitForAutoSaveExit(Overlay overlay)
        {
            // Takes the newest tip window and reads its private field "text" by reflection. The
            // result is null when no tip is open.
            Form tip = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "TipWindow");
            string text = tip == null ? null : (string)tip.GetType().GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tip);
            Assert.False(overlay.Visible);
            // Allows up to 5 s for the delayed exit, well above its 1.5 s.
            Assert.True(TestSupport.WaitFor(() => overlay.IsDisposed, 5000));
            return text;
        }

        /// <summary>
        /// A window of another UI thread that shows part of a tall picture and scrolls it by 30
        /// pixels a wheel notch, the way a document window does while the overlay's thread is busy.
        /// </summary>
        class ScrollWindow : Form
        {
            readonly Bitmap content;
            int top;

            public ScrollWindow(Bitmap content, Rectangle bounds)
            {
                this.content = content;
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                Bounds = bounds;
                ShowInTaskbar = false;
                // Mono sends the wheel to the focused window, so this one keeps the focus.
                var keepFocus = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
                keepFocus.Tick += (s, e) => { if (!Focused) Focus(); };
                FormClosed += (s, e) => keepFocus.Dispose();
            }

            protected override void OnMouseWheel(MouseEventArgs e)
            {
                // One notch (Delta 120) scrolls 30 pixels, and integer division makes a smaller
                // delta scroll nothing. top stays within 0..content.Height - ClientSize.Height, so
                // a 1000-row picture in a 300-pixel window stops at 700.
                top = Math.Max(0, Math.Min(content.Height - ClientSize.Height, top - e.Delta / 120 * 30));
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.DrawImageUnscaled(content, 0, -top);
            }
        }

        [Fact]
        public void S9_DelayedCaptureCountsDownThenShowsANewCaptureWithoutTheCountdown()
        {
            using (var overlay = Overlay.Start())
            {
                Form backdrop = null;
                bool countdownShown = false;
                // Half-way through the count: the overlay is hidden, the countdown shows, and a
                // new window opens.
                var during = new System.Windows.Forms.Timer { Interval = 500 };
                // Fires while the count runs. The backdrop opened here must appear only in the
                // capture taken after the count.
                during.Tick += (s, e) =>
                {
                    during.Dispose();
                    countdownShown = !overlay.Visible && Application.OpenForms.OfType<TimerForm>().Any(f => f.Visible);
                    backdrop = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, BackColor = Paint, Bounds = new Rectangle(40, 40, 200, 150), ShowInTaskbar = false };
                    backdrop.Show();
                };
                during.Start();
                var watch = Stopwatch.StartNew();
                // The click returns only after the count and the new capture, so the stopwatch
                // around it measures the whole delay.
                overlay.Part<ToolStripMenuItem>("s1ToolStripMenuItem").PerformClick();
                watch.Stop();
                // backdrop is still null if the timer never fired. using accepts null, so the
                // asserts below report that case.
                using (backdrop)
                {
                    Assert.True(countdownShown);
                    Assert.InRange(watch.ElapsedMilliseconds, 1250, 3000);
                    Assert.True(overlay.Visible);
                    Assert.Empty(Application.OpenForms.OfType<TimerForm>());
                    Point centre = new Point(App.AllScreenBitmap.Width / 2, App.AllScreenBitmap.Height / 2);
                    Assert.NotEqual(Color.FromArgb(48, 48, 48).ToArgb(), App.AllScreenBitmap.GetPixel(centre.X, centre.Y).ToArgb());
                    Assert.Equal(Paint.ToArgb(), App.AllScreenBitmap.GetPixel(100, 100).ToArgb());
                    // The overlay shows the capture dimmed, so the backdrop's green of 160 reads
                    // about 80, within 2.
                    Assert.True(TestSupport.WaitFor(() => { using (Bitmap shown = overlay.Screen()) return Math.Abs(shown.GetPixel(100, 100).G - 80) <= 2; }, 3000));
                }
            }
        }

        [Fact]
        public void S10_LongImageScrollsTheWindowBelowAndSavesTheStitchedRows()
        {
            string folder = TestSupport.NewFolder();
            using (Bitmap content = Tall(300, 1000))
            {
                ScrollWindow window = null;
                // The window runs its own STA message loop, so it keeps scrolling and repainting
                // while the overlay's thread is busy.
                var ui = new Thread(() => { window = new ScrollWindow(content, new Rectangle(100, 100, 300, 300)); Application.Run(window); });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                Assert.True(TestSupport.WaitFor(() => window != null && window.Visible));
                // Lets the window paint its first frame before the screen is captured.
                Thread.Sleep(300);
                var overlay = Overlay.Start("[Tutorial]", "LongImage=True", "[Switch]", "AutoSaveEnable=True", "[Data]", "AutoSaveFilename=" + folder + "/");
                // The selection is 200 by 200 and starts 10 pixels into the window and 50 rows
                // down.
                overlay.Drag(new Point(110, 150), new Point(310, 350));
                overlay.Part<ToolStripMenuItem>("longImageToolStripMenuItem").PerformClick();
                // The window belongs to the other thread, so it is closed through Invoke.
                window.Invoke(new Action(window.Close));
                Assert.True(ui.Join(5000));
                WaitForAutoSaveExit(overlay);
                using (var saved = new Bitmap(Directory.GetFiles(folder, "*.png").Single()))
                {
                    // Rows 50 to 949. The window stops at top 700, where the selection shows rows
                    // 750 to 949, so the stitched height is 900.
                    Assert.Equal(new Size(200, 900), saved.Size);
                    AssertRows(content, 50, saved);
                }
            }
        }

        [Fact]
        public void S5_AutoSaveWritesTheRegionToEachTargetShowsTheTipAndExits()
        {
            string folder = TestSupport.NewFolder();
            var tips = new System.Collections.Generic.List<string>();
            var targets = new System.Collections.Generic.List<string>();
            Size region = Size.Empty;
            foreach (string target in new[] { "shots.folder", "page.html", "notes.doc" })
            {
                using (TestSupport.ShowBackdrop(Paint, new Rectangle(0, 0, 400, 300)))
                {
                    var overlay = Overlay.Start("[Switch]", "AutoSaveEnable=True", "[Data]", "AutoSaveFilename=" + Path.Combine(folder, target));
                    overlay.Drag(new Point(50, 60), new Point(150, 120));
                    // Taken from the selection after the drag, not computed from the points, so
                    // the check matches whatever bounds the drag produced.
                    region = shot::telnevel.NoteManager.Selection.Bounds.Size;
                    overlay.Part<ToolStripMenuItem>("saveToolStripMenuItem").PerformClick();
                    targets.Add(AppSetting.AutoSaveFilename);
                    tips.Add(WaitForAutoSaveExit(overlay));
                }
            }
            // A ".folder" target becomes a folder of that name with a trailing slash, and the
            // setting is rewritten to it.
            Assert.Equal(Path.Combine(folder, "shots") + "/", targets[0]);
            // Expects the English texts, so the suite needs a non-Chinese UI culture.
            Assert.Equal(targets.Select(t => "Saved to: \"" + t + "\""), tips);

            string shot = Directory.GetFiles(targets[0]).Single();
            Assert.Matches(@"^Screenshot_\d{4}-\d\d-\d\d \d\d_\d\d_\d\d\.\d{3}\.png$", Path.GetFileName(shot));
            AssertPicture(File.ReadAllBytes(shot), region, Paint);

            Assert.StartsWith("<html><head><title>Screenshot</title></head><body><br/><img", File.ReadAllText(targets[1]));
            AssertPicture(Convert.FromBase64String(Pictures(targets[1], HtmlPicture).Single()), region, Paint);

            Assert.StartsWith(@"{\rtf1\ansi", File.ReadAllText(targets[2]));
            AssertPicture(Hex(Pictures(targets[2], RtfPicture).Single()), region, Paint);
        }

        [Fact]
        public void S5_PagesAndDocumentsGainOnePictureASaveBeforeTheirEnd()
        {
            string folder = TestSupport.NewFolder();
            string page = Path.Combine(folder, "page.html"), empty = Path.Combine(folder, "empty.html"), doc = Path.Combine(folder, "doc.doc");
            File.WriteAllText(page, "<html><body><p>notes</p></body></html>");
            File.WriteAllText(empty, "");
            var overlay = Overlay.Start("[Switch]", "AutoSaveEnable=True");
            using (var red = new Bitmap(8, 4))
            using (var blue = new Bitmap(8, 4))
            {
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                using (Graphics g = Graphics.FromImage(blue)) g.Clear(Color.Blue);
                foreach (var save in new[] { Tuple.Create(page, red), Tuple.Create(page, blue), Tuple.Create(empty, red), Tuple.Create(doc, red), Tuple.Create(doc, blue) })
                {
                    AppSetting.AutoSaveFilename = save.Item1;
                    overlay.Save(save.Item2);
                }
            }
            WaitForAutoSaveExit(overlay);
            // Every save started its own exit; the last ones follow the first within moments.
            TestSupport.WaitFor(() => false, 500);

            string[] pictures = Pictures(page, HtmlPicture);
            Assert.Equal(2, pictures.Length);
            Assert.StartsWith("<html><body><p>notes</p><br/><img", File.ReadAllText(page));
            Assert.EndsWith("></img></body></html>", File.ReadAllText(page));
            AssertPicture(Convert.FromBase64String(pictures[0]), new Size(8, 4), Color.Red);
            AssertPicture(Convert.FromBase64String(pictures[1]), new Size(8, 4), Color.Blue);
            Assert.StartsWith("<html><head><title>Screenshot</title></head><body><br/><img", File.ReadAllText(empty));
            Assert.Single(Pictures(empty, HtmlPicture));

            string rtf = File.ReadAllText(doc);
            Assert.StartsWith("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}\r\n\\viewkind4\\uc1\\pard\\qc\\f0\\fs32 Screenshot\\par{\\pict", rtf);
            // The document keeps a closing brace per picture block and per document, plus the
            // final character that follows them.
            Assert.EndsWith("}\r\n}\r\n\0", rtf);
            pictures = Pictures(doc, RtfPicture);
            Assert.Equal(2, pictures.Length);
            AssertPicture(Hex(pictures[0]), new Size(8, 4), Color.Red);
            AssertPicture(Hex(pictures[1]), new Size(8, 4), Color.Blue);
        }
    }
}
