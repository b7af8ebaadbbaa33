// Stand-in of the Android support library: a RecyclerView that binds the holders of the grid rows
// that fit its height, its grid layout manager, and SwipeRefreshLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;

        private LayoutManager _layoutManager;
        private Adapter _adapter;
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<ViewHolder> _attached = new List<ViewHolder>();
        private readonly List<ViewHolder> _pool = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public bool HasFixedSize { get; set; }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            layout.Owner = this;
        }

        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
                _adapter.Owner = null;
            _adapter = adapter;
            adapter.Owner = this;
            _attached.Clear();
            _pool.Clear();
            LayoutChildren();
        }

        /// <summary>
        /// The offset is dropped here: the view snaps to the whole row that holds the position,
        /// unlike the support library, which applies the pixel offset.
        /// </summary>
        public void ScrollToPosition(int position) => (_layoutManager as LinearLayoutManager)?.ScrollToPositionWithOffset(position, 0);

        public int GetChildAdapterPosition(View child) => _attached.FirstOrDefault(h => h.ItemView == child)?.AdapterPosition ?? -1;

        public virtual void OnScrolled(int dx, int dy)
        {
        }

        public virtual void OnScrollStateChanged(int state)
        {
        }

        /// <summary>A finger drag by dy pixels: Dragging, the scroll by whole rows, OnScrolled, Idle.</summary>
        public void Drag(int dy)
        {
            OnScrollStateChanged(ScrollStateDragging);
            var rowHeight = _attached.Count == 0 ? 0 : _attached[0].ItemView.Height;
            if (rowHeight > 0 && _layoutManager is LinearLayoutManager linear)
                linear.MoveToRow(linear.FirstRow + dy / rowHeight);
            OnScrolled(0, dy);
            OnScrollStateChanged(ScrollStateIdle);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) => LayoutChildren();

        /// <summary>Recycles the bound holders, then binds the rows from the first row down while they fit.</summary>
        internal void LayoutChildren()
        {
            _attached.ForEach(h => h.AdapterPosition = -1);
            _pool.AddRange(_attached);
            _attached.Clear();
            RemoveAllViews();
            var linear = _layoutManager as LinearLayoutManager;
            if (_adapter == null || linear == null || Height <= 0)
                return;

            var spans = linear.Spans;
            var count = _adapter.ItemCount;
            linear.FirstRow = Math.Max(0, Math.Min(linear.FirstRow, (count - 1) / spans));
            var y = 0;
            for (var position = linear.FirstRow * spans; position < count && y < Height; )
            {
                int rowHeight = 0, x = 0;
                for (var column = 0; column < spans && position < count; column++, position++)
                {
                    var holder = _pool.FirstOrDefault();
                    if (holder != null)
                        _pool.Remove(holder);
                    else
                        holder = _adapter.OnCreateViewHolder(this, 0);
                    holder.AdapterPosition = position;
                    _attached.Add(holder);
                    AddView(holder.ItemView);
                    // Binding runs through MainThread.Run on every layout pass, so each visible
                    // holder is bound again after every scroll or notify call, not only when it
                    // comes into view.
                    MainThread.Run(() => _adapter.OnBindViewHolder(holder, position));
                    var offsets = new Rect();
                    foreach (var decoration in _decorations)
                        decoration.GetItemOffsets(offsets, holder.ItemView, this, new State());
                    var size = holder.ItemView.LayoutParameters;
                    holder.ItemView.Layout(x + offsets.Left, y + offsets.Top, x + offsets.Left + size.Width, y + offsets.Top + size.Height);
                    x += offsets.Left + size.Width + offsets.Right;
                    rowHeight = Math.Max(rowHeight, offsets.Top + size.Height + offsets.Bottom);
                }
                y += rowHeight;
            }
            linear.First = _attached.Count == 0 ? -1 : _attached.First().AdapterPosition;
            linear.Last = _attached.Count == 0 ? -1 : _attached.Last().AdapterPosition;
        }

        public class State : Java.Lang.Object
        {
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Owner;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;

            public bool HasStableIds { get; set; }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() => Owner?.LayoutChildren();
            /// <summary>
            /// Every notify call here ignores its range and lays out all visible rows again, unlike
            /// the support library, which updates only the given items.
            /// </summary>
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Owner?.LayoutChildren();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Owner?.LayoutChildren();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Owner?.LayoutChildren();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        internal int FirstRow, First = -1, Last = -1;

        internal virtual int Spans => 1;

        public int FindFirstVisibleItemPosition() => First;

        public int FindLastVisibleItemPosition() => Last;

        public void ScrollToPositionWithOffset(int position, int offset) => MoveToRow(position / Spans);

        internal void MoveToRow(int row)
        {
            FirstRow = row;
            Owner?.LayoutChildren();
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        private readonly int _spanCount;

        public GridLayoutManager(Context context, int spanCount)
        {
            _spanCount = spanCount;
        }

        internal override int Spans => _spanCount;
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public interface IOnRefreshListener
        {
            void OnRefresh();
        }

        private IOnRefreshListener _listener;

        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public bool Refreshing { get; set; }

        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;

        /// <summary>A pull down from the top: when enabled, the spinner shows and the listener refreshes.</summary>
        public void Pull()
        {
            if (!Enabled)
                return;
            Refreshing = true;
            _listener?.OnRefresh();
        }
    }
}
