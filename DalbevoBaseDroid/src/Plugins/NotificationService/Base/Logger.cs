/*
 * Writes Android debug log lines under a fixed tag, only while the static Enabled flag is true.
 */
using Android.Util;

namespace Dalbevo.Base.Droid.Plugins.NotificationService.Base
{
  public class Logger
  {
    public static bool Enabled;

    public static void Debug(string msg)
    {
      if (!Enabled)
        return;

      Log.Debug("Dalbevo.Client.Android.Helper.GCM", msg);
    }
  }
}
