/*
 * Serializable marker with a text label, start time and duration, plus a list type for it; both
 * types are marked Obsolete.
 */
using System;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    [Obsolete]
    public class NFMarker
    {
        public string Label { get; set; }
        public double StartTime { get; set; }
        public double Duration { get; set; }
    }

    [Serializable]
    [Obsolete]
    public class NFMarkerList : List<NFMarker>
    {
    }
}
