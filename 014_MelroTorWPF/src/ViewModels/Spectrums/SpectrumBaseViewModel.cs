/*
 * Builds the shared base for the power-spectrum views around one SpectrumViewModel chart model
 * (SVM), which the constructor creates with the recording flag, channel colour updates and line
 * series. When it is built, the base asks other combined-spectrum components to report their
 * channel visibilities. It then relays this chart's visibility changes through the event
 * aggregator and writes chart messages to the user-action log. Styles reach the chart either
 * through a direct call or through ChartStyleUpdated events, and disposal releases the chart after
 * the base component.
 */
namespace MelroTor.WPF.ViewModels.Spectrums
{
    #region Using Directives

    using Zalbezo.Common.DataTypes;
    using Zalbezo.Common.DataTypes.Enums;
    using Zalbezo.Common.DataTypes.Events;
    using Zalbezo.Common.ViewModels.Base;

    using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
    using Nordenix.Arction.Control.RealtimeSpectrum;
    using Nordenix.Common.WPF.Helpers;
    using Nordenix.Common.WPF.Models.Events;
    using Nordenix.Common.WPF.Models.ViewManagers.Base;
    using Nordenix.Common.WPF.ViewModels.Base;
    using MelroTor.WPF.ViewModels.Base;

    using System;
    using MelroTor.WPF.Models.ViewManagers;
    using Nordenix.CoreUtils.PowerProcessing;
    using Nordenix.Common.Scenarios.Helpers;
    using Nordenix.CoreUtils.NFFile;
    using Nordenix.Common.CascadeProcessing.Settings;
    using Nordenix.Common.CascadeProcessing;
    using Zalbezo.CoreUtils.Helpers;
    using System.Windows;
    #endregion



    /// <summary>
    ///     Provides services and properties to present EEG power spectrums in various ways.
    /// </summary>
    public class SpectrumBaseViewModel<T> : NordenixDocumentComponent<T> where T : NFViewManagerBase
    {
        #region Constructors and Destructors

       
        /// <summary>
        /// Chart model behind the spectrum view; the base constructor creates it before any derived
        /// constructor runs, so subclasses can configure it from their own constructors.
        /// </summary>
        public SpectrumViewModel SVM { get; set; }
        public SpectrumBaseViewModel(bool isRecording)
        {
            SVM = new SpectrumViewModel(isRecordingMode: isRecording, updateChannelColors: true, useAreaSeries: false);
            // Asks the other combined-spectrum components to announce their channel visibilities;
            // SpectrumFileViewModel answers this request with a CombinedSpectrumVisibilityChanged
            // event.
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.CombinedSpectrumRequestChannelCheck);
            SVM.ChartMessageHandler += _chartMessageHandler;
            SVM.ChannelVisibilitiesChangedEvent += _channelVisibilitiesChangedEvent;
            SVM.DataLoadedEvent += _dataLoadedEventHandler;
        }
        private void _dataLoadedEventHandler(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Re-publishes a visibility change made in this chart, so that other spectrum components
        /// can show the same set of channels.
        /// </summary>
        private void _channelVisibilitiesChangedEvent(object sender, ChannelVisibilityEventArgs e)
        {
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.CombinedSpectrumVisibilityChanged, e);
        }

        /// <summary>
        /// Each chart message string goes straight to the user-action log.
        /// </summary>
        private void _chartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }
        /// <summary>
        /// Base cleanup runs first and the chart model is disposed after it, so SVM must not be
        /// touched once this returns.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            SVM.Dispose();
        }
        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Direct entry for styles; the same update also arrives through ChartStyleUpdated events
        /// handled below.
        /// </summary>
        public void UpdateChartStyle(ChartStyleDto styleDto)
        {
            SVM.UpdateChartStyle(styleDto);
        }


        /// <summary>
        /// Delegates entirely to the chart model, which decides whether this selects or clears
        /// every channel.
        /// </summary>
        public void SelectDeselectAllChannels()
        {
            SVM.SelectDeselectAllChannels();
        }

        #endregion

        #region Methods

        /// <summary>
        ///     The on inter component event.
        /// </summary>
        /// <param name="eventArgs">
        ///     The event type.
        /// </param>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            base.OnCommonInterComponentEvent(eventArgs);
            // ChartStyleUpdated carries a ChartStyleDto in Data; any other payload type
            // makes the cast throw.
            switch (eventArgs.EventType)
            {
                case CommonInterComponentEventType.ChartStyleUpdated:
                {
                    var args = (ChartStyleDto)eventArgs.Data;
                    SVM.UpdateChartStyle(args);
                    break;
                }
            }
        }

        #endregion
    }
}
