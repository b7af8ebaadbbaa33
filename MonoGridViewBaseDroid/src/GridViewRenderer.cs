/*
 * Xamarin.Forms renderer that shows an ImageGridView as a RecyclerView grid inside a
 * SwipeRefreshLayout. OnElementChanged builds the native views once and links the element to this
 * renderer, and property changes then feed the adapter. Each size change recomputes the cell size
 * and rebuilds the adapter so that new cells use it. Pull-to-refresh asks the element to reload,
 * and ReloadData ends the spinner.
 */
using System;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MonoGridView.Base.ImageGridView), typeof(MonoGridView.Base.Droid.GridViewRenderer))]

namespace MonoGridView.Base.Droid
{
    public class GridViewRenderer : ViewRenderer<ImageGridView, SwipeRefreshLayout>, IGridViewProvider, SwipeRefreshLayout.IOnRefreshListener
    {
        public SwipeRefreshLayout RefreshLayout { get; private set; }

        public GridRecyclerView Grid { get; private set; }

        public GridViewAdapter Adapter { get; private set; }

        public GridLayoutManager LayoutManager { get; private set; }

        public int SquareSize { get; private set; }

        public static void Initialize()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ImageGridView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                Grid = new GridRecyclerView(this)
                {
                    HasFixedSize = true
                };

                // Columns and spacing are read only here, so later changes to them on the element
                // reach neither the layout nor the spacer.
                LayoutManager = new GridLayoutManager(Context, Element.Columns);
                Grid.SetLayoutManager(LayoutManager);
                Grid.AddItemDecoration(new GridItemSpacer(Element.Columns, Element.Spacing));

                Adapter = new GridViewAdapter(this);
                Grid.SetAdapter(Adapter);

                RefreshLayout = new SwipeRefreshLayout(Context);
                RefreshLayout.SetOnRefreshListener(this);
                RefreshLayout.AddView(Grid);
                SetNativeControl(RefreshLayout);
            }

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= GridViewRendererElementPropertyChanged;
                // The GridViewProvider link and the PropertyChanged handler are moved from the old
                // element to the new one.
                e.OldElement.GridViewProvider = null;
            }

            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += GridViewRendererElementPropertyChanged;
                e.NewElement.GridViewProvider = this;
            }

            Control.Enabled = Element.PullToRefreshEnabled;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            if (Element == null) return;

            // The width minus the gaps between columns is split evenly and rounded down. For
            // example, 1080 wide with 3 columns and spacing 30 gives (1080-60)/3 = 340.
            SquareSize = (int)Math.Floor((w - (Element.Columns - 1) * Element.Spacing)
                                         / (double)Element.Columns);

            if (Grid == null)
                return;

            var top = Grid.TopCell;

            // Cells take SquareSize only when they are created, so existing rows resize only with
            // a new adapter. The old adapter is released to drop its list subscription, and the
            // former top cell is scrolled back into place.
            Adapter.Release();
            Adapter = new GridViewAdapter(this) { Collection = Element?.ItemsSource };
            Grid.SetAdapter(Adapter);

            ScrollTo(top, false);
        }

        private void GridViewRendererElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ImageGridView.ItemsSourceProperty.PropertyName)
            {
                // ItemsSource reaches the adapter only through this handler or a size change.
                Adapter.Collection = Element?.ItemsSource;
            }
            else if (e.PropertyName == ImageGridView.ViewModeProperty.PropertyName)
            {
                Adapter.NotifyDataSetChanged();
            }
        }

        public void OnRefresh()
        {
            Element?.OnShouldReload();
        }

        public void ReloadData()
        {
            RefreshLayout.Refreshing = false;
            if (Element.ItemsSource == null)
            {
                Adapter.NotifyDataSetChanged();
            }
        }

        public void ScrollTo(int index, bool animated = true)
        {
            LayoutManager.ScrollToPositionWithOffset(index, 0);
        }
    }
}
