/*
 * Configures an amplitude spectral variable block for time-domain input with the Nordenix band set
 * and creates NordenixAmplitudeSpectralVariableEngine from it. CheckConnectionValidity flags
 * exactly one kind of upstream block.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Settings
{
    #region using
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Contracts;
    using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
    using Zalbezo.Common.DataTypes.Enums;
    using Nordenix.Common.CascadeProcessing;
    using Nordenix.CoreUtils.CascadeProcessing.Engines;
    #endregion using

    public class NordenixAmplitudeSpectralVariableEngineSettings : AmplitudeSpectralVariableSettings
    {
        #region interface
        public override string Description => "Computes an amplitude spectral variable type (Band Total Power, Relative Power or power ratio) from input time domain data.\nConnect this  block to the output of a buffer.";
        #endregion interface

        #region ctor
        /// <summary>
        /// Works on time-domain data with the Nordenix band set, so the upstream block is expected
        /// to be a buffer and not an FFT.
        /// </summary>
        public NordenixAmplitudeSpectralVariableEngineSettings()
        {
            base.UseTimeDomainData = true;
            base.BandDefinitions = Zalbezo.Common.DataTypes.Eeg.BandDefinition.NordenixBandDefinitions().Bands;
        }
        #endregion ctor

        #region public overrides

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The engine receives this settings instance, and its calculator is chosen in the
            // engine's own constructor.
            return new NordenixAmplitudeSpectralVariableEngine(this);
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            // The check compares exact types, so only a SpectrumBlockSettings instance is flagged,
            // not a subclass of it. Every other source, buffers included, returns AnyError false
            // with an empty message.
            var ret = false;
            var msg = "";
            if (fromBlock.GetType() == typeof(SpectrumBlockSettings))
            {
                ret = true;
                msg = "Spectral Variable blocks can only be connected to the output of an FFT Block.";
            }
            return new CascadeConnectionError { AnyError = ret, Message = msg };
        }
        #endregion public overrides
    }
}
