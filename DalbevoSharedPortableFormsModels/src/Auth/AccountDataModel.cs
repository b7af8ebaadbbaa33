/*
 * Holds the signed-in account's profile and flags as a data contract that raises change
 * notifications. Each property with a backing field stores the new value and calls
 * NotifyPropertyChanged with its own name only when that value differs, so a repeated assignment
 * raises no event. The auto-properties at the end never notify. ForceMasterLogin and IsEmpty read
 * the current property values, so their results follow whatever was last assigned or deserialized.
 */
using Dalbevo.SharedPortable.Forms.Models.Data;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Auth
{
	[DataContract]
	public class AccountDataModel : BaseModel
	{
		private string _id;

		private string _username;

		private string _name;
		
		private string _firstname;

		private string _lastname;

		private string _email;

		private string _locale;

		private bool _hasRegistered;

		private bool _hasMasterUser;

		private bool _isLiteUser;

		private string _loginProvider;

		[DataMember]
		public string Id
		{
			get {
				return this._id;
			}
			set {
				// For strings, != compares content rather than reference, so assigning an equal
				// string from another instance does not notify.
				if (value != this._id) {
					this._id = value;
					this.NotifyPropertyChanged ("Id");
				}
			}
		}

		[DataMember]
		public string UserName
		{
			get {
				return this._username;
			}
			set {
				if (value != this._username) {
					this._username = value;
					this.NotifyPropertyChanged ("UserName");
				}
			}
		}

		[DataMember]
		public string Name
		{
			get {
				return this._name;
			}
			set {
				if (value != this._name) {
					this._name = value;
					this.NotifyPropertyChanged ("Name");
				}
			}
		}

		[DataMember]
		[Obsolete("Will be deleted ASAP, use -Name- instead.")]
		public string FirstName
		{
			get {
				return this._firstname;
			}
			set {
				if (value != this._firstname) {
					this._firstname = value;
					this.NotifyPropertyChanged ("FirstName");
				}
			}
		}

		[Obsolete("Will be deleted ASAP, use -Name- instead.")]
		[DataMember]
		public string LastName
		{
			get {
				return this._lastname;
			}
			set {
				if (value != this._lastname) {
					this._lastname = value;
					this.NotifyPropertyChanged ("LastName");
				}
			}
		}

		[DataMember]
		public string Email
		{
			get {
				return this._email;
			}
			set {
				if (value != this._email) {
					this._email = value;
					this.NotifyPropertyChanged ("Email");
				}
			}
		}

		[DataMember]
		public string Locale
		{
			get {
				return this._locale;
			}
			set {
				if (value != this._locale) {
					this._locale = value;
					this.NotifyPropertyChanged ("Locale");
				}
			}
		}

		/// <summary>
		/// HasRegistered, HasMasterUser and IsLiteUser stay false until set or deserialized.
		/// </summary>
		[DataMember]
		public bool HasRegistered
		{
			get {
				return this._hasRegistered;
			}
			set {
				if (value != this._hasRegistered) {
					this._hasRegistered = value;
					this.NotifyPropertyChanged ("HasRegistered");
				}
			}
		}

		[DataMember]
		public bool HasMasterUser
		{
			get {
				return this._hasMasterUser;
			}
			set {
				if (value != this._hasMasterUser) {
					this._hasMasterUser = value;
					this.NotifyPropertyChanged ("HasMasterUser");
				}
			}
		}

		[DataMember]
		public bool IsLiteUser
		{
			get {
				return this._isLiteUser;
			}
			set {
				if (value != this._isLiteUser) {
					this._isLiteUser = value;
					this.NotifyPropertyChanged ("IsLiteUser");
				}
			}
		}

		[DataMember]
		public string LoginProvider
		{
			get {
				return this._loginProvider;
			}
			set {
				if (value != this._loginProvider) {
					this._loginProvider = value;
					this.NotifyPropertyChanged ("LoginProvider");
				}
			}
		}

		/// <summary>
		/// Auto-property: replacing UserInfo raises no notification from this class, while changes
		/// to the UserInfoModel's own properties notify on that object.
		/// </summary>
		[DataMember]
		public UserInfoModel UserInfo
		{
			get;
			set;
		}

		[DataMember]
		public ApiBoundaries ApiBoundaries
		{
			get;
			set;
		}

		[DataMember]
		public List<string> BrandingTags { get; set; }

		[DataMember]
		public bool IsBrandedAdmin { get; set; }

		/// <summary>
		/// True only when IsLiteUser and HasMasterUser are both true; for example, IsLiteUser true
		/// with HasMasterUser false gives false.
		/// </summary>
		public bool ForceMasterLogin()
		{
			return this.IsLiteUser && this.HasMasterUser;
		}

		/// <summary>
		/// Treats the account as empty when Email or UserName is null or ""; a filled Email with a
		/// null UserName still returns true, and only both filled gives false.
		/// </summary>
		public bool IsEmpty()
		{
			if (string.IsNullOrEmpty(this.Email) || string.IsNullOrEmpty(this.UserName))
			{
				return true;
			}
			return false;
		}
	}
}
