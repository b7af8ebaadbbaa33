/*
 * Holds per-user counters and a profile URL. Each property stores its backing field and calls
 * NotifyPropertyChanged with its own name only when the value changes.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Auth
{
	public class UserInfoModel : BaseModel
	{
		/// <summary>
		/// The counters start at 0 and the URL at null until assigned; no range is enforced, so a
		/// negative value is stored as given.
		/// </summary>
		private int _numNotification;
		private int _numAlbum;
		private string _profileUrl;
		private int _creditAccountBalance;

		public int NumNotification 
		{ 
			get
			{ 
				return this._numNotification; 
			} 
			set 
			{
				if (value != this._numNotification)
				{
					this._numNotification = value;
					this.NotifyPropertyChanged("NumNotification");
				}
			}
		}

		public int NumAlbum 
		{ 
			get
			{
				return this._numAlbum; 
			} 
			set 
			{
				if (value != this._numAlbum)
				{
					this._numAlbum = value;
					this.NotifyPropertyChanged("NumAlbum");
				}
			}
		}

		public string ProfileUrl 
		{ 
			get
			{
				return this._profileUrl; 
			} 
			set 
			{
				if (value != this._profileUrl)
				{
					this._profileUrl = value;
					this.NotifyPropertyChanged("ProfileUrl");
				}
			}
		}

		public int CreditAccountBalance 
		{ 
			get 
			{
				return this._creditAccountBalance; 
			} 
			set 
			{
				if (value != this._creditAccountBalance)
				{
					this._creditAccountBalance = value;
					this.NotifyPropertyChanged("CreditAccountBalance");
				}
			}
		}
	}
}
