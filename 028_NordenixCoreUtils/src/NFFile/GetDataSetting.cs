/*
 * Settings objects that describe how data is to be fetched: filtering, montage choice and output,
 * plus the channels left out of an average reference. GetMarkerDataSetting adds a list of marker
 * label ids on top of the same settings.
 */
using System.Collections.Generic;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.NFFile
{
    public class GetMarkerDataSetting : GetDataSetting
    {
        #region Properties

        /// <summary>
        /// Marker label ids to include; the property keeps its lowercase name as it stands.
        /// </summary>
        public List<int> selectedMarkerLabels { get; set; }
        #endregion
    }

    public class GetDataSetting
    {
        #region Properties
        public BasicFilteringOptions FilterSettings { get; set; }
        public MontageOutputSetting MontageOutput { get; set; }
        public MontageType Montage { get; set; }
        public List<int> AverageReferenceExcludedChannels { get; set; }
        #endregion
    }
}
