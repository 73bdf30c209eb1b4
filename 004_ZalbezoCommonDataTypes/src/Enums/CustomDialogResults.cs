/*
 * Results of a custom dialog, None being 0.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum CustomDialogResults
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }
}
