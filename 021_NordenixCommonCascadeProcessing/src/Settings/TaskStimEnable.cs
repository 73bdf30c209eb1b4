/*
 * Holds per-stimulus enable flags for the wait, go and no-go phases of one modality. Validate
 * checks the three arrays in that order and stops at the first problem, so its message names only
 * that one.
 */
using System.Linq;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class TaskStimEnable
    {
        public bool[] EnabledWaitStimulations
        {
            get;
            set;
        }
        public bool[] EnabledGoStimulations
        {
            get; set;
        }
        public bool[] EnabledNoGoStimulations
        {
            get; set;
        }

        public bool Validate(out string msg)
        {
            // Each array must pass two tests in turn: the IsNullOrEmpty helper must report false,
            // then at least one flag must be true.
            if (CollectionHelper.IsNullOrEmpty(EnabledWaitStimulations))
            {
                msg = "Number of wait stimulations must be more than zero.";
                return false;
            }

            // [false, false] fails here with the "at least one" message and the go and no-go
            // arrays are never examined; [false, true] passes.
            if (!EnabledWaitStimulations.Any(b=>b))
            {
                msg = "At least one wait stimulation must be enabled.";
                return false;
            }

            if (CollectionHelper.IsNullOrEmpty(EnabledGoStimulations))
            {
                msg = "Number of go stimulations must be more than zero.";
                return false;
            }

            if (!EnabledGoStimulations.Any(b => b))
            {
                msg = "At least one go stimulation must be enabled.";
                return false;
            }

            if (CollectionHelper.IsNullOrEmpty(EnabledNoGoStimulations))
            {
                msg = "Number of no-go stimulations must be more than zero.";
                return false;
            }

            if (!EnabledNoGoStimulations.Any(b => b))
            {
                msg = "At least one no-go stimulation must be enabled.";
                return false;
            }
            msg = "";
            return true;
        }
    }
}
