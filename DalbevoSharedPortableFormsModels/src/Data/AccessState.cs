/*
 * States an access request can be in; Requested is zero and so the default.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Data
{
    public enum AccessState
    {
        Requested,
        Accepted,
        Declined
    }
}
