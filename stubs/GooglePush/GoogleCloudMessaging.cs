// Stand-in of Google's push service: a registration id per (package, sender ids), issued anew
// after an unregister, kept in the device folder; it needs the Google services package.
using System;
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.Gms.Gcm
{
    public class GoogleCloudMessaging
    {
        private readonly Context _context;

        private GoogleCloudMessaging(Context context)
        {
            _context = context;
        }

        public static GoogleCloudMessaging GetInstance(Context context) => new GoogleCloudMessaging(context);

        private string Store => Path.Combine(AndroidDevice.Dir("gcm"), _context.PackageName);

        public string Register(params string[] senderIds)
        {
            if (!Directory.Exists(Path.Combine(AndroidDevice.Root, "packages", "com.google.android.gsf")))
                throw new Java.IO.IOException("SERVICE_NOT_AVAILABLE");
            var senders = string.Join(",", senderIds);
            var known = File.Exists(Store) ? File.ReadAllLines(Store).Select(l => l.Split('\t')).FirstOrDefault(p => p[0] == senders) : null;
            if (known != null)
                return known[1];
            var id = "APA91b" + Guid.NewGuid().ToString("N");
            File.AppendAllText(Store, $"{senders}\t{id}\n");
            return id;
        }

        public void Unregister() => File.Delete(Store);
    }
}
