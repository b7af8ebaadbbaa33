/*
 * Renders an ImageGridView through its Android GridViewRenderer on a 1080 by 1920 layout, with 30
 * placeholder items in 3 columns and spacing 10. The tests check how cells are sized, how
 * thumbnails are loaded and cached by MonoImageLoader, and how taps and long presses change the
 * selection. They also check that collection changes, drags, pull to refresh and a size change
 * reach the cells. Every test starts on a fresh device folder, so the loader's cache directory
 * starts empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dalbevo.Base.Shared;
using MonoGridView.Base;
using MonoGridView.Base.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Resource = MonoGridView.Base.Droid.Resource;

namespace Dalbevo.Tests
{
    public class GridRendererTests
    {
        readonly string _device = Droid.NewDevice();
        readonly Activity _activity = new Activity();
        readonly ObservableCollection<IGridContent> _items;
        readonly ImageGridView _grid;
        readonly GridViewRenderer _renderer;

        public GridRendererTests()
        {
            // Forms has to be initialized with the activity before a renderer can be created for
            // the grid.
            Forms.Init(_activity, null);
            // The /none paths do not exist, so these cells carry a path tag but never get a
            // bitmap.
            _items = new ObservableCollection<IGridContent>(Enumerable.Range(0, 30).Select(i => new PhoneImageItem { Filepath = $"/none/{i}.jpg" }));
            _grid = new ImageGridView { Columns = 3, Spacing = 10, ItemsSource = _items, PullToRefreshEnabled = true };
            _renderer = (GridViewRenderer)Platform.CreateRendererWithContext(_grid, _activity);
            // Laying out at 1080 by 1920 is what sizes the cells and creates the visible rows.
            _renderer.Layout(0, 0, 1080, 1920);
        }

        Android.Views.View Cell(int index) => _renderer.Grid.GetChildAt(index);
        T Part<T>(int index, int id) where T : Android.Views.View => Cell(index).FindViewById<T>(id);
        LinearLayoutManager Layout => _renderer.LayoutManager;

        [Fact]
        public void CellsAreSizedAndSpacedByColumns()
        {
            // (1080 - 2 * 10) / 3 = 353.3, truncated to 353. A cell is 353 wide and 353 + 10 = 363
            // high.
            Assert.Equal(353, _renderer.SquareSize);
            Assert.Equal((353, 363), (Cell(0).Width, Cell(0).Height));
            // 1920 / 363 is about 5.3, so six rows of three cells are created: 18 children.
            Assert.Equal(18, _renderer.Grid.ChildCount);
            // This spacer is built separately, with spacing 30, to check the split. Each cell gets
            // 2/3 of the spacing across its sides, giving 0+20, 10+10 and 20+0, so the outer edges
            // get nothing. Every row gets the full 30 below it.
            var spacer = new GridItemSpacer(3, 30);
            var offsets = Enumerable.Range(0, 3).Select(i =>
            {
                var rect = new Android.Graphics.Rect();
                spacer.GetItemOffsets(rect, Cell(i), _renderer.Grid, new RecyclerView.State());
                return (rect.Left, rect.Right, rect.Bottom);
            });
            Assert.Equal(new[] { (0, 20, 30), (10, 10, 30), (20, 0, 30) }, offsets);
        }

        [Fact]
        public void ThumbnailsAreSampledTurnedAndCached()
        {
            var folder = Path.Combine(_device, "sdcard", "DCIM");
            // 4000 by 3000 with EXIF orientation 6 is turned upright to 3000 by 4000 and shown at
            // 187 by 250, a sixteenth per side. The 300 by 200 picture is shown halved, at 150 by
            // 100.
            var big = Pictures.Jpeg(Path.Combine(folder, "big.jpg"), 4000, 3000, orientation: 6);
            var small = Pictures.Jpeg(Path.Combine(folder, "small.jpg"), 300, 200);
            var broken = Path.Combine(folder, "broken.jpg");
            File.WriteAllText(broken, "not a picture");
            _grid.ItemsSource = new ObservableCollection<IGridContent>(new[] { big, small, broken }.Select(p => new PhoneImageItem { Filepath = p }));

            Bitmap Shown(int i) => Part<ImageView>(i, Resource.Id.image).ImageBitmap;
            Assert.True(Pictures.WaitFor(() => Shown(0) != null && Shown(1) != null));
            Assert.Equal((187, 250), (Shown(0).Width, Shown(0).Height));
            Assert.Equal((150, 100), (Shown(1).Width, Shown(1).Height));
            // The text file cannot be decoded, so its cell stays empty.
            Assert.Null(Shown(2));

            var cache = Path.Combine(_device, "sdcard", "Android", "data", "com.dalbevo.app", "cache", "ImageLoader");
            var cached = Directory.GetFiles(cache);
            // Only the two decodable pictures leave cache entries; the broken file leaves none.
            Assert.Equal(2, cached.Length);
            Assert.All(cached, f => Assert.Equal(0x89, File.ReadAllBytes(f)[0]));

            // With its source deleted, the small picture still loads, from the cache entry.
            File.Delete(small);
            var view = new ImageView(_activity);
            MainThread.Run(() => MonoImageLoader.Instance.Load(small, view));
            Assert.True(Pictures.WaitFor(() => view.ImageBitmap != null));

            // Only the entry dated four days back is removed by PruneCache; the newer entry stays.
            File.SetLastWriteTime(cached[0], DateTime.Now.AddDays(-4));
            new MonoImageLoader().PruneCache();
            Assert.Equal(new[] { cached[1] }, Directory.GetFiles(cache));
        }

        [Fact]
        public void ServedPicturesAreDownloadedAndCached()
        {
            var served = Path.Combine(_device, "served");
            Pictures.Jpeg(Path.Combine(served, "p.jpg"), 120, 80);
            string address;
            using (var server = new AlbumServer.AlbumServer(served))
            {
                address = server.Address;
                var view = new ImageView(_activity);
                // A server address plus pictures/p.jpg is fetched over HTTP; the width of 120
                // shows that the served picture is the one displayed.
                MainThread.Run(() => MonoImageLoader.Instance.Load(server.Address + "pictures/p.jpg", view));
                Assert.True(Pictures.WaitFor(() => view.ImageBitmap != null));
                Assert.Equal(120, view.ImageBitmap.Width);
            }
            // Checked after the server is disposed: the download left exactly one cache entry.
            Assert.Single(Directory.GetFiles(Path.Combine(_device, "sdcard", "Android", "data", "com.dalbevo.app", "cache", "ImageLoader")));

            var offline = new ImageView(_activity);
            var again = new ImageView(_activity);
            // With the server gone, q.jpg cannot be fetched and stays null, while p.jpg is shown
            // from the cache. The null check comes after waiting on p.jpg so that both loads have
            // had time to finish.
            MainThread.Run(() => MonoImageLoader.Instance.Load(address + "pictures/q.jpg", offline));
            MainThread.Run(() => MonoImageLoader.Instance.Load(address + "pictures/p.jpg", again));
            Assert.True(Pictures.WaitFor(() => again.ImageBitmap != null));
            Assert.Null(offline.ImageBitmap);
        }

        [Fact]
        public void TapsReportAndLongPressesSelect()
        {
            IGridContent picked = null;
            _grid.ItemSelected += (s, item) => picked = item;
            Android.Views.View Overlay(int i) => Part<Android.Views.View>(i, Resource.Id.overlay);
            ImageView Checkbox(int i) => Part<ImageView>(i, Resource.Id.checkbox);
            // In View mode a tap raises ItemSelected with the tapped item and leaves the selection
            // empty; checkbox and overlay stay hidden.
            Cell(0).PerformClick();
            Assert.Same(_items[0], picked);
            Assert.Empty(_grid.SelectedItems);
            Assert.Equal((ViewStates.Invisible, ViewStates.Invisible), (Checkbox(0).Visibility, Overlay(0).Visibility));

            // Item 5 is selected beforehand. After the long press the selection holds only item 1,
            // so entering Select mode by a long press drops what was there before.
            _grid.SelectedItems.Add(_items[5]);
            picked = null;
            Cell(1).PerformLongClick();
            Assert.Equal(ViewMode.Select, _grid.ViewMode);
            Assert.Equal(new[] { _items[1] }, _grid.SelectedItems);
            // In Select mode every visible cell shows its checkbox, not just the selected one.
            Assert.Equal(ViewStates.Visible, Checkbox(2).Visibility);
            var active = Checkbox(1).ImageBitmap;
            // Taps now toggle instead of reporting: cell 2 is added and cell 1 removed. The
            // checked bitmap moves with the selection as one shared instance, and ItemSelected is
            // not raised.
            Cell(2).PerformClick();
            Cell(1).PerformClick();
            Assert.Equal(new[] { _items[2] }, _grid.SelectedItems);
            Assert.Same(active, Checkbox(2).ImageBitmap);
            Assert.NotSame(active, Checkbox(1).ImageBitmap);
            Assert.Equal((ViewStates.Visible, ViewStates.Invisible), (Overlay(2).Visibility, Overlay(1).Visibility));
            Assert.Null(picked);

            // Leaving Select mode hides the checkboxes but keeps the selection, and taps report
            // items again.
            _grid.ViewMode = ViewMode.View;
            Assert.Equal(ViewStates.Invisible, Checkbox(2).Visibility);
            Cell(3).PerformClick();
            Assert.Same(_items[3], picked);
            Assert.Equal(new[] { _items[2] }, _grid.SelectedItems);
        }

        [Fact]
        public void CollectionChangesUpdateCellsAndSelection()
        {
            _grid.SelectedItems.Add(_items[0]);
            // Adding an item scrolls the grid to it: position 30 becomes the first visible and
            // cell 0 shows the new path.
            _items.Add(new PhoneImageItem { Filepath = "/none/new.jpg" });
            Assert.Equal(30, Layout.FindFirstVisibleItemPosition());
            Assert.Equal("/none/new.jpg", Part<ImageView>(0, Resource.Id.image).Tag);

            _grid.ScrollToItemWithIndex(0, false);
            // Replacing the selected item at index 0 drops it from the selection while the cell
            // shows the replacement.
            _items[0] = new PhoneImageItem { Filepath = "/none/replaced.jpg" };
            Assert.Equal("/none/replaced.jpg", Part<ImageView>(0, Resource.Id.image).Tag);
            Assert.Empty(_grid.SelectedItems);
            _grid.SelectedItems.Add(_items[1]);
            _items.RemoveAt(1);
            Assert.Empty(_grid.SelectedItems);
            // After item 1 is removed, cell 1 shows what was item 2, and item 1's selection is
            // dropped as well.
            Assert.Equal("/none/2.jpg", Part<ImageView>(1, Resource.Id.image).Tag);

            // A cell kept from before Clear must ignore taps and long presses, so the mode stays
            // View.
            var stale = Cell(0);
            _items.Clear();
            Assert.Equal(0, _renderer.Grid.ChildCount);
            stale.PerformClick();
            stale.PerformLongClick();
            Assert.Equal(ViewMode.View, _grid.ViewMode);
            // Assigning a new ItemsSource rebinds the cells to it.
            _grid.ItemsSource = new ObservableCollection<IGridContent> { new PhoneImageItem { Filepath = "/none/other.jpg" } };
            Assert.Equal("/none/other.jpg", Part<ImageView>(0, Resource.Id.image).Tag);
        }

        [Fact]
        public void DragsReportScrollingAndEdges()
        {
            var events = new List<string>();
            _grid.StartScroll += (s, e) => events.Add("start");
            _grid.TopCellChanged += (s, item) => events.Add("top " + item.Filepath);
            _grid.BottomCellChanged += (s, item) => events.Add("bottom " + item.Filepath);
            _grid.StopScroll += (s, e) => events.Add("stop");
            // Dragging 746 pixels puts row 2 (746 / 363 = 2.05) at the top, so item 6 is the top
            // cell. The bottom edge at 746 + 1920 = 2666 falls in row 7, so item 23 is the bottom
            // cell. Events come in the order start, top, bottom, stop.
            _renderer.Grid.Drag(2 * 373);
            Assert.Equal(new[] { "start", "top /none/6.jpg", "bottom /none/23.jpg", "stop" }, events);
            // Scrolling to item 15 makes it the first visible position.
            _grid.ScrollToItemWithIndex(15, true);
            Assert.Equal(15, Layout.FindFirstVisibleItemPosition());
        }

        [Fact]
        public void PullReloadsOnlyWhenEnabled()
        {
            var reloads = 0;
            // The handler runs while the layout shows refreshing; after ReloadData inside the
            // handler, refreshing is off again.
            _grid.ShouldReload += (s, e) => { reloads++; Assert.True(_renderer.RefreshLayout.Refreshing); _grid.ReloadData(); };
            _renderer.RefreshLayout.Pull();
            Assert.Equal(1, reloads);
            Assert.False(_renderer.RefreshLayout.Refreshing);

            // This grid leaves PullToRefreshEnabled unset, so pulling it raises nothing and the
            // count stays at 1.
            var off = new ImageGridView { Columns = 3, ItemsSource = _items };
            off.ShouldReload += (s, e) => reloads++;
            ((GridViewRenderer)Platform.CreateRendererWithContext(off, _activity)).RefreshLayout.Pull();
            Assert.Equal(1, reloads);
        }

        [Fact]
        public void SizeChangeRebuildsCellsAndKeepsTheTopCell()
        {
            _renderer.Grid.Drag(2 * 373);
            // At 720 wide, (720 - 20) / 3 = 233.3 gives 233-pixel cells, rebuilt at the new size.
            // Item 6, the top cell before the resize, is still the first visible.
            _renderer.Layout(0, 0, 720, 1280);
            Assert.Equal(233, _renderer.SquareSize);
            Assert.Equal(233, Cell(0).Width);
            Assert.Equal(6, Layout.FindFirstVisibleItemPosition());
        }
    }
}
