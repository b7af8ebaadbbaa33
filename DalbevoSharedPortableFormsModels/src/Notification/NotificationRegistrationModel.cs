#if PXWINDOWS
using System.Windows;
using System.Xml.XPath;
#endif
namespace Dalbevo.SharedPortable.Forms.Models.Notification
{
    public class NotificationRegistrationModel
    {
		public string RawId { get; set; }

		public string ToastId { get; set; }


		public string TileId { get; set; }
	}
}
