using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Table data for the report. Each double array in TableData is one row of values.
    /// </summary>
    public class ReportTabularInformation
    {
        /// <summary>
        /// Table title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Text on the top left corner of the table.
        /// </summary>
        public string TopLeftText { get; set; }

        /// <summary>
        /// Set to true if table represents a Z-score analysis.
        /// </summary>
        public bool IsZScoreData { get; set; }

        /// <summary>
        /// Row label names. The number of this must be the same as the number of tables in TableData.
        /// </summary>
        public List<string> RowLabels { get; set; }

        /// <summary>
        /// Column names. The number of this must be the same for each table contained in TableData.
        /// </summary>
        public List<string> ColumnNames { get; set; }

        /// <summary>
        /// Data.
        /// </summary>
        public List<double[]> TableData { get; set; }
    }
}
