/*
 * Shows averaged event-related potential (ERP) curves for an auditory, visual or mixed Go/NoGo
 * task, with one chart per electrode, and exports them to a PDF report. On load, the view model
 * reads the task's recording, filters it, maps it to the chosen electrode layout, averages it per
 * condition, and builds one SpectrumViewModel per channel in a dynamic WPF grid. The condition
 * list, the colours, the legend and ChannelVmList are kept aligned by index, and so is
 * _seazonedERPDataAllChannels, whose entry i feeds chart i. The PDF export renders headless chart
 * images into a temp folder on an STA thread, lays them out on Letter pages, then deletes them.
 */
using Accord.Math;
using Microsoft.Win32;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.Common.WPF.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.CoreUtils.NFFile;
using SelbeLor.Controllers;
using SelbeLor.Helper;
using SelbeLor.Interfaces;
using SelbeLor.Views;
using Nordenix.Report;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PdfColor = Syncfusion.Pdf.Graphics.PdfColor;
using PdfDocument = Syncfusion.Pdf.PdfDocument;
using PdfPage = Syncfusion.Pdf.PdfPage;
using RectangleF = Syncfusion.Drawing.RectangleF;

namespace SelbeLor.ViewModels
{
    public class ERPGraphViewModel : AnalysisBaseViewModel
    {
        #region Private Members

        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommonSettingsService _settingsService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataService _dataService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        /// <summary>
        /// Averaged ERP per displayed channel, filled by _loadData; entry i is fed to
        /// ChannelVmList[i], so both lists must keep the same channel order.
        /// </summary>
        private List<ChannelAveragedERP> _seazonedERPDataAllChannels;
        /// <summary>
        /// Montage map built from the recording in _loadRecording; its Map19A and Map37 decide
        /// which view types are offered, and it maps raw data to non-raw views.
        /// </summary>
        private NFChannelMapInfo _channelMapInfo;
        private ERPRecordingChunk _recordingChunk;

        private ERPGraph _control;

        private bool _isLoaded;
        /// <summary>
        /// Condition names (Go/NoGo or the four audio/visual variants), not electrode names; a
        /// legend label is looked up here to find the series index to toggle.
        /// </summary>
        private string[] _channelNames;
        /// <summary>
        /// Condition name to WPF colour name, built in _channelNames order; it feeds the legend,
        /// the chart styles and the PDF colour key.
        /// </summary>
        private Dictionary<string, string> _channelColors;
        private int _numberOfRows;
        private int _numberOfColumns;
        private bool _graphsCreated;
        private ChannelViewType _channelViewType;
        private bool _channelViewTypeIsDisable;
        private LegendBoxViewModel _legendBoxViewModel;
        /// <summary>
        /// Static, so it serializes channel rebuilding across every instance of this view model,
        /// not just this one.
        /// </summary>
        private static readonly object InitChannelLock = new object();

        #region Public Properties

        public bool GraphsCreated
        {
            get => _graphsCreated;
            set
            {
                _graphsCreated = value;
                RaisePropertyChanged(nameof(GraphsCreated));
            }
        }

        public ICommand OnLoadedCommandDef { get; set; }
        public ICommand OnUnLoadedCommandDef { get; set; }
        public ICommand WindowSizeChangedCommand { get; set; }

        public DelegateCommand OnViewTypeChangesCommand { get; }
        public DelegateCommand ExportPdfCommand { get; }

        /// <summary>
        /// Setting this also flips ChannelViewTypeIsDisable to the opposite value, so the view-type
        /// selector is disabled exactly while no graphs are loaded.
        /// </summary>
        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                _isLoaded = value;
                ChannelViewTypeIsDisable = !value;
                RaisePropertyChanged(nameof(IsLoaded));

            }
        }

        public List<SpectrumViewModel> ChannelVmList { get; set; }

        public ObservableCollection<ChannelViewType> ChannelViewTypes { get; set; }

        public string Title => TaskType switch
        {
            ERPTaskType.Audio => "Auditory - ERP Graphs",
            ERPTaskType.Visual => "Visual - ERP Graphs",
            ERPTaskType.Mixed => "Mixed Task - ERP Graphs",
            _ => "..."
        };

        /// <summary>
        /// The setter only stores the value and notifies; rebuilding the charts for a new view
        /// happens in OnViewTypeChangesCommand.
        /// </summary>
        public ChannelViewType ChannelViewType
        {
            get => _channelViewType;
            set
            {
                if (value == _channelViewType) return;
                _channelViewType = value;
                RaisePropertyChanged(nameof(ChannelViewType));
            }
        }

        /// <summary>
        /// Channel names, subplot layout and montage mapping use this value instead of
        /// ChannelViewType. ViewAAndB is treated as ViewA for those steps, so the 10-10-4
        /// choice still gets the 10-20 electrode set.
        /// </summary>
        private ChannelViewType _spectrumChannelViewType =>
            ChannelViewType == ChannelViewType.ViewAAndB ? ChannelViewType.ViewA : ChannelViewType;

        public bool ChannelViewTypeIsDisable
        {
            get => _channelViewTypeIsDisable;
            set
            {
                _channelViewTypeIsDisable = value;
                RaisePropertyChanged(nameof(ChannelViewTypeIsDisable));
            }
        }

        /// <summary>
        /// Lazily created on first get, so bindings always see an instance; _setLegendBox writes to
        /// the backing field directly.
        /// </summary>
        public LegendBoxViewModel LegendBoxViewModel
        {
            get
            {
                if (_legendBoxViewModel == null) _legendBoxViewModel = new LegendBoxViewModel();
                return _legendBoxViewModel;
            }
            set
            {
                _legendBoxViewModel = value;
                RaisePropertyChanged(nameof(LegendBoxViewModel));
            }
        }

        private double _maxYRange;
        /// <summary>
        /// Symmetric Y limit shared by all charts; each chart gets -MaxYRange to +MaxYRange when it
        /// reports its data loaded, and ResetYRange restores it.
        /// </summary>
        public double MaxYRange
        {
            get => _maxYRange;
            set
            {
                if (value == _maxYRange)
                {
                    return;
                }

                _maxYRange = value;
                RaisePropertyChanged(nameof(MaxYRange));
            }
        }
        #endregion

        private List<string> _labelsToGraph;

        private bool _isEnabledCursorTracking;

        #region Constructors

        public ERPGraphViewModel(
            ICommonSettingsService settingsService,
            IEventAggregator eventAggregator,
            IDataService dataService,
            IMessageBoxService messageBoxService,
            IBusyIndicatorService busyIndicatorService)
        {
            _messageBoxService = messageBoxService;
            _settingsService = settingsService;
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _busyIndicatorService = busyIndicatorService;

            // Handled on the UI thread because the handler redraws WPF controls; the subscription
            // is removed in _dispose when the view is navigated away from.
            _eventAggregator
                .GetEvent<CommonInterComponentEvent>()
                .Subscribe(_onCommonInterComponentEvent, ThreadOption.UIThread);

            OnLoadedCommandDef = new RelayCommand<ERPGraph>(_onLoadedCommand);
            OnUnLoadedCommandDef = new RelayCommand(_onUnLoadedCommand);
            OnViewTypeChangesCommand = new DelegateCommand(_onViewTypeChanges);
            WindowSizeChangedCommand = new RelayCommand(_onWindowSizeChanged);
            ExportPdfCommand = new DelegateCommand(_exportPdf);
            _dataService = dataService;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only a chart background colour change triggers a full redraw, and only once a control
        /// has been attached by the loaded command.
        /// </summary>
        protected virtual void _onCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.ChartBackgroundColorChanged && _control != null)
            {
                _draw();
            }
        }

        /// <summary>
        /// The control must be stored and the recording loaded before _draw, because _loadData
        /// reads _recordingChunk and _channelMapInfo and _drawERPGraphs writes into the control.
        /// </summary>
        private void _onLoadedCommand(ERPGraph control)
        {
            _control = control;
            _loadRecording();
            _draw();
        }

        private void _loadRecording()
        {
            var filePath = string.Empty;

            // Each task type reads its own recording file; the recording and its channel map are
            // reloaded every time the control raises its loaded command.
            switch (TaskType)
            {
                case ERPTaskType.Audio:
                    filePath = ERPDataController.AudioTaskFilePath;
                    break;
                case ERPTaskType.Visual:
                    filePath = ERPDataController.VisualTaskFilePath;
                    break;
                case ERPTaskType.Mixed:
                    filePath = ERPDataController.MixedTaskFilePath;
                    break;
            }

            _recordingChunk = ERPRecordingChunk.FromXDFFile(filePath);
            _channelMapInfo = _recordingChunk.MapChannels();
        }

        /// <summary>
        /// GraphsCreated is cleared first and set true by _drawERPGraphs once the grid is in place;
        /// on failure it is set true here so the state does not stay at "not created", while
        /// IsLoaded goes false and the error message is shown.
        /// </summary>
        private void _draw()
        {
            try
            {
                GraphsCreated = false;
                _loadData();
                _initChannels();

                IsLoaded = true;
            }
            catch (Exception ex)
            {
                GraphsCreated = true;
                IsLoaded = false;
                _messageBoxService.ShowError(ex.Message);
            }
        }

        private void _onUnLoadedCommand()
        {
        }

        private void _onWindowSizeChanged()
        {
            if (_control == null)
            {
                return;
            }
            _resizeGrid();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs on the dispatcher and works only on the first child of Channels, which
        /// _drawERPGraphs sets to the channel grid.
        /// </summary>
        private void _resizeGrid()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (_control.Channels.Children == null || _control.Channels.Children.Count <= 0)
                {
                    return;
                }
                var grid = _control.Channels.Children[0] as Grid;

                // The grid keeps 60 px of height and 30 px of width free, clamped at zero; for an
                // 800 by 600 control the grid becomes 770 by 540, and for a 20 px tall control its
                // height becomes 0.
                var height = _control.ActualHeight - 60;
                var width = _control.ActualWidth - 30;

                grid.Height = height < 0 ? 0 : height;
                grid.Width = width < 0 ? 0 : width;

                // Removing and re-adding the same grid makes the panel lay it out again with the
                // new size.
                _control.Channels.Children.Clear();
                _control.Channels.Children.Add(grid);
            });
        }

        /// <summary>
        /// Every legend item starts checked, so all condition series are visible after each data
        /// load until the user unchecks one.
        /// </summary>
        private void _setLegendBox(Dictionary<string, string> channelColors)
        {
            var legendItemViewModels = new List<LegendItemViewModel>();

            foreach (var channelColor in channelColors)
            {
                var legendItemViewModel = new LegendItemViewModel
                {
                    IsChecked = true,
                    Label = channelColor.Key,
                    Color = channelColor.Value
                };

                legendItemViewModel.OnCheckBoxClickedEvent += _onOnCheckBoxClickedEventHandler;
                legendItemViewModels.Add(legendItemViewModel);
            }
            _legendBoxViewModel.SetLegendItems(legendItemViewModels);
        }

        /// <summary>
        /// The event argument is the clicked legend label; its index in _channelNames is the series
        /// index passed to every channel chart, so one click changes that condition on all charts
        /// at once.
        /// </summary>
        private void _onOnCheckBoxClickedEventHandler(object sender, string e)
        {
            if (ChannelVmList == null)
            {
                return;
            }

            foreach (var cvm in ChannelVmList)
            {
                if (_channelNames.IndexOf(e) != -1)
                {
                    cvm.SetSampleDataSeriesChannelVisibility(_channelNames.IndexOf(e));
                }
            }
        }
        /// <summary>
        /// Event labels in the recording, in the order audio Go, audio NoGo, visual Go, visual
        /// NoGo; _loadData picks them by these positions.
        /// </summary>
        private string[] _channelLabels => new string[] { "AudStimGO22", "AudStimNO23", "VisStimGO32", "VisStimNO33" };
        private string[] _2ChannelNames => new string[] { "Go", "NoGo" };
        private string[] _4ChannelNames => new string[] { "AudioGo", "AudioNoGo", "VisualGo", "VisualNoGo" };
        private string[] _channelColorNames => new string[] { "Maroon", "Navy", "Salmon", "SkyBlue" };
        /// <summary>
        /// Chooses the event labels, condition names and colours for the task type, refreshes the
        /// legend, rebuilds the offered view types, and then computes the averaged ERP and the
        /// shared Y range.
        /// </summary>
        private void _loadData()
        {
            switch (TaskType)
            {
                // Audio uses labels 0 and 1 and Visual uses labels 2 and 3, both shown as Go and
                // NoGo in Maroon and Navy; Mixed uses all four labels with four names and colours.
                case ERPTaskType.Audio:
                    _labelsToGraph = new List<string> { _channelLabels[0], _channelLabels[1] };
                    _channelNames = new string[] { _2ChannelNames[0], _2ChannelNames[1] };
                    _channelColors = new Dictionary<string, string>
                    {
                        {_channelNames[0], _channelColorNames[0] },
                        {_channelNames[1], _channelColorNames[1] }
                    };

                    break;
                case ERPTaskType.Visual:
                    _labelsToGraph = new List<string> { _channelLabels[2], _channelLabels[3] };
                    _channelNames = new string[] { _2ChannelNames[0], _2ChannelNames[1] };
                    _channelColors = new Dictionary<string, string>
                    {
                        {_channelNames[0], _channelColorNames[0] },
                        {_channelNames[1], _channelColorNames[1] }
                    };

                    break;
                case ERPTaskType.Mixed:
                    _labelsToGraph = new List<string> { _channelLabels[0], _channelLabels[1], _channelLabels[2], _channelLabels[3] };
                    _channelNames = new string[] { _4ChannelNames[0], _4ChannelNames[1], _4ChannelNames[2], _4ChannelNames[3] };
                    _channelColors = new Dictionary<string, string>
                    {
                        {_channelNames[0], _channelColorNames[0] },
                        {_channelNames[1], _channelColorNames[1] },
                        {_channelNames[2], _channelColorNames[2] },
                        {_channelNames[3], _channelColorNames[3] }
                    };

                    break;

                // An unknown task type clears only the label list; _channelNames and
                // _channelColors keep whatever they held before.
                default:
                    _labelsToGraph = new List<string>();
                    break;
            }

            _setLegendBox(_channelColors);

            // The data is filtered and mapped for the layout shown on screen, where ViewAAndB
            // counts as ViewA.
            var seazonedDataOld = _createSeazonedData(_recordingChunk.GetDeepCopyData(), _spectrumChannelViewType);
            var hasMap37 = _channelMapInfo.Map37 != null;
            var hasMap19 = _channelMapInfo.Map19A != null;

            // The order of the Insert calls matters. ViewRaw (3D) starts alone, the 10-20 layout
            // goes in at index 0, and the two 10-10 layouts go in at 1 and 2, ahead of 3D. With
            // both maps the list is 10-20, 10-10, 10-10-4, 3D. With only Map37 it is 3D, 10-10,
            // 10-10-4.
            ChannelViewTypes = new ObservableCollection<ChannelViewType>
            {
                ChannelViewType.ViewRaw
            };

            if (hasMap19)
            {
                ChannelViewTypes.Insert(0, ChannelViewType.ViewA);
            }

            if (hasMap37)
            {
                ChannelViewTypes.Insert(1, ChannelViewType.ViewB);
                ChannelViewTypes.Insert(2, ChannelViewType.ViewAAndB);
            }
            RaisePropertyChanged(nameof(ChannelViewTypes));

            // Averages the filtered data for each label in _labelsToGraph; the Y range is then
            // derived from all averaged values of every channel and condition.
            _seazonedERPDataAllChannels = _recordingChunk.GetAveragedERP(this._labelsToGraph, seazonedDataOld);
            MaxYRange = _calculateMaxYRange(_seazonedERPDataAllChannels);

        }

        /// <summary>
        /// Takes the largest absolute value over every sample of every condition on every channel
        /// and rounds it up to a multiple of 5, with 5 as the floor. Example: values from -12.3 to
        /// 7.2 give 12.3, then 2.46 is ceiled to 3, giving 15; values within ±2 give 5, and all
        /// zeros also give 5. An empty set of values makes Max throw.
        /// </summary>
        private double _calculateMaxYRange(List<ChannelAveragedERP> seazonedERPDataAllChannels)
        {
            var allValues = seazonedERPDataAllChannels.SelectMany(channelERP => channelERP)
                .SelectMany(singleConditionERP => singleConditionERP, (channelERP, value) => value);
            double maxValue = allValues.Max();
            double minValue = allValues.Min();
            double maxAbsValue = Math.Max(Math.Abs(maxValue), Math.Abs(minValue));
            return Math.Max(Math.Ceiling(maxAbsValue / 5) * 5, 5);
        }

        /// <summary>
        /// Pushes the new setting to every existing channel chart, so ChannelVmList must already be
        /// built; charts created later pick the value up in DataLoadedEvent.
        /// </summary>
        public bool IsEnabledCursorTracking
        {
            get => _isEnabledCursorTracking;
            set
            {
                _isEnabledCursorTracking = value;

                ChannelVmList.ForEach(cvm =>
                {
                    cvm.SetCursorTracking(value, true);
                });
            }
        }


        /// <summary>
        /// Refreshes the title for the current task type; before any control is attached nothing
        /// else runs, a control that never loaded is drawn in full, and a loaded one only gets new
        /// data.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            RaisePropertyChanged(nameof(Title));

            if (_control == null)
            {
                return;
            }

            if (!IsLoaded)
            {
                _draw();
                return;
            }

            _loadDataSetGraphs();
        }


        /// <summary>
        /// Reloads and refeeds the existing charts without rebuilding the grid, so it relies on
        /// ChannelVmList matching the new data by index. Parallel.For only queues the FeedData
        /// calls; they run on the UI thread.
        /// </summary>
        private void _loadDataSetGraphs()
        {
            try
            {
                _loadData();
                Parallel.For(0, ChannelVmList.Count, x =>
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var cvm = ChannelVmList[x];
                        cvm.FeedData(_seazonedERPDataAllChannels[x], false);
                    });
                });

                IsLoaded = true;
            }
            catch (Exception e)
            {
                // On failure every chart is fed null so no stale curves remain, then the error is
                // shown.
                IsLoaded = false;
                if (ChannelVmList != null)
                {
                    Parallel.For(0, ChannelVmList.Count, x =>
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            var cvm = ChannelVmList[x];
                            cvm.FeedData(null, false);
                        });
                    });
                }
                _messageBoxService.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Builds a new grid with the row and column counts from _initChannels, places one Spectrum
        /// chart per channel view model at its row, column and spans, and replaces the panel
        /// content with it.
        /// </summary>
        private void _drawERPGraphs()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var channelsGrid = UIHelper.CreateDynamicGrid(_numberOfRows, _numberOfColumns);

                // This runs on the UI thread, so each per-channel callback is queued behind the
                // outer one: the empty grid is sized, attached and GraphsCreated is set first, and
                // the charts are added to the grid afterwards.
                Parallel.For(0, ChannelVmList.Count, x =>
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var cvm = ChannelVmList[x];
                        var s = new Spectrum
                        {
                            Margin = new Thickness(1),
                            DataContext = cvm
                        };

                        Grid.SetRow(s, cvm.Row);
                        Grid.SetRowSpan(s, cvm.RowSpan);
                        Grid.SetColumn(s, cvm.Column);
                        Grid.SetColumnSpan(s, cvm.ColumnSpan);

                        channelsGrid.Children.Add(s);

                        // Initial axis for the chart; the Y limits are replaced with ±MaxYRange
                        // when the view model raises DataLoadedEvent.
                        var sai = new SpectrumAxisInfo
                        {
                            YMin = 0,
                            YMax = 10,
                            XMin = -500,
                            DeltaX = 3.90625,
                            XUnit = string.Empty
                        };

                        cvm.UpdateAxis(sai);
                        cvm.FeedData(_seazonedERPDataAllChannels[x], false);
                    });
                });

                var height = _control.ActualHeight - 60;
                var width = _control.ActualWidth - 30;

                channelsGrid.Height = height < 0 ? 0 : height;
                channelsGrid.Width = width < 0 ? 0 : width;

                _control.Channels.Children.Clear();
                _control.Channels.Children.Add(channelsGrid);

                GraphsCreated = true;
            });
        }

        /// <summary>
        /// Builds one channel view model per electrode of the current layout and places them with
        /// the montage's subplot coordinates. It then starts _drawERPGraphs, which reads
        /// _numberOfRows, _numberOfColumns and ChannelVmList.
        /// </summary>
        private void _initChannels()
        {
            try
            {
                var is3DView = ChannelViewType == ChannelViewType.ViewRaw;
                var channelNames = _getChannelNames(_spectrumChannelViewType);

                // HR is dropped from every view except the raw one, so the subplot layout and the
                // charts cover only EEG channels there.
                if (!is3DView)
                {
                    channelNames?.RemoveAll(ch => ch == "HR");
                }

                var montageConverter = NFLinkedEarsMontageConverterBase.Factory(MontageType.LinkedEars, NFChannelMapInfo.FactoryQ21SingleSource(), new List<Int32>());
                var subPlotLocations = montageConverter.GetSubPlotLocations(_spectrumChannelViewType, channelNames.Count);

                // Old view models are disposed before the list is replaced, and the grid size
                // fields are set under the same lock.
                lock (InitChannelLock)
                {
                    ChannelVmList?.ForEach(cvm => cvm.Dispose());
                    ChannelVmList = new List<SpectrumViewModel>();

                    _numberOfRows = subPlotLocations.NumberOfRows;
                    _numberOfColumns = subPlotLocations.NumberOfColumns;

                    // Only as many charts are made as there are both names and subplot slots; with
                    // 19 names and 21 slots, 19 charts are made.
                    var min = Math.Min(channelNames.Count, subPlotLocations.SubPlotCoordinates.Count);
                    for (var i = 0; i < min; i++)
                    {
                        var position = subPlotLocations.SubPlotCoordinates[i];
                        var cvm = new SpectrumViewModel(
                            false,
                            false,
                            false,
                            false,
                            null, //BandDefinitionModel
                            10,
                            2.0,
                            0, //spectrumYMin
                            1000,
                            -500,
                            false, // scaleToLimit
                            false,
                            false);
                        // Each chart reports back through DataLoadedEvent, where the shared Y
                        // range, cursor tracking and legend visibility are applied.
                        cvm.DataLoadedEvent += DataLoadedEvent;

                        cvm.SetPosition(position);
                        cvm.ChannelNames = _channelNames;
                        cvm.ShowContextMenu = true;
                        cvm.SetFillArea(false);
                        // The title keeps only the part before the first "-", so a label "A-B"
                        // shows as "A".
                        var channelTitle = channelNames[i].Split("-").FirstOrDefault();
                        cvm.SetTitle(channelTitle);

                        var chartStyleDto = new ChartStyleDto(_channelColors)
                        {
                            ChartViewStyle =
                            {
                                Color = System.Windows.Media.Colors.White,
                                GradientColor = System.Windows.Media.Colors.White
                            }
                        };
                        cvm.UpdateChartStyle(chartStyleDto);
                        // Adds two line-series cursors, the same count the PDF export asks
                        // SpectrumChartHelper for.
                        cvm.AddLineSeriesCursor(2);

                        ChannelVmList.Add(cvm);
                    }

                    _drawERPGraphs();
                }
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Runs for each chart after it loads data: it applies the current cursor tracking and the
        /// symmetric Y range, and hides every condition whose legend item is unchecked. Legend item
        /// i and series i line up because both come from _channelColors and _channelNames in the
        /// same order.
        /// </summary>
        private void DataLoadedEvent(object sender, object e)
        {
            var vm = sender as SpectrumViewModel;
            vm.SetCursorTracking(IsEnabledCursorTracking);
            vm.UpdateYAxesRange(-1 * MaxYRange, MaxYRange);
            for (int i = 0; i < _legendBoxViewModel.LegendItems.Count; i++)
            {
                if (!_legendBoxViewModel.LegendItems[i].IsChecked)
                {
                    vm.SetSampleDataSeriesChannelVisibility(i);
                }

            }
        }

        /// <summary>
        /// The raw view lists the recording's own channels; every other view asks a linked-ears
        /// montage built on the default map for its output labels, without HR.
        /// </summary>
        private List<string> _getChannelNames(ChannelViewType channelViewType)
        {
            if (channelViewType == ChannelViewType.ViewRaw)
            {
                return _recordingChunk.Channels.GetChannelList();
            }

            var montageConverter = NFLinkedEarsMontageConverterBase.Factory(MontageType.LinkedEars, NFChannelMapInfo.FactoryQ21SingleSource(), new List<Int32>());
            var outputLabels = montageConverter.GetOutputLabels(new MontageOutputSetting
            {
                IncludeHR = false,
                OutputView = channelViewType
            });
            return outputLabels.Values.ToList();
        }

        /// <summary>
        /// Returning true lets the navigation framework reuse this instance instead of creating a
        /// new one.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The control is kept only when the new target is the ERP graph route itself; any
            // other target, or a null URI, clears it.
            var clearControl = navigationContext?.Uri?.OriginalString != NavigationController.NavigateToERPGraph;

            _dispose(clearControl);
        }

        /// <summary>
        /// Ignored until the first load succeeds; afterwards the data is reloaded for the new view
        /// and all charts are rebuilt, not just refed.
        /// </summary>
        private void _onViewTypeChanges()
        {
            if (!IsLoaded)
            {
                return;
            }

            _loadData();
            _initChannels();
        }

        /// <summary>
        /// Builds the filter options from the ERP filtering settings. Raw data is filtered as it
        /// is, while any other view is first mapped through the channel map into that view's
        /// channels and then filtered; the same options object is kept with the result.
        /// </summary>
        private SeazonedData _createSeazonedData(List<double[]> data, ChannelViewType channelViewType)
        {
            var filterPackSettings = _settingsService.ERPFiltering;
            var basicFilteringOptions = new BasicFilteringOptions(filterPackSettings.NotchType,
                filterPackSettings.BandPassEnabled,
                filterPackSettings.FMin,
                filterPackSettings.FMax,
                true,
                filterPackSettings.NotchBandwidth,
                false);

            var seazonedDataOptions = new SeazonedDataOptions
            {
                FilteringOptions = basicFilteringOptions
            };

            if (channelViewType == ChannelViewType.ViewRaw)
            {
                return new SeazonedData
                {
                    Data = _getFilteredData(data, seazonedDataOptions),
                    Options = seazonedDataOptions
                };
            }

            var mappedData = _channelMapInfo.Map(data, new MontageOutputSetting
            {
                IncludeHR = false,
                OutputView = channelViewType
            });

            return new SeazonedData
            {
                Data = _getFilteredData(mappedData, seazonedDataOptions),
                Options = seazonedDataOptions
            };
        }

        /// <summary>
        /// filter.FilterInPlace is given the list it returns, so the caller gets back the list it
        /// passed in; callers pass data from GetDeepCopyData.
        /// </summary>
        private List<double[]> _getFilteredData(List<double[]> data, SeazonedDataOptions options)
        {
            if (options.FilteringOptions == null)
            {
                return data;
            }

            IDSPServices dsp = new Zalbezo.Common.Services.DSP.ADSPService();
            // A filter is created for the number of channels in the data.
            MultiChannelIIRFilterBase filter = dsp.CreateMultiChannelIIRFilter(options.FilteringOptions, data.Count, 256);

            filter.FilterInPlace(data);

            return data;
        }

        /// <summary>
        /// Writes one JPEG per channel into the temp image folder for the given view type; unlike
        /// the screen, ViewAAndB is passed to the mapping as it is. The averaged data and Y range
        /// are recomputed here, so the images do not depend on what is currently drawn.
        /// </summary>
        private async Task _export(ChannelViewType channelViewType, BusyIndicatorPopup busyIndicator)
        {
            var folderPath = PathConst.TempErpGraphImages;

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            var seazonedDataOld = _createSeazonedData(_recordingChunk.GetDeepCopyData(), channelViewType);
            var seazonedERPDataAllChannels = _recordingChunk.GetAveragedERP(this._labelsToGraph, seazonedDataOld);
            var maxYRange = _calculateMaxYRange(seazonedERPDataAllChannels);
            var dataChannelNames = _getChannelNames(channelViewType);
            var dataChannelNamesCount = dataChannelNames.Count;
            for (var i = 0; i < dataChannelNamesCount; i++)
            {

                var channelName = dataChannelNames[i];
                var channelInfos = new List<ChannelInfo>();

                // Every image carries the condition names as its series names, in the same order
                // as _channelColors.
                foreach (var channel in _channelNames)
                {
                    channelInfos.Add(new ChannelInfo
                    {
                        Name = channel
                    });
                }

                var seazonedERPData = seazonedERPDataAllChannels[i];
                var spectrumAxisInfo = new SpectrumAxisInfo()
                {
                    YMin = -maxYRange,
                    YMax = maxYRange,
                    XMin = -500,
                    XMax = 1000,
                    DeltaX = 3.90625,
                    XUnit = string.Empty
                };

                var chartStyleDto = new ChartStyleDto(_channelColors)
                {
                    ChartViewStyle =
                    {
                        Color = System.Windows.Media.Colors.White,
                        GradientColor = System.Windows.Media.Colors.White
                    }
                };
                var fileName = channelName.Split("-").FirstOrDefault();
                // Slashes and backslashes in the name become "-" so the label cannot add folders
                // to the path; _prepareFileNames later matches this base name to a channel list.
                var filePath = Path.Combine(folderPath, fileName.Replace("/", "-").Replace("\\", "-") + ".jpeg");

                var spectrumChartOptions = new SpectrumChartOptions()
                {
                    MetaData = spectrumAxisInfo,
                    ChartStyle = chartStyleDto,
                    ShowGrid = true,
                    FilePath = filePath,
                    ChartTitle = channelName,
                    BandDefinitionModel = null,
                    FitPlotRange = false,
                    IsEnabledBandDefinition = false,
                    IsFillArea = false,
                    ShouldBeFullScreenChartSize = false,
                    ShowLegendBox = false,
                    TraceThickness = 2.0,
                    UseAreaSeries = false,
                    LineSeriesCursors = SpectrumChartHelper.GetLineSeriesCursors(2)
                };

                await ReportHelper.SaveHeadlessSpectrum(seazonedERPData, channelInfos, spectrumChartOptions);

                // Progress moves by 60 divided by the channel count in integer arithmetic; with 19
                // channels each step is 3, so the values run 0, 3, up to 54.
                _busyIndicatorService.SetBusyProgress(busyIndicator, (60 / dataChannelNamesCount) * i, "Exporting images...");

            }
        }

        /// <summary>
        /// The dialog is shown on the UI thread, then the work moves to a background task. A
        /// cancelled dialog returns early, so isSuccesful stays false and filePath stays empty. The
        /// finally block always deletes the temp images and frees the busy indicator.
        /// </summary>
        private async void _exportPdf()
        {
            string filePath = string.Empty;
            var isSuccesful = false;
            var busyIndicator = _busyIndicatorService.InitBusyIndicator();
            try
            {

                var fileDialog = new SaveFileDialog
                {
                    Title = "Save ERP Graph Report",
                    DefaultExt = "pdf",
                    Filter = "PDF(*.pdf)|*.pdf"
                };
                var dialogResult = fileDialog.ShowDialog();

                await Task.Run(() =>
                {
                    if (dialogResult == false)
                    {
                        return;
                    }

                    _busyIndicatorService.SetBusy(busyIndicator, "Export", "Exporting images...");
                    Exception exportException = null;
                    // Image export runs on a dedicated STA thread, which the background task
                    // blocks on; any exception is caught there and rethrown here so the outer
                    // catch reports it.
                    var t = new Thread(() =>
                    {
                        try
                        {
                            _export(ChannelViewType, busyIndicator).GetAwaiter().GetResult();
                        }
                        catch (Exception ex)
                        {
                            exportException = ex;
                        }
                    });
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                    t.Join();
                    if (exportException != null)
                    {
                        throw exportException;
                    }

                    // PDF building starts only after every image file has been written, because
                    // the images are read back from the folder below.
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 50, "Creating pdf.");
                    filePath = fileDialog.FileName;
                    var document = _preparePdfDocument();

                    var page = document.Pages.Add();

                    var graphics = page.Graphics;
                    var nfLogo = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/NordenixLogoAsResource.jpg"));
                    var imageNF = new PdfBitmap(nfLogo.Stream);
                    graphics.DrawImage(imageNF, 0, 0, 50, 50);
                    var nfLabel = new PdfTextElement("ERP (Event Related Potential) Report", new PdfStandardFont(PdfFontFamily.Helvetica, 16));
                    nfLabel.Draw(page, new PointF(150, 20));
                    var reportDate = "Report Date: " + DateTime.Now.ToString("D");
                    var reportCreationDate = new PdfTextElement(reportDate, new PdfStandardFont(PdfFontFamily.TimesRoman, 10));
                    reportCreationDate.Draw(page, new PointF(350, 0));
                    // Patient name and date of birth come from the data service and are printed
                    // below the header.
                    var patientInfo = _dataService.GetPatientInformation();

                    var fullName = patientInfo.FirstName + " " + patientInfo.LastName;
                    var dateOfBirth = patientInfo.DateOfBirth;
                    var subjectName = "Subject Name: " + fullName + "\nDate of Birth: " + dateOfBirth.ToString("d") + "\n";

                    var reportInfo = new PdfTextElement(subjectName, new PdfStandardFont(PdfFontFamily.TimesRoman, 14))
                    {
                        StringFormat = new PdfStringFormat { LineSpacing = 2 } //increase the line spacing between the texts
                    };
                    reportInfo.Draw(page, new PointF(0, 70));

                    var section = document.Sections.Add();

                    section.PageSettings.Margins.Bottom = 0;

                    // Files are read oldest first and then reordered to match the channel order of
                    // the current view.
                    var spectrumImageInformation = new SpectrumImageInformation
                    {
                        FolderName = PathConst.TempErpGraphImages,
                        FileNames = _prepareFileNames(ERPGraphViewModel.GetFilesSortedByWriteTime(PathConst.TempErpGraphImages))
                    };

                    _busyIndicatorService.SetBusyProgress(busyIndicator, 80, "Adding images to pdf.");

                    _addSpectrumImageGroup(spectrumImageInformation, document, page, true);

                    // The file is created or overwritten at the chosen path; the stream is
                    // disposed when the task body ends.
                    using var fileStream = new FileStream(fileDialog.FileName, FileMode.Create);
                    document.Save(fileStream);
                    document.Close(true);
                    isSuccesful = true;
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 100, "Export Complete.");
                });

            }
            catch (Exception exception)
            {
                _messageBoxService.ShowError(exception.Message, "PDF Export Failed");
            }
            finally
            {
                if (Directory.Exists(PathConst.TempErpGraphImages))
                {
                    var files = Directory.GetFiles(PathConst.TempErpGraphImages);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }

                _busyIndicatorService.SetFree(busyIndicator, false, false);
            }

            // Called in every case, with an empty path when the dialog was cancelled.
            ExportHelper.HandleExportResult(isSuccesful, new List<string> { filePath });
        }

        private PdfDocument _preparePdfDocument()
        {
            var document = new PdfDocument();
            document.PageSettings.Size = PdfPageSize.Letter;
            document.PageSettings.Orientation = PdfPageOrientation.Portrait;
            document.DocumentInformation.Author = "Nordenix.Erp";
            document.DocumentInformation.CreationDate = DateTime.Now;
            document.DocumentInformation.Creator = "Nordenix.Erp";
            document.DocumentInformation.Keywords = "PDF";
            document.DocumentInformation.Subject = "ERP Graph Report";
            document.DocumentInformation.Title = "SelbeLor Graph Report";

            return document;
        }


        /// <summary>
        /// Draws a 20 by 20 colour swatch followed by the condition name, moving 100 points right
        /// per entry; starting at x 20, four conditions sit at 20, 120, 220 and 320.
        /// </summary>
        private void DrawChannelColorsAndNames(PdfPage page, float x, float y, Dictionary<string, string> channelColors)
        {
            foreach (var channelColor in channelColors)
            {
                var channelName = channelColor.Key;
                var color = channelColor.Value;
                var pdfColor = _getPdfColorFromName(color);
                // Draw color rectangle
                page.Graphics.DrawRectangle(new PdfSolidBrush(pdfColor), new RectangleF(x, y, 20, 20));

                // Draw channel name
                page.Graphics.DrawString(" - " + channelName, new PdfStandardFont(PdfFontFamily.Helvetica, 10), PdfBrushes.Black, new Syncfusion.Drawing.PointF(x + 25, y + 3));

                // Update x position for next item
                x += 100;
            }
        }

        /// <summary>
        /// The name goes through WPF's ColorConverter, so it must be a known colour name or colour
        /// string such as "Navy"; the alpha channel is not carried over.
        /// </summary>
        private PdfColor _getPdfColorFromName(string colorName)
        {
            var mediaColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorName);
            return new PdfColor(mediaColor.R, mediaColor.G, mediaColor.B);
        }
        /// <summary>
        /// Draws the colour key at the top, then places 200 by 150 images left to right with a 220
        /// point step, wrapping to a new row 170 points lower when x passes client width minus 200.
        /// A new page starts when y passes client height minus 200. On the first page the key is at
        /// y 150 and the images start at y 200.
        /// </summary>
        private void _addSpectrumImageGroup(SpectrumImageInformation spectrumImageInformation, PdfDocument document, PdfPage page, bool isFirstPage)
        {
            float x = 20;
            float y = isFirstPage ? 150 : 20;

            DrawChannelColorsAndNames(page, x, y, this._channelColors);
            y += 50;
            foreach (var fileName in spectrumImageInformation.FileNames)
            {
                using FileStream imageStream = new FileStream(fileName, FileMode.Open);
                var image = new PdfBitmap(imageStream);

                page.Graphics.DrawImage(image, x, y, 200, 150);
                x += 220;
                if (x > page.GetClientSize().Width - 200)
                {
                    x = 20;
                    y += 170;
                }

                if (y > page.GetClientSize().Height - 200)
                {
                    page = document.Pages.Add();
                    isFirstPage = false;
                    x = 20;
                    y = 20;
                }
            }
        }

        /// <summary>
        /// Puts each image at the position of its channel name in the list for the current view
        /// type, so the PDF follows the channel order and not the write order. The result has one
        /// slot per file, and a base name must equal a list entry exactly.
        /// </summary>
        private List<string> _prepareFileNames(List<string> fileNames)
        {
            var fileNamesSorted = new string[fileNames.Count];
            var channelNames = new List<string>();
            switch (ChannelViewType)
            {
                case ChannelViewType.ViewA:
                    channelNames = EEG1020Helper.NordenixChannelNames19;
                    break;
                case ChannelViewType.ViewB:
                    channelNames = EEG1020Helper.NordenixChannelNamesGroupB;
                    break;
                case ChannelViewType.ViewAAndB:
                    channelNames = EEG1020Helper.NordenixChannelNames37;
                    break;
                case ChannelViewType.ViewRaw:
                    channelNames = _recordingChunk.Channels.GetChannelList();
                    break;
            }

            foreach (var fileName in fileNames)
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                var ind = channelNames.FindIndex(x => x.Equals(name));
                fileNamesSorted[ind] = fileName;
            }

            return fileNamesSorted.ToList();
        }
        /// <summary>
        /// Sets the same Y value on every existing chart; ResetYRange below goes back to the
        /// computed MaxYRange.
        /// </summary>
        public void UpdateYRange(double yValue)
        {
            foreach (var spectrumView in ChannelVmList)
            {
                spectrumView?.UpdateYRange(yValue);
            }
        }

        public void ResetYRange()
        {
            foreach (var spectrumView in ChannelVmList)
            {
                spectrumView.UpdateYRange(MaxYRange);
            }
        }

        /// <summary>
        /// Clears the charts from the panel, disposes and drops the channel view models, resets the
        /// loaded flags, and unsubscribes from the background colour event; the control itself is
        /// released only when clearControl is true.
        /// </summary>
        private void _dispose(bool clearControl)
        {
            _control?.Channels?.Children?.Clear();
            if (clearControl)
            {
                _control = null;
            }

           ChannelVmList?.ForEach(cvm => cvm.Dispose());
            ChannelVmList = null;

            IsLoaded = false;
            GraphsCreated = false;

            _eventAggregator
                .GetEvent<CommonInterComponentEvent>()
                .Unsubscribe(_onCommonInterComponentEvent);

        }
        #endregion

        /// <summary>
        /// Returns the full paths of the files in the folder, oldest write time first, or null for
        /// a null path. A missing folder is created, which yields an empty list.
        /// </summary>
        internal static List<string> GetFilesSortedByWriteTime(string dir)
        {
            if (dir == null)
            {
                return null;
            }

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var sortedFiles = new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTime);
            var files = sortedFiles.Select(x => x.FullName);
            return files.ToList();
        }
    }

    #endregion
}
