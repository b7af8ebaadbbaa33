// Stand-in of FFImageLoading: its image view and the init call of its Forms renderer.
using Android.Content;
using Android.Widget;

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Context context) : base(context)
        {
        }
    }
}

namespace FFImageLoading.Forms.Droid
{
    public class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer) => IsInitialized = true;
    }
}
