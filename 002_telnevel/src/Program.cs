using System;
using System.Windows.Forms;

namespace telnevel
{
    static class Program
    {
        /// <summary>
        /// Starts the hot key service, runs the capture overlay, then gives queued telemetry a
        /// short chance to upload before the process ends.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            HotKeyServiceController.Start();
            Application.Run(new NoteForm());
            TelemetryClient.Flush(2000);
        }
    }
}
