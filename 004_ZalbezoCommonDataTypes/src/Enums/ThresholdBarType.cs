/*
 * Threshold bar directions: Increase, Decrease or Between.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum ThresholdBarType
    {
        Increase = 0,
        Decrease = 1,
        Between = 2
    }
}
