/*
 * MATLAB runtime startup states, and task run outcomes numbered from 1, so zero matches no
 * outcome.
 */
namespace Nordenix.CoreUtils.DataProcessing
{
    public enum MatlabRuntimeState
    {
        NotStarted,
        Initializing,
        Ready,
        Failed
    }


    public enum TaskRunStatus
    {
        NotCarriedOut = 1,
        CarriedOutNotSaved = 2,
        CarriedOutLoaded = 3,
        Overwritten = 4,
        CarriedOutWithoutLicence = 5

    }
}
