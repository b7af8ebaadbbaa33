/*
 * Enums for notifications: the extra fields a message can carry, the push platform a device uses,
 * and the event that raised a notification.
 */
using Newtonsoft.Json;

namespace Dalbevo.SharedPortable.Forms.Models.Notification
{
    public enum NotificationMessageExtraType
    {
        Mailto,
        Mailsubject,
        Phonenumber,
        WebsiteUrl,
    }

    public enum NotificationPlatform
    {
        /// <summary>
        /// None is zero, so an unset platform reads as None.
        /// </summary>
        None,
        MPNS,
        WindowsStore,
        GCM,
        IOS
    }

    /// <summary>
    /// Values are implicit from zero, so inserting a member shifts every later number; Unknown is
    /// 14, not last.
    /// </summary>
    public enum NotificationType
    {
        None,
        PrivateMessage,
        AlbumJoined,
        AlbumExpired,
        AlbumFilledUp,
        AlbumUpgraded,
        PicturesAdded,
        YourPictureLiked,
        AlbumIndexingReminder_Start,
        AlbumIndexingReminder_End,
        SystemAdminMessage,
        AlbumAccessRequested,
        AlbumAccessAccepted,
        AlbumAccessDeclined,
        Unknown,
        ItemsUploaded,
        ImagesUploaded,
        UploadsForImageRequest,
        ImagesChanged,
        ImagesAdded,
        ImagesDeleted,
        ImageUserDataChanged,
        ImagesRelocated,
        DownloadInformation,
        ImagesAssigned,
        ImageReviewRequest
    }
}
