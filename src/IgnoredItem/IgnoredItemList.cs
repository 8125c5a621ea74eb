/*
 * Keeps an observable in-memory list of ignored items and mirrors each change to document storage
 * through an IgnoredItemListAdapter. LoadIgnoredItems replaces the list with what the adapter
 * reads. Add, Delete and DeleteAll change the list and the stored data together, while SaveItems
 * rewrites all stored items from the list. Subclasses decide the duplicate check and item-level
 * deletion.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    public abstract class IgnoredItemList
    {
        protected readonly IgnoredItemListAdapter IgnoredItemListAdapter;
        public abstract bool ThereIsIgnoredItemInIgnoredItemList(IgnoredItem ignoredItem);
        public abstract void Delete(IgnoredItem ignoredItem);

        private readonly ObservableCollection<IgnoredItem> _ignoredItems = new ObservableCollection<IgnoredItem>();
        protected IgnoredItemList(IgnoredItemListAdapter ignoredItemListAdapter)
        {
            IgnoredItemListAdapter = ignoredItemListAdapter;
        }

      
        public void LoadIgnoredItems()
        {
            IgnoredItems.Clear();
            var ignoredTerms = IgnoredItemListAdapter.GetIgnoredItems();
            foreach (var ignoredTerm in ignoredTerms)
                IgnoredItems.Add(ignoredTerm);
        }
        
        public void Add(IgnoredItem ignoredItem)
        {
            // Duplicates, as judged by the subclass, are dropped silently: neither the list nor
            // storage changes.
            if (!ThereIsIgnoredItemInIgnoredItemList(ignoredItem))
            {
                IgnoredItems.Add(ignoredItem);
                IgnoredItemListAdapter.SaveIgnoredItem(ignoredItem);
            }
        }

        public void SaveItems()
        {
            IgnoredItemListAdapter.SaveIgnoredItems(IgnoredItems.ToList());
        }

        public ObservableCollection<IgnoredItem> IgnoredItems
        {
            get { return _ignoredItems; }
        }

        /// <summary>
        /// Scans from the end and removes only the last item whose GroupWordsIQ matches. The same
        /// index is passed to storage, which relies on the stored order matching the list order, as
        /// it does right after LoadIgnoredItems.
        /// </summary>
        public virtual void Delete(GroupWordsIQ groupWordsIQ)
        {
            for (int i = IgnoredItems.Count - 1; i >= 0; i--)
            {
                var ignoredItem = IgnoredItems[i];
                if (groupWordsIQ == ignoredItem.GroupWordsIQ)
                {
                    IgnoredItems.RemoveAt(i);
                    IgnoredItemListAdapter.DeleteIgnoredItem(i);
                    return;
                }
            }
        }

        public void DeleteAll()
        {
            IgnoredItems.Clear();
            IgnoredItemListAdapter.DeleteExistingItems(); 
        }


        /// <summary>
        /// Also scans from the end, so it returns the item Delete would remove, or null when none
        /// matches.
        /// </summary>
        public IgnoredItem GetIgnoredItem(GroupWordsIQ groupWordsIQ)
        {
            for (int i = IgnoredItems.Count - 1; i >= 0; i--)
            {
                var ignoredItem = IgnoredItems[i];
                
                if (groupWordsIQ == ignoredItem.GroupWordsIQ)
                  return ignoredItem;
            }
            return null;
        
        }
    }
}
