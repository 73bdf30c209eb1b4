/*
 * Builds a table of band values per channel for the selected head-map type and shows it as a WPF
 * Grid inside the Tabular view control. The view control comes from the OnLoaded command. A
 * head-map type change or a finished power analysis clears the table and checks that the spectrum
 * is computed and that z-scores are available. _updateData then builds one header per head map and
 * one row per channel, and it queues SetUI on the dispatcher. SetUI lays out header cells, channel
 * names, rounded values and background cells. Z-score tables are coloured from a palette built
 * once from the settings, and other tables use alternating grey rows.
 */
namespace MelroTor.WPF.ViewModels.Tabulars
{
    #region Using Directives

    using global::Arction.Wpf.Charting;
    using global::Arction.Wpf.Charting.Views;
    using Prism.Ioc;
    using global::Arction.Wpf.Charting.SeriesXY;

    using Nordenix.Arction.Control.HeadMap;
    using Nordenix.CoreUtils.PowerProcessing;
    using MelroTor.WPF.Interfaces;
    using Nordenix.Common.CascadeProcessing;

    using Zalbezo.Common.DataTypes.Enums;

    using Nordenix.Common.WPF.Interfaces;
    using Nordenix.Common.WPF.Models.Events;
    using Nordenix.Common.WPF.Models.ViewManagers.Base;
    using Nordenix.Common.Scenarios.Interfaces;
    using Nordenix.Common.Scenarios.Helpers;
    using MelroTor.WPF.Models.Events;

    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System;
    using System.Globalization;
    using Nordenix.Arction.Control.Models.HeadMaps;
    using Nordenix.CoreUtils.NFFile;
    using Zalbezo.Common.ViewModels.Base;
    using MelroTor.WPF.Models.ViewManagers.HeadMaps;
    using MelroTor.WPF.ViewModels.HeadMaps;
    using System.Threading.Tasks;
    using System.Linq;
    #endregion

    public class TabularViewModel : ZScoredHeadMapsBaseViewModel<HeadMapsFileViewManager>, IAnalysisContainer
    {
        #region Service Fields

        private readonly ICommonSettingsService _settingsService;

        #endregion

        #region Static Fields

        /// <summary>
        /// Built once in the static constructor; later changes to the z-score settings do not
        /// affect it.
        /// </summary>
        private static readonly ValueRangePalette Palette;
        #endregion
        #region Fields

        /// <summary>
        /// Set only by the OnLoaded command; until then, the methods that clear or fill the table
        /// either stop early or dereference it.
        /// </summary>
        private Views.Tabulars.Tabular _control;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the displaying header of this view model.
        /// </summary>
        public override string Header
        {
            get
            {
                return "Tabulars";
            }
        }
        /// <summary>
        ///     Gets the command for the OnLoaded event.
        /// </summary>
        public ICommand OnLoadedCommandDef { get; }

        /// <summary>
        /// Column titles: "Site" followed by one title per head map.
        /// </summary>
        public List<string> Headers { get; set; }
        /// <summary>
        /// One row per channel, each row holding one value per head map.
        /// </summary>
        public List<ChannelTabularData> TabularData { get; set; }

        /// <summary>
        /// Clears the table on every selection change and refills it only when the spectrum is
        /// computed and, for z-scores, when z-scores are available for the selected parameters.
        /// </summary>
        public override void OnSelectHeadMapType(object obj = null)
        {
            base.OnSelectHeadMapType(obj);
            _control.Tabulars.Children.Clear();

            if (!ViewManager.IsSpectrumComputed)
                return;


            var isAvailable = true;
            if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
            {
                isAvailable = ViewManager.GetZScoreAvailabilityForSelectedParameters(out string _);
            }

            if (!isAvailable)
                return;
            _updateData();
        }
        private void _updateData()
        {
            // The table is refilled on the thread that called this method; SetUI is queued on the
            // dispatcher once the data is built.
            var isZScore = SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore;

            var subject = ViewManager.GetPatientInformation();
            // The last flag is true only when the subject's gender string equals the Male enum
            // name exactly.
            var allHeadMaps = ViewManager.GetHeadMaps(SelectedHeadMapSelection.GetHeadMapType(), isZScore, false, _settingsService.UseGenderAwareZScores, subject.Gender == GenderType.Male.ToString());
            // Rebuilt from scratch each time; for example, five head maps give six headers.
            this.Headers = new List<string> { "Site" };
            allHeadMaps.ForEach(x => Headers.Add(x.Title));
            RaisePropertyChanged(nameof(Headers));
            if (ViewManager != null)
            {
                // Outside the raw view, the "HR" channel is dropped from the rows.
                var channels = ViewManager.GetChannelNames().Values.ToList();
                if (ViewManager.MontageOptions.OutputSetting.OutputView != ChannelViewType.ViewRaw)
                {
                    channels?.RemoveAll(ch => ch == "HR");
                }
                this.TabularData = new List<ChannelTabularData>(allHeadMaps.Count);
                foreach (var channel in channels)
                {
                    // IndexOf returns the first match, so the position used to look up values is
                    // that of the first channel with this name.
                    int channelIndex = channels.IndexOf(channel);
                    TabularData.Add(new ChannelTabularData
                    {
                        ChannelName = channel,
                        Data = allHeadMaps.Select(x => x.ChannelData[channelIndex]).ToList()
                    });

                }
                RaisePropertyChanged(nameof(TabularData));
            }
            // The grid is built on the UI thread; SetUI reads the TabularData and Headers that
            // were just assigned.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                SetUI(isZScore);
            });

        }
        static TabularViewModel()
        {
            // Runs once per application domain, before the first use of the type, so the settings
            // service must already be registered in the container.
            var settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            Palette = HeadMapModel.CreateZScoreValueRangePalette(null, settingService.ZScoreRange, settingService.ZScoreNormalRange, settingService.ZScoreNormalRangeColor);

        }
        #endregion
        #region Constructors and Destructors

        public TabularViewModel()
        {
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            // Source-band head maps are the default selection.
            SelectedHeadMapSelection = CustomHeadMapType.SourceBand;
            OnLoadedCommandDef = new RelayCommand<Views.Tabulars.Tabular>(OnLoadedCommandHandler);
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Subscribe(_onAnalysisReady);
            LogAnalysisWindowOpened();

        }
        /// <summary>
        /// Refreshes the table after a power analysis, but only when the component is available, a
        /// view manager exists, the data is not from a recording and the view control is loaded.
        /// </summary>
        private async void _onAnalysisReady()
        {
            if (!IsComponentAvailable)
                return;

            if (ViewManager == null)
                return;

            if (ViewManager.IsRecordingMode)
                return;

            if (_control?.Tabulars == null)
                return;

            _control.Tabulars.Children.Clear();

            var isAvailable = true;
            if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
            {
                isAvailable = ViewManager.GetZScoreAvailabilityForSelectedParameters(out string _);
            }
            // The availability message is updated before the early return, so an unavailable
            // z-score selection still shows its message.
            UpdateAvailabilityMessage();

            if (!isAvailable)
                return;

            await Task.Factory.StartNew(_updateData);

        }

#endregion

        #region Private Methods and Operators
        private void OnLoadedCommandHandler(Views.Tabulars.Tabular control)
        {
            _control = control;
        }

        /// <summary>
        /// Returns without doing anything until the view control has been loaded.
        /// </summary>
        private void SetUI(bool isZScore)
        {
            if (_control == null) return;

            var tabularData = TabularData;
            var headers = Headers;
            var rows = tabularData.Count;
            var columns = headers.Count;

            var dynamicGrid = new Grid
            {
                Background = new SolidColorBrush(Colors.Transparent),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // Every row and column gets the same star value, so the space is shared evenly among
            // them.
            for (var i = 0; i <= rows; i++)
            {
                var gridRow = new RowDefinition { Height = new GridLength(1.0 / rows, GridUnitType.Star) };
                dynamicGrid.RowDefinitions.Add(gridRow);
            }
            for (var i = 0; i <= columns; i++)
            {
                var gridColumn = new ColumnDefinition { Width = new GridLength(1.0 / columns, GridUnitType.Star) };
                dynamicGrid.ColumnDefinitions.Add(gridColumn);
            }

            // SetUI itself runs on the dispatcher, so these queued header additions, and the cell
            // additions below, run only after it returns. They therefore come after the borders in
            // Children and draw on top of them.
            System.Threading.Tasks.Parallel.For(0, headers.Count, x =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var headerTextBox = new TextBlock { Margin = new Thickness(2.0), Text = headers[x], FontSize = 14, FontWeight = FontWeights.Bold };
                    Grid.SetRow(headerTextBox, 0);
                    Grid.SetColumn(headerTextBox, x);
                    dynamicGrid.Children.Add(headerTextBox);
                });
            });

            System.Threading.Tasks.Parallel.For(0, tabularData.Count, x =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {

                    var channelTextBox = new TextBlock { Margin = new Thickness(2.0), Text = tabularData[x].ChannelName, FontSize = 14, FontWeight = FontWeights.Bold };
                    // Row 0 holds the headers, so channel x goes in row x + 1 and its values start
                    // in column 1.
                    Grid.SetRow(channelTextBox, x + 1);
                    Grid.SetColumn(channelTextBox, 0);
                    dynamicGrid.Children.Add(channelTextBox);
                    for (var i = 0; i < tabularData[x].Data.Count; i++)
                    {
                        var data = tabularData[x].Data[i];
                        // Values are rounded to two decimals and formatted with the invariant
                        // culture, e.g. 1.2345 becomes "1.23".
                        var textbox = new TextBlock { Margin = new Thickness(2.0), Text = Math.Round(data, 2).ToString(CultureInfo.InvariantCulture) };
                        Grid.SetRow(textbox, x + 1);
                        Grid.SetColumn(textbox, i +1);
                        dynamicGrid.Children.Add(textbox);
                    }
                });
            });

            var rectanglesList = new List<Border>();
            for (var i = 0; i < tabularData.Count; i++)
            {
                // One background cell for each head-map value; headers.Count - 1 leaves out the
                // "Site" column.
                for (var j = 0; j < headers.Count - 1; j++)
                {
                    Border border;
                    if (isZScore)
                    {
                        var value = tabularData[i].Data[j];
                        // For z-scores, the cell colour comes from the palette based on the cell's
                        // value.
                        Palette.GetColorByValue(value, out Color color);
                        border = new Border { Background = new SolidColorBrush(color) };
                    }
                    else
                    {
                        border = new Border
                        {
                            Background = new SolidColorBrush(i % 2 == 0 ? Colors.LightGray : Colors.DarkGray)
                        };
                    }


                    border.SetValue(Grid.RowProperty, i + 1);
                    border.SetValue(Grid.ColumnProperty, j + 1);
                    rectanglesList.Add(border);
                }
            }

            foreach (var rectangle in rectanglesList)
            {
                dynamicGrid.Children.Add(rectangle);
            }
            // Replaces whatever table is currently shown with the new grid.
            _control.Tabulars.Children.Clear();
            _control.Tabulars.Children.Add(dynamicGrid);
        }
        #endregion
        #region Interface Members

        #region IAnalysisContainer
        public void LogAnalysisWindowOpened()
        {
            NordenixLogHelper.AddUserAction(Header + " opened.");
        }
        #endregion
        #endregion
        public override void Dispose()
        {
            // Unsubscribes before the base disposal, so no later analysis event reaches a disposed
            // view model.
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Unsubscribe(_onAnalysisReady);
            base.Dispose();
        }

    }
}
