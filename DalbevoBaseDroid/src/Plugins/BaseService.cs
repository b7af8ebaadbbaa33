using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Java.Lang;

namespace Dalbevo.Base.Droid.Plugins
{
    /// <summary>
    /// Base class for Android services
    /// </summary>
    public abstract class BaseService : Service
    {
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set when a run is launched and cleared by the worker task when it ends, so a start
        /// command that arrives while work is running does not launch a second run.
        /// </summary>
        private bool _isrunning;

        public override IBinder OnBind(Intent intent)
        {
            // This is a started service, not a bound service,
            // so we just return null.
            return null;
        }

        protected abstract Task DoTheWorkAsync();

        // The system calls this method when an activity requests the service to be started
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (_isrunning)
            {
                // Sticky asks Android to recreate the service after the process is killed.
                return StartCommandResult.Sticky;
            }

            _cts = new CancellationTokenSource();
            _isrunning = true;

            // Work runs off the main thread; only OperationCanceledException is swallowed, and any
            // other exception is left unobserved in the task.
            Task.Run(async () =>
            {
                try
                {
                    await DoTheWorkAsync();
                }
                catch (Android.OS.OperationCanceledException)
                {
                }
                finally
                {
                    _isrunning = false;
                }
            }, _cts.Token);


            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            if (_cts != null)
            {
                // Throws if the token was already cancelled, so base.OnDestroy is then skipped.
                _cts.Token.ThrowIfCancellationRequested();
                _cts.Cancel();
            }

            base.OnDestroy();
        }
    }
}
