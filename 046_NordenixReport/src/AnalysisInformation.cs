using System;

namespace Nordenix.Report
{
    /// <summary>
    /// Analysis details printed on the report.
    /// </summary>
    public class AnalysisInformation
    {
        /// <summary>
        /// Stored as free text; this type puts no rule on its values.
        /// </summary>
        public string PowerAnalysisType { get; set; }
        /// <summary>
        /// Length of the data that was analysed.
        /// </summary>
        public TimeSpan AnalysisTimeSpan { get; set; }

        /// <summary>
        /// Will hold montage names such as ((A1 A2), AVG_REF, (EO_ref, EC_)), 
        /// Meaning that first two electrodes are part of A1A2 montage, others are part of AVG_REF montage and the last 2 are part of 
        /// EO_ref and EC montages respectiveley.
        /// </summary>
        public string Montage { get; set; }

        /// <summary>
        /// Channel view name as printed.
        /// </summary>
        public string ChannelViewType { get; set; }
    }
}
