/*
 * Typed child collection of 3D bar series, setting its type flag on construction.
 */
namespace Arction.Wpf.ChartingMVVM.Series3D {
    public class BarSeries3DCollection : ChildObjectCollection<BarSeries3D> {
        public BarSeries3DCollection() {
            this.m_typeFlags = 2048u;
        }
    }
}
