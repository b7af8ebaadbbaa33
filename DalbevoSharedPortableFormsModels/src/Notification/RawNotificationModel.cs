#if PXWINDOWS
using System.Windows;
#endif
namespace Dalbevo.SharedPortable.Forms.Models.Notification
{
	public class RawNotificationModel
	{
		public int UnseenNotificationCount { get; set; }

		public bool NewPrivateMessage { get; set; }
	}
}
