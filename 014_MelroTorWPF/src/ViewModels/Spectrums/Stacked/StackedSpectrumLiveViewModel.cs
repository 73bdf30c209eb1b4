/*
 * Shows stacked power spectra live from the recording view manager, with one chart per channel
 * view model. SpectrumUpdateEvent passes each update, after optional thinning, to QueueRender.
 * QueueRender keeps only the newest spectrum in _pendingSpectrum and uses the _isRenderQueued flag
 * so at most one RenderPending call waits on the dispatcher. On the UI thread, RenderPending drops
 * a spectrum calculated with other montage options, applies a changed axis and feeds the power
 * data. Mode changes, document opening and disposal clear the pending spectrum, and a recording
 * start clears _axis so that the next spectrum reapplies its axis.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;
using MelroTor.Scenarios.Recording;
using SpectrumAxisInfo = Nordenix.CoreUtils.DataProcessing.SpectrumAxisInfo;
using MontageOptions = Nordenix.CoreUtils.DataProcessing.MontageOptions;

namespace MelroTor.WPF.ViewModels.Spectrums.Stacked
{
    public class StackedSpectrumLiveViewModel : StackedSpectrumBaseViewModel<EEGLiveViewManager>, IChartStyleViewModel
    {
        #region Constructor

        public StackedSpectrumLiveViewModel() : base(true)
        {
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }
        #endregion

        #region Private members

        /// <summary>
        /// Compared by reference against each update's axis; a different axis object, or null after
        /// a recording start, triggers _updateAxis.
        /// </summary>
        private SpectrumAxisInfo _axis;
        /// <summary>
        /// When there are more than 20 channel view models, every other update with an unchanged
        /// axis is skipped.
        /// </summary>
        private const int ManyChannelsThreshold = 20;

        /// <summary>
        /// Incremented in the thinning check, where only even values pass: 0 renders, 1 is skipped,
        /// 2 renders.
        /// </summary>
        private int _spectrumCounter;


        /// <summary>
        /// Holds the most recent spectrum update that has not been consumed yet.
        /// Replaced on every IO event so that only the latest spectrum is kept
        /// while the UI thread is busy.
        /// </summary>
        private SpectrumUpdateArgs _pendingSpectrum;

        /// <summary>
        /// 0 = no render queued, 1 = render queued on the dispatcher.
        /// </summary>
        private int _isRenderQueued;

        #endregion

        #region Overrides

        public override string Header => "Stacked Spectrum Analysis (Live)";

        /// <summary>
        /// Base registration runs first, then the two view manager handlers are attached or
        /// detached as a pair.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);

            if (shallUnRegister)
            {
                ViewManager.SpectrumUpdateEvent -= _viewManager_SpectrumUpdateEvent;
                ViewManager.RecordingStartedEvent -= _viewManager_RecordingStartedEvent;
                return;
            }

            ViewManager.SpectrumUpdateEvent += _viewManager_SpectrumUpdateEvent;
            ViewManager.RecordingStartedEvent += _viewManager_RecordingStartedEvent;
        }

        #endregion

        #region Inter Component Events

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            // A mode change drops any queued spectrum, so data from the previous mode isn't drawn
            // by a pending render.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                Interlocked.Exchange(ref _pendingSpectrum, null);
                UpdateChannelNames();
            }

            if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            {
                UpdateChannelNames();
                ResetData();
            }

            // Data is a bool; when it is true the charts are also blanked with null data.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                if (!(bool)eventArgs.Data)
                {
                    return;
                }
                UpdateChannelNames();
                ResetData();
            }
        }
        #endregion Inter Component Events

        #region Internals

        private void ResetData()
        {
            Interlocked.Exchange(ref _pendingSpectrum, null);
            FeedData(GenerateNullData());
        }

        private void _viewManager_RecordingStartedEvent(object sender, RecordingStartedArgs e)
        {
            // force update axis
            _axis = null;
        }
        private void _updateAxis(SpectrumAxisInfo axis)
        {
            _axis = axis;
            UpdateAxis(axis);
            UpdateChannelNames();
        }

        /// <summary>
        /// Thinning applies only when the axis object is unchanged. An update with a new axis
        /// always reaches QueueRender, so the axis is applied even while the control is not loaded.
        /// </summary>
        private void _viewManager_SpectrumUpdateEvent(object sender, SpectrumUpdateArgs e)
        {
            if (ReferenceEquals(_axis, e.Axis))
            {
                if (!Loaded)
                {
                    // axis unchanged and the control is not visible – nothing to do
                    return;
                }

                if (ChannelVMList.Count > ManyChannelsThreshold)
                {
                    // skip every other spectrum for large channel counts
                    if (_spectrumCounter++ % 2 != 0)
                    {
                        return;
                    }
                }
            }

            QueueRender(e);
        }

        /// <summary>
        /// Stores the latest spectrum and makes sure exactly one render pass is pending
        /// on the UI dispatcher. This decoupling keeps the I/O thread non-blocking.
        /// </summary>
        private void QueueRender(SpectrumUpdateArgs spectrum)
        {
            Interlocked.Exchange(ref _pendingSpectrum, spectrum);

            if (Interlocked.CompareExchange(ref _isRenderQueued, 1, 0) != 0)
            {
                // a render pass is already queued – it will pick up the latest spectrum
                return;
            }

            // Background priority lets input and layout work run before the render.
            Application.Current?.Dispatcher.InvokeAsync(RenderPending, DispatcherPriority.Background);
        }

        /// <summary>
        /// Runs on the UI thread. Consumes the latest pending spectrum (if any) and renders it.
        /// </summary>
        private void RenderPending()
        {
            // The flag is cleared before the spectrum is taken, so an update stored after this
            // point queues a new pass instead of waiting with no render scheduled.
            Interlocked.Exchange(ref _isRenderQueued, 0);

            var spectrum = Interlocked.Exchange(ref _pendingSpectrum, null);
            if (spectrum == null)
            {
                return;
            }

            var montage = ViewManager.MontageOptions;
            // Spectra computed with montage options other than the current ones are discarded.
            if (!spectrum.IsCalculatedWith(montage))
            {
                return;
            }

            // The axis is applied before the Loaded check so that it stays current while the
            // control is hidden.
            if (!ReferenceEquals(_axis, spectrum.Axis))
            {
                _updateAxis(spectrum.Axis);
            }

            if (!Loaded)
            {
                return;
            }

            // In the combined A-and-B view the power is mapped to view A; other views feed it
            // unchanged.
            var multiChannelsOfDoubles = montage.OutputSetting.OutputView == Nordenix.Common.CascadeProcessing.ChannelViewType.ViewAAndB ?
                Nordenix.Common.CascadeProcessing.NFChannelMapInfo.GetViewFromView(spectrum.Power, Nordenix.Common.CascadeProcessing.ChannelViewType.ViewAAndB, Nordenix.Common.CascadeProcessing.ChannelViewType.ViewA, montage.MontageType)
                : spectrum.Power;

            FeedData(multiChannelsOfDoubles, true);
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// When the component is available, this reapplies the last spectrum's axis, which also
        /// refreshes the channel names, or refreshes only the names if no spectrum has arrived yet.
        /// </summary>
        public override void InvalidatePage()
        {
            base.InvalidatePage();
            if (IsComponentAvailable)
            {
                var spectrum = ViewManager.LastSpectrum;
                if (spectrum != null)
                {
                    _updateAxis(spectrum.Axis);
                }
                else
                {
                    UpdateChannelNames();
                }
            }
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Drops any pending spectrum before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            Interlocked.Exchange(ref _pendingSpectrum, null);
            base.Dispose();
        }
        #endregion

        #region Template size

        public override double MinRequiredTemplateWidth => 600;

        public override double MinRequiredTemplateHeight => 500;

        #endregion
    }
}
