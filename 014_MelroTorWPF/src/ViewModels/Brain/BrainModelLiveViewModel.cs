/*
 * Live brain model view fed by Loreta live processing. View manager events push voxel colors and
 * per-band area activity into the base properties. The atlas is reloaded on page invalidation and
 * when recording starts or its mode changes, and area selection is forwarded to the view manager
 * rather than redrawn here.
 */
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.BrainModels;

namespace MelroTor.WPF.ViewModels.Brain
{
    public class BrainModelLiveViewModel : BrainBaseViewModel<BrainModelLiveViewManager>, IEEGLiveProcessingConsumer
    {
        public override string Header => "Brain Model (Live)";

        /// <summary>
        /// Declares, through IEEGLiveProcessingConsumer, that this view needs Loreta processing.
        /// </summary>
        public EEGLiveProcessing RequiredLiveProcessing => EEGLiveProcessing.Loreta;

        /// <summary>
        /// True detaches both handlers and false attaches them; in both cases the base registration
        /// runs first.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);

            if (shallUnRegister)
            {
                ViewManager.BrainUpdateEvent -= _viewManager_BrainUpdateEvent;
                ViewManager.AreaActivityUpdateEvent -= _viewManager_AreaActivityUpdateEvent;
            }
            else
            {
                ViewManager.BrainUpdateEvent += _viewManager_BrainUpdateEvent;
                ViewManager.AreaActivityUpdateEvent += _viewManager_AreaActivityUpdateEvent;
            }
        }

        private void _viewManager_AreaActivityUpdateEvent(object sender, AreaActivityUpdateArgs e)
        {
            UpdateLatestAreaActivity(e.BandValues);
        }

        private void _viewManager_BrainUpdateEvent(object sender, BrainUpdateArgs e)
        {
            UpdateColors(e.VoxelValues);
        }

        public override void InvalidatePage()
        {
            base.InvalidatePage();
            UpdateAtlasAreas();
        }

        public void UpdateAtlasAreas()
        {
            UpdateAtlas(ViewManager.GetBrodmanAtlas());
        }

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            base.OnInterComponentEvent(eventArgs);

            // The base handler runs first; after it, only these two recording events reload the
            // atlas.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged
                || eventArgs.EventType == InterComponentEventType.RecordingStarted)
            {
                UpdateAtlasAreas();
            }
        }

        public void UpdateSelectedAtlasArea(int areaIndex)
        {
            ViewManager.UpdateSelectedAtlasArea(areaIndex);
        }
    }
}
