/*
 * Exercises push registration, the stored notification list, the in-app billing store manager,
 * engagement, platform config and the logger on a fresh device. The field initializer creates the
 * device before the constructor launches the app and empties InAppBillingStore, so each test
 * starts without products or purchases. Failures are checked through the crash-report files that
 * Reports gathers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android;
using Dalbevo.Base.Droid;
using Dalbevo.Base.Droid.Plugins;
using Dalbevo.Base.Droid.Plugins.NotificationService;
using Dalbevo.Base.Droid.Plugins.NotificationService.Base;
using Dalbevo.Base.Infrastructure.Config;
using Dalbevo.Base.Infrastructure.Plugins;
using Dalbevo.Mirovex;
using Mindscape.Raygun4Net;
using Xamarin.InAppBilling;
using Xunit;

namespace Dalbevo.Tests
{
    public class NotificationStoreTests
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the device exists when
        /// Droid.Launch runs.
        /// </summary>
        readonly string _device = Droid.NewDevice();

        public NotificationStoreTests()
        {
            Droid.Launch();
            InAppBillingStore.Clear();
        }

        /// <summary>
        /// Joins every report in the outbox, so a test can search for a message without knowing how
        /// many reports were written.
        /// </summary>
        string Reports() => string.Join("\n", Directory.GetFiles(RaygunClient.Outbox).Select(File.ReadAllText));

        [Fact]
        public void PushRegistrationOpensAndCloses()
        {
            var service = NotificationService.Current;
            Assert.True(service.Open());
            // The handle must start with APA91b and be seen by a separate service instance, so it
            // is not kept per instance; closing clears it to an empty string.
            var handle = service.GetPnsHandle();
            Assert.StartsWith("APA91b", handle);
            Assert.Equal(handle, new AndroidNotificationService().GetPnsHandle());
            Assert.True(service.Close());
            Assert.Equal("", service.GetPnsHandle());
        }

        [Fact]
        public void PushNeedsGoogleServicesAndTheManifestPermission()
        {
            // Without the Google services package on the device, Open fails and a report names the
            // missing package.
            Directory.Delete(Path.Combine(_device, "packages", "com.google.android.gsf"));
            Assert.False(NotificationService.Current.Open());
            Assert.Contains("Device does not have package com.google.android.gsf", Reports());

            // The package is restored, so the next failure can only come from the manifest copy
            // saved with its permission elements stripped.
            Directory.CreateDirectory(Path.Combine(_device, "packages", "com.google.android.gsf"));
            var manifest = AndroidDevice.ManifestPath;
            var without = XDocument.Load(manifest);
            without.Root.Elements("permission").Remove();
            AndroidDevice.ManifestPath = Path.Combine(_device, "AndroidManifest.xml");
            without.Save(AndroidDevice.ManifestPath);
            // ManifestPath is static, so the finally block restores it even when an assertion
            // fails.
            try
            {
                Assert.False(NotificationService.Current.Open());
                Assert.Contains("does not define permission com.dalbevo.app.permission.C2D_MESSAGE", Reports());
                // A failed Open leaves no handle behind.
                Assert.Equal("", NotificationService.Current.GetPnsHandle());
            }
            finally
            {
                AndroidDevice.ManifestPath = manifest;
            }
        }

        [Fact]
        public void HandleChangesAreNotifiedOnce()
        {
            var service = new AndroidNotificationService();
            var heard = new List<string>();
            // Setting the same handle twice calls the listener only once; a new value calls it
            // again.
            service.OnPnsHandleChanged = heard.Add;
            service.ChangePnsHandle("h1");
            service.ChangePnsHandle("h1");
            service.ChangePnsHandle("h2");
            Assert.Equal(new[] { "h1", "h2" }, heard);
        }

        [Fact]
        public void NotificationsAreStoredNewestFirst()
        {
            // These calls pass no context; rows come back newest first.
            new AndroidNotificationService().SaveNotification("t1", "m1", "/u1");
            new AndroidNotificationService().SaveNotification("t2", "m2", "/u2");
            var rows = new AndroidNotificationService().GetNotifications();
            Assert.Equal(new[] { ("t2", "m2", "/u2"), ("t1", "m1", "/u1") }, rows.Select(r => (r.Title, r.Message, r.Url)));
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            // With no current activity both rows are still read; the activity is put back before
            // clearing.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = null;
            Assert.Equal(2, new AndroidNotificationService().GetNotifications().Length);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            new AndroidNotificationService().ClearNotifications();
            Assert.Empty(new AndroidNotificationService().GetNotifications());
        }

        [Fact]
        public void StoreSellsNothingUnpaid()
        {
            // credit_100 is offered but unpaid, while credit_500 is owned with order o1 and token
            // t1.
            InAppBillingStore.AddProduct(new Product { ProductId = "credit_100", Title = "100 credits", Description = "d", Price = "CHF 1.00" });
            InAppBillingStore.AddProduct(new Product { ProductId = "credit_500", Title = "500 credits", Price = "CHF 4.00" });
            InAppBillingStore.AddOwnedPurchase(new Purchase { ProductId = "credit_500", OrderId = "o1", PurchaseToken = "t1" });
            IStoreManager store = new AndroidStoreManager();
            var results = new List<string>();
            store.OnReceiveProducts = products => results.AddRange(products.Select(p => $"{p.Id} {p.Title} {p.FormattedPrice}"));
            store.OnProductNotFound = id => results.Add("not found " + id);
            store.OnPurchaseComplete = (id, result) => results.Add($"{result} {id}");
            store.InitializeManager();

            // Five calls leave four entries: the unknown id is reported once, the only Success is
            // for the owned credit_500, a Canceled result carries an empty id, and no unpaid
            // product succeeds.
            store.LoadProductDetails(new[] { "credit_100", "other" });
            store.PurchaseProduct("other");
            store.PurchaseProduct("credit_100");
            store.PurchaseProduct("credit_500");
            store.IsPurchasing = true;
            store.PurchaseProduct("credit_500");
            Assert.Equal(new[] { "credit_100 100 credits CHF 1.00", "not found other", "Canceled ", "Success credit_500" }, results);
            // The validation value is the purchase token and the Android purchase id is the order
            // id.
            Assert.Equal(("t1", "o1"), (store.GetPurchaseValidationValue("credit_500"), store.GetPurchaseId_Android("credit_500")));
            // Consuming works once; afterwards the token reads as empty.
            Assert.True(store.ConsumeProduct("credit_500"));
            Assert.False(store.ConsumeProduct("credit_500"));
            Assert.Equal("", store.GetPurchaseValidationValue("credit_500"));
        }

        [Fact]
        public void StoreWithoutKeyDoesNothing()
        {
            // Under a MirovexConfig the manager must stay inert: no callbacks, empty values and a
            // failed consume although credit_100 is owned.
            ClientConfig.Current = new MirovexConfig();
            InAppBillingStore.AddProduct(new Product { ProductId = "credit_100" });
            InAppBillingStore.AddOwnedPurchase(new Purchase { ProductId = "credit_100", OrderId = "o1", PurchaseToken = "t1" });
            IStoreManager store = new AndroidStoreManager();
            var calls = 0;
            store.OnReceiveProducts = p => calls++;
            store.OnPurchaseComplete = (id, r) => calls++;
            store.InitializeManager();
            store.LoadProductDetails(new[] { "credit_100" });
            store.PurchaseProduct("credit_100");
            Assert.Equal((0, "", "", false), (calls, store.GetPurchaseValidationValue("credit_100"), store.GetPurchaseId_Android("credit_100"), store.ConsumeProduct("credit_100")));
        }

        [Fact]
        public void EngagementConfigAndLogger()
        {
            IMobileEngagement engagement = new AndroidMobileEngagement();
            // These calls carry no assertion; they only have to run without throwing.
            engagement.StartPage("albums");
            engagement.SendEvent("opened", new Dictionary<string, string> { { "album", "a1" } });
            engagement.EndPage();

            IPlatformConfig config = new AndroidConfig();
            // The camera album names form the same semicolon-separated list the media library
            // accepts as an album query.
            Assert.Equal(new[] { "camera", "100media", "100andro" }, config.LocalCameraAlbumName.Split(';'));
            Assert.Contains(config.DefaultNotificationMode, config.GetPossibleNotificationModes());
            Assert.Equal(("Dalbevo", 1), (config.LocalDownloadFolderName, config.NumberOfPreviewImages));

            var logcat = Path.Combine(_device, "logcat");
            // Logger starts disabled here, so nothing reaches the device logcat file until Enabled
            // is set; the line is then written as D/ with the logger's tag.
            Logger.Debug("hidden");
            Assert.False(File.Exists(logcat));
            Logger.Enabled = true;
            Logger.Debug("shown");
            Logger.Enabled = false;
            Assert.EndsWith("D/Dalbevo.Client.Android.Helper.GCM: shown\n", File.ReadAllText(logcat));
        }
    }
}
