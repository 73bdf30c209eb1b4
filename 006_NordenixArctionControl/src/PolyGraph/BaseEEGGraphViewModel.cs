/*
 * Base view model for an EEG graph that sits between a view and a SeriesChartViewModel. It
 * forwards most calls (markers, channel visibility, refresh, style, data) to ChartViewModel, which
 * must be assigned before those calls. Division changes go through the Division setter, which
 * raises property-change notices, signals DivisionAndCenterAssistant and raises
 * DivisionChangedEvent; the assistant's Idled event then pushes Division and Center to the chart.
 * Incoming data passes through ScaleHRChannels, which rescales heart-rate rows in place, before
 * FeedData hands it on. Several events are relayed outward so a host can react to markers, resets,
 * chart messages and chart loading.
 */
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.Enums;
using Zalbezo.Common.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Nordenix.Arction.Control.PolyGraph
{
    public class BaseEEGGraphViewModel : BaseViewModel
    {
        #region Fields

        public double _division;
        public double _traceThickness;

        /// <summary>
        /// Its Idled event is wired to DivisionAndCenterAssistantIdled in the constructor, and
        /// TextChanged is called on every Division change, so the chart receives Division and
        /// Center from the Idled handler rather than from the setter itself.
        /// </summary>
        protected readonly TypeAssistant DivisionAndCenterAssistant;

        #endregion Fields

        #region Properties

        public int DefaultXLen { get; set; }

        public double Division
        {
            get => _division;
            // No range check here; clamping to MinDivision..MaxDivision happens only in
            // UpdateDivisionHandler.
            set
            {
                _division = value;
                OnPropertyChanged("Division");
                OnPropertyChanged("IsEnableDivisionReset");
                DivisionAndCenterAssistant.TextChanged();
                DivisionChangedEvent?.Invoke(this, _division);
            }
        }

        public double TraceThickness
        {
            get => _traceThickness;
            set
            {
                _traceThickness = value;
                OnPropertyChanged("TraceThickness");

                TraceThicknessChangedEvent?.Invoke(this, _traceThickness);
            }
        }

        public System.Windows.Input.ICommand OnLoadedCommandDef { get; set; }
        public System.Windows.Input.ICommand MarkerButtonCommand { get; set; }
        public System.Windows.Input.ICommand FitButtonCommand { get; set; }

        public SeriesChartViewModel ChartViewModel { get; set; }

        /// <summary>
        /// Bounds used by UpdateDivisionHandler to clamp Division; SetDefaults sets them to 10 and
        /// 500.
        /// </summary>
        public int MaxDivision { get; set; }
        public int MinDivision { get; set; }

        /// <summary>
        /// Center is sent to the chart together with Division when the assistant idles, and is
        /// passed to SeriesChartHelper.SetChannels; SetDefaults resets it to 0 with limits -100 and
        /// 100.
        /// </summary>
        public int Center { get; set; }
        public int MaxCenter { get; set; }
        public int MinCenter { get; set; }
        public bool IsEnableDivisionReset = true;

        #endregion Properties

        #region Events

        public event EventHandler<double> DivisionChangedEvent;

        public event EventHandler DivisionResetEvent;

        public event EventHandler<double> TraceThicknessChangedEvent;

        public event EventHandler<string> ChartMessageHandler;

        public EventHandler<MarkerModel> AddNewMarker;

        public EventHandler<MarkerModel> RemoveMarker;

        public event EventHandler SelectDeselectAllChannelsEvent;

        public event EventHandler ChartLoadedEvent;

        #endregion Events

        public BaseEEGGraphViewModel()
        {
            DivisionAndCenterAssistant = new TypeAssistant(100);
            DivisionAndCenterAssistant.Idled += DivisionAndCenterAssistantIdled;
        }

        #region Events Handler

        public void _chartMessageHandler(object sender, string e)
        {
            ChartMessageHandler?.Invoke(this, e);
        }

        public void ResetDivision()
        {
            // Raised with a null sender and null arguments, so handlers can't rely on either.
            DivisionResetEvent?.Invoke(null, null);
        }

        public void AddNewMarkerHandler(object sender, MarkerModel marker)
        {
            AddNewMarker?.Invoke(sender, marker);
        }

        public void RemoveMarkerHandler(object sender, MarkerModel marker)
        {
            RemoveMarker?.Invoke(sender, marker);
        }

        #endregion

        #region EEG Graph

        public void AddMarkerToCurrentPosition(MarkerModel marker)
        {
            ChartViewModel.AddAnnotationToCurrentPosition(marker);
        }

        public void AddMarkerToCurrentPosition()
        {
        }

        public virtual void ShowOnlySelectedMarkers(List<MarkerModel> markers)
        {
            ChartViewModel.ShowOnlySelectedAnnotations(markers);
        }

        /// <summary>
        /// In recording mode the marker is first placed as an annotation at the chart's current
        /// position; the selection is then updated in either mode.
        /// </summary>
        public void UpdateSelectedMarker(MarkerModel model, bool showOnlySelectedMarker = false)
        {
            if (model.IsRecordingMode)
            {
                AddMarkerToCurrentPosition(model);
            }

            ChartViewModel.UpdateSelectedMarker(model, showOnlySelectedMarker);
        }

        /// <summary>
        /// Runs when the assistant raises Idled and does nothing if no ChartViewModel is attached
        /// yet; subclasses can override it to push more settings.
        /// </summary>
        protected virtual void DivisionAndCenterAssistantIdled(object sender, EventArgs e)
        {
            ChartViewModel?.UpdateDivisionAndCenter(Division, Center);
        }

        /// <summary>
        /// Set by SetXAxisPosition and SetSampleStartTime, which also move the chart, and by
        /// TrackXPosition, which only records the time.
        /// </summary>
        public double CurrentXPosition { get; private set; }

        public void SetXAxisPosition(double time)
        {
            CurrentXPosition = time;
            ChartViewModel.SetXAxisPosition(time);
        }

        /// <summary>
        /// False both when the chart reports itself hidden and when no ChartViewModel is set.
        /// </summary>
        public bool IsChartVisible => ChartViewModel?.IsChartVisible == true;

        public void TrackXPosition(double time)
        {
            CurrentXPosition = time;
        }

        /// <summary>
        /// Clamps the requested value into [MinDivision, MaxDivision] before assigning it: with the
        /// defaults 10 and 500, 600 becomes 500, 5 becomes 10, and 120 passes unchanged. The
        /// assignment then signals the assistant a second time through the setter.
        /// </summary>
        protected void UpdateDivisionHandler(object sender, double e)
        {
            if (MaxDivision <= e)
            {
                e = MaxDivision;
            }
            if (MinDivision >= e)
            {
                e = MinDivision;
            }
            DivisionAndCenterAssistant.TextChanged();
            Division = e;
        }

        public void UpdateChartStyle(ChartStyleDto dto)
        {
            // The style update runs on a thread-pool task and this method returns at once; the
            // caller doesn't wait for it, and the task isn't observed here.
            Task.Run(() =>
            {
                ChartViewModel.UpdateStyle(dto);
            });
        }

        public void UpdateMetaData(ChartMetaData metaData)
        {
            ChartViewModel.UpdateMetaData(metaData.Rate, metaData.Data);
        }

        /// <summary>
        /// Scaling happens first and in place, so the array handed to the chart is the scaled one;
        /// CleanData is not scaled. Without clean data the single-argument overload is used.
        /// </summary>
        public async Task FeedData(ChartData data)
        {
            ScaleHRChannels(data);

            if (data.CleanData == null)
            {
                await ChartViewModel.FeedData(data.Data);
            }
            else
            {
                await ChartViewModel.FeedData(data.Data, data.CleanData);
            }
        }

        public void FitY()
        {
            ChartViewModel.FitY();
        }

        public void SetChannels(Dictionary<KeyValuePair<int, string>, Color> channelInfos)
        {
            // Channels are built with the Division and Center values current at the time of the
            // call.
            var chanels = SeriesChartHelper.SetChannels(channelInfos, Division, Center);
            ChartViewModel.SetChannels(chanels, false);
        }

        public List<string> GetChannelNames()
        {
            return ChartViewModel.Channels.Select(ch => ch.Name).ToList();
        }

        /// <summary>
        /// Finds the first channels named HR and HRB, ignoring case, and multiplies every sample in
        /// their rows by HRChannelScale and HRBChannelScale. For example, with channel names [Fz,
        /// Cz, hr] and HRChannelScale 2, a sample of 60 in row 2 becomes 120. A missing name gives
        /// index -1, and an index at or past the data's row count is skipped, so channel order must
        /// match row order for the right row to be scaled. Because the array is changed in place,
        /// feeding the same array twice scales it twice.
        /// </summary>
        public void ScaleHRChannels(ChartData chartData)
        {
            List<string> channelNames = GetChannelNames();
            int heartRateIndex = channelNames.FindIndex(ch => ch.ToLower().Equals("HR".ToLower()));
            int heartRateBIndex = channelNames.FindIndex(ch => ch.ToLower().Equals("HRB".ToLower()));

            bool scaleHeartRateChannels = heartRateIndex >= 0;
            bool scaleHeartRateBChannels = heartRateBIndex >= 0;

            // Scale heart rate channels.
            double[,] channelsData = chartData.Data;
            int NCHNL = channelsData.GetLength(0);
            int NDATA = channelsData.GetLength(1);

            bool isHeartRateInDataRange = scaleHeartRateChannels && heartRateIndex < NCHNL;
            bool isHeartRateBInDataRange = scaleHeartRateBChannels && heartRateBIndex < NCHNL;

            for (int j = 0; j < NDATA; j++)
            {
                if (isHeartRateInDataRange)
                {
                    channelsData[heartRateIndex, j] *= chartData.HRChannelScale;
                }
                if (isHeartRateBInDataRange)
                {
                    channelsData[heartRateBIndex, j] *= chartData.HRBChannelScale;
                }
            }
        }

        public void RefreshChart()
        {
            ChartViewModel.RefreshChart();
        }

        public Task RefreshChartAsync()
        {
            return ChartViewModel.RefreshChartAsync();
        }

        public void SetSampleStartTime(double time)
        {
            CurrentXPosition = time;
            ChartViewModel.SetXAxisPosition(time, true);
        }

        /// <summary>
        /// Virtual so subclasses can change these ranges; Division itself isn't reset here, and the
        /// chart reset is skipped when no ChartViewModel is attached.
        /// </summary>
        public virtual void SetDefaults()
        {
            MaxDivision = 500;
            MinDivision = 10;
            Center = 0;
            MinCenter = -100;
            MaxCenter = 100;
            ChartViewModel?.SetDefaultsAndReset();
        }

        public void SelectDeselectAllChannels()
        {
            ChartViewModel.SelectDeselectAllChannels();
        }

        public void InvokeSelectDeselectAllChannelsEvent()
        {
            SelectDeselectAllChannelsEvent?.Invoke(null, null);
        }

        public void SetOriginalAndCleanChannelsVisible(bool isVisible)
        {
            ChartViewModel.SetOriginalAndCleanChannelsVisible(isVisible);
        }

        public void SetOnlyOriginalChannelsVisible(bool isVisible)
        {
            ChartViewModel.SetOriginalChannelsVisible(isVisible);
        }

        public void SetOnlyCleanChannelsVisible(bool isVisible)
        {
            ChartViewModel.SetCleanChannelsVisible(isVisible);
        }

        public bool AreAllOriginalChannelsVisible()
        {
            return ChartViewModel.AreAllOriginalChannelsVisible();
        }

        public bool AreAllCleanChannelsVisible()
        {
            return ChartViewModel.AreAllCleanChannelsVisible();
        }

        public bool AreAllOriginalAndCleanChannelsVisible()
        {
            return ChartViewModel.AreAllOriginalAndCleanChannelsVisible();
        }

        /// <summary>
        /// Each case toggles one group of channels: if every channel in it is visible they are all
        /// hidden, otherwise all are shown. Any other filter type changes nothing.
        /// </summary>
        public void FeedbackEEGSelectDeselectAllChannels(FeedbackEEGFilterType feedbackEEGFilterType)
        {
            switch (feedbackEEGFilterType)
            {
                case FeedbackEEGFilterType.FilteredOnly:
                    bool areAllOriginalChannelsVisible = AreAllOriginalChannelsVisible();
                    SetOnlyOriginalChannelsVisible(!areAllOriginalChannelsVisible);
                    break;
                case FeedbackEEGFilterType.CleanOnly:
                    bool areAllCleanChannelsVisible = AreAllCleanChannelsVisible();
                    SetOnlyCleanChannelsVisible(!areAllCleanChannelsVisible);
                    break;
                case FeedbackEEGFilterType.FilteredAndClean:
                    bool areAllOriginalAndCleanChannelsVisible = AreAllOriginalAndCleanChannelsVisible();
                    SetOriginalAndCleanChannelsVisible(!areAllOriginalAndCleanChannelsVisible);
                    break;
            }
        }

        /// <summary>
        /// Protected so derived view models raise ChartLoadedEvent themselves, with this instance
        /// as sender.
        /// </summary>
        protected void RaiseChartLoaded()
        {
            ChartLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion EEG Graph
    }
}
