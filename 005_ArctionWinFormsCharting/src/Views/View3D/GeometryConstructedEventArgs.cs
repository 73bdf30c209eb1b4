/*
 * Event data holding a mesh model, initially null, and three float arrays named X, Y and Z.
 */
namespace Arction.WinForms.Charting.Views.View3D
{
    public class GeometryConstructedEventArgs : ChartEventArgs
    {
        public MeshModel Mesh;
        public float[] X;
        public float[] Y;
        public float[] Z;

        public GeometryConstructedEventArgs()
        {
            Mesh = null;
        }
    }
}
