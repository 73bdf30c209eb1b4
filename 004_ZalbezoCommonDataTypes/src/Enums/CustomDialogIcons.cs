/*
 * Icons for a custom dialog, None being 0.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum CustomDialogIcons
    {
        None = 0,
        Information = 1,
        Question = 2,
        Exclamation = 3,
        Stop = 4,
        Warning = 5
    }
}
