/*
 * Options for Reset: the areas or voxels to compute and the output kind; Reset overwrites
 * SelectedVoxels for area output.
 */
using System.Collections.Generic;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;

namespace Zalbezo.Common.Inverse.SourceModel
{
    public class SourceCalculationSettings
    {
        public List<LORETAOutputSelection> OutputSelections { get; set; }
        public int[] SelectedVoxels { get; set; }
        public VoxelOutputType VoxelOutput { get; set; }
        public TimeOutputType TimeOutput { get; set; }
    }
}
