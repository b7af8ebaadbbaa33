/*
 * Supplies fixed Android values for the app's platform configuration: local album and download
 * folder names, the notification modes offered (none or banner, defaulting to banner), and one
 * preview image.
 */
using Dalbevo.Base.Infrastructure.Config;

namespace Dalbevo.Base.Droid
{
    public class AndroidConfig : IPlatformConfig
    {
        public string LocalCameraAlbumName => "camera;100media;100andro";

        public string LocalDownloadFolderName => "Dalbevo";

        public NotificationMode[] GetPossibleNotificationModes()
        {
            return [NotificationMode.None, NotificationMode.Banner];
        }

        public NotificationMode DefaultNotificationMode => NotificationMode.Banner;

        public int NumberOfPreviewImages => 1;
    }
}
