/*
 * Holds the display settings of a chart data cursor (tracking point, haircross, labels and a
 * result table of per-series values) and draws that table rotated to fit inside the graph area. A
 * caller first runs UpdateCursorData with the mouse position: it clears the result table, checks
 * the position against the graph area and asks the three-argument overload, which derived classes
 * supply, for the position the cursor lands on. UpdateResultTable then measures the table and
 * anchors its rectangle at that position. RenderDataCursor draws only while m_bResultTableVisible
 * is set and uses the rectangle stored by UpdateResultTable, so that method must run before
 * rendering. Many members are empty or default virtual hooks that derived cursor types override.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingEngine11;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Views.View3D;

namespace Arction.WinForms.Charting.DataCursor
{

    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor. 
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description(@"DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor : ChartNode
    {
        #region --- constructor, init and dispose ---

        /// <summary>
        /// Creates a cursor with no owner node; defaults come from init through the other
        /// constructor.
        /// </summary>
        public DataCursor() : this(null) { }
        public DataCursor(IChartNode owner) : base(owner)
        {
            // Every default style, font and the result table are created here, so members used
            // later are non-null after construction.
            init();
        }

        /// <summary>
        /// Passed to the three-argument UpdateCursorData overload on every cursor update.
        /// </summary>
        internal bool m_bSnapToNearestDataPoint;
        /// <summary>
        /// Display flags; isVisible needs at least one of them set, together with m_bVisible.
        /// </summary>
        internal bool m_bShowLabels, m_bShowTrackingPoint, m_bShowHaircross, m_bShowResultTable, m_bShowColorIndicator, m_bShowTag;
        /// <summary>
        /// Column name shown in the result table when m_bShowTag is set; init sets it to "Tag".
        /// </summary>
        internal string m_strTag;
        internal PointShapeStyle m_trackingPointStyle;
        internal Border m_labelBorderStyle;
        internal Fill m_labelFill;
        internal Font m_labelFont;
        /// <summary>
        /// Only m_bTrackSeries has an initializer, and init does not set m_bVisible, so a new
        /// cursor reports isVisible false until Visible is set true.
        /// </summary>
        internal bool m_bVisible, m_bRealtimeTracking, m_bTrackSeries = true;
        /// <summary>
        /// Defaults to 20.
        /// </summary>
        internal double m_dPixelToleranceForTracking = 20;
        /// <summary>
        /// Owned by this cursor: disposed in Dispose and when replaced through the Results setter.
        /// </summary>
        internal ResultTable m_results;

        /// <summary>
        /// Not serialized; DataCursor_onDeserialized rebuilds it from m_labelFont.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_labelFontRD;
        /// <summary>
        /// Cached engine draw data: released on a Cleanup free and rebuilt on the next update.
        /// </summary>
        [NonSerialized]
        internal DrawData m_textHaircross, m_textTrackingPoint;
        /// <summary>
        /// Screen rectangle of the result table, written by UpdateResultTable and read by
        /// RenderDataCursor.
        /// </summary>
        [NonSerialized]
        RectangleRD m_resultTableRect;
        /// <summary>
        /// True only when the mouse and the position returned by the three-argument
        /// UpdateCursorData both fall inside the graph area; RenderDataCursor draws nothing while
        /// it is false.
        /// </summary>
        [NonSerialized]
        internal bool m_bResultTableVisible;
        /// <summary>
        /// Tracking point defaults to a 10 by 10 solid rectangle, the label border to width 2, and
        /// the label font to a cached shared font.
        /// </summary>
        void init()
        {
            m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder, 10, 10, 1.0, 45, 1.0, GradientFillPoint.Solid, Direction.None, null);
            m_labelBorderStyle = new Border(this);
            m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
            // The fields are assigned directly, so the render color is derived from the UI color
            // here to keep both copies equal.
            m_labelBorderStyle.m_color1RD = m_labelBorderStyle.m_color1UI.toRD();
            m_labelBorderStyle.m_dWidth = 2;
            m_labelFontRD = SharedFontCache.GetFont(DefaultFontType.DataCursorLabel);
            // The GDI font is built from the shared render font, so LabelFont and m_labelFontRD
            // start out matching.
            m_labelFont = m_labelFontRD.ToFontGDI(this);
            m_labelFill = new Fill(this);
            m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
            m_labelFill.m_colorRD = m_labelFill.m_colorUI.toRD();
            m_bShowHaircross = true;
            m_bShowLabels = true;
            m_bShowResultTable = true;
            m_bShowTrackingPoint = true;
            m_bShowColorIndicator = true;
            m_bShowTag = false;
            m_strTag = @"Tag";
            m_results = new ResultTable(this);
            init_trivial();
        }
        /// <summary>
        /// Returns true when either the base node or the result table asks for re-initialization;
        /// the two results are OR-combined.
        /// </summary>
        internal override bool InitFromChartRecursive2(IChartNodeInt parentModel)
        {
            bool bReInit = base.InitFromChartRecursive2(parentModel);
            if (m_results != null) {
                bReInit |= m_results.InitFromChartRecursive2(this);
            }
            return bReInit;
        }
        void init_trivial()
        {
        }

        /// <summary>
        /// Hook with an empty base body; derived classes prepare their rendering state here.
        /// </summary>
        internal virtual void BeginRendering(bool bEngineChanged) { /*override by derived class*/}

        /// <summary>
        /// Base colors for the result table: white for the series color indicator and black for
        /// title text; derived classes return per-series colors.
        /// </summary>
        internal virtual ColorRD getLabelBackgroundColor(ChartNode owner) { /*override by derived class*/ return ColorRD.White; }
        internal virtual ColorRD getLabelTextColor(ChartNode owner) { /*override by derived class*/ return ColorRD.Black; }

        /// <summary>
        /// Called from RenderDataCursor only when labels are shown; the base does nothing.
        /// </summary>
        internal virtual void initLabelDrawData(IRenderingEngine renderingEngine) { /*override by derived class*/}

        /// <summary>
        /// Only the Cleanup target frees the haircross and tracking-point draw data; every target
        /// is passed on to the result table.
        /// </summary>
        internal virtual void FreeDrawData(DataCursorFreeDrawDataTarget target)
        {
            if(target==DataCursorFreeDrawDataTarget.Cleanup)
            {
                //free cached data
                m_textHaircross?.FreeContents();
                m_textHaircross = null;
                m_textTrackingPoint?.FreeContents();
                m_textTrackingPoint = null;
            }


            if (m_results != null) {
                m_results.FreeDrawData(target);
            }
        }

        #endregion

        #region --- attributes ---

        /// <summary>
        /// These setters dispose the previous object unless the same instance is assigned again, so
        /// reassigning the current object keeps it alive.
        /// </summary>
        internal void SetTrackingPointStyle(PointShapeStyle newStyle)
        {
            if (m_trackingPointStyle != null && m_trackingPointStyle != newStyle) m_trackingPointStyle.Dispose();
            m_trackingPointStyle = newStyle;
        }
        void SetLabelBorderStyle(Border newStyle)
        {
            if (m_labelBorderStyle != null && m_labelBorderStyle != newStyle) m_labelBorderStyle.Dispose();
            m_labelBorderStyle = newStyle;
        }
        void SetLabelFill(Fill newStyle)
        {
            if (m_labelFill != null && m_labelFill != newStyle) m_labelFill.Dispose();
            m_labelFill = newStyle;
        }
        /// <summary>
        /// Besides swapping the GDI font, rebuilds the render font from it; a null font clears the
        /// render font too.
        /// </summary>
        void SetLabelFont(Font newStyle)
        {
            if (m_labelFont != null && m_labelFont != newStyle) m_labelFont.Dispose();
            m_labelFont = newStyle;
            if (m_labelFont != null)
            {
                m_labelFontRD = m_labelFont.ToSharedFont_DirectX();
            }
            else
            {
                m_labelFontRD = null;
            }
        }
        void SetResults(ResultTable newStyle)
        {
            if (m_results != null && m_results != newStyle) m_results.Dispose();
            m_results = newStyle;
        }

        /// <summary>
        /// Adds one block (header, left-column label and value strings) that RenderDataCursor later
        /// draws as one section of the table.
        /// </summary>
        internal void AddResultData(ChartNode owner, string header, string leftString, List<string> values)
        {
            m_results.AddData(owner, header, leftString, values);
        }

        /// <summary>
        /// Automatically snaps to the nearest point in any direction.
        /// </summary>
        [Description("Automatically snaps to the nearest point in any direction.")]
        public bool SnapToNearestDataPoint
        {
            // Unlike the display flags, setting this raises no v_dataChanged; the value is read on
            // the next UpdateCursorData.
            get { return m_bSnapToNearestDataPoint; }
            set { m_bSnapToNearestDataPoint = value; }
        }

        /// <summary>
        /// Increases performance in real-time applications by updating the cursor less frequently.
        /// </summary>
        [Description("Increases performance in real-time applications by updating the cursor less frequently.")]
        public bool RealTimeTracking
        {
            // Like SnapToNearestDataPoint, this setter raises no change notification.
            get { return m_bRealtimeTracking; }
            set { m_bRealtimeTracking = value; }
        }

        /// <summary>
        /// Shows or hides the axis labels.
        /// </summary>
        [Description("Shows or hides the axis labels.")]
        public bool ShowLabels
        {
            get { return m_bShowLabels; }
            // Each display setter notifies the chart through v_dataChanged after storing the
            // value.
            set { m_bShowLabels = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides the color indicator above the result table.
        /// </summary>
        [Description("Shows or hides the color indicator above the result table.")]
        public bool ShowColorIndicator
        {
            get { return m_bShowColorIndicator; }
            set { m_bShowColorIndicator = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides Tag indicator in the result table.
        /// </summary>
        [Description("Shows or hides Tag indicator in the result table.")]
        public bool ShowTag
        {
            get { return m_bShowTag; }
            set { m_bShowTag = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Tag field name in the result table if ShowTag is enabled.
        /// </summary>
        [Description("Tag field name in the result table if ShowTag is enabled.")]
        public string strTag
        {
            get { return m_strTag; }
            set { m_strTag = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides the tracking point.
        /// </summary>
        [Description("Shows or hides the tracking point.")]
        public bool ShowTrackingPoint
        {
            get { return m_bShowTrackingPoint; }
            set { m_bShowTrackingPoint = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides the haircross lines.
        /// </summary>
        [Description("Shows or hides the haircross lines.")]
        public bool ShowHaircrossLines
        {
            get { return m_bShowHaircross; }
            set { m_bShowHaircross = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides the result table.
        /// </summary>
        [Description("Shows or hides the result table.")]
        public bool ShowResultTable
        {
            get { return m_bShowResultTable; }
            set { m_bShowResultTable = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Label font.
        /// </summary>
        [Description("Label font.")]
        public Font LabelFont
        {
            get { return m_labelFont; }
            // The previous Font is disposed by SetLabelFont unless the same instance is assigned,
            // so callers should not keep using a font they replaced.
            set { SetLabelFont(value); v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Customization options for the result table.
        /// </summary>
        [Description("Customization options for the result table.")]
        public ResultTable Results
        {
            get { return m_results; }
            // The previous table is disposed by SetResults, together with its data.
            set { SetResults(value); v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// DataCursor Visible state.
        /// </summary>
        [Description("DataCursor Visible state.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; v_dataChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Visible alone is not enough: with every Show flag false the cursor counts as hidden.
        /// </summary>
        internal bool isVisible()
        {
            return (m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible;
        }

        #endregion

        #region --- positioning ---

        /// <summary>
        /// Base does nothing; derived classes fill labels and table content for the given position.
        /// </summary>
        internal virtual void UpdateDataCursorContent(IRenderingEngine renderingEngine, PointFloat positionIn2DScreenCoords) { /* override the following in derived classes*/}
        /// <summary>
        /// Builds the draw data for a single tracking point at the given screen position, or drops
        /// it when the point is hidden or is a bitmap shape with no image.
        /// </summary>
        internal virtual void makeDataCursorTrackingPoint(IRenderingEngine renderingEngine, PointFloat positionIn2DScreenCoords)
        {
            if (!m_bShowTrackingPoint || (m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap))
            {
                m_textTrackingPoint?.FreeContents();
                m_textTrackingPoint = null;
                return;
            }

            //Create texture from bitmap image if missing
            if (m_trackingPointStyle.m_enumShape == Shape.Bitmap) {
                if(m_trackingPointStyle.TextureId<0 || renderingEngine.IsTextureDisposed(m_trackingPointStyle.TextureId))
                {
                    //free prev drawdata .. it's invalid, next time will be created then again
                    m_textTrackingPoint?.FreeContents();
                    m_textTrackingPoint = null;
                    m_trackingPointStyle.TextureId = renderingEngine.CreateTexture(m_trackingPointStyle.m_bmpImage, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }
            }
            else
            {
                // A non-bitmap shape does not use a texture, so one left over from an earlier
                // bitmap style is destroyed along with draw data built on it.
                if(m_trackingPointStyle.TextureId>0) {
                    m_trackingPointStyle.DestroyTexture();
                    //free prev drawdata .. invalid, not used
                    m_textTrackingPoint?.FreeContents();
                    m_textTrackingPoint = null;
                    
                }
            }

            PointShapeData pointStyle = m_trackingPointStyle.GetPointShapeData();

            // Passed by ref so the engine can fill or replace m_textTrackingPoint, including after
            // it was set to null above.
            renderingEngine.MakeShapeListDrawData(ref m_textTrackingPoint, new PointFloat[] { positionIn2DScreenCoords }, pointStyle, false, false, null, default(PointColoringTarget));
        }        

        /// <summary>
        /// Sizes the table and places its rectangle so it starts at the cursor X and ends at the
        /// cursor Y; e.g. position (300,200) with a 120 by 60 table gives X 300, Y 140, width 120,
        /// height 60.
        /// </summary>
        internal virtual void UpdateResultTable(IRenderingEngine renderingEngine, PointFloat positionIn2DScreenCoords)
        {
            if (!m_bShowResultTable) {
                return;
            }
            // Re-initialized from this node before measuring, so content sizes reflect the current
            // chart state.
            m_results.InitFromChartRecursive2(this);
            m_results.PreCalculateDimensions(renderingEngine);
            SizeFloat tableSize = m_results.m_tableSize;
            m_resultTableRect = new RectangleRD(positionIn2DScreenCoords.X, positionIn2DScreenCoords.Y - tableSize.Height, tableSize.Width, tableSize.Height);
        }

        /// <summary>
        /// Derived classes return the screen position the cursor lands on, optionally snapped; a
        /// NaN X means no data was found. The base returns default(PointFloat).
        /// </summary>
        internal virtual PointFloat UpdateCursorData(IRenderingEngine renderingEngine, PointFloat positionIn2DScreenCoords, bool bSnapToNearestDataPoint)
        {
            return default(PointFloat);
        }

        //this determines if cursor at certain mouseposition is 'on' for particular ChartNode and calculates data 
        internal virtual void UpdateCursorData(IRenderingEngine renderingEngine, PointFloat positionIn2DScreenCoords)
        {
            // Graph area in screen coordinates: from the left and top margins, sized by the graph
            // width and height.
            RectangleRD rectViewDimensions = new RectangleRD((float)m_ownerView.MarginLeft, (float)m_ownerView.MarginTop, m_ownerView.GraphWidth, m_ownerView.GraphHeight);
            // Reset before any early return, so a mouse outside the graph leaves an empty table.
            m_results.ResetData();

            if (!rectViewDimensions.Contains(positionIn2DScreenCoords))
            {
                m_bResultTableVisible = false;
                return;
            }

            // The snapped position may differ from the mouse position; if it lands outside the
            // graph area the table is hidden even though the mouse is inside.
            PointFloat posForDC = UpdateCursorData(renderingEngine, positionIn2DScreenCoords, m_bSnapToNearestDataPoint);
            m_bResultTableVisible = !float.IsNaN(posForDC.X);
            if (m_bResultTableVisible && !rectViewDimensions.Contains(posForDC)) {
                m_bResultTableVisible = false;
                return;
            }
        }

        /// <summary>
        /// Picks where the rotated table fits inside the graph area. Four candidate placements are
        /// tried: the rectangle itself rotated about one corner, and the rectangle shifted by
        /// (+W,+H), (-W,+H) or (-W,0) rotated about another corner. The first candidate whose four
        /// rotated corners all lie inside wins. It returns a 4-pixel offset pointing inward, sets
        /// rotationAnchor to the fraction of the frame used as pivot, and always sets defaultCorner
        /// to the rectangle's bottom-right corner.
        /// </summary>
        PointFloat GetCornerForSelection(double dAngleRad, ref RectangleRD rr, out PointFloat rotationAnchor, out PointFloat defaultCorner)
        {
            // Right and bottom limits sit 2 pixels inside the graph area; e.g. a view 800 wide
            // with right margin 20 gives 778.
            float fPad = m_ownerView.Width - m_ownerView.MarginRight - 2;
            float fPad2 = m_ownerView.Height - m_ownerView.MarginBottom - 2;

            //Get all candidates
            if (m_aRotatingCornerCandidates == null) {
                m_aRotatingCornerCandidates = new PointFloat[4][];
                m_aRotatingCornerCandidates[0] = new PointFloat[4];
                m_aRotatingCornerCandidates[1] = new PointFloat[4];
                m_aRotatingCornerCandidates[2] = new PointFloat[4];
                m_aRotatingCornerCandidates[3] = new PointFloat[4];
            }

            m_aRotatingCornerCandidates[0][0] = AxisRoundBase.RotateArroundPoint(rr.BottomRight(), rr.Location, dAngleRad);
            m_aRotatingCornerCandidates[0][1] = AxisRoundBase.RotateArroundPoint(rr.BottomRight(), rr.BottomLeft(), dAngleRad);
            m_aRotatingCornerCandidates[0][2] = AxisRoundBase.RotateArroundPoint(rr.BottomRight(), rr.TopLeft(), dAngleRad);
            m_aRotatingCornerCandidates[0][3] = AxisRoundBase.RotateArroundPoint(rr.BottomRight(), rr.BottomRight(), dAngleRad);

            m_aRotatingCornerCandidates[1][0] = AxisRoundBase.RotateArroundPoint(rr.Location, rr.Location + new PointFloat(rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][1] = AxisRoundBase.RotateArroundPoint(rr.Location, rr.BottomLeft() + new PointFloat(rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][2] = AxisRoundBase.RotateArroundPoint(rr.Location, rr.TopLeft() + new PointFloat(rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[1][3] = AxisRoundBase.RotateArroundPoint(rr.Location, rr.BottomRight() + new PointFloat(rr.Width, rr.Height), dAngleRad);

            m_aRotatingCornerCandidates[2][0] = AxisRoundBase.RotateArroundPoint(rr.BottomLeft(), rr.Location + new PointFloat(-rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][1] = AxisRoundBase.RotateArroundPoint(rr.BottomLeft(), rr.BottomLeft() + new PointFloat(-rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][2] = AxisRoundBase.RotateArroundPoint(rr.BottomLeft(), rr.TopLeft() + new PointFloat(-rr.Width, rr.Height), dAngleRad);
            m_aRotatingCornerCandidates[2][3] = AxisRoundBase.RotateArroundPoint(rr.BottomLeft(), rr.BottomRight() + new PointFloat(-rr.Width, rr.Height), dAngleRad);

            m_aRotatingCornerCandidates[3][0] = AxisRoundBase.RotateArroundPoint(rr.TopLeft(), rr.Location + new PointFloat(-rr.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][1] = AxisRoundBase.RotateArroundPoint(rr.TopLeft(), rr.BottomLeft() + new PointFloat(-rr.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][2] = AxisRoundBase.RotateArroundPoint(rr.TopLeft(), rr.TopLeft() + new PointFloat(-rr.Width, 0), dAngleRad);
            m_aRotatingCornerCandidates[3][3] = AxisRoundBase.RotateArroundPoint(rr.TopLeft(), rr.BottomRight() + new PointFloat(-rr.Width, 0), dAngleRad);

            // Inward offset, in pixels, returned with the chosen candidate.
            float fMarg = 4;

            for (int i = 0; i < m_aRotatingCornerCandidates.Length; i++) {
                PointFloat[] rectCorners = m_aRotatingCornerCandidates[i];

                //Check if inner region
                int iInnerCorners = 0;
                // Stops at the first corner outside the limits, so the count reaches 4 only when
                // every corner passes; e.g. left margin 50 needs X above 51.
                for (int j = 0; j < rectCorners.Length; j++) {
                    if (!(m_ownerView.MarginLeft + 1 < rectCorners[j].X))
                        break;
                    if (!(rectCorners[j].X < fPad))
                        break;

                    if (!(m_ownerView.MarginTop + 1 < rectCorners[j].Y))
                        break;

                    if (!(rectCorners[j].Y < fPad2))
                        break;

                    iInnerCorners++;
                }

                // Candidates are tried in order 0 to 3, so an earlier fitting placement wins over
                // a later one.
                if (iInnerCorners == 4) {
                    
                    //Found good candidate
                    defaultCorner = rr.BottomRight();
                    switch (i)
                    {
                        case 0:
                            rotationAnchor = new PointFloat(0, 1);
                            return new PointFloat(fMarg, -fMarg);

                        case 1:
                            rotationAnchor = new PointFloat(0, 0);
                            return new PointFloat(fMarg, fMarg);

                        case 2:
                            rotationAnchor = new PointFloat(1, 0);
                            return new PointFloat(-fMarg, fMarg);

                        case 3:
                            rotationAnchor = new PointFloat(1, 1);
                            return new PointFloat(-fMarg, -fMarg);
                    }
                }
            }

            // When no candidate fits, the anchor of candidate 3 is used with the offset of
            // candidate 0.
            rotationAnchor = new PointFloat(1, 1);
            defaultCorner = rr.BottomRight();
            return new PointFloat(fMarg, -fMarg);
        }

        /// <summary>
        /// Called only when haircross lines are shown; the base does nothing.
        /// </summary>
        internal virtual void RenderDataCursorContentAfter(IRenderingEngine renderingEngine)
        {
        }
        /// <summary>
        /// Draws the data built by makeDataCursorTrackingPoint; a hidden point has null draw data.
        /// </summary>
        internal virtual void renderDataCursorTrackingPoint(IRenderingEngine renderingEngine)
        {
            renderingEngine.DrawWithDrawData(m_textTrackingPoint);
        }

        /// <summary>
        /// Draws the haircross, tracking point and labels through the hooks, then the result table:
        /// a rotated frame, and for each block a color indicator, a header, left-column labels with
        /// their values and separator lines. Every point is rotated about defaultCorner by the
        /// table angle and shifted by the offset from GetCornerForSelection, so the content turns
        /// together with the frame.
        /// </summary>
        internal virtual void RenderDataCursor(IRenderingEngine renderingEngine)
        {
            if (!m_bResultTableVisible)
                return;

            if (m_bShowHaircross) RenderDataCursorContentAfter(renderingEngine);
            if (m_bShowTrackingPoint) renderDataCursorTrackingPoint(renderingEngine);
            if (m_bShowLabels) initLabelDrawData(renderingEngine);
            // The table is drawn only when at least one block was added for this position.
            if (m_bShowResultTable && 0 < m_results.m_batchData.Count)
            {

                

                //Draw results
                float fBorderSize = (float)m_results.m_border.m_dWidth;                
                RectangleRD rrTableScr = m_resultTableRect;                
                switch (m_results.m_border.m_style) {

                    // An outer border moves the table right and up by the border width; e.g. width
                    // 2 moves it 2 pixels each way. Inner and None keep the rectangle.
                    case BorderType.Outer:
                        rrTableScr.X += fBorderSize;
                        rrTableScr.Y -= fBorderSize;
                        break;

                    case BorderType.Inner:
                        break;

                    case BorderType.None:
                        break;
                }

                double resultTableRotateAngle = m_results.m_dRotateAngle;
                // Points are rotated in radians, while the frame and string draw calls take the
                // angle in degrees.
                double dRotationRad = MathRoutines.DegreesAsRadians(resultTableRotateAngle);
                PointFloat rotationPoint = GetCornerForSelection(dRotationRad, ref rrTableScr, out PointFloat rotationAnchor, out PointFloat defaultCorner);

                //3D rotation
                RectangleRD offsetRect3D = rrTableScr;
                // The frame rectangle is moved left by half its width, down by half its height,
                // then by the inward offset; e.g. (300,140,120,60) with offset (4,-4) gives
                // location (244,166).
                offsetRect3D.X -= offsetRect3D.Width / 2f;
                offsetRect3D.Y += offsetRect3D.Height / 2f;
                offsetRect3D.Location += rotationPoint;

                //Draw result table background
                if (renderingEngine is Arction.RenderingEngineGDI.RenderingEngineGDI)
                {
                    m_ownerView.DrawRotatedFrameGDI(offsetRect3D, rotationAnchor, m_results.m_backGround, false, RectangleRD.Empty, resultTableRotateAngle, m_results.m_border.m_style, fBorderSize, m_results.m_border.m_color1RD, m_results.m_border.m_color2RD);
                }
                else
                {
                    m_ownerView.DrawRotatedFrame(offsetRect3D, rotationAnchor, m_results.m_backGround, false, RectangleRD.Empty, resultTableRotateAngle, m_results.m_border.m_style, fBorderSize, m_results.m_border.m_color1RD, m_results.m_border.m_color2RD, false);
                }
                                

                //Mark start location for content
                PointFloat pt = rrTableScr.Location;
                // Content starts at the anchored corner plus padding; e.g. anchor (1,1), rectangle
                // (300,140,120,60) and padding 5 give (185,145), while anchor (0,0) gives
                // (305,205).
                pt.X -= rotationAnchor.X * rrTableScr.Width;
                pt.Y += (1.0f - rotationAnchor.Y) * rrTableScr.Height;
                pt.X += m_results.m_padding.Left;
                pt.Y += m_results.m_padding.Top;

                PointFloat ptDraw = pt;
                PointFloat pt2 = pt;

                //rotate back to horizontal orientation
                AxisRoundBase.RotatePoint(defaultCorner, ref ptDraw, dRotationRad);
                // The color indicator is rotated about its own center.
                PointFloat rotAnch = new PointFloat(.5f, .5f); //rotate around the letter point
                // Left edge shared by every block; pt.X is reset to it for each block.
                float posInitial4 = pt.X;

                //Draw sub headers
                for (int s = 0; s < m_results.m_batchData.Count; s++)
                {
                    ResultTable.SeriesResultData srd = m_results.m_batchData[s];
                    //Content size
                    RectangleRD rr = srd.maxArea;
                    // Block rectangle: the stored content height plus 8, as wide as the table less
                    // its left and right padding.
                    rr.X = posInitial4;
                    rr.Y = pt.Y;

                    rr.Width = rrTableScr.Width - m_results.m_padding.Left - m_results.m_padding.Right;
                    rr.Height += 8;

                    // The indicator spans the full table width at a quarter of the block height;
                    // e.g. block height 40 gives 10.
                    SizeFloat colorIndicatorSize = new SizeFloat(rrTableScr.Width, rr.Height / 4);
                    ColorRD textColor = ColorRD.Transparent;
                    //series color
                    ColorRD seriesColor = getLabelBackgroundColor(srd.series);
                    // One text color per block, either from the series or from the table's title
                    // color, used for the header and all its values.
                    if(m_results.m_bUseSeriesTitleColor)
                    {
                        textColor = getLabelTextColor(srd.series);
                    }
                    else 
                    {
                        textColor = m_results.m_titleTextColor;
                    }                    
                    ptDraw = rr.Location + new PointFloat(rr.Size.Width / 2.0f, rr.Size.Height / 2.0f);
                    // pt2 is the indicator center: the block's center X, and its top edge less the
                    // top padding.
                    pt2 = new PointFloat(ptDraw.X, ptDraw.Y - m_results.m_padding.Top - rr.Size.Height / 2);
                    AxisRoundBase.RotatePoint(defaultCorner, ref ptDraw, dRotationRad);
                    ptDraw += rotationPoint;

                    if (m_bShowColorIndicator)
                    {
                        AxisRoundBase.RotatePoint(defaultCorner, ref pt2, dRotationRad);
                        pt2 += rotationPoint;
                        renderingEngine.DrawRotatedRectBordered(rotAnch, pt2, colorIndicatorSize, seriesColor, seriesColor, default(Arction.RenderingDefinitions.Direction), resultTableRotateAngle, default(Arction.RenderingDefinitions.BorderType), 0, seriesColor, seriesColor);
                    }
                    //subheader
                    pt.X = posInitial4;
                    // The header is placed 2 pixels below the block top and centered in the block
                    // rectangle.
                    pt.Y += 2;
                    ptDraw = pt + new PointFloat(rr.Size.Width / 2.0f, rr.Size.Height / 2.0f);
                    AxisRoundBase.RotatePoint(defaultCorner, ref ptDraw, dRotationRad);
                    ptDraw += rotationPoint;

                    BatchTextDrawItem item = new BatchTextDrawItem(this, null,
                        srd.header, ptDraw, m_results.m_subHeaderTextFont,
                        textColor, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center,
                        resultTableRotateAngle, ref rr); //rotate around the letter point                    

                    renderingEngine.DrawRotatedString(item);

                    // Bottom of the header block, kept as the top end of the vertical column
                    // separator.
                    float posY_Subheader = rr.Bottom;

                    pt.Y = pt.Y + rr.Height - 2;
                    // Axis result blocks show only their header, with no value rows or separator
                    // lines.
                    if (m_results.IsAxisResultsSeries(s))
                    {
                        continue;
                    }

                                        
                    //Plot values
                    pt.Y += 2;
                    float posInitial = posInitial4;
                    float leftmostXOffset = srd.resultLeftmostXOffset;
                    foreach (ResultTable.ResultStringSetData line in srd.batchLines)
                    {
                        // pt.X holds the block's left edge here and is restored after each row, so
                        // every row starts from the same X.
                        posInitial = pt.X;
                        // Left-column label 4 pixels in from the left edge.
                        pt.X = posInitial + 4;
                        RectangleRD tmp = renderingEngine.MeasureString(line.leftString, m_results.m_contentTextFont);
                        ptDraw = pt + new PointFloat(tmp.Width / 2.0f, tmp.Height / 2.0f);
                        AxisRoundBase.RotatePoint(defaultCorner, ref ptDraw, dRotationRad);
                        ptDraw += rotationPoint;
                        item = new BatchTextDrawItem(this, null,
                            line.leftString, ptDraw, m_results.m_contentTextFont,
                            textColor, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center,
                            resultTableRotateAngle, ref tmp); //rotate around the letter point                        
                        renderingEngine.DrawRotatedString(item);                       

                        // Values start leftmostXOffset to the right, then each one moves
                        // ValueOffset plus 4 further, regardless of measured widths.
                        pt.X += leftmostXOffset;
                        foreach (string valueResult in line.values)
                        {
                            tmp = renderingEngine.MeasureString(valueResult, m_results.m_contentTextFont);
                            // e.g. left edge 185, leftmostXOffset 50, ValueOffset 40: label at
                            // 189, first value at 283, second at 327.
                            pt.X += (ResultTable.ValueOffset + 4);
                            ptDraw = pt + new PointFloat(tmp.Width / 2.0f, tmp.Height / 2.0f);
                            AxisRoundBase.RotatePoint(defaultCorner, ref ptDraw, dRotationRad);
                            ptDraw += rotationPoint;
                            item = new BatchTextDrawItem(this, null,
                                valueResult, ptDraw, m_results.m_contentTextFont,
                                textColor, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center,
                                resultTableRotateAngle, ref tmp); //rotate around the letter point                            
                            renderingEngine.DrawRotatedString(item);
                        }
                        // Each row advances by its own stored height, not by the measured string
                        // height.
                        pt.Y += line.entryHeight;
                        pt.X = posInitial;
                    }
                    // Vertical separator X between labels and values; with the numbers above, 185
                    // + 50 + 40 = 275.
                    posInitial = posInitial + leftmostXOffset + ResultTable.ValueOffset;
                    //split line between lefts and rights                        
                    PointFloat ptLineTop = new PointFloat(posInitial, posY_Subheader);
                    PointFloat ptLineBot = new PointFloat(posInitial, pt.Y);
                    AxisRoundBase.RotatePoint(defaultCorner, ref ptLineTop, dRotationRad);
                    AxisRoundBase.RotatePoint(defaultCorner, ref ptLineBot, dRotationRad);
                    ptLineTop += rotationPoint;
                    ptLineBot += rotationPoint;

                    // Separator lines are half the table border width and use the border's first
                    // color.
                    renderingEngine.DrawPolyLine(new[] { ptLineTop, ptLineBot },
                            (float)(fBorderSize / 2), Arction.RenderingDefinitions.LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.Disabled,
                            m_results.m_border.m_color1RD.Color, Arction.RenderingDefinitions.LineJointMitering.Disabled);

                    pt.Y += 2;
                    //Draw line but skip on the last entry
                    if (1 < m_results.m_batchData.Count && s < m_results.m_batchData.Count - 1)
                    {
                        ptLineTop = new PointFloat(rr.X, pt.Y);
                        ptLineBot = new PointFloat(rr.Right, pt.Y);
                        AxisRoundBase.RotatePoint(defaultCorner, ref ptLineTop, dRotationRad);
                        AxisRoundBase.RotatePoint(defaultCorner, ref ptLineBot, dRotationRad);
                        ptLineTop += rotationPoint;
                        ptLineBot += rotationPoint;

                        renderingEngine.DrawPolyLine(new[] { ptLineTop, ptLineBot },
                                (float)(fBorderSize / 2), Arction.RenderingDefinitions.LinePattern.Solid, 1, Arction.RenderingDefinitions.LineAntialias.Disabled,
                                m_results.m_border.m_color1RD.Color, Arction.RenderingDefinitions.LineJointMitering.Disabled);
                    }
                }
            }
        }


        #endregion

        #region --- dispose, serialisation ---

        /// <summary>
        /// The tracking-point texture is destroyed before its style is disposed; fields are set to
        /// null even when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_trackingPointStyle != null)
                {
                    //destroy created texture
                    m_trackingPointStyle.DestroyTexture();
                    //dispose pointshapedata
                    m_trackingPointStyle.Dispose();
                }
                if (m_labelBorderStyle != null) m_labelBorderStyle.Dispose();
                if (m_labelFill != null) m_labelFill.Dispose();
                if (m_labelFont != null) m_labelFont.Dispose();
                if (m_results != null) m_results.Dispose();
                if (m_textHaircross != null) m_textHaircross.Dispose();
                if (m_textTrackingPoint != null) m_textTrackingPoint.Dispose();
            }
            m_trackingPointStyle = null;
            m_labelBorderStyle = null;
            m_labelFill = null;
            m_labelFont = null;
            m_results = null;
            m_textHaircross = null;
            m_textTrackingPoint = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The render font is not serialized, so it is rebuilt from the deserialized GDI font.
        /// </summary>
        [OnDeserialized]
        void DataCursor_onDeserialized(StreamingContext c)
        {
            m_labelFontRD = m_labelFont.ToSharedFont_DirectX();
        }

        /// <summary>
        /// Returns an empty string, so the node shows no text wherever it is converted to a string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        //rotation variables
        PointFloat[][] m_aRotatingCornerCandidates;
    }
}
