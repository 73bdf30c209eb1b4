/*
 * Lifecycle states of an assessment run, plus patient view event codes numbered from 701 upward.
 */
namespace Nordenix.CoreUtils.Ceregram
{
    public enum CeregramState
    {
        Idle,
        Ready2Start,
        Starting,
        Assessment,
        Stopping,
        Done
    }

    public enum PatientViewEventCodes
    {
        Started = 701,
        Cancelled = 702,
        ESC = 703,
        Completed = 704

    }
}
