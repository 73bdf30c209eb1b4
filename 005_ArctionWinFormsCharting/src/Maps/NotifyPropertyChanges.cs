/*
 * Raises PropertyChanged with the given property name, which defaults to an empty string. The
 * event starts with an empty handler attached, so raising it with no outside subscribers calls
 * only that handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    /// NotifyPropertyChanges.
    /// </summary>
    public class NotifyPropertyChanges : INotifyPropertyChanged
    {
        /// <summary>
        /// NotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// NotifyPropertyChanged.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public void NotifyPropertyChanged(String propertyName = "")
        {
            if(PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
