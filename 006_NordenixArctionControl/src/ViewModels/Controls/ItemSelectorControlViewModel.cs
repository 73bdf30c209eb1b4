/*
 * Holds a checkable list of channel names, plus shortcut buttons that select predefined groups of
 * names, and reports selection changes to subscribers. SetItems rebuilds the list and hooks each
 * item's IsSelectedChanged event, so a single toggle is forwarded as SelectionChanged. The Clear
 * and Select All commands set every item while _isBulkUpdating is raised, which suppresses the
 * per-item events; each command then raises one AllCleared or AllSelected event instead.
 * SelectItems only adds to the current selection, and GetSelectedItems reads the selection back in
 * list order.
 */
using Nordenix.Arction.Control.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Zalbezo.Common.ViewModels.Base;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Nordenix.Arction.Control.ViewModels.Controls
{
    /// <summary>
    /// Viewmodel for the ItemSelectorControl.
    /// </summary>
    public class ItemSelectorControlViewModel : BaseViewModel
    {
        #region Data Members

        /// <summary>
        /// True only while _clearSelection or _selectAll is looping over the items.
        /// _channelItem_IsSelectedChanged checks it and drops per-item notifications while it is
        /// set.
        /// </summary>
        private bool _isBulkUpdating;
        private bool _showLRButtons;
        #endregion
        #region Events

        public event EventHandler<ChannelItem> SelectionChanged;
        public event EventHandler AllCleared;
        public event EventHandler AllSelected;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the items list to populate the CheckListBox.
        /// </summary>
        public ObservableCollection<ChannelItem> ItemList {get; private set;}
        public ObservableCollection<ShortcutItem> Shortcuts { get; private set; }
        public bool ShowLRButtons 
        {
            get => _showLRButtons;
            set
            {
                _showLRButtons = value;
                OnPropertyChanged(nameof(ShowLRButtons));
            }
        }
        /// <summary>
        /// Gets the command to reset all selections with the ClearButton.
        /// </summary>
        public ICommand ClearCommand { get; }

        /// <summary>
        /// Gets the command to select all items by the SelectAllButton.
        /// </summary>
        public ICommand SelectAllCommand { get; }

        #endregion
        #region Constructor

        public ItemSelectorControlViewModel()
        {
            ItemList = new ObservableCollection<ChannelItem>();
            Shortcuts = new ObservableCollection<ShortcutItem>();
            ClearCommand = new DelegateCommand(_clearSelection);
            SelectAllCommand = new DelegateCommand(_selectAll);
        }

        #endregion
        #region Methods

        public void SetItems(List<string> channels)
        {
            // The list is rebuilt inside the application dispatcher's synchronous Invoke. The
            // bound ObservableCollection is therefore changed on the UI thread even when SetItems
            // is called from another thread, and the call returns only after the rebuild is done.
            // Duplicate names become separate items.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (string c in channels)
                {
                    var chi = new ChannelItem(c);
                    chi.IsSelectedChanged += _channelItem_IsSelectedChanged;
                    ItemList.Add(chi);
                }

                OnPropertyChanged(nameof(ItemList));
            }));            
        }

        private void _channelItem_IsSelectedChanged(object sender, ChannelItem e)
        {
            if (_isBulkUpdating)
            {
                return;
            }
            SelectionChanged?.Invoke(this, e);
        }

        public void SetShortcuts(List<ShortcutItem> shortcutItems)
        {
            Shortcuts.Clear();
            foreach (ShortcutItem item in shortcutItems)
            {
                // Each shortcut gets three actions that select its all, left or right name lists.
                // A foreach loop gives each pass its own item variable, so each lambda captures
                // the names of its own shortcut.
                item.SetShortcutActions(() => SelectItems(item.AllItems),
                    () => SelectItems(item.LeftItems),
                    () => SelectItems(item.RightItems));
                Shortcuts.Add(item);
            }
        }

        private void _clearSelection()
        {
            // The flag stays raised for the whole pass, so none of the individual item changes
            // reach SelectionChanged. The list is copied with ToList before it is iterated.
            _isBulkUpdating = true;
            ItemList.ToList().ForEach((c) => { c.IsSelected = false; });
            _isBulkUpdating = false;
            AllCleared?.Invoke(this, EventArgs.Empty);
        }

        private void _selectAll()
        {
            _isBulkUpdating = true;
            ItemList.ToList().ForEach((c) => { c.IsSelected = true; });
            _isBulkUpdating = false;
            AllSelected?.Invoke(this, EventArgs.Empty);
        }

        public void SelectItems(List<string> names)
        {
            foreach (var item in ItemList)
            {
                // The |= keeps items that are already selected, so this method never deselects
                // anything. For example, with A selected and names {B}, both A and B end up
                // selected. Names must match exactly. This path runs without the bulk flag, so
                // item changes made here go through SelectionChanged as usual.
                item.IsSelected |= names.Contains(item.Name);
            }
        }

        public List<string> GetSelectedItems()
        {
            // Names come back in ItemList order, not in the order they were selected.
            return ItemList.Where(i => i.IsSelected).Select(i => i.Name).ToList();
        }

        #endregion
    }
}
