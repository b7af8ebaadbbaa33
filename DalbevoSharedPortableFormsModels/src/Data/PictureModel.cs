/*
 * Describes one picture with its owner, album link, dates, state, rights and like data. Only
 * LikeCount and LikeUserList notify on change: LikeCount compares by value and LikeUserList by
 * reference. Equality through IEquatable uses Id alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class PictureModel : BaseModel, IEquatable<PictureModel>
	{
		private int _likecount;

		/// <summary>
		/// This list is not created here, so LikeUserList returns null until a list is assigned.
		/// </summary>
		private ObservableCollection<UserModel> _likeuserlist;

		[DataMember]
		public long Id { get; set; }

		[DataMember]
		public UserModel Owner { get; set; }

		/// <summary>
		/// AlbumId has no DataMember attribute, so under the data contract only AlbumIdHash is
		/// serialized.
		/// </summary>
		[Obsolete("Use AlbumIdHash instead! Will soon be deleted!")]
		public long AlbumId { get; set; }

		[DataMember]
		public string AlbumIdHash { get; set; }

		[DataMember]
		public DateTimeOffset UploadDate { get; set; }

		[DataMember]
		public DateTimeOffset PictureDate { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public int AlbumPictureNumber { get; set; }

		[DataMember]
		public PictureStateModel PictureState { get; set; }

		[DataMember]
		public PictureAccessModel Access { get; set; }

		[DataMember]
		public string DeepLinkShareUri { get; set; }

		[DataMember]
		public int LikeCount {
			get {
				return this._likecount;
			}
			set {
				if (value != this._likecount) {
					this._likecount = value;
					this.NotifyPropertyChanged ("LikeCount");
				}
			}
		}

		[DataMember]
		public string DownloadFileName { get; set; }

		[DataMember]
		public string DownloadFileNameEnding { get; set; }

		[DataMember]
		public ObservableCollection<UserModel> LikeUserList {
			get {
				return this._likeuserlist;
			}
			set {
				if (value == this._likeuserlist) {
					return;
				}
				this._likeuserlist = value;
				this.NotifyPropertyChanged ("LikeUserList");
			}
		}

		/// <summary>
		/// For example, two pictures with Id 7 are equal even if their descriptions or like counts
		/// differ.
		/// </summary>
		public bool Equals(PictureModel other)
		{
			return this.Id == other.Id;
		}
	}
}
