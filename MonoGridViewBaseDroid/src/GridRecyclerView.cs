/*
 * RecyclerView that reports scrolling to the renderer's element. Drag and idle transitions become
 * start and stop callbacks. Every scroll checks the first and last visible positions, passes the
 * item at a changed position to the element and remembers that position. The renderer it holds
 * supplies the layout manager, the adapter's collection and the element, and it is dropped on
 * dispose.
 */
using Android.Content;
using Android.Support.V7.Widget;

namespace MonoGridView.Base.Droid
{
    public class GridRecyclerView : RecyclerView
    {
        private GridViewRenderer _renderer;

        /// <summary>
        /// Starts at 0, so no top-cell callback fires until the first visible position differs from
        /// 0.
        /// </summary>
        public int TopCell { get; private set; }

        public int BottomCell { get; private set; }

        public GridRecyclerView(GridViewRenderer renderer) : base(renderer.Context)
        {
            _renderer = renderer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _renderer = null;
            }

            base.Dispose(disposing);
        }

        public override void OnScrolled(int dx, int dy)
        {
            UpdateTopCell();
            UpdateBottomCell();
        }

        /// <summary>
        /// Settling, the state between a fling and idle, raises nothing.
        /// </summary>
        public override void OnScrollStateChanged(int scrollState)
        {
            if (scrollState == ScrollStateDragging)
                _renderer?.Element?.OnStartScroll();

            if (scrollState == ScrollStateIdle)
                _renderer?.Element?.OnStopScroll();
        }

        private void UpdateTopCell()
        {
            if (_renderer.LayoutManager == null || _renderer.Adapter == null)
                return;
            var position = _renderer.LayoutManager.FindFirstVisibleItemPosition();
            // -1 means no item is visible, for example while the collection is empty.
            if (position == -1 || position == TopCell)
                return;

            var item = _renderer.Adapter.Collection[position];
            _renderer.Element.OnTopCellChanged(item);
            TopCell = position;
        }

        private void UpdateBottomCell()
        {
            if (_renderer.LayoutManager == null || _renderer.Adapter == null)
                return;
            var position = _renderer.LayoutManager.FindLastVisibleItemPosition();
            if (position == -1 || position == BottomCell)
                return;

            var item = _renderer.Adapter.Collection[position];
            _renderer.Element.OnBottomCellChanged(item);
            BottomCell = position;
        }
    }
}
