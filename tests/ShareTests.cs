/*
 * These tests exercise sharing from end to end: the program answers HTTP on App.ListenPort, raw
 * TCP requests read back the share page, the PNG and a shared file, and zbarimg reads the URL out
 * of the QR image. Send writes a request over loopback and splits the reply at the first blank
 * line into head and body, and Get wraps it for GET. WhileQrShown pairs a client thread with the
 * modal QR window: the thread waits for the window, runs the requests and makes sure the window is
 * hidden so the modal call returns. Other tests drive HttpProcessor and NoteHttpServer directly on
 * a free port and reach a private URL matcher through reflection.
 */
extern alias shot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using App = shot::telnevel.App;
using HttpProcessor = shot::telnevel.HttpProcessor;
using Lang = shot::telnevel.Lang;
using NoteDrawTypeControl = shot::telnevel.NoteDrawTypeControl;
using NoteForm = shot::telnevel.NoteForm;
using NoteHttpServer = shot::telnevel.NoteHttpServer;
using NoteManager = shot::telnevel.NoteManager;
using QrCodeForm = shot::telnevel.QrCodeForm;

namespace telnevel.Tests
{
    public class ShareTests
    {
        /// <summary>
        /// A raw HTTP exchange: the head up to the blank line and the body bytes after it.
        /// </summary>
        class Reply
        {
            public string Head = "";
            public byte[] Body = new byte[0];
            public string Text { get { return Encoding.UTF8.GetString(Body); } }
            public string Header(string name)
            {
                // The name must follow a CRLF, so the status line never matches, and it is used as
                // a regex pattern as it stands. The value runs up to the next CR: in a head with
                // "\r\nContent-Type: image/png" the name Content-Type gives "image/png". A missing
                // header gives null.
                Match m = Regex.Match(Head, "\r\n" + name + ": ([^\r]*)");
                return m.Success ? m.Groups[1].Value : null;
            }
        }

        static Reply Send(int port, string request)
        {
            var all = new MemoryStream();
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 5000;
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.UTF8.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                // CopyTo reads until the server closes the connection. ReceiveTimeout makes a read
                // that gets nothing for 5 s throw instead of hanging the test.
                stream.CopyTo(all);
            }
            byte[] data = all.ToArray();
            // ASCII decoding yields one character per byte, so the string index of the blank line
            // is also its byte offset, and the body can be cut from the raw bytes.
            int end = Encoding.ASCII.GetString(data).IndexOf("\r\n\r\n", StringComparison.Ordinal);
            // With no blank line the whole reply becomes the head and the body stays empty. A
            // connection closed with no reply gives Head "", which the malformed-request tests
            // check for.
            if (end < 0) return new Reply { Head = Encoding.ASCII.GetString(data) };
            return new Reply { Head = Encoding.ASCII.GetString(data, 0, end), Body = data.Skip(end + 4).ToArray() };
        }

        static Reply Get(string path, int port = 0)
        {
            // A port of 0 means the program's own share port.
            return Send(port == 0 ? App.ListenPort : port, "GET " + path + " HTTP/1.1\r\nHost: phone\r\n\r\n");
        }

        static int FreePort()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener releases that port for
            // the server under test.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the requests on a background thread once the QR window is up, while the
        /// caller's action holds the modal dialog; pumps messages until they are done, since the
        /// image is rendered on the UI thread. A failure hides the window so nothing hangs.
        /// </summary>
        static void WhileQrShown(QrCodeForm qr, Action show, Action requests)
        {
            Exception failure = null;
            var client = new Thread(() =>
            {
                try
                {
                    // Visible is polled from this client thread for up to 10 s, because the test
                    // thread is blocked inside show.
                    if (!SpinWait.SpinUntil(() => qr.Visible, 10000)) throw new TimeoutException("QR window not shown");
                    requests();
                    // The test expects the program to hide the window in answer to the requests,
                    // so a window still up here counts as a failure.
                    if (qr.Visible) throw new Exception("the requests left the QR window up");
                }
                catch (Exception e) { failure = e; }
                // Hide is marshalled to the UI thread, which ends the modal loop and lets show
                // return.
                if (qr.Visible) qr.BeginInvoke(new MethodInvoker(qr.Hide));
            }) { IsBackground = true };
            client.Start();
            show();
            // This waits up to 20 s for the client thread while pumping messages, so the thread's
            // work on the UI thread can run.
            Assert.True(TestSupport.WaitFor(() => !client.IsAlive, 20000));
            // The client's exception is rethrown on the test thread, so xunit reports it as this
            // test's failure.
            if (failure != null) throw new Exception("client failed", failure);
        }

        static string Decode(Image code)
        {
            string file = Path.Combine(TestSupport.NewFolder(), "code.png");
            code.Save(file);
            // With --raw -q, zbarimg prints only the decoded text. The tool must be on the PATH.
            var zbar = Process.Start(new ProcessStartInfo("zbarimg", "--raw -q " + file)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Standard output is read to the end before WaitForExit, so the child cannot block on
            // a full pipe.
            string text = zbar.StandardOutput.ReadToEnd().Trim();
            zbar.WaitForExit();
            return text;
        }

        [Fact]
        public void S8_QrButtonSharesTheAnnotatedSelection()
        {
            // A white 400x400 backdrop at the screen origin gives the capture known content. The
            // settings give a 5-pixel green pen.
            using (TestSupport.ShowBackdrop(Color.White, new Rectangle(0, 0, 400, 400)))
            using (var overlay = Overlay.Start("[UserSetting]", "SelectedPenWidth=5", "SelectedColor=#00FF00"))
            {
                // Low enough that the info panel goes above the selection, clear of the toolbar.
                overlay.Drag(new Point(50, 150), new Point(250, 300));
                var tools = overlay.Part<NoteDrawTypeControl>("ToolType");
                overlay.Tool("btnRectangle");
                // The rectangle runs from (80,180) to (150,250). The selection starts at (50,150),
                // so in the image the rectangle spans (30,30) to (100,100).
                overlay.Drag(new Point(80, 180), new Point(150, 250));
                var qr = overlay.Part<QrCodeForm>("m_QrCodeForm");

                Reply page = null, png = null, other = null;
                WhileQrShown(qr, tools.btnQrCode.PerformClick, () =>
                {
                    string id = "/" + App.IdCode;
                    page = Get(id + ".html");
                    png = Get(id + ".png");
                    other = Get("/favicon.ico");
                });

                Assert.True(tools.Visible);
                string url = Decode(qr.pbImage.Image);
                Assert.Equal(App.get_html_url(), url);
                Assert.Matches(@"^http://\d+\.\d+\.\d+\.\d+:" + App.ListenPort + "/" + App.IdCode + @"\.html$", url);

                Assert.Contains("src=\"" + App.get_png_url() + "\"", page.Text);
                Assert.Equal("image/png", png.Header("Content-Type"));
                Assert.Equal(png.Body.Length.ToString(), png.Header("Content-Length"));
                using (var image = new Bitmap(new MemoryStream(png.Body)))
                {
                    // The drag from (50,150) to (250,300) gives a selection 200 wide and 150 high.
                    Assert.Equal(new Size(200, 150), image.Size);
                    // (30,65) lies on the rectangle's left edge halfway down, and (65,65) lies
                    // inside it, where the white backdrop should still show.
                    Color edge = image.GetPixel(30, 65), inside = image.GetPixel(65, 65);
                    // Loose bounds leave room for anti-aliasing while still requiring green.
                    Assert.True(edge.G > 200 && edge.R < 80, edge.ToString());
                    Assert.Equal(Color.White.ToArgb(), inside.ToArgb());
                }
                Assert.StartsWith("HTTP/1.0 200", other.Head);
                Assert.Contains(Lang.t("ShareExpired"), other.Text);

                // Once the window has closed, the toolbar takes a real click on its QR button again.
                Point button = tools.btnQrCode.Owner.PointToScreen(new Point(tools.btnQrCode.Bounds.X + tools.btnQrCode.Width / 2, tools.btnQrCode.Bounds.Y + tools.btnQrCode.Height / 2));
                // xdotool sends a real click at the centre of the button in screen coordinates.
                // Process.Start returns at once, so the window opens while WhileQrShown pumps
                // messages.
                WhileQrShown(qr, () => Process.Start("sh", "-c \"xdotool mousemove " + button.X + " " + button.Y + "; sleep 0.3; xdotool click 1\""),
                    () => Get("/" + App.IdCode + ".html"));
            }
        }

        [Fact]
        public void S8_FileToMobileServesTheChosenFile()
        {
            // The space in the name checks that the file URL carries it percent-encoded.
            string file = Path.Combine(TestSupport.NewFolder(), "my notes.pdf");
            var bytes = new byte[20000];
            // The fixed seed makes the 20000 content bytes the same on every run.
            new Random(4).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            using (var overlay = Overlay.Start())
            {
                var qr = overlay.Part<QrCodeForm>("m_QrCodeForm");
                // With App.filename set, show_qr_code(true) shares this file, and the page links
                // to it.
                App.filename = file;
                Reply page = null, got = null;
                WhileQrShown(qr, () => overlay.show_qr_code(true), () =>
                {
                    page = Get("/" + App.IdCode + ".html");
                    got = Get("/" + App.IdCode + "/my%20notes.pdf");
                });

                Assert.Contains("href=\"" + App.get_file_url() + "\"", page.Text);
                // The content type follows the .pdf extension.
                Assert.Equal("application/pdf", got.Header("Content-Type"));
                Assert.Equal("20000", got.Header("Content-Length"));
                Assert.Equal(bytes, got.Body);
            }
        }

        [Fact]
        public void S8_BusyPortDisablesTheQrButtonAndTheOverlayGoesOn()
        {
            // This runs first so the listener below can bind App.ListenPort.
            Overlay.ReleaseEarlierOverlays();
            // Binding the share port on every address leaves the overlay's server unable to bind
            // it.
            var blocker = new TcpListener(IPAddress.Any, App.ListenPort);
            blocker.Start();
            try
            {
                using (var overlay = Overlay.Start())
                {
                    var button = overlay.Part<NoteDrawTypeControl>("ToolType").btnQrCode;
                    // When the port is busy, the button is disabled with empty text, yet the
                    // overlay itself still opens.
                    Assert.False(button.Enabled);
                    Assert.Equal("", button.Text);
                    Assert.True(overlay.Visible);
                }
            }
            finally
            {
                blocker.Stop();
            }
        }

        [Fact]
        public void S13_AboutShowsTheSupportCodeWithoutAShareCode()
        {
            using (var overlay = Overlay.Start())
            {
                var qr = overlay.Part<QrCodeForm>("m_QrCodeForm");
                bool? codeShown = null, supportShown = null;
                Image support = null;
                // A WinForms timer ticks on the UI thread. It can therefore read and hide the QR
                // window while PerformClick blocks in the window's modal loop, and Hide ends that
                // loop.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    if (!qr.Visible) return;
                    timer.Stop();
                    codeShown = TestSupport.Field<Panel>(qr, "panel1").Visible;
                    supportShown = TestSupport.Field<Panel>(qr, "m_SupportPanel").Visible;
                    support = TestSupport.Field<PictureBox>(qr, "m_SupportImage").Image;
                    qr.Hide();
                };
                timer.Start();
                overlay.Part<ToolStripMenuItem>("aboutToolStripMenuItem").PerformClick();

                Assert.False(codeShown);
                Assert.True(supportShown);
                Assert.Null(qr.pbImage.Image);
                Assert.Equal(shot::telnevel.Properties.Resources.SupportQrZh.Size, support.Size);
            }
        }

        /// <summary>
        /// Records what HttpProcessor hands over and answers 200 with no body.
        /// </summary>
        class Recorder : shot::telnevel.HttpServer
        {
            public readonly List<string> Seen = new List<string>();
            public Hashtable Headers;
            public Recorder(int port) : base(port) { }
            public override void handleGETRequest(HttpProcessor p)
            {
                // Seen is locked on each add because requests may be handled off the test thread.
                lock (Seen) Seen.Add(p.http_method + " " + p.http_url + " " + p.http_protocol_versionstring);
                Headers = p.httpHeaders;
                p.WriteHeaders(200);
            }
            public override void handlePOSTRequest(HttpProcessor p, StreamReader body)
            {
                lock (Seen) Seen.Add("POST " + body.ReadToEnd());
                p.WriteHeaders(200);
            }
        }

        [Fact]
        public void HttpProcessorParsesRequestsAndDropsMalformedOnes()
        {
            int port = FreePort();
            var server = new Recorder(port);
            // listen runs on a background thread, so it cannot keep the test process alive. The
            // server is closed in the finally block.
            new Thread(server.listen) { IsBackground = true }.Start();
            try
            {
                // The lowercase "get" is recorded as "GET". "h:1" keeps its own colon, and the
                // spaces after "X-Pad:" are dropped, so the value is "v a".
                Reply ok = Send(port, "get /a%20b?q=1 HTTP/1.1\r\nHost: h:1\r\nX-Pad:   v a\r\n\r\n");
                // The reply is HTTP/1.0 and closes the connection, so CopyTo in Send ends.
                Assert.Equal("HTTP/1.0 200 OK\r\nConnection: close", ok.Head);
                Assert.Equal("GET /a%20b?q=1 HTTP/1.1", server.Seen[0]);
                Assert.Equal("h:1", server.Headers["Host"]);
                Assert.Equal("v a", server.Headers["X-Pad"]);

                // Only the 5 bytes given by Content-Length reach the handler, and the trailing
                // "XX" is ignored.
                Send(port, "POST /p HTTP/1.1\r\nContent-Length: 5\r\n\r\nhelloXX");
                Assert.Equal("POST hello", server.Seen[1]);

                // The three bad requests are a doubled space in the request line, a header line
                // with no colon, and a Content-Length one byte over 10 MiB (10485760). Each one
                // gets the connection closed with no reply.
                foreach (string bad in new[] {
                    "GET  /doubled HTTP/1.1\r\n\r\n",
                    "GET / HTTP/1.1\r\nNoColon\r\n\r\n",
                    "POST / HTTP/1.1\r\nContent-Length: 10485761\r\n\r\n" })
                {
                    Assert.Equal("", Send(port, bad).Head);
                }
                // The count is still 2, so no bad request reached a handler.
                Assert.Equal(2, server.Seen.Count);
            }
            finally
            {
                server.close();
            }
        }

        [Fact]
        public void NoteHttpServerAnswersOnlyShareUrlsAndDropsPosts()
        {
            int port = FreePort();
            var server = new NoteHttpServer(port);
            var handled = new List<string>();
            // The handler is called only for URLs that NoteHttpServer accepts.
            server.HandleRequest += (s, p) => { lock (handled) handled.Add(p.http_url); p.WriteHeaders(200); };
            new Thread(server.listen) { IsBackground = true }.Start();
            try
            {
                Get("/" + App.IdCode + ".png", port);
                Assert.Equal(new[] { "/" + App.IdCode + ".png" }, handled);

                // A POST, even to the share page, gets no reply and never reaches the handler.
                Reply post = Send(port, "POST /" + App.IdCode + ".html HTTP/1.1\r\nContent-Length: 3\r\n\r\nabc");
                Assert.Equal("", post.Head);
                Assert.Single(handled);
            }
            finally
            {
                server.close();
            }
        }

        [Fact]
        public void IsRequestForMatchesOnlyTheWholePathOfTheUrl()
        {
            // IsRequestFor is private and static, so it is fetched by reflection.
            MethodInfo method = typeof(NoteForm).GetMethod("IsRequestFor", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, string, bool> isFor = (url, path) => (bool)method.Invoke(null, new object[] { url, path });
            const string file = "http://192.0.2.2:8080/abc/my%20notes.pdf";

            Assert.True(isFor("http://192.0.2.2:8080/abc.html", "/abc.html"));
            // Matching needs the whole URL path: a tail of the path fails, a decoded space fails,
            // a missing leading slash fails, and an empty URL fails.
            Assert.False(isFor(file, "/my%20notes.pdf"));
            Assert.False(isFor(file, "/abc/my notes.pdf"));
            Assert.False(isFor(file, "abc/my%20notes.pdf"));
            Assert.False(isFor("", "/abc.html"));
        }
    }
}
