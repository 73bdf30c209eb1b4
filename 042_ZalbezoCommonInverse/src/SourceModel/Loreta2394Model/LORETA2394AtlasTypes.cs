/*
 * Names the atlases of the 2394-voxel model; the settings use the Brodman ordinal to index the
 * calculator's atlases.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using System.ComponentModel;


namespace Zalbezo.Common.Inverse.SourceModel.Loreta2394Model
{
  public enum LORETA2394AtlasTypes
  {
    [Description("Anatomy Major")]
    Major,
    [Description("Anatomy Minor")]
    Minor,
    [Description("Brodman")]
    Brodman
  }
}
