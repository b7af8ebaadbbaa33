/*
 * Decides whether to look for new phone images, collects recent ones through caller-supplied
 * callbacks, and records the result. DiscoverNewImages loads the state into _adm first, and
 * ShouldCheckImages and CollectNewLocalImages both read that field, so they must only run after
 * that load. Loading, saving and image queries are all done by the injected delegates.
 */
using System;
using Dalbevo.Base.Localization;

namespace Dalbevo.Base.Shared.BgAgent
{
  public class AgentWorker
  {
    private readonly Func<AgentDataModel> _loadfunction;
    private readonly Action<AgentDataModel> _saveaction;
    private readonly Func<DateTime, DateTime, PhoneImageItem[]> _collectfunction;
    private AgentDataModel _adm;

    public AgentWorker(Func<AgentDataModel> loadfunction, Action<AgentDataModel> saveaction, Func<DateTime, DateTime, PhoneImageItem[]> collectfunction)
    {
      _loadfunction = loadfunction;
      _saveaction = saveaction;
      _collectfunction = collectfunction;
    }

    public int DiscoverNewImages()
    {
      // If any callback is missing, the run does nothing and returns 0.
      if (_loadfunction == null || _saveaction == null || _collectfunction == null)
        return 0;

      try
      {
        _adm = _loadfunction() ?? new AgentDataModel();
        if (!this.ShouldCheckImages()) 
          return 0;

        var ret = 0;
        var images = this.CollectNewLocalImages();
        // Null means fewer than MinNumNewImages were found; the state is still saved, but
        // LastNotification is left unchanged, so a later run can check again.
        if (images != null)
        {
          _adm.MatchingImages = images;
          _adm.LastNotification = DateTime.Now;
          ret = _adm.MatchingImages.Length;
        }
          
        _saveaction(_adm);
        return ret;
      }
      catch (Exception)
      {
        // Any failure, including a null array from the collector hitting Length, returns 0 and
        // skips saving.
        return 0;
      }
    }

    public void GetNotificationValues(int imagecount, out string title, out string content)
    {
      int rand;
      try
      {
        // Next(1, 4) excludes its upper bound, giving 1, 2 or 3; 1 goes to the default case, which
        // puts the count in the title rather than the content.
        rand = new Random().Next(1, 4);
      }
      catch (Exception)
      {
        rand = 1;
      }

      switch (rand)
      {
        case 2:
          title = Localizations.Agent_DiscoverTitle_2;
          content = string.Format(Localizations.Agent_DiscoverContent_2, imagecount);
          break;
        case 3:
          title = Localizations.Agent_DiscoverTitle_3;
          content = Localizations.Agent_DiscoverContent_3;
          break;
        default:
          title = string.Format(Localizations.Agent_DiscoverTitle, imagecount);
          content = Localizations.Agent_DiscoverContent;
          break;
      }
    }

    private bool ShouldCheckImages()
    {
      if (_adm.LastAlbumCreated != null)
        if (_adm.LastAlbumCreated.Value.AddHours(AgentConstants.AlbumCreatedHourSpan) > DateTime.Now) return false;
      // Example: notified at 08:00 and checked at 20:00, 08:00 plus 18 hours is 02:00 the next
      // day, still in the future, so no check.
      if (_adm.LastNotification != null)
        if (_adm.LastNotification.Value.AddHours(AgentConstants.NotificationHourSpan) > DateTime.Now) return false;

      return true;
    }

    private PhoneImageItem[] CollectNewLocalImages()
    {
      var now = DateTime.Now;
      var min = now.AddHours(-AgentConstants.NewImagesHourSpan);
      var ret = _collectfunction(min, now);
      // The window reaches 10 hours back from now; 9 images found gives null, while 10 or more are
      // returned unchanged.
      return ret.Length < AgentConstants.MinNumNewImages ? null : ret;
    }
  }
}
