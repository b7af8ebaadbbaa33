/*
 * Kinds of credit product; members number implicitly from zero, so the default value is None.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Credit
{
    public enum CreditProductType
    {
        None,
        AdditionalDay,
        AdditionalPicture,
        ActivateWatermarkManagement,
        ActivateFullQualityDownload,
        InitialCredits,
        BoughtCredits,
        FreeCredits
    }
}
