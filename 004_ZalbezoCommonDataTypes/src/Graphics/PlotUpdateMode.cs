/*
 * Plot update modes, numbered 0 to 2.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public enum PlotUpdateMode
    {
        Overwrite = 0,
        ClearAndRedraw = 1,
        Shift = 2
    }
}
