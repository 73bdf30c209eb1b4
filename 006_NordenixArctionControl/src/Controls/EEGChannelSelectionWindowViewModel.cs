/*
 * Backs the channel selection dialog. It wraps an ItemSelectorControlViewModel that holds the
 * checkable channel list, and exposes OK and Cancel commands that set IsConfirmed and then raise
 * RequestClose so the window can close. Callers fill the list with SetItems, can preselect
 * channels with SelectItems, and read the result with GetSelectedItems once the dialog has closed.
 */
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.ViewModels.Controls;
using Prism.Commands;
using Zalbezo.Common.ViewModels.Base;
using System;
using System.Collections.Generic;

namespace Nordenix.Arction.Control.Controls
{
    public class EEGChannelSelectionWindowViewModel : BaseViewModel
    {
        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public event EventHandler RequestClose;
        public ItemSelectorControlViewModel ItemSelectorControlViewModel { get; }

        public bool IsConfirmed { get; private set; }

        public EEGChannelSelectionWindowViewModel()
        {
            ItemSelectorControlViewModel = new();
            ItemSelectorControlViewModel.SelectionChanged += _selectionChangedEventHandler;
            ItemSelectorControlViewModel.AllCleared += _allClearedEventHandler;
            ItemSelectorControlViewModel.AllSelected += _allSelectedEventHandler;
            OkCommand = new DelegateCommand(_onOkCommandHandler);
            CancelCommand = new DelegateCommand(_onCancelCommandHandler);
        }

        private void _onOkCommandHandler()
        {
            // IsConfirmed is set before RequestClose is raised. A caller that checks it after the
            // window closes therefore sees which button closed the dialog. Cancel follows the same
            // order with false.
            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void _onCancelCommandHandler()
        {
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void _selectionChangedEventHandler(object? sender, ChannelItem e)
        {
        }

        private void _allClearedEventHandler(object? sender, EventArgs e)
        {
        }

        private void _allSelectedEventHandler(object? sender, EventArgs e)
        {
        }

        public void SelectItems(List<string> items)
        {
            ItemSelectorControlViewModel?.SelectItems(items);
        }

        public List<string> GetSelectedItems()
        {
            // Falls back to a new empty list, so callers always get a list, never null.
            return ItemSelectorControlViewModel?.GetSelectedItems() ?? new List<string>();
        }

        public void SetItems(List<string> list)
        {
            if (ItemSelectorControlViewModel == null)
            {
                return;
            }

            ItemSelectorControlViewModel.SetItems(list);
            // The shortcut groups are built from the same names that were just loaded. This runs
            // after SetItems, whose dispatcher call completes the list rebuild before it returns.
            ItemSelectorControlViewModel.SetShortcuts(ShortcutItemHelper.GetEEGChannelShortcutItems(list));
        }
    }
}
