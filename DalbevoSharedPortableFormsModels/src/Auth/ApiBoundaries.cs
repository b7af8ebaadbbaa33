/*
 * Carries numeric limits as plain auto-properties with no validation or change notification; each
 * int is 0 until assigned, and the class has no DataContract attribute.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Auth
{
	public class ApiBoundaries
	{
		public int ApiLevel { get; set; }

		public int MaxAlbumDurationDays { get; set; }

		public int MaxImagePerAlbum { get; set; }

		public int MaxUsersPerAlbum { get; set; }

		public int MaxImageSizeMB { get; set; }

		public int MaxAlbumNameSize { get; set; }

		public int MaxAlbumDescriptionSize { get; set; }

		public int MaxNumAlbumCreatedPerUser { get; set; }

		public int MaxNumUserConnectedToAlbum { get; set; }

		public int MaxPrivateMessageLength { get; set; }
	}
}
