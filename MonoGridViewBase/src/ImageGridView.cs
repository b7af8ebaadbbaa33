/*
 * A Xamarin.Forms view that holds the grid's settings as bindable properties (items, column count,
 * spacing, view mode, pull-to-refresh) and a set of selected items. Reloading and scrolling are
 * passed on to an IGridViewProvider that is assigned from outside. The public On… methods let
 * outside code raise the view's events. While an ItemsSource is assigned, the view listens to its
 * collection changes so that SelectedItems never keeps items that have left the source.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using System.Linq;

namespace MonoGridView.Base
{
    /// <summary>
    /// SelectSingle and SelectMultiple have the same values as View and Select, so only two
    /// distinct modes exist, and a test such as value == ViewMode.Select also matches
    /// SelectMultiple.
    /// </summary>
    public enum ViewMode
    {
        View,
        Select,
        SelectSingle = View,
        SelectMultiple = Select
    }

	public class ImageGridView : ContentView
	{
        /// <summary>
        /// All five properties bind TwoWay, so values the control sets flow back to a bound source;
        /// ItemsSource is null until assigned, and Columns and Spacing default to 0.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(ObservableCollection<IGridContent>), typeof(ImageGridView), default(ObservableCollection<IGridContent>), BindingMode.TwoWay);
        public static BindableProperty ColumnsProperty = BindableProperty.Create("Columns", typeof(int), typeof(ImageGridView), default(int), BindingMode.TwoWay);
        public static BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(int), typeof(ImageGridView), default(int), BindingMode.TwoWay);
        public static BindableProperty ViewModeProperty = BindableProperty.Create("ViewMode", typeof(ViewMode), typeof(ImageGridView), ViewMode.View, BindingMode.TwoWay);

        public static BindableProperty PullToRefreshEnabledProperty = BindableProperty.Create("PullToRefreshEnabled", typeof(bool), typeof(ImageGridView), false, BindingMode.TwoWay);

        public ObservableCollection<IGridContent> ItemsSource
        {
            get { return (ObservableCollection<IGridContent>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public int Spacing
        {
            get { return (int)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set
            {
                // Selection is cleared only when the mode changes into Select, and switching back
                // to View keeps it; this runs only through this setter, not when a binding or
                // SetValue writes ViewModeProperty directly.
                if (value != ViewMode && value == ViewMode.Select)
                {
                    SelectedItems.Clear();
                }
                SetValue(ViewModeProperty, value);
            }
        }

        public bool PullToRefreshEnabled
        {
            get { return (bool)GetValue(PullToRefreshEnabledProperty); }
            set { SetValue(PullToRefreshEnabledProperty, value); }
        }

        public event EventHandler<IGridContent> ItemSelected;
        public event EventHandler<IGridContent> TopCellChanged;
        public event EventHandler<IGridContent> BottomCellChanged;
        public event EventHandler ShouldReload;
        public event EventHandler StartScroll;
        public event EventHandler StopScroll;

        /// <summary>
        /// ReloadData and ScrollToItemWithIndex do nothing while this is null.
        /// </summary>
        public IGridViewProvider GridViewProvider { get; set; }

        private ObservableSet<IGridContent> _selectedItems;
        public ObservableSet<IGridContent> SelectedItems
        {
            get
            {
                // Created on first access, so callers never get null, and the same instance is
                // returned after that.
                return _selectedItems ?? (_selectedItems = new ObservableSet<IGridContent>());
            }
        }

        public void ReloadData()
        {
            GridViewProvider?.ReloadData();
        }

        public void ScrollToItemWithIndex(int index, bool animated)
        {
            GridViewProvider?.ScrollTo(index, animated);
        }

        /// <summary>
        /// Each On… method does nothing when no handler is attached.
        /// </summary>
        public void OnItemSelected(IGridContent item)
        {
            ItemSelected?.Invoke(this, item);
        }

        public void OnTopCellChanged(IGridContent item)
        {
            TopCellChanged?.Invoke(this, item);
        }

        public void OnBottomCellChanged(IGridContent item)
        {
            BottomCellChanged?.Invoke(this, item);
        }

        public void OnStartScroll()
        {
            StartScroll?.Invoke(this, new EventArgs());
        }

        public void OnStopScroll()
        {
            StopScroll?.Invoke(this, new EventArgs());
        }

        public void OnShouldReload()
        {
            // ShouldReload is raised with null arguments, while StartScroll and StopScroll pass a
            // new EventArgs.
            ShouldReload?.Invoke(this, null);
        }

		/// <summary>
		/// Runs after the new ItemsSource is stored, so the handler goes onto the new collection,
		/// while OnPropertyChanging removes it from the old one before the switch; without this
		/// pair, a replaced collection would still edit this view's selection.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
            base.OnPropertyChanged(propertyName);
			if (propertyName == "ItemsSource")
			{
				INotifyCollectionChanged source = ItemsSource;
				if (source != null)
				{
					source.CollectionChanged += ItemSourceChanged;
				}
			}
		}

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            if (propertyName == "ItemsSource")
            {
                INotifyCollectionChanged source = ItemsSource;
                if (source != null)
                {
                    source.CollectionChanged -= ItemSourceChanged;
                }
            }
        }

        /// <summary>
        /// Removed or replaced items leave the selection, a Reset clears it, and Add and Move leave
        /// it as it is; for example, removing b from the source while {a, b} are selected leaves
        /// {a}.
        /// </summary>
        private void ItemSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove
                || e.Action == NotifyCollectionChangedAction.Replace)
            {
                SelectedItems.RemoveRange(e.OldItems?.Cast<IGridContent>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                SelectedItems.Clear();
            }
        }
	}
}
