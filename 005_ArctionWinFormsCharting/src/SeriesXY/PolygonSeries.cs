/*
 * Stores polygon vertices in data coordinates, triangulates them for the fill, and builds
 * border-line and triangle draw data in screen coordinates for rendering, hit testing and the data
 * cursor. Setting Points swaps the array under m_lockPoints, marks the triangles dirty and raises
 * a change with ChangeDrawData. CreateDrawData then recomputes statistics, closes the outline,
 * converts it to screen space, and calls UpdateTriangles. Mode 0 stores its results in slots keyed
 * by the X axis draw-data key, and mode 1 stores them in single cursor-tracking fields.
 * IsPositionOver and GetNearestDataPoint only read the screen arrays and rectangles from the last
 * CreateDrawData, so they reflect the last built image. CSV load and save move the points to and
 * from two-column text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Titles;
namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Fields marked NonSerialized are runtime caches. OnDeserialized rebuilds a few of them, and
    /// the next CreateDrawData rebuilds the draw data.
    /// </summary>
    [Serializable]
    [Description("Polygon series. Points must be in clockwise order.")]
    public class PolygonSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Bit OR'd into the changes mask passed up by OnChildPropertyChanged. Setters that alter
        /// points, fill, border, antialiasing or highlight colour pass it. Title, Behind and
        /// CursorTrackEnabled pass 0.
        /// </summary>
        private const uint ChangeDrawData = 32u;

        #region Members

        /// <summary>
        /// Starts as an empty array rather than null, so scans see zero points. Dispose sets it to
        /// null, which is why readers check for null before taking Length.
        /// </summary>
        internal PointDouble2D[] m_aPoints = new PointDouble2D[0];

        internal bool m_bAntialias;
        internal Titles.PolygonSeriesTitle m_title;
        internal Fill m_fill;
        internal LineStyle m_lineStyle;
        internal bool m_bBehind;
        internal bool m_bBorderVisible = true;
        /// <summary>
        /// Handed to MapConverter when the points are triangulated. Its setter raises no change, so
        /// it only matters the next time UpdateTriangles runs with the dirty flag set.
        /// </summary>
        internal bool m_intersectionsAllowed;

        /// <summary>
        /// Colour as exposed through SimpleHighlightColor. SetSimpleHighlightColor keeps it paired
        /// with the render-side copy below.
        /// </summary>
        internal Color m_colorSimpleHighlightUI;

        [NonSerialized]
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);

        [NonSerialized]
        internal LineSeriesStat m_stat;

        [NonSerialized]
        internal int m_iPointCount;

        #endregion

        #region Construct & Dispose

        /// <summary>
        /// Builds the default fill, border and title without an owner or axes. SetOwner later
        /// attaches the series to a chart.
        /// </summary>
        public PolygonSeries()
        {
            Construct();
        }

        public PolygonSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
        {
            // Axes are assigned before InitOwner and Construct so that the sub-objects created
            // afterwards already see them.
            m_axisY = axisY;
            m_axisX = axisX;
            InitOwner(owner);

            Construct();
        }

        /// <summary>
        /// Creates fresh fill, border and title objects, marks the statistics invalid, and runs the
        /// default highlight colour through SetSimpleHighlightColor so both copies agree.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            CreateFill();
            CreateBorder();
            CreateTitle();

            m_stat.StatDataValid = false;

            SetSimpleHighlightColor(ExtensionsClass.ToColor(m_colorSimpleHighlight));
        }

        /// <summary>
        /// Takes a UI colour, stores it, and derives the render colour from it. Every path that
        /// changes the highlight goes through here.
        /// </summary>
        private void SetSimpleHighlightColor(Color colorrd)
        {
            m_colorSimpleHighlightUI = colorrd;
            m_colorSimpleHighlight = ExtensionsClass.ToColorRD(m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Child objects are disposed only on the disposing path. The references and the point
        /// array are cleared in both paths, and the triangle flag is set so a reused instance would
        /// retriangulate.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_title != null){m_title.Dispose();}
                if (m_fill != null){m_fill.Dispose();}
                if (m_lineStyle != null){m_lineStyle.Dispose();}
            }
            m_bTrianglesDirty = true;

            m_title = null;
            m_fill = null;
            m_lineStyle = null;
            m_aPoints = null;

            base.Dispose(disposing);
        }


        /// <summary>
        /// Disposes any previous title first, wires the title's shadow to the title, and keeps the
        /// title inside the graph margins.
        /// </summary>
        private void CreateTitle()
        {
            if (m_title != null) { m_title.Dispose(); }
            m_title = new PolygonSeriesTitle(this);

            m_title.m_shadow.SetOwner(m_title);

            m_title.m_bLimitInsideGraphMargins = true;
        }

        /// <summary>
        /// Replaces the fill with a new default Fill owned by this series, disposing the previous
        /// one.
        /// </summary>
        private void CreateFill()
        {
            if (m_fill != null) { m_fill.Dispose(); }
            m_fill = new Fill(this);
        }
        private void CreateBorder()
        {
            if (m_lineStyle != null) { m_lineStyle.Dispose(); }
            m_lineStyle = new LineStyle(this);


            ChartTools.SetColor(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);

            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        }

        #endregion



        #region Legend show related


        /// <summary>
        /// Returns the title text through the out value and reports whether the series wants a
        /// legend-box entry.
        /// </summary>
        internal override bool GetLegendBoxEntry(out string title)
        {
            title = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// The legend swatch uses the title colour, not the fill or border colour.
        /// </summary>
        internal override ColorRD GetLegendBoxColor()
        {
            return m_title.m_color;
        }

        /// <summary>
        /// Returns an empty string when there is no title object.
        /// </summary>
        internal override string GetTitleText()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        internal override ColorRD GetFillColor()
        {
            return m_fill.m_color;
        }


        #endregion

        #region Members that create subnodes

        [Description("Series title.")]
        public Titles.PolygonSeriesTitle Title
        {
            get { return m_title; }
            set
            {
                SetTitle(value);
                OnChildPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Disposes the old title only when a different instance replaces it, so assigning the same
        /// object again is harmless. Null is never stored: a fresh default title is created
        /// instead. SetFill and SetBorder follow the same rules.
        /// </summary>
        private void SetTitle(Titles.PolygonSeriesTitle title)
        {
            if (m_title != null && m_title != title) { m_title.Dispose(); }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetOwner(this);
            }
            else
            {
                CreateTitle();
            }
        }

        /// <summary>
        /// Fill style for the polygons.
        /// </summary>
        [Description("Polygon fill.")]
        public Fill Fill
        {
            get { return m_fill; }
            set
            {
                SetFill(value);
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }

        /// <summary>
        /// Same replace, own or recreate pattern as SetTitle, applied to the fill.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (m_fill != null && m_fill != fill) { m_fill.Dispose(); }
            m_fill = fill;
            if (m_fill != null)
            {
                m_fill.SetOwner(this);
            }
            else
            {
                CreateFill();
            }
        }

        /// <summary>
        /// Polygon border style.
        /// </summary>
        [Description("Border style.")]
        public LineStyle Border
        {
            get { return m_lineStyle; }
            set
            {
                SetBorder(value);
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }

        /// <summary>
        /// Same pattern applied to the border. A null border is rebuilt as black, 2 units wide.
        /// </summary>
        private void SetBorder(LineStyle border)
        {
            if (m_lineStyle != null && m_lineStyle != border) { m_lineStyle.Dispose(); }
            m_lineStyle = border;
            if (m_lineStyle != null)
            {
                m_lineStyle.SetOwner(this);
            }
            else
            {
                CreateBorder();
            }
        }

        [Description("Child object property has changed.")]
        internal override void OnChildPropertyChanged(object sender, object child, uint changes, string propertyName)
        {
            if (child == (object)m_lineStyle)
            {
                changes |= ChangeDrawData;
            }
            if (sender == (object)m_title)
            {
                changes |= ChangeDrawData;
            }
            base.OnChildPropertyChanged(this, child, changes, propertyName);
        }

        [Description("Set subnode owners.")]
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool changed = base.SetOwner(owner);
            if (m_title == null)
            {
                Construct();
                changed = true;
            }
            else
            {
                changed |= m_title.SetOwner(this);
            }
            if (m_fill != null)
            {
                changed |= m_fill.SetOwner(this);
            }
            if (m_lineStyle != null)
            {
                changed |= m_lineStyle.SetOwner(this);
            }
            return changed;
        }


        #endregion

        #region Properties

        [Description("Antialias area draw.")]

        [DefaultValue(false)]
        public bool Antialias
        {
            get { return m_bAntialias; }
            set
            {
                m_bAntialias = value;
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }


        [Description("Series points.")]
        public PointDouble2D[] Points
        {
            get { return m_aPoints; }
            set
            {
                SetPoints(value);
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }

        /// <summary>
        /// Null is accepted and counts as zero points. The lock keeps CreateDrawData, which reads
        /// under the same lock, from seeing a new array with an old count. The dirty flag forces
        /// the next UpdateTriangles to triangulate again.
        /// </summary>
        private void SetPoints(PointDouble2D[] points)
        {
            int pointCount = points != null ? points.Length : 0;
            lock (m_lockPoints)
            {
                m_aPoints = points;
                m_bTrianglesDirty = true;

                m_iPointCount = pointCount;
                m_bPointsCreatedByDesignerRandomizer = false;
                m_stat.PointCount = m_iPointCount;
            }
        }

        [Description("Simple highlight color when user interactive device is over.")]
        public Color SimpleHighlightColor
        {
            get { return m_colorSimpleHighlightUI; }
            set
            {
                SetSimpleHighlightColor(value);
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }

        /// <summary>
        /// Draw behind series.
        /// </summary>
        [Description("Draw behind series.")]

        [DefaultValue(false)]
        public bool Behind
        {
            get { return m_bBehind; }
            set
            {
                m_bBehind = value;
                OnChildPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Border is visible.
        /// </summary>
        [Description("Show border.")]

        [DefaultValue(true)]
        public bool BorderVisible
        {
            get { return m_bBorderVisible; }
            set
            {
                m_bBorderVisible = value;
                OnChildPropertyChanged(this, this, ChangeDrawData, "");
            }
        }

        /// <summary>
        /// The statistics of the series (PointCount, Min, Max).
        /// </summary>
        [Description("Statistics of the line series.")]
        public LineSeriesStat Statistics
        {
            get { return m_stat; }
        }

        /// <summary>
        /// Determines whether polygon can or cannot be composed from intersecting lines.
        /// Algorithm must use so complex calculations that this switch has been introduced to indicate when this property
        /// is needed and when not.
        /// </summary>
        [Description("Intersections of polygon lines is allowed.")]
        public bool IntersectionsAllowed
        {
            get { return m_intersectionsAllowed; }
            set { m_intersectionsAllowed = value; }
        }

        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get { return m_bEnableCursorTracking; }
            set
            {
                m_bEnableCursorTracking = value;
                OnChildPropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Min max values of visible (on screen) points (X,Y).
        /// </summary>
        public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = 0;
            xMax = 0;
            yMin = 0;
            yMax = 0;
            int pointCount = (m_aPoints == null) ? 0 : m_aPoints.Length;
            if (pointCount < 1) return false;

            xMin = double.MaxValue;
            xMax = double.MinValue;
            yMin = double.MaxValue;
            yMax = double.MinValue;

            for (int i = 0; i < pointCount; i++)
            {
                if (m_aPoints[i].X < xMin) xMin = m_aPoints[i].X;
                if (m_aPoints[i].X > xMax) xMax = m_aPoints[i].X;

                if (m_aPoints[i].Y < yMin) yMin = m_aPoints[i].Y;
                if (m_aPoints[i].Y > yMax) yMax = m_aPoints[i].Y;
            }

            return true;
        }

        /// <summary>
        /// Resets to an empty array with count 0 and releases all draw data. It raises no change
        /// notification of its own.
        /// </summary>
        public override void Clear()
        {
            m_aPoints = new PointDouble2D[0];
            m_iPointCount = 0;

            FreeDrawData();
        }

        /// <summary>
        /// Marks the triangles stale so the next CreateDrawData retriangulates, then requests new
        /// draw data.
        /// </summary>
        public override void InvalidateData()
        {
            m_bTrianglesDirty = true;
            OnChildPropertyChanged(this, this, ChangeDrawData, "");
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            if (useDIP)
            {
                UserInteractiveObject.ConvertDipToPixels(ref x, ref y);
            }

            // With the Y range limited to a stack segment, any y above or below that segment's
            // pixel band misses straight away.
            if (m_bLimitYToStackSegment && m_axisY != null)
            {
                float segTop, segHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);
                if (y < segTop || segTop + segHeight < y)
                {
                    return false;
                }
            }

            bool outsideAllRects = true;
            if (m_aMouseOverRects != null)
            {
                foreach (RectangleRD rect in m_aMouseOverRects)
                {
                    if (rect.X <= x && x <= rect.Right && rect.Y <= y && y <= rect.Bottom)
                    {
                        outsideAllRects = false;
                        break;
                    }
                }
            }

            // The cached foreground rectangle from mode 1 is consulted only when the point lies
            // outside every per-key rectangle from mode 0. The point must fall inside at least one
            // of them to go on.
            if (outsideAllRects)
            {
                if (x < m_rectangleCachedForeground.Left || m_rectangleCachedForeground.Right < x || y < m_rectangleCachedForeground.Top || m_rectangleCachedForeground.Bottom < y)
                {
                    return false;
                }
            }

            foreach (DrawDataContainer container in m_listDDtriangles)
            {
                if (container.IsMouseOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_DDtriangles, (float)x, (float)y))
            {
                return true;
            }

            foreach (DrawDataContainer container in m_listDDborder)
            {
                if (container.IsMouseOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_DDborder, (float)x, (float)y))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region User interactive device

        internal override bool OnUserInteractiveDeviceEvent(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, InteractionTarget target, bool overObject, bool buttonDown, bool dragging)
        {
            bool result = base.OnUserInteractiveDeviceEvent(args, eventType, target, overObject, buttonDown, dragging);
            if (m_previousMouseOverState != m_mouseOverState)
            {
                FreeDrawData();
            }
            return result;
        }

        #endregion

        #region Drawdata stuff

        /// <summary>
        /// Mode 0 releases the per-axis-key containers and clears the mouse-over rectangles that
        /// share their indices. Mode 1 disposes the single cursor-tracking draw data and empties
        /// the foreground rectangle. Both modes free the fill texture.
        /// </summary>
        private void ReleaseDrawData(int mode)
        {
            // Mode=0 for normal image
            // Mode=1 for cursor tracking

            if (mode == 0)
            {
                ExtensionsClass.DisposeItems(m_listDDborder);
                ExtensionsClass.DisposeItems(m_listDDborderThin);
                ExtensionsClass.DisposeItems(m_listDDtriangles);
                m_aMouseOverRects.Clear();
            }
            else
            {
                DrawData.DisposeAndNull(ref m_DDborder);
                DrawData.DisposeAndNull(ref m_DDborderThin);
                DrawData.DisposeAndNull(ref m_DDtriangles);
                m_rectangleCachedForeground = RectangleRD.Empty;
            }


            if (m_fill != null)
            {
                m_fill.FreeTexture();
            }
        }

        internal override void FreeDrawData(bool createEmptyDrawDataToIndicateSeriesWasAddedAtRunTime = false)
        {
            base.FreeDrawData(createEmptyDrawDataToIndicateSeriesWasAddedAtRunTime);

            if (m_title != null) { m_title.FreeDrawData(); }

            ReleaseDrawData(0);
            ReleaseDrawData(1);

            if (m_fill != null)
            {
                m_fill.FreeTexture();
            }
        }

        internal override void FreeHighlightDrawData()
        {
            base.FreeHighlightDrawData();

            DrawData.DisposeAndNull(ref m_DDborderDarkHighlight);
            DrawData.DisposeAndNull(ref m_DDborderLightHighlight);
        }

        internal void CreateDrawData(float offsetX, float offsetY, double viewMinX, double viewMaxX, int mode, RectangleRD graphRect)
        {
            if (m_chart == null || m_axisY == null || m_axisX == null || m_chart.m_viewXY == null || m_iPointCount < 1 || !m_bVisible)
            {
                return;
            }

            double axisYMin = m_axisY.m_dMinimum;
            double axisYMax = m_axisY.m_dMaximum;

            // Held for the whole build so SetPoints cannot swap the array while it is being
            // indexed by m_iPointCount.
            lock (m_lockPoints)
            {
                m_stat.StatDataValid = false;

                double x, y;
                double xMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMin = double.MaxValue;
                double yMax = double.MinValue;

                int pointCount = m_iPointCount;
                m_stat.PointCount = pointCount;

                // Bounding box over all points. The Visible statistics are filled from this full
                // range.
                for (int i = 0; i < pointCount; i++)
                {
                    x = m_aPoints[i].X;
                    y = m_aPoints[i].Y;

                    if (y < yMin) yMin = y;
                    if (yMax < y) yMax = y;
                    if (x < xMin) xMin = x;
                    if (xMax < x) xMax = x;
                }

                m_stat.XMin = xMin;
                m_stat.XMax = xMax;
                m_stat.VisibleYMax = yMax;
                m_stat.VisibleYMin = yMin;
                m_stat.VisibleXMin = xMin;
                m_stat.VisibleXMax = xMax;
                m_stat.StatDataValid = true;

                m_ddBorderNeedsDrawing = false;

                // Only when limited to a stack segment is a polygon whose box misses the view
                // skipped. Example: view X 0..10 with xMin 12 returns here, leaving
                // m_ddBorderNeedsDrawing false.
                if (m_bLimitYToStackSegment)
                {
                    if (xMax < viewMinX || viewMaxX < xMin || yMax < axisYMin || axisYMax < yMin)
                    {
                        return;
                    }
                }

                m_ddBorderNeedsDrawing = true;

                // Close the polygon outline
                PointDouble2D[] closedPoints;
                // Appends the first vertex when the outline is open. Example: 4 square corners
                // become 5 points ending at the first corner. An already closed array is used as
                // is.
                if (m_aPoints[0].X != m_aPoints[pointCount - 1].X || m_aPoints[0].Y != m_aPoints[pointCount - 1].Y)
                {
                    closedPoints = new PointDouble2D[pointCount + 1];
                    Array.Copy(m_aPoints, closedPoints, pointCount);
                    closedPoints[pointCount].X = m_aPoints[0].X;
                    closedPoints[pointCount].Y = m_aPoints[0].Y;
                }
                else
                {
                    closedPoints = m_aPoints;
                }

                // Fills the reused m_pointsBorderScr by ref. Hit testing and the data cursor later
                // read this same array.
                m_chart.m_viewXY.ConvertPointsToScreen(mode, closedPoints, offsetX, offsetY, viewMinX, viewMaxX, m_axisX, m_axisY, ref m_pointsBorderScr);

                // Finds or creates the slot shared by the triangle, border, thin-border and
                // rectangle lists for the current X axis key.
                int index = GetDrawDataIndex();

                if (m_bBorderVisible)
                {
                    int color = m_lineStyle.m_color.ToArgb();

                    // Simple highlight blends the border colour halfway toward the default
                    // simple-highlight gradient. Any other highlight blends toward the chart's
                    // blink colour and increments the chart's blink counter.
                    if (m_mouseHighlight != Highlight.None && m_mouseOverState != MouseOverState.None)
                    {
                        if (m_mouseHighlight == Highlight.Simple)
                        {
                            color = m_lineStyle.m_color.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0).ToArgb();
                        }
                        else
                        {
                            m_chart.m_highlightBlinkCounter++;
                            color = m_lineStyle.m_color.CalculateGradient(m_chart.m_colorBlinkHighlight, 50.0).ToArgb();
                        }
                    }

                    // Two lines are built from the same points and colour: one with the styled
                    // width and pattern, and one 1 wide and solid.
                    if (mode == 0)
                    {
                        DrawData drawData = m_chart.m_rd.MakeLineDrawData(m_pointsBorderScr, false, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, color, m_lineStyle.m_lineOptimization, true, false);
                        m_listDDborder[index].SetDrawData(drawData);

                        drawData = m_chart.m_rd.MakeLineDrawData(m_pointsBorderScr, false, 1f, LinePattern.Solid, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, color, m_lineStyle.m_lineOptimization, true, false);
                        m_listDDborderThin[index].SetDrawData(drawData);
                    }
                    else
                    {
                        m_DDborder = m_chart.m_rd.MakeLineDrawData(m_pointsBorderScr, false, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, color, m_lineStyle.m_lineOptimization, true, false);
                        m_DDborderThin = m_chart.m_rd.MakeLineDrawData(m_pointsBorderScr, false, 1f, LinePattern.Solid, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, color, m_lineStyle.m_lineOptimization, true, false);
                    }
                }

                // Bounding rectangle of the polygon in screen coordinates
                PointDouble2D[] boundPoints = new PointDouble2D[] { new PointDouble2D(xMin, yMin), new PointDouble2D(xMax, yMax) };
                PointFloat[] boundPointsScr = null;
                // Only the two opposite corners of the data box are converted. Min and Abs rebuild
                // a proper rectangle even when screen Y grows downward or an axis is reversed.
                // Example: corners mapping to (100,300) and (200,250) give X 100, Y 250, width
                // 100, height 50.
                m_chart.m_viewXY.ConvertPointsToScreen(mode, boundPoints, offsetX, offsetY, viewMinX, viewMaxX, m_axisX, m_axisY, ref boundPointsScr);

                if (mode == 0)
                {
                    RectangleRD rect = new RectangleRD(Math.Min(boundPointsScr[0].X, boundPointsScr[1].X), Math.Min(boundPointsScr[0].Y, boundPointsScr[1].Y), Math.Abs(boundPointsScr[1].X - boundPointsScr[0].X), Math.Abs(boundPointsScr[1].Y - boundPointsScr[0].Y));
                    // Clipped to the graph area so the hit-test rectangle never extends past the
                    // plot.
                    rect.Intersect(graphRect);
                    m_aMouseOverRects[index] = rect;
                }
                else
                {
                    m_rectangleCachedForeground = new RectangleRD(Math.Min(boundPointsScr[0].X, boundPointsScr[1].X), Math.Min(boundPointsScr[0].Y, boundPointsScr[1].Y), Math.Abs(boundPointsScr[1].X - boundPointsScr[0].X), Math.Abs(boundPointsScr[1].Y - boundPointsScr[0].Y));
                    m_rectangleCachedForeground.Intersect(graphRect);
                }

                // Produces m_pointsConvertedToTriangles in data coordinates, three points per
                // triangle, which are then converted like the border.
                UpdateTriangles();

                m_chart.m_viewXY.ConvertPointsToScreen(mode, m_pointsConvertedToTriangles, offsetX, offsetY, viewMinX, viewMaxX, m_axisX, m_axisY, ref m_pointsTrianglesScr);

                // For a centre-of-gravity title, the first triangle vertex is appended to close
                // the point list before the centre is computed. The result is converted to a
                // screen label position.
                if (m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                {
                    PointDouble2D[] trianglePoints = new PointDouble2D[m_pointsConvertedToTriangles.Length + 1];
                    Array.Copy(m_pointsConvertedToTriangles, trianglePoints, m_pointsConvertedToTriangles.Length);
                    trianglePoints[m_pointsConvertedToTriangles.Length] = trianglePoints[0];

                    PointDouble2D centerOfGravity = ChartTools.CalcPolygonCenterOfGravity(trianglePoints);
                    m_pointLabelPositionSCR = m_chart.m_viewXY.ConvertPointToScreen(centerOfGravity.X, centerOfGravity.Y, offsetX, offsetY, m_axisX, m_axisY);
                }

                if (mode == 0)
                {
                    DrawData drawDataTriangles = null;
                    // When exactly one axis is reversed the triangle winding on screen flips, so
                    // XOR passes true. Two reversed axes cancel out.
                    m_chart.m_rd.MakeTriangleDrawData(ref drawDataTriangles, m_pointsTrianglesScr, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                    m_listDDtriangles[index].SetDrawData(drawDataTriangles);
                    return;
                }

                m_chart.m_rd.MakeTriangleDrawData(ref m_DDtriangles, m_pointsTrianglesScr, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
            }
        }

        #endregion

        #region Fill style render related

        internal void ReleaseFillTexture()
        {
            // A negative texture id means no texture is held, so nothing is released.
            if (0 <= m_fill.m_bitmapFill.m_textureId)
            {
                ExtensionsClass.ReleaseTexture(m_chart, ref m_fill.m_bitmapFill.m_textureId);
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Minimum cross product for IsEar to accept a vertex as convex. Collinear or reflex
        /// corners fall below it and are not clipped.
        /// </summary>
        private static readonly float EPSILON = 0.000000001f;
        /// <summary>
        /// Triangulation conversion progress indication.
        /// </summary>
        [Description("Triangulation conversion progress indication.")]
        public enum ConversionProgress
        {
            /// <summary>
            /// Conversion is running.
            /// </summary>
            [Description("Conversion is running.")]
            Running = 0,
            /// <summary>
            /// Conversion is done.
            /// </summary>
            [Description("Conversion is done.")]
            Done = 1
        }

        [NonSerialized]
        internal List<DrawDataContainer> m_listDDtriangles = new List<DrawDataContainer>();
        [NonSerialized]
        internal List<DrawDataContainer> m_listDDborder = new List<DrawDataContainer>();
        [NonSerialized]
        internal List<DrawDataContainer> m_listDDborderThin = new List<DrawDataContainer>();
        [NonSerialized]
        internal List<RectangleRD> m_aMouseOverRects = new List<RectangleRD>();

        [NonSerialized]
        internal DrawData m_DDborderDarkHighlight = null;
        [NonSerialized]
        internal DrawData m_DDborderLightHighlight = null;
        [NonSerialized]
        internal DrawData m_DDtriangles = null;
        [NonSerialized]
        internal DrawData m_DDborder = null;

        [NonSerialized]
        internal DrawData m_DDborderThin = null;

        [NonSerialized]
        internal RectangleRD m_rectangleCachedForeground = RectangleRD.Empty;

        [NonSerialized]
        internal PointFloat m_pointLabelPositionSCR;


        [NonSerialized]
        internal PointFloat[] m_pointsTrianglesScr;
        [NonSerialized]
        internal PointFloat[] m_pointsBorderScr;
        [NonSerialized]
        internal PointDouble2D[] m_pointsConvertedToTriangles;

        /// <summary>
        /// Stored but only reset by SetPoints within this class.
        /// </summary>
        internal bool m_bPointsCreatedByDesignerRandomizer;


        private bool m_bTrianglesDirty = true;
        [NonSerialized]
        internal bool m_ddBorderNeedsDrawing = true;





        /// <summary>
        /// Returns true when all three edge cross products are non-negative, which includes points
        /// lying exactly on an edge. Example: triangle (0,0), (1,0), (0,1) and point (0.2,0.2) give
        /// 0.2, 0.6 and 0.2, so the point is inside.
        /// </summary>
        private static bool IsPointInsideTriangle(double x1, double y1, double x2, double y2, double x3, double y3, double px, double py)
        {
            double cross1 = (x2 - x1) * (py - y1) - (y2 - y1) * (px - x1);
            double cross2 = (x3 - x2) * (py - y2) - (y3 - y2) * (px - x2);
            double cross3 = (x1 - x3) * (py - y3) - (y1 - y3) * (px - x3);

            // If any of the cross products is negative then point p(x,y) is not inside the triangle.
            if (cross1 < 0) return false;
            if (cross2 < 0) return false;
            if (cross3 < 0) return false;

            return true;
        }

        /// <summary>
        /// A is the previous vertex, B the candidate and C the next, all resolved through
        /// computedIndices. The corner must turn by more than EPSILON, and no other remaining
        /// vertex may lie inside ABC. Vertices whose coordinates equal A, B or C are skipped, so
        /// duplicates do not block an ear.
        /// </summary>
        private static bool IsEar(PointDouble2D[] screenPointsRD, int indexOfEarPoint, int earindex, int nextearindex, int vertices, int[] computedIndices)
        {
            double Ax = screenPointsRD[computedIndices[indexOfEarPoint]].X;
            double Ay = screenPointsRD[computedIndices[indexOfEarPoint]].Y;

            double Bx = screenPointsRD[computedIndices[earindex]].X;
            double By = screenPointsRD[computedIndices[earindex]].Y;

            double Cx = screenPointsRD[computedIndices[nextearindex]].X;
            double Cy = screenPointsRD[computedIndices[nextearindex]].Y;



            if (EPSILON > (Bx - Ax) * (Cy - Ay) - (By - Ay) * (Cx - Ax)) //Determine whether the triangle is convex
            {
                return false;
            }

            for (int i = 0; i < vertices; i++) //Check whether other points are contained inside the triangle
            {
                double m_x = screenPointsRD[computedIndices[i]].X;
                double m_y = screenPointsRD[computedIndices[i]].Y;

                if (m_x != Ax || m_y != Ay)
                {
                    if (m_x != Bx || m_y != By)
                    {
                        if (m_x != Cx || m_y != Cy)
                        {
                            if (IsPointInsideTriangle(Ax, Ay, Bx, By, Cx, Cy, m_x, m_y))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Ear clipping over a copy of the index order. Positive signed area keeps the order and
        /// sets clockWise to true, otherwise the order is reversed. Each ear adds three points to
        /// pointsList and is removed from the index list. Fewer than 3 points returns false and
        /// adds nothing. Example: a square yields 2 triangles, or 6 points.
        /// </summary>
        internal static bool ConvertToTriangles(PointDouble2D[] screenPointsRD, List<PointDouble2D> pointsList, ref bool clockWise)
        {
            int pointCount = screenPointsRD.Length;
            if (pointCount < 3) return false;


            int[] computedIndices = new int[pointCount];

            double area = ChartTools.CalcPolygonArea(screenPointsRD);

            int vertices;
            int vertexsDoubled;

            if (0 < area)
            {
                clockWise = true;
                for (int i = 0; i < pointCount; i++) { computedIndices[i] = i; }
            }
            else
            {
                clockWise = false;
                for (int i = 0; i < pointCount; i++) { computedIndices[i] = (pointCount - 1 - i); }
            }

            vertices = pointCount;
            vertexsDoubled = 2 * vertices;
            int earindex = (vertices - 1);

            while (vertices > 2) //When the loop end if we have no more vertices left
            {
                // Gives up after 2 × vertices candidates in a row without an ear. It still returns
                // true when the last three vertices are degenerate, with the first and third at
                // the same coordinates.
                if (0 >= vertexsDoubled--)
                {
                    int point0index = computedIndices[0];
                    int point2index = computedIndices[2];

                    if (vertices == 3 && screenPointsRD[point0index].X == screenPointsRD[point2index].X && screenPointsRD[point0index].Y == screenPointsRD[point2index].Y)
                    {
                        return true;
                    }
                    return false;
                }

                // Point the previous, current and next index, wrapping around
                int previousearindex = (earindex >= vertices) ? 0 : earindex;
                // Indices wrap to 0 at the end of the remaining vertices. Example: with 4 vertices
                // and earindex 3, the previous is 3, the ear is 0 and the next is 1.
                earindex = ((previousearindex + 1) >= vertices) ? 0 : (previousearindex + 1);
                int nextearindex = ((earindex + 1) >= vertices) ? 0 : (earindex + 1);

                if (IsEar(screenPointsRD, previousearindex, earindex, nextearindex, vertices, computedIndices))
                {

                    // Create a triangle from the three points
                    int point0index = computedIndices[previousearindex];
                    int point1index = computedIndices[earindex];
                    int point2index = computedIndices[nextearindex];

                    pointsList.Add(screenPointsRD[point0index]);
                    pointsList.Add(screenPointsRD[point1index]);
                    pointsList.Add(screenPointsRD[point2index]);


                    // Because we cut off one point we need to move all the points "up" one index
                    int destination = earindex;

                    // Shifts later indices down one slot so the remaining vertices stay contiguous
                    // in 0..vertices-1.
                    for (int s = earindex + 1; s < vertices; s++)
                    {
                        computedIndices[destination] = computedIndices[s];

                        destination++;
                    }

                    // Remove the vertex that has been removed and reset the "countdown"
                    vertices--;

                    // A successful clip restarts the countdown for the smaller polygon.
                    vertexsDoubled = 2 * vertices;


                }

            }

            return true;
        }

        internal int GetDrawDataIndex()
        {
            int index = -1;

            if (0 < m_listDDtriangles.Count)
            {
                for (int i = 0; i < m_listDDtriangles.Count; i++)
                {
                    if (m_listDDtriangles[i].Matches(m_axisX.m_drawDataKey))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0)
            {
                for (int i = 0; i < m_listDDborder.Count; i++)
                {
                    if (m_listDDborder[i].Matches(m_axisX.m_drawDataKey))
                    {
                        index = i;
                        break;
                    }
                }
            }


            if (index < 0)
            {
                for (int i = 0; i < m_listDDborderThin.Count; i++)
                {
                    if (m_listDDborderThin[i].Matches(m_axisX.m_drawDataKey))
                    {
                        index = i;
                        break;
                    }
                }
            }


            if (index < 0)
            {
                m_listDDtriangles.Add(new DrawDataContainer(m_axisX.m_drawDataKey));
                m_listDDborderThin.Add(new DrawDataContainer(m_axisX.m_drawDataKey));
                m_listDDborder.Add(new DrawDataContainer(m_axisX.m_drawDataKey));
                m_aMouseOverRects.Add(new RectangleRD());

                index = m_listDDtriangles.Count - 1;
            }

            return index;
        }

        #endregion

        /// <summary>
        /// Finds min max values of visible polygon.
        /// </summary>
        /// <param name="dMin">Variable for minimum value to be returned.</param>
        /// <param name="dMax">Variable for maximum value to be returned.</param>
        /// <param name="dViewMinX">Left end of visible domain.</param>
        /// <param name="dViewMaxX">Right end of visible domain.</param>
        /// <param name="filterNonStopping">Should the stop status (=transparent color) be filtered out or not.</param>
        /// <returns>Was min and max values found?</returns>
        internal bool GetYRangeInView(out double dMin, out double dMax, double dViewMinX, double dViewMaxX, bool filterNonStopping)
        {

            int iPointsCount = (m_aPoints == null) ? 0 : m_aPoints.Length;
            dMin = double.MaxValue;
            dMax = double.MinValue;


            for (int i = 0; i < iPointsCount; i++)
            {
                if (dViewMinX <= m_aPoints[i].X && m_aPoints[i].X <= dViewMaxX)
                {

                    if (!filterNonStopping || m_aPoints[i].Y != 0.0)
                    {
                        if (m_aPoints[i].Y < dMin) dMin = m_aPoints[i].Y;
                        if (dMax < m_aPoints[i].Y) dMax = m_aPoints[i].Y;
                    }
                }

            }


            return true;
        }


        #region Polygon triangulation


        private void UpdateTriangles()
        {
            if (m_bTrianglesDirty == false) { return; }


            if (m_aPoints == null)
            {
                return;
            }


            List<PointDouble2D> pointList = new List<PointDouble2D>();
            bool clockWise = false;

            MapConverter mp = new MapConverter(true);
            // Triangulates through MapConverter, passing the intersections switch.
            mp.ConvertPolygonToTriangles(m_aPoints, pointList, out clockWise, m_intersectionsAllowed);


            m_pointsConvertedToTriangles = pointList.ToArray();
        }

        #endregion



        #region Load and Save

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {

            char separatorChar, decDot;


            if (!ChartTools.FileExists(file)) { return false; }

            ChartTools.GetSeparatorChars(separator, out separatorChar, out decDot);



            List<PointDouble2D> pointsFromFile = new List<PointDouble2D>();


            ChartTools.LineCallback lineCallback = delegate (string line)
            {
                string[] items = line.Split(separatorChar);
                // A line that does not split into exactly two fields adds no point and reports
                // false back to ReadLines.
                if (items.Length != 2) return false;
                PointDouble2D point = new PointDouble2D();
                point.X = StrToDouble(items[0]);
                point.Y = StrToDouble(items[1]);

                pointsFromFile.Add(point);

                return true;
            };


            if (ChartTools.ReadLines(file, separator, lineCallback).Item1)
            {
                Points = pointsFromFile.ToArray();
                return true;
            }
            return false;
        }

        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {

            bool result = false;

            ChartTools.PrepareFile(file);
            using (StreamWriter writer = File.CreateText(file))
            {


                if (m_aPoints != null)
                {

                    PointDouble2D point;
                    char separatorChar, decDot;

                    ChartTools.GetSeparatorChars(separator, out separatorChar, out decDot);

                    writer.WriteLine(string.Concat("X", separatorChar.ToString(), "Y", separatorChar.ToString()));

                    int pointCount = m_aPoints.Length;
                    for (int i = 0; i < pointCount; i++)
                    {
                        point = m_aPoints[i];

                        string stringToWrite = string.Format(string.Concat("{0}", separatorChar.ToString(), "{1}"), ChartTools.DoubleToString(point.X, decDot), ChartTools.DoubleToString(point.Y, decDot));

                        writer.WriteLine(stringToWrite);
                    }
                }

                result = true;

            }

            return result;

        }

        #endregion

        #region Event handlers

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            SetSimpleHighlightColor(m_colorSimpleHighlightUI);

            m_aMouseOverRects = new List<RectangleRD>();
            m_rectangleCachedForeground = new RectangleRD();


        }

        #endregion


        #region Data Cursor related

        #region IDataCursor<PointDouble2D> Members




        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat screenPosition, DataCursor.DataCursor cursor, out PointFloat nearestPointSCR, out float distanceSCR)
        {
            distanceSCR = float.MaxValue;


            PointFloat pointSCR = new PointFloat(float.NaN, float.NaN);
            PointDouble2D pointApp = new PointDouble2D(double.NaN, double.NaN);

            nearestPointSCR = pointSCR;

            if (m_pointsTrianglesScr == null || !m_bVisible || m_iPointCount < 1) { return pointApp; }

            int iAxisXIndex = m_axisX.GetSegmentIndex(screenPosition.X);

            AxisSegment xSegment = m_axisX.GetSegment((int)screenPosition.X, 0, iAxisXIndex, true);
            if (xSegment == null) { return pointApp; }

            float bestDistance = float.MaxValue;
            int indexOfRealNearestPoint = -1;

            RectangleRD segSCR = xSegment.m_rectSCR;
            // With a stack-limited Y range, the search rectangle's vertical extent is replaced by
            // the Y axis segment.
            if (m_bLimitYToStackSegment) //Polygon height limited to stack height
            {
                float segTop, segHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);
                segSCR.Y = segTop;
                segSCR.Height = segHeight;
            }


            // Snap mode picks the border vertex nearest the cursor on screen and remembers its
            // index to recover exact data values.
            if (cursor.m_bSnapToNearestDataPoint) // case Snap was enabled
            {
                if (m_pointsBorderScr != null)
                {
                    for (int i = 0; i < m_pointsBorderScr.Length; i++)
                    {
                        PointFloat point = m_pointsBorderScr[i];

                        if (m_bLimitYToStackSegment == false || segSCR.Contains(point))
                        {
                            float distSCR = MathRoutines.Distance(screenPosition, point);

                            if (distSCR < bestDistance)
                            {
                                bestDistance = distSCR;

                                pointSCR.X = point.X;
                                pointSCR.Y = point.Y;

                                indexOfRealNearestPoint = i;
                            }
                        }
                    }
                }
            }
            else // case Snap was disabled
            {

                // Without snapping, a cursor inside the filled triangles reports its own position
                // converted to data values, with distance 0.
                if (MathRoutines.IsPointInsideTriangles(screenPosition, m_pointsTrianglesScr))
                {
                    // app X is same
                    double appX;
                    m_axisX.CoordToValue((int)screenPosition.X, out appX, false);

                    // screen Y
                    double appY;
                    float screenY = screenPosition.Y;
                    if (m_bLimitYToStackSegment)
                    {
                        // Clamps the screen Y to the segment band before converting it to a Y
                        // value.
                        if (screenY < segSCR.Y) { screenY = segSCR.Y; }
                        else if (segSCR.Bottom < screenY) { screenY = segSCR.Bottom; }

                        m_axisY.CoordToValue(screenY, out appY);
                    }
                    else
                    {
                        m_axisY.CoordToValue(screenPosition.Y, out appY);
                    }


                    pointApp.X = appX;
                    pointApp.Y = appY;

                    pointSCR.X = screenPosition.X;
                    pointSCR.Y = screenY;



                    bestDistance = 0;

                }
                else
                {
                    // Outside the fill, each border edge is clipped to the segment and searched
                    // for the closest point. pointSCR and bestDistance are updated by ref.
                    if (m_pointsBorderScr != null)
                    {
                        PointFloat[] twoScreenPoints = new PointFloat[2];

                        PointFloat lastPoint = m_pointsBorderScr[0];
                        int pointIndex = 0;


                        // Seek for nearest line segment
                        for (int i = 1; i < m_pointsBorderScr.Length; i++)
                        {
                            PointFloat point = m_pointsBorderScr[i];



                            List<PointFloat> screenPointsClipped = GetClippedScreenPoints(lastPoint, point, segSCR, xSegment, iAxisXIndex);
                            List<PointFloat> aScreenPointsClipped = new List<PointFloat>(m_pointsBorderScr.Length);
                            if (screenPointsClipped != null && 0 < screenPointsClipped.Count)//Get only clipped points
                            {
                                aScreenPointsClipped.AddRange(screenPointsClipped);
                            }

                            // Get also ScreenCoord of start and endpoint of line segment
                            twoScreenPoints[0] = lastPoint;
                            twoScreenPoints[1] = point;
                            List<bool> list_aScreenPointsClippedIncludeOriginalPoints = GetOriginalPointFlags(aScreenPointsClipped, twoScreenPoints);



                            long error = -1;
                            FindClosestPointAlongSegment(aScreenPointsClipped, list_aScreenPointsClippedIncludeOriginalPoints, lastPoint.X, i - 1, 1, point.X, i, 1, screenPosition, ref pointSCR, ref error, ref pointIndex, ref bestDistance);

                            lastPoint = point;
                        }
                    }
                }
            }

            if (bestDistance < float.MaxValue)
            {
                double appX, appY;
                if (0 <= indexOfRealNearestPoint)
                {
                    // Border index pointCount is the appended closing point, which copies vertex
                    // 0, so it maps back to m_aPoints[0]. Example: a square has 5 border points,
                    // and index 4 gives m_aPoints[0].
                    if (m_aPoints.Length <= indexOfRealNearestPoint) { indexOfRealNearestPoint = 0; }
                    appX = m_aPoints[indexOfRealNearestPoint].X;
                    appY = m_aPoints[indexOfRealNearestPoint].Y;
                }
                else
                {
                    // Non-snapped results have no source vertex, so the screen point is converted
                    // back through both axes.
                    m_axisX.CoordToValue((int)pointSCR.X, out appX, false);
                    m_axisY.CoordToValue(pointSCR.Y, out appY);
                }

                pointApp.X = appX;
                pointApp.Y = appY;

                nearestPointSCR = pointSCR;
            }

            return pointApp;
        }

        #endregion




        #endregion

        public override string ToString()
        {
            // Returns an empty string.
            return "";
        }

    }
}
