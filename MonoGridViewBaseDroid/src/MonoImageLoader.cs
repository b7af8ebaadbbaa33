/*
 * Loads images from HTTP(S) URLs or local file paths into ImageViews, backed by a file cache. Load
 * is the entry point: it clears the view, tags it with the URL, cancels earlier tasks for that
 * view, and runs an ImageLoadingTask once one of a fixed number of semaphore slots is free. The
 * task looks in the cache under a hash of the URL; on a miss it downloads or decodes the file and
 * writes the result to the cache. It then posts the bitmap to the main thread, where the view's
 * tag decides whether it is still wanted. Cached files expire after CacheDuration, checked on read
 * and by PruneCache when the singleton is first built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;

namespace MonoGridView.Base.Droid
{
    public class MonoImageLoader
    {
        /// <summary>
        /// Read once, when the first instance's semaphore is created; changing it later does not
        /// resize that limit.
        /// </summary>
        public static int NumberOfConcurrentLoaders = 3;
        /// <summary>
        /// Each task copies this value when it is created.
        /// </summary>
        public static TimeSpan CacheDuration = TimeSpan.FromDays(3);
        private static MonoImageLoader _instance;
        
        public static MonoImageLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MonoImageLoader();
                    _instance.PruneCache();
                }
                return _instance;
            }
        }

        private readonly SemaphoreSlim _syncLock = new SemaphoreSlim(NumberOfConcurrentLoaders);

        private readonly List<ImageLoadingTask> _taskQueue;
        
        public MonoImageLoader()
        {
            _taskQueue = new List<ImageLoadingTask>();
        }

        public async void Load(string imageUrl, ImageView imageView)
        {
            imageView.SetImageBitmap(null);
            // The tag records the latest URL for the view, so a slower earlier load that finds a
            // different tag is not shown.
            imageView.Tag = imageUrl;
            
            //Cancel already running tasks
            var tasksOnView = _taskQueue.Where(t => t.ImageView == imageView).ToList();
            foreach (var task in tasksOnView)
            {
                // Cancelling stops only a task that has not started or is still downloading. The
                // task stays in the list until its own Load call finishes.
                task.Cancel();
            }

            var loadingTask = new ImageLoadingTask(imageUrl, imageView, CacheDuration);
            _taskQueue.Add(loadingTask);
            // The task is queued before waiting, so a newer Load on the same view can still cancel
            // a load that is waiting for a slot.
            await _syncLock.WaitAsync();
            
            try
            {
                // A token cancelled before the task starts makes this throw TaskCanceledException,
                // and the finally still frees the slot.
                await Task.Run(loadingTask.Run, loadingTask.CancellationToken);
            }
            catch (TaskCanceledException)
            {
                // Swallow this exception and don't continue execution of the current method
                return;
            }
            finally
            {
                _taskQueue.Remove(loadingTask);
                _syncLock.Release();
            }
        }

        public void PruneCache()
        {
            var files = Directory.EnumerateFiles(ImageLoadingTask.InitCacheDir());

            foreach (var path in files)
            {
                var lastWriteTime = File.GetLastWriteTime(path);
                // With the default of 3 days, a file last written more than 72 hours ago is
                // deleted.
                if (DateTime.Now > lastWriteTime + CacheDuration)
                    File.Delete(path);
            }
        }
    }

    internal class ImageLoadingTask
    {
        /// <summary>
        /// One client is shared by every task.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public string ImageUrl;

        public ImageView ImageView;

        public TimeSpan CacheDuration;

        private readonly CancellationTokenSource _cancellationTokenSource;
        
        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        public ImageLoadingTask(string imageUrl, ImageView imageView, TimeSpan cacheDuration)
        {
            ImageUrl = imageUrl;
            ImageView = imageView;
            CacheDuration = cacheDuration;
            
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        public async Task Run()
        {
            var cacheDirectoryPath = InitCacheDir();
            // The cache file name is the URL's SHA-256, the same in every run of the app.
            var internalFilePath = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(ImageUrl)));
            var imageCachePath = System.IO.Path.Combine(cacheDirectoryPath, internalFilePath);

            var bitmap = await GetBitmapFromCache(imageCachePath);

            if (bitmap == null)
            {
                Uri uri;
                // Anything that is not an absolute http or https URI is treated as a local file
                // path.
                if (Uri.TryCreate(ImageUrl, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    bitmap = await 
                        LoadBitmapFromWeb(imageCachePath);
                }
                else
                {
                    bitmap = await
                        LoadBitmapFromFileAsync(imageCachePath);
                }
            }
            
            // A null bitmap, from a failed download or an unreadable file, leaves the view cleared
            // as Load left it.
            if (bitmap != null)
            {
                LoadBitmapIntoImageView(bitmap);
            }
        }

        public static string InitCacheDir()
        {
            // External cache is preferred, with internal cache used when there is no external
            // directory or it cannot be created.
            var dir = System.IO.Path.Combine((Forms.Context.ExternalCacheDir ?? Forms.Context.CacheDir).ToString(), "ImageLoader");
            try
            {
                Directory.CreateDirectory(dir);
            }
            catch (DirectoryNotFoundException)
            {
                dir = System.IO.Path.Combine(Forms.Context.CacheDir.ToString(), "ImageLoader");
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        private async Task<Bitmap> GetBitmapFromCache(string imageCachePath)
        {
            if (File.Exists(imageCachePath))
            {
                var lastWriteTime = File.GetLastWriteTime(imageCachePath);
                // An expired entry is deleted and null is returned, so Run fetches the image again
                // and rewrites the cache.
                if (DateTime.Now > lastWriteTime + CacheDuration)
                    File.Delete(imageCachePath);
                else
                    return await
                        BitmapFactory.DecodeFileAsync(imageCachePath);
            }
            return null;
        }

        private async Task<Bitmap> LoadBitmapFromWeb(string imageCachePath)
        {
            try
            {
                using var response = await Client.GetAsync(ImageUrl, _cancellationTokenSource.Token);
                if (response.IsSuccessStatusCode)
                {
                    // The response body is written to the cache file before the bitmap is decoded.
                    using (var outStream = File.OpenWrite(imageCachePath))
                    {
                        await response.Content.CopyToAsync(outStream);
                        return await
                            BitmapFactory.DecodeStreamAsync(
                                await response.Content.ReadAsStreamAsync());
                    }
                }
            }
            catch (System.Net.WebException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Java.IO.IOException)
            {
            }
            // A non-success status and each caught failure, including cancellation, end here with
            // null.
            return null;
        }

        private async Task<Bitmap> LoadBitmapFromFileAsync(string imageCachePath)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };

            // A bounds-only pass fills OutWidth and OutHeight without allocating pixels. A
            // non-positive size means the file could not be decoded as an image.
            await BitmapFactory.DecodeFileAsync(ImageUrl, options);
                    
            if (options.OutHeight <= 0 || options.OutWidth <= 0)
                return null;
            options.InSampleSize = DroidImageTools.CalculateInSampleSize(options, 100, 100);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            var bitmap = await BitmapFactory.DecodeFileAsync(ImageUrl, options);
            bitmap = DroidImageTools.RotateBitmap(bitmap, ImageUrl);

            if (bitmap == null)
                return null;

            using (var outStream = File.OpenWrite(imageCachePath))
            {
                // The sampled, rotated bitmap is what gets cached, so later cache hits skip
                // sampling and rotation.
                await bitmap.CompressAsync(Bitmap.CompressFormat.Png, 100, outStream);
                return bitmap;
            }

        }

        private void LoadBitmapIntoImageView(Bitmap bitmap)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The tag check drops the bitmap if a later Load has re-tagged the view, as
                // happens when a recycled cell shows another item. The bitmap is disposed either
                // way.
                if (ImageView.Tag != null && ImageView.Tag.Equals(ImageUrl))
                {
                    ImageView.SetImageBitmap(bitmap);
                }
                bitmap.Dispose();
            });
        }
    }
}
