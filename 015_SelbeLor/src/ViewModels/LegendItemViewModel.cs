/*
 * One legend entry with a label, a check state and a color string; each change raises a property
 * notification for binding. Setting IsChecked also tells OnCheckBoxClickedEvent subscribers,
 * passing the label, and GetColorBrush turns the color string into a brush on each read.
 */
using Prism.Mvvm;
using System;
using System.Windows.Media;

namespace SelbeLor.ViewModels
{
    public class LegendItemViewModel : BindableBase
    {
        private string _label;
        private bool _isChecked;
        private string _color;
        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign it as well as
        /// add handlers to it.
        /// </summary>
        public EventHandler<string> OnCheckBoxClickedEvent;

        public LegendItemViewModel()
        {
        }
        private void _onCheckBoxClicked()
        {
            OnCheckBoxClickedEvent.Invoke(this, Label);
        }
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
                // Raised on every set, even when the value is unchanged and when the set comes
                // from code rather than a click; nothing happens if no handler is attached.
                OnCheckBoxClickedEvent?.Invoke(this, Label);
            }
        }

        public string Color
        {
            get { return _color; }
            set
            {
                _color = value;
                RaisePropertyChanged("Color");
            }
        }

        public SolidColorBrush GetColorBrush
        {
            get
            {
                // Color must hold a string ColorConverter can parse, such as "#FF0000" or a color
                // name; a new brush is built on every read.
                Color color = (Color)ColorConverter.ConvertFromString(Color);
                return new SolidColorBrush(color);
            }
        }
    }
}
