/*
 * Settings for a one-input heart-rate block with indicator and output; FromSettings hands these
 * settings and a heart-rate processor from the Nordenix services to the calculator engine.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class HeartRateCalculatorSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Detects Heart Beats, Generates evenly spaced HR signal, generates VLF, LF and HF signals"; }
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

        public int HeartChannelNo { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // Throws InvalidCastException when the services do not implement
            // INordenixCascadeProcessingServices.
            var nordenixServices = (INordenixCascadeProcessingServices) services;
            var processor = nordenixServices.CreateHeartRateProcessor();
            var calculator = new HeartRateCalculatorEngine(this, processor);
            return calculator;
        }

        public override bool Validate(out string msg)
        {
            // Only negative numbers are rejected here; 0 and the default 20 both pass.
            if(HeartChannelNo < 0)
            {
                msg = "Heart Channel Number can not be less than zero.";
                return false;
            }
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            // Applied only when SetDefaults is called; otherwise the field keeps its int default
            // of 0.
            HeartChannelNo = 20;
        }
    }
}
