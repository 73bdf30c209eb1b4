using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.SeriesSmith;
using Arction.Wpf.ChartingMVVM.Axes;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith {
    ///<summary>
    /// Yet to be documented.
    ///</summary>
    public class PointLineSeriesSmithCollection : ChildObjectCollection<PointLineSeriesSmith> {
        ///<summary>
        /// Creates an empty collection.
        ///</summary>
        public PointLineSeriesSmithCollection() {
        }

        ///<summary>
        /// Creates a collection holding the given items.
        ///</summary>
        public PointLineSeriesSmithCollection(IList<PointLineSeriesSmith> list) : base((IEnumerable<PointLineSeriesSmith>)list) {
        }
    }

    ///<summary>
    /// Yet to be documented.
    ///</summary>
    public class SmithEventMarkerCollection : ChildObjectCollection<SmithEventMarker> {
        ///<summary>
        /// Creates an empty collection.
        ///</summary>
        public SmithEventMarkerCollection() {
        }

        ///<summary>
        /// Creates a collection holding the given items.
        ///</summary>
        public SmithEventMarkerCollection(IList<SmithEventMarker> list) : base((IEnumerable<SmithEventMarker>)list) {
        }
    }
}
