/*
 * Save choices: the current file, a new file, or not saving.
 */
namespace Zalbezo.CoreUtils.Enums
{
    public enum SaveStatus
    {
        SaveFile,
        SaveNewFile,
        DoNotSave
    }
}
