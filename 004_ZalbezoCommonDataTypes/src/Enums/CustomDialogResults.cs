namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Button chosen in a custom dialog; None is the default value.
    /// </summary>
    public enum CustomDialogResults
    {
        None = 0,
        OK = 1,
        Ok = OK,
        Cancel = 2,
        Yes = 3,
        No = 4,
        Close = Cancel,
        Button2 = Cancel,
        Button3 = No,
        Button3secondary = Yes,
        Button4tertiary = No,
        Second = Yes,
        Third = No
    }
}
