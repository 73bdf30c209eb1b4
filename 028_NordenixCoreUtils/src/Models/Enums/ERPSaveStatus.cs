/*
 * Save states of ERP data, numbered from 1 so zero matches none.
 */
namespace Nordenix.CoreUtils.Models.Enums
{

    public enum ERPSaveStatus
    {
        Empty = 1,
        New,
        LoadedNotUpdated,
        LoadedUpdated,
        SavedAsTemporary,
    }

}
