/*
 * RecyclerView adapter that shows the element's items as image cells and maps taps to selection.
 * Assigning Collection moves the change subscription to the new list. Later adds, removes and
 * replacements are then passed on as range updates, while other changes redraw everything. Binding
 * a cell sets its checkbox state from the element's ViewMode and SelectedItems, then hands the
 * item's Filepath to the shared image loader. Taps toggle membership in SelectedItems or, in
 * single-select mode, report the item directly, and a long tap switches to multi-select first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;

namespace MonoGridView.Base.Droid
{
	public class GridViewAdapter : RecyclerView.Adapter
    {
	private GridViewRenderer _renderer;

	private Context _context;

        private IList<IGridContent> _collection;

        public IList<IGridContent> Collection
        {
            get { return _collection; }

            set
            {
                // Unsubscribing from the old list first keeps a replaced collection from still
                // raising updates on this adapter.
                UnbindCollection();
                _collection = value;
                BindCollection();
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// A null collection shows an empty grid.
        /// </summary>
        public override int ItemCount => _collection?.Count ?? 0;

        public GridViewAdapter(GridViewRenderer renderer)
        {
            _renderer = renderer;
            _context = renderer.Context;
            // Stable ids let the view keep cells across full refreshes. Ids come from GetItemId,
            // so items with the same Filepath share one.
            HasStableIds = true;
        }

        /// <summary>
        /// The renderer calls this before it replaces this adapter, so the old adapter stops
        /// listening to the element's list.
        /// </summary>
        public void Release()
        {
            UnbindCollection();
            _renderer = null;
            _context = null;
        }

        private void UnbindCollection()
        {
            var observable = _collection as INotifyCollectionChanged;
            if (observable == null)
                return;

            observable.CollectionChanged -= CollectionChanged;
        }

        private void BindCollection()
        {
            var observable = _collection as INotifyCollectionChanged;
            if (observable == null)
                return;

            observable.CollectionChanged += CollectionChanged;
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // After inserting, the grid scrolls to the first new item.
                    NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                    _renderer.Grid.ScrollToPosition(e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    NotifyItemRangeChanged(e.OldStartingIndex, e.OldItems.Count);
                    break;

                // Move and Reset, including a cleared list, redraw the whole grid.
                default:
                    NotifyDataSetChanged();
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewHolder = GridViewHolder.Create(_context, _renderer.SquareSize, _renderer.Element.Spacing);
            // The handlers are attached once per holder and look up the position at tap time, so a
            // recycled holder acts on the item it currently shows.
            viewHolder.View.Click += (sender, e) => OnCellClicked(viewHolder);
            viewHolder.View.LongClick += (sender, e) => OnCellLongClicked(viewHolder);

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var listItem = _collection[position];
            var gridViewHolder = holder as GridViewHolder;
            var gridView = _renderer.Element;
            // In single-select mode the checkbox and overlay are hidden and no selection state is
            // drawn.
            if (gridView.ViewMode == ViewMode.SelectSingle)
                gridViewHolder.Selectable = false;
            else
            {
                gridViewHolder.Selectable = true;
                if (gridView.SelectedItems.Contains(listItem))
                    gridViewHolder.Select();
                else
                    gridViewHolder.Unselect();
            }

            MonoImageLoader.Instance.Load(listItem.Filepath, gridViewHolder.Image);
        }

        public override long GetItemId(int position)
        {
            return _collection[position].Filepath.GetHashCode();
        }

        private void OnCellClicked(GridViewHolder viewHolder)
        {
            // AdapterPosition is -1 while the layout is pending, and the tap is then ignored.
            var position = viewHolder.AdapterPosition;
            if (position < 0) return;
            var listItem = _collection[position];
            var gridView = _renderer.Element;
            if (gridView == null) return;

            if (gridView.ViewMode == ViewMode.SelectSingle)
            {
                gridView.OnItemSelected(listItem);
                return;
            }

            ToggleSelect(gridView, viewHolder, listItem);
        }

        private void ToggleSelect(ImageGridView gridView, GridViewHolder viewHolder, IGridContent item)
        {
            if (!gridView.SelectedItems.Contains(item))
            {
                gridView.SelectedItems.Add(item);
                viewHolder.Select();
            }
            else
            {
                gridView.SelectedItems.Remove(item);
                viewHolder.Unselect();
            }
        }

        private void OnCellLongClicked(GridViewHolder viewHolder)
        {
            var position = viewHolder.AdapterPosition;
            if (position < 0) return;
            var listItem = _collection[position];
            var gridView = _renderer.Element;
            if (gridView == null) return;

            // When the element raises PropertyChanged for this, the renderer rebinds every cell so
            // all checkboxes appear.
            gridView.ViewMode = ViewMode.SelectMultiple;

            ToggleSelect(gridView, viewHolder, listItem);
        }
    }
}
