namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>Collection for LineCollections</summary>
    public class LineCollectionCollection : ChildObjectCollection<SeriesXY.LineCollection>
    {
        /// <summary>Default constructor.</summary>
        public LineCollectionCollection()
            : base()
        {
        }
    }
} //end of namespace
