/*
 * Stimulus presenter that initializes, shows a warning or a go or no-go stimulus by index, visual
 * or not, and then ceases it.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IStim
    {
        void Initialize();
        void SendWarning(bool visual, int warningStimIndex);

        void SendStim(bool go, bool visual, int stimIndex);

        void CeaseWarningOrStim();
    }
}
