/*
 * Bundles the marker selection, filtering and montage options for processed data. It converts them
 * into the marker-data request used by the file layer and gives copies and value equality.
 */
using Nordenix.CoreUtils.NFFile;
using Zalbezo.CoreUtils.Helpers;
using System;

namespace Nordenix.CoreUtils.DataProcessing
{
    public class SeazonedDataOptions : IEquatable<SeazonedDataOptions>
    {
        /// <summary>
        /// Derived on each read from MarkerLabelIndices through CollectionHelper.IsNullOrEmpty, so
        /// it follows any later change to that list.
        /// </summary>
        public bool AllData => CollectionHelper.IsNullOrEmpty(MarkerLabelIndices);
        public EquatableList<int> MarkerLabelIndices { get; set; }
        public BasicFilteringOptions FilteringOptions { get; set; }
        public MontageOptions MontageSettings { get; set; }

        public bool DataFlipped { get; set; } = false;

        /// <summary>
        /// Assigns the option objects themselves rather than copies, so later edits to
        /// FilteringOptions or MontageSettings show through in the result. MontageSettings must be
        /// non-null.
        /// </summary>
        public GetMarkerDataSetting Convert2MarkerSetting()
        {
            return new GetMarkerDataSetting
            {
                FilterSettings = FilteringOptions,
                MontageOutput = MontageSettings.OutputSetting,
                Montage = MontageSettings.MontageType,
                AverageReferenceExcludedChannels = MontageSettings.AverageReferenceExcludedChannels,
                selectedMarkerLabels = MarkerLabelIndices
            };
        }
        /// <summary>
        /// DataFlipped is not carried over, so a copy of flipped options has it set to false.
        /// </summary>
        public SeazonedDataOptions DeepCopy()
        {
            return new SeazonedDataOptions
            {
                MontageSettings = MontageSettings?.DeepCopy(),
                FilteringOptions = FilteringOptions?.DeepCopy(),
                MarkerLabelIndices = MarkerLabelIndices?.DeepCopy()
            };
        }
        // Equatable
        public bool Equals(SeazonedDataOptions other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // The first two of these values must be non-null on this instance, or the comparison
            // throws.
            bool montageEqual = MontageSettings.Equals(other.MontageSettings);
            bool filterOptionsEqual = FilteringOptions.Equals(other.FilteringOptions);
            // When this side has no list, the result is true only if the other side also has none.
            bool markerLabelEqual = MarkerLabelIndices?.Equals(other.MarkerLabelIndices) ?? other.MarkerLabelIndices == null;
            return montageEqual && filterOptionsEqual & markerLabelEqual;
        }

        /// <summary>
        /// Anything that is not a SeazonedDataOptions becomes null through the cast and so compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as SeazonedDataOptions);

        /// <summary>
        /// Built from the values that Equals compares, so an equal copy hashes alike. Throws if the
        /// filtering or montage options are null, and, like Equals, leaves DataFlipped out.
        /// </summary>
        public override int GetHashCode() => (MarkerLabelIndices?.Count ?? 0) + FilteringOptions.GetHashCode() + MontageSettings.GetHashCode();
    }
}
