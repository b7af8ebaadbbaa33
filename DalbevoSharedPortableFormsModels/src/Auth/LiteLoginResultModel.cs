/*
 * Holds a token login result, keeping expires_in as a string rather than a number.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Auth
{
	public class LiteLoginResultModel
	{
		public string access_token { get; set; }

		public string token_type { get; set; }

		public string expires_in { get; set; }
	}
}
