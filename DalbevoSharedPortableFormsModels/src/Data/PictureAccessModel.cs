/*
 * Holds per-picture rights as three auto-property flags, all false until set; unlike
 * AlbumAccessModel, they raise no change notification.
 */
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class PictureAccessModel
	{
		[DataMember]
		public bool CanDelete
		{
			get;
			set;
		}

		[DataMember]
		public bool IsOwner
		{
			get;
			set;
		}

		[DataMember]
		public bool CanDownloadHighres
		{
			get;
			set;
		}
	}
}
