/*
 * Window wrapping deviceSelectionControl: each public method passes straight through to that
 * control, and the window closes itself when the control raises OkClickedEvent.
 */
using System.Windows;
using System.Windows.Controls;
using Nordenix.CoreUtils.Devices;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Lsl;

namespace Nordenix.Common.WPF.Controls.DeviceSelection
{
    public partial class DeviceSelectionWindow : Window
    {
        public DeviceSelectionWindow()
        {
            InitializeComponent();

            // Sender and args are ignored, so any raise of OkClickedEvent closes the window.
            deviceSelectionControl.OkClickedEvent += (s, e) => this.Close();
            
        }

        public void HideRefreshButtons()
        {
            deviceSelectionControl.HideRefreshButtons();
        }

        public void RefreshLSLSourceDeviceList(List<LSLStreamInfo> streamDevices)
        {
            deviceSelectionControl.RefreshLSLSourceDeviceList(streamDevices);
        }
        public void RefreshNordenixDeviceList()
        {
            deviceSelectionControl.RefreshNordenixDeviceList();
        }

        public void SetSelectedDeviceButton(EEGDeviceSelectionType deviceSelectionType)
        {
            deviceSelectionControl.SetSelectedDeviceButton(deviceSelectionType);
        }
        public void ShowRefreshButtons()
        {
            deviceSelectionControl.ShowRefreshButtons();
        }
        /// <summary>
        /// Lets the user drag the window by its title area; DragMove works only while the left
        /// mouse button is down, which this event ensures.
        /// </summary>
        private void Title_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
