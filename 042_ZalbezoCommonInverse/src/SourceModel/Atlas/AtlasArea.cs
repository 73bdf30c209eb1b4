/*
 * One atlas region: its name, the grid voxels it covers, and the voxel nearest its centroid,
 * stored both as a grid index and as a position in VoxelIndices.
 */
using System.Xml.Serialization;

namespace Zalbezo.Common.Inverse.SourceModel.Atlas
{
    public class AtlasArea
    {
        public string AreaName { get; set; }
        public int[] VoxelIndices { get; set; }
        public int CenterVoxelIndex { get; set; }
        public int CenterVoxelLocalIndex { get; set; }
    }
}
