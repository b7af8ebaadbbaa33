/*
 * Android started service whose work runs the shared picture processor's collect step, doing
 * nothing until Forms is initialized.
 */
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;

namespace Dalbevo.Base.Droid.Plugins
{
    [Service]
    public class CollectService : BaseService
    {
        protected override async Task DoTheWorkAsync()
        {
            if (!Forms.IsInitialized)
            {
                return;
            }

            await App.PictureProcessor.StartCollectAsync();
        }
    }
}
