// Stand-in of Android.Provider: the media store's names and the device's secure settings.
using System;
using System.IO;
using Android.Content;

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
        }

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DateTaken = "datetaken";
                    public const string BucketDisplayName = "bucket_display_name";
                }
            }
        }
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The android_id is made once per device folder.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                var file = Path.Combine(AndroidDevice.Root, name);
                // Any name gets a new random value here and the resolver is ignored, unlike
                // Android, which gives null for an unset setting.
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file);
            }
        }
    }
}
