/*
 * Collects geometry and styling for one custom draw call: point and color lists, a GDI+ pen, brush
 * and image, plus offset, scale and tag values. The Add methods append to the point and color
 * lists, converting System.Drawing points and colors where needed, while SetPoint writes at a
 * given index and pads any gap. SetPen and SetBrush take over the given object and dispose the one
 * they replace, and Dispose releases the pen and brush. Copy builds an independent instance with
 * cloned GDI+ objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using RenderPoint = Arction.RenderingDefinitions.PointFloat;

namespace Arction.Wpf.ChartingMVVM
{
    class CustomDrawData : DrawData
    {
        #region ***FIelds***

        /// <summary>
        /// Kind of drawing this data describes; of these values, only Polyline changes
        /// construction, by giving the pen round line joins.
        /// </summary>
        internal enum DrawType
        {
            Points,
            Lines,
            Polygon,

            CustomData,
            //Custom drawing + data

            Polyline,
            Rectangles,
            Ellipses,

            Image,
            Text,
            Other
        }




        internal List<RenderPoint> points;
        internal List<ColorRD> colors;
        /// <summary>
        /// Stays null unless it is set elsewhere; Copy duplicates it into a new list only when it
        /// is present.
        /// </summary>
        internal List<ColorRD> extraColors;

        internal DrawType drawType;
        internal Pen linePen = null;
        internal Brush fillBrush = null;
        internal Image image = null;
        internal float offset;

        internal float scaleX = 1f;
        internal float scaleY = 1f;
        internal int tag;
        #endregion ***FIelds***

        #region ***Constructors and destructors***

        /// <summary>
        /// Both lists start with room for 100 entries, and every instance begins with a black
        /// one-pixel pen and a black solid brush, which the setters can replace.
        /// </summary>
        public CustomDrawData(DrawType type)
        {
            drawType = type;



            //Single series data
            points = new List<RenderPoint>(100);
            colors = new List<ColorRD>(100);

            linePen = new Pen(Color.Black);
            fillBrush = new SolidBrush(Color.Black);

            if (type == DrawType.Polyline)
            {
                linePen.LineJoin = LineJoin.Round;
            }
        }

        /// <summary>
        /// Points and colors are copied element by element, while the pen, brush and image are
        /// cloned, so disposing the copy does not dispose the original's GDI+ objects.
        /// </summary>
        public override DrawData Copy()
        {
            CustomDrawData copy = new CustomDrawData(this.drawType);
            copy.points.AddRange(points);
            copy.colors.AddRange(colors);
            if (extraColors != null)
            {
                copy.extraColors = new List<ColorRD>(extraColors);
            }

            if (linePen != null)
            {
                copy.linePen = (Pen) linePen.Clone();
            }

            if (fillBrush != null)
            {
                copy.fillBrush = (Brush) fillBrush.Clone();
            }

            if (image != null)
            {
                copy.image = (Image) image.Clone();
            }

            copy.offset = offset;
            copy.scaleX = scaleX;
            copy.scaleY = scaleY;
            copy.tag = tag;
            return copy;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ryehk.tdbqa receives this instance before the brush and pen are released.
                ryehk.tdbqa(this);
                if (fillBrush != null)
                {
                    fillBrush.Dispose();
                    fillBrush = null;
                }

                if (linePen != null)
                {
                    linePen.Dispose();
                    linePen = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region ***publioc functions***

        public void AddPointList(IList<RenderPoint> pointList)
        {
            points.AddRange(pointList);
        }

        public void AddPointListWithColors(IList<RenderPoint> pointList, IList<ColorRD> colorList)
        {
            points.AddRange(pointList);
            colors.AddRange(colorList);
        }

        /// <summary>
        /// Each PointFloat is rebuilt into a new RenderPoint from its X and Y, and the temporary
        /// list lets all of them be appended with one AddRange.
        /// </summary>
        public void AddChartPoints(PointFloat[] pointArray)
        {
            
            int num = pointArray.Length;
            List<RenderPoint> list = new List<RenderPoint>(num);
            for (int i = 0; i < num; i++)
            {
                list.Add(new RenderPoint(pointArray[i].X, pointArray[i].Y));
            }

            points.AddRange(list);
        }

        internal void AddPointArray(RenderPoint[] pointArray)
        {
            points.AddRange(pointArray);
        }

        internal void AddPointArrayWithColors(RenderPoint[] pointArray, ColorRD[] colorArray)
        {
            points.AddRange(pointArray);
            colors.AddRange(colorArray);
        }

        /// <summary>
        /// colorArray must hold at least as many entries as pointArray, because each index is read
        /// from both; each color is converted with jdoyx.
        /// </summary>
        public void AddChartPointsWithColors(PointFloat[] pointArray, Color[] colorArray)
        {
            
            int arrayLength = pointArray.Length;
            List<RenderPoint> pointFList = new List<RenderPoint>(arrayLength);
            List<ColorRD> colorRDList = new List<ColorRD>(arrayLength);
            for (int i = 0; i < arrayLength; i++)
            {
                pointFList.Add(new RenderPoint(pointArray[i].X, pointArray[i].Y));
                colorRDList.Add(colorArray[i].jdoyx());
            }

            points.AddRange(pointFList);
            colors.AddRange(colorRDList);
        }

        public void AddDrawingPoints(System.Drawing.PointF[] pointArray)
        {
            
            int num1 = pointArray.Length;
            List<RenderPoint> list = new List<RenderPoint>(num1);
            for (int index = 0; index < num1; ++index)
                list.Add(new RenderPoint(pointArray[index].X, pointArray[index].Y));
            points.AddRange(list);
        }

        public void AddDrawingPointsWithColors(System.Drawing.PointF[] pointArray, System.Drawing.Color[] colorArray)
        {
            
            int num1 = pointArray.Length;
            List<RenderPoint> list1 = new List<RenderPoint>(num1);
            List<ColorRD> list2 = new List<ColorRD>(num1);
            for (int index = 0; index < num1; ++index)
            {
                list1.Add(new RenderPoint(pointArray[index].X, pointArray[index].Y));
                list2.Add(colorArray[index].jdoyx());
            }
            this.points.AddRange((IEnumerable<RenderPoint>) list1);
            this.colors.AddRange((IEnumerable<ColorRD>) list2);
        }

        /// <summary>
        /// The data takes ownership of the pen: the old pen is disposed unless it is the same
        /// instance, so a caller must not dispose or reuse a pen it has passed in.
        /// </summary>
        public void SetPen(Pen pen)
        {
            if (linePen != null && linePen != pen)
            {
                linePen.Dispose();
            }

            linePen = pen;
        }

        public void SetBrush(Brush brush)
        {
            if (fillBrush != null && fillBrush != brush)
            {
                fillBrush.Dispose();
            }

            fillBrush = brush;
        }

        public void SetCapacity(int capacity)
        {
            // Clearing first is needed because setting List.Capacity below Count throws
            // ArgumentOutOfRangeException; a list already larger than capacity therefore loses all
            // of its entries.
            if (points.Count > capacity)
            {
                points.Clear();
            }

            if (colors.Count > capacity)
            {
                colors.Clear();
            }

            points.Capacity = capacity;
            colors.Capacity = capacity;
        }
        /// <summary>
        /// Pads both lists independently with default entries up to index, then appends at index or
        /// overwrites it. Example: with 2 points, index 4 adds defaults at 2 and 3 and appends the
        /// point at 4, while with 6 points index 4 is overwritten. An omitted color stores a
        /// default ColorRD.
        /// </summary>
        public void SetPoint(int index, RenderPoint point, ColorRD color=new ColorRD())
        {
            while (points.Count < index)
            {
                points.Add(new RenderPoint());
            }

            while (colors.Count < index)
            {
                colors.Add(new ColorRD());
            }

            if (points.Count == index)
            {
                points.Add(point);
            }
            else
            {
                points[index] = point;
            }

            if (colors.Count == index)
            {
                colors.Add(color);
            }
            else
            {
                colors[index] = color;
            }
        }

        #endregion ***publioc functions***
    }
}
