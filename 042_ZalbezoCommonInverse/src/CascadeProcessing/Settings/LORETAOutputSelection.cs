/*
 * Describes one atlas area to report and how its voxel magnitudes are combined, and can build a
 * selection for every area of an atlas at once.
 */
using System.Collections.Generic;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace Zalbezo.Common.Inverse.CascadeProcessing.Settings
{
    public class LORETAOutputSelection
    {
        public int AtlasIndex { get; set; }
        public int AreaIndex { get; set; }
        public VoxelCalculationType CalculationType { get; set; }

        /// <summary>
        /// Yields one selection per area in atlas order, with AreaIndex running from 0 to Count-1,
        /// all sharing the given atlas index and calculation type; an empty atlas gives an empty
        /// list.
        /// </summary>
        public static List<LORETAOutputSelection> GetAllAreaSelections(BaseAtlas atlas, int atlasIndex, VoxelCalculationType calculationType)
        {
            var nArea = atlas.Areas.Count;
            var outputSelections = new List<LORETAOutputSelection>(nArea);
            for (var i = 0; i < nArea; i++)
            {
                outputSelections.Add(new LORETAOutputSelection
                {
                    AtlasIndex = atlasIndex,
                    AreaIndex = i,
                    CalculationType = calculationType
                });
            }

            return outputSelections;
        }
    }
}
