// Stand-in of an Android device: the folder that holds its storage, the app's manifest and what
// the system was asked to do (broadcasts, started activities, running services, notifications).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public static class AndroidDevice
    {
        private static string _root;
        private static Application _application;
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>The device folder: env ANDROID_DEVICE_ROOT, else a folder under the temp dir.</summary>
        public static string Root
        {
            get { return _root ?? (Root = System.Environment.GetEnvironmentVariable("ANDROID_DEVICE_ROOT") ?? Path.Combine(Path.GetTempPath(), "android-device")); }
            set
            {
                _root = value;
                _application = null;
                Services.Clear();
                Notifications.Clear();
                // A new device comes with the Google services package installed.
                if (!Directory.Exists(Path.Combine(value, "packages")))
                    Directory.CreateDirectory(Path.Combine(value, "packages", "com.google.android.gsf"));
            }
        }

        /// <summary>The app's AndroidManifest.xml, by default the one beside the program.</summary>
        public static string ManifestPath = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        public static readonly List<Intent> Broadcasts = new List<Intent>();
        public static readonly List<Intent> StartedActivities = new List<Intent>();
        public static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        /// <summary>The notifications shown, by id.</summary>
        public static readonly ConcurrentDictionary<int, Notification> Notifications = new ConcurrentDictionary<int, Notification>();

        public static Application Application => _application ?? (_application = new Application());

        public static XElement Manifest => XDocument.Load(ManifestPath).Root;

        public static string PackageName => (string)Manifest.Attribute("package");

        public static string Dir(params string[] parts)
        {
            var dir = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string AppDir(string name) => Dir("data", PackageName, name);

        public static string ExternalStorage => Dir("sdcard");
    }

    /// <summary>The system's resources.</summary>
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }

    /// <summary>
    /// The device's main thread: UI work holds its lock, and what UI code awaits comes back under
    /// it, so UI code runs one piece at a time as on Android's main looper.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        public static readonly MainThread Instance = new MainThread();

        public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => Run(() => d(state)));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public static void Run(Action work)
        {
            lock (Instance)
            {
                var previous = Current;
                SetSynchronizationContext(Instance);
                try
                {
                    work();
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}
