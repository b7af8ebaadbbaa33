using Newtonsoft.Json;
using Dalbevo.SharedPortable.Forms.Models.Data;
using System;
using System.Collections.Generic;
using System.Linq;
#if PXWINDOWS
using System.Windows;
#endif
namespace Dalbevo.SharedPortable.Forms.Models.Notification
{
	public class NotificationModel : BaseModel
	{
		public long GroupId { get; set; }

		public NotificationType Type { get; set; }

		public DateTimeOffset AddedDate { get; set; }

		public string AlbumIdHash { get; set; }

		public long? PictureId { get; set; }

		public string MessageTitle { get; set; }

		public string Message { get; set; }

		public Dictionary<string, string> MessageExtra { get; set; }

		public bool Seen { get; set; }

		public bool IsGroupMessage { get; set; }

		public UserModel Sender { get; set; }

		public UserModel Receiver { get; set; }

		public UserModel PrivateMessagePartner { get; set; }

		[JsonIgnore]
		public bool IsAuthUserMessage { get; set; }

		[JsonIgnore]
		public bool HasExtraEmail
		{
			get
			{
				return this.HasExtraValue(NotificationMessageExtraType.Mailto);
			}
		}

		[JsonIgnore]
		public bool HasExtraPhonenumber
		{
			get
			{
				return this.HasExtraValue(NotificationMessageExtraType.Phonenumber);
			}
		}

		[JsonIgnore]
		public bool HasExtraWebsite
		{
			get
			{
				return this.HasExtraValue(NotificationMessageExtraType.WebsiteUrl);
			}
		}

		public bool HasExtraValue(NotificationMessageExtraType type)
		{
			return this.MessageExtra != null && this.MessageExtra.Any(e => e.Key.Equals(type.ToString(), StringComparison.OrdinalIgnoreCase));
		}

		public string GetExtraValue(NotificationMessageExtraType type)
		{
			if (!this.HasExtraValue(type))
			{
				return "";
			}
			return this.MessageExtra.First(e => e.Key.Equals(type.ToString(), StringComparison.OrdinalIgnoreCase)).Value;
		}
	}
}
