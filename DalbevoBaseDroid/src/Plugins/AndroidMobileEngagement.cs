/*
 * Fulfils the engagement interface with methods that ignore their event, page and parameter
 * arguments and return at once.
 */
using System.Collections.Generic;
using Dalbevo.Base.Infrastructure.Plugins;

namespace Dalbevo.Base.Droid.Plugins
{
    public class AndroidMobileEngagement : IMobileEngagement
    {
        public void SendEvent(string eventname, Dictionary<string, string> parameters)
        {
         
        }

        public void StartPage(string pagename)
        {
          
        }

        public void EndPage()
        {
           
        }
    }
}
