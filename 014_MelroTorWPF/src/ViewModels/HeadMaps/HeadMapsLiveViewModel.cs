/*
 * Shows head maps fed by live power-map calculations during recording, and declares PowerMaps as
 * its required live processing. Each PowerMapUpdateEvent from the view manager is drawn only if it
 * was computed with the current montage options, always as non-z-score maps. Picking a map type
 * sends the matching power variable type to the view manager. A recording mode change resets the
 * maps.
 */
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.HeadMaps;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.Common.DataTypes.Enums;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Enums;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.HeadMaps;

namespace MelroTor.WPF.ViewModels.HeadMaps
{
    public class HeadMapsLiveViewModel : HeadMapsBaseViewModel<HeadMapsLiveViewManager>, IChartStyleViewModel, IEEGLiveProcessingConsumer
    {

        public HeadMapsLiveViewModel()
        {
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }

        public override string Header
        {
            get { return "Head Map (Live)"; }
        }

        public EEGLiveProcessing RequiredLiveProcessing
        {
            get
            {
                return EEGLiveProcessing.PowerMaps;
            }
        }

        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            // The base registrations run first; then true detaches and false attaches the
            // power-map handler.
            base.RegisterViewManagerEvents(shallUnRegister);

            if (shallUnRegister)
            {
                ViewManager.PowerMapUpdateEvent -= ViewManagerOnPowerMapUpdateEvent;
            }
            else
            {
                ViewManager.PowerMapUpdateEvent += ViewManagerOnPowerMapUpdateEvent;
            }
        }

        private void ViewManagerOnPowerMapUpdateEvent(object sender, PowerMapUpdateArgs e)
        {
            // Updates computed with other montage options than the current MontageOptions are
            // dropped.
            if (!e.IsCalculatedWith(ViewManager.MontageOptions)) return;
            SetHeadMaps(e.HeadMaps, false);
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            // Only the model is rebuilt here; maps are drawn again when the next matching update
            // arrives.
            if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
                CreateHeadMapModel();

            if (eventArgs.EventType == CommonInterComponentEventType.ChartStyleUpdated)
            {
                var chartStyle = (ChartStyleDto)eventArgs.Data;
                UpdateChartStyle(chartStyle);
            }
        }

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            // Reset runs before the base handling, the reverse of the file view model's order.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
                Reset();

            base.OnInterComponentEvent(eventArgs);
        }

        public override void OnSelectHeadMapType(object obj = null)
        {
            base.OnSelectHeadMapType(obj);
            // After the base handles the selection, the new type goes to the view manager for
            // later live updates.
            SetPowerMapTypeToOptions();
        }

        private void SetPowerMapTypeToOptions()
        {
            // AbsoluteBandPower is the fallback, so any selection not listed below still requests
            // absolute band power.
            var powerMapType = PowerSpectralVariableType.AbsoluteBandPower;
            switch (SelectedHeadMapSelection) {
                case CustomHeadMapType.AbsolutePowerBand:
                    powerMapType = PowerSpectralVariableType.AbsoluteBandPower;
                    break;
                case CustomHeadMapType.DeltaBased:
                    powerMapType = PowerSpectralVariableType.DeltaBasedRelativePower;
                    break;
                case CustomHeadMapType.ThetaBased:
                    powerMapType = PowerSpectralVariableType.RelativeThetaBasedPower;
                    break;
            }

            ViewManager.UpdatePowerMapType(powerMapType);
        }
    }
}
