/*
 * Event data for a traced mesh triangle: the mesh, a nearest-coordinate index, corner arrays in
 * world and model space, and an intersection point.
 */
namespace Arction.WinForms.Charting.Views.View3D
{
    public class MeshModelTriangleTracedEventArgs : ChartEventArgs
    {
        public MeshModel MeshModel;

        public int NearestCoordinateIndex;
        public PointFloat3D[] WorldSpaceTriangleCoordinates;
        public PointFloat3D[] ModelSpaceTriangleCoordinates;

        public PointDouble3D IntersectionPointAxisValues;

        public MeshModelTriangleTracedEventArgs()
        {
            MeshModel = null;
            // -1 lies outside every array index, so it marks the index as unset.
            NearestCoordinateIndex = -1;
            WorldSpaceTriangleCoordinates = null;
            ModelSpaceTriangleCoordinates = null;
        }
    }
}
