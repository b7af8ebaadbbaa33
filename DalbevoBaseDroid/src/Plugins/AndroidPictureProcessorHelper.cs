/*
 * Starts Android background services for the picture processor: Run starts UploadService and
 * Collect starts CollectService, each through an intent built from the current activity. Before
 * starting, each registers a callback on the given token that builds the same intent and stops
 * that service, so cancelling the token ends the started service. The service class chosen in the
 * intent is the only thing that tells the two paths apart.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dalbevo.Base.Infrastructure.Plugins;
using Plugin.CurrentActivity;

namespace Dalbevo.Base.Droid.Plugins
{
    public class AndroidPictureProcessorHelper : IPictureProcessorHelper
    {
        public void Run(CancellationToken ct)
        {
            //  We have to be able to cancel when stop collect is called
            ct.Register(RunCancellationCallback);

            // Builds the intent from the activity current at this call; the stop callback builds a
            // new one when it runs.
            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(UploadService));

            CrossCurrentActivity.Current.Activity.StartService(intent);
        }

        /// <summary>
        /// Static and argument-free, so it stops the service for whichever activity is current when
        /// cancellation fires.
        /// </summary>
        private static void RunCancellationCallback()
        {
            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(UploadService));
            CrossCurrentActivity.Current.Activity.StopService(intent);
        }

        public void Collect(CancellationToken ct)
        {
            //  We have to be able to cancel when stop collect is called
            ct.Register(CollectCancellationCallback);

            var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(CollectService));

            CrossCurrentActivity.Current.Activity.StartService(intent);
        }

        private static void CollectCancellationCallback()
        {
            Intent intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(CollectService));
            CrossCurrentActivity.Current.Activity.StopService(intent);
        }
    }
}
