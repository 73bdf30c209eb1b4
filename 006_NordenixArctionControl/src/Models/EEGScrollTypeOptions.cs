/*
 * Holds a scroll type and a step length. Reassigning properties on a DeepCopy result never alters
 * the instance it was copied from.
 */
namespace Nordenix.Arction.Control.Models
{
    public class EEGScrollTypeOptions
    {
        public int StepLength { get; set; }
        public EEGScrollType ScrollType { get; set; }

        /// <summary>
        /// The copy takes both ScrollType and StepLength.
        /// </summary>
        public EEGScrollTypeOptions DeepCopy()
        {
            return new EEGScrollTypeOptions()
            {
                ScrollType = ScrollType,
                StepLength = StepLength,
            };
        }
    }
}
