using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dalbevo.SharedPortable.Forms.Helper
{
	public static class CreditHelper
	{
		public const string StoreProductRegex = @"credit_(\d+)";

		/// <summary>
		/// Cost of extending an album. The exchange rate is given in hundredths of a credit per
		/// picture-day. The result is rounded up to a whole credit, and any exception yields 0.
		/// </summary>
		public static int CalculateCreditsForDays(int exchangeratevalue, int albummaxpics, int numnewpics, int numnewdays)
		{
			try
			{
				decimal exchange = (decimal)exchangeratevalue / 100;
				// Example: a rate of 33 is 0.33 per picture-day. With 100 max pictures, 20 new
				// pictures and 3 days, that is 120 * 3 * 0.33 = 118.8, which rounds up to 119. The
				// product is computed in int before the decimal multiply.
				return Convert.ToInt32(Math.Ceiling(((albummaxpics + numnewpics) * numnewdays) * exchange));
			}
			catch (Exception)
			{
				//Somehow converting failed, just continue with 0 credits
			}

			return 0;
		}

		/// <summary>
		/// Gets the amount of credits from our productid string
		/// </summary>
		/// <param name="productid">ProductID from our backend. Format for WP8.x => credit_{amountofcredits}</param>
		public static int GetCreditsForProduct(string productid)
		{
			// Extracts the credit count from a product ID. For example, "credit_500" gives 500.
			// The pattern is not anchored, so the first "credit_" followed by digits anywhere in
			// the string is used.
			Match m = new Regex(StoreProductRegex).Match(productid);
			if(m.Groups.Count > 0)
			{
				int amountofcredits = 0;
				// Returns 0 when the pattern does not match or the digits do not fit in an int.
				// Callers cannot tell that case apart from a real zero.
				if(int.TryParse(m.Groups[1].Value, out amountofcredits))
				{
					return amountofcredits;
				}
			}
			return 0;
		}
		
	}
}
