namespace Nordenix.Common.Cloud.Models
{
    /// <summary>
    /// One row in the stimulation sessions list of the clinician feedback.
    /// </summary>
    public class StimulationSessionEntry
    {
        public string Database { get; set; }
        public string Table { get; set; }
        /// <summary>
        /// Defaults to 30 minutes, matching the feedback entry's session default.
        /// </summary>
        public int DurationMinutes { get; set; } = 30;
    }
}
