/*
 * Validates the audio enables, then the visual ones, returning the first failing message; either
 * property left null makes Validate throw NullReferenceException.
 */
namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class StimulationEnable
    {
        public bool Validate(out string msg)
        {
            if (!AudioTaskStimEnable.Validate(out string audioMessage))
            {
                msg = audioMessage;
                return false;
            }
            if (!VisualStimEnable.Validate(out string visualMessage))
            {
                msg = visualMessage;
                return false;
            }
            msg = "";
            return true;
        }

        /// <summary>
        /// ERPTaskBlockSettings also reads the wait array of each directly for its cued-scheme
        /// count.
        /// </summary>
        public TaskStimEnable AudioTaskStimEnable { get; set; }
        
        public TaskStimEnable VisualStimEnable { get; set; }
        
    }
}
