/*
 * Android started service whose work runs the shared picture processor's next upload session.
 */
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;

namespace Dalbevo.Base.Droid.Plugins
{
    [Service]
    public class UploadService : BaseService
    {
        protected override async Task DoTheWorkAsync()
        {
            await App.PictureProcessor.StartNextUploadSessionAsync();
        }
    }
}
