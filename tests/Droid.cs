/*
 * Test helpers that give each test class its own device folder under the temp path and start
 * MainActivity through Instrumentation, as Android would. Test parallelization is disabled for the
 * assembly because AndroidDevice.Root and App state are static, and tests running at the same time
 * would overwrite them.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Dalbevo.Base;
using Dalbevo.Base.Statics;
using Dalbevo.Public.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalbevo.Tests
{
    /// <summary>A fresh device folder, and the app started on it as Android starts it.</summary>
    static class Droid
    {
        public static string NewDevice()
        {
            // A GUID in "N" format has no hyphens and makes a new, empty root on every call.
            AndroidDevice.Root = Path.Combine(Path.GetTempPath(), "dalbevo-tests", Guid.NewGuid().ToString("N"));
            return AndroidDevice.Root;
        }

        public static MainActivity Launch(Intent intent = null)
        {
            // Resets the startup way first, so each launch starts from NoWay rather than what a
            // previous test left behind.
            App.SetStartupWay(StartupType.NoWay);
            var activity = new MainActivity { Intent = intent ?? new Intent() };
            new Instrumentation().CallActivityOnCreate(activity, null);
            return activity;
        }

        /// <summary>
        /// Builds a view intent for a link, for launches opened from a URL.
        /// </summary>
        public static Intent View(string link) => new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
    }
}
