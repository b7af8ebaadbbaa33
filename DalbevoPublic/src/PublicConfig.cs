/*
 * Supplies fixed client settings through the IClientConfig contract: branding text, who may apply
 * each album upgrade, startup and reminder switches, which notification kinds users may turn off,
 * and Android key and push sender values. Every member returns a constant, so none of these
 * settings change at run time.
 */
using System.Resources;
using Dalbevo.Base.Infrastructure.Config;

namespace Dalbevo.Public
{
    public class PublicConfig : IClientConfig
    {
        public string BrandingTag { get { return "Dalbevo"; } }
        public string BrandingContactInfo { get { return ""; } }
        public string BrandingEmailAddress { get { return ""; } }
        public string BrandingWebsite { get { return ""; } }

        /// <summary>
        /// All four album upgrades share one permission level, yet each has its own property, so
        /// one upgrade's audience can change without touching the others.
        /// </summary>
        public AlbumUpgradePermission RemoveAlbumWatermarkPermission { get { return AlbumUpgradePermission.PublicUsersAndFriends; } }
        public AlbumUpgradePermission ExtendAlbumDurationPermission { get { return AlbumUpgradePermission.PublicUsersAndFriends; } }
        public AlbumUpgradePermission ExtendAlbumNumOfPicturesPermission { get { return AlbumUpgradePermission.PublicUsersAndFriends; } }
        public AlbumUpgradePermission ChangeAlbumDownloadQualityPermission { get { return AlbumUpgradePermission.PublicUsersAndFriends; } }

        public bool ShowRateReminder { get { return true; } }
        public bool EnableMobileEngagement { get { return false; } }
        public bool ShowTutorialAtStart { get { return true; } }

        public bool UserNotificationDeactivationIsAllowed { get { return false; } }
        public bool AlbumNotificationDeactivationIsAllowed { get { return true; } }

        public string AndroidRsaPublicKey { get { return "YOUR_ANDROID_RSA_PUBLIC_KEY"; } }
        /// <summary>
        /// The getter builds a new array on each read, so a caller that modifies the result does
        /// not change what later reads return.
        /// </summary>
        public string[] AndroidPushSenderIds { get { return new[] { "YOUR_PUSH_SENDER_ID" }; } }

        public ResourceManager GetResourceManager()
        {
            return null;
        }

        /// <summary>
        /// Lets code without a config instance read the sender IDs; each call creates a throwaway
        /// PublicConfig and returns its fresh array.
        /// </summary>
        public static string[] GetAndroidPushSenderIds()
        {
            return new PublicConfig().AndroidPushSenderIds;
        }
    }
}
