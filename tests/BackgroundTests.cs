/*
 * Runs the Android background helper end to end on a fresh temp device. Collect scans the camera
 * folder, writes the agent state through FileSystem and posts a notification whose intent opens
 * the app in agent review mode. Run uploads App.PictureProcessor's queue to a local AlbumServer.
 * Most checks poll with Pictures.WaitFor because the helper works in the background. App state is
 * static and shared between tests, which is why the constructor resets it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Dalbevo.Base;
using Dalbevo.Base.Droid.Plugins;
using Dalbevo.Base.Infrastructure.Plugins;
using Dalbevo.Base.Localization;
using Dalbevo.Base.Shared;
using Dalbevo.Base.Shared.BgAgent;
using Dalbevo.Base.Statics;
using Mindscape.Raygun4Net;
using Xamarin.Forms;
using Xunit;

namespace Dalbevo.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// Field initializers run before the constructor body, so AndroidDevice.Root already points
        /// at the new folder when Launch runs.
        /// </summary>
        readonly string _device = Droid.NewDevice();
        readonly AndroidPictureProcessorHelper _helper = new AndroidPictureProcessorHelper();
        readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public BackgroundTests()
        {
            Droid.Launch();
            // The upload queue outlives a single test, so leftovers from an earlier test are
            // removed here.
            App.PictureProcessor.UploadQueue.Clear();
        }

        /// <summary>
        /// Picture i is dated 30*i+5 minutes ago: p0 is 5 minutes old and p11 is 335 minutes old.
        /// The pictures are 16 by 12 pixels.
        /// </summary>
        string[] TakePictures(int count) => Enumerable.Range(0, count)
            .Select(i => Pictures.Jpeg(Path.Combine(_device, "sdcard", "DCIM", "Camera", $"p{i}.jpg"), 16, 12, taken: DateTime.Now.AddMinutes(-30 * i - 5)))
            .ToArray();

        AgentDataModel State() => FileSystem.Current.LoadAsync<AgentDataModel>(AgentConstants.DataFileName).Result;

        [Fact]
        public async Task CollectProposesNewPicturesOnceAndStopsOnCancel()
        {
            TakePictures(12);
            Pictures.Jpeg(Path.Combine(_device, "sdcard", "DCIM", "Camera", "old.jpg"), 16, 12, taken: DateTime.Now.AddHours(-11));
            _helper.Collect(_cts.Token);
            Assert.True(Pictures.WaitFor(() => AndroidDevice.Notifications.Count == 1));
            var shown = AndroidDevice.Notifications.Values.Single();
            Assert.Contains((shown.Title, shown.Text), new[]
            {
                (string.Format(Localizations.Agent_DiscoverTitle, 12), Localizations.Agent_DiscoverContent),
                (Localizations.Agent_DiscoverTitle_2, string.Format(Localizations.Agent_DiscoverContent_2, 12)),
                (Localizations.Agent_DiscoverTitle_3, Localizations.Agent_DiscoverContent_3),
            });
            // Sending the notification's intent is what sets App.StartupWay to AgentReviewWay.
            shown.ContentIntent.Send();
            Assert.Equal(StartupType.AgentReviewWay, App.StartupWay);
            var state = State();
            Assert.Equal(12, state.MatchingImages.Length);
            Assert.DoesNotContain(state.MatchingImages, p => p.Filepath.EndsWith("old.jpg"));
            Assert.True(state.LastNotification > DateTime.Now.AddMinutes(-1));

            // A second collect right after the first proposes nothing. It leaves LastNotification
            // as it was and posts no new notification (the same object is still the only one).
            Assert.Equal(0, await App.PictureProcessor.StartCollectAsync());
            Assert.Equal(state.LastNotification, State().LastNotification);
            Assert.Same(shown, AndroidDevice.Notifications.Values.Single());

            // Collecting keeps CollectService registered, and cancelling the token removes it at
            // once; the check right after Cancel does not wait.
            Assert.Contains(typeof(CollectService), AndroidDevice.Services.Keys);
            _cts.Cancel();
            Assert.DoesNotContain(typeof(CollectService), AndroidDevice.Services.Keys);
        }

        [Fact]
        public void FewPicturesProposeNothing()
        {
            TakePictures(9);
            _helper.Collect(_cts.Token);
            // With no notification to wait for, the test waits for the state file instead. The
            // state is then saved with neither matches nor a notification time.
            Assert.True(Pictures.WaitFor(() => FileSystem.Current.IsFileThere(AgentConstants.DataFileName)));
            Assert.Equal((null, null), (State().MatchingImages, State().LastNotification));
            Assert.Empty(AndroidDevice.Notifications);
        }

        [Fact]
        public void CollectWaitsForForms()
        {
            TakePictures(12);
            // Forms is marked uninitialized through reflection; the finally block restores it so
            // later tests in the shared process see Forms as ready.
            typeof(Forms).GetProperty(nameof(Forms.IsInitialized)).SetValue(null, false);
            try
            {
                _helper.Collect(_cts.Token);
                // After half a second no state file exists, so Collect holds off its work while
                // Forms is not initialized.
                Thread.Sleep(500);
                Assert.False(FileSystem.Current.IsFileThere(AgentConstants.DataFileName));
            }
            finally
            {
                typeof(Forms).GetProperty(nameof(Forms.IsInitialized)).SetValue(null, true);
            }
        }

        [Fact]
        public void UploadSendsEachQueuedPictureOnce()
        {
            var files = TakePictures(3);
            App.PictureProcessor.UploadQueue.AddRange(files.Select(f => new PhoneImageItem { Filepath = f }));
            using (var server = new AlbumServer.AlbumServer(Path.Combine(_device, "server")))
            {
                PictureProcessor.ServerAddress = server.Address;
                // Run is called twice on purpose; the server must still end up with each of the
                // three files once, byte for byte equal to the source.
                _helper.Run(_cts.Token);
                _helper.Run(_cts.Token);
                Assert.True(Pictures.WaitFor(() => App.PictureProcessor.UploadQueue.Count == 0));
                Assert.Equal(new[] { "p0.jpg", "p1.jpg", "p2.jpg" }, server.Stored.OrderBy(n => n));
                Assert.All(files, f => Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(Path.Combine(_device, "server", Path.GetFileName(f)))));
            }
        }

        [Fact]
        public void UploadWithoutServerKeepsTheQueue()
        {
            var files = TakePictures(2);
            App.PictureProcessor.UploadQueue.AddRange(files.Select(f => new PhoneImageItem { Filepath = f }));
            // The using covers only the next statement, so the server is disposed right after
            // handing out its address, and Run then targets a closed address.
            using (var server = new AlbumServer.AlbumServer(Path.Combine(_device, "server")))
                PictureProcessor.ServerAddress = server.Address;
            _helper.Run(_cts.Token);
            // One error report per failed picture lands in the Raygun outbox, and the queue keeps
            // both items in their original order.
            Assert.True(Pictures.WaitFor(() => Directory.GetFiles(RaygunClient.Outbox).Length == 2));
            Assert.Equal(files, App.PictureProcessor.UploadQueue.Select(p => p.Filepath));
        }
    }
}
