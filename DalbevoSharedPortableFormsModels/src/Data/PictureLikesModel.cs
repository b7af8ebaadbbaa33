/*
 * Lists the users who liked one picture; LikeUserList stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class PictureLikesModel
	{
		[DataMember]
		public long PictureId
		{
			get;
			set;
		}

		[DataMember]
		public List<UserModel> LikeUserList
		{
			get;
			set;
		}
	}
}
