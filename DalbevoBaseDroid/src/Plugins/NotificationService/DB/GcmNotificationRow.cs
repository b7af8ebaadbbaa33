/*
 * Holds one stored notification's title, message and link, as written by GcmDatabaseHelper.Insert
 * and read back by GetAll.
 */
namespace Dalbevo.Base.Droid.Plugins.NotificationService.DB
{
    public class GcmNotificationRow
    {
        public string Title
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }
    }
}
