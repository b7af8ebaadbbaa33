/*
 * Pairs a credit product type with its credit amount and the time the rate was loaded.
 */
using System;

namespace Dalbevo.SharedPortable.Forms.Models.Credit
{
    public class CreditExchangeRateModel
    {
		public DateTime LoadDate { get; set; }

		public CreditProductType ProductType { get; set; }

		public int CreditAmount { get; set; }
    }
}
