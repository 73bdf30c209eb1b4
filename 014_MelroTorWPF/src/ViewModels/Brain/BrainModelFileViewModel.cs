/*
 * File-based brain model view that colors voxels for a chosen sample range of the open recording.
 * AnalyzeSelection events store the selected window and redraw on a task, and DocumentOpened
 * resets the window. Choosing an atlas area updates the view manager and then redraws. Events
 * arrive through the base subscription, which skips them unless IsComponentAvailable or
 * PassComponentAvailable is set.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.Presenter.Models;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.BrainModels;
using MelroTor.WPF.ViewModels.Base;
using System.Threading.Tasks;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace MelroTor.WPF.ViewModels.Brain
{
    public class BrainModelFileViewModel : BrainBaseViewModel<BrainModelFileViewManager>
    {
        /// <summary>
        /// These are the sample indices of the last analysed selection; both are 0 after a document
        /// opens.
        /// </summary>
        private int _selectedFromIndex;
        private int _selectedToIndex;

        public override string Header => "Brain Model (File)";

        private void ReDraw()
        {
            int from = _selectedFromIndex;
            int to = _selectedToIndex;
            // With no range selected the whole recording is used: a TotalTimeLength of 10 and a
            // SamplingRate of 256 give from 0 and to 2559.
            if (!SelectionHelper.IsRangeSelected(_selectedFromIndex, _selectedToIndex))
            {
                from = 0;
                to = (ViewManager.TotalTimeLength * ViewManager.SamplingRate) - 1; // Use-all
            }

            var colors = ViewManager.CalculateVoxels(from, to);
            UpdateColors(colors);
            UpdateLatestAreaActivity();
        }

        private void UpdateLatestAreaActivity()
        {
            var activity = ViewManager.CalculateActivityLevel();
            // A null activity result keeps the values shown before.
            if (activity != null)
            {
                UpdateLatestAreaActivity(activity);
            }
        }

        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.AnalyzeSelection)
            {
                if (eventArgs.Data is not WindowedSelection seekWindow)
                {
                    return;
                }

                // A selection is ignored when the montage cannot produce a brain map, and the
                // stored range stays unchanged.
                if (!MontageHelper.IsAvailableBrainMap(ViewManager.MontageOptions.OutputSetting.OutputView,
                        ViewManager.MontageOptions.MontageType))
                {
                    return;
                }

                _selectedFromIndex = seekWindow.From;
                _selectedToIndex = seekWindow.To;
                // ReDraw runs on a task, so the voxel calculation does not block this handler,
                // which the base subscribes on the UI thread.
                await Task.Factory.StartNew(ReDraw);
            }
            else if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            {
                _selectedFromIndex = 0;
                _selectedToIndex = 0;
            }
            
        }

        public override void InvalidatePage()
        {
            base.InvalidatePage();
            _updateAtlasAreas();

            var available = IsComponentAvailable;
        }

        private void _updateAtlasAreas()
        {
            UpdateAtlas(ViewManager.GetBrodmanAtlas());
        }

        public void UpdateSelectedAtlasArea(int areaIndex)
        {
            if (!IsComponentAvailable)
            {
                return;
            }

            if (!MontageHelper.IsAvailableBrainMap(ViewManager.MontageOptions.OutputSetting.OutputView,
                 ViewManager.MontageOptions.MontageType))
            {
                return;
            }

            // The area is set on the view manager first so that the redraw, which runs on the
            // caller's thread, uses it.
            ViewManager.SetSubLoretaBrodmanArea(areaIndex);
            ReDraw();
        }
    }
}
