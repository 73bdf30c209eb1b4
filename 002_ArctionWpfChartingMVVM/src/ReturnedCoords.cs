/*
 * Holds one coordinate readout: three text lines, DrawData for three planes and a line, bounding
 * rectangles, a frame color and point arrays. The owner fills the fields directly and calls
 * Dispose to release the DrawData objects. Subclasses add a returned 3D coordinate; the crosshair
 * variant also adds a fourth text, two more planes and 3D point arrays. Each override releases its
 * own DrawData and then calls the base.
 */
namespace Arction.Wpf.ChartingMVVM
{
    class ReturnedCoords
    {
        internal ChartNode m_node;

        internal string m_text1;
        internal string m_text2;
        internal string m_text3;

        internal RenderingEngine.DrawData drawData_plane1;
        internal RenderingEngine.DrawData drawData_plane2;
        internal RenderingEngine.DrawData drawData_plane3;
        internal RenderingEngine.DrawData drawData_line;

        internal RenderingDefinitions.RectangleRD m_boundingRect;
        internal RenderingDefinitions.RectangleRD m_boundingRectObserved;
        internal RenderingDefinitions.ColorRD m_frameColor;

        internal RenderingDefinitions.PointFloat[] pointPlane1;
        internal RenderingDefinitions.PointFloat[] pointPlane2;
        internal RenderingDefinitions.PointFloat[] pointPlane3;
        internal RenderingDefinitions.PointFloat[] pointLine;

        /// <summary>
        /// Texts start empty, not null. The point arrays are preallocated with 12, 12, 9 and 9
        /// entries.
        /// </summary>
        public ReturnedCoords()
        {
            m_node = null;
            m_text1 = "";
            m_text2 = "";
            m_text3 = "";
            drawData_plane1 = null;
            drawData_plane2 = null;
            drawData_plane3 = null;
            drawData_line = null;

            m_boundingRect = new RenderingDefinitions.RectangleRD();
            m_boundingRectObserved = new RenderingDefinitions.RectangleRD();
            m_frameColor = RenderingDefinitions.ColorRD.White;

            pointPlane1 = new RenderingDefinitions.PointFloat[12];
            pointPlane2 = new RenderingDefinitions.PointFloat[12];
            pointPlane3 = new RenderingDefinitions.PointFloat[9];
            pointLine = new RenderingDefinitions.PointFloat[9];
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// With disposing true, each non-null DrawData is disposed. The references are then set to
        /// null in every case, so a second call disposes nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (drawData_plane1 != null)
                    drawData_plane1.Dispose();
                if (drawData_plane2 != null)
                    drawData_plane2.Dispose();
                if (drawData_plane3 != null)
                    drawData_plane3.Dispose();
                if (drawData_line != null)
                    drawData_line.Dispose();
            }


            drawData_plane1 = null;
            drawData_plane2 = null;
            drawData_plane3 = null;
            drawData_line = null;
        }
    }

    class ReturnedCoordsCrossHair : ReturnedCoords
    {
        internal PointDouble3D m_returnedCoord1;
        internal string m_text4;

        internal RenderingEngine.DrawData drawData_plane4;
        internal RenderingEngine.DrawData drawData_plane5;

        internal RenderingDefinitions.RectangleRD m_boundingRect2;

        /// <summary>
        /// These 3D arrays hide the base class's 2D arrays of the same names. A
        /// ReturnedCoordsCrossHair reference sees these, while a ReturnedCoords reference sees the
        /// base arrays.
        /// </summary>
        internal RenderingDefinitions.PointFloat3D[] pointPlane1;
        internal RenderingDefinitions.PointFloat3D[] pointPlane3;
        internal RenderingDefinitions.PointFloat3D[] pointPlane2;
        internal RenderingDefinitions.PointFloat3D[] pointLine;
        internal RenderingDefinitions.PointFloat3D[] pointLine2;
        internal RenderingDefinitions.PointFloat3D[] pointLine3;

        public ReturnedCoordsCrossHair()
            : base()
        {
            m_text4 = "";

            drawData_plane4 = null;
            drawData_plane5 = null;

            m_boundingRect2 = new RenderingDefinitions.RectangleRD();

            // Only these three arrays are allocated, with 3 entries each. pointPlane1, pointPlane2
            // and pointLine2 stay null until assigned.
            pointPlane3 = new RenderingDefinitions.PointFloat3D[3];
            pointLine = new RenderingDefinitions.PointFloat3D[3];
            pointLine3 = new RenderingDefinitions.PointFloat3D[3];
        }

        /// <summary>
        /// Releases the two extra planes first, then lets the base release its four.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (drawData_plane4 != null)
                    drawData_plane4.Dispose();
                if (drawData_plane5 != null)
                    drawData_plane5.Dispose();
            }
            drawData_plane4 = null;
            drawData_plane5 = null;
            base.Dispose(disposing);
        }
    }

    class ReturnedCoordsXVLine : ReturnedCoords
    {
        internal PointDouble3D m_returnedCoord1;

        public ReturnedCoordsXVLine()
            : base()
        {
        }

        /// <summary>
        /// This class holds no DrawData of its own, so the override only forwards to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    class ReturnedCoordsYHLine : ReturnedCoords
    {
        internal PointDouble3D m_returnedCoord1;

        public ReturnedCoordsYHLine()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
