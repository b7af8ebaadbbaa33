/*
 * Agent state loaded and saved by AgentWorker: last notification time, last album time and the
 * matching images.
 */
using System;

namespace Dalbevo.Base.Shared.BgAgent
{
  public class AgentDataModel
  {
    public DateTime? LastNotification { get; set; }
    public DateTime? LastAlbumCreated { get; set; }
    public PhoneImageItem[] MatchingImages { get; set; }
  }
}
