// Stand-in of Android.Content: contexts, intents, shared preferences, the package manager and
// the content resolver, all working on the device folder of AndroidDevice.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => AndroidDevice.Application;
        public string PackageName => AndroidDevice.PackageName;
        public PackageManager PackageManager => new PackageManager();
        public ContentResolver ContentResolver => new ContentResolver();
        public Resources Resources => new Resources();
        public Java.IO.File FilesDir => new Java.IO.File(AndroidDevice.AppDir("files"));
        public Java.IO.File CacheDir => new Java.IO.File(AndroidDevice.AppDir("cache"));
        public Java.IO.File ExternalCacheDir => new Java.IO.File(AndroidDevice.Dir("sdcard", "Android", "data", PackageName, "cache"));

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(AndroidDevice.AppDir("shared_prefs"), name + ".json"));
        }

        /// <summary>Creates the service of the intent once, then hands it the start command.</summary>
        public void StartService(Intent intent)
        {
            if (!AndroidDevice.Services.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component);
                AndroidDevice.Services[intent.Component] = service;
                service.OnCreate();
            }
            // startId here is the number of running services, not a per-start counter as on
            // Android.
            service.OnStartCommand(intent, 0, AndroidDevice.Services.Count);
        }

        public bool StopService(Intent intent)
        {
            if (!AndroidDevice.Services.Remove(intent.Component, out var service))
                return false;
            service.OnDestroy();
            return true;
        }

        /// <summary>
        /// This stub only records broadcasts and activity starts; Android delivers them to
        /// receivers or starts the activity.
        /// </summary>
        public void SendBroadcast(Intent intent) => AndroidDevice.Broadcasts.Add(intent);

        public void StartActivity(Intent intent) => AndroidDevice.StartedActivities.Add(intent);

        /// <summary>
        /// Names other than "notification" give null here, unlike Android, which returns its other
        /// system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == "notification" ? new NotificationManager() : null;
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri data = null)
        {
            Action = action;
            Data = data;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList value)
        {
            _extras[name] = value;
            return this;
        }

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public IList GetParcelableArrayListExtra(string name) => _extras.TryGetValue(name, out var v) ? v as IList : null;
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept as a JSON file in the app's shared_prefs folder.</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string _file;
        private readonly Dictionary<string, string> _values;

        public SharedPreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public bool Contains(string key) => _values.ContainsKey(key);
        public string GetString(string key, string defValue) => _values.TryGetValue(key, out var v) ? v : defValue;
        /// <summary>
        /// Edits change this same object at once, so reads see them before Apply or Commit, unlike
        /// Android.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            _values[key] = value;
            return this;
        }

        public ISharedPreferencesEditor Remove(string key)
        {
            _values.Remove(key);
            return this;
        }

        /// <summary>
        /// Apply writes the file synchronously here; Android writes it in the background.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            File.WriteAllText(_file, JsonSerializer.Serialize(_values));
            return true;
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>
    /// Answers the media store's image queries from the image files under external storage
    /// (Android/ aside), and opens file and media URIs.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly string[] ImageEndings = { ".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp" };

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var images = MediaStore.Images.Media.ExternalContentUri.ToString();
            var text = uri.ToString();
            if (!text.StartsWith(images))
                return null;

            var rows = ImageRows();
            if (text.Length > images.Length)
                rows = rows.Where(r => r["_id"].ToString() == text.Substring(images.Length + 1)).ToList();
            // Only the "_data=?" selection is honoured; any other selection is ignored, unlike
            // Android's SQL filtering.
            if (selection == MediaStore.MediaColumns.Data + "=?")
                rows = rows.Where(r => (string)r["_data"] == selectionArgs[0]).ToList();
            if (!string.IsNullOrEmpty(sortOrder))
            {
                // Only the first sort column and its direction are used.
                var order = sortOrder.Split(' ');
                rows = rows.OrderBy(r => r[order[0]]).ToList();
                if (order.Length > 1 && order[1].Equals("desc", StringComparison.OrdinalIgnoreCase))
                    rows.Reverse();
            }
            return new MatrixCursor(projection, rows.Select(r => projection.Select(c => r[c]).ToArray()));
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file")
                return File.OpenRead(uri.Path);
            using (var cursor = Query(uri, new[] { MediaStore.MediaColumns.Data }, null, null, null))
            {
                if (cursor == null || !cursor.MoveToFirst())
                    throw new FileNotFoundException(uri.ToString());
                return File.OpenRead(cursor.GetString(0));
            }
        }

        private static List<Dictionary<string, object>> ImageRows()
        {
            var root = AndroidDevice.ExternalStorage;
            var idFile = Path.Combine(AndroidDevice.Root, "media_ids");
            var ids = File.Exists(idFile) ? File.ReadAllLines(idFile).Select(l => l.Split('\t')).ToDictionary(p => p[1], p => long.Parse(p[0])) : new Dictionary<string, long>();
            var rows = new List<Dictionary<string, object>>();
            foreach (var path in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(p => p))
            {
                if (!ImageEndings.Contains(Path.GetExtension(path).ToLowerInvariant()) || path.StartsWith(Path.Combine(root, "Android") + "/"))
                    continue;
                if (!ids.TryGetValue(path, out var id))
                {
                    id = ids.Count + 1;
                    ids[path] = id;
                    File.AppendAllText(idFile, $"{id}\t{path}\n");
                }
                var taken = Media.ExifInterface.ReadDate(path) ?? File.GetLastWriteTime(path);
                rows.Add(new Dictionary<string, object>
                {
                    { "_id", id },
                    { "_data", path },
                    { "datetaken", new DateTimeOffset(taken).ToUnixTimeMilliseconds() },
                    { "bucket_display_name", Path.GetDirectoryName(path) == root ? null : Path.GetFileName(Path.GetDirectoryName(path)) }
                });
            }
            return rows;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: the files that an assembly embeds under its Resource ids.</summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>Finds the assembly and name of a resource id in the Resource class of kind (Layout, Drawable, Id).</summary>
        internal static (System.Reflection.Assembly, string) Find(string kind, int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch { continue; }
                foreach (var type in types.Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource"))
                {
                    var field = type.GetFields().FirstOrDefault(f => f.IsLiteral && f.GetRawConstantValue() is int value && value == id);
                    if (field != null)
                        return (assembly, field.Name);
                }
            }
            throw new Exception($"Resource {kind} 0x{id:x} not found");
        }

        internal static Stream Open(string kind, int id)
        {
            var (assembly, name) = Find(kind, id);
            var resource = assembly.GetManifestResourceNames().First(n => n.StartsWith($"{kind.ToLowerInvariant()}/{name}."));
            return assembly.GetManifestResourceStream(resource);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Permissions = 4096
    }

    public class PermissionInfo : Java.Lang.Object
    {
        public string Name { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public PermissionInfo[] Permissions { get; set; }
    }

    /// <summary>
    /// Knows the app from its manifest and the other packages from the device's packages/ folder.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidDevice.PackageName)
            {
                if (!Directory.Exists(Path.Combine(AndroidDevice.Root, "packages", packageName)))
                    throw new NameNotFoundException(packageName);
                return new PackageInfo { PackageName = packageName };
            }

            var manifest = AndroidDevice.Manifest;
            var android = AndroidDevice.AndroidNs;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int)manifest.Attribute(android + "versionCode"),
                Permissions = flags.HasFlag(PackageInfoFlags.Permissions)
                    ? manifest.Elements("permission").Select(p => new PermissionInfo { Name = (string)p.Attribute(android + "name") }).ToArray()
                    : null
            };
        }
    }
}
