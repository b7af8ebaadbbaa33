using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalbevo.Base.Helper;
using Dalbevo.Base.Infrastructure.Plugins;
using Dalbevo.Base.Shared;
using Dalbevo.Base.Shared.BgAgent;

namespace Dalbevo.Base
{
    /// <summary>
    /// The background work: finds new pictures for the agent and uploads the queued ones.
    /// </summary>
    public class PictureProcessor
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The album server; set by DALBEVO_ALBUM_SERVER.
        /// </summary>
        public static string ServerAddress = Environment.GetEnvironmentVariable("DALBEVO_ALBUM_SERVER") ?? "http://localhost:5080/";

        public List<PhoneImageItem> UploadQueue { get; } = new List<PhoneImageItem>();

        /// <summary>
        /// Runs the agent over the pictures taken in its time window; gives the count it proposes,
        /// and tells the user of a proposal by a device notification that opens the agent review.
        /// </summary>
        public Task<int> StartCollectAsync()
        {
            var worker = new AgentWorker(
                () => AsyncInline.Run(() => FileSystem.Current.LoadAsync<AgentDataModel>(AgentConstants.DataFileName)),
                adm => FileSystem.Current.Save(adm, AgentConstants.DataFileName),
                (from, to) => AsyncInline.Run(() => LocalMediaLibrary.Current.GetAllPicturesAsync())
                    .Where(p => p.Date >= from && p.Date <= to).ToArray());
            return Task.Run(() =>
            {
                var count = worker.DiscoverNewImages();
                if (count > 0)
                {
                    worker.GetNotificationValues(count, out var title, out var content);
                    NotificationService.Current.ShowDeviceNotification(title, content, "/devicenotification?agentnewimages=true");
                }
                return count;
            });
        }

        /// <summary>
        /// Sends each queued picture to the album server; those it accepts leave the queue.
        /// </summary>
        public async Task StartNextUploadSessionAsync()
        {
            PhoneImageItem[] pending;
            lock (UploadQueue)
            {
                pending = UploadQueue.ToArray();
            }

            foreach (var picture in pending)
            {
                try
                {
                    var content = new ByteArrayContent(File.ReadAllBytes(picture.Filepath));
                    var url = new Uri(new Uri(ServerAddress), "pictures?name=" + Uri.EscapeDataString(Path.GetFileName(picture.Filepath)));
                    var response = await Client.PostAsync(url, content);
                    if (!response.IsSuccessStatusCode)
                        continue;

                    lock (UploadQueue)
                    {
                        UploadQueue.Remove(picture);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Current?.Report(ex, $"PictureProcessor.StartNextUploadSessionAsync failed: {ex.Message}");
                }
            }
        }
    }
}
