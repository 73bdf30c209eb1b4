/*
 * Stimulation states from Idle through connecting and executing to Done or NoConnection.
 */
namespace Nordenix.CoreUtils.Stim
{
    public enum StimState
    {
        Idle,
        Connecting,
        ReadyForStim,
        ExecutingStim,
        Done,
        NoConnection
    }
}
