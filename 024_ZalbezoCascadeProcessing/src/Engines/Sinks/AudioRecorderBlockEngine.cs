/*
 * A processing block that passes its settings to the base class and adds no behaviour of its own.
 */
using Zalbezo.CascadeProcessing.Contracts;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class AudioRecorderBlockEngine:ProcessingBlockBase
    {
        public AudioRecorderBlockEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }
    }
}
