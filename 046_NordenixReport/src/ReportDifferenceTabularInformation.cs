using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Adds data that is printed next to the main tables, for example before and after values.
    /// </summary>
    public class ReportDifferenceTabularInformation: ReportTabularInformation
    {
        /// <summary>
        /// Data which is to be written side by side together with the tables in TableData
        /// </summary>
        public List<List<double[]>> PostTablesData { get; set; }
    }
}
