/*
 * Common base for the live and file brain model views. It holds the voxel positions, per-voxel
 * colors, latest area activity and atlas that the view binds to, and each protected Update method
 * stores a new value and raises its change notification. Locations is computed in the constructor,
 * while the other values come later from subclasses.
 */
using System.Linq;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.Common.WPF.Helpers;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.Brain
{
    public class BrainBaseViewModel<T> : NordenixDocumentComponent<T> where T : NFViewManagerBase
    {
        public double[,] Colors { get; set; }
        public double[,] Locations { get; set; }
        public BrainModelAtlas BrodmanAtlas { get; set; }
        public double[] LatestActivity { get; set; }

        protected BrainBaseViewModel()
            : base()
        {
            // Voxel positions come from the Loreta2394 grid and are normalized once per instance.
            var calculator = new Loreta2394Calculator();
            Locations = BrainModel3DHelper.NormalizeAndSetLocations(calculator.GridLoc);
        }

        protected virtual void UpdateLatestAreaActivity(double[] activty)
        {
            LatestActivity = activty;
            RaisePropertyChanged(nameof(LatestActivity));
        }

        protected void UpdateColors(double[,] colors)
        {
            Colors = colors;
            RaisePropertyChanged(nameof(Colors));
        }

        protected virtual void UpdateAtlas(BaseAtlas atlas)
        {
            // A null atlas leaves the previous BrodmanAtlas in place and raises no notification.
            if (atlas == null)
            {
                return;
            }


            var settings = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            BrodmanAtlas = new BrainModelAtlas
            {
                Name = atlas.Name,
                Areas = atlas.Areas.Select(x => new BrainModelAtlasArea { Name = x.AreaName, VoxelIndices = x.VoxelIndices }).ToList()
            };

            // A negative SelectedAreaIndex leaves Selected unset; otherwise the index picks an
            // area name, so 2 selects the third entry of atlas.Areas.
            if (settings.SubLoretaOptions.SelectedAreaIndex >= 0)
            {
                BrodmanAtlas.Selected = atlas.Areas[settings.SubLoretaOptions.SelectedAreaIndex].AreaName;
            }
            RaisePropertyChanged(nameof(BrodmanAtlas));
        }
    }
}
