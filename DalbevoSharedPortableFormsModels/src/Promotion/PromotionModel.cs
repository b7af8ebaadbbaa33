using System.Runtime.Serialization;
#if PXWINDOWS
using System.Windows;
#endif

namespace Dalbevo.SharedPortable.Forms.Models.Promotion
{
    [DataContract]
	public class PromotionModel : BaseModel
	{
		[DataMember]
		public string LinkUrl { get; set; }

		[DataMember]
		public string ImageUrl { get; set; }

		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
