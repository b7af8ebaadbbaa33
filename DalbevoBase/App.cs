using Dalbevo.Base.Statics;
using Xamarin.Forms;

namespace Dalbevo.Base
{
    public class App : Application
    {
        /// <summary>
        /// The way the app was entered, set by the platform start before the App is created.
        /// </summary>
        public static StartupType StartupWay { get; private set; }

        public static object StartupValue { get; private set; }

        public static PictureProcessor PictureProcessor { get; } = new PictureProcessor();

        public static void SetStartupWay(StartupType way, object value = null)
        {
            StartupWay = way;
            StartupValue = value;
        }
    }
}
