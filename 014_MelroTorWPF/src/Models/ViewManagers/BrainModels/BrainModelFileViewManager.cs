/*
 * Computes brain voxel data and activity levels for the open document with BrainDataCalculator. A
 * new calculator is built on each call from the document's surface data model, the selected area
 * index in settings and a new DSP service. CalculateVoxels remembers its last range and result.
 * CalculateActivityLevel reuses that remembered range, so it follows the latest CalculateVoxels
 * call, or 0 to null before any.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.Scenarios.Document.Calculators;

namespace MelroTor.WPF.Models.ViewManagers.BrainModels
{
    public class BrainModelFileViewManager : FileViewManager
    {
        /// <summary>
        /// True until the first computation, so the first call computes even when its range equals
        /// the defaults.
        /// </summary>
        private bool _notLoadedYet;
        private int _lastFromIndex;
        private int? _lastToIndex;

        /// <summary>
        /// Result of the latest computation, returned as long as the requested range is unchanged.
        /// </summary>
        private double[,]? _lastResult;


        public BrainModelFileViewManager(NFServices services) : base(services)
        {
            _notLoadedYet = true;
        }

        /// <summary>
        /// Recomputes on the first call, when fromIndex changes, or when toIndex changes: null
        /// against a value, or two different values. Example: (0, null) then (0, null) returns the
        /// cached array, while (0, 500) recomputes. Only the range is compared, so a changed area
        /// index or document alone does not trigger a recomputation.
        /// </summary>
        public double[,]? CalculateVoxels(int fromIndex = 0, int? toIndex = null)
        {
            bool shouldRecompute = _notLoadedYet;
            if (!shouldRecompute)
            {
                if (_lastFromIndex != fromIndex)
                {
                    shouldRecompute = true;
                }

                if (_lastToIndex is not null && toIndex is null ||
                    _lastToIndex is null && toIndex is not null)
                {
                    shouldRecompute = true;
                }

                if (_lastToIndex is not null && toIndex is not null &&
                    _lastToIndex!.Value != toIndex)
                {
                    shouldRecompute = true;
                }
            }

            if (!shouldRecompute)
            {
                return _lastResult;
            }

            if (_notLoadedYet)
            {
                _notLoadedYet = false;
            }

            _lastFromIndex = fromIndex;
            _lastToIndex = toIndex;

            var calculator = new BrainDataCalculator(Services.DocumentService.GetViewASurfaceDataModel(), Services.SettingsService.SubLoretaOptions.SelectedAreaIndex, new Zalbezo.Common.Services.DSP.ADSPService());
            _lastResult = calculator.Calculate(fromIndex, toIndex);
            return _lastResult;
        }

        public double[] CalculateActivityLevel()
        {
            var calculator = new BrainDataCalculator(Services.DocumentService.GetViewASurfaceDataModel(), Services.SettingsService.SubLoretaOptions.SelectedAreaIndex, new Zalbezo.Common.Services.DSP.ADSPService());

            // res refers to the same array as nCSDRMS, so scaling res by 1000 in place also
            // changes the returned array; a null result skips the scaling.
            double[] nCSDRMS = calculator.CalculateActivityLevel(_lastFromIndex, _lastToIndex);
            double[]? res = nCSDRMS;
            if (res != null)
            {
                Zalbezo.CoreUtils.Helpers.ArrayHelpers.ScalarMultiplyInPlace(res, 1000);
            }
            return nCSDRMS;

        }

        /// <summary>
        /// Creates a calculator only for this call and passes areaIndex to it; the calculator is
        /// not kept afterwards.
        /// </summary>
        public void SetSubLoretaBrodmanArea(int areaIndex)
        {

            var calculator = new BrainDataCalculator(Services.DocumentService.GetViewASurfaceDataModel(), Services.SettingsService.SubLoretaOptions.SelectedAreaIndex, new Zalbezo.Common.Services.DSP.ADSPService());
            calculator.SetSubLoretaBrodmanArea(areaIndex);
        }
    }
}
