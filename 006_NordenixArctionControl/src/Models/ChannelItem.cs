/*
 * A selectable channel name that reports selection changes in two ways. It first raises
 * PropertyChanged for bindings and then raises IsSelectedChanged carrying the item itself.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Nordenix.Arction.Control.Models
{
    public class ChannelItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public ChannelItem()
        {

        }

        public ChannelItem(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                // Both notifications fire on every assignment, even when the value does not
                // change.
                OnPropertyChanged(nameof(IsSelected));
                this.OnIsSelectedChanged();
            }
        }
        public event EventHandler<ChannelItem> IsSelectedChanged;

        protected virtual void OnIsSelectedChanged()
        {
            // The item is passed as both the sender and the event argument, so handlers get the
            // typed item directly.
            this.IsSelectedChanged?.Invoke(this, this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
