/*
 * Declares the brand contracts the rest of the app reads: IClientConfig holds brand texts,
 * per-upgrade purchase permissions, feature switches and push settings, while IColorConfig and
 * IPlatformConfig cover colors, platform folders, notification modes and preview counts. Only
 * IClientConfig gets a static holder here, ClientConfig.Current, which the public brand's
 * MainActivity assigns before calling base.OnCreate.
 */
using System.Resources;
using Xamarin.Forms;

namespace Dalbevo.Base.Infrastructure.Config
{
    /// <summary>
    /// Who may buy an album upgrade.
    /// </summary>
    public enum AlbumUpgradePermission
    {
        /// <summary>
        /// Members take the numbers 0 to 3 in declaration order, so inserting or reordering one
        /// changes the number of every later member wherever it is stored or compared.
        /// </summary>
        Disabled,
        Restricted,
        PublicUsersAndFriends,
        Enabled
    }

    public enum NotificationMode
    {
        /// <summary>
        /// None is 0 and Banner is 1, so the same rule on order holds here.
        /// </summary>
        None,
        Banner
    }

    /// <summary>
    /// The brand's settings; the start of each brand sets ClientConfig.Current.
    /// </summary>
    public interface IClientConfig
    {
        string BrandingTag { get; }
        string BrandingContactInfo { get; }
        string BrandingEmailAddress { get; }
        string BrandingWebsite { get; }
        AlbumUpgradePermission RemoveAlbumWatermarkPermission { get; }
        AlbumUpgradePermission ExtendAlbumDurationPermission { get; }
        AlbumUpgradePermission ExtendAlbumNumOfPicturesPermission { get; }
        AlbumUpgradePermission ChangeAlbumDownloadQualityPermission { get; }
        bool ShowRateReminder { get; }
        bool EnableMobileEngagement { get; }
        bool ShowTutorialAtStart { get; }
        bool UserNotificationDeactivationIsAllowed { get; }
        bool AlbumNotificationDeactivationIsAllowed { get; }
        string AndroidRsaPublicKey { get; }
        string[] AndroidPushSenderIds { get; }
        ResourceManager GetResourceManager();
    }

    public interface IColorConfig
    {
        Color PrimaryAppColor { get; }
        Color SecondaryAppColor { get; }
        Color AppBackgroundColor { get; }
        Color GrayLevel1Color { get; }
        Color GrayLevel2Color { get; }
        Color BaseTextColor { get; }
        Color LightTextColor { get; }
        Color LightTransColor { get; }
    }

    public interface IPlatformConfig
    {
        string LocalCameraAlbumName { get; }
        string LocalDownloadFolderName { get; }
        NotificationMode[] GetPossibleNotificationModes();
        NotificationMode DefaultNotificationMode { get; }
        int NumberOfPreviewImages { get; }
    }

    public static class ClientConfig
    {
        /// <summary>
        /// Null until a brand assigns it; the setter is public, so a later assignment replaces the
        /// brand for every reader at once.
        /// </summary>
        public static IClientConfig Current { get; set; }
    }
}
