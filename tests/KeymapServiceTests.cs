/*
 * Tests the key-mapping program through the keymap alias: its entry point started and stopped on
 * threads, hotkeys tied to a HandleForm window's lifetime, launching the screenshot program on a
 * window message, and the version, shortcut-text and IniFile helpers. IniFile.path is static, so
 * each test that reads settings first points it at a new file from TestSupport.NewSettings.
 */
extern alias keymap;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using HandleForm = keymap::telnevel.HandleForm;
using HotKey = keymap::telnevel.HotKey;
using IniFile = keymap::telnevel.IniFile;
using VersionController = keymap::telnevel.VersionController;
using VersionTranslator = keymap::telnevel.VersionTranslator;

namespace telnevel.Tests
{
    public class KeymapServiceTests
    {
        /// <summary>
        /// HandleForm with its message handler in reach, as Windows would call it.
        /// </summary>
        class HotKeyWindow : HandleForm
        {
            /// <summary>
            /// Builds the message from this window's Handle, the message number and the id as
            /// wParam, then hands it to the protected WndProc by reference, as the message loop
            /// would.
            /// </summary>
            public void Send(int msg, int id)
            {
                Message m = Message.Create(Handle, msg, new IntPtr(id), IntPtr.Zero);
                WndProc(ref m);
            }
        }

        static void RunMain(params string[] args)
        {
            // The argument array is wrapped in an object array so Main receives it as its single
            // string[] parameter; the call blocks until Main returns.
            typeof(HandleForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void K1_StartExitsAtOnceWithHotKeysOff()
        {
            IniFile.path = TestSupport.NewSettings("[Switch]", "HotKeyEnable=False");
            var main = new Thread(() => RunMain());
            main.Start();
            Assert.True(main.Join(5000));
        }

        [Fact]
        public void K1_K4_StartRunsUntilStopped()
        {
            IniFile.path = TestSupport.NewSettings("[Data]", "HotKeyName=Ctrl+Alt+F9");
            var main = new Thread(() => RunMain());
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // Still running after 1.5 seconds shows Main stays up with hotkeys on; a second run
            // with --STOP must then end it within five seconds.
            Assert.False(main.Join(1500));
            RunMain("--STOP");
            Assert.True(main.Join(5000));
        }

        [Fact]
        public void K2_RegistersPrintScreenAndTheSettingsKey()
        {
            IniFile.path = TestSupport.NewSettings("[Data]", "HotKeyName=Ctrl+Shift+F8");
            using (var form = new HotKeyWindow())
            {
                form.Show();
                // While the form is shown, Print Screen as id 1 and the settings' Ctrl+Shift+F8 as
                // id 2 cannot be registered again on another handle, as the form holds them.
                Assert.False(HotKey.RegisterHotKey(new IntPtr(7), 1, HotKey.KeyModifiers.None, Keys.Snapshot));
                Assert.False(HotKey.RegisterHotKey(new IntPtr(7), 2, HotKey.KeyModifiers.Ctrl | HotKey.KeyModifiers.Shift, Keys.F8));
                form.Close();
            }
            // After Close, Print Screen is free again; it is unregistered at once so later tests
            // can take it.
            Assert.True(HotKey.RegisterHotKey(new IntPtr(7), 1, HotKey.KeyModifiers.None, Keys.Snapshot));
            Assert.True(HotKey.UnregisterHotKey(new IntPtr(7), 1));
        }

        [Fact]
        public void K3_HotKeyStartsScreenshotFromItsFolder()
        {
            string folder = TestSupport.NewFolder();
            string marker = Path.Combine(folder, "started.txt");
            string fake = Path.Combine(folder, "screenshot.exe");
            // Each launch of the fake appends its first argument to started.txt, so the marker
            // gains one line per launch; chmod makes it runnable.
            File.WriteAllText(fake, "#!/bin/sh\necho \"$1\" >> \"" + marker + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + fake).WaitForExit();
            string saved = VersionController.LocalFilename;
            // LocalFilename is static, so it is swapped for the fake and restored in finally.
            VersionController.LocalFilename = fake;
            try
            {
                using (var form = new HotKeyWindow())
                {
                    form.Send(786, 1003);
                    Assert.True(TestSupport.WaitFor(() => File.Exists(marker)));
                    // Message 786 with id 1003 has launched the program; id 1004 and message 787
                    // must not, and the half-second sleep lets any launch they caused reach the
                    // marker before lines are counted.
                    form.Send(786, 1004);
                    form.Send(787, 1001);
                    Thread.Sleep(500);
                    Assert.Single(File.ReadAllLines(marker));
                }
            }
            finally
            {
                VersionController.LocalFilename = saved;
            }
        }

        [Fact]
        public void K5_VersionTranslatorConvertsBothWays()
        {
            // Each part fills one byte, highest first: 1·2^24 + 2·2^16 + 3·2^8 + 4 = 16909060; for
            // "1.2" the missing parts count as zero, giving 16777216 + 131072 = 16908288.
            Assert.Equal("1.2.3.4", VersionTranslator.ToStrVersion(16909060));
            Assert.Equal(16909060u, VersionTranslator.ToUIntVersion("1.2.3.4"));
            Assert.Equal(16908288u, VersionTranslator.ToUIntVersion("1.2"));
        }

        [Fact]
        public void ShortcutKeyReadsAndWritesTheTextForm()
        {
            // Modifiers are read in any order and the doubled plus still yields S; ToString writes
            // Ctrl before Shift, and text with no letter gets D.
            var key = HandleForm.ShortcutKey.FromString("Shift+Ctrl++S");
            Assert.True(key.Ctrl && key.Shift && !key.Alt && !key.Win);
            Assert.Equal(Keys.S, key.Alphabel);
            Assert.Equal("Ctrl+Shift+S", key.ToString());
            Assert.Equal(Keys.D, HandleForm.ShortcutKey.FromString("Ctrl").Alphabel);
        }

        [Fact]
        public void IniFileReadHelpersFallBackToTheirDefaults()
        {
            IniFile.path = TestSupport.NewSettings("[Data]", "Empty=", "Number=12x",
                "Color=#FF0000", "Color.Alpha=128", "Flag=true");
            // A missing key and an empty value both give the default, "12x" is not a whole number
            // so 7 comes back, and lower-case "true" reads as true.
            Assert.Equal("none", IniFile.ReadStringValue("Data", "Missing", "none"));
            Assert.Equal("none", IniFile.ReadStringValue("Data", "Empty", "none"));
            Assert.Equal(7, IniFile.ReadIntValue("Data", "Number", 7));
            Assert.True(IniFile.ReadBoolValue("Data", "Flag", false));
            // The colour is #FF0000 with its alpha taken from Color.Alpha, 128; a colour written
            // with alpha 64 must read back unchanged, so the alpha is stored too.
            Assert.Equal(Color.FromArgb(128, 255, 0, 0), IniFile.ReadColorValue("Data", "Color", Color.Blue));
            IniFile.WriteValue("Data", "Color", Color.FromArgb(64, 0, 0, 255));
            Assert.Equal(Color.FromArgb(64, 0, 0, 255), IniFile.ReadColorValue("Data", "Color", Color.Red));
        }
    }
}
