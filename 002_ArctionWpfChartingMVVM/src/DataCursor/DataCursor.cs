namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.TypeConverters;
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.RenderingEngineGDI;

    /// <summary>
    /// Class DataCursor.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    [Serializable]
    public class DataCursor : ChartNode
    {
        internal bool                m_bSnapToNearestDataPoint;
        internal bool                m_bShowLabels;
        internal bool                m_bShowTrackingPoint;
        internal bool                m_bShowHaircross;
        internal bool                m_bShowResultTable;
        internal bool                m_bShowColorIndicator;
        internal bool                m_bShowTag;
        internal string              m_strTag;
        internal bool                m_bTrackSeries = true;
        internal double              m_dPixelToleranceForTracking = 20;

        internal PointShapeStyle     m_trackingPointStyle;
        internal Border              m_labelBorderStyle;
        internal Fill                m_labelFill;
        internal WpfFont             m_labelFont;                           
        internal bool                m_bVisible;                            
        internal bool                m_bRealtimeTracking;
        internal ResultTable         m_results;

        #region Render variables
        [NonSerialized]
        internal SharedFont          m_labelFontRD;                         

        [NonSerialized]
        internal DrawData            m_haircrossDrawData;                   
        [NonSerialized]
        internal DrawData            m_trackingPointDrawData;               
        [NonSerialized]
        private RectangleRD          m_tableRectangle;                      
        [NonSerialized]
        internal bool                m_bDataFound;                          
        #endregion

        private PointFloat[][]       m_aRotatingCornerCandidates;

        public DataCursor()
            : this(null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCursor" /> class.
        /// </summary>
        public DataCursor(IChartNode owner)
            :base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Default marker: a 10x10 rectangle with transparent fill. The numeric arguments
            // follow the PointShapeStyle constructor order.
            m_trackingPointStyle             = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.TRANSPARENT, DefaultColors.SKYBLUE, DefaultColors.DATACURSOR_POINTCOLOR3, DefaultColors.LAYOUTBACKGROUND, 10, 10, 1, 45, 1, GradientFillPoint.Solid, ChartingMVVM.Direction.None, null);

            m_labelBorderStyle               = new Border(this);
            m_labelBorderStyle.m_color1UI     = DefaultColors.LAYOUTBACKGROUND;
            // The render border style is derived from the colour set just above, so the colour
            // must be assigned first.
            m_labelBorderStyle.m_borderStyleRD = m_labelBorderStyle.m_color1UI.MakeBorderStyle();
            m_labelBorderStyle.m_dWidth      = 2;
            m_labelFontRD                    = FontLibrary.GetSpecialFont(SpecialFonts.XY_ANAXISBAND);
            m_labelFont                      = m_labelFontRD.MakeWpfFont(this);
            m_labelFill                      = new Fill(this);
            m_labelFill.m_colorUI            = DefaultColors.DATACURSOR_LABELFILL;
            m_labelFill.m_backGroundStyleRD  = m_labelFill.m_colorUI.MakeBorderStyle();
            m_bShowHaircross                 = true;
            m_bShowLabels                    = true;
            m_bShowResultTable               = true;
            m_bShowTrackingPoint             = true;
            m_bShowColorIndicator            = true;
            m_bShowTag                       = false;
            m_strTag                         = "Tag";

            // The table is created before SetDefaults, which publishes it through ResultsProperty.
            m_results = new ResultTable(this);

            // Pushes the field values into the dependency properties with SetCurrentValue, which
            // keeps any bindings. The change handlers then see equal values and return without
            // notifying.
            SetDefaults();
        }

        internal override bool PopulateStateDifferenceList(IChartNodeInt other)
        {
            var ret = base.PopulateStateDifferenceList(other);

            // The result table is not a child node, so its state differences are merged in here. A
            // true result from either side is kept.
            if (m_results != null)
                ret |= m_results.PopulateStateDifferenceList(this);

            return ret;
        }

        /// <summary>
        /// Sets the defaults.
        /// </summary>
        private void SetDefaults()
        {
            this.SetCurrentValue(LabelFontProperty, m_labelFont);
            this.SetCurrentValue(ShowHaircrossLinesProperty, m_bShowHaircross);
            this.SetCurrentValue(ShowLabelsProperty, m_bShowLabels);
            this.SetCurrentValue(ShowColorIndicatorProperty, m_bShowColorIndicator);
            this.SetCurrentValue(ShowResultTableProperty, m_bShowResultTable);
            this.SetCurrentValue(ShowTrackingPointProperty, m_bShowTrackingPoint);
            this.SetCurrentValue(ShowTagProperty, m_bShowTag);
            this.SetCurrentValue(strTagProperty, m_strTag);
            this.SetCurrentValue(ResultsProperty, m_results);
        }

        internal virtual void ExternalMouseMove(bool bTrackMouse)
        { }

        /// <summary>
        /// Gets the color of the background of the series title.
        /// </summary>
        /// <returns>ColorRD.</returns>
        internal virtual ColorRD GetSeriesTitleBackgroundColor(ChartNode series)
        {
            return ColorRD.White;
        }
        /// <summary>
        /// Gets the color of the series title.
        /// </summary>
        /// <returns>ColorRD.</returns>
        internal virtual ColorRD GetSeriesTitleColor(ChartNode series)
        {
            return ColorRD.Black;
        }

        /// <summary>
        /// Renders the label values to the target.
        /// </summary>
        /// <param name="engine">The engine.</param>
        internal virtual void RenderLabelValues(IRenderingEngine engine)
        { }


        /// <summary>
        /// Frees the draw data.
        /// </summary>
        /// <param name="mode">The mode.</param>
        internal virtual void FreeDrawData(FreeDrawDataMode mode)
        {
            // Only FreeDrawDataMode.All frees the cursor's own draw data. Every mode is passed on
            // to the result table.
            if (mode == FreeDrawDataMode.All)
            {
                m_trackingPointDrawData?.Dispose();
                m_haircrossDrawData?.Dispose();

                m_trackingPointDrawData = null;
                m_haircrossDrawData = null;
            }

            if (m_results != null)
                m_results.ConfigurePointSwitch(mode);
        }

        /// <summary>
        /// Updates the tracking point style.
        /// </summary>
        /// <param name="style">The style.</param>
        internal void UpdateTrackingPointStyle(PointShapeStyle style)
        {
            // A style is disposed when it is replaced. Passing the current instance again keeps it
            // alive.
            if (m_trackingPointStyle != null && m_trackingPointStyle != style)
                m_trackingPointStyle.Dispose();
            m_trackingPointStyle = style;
        }

        /// <summary>
        /// Updates the label border style.
        /// </summary>
        /// <param name="style">The style.</param>
        private void UpdateLabelBorderStyle(Border style)
        {
            if (m_labelBorderStyle != null && m_labelBorderStyle != style)
                m_labelBorderStyle.Dispose();
            m_labelBorderStyle = style;
        }

        /// <summary>
        /// Updates the label fill.
        /// </summary>
        /// <param name="fill">The fill.</param>
        private void UpdateLabelFill(Fill fill)
        {
            if (m_labelFill != null && m_labelFill != fill)
                m_labelFill.Dispose();
            m_labelFill = fill;
        }

        /// <summary>
        /// Updates the label font.
        /// </summary>
        /// <param name="font">The font.</param>
        private void UpdateLabelFont(WpfFont font)
        {
            // The shared render font is always derived from the current WpfFont, so the two never
            // refer to different fonts.
            if (m_labelFont != null && m_labelFont != font)
                m_labelFont.Dispose();
            m_labelFont = font;

            // A null font leaves a null render font. Label rendering must tolerate that.
            if (m_labelFont != null)
                m_labelFontRD = m_labelFont.ToSharedFont();
            else
                m_labelFontRD = null;
        }

        /// <summary>
        /// Updates the result table.
        /// </summary>
        /// <param name="resultTable">The result table.</param>
        private void UpdateResultTable(ResultTable resultTable)
        {
            if (m_results != null && m_results != resultTable)
                m_results.Dispose();
            m_results = resultTable;
        }

        /// <summary>
        /// Sets the results.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="sTitle">The s title.</param>
        /// <param name="sTimeTitle">The s time title.</param>
        /// <param name="seriesTitles">The series titles.</param>
        internal void SetResults(ChartNode source, string sTitle, string sTimeTitle, List<string> seriesTitles)
        {
            m_results.BuildResults(source, sTitle, sTimeTitle, seriesTitles);
        }

        /// <summary>
        /// Checks if the cursor should be visible.
        /// </summary>
        /// <returns>Returns true if cursor visible, false otherwise.</returns>
        internal bool IsCursorVisible()
        {
            // At least one element must be enabled and Visible set. Visible defaults to false, so
            // a new cursor shows nothing until Visible is set.
            return (m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible;
        }

        /// <summary>
        /// Builds the haircross render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="mousePos">The mouse position.</param>
        internal virtual void BuildHaircrossRenderCommands(IRenderingEngine engine, PointFloat mousePos)
        { }

        /// <summary>
        /// Builds the tracking point render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="mousePos">The mouse position.</param>
        internal virtual void BuildTrackingPointRenderCommands(IRenderingEngine engine, PointFloat mousePos)
        {
            // Cached draw data is dropped when the point is hidden or when a bitmap shape has no
            // image. Without this, an old marker could be drawn.
            if (!m_bShowTrackingPoint || (m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap))
            {
                m_trackingPointDrawData?.Dispose();
                m_trackingPointDrawData = null;
                return;
            }

            //Shape.Bitmap
            if (m_trackingPointStyle.m_enumShape == Shape.Bitmap)
            {
                // A texture is recreated when it was never made (negative id) or when the engine
                // has disposed it, for example after a device change. The old draw data refers to
                // the previous texture, so it is freed first.
                if (m_trackingPointStyle.m_bitmapId < 0 ||
                    engine.IsTextureDisposed(m_trackingPointStyle.m_bitmapId) == true)
                {
                    m_trackingPointDrawData?.Dispose();
                    m_trackingPointDrawData = null;

                    m_trackingPointStyle.m_bitmapId = engine.CreateTexture(m_trackingPointStyle.m_bitmapOriginal, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }
            }
            else //not a bitmap
            {
                // Switching away from a bitmap shape frees the texture and the draw data built
                // with it.
                if (m_trackingPointStyle.m_bitmapId > 0)
                {
                    m_trackingPointStyle.ReleaseBitmap();
                    m_trackingPointDrawData?.Dispose();
                    m_trackingPointDrawData = null;
                }
            }

            PointShapeData pointShapeData = m_trackingPointStyle.MakePointShapeData();
            // The draw data is passed by ref so the engine can reuse or replace it. A single point
            // is drawn, at the pointer.
            engine.MakeShapeListDrawData(ref m_trackingPointDrawData, new PointFloat[] { mousePos }, pointShapeData, false, false, null, 0);
        }


        /// <summary>
        /// Builds the result table render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="mousePos">The mouse position.</param>
        internal virtual void BuildResultTableRenderCommands(IRenderingEngine engine, PointFloat mousePos)
        {
            if (!m_bShowResultTable)
                return;

            // The table size must be refreshed before it is read on the next line, because the
            // rectangle is built from m_size.
            m_results.PopulateStateDifferenceList(this);
            m_results.BuildTableRenderCommands(engine);
            SizeFloat tableSize = m_results.m_size;

            // The table is anchored with its bottom-left corner at the pointer, so it sits above
            // and to the right. Example: pointer (200,150) with a 120x60 table gives the rectangle
            // (200,90,120,60).
            m_tableRectangle = new RectangleRD(mousePos.X, mousePos.Y - tableSize.Height, tableSize.Width, tableSize.Height);
        }

        /// <summary>
        /// Updates the moused at render render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="mousePos">The mouse position.</param>
        /// <param name="bMouseMove">if set to <c>true</c> [b mouse move].</param>
        internal virtual PointFloat UpdateMousedAtXBase(IRenderingEngine engine, PointFloat mousePos, bool bMouseMove)
        {
            return new PointFloat();
        }

        /// <summary>
        /// Updates the moused at render render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="mousePos">The mouse position.</param>
        internal virtual void UpdateMousedAtRenderCommands(IRenderingEngine engine, PointFloat mousePos)
        {
            // The plot area in chart pixels, built from the margins and the graph size. Pointer
            // positions outside it produce no data.
            RectangleRD chartDataArea = new RectangleRD((float)m_chartInt.MarginLeft, (float)m_chartInt.MarginTop, m_chartInt.GraphWidth, m_chartInt.GraphHeight);

            // Series data is cleared before the bounds checks, so a pointer outside the plot also
            // empties the table.
            m_results.ClearSeriesData();

            if (!chartDataArea.Contains(mousePos))
            {
                m_bDataFound = false;
                return;
            }

            // A NaN X from the subclass means no data was found. The base version returns (0,0),
            // which counts as found.
            PointFloat dataCoord = UpdateMousedAtXBase(engine, mousePos, m_bSnapToNearestDataPoint);
            m_bDataFound = !float.IsNaN(dataCoord.X);
            // A snapped data point can lie outside the plot even when the pointer is inside, and
            // such a point is hidden.
            if (m_bDataFound && !chartDataArea.Contains(dataCoord))
            {
                m_bDataFound = false;
                return;
            }
        }

        /// <summary>
        /// Rotates the result table.
        /// </summary>
        /// <param name="dAngleRad">The angle in radians.</param>
        /// <param name="rectangleRD">The rectangle rd.</param>
        /// <param name="direction">The direction.</param>
        /// <returns>PointFloat.</returns>
        private PointFloat RotateResultTable(double dAngleRad, ref RectangleRD rectangleRD, out PointFloat direction, out PointFloat pivotPointRotation)
        {
            float chartMarginRight  = m_chartInt.ChartWidth - m_chartInt.MarginRight - 2;
            float chartMarginBottom = m_chartInt.ChartHeight - m_chartInt.MarginBottom - 2;

            // The candidate arrays are allocated once and refilled on every call, so repeated
            // renders do not allocate again.
            if (m_aRotatingCornerCandidates == null)
            {
                m_aRotatingCornerCandidates = new PointFloat[4][];
                m_aRotatingCornerCandidates[0] = new PointFloat[4];
                m_aRotatingCornerCandidates[1] = new PointFloat[4];
                m_aRotatingCornerCandidates[2] = new PointFloat[4];
                m_aRotatingCornerCandidates[3] = new PointFloat[4];
            }
            //TopLeft
            m_aRotatingCornerCandidates[0][0] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetCenter(), rectangleRD.Location,        dAngleRad);
            m_aRotatingCornerCandidates[0][1] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetCenter(), rectangleRD.GetBottomLeft(), dAngleRad);
            m_aRotatingCornerCandidates[0][2] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetCenter(), rectangleRD.GetTopRight(),   dAngleRad);
            m_aRotatingCornerCandidates[0][3] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetCenter(), rectangleRD.GetCenter(),     dAngleRad);

            //BotRight
            m_aRotatingCornerCandidates[1][0] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.Location, rectangleRD.Location + new PointFloat(rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][1] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.Location, rectangleRD.GetBottomLeft() + new PointFloat(rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][2] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.Location, rectangleRD.GetTopRight() + new PointFloat(rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][3] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.Location, rectangleRD.GetCenter() + new PointFloat(rectangleRD.Width, rectangleRD.Height), dAngleRad);

            //BotLeft
            m_aRotatingCornerCandidates[2][0] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetBottomLeft(), rectangleRD.Location + new PointFloat(-rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][1] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetBottomLeft(), rectangleRD.GetBottomLeft() + new PointFloat(-rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][2] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetBottomLeft(), rectangleRD.GetTopRight() + new PointFloat(-rectangleRD.Width, rectangleRD.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][3] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetBottomLeft(), rectangleRD.GetCenter() + new PointFloat(-rectangleRD.Width, rectangleRD.Height), dAngleRad);

            //TopRight
            m_aRotatingCornerCandidates[3][0] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetTopRight(), rectangleRD.Location + new PointFloat(-rectangleRD.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][1] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetTopRight(), rectangleRD.GetBottomLeft() + new PointFloat(-rectangleRD.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][2] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetTopRight(), rectangleRD.GetTopRight() + new PointFloat(-rectangleRD.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][3] = AxisRoundBase.RotateAroundArbPoint(rectangleRD.GetTopRight(), rectangleRD.GetCenter() + new PointFloat(-rectangleRD.Width, 0), dAngleRad);

            // Gap in pixels between the pointer and the table. It is returned as a signed shift
            // that matches the chosen set.
            float offset = 4;
            //direction to a valid location using predefined locations
            for (int iSet = 0; iSet < m_aRotatingCornerCandidates.Length; iSet++)
            {
                PointFloat[] candidates = m_aRotatingCornerCandidates[iSet];
                int validities = 0;
                for (int iCorner = 0; iCorner < candidates.Length; iCorner++)
                {
                    // The bounds are strict and the left and top limits are inset by 1 px. A point
                    // lying exactly on a limit makes the whole set invalid.
                    if ((m_chartInt.MarginLeft + 1) < candidates[iCorner].X && candidates[iCorner].X < chartMarginRight && (m_chartInt.MarginTop + 1) < candidates[iCorner].Y && candidates[iCorner].Y < chartMarginBottom)
                        validities++;
                    else
                        break;
                }

                if (validities == 4)
                {
                    PointFloat shift;
                    // Set 0 maps to the default branch. The direction returned here is passed as
                    // the alignment for the background draw and also sets where text starts in
                    // RenderMousedAt.
                    switch (iSet)
                    {
                        case 1: direction = new PointFloat(0, 0); shift = new PointFloat(offset, offset); break;
                        case 2: direction = new PointFloat(1, 0); shift = new PointFloat(-offset, offset); break;
                        case 3: direction = new PointFloat(1, 1); shift = new PointFloat(-offset, -offset); break;
                        default:direction = new PointFloat(0, 1); shift = new PointFloat(offset, -offset); break;
                    }

                    // The pivot is always the centre of the unshifted rectangle, whichever set
                    // matched.
                    pivotPointRotation = rectangleRD.GetCenter();
                    return shift;
                }
            }

            // No set fits, for example when the plot area is smaller than the table. The result is
            // the same as set 3, so the table is still drawn even though it may overflow.
            direction = new PointFloat(1, 1);
            pivotPointRotation = rectangleRD.GetCenter();
            return new PointFloat(offset, -offset);
        }

        /// <summary>
        /// Builds the haircross render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        internal virtual void RenderHaircross(IRenderingEngine engine)
        { }

        /// <summary>
        /// Updates the moused at render render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        internal virtual void RenderTrackingPoint(IRenderingEngine engine)
        {
            // Draws whatever RenderTrackingPoint last built. The data can be null after it was
            // freed.
            engine.DrawWithDrawData(m_trackingPointDrawData);
        }
 
        /// <summary>
        /// Updates the moused at render render commands.
        /// </summary>
        /// <param name="engine">The engine.</param>
        internal virtual void RenderMousedAt(IRenderingEngine engine)
        {
            // Every element is skipped when the last pointer update found no data inside the plot.
            if (!m_bDataFound)
                return;

            if (m_bShowHaircross)
                RenderHaircross(engine);

            if (m_bShowTrackingPoint)
                RenderTrackingPoint(engine);

            if (m_bShowLabels)
                RenderLabelValues(engine);

            // Nothing is drawn for an empty row list, which avoids drawing a background with no
            // content.
            if (m_bShowResultTable && 0 < m_results.m_rows.Count)
            {
                float borderWidth = (float)m_results.m_border.m_dWidth;

                RectangleRD rect = m_tableRectangle;

                // Outer draws the rectangle on the bounds of axes, make
                // the dimensions smaller with border width.
                switch (m_results.m_border.m_style)
                {
                    // An outer border is drawn on the table bounds, so the rectangle is moved
                    // right and up by the border width to keep the border beside the pointer.
                    case ChartingMVVM.BorderType.Outer:
                        rect.X += borderWidth;
                        rect.Y -= borderWidth;
                        break;
                    case ChartingMVVM.BorderType.None:
                    case ChartingMVVM.BorderType.Inner:
                    default:
                        break;
                }

                double dAngleDeg = m_results.m_dRotateAngle;
                double dAngleRad = MathRoutines.DegreesAsRadians(dAngleDeg);
                PointFloat direction;
                PointFloat pivot;
                // RotateTable is the shift from the placement search. Every drawn point is rotated
                // about the pivot first and then shifted by it, and that order must be kept for
                // each element.
                PointFloat RotateTable = RotateResultTable(dAngleRad, ref rect, out direction, out pivot);
                RectangleRD rotatedTable = rect;
                // Moves the background rectangle left by half its width and down by half its
                // height before the shift. Example: a 120x60 table moves by (-60,+30).
                rotatedTable.X -= rotatedTable.Width / 2;
                rotatedTable.Y += rotatedTable.Height / 2;
                rotatedTable.Location += RotateTable;

                // The GDI engine has its own background routine. The other call takes an extra
                // trailing flag.
                if (engine is RenderingEngineGDI)
                {
                    this.m_chartInt.DrawGdiBackground(rotatedTable, direction, m_results.m_backGround, false, RectangleRD.Empty, dAngleDeg, m_results.m_border.m_style, borderWidth, m_results.m_border.m_borderStyleRD, m_results.m_border.m_borderFeatures);
                }
                else
                {
                    this.m_chartInt.DrawBackground(rotatedTable, direction, m_results.m_backGround, false, RectangleRD.Empty, dAngleDeg, m_results.m_border.m_style, borderWidth, m_results.m_border.m_borderStyleRD, m_results.m_border.m_borderFeatures, false);
                }

                // The direction selects the corner where text starts. X=1 starts one table width
                // further left. Y=0 starts one table height lower, and Y=1 keeps the rectangle's
                // Y.
                PointFloat topLeft = rect.Location;
                topLeft.X -= direction.X * rect.Width;
                topLeft.Y += (1.0f - direction.Y) * rect.Height;

                topLeft.X += (float)m_results.m_padding.Left;
                topLeft.Y += (float)m_results.m_padding.Top;
                PointFloat textLeftAlignement = topLeft;
                PointFloat colorIndicatorAlignement = topLeft;
                AxisRoundBase.RotatePointAroundPivot(pivot, ref textLeftAlignement, dAngleRad);
                PointFloat indicatorAlignment = new PointFloat(0.5f, 0.5f);

                // Left edge for every row. Each row resets X back to it.
                float topHeight = topLeft.X;
                for (int i = 0; i < m_results.m_rows.Count; i++)
                {
                    ResultTable.Row row = m_results.m_rows[i];

                    RectangleRD size = row.m_rectGlobal;
                    size.X = topHeight;
                    size.Y = topLeft.Y;
                    size.Width = (float)(rect.Width - m_results.m_padding.Left - m_results.m_padding.Right);
                    // Adds 8 px of vertical room to the measured height of the title row. Both the
                    // colour bar height and the row advance use this value.
                    size.Height += 8;


                    // The colour bar spans the full table width and is a quarter of the row
                    // height. Example: a 20 px title row with the added 8 px becomes 28, which
                    // gives a 7 px bar.
                    SizeFloat colorIndicatorSize = new SizeFloat(rect.Width, size.Height / 4);
                    ColorRD textColor = ColorRD.Transparent;
                    ColorRD seriesColor = GetSeriesTitleBackgroundColor(row.m_series);

                    if (m_results.m_bUseSeriesTitleColor)
                        textColor = GetSeriesTitleColor(row.m_series);
                    else
                        textColor = m_results.m_titleColorRD;

                    textLeftAlignement = size.Location + new PointFloat(size.Size.Width / 2, size.Size.Height / 2);
                    // The colour bar centre sits above the title centre by the top padding plus
                    // half the row height.
                    colorIndicatorAlignement = new PointFloat(textLeftAlignement.X, textLeftAlignement.Y - (float)m_results.m_padding.Top - (size.Size.Height / 2));

                    AxisRoundBase.RotatePointAroundPivot(pivot, ref textLeftAlignement, dAngleRad);
                    textLeftAlignement += RotateTable;

                    if (m_bShowColorIndicator)
                    {
                        AxisRoundBase.RotatePointAroundPivot(pivot, ref colorIndicatorAlignement, dAngleRad);
                        colorIndicatorAlignement += RotateTable;
                        // The bar is centred on its point (0.5,0.5) and uses the series colour for
                        // both fill and border.
                        engine.DrawRotatedRectBordered(indicatorAlignment, colorIndicatorAlignement, colorIndicatorSize, seriesColor, seriesColor, Direction.None, dAngleDeg, BorderType.None, 0, seriesColor, seriesColor);
                    }

                    topLeft.X = topHeight;
                    // Moves the title 2 px down. Line 566 subtracts those 2 px again, so the net
                    // advance is the row height.
                    topLeft.Y += 2;
                    textLeftAlignement = topLeft + new PointFloat(size.Size.Width / 2, size.Size.Height / 2);
                    AxisRoundBase.RotatePointAroundPivot(pivot, ref textLeftAlignement, dAngleRad);
                    textLeftAlignement += RotateTable;
                    // The size is passed by ref and DrawRotatedString can change it. titleHeight
                    // is read from it afterwards, so these two lines must stay in this order.
                    BatchTextDrawItem btItem = new BatchTextDrawItem(this, null, row.m_text, textLeftAlignement, m_results.m_titleFontRD, textColor, Alignment.Center, Alignment.Center, dAngleDeg, ref size);
                    engine.DrawRotatedString(btItem);
                    float titleHeight = size.Bottom;

                    topLeft.Y += size.Height - 2;

                    // Only rows that are not final get value lines and separators. IsFinalRow
                    // decides which rows those are.
                    if (!m_results.IsFinalRow(i))
                    {
                        topLeft.Y += 2;
                        float currentLeft = topHeight;
                        // Every value column starts after the widest header text of the row, so
                        // the columns line up across that row's results.
                        float maxWidth = row.m_fMaxTextWidth;
                        foreach (var result in row.m_rowResults)
                        {
                            currentLeft = topLeft.X;

                            // Add some margin after the row header.
                            topLeft.X = currentLeft + 4;
                            RectangleRD headerRectRD = engine.MeasureString(result.m_resultName, m_results.m_valueHeaderFontRD);
                            textLeftAlignement = topLeft + new PointFloat(headerRectRD.Width / 2, headerRectRD.Height / 2);
                            AxisRoundBase.RotatePointAroundPivot(pivot, ref textLeftAlignement, dAngleRad);
                            textLeftAlignement += RotateTable;
                            btItem = new BatchTextDrawItem(this, null, result.m_resultName, textLeftAlignement, m_results.m_valueHeaderFontRD, textColor, Alignment.Center, Alignment.Center, dAngleDeg, ref headerRectRD);
                            engine.DrawRotatedString(btItem);

                            // Then add max width of row
                            topLeft.X += maxWidth;

                            // Then print all column values of the row.
                            for (int y = 0; y < result.m_column.Count; y++)
                            {
                                RectangleRD robot = engine.MeasureString(result.m_column[y], m_results.m_valueHeaderFontRD);
                                // Each value is placed ValueOffset plus 4 px after the previous
                                // position. Value widths are not added, so spacing stays fixed per
                                // column.
                                topLeft.X += ResultTable.ValueOffset + 4;
                                textLeftAlignement = topLeft + new PointFloat(robot.Width / 2, robot.Height / 2);
                                AxisRoundBase.RotatePointAroundPivot(pivot, ref textLeftAlignement, dAngleRad);
                                textLeftAlignement += RotateTable;
                                btItem = new BatchTextDrawItem(this, null, result.m_column[y], textLeftAlignement, m_results.m_valueHeaderFontRD, textColor, Alignment.Center, Alignment.Center, dAngleDeg, ref robot);
                                engine.DrawRotatedString(btItem);
                            }

                            //Move row by rows real row height
                            topLeft.Y += result.m_rowHeight;

                            // And move back to the start position.
                            topLeft.X = currentLeft;
                        }
                        // The vertical divider sits after the header column, running from the
                        // title bottom down to the last value line.
                        currentLeft += maxWidth + ResultTable.ValueOffset;
                        PointFloat start = new PointFloat(currentLeft, titleHeight);
                        PointFloat end   = new PointFloat(currentLeft, topLeft.Y);

                        AxisRoundBase.RotatePointAroundPivot(pivot, ref start, dAngleRad);
                        AxisRoundBase.RotatePointAroundPivot(pivot, ref end, dAngleRad);
                        start += RotateTable;
                        end += RotateTable;
                        // The divider and row separators are drawn at half the border width, in
                        // the border colour.
                        engine.DrawPolyLine(new PointFloat[] { start, end }, (float)(borderWidth / 2.0), unchecked((LinePattern)(-1)), 1, LineAntialias.None, m_results.m_border.m_borderStyleRD.Color, LineJointMitering.Sharp);

                        topLeft.Y += 2;
                        // The horizontal separator is drawn only between rows, never after the
                        // last one.
                        if (1 < m_results.m_rows.Count && i < (m_results.m_rows.Count - 1))
                        {
                            start = new PointFloat(size.X,  topLeft.Y);
                            end   = new PointFloat(size.Right, topLeft.Y);
                            AxisRoundBase.RotatePointAroundPivot(pivot, ref start, dAngleRad);
                            AxisRoundBase.RotatePointAroundPivot(pivot, ref end, dAngleRad);
                            start += RotateTable;
                            end += RotateTable;
                            engine.DrawPolyLine(new PointFloat[] { start, end }, (float)(borderWidth / 2.0), unchecked((LinePattern)(-1)), 1, LineAntialias.None, m_results.m_border.m_borderStyleRD.Color, LineJointMitering.Sharp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The bitmap texture is released before the style is disposed.
                if (m_trackingPointStyle != null)
                    m_trackingPointStyle.ReleaseBitmap();
                m_trackingPointStyle?.Dispose();
                m_labelBorderStyle?.Dispose();
                m_labelFill?.Dispose();
                m_labelFont?.Dispose();
                m_results?.Dispose();

                m_haircrossDrawData?.Dispose();
                m_trackingPointDrawData?.Dispose();
            }

            // The references are cleared even when not disposing, so no rendering object is
            // reached from a finalizer path.
            m_trackingPointStyle = null;
            m_labelBorderStyle = null;
            m_labelFill = null;
            m_labelFont = null;
            m_results = null;
            m_haircrossDrawData = null;
            m_trackingPointDrawData = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called upon deserialization.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The render font is not serialized, so it is rebuilt from the WpfFont after loading.
            m_labelFontRD = m_labelFont.ToSharedFont();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return "";
        }
        #region Property defenition

#region SnapToNearestDataPoint
        /// <summary>
        /// The snap to nearest data point property
        /// </summary>
        public static readonly DependencyProperty SnapToNearestDataPointProperty = RegisterProperty<bool, DataCursor>(nameof(SnapToNearestDataPoint), false, m_bSnapToNearestDataPoint_SnapToNearestDataPointChanged, null, null);

        /// <summary>
        /// Gets and sets if cursor is snapped to the nearest data point. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if cursor is snapped to the nearest data point. This is a dependency property.")]

        public bool SnapToNearestDataPoint
        {
            get
            {
                return (bool)GetValue(SnapToNearestDataPointProperty);
            }

            set
            {
                SetValue(SnapToNearestDataPointProperty, value);
            }
        }
#endregion

#region ShowLabels
        /// <summary>
        /// The show labels property
        /// </summary>
        public static readonly DependencyProperty ShowLabelsProperty = RegisterProperty<bool, DataCursor>(nameof(ShowLabels), true, m_bShowLabels_ShowLabelsChanged, null, null);

        /// <summary>
        /// Gets and sets if the axis labels are shown. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if the axis labels are shown. This is a dependency property.")]

        public bool ShowLabels
        {
            get
            {
                return (bool)GetValue(ShowLabelsProperty);
            }

            set
            {
                SetValue(ShowLabelsProperty, value);
            }
        }
#endregion

#region ShowColorIndicator
        /// <summary>
        /// The ShowColorIndicator property
        /// </summary>
        public static readonly DependencyProperty ShowColorIndicatorProperty = RegisterProperty<bool, DataCursor>(nameof(ShowColorIndicator), true, m_bShowColorIndicator_ShowColorIndicatorChanged, null, null);

        /// <summary>
        /// Gets and sets if the Color Indicator is shown above the result table. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if the Color Indicator is shown above the result table. This is a dependency property.")]

        public bool ShowColorIndicator
        {
            get
            {
                return (bool)GetValue(ShowColorIndicatorProperty);
            }

            set
            {
                SetValue(ShowColorIndicatorProperty, value);
            }
        }
#endregion

#region ShowTag
        /// <summary>
        /// The Tag property
        /// </summary>
        public static readonly DependencyProperty ShowTagProperty = RegisterProperty<bool, DataCursor>(nameof(ShowTag), false, m_bShowTag_ShowTagChanged, null, null);

        /// <summary>
        /// Gets and sets if tag field is shown in the result table. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if tag field is shown in the result table. This is a dependency property.")]

        public bool ShowTag
        {
            get
            {
                return (bool)GetValue(ShowTagProperty);
            }

            set
            {
                SetValue(ShowTagProperty, value);
            }
        }
#endregion

#region Tag
        /// <summary>
        /// The strTag property
        /// </summary>
        public static readonly DependencyProperty strTagProperty = RegisterProperty<string, DataCursor>(nameof(strTag), "Tag", m_strTag_strTagChanged, null, null);

        /// <summary>
        /// Gets and sets the tag field name shown in the result table if ShowTag is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the tag field name shown in the result table if ShowTag is enabled. This is a dependency property.")]

        public string strTag
        {
            get
            {
                return (string)GetValue(strTagProperty);
            }

            set
            {
                SetValue(strTagProperty, value);
            }
        }
#endregion

#region ShowTrackingPoint
        /// <summary>
        /// The show tracking point property
        /// </summary>
        public static readonly DependencyProperty ShowTrackingPointProperty = RegisterProperty<bool, DataCursor>(nameof(ShowTrackingPoint), true, m_bShowTrackingPoint_ShowTrackingPointChanged, null, null);

        /// <summary>
        /// Gets and sets if tracking point is shown. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if tracking point is shown. This is a dependency property.")]

        public bool ShowTrackingPoint
        {
            get
            {
                return (bool)GetValue(ShowTrackingPointProperty);
            }

            set
            {
                SetValue(ShowTrackingPointProperty, value);
            }
        }
#endregion

#region HaircrossLinesShown
        /// <summary>
        /// The haircross lines shown property
        /// </summary>
        public static readonly DependencyProperty ShowHaircrossLinesProperty = RegisterProperty<bool, DataCursor>(nameof(ShowHaircrossLines), true, m_bShowHaircross_ShowHaircrossLinesChanged, null, null);

        /// <summary>
        /// Gets and sets if haircross lines are shown. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if haircross lines are shown. This is a dependency property.")]

        public bool ShowHaircrossLines
        {
            get
            {
                return (bool)GetValue(ShowHaircrossLinesProperty);
            }

            set
            {
                SetValue(ShowHaircrossLinesProperty, value);
            }
        }
#endregion

#region ShowResultTable
        /// <summary>
        /// The show result table property
        /// </summary>
        public static readonly DependencyProperty ShowResultTableProperty = RegisterProperty<bool, DataCursor>(nameof(ShowResultTable), true, m_bShowResultTable_ShowResultTableChanged, null, null);

        /// <summary>
        /// Gets and sets if the result table is shown. This is a dependency property.
        /// </summary>
        [Description("Gets and sets if the result table is shown. This is a dependency property.")]

        public bool ShowResultTable
        {
            get
            {
                return (bool)GetValue(ShowResultTableProperty);
            }

            set
            {
                SetValue(ShowResultTableProperty, value);
            }
        }
#endregion

#region LabelFont
        /// <summary>
        /// The label font property
        /// </summary>
        public static readonly DependencyProperty LabelFontProperty = RegisterProperty<WpfFont, DataCursor>(nameof(LabelFont), null, m_labelFont_LabelFontChanged, null, null);

        /// <summary>
        /// Gets and sets Label font. This is a dependency property.
        /// </summary>
        [Description("Gets and sets Label font. This is a dependency property.")]

        public WpfFont LabelFont
        {
            get
            {
                return (WpfFont)GetValue(LabelFontProperty);
            }

            set
            {
                SetValue(LabelFontProperty, value);
            }
        }
#endregion

#region Results
        /// <summary>
        /// The results property
        /// </summary>
        public static readonly DependencyProperty ResultsProperty = RegisterProperty<ResultTable, DataCursor>(nameof(Results), null, m_results_ResultsChanged, null, null);

        /// <summary>
        /// Gets and sets the result table properties. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the result table properties. This is a dependency property.")]

        public ResultTable Results
        {
            get
            {
                return (ResultTable)GetValue(ResultsProperty);
            }

            set
            {
                SetValue(ResultsProperty, value);
            }
        }
#endregion

#region visible
        /// <summary>
        /// The visible property
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = RegisterProperty<bool, DataCursor>(nameof(Visible), false, m_visible_VisibleChanged, null, null);

        /// <summary>
        /// Gets and sets the data cursor's visible state. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the data cursor's visible state. This is a dependency property.")]

        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }

            set
            {
                SetValue(VisibleProperty, value);
            }
        }
        #endregion

#region change functions

        /// <summary>
        /// Called when the value of SnapToNearestDataPoint property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bSnapToNearestDataPoint_SnapToNearestDataPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bSnapToNearestDataPoint == newValue)
                return;

            // Just set the value
            thisInstance.m_bSnapToNearestDataPoint = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of ShowLabels property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowLabels_ShowLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowLabels == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowLabels = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of ShowColorIndicator property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowColorIndicator_ShowColorIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowColorIndicator == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowColorIndicator = newValue;
            thisInstance.NotifyChanged(0, null);
        }
        

        /// <summary>
        /// Called when the value of ShowTag property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowTag_ShowTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowTag == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowTag = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of strTag property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_strTag_strTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            string newValue = (string)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_strTag == newValue)
                return;

            // Just set the value
            thisInstance.m_strTag = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of ShowTrackingPoint property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowTrackingPoint_ShowTrackingPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowTrackingPoint == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowTrackingPoint = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of HaircrossLinesShown property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowHaircross_ShowHaircrossLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowHaircross == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowHaircross = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of ShowResultTable property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_bShowResultTable_ShowResultTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bShowResultTable == newValue)
                return;

            // Just set the value
            thisInstance.m_bShowResultTable = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of trackingPointStyle property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_trackingPointStyle_trackingPointStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            PointShapeStyle newValue = (PointShapeStyle)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_trackingPointStyle != null && thisInstance.m_trackingPointStyle == newValue)
                return;

            // Just set the value
            thisInstance.m_trackingPointStyle = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of LabelFont property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_labelFont_LabelFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            WpfFont newValue = (WpfFont)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_labelFontRD != null && thisInstance.m_labelFont == newValue)
                return;

            // Just set the value
            thisInstance.m_labelFont = newValue;
            // A null font leaves a null render font.
            thisInstance.m_labelFontRD = newValue?.ToSharedFont();
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of Results property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_results_ResultsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            ResultTable newValue = (ResultTable)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_results != null && thisInstance.m_results == newValue)
                return;

            // Just set the value
            thisInstance.m_results = newValue;
            thisInstance.NotifyChanged(0, null);
        }

        /// <summary>
        /// Called when the value of visible property changed
        /// </summary>
		/// <param name="d">The sender.</param>
        /// <param name="e">Event Args</param>
        internal static void m_visible_VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = (DataCursor)d;
            bool newValue = (bool)e.NewValue;

            // Check if the new value need to be set, if not don't go any further.
            if (thisInstance.m_bVisible == newValue)
                return;

            // Just set the value
            thisInstance.m_bVisible = newValue;
            thisInstance.NotifyChanged(0, null);
        }
        #endregion
        #endregion
    }
}
