/*
 * Settings for a one-input block with indicator and output that builds a spectrum-metrics engine
 * around a heart-rate processor from the Nordenix services. It holds no options of its own, so
 * Validate always succeeds and SetDefaults has nothing to assign.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class HeartSpectrumMetricsSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Calculates the Power Spectral Density and VLF, LF, HF Powers of heart " +
                         "Rate Data.\nConnect this block to the output of a heart rate calculator."; }
        }

        public override bool HasIndicator
        {
            get { return true; }
        }

        public override int MaxPortCount
        {
            get { return 1; }
        }

        public override bool HasOutput
        {
            get { return true; }
        }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // Like the heart-rate calculator, this needs the Nordenix services. The cast throws
            // when they are absent.
            var s = (INordenixCascadeProcessingServices) services;
            // The processor goes straight into the engine constructor; these settings keep no
            // reference to it.
            var engine = new HeartSpectrumMetricsEngine(this, s.CreateHeartRateProcessor());
            return engine;
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
        }
    }
}
