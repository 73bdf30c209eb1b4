namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Buttons offered by a custom dialog.
    /// </summary>
    public enum CustomDialogButtons
    {
        OK = 0,
        Ok = OK,
        OnlyClose = OK,
        OKCancel = 1,
        OkCancel = OKCancel,
        Ok_Cancel = OKCancel,
        YesNo = 2,
        Yes_No = YesNo,
        YesNoCancel = 3,
        Yes_No_Cancel = YesNoCancel
    }
}
