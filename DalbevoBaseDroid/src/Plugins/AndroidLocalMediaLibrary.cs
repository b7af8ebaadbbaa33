/*
 * Reads photos from the device's media store on a worker thread and turns each row into a
 * PhoneImageItem with path, date taken and media id, and can save an incoming image stream under
 * the app's data folder. The list, album, album-count and lookup methods all run a MediaStore
 * query through the current activity's ContentResolver and close the cursor in finally.
 * GetDateTimeValue converts stored dates, and GetImageStream and ReadFullStream copy file bytes
 * into memory when ImageStream is requested. SavePictureAsync writes the file, looks it up again
 * through FindPictureAsync and then asks the media scanner to index it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Java.IO;
using Java.Lang;
using Dalbevo.Base.Helper;
using Dalbevo.Base.Infrastructure.Plugins;
using Dalbevo.Base.Shared;
using Plugin.CurrentActivity;
using MonoGridView.Base;
using File = Java.IO.File;
using Uri = Android.Net.Uri;
using Environment = Android.OS.Environment;

namespace Dalbevo.Base.Droid.Plugins
{
    public class AndroidLocalMediaLibrary : ILocalMediaLibrary
    {
        /// <summary>
        /// Read fresh on each use, so the queries use whichever activity the plugin currently
        /// tracks; null makes every query method return an empty or null result.
        /// </summary>
        protected Android.App.Activity CurrentActivity => CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// With the default MetadataOnly no file bytes are read; ImageStream reads every picture
        /// fully into memory, so a large library costs one full copy per image.
        /// </summary>
        public async Task<List<PhoneImageItem>> GetAllPicturesAsync(PictureDataType type = PictureDataType.MetadataOnly)
        {
            // Gets all pictures from the phone, do not load Images to get faster

            return await Task.Run(() =>
            {
                var phonepictures = new List<PhoneImageItem>();

                // A missing photo permission gives an empty list rather than an exception, so
                // callers can't tell it apart from a library with no pictures.
                if (!ToolBox.Current.CheckPhotoPermission())
                {
                    return phonepictures;
                }

                if (CurrentActivity == null)
                {
                    return phonepictures;
                }

                var uri = MediaStore.Images.Media.ExternalContentUri;
                // The lookups below use indexes into this array, so its order (date taken, file
                // path, id) must stay in step with them.
                var projection = new[] { MediaStore.Images.Media.InterfaceConsts.DateTaken, MediaStore.MediaColumns.Data, MediaStore.Images.Media.InterfaceConsts.Id };

                // Sorting by date taken descending puts the newest picture first in the returned
                // list.
                var cursor = CurrentActivity.ContentResolver.Query(uri, projection, null, null, $"{MediaStore.Images.Media.InterfaceConsts.DateTaken} desc");

                if (cursor == null || cursor.IsClosed)
                {
                    return phonepictures;
                }

                try
                {
                    // An empty result set leaves MoveToFirst false; the finally still closes the
                    // cursor on this early return.
                    if (!cursor.MoveToFirst())
                    {
                        return phonepictures;
                    }

                    var datecolumn = cursor.GetColumnIndex(projection[0]);
                    var datacolumn = cursor.GetColumnIndex(projection[1]);
                    // Only the id column uses the throwing lookup, so a missing id column aborts
                    // the task with an exception while a missing date or path column yields -1.
                    var idcolumn = cursor.GetColumnIndexOrThrow(projection[2]);

                    do
                    {
                        // Rows whose date text can't be parsed are dropped from the result instead
                        // of getting a default date.
                        var date = GetDateTimeValue(cursor.GetString(datecolumn));
                        if (date != null)
                        {
                            var picture = new PhoneImageItem
                            {
                                Filepath = cursor.GetString(datacolumn),
                                Date = date.Value,
                                LocalPhoneId = cursor.GetLong(idcolumn)
                            };

                            // Each stream is an independent MemoryStream positioned at 0 that the
                            // caller owns; the file itself is already closed.
                            if (type == PictureDataType.ImageStream)
                            {
                                picture.PictureStream = GetImageStream(picture);
                            }

                            phonepictures.Add(picture);
                        }

                    } while (cursor.MoveToNext());
                }
                finally
                {
                    // Closing here covers both the normal end of the loop and an exception thrown
                    // while reading a row.
                    cursor.Close();
                }

                return phonepictures;
            });
        }

        /// <summary>
        /// Gets all items for a given album
        /// </summary>
        /// <param name="albumname"></param>
        /// <returns></returns>
        public async Task<List<PhoneImageItem>> GetPicturesForAlbumAsync(string albumname, PictureDataType type = PictureDataType.MetadataOnly)
        {
            // A null or empty album name returns an empty list before any query is run.
            return await Task.Run(() =>
            {
                var phonepictures = new List<PhoneImageItem>();

                if (!ToolBox.Current.CheckPhotoPermission() || string.IsNullOrEmpty(albumname))
                {
                    return phonepictures;
                }

                // Gets pictures from a given album, do not load Images to get faster

                var albumslist = new List<string>();

                // Several albums can be given separated by ';', e.g. "Camera;Dalbevo" matches
                // either bucket; the match ignores case.
                if (albumname.Contains(";"))
                {
                    var albumslistnames = albumname.Split(';');
                    // Names are lowercased but not trimmed, so "Camera; Screenshots" keeps a
                    // leading space and matches no bucket named "Screenshots".
                    albumslist.AddRange(albumslistnames.Select(name => name.ToLower()));
                }
                else
                {
                    albumslist.Add(albumname.ToLower());
                }

                var uri = MediaStore.Images.Media.ExternalContentUri;
                // Same shape as the list query plus the bucket name in front, which shifts every
                // other index up by one.
                var projection = new[]
                    {MediaStore.Images.Media.InterfaceConsts.BucketDisplayName,  MediaStore.Images.Media.InterfaceConsts.DateTaken, MediaStore.MediaColumns.Data, MediaStore.Images.Media.InterfaceConsts.Id};
                if (CurrentActivity == null)
                {
                    return phonepictures;
                }

                var cursor = CurrentActivity.ContentResolver.Query(uri, projection, null, null, $"{MediaStore.Images.Media.InterfaceConsts.DateTaken} desc");

                if (cursor == null || cursor.IsClosed)
                {
                    return phonepictures;
                }

                try
                {
                    if (cursor.MoveToFirst())
                    {
                        var bucketcolumn = cursor.GetColumnIndex(projection[0]);
                        var datetakencolumn = cursor.GetColumnIndex(projection[1]);
                        var datacolumn = cursor.GetColumnIndex(projection[2]);
                        var idcolumn = cursor.GetColumnIndexOrThrow(projection[3]);

                        do
                        {
                            var bucket = cursor.GetString(bucketcolumn);
                            // Filtering by album is done in memory over all images, not in the
                            // query, so the cost grows with the whole library and not just the
                            // album.
                            if (bucket != null && albumslist.Contains(bucket.ToLower()))
                            {
                                // As in GetAllPicturesAsync, a matching picture with an unparsable
                                // date is skipped.
                                var dateTaken = GetDateTimeValue(cursor.GetString(datetakencolumn));
                                if (dateTaken != null)
                                {
                                    var picture = new PhoneImageItem
                                    {
                                        Filepath = cursor.GetString(datacolumn),
                                        Date = dateTaken.Value,
                                        LocalPhoneId = cursor.GetLong(idcolumn)
                                    };

                                    if (type == PictureDataType.ImageStream)
                                    {
                                        picture.PictureStream = GetImageStream(picture);
                                    }

                                    phonepictures.Add(picture);
                                }
                            }

                        } while (cursor.MoveToNext());
                    }
                }
                finally
                {
                    cursor.Close();
                }

                return phonepictures;
            });
        }

        /// <summary>
        /// Gets the phone item for a given file
        /// </summary>
        /// <param name="filepath"></param>
        public async Task<PhoneImageItem> FindPictureAsync(string filepath, PictureDataType type = PictureDataType.MetadataOnly)
        {
            // Four outcomes: a media-store row for the exact path, a bare item for a file that
            // only exists on disk, a lookup treating the text as a URI, or null.
            return await Task.Run(() =>
            {
                if (string.IsNullOrEmpty(filepath))
                {
                    return null;
                }

                if (!ToolBox.Current.CheckPhotoPermission() || CurrentActivity == null)
                {
                    return null;
                }

                var uri = MediaStore.Images.Media.ExternalContentUri;
                var projection = new[] { MediaStore.Images.Media.InterfaceConsts.DateTaken, MediaStore.MediaColumns.Data, MediaStore.Images.Media.InterfaceConsts.Id };
                // Passing the path as a selection argument matches it exactly against the stored
                // file path column, with no quoting needed.
                var selectionArgs = new[] { filepath };

                // Several rows for the same path would be ordered newest first, and only the first
                // is used.
                var cursor = CurrentActivity.ContentResolver.Query(uri, projection, $"{MediaStore.MediaColumns.Data}=?", selectionArgs, $"{MediaStore.Images.Media.InterfaceConsts.DateTaken} desc");

                if (cursor == null || cursor.IsClosed)
                {
                    return null;
                }

                try
                {
                    if (cursor.MoveToFirst())
                    {
                        var datecolumn = cursor.GetColumnIndex(projection[0]);
                        var datacolumn = cursor.GetColumnIndex(projection[1]);
                        var idcolumn = cursor.GetColumnIndexOrThrow(projection[2]);

                        var date = GetDateTimeValue(cursor.GetString(datecolumn));
                        // A row that is found but has no readable date returns null without trying
                        // the disk or URI fallbacks.
                        if (date == null)
                        {
                            return null;
                        }

                        var picture = new PhoneImageItem
                        {
                            Filepath = cursor.GetString(datacolumn),
                            Date = date.Value,
                            LocalPhoneId = cursor.GetLong(idcolumn)
                        };

                        if (type == PictureDataType.ImageStream)
                        {
                            picture.PictureStream = GetImageStream(picture);
                        }

                        return picture;
                    }

                    // Reached when the media store has no row for the path; the item then carries
                    // only Filepath, leaving Date and LocalPhoneId at their defaults.
                    if (System.IO.File.Exists(filepath))
                    {
                        var picture = new PhoneImageItem
                        {
                            Filepath = filepath
                        };

                        if (type == PictureDataType.ImageStream)
                        {
                            using (var fs = new FileStream(
                                filepath,
                                FileMode.Open,
                                FileAccess.Read))
                                picture.PictureStream = new MemoryStream(ReadFullStream(fs));
                        }

                        return picture;
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    cursor.Close();
                }

                // Reached when the query found nothing and no file exists, or when the try block
                // threw; the text is then parsed as a URI and handed to FindPictureByUri.
                return FindPictureByUri(Uri.Parse(filepath), type);
            });
        }

        /// <summary>
        /// Gets me all albums that exist on the device
        /// </summary>
        public async Task<List<KeyValuePair<string, int>>> GetAlbumsAsync()
        {
            // Returns (bucket name, image count) pairs in the dictionary's enumeration order; no
            // sort is applied.
            return await Task.Run(() =>
            {
                var dict = new Dictionary<string, int>();

                if (!ToolBox.Current.CheckPhotoPermission() || CurrentActivity == null)
                {
                    return dict.ToList();
                }

                var uri = MediaStore.Images.Media.ExternalContentUri;
                var projection = new[] { MediaStore.Images.Media.InterfaceConsts.BucketDisplayName, MediaStore.MediaColumns.Data };

                // No selection or sort order: every external image row is read just to count
                // buckets.
                var cursor = CurrentActivity.ContentResolver.Query(uri, projection, null, null, null);

                if (cursor == null || cursor.IsClosed)
                {
                    return dict.ToList();
                }

                try
                {
                    if (cursor.MoveToFirst())
                    {
                        var bucketcolumn = cursor.GetColumnIndex(MediaStore.Images.Media.InterfaceConsts.BucketDisplayName);

                        do
                        {
                            // In a do-while a continue jumps to the MoveToNext condition, so a
                            // null bucket still advances the cursor rather than looping forever.
                            var bucket = cursor.GetString(bucketcolumn);
                            // Counts images per bucket, e.g. three rows in "Camera" give
                            // ("Camera", 3); images with no bucket are not counted.
                            if (bucket == null) continue;
                            if (!(dict.ContainsKey(bucket)))
                            {
                                dict.Add(bucket, 0);
                            }

                            dict[bucket] = dict[bucket] + 1;

                        } while (cursor.MoveToNext());
                    }
                }
                finally
                {
                    cursor.Close();
                }

                // Every failure path before the query returns an empty list, matching a device
                // with no albums.
                return dict.ToList();
            });
        }

        /// <summary>
        /// Saves an image to the device
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="imagestream"></param>
        /// <param name="albumname"></param>
        public async Task<PhoneImageItem> SavePictureAsync(string filename, Stream imagestream, string albumname)
        {
            // Any exception inside the work is reported to the tracer and turned into a null
            // result, so callers see only success or null.
            return await Task.Run(async () =>
            {
                FileOutputStream outstream = null;
                try
                {
                    if (!ToolBox.Current.CheckPhotoPermission())
                    {
                        return null;
                    }

                    // An empty folder name from this helper saves straight into the Pictures
                    // folder, with no album subfolder.
                    var folder = SharedTools.GetAlbumDownloadFolderName(albumname);

                    var root = FileSystem.Current.DataStorePath;

                    // Example: with the data store path /storage/emulated/0/Dalbevo and folder
                    // Trips, targetPath becomes /storage/emulated/0/Dalbevo/Pictures/Trips/ with a
                    // trailing separator.
                    var targetPath = $"{root}{File.Separator}Pictures{File.Separator}";
                    if (!string.IsNullOrEmpty(folder))
                    {
                        targetPath = $"{targetPath}{folder}{File.Separator}";
                    }

                    var dir = new File(targetPath);
                    // Mkdirs also creates missing parent folders; if a regular file already sits
                    // at this path, nothing is created and the write below fails into the catch.
                    if (!dir.IsDirectory)
                    {
                        if (!dir.Exists())
                        {
                            dir.Mkdirs();
                        }
                    }

                    // An existing file with the same name is deleted, so saving twice under one
                    // name overwrites the earlier image.
                    var file = new File(targetPath, filename);
                    if (file.Exists())
                    {
                        file.Delete();
                    }

                    // The whole incoming stream is read into one array from its current position
                    // before anything is written.
                    outstream = new FileOutputStream(file);
                    outstream.Write(ReadFullStream(imagestream));
                    outstream.Flush();

                    // The lookup runs while the output stream is still open; a file the media
                    // store does not know yet can still be returned through FindPictureAsync's
                    // file-exists branch.
                    var pic = await FindPictureAsync(file.Path);
                    if (pic == null)
                    {
                        return null;
                    }

                    using (var data = new File(pic.Filepath))
                    {
                        // The scan broadcast is sent only after a successful lookup, so a null
                        // lookup leaves the file on disk but not indexed.
                        var media = new Intent(Intent.ActionMediaScannerScanFile);
                        media.SetData(Uri.FromFile(data));
                        CurrentActivity.SendBroadcast(media);
                    }

                    return pic;
                }
                catch (System.Exception ex)
                {
                    Tracer.Current.Report(ex, $"AndroidLocalMediaLibrary.SavePictureAsync failed: {ex.Message}");
                }
                finally
                {
                    try
                    {
                        // Close errors are swallowed so they can't replace the result already
                        // chosen in the try or catch.
                        outstream?.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }

                return null;
            });
        }

        /// <summary>
        /// Find a picture using the URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public PhoneImageItem FindPictureByUri(Uri uri, PictureDataType type = PictureDataType.MetadataOnly)
        {
            // Unlike FindPictureAsync, this method does no permission check of its own.
            if (uri == null)
            {
                return null;
            }

            try
            {
                // Case-insensitive substring test: any URI whose text contains the external
                // storage path is treated as a plain file on disk instead of being queried.
                if (uri.ToString().ToLower().Contains(Environment.ExternalStorageDirectory.ToString().ToLower()))
                {
                    // this is already a file to download
                    var file = new File(uri.EncodedPath);

                    if (!file.Exists())
                    {
                        return null;
                    }

                    // LastModified returns milliseconds since the epoch, so the number goes
                    // through GetDateTimeValue's numeric branch; a missing file was already
                    // rejected above.
                    var date = GetDateTimeValue(file.LastModified().ToString());

                    if (date == null)
                    {
                        return null;
                    }

                    // Items built from a file path carry no LocalPhoneId, because no media-store
                    // row was read.
                    var picture = new PhoneImageItem
                    {
                        Filepath = file.AbsolutePath,
                        Date = date.Value,
                    };

                    if (type == PictureDataType.ImageStream)
                    {
                        picture.PictureStream = GetImageStream(picture);
                    }

                    return picture;
                }

                if (CurrentActivity == null)
                {
                    return null;
                }

                var projection = new[]
                    {MediaStore.Images.Media.InterfaceConsts.DateTaken, MediaStore.MediaColumns.Data, MediaStore.Images.Media.InterfaceConsts.Id};

                // Content URIs are queried directly, so the provider behind the URI decides which
                // row comes back.
                var cursor = CurrentActivity.ContentResolver.Query(uri, projection, null, null, null);

                if (cursor == null || cursor.IsClosed)
                {
                    return null;
                }

                try
                {
                    if (cursor.MoveToFirst())
                    {
                        var datecolumn = cursor.GetColumnIndex(projection[0]);
                        var datacolumn = cursor.GetColumnIndex(projection[1]);
                        var idcolumn = cursor.GetColumnIndexOrThrow(projection[2]);

                        var date = GetDateTimeValue(cursor.GetString(datecolumn));
                        if (date != null)
                        {
                            var picture = new PhoneImageItem
                            {
                                Filepath = cursor.GetString(datacolumn),
                                Date = date.Value,
                                LocalPhoneId = cursor.GetLong(idcolumn)
                            };

                            if (type == PictureDataType.ImageStream)
                            {
                                picture.PictureStream = GetImageStream(picture);
                            }

                            return picture;
                        }
                    }
                }
                finally
                {
                    cursor.Close();
                }
            }
            catch (System.Exception)
            {
            }

            // Reached when no row exists, the date is unreadable, or any exception was swallowed
            // above.
            return null;
        }

        /// <summary>
        /// Gets the date object
        /// </summary>
        /// <param name="value"></param>
        private static DateTime? GetDateTimeValue(string value)
        {
            // Accepts either epoch milliseconds or date text and returns null when neither parses,
            // which the callers use to skip a row.
            DateTime? parsedate = null;

            // Example: "86400000" is one day of milliseconds, giving 1970-01-02 00:00 before local
            // conversion.
            if (long.TryParse(value, out var  datetakenlong))
            {
                var datetakenspan = TimeSpan.FromMilliseconds(datetakenlong);
                // This DateTime has Kind Unspecified, which ToLocalTime treats as UTC, so the
                // epoch value is shifted into the device's time zone.
                var baseref = new DateTime(1970, 1, 1);
                parsedate = baseref + datetakenspan;
            }
            // Runs after the numeric branch, so text that also parses as a date replaces the epoch
            // result.
            if (DateTime.TryParse(value, out var  datetaken))
            {
                parsedate = datetaken;
            }

            // Parsed date text is converted the same way, according to its own Kind.
            return parsedate?.ToLocalTime();
        }

        /// <summary>
        /// Takes any IGridContent, but only its Filepath is used.
        /// </summary>
        private Stream GetImageStream(IGridContent pic)
        {
            // The file is opened, copied fully and closed before returning, so the returned stream
            // holds no file handle.
            using (var fs = new FileStream(
                pic.Filepath,
                FileMode.Open,
                FileAccess.Read))
                return new MemoryStream(ReadFullStream(fs));
        }

        /// <summary>
        /// Copies from the stream's current position to its end; the input is not disposed here.
        /// </summary>
        private static byte[] ReadFullStream(Stream input)
        {
            // 16 KB chunk buffer, e.g. a 40 KB stream is copied as 16, 16 and 8 KB reads before a
            // read of 0 ends the loop.
            var buffer = new byte[16 * 1024];

            using (var ms = new MemoryStream())
            {
                int read;
                // Only the bytes actually read in each chunk are written, so a short last read
                // adds no stale buffer data.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                // ToArray returns a copy trimmed to the written length, not the MemoryStream's
                // larger internal buffer.
                return ms.ToArray();
            }
        }
    }
}
