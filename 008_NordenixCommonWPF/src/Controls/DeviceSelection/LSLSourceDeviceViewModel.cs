/*
 * Row state for one LSL source device in device selection, where a device can be marked for
 * plotting only while it stays checked.
 */
using Prism.Mvvm;

namespace Nordenix.Common.WPF.Controls.DeviceSelection
{
    public class LSLSourceDeviceViewModel : BindableBase
    {
        private string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            // Each setter here raises PropertyChanged even when the value is unchanged.
            set { _deviceName = value; RaisePropertyChanged(nameof(DeviceName)); }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set 
            { 
                _isChecked = value; 
                RaisePropertyChanged(nameof(IsChecked));
                // Unchecking also clears SelectedToPlot, so a device is never left plotted while
                // unchecked; checking leaves SelectedToPlot as it was.
                if (!value)
                {
                    SelectedToPlot = false;
                }
            }
        }

        private bool _selectedToPlot = false;
        public bool SelectedToPlot
        {
            get { return _selectedToPlot; }
            set { _selectedToPlot = value; RaisePropertyChanged(nameof(SelectedToPlot)); }
        }
    }
}
