/*
 * Gives head map views access to the document's power analysis calculator: whether the latest
 * spectrum is computed, and the head map at a given frequency. Progress events from the calculator
 * are re-raised through this class's own OnProgressEvent with the original sender.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.PowerProcessing;
using Zalbezo.Common.DataTypes.Events;
using System;

namespace MelroTor.WPF.Models.ViewManagers.HeadMaps
{
    public class HeadMapsFileViewManager : FileViewManager
    {
        public event EventHandler<ZalbezoProgressEventArgs>? OnProgressEvent;

        public HeadMapsFileViewManager(NFServices services) : base(services)
        {
            Services.DocumentService.PowerAnalysisCalculator.OnProgressEvent -= PowerAnalysisCalculatorOnOnProgressEvent;
            // Subscribes this instance's handler to calculator progress, which keeps this manager
            // referenced by the calculator.
            Services.DocumentService.PowerAnalysisCalculator.OnProgressEvent += PowerAnalysisCalculatorOnOnProgressEvent;
        }

        public bool IsSpectrumComputed
        {
            get { return Services.DocumentService.PowerAnalysisCalculator.IsLatestAnalysisSpectrumComputed(); }
        }

        public HeadMapData GetHeadMap1Hz(double frequency)
        {
            return Services.DocumentService.PowerAnalysisCalculator.GetHeadMap(frequency);
        }

        private void PowerAnalysisCalculatorOnOnProgressEvent(object? sender, ZalbezoProgressEventArgs e)
        {
            OnProgressEvent?.Invoke(sender, e);
        }
    }
}
