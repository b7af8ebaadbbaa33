/*
 * View holder for one grid cell. Create inflates the cell layout at the given size and finds its
 * image, overlay and checkbox, and Select, Unselect and Selectable change only what those views
 * show. The two checkbox bitmaps are decoded on the first Create, and every holder then shares
 * them through static fields.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;

namespace MonoGridView.Base.Droid
{
    public class GridViewHolder : RecyclerView.ViewHolder
    {
        public View View;
        public ImageViewAsync Image;
        public ImageView CheckBox;
        public View Overlay;

        /// <summary>
        /// Set once the bitmaps are decoded; later contexts never reload them.
        /// </summary>
        private static bool _initialized;
        private static Bitmap _stateActive;
        private static Bitmap _stateInactive;

        public bool Selectable
        {
            // Selectable is read back from the checkbox alone. The setter also shows or hides the
            // overlay, which Select and Unselect then change again.
            get { return CheckBox.Visibility == ViewStates.Visible; }
            set
            {
                CheckBox.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                Overlay.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public GridViewHolder(View view) : base(view)
        {
            View = view;
        }

        private static void InitResources(Context context)
        {
            if (_initialized) return;
            _stateActive = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.CheckboxPhotoActive);
            _stateInactive = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.CheckboxPhotoInactive);
            _initialized = true;
        }

        public static GridViewHolder Create(Context context, int squareSize, int spacing)
        {
            InitResources(context);
            var view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.grid_cell, null, false);
            // Inflating without a parent leaves no layout params, so they are set here. The cell
            // is one square wide and one square plus one spacing tall, for example 340x370 for
            // size 340 and spacing 30.
            view.LayoutParameters = new ViewGroup.LayoutParams(squareSize, squareSize + spacing);
            return new GridViewHolder(view)
            {
                Image = view.FindViewById<ImageViewAsync>(Resource.Id.image),
                Overlay = view.FindViewById<View>(Resource.Id.overlay),
                CheckBox = view.FindViewById<ImageView>(Resource.Id.checkbox)
            };
        }

        public void Select()
        {
            Overlay.Visibility = ViewStates.Visible;
            CheckBox.SetImageBitmap(_stateActive);
        }

        public void Unselect()
        {
            Overlay.Visibility = ViewStates.Invisible;
            CheckBox.SetImageBitmap(_stateInactive);
        }
    }
}
