/*
 * Lists the atlases of the 15K-voxel model as an enum, giving each entry a display name through
 * DescriptionAttribute, so selectors can show readable labels.
 */
using System;
using System.ComponentModel;
using System.Text.Json;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel
{
  public enum LORETA15KAtlasTypes
  {
    [Description("Broadman Atlas")]
    Brodmann,
    [Description("Talairach Modified")]
    TdModified,
    [Description("MNI Version 4")]
    MNIV4
  }
}
