/*
 * Shows one head map for a single frequency, taken from the file head map view manager. If the
 * current montage cannot show head maps, the constructor only initializes the window and sets a
 * message label, and HeadMap stays null. Otherwise it builds the view model from the z-score
 * settings, applies the selected chart style and sends chart messages to the user-action log. It
 * then starts the calculation on a thread-pool task. That task clamps the frequency, fetches data
 * from GetHeadMap1Hz and feeds it in with color limits and a frequency title.
 */
using MelroTor.WPF.Models.ViewManagers.HeadMaps;
using System;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Arction.Control.HeadMap;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Zalbezo.CoreUtils.Helpers;
using Prism.Ioc;
using System.Windows.Controls;
using Nordenix.CoreUtils.PowerProcessing;

namespace MelroTor.WPF.Controls;

/// <summary>
/// Interaction logic for HeadMapWindow.xaml
/// </summary>
public partial class HeadMapWindow : Window
{
    private readonly HeadMapsFileViewManager _viewManager;

    public HeadMapViewModel HeadMap { get; set; }

    public bool IsAvailableHeadMap { get; set; }

    public HeadMapWindow(ICommonSettingsService settingsService, double frequency)
    {
        _viewManager = (HeadMapsFileViewManager)NFServices.GenerateViewManager(typeof(HeadMapsFileViewManager));
        IsAvailableHeadMap = MontageHelper.IsAvailableHeadMap(_viewManager.MontageOptions.OutputSetting.OutputView,
            _viewManager.MontageOptions.MontageType);

        if (!IsAvailableHeadMap)
        {
            InitializeComponent();
            var montageDescription = _viewManager.MontageOptions.MontageType.GetDescription();
            AvailableMessage.Content = "Head maps not available in " + montageDescription;
            return;
        }


        HeadMap = new HeadMapViewModel(_viewManager.MontageOptions.OutputSetting.OutputView,
                settingsService.ZScoreRange,
                settingsService.ZScoreNormalRange,
                settingsService.ZScoreNormalRangeColor, "", "Visible");

        
        var style = _viewManager.GetChartStyle().GetSelectedSchema().ChartProperty;
        HeadMap.UpdateChartStyle(style);
        HeadMap.ChartMessageHandler += _chartMessageHandler;
        _calculate(frequency);
        InitializeComponent();
        HeadMapControl.DataContext = HeadMap;
    }

    private void _chartMessageHandler(object sender, string e)
    {
        NordenixLogHelper.AddUserAction(e);
    }

    private void _calculate(double frequency)
    {
        Task.Run(() =>
        {
            // For example, a request of 200 Hz is drawn and titled as 127.5 Hz, and a request of
            // 0.2 Hz as 0.5 Hz.
            if (frequency > 127.5)
                frequency = 127.5;

            if (frequency < 0.5)
                frequency = 0.5;

            ReDraw(frequency);
        });
    }

    private void ReDraw(double frequency)
    {
        var headMapData = _viewManager.GetHeadMap1Hz(frequency);
        _setHeadMap(frequency, headMapData);
    }

    private void _setHeadMap(double frequency, HeadMapData headMapData)
    {
        // Montage availability is checked again on the background path before HeadMap is touched.
        if (!MontageHelper.IsAvailableHeadMap(_viewManager.MontageOptions.OutputSetting.OutputView,
                _viewManager.MontageOptions.MontageType))
        {
            return;
        }
        HeadMap.SetVisibility("Visible");
        HeadMap.SetIsActive(true);
        // The color scale spans the actual minimum and maximum of the channel values, so each map
        // is scaled to its own data rather than to the z-score range.
        HeadMap.SetColorMinMax(Accord.Math.Matrix.Min(headMapData.ChannelData),
            Accord.Math.Matrix.Max(headMapData.ChannelData));
        var freqString =
            $"{frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)} Hz";
        HeadMap.SetTitle(freqString);
        HeadMap.FeedData(headMapData.GridData);
    }
}
