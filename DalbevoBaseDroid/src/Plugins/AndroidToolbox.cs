/*
 * Provides Android implementations of the toolbox plugin: app and device lookups, culture codes,
 * zip extraction, MD5 hashing, QR rendering and image resizing. Most public methods catch their
 * own exceptions, report them through Tracer.Current and return a fallback such as an empty
 * string, an empty dictionary or the unchanged input. Calls that need an activity reach it through
 * CrossCurrentActivity, so one must be current. The static ResizeImageByUri path works in stages
 * through LoadScaledBitmap: it measures the image, decodes it downsampled, then applies the EXIF
 * orientation found through a MediaStore path lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Dalbevo.Base.Infrastructure.Plugins;
using Plugin.CurrentActivity;
using Java.Util.Zip;
using Xamarin.Forms;
using ZXing.Mobile;
using MonoGridView.Base.Droid;
using ZXing.Common;
using ZXing.QrCode;
using Console = System.Console;
using Uri = Android.Net.Uri;

namespace Dalbevo.Base.Droid.Plugins
{
    /// <inheritdoc />
    public class AndroidToolbox : IToolbox
    {
        #region Public Methods and Operators

        /// <inheritdoc />
        public string GetAppVersion()
        {
            try
            {
                // Flags 0 request no extra package details; the version name and code are enough
                // for a string like "1.4.2 (57)".
                PackageInfo pinfo = CrossCurrentActivity.Current.Activity.PackageManager.GetPackageInfo(CrossCurrentActivity.Current.Activity.PackageName, 0);
                return $"{pinfo.VersionName} ({pinfo.VersionCode})";
            }
            catch (Exception)
            {
            }
            // Reached when no activity is current or the package lookup throws; callers get an
            // empty string rather than null.
            return "";
        }

        /// <inheritdoc />
        public string GetUniqueIdentifier()
        {
            // The result joins two parts, each left empty when its lookup throws, so a device
            // where both fail yields an empty identifier.
            string serial = "";
            try
            {
                serial = Build.Serial;
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, "AndroidConfig.GetUniqueIdentifier (serial) failed: " + ex.Message);
            }

            string deviceId = "";
            try
            {
                deviceId = Settings.Secure.GetString(CrossCurrentActivity.Current.Activity.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, "AndroidConfig.GetUniqueIdentifier (androidid) failed: " + ex.Message);
            }

            // A null from either lookup adds nothing, since C# string concatenation treats null as
            // empty.
            return serial + deviceId;
        }

        /// <inheritdoc />
        public void DisableIdleMode(bool useridle = true, bool appidle = false)
        {
        }

        /// <inheritdoc />
        public void EnableIdleMode()
        {
        }

        /// <inheritdoc />
        public void TerminateApplication()
        {
        }

        /// <inheritdoc />
        public string GetCultureCode(bool getlanguage = false)
        {
            try
            {
                // CurrentUICulture is read, so the UI language decides the code, not the
                // formatting culture.
                string text = System.Globalization.CultureInfo.CurrentUICulture.Name; // en-US

                // An empty name (invariant culture) falls back to "en_US", or "en" for the language.
                if (string.IsNullOrEmpty(text))
                {
                    return getlanguage ? "en" : "en_US";
                }

                // Hyphens become underscores, so "de-CH" gives "de_CH"; a name without a hyphen,
                // such as "de", passes through unchanged. getlanguage keeps the part before the first.
                text = text.Contains("-") ? text.Replace('-', '_') : text;
                return getlanguage ? text.Split('_')[0] : text;
            }
            catch (Exception)
            {
            }

            // Any exception while reading the culture lands here with the same defaults as the
            // empty-name case.
            return getlanguage ? "en" : "en_US";
        }

        /// <inheritdoc />
        public Task<Dictionary<string, byte[]>> UnzipArchiveAsync(Stream zipstream)
        {
            // The whole extraction runs on a thread-pool thread, so the caller's stream is read
            // from there.
            return Task.Run(
                () =>
                {
                    try
                    {
                        Dictionary<string, byte[]> dict = new Dictionary<string, byte[]>();

                        using (var zipInputStream = new ZipInputStream(zipstream))
                        {
                            var zipEntry = zipInputStream.NextEntry;
                            while (zipEntry != null)
                            {
                                var result = new List<byte>();
                                // Bytes are read one at a time until Read returns -1 at the end of
                                // the current entry, so an entry of n bytes takes n+1 calls.
                                var readByte = zipInputStream.Read();
                                while (readByte != -1)
                                {
                                    result.Add((byte)readByte);
                                    readByte = zipInputStream.Read();
                                }

                                // Entries are keyed by their full name in the archive, such as
                                // "img/a.png", and directory entries get an empty array; a
                                // repeated name makes Add throw, which drops everything extracted
                                // so far and yields an empty dictionary.
                                dict.Add(zipEntry.Name, result.ToArray());
                                zipEntry = zipInputStream.NextEntry;
                            }

                            zipInputStream.CloseEntry();
                        }

                        return dict;
                    }
                    catch (Exception ex)
                    {
                        Tracer.Current.Report(ex, $"AndroidToolbox.UnzipArchive failed: {ex.Message}");
                    }

                    // Reached only after a failure; an archive with no entries returns its empty
                    // dictionary from the try block instead.
                    return new Dictionary<string, byte[]>();
                });
        }

        /// <inheritdoc />
        public string GenerateMd5Value(string value)
        {
            // A null value throws from GetBytes, and nothing here catches it.
            byte[] input = Encoding.UTF8.GetBytes(value);
            var hash = MD5.Create().ComputeHash(input);
            // BitConverter gives uppercase pairs such as "9E-10-7D", so removing the dashes leaves
            // a 32-character uppercase hex string.
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <inheritdoc />
        public byte[] GenerateQrImage(string content, int width, int height)
        {
            // Empty content or a non-positive size returns null instead of an image.
            if (string.IsNullOrEmpty(content) || width <= 0 || height <= 0)
            {
                return null;
            }

            // Margin 0 and PureBarcode make the symbol fill the requested size with no quiet zone
            // and no printed content.
            var barcodeOptions = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width,
                Margin = 0,
                PureBarcode = true
            };

            var barcodeWriter = new BarcodeWriter
            {
                Format = global::ZXing.BarcodeFormat.QR_CODE,
                Options = barcodeOptions
            };

            var bitmap = barcodeWriter.Write(content);

            if (bitmap == null)
            {
                return null;
            }

            // The bitmap is disposed once its PNG bytes have been copied out.
            using (bitmap)
            using (var ms = new MemoryStream())
            {
                // PNG is lossless, so the quality value of 100 does not change the output.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);
                return ms.ToArray();
            }
        }

        /// <inheritdoc />
        public byte[] ResizeImage(byte[] imagedata, int newwidth, string filepath, int quality = 70)
        {
            try
            {
                // This first decode fills only OutWidth and OutHeight and allocates no pixels.
                BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
                BitmapFactory.DecodeByteArray(imagedata, 0, imagedata.Length, options);

                // The height keeps the aspect ratio: a 4000x3000 image with newwidth 800 gives
                // ratio 0.2 and newheight 600. The decimal cast avoids integer division.
                decimal ratio = newwidth / (decimal)options.OutWidth;

                int newheight = (int)(options.OutHeight * ratio);

                // The helper's sample size applies to the second, full decode below.
                options.InSampleSize = DroidImageTools.CalculateInSampleSize(options, newwidth, newheight);
                options.InJustDecodeBounds = false;

                using (Bitmap bitmap = BitmapFactory.DecodeByteArray(imagedata, 0, imagedata.Length, options))
                {
                    Bitmap rotatedimage = DroidImageTools.RotateBitmap(bitmap, filepath);
                    using (var stream = new System.IO.MemoryStream())
                    {
                        // Output is JPEG at the given quality, whatever the input format.
                        rotatedimage.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
                        imagedata = stream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"AndroidToolbox.ResizeImage failed: {ex.Message}");
            }

            // After any failure, including a null imagedata, the input is returned as it came in.
            return imagedata;
        }

        /// <inheritdoc />
        public bool CheckPhotoPermission(bool showmessage = true)
        {
            return true;
        }

        /// <inheritdoc />
        public bool CheckNotificationPermission(bool showmessage = true)
        {
            return true;
        }

        /// <inheritdoc />
        public bool CheckCameraPermission(bool showmessage = true)
        {
            return true;
        }

        /// <inheritdoc />
        public Task OpenCustomWebViewAsync(string url)
        {
            // The url is parsed as an absolute System.Uri, so a relative or malformed url throws
            // UriFormatException before anything opens. The returned task is already complete.
            Device.OpenUri(new System.Uri(url));
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns a JPEG stream for the caller to read and dispose, or null when uri has no path
        /// or the image cannot be decoded. newwidth acts as the limit for the longer side, not only
        /// the width.
        /// </summary>
        public static Stream ResizeImageByUri(Uri uri, int newwidth, int quality = 70)
        {
            if (uri == null || string.IsNullOrEmpty(uri.Path))
            {
                return null;
            }

            MemoryStream stream = new MemoryStream();
            Bitmap bitmap = LoadScaledBitmap(uri, newwidth);

            if (bitmap == null)
            {
                return null;
            }

            using (bitmap)
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
            }

            // Rewinds so the caller reads from the first byte, not from the end Compress left
            // behind.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return stream;
        }

        private static Bitmap LoadScaledBitmap(Uri uri, int maxdimension)
        {
            ContentResolver cr = CrossCurrentActivity.Current.Activity.ApplicationContext.ContentResolver;

            double max = GetMaximumDimension(cr, uri);
            // Example: a 4000x3000 image with maxdimension 1000 gives max 4000 and sample size 4.
            // A 500-pixel image gives ceiling(0.5) = 1, so it is not enlarged.
            int inSampleSize = (int)Math.Ceiling(max / maxdimension);

            // With a positive maxdimension, a value below 1 means the bounds decode reported no
            // positive size, so there is no image to load.
            if (inSampleSize < 1)
            {
                return null;
            }

            Bitmap sampledBitmap = LoadResampledBitmap(cr, uri, inSampleSize);

            // Rotation is best effort: any exception while finding the file path or reading its
            // tags keeps the unrotated bitmap.
            try
            {
                return ExifRotateBitmap(cr, uri, sampledBitmap);
            }
            catch (Exception)
            {
                return sampledBitmap;
            }
        }

        private static Bitmap LoadResampledBitmap(ContentResolver contentResolver, Uri uri, int sampleSize)
        {
            // A fresh stream is opened because the bounds pass already consumed the earlier one.
            using (Stream inputStream = contentResolver.OpenInputStream(uri))
            {
                BitmapFactory.Options options = new BitmapFactory.Options { InSampleSize = sampleSize };
                return BitmapFactory.DecodeStream(inputStream, null, options);
            }
        }

        private static int GetMaximumDimension(ContentResolver contentResolver, Uri uri)
        {
            using (Stream inputStream = contentResolver.OpenInputStream(uri))
            {
                BitmapFactory.Options inJustDecodeBoundsOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
                BitmapFactory.DecodeStream(inputStream, null, inJustDecodeBoundsOptions);
                // Only the header is decoded; the longer side drives the sample size.
                return Math.Max(inJustDecodeBoundsOptions.OutWidth, inJustDecodeBoundsOptions.OutHeight);
            }
        }

        private static Bitmap ExifRotateBitmap(ContentResolver contentResolver, Uri uri, Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            string realPath = GetRealPathFromUri(contentResolver, uri);
            // Orientation comes from the file at the MediaStore path, not from the content stream,
            // so the uri must resolve to a readable file path.
            ExifInterface exif = new ExifInterface(realPath);

            // A missing tag defaults to Normal, which maps to 0 degrees and keeps the bitmap as it
            // is.
            int rotationDegrees = ExifToDegrees(exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal));
            if (rotationDegrees == 0)
            {
                return bitmap;
            }

            using (Matrix matrix = new Matrix())
            {
                matrix.PreRotate(rotationDegrees);
                // The rotated copy is a new bitmap, so the source is disposed and the caller owns
                // only the result; the filter flag smooths resampling.
                var rotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                bitmap.Dispose();
                return rotated;
            }
        }

        /// <summary>
        /// Reads the file path from the first row of the MediaStore data column. A null cursor or
        /// an empty result throws, and that exception reaches the catch in LoadScaledBitmap.
        /// </summary>
        private static string GetRealPathFromUri(ContentResolver contentResolver, Uri uri)
        {
            string[] filePathColumn = { MediaStore.MediaColumns.Data };

            using (var cursor = contentResolver.Query(uri, filePathColumn, null, null, null))
            {
                int columnIndex = cursor.GetColumnIndexOrThrow(filePathColumn[0]);
                cursor.MoveToFirst();
                return cursor.GetString(columnIndex);
            }
        }

        /// <summary>
        /// Only the three plain rotations map to degrees; Normal and the mirrored orientations give
        /// 0, so flips are not applied.
        /// </summary>
        private static int ExifToDegrees(int exifOrientation)
        {
            switch (exifOrientation)
            {
                case (int)Orientation.Rotate90:
                    return 90;
                case (int)Orientation.Rotate180:
                    return 180;
                case (int)Orientation.Rotate270:
                    return 270;
            }

            return 0;
        }
        #endregion
    }
}
