/*
 * Ways an album can be created; Default is zero and the default value.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Data
{
    public enum AlbumCreateType
    {
        Default,
        TopSecret,
        Public
    }
}
