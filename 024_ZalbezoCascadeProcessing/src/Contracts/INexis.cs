/*
 * Generic data source extended with commands for the optimizer, an entrainment frequency, separate
 * left and right frequencies, and a suppression range with options.
 */
using Zalbezo.CascadeProcessing.Enums;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface INexis:IGenericDataSource
    {
        void SendCommandOptimizer();
        void SendCommandEntrainFrequency(int frequency);
        void SendCommandDualFrequency(int leftFrequency, int rightFrequency);
        void SendCommandSuppress(NexisSuppressRanges suppressRange, NexisOptions option);
    }
}
