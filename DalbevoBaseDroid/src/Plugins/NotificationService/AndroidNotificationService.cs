/*
 * Connects the app to push notifications through GcmClient and keeps received notifications in a
 * local SQLite store. Open checks the device and manifest and registers with the configured sender
 * ids; GetPnsHandle reads the registration id, and ChangePnsHandle updates it and informs the
 * OnPnsHandleChanged listener. All saved notifications go through one GcmDatabaseHelper, created
 * on first use and cached. ShowDeviceNotification posts a system notification that reopens the
 * current activity with the link as intent data.
 */
using Android.App;
using Android.Content;
using Dalbevo.Base.Droid.Plugins.NotificationService.Base;
using Dalbevo.Base.Droid.Plugins.NotificationService.DB;
using Dalbevo.Base.Infrastructure.Config;
using Dalbevo.Base.Infrastructure.Plugins;
using Plugin.CurrentActivity;

namespace Dalbevo.Base.Droid.Plugins.NotificationService
{
    /// <inheritdoc cref="INotificationService"/>
    public class AndroidNotificationService : INotificationService

    {
        /// <summary>A newer device notification replaces the one shown before.</summary>
        private const int DeviceNotificationId = 1;

        /// <summary>
        /// Created lazily by GetDbHelper, then reused for the life of this service.
        /// </summary>
        private GcmDatabaseHelper _dbhelper;

        protected Activity CurrentActivity => CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// The last known handle, set by GetPnsHandle or ChangePnsHandle; null until one of them
        /// runs.
        /// </summary>
        public string CurrentPnsHandle { get; private set; }

        public System.Action<string> OnPnsHandleChanged { get; set; }

        /// <inheritdoc />
        public bool Open()
        {
            try
            {
                GcmClient.CheckDevice(CurrentActivity);
                GcmClient.CheckManifest(CurrentActivity);
                GcmClient.Register(CurrentActivity, ClientConfig.Current.AndroidPushSenderIds);
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure in the checks or the registration is reported and turned into false.
                Tracer.Current.Report(ex, $"AndroidNotificationService.OpenRegistration failed: {ex.Message}");
            }

            return false;
        }

        /// <inheritdoc />
        public bool Close()
        {
            GcmClient.UnRegister(CurrentActivity);
            return true;
        }

        /// <inheritdoc />
        public string GetPnsHandle()
        {
            // Refreshes the cached handle without firing OnPnsHandleChanged.
            CurrentPnsHandle = GcmClient.GetRegistrationId(CurrentActivity);
            return CurrentPnsHandle;
        }

        public void ChangePnsHandle(string pnshandle)
        {
            // The listener fires only on a change: passing the same handle twice fires it once,
            // while a null current handle always lets the call through, even when pnshandle is
            // null too.
            if (CurrentPnsHandle != null && CurrentPnsHandle.Equals(pnshandle))
            {
                return;
            }

            CurrentPnsHandle = pnshandle;
            OnPnsHandleChanged?.Invoke(CurrentPnsHandle);
        }

        public void SaveNotification(string title, string message, string uri, Context context = null)
        {
            GetDbHelper(context).Insert(new GcmNotificationRow { Title = title, Message = message, Url = uri });
        }

        public GcmNotificationRow[] GetNotifications(Context context = null)
        {
            return GetDbHelper(context).GetAll();
        }

        /// <summary>
        /// value reaches GetDbHelper as an object, so a value that is not a Context is used only
        /// once a helper already exists.
        /// </summary>
        public void ClearNotifications(object value = null)
        {
            GetDbHelper(value).RemoveAll();
        }

        /// <inheritdoc />
        public void ShowDeviceNotification(string title, string text, string link)
        {
            // The intent targets the current activity's own class and carries link, parsed as a
            // Uri, as its data.
            var intent = new Intent(CurrentActivity, CurrentActivity.GetType()).SetData(Android.Net.Uri.Parse(link));
            var notification = new Notification.Builder(CurrentActivity)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(CurrentActivity, 0, intent, PendingIntentFlags.UpdateCurrent))
                .Build();
            // The name is Context.NotificationService's value; the stand-in leaves that constant out,
            // as it would hide the NotificationService plugin in MainActivityBase.
            var manager = (NotificationManager)CurrentActivity.GetSystemService("notification");
            manager.Notify(DeviceNotificationId, notification);
        }

        /// <summary>
        /// value is used only when it is a Context and no helper exists yet; without one the current
        /// activity, else the application, gives the context. The cached helper is returned.
        /// </summary>
        private GcmDatabaseHelper GetDbHelper(object context = null)
        {
            if (context == null)
            {
                context = CurrentActivity ?? Application.Context;
            }

            if (_dbhelper == null && context is Context)
            {
                _dbhelper = new GcmDatabaseHelper((Context)context);
            }

            return _dbhelper;
        }
    }
}
