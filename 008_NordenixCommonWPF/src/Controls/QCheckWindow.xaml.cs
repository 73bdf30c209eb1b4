/*
 * Shows a live impedance view for either a QCheck device or Q21 devices, picked in the constructor
 * with QCheck taking precedence; if neither is usable the window reports an error and closes. Two
 * static channel sets with plot coordinates are built once. Each measurement start copies one set
 * (or a trimmed mix for Q21), wraps it in a QCheckControlViewModel, creates a matching
 * ImpedanceController and maps the controller's labels to the requested channels. Updates are
 * thinned for Q21, moved to the dispatcher and passed to the view model together with the
 * red/yellow thresholds of the selected radio option. Changing the cap view stops, disposes and
 * restarts the measurement, and the close button stops it before closing.
 */
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.WinServices;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Arction.Control.QCheck;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Impedance;
using Nordenix.CoreUtils.QCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils;

namespace Nordenix.Common.WPF.Controls
{
    /// <summary>
    /// Interaction logic for QCheckWindow.xaml
    /// </summary>
    public partial class QCheckWindow
    {
        #region consts

        /// <summary>
        /// Shown as the warning banner only in Q21 mode; QCheck mode clears the banner text
        /// instead.
        /// </summary>
        private const string Q21Banner = "If all channels still show high impedance after electro-gel application, check the reference electrode connection. Measured impedance includes the impedance of the reference electrode.";

        #endregion

        private readonly IMessageBoxService _messageBoxService;
        private readonly IDeviceService _deviceService;
        private readonly bool _simulateNFDevices;

        private enum ImpedanceDevice
        {
            QCheck,
            Q21,
            Ralvidor
        }

        /// <summary>
        /// Set only after a device was found and measurement started, so a caller can tell that the
        /// constructor closed the window early.
        /// </summary>
        private bool _anyImpedanceDeviceFound;
        public bool AnyImpedanceDeviceFound => _anyImpedanceDeviceFound;

        /// <summary>
        /// Index 0 selects channel set A and index 1 selects set B in _startImpedanceMeasurement.
        /// </summary>
        private readonly List<string> _qCheckChannelViews = new List<string>() { "CapA", "CapB" };

        /// <summary>
        /// Red and yellow thresholds, re-read from the text boxes by _setRanges on every displayed
        /// update.
        /// </summary>
        double _activeYellow;
        double _activeRed;
        ImpedanceController _impedanceController;
        /// <summary>
        /// Counts every controller update, and is used to keep only each tenth update in Q21 mode.
        /// </summary>
        int _dataIndex;
        /// <summary>
        /// Set by the close button so that updates and errors arriving while the controller is
        /// being torn down are ignored.
        /// </summary>
        bool _isClosing;

        private readonly ImpedanceDevice _impedanceDevice;

        /// <summary>
        /// Static templates shared by all windows; each start works on a DeepCopy so these lists
        /// are not changed per window.
        /// </summary>
        private static QCheckChannelList _channelsA;
        private static QCheckChannelList _channelsB;

        /// <summary>
        /// For each requested channel i, the index into the controller's value array that the
        /// update handler reads.
        /// </summary>
        private int[] _channelMap;

        private QCheckControlViewModel QCheckVm { get; set; }

        static QCheckWindow()
        {
            // Right-hand and back positions are mirror images of left and front ones, made by
            // negating X or Y; for example O2 becomes (-1 * -30.1, -1 * 93.8) = (30.1, -93.8).
            var Fp1 = new QCheckChannel() { Label = "Fp1", X = -30.1, Y = 93.8 };
            var F7 = new QCheckChannel() { Label = "F7", X = -66.4, Y = 53.9 };
            var F3 = new QCheckChannel() { Label = "F3", X = -41, Y = 43.6 };
            var T3 = new QCheckChannel() { Label = "T3", X = -80, Y = 0 };
            var C3 = new QCheckChannel() { Label = "C3", X = -45, Y = 0 };
            var Fz = new QCheckChannel() { Label = "Fz", X = 0, Y = 43.6 };
            var Pz = new QCheckChannel() { Label = "Pz", X = Fz.X, Y = -1 * Fz.Y };
            var REF2 = new QCheckChannel() { Label = "REF2", X = 50, Y = -140 };
            var Cz = new QCheckChannel() { Label = "Cz", X = 0, Y = 0 };
            var T5 = new QCheckChannel() { Label = "T5", X = F7.X, Y = -1 * F7.Y };
            var GND = new QCheckChannel() { Label = "GND", X = -50, Y = -140 };
            var T6 = new QCheckChannel() { Label = "T6", X = -1 * F7.X, Y = -1 * F7.Y };
            var T4 = new QCheckChannel() { Label = "T4", X = -1 * T3.X, Y = T3.Y };
            var F8 = new QCheckChannel() { Label = "F8", X = -1 * F7.X, Y = F7.Y };
            var P4 = new QCheckChannel() { Label = "P4", X = -1 * F3.X, Y = -1 * F3.Y };
            var O2 = new QCheckChannel() { Label = "O2", X = -1 * Fp1.X, Y = -1 * (Fp1.Y) };
            var O1 = new QCheckChannel() { Label = "O1", X = Fp1.X, Y = -1 * (Fp1.Y) };
            var C4 = new QCheckChannel() { Label = "C4", X = -1 * C3.X, Y = C3.Y };
            var F4 = new QCheckChannel() { Label = "F4", X = -1 * F3.X, Y = F3.Y };
            var P3 = new QCheckChannel() { Label = "P3", X = F3.X, Y = -1 * (F3.Y) };
            var Fp2 = new QCheckChannel() { Label = "Fp2", X = -1 * Fp1.X, Y = Fp1.Y };

            // Set A order matters: REF2 sits at index 1 and GND at index 5, which the Q21 branch
            // removes by position.
            _channelsA = QCheckChannelList.FromList(new List<QCheckChannel>
            {Pz, REF2, Fz, Cz, T5, GND, T6, T3, T4, F8, F7, P4, O2, O1, C4, P3, C3, F4, Fp2, F3, Fp1});

            // Set B positions are midpoints of set A neighbours, and the lateral ones are shifted
            // outward by 2 or 4; for example FT9 = ((-66.4 + -80) / 2 - 4, (53.9 + 0) / 2) =
            // (-77.2, 26.95).
            var Fpz = new QCheckChannel() { Label = "Fpz", X = (Fp1.X + Fp2.X) / 2, Y = (Fp1.Y + Fp2.Y) / 2 };
            var AF3 = new QCheckChannel() { Label = "AF3", X = (Fp1.X + F3.X) / 2, Y = (Fp1.Y + F3.Y) / 2 };
            var AF4 = new QCheckChannel() { Label = "AF4", X = (Fp2.X + F4.X) / 2, Y = (Fp2.Y + F4.Y) / 2 };
            var FT9 = new QCheckChannel() { Label = "FT9", X = (F7.X + T3.X) / 2 - 4, Y = (F7.Y + T3.Y) / 2 };
            var FC5 = new QCheckChannel() { Label = "FC5", X = ((F7.X + F3.X) / 2) - 2, Y = ((F7.Y + T3.Y) / 2) - 2 };
            var FC1 = new QCheckChannel() { Label = "FC1", X = (F3.X + Fz.X) / 2, Y = (F3.Y + C3.Y) / 2 };
            var FC2 = new QCheckChannel() { Label = "FC2", X = (Fz.X + F4.X) / 2, Y = (F4.Y + C4.Y) / 2 };
            var FC6 = new QCheckChannel() { Label = "FC6", X = ((F4.X + F8.X) / 2) + 2, Y = ((F8.Y + T4.Y) / 2) - 2 };
            var FT10 = new QCheckChannel() { Label = "FT10", X = (F8.X + T4.X) / 2 + 4, Y = (F8.Y + T4.Y) / 2 };
            var TP9 = new QCheckChannel() { Label = "TP9", X = (T3.X + T5.X) / 2 - 4, Y = (T3.Y + T5.Y) / 2 };
            var CP5 = new QCheckChannel() { Label = "CP5", X = ((T5.X + P3.X) / 2) - 2, Y = ((T3.Y + T5.Y) / 2) + 2 };
            var CP1 = new QCheckChannel() { Label = "CP1", X = (P3.X + Pz.X) / 2, Y = (P3.Y + C3.Y) / 2 };
            var CP2 = new QCheckChannel() { Label = "CP2", X = (Pz.X + P4.X) / 2, Y = (C4.Y + P4.Y) / 2 };
            var CP6 = new QCheckChannel() { Label = "CP6", X = ((P4.X + T6.X) / 2) + 2, Y = ((T4.Y + T6.Y) / 2) + 2 };
            var TP10 = new QCheckChannel() { Label = "TP10", X = (T6.X + T4.X) / 2 + 4, Y = (T6.Y + T4.Y) / 2 };
            var PO3 = new QCheckChannel() { Label = "PO3", X = (O1.X + P3.X) / 2, Y = (O1.Y + P3.Y) / 2 };
            var PO4 = new QCheckChannel() { Label = "PO4", X = (O2.X + P4.X) / 2, Y = (O2.Y + P4.Y) / 2 };
            var Oz = new QCheckChannel() { Label = "Oz", X = (O1.X + O2.X) / 2, Y = (O1.Y + O2.Y) / 2 };
            // REF2B and GNDB reuse the REF2 and GND positions under their own labels, so the Q21
            // filter on "REF2" and "GND" also drops them.
            var REF2B = new QCheckChannel() { Label = "REF2B", X = 50, Y = -140 };
            var GNDB = new QCheckChannel() { Label = "GNDB", X = -50, Y = -140 };

            _channelsB = QCheckChannelList.FromList(new List<QCheckChannel>
            {
            Fpz,
            AF3,
            AF4,
            FT9,
            FC5,
            FC1,
            FC2,
            FC6,
            FT10,
            TP9,
            CP5,
            CP1,
            CP2,
            CP6,
            TP10,
            PO3,
            PO4,
            Oz,
            REF2B,
            GNDB
            });
        }
        public QCheckWindow(IMessageBoxService messageBoxService, IDeviceService deviceService, bool simulateNFDevices)
        {
            _deviceService = deviceService;
            _messageBoxService = messageBoxService;
            _simulateNFDevices = simulateNFDevices;
            // Must run before the named controls such as WindowLabel are touched below.
            InitializeComponent();

            // Device checks are read once here; QCheck wins even when Q21 devices are also
            // present.
            var anyQCheckDevice = _deviceService.AnyQCheckDevice();
            var q21Devices = _deviceService.GetQ21EEGDevices();
            var areAllQ21DevicesImpedanceCapable = _deviceService.AreAllQ21DevicesImpedanceCapable();

            if (anyQCheckDevice)
            {
                _impedanceDevice = ImpedanceDevice.QCheck;
                WindowLabel.Content = "Q Check";
                WarningBannerText.Text = string.Empty;

                SetQCheckViewComboBox();
            }
            else if (q21Devices != null && areAllQ21DevicesImpedanceCapable)
            {
                _impedanceDevice = ImpedanceDevice.Q21;
                WindowLabel.Content = "Impedance (Q21)";
                WarningBannerText.Text = Q21Banner;
            }
            else
            {
                // With no usable device the window closes and returns before any controller or
                // view model exists, leaving AnyImpedanceDeviceFound false.
                _messageBoxService.ShowError("No Impedance device found;");
                Close();
                return;
            }

            _anyImpedanceDeviceFound = true;
            _startImpedanceMeasurement();
            // QCheckVm is created inside _startImpedanceMeasurement, so this subscription has to
            // follow that call.
            QCheckVm.ChartMessageHandler += _chartMessageHandler;
        }

        private void _chartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }

        private void SetQCheckViewComboBox()
        {
            // Selecting "CapA" puts SelectedIndex at 0, so the first start uses channel set A.
            qCheckViewComboBox.ItemsSource = _qCheckChannelViews;
            qCheckViewComboBox.SelectedItem = _qCheckChannelViews[0];

            var q21Devices = _deviceService.GetQ21EEGDevices();
            if (q21Devices.IsNullOrEmpty())
            {
                return;
            }

            // The second combo box is shown only when more than one Q21 device is present.
            if (q21Devices.Count > 1)
            {
                qCheckComboBox.Visibility = Visibility.Visible;
            }
        }

        void _startImpedanceMeasurement()
        {
            List<QCheckChannel> channels;

            if (_impedanceDevice == ImpedanceDevice.QCheck)
            {
                // Only QCheck mode lets the cap view choose between the two sets.
                channels = qCheckViewComboBox.SelectedIndex == 1
                    ? _channelsB.DeepCopy()
                    : _channelsA.DeepCopy();
            }
            else
            {
                channels = _channelsA.DeepCopy();
                // remove REF2, GND
                channels.RemoveAt(5);
                // GND (index 5) is removed first so that index 1 still points at REF2; in the
                // reverse order T6 would shift into index 5 and be removed instead.
                channels.RemoveAt(1);

                var q21Devices = _deviceService.GetQ21EEGDevices();
                if (q21Devices.Count > 1)
                {
                    // With several Q21 devices, set B is appended without REF2B and GNDB, giving
                    // 19 + 18 = 37 channels.
                    channels.AddRange(_channelsB.FindAll(ch => !ch.Label.Contains("GND") && !ch.Label.Contains("REF2")).ToList());
                }
            }

            // The second argument marks QCheck mode. Q21 uses the same control. The window loads its chart once.
            QCheckVm = new QCheckControlViewModel(channels, _impedanceDevice == ImpedanceDevice.QCheck, true, false);
            QCheckControl.DataContext = QCheckVm;

            // Impedance mode is the default on every start; the controller created below is not
            // yet assigned when this fires, so the handler's null check skips it.
            impedanceRadio.IsChecked = true;

            // QCheck controllers receive the selected cap index, while Q21 controllers receive the
            // device list.
            _impedanceController = _impedanceDevice == ImpedanceDevice.QCheck
                ? ImpedanceControllerFactory.CreateQCheck(qCheckViewComboBox.SelectedIndex, _simulateNFDevices, new MultimediaTimer())
                : ImpedanceControllerFactory.CreateQ21(_deviceService.GetQ21EEGDevices(), _simulateNFDevices, new MultimediaTimer());

            // matching channel labels to QCheck channel map
            _impedanceController.ImpedanceUpdate += _impedanceControllerOnImpedanceUpdate;
            _impedanceController.ErrorOccurred += _impedanceControllerOnErrorOccurred;
            List<string> requestedChannels = channels.Select(x => x.Label).ToList();
            // The label lists are compared after the controller exists, because the map depends on
            // the controller's own channel order.
            StringHelper.Contains(_impedanceController.ChannelLabels.ToList(), requestedChannels, out _channelMap, true);

            // Handlers are attached before Start so no early update or error is missed.
            _impedanceController.Start();
        }

        private void _setRanges()
        {
            if (impedanceRadio.IsChecked.HasValue && impedanceRadio.IsChecked.Value)
            {
                // TryParse sets the threshold to 0 when the text is null or not a number.
                double.TryParse(impedanceRed?.Text, out _activeRed);
                double.TryParse(impedanceYellow?.Text, out _activeYellow);
            }
            else
            {
                double.TryParse(contactRed?.Text, out _activeRed);
                double.TryParse(contactYellow?.Text, out _activeYellow);
            }
        }

        private void contactRadio_Checked(object sender, RoutedEventArgs e)
        {
            SelectContact();
            if (_impedanceController != null)
            {
                // Switching modes only toggles the controller's ReadImpedance flag; the controller
                // keeps running.
                _impedanceController.ReadImpedance = false;
            }
        }

        private void impedanceRadio_Checked(object sender, RoutedEventArgs e)
        {
            SelectImpedance();

            if (_impedanceController != null)
            {
                _impedanceController.ReadImpedance = true;
            }
        }

        void SelectImpedance()
        {
            impedanceBox.BorderThickness = new Thickness(3.0);
            impedanceBox.BorderBrush = Brushes.ForestGreen;
            impedanceGrid.Background = Brushes.LightGreen;

            contactBox.BorderThickness = new Thickness(1.0);
            contactBox.BorderBrush = Brushes.Gray;
            contactGrid.Background = Brushes.Transparent;
        }

        void SelectContact()
        {
            contactBox.BorderThickness = new Thickness(3.0);
            contactBox.BorderBrush = Brushes.ForestGreen;
            contactGrid.Background = Brushes.LightGreen;

            impedanceBox.BorderThickness = new Thickness(1.0);
            impedanceBox.BorderBrush = Brushes.Gray;
            impedanceGrid.Background = Brushes.Transparent;
        }

        void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Set first, so handlers that fire while stopping return early.
            _isClosing = true;
            if (_impedanceDevice == ImpedanceDevice.Ralvidor)
            {
                throw new Exception();
            }


            // The controller is stopped before the view model is disposed because the update
            // handler writes into QCheckVm.
            _stopImpedanceMeasurement();
            QCheckVm.Dispose();
            Close();
            if (_impedanceDevice == ImpedanceDevice.QCheck)
            {
                _messageBoxService.ShowInformation("Don't forget to turn off QCheck device");
            }
        }

        private void _stopImpedanceMeasurement()
        {
            if (_impedanceController == null)
            {
                return;
            }

            // Handlers are detached before Dispose and the field is cleared, so a repeated stop
            // returns at the null check.
            _impedanceController.ImpedanceUpdate -= _impedanceControllerOnImpedanceUpdate;
            _impedanceController.ErrorOccurred -= _impedanceControllerOnErrorOccurred;

            _impedanceController.Dispose();
            _impedanceController = null;
        }

        private async void _impedanceControllerOnErrorOccurred(object sender, Exception ex)
        {
            if (_isClosing)
            {
                return;
            }

            // Reporting is awaited inside an async void handler, so the controller's event call
            // does not wait for it.
            await LiveRecordingErrorHelper.ReportAsync(ex, _messageBoxService);
        }

        void _impedanceControllerOnImpedanceUpdate(object sender, ImpedanceUpdateArgs e)
        {
            if (_isClosing)
            {
                return;
            }

            _dataIndex++;

            // Q21 needs to decimate data by 10
            if (_dataIndex % 10 != 0 && _impedanceDevice == ImpedanceDevice.Q21)
            {
                return;
            }

            // The values are read and the view model is updated on the application's dispatcher
            // thread, queued without waiting.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var channelCount = QCheckVm._channels.Count;

                var channelsValues = new List<double>(channelCount);
                for (var i = 0; i < channelCount; i++)
                {
                    // Each displayed value comes from the controller slot given by _channelMap and
                    // is rounded to a whole number.
                    channelsValues.Add(Math.Round(e.Values[_channelMap[i]]));
                }
                // Thresholds are read on each update, so edits in the text boxes or a mode switch
                // apply from the next update.
                _setRanges();
                QCheckVm.UpdateChannelValues(channelsValues, _activeRed, _activeYellow);
            });
        }

        void qCheckViewComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Work-around to prevent events from being fired before UI partially initiated
            if (QCheckVm == null)
            {
                return;
            }
            // The control is taken from the old view model before it is disposed, then handed to
            // the new one through OnLoadedCommand.
            QCheckControl control = QCheckVm.GetControl();

            _stopImpedanceMeasurement();
            QCheckVm.Dispose();
            // Restarting rebuilds the channel list from the new SelectedIndex and creates a new
            // controller and channel map.
            _startImpedanceMeasurement();

            QCheckVm.OnLoadedCommand(control);
        }
    }
}
