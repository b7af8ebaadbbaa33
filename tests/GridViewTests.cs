/*
 * Tests ImageGridView without any renderer. Its selection stays in step with changes to
 * ItemsSource and with ViewMode, and reload and scroll requests go to whatever IGridViewProvider
 * is attached. ObservableSet, used for the selection, is tested separately: it drops duplicates
 * and raises one change event per range operation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MonoGridView.Base;
using Xunit;

namespace Dalbevo.Tests
{
    public class GridViewTests
    {
        class Item : IGridContent { public string Filepath { get; set; } }

        class Provider : IGridViewProvider
        {
            /// <summary>
            /// Records the calls it receives; ScrolledTo stays -1 until a scroll arrives.
            /// </summary>
            public int Reloads; public int ScrolledTo = -1;
            public void ReloadData() => Reloads++;
            public void ScrollTo(int index, bool animated = true) => ScrolledTo = index;
        }

        [Fact]
        public void SelectionFollowsItemsSourceAndMode()
        {
            Item a = new Item(), b = new Item(), c = new Item();
            var source = new ObservableCollection<IGridContent> { a, b, c };
            var grid = new ImageGridView { ItemsSource = source };
            grid.SelectedItems.AddRange(new IGridContent[] { a, b, c });

            // After a is removed, b sits at index 0, so replacing index 0 drops b as well, and
            // only c stays selected.
            source.Remove(a);
            source[0] = new Item();
            Assert.Equal(new IGridContent[] { c }, grid.SelectedItems);

            source.Clear();
            Assert.True(grid.SelectedItems.IsEmpty);

            grid.SelectedItems.Add(b);
            // Switching into Select mode clears the selection; setting Select again while already
            // in it keeps the selection.
            grid.ViewMode = ViewMode.Select;
            Assert.True(grid.SelectedItems.IsEmpty);
            grid.SelectedItems.Add(b);
            grid.ViewMode = ViewMode.Select;
            Assert.Single(grid.SelectedItems);
        }

        [Fact]
        public void OldItemsSourceNoLongerTouchesSelection()
        {
            Item a = new Item();
            var old = new ObservableCollection<IGridContent> { a };
            var grid = new ImageGridView { ItemsSource = old };
            // Once ItemsSource is replaced, clearing the old collection must not touch the
            // selection.
            grid.ItemsSource = new ObservableCollection<IGridContent> { a };
            grid.SelectedItems.Add(a);
            old.Clear();
            Assert.Single(grid.SelectedItems);
        }

        [Fact]
        public void ReloadAndScrollReachTheProvider()
        {
            var grid = new ImageGridView();
            // Without a provider the reload is dropped rather than queued, so the provider later
            // sees only one reload.
            grid.ReloadData();
            var provider = new Provider();
            grid.GridViewProvider = provider;
            grid.ReloadData();
            grid.ScrollToItemWithIndex(7, false);
            Assert.Equal(1, provider.Reloads);
            Assert.Equal(7, provider.ScrolledTo);
        }

        [Fact]
        public void ObservableSetSkipsDuplicatesAndBatchesRanges()
        {
            // Duplicates are ignored by the initializer, by Insert and by the indexer. Setting
            // index 1 to "a", already at index 0, leaves "b" in place.
            var set = new ObservableSet<string> { "a", "a" };
            set.Insert(0, "a");
            set.Add("b");
            set[1] = "a";
            Assert.Equal(new[] { "a", "b" }, set);

            var events = new List<NotifyCollectionChangedAction>();
            set.CollectionChanged += (s, e) => events.Add(e.Action);
            // AddRange skips the existing "b" and RemoveRange ignores the absent "x". Each range
            // raises a single event, hence 2.
            set.AddRange(new[] { "b", "c", "d" });
            Assert.Equal(new[] { "a", "b", "c", "d" }, set);
            set.RemoveRange(new[] { "a", "x", "d" });
            Assert.Equal(new[] { "b", "c" }, set);
            Assert.Equal(2, events.Count);

            // Reset replaces the whole content and reports it as a Reset action.
            set.Reset(new[] { "z" });
            Assert.Equal(new[] { "z" }, set);
            Assert.Equal(NotifyCollectionChangedAction.Reset, events[2]);
        }
    }
}
