/*
 * In live mode, sends the chosen atlas area to the data processing service as new sub-LORETA
 * options.
 */
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.WPF.Models.DocumentManagers;

namespace MelroTor.WPF.Models.ViewManagers.BrainModels
{
    public class BrainModelLiveViewManager : EEGLiveViewManager
    {
        public BrainModelLiveViewManager(NFServices services) : base(services)
        {
        }

        public void UpdateSelectedAtlasArea(int areaIndex)
        {
            // A new options object is sent on every call; only SelectedAreaIndex is set and the
            // other fields keep their initial values.
            Services.DataProcessingService.SetSubLoretaOptions(new SubLoretaOptions()
            {
                SelectedAreaIndex = areaIndex
            });
        }
    }
}
