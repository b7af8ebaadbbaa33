/*
 * Checks that a device and the app's manifest can take GCM push, registers with GCM for the given
 * sender ids and keeps the returned id so that GetRegistrationId can give it later, and
 * unregisters, dropping the kept id. Both checks signal a missing package or permission by
 * InvalidOperationException.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Gcm;

namespace Dalbevo.Base.Droid.Plugins.NotificationService.Base
{
  /// <summary>
  /// Push registration of the app; the registration id is kept in the app's preferences.
  /// </summary>
  public static class GcmClient
  {
    private const string GoogleServicesPackage = "com.google.android.gsf";
    private const string PreferencesName = "com.google.android.gcm";
    private const string RegistrationIdKey = "regId";

    public static void CheckDevice(Context context)
    {
      try
      {
        context.PackageManager.GetPackageInfo(GoogleServicesPackage, 0);
      }
      catch (PackageManager.NameNotFoundException)
      {
        throw new InvalidOperationException($"Device does not have package {GoogleServicesPackage}");
      }
    }

    public static void CheckManifest(Context context)
    {
      // For a package named a.b, the name looked for is a.b.permission.C2D_MESSAGE.
      var permission = context.PackageName + ".permission.C2D_MESSAGE";
      var permissions = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.Permissions).Permissions;
      // A null permission array, as for an app that declares none, counts as missing.
      if (permissions == null || permissions.All(p => p.Name != permission))
        throw new InvalidOperationException($"Application does not define permission {permission}");
    }

    public static void Register(Context context, params string[] senderIds)
    {
      // If Register throws, the line that stores the id never runs and any id kept from an earlier
      // registration stays.
      var registrationId = GoogleCloudMessaging.GetInstance(context).Register(senderIds);
      Logger.Debug($"Registered with id {registrationId}");
      Preferences(context).Edit().PutString(RegistrationIdKey, registrationId).Commit();
    }

    public static string GetRegistrationId(Context context)
    {
      // Gives an empty string rather than null when no id is kept, as before Register or after
      // UnRegister.
      return Preferences(context).GetString(RegistrationIdKey, "");
    }

    public static void UnRegister(Context context)
    {
      GoogleCloudMessaging.GetInstance(context).Unregister();
      Logger.Debug("Unregistered");
      Preferences(context).Edit().Remove(RegistrationIdKey).Commit();
    }

    private static ISharedPreferences Preferences(Context context)
    {
      return context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
    }
  }
}
