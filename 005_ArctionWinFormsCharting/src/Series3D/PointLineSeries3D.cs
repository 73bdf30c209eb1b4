/*
 * Stores the points of a 3D point-line series in one of three arrays, chosen by PointsType. It
 * turns them into rendering-engine draw data and answers mouse hit tests and data-cursor queries
 * against them. AddPoints and the array properties fill the arrays under m_lock and keep
 * m_pointCount equal to the filled count of the active array. Most setters then end in xvryd,
 * which frees draw data, so the next CreateDrawData rebuilds meshes from the world points that the
 * view's lqesl returns. Hit testing reuses m_worldPoints and lazily built point bounds. 2D-shape
 * hits and cursor tracking read m_sortedPoints, which UpdateScreenCoordinates re-sorts and
 * re-projects only while m_sortedPointsDirty is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Arction.WinForms.Charting.Series3D
{
    /// <summary>
    /// Only fields without NonSerialized travel with the object: the point arrays, the style
    /// objects and the flags. Meshes, draw data, world and screen points, bounds, counts and the
    /// lock are runtime state, and OnDeserialized recreates those that code dereferences directly.
    /// </summary>
    [Serializable]
    [Description("3D Point line series. Allows drawing a line with points, or just line, or just points.")]
    public class PointLineSeries3D : SeriesBase3D, Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble3D>
    {
        protected const int ciPointInitialSize = 0;

        /// <summary>
        /// Cached draw data that uxrwt disposes, together with the inherited qqfnj;
        /// m_cachedDrawData3 is disposed in FreeDrawData instead.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_cachedDrawData;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_cachedDrawData2;
        /// <summary>
        /// World-space boxes in m_worldPoints order, one per drawn point, tested against the pick
        /// ray for 3D point shapes. They stay null until CreatePointBounds runs, and every
        /// CreateDrawData call clears them again.
        /// </summary>
        [NonSerialized]
        private SharpDX.BoundingBox[] m_pointBounds;
        /// <summary>
        /// Results of the latest internal IsPositionOver. At most one is true, because a line hit
        /// returns before points are tested. The public overload reads them to fill overLine and
        /// overPoint.
        /// </summary>
        [NonSerialized]
        internal bool m_hitLine;
        [NonSerialized]
        internal bool m_hitPoint;
        /// <summary>
        /// Scratch color array shared by BuildPointColors and the line builder in CreateDrawData.
        /// Each overwrites it in its own layout: one entry per world point, or two per segment when
        /// data breaking is on. FreeDrawData sets it to null.
        /// </summary>
        [NonSerialized]
        private Arction.RenderingDefinitions.ColorRD[] m_colors;
        /// <summary>
        /// Set while building shape-based points when any individually colored point has an alpha
        /// byte below 255.
        /// </summary>
        [NonSerialized]
        internal bool m_hasTransparentPoints;
        /// <summary>
        /// Screen projections of the world points, used by line tracking in GetNearestDataPoint;
        /// that method rebuilds them only when the sorted points were dirty.
        /// </summary>
        [NonSerialized]
        private PointWithIndex[] m_screenPoints;
        /// <summary>
        /// Kept between cursor queries; -1 means nothing is tracked. Snap mode stores a source
        /// point index here, and line mode stores a position in m_screenPoints.
        /// </summary>
        [NonSerialized]
        private int m_trackedIndex;
        /// <summary>
        /// True when the last cursor result lay on a segment; uxrwv then reports the line color
        /// instead of a point color.
        /// </summary>
        [NonSerialized]
        private bool m_trackedOnLine;
        internal Arction.WinForms.Charting.Views.View3D.PointStyle3D m_pointStyle;
        internal LineStyle3D m_lineStyle;
        internal Arction.WinForms.Charting.Titles.SeriesTitle3D m_title;
        internal PointsRenderOptimization3D m_pointOptimization;
        internal DataBreakingOptions m_dataBreaking;
        internal bool m_bClosedLine;
        /// <summary>
        /// Filled count of the array that PointsType selects. The arrays can be longer, because
        /// AddPoints leaves spare capacity, so every loop over data must stop at this count rather
        /// than at an array length.
        /// </summary>
        [NonSerialized]
        internal int m_pointCount;
        /// <summary>
        /// Separate filled counts for the three arrays, so that switching PointsType can restore
        /// m_pointCount without touching the data.
        /// </summary>
        [NonSerialized]
        internal int m_fullPointCount;
        [NonSerialized]
        internal int m_compactPointCount;
        [NonSerialized]
        internal int m_compactColoredPointCount;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_cachedDrawData3;
        internal bool m_bIndividualPointColors;
        internal bool m_bIndividualPointSizes;
        internal bool m_bMultiColorLine;
        internal PointsType3D m_pointsType;
        internal bool m_bUseGSForPixelRendering;
        [NonSerialized]
        internal object m_mesh;
        [NonSerialized]
        internal object m_sphereMesh;
        /// <summary>
        /// World translation per drawn point and per line joint; CreateDrawData keeps
        /// m_lineJointTransforms when it is already long enough.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix[] m_pointTransforms;
        [NonSerialized]
        internal SharpDX.Matrix[] m_lineJointTransforms;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_lineDrawData;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_pointDrawData;
        [NonSerialized]
        internal object[] m_disposables;
        /// <summary>
        /// World coordinates from the view's lqesl. Each entry carries Index, the position of its
        /// source point in the active array, which the color, size and hit-index lookups use.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.PointFloat3DWithIndex[] m_worldPoints;
        [NonSerialized]
        private SharpDX.Vector3 m_cameraPosition;
        /// <summary>
        /// Guards the point arrays and counts against AddPoints, Clear and CreateDrawData running
        /// at the same time. lock throws on a null object, and deserialization runs no field
        /// initializers, so OnDeserialized creates a fresh one.
        /// </summary>
        [NonSerialized]
        private object m_lock = new object();
        /// <summary>
        /// -1 until a hit test succeeds; a later miss leaves the previous value in place.
        /// </summary>
        [NonSerialized]
        internal int m_lastHitTestIndex = -1;
        internal bool m_bLineVisible = true;
        internal bool m_bPointsVisible = true;
        /// <summary>
        /// The arrays start empty rather than null, so the first AddPoints copies zero elements and
        /// then grows.
        /// </summary>
        internal SeriesPoint3D[] m_points = new SeriesPoint3D[0];
        internal SeriesPointCompact3D[] m_pointsCompact = new SeriesPointCompact3D[0];
        internal SeriesPointCompactColored3D[] m_pointsCompactColored = new SeriesPointCompactColored3D[0];
        /// <summary>
        /// Points in camera-distance order, each with its source Index and last screen position;
        /// rebuilt by UpdateScreenCoordinates while m_sortedPointsDirty is true.
        /// </summary>
        [NonSerialized]
        internal List<SortablePoint> m_sortedPoints = new List<SortablePoint>(0);
        [NonSerialized]
        internal bool m_sortedPointsDirty = true;

        /// <summary>
        /// Passes a null owner and primary bindings for all three axes to the base, then creates
        /// the default child objects.
        /// </summary>
        public PointLineSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            InitMembers();
        }

        public PointLineSeries3D(Arction.WinForms.Charting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
            InitMembers();
        }

        /// <summary>
        /// Creates the point style, line style, title and data breaking options; ylogk calls the
        /// same Create methods for any of them found null.
        /// </summary>
        private void InitMembers()
        {
            CreatePointStyle();
            CreateLineStyle();
            CreateTitle();
            CreateDataBreaking();
        }

        private void CreatePointStyle()
        {
            m_pointStyle = new Arction.WinForms.Charting.Views.View3D.PointStyle3D((IChartNode)this);
        }

        /// <summary>
        /// Disposes any previous line style before replacing it, then passes ColorRD.Yellow to
        /// wxpne along with the style's qqfef and m_colorUI fields by reference.
        /// </summary>
        private void CreateLineStyle()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle3D((IChartNode)this);
            ChartTools.wxpne(ref m_lineStyle.qqfef, Arction.RenderingDefinitions.ColorRD.Yellow, ref m_lineStyle.m_colorUI);
        }

        /// <summary>
        /// Builds a hidden title with zero angle and a DropShadow offset by 1 in X and Y. Both
        /// colors go through wxpne as in CreateLineStyle, and the text comes from eexkz.snhnm.
        /// </summary>
        private void CreateTitle()
        {
            m_title = new Arction.WinForms.Charting.Titles.SeriesTitle3D((IChartNode)this, eexea.rdakm);
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0d;
            ChartTools.wxpne(ref m_title.qqfef, Arction.RenderingDefinitions.ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.wxpne(ref m_title.m_shadow.qqfef, Arction.RenderingDefinitions.ColorRD.Yellow, ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_strTitleText = eexkz.snhnm(13853);
        }

        /// <summary>
        /// Same replacement rule as CreateLineStyle: dispose the old options, then create new ones
        /// owned by this series.
        /// </summary>
        private void CreateDataBreaking()
        {
            if (m_dataBreaking != null)
            {
                m_dataBreaking.Dispose();
            }
            m_dataBreaking = new DataBreakingOptions((ChartNode)this);
        }

        /// <summary>
        /// Fills m_colors in m_worldPoints order by looking up each entry's Index in the active
        /// array, so a world point with Index 7 takes m_points[7].Color. For CompactPoints the
        /// array keeps default colors. CreateDrawData calls this only when individual colors apply,
        /// which excludes CompactPoints.
        /// </summary>
        private void BuildPointColors()
        {
            m_colors = new Arction.RenderingDefinitions.ColorRD[m_worldPoints.Length];
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < m_worldPoints.Length; i++)
                {
                    int index = m_worldPoints[i].Index;
                    m_colors[i] = Arction.RenderingDefinitions.ColorRD.FromArgb(m_points[index].Color.A, m_points[index].Color.R, m_points[index].Color.G, m_points[index].Color.B);
                }
                return;
            }
            if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                for (int i = 0; i < m_worldPoints.Length; i++)
                {
                    m_colors[i] = Arction.RenderingDefinitions.ColorRD.FromArgb(m_pointsCompactColored[m_worldPoints[i].Index].Color);
                }
            }
        }

        /// <summary>
        /// Reports the title color qqfef.
        /// </summary>
        internal override Arction.RenderingDefinitions.ColorRD uxrws()
        {
            return m_title.qqfef;
        }

        /// <summary>
        /// The old style is disposed only when a different object replaces it, so assigning the
        /// current style again keeps it alive. A null value is replaced by a fresh default, so
        /// m_pointStyle is non-null at the shape check. A 2D shape marks the sorted points dirty,
        /// because 2D hit tests and cursor tracking use their screen positions.
        /// </summary>
        private void SetPointStyle(Arction.WinForms.Charting.Views.View3D.PointStyle3D value)
        {
            if (!ReferenceEquals(m_pointStyle, value) && m_pointStyle != null)
            {
                m_pointStyle.Dispose();
            }
            m_pointStyle = value;
            if (m_pointStyle != null)
            {
                m_pointStyle.ylogk(this);
            }
            else
            {
                CreatePointStyle();
            }
            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
            {
                m_sortedPointsDirty = true;
            }
        }

        /// <summary>
        /// Same rule as SetPointStyle: dispose only a replaced style, relink a new one through
        /// ylogk, and create a default when given null.
        /// </summary>
        private void SetLineStyle(LineStyle3D value)
        {
            if (!ReferenceEquals(m_lineStyle, value) && m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = value;
            if (m_lineStyle != null)
            {
                m_lineStyle.ylogk(this);
                return;
            }
            CreateLineStyle();
        }

        /// <summary>
        /// Same replacement rule as SetLineStyle, applied to the title.
        /// </summary>
        private void SetTitle(Arction.WinForms.Charting.Titles.SeriesTitle3D value)
        {
            if (!ReferenceEquals(m_title, value) && m_title != null)
            {
                m_title.Dispose();
            }
            m_title = value;
            if (m_title != null)
            {
                m_title.ylogk(this);
                return;
            }
            CreateTitle();
        }

        /// <summary>
        /// Same replacement rule as SetLineStyle, applied to the data breaking options.
        /// </summary>
        private void SetDataBreaking(DataBreakingOptions value)
        {
            if (m_dataBreaking != null && !ReferenceEquals(m_dataBreaking, value))
            {
                m_dataBreaking.Dispose();
            }
            m_dataBreaking = value;
            if (m_dataBreaking != null)
            {
                m_dataBreaking.ylogk(this);
                return;
            }
            CreateDataBreaking();
        }

        /// <summary>
        /// Runs after deserialization, because no constructor or field initializer has run. The
        /// lock and the sorted list are used without null checks elsewhere, and the hit index must
        /// start at -1.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_lock = new object();
            m_lastHitTestIndex = -1;
            m_sortedPoints = new List<SortablePoint>(0);
        }

        /// <summary>
        /// Source index of the point or segment start found by the last successful hit test.
        /// </summary>
        public int LastHitTestIndex
        {
            get
            {
                return m_lastHitTestIndex;
            }
        }

        /// <summary>
        /// Appends only when PointsType is Points. Otherwise it reports a DataPointTypeMismatch
        /// warning through qqfed, when xcxeb allows, and returns the unchanged count. The return
        /// value is the filled count after the call.
        /// </summary>
        public int AddPoints(SeriesPoint3D[] points, bool invalidateChart)
        {
            if (m_pointsType != PointsType3D.Points)
            {
                if (ExtensionsClass.xcxeb(qqfed, false))
                {
                    qqfed.khrnr(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, eexkz.snhnm(13839), "", false, null);
                }
                return m_fullPointCount;
            }
            // The lock keeps CreateDrawData from reading m_points or its count while the array is
            // being replaced or extended.
            lock (m_lock)
            {
                qqfqg = true;
                m_bMinMaxCalculated = false;
                if (m_fullPointCount + points.Length > m_points.Length)
                {
                    // Capacity grows to one and a half times the needed count. With 10 stored,
                    // capacity 12 and 6 added, 16 exceeds 12 and the new length is 6*16/4 = 24.
                    // The spare 8 slots absorb later appends without reallocating.
                    int newLength = 6 * (m_fullPointCount + points.Length) / 4;
                    SeriesPoint3D[] newPoints = null;
                    try
                    {
                        newPoints = new SeriesPoint3D[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            newPoints = new SeriesPoint3D[newLength];
                        }
                        catch (OutOfMemoryException e)
                        {
                            if (ExtensionsClass.xcxeb(qqfed, false))
                            {
                                qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, eexkz.snhnm(13865), e.StackTrace, false, e);
                            }
                            return m_fullPointCount;
                        }
                    }
                    // Only the filled part is copied; slots past m_fullPointCount hold nothing
                    // meaningful.
                    Array.Copy(m_points, newPoints, m_fullPointCount);
                    m_points = newPoints;
                }
                Array.Copy(points, 0, m_points, m_fullPointCount, points.Length);
                m_fullPointCount += points.Length;
                // m_pointCount follows this array because the type check above guarantees Points
                // is active.
                m_pointCount = m_fullPointCount;
            }
            // Passing false lets a caller batch several appends and trigger one xvryd at the end.
            // Because the source is this, xvryd frees the draw data.
            if (invalidateChart)
            {
                xvryd(this, this, 0u, "");
            }
            return m_fullPointCount;
        }

        /// <summary>
        /// Same flow as the Points overload, for m_pointsCompact and CompactPoints. Its retry also
        /// waits for pending finalizers before the second allocation.
        /// </summary>
        public int AddPoints(SeriesPointCompact3D[] points, bool invalidateChart)
        {
            if (m_pointsType != PointsType3D.CompactPoints)
            {
                if (ExtensionsClass.xcxeb(qqfed, false))
                {
                    qqfed.khrnr(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, eexkz.snhnm(13918), "", false, null);
                }
                return m_compactPointCount;
            }
            lock (m_lock)
            {
                qqfqg = true;
                m_bMinMaxCalculated = false;
                if (m_compactPointCount + points.Length > m_pointsCompact.Length)
                {
                    int newLength = 6 * (m_compactPointCount + points.Length) / 4;
                    SeriesPointCompact3D[] newPoints = null;
                    try
                    {
                        newPoints = new SeriesPointCompact3D[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        try
                        {
                            newPoints = new SeriesPointCompact3D[newLength];
                        }
                        catch (OutOfMemoryException e)
                        {
                            if (ExtensionsClass.xcxeb(qqfed, false))
                            {
                                qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, eexkz.snhnm(13944), e.StackTrace, false, e);
                            }
                            return m_compactPointCount;
                        }
                    }
                    Array.Copy(m_pointsCompact, newPoints, m_compactPointCount);
                    m_pointsCompact = newPoints;
                }
                Array.Copy(points, 0, m_pointsCompact, m_compactPointCount, points.Length);
                m_compactPointCount += points.Length;
                m_pointCount = m_compactPointCount;
            }
            if (invalidateChart)
            {
                xvryd(this, this, 0u, "");
            }
            return m_compactPointCount;
        }

        /// <summary>
        /// Same flow again for m_pointsCompactColored, with its own mismatch message.
        /// </summary>
        public int AddPoints(SeriesPointCompactColored3D[] points, bool invalidateChart)
        {
            if (m_pointsType != PointsType3D.CompactPointsColor)
            {
                if (ExtensionsClass.xcxeb(qqfed, false))
                {
                    qqfed.khrnr(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, eexkz.snhnm(13933), "", false, null);
                }
                return m_compactColoredPointCount;
            }
            lock (m_lock)
            {
                qqfqg = true;
                m_bMinMaxCalculated = false;
                if (m_compactColoredPointCount + points.Length > m_pointsCompactColored.Length)
                {
                    // This overload grows by six fifths. 16 needed points give 6*16/5 = 96/5,
                    // which integer division truncates to 19 slots.
                    int newLength = 6 * (m_compactColoredPointCount + points.Length) / 5;
                    SeriesPointCompactColored3D[] newPoints = null;
                    try
                    {
                        newPoints = new SeriesPointCompactColored3D[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        try
                        {
                            newPoints = new SeriesPointCompactColored3D[newLength];
                        }
                        catch (OutOfMemoryException e)
                        {
                            if (ExtensionsClass.xcxeb(qqfed, false))
                            {
                                qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, eexkz.snhnm(13719), e.StackTrace, false, e);
                            }
                            return m_compactColoredPointCount;
                        }
                    }
                    Array.Copy(m_pointsCompactColored, newPoints, m_compactColoredPointCount);
                    m_pointsCompactColored = newPoints;
                }
                Array.Copy(points, 0, m_pointsCompactColored, m_compactColoredPointCount, points.Length);
                m_compactColoredPointCount += points.Length;
                m_pointCount = m_compactColoredPointCount;
            }
            if (invalidateChart)
            {
                xvryd(this, this, 0u, "");
            }
            return m_compactColoredPointCount;
        }

        /// <summary>
        /// Switching type moves no data. It points m_pointCount at the filled count of the newly
        /// active array, so points added under another type reappear when that type is chosen
        /// again. The sorted points are marked dirty because they are built from the active array.
        /// </summary>
        private void SetPointsType(PointsType3D value)
        {
            m_pointsType = value;
            m_sortedPointsDirty = true;
            if (value == PointsType3D.Points)
            {
                m_pointCount = m_fullPointCount;
                return;
            }
            if (value == PointsType3D.CompactPoints)
            {
                m_pointCount = m_compactPointCount;
                return;
            }
            if (value == PointsType3D.CompactPointsColor)
            {
                m_pointCount = m_compactColoredPointCount;
            }
        }

        /// <summary>
        /// Replaces all three arrays with empty ones rather than only the active one, resets every
        /// count and the tracked index, and marks the sorted points dirty. xvryd runs after the
        /// lock is released, and it frees the draw data because the source is this.
        /// </summary>
        public override void Clear()
        {
            lock (m_lock)
            {
                qqfqg = true;
                m_points = new SeriesPoint3D[0];
                m_pointsCompact = new SeriesPointCompact3D[0];
                m_pointsCompactColored = new SeriesPointCompactColored3D[0];
                m_pointCount = 0;
                m_fullPointCount = 0;
                m_compactPointCount = 0;
                m_compactColoredPointCount = 0;
                m_trackedIndex = -1;
                m_sortedPointsDirty = true;
            }
            xvryd(this, this, 0u, "");
        }

        /// <summary>
        /// Data breaking counts only when the options exist and m_bEnabled is set.
        /// </summary>
        internal bool IsDataBreakingEnabled()
        {
            return m_dataBreaking != null && m_dataBreaking.m_bEnabled;
        }

        /// <summary>
        /// Advances index past points that match the break rule and returns the first point that
        /// does not, leaving index on it. With qqfeh set, a point with NaN in any axis breaks.
        /// Otherwise a point with any axis equal to m_dValue breaks. Example with NaN breaking: for
        /// points (1,2,3), (NaN,0,0), (4,5,6), index 1 becomes 2 and (4,5,6) is returned. Past
        /// qqhgk() the loop stops and pchkh yields a NaN point.
        /// </summary>
        internal PointDouble3D GetNextValidPoint(ref int index)
        {
            PointDouble3D point = pchkh(index);
            if (IsDataBreakingEnabled())
            {
                while (index < qqhgk()
                    && (m_dataBreaking.qqfeh && (double.IsNaN(point.X) || double.IsNaN(point.Y) || double.IsNaN(point.Z))
                        || !m_dataBreaking.qqfeh && (point.X == m_dataBreaking.m_dValue || point.Y == m_dataBreaking.m_dValue || point.Z == m_dataBreaking.m_dValue)))
                {
                    index++;
                    point = pchkh(index);
                }
            }
            return point;
        }

        /// <summary>
        /// Rebuilds point and line draw data from the view's world points. A caller must run it
        /// after data or style changes, because the setters only free the old draw data.
        /// </summary>
        internal void CreateDrawData()
        {
            // With no renderer nothing is built, and any existing draw data is kept.
            if (qqfed == null || qqfed.m_rd == null)
            {
                return;
            }
            // bucdt is called when any of qqfpx, qqfpy or qqfpz is null; IsPositionOver does the
            // same before its own work.
            if (qqfpx == null || qqfpy == null || qqfpz == null)
            {
                bucdt();
            }
            // Every build first releases the previous mesh, draw data, transforms and bounds. A
            // series with both parts hidden, or with no world points, therefore ends with nothing
            // to draw rather than stale geometry.
            qqfed.m_rd.DisposeMesh(ref m_mesh);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_lineDrawData);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_pointDrawData);
            m_pointTransforms = null;
            m_lineJointTransforms = null;
            m_pointBounds = null;
            qqggu = m_transparencyRenderMode == Arction.WinForms.Charting.TransparencyRenderMode.OrderingTriangles;
            if (!m_bLineVisible && !m_bPointsVisible)
            {
                return;
            }
            qqfqg = false;
            Arction.RenderingEngine.IRenderingEngine engine = qqfed.m_rd;
            Arction.WinForms.Charting.Views.View3D.View3D view = qqfec as Arction.WinForms.Charting.Views.View3D.View3D;
            bool dataBreaking = IsDataBreakingEnabled();
            lock (m_lock)
            {
                // World points are fetched under the lock, so their Index values stay valid for
                // the array lookups below while AddPoints or Clear wait.
                m_worldPoints = view.lqesl(this);
                if (m_worldPoints == null || m_worldPoints.Length < 1)
                {
                    return;
                }
                int count = m_worldPoints.Length;
                if (m_bPointsVisible && m_pointStyle != null)
                {
                    // Sizes exist only on full SeriesPoint3D data, and compact points carry no
                    // color, so these flags exclude those cases whatever the user properties say.
                    bool individualSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    bool individualColors = m_bIndividualPointColors && m_pointsType != PointsType3D.CompactPoints;
                    int pointCount = count;
                    // A last world point equal to the first is not drawn again. For 4 world points
                    // where point 3 equals point 0, pointCount becomes 3, while the line below
                    // still uses all 4.
                    if (1 < pointCount
                        && m_worldPoints[0].X == m_worldPoints[count - 1].X
                        && m_worldPoints[0].Y == m_worldPoints[count - 1].Y
                        && m_worldPoints[0].Z == m_worldPoints[count - 1].Z)
                    {
                        pointCount--;
                    }
                    // Pixel optimization hands the world points straight to the engine with one
                    // color each, or with the material diffuse color, skipping the per-point shape
                    // arrays.
                    if (m_pointOptimization == PointsRenderOptimization3D.Pixels)
                    {
                        if (individualColors)
                        {
                            BuildPointColors();
                            m_pointDrawData = qqfed.m_rd.MakePointDrawData3D(m_worldPoints, m_colors, pointCount);
                        }
                        else
                        {
                            m_pointDrawData = qqfed.m_rd.MakePointDrawData3D(m_worldPoints, m_material.qqfne.m_diffuseColor, pointCount);
                        }
                    }
                    else
                    {
                        // Per-point arrays are allocated only for the features in use and stay
                        // null otherwise, and the engine call receives them as they are. 2D shapes
                        // take Vector2 sizes and 3D shapes take Vector3 sizes; both are filled
                        // from SizeFactor on all axes.
                        SharpDX.Vector3[] positions = new SharpDX.Vector3[pointCount];
                        int[] colors = null;
                        SharpDX.Vector2[] sizes2D = null;
                        if (individualColors)
                        {
                            colors = new int[pointCount];
                        }
                        SharpDX.Vector3[] sizes3D = null;
                        if (individualSizes)
                        {
                            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
                            {
                                sizes2D = new SharpDX.Vector2[pointCount];
                            }
                            else
                            {
                                sizes3D = new SharpDX.Vector3[pointCount];
                            }
                        }
                        m_hasTransparentPoints = false;
                        for (int i = 0; i < pointCount; i++)
                        {
                            int index = m_worldPoints[i].Index;
                            if (individualColors)
                            {
                                // The bounds checks skip lookups for indices beyond the stored
                                // array, leaving that color at 0.
                                if (m_pointsType == PointsType3D.Points && m_points != null && index < m_points.Length)
                                {
                                    colors[i] = m_points[index].Color.ToArgb();
                                }
                                else if (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null && index < m_pointsCompactColored.Length)
                                {
                                    colors[i] = m_pointsCompactColored[index].Color;
                                }
                            }
                            if (individualSizes && m_points != null && index < m_points.Length)
                            {
                                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                                {
                                    sizes3D[i] = new SharpDX.Vector3(m_points[index].SizeFactor, m_points[index].SizeFactor, m_points[index].SizeFactor);
                                }
                                else
                                {
                                    sizes2D[i] = new SharpDX.Vector2(m_points[index].SizeFactor, m_points[index].SizeFactor);
                                }
                            }
                            positions[i].X = m_worldPoints[i].X;
                            positions[i].Y = m_worldPoints[i].Y;
                            positions[i].Z = m_worldPoints[i].Z;
                            if (colors != null)
                            {
                                // ToArgb and the compact colors keep alpha in the top byte.
                                // Anything other than 0xFF there means partly transparent; for
                                // example 0x80FF0000 sets the flag.
                                m_hasTransparentPoints |= (colors[i] & 0xFF000000L) != 0xFF000000L;
                            }
                        }
                        Arction.RenderingDefinitions.PointShapeData shapeData = ExtensionsClass.xcxfs(m_pointStyle);
                        // 3D shapes take the material diffuse color. A 2D bitmap shape gets a
                        // texture created from qqfdy, and its ID is stored in qqfdx so
                        // FreeDrawData can release it later.
                        if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                        {
                            shapeData.color1 = m_material.qqfne.m_diffuseColor.ToArgb();
                        }
                        else if (m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                        {
                            shapeData.textureID = qqfed.m_rd.CreateTexture(m_pointStyle.m_shape2D.qqfdy, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
                            m_pointStyle.m_shape2D.qqfdx = shapeData.textureID;
                        }
                        qqfed.m_rd.MakePointDrawData3D(ref m_pointDrawData, positions, colors, sizes2D, sizes3D, shapeData, m_bUseGSForPixelRendering);
                    }
                    // Bounds are needed only for ray picking of 3D shapes, so they are built only
                    // when user interaction is on.
                    if (m_bUserInteraction && m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        CreatePointBounds(pointCount);
                    }
                }
                // A line needs at least two world points.
                if (m_bLineVisible && 1 < count)
                {
                    float width = (float)m_lineStyle.m_dWidth;
                    LineOptimization optimization = m_lineStyle.m_enumLineOptimization;
                    bool restoreLineStyle = false;
                    // Under DirectX 9 with dsvex set and a hairline, the style width is negated
                    // for the build and restored afterward from the values saved above.
                    if (qqfed.m_rd.GetDirectX() == 9 && qqfed.dsvex && m_lineStyle.m_enumLineOptimization == LineOptimization.Hairline)
                    {
                        restoreLineStyle = true;
                        m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
                    }
                    SharpDX.Vector3[] vertices;
                    // Solid non-hairline lines get a sphere mesh sized by the width and colored
                    // with the line color, placed by one translation per world point at each
                    // joint.
                    if (m_lineStyle.m_enumLineOptimization != LineOptimization.Hairline && m_lineStyle.m_enumPattern == LinePattern.Solid)
                    {
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_sphereMesh);
                        // The sphere's segment count scales with width but never drops below 3:
                        // width 0.5 gives 10 segments, while width 0.1 gives 2, which is raised to
                        // 3.
                        int segments = (int)(20f * width);
                        if (segments < 3)
                        {
                            segments = 3;
                        }
                        m_sphereMesh = engine.CreateSphere(width, segments, segments);
                        qqfed.m_rd.ChangeVerticeColors3D(m_sphereMesh, m_lineStyle.qqfef);
                        if (m_lineJointTransforms == null || m_lineJointTransforms.Length < count)
                        {
                            m_lineJointTransforms = new SharpDX.Matrix[count];
                        }
                        for (int i = 0; i < count; i++)
                        {
                            m_lineJointTransforms[i] = SharpDX.Matrix.Translation(m_worldPoints[i].X, m_worldPoints[i].Y, m_worldPoints[i].Z);
                        }
                    }
                    vertices = null;
                    // With data breaking, the line is built as separate two-vertex segments, so
                    // gaps need no special vertices. Vertices and colors get room for count*2
                    // entries and are trimmed afterward.
                    if (dataBreaking)
                    {
                        vertices = new SharpDX.Vector3[count * 2];
                        int vertexCount = 0;
                        m_colors = new Arction.RenderingDefinitions.ColorRD[count * 2];
                        Arction.RenderingDefinitions.ColorRD diffuseColor = ExtensionsClass.xcxbf(m_material.DiffuseColor);
                        for (int i = 0; i < count - 1; i++)
                        {
                            // A segment is kept only when the source indices are consecutive, or
                            // run from the last point back to index 0. For indices 0,1,3,4 with 5
                            // points, segments 0-1 and 3-4 are emitted and 1-3 is skipped as a
                            // gap.
                            if (m_worldPoints[i].Index == m_worldPoints[i + 1].Index - 1
                                || m_worldPoints[i].Index == m_pointCount - 1 && m_worldPoints[i + 1].Index == 0)
                            {
                                vertices[vertexCount].X = m_worldPoints[i].X;
                                vertices[vertexCount].Y = m_worldPoints[i].Y;
                                vertices[vertexCount].Z = m_worldPoints[i].Z;
                                // In this branch only Points data gets per-vertex colors; both
                                // compact types use the material diffuse color.
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_colors[vertexCount] = ExtensionsClass.xcxbf(m_points[m_worldPoints[i].Index].Color);
                                }
                                else
                                {
                                    m_colors[vertexCount] = diffuseColor;
                                }
                                vertexCount++;
                                vertices[vertexCount].X = m_worldPoints[i + 1].X;
                                vertices[vertexCount].Y = m_worldPoints[i + 1].Y;
                                vertices[vertexCount].Z = m_worldPoints[i + 1].Z;
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_colors[vertexCount] = ExtensionsClass.xcxbf(m_points[m_worldPoints[i + 1].Index].Color);
                                }
                                else
                                {
                                    m_colors[vertexCount] = diffuseColor;
                                }
                                vertexCount++;
                            }
                        }
                        // The arrays shrink to the vertices actually written. The two entries of
                        // each kept segment keep vertices and m_colors aligned.
                        if (vertices.Length != vertexCount)
                        {
                            Array.Resize(ref vertices, vertexCount);
                            Array.Resize(ref m_colors, vertexCount);
                        }
                    }
                    else
                    {
                        // Without data breaking, there is one vertex per world point and the
                        // colors come from the source point, the stored compact ARGB value, or the
                        // material color.
                        vertices = new SharpDX.Vector3[count];
                        m_colors = new Arction.RenderingDefinitions.ColorRD[count];
                        Arction.RenderingDefinitions.ColorRD diffuseColor = m_material.qqfne.m_diffuseColor;
                        for (int i = 0; i < count; i++)
                        {
                            vertices[i].X = m_worldPoints[i].X;
                            vertices[i].Y = m_worldPoints[i].Y;
                            vertices[i].Z = m_worldPoints[i].Z;
                            if (m_pointsType == PointsType3D.Points)
                            {
                                m_colors[i] = ExtensionsClass.xcxbf(m_points[m_worldPoints[i].Index].Color);
                            }
                            else if (m_pointsType == PointsType3D.CompactPointsColor)
                            {
                                m_colors[i] = Arction.RenderingDefinitions.ColorRD.FromArgb(m_pointsCompactColored[m_worldPoints[i].Index].Color);
                            }
                            else
                            {
                                m_colors[i] = diffuseColor;
                            }
                        }
                    }
                    // MultiColorLine passes the per-vertex colors so the engine can blend between
                    // points; otherwise the single line color qqfef is used.
                    if (m_bMultiColorLine)
                    {
                        m_lineDrawData = qqfed.m_rd.MakeLineDrawData3D(vertices, dataBreaking, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumLineOptimization, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_colors, m_lineStyle.qqfeq);
                    }
                    else
                    {
                        m_lineDrawData = qqfed.m_rd.MakeLineDrawData3D(vertices, dataBreaking, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumLineOptimization, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.qqfef, m_lineStyle.qqfeq);
                    }
                    if (restoreLineStyle)
                    {
                        m_lineStyle.m_dWidth = width;
                        m_lineStyle.m_enumLineOptimization = optimization;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an axis-aligned box per world point from the style size, centered on that point.
        /// A size of 2x4x6 at (10,0,0) with scale 1 gives min (9,-2,-3) and max (11,2,3). The count
        /// parameter lets callers leave out a trailing closing point.
        /// </summary>
        private void CreatePointBounds(int count)
        {
            // No world points, style or size means no boxes, and the 3D point hit test then finds
            // nothing.
            if (m_worldPoints == null || m_pointStyle == null || m_pointStyle.m_size == null)
            {
                m_pointBounds = null;
                return;
            }
            m_pointBounds = new SharpDX.BoundingBox[count];
            float scale = 1f;
            for (int i = 0; i < count; i++)
            {
                SharpDX.Vector3 min = new SharpDX.Vector3(
                    (float)(-m_pointStyle.m_size.m_dWidth / 2d),
                    (float)(-m_pointStyle.m_size.m_dHeight / 2d),
                    (float)(-m_pointStyle.m_size.m_dDepth / 2d));
                SharpDX.Vector3 max = new SharpDX.Vector3(
                    (float)(m_pointStyle.m_size.m_dWidth / 2d),
                    (float)(m_pointStyle.m_size.m_dHeight / 2d),
                    (float)(m_pointStyle.m_size.m_dDepth / 2d));
                SharpDX.Vector3 center = new SharpDX.Vector3(m_worldPoints[i].X, m_worldPoints[i].Y, m_worldPoints[i].Z);
                int index = m_worldPoints[i].Index;
                if (m_bIndividualPointSizes && m_pointsType == PointsType3D.Points && m_points != null && index < m_points.Length)
                {
                    scale = m_points[index].SizeFactor;
                }
                // The scale is applied before the translation, so the box grows about its own
                // center. SizeFactor 2 turns the example above into min (8,-4,-6) and max
                // (12,4,6).
                SharpDX.Matrix transform = SharpDX.Matrix.Scaling(scale) * SharpDX.Matrix.Translation(center);
                m_pointBounds[i].Maximum = SharpDX.Vector3.TransformCoordinate(max, transform);
                m_pointBounds[i].Minimum = SharpDX.Vector3.TransformCoordinate(min, transform);
            }
        }

        /// <summary>
        /// Disposes every non-null entry and clears its slot, so a second call finds nothing left
        /// to dispose.
        /// </summary>
        private void DisposeDisposables()
        {
            if (m_disposables != null)
            {
                for (int i = 0; i < m_disposables.Length; i++)
                {
                    if (m_disposables[i] != null)
                    {
                        ExtensionsClass.xcxec(m_disposables[i] as IDisposable);
                        m_disposables[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes qqfnj and both cached draw data fields after the base work; FreeDrawData and
        /// several setters call this.
        /// </summary>
        internal override void uxrwt()
        {
            base.uxrwt();
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref qqfnj);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_cachedDrawData2);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_cachedDrawData);
        }

        /// <summary>
        /// Releases every GPU-side object and the point texture, marks the data for recomputation,
        /// and marks the sorted points dirty. CreateDrawData builds everything anew on its next
        /// run. Most property setters and the xvryd override call this.
        /// </summary>
        internal override void FreeDrawData()
        {
            ExtensionsClass.xcxec(m_mesh as IDisposable);
            m_mesh = null;
            ExtensionsClass.xcxec(m_sphereMesh as IDisposable);
            m_sphereMesh = null;
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_lineDrawData);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_pointDrawData);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_cachedDrawData3);
            // The texture ID stored in qqfdx is released through xcxem only when it is zero or
            // above.
            if (m_pointStyle != null && m_pointStyle.m_shape2D != null && 0 <= m_pointStyle.m_shape2D.qqfdx)
            {
                ExtensionsClass.xcxem(qqfed, ref m_pointStyle.m_shape2D.qqfdx);
            }
            qqfqg = true;
            m_bMinMaxCalculated = false;
            m_colors = null;
            uxrwt();
            m_sortedPointsDirty = true;
            DisposeDisposables();
        }

        /// <summary>
        /// When disposing, owned child objects are disposed, including the 2D shape of the point
        /// style. The references are cleared in both cases before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_mesh != null)
                {
                    ExtensionsClass.xcxec(m_mesh as IDisposable);
                    m_mesh = null;
                }
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                if (m_pointStyle != null)
                {
                    m_pointStyle.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_pointStyle != null && m_pointStyle.m_shape2D != null)
                {
                    m_pointStyle.m_shape2D.Dispose();
                    m_pointStyle.m_shape2D = null;
                }
                if (m_dataBreaking != null)
                {
                    m_dataBreaking.Dispose();
                }
                DisposeDisposables();
            }
            m_lineStyle = null;
            m_pointStyle = null;
            m_title = null;
            m_mesh = null;
            m_dataBreaking = null;
            base.Dispose(disposing);
        }

        internal override bool pchkb(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray, eexej state)
        {
            return base.pchkb(args, eventType, ray, state);
        }

        /// <summary>
        /// Public hit test in pixel coordinates. DIP input is converted first, and the internal
        /// overload is then told not to convert again. It reports the hit index and whether the
        /// line or a point was hit; a line hit takes precedence.
        /// </summary>
        public bool IsPositionOver(int x, int y, out int index, out bool overLine, out bool overPoint, bool useDIP = false)
        {
            index = -1;
            overLine = false;
            overPoint = false;
            if (qqfed == null || qqfed.dsuxv == null)
            {
                return false;
            }
            if (useDIP)
            {
                UserInteractiveObject.ggtcf(ref x, ref y);
            }
            // With no qqfed or dsuxv there is no way to build the pick ray, so the method returns
            // false with index -1.
            SharpDX.Ray ray = qqfed.dsuxv.lqesu(new SharpDX.Vector2(x, y));
            float distance;
            // The internal overload returns false when user interaction is off, so the flag is
            // forced on for this call and restored afterward.
            bool userInteraction = m_bUserInteraction;
            m_bUserInteraction = true;
            bool isOver = IsPositionOver(x, y, ray, out distance, false);
            m_bUserInteraction = userInteraction;
            if (isOver)
            {
                index = m_lastHitTestIndex;
                if (m_hitLine)
                {
                    overLine = true;
                    return isOver;
                }
                if (m_hitPoint)
                {
                    overPoint = true;
                }
            }
            return isOver;
        }

        /// <summary>
        /// Tests the line first and points second. The returned distance runs from the ray origin
        /// to the hit, and m_lastHitTestIndex receives the source index.
        /// </summary>
        internal override bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float distance, bool useDIP = false)
        {
            if (!m_bUserInteraction)
            {
                distance = float.MaxValue;
                return false;
            }
            if (qqfpx == null || qqfpy == null || qqfpz == null)
            {
                bucdt();
            }
            distance = float.MaxValue;
            float nearest = float.MaxValue;
            m_hitPoint = false;
            m_hitLine = false;
            List<LineHit> lineHits = new List<LineHit>();
            // Line segments are tested only when line draw data exists, that is, when the line was
            // visible with at least two points at the last build.
            if (m_lineDrawData != null)
            {
                Arction.RenderingDefinitions.PointFloat3DWithIndex[] points = null;
                if (m_worldPoints != null)
                {
                    points = m_worldPoints;
                }
                else
                {
                    points = qqfed.m_view3D.lqesl(this);
                }
                if (points != null)
                {
                    float minDistance = float.MaxValue;
                    for (int i = 0; i < points.Length - 1; i++)
                    {
                        SharpDX.Vector3 start = new SharpDX.Vector3(points[i].X, points[i].Y, points[i].Z);
                        SharpDX.Vector3 end = new SharpDX.Vector3(points[i + 1].X, points[i + 1].Y, points[i + 1].Z);
                        float lineDistance;
                        SharpDX.Vector3 hitPoint;
                        // A segment is recorded only if it is closer than every earlier hit, so
                        // the list collects successively nearer hits.
                        if (IsNearLineSegment(start, end, ray.Position, x, y, out lineDistance, out hitPoint, useDIP) && lineDistance < minDistance)
                        {
                            minDistance = lineDistance;
                            LineHit hit = default(LineHit);
                            hit.Index = points[i].Index;
                            hit.Distance = lineDistance;
                            hit.HitPoint = hitPoint;
                            hit.RayOrigin = ray.Position;
                            lineHits.Add(hit);
                            nearest = lineDistance;
                        }
                    }
                }
            }
            // Any line hit ends the test before points are checked, even when a point is nearer to
            // the camera.
            if (lineHits.Count > 0)
            {
                // Sorting by squared distance from ray origin to hit point puts the nearest
                // segment first; its start index becomes the hit index.
                lineHits.Sort(CompareLineHits);
                distance = lineHits[0].Distance;
                m_lastHitTestIndex = lineHits[0].Index;
                m_hitLine = true;
                return true;
            }
            nearest = float.MaxValue;
            if (m_bPointsVisible)
            {
                // 3D shapes are picked by ray-box intersection; 2D shapes are picked by a
                // screen-space rectangle.
                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    if (m_pointBounds == null)
                    {
                        Arction.RenderingDefinitions.PointFloat3DWithIndex[] points = null;
                        if (m_worldPoints != null)
                        {
                            points = m_worldPoints;
                        }
                        else if (qqfed != null && qqfed.m_view3D != null)
                        {
                            points = qqfed.m_view3D.lqesl(this);
                        }
                        if (points != null)
                        {
                            int boundsCount = points.Length;
                            // With ClosedLine set and at least three points, the last world point
                            // is left out of the bounds. The count comes from these points, but
                            // CreatePointBounds reads m_worldPoints and leaves the bounds null
                            // when that is null.
                            int closingPoint;
                            if (!m_bClosedLine || 3 > m_pointCount)
                            {
                                closingPoint = 0;
                            }
                            else
                            {
                                closingPoint = 1;
                            }
                            CreatePointBounds(boundsCount - closingPoint);
                        }
                    }
                    if (m_pointBounds != null)
                    {
                        for (int i = 0; i < m_pointBounds.Length; i++)
                        {
                            SharpDX.Vector3 intersection;
                            // Among all intersected boxes, the one whose entry point is nearest
                            // the ray origin wins.
                            if (ray.Intersects(ref m_pointBounds[i], out intersection))
                            {
                                float hitDistance = SharpDX.Vector3.Distance(ray.Position, intersection);
                                if (hitDistance < nearest)
                                {
                                    nearest = hitDistance;
                                    // The bounds follow m_worldPoints, so the hit index is that
                                    // point's source Index, as for line hits and 2D point hits.
                                    m_lastHitTestIndex = m_worldPoints[i].Index;
                                    m_hitPoint = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // 2D hits are tested against the screen positions of the sorted points,
                    // refreshed first when dirty.
                    UpdateScreenCoordinates();
                    float width = (float)m_pointStyle.m_shape2D.m_dWidth;
                    float height = (float)m_pointStyle.m_shape2D.m_dHeight;
                    bool individualSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    for (int i = 0; i < m_sortedPoints.Count; i++)
                    {
                        if (individualSizes)
                        {
                            width = (float)m_pointStyle.m_shape2D.m_dWidth * m_points[m_sortedPoints[i].Index].SizeFactor;
                            height = (float)m_pointStyle.m_shape2D.m_dHeight * m_points[m_sortedPoints[i].Index].SizeFactor;
                        }
                        float left = m_sortedPoints[i].Screen.X - width / 2f;
                        float top = m_sortedPoints[i].Screen.Y - height / 2f;
                        // The hit rectangle is centered on the screen point. A width and height of
                        // 8 at (100,50) accept x from 96 to 104 and y from 46 to 54. The first
                        // match in sorted order wins, and the loop stops there.
                        if (left <= x && x <= left + width && top <= y && y <= top + height)
                        {
                            // The reported distance is measured in world space from the ray origin
                            // to the point, converted from its series values.
                            PointDouble3D world = qqfed.m_view3D.ConvertSeriesValueTo3DWorldCoord(this, m_sortedPoints[i].Value.X, m_sortedPoints[i].Value.Y, m_sortedPoints[i].Value.Z);
                            nearest = SharpDX.Vector3.Distance(ray.Position, new SharpDX.Vector3((float)world.X, (float)world.Y, (float)world.Z));
                            m_lastHitTestIndex = m_sortedPoints[i].Index;
                            m_hitPoint = true;
                            break;
                        }
                    }
                }
            }
            if (nearest < float.MaxValue)
            {
                distance = nearest;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes sorting and screen positions only while m_sortedPointsDirty is set. The flag
        /// is cleared first, so later calls reuse the result until a data or style change sets it
        /// again.
        /// </summary>
        private void UpdateScreenCoordinates()
        {
            if (m_sortedPointsDirty)
            {
                m_sortedPointsDirty = false;
                SortPointsByCameraDistance(qqfed.m_view3D);
                // The view projects the sorted points in list order, so screenCoords[i] belongs to
                // m_sortedPoints[i].
                PointInt[] screenCoords = qqfed.m_view3D.jlukq(this, m_sortedPoints);
                if (screenCoords != null)
                {
                    // Each iteration reads and writes only its own list slot, which lets the loop
                    // run in parallel over distinct elements.
                    Parallel.For(0, screenCoords.Length, i =>
                    {
                        SortablePoint point = m_sortedPoints[i];
                        double x = point.Value.X;
                        double y = point.Value.Y;
                        double z = point.Value.Z;
                        bool visible = true;
                        Arction.WinForms.Charting.Views.View3D.View3D view = qqfed.m_view3D;
                        // With clipping on, a point outside any primary axis range keeps its
                        // previous screen value, which for freshly built points is the initial
                        // value set by SortablePoint.
                        if (view.m_bClipDrawingOnAxesRange)
                        {
                            if (x < view.m_XAxisPrimary3D.m_dMinimum || view.m_XAxisPrimary3D.m_dMaximum < x
                                || y < view.m_YAxisPrimary3D.m_dMinimum || view.m_YAxisPrimary3D.m_dMaximum < y
                                || z < view.m_ZAxisPrimary3D.m_dMinimum || view.m_ZAxisPrimary3D.m_dMaximum < z)
                            {
                                visible = false;
                            }
                        }
                        if (visible)
                        {
                            point.Screen.X = screenCoords[i].X;
                            point.Screen.Y = screenCoords[i].Y;
                            // The list indexer returns a copy of the struct, so the updated copy
                            // must be stored back.
                            m_sortedPoints[i] = point;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Projects both segment ends to screen and measures the cursor's distance from the line
        /// between them. On a hit, it reports the matching world point and its distance from the
        /// ray origin.
        /// </summary>
        private bool IsNearLineSegment(SharpDX.Vector3 start, SharpDX.Vector3 end, SharpDX.Vector3 rayOrigin, float x, float y, out float distance, out SharpDX.Vector3 hitPoint, bool useDIP = false)
        {
            distance = float.NaN;
            hitPoint = default(SharpDX.Vector3);
            SharpDX.Vector2 screenStart = qqfed.m_view3D.lqesq(start, useDIP);
            SharpDX.Vector2 screenEnd = qqfed.m_view3D.lqesq(end, useDIP);
            PointFloat p1 = new PointFloat(screenStart.X, screenStart.Y);
            PointFloat p2 = new PointFloat(screenEnd.X, screenEnd.Y);
            PointFloat cursor = new PointFloat(x, y);
            PointFloat projected;
            float relativePosition;
            float lineDistance = MathRoutines.PointDistanceFromLine(p1, p2, cursor, out projected, out relativePosition);
            // The tolerance is the line width, 1 for hairlines, and ten times the width when a
            // renderer exists. A width of 2 therefore gives 20, and the cursor must lie within
            // 20/2 = 10 pixels.
            float tolerance = (float)m_lineStyle.m_dWidth;
            if (m_lineStyle.m_enumLineOptimization == LineOptimization.Hairline)
            {
                tolerance = 1f;
            }
            else if (qqfed != null && qqfed.m_rd != null)
            {
                tolerance *= 10f;
            }
            PointFloat pointBetween;
            // A hit also requires SolvePointBetweenPoints to succeed for the relative position.
            // The same relative position then places the hit point between the 3D endpoints.
            if (!float.IsNaN(lineDistance) && lineDistance <= tolerance / 2f && ChartTools.SolvePointBetweenPoints(p1, p2, relativePosition, out pointBetween))
            {
                PointFloatXYZ startXYZ = new PointFloatXYZ((IChartNode)null, start.X, start.Y, start.Z);
                PointFloatXYZ endXYZ = new PointFloatXYZ((IChartNode)null, end.X, end.Y, end.Z);
                PointFloatXYZ onLine = ChartTools.SolvePointBetweenPoints(startXYZ, endXYZ, relativePosition);
                hitPoint = new SharpDX.Vector3((float)onLine.X, (float)onLine.Y, (float)onLine.Z);
                distance = SharpDX.Vector3.Distance(hitPoint, rayOrigin);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Orders line hits by squared distance from hit point to ray origin, which gives the same
        /// order as plain distance without a square root.
        /// </summary>
        private int CompareLineHits(LineHit first, LineHit second)
        {
            float firstDistance = SharpDX.Vector3.DistanceSquared(first.HitPoint, first.RayOrigin);
            float secondDistance = SharpDX.Vector3.DistanceSquared(second.HitPoint, second.RayOrigin);
            if (firstDistance < secondDistance)
            {
                return -1;
            }
            if (firstDistance == secondDistance)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Appends world coordinates for every point not removed by data breaking.
        /// GetNextValidPoint advances the loop variable through ref, and the for loop then moves
        /// one past the returned point.
        /// </summary>
        internal void CollectWorldPoints<TList>(ref TList points) where TList : IList<SharpDX.Vector3>
        {
            for (int i = 0; i < qqhgk(); i++)
            {
                PointDouble3D point = GetNextValidPoint(ref i);
                // A point is skipped only when all three coordinates equal double.MinValue.
                if (point.X != double.MinValue || point.Y != double.MinValue || point.Z != double.MinValue)
                {
                    points.Add(new SharpDX.Vector3(qqfpx.ValueTo3DWorldCoord(point.X), qqfpy.ValueTo3DWorldCoord(point.Y), qqfpz.ValueTo3DWorldCoord(point.Z)));
                }
            }
        }

        /// <summary>
        /// The count that GetNextValidPoint and CollectWorldPoints loop against.
        /// </summary>
        internal override int qqhgk()
        {
            return m_pointCount;
        }

        /// <summary>
        /// Reads a point from the active array. For an index at or beyond m_pointCount, or a null
        /// active array, it returns NaN in all three coordinates, which GetNextValidPoint uses to
        /// stop.
        /// </summary>
        internal override PointDouble3D pchkh(int index)
        {
            PointDouble3D point = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            if (m_pointsType == PointsType3D.Points && m_points != null
                || m_pointsType == PointsType3D.CompactPoints && m_pointsCompact != null
                || m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null)
            {
                if (index < m_pointCount)
                {
                    switch (m_pointsType)
                    {
                        case PointsType3D.Points:
                            point.X = m_points[index].X;
                            point.Y = m_points[index].Y;
                            point.Z = m_points[index].Z;
                            break;
                        case PointsType3D.CompactPoints:
                            point.X = m_pointsCompact[index].X;
                            point.Y = m_pointsCompact[index].Y;
                            point.Z = m_pointsCompact[index].Z;
                            break;
                        case PointsType3D.CompactPointsColor:
                            point.X = m_pointsCompactColored[index].X;
                            point.Y = m_pointsCompactColored[index].Y;
                            point.Z = m_pointsCompactColored[index].Z;
                            break;
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// Rebuilds m_sortedPoints with one entry per stored point of the active type, keeping each
        /// source index, then sorts them by distance from the current camera position.
        /// </summary>
        internal void SortPointsByCameraDistance(Arction.WinForms.Charting.Views.View3D.View3D view)
        {
            m_cameraPosition = view.m_camera.qqfod;
            if (m_sortedPoints == null)
            {
                // An existing list is cleared and resized to the point count rather than replaced.
                m_sortedPoints = new List<SortablePoint>(m_pointCount);
            }
            else
            {
                m_sortedPoints.Clear();
                m_sortedPoints.Capacity = m_pointCount;
            }
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < m_pointCount; i++)
                {
                    m_sortedPoints.Add(new SortablePoint(m_points[i], i));
                }
            }
            else if (m_pointsType == PointsType3D.CompactPoints)
            {
                for (int i = 0; i < m_pointCount; i++)
                {
                    m_sortedPoints.Add(new SortablePoint(m_pointsCompact[i], i));
                }
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null)
            {
                for (int i = 0; i < m_pointCount; i++)
                {
                    m_sortedPoints.Add(new SortablePoint(m_pointsCompactColored[i], i));
                }
            }
            m_sortedPoints.Sort(CompareCameraDistance);
        }

        /// <summary>
        /// Ascending squared distance between each point's Value and m_cameraPosition, computed in
        /// float.
        /// </summary>
        private int CompareCameraDistance(SortablePoint first, SortablePoint second)
        {
            SharpDX.Vector3 firstPosition = new SharpDX.Vector3((float)first.Value.X, (float)first.Value.Y, (float)first.Value.Z);
            SharpDX.Vector3 secondPosition = new SharpDX.Vector3((float)second.Value.X, (float)second.Value.Y, (float)second.Value.Z);
            float firstDistance = SharpDX.Vector3.DistanceSquared(firstPosition, m_cameraPosition);
            float secondDistance = SharpDX.Vector3.DistanceSquared(secondPosition, m_cameraPosition);
            if (firstDistance < secondDistance)
            {
                return -1;
            }
            if (firstDistance == secondDistance)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Gives the title text, or an empty string when there is no title.
        /// </summary>
        internal override string uxrwu()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Color shown for the tracked item. The line color is used when the cursor sat on the line
        /// or points are hidden. Otherwise the tracked point's own color applies when individual
        /// colors are on, then the material color for 3D shapes, or the 2D shape's qqfdz color.
        /// </summary>
        internal override Arction.RenderingDefinitions.ColorRD uxrwv()
        {
            if (m_trackedOnLine || !m_bPointsVisible)
            {
                return m_lineStyle.qqfef;
            }
            switch (m_pointsType)
            {
                // Compact points store no color, so they fall through to the style color.
                case PointsType3D.CompactPoints:
                    break;
                case PointsType3D.CompactPointsColor:
                    if (m_bIndividualPointColors && m_pointsCompactColored != null && 0 <= m_trackedIndex)
                    {
                        return new Arction.RenderingDefinitions.ColorRD(m_pointsCompactColored[m_trackedIndex].Color);
                    }
                    break;
                default:
                    if (m_bIndividualPointColors && m_points != null && 0 <= m_trackedIndex)
                    {
                        return ExtensionsClass.xcxbf(m_points[m_trackedIndex].Color);
                    }
                    break;
            }
            if (m_pointStyle.m_shapeType != ShapeType.Shape2D)
            {
                return ExtensionsClass.xcxbf(m_material.m_diffuseColorUI);
            }
            return m_pointStyle.m_shape2D.qqfdz;
        }

        /// <summary>
        /// Finds the data value nearest to a screen position for the data cursor. nearestPoint and
        /// nearestDistance report where and how far away it was found; a distance of 0 means the
        /// cursor locked onto the series.
        /// </summary>
        PointDouble3D Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble3D>.GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat position, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat nearestPoint, out float nearestDistance)
        {
            nearestPoint = Arction.RenderingDefinitions.PointFloat.NaN;
            nearestDistance = float.MaxValue;
            // Returns PointDouble3D.wbyvs with NaN position and maximum distance when there are no
            // points, the series or both its parts are hidden, or tracking is off.
            if (m_pointCount < 1 || !m_bVisible || (!m_bLineVisible && !m_bPointsVisible) || !m_bEnableCursorTracking)
            {
                return PointDouble3D.wbyvs;
            }
            Arction.WinForms.Charting.Views.View3D.View3D view = qqfec as Arction.WinForms.Charting.Views.View3D.View3D;
            PointDouble3D result = PointDouble3D.wbyvs;
            nearestPoint = Arction.RenderingDefinitions.PointFloat.NaN;
            // The flag is read before UpdateScreenCoordinates clears it, so line mode below still
            // knows whether m_screenPoints must be rebuilt.
            bool pointsDirty = m_sortedPointsDirty;
            // Snap mode, or a hidden line, picks the sorted point whose screen position is nearest
            // and returns its stored value.
            if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
            {
                UpdateScreenCoordinates();
                int nearestIndex = -1;
                for (int i = 0; i < m_sortedPoints.Count; i++)
                {
                    Arction.RenderingDefinitions.PointFloat screen = new Arction.RenderingDefinitions.PointFloat(m_sortedPoints[i].Screen.X, m_sortedPoints[i].Screen.Y);
                    float pointDistance = MathRoutines.sdaya(position, screen);
                    if (pointDistance < nearestDistance)
                    {
                        nearestDistance = pointDistance;
                        nearestPoint = screen;
                        nearestIndex = m_sortedPoints[i].Index;
                    }
                }
                if (0 <= nearestIndex)
                {
                    m_trackedIndex = nearestIndex;
                    result = pchkh(m_trackedIndex);
                }
                m_trackedOnLine = false;
                return result;
            }
            // After a data or view change, the projected world points and the tracked position are
            // rebuilt before segments are searched.
            if (pointsDirty)
            {
                Arction.RenderingDefinitions.PointFloat3DWithIndex[] worldPoints = view.lqesl(this);
                m_screenPoints = view.jlukr(worldPoints);
                m_trackedIndex = -1;
                UpdateScreenCoordinates();
            }

            bool onLine = false;
            float segmentDistance = 0f;
            float toleranceSquared = 0f;
            int segmentIndex = 0;
            Arction.RenderingDefinitions.PointFloat segmentStart = default(Arction.RenderingDefinitions.PointFloat);
            Arction.RenderingDefinitions.PointFloat segmentEnd = default(Arction.RenderingDefinitions.PointFloat);
            Arction.RenderingDefinitions.PointFloat segmentNearest = default(Arction.RenderingDefinitions.PointFloat);

            if (m_screenPoints != null && m_screenPoints.Length != 0)
            {
                // The pixel tolerance is squared before comparing, so a tolerance of 5 pixels
                // becomes 25.
                toleranceSquared = (float)(cursor.m_dPixelToleranceForTracking * cursor.m_dPixelToleranceForTracking);
                segmentDistance = float.MaxValue;
                segmentIndex = -1;
                PointWithIndex current, next;
                // With TrackSeries and a previous position, the segments just after and just
                // before that position are tried first. This keeps the cursor on the same stretch
                // of line without a full scan.
                if (0 <= m_trackedIndex && cursor.m_bTrackSeries)
                {
                    current = m_screenPoints[m_trackedIndex];
                    segmentStart.X = current.X;
                    segmentStart.Y = current.Y;
                    if (m_trackedIndex + 1 < m_screenPoints.Length)
                    {
                        next = m_screenPoints[m_trackedIndex + 1];
                        // Only consecutive source indices form a segment; a jump marks a data
                        // break.
                        if (current.Index + 1 == next.Index)
                        {
                            segmentEnd.X = next.X;
                            segmentEnd.Y = next.Y;
                            // A successful snap sets onLine, so instead of returning the vertex,
                            // control goes on to the segment interpolation at the end.
                            TrySnapToSegment(ref nearestPoint, ref nearestDistance, current.Index);
                            if (nearestDistance == 0f && !onLine)
                            {
                                m_trackedIndex++;
                                return pchkh(next.Index);
                            }
                        }
                    }
                    // Tried only when the forward segment did not snap: the segment ending at the
                    // tracked position, after shifting the start back by one.
                    if (0f < nearestDistance)
                    {
                        int previous = m_trackedIndex - 1;
                        if (0 <= previous)
                        {
                            segmentEnd = segmentStart;
                            current = m_screenPoints[previous];
                            if (current.Index + 1 == m_screenPoints[m_trackedIndex].Index)
                            {
                                segmentStart.X = current.X;
                                segmentStart.Y = current.Y;
                                TrySnapToSegment(ref nearestPoint, ref nearestDistance, current.Index);
                                if (nearestDistance == 0f)
                                {
                                    m_trackedIndex = previous;
                                    if (!onLine)
                                    {
                                        return pchkh(current.Index);
                                    }
                                }
                            }
                        }
                    }
                }
                // Full scan over all projected segments when no nearby segment snapped.
                if (0f < nearestDistance)
                {
                    current = m_screenPoints[0];
                    int previousIndex = current.Index;
                    segmentStart.X = current.X;
                    segmentStart.Y = current.Y;
                    onLine = false;
                    for (int i = 1; i < m_screenPoints.Length; i++)
                    {
                        next = m_screenPoints[i];
                        segmentEnd.X = next.X;
                        segmentEnd.Y = next.Y;
                        float relativePosition;
                        segmentDistance = MathRoutines.sdayd(segmentStart, segmentEnd, position, out segmentNearest, out relativePosition);
                        // A gap in source indices turns the segment distance into NaN, so only the
                        // two endpoints are tested as standalone vertices.
                        if (previousIndex + 1 != next.Index)
                        {
                            segmentDistance = float.NaN;
                        }
                        if (float.IsNaN(segmentDistance))
                        {
                            segmentDistance = MathRoutines.sdaya(position, segmentStart);
                            if (segmentDistance < nearestDistance)
                            {
                                nearestDistance = segmentDistance;
                                nearestPoint = segmentStart;
                                segmentIndex = m_screenPoints[i - 1].Index;
                                m_trackedIndex = i - 1;
                                onLine = false;
                            }
                            segmentDistance = MathRoutines.sdaya(position, segmentEnd);
                            if (segmentDistance < nearestDistance)
                            {
                                nearestDistance = segmentDistance;
                                nearestPoint = segmentEnd;
                                segmentIndex = next.Index;
                                m_trackedIndex = i;
                                onLine = false;
                            }
                        }
                        else if (segmentDistance < nearestDistance)
                        {
                            nearestPoint = segmentNearest;
                            onLine = true;
                            segmentIndex = m_screenPoints[i - 1].Index;
                            m_trackedIndex = i - 1;
                            // The scan stops early once a segment lies within tolerance while
                            // TrackSeries is on, but only when the screen position equals the
                            // source index of the segment start.
                            if (m_trackedIndex == segmentIndex && cursor.m_bTrackSeries && segmentDistance <= toleranceSquared)
                            {
                                nearestDistance = 0f;
                                break;
                            }
                            nearestDistance = segmentDistance;
                        }
                        segmentStart = segmentEnd;
                        previousIndex = next.Index;
                    }
                }
                // A result exists only if something was found and its source index is known.
                if (nearestDistance < float.MaxValue && 0 <= segmentIndex)
                {
                    PointDouble3D first = pchkh(segmentIndex);
                    m_trackedOnLine = onLine;
                    if (!onLine)
                    {
                        // A vertex result counts as locked, with distance 0, when the last segment
                        // distance is within the squared tolerance and TrackSeries is on.
                        if (segmentDistance <= toleranceSquared && cursor.m_bTrackSeries)
                        {
                            nearestDistance = 0f;
                        }
                        return first;
                    }
                    // On a segment, both endpoints are converted to world coordinates. sdayf then
                    // intersects them with the cursor ray, and the point found is converted back
                    // to series values, giving an interpolated value between the two data points.
                    segmentIndex++;
                    PointDouble3D second = pchkh(segmentIndex);
                    SeriesPoint3D[] segment = new SeriesPoint3D[] { new SeriesPoint3D(first.X, first.Y, first.Z), new SeriesPoint3D(second.X, second.Y, second.Z) };
                    CoordXYZ[] worldCoords = view.ConvertSeriesPointsTo3DWorldCoords((SeriesBase3D)this, segment);
                    Arction.RenderingDefinitions.PointFloat3D worldPoint;
                    MathRoutines.sdayf(qqfed.dsuxv.lqesu(ExtensionsClass.xcxhb(position)), ExtensionsClass.xcxgz(worldCoords[0]), ExtensionsClass.xcxgz(worldCoords[1]), out worldPoint);
                    result = view.Convert3DWorldCoordToSeriesValue(this, worldPoint.X, worldPoint.Y, worldPoint.Z);
                }
            }
            return result;

            // Tests the segment currently held in segmentStart and segmentEnd, and writes
            // segmentDistance, segmentNearest, segmentIndex and onLine of the enclosing method.
            // Within tolerance, it places the result on the segment with distance 0.
            void TrySnapToSegment(ref Arction.RenderingDefinitions.PointFloat snapPoint, ref float snapDistance, int index)
            {
                float relative;
                segmentDistance = MathRoutines.sdayd(segmentStart, segmentEnd, position, out segmentNearest, out relative);
                if (segmentDistance < toleranceSquared)
                {
                    snapPoint = segmentNearest;
                    segmentIndex = index;
                    snapDistance = 0f;
                    onLine = true;
                }
            }
        }

        /// <summary>
        /// Reads the file into the array that PointsType selects, replacing its contents on
        /// success. It returns false at once when ChartTools.wxpmk returns false for the file.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool success = ChartTools.wxpmk(file);
            if (!success)
            {
                return false;
            }
            List<SeriesPoint3D> points = null;
            List<SeriesPointCompact3D> compactPoints = null;
            List<SeriesPointCompactColored3D> compactColoredPoints = null;
            char valueSeparator;
            char decimalSeparator;
            ChartTools.wxplp(separator, out valueSeparator, out decimalSeparator);
            // Any exception, including a parse error or the NotSupportedException below, is
            // reported through qqfed and makes the method return false without changing the data.
            try
            {
                ChartTools.ffgbo parseLine = null;
                if (m_pointsType == PointsType3D.Points)
                {
                    points = new List<SeriesPoint3D>();
                    // A Points line must have three to five fields: X, Y, Z, then an optional
                    // integer ARGB color and an optional size factor. For example, a line with
                    // only three values keeps the constructor's defaults for color and size.
                    parseLine = line =>
                    {
                        string[] values = line.Split(new char[] { valueSeparator });
                        int count = values.Length;
                        if (count < 3 || count > 5)
                        {
                            return false;
                        }
                        SeriesPoint3D point = new SeriesPoint3D(0d, 0d, 0d);
                        point.X = buceb(values[0], decimalSeparator);
                        point.Y = buceb(values[1], decimalSeparator);
                        point.Z = buceb(values[2], decimalSeparator);
                        if (count > 3)
                        {
                            int argb = int.Parse(values[3]);
                            point.Color = ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.FromArgb(argb));
                        }
                        if (count > 4)
                        {
                            point.SizeFactor = bucec(values[4], decimalSeparator);
                        }
                        points.Add(point);
                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPoints)
                {
                    compactPoints = new List<SeriesPointCompact3D>();
                    // Compact lines are read as X, Y and Z from the first three fields.
                    parseLine = line =>
                    {
                        string[] values = line.Split(new char[] { valueSeparator });
                        SeriesPointCompact3D point = default(SeriesPointCompact3D);
                        point.X = bucec(values[0], decimalSeparator);
                        point.Y = bucec(values[1], decimalSeparator);
                        point.Z = bucec(values[2], decimalSeparator);
                        compactPoints.Add(point);
                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    compactColoredPoints = new List<SeriesPointCompactColored3D>();
                    // Colored compact lines need an integer color in the fourth field; a
                    // non-integer value makes the parser return false.
                    parseLine = line =>
                    {
                        string[] values = line.Split(new char[] { valueSeparator });
                        SeriesPointCompactColored3D point = default(SeriesPointCompactColored3D);
                        point.X = bucec(values[0], decimalSeparator);
                        point.Y = bucec(values[1], decimalSeparator);
                        point.Z = bucec(values[2], decimalSeparator);
                        int color;
                        if (!int.TryParse(values[3], out color))
                        {
                            success = false;
                            return false;
                        }
                        point.Color = color;
                        compactColoredPoints.Add(point);
                        return true;
                    };
                }
                else
                {
                    throw new NotSupportedException();
                }
                // wxpmn runs the parser on the file, and its first result decides success.
                Tuple<bool, string> result = ChartTools.wxpmn(file, separator, parseLine);
                success = result.Item1;
            }
            catch (Exception ex)
            {
                success = false;
                qqfed.khrnr(MessageSeverity.Information, MessageType.LoadingFromFileFailed, this, eexkz.snhnm(13756) + ex.ToString(), ex.StackTrace, false, ex);
            }
            // The parsed list goes through the property setter, which sets the filled count to the
            // list length, frees the draw data and marks the sorted points dirty.
            if (success)
            {
                if (m_pointsType == PointsType3D.CompactPoints)
                {
                    PointsCompact = compactPoints.ToArray();
                }
                else if (m_pointsType == PointsType3D.Points)
                {
                    Points = points.ToArray();
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    PointsCompactColored = compactColoredPoints.ToArray();
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            return success;
        }

        /// <summary>
        /// Writes a header row and one row per stored point of the active type. It returns true
        /// only when the active array exists; any exception makes the result false.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool success = false;
            try
            {
                ChartTools.wxpml(file);
                using (StreamWriter writer = File.CreateText(file))
                {
                    char valueSeparator, decimalSeparator;
                    ChartTools.wxplp(separator, out valueSeparator, out decimalSeparator);
                    string line;
                    if (m_pointsType == PointsType3D.Points)
                    {
                        if (m_points != null)
                        {
                            writer.WriteLine(string.Concat(new string[] { eexkz.snhnm(13773), valueSeparator.ToString(), eexkz.snhnm(13775), valueSeparator.ToString(), eexkz.snhnm(13761), valueSeparator.ToString(), eexkz.snhnm(13763), valueSeparator.ToString(), eexkz.snhnm(13817) }));
                            // Rows stop at m_pointCount because the array may hold spare capacity
                            // left by AddPoints.
                            for (int i = 0; i < m_pointCount; i++)
                            {
                                SeriesPoint3D point = m_points[i];
                                // Full points write X, Y and Z through wxplq, the color through
                                // wxplw, and the size factor in invariant culture, matching the
                                // five fields LoadFromCSV accepts.
                                line = string.Format(
                                    string.Concat(new string[] { eexkz.snhnm(13812), valueSeparator.ToString(), eexkz.snhnm(13800), valueSeparator.ToString(), eexkz.snhnm(13804), valueSeparator.ToString(), eexkz.snhnm(13792), valueSeparator.ToString(), eexkz.snhnm(13796) }),
                                    ChartTools.wxplq(point.X, decimalSeparator),
                                    ChartTools.wxplq(point.Y, decimalSeparator),
                                    ChartTools.wxplq(point.Z, decimalSeparator),
                                    ChartTools.wxplw(point.Color),
                                    point.SizeFactor.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(line);
                            }
                            success = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPoints)
                    {
                        if (m_pointsCompact != null)
                        {
                            writer.WriteLine(string.Concat(new string[] { eexkz.snhnm(13773), valueSeparator.ToString(), eexkz.snhnm(13775), valueSeparator.ToString(), eexkz.snhnm(13761), valueSeparator.ToString() }));
                            for (int i = 0; i < m_pointCount; i++)
                            {
                                SeriesPointCompact3D point = m_pointsCompact[i];
                                // Compact types format coordinates through wxplr; the colored type
                                // adds its integer color in invariant culture.
                                line = string.Format(
                                    string.Concat(new string[] { eexkz.snhnm(13812), valueSeparator.ToString(), eexkz.snhnm(13800), valueSeparator.ToString(), eexkz.snhnm(13804) }),
                                    ChartTools.wxplr(point.X, decimalSeparator),
                                    ChartTools.wxplr(point.Y, decimalSeparator),
                                    ChartTools.wxplr(point.Z, decimalSeparator));
                                writer.WriteLine(line);
                            }
                            success = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        if (m_pointsCompactColored != null)
                        {
                            writer.WriteLine(string.Concat(new string[] { eexkz.snhnm(13773), valueSeparator.ToString(), eexkz.snhnm(13775), valueSeparator.ToString(), eexkz.snhnm(13761), valueSeparator.ToString(), eexkz.snhnm(13763) }));
                            for (int i = 0; i < m_pointCount; i++)
                            {
                                SeriesPointCompactColored3D point = m_pointsCompactColored[i];
                                line = string.Format(
                                    string.Concat(new string[] { eexkz.snhnm(13812), valueSeparator.ToString(), eexkz.snhnm(13800), valueSeparator.ToString(), eexkz.snhnm(13804), valueSeparator.ToString(), eexkz.snhnm(13792) }),
                                    ChartTools.wxplr(point.X, decimalSeparator),
                                    ChartTools.wxplr(point.Y, decimalSeparator),
                                    ChartTools.wxplr(point.Z, decimalSeparator),
                                    point.Color.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(line);
                            }
                            success = true;
                        }
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                    writer.Flush();
                }
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Reacts to change notices from child objects or from this series, then forwards to the
        /// base with this as sender. Notices from the point style, data breaking options, material
        /// or line style free the draw data and the cached draw data. A notice whose source is this
        /// frees draw data only. A 2D point style sender also marks the sorted points dirty.
        /// </summary>
        internal override void xvryd(object sender, object source, uint flags, string info)
        {
            if (m_pointStyle != null)
            {
                m_sortedPointsDirty |= ReferenceEquals(sender, m_pointStyle) && m_pointStyle.m_shapeType == ShapeType.Shape2D;
            }
            if (ReferenceEquals(sender, m_pointStyle) || ReferenceEquals(source, m_dataBreaking) || ReferenceEquals(source, m_material))
            {
                FreeDrawData();
                uxrwt();
            }
            if (ReferenceEquals(source, m_lineStyle))
            {
                FreeDrawData();
                uxrwt();
            }
            if (ReferenceEquals(source, this))
            {
                FreeDrawData();
            }
            base.xvryd(this, source, flags, info);
        }

        /// <summary>
        /// Relinks each child object to this series, or creates a default where one is null, and
        /// returns whether the base or any child reported a change.
        /// </summary>
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool changed = base.ylogk(owner);
            if (m_pointStyle == null)
            {
                CreatePointStyle();
            }
            else
            {
                changed |= m_pointStyle.ylogk(this);
            }
            if (m_title == null)
            {
                CreateTitle();
            }
            else
            {
                changed |= m_title.ylogk(this);
            }
            if (m_lineStyle == null)
            {
                CreateLineStyle();
            }
            else
            {
                changed |= m_lineStyle.ylogk(this);
            }
            if (m_dataBreaking == null)
            {
                CreateDataBreaking();
            }
            else
            {
                changed |= m_dataBreaking.ylogk(this);
            }
            return changed;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Replacing the style frees the draw data, so the next CreateDrawData uses the new shape.
        /// </summary>
        [Description("Point style settings.")]
        public Arction.WinForms.Charting.Views.View3D.PointStyle3D PointStyle
        {
            get
            {
                return m_pointStyle;
            }
            set
            {
                SetPointStyle(value);
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Is line visible or not.")]
        [DefaultValue(true)]
        public bool LineVisible
        {
            get
            {
                return m_bLineVisible;
            }
            set
            {
                m_bLineVisible = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Are points visible or not.")]
        [DefaultValue(true)]
        public bool PointsVisible
        {
            get
            {
                return m_bPointsVisible;
            }
            set
            {
                m_bPointsVisible = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Besides freeing the draw data, the setter also disposes the cached draw data through
        /// uxrwt.
        /// </summary>
        [Description("Line style.")]
        public LineStyle3D LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                SetLineStyle(value);
                FreeDrawData();
                uxrwt();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Series title.")]
        public Arction.WinForms.Charting.Titles.SeriesTitle3D Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Only notifies through xvryd, which frees the draw data because the source is this.
        /// </summary>
        [Description("Point rendering optimization.")]
        [DefaultValue(PointsRenderOptimization3D.None)]
        public PointsRenderOptimization3D PointsOptimization
        {
            get
            {
                return m_pointOptimization;
            }
            set
            {
                m_pointOptimization = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Assigning replaces the array and sets the filled count to its full length, so spare
        /// capacity left by AddPoints disappears. m_pointCount changes only if Points is the active
        /// type; a null array counts as 0 points.
        /// </summary>
        [Description("Points array.")]
        public SeriesPoint3D[] Points
        {
            get
            {
                return m_points;
            }
            set
            {
                m_points = value;
                m_fullPointCount = m_points == null ? 0 : m_points.Length;
                if (m_pointsType == PointsType3D.Points)
                {
                    m_pointCount = m_fullPointCount;
                }
                FreeDrawData();
                m_sortedPointsDirty = true;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Same rules as Points, for the compact array and its count.
        /// </summary>
        [Description("Compact points array.")]
        public SeriesPointCompact3D[] PointsCompact
        {
            get
            {
                return m_pointsCompact;
            }
            set
            {
                m_pointsCompact = value;
                m_compactPointCount = m_pointsCompact == null ? 0 : m_pointsCompact.Length;
                if (m_pointsType == PointsType3D.CompactPoints)
                {
                    m_pointCount = m_compactPointCount;
                }
                FreeDrawData();
                m_sortedPointsDirty = true;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Same rules as Points, for the colored compact array and its count.
        /// </summary>
        [Description("Colored compact points array.")]
        public SeriesPointCompactColored3D[] PointsCompactColored
        {
            get
            {
                return m_pointsCompactColored;
            }
            set
            {
                m_pointsCompactColored = value;
                m_compactColoredPointCount = m_pointsCompactColored == null ? 0 : m_pointsCompactColored.Length;
                if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    m_pointCount = m_compactColoredPointCount;
                }
                FreeDrawData();
                m_sortedPointsDirty = true;
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Series points type")]
        [DefaultValue(PointsType3D.Points)]
        public PointsType3D PointsType
        {
            get
            {
                return m_pointsType;
            }
            // Acts only on an actual change. It notifies with flag value 32, and warns when
            // compact points are combined with individual colors, since compact points store no
            // color.
            set
            {
                if (value != m_pointsType)
                {
                    SetPointsType(value);
                    xvryd(this, this, 32u, "");
                    if (value == PointsType3D.CompactPoints && m_bIndividualPointColors)
                    {
                        qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, eexkz.snhnm(13592), "", false, null);
                    }
                }
            }
        }

        /// <summary>
        /// Filled count of the active array; the array itself may be longer.
        /// </summary>
        [Description("Point count stored in the Points array.")]
        public int PointCount
        {
            get
            {
                return m_pointCount;
            }
        }

        [Description("Each point can have different color.")]
        [DefaultValue(false)]
        public bool IndividualPointColors
        {
            get
            {
                return m_bIndividualPointColors;
            }
            // The draw data is rebuilt on the next CreateDrawData; CompactPoints ignores the
            // setting, which the informational message points out.
            set
            {
                m_bIndividualPointColors = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
                if (value && m_pointsType == PointsType3D.CompactPoints)
                {
                    qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, eexkz.snhnm(13685), "", false, null);
                }
            }
        }

        [Description("Each point can have different size.")]
        [DefaultValue(false)]
        public bool IndividualPointSizes
        {
            get
            {
                return m_bIndividualPointSizes;
            }
            set
            {
                m_bIndividualPointSizes = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Draw lines with color gradients between points.")]
        [DefaultValue(false)]
        public bool MultiColorLine
        {
            get
            {
                return m_bMultiColorLine;
            }
            set
            {
                m_bMultiColorLine = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Data breaking options.")]
        public DataBreakingOptions DataBreaking
        {
            get
            {
                return m_dataBreaking;
            }
            set
            {
                SetDataBreaking(value);
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Connects end and start point by drawing line between them.")]
        public bool ClosedLine
        {
            get
            {
                return m_bClosedLine;
            }
            set
            {
                m_bClosedLine = value;
                FreeDrawData();
                xvryd(this, this, 0u, "");
            }
        }

        [Description("Transparency render mode.")]
        [DefaultValue(Arction.WinForms.Charting.TransparencyRenderMode.Unordered)]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get
            {
                return m_transparencyRenderMode;
            }
            // bucdu decides whether the mode changed, and only then is a change notice sent.
            set
            {
                if (bucdu(value))
                {
                    xvryd(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Point copy used for camera-distance sorting and screen lookups. Index is the position in
        /// the source array. Screen starts at -2147483647 in both axes until
        /// UpdateScreenCoordinates writes a projected position.
        /// </summary>
        internal struct SortablePoint
        {
            public PointDouble3D Value;
            public PointInt Screen;
            public int Index;

            public SortablePoint(SeriesPoint3D point, int index)
            {
                Value = new PointDouble3D(point.X, point.Y, point.Z);
                Screen = new PointInt(-2147483647, -2147483647);
                Index = index;
            }

            public SortablePoint(SeriesPointCompact3D point, int index)
            {
                Value = new PointDouble3D(point.X, point.Y, point.Z);
                Screen = new PointInt(-2147483647, -2147483647);
                Index = index;
            }

            public SortablePoint(SeriesPointCompactColored3D point, int index)
            {
                Value = new PointDouble3D(point.X, point.Y, point.Z);
                Screen = new PointInt(-2147483647, -2147483647);
                Index = index;
            }
        }

        /// <summary>
        /// One line hit test result: the source index of the segment start, its distance from the
        /// ray origin, and the vectors that CompareLineHits sorts by.
        /// </summary>
        private struct LineHit
        {
            public int Index;
            public float Distance;
            [NonSerialized]
            public SharpDX.Vector3 HitPoint;
            [NonSerialized]
            public SharpDX.Vector3 RayOrigin;
        }
    }
}
