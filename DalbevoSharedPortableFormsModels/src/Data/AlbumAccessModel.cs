/*
 * Holds a user's rights on one album as four flags, each a data member. Each setter returns early
 * when the value is unchanged; otherwise it stores the value and calls NotifyPropertyChanged with
 * the property's name, so bindings see one event per real change.
 */
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class AlbumAccessModel : BaseModel
	{
		private bool _canupload;

		private bool _candelete;

		private bool _candownloadhighres;

		private bool _isowner;

		[DataMember]
		public bool CanUpload
		{
			get {
				return this._canupload;
			}
			set {
				// Because of this early return, setting true twice notifies only once. All four
				// flags start false.
				if (value == this._canupload) {
					return;
				}
				this._canupload = value;
				this.NotifyPropertyChanged ("CanUpload");
			}
		}

		[DataMember]
		public bool CanDelete
		{
			get {
				return this._candelete;
			}
			set {
				if (value == this._candelete) {
					return;
				}
				this._candelete = value;
				this.NotifyPropertyChanged ("CanDelete");
			}
		}

		[DataMember]
		public bool CanDownloadHighres
		{
			get {
				return this._candownloadhighres;
			}
			set {
				if (value == this._candownloadhighres) {
					return;
				}
				this._candownloadhighres = value;
				this.NotifyPropertyChanged ("CanDownloadHighres");
			}
		}

		[DataMember]
		public bool IsOwner
		{
			get {
				return this._isowner;
			}
			set {
				if (value == this._isowner) {
					return;
				}
				this._isowner = value;
				this.NotifyPropertyChanged ("IsOwner");
			}
		}
	}
}
