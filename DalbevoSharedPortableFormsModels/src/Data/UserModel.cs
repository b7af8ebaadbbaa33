/*
 * Identifies a user by id, name, language and profile picture URL, all serialized as data members
 * without change notification.
 */
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class UserModel
	{
		[DataMember]
		public string Id
		{
			get;
			set;
		}

		[DataMember]
		public string Name
		{
			get;
			set;
		}

		[DataMember]
		public string Language
		{
			get;
			set;
		}

		[DataMember]
		public string ProfilePictureUrl
		{
			get;
			set;
		}
	}
}
