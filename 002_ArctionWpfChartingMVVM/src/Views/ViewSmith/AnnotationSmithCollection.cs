using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith {
    ///<summary>
    /// Yet to be documented.
    ///</summary>
    public class AnnotationSmithCollection : ChildObjectCollection<AnnotationSmith> {
        ///<summary>
        /// Creates an empty collection.
        ///</summary>
        public AnnotationSmithCollection() {
        }

        ///<summary>
        /// Creates a collection holding the given items.
        ///</summary>
        public AnnotationSmithCollection(IList<AnnotationSmith> list) : base((IEnumerable<AnnotationSmith>)list) {
        }
    }
}
