using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalbevo.Base.Helper;
using Dalbevo.Base.Infrastructure.Plugins;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using Path = System.IO.Path;

namespace Dalbevo.Base.Droid.Plugins
{
    /// <summary>
    /// File store that resolves relative paths against the app's private files directory;
    /// DataStorePath is the one member that points at shared external storage instead.
    /// </summary>
    public class AndroidFileSystem : IFileSystem
    {
        /// <summary>
        /// Used as the root for saved album pictures, so those files sit outside the private files
        /// directory and other apps and the gallery can see them.
        /// </summary>
        public string DataStorePath => Path.Combine(Environment.ExternalStorageDirectory.ToString(), "Dalbevo");

        /// <summary>
        /// Gets the absolute path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string GetFullPath(string path)
        {
            // this plugin does not handle any directories, this is a responsibility of the application
            return Path.Combine(CrossCurrentActivity.Current.Activity.ApplicationContext.FilesDir.Path, path);
        }

        /// <summary>
        /// Gets the absolute path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetAbsolutePath(string path)
        {
            // Same result as GetFullPath; note that Path.Combine returns the second argument
            // unchanged when it is already rooted, so absolute paths pass through as they are.
            return GetFullPath(path);
        }

        /// <summary>
        /// Combines the given paths
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public string CombinePath(string p1, string p2)
        {
            return Path.Combine(p1, p2);
        }

        /// <summary>
        /// Determines whether a file exists
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsFileThere(string path)
        {
            var fullpath = GetFullPath(path);
            return File.Exists(fullpath);
        }

        /// <summary>
        /// Determines whether a folder exists
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsFolderThere(string path)
        {
            var fullpath = GetFullPath(path);
            return Directory.Exists(fullpath);
        }

        /// <summary>
        /// Ensures the thath a folder exists, if not, the folder is created.
        /// </summary>
        /// <param name="folder"></param>
        public void EnsureFolderIsThere(string folder)
        {
            var fullpath = GetFullPath(folder);

            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }
        }

        /// <summary>
        /// Gets the directories inside a given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IEnumerable<string> GetDirectories(string path)
        {
            // A missing folder gives an empty list rather than an exception.
            var dirs = new List<string>();
            var abspath = GetAbsolutePath(path);

            if (!Directory.Exists(abspath))
            {
                return dirs;
            }

            var folders = Directory.GetDirectories(abspath);

            if (folders.Any())
            {
                // Returns bare folder names, not full paths, so callers combine them with the
                // parent path themselves.
                dirs.AddRange(folders.Select(dir => new DirectoryInfo(dir)).Select(dirinfo => dirinfo.Name));
            }
            return dirs;
        }

        /// <summary>
        /// Gets the files inside a given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IEnumerable<string> GetFiles(string path)
        {
            var abspath = GetAbsolutePath(path);
            // Returns full paths and throws when the folder is missing, unlike GetDirectories.
            return Directory.GetFiles(abspath);
        }

        /// <summary>
        /// Removes a file
        /// </summary>
        /// <param name="path"></param>
        public void RemoveFile(string path)
        {
            var abspath = GetAbsolutePath(path);
            File.Delete(abspath);
        }

        /// <summary>
        /// Removes a folder (which must be empty)
        /// </summary>
        /// <param name="path"></param>
        public void RemoveFolder(string path)
        {
            var abspath = GetAbsolutePath(path);
            Directory.Delete(abspath, false);
        }

        /// <summary>
        /// Removes folder with content
        /// </summary>
        /// <param name="path"></param>
        public void RemoveFolderAndContent(string path)
        {
            if (!IsFolderThere(path))
            {
                return;
            }

            // GetFiles yields absolute paths, and CombinePath with an absolute second part keeps
            // that absolute path, so each file is deleted where it actually is.
            var filenames = GetFiles(path);

            if (filenames != null && filenames.Any())
            {
                foreach (var filename in filenames)
                {
                    RemoveFile(CombinePath(path, filename));
                }
            }

            // Subfolders and their content go first, so the non-recursive delete finds the folder empty.
            foreach (var folder in GetDirectories(path))
            {
                RemoveFolderAndContent(CombinePath(path, folder));
            }

            RemoveFolder(path);
        }


        /// <summary>
        /// Saves a byte array to a file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        public void Save(string path, byte[] data)
        {
            var fullpath = GetFullPath(path);

            // The old file is deleted first because OpenWrite does not truncate; without it,
            // shorter data would leave stale trailing bytes.
            if (File.Exists(fullpath))
            {
                File.Delete(fullpath);
            }

            using (var stream = File.OpenWrite(fullpath))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(data);
                    writer.Flush();
                }
            }
        }

        // lock for serialize file access
        private static readonly object _savelock = new object();

        /// <summary>
        /// Saves a file using text
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        public void Save(string path, string content)
        {
            // Text saves are serialized across all instances so that concurrent SaveAsync calls on
            // one file do not interleave their delete and write; the byte overload does not take
            // this lock.
            lock (_savelock)
            {
                var fullpath = GetFullPath(path);

                if (File.Exists(fullpath))
                {
                    File.Delete(fullpath);
                }

                using (var stream = File.OpenWrite(fullpath))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(content);
                        writer.Flush();
                    }
                }
            }
        }


        /// <summary>
        /// Saves a object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        public bool Save<T>(T obj, string filename)
        {
            try
            {
                // Blocks the caller until the async save finishes; failures are reported and
                // mapped to false.
                return AsyncInline.Run(async () => await SaveAsync(obj, filename));
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"AndroidFileSystem.Save<T> failed (filename: {filename}): {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Saves a object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        public async Task<bool> SaveAsync<T>(T obj, string filename)
        {
            // A null object is never written, so an existing file keeps its old content.
            if (obj == null)
            {
                return false;
            }

            try
            {
                return await Task.Run(() =>
                {
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
                    Save(filename, json);
                    return true;
                });
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"AndroidFileSystem.SaveAsync<T> failed (filename: {filename}): {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Loads an object
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public async Task<T> LoadAsync<T>(string filename)
        {
            try
            {
                return await Task.Run(() =>
                {
                    string content;

                    // A missing file gives default(T) rather than an exception; bad JSON throws
                    // and is reported below.
                    return ReadText(filename, out content) ? Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content) : default(T);
                });

            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"AndroidFileSystem.LoadAsync<T> failed (filename: {filename}): {ex.Message}");
            }

            return default(T);
        }

        /// <summary>
        /// Reads a byte array from a file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        public bool Read(string path, out byte[] data)
        {
            data = null;

            var fullpath = GetFullPath(path);

            if (!File.Exists(fullpath))
            {
                return false;
            }

            // FileShare.ReadWrite lets a read succeed while a save holds the file open.
            using (var stream = File.Open(fullpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var reader = new BinaryReader(stream))
                {
                    var buffer = new byte[stream.Length];

                    // A single Read may return fewer bytes than asked; in that case the method
                    // reports failure and data stays null.
                    if (reader.Read(buffer, 0, buffer.Length) != buffer.Length)
                    {
                        return false;
                    }
                    data = buffer;
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads a text file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        private bool ReadText(string path, out string content)
        {
            // When the file is missing, content is an empty string, not null.
            content = "";

            var fullpath = GetFullPath(path);

            if (!File.Exists(fullpath))
            {
                return false;
            }

            using (var stream = File.Open(fullpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }

                return true;
            }
        }

        /// <summary>
        /// Delete this file
        /// </summary>
        public async Task DeleteMeAsync(string filename)
        {
            try
            {
                await Task.Run(() =>
                {
                    RemoveFile(filename);
                });
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"AndroidFileSystem.DeleteMeAsync failed (filename: {filename}): {ex.Message}");
            }
        }
    }
}
