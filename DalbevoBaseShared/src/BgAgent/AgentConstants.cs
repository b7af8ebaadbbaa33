namespace Dalbevo.Base.Shared.BgAgent
{
  public static class AgentConstants
  {
    public const string MutexName = "PeWpBgAgent";
    public const string DataFileName = "BackgroundAgentData.ser";
    /// <summary>
    /// 168 hours is one week of quiet after an album is created.
    /// </summary>
    public const int AlbumCreatedHourSpan = 168;
    public const int NotificationHourSpan = 18;
    /// <summary>
    /// New images are searched for in the last 10 hours, ending now.
    /// </summary>
    public const int NewImagesHourSpan = 10;
    public const int MinNumNewImages = 10;       // Only propose an album if there are at least this count of images
  }
}
