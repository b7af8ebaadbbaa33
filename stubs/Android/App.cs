// Stand-in of Android.App: activities, services, the application object and notifications.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        public static Context Context => AndroidDevice.Application;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; } = new Intent();

        public Application Application => AndroidDevice.Application;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    /// <summary>An intent that the system sends later for the app; a tap on a notification sends it.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;

        private PendingIntent(Intent intent)
        {
            _intent = intent;
        }

        /// <summary>
        /// requestCode and flags are ignored and each call gives a new PendingIntent, unlike
        /// Android, where a matching intent with the same requestCode reuses one and UpdateCurrent
        /// replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

        /// <summary>Starts a new activity of the intent's class with the intent, as the system does.</summary>
        public void Send()
        {
            var activity = (Activity)Activator.CreateInstance(_intent.Component);
            activity.Intent = _intent;
            MainThread.Run(() => new Instrumentation().CallActivityOnCreate(activity, null));
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Builder
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Notification Build() => _notification;
        }
    }

    /// <summary>Posts notifications to the device, which keeps them by id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => AndroidDevice.Notifications[id] = notification;
    }

    /// <summary>How the system drives an activity: its creation and the results handed back to it.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);

        public void CallActivityOnResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.OnActivityResult(requestCode, resultCode, data);
    }
}
