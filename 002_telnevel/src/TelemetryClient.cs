/*
 * Collects usage events as JSON envelopes, keeps them in a queue mirrored to a file under local
 * application data, and uploads them from a background thread in batches of at most 20. Track
 * builds and enqueues an envelope and signals WakeUp; WorkerLoop then calls TryUploadBatch, which
 * posts through TryPost, removes the sent events and backs off after failures. SyncRoot guards the
 * queue, installationId, currentRequest and privacyGeneration. Initialize runs once and starts the
 * worker, and Track and SetEnabled(true) call it themselves. SetEnabled(false) empties the queue,
 * deletes the files and the installation ID, and aborts any upload in flight.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace telnevel
{
    internal static class TelemetryClient
    {
        private const int SchemaVersion = 1;
        private const string Endpoint = "https://telemetry.example/api/v1/screenshot/events";
        private const string XpEndpoint = "http://telemetry.example/api/v1/screenshot/events";
        private const int BatchSize = 20;
        /// <summary>
        /// Cap on queued events: Track drops the oldest to stay under it, and LoadQueue keeps only
        /// the last 500 lines.
        /// </summary>
        private const int MaxQueuedEvents = 500;
        /// <summary>
        /// After each failed batch the retry wait doubles from 5000 ms and stops at 300000 ms: 5,
        /// 10, 20, 40, 80, 160, then 300 seconds.
        /// </summary>
        private const int InitialRetryDelayMilliseconds = 5000;
        private const int MaxRetryDelayMilliseconds = 300000;
        private static readonly object SyncRoot = new object();
        private static readonly Queue<string> PendingEvents = new Queue<string>();
        /// <summary>
        /// Auto-reset, so each Set releases one wait in WorkerLoop; several Sets before the worker
        /// waits count as one wake-up.
        /// </summary>
        private static readonly AutoResetEvent WakeUp = new AutoResetEvent(false);
        /// <summary>
        /// Signaled when no upload attempt is outstanding; Flush waits on it, and callers reset it
        /// whenever they add work.
        /// </summary>
        private static readonly ManualResetEvent UploadAttemptCompleted = new ManualResetEvent(true);
        private static readonly string SessionId = Guid.NewGuid().ToString("D");
        private static readonly string BuildTimeUtc = GetBuildTimeUtc();
        private static readonly string TelemetryDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Telnevel",
            "Telemetry");
        private static readonly string InstallationIdPath = Path.Combine(TelemetryDirectory, "installation.id");
        private static readonly string QueuePath = Path.Combine(TelemetryDirectory, "events.queue");
        private static bool initialized;
        private static string installationId;
        private static HttpWebRequest currentRequest;
        /// <summary>
        /// Incremented by SetEnabled(false); a batch taken under an older value is not removed
        /// after posting, since the queue was cleared meanwhile.
        /// </summary>
        private static int privacyGeneration;
        /// <summary>
        /// Set once a batch succeeds through the plain-HTTP fallback; after that, every batch goes
        /// straight there.
        /// </summary>
        private static bool useXpEndpoint;

        public static void Initialize()
        {
            lock (SyncRoot)
            {
                // Calls after the first return here, so the worker thread is started at most once.
                if (initialized)
                {
                    return;
                }

                try
                {
                    Directory.CreateDirectory(TelemetryDirectory);
                }
                catch
                {
                }

                // When telemetry is off, leftover queue files and the installation ID are removed
                // at startup instead of loaded.
                if (AppSetting.TelemetryEnabled)
                {
                    installationId = LoadOrCreateInstallationId();
                    LoadQueue();
                }
                else
                {
                    DeleteQueueFiles();
                    DeleteInstallationId();
                    installationId = null;
                }

                try
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                catch
                {
                }

                Thread worker = new Thread(WorkerLoop);
                worker.Name = "TelnevelTelemetryUploader";
                worker.IsBackground = true;
                // Set before Start, so a failed thread start is not retried on later calls.
                initialized = true;
                try
                {
                    worker.Start();
                }
                catch
                {
                }

                // Events restored from disk get an upload attempt right away instead of waiting
                // for the next Track.
                if (PendingEvents.Count > 0 && AppSetting.TelemetryEnabled)
                {
                    UploadAttemptCompleted.Reset();
                    WakeUp.Set();
                }
            }
        }

        public static void Track(string eventName)
        {
            Track(eventName, null);
        }

        public static void Track(string eventName, IDictionary<string, string> properties)
        {
            // Names that are empty or longer than 64 characters are dropped silently.
            if (!AppSetting.TelemetryEnabled || string.IsNullOrEmpty(eventName) || eventName.Length > 64)
            {
                return;
            }

            Initialize();

            string currentInstallationId;
            lock (SyncRoot)
            {
                // The ID is copied under the lock so the envelope can be built outside it; a
                // missing ID means there is no upload identity, e.g. after SetEnabled(false).
                if (!AppSetting.TelemetryEnabled || string.IsNullOrEmpty(installationId))
                {
                    return;
                }

                currentInstallationId = installationId;
            }

            Dictionary<string, object> envelope = new Dictionary<string, object>();
            envelope["schema_version"] = SchemaVersion;
            envelope["event_id"] = Guid.NewGuid().ToString("D");
            envelope["installation_id"] = currentInstallationId;
            envelope["session_id"] = SessionId;
            envelope["event_name"] = eventName;
            envelope["occurred_at_utc"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            envelope["app_version"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            envelope["build_time_utc"] = BuildTimeUtc;
            envelope["os_family"] = Environment.OSVersion.Platform.ToString();
            envelope["os_major"] = Environment.OSVersion.Version.Major.ToString(CultureInfo.InvariantCulture);
            string operatingSystemVersion = GetOperatingSystemVersion();
            if (!string.IsNullOrEmpty(operatingSystemVersion))
            {
                envelope["os_version"] = operatingSystemVersion;
            }

            envelope["properties"] = properties ?? new Dictionary<string, string>();
            string serialized = new JavaScriptSerializer().Serialize(envelope);

            lock (SyncRoot)
            {
                // If telemetry was turned off, or turned off and on again with a new ID, while the
                // envelope was built, the envelope is dropped rather than queued under a stale ID.
                if (!AppSetting.TelemetryEnabled || currentInstallationId != installationId)
                {
                    return;
                }

                // With 500 events queued, adding one drops the single oldest, so the count stays
                // at 500.
                while (PendingEvents.Count >= MaxQueuedEvents)
                {
                    PendingEvents.Dequeue();
                }

                PendingEvents.Enqueue(serialized);
                // The queue is written to disk on every Track, so queued events survive a restart.
                PersistQueue();
                UploadAttemptCompleted.Reset();
            }

            WakeUp.Set();
        }

        public static string BucketDuration(int seconds)
        {
            // Buckets use inclusive upper bounds: 0 or 1 gives under_1_second, 5 gives
            // 1_to_5_seconds, 6 and 30 give 6_to_30_seconds, 31 gives over_30_seconds; negative
            // input lands in the first bucket.
            if (seconds <= 1)
            {
                return "under_1_second";
            }

            if (seconds <= 5)
            {
                return "1_to_5_seconds";
            }

            if (seconds <= 30)
            {
                return "6_to_30_seconds";
            }

            return "over_30_seconds";
        }

        public static void SetEnabled(bool enabled)
        {
            if (enabled)
            {
                Initialize();

                lock (SyncRoot)
                {
                    // If Initialize ran while telemetry was off, it created no ID, so enabling
                    // later creates one here.
                    if (string.IsNullOrEmpty(installationId))
                    {
                        installationId = LoadOrCreateInstallationId();
                    }

                    if (PendingEvents.Count > 0)
                    {
                        UploadAttemptCompleted.Reset();
                    }
                }

                WakeUp.Set();
                return;
            }

            // The request is taken under the lock and aborted after releasing it; TryPost then
            // fails, and its finally block finds currentRequest already null.
            HttpWebRequest requestToAbort;
            lock (SyncRoot)
            {
                PendingEvents.Clear();
                DeleteQueueFiles();
                DeleteInstallationId();
                installationId = null;
                privacyGeneration++;
                requestToAbort = currentRequest;
                currentRequest = null;
                UploadAttemptCompleted.Set();
            }

            if (requestToAbort != null)
            {
                try
                {
                    requestToAbort.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns true when there is nothing to send or when an upload attempt ends within the
        /// timeout, even if that attempt failed; false means the timeout passed first.
        /// </summary>
        public static bool Flush(int timeoutMilliseconds)
        {
            if (!initialized || !AppSetting.TelemetryEnabled)
            {
                return true;
            }

            lock (SyncRoot)
            {
                if (PendingEvents.Count == 0)
                {
                    return true;
                }

                UploadAttemptCompleted.Reset();
            }

            WakeUp.Set();
            return UploadAttemptCompleted.WaitOne(timeoutMilliseconds);
        }

        private static void WorkerLoop()
        {
            // Waits until Track, Flush, SetEnabled or Initialize signals, or for the retry delay
            // after a failure.
            int waitMilliseconds = Timeout.Infinite;
            int retryDelayMilliseconds = InitialRetryDelayMilliseconds;

            while (true)
            {
                WakeUp.WaitOne(waitMilliseconds);

                // While disabled, the worker marks the attempt done and waits for the next signal,
                // with no retry timer.
                if (!AppSetting.TelemetryEnabled)
                {
                    UploadAttemptCompleted.Set();
                    waitMilliseconds = Timeout.Infinite;
                    continue;
                }

                lock (SyncRoot)
                {
                    if (PendingEvents.Count == 0)
                    {
                        UploadAttemptCompleted.Set();
                        waitMilliseconds = Timeout.Infinite;
                        continue;
                    }

                    UploadAttemptCompleted.Reset();
                }

                bool uploaded = TryUploadBatch();
                UploadAttemptCompleted.Set();

                if (uploaded)
                {
                    retryDelayMilliseconds = InitialRetryDelayMilliseconds;
                    lock (SyncRoot)
                    {
                        // A zero wait sends the next batch at once while events remain, e.g. 45
                        // queued events go out as 20, 20 and 5 in quick succession.
                        waitMilliseconds = PendingEvents.Count > 0 ? 0 : Timeout.Infinite;
                    }
                }
                else
                {
                    waitMilliseconds = retryDelayMilliseconds;
                    retryDelayMilliseconds = Math.Min(retryDelayMilliseconds * 2, MaxRetryDelayMilliseconds);
                }
            }
        }

        private static bool TryUploadBatch()
        {
            string[] jsonEvents;
            int generation;
            lock (SyncRoot)
            {
                // Copies the first 20 queued strings; the same string instances stay in the queue,
                // so they can be matched by reference after the post.
                string[] snapshot = PendingEvents.ToArray();
                int count = Math.Min(BatchSize, snapshot.Length);
                jsonEvents = new string[count];
                Array.Copy(snapshot, jsonEvents, count);
                generation = privacyGeneration;
            }

            if (jsonEvents.Length == 0)
            {
                return true;
            }

            // The stored events are already JSON objects, so they are joined into an events array
            // without reparsing.
            string payload = "{\"events\":[" + string.Join(",", jsonEvents) + "]}";
            byte[] data = Encoding.UTF8.GetBytes(payload);

            bool reachedServer;
            bool posted;
            if (useXpEndpoint)
            {
                posted = TryPost(XpEndpoint, data, out reachedServer);
            }
            else
            {
                // An endpoint under key TelemetryEndpoint in section Data of the INI file
                // overrides the built-in one.
                posted = TryPost(IniFile.ReadStringValue("Data", "TelemetryEndpoint", Endpoint), data, out reachedServer);
                // The plain-HTTP endpoint is tried only on Windows XP and only when the first
                // attempt got no HTTP response at all; an error status from the server does not
                // trigger it.
                if (!posted && !reachedServer && IsWindowsXp())
                {
                    posted = TryPost(XpEndpoint, data, out reachedServer);
                    if (posted)
                    {
                        useXpEndpoint = true;
                    }
                }
            }

            if (!posted)
            {
                return false;
            }

            lock (SyncRoot)
            {
                // A SetEnabled(false) during the post makes the batch count as failed and leaves
                // the cleared queue alone.
                if (generation != privacyGeneration || !AppSetting.TelemetryEnabled)
                {
                    return false;
                }

                // Track may have dropped some sent events from the front meanwhile, so only the
                // sent events still at the front are removed, never newer unsent ones.
                for (int i = 0; i < jsonEvents.Length; i++)
                {
                    if (PendingEvents.Count > 0 && ReferenceEquals(PendingEvents.Peek(), jsonEvents[i]))
                    {
                        PendingEvents.Dequeue();
                    }
                }

                // Rewrites or deletes the queue file to match what is left.
                PersistQueue();
            }

            return true;
        }

        private static bool TryPost(string endpoint, byte[] data, out bool reachedServer)
        {
            // reachedServer becomes true whenever any HTTP response comes back, even one with an
            // error status, and stays false for connection, name lookup or timeout failures.
            reachedServer = false;
            HttpWebRequest request = null;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(endpoint);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Accept = "application/json";
                request.UserAgent = "TelnevelScreenshot/"
                    + Assembly.GetExecutingAssembly().GetName().Version;
                // Redirects are not followed, so a 3xx status counts as a failed post.
                request.AllowAutoRedirect = false;
                request.Timeout = 10000;
                request.ReadWriteTimeout = 10000;
                request.ContentLength = data.Length;

                // The request is published under the lock so SetEnabled(false) can abort it; if
                // telemetry was just turned off, nothing is sent.
                lock (SyncRoot)
                {
                    if (!AppSetting.TelemetryEnabled)
                    {
                        return false;
                    }

                    currentRequest = request;
                }

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    reachedServer = true;
                    int statusCode = (int)response.StatusCode;
                    return statusCode >= 200 && statusCode < 300;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    reachedServer = true;
                    ex.Response.Close();
                }

                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                lock (SyncRoot)
                {
                    // Cleared only when it is still this request, so a later request is not
                    // forgotten.
                    if (object.ReferenceEquals(currentRequest, request))
                    {
                        currentRequest = null;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the layout of the native version structure that RtlGetVersion fills; Size must
        /// be set before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WindowsVersionInfo
        {
            public int Size;
            public int Major;
            public int Minor;
            public int Build;
            public int Platform;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string ServicePack;
            public short ServicePackMajor;
            public short ServicePackMinor;
            public short SuiteMask;
            public byte ProductType;
            public byte Reserved;
        }

        [DllImport("ntdll.dll", CharSet = CharSet.Unicode)]
        private static extern int RtlGetVersion(ref WindowsVersionInfo versionInfo);

        private static bool IsWindowsXp()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }

            Version version = Environment.OSVersion.Version;
            return version.Major == 5 && (version.Minor == 1 || version.Minor == 2);
        }

        private static string LoadOrCreateInstallationId()
        {
            try
            {
                Guid existing;
                // A stored ID is reused only if it parses as a GUID; otherwise, or on a read
                // error, a new ID is created and written over the file.
                if (File.Exists(InstallationIdPath)
                    && Guid.TryParse(File.ReadAllText(InstallationIdPath).Trim(), out existing))
                {
                    return existing.ToString("D");
                }
            }
            catch
            {
            }

            string created = Guid.NewGuid().ToString("D");
            try
            {
                // If writing fails, the new ID is still returned, so the next process start
                // creates another one.
                File.WriteAllText(InstallationIdPath, created, new UTF8Encoding(false));
            }
            catch
            {
            }

            return created;
        }

        private static string GetBuildTimeUtc()
        {
            try
            {
                // Uses the assembly file's last write time as the build time; an empty string is
                // sent if it cannot be read.
                DateTime built = File.GetLastWriteTimeUtc(Assembly.GetExecutingAssembly().Location);
                return built.ToString("o", CultureInfo.InvariantCulture);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetOperatingSystemVersion()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return string.Empty;
            }

            int major = Environment.OSVersion.Version.Major;
            int minor = Environment.OSVersion.Version.Minor;
            int build = Environment.OSVersion.Version.Build;

            try
            {
                WindowsVersionInfo version = new WindowsVersionInfo();
                version.Size = Marshal.SizeOf(typeof(WindowsVersionInfo));
                // RtlGetVersion returns 0 on success and reports the real version, while
                // Environment.OSVersion may report an older one to unmanifested apps; on failure
                // the Environment values stand.
                if (RtlGetVersion(ref version) == 0)
                {
                    major = version.Major;
                    minor = version.Minor;
                    build = version.Build;
                }
            }
            catch
            {
            }

            if (major >= 10)
            {
                // Windows 11 still reports major version 10, so the build decides: 10.0.22631
                // gives 11 and 10.0.19045 gives 10.
                return build >= 22000 ? "11" : "10";
            }

            if (major == 6 && minor == 3) return "8.1";
            if (major == 6 && minor == 2) return "8";
            if (major == 6 && minor == 1) return "7";
            if (major == 6 && minor == 0) return "Vista";
            if (major == 5 && (minor == 1 || minor == 2)) return "XP";

            // Unrecognized versions yield an empty string, and Track then leaves os_version out.
            return string.Empty;
        }

        private static void LoadQueue()
        {
            // The .tmp file is read only when the main file is absent, which happens if
            // PersistQueue stopped between deleting the old file and moving the new one.
            string path = File.Exists(QueuePath) ? QueuePath : QueuePath + ".tmp";
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                // Keeps only the last 500 lines, e.g. a 520-line file starts at index 20; lines
                // not shaped like a JSON object are skipped.
                for (int i = Math.Max(0, lines.Length - MaxQueuedEvents); i < lines.Length; i++)
                {
                    string trimmed = lines[i].Trim();
                    if (trimmed.StartsWith("{") && trimmed.EndsWith("}"))
                    {
                        PendingEvents.Enqueue(trimmed);
                    }
                }
            }
            catch
            {
                // A read error discards any partly loaded events rather than keeping a partial
                // queue.
                PendingEvents.Clear();
            }
        }

        private static void PersistQueue()
        {
            try
            {
                if (PendingEvents.Count == 0)
                {
                    DeleteQueueFiles();
                    return;
                }

                string temporaryPath = QueuePath + ".tmp";
                // The whole queue goes to the temp file first, so the previous queue file is
                // deleted only once a complete copy exists.
                File.WriteAllLines(temporaryPath, PendingEvents.ToArray(), new UTF8Encoding(false));
                if (File.Exists(QueuePath))
                {
                    File.Delete(QueuePath);
                }

                File.Move(temporaryPath, QueuePath);
            }
            catch
            {
            }
        }

        private static void DeleteQueueFiles()
        {
            try
            {
                if (File.Exists(QueuePath))
                {
                    File.Delete(QueuePath);
                }

                if (File.Exists(QueuePath + ".tmp"))
                {
                    File.Delete(QueuePath + ".tmp");
                }
            }
            catch
            {
            }
        }

        private static void DeleteInstallationId()
        {
            try
            {
                if (File.Exists(InstallationIdPath))
                {
                    File.Delete(InstallationIdPath);
                }
            }
            catch
            {
            }
        }
    }
}
