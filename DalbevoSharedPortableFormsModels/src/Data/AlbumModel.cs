/*
 * Describes one album for transfer and display: server data such as owner, dates, rights, counts
 * and sharing settings, plus display text and visibility fields that notify on change. Plain
 * auto-properties raise no notification, while properties backed by private fields call
 * NotifyPropertyChanged only when the value differs. The constructor turns on the two new-user
 * rights, and the obsolete preview list is created lazily on first read.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class AlbumModel : BaseModel
	{
		/// <summary>
		/// This field has no DataMember attribute, so data contract serialization neither writes
		/// nor reads it; the getter fills it on demand.
		/// </summary>
		[Obsolete("Used for WP 0.9.7. Replaced for WP 0.9.8+ for perf reasons.")]
		private ObservableCollection<string> _previewImageUrlList;

		private string _ownerNameInfo;

		private int _newImageCount;

		[Obsolete("Used for WP 0.9.7. Replaced for WP 0.9.8+ for perf reasons.")]
		private bool _isAutoUploadEnabled;

		private string _expirationInfo;

		private bool _showExpirationInfo;

		private string _pictureInfo;

		private string _participantInfo;

		private bool _showDescriptionInfo;

		/// <summary>
		/// Id is public but has no DataMember attribute, so it is not serialized under the data
		/// contract; AlbumIdHash is the serialized identifier.
		/// </summary>
		[Obsolete("Use AlbumIdHash instead! Will soon be deleted!")]
		public long Id { get; set; }

		[DataMember]
		public string OwnerId { get; set; }

		[DataMember]
		public string OwnerName { get; set; }

		[DataMember]
		[Obsolete("Use Ownername instead! Will soon be deleted!")]
		public string OwnerFirstname { get; set; }

		[Obsolete("Use Ownername instead! Will soon be deleted!")]
		[DataMember]
		public string OwnerLastname { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public DateTimeOffset CreateDate { get; set; }

		/// <summary>
		/// Nullable, so null means no indexer date was given, unlike the non-nullable
		/// DateTimeOffset properties, which hold DateTimeOffset.MinValue when unset.
		/// </summary>
		[DataMember]
		public DateTime? IndexerStartDate { get; set; }

		[DataMember]
		public DateTime? IndexerEndDate { get; set; }

		[DataMember]
		public bool NewUserHasUploadRight { get; set; }

		[DataMember]
		public bool NewUserHasDownloadHighresRight { get; set; }

		[DataMember]
		public bool AllowedForPublicSharing { get; set; }

		[DataMember]
		public bool RequireAcceptedAccessState { get; set; }

		[DataMember]
		public bool AllowedForDeepLinking { get; set; }

		/// <summary>
		/// Access stays null until assigned; nothing here creates it.
		/// </summary>
		[DataMember]
		public AlbumAccessModel Access { get; set; }

		[DataMember]
		public string AlbumIdHash { get; set; }

		[DataMember]
		public string ShareLinkUrl { get; set; }

		[DataMember]
		public bool IsForcedBrandingAlbum { get; set; }

		/// <summary>
		/// IsExpired and IsDeleted are stored separately from ExpirationDate and DeleteDate.
		/// Nothing here derives one from the other, so the flags and dates can disagree.
		/// </summary>
		[DataMember]
		public DateTimeOffset ExpirationDate { get; set; }

		[DataMember]
		public bool IsExpired { get; set; }

		[DataMember]
		public DateTimeOffset DeleteDate { get; set; }

		[DataMember]
		public bool IsDeleted { get; set; }

		[DataMember]
		public int MaxPictures { get; set; }

		[DataMember]
		public int UserCount { get; set; }

		[DataMember]
		public int AccessRequestCount { get; set; }

		[DataMember]
		public int PictureCount { get; set; }

		[DataMember]
		public bool HasGenericWatermarkDisabled { get; set; }

		[DataMember]
		public bool HasMaxQualityDownload { get; set; }

		[Obsolete("Used for WP 0.9.7. Replaced for WP 0.9.8+ for perf reasons.")]
		public ObservableCollection<string> PreviewImageUrlList
		{
			// Creates an empty collection when the field is null, so reading never returns null;
			// assigning null makes the next read create a fresh list.
			get {
				if (this._previewImageUrlList == null) {
					this._previewImageUrlList = new ObservableCollection<string> ();
				}
				return this._previewImageUrlList;
			}
			set {
				// This comparison is by reference, so assigning a different collection with the
				// same contents still notifies.
				if (value == this._previewImageUrlList) {
					return;
				}
				this._previewImageUrlList = value;
				this.NotifyPropertyChanged ("PreviewImageUrlList");
			}
		}

		[DataMember]
		public string OwnerNameInfo
		{
			get {
				return this._ownerNameInfo;
			}
			set {
				if (value != this._ownerNameInfo) {
					this._ownerNameInfo = value;
					this.NotifyPropertyChanged ("OwnerNameInfo");
				}
			}
		}

		[DataMember]
		public int NewImageCount
		{
			get {
				return this._newImageCount;
			}
			set {
				if (value != this._newImageCount) {
					this._newImageCount = value;
					this.NotifyPropertyChanged ("NewImageCount");
				}
			}
		}

		/// <summary>
		/// Like PreviewImageUrlList, it has no DataMember attribute, so its value exists only in
		/// memory.
		/// </summary>
		[Obsolete("Used for WP 0.9.7. Replaced for WP 0.9.8+ for perf reasons.")]
		public bool IsAutoUploadEnabled
		{
			get {
				return this._isAutoUploadEnabled;
			}
			set {
				if (value != this._isAutoUploadEnabled) {
					this._isAutoUploadEnabled = value;
					this.NotifyPropertyChanged ("IsAutoUploadEnabled");
				}
			}
		}

		[DataMember]
		public string ExpirationInfo
		{
			get {
				return this._expirationInfo;
			}
			set {
				if (value != this._expirationInfo) {
					this._expirationInfo = value;
					this.NotifyPropertyChanged ("ExpirationInfo");
				}
			}
		}

		[DataMember]
		public bool ShowExpirationInfo
		{
			get {
				return this._showExpirationInfo;
			}
			set {
				if (value != this._showExpirationInfo) {
					this._showExpirationInfo = value;
					this.NotifyPropertyChanged ("ShowExpirationInfo");
				}
			}
		}

		[DataMember]
		public string PictureInfo
		{
			get {
				return this._pictureInfo;
			}
			set {
				if (value != this._pictureInfo) {
					this._pictureInfo = value;
					this.NotifyPropertyChanged ("PictureInfo");
				}
			}
		}

		[DataMember]
		public string ParticipantInfo
		{
			get {
				return this._participantInfo;
			}
			set {
				if (value != this._participantInfo) {
					this._participantInfo = value;
					this.NotifyPropertyChanged ("ParticipantInfo");
				}
			}
		}

		[DataMember]
		public bool ShowDescriptionInfo
		{
			get {
				return this._showDescriptionInfo;
			}
			set {
				if (value != this._showDescriptionInfo) {
					this._showDescriptionInfo = value;
					this.NotifyPropertyChanged ("ShowDescriptionInfo");
				}
			}
		}

		/// <summary>
		/// Both new-user rights start true; every other bool starts false and every number starts
		/// at 0.
		/// </summary>
		public AlbumModel ()
		{
			this.NewUserHasUploadRight = true;
			this.NewUserHasDownloadHighresRight = true;
		}
	}
}
