/*
 * Pairs an item selector with a head map and keeps the head map's highlighting in step with the
 * selector. Selector events for a single change, clear-all and select-all are forwarded to the
 * head map. When the head map's chart reports that it has loaded, every item currently selected in
 * the selector is replayed onto it. The public methods pass selection, item and shortcut calls
 * straight through to the selector.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Arction.Control.ViewModels.Controls;
using Zalbezo.Common.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Feedback.ViewModels
{
    public class FeedbackItemSelectorControlViewModel : BaseViewModel
    {
        public HeadMapControlViewModel HeadMapControlViewModel { get; }
        public ItemSelectorControlViewModel ItemSelectorControlViewModel { get; }
        public FeedbackItemSelectorControlViewModel(ItemSelectorType itemSelectorType)
        {
            ItemSelectorControlViewModel = new ItemSelectorControlViewModel();
            // The handlers are attached before the head map is created, so both view models must
            // exist before any selector event reaches these handlers.
            ItemSelectorControlViewModel.SelectionChanged += _selectionChangedEventHandler;
            ItemSelectorControlViewModel.AllCleared += _allClearedEventHandler;
            ItemSelectorControlViewModel.AllSelected += _allSelectedEventHandler;
            HeadMapControlViewModel = new HeadMapControlViewModel(itemSelectorType);
            // The chart-loaded handler copies the selector's current selection onto the head map
            // one item at a time.
            HeadMapControlViewModel.ChartLoadedEvent += (s, e) =>
            {
                var items = ItemSelectorControlViewModel.ItemList;
                if (items == null)
                    return;

                // A null item list means there is nothing to replay yet.
                var selectedItems = items.Where(i => i.IsSelected).ToList();
                foreach (var item in selectedItems.ToList())
                    HeadMapControlViewModel.SetSelectedItem(item.Name, true);
            };
        }

        private void _selectionChangedEventHandler(object sender, ChannelItem e)
        {
            HeadMapControlViewModel.SetSelectedItem(e.Name, e.IsSelected);
        }

        private void _allClearedEventHandler(object sender, System.EventArgs e)
        {
            HeadMapControlViewModel.SetAllItems(false);
        }

        private void _allSelectedEventHandler(object sender, System.EventArgs e)
        {
            HeadMapControlViewModel.SetAllItems(true);
        }

        public void SelectItems(List<string> items)
        {
            if (ItemSelectorControlViewModel == null) return;
            ItemSelectorControlViewModel.SelectItems(items);
        }

        public List<string> GetSelectedItems()
        {
            // Gives an empty list rather than null when there is no selector.
            return ItemSelectorControlViewModel == null ? new List<string>() : ItemSelectorControlViewModel.GetSelectedItems();
        }

        public void SetItems(List<string> list)
        {
            if (ItemSelectorControlViewModel == null) return;
            ItemSelectorControlViewModel.SetItems(list);
        }

        public void SetShortcuts(List<ShortcutItem> shortcutItems)
        {
            if (ItemSelectorControlViewModel == null) return;
            ItemSelectorControlViewModel.SetShortcuts(shortcutItems);
        }
    }
}
