/*
 * In live mode, sends a new PowerMapOptions holding only the chosen power spectral variable type
 * to the data processing service.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Zalbezo.Common.DataTypes.Enums;
using MelroTor.Scenarios.DataProcessing;

namespace MelroTor.WPF.Models.ViewManagers.HeadMaps
{
    public class HeadMapsLiveViewManager : EEGLiveViewManager
    {
        public HeadMapsLiveViewManager(NFServices services) : base(services)
        {
        }

        public void UpdatePowerMapType(PowerSpectralVariableType type)
        {
            // A fresh options object on each call; fields other than Type keep their initial
            // values.
            PowerMapOptions powerMapOptions = new PowerMapOptions
            {
                Type = type
            };

            base.Services.DataProcessingService.SetPowerMapOptions(powerMapOptions);
        }
    }
}
