using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.NFFile
{
    /// <summary>
    /// Converts point-based predefined marker events to interval-based format
    /// for NFX file saving. CancelLast and Boundary remain point markers.
    /// </summary>
    public static class PredefinedMarkerIntervals
    {
        /// <summary>The fixed interval window in seconds used for all predefined markers.</summary>
        public const int IntervalSeconds = 2;

        /// <summary>
        /// Looks up the predefined marker definitions from the SDK (PredefinedLiveMarkers.All).
        /// </summary>
        public static PredefinedLiveMarkerDefinition FindDefinition(string labelName)
        {
            // Matching is case-insensitive, and the first definition with that name wins. Returns
            // null when none matches.
            return PredefinedLiveMarkers.All
                .FirstOrDefault(p => string.Equals(p.Name, labelName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns true if the given stream marker event name is a predefined event, a cancel-last event
        /// or a boundary event.
        /// </summary>
        public static bool IsPredefinedMarkerStreamEvent(string eventName)
        {
            // The cancel-last and boundary names are compared with case-sensitive equality, unlike
            // definition lookup.
            if (eventName == MarkerConsts.CancelLastPredefinedMarkerName) return true;
            if (eventName == MarkerConsts.BoundaryMarkerName) return true;
            return FindDefinition(eventName) != null;
        }

        /// <summary>
        /// Configures a label to use Interval type with the predefined definition's abbreviation and color.
        /// </summary>
        public static void ApplyDefinition(NFMarkerLabel label, PredefinedLiveMarkerDefinition definition)
        {
            label.Type = (int)NFMarkerType.Interval;
            label.Abbreviation = definition.Abbreviation;
            label.Color = definition.Color;
        }

        /// <summary>
        /// Applies user-configured colors to predefined marker labels.
        /// </summary>
        public static void ApplyColors(NFMarkerLabelList labels, Func<string, string, string> getColor)
        {
            if (labels == null) return;
            for (var i = 0; i < labels.Count; i++)
            {
                var def = FindDefinition(labels[i].Name);
                if (def == null) continue;
                labels[i].Color = getColor(def.Name, def.Color);
            }
        }

        /// <summary>
        /// Converts point markers for predefined labels from end-only
        /// format to interval format. Each occurrence becomes [End - 2s, End].
        /// CancelLast and Boundary markers are left untouched.
        /// The labels list is also updated to change matching labels to Interval type with the correct abbreviation and color.
        /// </summary>
        public static void ConvertToIntervals(NFMarkerLabelList labels, NFMarker2List markers, int samplingRate)
        {
            // Both the labels and the markers are changed in place. Label indices of
            // non-predefined labels are left as they are.
            if (labels == null || markers == null) return;

            // Find which label indices correspond to predefined markers
            var predefinedLabelIndices = new HashSet<int>();
            for (var i = 0; i < labels.Count; i++)
            {
                var def = FindDefinition(labels[i].Name);
                if (def != null)
                {
                    ApplyDefinition(labels[i], def);
                    predefinedLabelIndices.Add(i);
                }
            }

            if (predefinedLabelIndices.Count == 0) return;

            // First pass: set Start for all predefined markers as End - 2s (single-point → interval)
            foreach (var marker in markers.Where(m => predefinedLabelIndices.Contains(m.LabelIndex)))
                marker.Start = Math.Max(0, marker.End - IntervalSeconds * samplingRate);

            // Second pass: for each predefined label, merge overlapping intervals into unified blocks
            foreach (var labelIndex in predefinedLabelIndices)
            {
                var labelMarkers = markers.Where(m => m.LabelIndex == labelIndex).ToList();
                // One marker has nothing to merge with, so it keeps its own object and its
                // position in the list.
                if (labelMarkers.Count < 2) continue;

                var intervals = labelMarkers.Select(m => new Interval(m.Start, m.End)).ToArray();
                var merged = IntervalHelper.MergeIntervals(intervals);

                // Remove all markers with this label
                markers.RemoveAll(m => m.LabelIndex == labelIndex);

                // Re-add merged intervals
                foreach (var interval in merged)
                {
                    markers.Add(new NFMarker2
                    {
                        LabelIndex = labelIndex,
                        Start = interval.Start,
                        End = interval.End
                    });
                }
            }
        }
    }
}
