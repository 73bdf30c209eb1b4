/*
 * A VolumeModel collection whose behavior all comes from ChildObjectCollection.
 */
namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    public class VolumeModelCollection : ChildObjectCollection<VolumeModel>
    {
        public VolumeModelCollection() : base() { }
    }
}
