/*
 * Button sets for a custom dialog.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum CustomDialogButtons
    {
        OK = 0,
        OKCancel = 1,
        YesNo = 2,
        YesNoCancel = 3
    }
}
