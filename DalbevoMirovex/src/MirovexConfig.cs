/*
 * Supplies one client's fixed settings through two interface implementations: theme colors, plus
 * branding text, album upgrade permissions, feature flags, push sender IDs and the localization
 * resource lookup. Every member returns a constant or a freshly built value, so instances hold no
 * state and can be created freely, as the static helper does.
 */
using System.Reflection;
using Dalbevo.Base.Infrastructure.Config;
using Xamarin.Forms;

namespace Dalbevo.Mirovex
{
    public class MirovexColorConfig : IColorConfig
    {
        /// <summary>
        /// Each getter parses its hex string again on every access rather than caching the Color.
        /// </summary>
        public Color PrimaryAppColor { get { return Color.FromHex ("#E20000"); } }
        public Color SecondaryAppColor { get { return Color.FromHex ("#FF3333"); } }
        public Color AppBackgroundColor { get { return Color.FromHex ("#f2f2f2"); } }
        public Color GrayLevel1Color { get { return Color.FromHex ("#7f7f7f"); } }
        public Color GrayLevel2Color { get { return Color.FromHex ("#e7e6e6"); } }
        public Color BaseTextColor { get { return Color.FromHex ("#000000"); } }
        public Color LightTextColor { get { return Color.FromHex ("#ffffff"); } }
        /// <summary>
        /// With eight hex digits Color.FromHex reads the first pair as alpha, so this white is
        /// partly transparent, unlike the six-digit colors above.
        /// </summary>
        public Color LightTransColor { get { return Color.FromHex ("#B3ffffff"); } }
    }

    public class MirovexConfig : IClientConfig
    {
        public string BrandingTag { get { return "TierparkMomente"; } }
        public string BrandingContactInfo { get { return "Sample Wildlife Park\r\nSampletown\r\nExample Street 1\r\n0000 Sampletown\r\n\r\nTel. +00 00 000 00 00\r\nFax +00 00 000 00 01"; } }
        public string BrandingEmailAddress { get { return "info@wildlifepark.example"; } }
        public string BrandingWebsite { get { return "www.wildlifepark.example"; } }

        public AlbumUpgradePermission RemoveAlbumWatermarkPermission
        {
            get { return AlbumUpgradePermission.Restricted; }
        }

        public AlbumUpgradePermission ExtendAlbumDurationPermission
        {
            get { return AlbumUpgradePermission.Enabled; }
        }

        public AlbumUpgradePermission ExtendAlbumNumOfPicturesPermission
        {
            get { return AlbumUpgradePermission.Enabled; }
        }

        public AlbumUpgradePermission ChangeAlbumDownloadQualityPermission
        {
            get { return AlbumUpgradePermission.Disabled; }
        }

        public bool ShowRateReminder { get { return true; } }

        public bool EnableMobileEngagement { get { return false; } }


        public bool ShowTutorialAtStart { get { return true; } }

        public bool UserNotificationDeactivationIsAllowed { get { return false; } }

        public bool AlbumNotificationDeactivationIsAllowed { get { return true; } }


        public string AndroidRsaPublicKey
        {
            get { return "";}
        }

        public string[] AndroidPushSenderIds
        {
            // A new array is built on each read, so a caller that changes its copy does not affect
            // later reads.
            get { return new[] { "YOUR_PUSH_SENDER_ID" }; }
        }


        public System.Resources.ResourceManager GetResourceManager()
        {
            // Each call creates a new ResourceManager that looks up resources by this base name in
            // the assembly defining MirovexConfig; GetTypeInfo comes from the System.Reflection
            // import.
            return new System.Resources.ResourceManager("Dalbevo.Mirovex.Localization.MirovexLocalizations", typeof(MirovexConfig).GetTypeInfo().Assembly);
        }


        /// <summary>
        /// Gives static access for callers without an instance by building a throwaway
        /// MirovexConfig, which is cheap because the class has no fields.
        /// </summary>
        public static string[] GetAndroidPushSenderIds ()
        {
            return new MirovexConfig ().AndroidPushSenderIds;
        }

    }
}
