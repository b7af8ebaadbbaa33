/*
 * Records one credit journal entry. Only Title and Details notify on change; the other properties
 * are plain auto-properties that raise nothing when set.
 */
using System;

namespace Dalbevo.SharedPortable.Forms.Models.Credit
{
	public class CreditJournalModel : BaseModel
	{
		/// <summary>
		/// DateTimeOffset keeps the entry's offset along with its time.
		/// </summary>
		public DateTimeOffset Date { get; set; }

		public int CreditAmount { get; set; }

		public CreditProductType ProductType { get; set; }

		public int ProductAmount { get; set; }

		public string AlbumTitle { get; set; }

		private string _title;

		public string Title { get { return this._title; }set { if(value != this._title){ this._title = value; NotifyPropertyChanged("Title"); } } }

		private string _details;

		public string Details { get { return this._details; } set { if (value != this._details){ this._details = value; NotifyPropertyChanged("Details"); } } }
	}
}
