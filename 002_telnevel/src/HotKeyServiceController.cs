/*
 * Starts and stops a separate hotkey helper process found next to the application. The two sides
 * coordinate only through two named kernel objects: a mutex whose existence means an instance is
 * running, and an event that asks that instance to stop. Restart signals the running instance,
 * waits briefly for it to let go of the mutex, then launches a new copy.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace telnevel
{
    internal static class HotKeyServiceController
    {
        private const string instance_name = "Local\\Telnevel.KakaScreenshot.HotKey.Instance";
        private const string stop_event_name = "Local\\Telnevel.KakaScreenshot.HotKey.Stop";

        public static void Start()
        {
            // A named mutex exists while any process holds a handle to it, so finding one means a
            // helper is already up and no second copy is launched.
            if (!AppSetting.HotKeyEnable || is_running()) { return; }

            string executable = Path.Combine(Application.StartupPath, "keymapservice.exe");
            if (!File.Exists(executable)) { return; }

            ProcessStartInfo start_info = new ProcessStartInfo();
            start_info.FileName = executable;
            start_info.WorkingDirectory = Application.StartupPath;
            start_info.UseShellExecute = false;

            try
            {
                // The Process handle is disposed at once; the helper keeps running, this call does
                // not wait on it, and any launch failure is swallowed.
                using (Process.Start(start_info)) { }
            }
            catch
            {
            }
        }

        public static void Restart()
        {
            // stop closes its own mutex handle before returning, so the is_running check in Start
            // finds the mutex only if the helper still holds it.
            stop();
            Start();
        }

        private static void stop()
        {
            Mutex instance;
            try
            {
                instance = Mutex.OpenExisting(instance_name);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // No mutex means nothing is running, so there is nothing to signal.
                return;
            }

            using (instance)
            {
                try
                {
                    using (EventWaitHandle stop_event = EventWaitHandle.OpenExisting(stop_event_name))
                    {
                        stop_event.Set();
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                }

                try
                {
                    // Acquiring the mutex within two seconds means the helper has released it, and
                    // it is released again at once so this process never keeps ownership. On a
                    // timeout the handle is simply closed.
                    if (instance.WaitOne(2000))
                    {
                        instance.ReleaseMutex();
                    }
                }
                catch (AbandonedMutexException)
                {
                    // A waiter still gains ownership of an abandoned mutex, so it must be released
                    // here as well.
                    instance.ReleaseMutex();
                }
            }
        }

        private static bool is_running()
        {
            try
            {
                using (Mutex.OpenExisting(instance_name))
                {
                    return true;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
        }
    }
}
