/*
 * Holds a picture's display state flags and texts, and condenses them into a short string key
 * through CreateStateHash.
 */
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class PictureStateModel
	{
		[DataMember]
		public bool IsExpired
		{
			get;
			set;
		}

		[DataMember]
		public bool IsGrayedOut
		{
			get;
			set;
		}

		[DataMember]
		public string GrayedOutReason
		{
			get;
			set;
		}

		[DataMember]
		public bool HasWatermark
		{
			get;
			set;
		}

		[DataMember]
		public string WatermarkText
		{
			get;
			set;
		}

		[DataMember]
		public bool HasHighQualityDownload
		{
			get;
			set;
		}

		/// <summary>
		/// Starts every flag false and both texts as "", so a fresh instance hashes to 0-0-0-0-0.
		/// </summary>
		public PictureStateModel()
		{
			this.IsExpired = false;
			this.IsGrayedOut = false;
			this.GrayedOutReason = "";
			this.HasWatermark = false;
			this.WatermarkText = "";
			this.HasHighQualityDownload = false;
		}

		/// <summary>
		/// The key leaves out GrayedOutReason and uses only the length of WatermarkText, so two
		/// different texts of equal length give the same key.
		/// </summary>
		public string CreateStateHash()
		{
			// For example, grayed out with a 12-character watermark gives "0-1-1-12-0".
			// A null WatermarkText, as server data may hold, counts as empty.
			return string.Format ("{0}-{1}-{2}-{3}-{4}", new object[] {
				this.IsExpired ? "1" : "0",
				this.IsGrayedOut ? "1" : "0",
				this.HasWatermark ? "1" : "0",
				this.WatermarkText?.Length ?? 0,
				this.HasHighQualityDownload ? "1" : "0"
			});
		}
	}
}
