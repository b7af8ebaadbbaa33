/*
 * Data-contract image record with phone id, date and file path. Only members marked DataMember are
 * serialized, so CustomValue, IsSelected and PictureStream are left out.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using MonoGridView.Base;

namespace Dalbevo.Base.Shared
{
  [DataContract]
  public class PhoneImageItem : IGridContent
  {
    #region Additional public properties

    [DataMember]
    public long LocalPhoneId { get; set; }

    [IgnoreDataMember]
    public string CustomValue { get; set; }

    [DataMember]
    public DateTime Date { get; set; }

    [DataMember]
    public string Filepath { get; set; }

    [Obsolete("Not used anymore -> Use the SelectedImageItems-Property")]
    public bool IsSelected { get; set; }

    public Stream PictureStream { get; set; }

    [DataMember]
    public int ObjectRevision { get; set; }
    private const int BaseObjectRevision = 1;

    #endregion

    #region Sanitization

    /// <summary>
    /// Sets ObjectRevision back to the base revision 1, whatever value was loaded.
    /// </summary>
    public void Sanitize()
    {
      this.ObjectRevision = BaseObjectRevision;
    }

    #endregion
  }
}
