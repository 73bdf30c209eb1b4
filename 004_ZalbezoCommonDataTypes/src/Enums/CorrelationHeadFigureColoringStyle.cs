/*
 * Two coloring styles for correlation head figures.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum CorrelationHeadFigureColoringStyle
    {
        Independent = 0,
        Average = 1
    }
}
