/*
 * Checks which startup way and value the App records for each kind of launch on a fresh device:
 * view links, shared files, API and device notification links, a stored store referrer and a plain
 * launch. Each case launches through the Droid helpers and then reads the static App.StartupWay
 * and App.StartupValue, so a result must be read right after the launch it belongs to.
 * Notification cases also look at the stored notification list, the crash-report outbox and the
 * shared messenger.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Dalbevo.Base;
using Dalbevo.Base.Droid.Plugins.NotificationService;
using Dalbevo.Base.Infrastructure.Messaging;
using Dalbevo.Base.Statics;
using Mindscape.Raygun4Net;
using Xunit;

namespace Dalbevo.Tests
{
    public class LaunchTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test starts on a newly created
        /// device.
        /// </summary>
        public LaunchTests() => Droid.NewDevice();

        /// <summary>
        /// Both results are static on App, so they are read here before any later launch can
        /// replace them.
        /// </summary>
        static (StartupType, object) Start(string link)
        {
            Droid.Launch(Droid.View(link));
            return (App.StartupWay, App.StartupValue);
        }

        [Fact]
        public void LinksChooseJoinAlbumOrAccountLink()
        {
            // Custom-scheme and web links both join when they carry albumid; a differently named
            // parameter gives no way.
            Assert.Equal((StartupType.JoinAlbumWay, "42"), Start("dalbevo://joinalbum?albumid=42"));
            Assert.Equal((StartupType.JoinAlbumWay, "42"), Start("https://www.gallery-host.example/?albumid=42"));
            Assert.Equal((StartupType.NoWay, null), Start("dalbevo://joinalbum?album=42"));
            // The token is read from the fragment after #; an empty access_token gives no way
            // rather than an empty token.
            Assert.Equal((StartupType.AccountLink, "tok1"), Start("dalbevo://authredirect#access_token=tok1&token_type=bearer"));
            Assert.Equal((StartupType.NoWay, null), Start("dalbevo://authredirect#access_token=&token_type=bearer"));
        }

        [Fact]
        public void SharedFilesStartTheUpload()
        {
            var one = Android.Net.Uri.Parse("file:///sdcard/a.jpg");
            var two = Android.Net.Uri.Parse("file:///sdcard/b.jpg");
            Droid.Launch(new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, one));
            Assert.Equal((StartupType.UploadEntryWay, "file:///sdcard/a.jpg"), (App.StartupWay, App.StartupValue));
            // Several streams give a list of URI strings in the order they were shared; a send
            // without any stream gives no way.
            Droid.Launch(new Intent(Intent.ActionSendMultiple).PutParcelableArrayListExtra(Intent.ExtraStream, new List<Android.Net.Uri> { one, two }));
            Assert.Equal(new List<string> { "file:///sdcard/a.jpg", "file:///sdcard/b.jpg" }, App.StartupValue);
            Droid.Launch(new Intent(Intent.ActionSend));
            Assert.Equal(StartupType.NoWay, App.StartupWay);
        }

        [Fact]
        public void ApiNotificationsChooseTheScreenAndClearStoredNotifications()
        {
            // The first row writes the ampersand HTML-escaped and still expects a1; an unknown
            // type, or a type with no value, gives no way.
            var cases = new (string, StartupType, string)[]
            {
                ("type=ImagesAdded&amp;value=a1", StartupType.AlbumWay, "a1"),
                ("type=ImagesAssigned&value=r7", StartupType.RequestsWay, "r7"),
                ("type=ImageReviewRequest&value=p3", StartupType.ImageReview, "p3"),
                ("type=Unknown&value=p3", StartupType.NoWay, null),
                ("type=Nonsense", StartupType.NoWay, null),
            };
            foreach (var (query, way, value) in cases)
            {
                // The same link is stored first, so the check below shows that opening it empties
                // the stored list.
                new AndroidNotificationService().SaveNotification("t", "m", "/apinotification?" + query, AndroidDevice.Application);
                Assert.Equal((way, value), Start("/apinotification?" + query));
                Assert.Empty(new AndroidNotificationService().GetNotifications(AndroidDevice.Application));
            }
        }

        [Fact]
        public void ImagesAssignedWithoutValueIsReportedWithTheBrand()
        {
            // Single throws on zero or several files, so exactly one crash report must be written,
            // with the platform and brand tags, naming CheckForApiNotification.
            Assert.Equal((StartupType.NoWay, null), Start("/apinotification?type=ImagesAssigned"));
            var report = File.ReadAllText(Directory.GetFiles(RaygunClient.Outbox).Single());
            Assert.Contains("\"Tags\":[\"android\",\"Dalbevo\"]", report);
            Assert.Contains("CheckForApiNotification", report);
        }

        [Fact]
        public void DeviceNotificationsOpenUploadsOrAgentReview()
        {
            Assert.Equal((StartupType.UploadsWay, null), Start("/devicenotification?showuploadqueue=true"));
            Assert.Equal((StartupType.AgentReviewWay, null), Start("/devicenotification?agentnewimages=true"));
            // Only a flag set to true opens a screen.
            Assert.Equal((StartupType.NoWay, null), Start("/devicenotification?agentnewimages=false"));
        }

        [Fact]
        public void StoreReferrerJoinsOnce()
        {
            // A link that matches nothing falls back to the referrer saved under store_referrer in
            // customprefs.
            AndroidDevice.Application.GetSharedPreferences("customprefs", FileCreationMode.Private).Edit().PutString("store_referrer", "r42").Apply();
            Assert.Equal((StartupType.JoinAlbumWay, "r42"), Start("/nothing"));
            // The key is removed on use, so the second launch no longer joins.
            Assert.False(AndroidDevice.Application.GetSharedPreferences("customprefs", FileCreationMode.Private).Contains("store_referrer"));
            Assert.Equal((StartupType.NoWay, null), Start("/nothing"));
        }

        [Fact]
        public void AppIsLoadedAndActivityResultsReachTheMessenger()
        {
            var activity = Droid.Launch();
            Assert.IsType<App>(Xamarin.Forms.Application.Current);
            ActivityResultMessage got = null;
            // The activity result raised through Instrumentation must reach subscribers with its
            // request code, result and data unchanged.
            SimpleMessenger.Subscribe<ActivityResultMessage>(m => got = m);
            var data = new Intent("pick");
            new Instrumentation().CallActivityOnResult(activity, 5, Result.Ok, data);
            Assert.Equal((5, (object)Result.Ok, (object)data), (got.RequestCode, got.ResultCode, got.Data));
        }
    }
}
