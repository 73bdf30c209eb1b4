/*
 * Declares a converter that applies a montage output setting to channel data, given either as a
 * 2-D array or as a list of arrays, and gives the matching output labels keyed by int.
 */
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes;

namespace Nordenix.Common.CascadeProcessing
{
    public interface IMontageConverter
    {
        double[,] Convert(double[,] data, MontageOutputSetting outputSetting);
        List<double[]> Convert(List<double[]> data, MontageOutputSetting outputSetting);
        Dictionary<int, string> GetOutputLabels(MontageOutputSetting outputSetting);
    }
}
