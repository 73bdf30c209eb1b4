/*
 * Five EEG bands; QeegVariable uses the value as a score-array index.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EEGBand
    {
        Delta = 0,
        Theta = 1,
        Alpha = 2,
        Beta1 = 3,
        Beta2 = 4
    }
}
