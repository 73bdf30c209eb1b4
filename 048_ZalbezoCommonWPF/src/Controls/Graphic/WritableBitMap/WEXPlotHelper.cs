/*
 * Shared mutable scale values; layout sizes convert to pixels by PPI/M.
 */
namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;

public class WEXPlotHelper
{
    public static double MAXY = 1.0;
    public static double M = 96;
    public static double PPI = 96;
}
