using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The programs keep their state in statics and share one X display, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace telnevel.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// A new empty folder under the temp folder.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "telnevel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A conf.ini with the given lines in a new folder, with telemetry off unless the lines
        /// say otherwise; returns its path. Only the first section of a name is read, so the
        /// switch goes into the lines' own [Switch] section where they have one.
        /// </summary>
        public static string NewSettings(params string[] lines)
        {
            var all = new List<string>(lines);
            int at = all.IndexOf("[Switch]");
            if (at < 0)
            {
                all.Add("[Switch]");
                at = all.Count - 1;
            }
            if (!all.Exists(line => line.StartsWith("TelemetryEnabled=")))
                all.Insert(at + 1, "TelemetryEnabled=False");
            string path = Path.Combine(NewFolder(), "conf.ini");
            File.WriteAllText(path, string.Join("\n", all) + "\n");
            return path;
        }

        /// <summary>
        /// A private field of a window or control, such as one of its controls.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// A plain window of one colour on the screen, so a capture has something to show.
        /// </summary>
        public static System.Windows.Forms.Form ShowBackdrop(System.Drawing.Color color, System.Drawing.Rectangle bounds)
        {
            var form = new System.Windows.Forms.Form
            {
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.None,
                StartPosition = System.Windows.Forms.FormStartPosition.Manual,
                BackColor = color,
                Bounds = bounds,
                ShowInTaskbar = false
            };
            form.Show();
            WaitFor(() => false, 300);
            return form;
        }

        /// <summary>
        /// Waits up to the timeout for the condition, pumping window messages meanwhile.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }
    }
}
