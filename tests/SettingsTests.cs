/*
 * Tests the settings dialog, the program's start of the key-mapping service, and the telemetry
 * client's bucketing, queue and uploads. TelemetryClient keeps static state, a queue file and one
 * upload thread for the whole run, so each telemetry test goes through WithCollector, which serves
 * a local HTTP listener and starts and ends with telemetry off. Settings go through the static
 * IniFile.path, pointed at a new conf.ini by each test.
 */
extern alias shot;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using App = shot::telnevel.App;
using AppSetting = shot::telnevel.AppSetting;
using IniFile = shot::telnevel.IniFile;
using Lang = shot::telnevel.Lang;
using Setting = shot::telnevel.Setting;
using TelemetryClient = shot::telnevel.TelemetryClient;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared in this namespace so the compiler, which finds the attribute by its full name, runs
    /// OwnDataHome once when the test assembly loads, before any test.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace telnevel.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// TelemetryClient keeps its queue and id under XDG_DATA_HOME, and fixes that folder when
        /// any test first touches it: so it is pointed at a folder of this run before all tests.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OwnDataHome()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestSupport.NewFolder());
        }

        [Fact]
        public void S11_SubmitRefusesAHotKeyWithoutCtrlOrAltThenStoresEveryValue()
        {
            string error = null, afterRefusal = null, before = null;
            using (var overlay = Overlay.Start("[Data]", "HotKeyName=Ctrl+D"))
            {
                // Into the [Switch] section NewSettings writes: a second one would not be read.
                IniFile.WriteBoolValue("Switch", "HotKeyEnable", false);
                // The file as it stands, kept to show that the refused submit writes nothing.
                before = File.ReadAllText(IniFile.path);
                // The settings menu item opens the dialog modally, so this timer does the work
                // from inside the dialog's message loop; it waits for the dialog to be visible and
                // is disposed before acting so it runs once.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    Setting dialog = Application.OpenForms.OfType<Setting>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Dispose();
                    // Clearing Ctrl leaves the hotkey as a bare D, which Submit must refuse,
                    // filling the error label without writing.
                    TestSupport.Field<shot::telnevel.NoteLabelCode>(dialog, "lcCtrl").Checked = false;
                    TestSupport.Field<Button>(dialog, "btnSubmit").PerformClick();
                    error = TestSupport.Field<Label>(dialog, "lbError").Text;
                    afterRefusal = File.ReadAllText(IniFile.path);
                    // The second submit sets Ctrl+Shift+S and flips each of the four check boxes
                    // from what the file gave.
                    TestSupport.Field<shot::telnevel.NoteLabelCode>(dialog, "lcCtrl").Checked = true;
                    TestSupport.Field<shot::telnevel.NoteLabelCode>(dialog, "lcShift").Checked = true;
                    TestSupport.Field<ComboBox>(dialog, "cbAlphabel").Text = "S";
                    foreach (string box in new[] { "cbRemenberRegion", "cbShowColor", "cbScaleAnnotationsWithDpi", "cbAutoSave" })
                        TestSupport.Field<CheckBox>(dialog, box).Checked = !TestSupport.Field<CheckBox>(dialog, box).Checked;
                    TestSupport.Field<Button>(dialog, "btnSubmit").PerformClick();
                    // Closing the dialog if Submit left it open lets the PerformClick below
                    // return.
                    if (dialog.Visible) dialog.Close();
                };
                timer.Start();
                // Returns only once the dialog has closed.
                overlay.Part<ToolStripMenuItem>("设置ToolStripMenuItem").PerformClick();
            }
            try
            {
                Assert.Equal(Lang.t("HotKeyModifierRequired"), error);
                Assert.Equal(before, afterRefusal);
                Assert.Equal("Ctrl+Shift+S", IniFile.ReadStringValue("Data", "HotKeyName", ""));
                // Each flipped box reads back as the opposite of its starting value; HotKeyEnable
                // keeps the false written before the dialog opened.
                Assert.True(IniFile.ReadBoolValue("Switch", "RemenberRegionEnable", false));
                Assert.True(IniFile.ReadBoolValue("Switch", "ShowColorNameEnable", false));
                Assert.False(IniFile.ReadBoolValue("Switch", "ScaleAnnotationsWithDpi", true));
                Assert.True(IniFile.ReadBoolValue("Switch", "AutoSaveEnable", false));
                Assert.False(IniFile.ReadBoolValue("Switch", "HotKeyEnable", true));
                Assert.False(IniFile.ReadBoolValue("Switch", "TelemetryEnabled", true));
            }
            finally
            {
                // Two options are cached in statics: let the next test read them from its own file.
                foreach (string cached in new[] { "m_InitShowColorNameEnable", "m_InitScaleAnnotationsWithDpi" })
                    typeof(AppSetting).GetField(cached, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        [Fact]
        public void S1_ProgramStartsKeymapServiceFromItsOwnFolder()
        {
            // screenshot.exe copied into a folder of its own, next to a stand-in keymapservice.exe
            // that notes the folder it runs in; the program is started from another folder.
            string folder = TestSupport.NewFolder();
            // Copies everything beside the program except keymapservice files, so the only
            // keymapservice.exe in the new folder is the fake.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(App).Assembly.Location)))
                if (!Path.GetFileName(file).StartsWith("keymapservice"))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(folder, "conf.ini"), "[Switch]\nHotKeyEnable=True\nTelemetryEnabled=False\n");
            string fake = Path.Combine(folder, "keymapservice.exe");
            // The fake writes its working directory to started.txt relative to that directory, so
            // the marker showing up in folder and holding folder's path proves it ran there.
            File.WriteAllText(fake, "#!/bin/sh\npwd > started.txt\n");
            Process.Start("chmod", "+x " + fake).WaitForExit();
            string marker = Path.Combine(folder, "started.txt");

            // The program runs under mono from a different working directory, so only a lookup by
            // the program's own folder can find the fake.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "screenshot.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = TestSupport.NewFolder()
            };
            using (Process program = Process.Start(info))
            {
                try
                {
                    Assert.True(TestSupport.WaitFor(() => File.Exists(marker) && File.ReadAllText(marker).Length > 0, 20000));
                    Assert.Equal(folder, File.ReadAllText(marker).Trim());
                }
                finally
                {
                    // The program keeps running, so it is killed and waited for whatever the
                    // assertions found.
                    if (!program.HasExited) program.Kill();
                    program.WaitForExit();
                }
            }
        }

        [Fact]
        public void S12_BucketDurationBounds()
        {
            // Bounds in seconds: 1 is still under_1_second, 2 and 5 bound the first range, 6 and
            // 30 the second, and 31 is the first over 30.
            var expected = new Dictionary<int, string>
            {
                { 1, "under_1_second" },
                { 2, "1_to_5_seconds" }, { 5, "1_to_5_seconds" },
                { 6, "6_to_30_seconds" }, { 30, "6_to_30_seconds" },
                { 31, "over_30_seconds" }
            };
            foreach (var pair in expected)
                Assert.Equal(pair.Value, TelemetryClient.BucketDuration(pair.Key));
        }

        /// <summary>
        /// Read once after OwnDataHome has run, so it lies in this run's data folder.
        /// </summary>
        static readonly string Queue = (string)typeof(TelemetryClient).GetField("QueuePath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Runs a telemetry test with a plain HTTP server on 127.0.0.1 (one request a connection;
        /// the handler gets each request's path and body and answers with a status), from an
        /// empty queue; the queue is left empty, as the upload thread is shared by all tests.
        /// </summary>
        static void WithCollector(Action<string, string, Action<int>> handle, Action<int> test)
        {
            TelemetryClient.SetEnabled(false);
            // Port 0 lets the system pick a free port, which is handed to the test.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The accept loop ends when listener.Stop in finally makes AcceptTcpClient throw,
            // which the empty catch swallows; as a background thread it does not keep the process
            // alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (var reader = new StreamReader(client.GetStream()))
                        {
                            // The request line is "METHOD path VERSION", so the second
                            // space-separated token is the path; headers run to the blank line,
                            // and Content-Length, 15 characters with its colon, gives the body
                            // length, 0 if absent.
                            string path = reader.ReadLine().Split(' ')[1];
                            int length = 0;
                            for (string line; (line = reader.ReadLine()) != "";)
                                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                    length = int.Parse(line.Substring(15));
                            var body = new char[length];
                            // Read may return fewer characters than asked, so it loops until the
                            // whole body is in.
                            for (int read = 0; read < length;) read += reader.Read(body, read, length - read);
                            // The handler answers through the callback, which writes a bare status
                            // line with an empty body; the connection closes when the using block
                            // ends.
                            handle(path, new string(body), status =>
                            {
                                byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                                client.GetStream().Write(answer, 0, answer.Length);
                            });
                        }
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            try { test(((IPEndPoint)listener.LocalEndpoint).Port); }
            finally
            {
                listener.Stop();
                // Telemetry is switched off again so the next test starts from the same state.
                TelemetryClient.SetEnabled(false);
            }
        }

        /// <summary>
        /// Telemetry on, posting to 127.0.0.1 at the given port.
        /// </summary>
        static void PostTo(int port)
        {
            // Writes a new conf.ini turning telemetry on with the endpoint at that port and path,
            // then turns the client on.
            IniFile.path = Path.Combine(TestSupport.NewFolder(), "conf.ini");
            File.WriteAllText(IniFile.path, "[Switch]\nTelemetryEnabled=True\n[Data]\nTelemetryEndpoint=http://127.0.0.1:" + port + "/api/v1/screenshot/events\n");
            TelemetryClient.SetEnabled(true);
        }

        static bool Wait(Func<bool> condition)
        {
            // Polls every 20 ms for up to 500 tries, about ten seconds, and returns the
            // condition's final value.
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(20);
            return condition();
        }

        static int Events(string body)
        {
            // Counts events by splitting on the key: a body with two "event_name" keys splits into
            // three parts, giving 2.
            return body.Split(new[] { "\"event_name\":" }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void S12_EventReachesTheListenerNamedInTheSettings()
        {
            var received = new List<string>();
            WithCollector((path, body, answer) => { lock (received) received.Add(path + " " + body); answer(200); }, port =>
            {
                PostTo(port);
                TelemetryClient.Track("image_saved", new Dictionary<string, string> { { "format", "png" } });
                // Flush must succeed within ten seconds, after which the sent event leaves the
                // queue and the queue file disappears.
                Assert.True(TelemetryClient.Flush(10000));
                Assert.True(Wait(() => !File.Exists(Queue)));
                // The installation id is read from installation.id beside the queue and must match
                // the one sent.
                string id = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Queue), "installation.id"));
                string request = Assert.Single(received);
                Assert.StartsWith("/api/v1/screenshot/events {\"events\":[{", request);
                Assert.Contains("\"event_name\":\"image_saved\"", request);
                Assert.Contains("\"installation_id\":\"" + id + "\"", request);
                Assert.Contains("\"properties\":{\"format\":\"png\"}", request);
            });
        }

        [Fact]
        public void S12_QueueKeepsTheNewest500FromTmpUntilTheCollectorAnswersThenSendsBatchesOf20()
        {
            var batches = new List<int>();
            WithCollector((path, body, answer) => { lock (batches) batches.Add(Events(body)); answer(200); }, port =>
            {
                // Only the .tmp is left, as after a crash while the queue file was being replaced;
                // it is read the way Initialize reads it at start. Nothing listens at port 1.
                PostTo(1);
                File.WriteAllLines(Queue + ".tmp", Enumerable.Range(0, 501).Select(i => "{\"event_name\":\"e" + i + "\"}"));
                typeof(TelemetryClient).GetMethod("LoadQueue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                // The 501 loaded events plus "newest" make 502; the oldest two, e0 and e1, are
                // dropped, so the file keeps e2 first and "newest" last.
                TelemetryClient.Track("newest");
                string[] kept = File.ReadAllLines(Queue);
                Assert.Equal(500, kept.Length);
                Assert.Equal("{\"event_name\":\"e2\"}", kept[0]);
                Assert.Contains("\"event_name\":\"newest\"", kept[499]);
                // Loading the .tmp also removes it.
                Assert.False(File.Exists(Queue + ".tmp"));

                PostTo(port);
                TelemetryClient.Flush(10000);
                // The queue file is briefly missing while it is replaced; the .tmp is then there.
                Assert.True(Wait(() => !File.Exists(Queue) && !File.Exists(Queue + ".tmp")));
                // Once the collector answers 200, the 500 queued events go up in 25 batches of 20.
                lock (batches) Assert.Equal(Enumerable.Repeat(20, 25), batches);
            });
        }

        [Fact]
        public void S12_DisablingDuringAnUploadLeavesTheClearedQueueAlone()
        {
            var received = new List<string>();
            object uploadLock = typeof(TelemetryClient).GetField("SyncRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            WithCollector((path, body, answer) =>
            {
                lock (received) received.Add(body);
                // From the second request on the collector answers 503, so whatever is sent then
                // stays queued.
                if (received.Count > 1) { answer(503); return; }
                // The first upload is answered, then telemetry is switched off and on again, as in
                // Settings, before the uploader may act on the answer.
                lock (uploadLock)
                {
                    answer(200);
                    // The pause gives the uploader time to receive the 200 while the lock is still
                    // held.
                    Thread.Sleep(300);
                    AppSetting.TelemetryEnabled = false;
                    TelemetryClient.SetEnabled(false);
                    AppSetting.TelemetryEnabled = true;
                    TelemetryClient.SetEnabled(true);
                    TelemetryClient.Track("after");
                }
            }, port =>
            {
                PostTo(port);
                TelemetryClient.Track("before");
                // The second upload must carry only "after", and the 200 for the first upload must
                // not remove "after" from the queue, which keeps it as its only line.
                Assert.True(Wait(() => received.Count >= 2));
                Assert.Equal(1, Events(received[1]));
                Assert.Contains("\"event_name\":\"after\"", received[1]);
                Assert.Contains("\"event_name\":\"after\"", Assert.Single(File.ReadAllLines(Queue)));
            });
        }
    }
}
