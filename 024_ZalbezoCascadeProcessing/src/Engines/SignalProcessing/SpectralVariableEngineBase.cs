/*
 * Holds a SpectrumInfo field for derived spectral blocks and adds no processing of its own.
 */
namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class SpectralVariableEngineBase:ProcessingBlockBase
    {
        protected SpectrumMetaData SpectrumInfo;

        public SpectralVariableEngineBase(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }
    }
}
