/*
 * Lists ways to reduce an area's voxels to one value; only the first two carry display names.
 */
using System.ComponentModel;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;


namespace Zalbezo.Common.Inverse.SourceModel
{ 
    public enum VoxelCalculationType
  {
    [Description("Use Center Voxel")]
    CenterVoxel,
    [Description("Average Voxels")]
    Average,
    SumOfVoxelsMagnitude
  }
}
