/*
 * Names one atlas area to report and how its voxel magnitudes are combined, with a helper that
 * selects every area of an atlas.
 */
using System.Collections.Generic;
using Zalbezo.Common.Inverse.SourceModel.Atlas;

namespace Zalbezo.Common.Inverse.SourceModel
{
    public class SourceOutputSelection
    {
        public int AtlasIndex { get; set; }
        public int AreaIndex { get; set; }
        public VoxelCalculationType CalculationType { get; set; }

        /// <summary>
        /// Yields one selection per area in atlas order, with AreaIndex running from 0 to Count-1,
        /// all with the given atlas index and type; an empty atlas gives an empty list.
        /// </summary>
        public static List<SourceOutputSelection> GetAllAreaSelections(BaseAtlas atlas, int atlasIndex, VoxelCalculationType calculationType)
        {
            var nArea = atlas.Areas.Count;
            var outputSelections = new List<SourceOutputSelection>(nArea);
            for (var i = 0; i < nArea; i++)
            {
                outputSelections.Add(new SourceOutputSelection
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
