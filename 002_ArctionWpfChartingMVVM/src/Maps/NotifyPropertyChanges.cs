/*
 * Implements INotifyPropertyChanged with a helper that raises PropertyChanged for a named
 * property; the event starts with an empty handler, so raising it with no subscribers does not
 * fail.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    public class NotifyPropertyChanges : System.ComponentModel.INotifyPropertyChanged
    {
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };
    }
}
