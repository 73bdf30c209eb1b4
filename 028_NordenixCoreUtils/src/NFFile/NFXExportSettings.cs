/*
 * Holds an export's options: the target path, filtering, montage, and which part of the data to
 * take, either selected marker labels or an index window.
 */
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.PowerProcessing;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.NFFile
{
    public class NFXExportSettings
    {
        public string FilePath { get; set; }
        public BasicFilteringOptions FilteringSettings { get; set; }
        public MontageOutputSetting MontageSetting { get; set; }

        public List<int> SelectedMarkerLabels { get; set; } = null;
        public int IndexMin { get; set; }
        public int IndexMax { get; set; }
        /// <summary>
        /// Derived on each read. Selected labels win, then an index window, where IndexMin of -1
        /// means no window. IndexMin defaults to 0, so a new instance reports FreeSelection until
        /// IndexMin is set to -1.
        /// </summary>
        public AnalysisTimeType TimeType
        {
            get
            {
                if (SelectedMarkerLabels != null)
                    return AnalysisTimeType.SelectedMarkers;
                if (IndexMin != -1)
                    return AnalysisTimeType.FreeSelection;
                return AnalysisTimeType.WholeData;
            }
        }
        public int? BoundaryMarkerLabelId { get; set; }
        public MontageType MontageType { get; set; }
        public List<int> AverageReferenceExcludedChannels { get; set; }
    }
}
