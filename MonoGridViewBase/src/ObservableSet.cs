/*
 * A collection that rejects duplicates by checking Contains, which uses default equality, before
 * each insert or replacement. The range methods edit the inner Items list directly, so no event is
 * raised per item. They then raise the Count, indexer and IsEmpty property notifications, followed
 * by one collection-changed event for the whole batch.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;

namespace MonoGridView.Base
{
    public class ObservableSet<T> : ObservableCollection<T>
    {
        public ObservableSet()
        {
        }

        public ObservableSet(IEnumerable<T> collection) : base(collection){}

        /// <summary>
        /// A duplicate Add or Insert is dropped without raising any event.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (!Contains(item))
            {
                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// The replacement is skipped when the item is already anywhere in the set, including at
        /// this index.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            if (!Contains(item))
            {
                base.SetItem(index, item);
            }
        }

        public void AddRange(IEnumerable<T> range)
        {
            AddRange(range.ToList());
        }

        /// <summary>
        /// Example: with the set {a, b}, AddRange [b, c] gives {a, b, c}, and the Add event reports
        /// the whole list [b, c] with no starting index; each Contains check is linear, so the cost
        /// grows with range size times Count.
        /// </summary>
        public void AddRange(List<T> range)
        {

            foreach (var item in range)
            {
                if(!Contains(item))
                {
                    Items.Add(item);
                }
            }
            NotifySetUpdated();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, range));
        }

        public void RemoveRange(IEnumerable<T> range)
        {
            RemoveRange(range.ToList());
        }

        public void RemoveRange(List<T> range)
        {
            foreach (var item in range)
            {
                if (Contains(item))
                {
                    Items.Remove(item);
                }
            }
            // Property notifications go out before the collection event, in the same order the
            // base class uses.
            NotifySetUpdated();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, range));
        }

        public void Reset(IEnumerable<T> range)
        {
            // Clear raises a Reset event; the notifications from AddRange follow.
            Clear();
            AddRange(range);
        }

        /// <summary>
        /// The change notification for this is raised only by the range methods, through
        /// NotifySetUpdated.
        /// </summary>
        public bool IsEmpty { get { return Count == 0; } }

        void NotifySetUpdated()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the property name that bindings watch for changes through the indexer.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
        }
    }

}
