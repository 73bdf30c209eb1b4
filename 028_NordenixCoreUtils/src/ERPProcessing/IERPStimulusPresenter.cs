/*
 * ERP stimulus presenter contract: initialize, send indexed warnings or stimuli with visual and go
 * flags, and cease them.
 */
namespace Nordenix.CoreUtils.ERPProcessing
{
    public interface IERPStimulusPresenter : Zalbezo.CascadeProcessing.Contracts.IStim
    {
        void Initialize();
        void SendWarning(bool visual, int warningStimIndex);
        void SendStim(bool go, bool visual, int stimIndex);

        void CeaseWarningOrStim();

    }
}
