/*
 * Stores one drawable XY series as a list of float points and a parallel list of colors, along
 * with the GDI+ pen, brush and optional image used to paint it and a line type fixed at
 * construction. The InitFrom and InitFromPixels overloads append points, and optionally colors,
 * from several point types, or take over a pen or brush. A pooled mode reuses the lists:
 * EnsureCapacityPool trims and sizes them, and then SetDataForPool writes each slot by index.
 * Dispose releases the pen and brush and calls LiveVisualisationCaches.FreeLinePoints for this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Image = System.Drawing.Image;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Implementations for XY lines from draw2d module
    /// </summary>
    internal class DrawXYData : Arction.RenderingEngine.DrawData
    {
        /// <summary>
        /// The drawing mode passed to the constructor; within this class only Point changes
        /// behavior, by giving the pen round joins.
        /// </summary>
        internal enum LineType : int
        {
            None = 0,
            Line,
            TriangleStrip,
            LinePaletted,
            Point,
            PointPaletted,
            Scatter,
            Painter,
            Area,
            AreaRange
        }
        internal LineType m_lineType;

        /// <summary>
        /// Point coordinates. The same list holds world or pixel coordinates, depending on which
        /// overload filled it.
        /// </summary>
        internal List<Arction.RenderingDefinitions.PointFloat> m_floats;
        /// <summary>
        /// Per-point colors. The colored overloads and SetDataForPool keep this list parallel to
        /// m_floats, but the overloads without colors append only points, so the two lists can
        /// differ in length.
        /// </summary>
        internal List<Arction.RenderingDefinitions.ColorRD> m_colorRDs;
        /// <summary>
        /// Starts null; Copy duplicates it only when it is present.
        /// </summary>
        internal List<Arction.RenderingDefinitions.ColorRD> m_colorRDsForHighLow;
        internal Pen m_pen;
        internal Brush m_brush;
        internal Image m_image;
        internal float m_lineThickness;
        internal int m_nextSlotIndex;
        
        // Scalings for the base location
        internal float m_xScale = 1.0f;
        internal float m_yScale = 1.0f;

        public DrawXYData(DrawXYData.LineType type)
        {
            this.m_lineType = type;
            // An initial capacity of 100 avoids early reallocations for small series.
            this.m_floats = new List<Arction.RenderingDefinitions.PointFloat>(100);
            this.m_colorRDs = new List<Arction.RenderingDefinitions.ColorRD>(100);
            // Default black pen and brush. InitFrom(Pen) and InitFrom(Brush) dispose these
            // defaults when they replace them.
            this.m_pen = new Pen(Color.Black);
            this.m_brush = new SolidBrush(Color.Black);

            if (type == LineType.Point)
            {
                this.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Copies this object for clipboard draw
        /// </summary>
        /// <returns></returns>
        public override Arction.RenderingEngine.DrawData Copy()
        {
            // The new object's constructor creates its own default pen and brush; clones of this
            // object's pen and brush replace them below when this object has them.
            DrawXYData data = new DrawXYData(m_lineType);

            // Items are appended into the copy's own lists, so adding or removing items here later
            // does not change the copy's lists.
            data.m_floats.AddRange(m_floats);
            data.m_colorRDs.AddRange(m_colorRDs);
            if (m_colorRDsForHighLow != null)
            {
                data.m_colorRDsForHighLow = new List<Arction.RenderingDefinitions.ColorRD>(m_colorRDsForHighLow.Count);
                data.m_colorRDsForHighLow.AddRange(m_colorRDsForHighLow);
            }

            if (this.m_pen != null)
            {
                // The cloned pen and brush belong to the copy, whose own Dispose frees them
                // independently of this object.
                data.m_pen = (Pen)this.m_pen.Clone();
            }
            if (this.m_brush != null)
            {
                data.m_brush = (Brush)this.m_brush.Clone();
            }

            if (this.m_image != null)
            {
                data.m_image = (System.Drawing.Image)this.m_image.Clone();
            }

            data.m_lineThickness = this.m_lineThickness;
            data.m_xScale = m_xScale;
            data.m_yScale = m_yScale;
            data.m_nextSlotIndex = m_nextSlotIndex;
            
            return data;
        }

        /// <summary>
        /// Dispose this render reference
        /// </summary>
        /// <param name="bDisposing"></param>
        protected override void Dispose(bool bDisposing)
        {
            // Managed resources are released only when the call comes from Dispose; on the
            // finalizer path only the base cleanup runs.
            if (bDisposing == true)
            {
                LiveVisualisationCaches.FreeLinePoints(this);
                if (m_brush != null)
                {
                    m_brush.Dispose();
                    m_brush = null;
                }
                if (m_pen != null)
                {
                    m_pen.Dispose();
                    m_pen = null;
                }
            }
            base.Dispose(bDisposing);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Inits from world coordinates.
        /// </summary>
        /// <param name="data"></param>
        public void InitFrom(IList<Arction.RenderingDefinitions.PointFloat> data)
        {
            // Appends rather than replaces, so repeated calls accumulate points; the color list is
            // left untouched.
            this.m_floats.AddRange(data);
        }

        public void InitFrom(IList<Arction.RenderingDefinitions.PointFloat> data, IList<Arction.RenderingDefinitions.ColorRD> colors)
        {
            this.m_floats.AddRange(data);
            this.m_colorRDs.AddRange(colors);
        }

        public void InitFrom(Arction.WinForms.Charting.PointFloat[] data)
        {
            // Converts each chart point to the rendering point type in a temporary list, then
            // appends the whole list in one call.
            int count = data.Length;

            List<Arction.RenderingDefinitions.PointFloat> floats = new List<Arction.RenderingDefinitions.PointFloat>(count);
            for (int i = 0; i < count; i++)
            {
                floats.Add(new Arction.RenderingDefinitions.PointFloat(data[i].X, data[i].Y));
            }

            this.m_floats.AddRange(floats);
        }

        internal void InitFrom(Arction.RenderingDefinitions.PointFloat[] data)
        {
            this.m_floats.AddRange(data);
        }

        internal void InitFrom(Arction.RenderingDefinitions.PointFloat[] data, Arction.RenderingDefinitions.ColorRD[] colors)
        {
            this.m_floats.AddRange(data);
            this.m_colorRDs.AddRange(colors);
        }

        /// <summary>
        /// Inits from world coordinate values with point x,y
        /// </summary>
        /// <param name="points"></param>
        /// <param name="colors"></param>
        public void InitFrom(Arction.WinForms.Charting.PointFloat[] points, System.Drawing.Color[] colors)
        {
            int count = points.Length;
            List<Arction.RenderingDefinitions.PointFloat> floats = new List<Arction.RenderingDefinitions.PointFloat>(count);
            List<Arction.RenderingDefinitions.ColorRD> colorsRD = new List<Arction.RenderingDefinitions.ColorRD>(count);

            for (int i = 0; i < count; i++)
            {
                floats.Add(new Arction.RenderingDefinitions.PointFloat(points[i].X, points[i].Y));
                // colors must have at least as many entries as points, or the indexing throws
                // IndexOutOfRangeException; any extra colors are ignored.
                colorsRD.Add(colors[i].ToRD());
            }

            this.m_floats.AddRange(floats);
            this.m_colorRDs.AddRange(colorsRD);
        }

        /// <summary>
        /// Inits from pixel coordinates.
        /// </summary>
        /// <param name="points"></param>
        public void InitFromPixels(System.Drawing.PointF[] points)
        {
            int count = points.Length;

            List<Arction.RenderingDefinitions.PointFloat> floats = new List<Arction.RenderingDefinitions.PointFloat>(count);
            for (int i = 0; i < count; i++)
            {
                floats.Add(new Arction.RenderingDefinitions.PointFloat(points[i].X, points[i].Y));
            }

            this.m_floats.AddRange(floats);
        }

        /// <summary>
        /// Inits from pixel coordinates.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="colors"></param>
        public void InitFromPixels(System.Drawing.PointF[] points, System.Drawing.Color[] colors)
        {
            int count = points.Length;
            List<Arction.RenderingDefinitions.PointFloat> floats = new List<Arction.RenderingDefinitions.PointFloat>(count);
            List<Arction.RenderingDefinitions.ColorRD> colorsRD = new List<Arction.RenderingDefinitions.ColorRD>(count);

            for (int i = 0; i < count; i++)
            {
                floats.Add(new Arction.RenderingDefinitions.PointFloat(points[i].X, points[i].Y));
                colorsRD.Add(colors[i].ToRD());
            }

            this.m_floats.AddRange(floats);
            this.m_colorRDs.AddRange(colorsRD);
        }


        /// <summary>
        /// Sets pen data
        /// </summary>
        /// <param name="pen"></param>
        public void InitFrom(Pen pen)
        {
            if (this.m_pen != null)
            {
                // The reference check skips disposal when the same pen is passed again; otherwise
                // the pen that is about to be kept would be disposed.
                if ((object)this.m_pen != (object)pen)
                {
                    this.m_pen.Dispose();
                }
            }
            // From here this object owns the pen and disposes it in Dispose.
            this.m_pen = pen;
        }

        public void InitFrom(Brush brush)
        {
            if (this.m_brush != null)
            {
                if ((object)this.m_brush != (object)brush)
                {
                    this.m_brush.Dispose();
                }
            }
            this.m_brush = brush;
        }

        /// <summary>
        /// A list longer than the requested capacity is emptied first, because List throws
        /// ArgumentOutOfRangeException when Capacity is set below Count. Example: 150 points with
        /// capacity 100 clears the list and then sets the capacity to 100, while 80 points keep
        /// their data.
        /// </summary>
        public void EnsureCapacityPool(int capacity)
        {
            if (this.m_floats.Count > capacity)
            {
                this.m_floats.Clear();
            }
            if (this.m_colorRDs.Count > capacity)
            {
                this.m_colorRDs.Clear();
            }

            m_floats.Capacity = capacity;
            m_colorRDs.Capacity = capacity;
        }

        /// <summary>
        /// Sets a point to pool. Creates new slots if not available.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <param name="loc"></param>
        /// <param name="color"></param>
        public void SetDataForPool(int slotIndex, Arction.RenderingDefinitions.PointFloat loc, Arction.RenderingDefinitions.ColorRD color = default(Arction.RenderingDefinitions.ColorRD))
        {
            // Resize if needed
            while (this.m_floats.Count < slotIndex)
            {
                this.m_floats.Add(default(Arction.RenderingDefinitions.PointFloat));
            }
            // Colors are padded separately, so a color list that is shorter than the point list is
            // also filled up to the slot.
            while (this.m_colorRDs.Count < slotIndex)
            {
                this.m_colorRDs.Add(default(Arction.RenderingDefinitions.ColorRD));
            }

            // Assign
            if (this.m_floats.Count == slotIndex)
            {
                // After padding, Count is at least slotIndex. If it equals slotIndex the slot is
                // new and is appended; otherwise the slot exists and is overwritten. Example:
                // Count 3 and slotIndex 5 fill slots 3 and 4 with defaults, then append at slot 5.
                this.m_floats.Add(loc);
            }
            else
            {
                this.m_floats[slotIndex] = loc;
            }

            if (this.m_colorRDs.Count == slotIndex)
            {
                this.m_colorRDs.Add(color);
            }
            else
            {
                this.m_colorRDs[slotIndex] = color;
            }
        }

        #endregion
    }
}
