// Stand-in of Android.OS, Android.Net, Android.Util and Android.Runtime.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class OperationCanceledException : Java.Lang.Exception
    {
    }

    public static class Build
    {
        /// <summary>Android 8 and later hide the serial from apps.</summary>
        public static string Serial => "unknown";
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(AndroidDevice.ExternalStorage);
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a member that the linker keeps.</summary>
    public class PreserveAttribute : Attribute
    {
    }
}

namespace Android.Util
{
    /// <summary>Writes to the device's logcat file.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            var line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} D/{tag}: {msg}\n";
            File.AppendAllText(Path.Combine(AndroidDevice.Root, "logcat"), line);
            return line.Length;
        }
    }
}

namespace Android.Net
{
    /// <summary>
    /// A URI read as Android reads it: scheme, authority, path, query and fragment, kept encoded;
    /// ToString gives the text back.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var rest = text;
            var hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                EncodedFragment = rest.Substring(hash + 1);
                rest = rest.Substring(0, hash);
            }
            var colon = rest.IndexOf(':');
            // A scheme is taken only when a slash follows the colon, so "mailto:a@b" gives a null
            // Scheme and keeps "mailto:a@b" as its path here, unlike Android, which gives the
            // scheme "mailto".
            if (colon > 0 && rest.IndexOf('/') > colon)
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
            }
            var question = rest.IndexOf('?');
            if (question >= 0)
            {
                EncodedQuery = rest.Substring(question + 1);
                rest = rest.Substring(0, question);
            }
            if (Scheme != null && rest.StartsWith("//"))
            {
                var slash = rest.IndexOf('/', 2);
                Host = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            EncodedPath = rest;
        }

        public string Scheme { get; }
        public string Host { get; }
        public string EncodedPath { get; }
        public string Path => EncodedPath == null ? null : System.Uri.UnescapeDataString(EncodedPath);
        public string EncodedQuery { get; }
        public string EncodedFragment { get; }

        public static Uri Parse(string text) => new Uri(text);

        /// <summary>
        /// The path goes in unencoded here, unlike Android, which encodes it, so a file path
        /// holding spaces or '%' reads back differently.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }
}
