/*
 * Holds a recording's NFMarker2 markers and answers two questions about them: whether any marker
 * uses label index 0, and whether another instance has the same markers in any order, matched on
 * Start, End, LabelIndex and channel set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    public class NFAnnotations
    {
        public NFMarker2List NFMarkers { get; set; }

        /// <summary>
        /// True as soon as one marker has label index 0, the slot the package builders reserve for
        /// Clean; an empty list gives false, and NFMarkers must be set before calling.
        /// </summary>
        public bool HasCleanData()
        {
            foreach (var m in NFMarkers)
            {
                if (m.LabelIndex == 0)
                    return true;
            }
            return false;
        }

        public bool IsSame(NFAnnotations annotations)
        {
            bool same = true;
            
            var isAnnotationsNotNull = annotations?.NFMarkers != null;
            var isNfMarkersNotNull = NFMarkers != null;
            // Two null marker lists count as equal and exactly one null as different; a null
            // argument is treated like a null list.
            if (isAnnotationsNotNull && !isNfMarkersNotNull)
            {
                return false;
            }
            if (!isAnnotationsNotNull && isNfMarkersNotNull)
            {
                return false;
            }
            if (!isAnnotationsNotNull && !isNfMarkersNotNull)
            {
                return true;
            }
            
            // Both marker lists are known to be non-null at this point.
            if (annotations.NFMarkers.Count != NFMarkers.Count)
            {
                return false;
            }

            // Each marker here needs some equal marker in the other list. Matches are not used up,
            // so one marker there can match several here.
            NFMarkers.ForEach((NFMarker2 marker) =>
            {
                if (!annotations.NFMarkers.Any((NFMarker2 otherMarker) =>
                {
                    // A null channel list compares equal to an empty one, and both sides are
                    // sorted first, so [3, 1] equals [1, 3].
                    var markerChannels = marker.Channels ?? new List<int>();
                    var otherMarkerChannels = otherMarker.Channels ?? new List<int>();

                    var channelsAreEqual = markerChannels
                        .OrderBy((int channel) => channel)
                        .SequenceEqual(otherMarkerChannels.OrderBy((int channel) => channel));

                    return otherMarker.End == marker.End && otherMarker.Start == marker.Start &&
                           otherMarker.LabelIndex == marker.LabelIndex && channelsAreEqual;
                }) && same)
                {
                    same = false;
                }
            });

            return same;
        }
    }
}
