using Android.App;
using Android.OS;
using Dalbevo.Base.Droid;
using Dalbevo.Base.Infrastructure.Config;

namespace Dalbevo.Public.Droid
{
    [Activity(Label = "Dalbevo", MainLauncher = true)]
    public class MainActivity : MainActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            // The brand is set first, so that reports made while the launch intent is read carry it.
            ClientConfig.Current = new PublicConfig();

            base.OnCreate(bundle);
        }
    }
}
