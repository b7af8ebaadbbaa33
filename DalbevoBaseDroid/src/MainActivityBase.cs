/*
 * Android activity base that prepares Xamarin.Forms, its renderers and the platform plugins, then
 * reads how the app was launched and records a startup route through App.SetStartupWay before the
 * App is loaded. Platform services are placed into static Current slots, which the launch checks
 * use afterwards. The stored store referrer is checked first, then the launch intent: share
 * actions, custom hosts, then notification paths. Subclasses add setup in Initialize, and activity
 * results are passed on as ActivityResultMessage through SimpleMessenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Content;
using Android.App;
using Android.Net;
using ZXing.Mobile;
using RoundedBoxView.Forms.Plugin.Droid;
using Dalbevo.Base.Infrastructure.Plugins;
using Dalbevo.Base.Statics;
using Dalbevo.Base.Shared;
using Dalbevo.Base.Infrastructure.Messaging;
using MonoGridView.Base.Droid;
using Xamarin.Forms.Platform.Android;
using Dalbevo.SharedPortable.Forms.Models.Notification;
using FFImageLoading.Forms.Droid;
using Plugin.CurrentActivity;
using Uri = Android.Net.Uri;

namespace Dalbevo.Base.Droid
{
    public class MainActivityBase : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);

            CrossCurrentActivity.Current.Init(this, bundle);
            Tracer.Current = new Plugins.AndroidTracer();
            ToolBox.Current = new Plugins.AndroidToolbox();
            FileSystem.Current = new Plugins.AndroidFileSystem();
            LocalMediaLibrary.Current = new Plugins.AndroidLocalMediaLibrary();
            NotificationService.Current = new Plugins.NotificationService.AndroidNotificationService();
            // Attach is reached through Tracer.Current, so it must come after the tracer is
            // assigned.
            Tracer.Current.Attach();

            CachedImageRenderer.Init(false);

            RoundedBoxViewRenderer.Init();

            GridViewRenderer.Initialize();

            MobileBarcodeScanner.Initialize(Application);

            // These checks come after the Current slots are filled, because CheckIntentData
            // reports through Tracer.Current and clears through NotificationService.Current. They
            // come before LoadApplication, so the startup route is already recorded when App is
            // created.
            CheckReferrerData();
            CheckIntentData();

            // Subclass hook: it runs after all platform setup and launch parsing, but before App
            // is constructed.
            Initialize();
            
            LoadApplication(new App());
        }

        protected virtual void Initialize()
        {

        }

        /// <summary>
        /// Results are not handed to the base implementation. Code that started an activity for a
        /// result has to subscribe to ActivityResultMessage to receive them.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            SimpleMessenger.Send(new ActivityResultMessage
                {
                    RequestCode = requestCode,
                    ResultCode = resultCode,
                    Data = data
                }
            );
        }

        /// <summary>
        /// Works through the cases in a fixed order and leaves at the first route it sets: shared
        /// files, auth redirect, album join query, then notification paths. Any exception is
        /// reported and not rethrown, so a malformed launch intent still lets the app start.
        /// </summary>
        private void CheckIntentData()
        {
            try
            {
                // A share intent needs both an action and an EXTRA_STREAM. A send action without a
                // stream falls through to the data URI checks.
                if (!string.IsNullOrEmpty(Intent.Action) && Intent.HasExtra(Intent.ExtraStream))
                {
                    if (Intent.Action.Equals(Intent.ActionSend) || Intent.Action.Equals(Intent.ActionSendMultiple))
                    {
                        HandleActionSend();
                        return;
                    }
                }

                if (Intent.Data == null)
                {
                    return;
                }

                Uri uri = Intent.Data;

                if (uri.Host != null)
                {
                    string newQueryString = "";

                    // The auth token is read from the fragment (after '#'), not the query.
                    // Returning here keeps the other host checks from running.
                    if (uri.Host.Equals("authredirect", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(uri.EncodedFragment))
                    {
                        CheckAuthRedirectValues(uri.EncodedFragment);
                        return;
                    }
 
                    // For either the gallery host or joinalbum, a query is only used if it
                    // contains '='. An example trace: a URI with host joinalbum and query
                    // "albumid=42" leads to JoinAlbumWay with "42", provided ParseQueryString maps
                    // albumid to 42.
                    if ((uri.Host.Equals("gallery-host.example", StringComparison.OrdinalIgnoreCase)) || uri.Host.Equals("www.gallery-host.example", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(uri.EncodedQuery) && uri.EncodedQuery.Contains("="))
                        {
                            newQueryString = uri.EncodedQuery;
                        }
                    }

                    if (uri.Host.Equals("joinalbum", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(uri.EncodedQuery) && uri.EncodedQuery.Contains("="))
                        {
                            newQueryString = uri.EncodedQuery;
                        }
                    }

                    // A usable query without an albumid key does not return. It continues to the
                    // notification prefix checks below.
                    if (!string.IsNullOrEmpty(newQueryString))
                    {
                        Dictionary<string, string> values = SharedTools.ParseQueryString(newQueryString);

                        if (values.ContainsKey("albumid"))
                        {
                            App.SetStartupWay(StartupType.JoinAlbumWay, values["albumid"]);
                            return;
                        }
                    }
                }

                // The complete URI text, with escaped "&amp;" turned back into '&', is tested for
                // a prefix. It only matches when the text itself starts with the path, meaning it
                // has no scheme or host in front.
                String deviceNotificationString = uri.ToString().Replace("&amp;", "&");

                if (deviceNotificationString.StartsWith("/apinotification"))
                {
                    CheckForApiNotification(SharedTools.ParseQueryString(deviceNotificationString));

                    // Shown notifications are cleared only for api notifications, after their
                    // route is chosen.
                    NotificationService.Current.ClearNotifications();
                }

                if (deviceNotificationString.StartsWith("/devicenotification"))
                {
                    CheckForDeviceNotification(SharedTools.ParseQueryString(deviceNotificationString));
                }
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"Main.CheckIntentData failed: {ex.Message}");
            }
        }

        /// <summary>
        /// A single send gives one string, and a multiple send gives a List&lt;string&gt;. Entries
        /// that are not Uri are dropped by OfType. The value is an object, so SetStartupWay
        /// receives either shape.
        /// </summary>
        private void HandleActionSend()
        {
            object value = null;

            if (Intent.Action.Equals(Intent.ActionSend))
            {
                if(Intent.GetParcelableExtra(Intent.ExtraStream) is Uri sharedFileUri)
                {
                    value = sharedFileUri.ToString();
                }
            }
            else
            {
                var extraStreams = Intent.GetParcelableArrayListExtra(Intent.ExtraStream);

                if(extraStreams != null)
                {
                    value = extraStreams.OfType<Uri>().Select(uri => uri.ToString()).ToList();
                }
            }

            if (value == null)
            {
                return;
            }

            App.SetStartupWay(StartupType.UploadEntryWay, value);
        }

        /// <summary>
        /// Enum.TryParse matches member names case-sensitively and also accepts numeric text.
        /// Album-related types go to AlbumWay, ImagesAssigned to RequestsWay and ImageReviewRequest
        /// to ImageReview. For example, type=ImagesAdded&amp;value=abc gives AlbumWay "abc". A
        /// missing or empty value, or an unknown or unlisted type, falls through to NoWay.
        /// </summary>
        private static void CheckForApiNotification(Dictionary<string, string> values)
        {
            try
            {
                if (values.ContainsKey("type") && Enum.TryParse(values["type"], out NotificationType messageType) && messageType != NotificationType.Unknown)
                {
                    if (messageType is NotificationType.ItemsUploaded
                        or NotificationType.ImagesUploaded
                        or NotificationType.UploadsForImageRequest
                        or NotificationType.ImagesChanged
                        or NotificationType.ImagesAdded
                        or NotificationType.ImagesDeleted
                        or NotificationType.ImageUserDataChanged
                        or NotificationType.ImagesRelocated
                        or NotificationType.DownloadInformation)
                    {
                        if (values.ContainsKey("value") && !string.IsNullOrEmpty(values["value"]))
                        {
                            App.SetStartupWay(StartupType.AlbumWay, values["value"]);
                            return;
                        }
                    }
                    else if (messageType == NotificationType.ImagesAssigned)
                    {
                        App.SetStartupWay(StartupType.RequestsWay, values["value"]);
                        return;
                    }
                    else if (messageType == NotificationType.ImageReviewRequest)
                    {
                        if (values.ContainsKey("value") && !string.IsNullOrEmpty(values["value"]))
                        {
                            App.SetStartupWay(StartupType.ImageReview, values["value"]);
                            return;
                        }
                    }
                }

                App.SetStartupWay(StartupType.NoWay);
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"Main.CheckForApiNotification failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Only one flag is checked: showuploadqueue wins if the key exists, even when its value is
        /// not true. bool.TryParse accepts "true" in any case. Unlike api notifications, no NoWay
        /// fallback is set here.
        /// </summary>
        private static void CheckForDeviceNotification(Dictionary<string, string> values)
        {
            try
            {
                if (values.ContainsKey("showuploadqueue"))
                {
                    if (values.TryGetValue("showuploadqueue", out var showUploadQueueString) && bool.TryParse(showUploadQueueString, out var showUploadQueue) && showUploadQueue)
                    {
                        App.SetStartupWay(StartupType.UploadsWay);
                    }
                }
                else if (values.ContainsKey("agentnewimages"))
                {
                    if (values.TryGetValue("agentnewimages", out var agentNewImagesString) && bool.TryParse(agentNewImagesString, out bool agentNewImages) && agentNewImages)
                    {
                        App.SetStartupWay(StartupType.AgentReviewWay);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"Main.CheckForDeviceNotification failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The referrer is read from the private "customprefs" preferences. An empty stored value
        /// is skipped but still removed.
        /// </summary>
        public void CheckReferrerData()
        {
            var pref = ApplicationContext?.GetSharedPreferences("customprefs", FileCreationMode.Private);

            if (pref == null || !pref.Contains("store_referrer"))
            {
                return;
            }

            var referrerValues = pref.GetString("store_referrer", "");

            if (!string.IsNullOrEmpty(referrerValues))
            {
                App.SetStartupWay(StartupType.JoinAlbumWay, referrerValues);
            }

            // The key is removed after reading, so a stored referrer triggers JoinAlbumWay once.
            // Apply writes the change asynchronously.
            pref.Edit()
                .Remove("store_referrer")
                .Apply();
        }

        /// <summary>
        /// When ExtractAccessToken yields a blank token, no startup route is set at all.
        /// </summary>
        private static void CheckAuthRedirectValues(string parameter)
        {
            string token = SharedTools.ExtractAccessToken(parameter);

            if (string.IsNullOrWhiteSpace(token)) 
            {
                return;
            }

            App.SetStartupWay(StartupType.AccountLink, token);
        }
    }
}
