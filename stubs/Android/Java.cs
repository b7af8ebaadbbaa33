// Stand-in of the Java types that Xamarin.Android binds (java.lang, java.io, java.util.zip), on System.IO.
using System;
using System.IO;
using System.IO.Compression;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message = null) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool IsDirectory => Directory.Exists(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public bool Mkdirs() => Directory.CreateDirectory(Path).Exists;

        public bool Delete()
        {
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        /// <summary>Milliseconds since 1970 (UTC) of the last write.</summary>
        public long LastModified() => new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds();

        public override string ToString() => Path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file)
        {
            _stream = new FileStream(file.Path, FileMode.Create);
        }

        public void Write(byte[] buffer) => _stream.Write(buffer, 0, buffer.Length);
        public void Flush() => _stream.Flush();
        public void Close() => _stream.Dispose();

        protected override void Dispose(bool disposing) => Close();
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public string Name { get; internal set; }
    }

    /// <summary>Reads a zip archive entry by entry, on System.IO.Compression.</summary>
    public class ZipInputStream : Java.Lang.Object
    {
        private readonly ZipArchive _archive;
        private int _next;
        private Stream _current;

        public ZipInputStream(Stream stream)
        {
            _archive = new ZipArchive(stream, ZipArchiveMode.Read);
        }

        public ZipEntry NextEntry
        {
            get
            {
                CloseEntry();
                if (_next >= _archive.Entries.Count)
                    return null;
                var entry = _archive.Entries[_next++];
                _current = entry.Open();
                return new ZipEntry { Name = entry.FullName };
            }
        }

        /// <summary>The next byte of the current entry, -1 at its end.</summary>
        public int Read() => _current?.ReadByte() ?? -1;

        public void CloseEntry()
        {
            _current?.Dispose();
            _current = null;
        }

        protected override void Dispose(bool disposing)
        {
            CloseEntry();
            _archive.Dispose();
        }
    }
}
