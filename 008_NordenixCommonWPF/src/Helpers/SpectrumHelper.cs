/*
 * Builds default axis info for a spectrum: Y from 0 to 100 and X from 0, stepping by the gap
 * between the first two frequencies, so FreqAxis needs at least two points.
 */
using System.Windows;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.PowerProcessing;

namespace Nordenix.Common.WPF.Helpers;

public static class SpectrumHelper
{
    public static SpectrumAxisInfo GetDefaultMetadata(SpectrumData result)
    {
        return new SpectrumAxisInfo()
        {
            YMin = 0,
            YMax = 100,
            XMin = 0,
            DeltaX = result.FreqAxis[1] - result.FreqAxis[0],
            XUnit = string.Empty,
        };
    }
}
