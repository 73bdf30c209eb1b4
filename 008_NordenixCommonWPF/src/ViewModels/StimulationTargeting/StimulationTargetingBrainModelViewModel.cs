/*
 * Holds the data for a 3D brain view coloured by targeting power per atlas area. The constructor
 * loads the voxel grid positions, the targeting data and the first atlas from the calculator. It
 * copies that atlas into a display model whose first area is preselected. When an area index is
 * chosen, UpdateSelectedAtlasArea builds a per-voxel column in which every voxel of atlas area i
 * gets the power value i from the chosen targeting pair, then publishes it as Colors.
 */
using System.Linq;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Zalbezo.Common.Inverse.Targeting;
using Zalbezo.Common.WPF.Helpers;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.WPF.ViewModels.Base;

namespace Nordenix.Common.WPF.ViewModels.StimulationTargeting
{
    public class StimulationTargetingBrainModelViewModel : NordenixViewModelBase
    {
        #region Constructors

        public StimulationTargetingBrainModelViewModel()
        {
            var desikan = new LCMV5003Calculator();
            // Voxel positions come from the calculator's grid and are normalised by the helper
            // before being exposed for display.
            Locations = BrainModel3DHelper.NormalizeAndSetLocations(desikan.GridLoc);
            // Pairs from this data are indexed by the area index passed to CalculateVoxels.
            _targetingData = new TargetingHelper().GetTargetingData();
            UpdateAtlas(_getDesikanKilianyAtlas());
        }

        #endregion Constructors

        #region Properties

        public double[,] Colors { get; set; }
        public double[,] Locations { get; set; }

        public BrainModelAtlas DesikanKillianyAtlas { get; set; }
        public double[] LatestActivity { get; set; }

        #endregion Properties

        #region Fields

        private double[,] _lastResult;
        private readonly TargetingData _targetingData;

        #endregion Fields

        #region Methods

        private BaseAtlas _getDesikanKilianyAtlas()
        {
            // Takes the first atlas of a newly created calculator.
            return new LCMV5003Calculator().Atlases[0];
        }

        protected void UpdateLatestAreaActivity(double[] activity)
        {
            LatestActivity = activity;
            RaisePropertyChanged(nameof(LatestActivity));
        }

        protected void UpdateColors(double[,] colors)
        {
            Colors = colors;
            RaisePropertyChanged(nameof(Colors));
        }

        protected void UpdateAtlas(BaseAtlas atlas)
        {
            if (atlas == null)
            {
                return;
            }

            // Copies the area names and voxel index arrays into the display model; the index
            // arrays are assigned, not rebuilt.
            DesikanKillianyAtlas = new BrainModelAtlas
                {
                    Name = atlas.Name,
                    Areas = atlas.Areas.Select(x => new BrainModelAtlasArea
                        {
                            Name = x.AreaName,
                            VoxelIndices = x.VoxelIndices
                        })
                        .ToList()
                };

            // Preselects the first area by name so the view starts with a selection.
            DesikanKillianyAtlas.Selected = atlas.Areas[0].AreaName;

            RaisePropertyChanged(nameof(DesikanKillianyAtlas));
        }

        public void UpdateSelectedAtlasArea(int areaIndex)
        {
            var result = CalculateVoxels(areaIndex, DesikanKillianyAtlas);
            UpdateColors(result);
        }

        public double[,] CalculateVoxels(int index, BrainModelAtlas atlas)
        {
            // A new 5003-by-1 array is made on every call, so earlier colours never carry over.
            // Any index below 0 returns it all zeros.
            _lastResult = new double[5003, 1];

            if (index > -1)
            {
                var vector = _targetingData.Pairs[index].Powers;

                for (var i = 0; i < atlas.Areas.Count; i++)
                {
                    var area = atlas.Areas[i];

                    for (var j = 0; j < area.VoxelIndices.Length; j++)
                    {
                        // For example, if area i = 2 has VoxelIndices {10, 11} and Powers[2] =
                        // 0.7, rows 10 and 11 become 0.7. Voxels in no area stay 0, and a voxel
                        // listed in two areas keeps the later area's value.
                        _lastResult[area.VoxelIndices[j], 0] = vector[i];
                    }
                }
            }

            return _lastResult;
        }

        #endregion Methods
    }
}
