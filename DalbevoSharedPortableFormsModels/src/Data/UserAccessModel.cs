/*
 * Ties a user to an album's access, with a state and the time that state changed; only State and
 * StateChangedDate notify on change.
 */
using System;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	public class UserAccessModel : BaseModel
	{
		private DateTimeOffset _statechangeddate;

		private AccessState _state;

		public UserModel User
		{
			get;
			set;
		}

		[Obsolete("Use AlbumIdHash instead! Will soon be deleted!")]
		public long AlbumId
		{
			get;
			set;
		}

		public string AlbumIdHash
		{
			get;
			set;
		}

		public AlbumAccessModel Access
		{
			get;
			set;
		}

		public DateTimeOffset StateChangedDate
		{
			get {
				return this._statechangeddate;
			}
			set {
				// DateTimeOffset == compares the instant, so a value for the same moment with a
				// different offset returns early and the stored offset is kept.
				if (value == this._statechangeddate) {
					return;
				}
				this._statechangeddate = value;
				this.NotifyPropertyChanged ("StateChangedDate");
			}
		}

		public AccessState State
		{
			get {
				return this._state;
			}
			set {
				if (value == this._state) {
					return;
				}
				this._state = value;
				this.NotifyPropertyChanged ("State");
			}
		}
	}
}
