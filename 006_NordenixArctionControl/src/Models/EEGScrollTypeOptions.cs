namespace Nordenix.Arction.Control.Models
{
    /// <summary>
    /// Scroll behaviour plus a step length.
    /// </summary>
    public class EEGScrollTypeOptions
    {
        public int StepLength { get; set; }
        public EEGScrollType ScrollType { get; set; }

        /// <summary>
        /// The copy takes only ScrollType, so StepLength is reset to 0.
        /// </summary>
        public EEGScrollTypeOptions DeepCopy()
        {
            var json = new EEGScrollTypeOptions()
            {
                ScrollType = ScrollType,

            };
            return json;
        }
    }
}
