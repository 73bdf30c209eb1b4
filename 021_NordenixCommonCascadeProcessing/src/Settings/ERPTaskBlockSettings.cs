/*
 * Settings for an ERP task block that has an indicator but no input ports and no output.
 * FromSettings builds the engine from these settings, a timer from the base services and a
 * stimulator from the Nordenix services. Validate checks the go probability, the stimulus time,
 * the stimulation enables and, for the cued scheme, the wait stimulations, returning at the first
 * failure.
 */
using System;
using System.Linq;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Stimulation;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class ERPTaskBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "..."; }
        }

        public override bool HasIndicator
        {
            get { return true; }
        }

        public override int MaxPortCount
        {
            get { return 0; }
        }

        public override bool HasOutput
        {
            get { return false; }
        }

        public Zalbezo.Common.DataTypes.Enums.ERPTaskScheme ERPTaskScheme { get; set; }

        public StimulationEnable StimulationEnables { get; set; }

        public double GoProbability { get; set; }

        public double VisualStimProbability { get; set; }

        public int WarningOrStimTime { get; set; }


        public int OddBallPeriod { get; set; }


        public string ERPMarkerStreamUniqueName { get; set; }

        public int NoMouseClickThreshold { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            var nordenixServices = (INordenixCascadeProcessingServices) services;
            return new ERPTaskEngine(this, services.CreateTimer(), nordenixServices.CreateStim());
        }

        public override bool Validate(out string msg)
        {
            // Both bounds are inclusive, so 0 and 1 pass.
            if (GoProbability < 0 || GoProbability > 1)
            {
                msg = "Go-Stimulus Probability must be between [0,1]";
                return false;
            }

            // Inclusive range in milliseconds: 100 and 1000 pass, 99 fails.
            if (WarningOrStimTime < 100 || WarningOrStimTime > 1000)
            {
                msg = "Stimulus Time must be between [100-1000] ms.";
                return false;
            }

            // SetDefaults never assigns StimulationEnables, so it must be set before Validate runs
            // or this call throws NullReferenceException.
            if (!StimulationEnables.Validate(out string errMessage))
            {
                msg = errMessage;
                return false;
            }
    

            if (ERPTaskScheme == ERPTaskScheme.CuedGoNoGo)
            {
                // Counts true entries: [true, false, true] gives 2 and passes, [true, false] gives
                // 1 and fails; audio is checked before visual.
                if (StimulationEnables.AudioTaskStimEnable.EnabledWaitStimulations.Count(x=>x) <= 1)
                {
                    msg = "Enable at least two audio wait stimulations for cued scheme.";
                    return false;
                }
                if (StimulationEnables.VisualStimEnable.EnabledWaitStimulations.Count(x => x) <= 1)
                {
                    msg = "Enable at least two visual wait stimulations for cued scheme.";
                    return false;
                }
            }

            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            GoProbability = 0.5;
            VisualStimProbability = 1;
            WarningOrStimTime = 200;
            // The enum's zero value; StimulationEnables, OddBallPeriod and the other fields keep
            // whatever they already hold.
            ERPTaskScheme = default(Zalbezo.Common.DataTypes.Enums.ERPTaskScheme);
        }
    }
}
