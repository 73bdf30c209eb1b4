/*
 * Links one legend entry to its series-like object and hit-tests mouse positions against two
 * screen rectangles kept for that entry. On a hit, each mouse handler makes the legend the view's
 * cursor object and records the entry's object on the legend. OnMouseMove also switches the
 * object's highlight flag and marks its draw data for rebuilding, but only when that flag changes.
 * Both rectangles reset to empty after deserialization, so layout code must set them before any
 * test can match. LegendBoxSurfaces holds the scale size, border, grid size, title position and
 * visibility settings, and every setter raises a property change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Ranges;
using Arction.WinForms.Charting.SeriesXY;
using Arction.RenderingDefinitions;
using System.Diagnostics.CodeAnalysis;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting.Views
{
    /// <summary>
    /// Class that holds certain series-specific object user drag rectangle definitions.
    /// </summary>
    [Serializable]
    public class LegendBoxObject : IDisposable
    {
        /// <summary>
        /// Object of respective series.
        /// </summary>
        [NonSerialized]
        internal object objSeries = null;

        /// <summary>
        /// This rectangle area will be used as a user drag pad area with which mouse up event is verified. If true then user allowed to drag legend box.
        /// </summary>
        [NonSerialized]
        internal RectangleRD rectPadAreaMouseUp = RectangleRD.Empty;

        /// <summary>
        /// This rectangle will be used as a user drag pad area with which mouse move event is verified. If true then user allowed to drag legend box.
        /// </summary>
        [NonSerialized]
        internal RectangleRD rectPadAreaMouseMove = RectangleRD.Empty;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="object">
        /// Object inserted by descendant class.
        /// </param>
        internal LegendBoxObject(object @object)
        {
            // The runtime type of this object picks the branch OnMouseMove takes: XY series, 3D
            // series, pie slice, round series or polar sector. Any other type, or null, makes
            // OnMouseMove return false without changing anything.
            this.objSeries = @object;
        }

        /// <summary>
        /// OnDeserialized events call method.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Both pads are NonSerialized, so they are reset to Empty here to match the state of a
            // new instance until layout assigns them. objSeries is NonSerialized as well and stays
            // null after deserialization, so no OnMouseMove branch applies to it until it is set
            // again.
            this.rectPadAreaMouseUp = RectangleRD.Empty;
            this.rectPadAreaMouseMove = RectangleRD.Empty;
        }

        /// <summary>
        /// Virtual Dispose method that can be overrided by descendants.
        /// </summary>
        /// <param name="disposing">Flag weather method was called by Dispose method</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the reference to the series object is dropped; the object itself is not
            // disposed here, and the disposing flag is not read.
            objSeries = null;
        }

        /// <summary>
        /// Disposes this class instance.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed before the virtual Dispose(true) runs, so descendants
            // that override Dispose(bool) get the same call order.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #region internal methods
        /// <summary>
        /// Highlights the entry's object while the pointer is over the move pad. It returns true
        /// only when highlighting on title hover is enabled and both the passed point and the
        /// chart's stored mouse coordinate lie in rectPadAreaMouseMove. Otherwise it clears the
        /// highlight and returns false. All four edges are inclusive: with X=10 and Right=110, x=10
        /// and x=110 both hit, and x=111 misses.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "No need to dispose as object disposed in respective series")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is only outputted to debug trace, ignore is OK")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No validation needed")]
        internal bool OnMouseMove(Int32 xScreen, Int32 yScreen, LegendBoxBase legend, ViewBase view)
        {
            #region XY-series

#pragma warning disable 618
            if (this.objSeries is SeriesBaseXY)
            {
                SeriesBaseXY series = this.objSeries as SeriesBaseXY;
                // The old highlight state is captured so that redraw work runs only on a change,
                // false to true or true to false, and not on every move.
                bool _tmpIsHighLight = false;
                if (series != null)
                {
                    _tmpIsHighLight = series.m_isHighlight;
                }
                // If m_bHighlightSeriesWhenMouseOverTitle is false, this test always fails, so
                // every move takes the un-highlight path below.
                if (legend.m_bHighlightSeriesWhenMouseOverTitle == true
                    && xScreen >= this.rectPadAreaMouseMove.X && xScreen <= this.rectPadAreaMouseMove.Right
                    && yScreen >= this.rectPadAreaMouseMove.Y && yScreen <= this.rectPadAreaMouseMove.Bottom
                    && view.chart.m_mouseCoord.X >= this.rectPadAreaMouseMove.X && view.chart.m_mouseCoord.X <= this.rectPadAreaMouseMove.Right
                    && view.chart.m_mouseCoord.Y >= this.rectPadAreaMouseMove.Y && view.chart.m_mouseCoord.Y <= this.rectPadAreaMouseMove.Bottom)
                {
                    view.m_mouseInteraction.m_cursorObject = legend;
                    legend.objCursorOver = this.objSeries;
                    // A refresh is requested only on the first hovered move. For three moves over
                    // the same title, the first sets m_needsRefresh to true and the next two set
                    // it to false, because the series is already highlighted.
                    legend.m_needsRefresh = !_tmpIsHighLight;

                    if (series != null)
                    {
                        series.m_isHighlight = true;
                        if (_tmpIsHighLight == false)
                        {
                            // Draw data is freed only on the false-to-true change, so the series
                            // rebuilds it with the highlight once, not on each mouse move.
                            series.FreeDrawData(false);
                        }
                    }

                    // Returning true reports that this entry took the move; the un-highlight code
                    // below is skipped.
                    return true;
                }

                if (series != null)
                {
                    // A miss always clears the highlight, whatever it was before.
                    series.m_isHighlight = false;
                }
                // After the clear above, this test is true only if the series was highlighted
                // before, which is the true-to-false change. Only then is a refresh requested and
                // the draw data freed.
                if (series != null && _tmpIsHighLight != series.m_isHighlight)
                {
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = true;

                    series.FreeDrawData(false);
                }
            }
#pragma warning restore 618
            #endregion
            #region XYZ-series

            else if (this.objSeries is Series3D.SeriesBase3D)
            {
                // Same logic as the XY branch, except that the 3D series frees its draw data with
                // the no-argument overload.
                Series3D.SeriesBase3D series = this.objSeries as Series3D.SeriesBase3D;
                bool _tmpIsHighLight = false;
                if (series != null)
                {
                    _tmpIsHighLight = series.m_isHighlight;
                }
                if (legend.m_bHighlightSeriesWhenMouseOverTitle == true
                    && xScreen >= this.rectPadAreaMouseMove.X && xScreen <= this.rectPadAreaMouseMove.Right
                    && yScreen >= this.rectPadAreaMouseMove.Y && yScreen <= this.rectPadAreaMouseMove.Bottom
                    && view.chart.m_mouseCoord.X >= this.rectPadAreaMouseMove.X && view.chart.m_mouseCoord.X <= this.rectPadAreaMouseMove.Right
                    && view.chart.m_mouseCoord.Y >= this.rectPadAreaMouseMove.Y && view.chart.m_mouseCoord.Y <= this.rectPadAreaMouseMove.Bottom)
                {
                    view.m_mouseInteraction.m_cursorObject = legend;
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = !_tmpIsHighLight;

                    if (series != null)
                    {
                        series.m_isHighlight = true;
                        if (_tmpIsHighLight == false)
                        {
                            // On the change to highlighted, draw data is freed once, as in the XY
                            // branch.
                            series.FreeDrawData();
                        }
                    }

                    return true;
                }

                if (series != null)
                {
                    series.m_isHighlight = false;
                }
                if (series != null && _tmpIsHighLight != series.m_isHighlight)
                {
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = true;
                    // On the change back to not highlighted, draw data is freed once.
                    series.FreeDrawData();
                }
            }
            #endregion
            #region Pie3D-series

            else if (this.objSeries is Views.ViewPie3D.PieSlice)
            {
                // Pie slices follow the same highlight logic, but they set m_needsUpdateDrawData
                // instead of freeing draw data.
                Views.ViewPie3D.PieSlice pieSlice = this.objSeries as Views.ViewPie3D.PieSlice;
                bool _tmpIsHighLight = false;
                if (pieSlice != null)
                {
                    _tmpIsHighLight = pieSlice.m_isHighlight;
                }
                if (legend.m_bHighlightSeriesWhenMouseOverTitle == true
                    && xScreen >= this.rectPadAreaMouseMove.X && xScreen <= this.rectPadAreaMouseMove.Right
                    && yScreen >= this.rectPadAreaMouseMove.Y && yScreen <= this.rectPadAreaMouseMove.Bottom
                    && view.chart.m_mouseCoord.X >= this.rectPadAreaMouseMove.X && view.chart.m_mouseCoord.X <= this.rectPadAreaMouseMove.Right
                    && view.chart.m_mouseCoord.Y >= this.rectPadAreaMouseMove.Y && view.chart.m_mouseCoord.Y <= this.rectPadAreaMouseMove.Bottom)
                {
                    view.m_mouseInteraction.m_cursorObject = legend;
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = !_tmpIsHighLight;

                    if (pieSlice != null)
                    {
                        pieSlice.m_isHighlight = true;
                        if (_tmpIsHighLight == false)
                        {
#pragma warning disable 618
                            // Raised only on the false-to-true change, so a rebuild is scheduled
                            // once per hover.
                            pieSlice.m_needsUpdateDrawData = true;
#pragma warning restore 618
                        }
                    }

                    return true;
                }

                if (pieSlice != null)
                {
                    pieSlice.m_isHighlight = false;
                }
                if (pieSlice != null && _tmpIsHighLight != pieSlice.m_isHighlight)
                {
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = true;

#pragma warning disable 618
                    // Set only when the slice was highlighted before this move.
                    pieSlice.m_needsUpdateDrawData = true;
#pragma warning restore 618
                }
            }
            #endregion
            #region SeriesBaseRound

            else if (this.objSeries is SeriesRound.SeriesBaseRound)
            {
                // Round series use the same steps and the same FreeDrawData(false) call as XY
                // series.
                SeriesRound.SeriesBaseRound series = this.objSeries as SeriesRound.SeriesBaseRound;
                bool _tmpIsHighLight = false;
                if (series != null)
                {
                    _tmpIsHighLight = series.m_isHighlight;
                }
                if (legend.m_bHighlightSeriesWhenMouseOverTitle == true
                    && xScreen >= this.rectPadAreaMouseMove.X && xScreen <= this.rectPadAreaMouseMove.Right
                    && yScreen >= this.rectPadAreaMouseMove.Y && yScreen <= this.rectPadAreaMouseMove.Bottom
                    && view.chart.m_mouseCoord.X >= this.rectPadAreaMouseMove.X && view.chart.m_mouseCoord.X <= this.rectPadAreaMouseMove.Right
                    && view.chart.m_mouseCoord.Y >= this.rectPadAreaMouseMove.Y && view.chart.m_mouseCoord.Y <= this.rectPadAreaMouseMove.Bottom)
                {
                    view.m_mouseInteraction.m_cursorObject = legend;
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = !_tmpIsHighLight;

                    if (series != null)
                    {
                        series.m_isHighlight = true;
                        if (_tmpIsHighLight == false)
                        {
                            series.FreeDrawData(false);
                        }
                    }

                    return true;
                }

                if (series != null)
                {
                    series.m_isHighlight = false;
                }
                if (series != null && _tmpIsHighLight != series.m_isHighlight)
                {
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = true;

                    series.FreeDrawData(false);
                }
            }
            #endregion
            #region SeriesPolar

            else if (this.objSeries is SeriesPolar.Sector)
            {
                // Polar sectors rebuild through InitData on each highlight change instead of
                // freeing draw data.
                SeriesPolar.Sector sector = this.objSeries as SeriesPolar.Sector;
                bool _tmpIsHighLight = false;
                if (sector != null)
                {
                    _tmpIsHighLight = sector.m_isHighlight;
                }
                if (legend.m_bHighlightSeriesWhenMouseOverTitle == true
                    && xScreen >= this.rectPadAreaMouseMove.X && xScreen <= this.rectPadAreaMouseMove.Right
                    && yScreen >= this.rectPadAreaMouseMove.Y && yScreen <= this.rectPadAreaMouseMove.Bottom
                    && view.chart.m_mouseCoord.X >= this.rectPadAreaMouseMove.X && view.chart.m_mouseCoord.X <= this.rectPadAreaMouseMove.Right
                    && view.chart.m_mouseCoord.Y >= this.rectPadAreaMouseMove.Y && view.chart.m_mouseCoord.Y <= this.rectPadAreaMouseMove.Bottom)
                {
                    view.m_mouseInteraction.m_cursorObject = legend;
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = !_tmpIsHighLight;

                    if (sector != null)
                    {
                        sector.m_isHighlight = true;
                        if (_tmpIsHighLight == false)
                        {
                            // Runs only when the sector was not highlighted before, so repeated
                            // moves over the title do not rebuild it again.
                            sector.InitData();
                        }
                    }

                    return true;
                }

                if (sector != null)
                {
                    sector.m_isHighlight = false;
                }
                if (sector != null && _tmpIsHighLight != sector.m_isHighlight)
                {
                    legend.objCursorOver = this.objSeries;
                    legend.m_needsRefresh = true;

                    // Runs only on the change from highlighted to not highlighted.
                    sector.InitData();
                }
            }
            #endregion
            // Reached for an object of no listed type, or after a miss in any branch.
            return false;
        }

        /// <summary>
        /// Tests two pads in order and returns true on the first match. A point in
        /// rectPadAreaMouseUp only claims the cursor object. If m_bMoveFromSeriesTitle is false, a
        /// point in rectPadAreaMouseMove also records this object as objCursorOver. Both the passed
        /// point and view.m_pnMouseDownCoord must lie inside the pad, edges included.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is only outputted to debug trace, ignore is OK")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No validation needed")]
        internal bool OnMouseDown(Int32 xScreen, Int32 yScreen, LegendBoxBase legend, ViewBase view)
        {
            // Unlike OnMouseMove, the second point here is the view's stored mouse-down
            // coordinate, not the chart's current mouse coordinate.
            bool fInside =
                xScreen >= this.rectPadAreaMouseUp.X &&
                xScreen <= this.rectPadAreaMouseUp.Right &&
                yScreen >= this.rectPadAreaMouseUp.Y &&
                yScreen <= this.rectPadAreaMouseUp.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseUp.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseUp.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseUp.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseUp.Bottom;

            // Inside region?
            if (fInside == true)
            {
                // objCursorOver is left unchanged on this path; only the cursor object is claimed.
                view.m_mouseInteraction.m_cursorObject = legend;
                return true;
            }
            // NO, check if object has own allocated area.
            else if (
                legend.m_bMoveFromSeriesTitle == false &&
                xScreen >= this.rectPadAreaMouseMove.X &&
                xScreen <= this.rectPadAreaMouseMove.Right &&
                yScreen >= this.rectPadAreaMouseMove.Y &&
                yScreen <= this.rectPadAreaMouseMove.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseMove.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseMove.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseMove.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseMove.Bottom)
            {
                // Recording the object lets the legend see which entry was pressed. When
                // m_bMoveFromSeriesTitle is true, this branch is skipped and only the first pad
                // can match.
                view.m_mouseInteraction.m_cursorObject = legend;
                legend.objCursorOver = this.objSeries;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests only rectPadAreaMouseMove, and only when m_bMoveFromSeriesTitle is false;
        /// rectPadAreaMouseUp is not checked here. Both the passed point and the stored mouse-down
        /// point must be inside, edges included.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is only outputted to debug trace, ignore is OK")]
        internal bool OnMouseUp(Int32 xScreen, Int32 yScreen, LegendBoxBase legend, ViewBase view)
        {
            if (legend.m_bMoveFromSeriesTitle == false &&
                xScreen >= this.rectPadAreaMouseMove.X &&
                xScreen <= this.rectPadAreaMouseMove.Right &&
                yScreen >= this.rectPadAreaMouseMove.Y &&
                yScreen <= this.rectPadAreaMouseMove.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseMove.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseMove.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseMove.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseMove.Bottom)
            {
                // Claims the cursor for the legend and records this entry's object, as the second
                // branch of OnMouseDown does.
                view.m_mouseInteraction.m_cursorObject = legend;
                legend.objCursorOver = this.objSeries;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same two-pad order as OnMouseDown. A hit in rectPadAreaMouseUp also changes interaction
        /// state: the previous cursor object goes to Idle, the legend goes to IdleOver,
        /// objCursorDown records the object, and a refresh is requested. A hit in the second pad
        /// records objCursorOver instead.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "No need to dispose as object disposed in respective series")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "No validation needed")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Rare errors on versions on .net")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Nothing to validate")]
        internal bool OnMouseHoverFromClick(Int32 xScreen, Int32 yScreen, LegendBoxBase legend, ViewBase view)
        {
            if (
                xScreen >= this.rectPadAreaMouseUp.X &&
                xScreen <= this.rectPadAreaMouseUp.Right &&
                yScreen >= this.rectPadAreaMouseUp.Y &&
                yScreen <= this.rectPadAreaMouseUp.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseUp.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseUp.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseUp.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseUp.Bottom)
            {
                // The cast leaves null for a missing cursor object or one of another type, and
                // both are skipped. If the previous object is this legend, it is set to Idle here
                // and then to IdleOver three lines later, so the legend ends in IdleOver.
                UserInteractiveObject previousObject = view.m_mouseInteraction.m_cursorObject as UserInteractiveObject;
                if (previousObject != null)
                {
                    previousObject.m_mouseStyle = UserInteractiveObject.InteractionState.Idle;
                }
                view.m_mouseInteraction.m_cursorObject = legend;
                // This path records the pressed object in objCursorDown; the other handlers set
                // objCursorOver.
                legend.objCursorDown = this.objSeries;
                legend.m_mouseStyle = UserInteractiveObject.InteractionState.IdleOver;
                // A refresh is requested on every hit in this pad, even when the state does not
                // change.
                legend.m_needsRefresh = true;
                return true;
            }
            else if (
                legend.m_bMoveFromSeriesTitle == false &&
                xScreen >= this.rectPadAreaMouseMove.X &&
                xScreen <= this.rectPadAreaMouseMove.Right &&
                yScreen >= this.rectPadAreaMouseMove.Y &&
                yScreen <= this.rectPadAreaMouseMove.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseMove.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseMove.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseMove.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseMove.Bottom)
            {
                // As in OnMouseDown, this branch applies only when m_bMoveFromSeriesTitle is
                // false.
                view.m_mouseInteraction.m_cursorObject = legend;
                legend.objCursorOver = this.objSeries;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same test and side effects as OnMouseUp, so both return the same result for the
        /// same point, stored mouse-down point and legend setting.
        /// </summary>
        internal bool OnMouseClick(Int32 xScreen, Int32 yScreen, LegendBoxBase legend, ViewBase view)
        {
            if (legend.m_bMoveFromSeriesTitle == false &&
                xScreen >= this.rectPadAreaMouseMove.X &&
                xScreen <= this.rectPadAreaMouseMove.Right &&
                yScreen >= this.rectPadAreaMouseMove.Y &&
                yScreen <= this.rectPadAreaMouseMove.Bottom &&
                view.m_pnMouseDownCoord.X >= this.rectPadAreaMouseMove.X &&
                view.m_pnMouseDownCoord.X <= this.rectPadAreaMouseMove.Right &&
                view.m_pnMouseDownCoord.Y >= this.rectPadAreaMouseMove.Y &&
                view.m_pnMouseDownCoord.Y <= this.rectPadAreaMouseMove.Bottom)
            {
                view.m_mouseInteraction.m_cursorObject = legend;
                legend.objCursorOver = this.objSeries;

                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// SurfaceTitle of scale which dimensions are configurable.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and drawing styles in a box.")]
    public class LegendBoxSurfaces : ChartNode
    {
        /// <summary>
        /// Defaults of 200 and 40 match the DefaultValue attributes on ScaleSizeDim1 and
        /// ScaleSizeDim2. The setters store any value without a range check.
        /// </summary>
        internal Int32 m_iScaleSizeDim1 = 200;
        internal Int32 m_iScaleSizeDim2 = 40;

        /// <summary>
        /// The System.Drawing color is the serialized form. It has no initializer and is set in
        /// InitSurfaces from the ColorRD default of black.
        /// </summary>
        internal System.Drawing.Color m_scaleBorderColorUI;
        /// <summary>
        /// Internal border color in Private Rendering BGR Format
        /// </summary>
        [NonSerialized]
        internal ColorRD m_scaleBorderColor = RenderingDefinitions.ColorRD.Black;

        /// <summary>
        /// Default width of 1 matches the DefaultValue attribute; the setter does not check the
        /// range.
        /// </summary>
        internal Int32 m_iScaleBorderWidth = 1;

        /// <summary>
        /// Default of Top matches the TitlePosition DefaultValue attribute.
        /// </summary>
        internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;

        /// <summary>
        /// Null only until the constructor calls InitSizeGrid. After that, the SizeGrid setter
        /// replaces a null value with a new default grid.
        /// </summary>
        internal SizeDoubleXY m_sizeGrid = null;

        /// <summary>
        /// Default of true matches the Visible DefaultValue attribute.
        /// </summary>
        internal bool m_bVisible = true;

        /// <summary>
        /// Constructor with default config.
        /// </summary>
        public LegendBoxSurfaces() : this((LegendBoxBase)null)
        {
            // NOP
        }

        /// <summary>
        /// Creates instance of LegendBoxSurfaces class.
        /// </summary>
        /// <param name="legendBox">LegendBox</param>
        public LegendBoxSurfaces(LegendBoxBase legendBox) : base(legendBox)
        {
            // The parameterless constructor passes a null legend box through here, so both
            // constructors set up the grid and the border color in the same way.
            InitSurfaces();
        }

        private void InitSurfaces()
        {
            // The grid is created first. The color step does not depend on it, but both must be
            // done before any property is read.
            InitSizeGrid();
            
            // Derives the UI color from the ColorRD default so that both forms of the border color
            // start equal.
            this.m_scaleBorderColorUI = this.m_scaleBorderColor.GetSystemDraw();
        }

        private void InitSizeGrid()
        {
            // When called from the constructor the grid is still null, so nothing is disposed. Any
            // later call disposes the old grid before creating its replacement.
            if (this.m_sizeGrid != null)
            {
                this.m_sizeGrid.Dispose();
                this.m_sizeGrid = null;
            }
            // Creates a grid owned by this node with both dimensions set to 4.
            this.m_sizeGrid = new SizeDoubleXY(this, 4, 4);
        }

        private void SetSurfaceGridSize(SizeDoubleXY value)
        {
            // The old grid is disposed only if it is a different instance. Assigning the current
            // grid again must not dispose the object that is kept.
            if (this.m_sizeGrid != null && ReferenceEquals(this.m_sizeGrid, value) == false)
            {
                this.m_sizeGrid.Dispose();
            }
            this.m_sizeGrid = value;
            if (this.m_sizeGrid != null)
            {
                // Init(this) attaches the assigned grid to this node as its owner.
                this.m_sizeGrid.Init(this);
            }
            else
            {
                // A null assignment is replaced with a new 4 by 4 grid, so m_sizeGrid is not null
                // after this setter returns.
                InitSizeGrid();
            }
        }

        private void SetScaleBorderColor(System.Drawing.Color value)
        {
            // Both forms are set together: the UI color for the getter and serialization, the
            // ColorRD form for rendering.
            this.m_scaleBorderColorUI = value;
            this.m_scaleBorderColor = value.GetColorRD();
        }

        /// <summary>
        /// OnDeserialized events call method.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_scaleBorderColor is NonSerialized, so it is rebuilt here from the restored UI
            // color. Otherwise it would not match the deserialized value.
            this.SetScaleBorderColor(this.m_scaleBorderColorUI);
        }

        /// <summary>
        /// Virtual Dispose method that can be overrided by descendants.
        /// </summary>
        /// <param name="disposing">Flag weather method was called by Dispose method</param>
        protected override void Dispose(Boolean disposing)
        {
            // The grid is disposed only on an explicit Dispose call, but the reference is cleared
            // on both paths. The base class is disposed last.
            if (disposing == true)
            {
                // Clear member variable references.
                this.m_sizeGrid.Dispose();
            }
            this.m_sizeGrid = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns string that represents this object.
        /// </summary>
        /// <returns>Empty string</returns>
        public override string ToString()
        {
            return "";
        }

        #region Public properties

        /// <summary>
        /// Gets or sets scale size in pixels, primary dimension
        /// </summary>
        [Description("Scale size in pixels, primary dimension")]
        [DefaultValue(200)]
        public Int32 ScaleSizeDim1
        {
            get
            {
                return this.m_iScaleSizeDim1;
            }
            set
            {
                this.m_iScaleSizeDim1 = value;
                // Each size setter reports the change with this node as both sender and changed
                // object, using ParentRefresh.
                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }

        /// <summary>
        /// Gets or sets scale size in pixels secondary dimension.
        /// </summary>
        [Description("Scale size in pixels, secondary dimension")]
        [DefaultValue(40)]
        public Int32 ScaleSizeDim2
        {
            get
            {
                return this.m_iScaleSizeDim2;
            }
            set
            {
                this.m_iScaleSizeDim2 = value;
                // Sends the same ParentRefresh change as the primary dimension setter.
                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }

        /// <summary>
        /// Gets or sets a scale border color.
        /// </summary>
        [Description("Scale border color")]
        [DefaultValue(typeof(Color), "Black")]
        public Color ScaleBorderColor
        {
            get
            {
                return this.m_scaleBorderColorUI;
            }
            set
            {
                // Goes through SetScaleBorderColor so that the UI and ColorRD forms stay equal.
                this.SetScaleBorderColor(value);
                // This is the only setter here that sends ParentRefreshNoDataUpdate; the other
                // setters send ParentRefresh.
                PropertyChanged(this, this, Change.ParentRefreshNoDataUpdate, "");
            }
        }

        /// <summary>
        /// Gets or sets scale border width
        /// </summary>
        [Description("Scale border width")]
        [DefaultValue(1)]
        public Int32 ScaleBorderWidth
        {
            get
            {
                return this.m_iScaleBorderWidth;
            }
            set
            {
                this.m_iScaleBorderWidth = value;
                // Any width is stored and then reported with ParentRefresh.
                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }
        
        /// <summary>
        /// Gets or sets scale grid size in pixels.
        /// </summary>
        [Description("Scale grid size in pixels.")]
        public SizeDoubleXY SizeGrid
        {
            get
            {
                return this.m_sizeGrid;
            }
            set
            {
                // The helper disposes a replaced grid, attaches the new one, or builds a default
                // grid for null before the change is reported.
                this.SetSurfaceGridSize(value);

                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }

        /// <summary>
        /// Gets or sets scale title position.
        /// </summary>
        [Description("Scale title position.")]
        [DefaultValue(SurfaceLegendBoxTitlePosition.Top)]
        public SurfaceLegendBoxTitlePosition TitlePosition
        {
            get
            {
                return this.m_surfaceScaleTitlePosition;
            }
            set
            {
                this.m_surfaceScaleTitlePosition = value;
                // The new position is stored and then reported with ParentRefresh.
                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }

        /// <summary>
        /// Gets or sets scale visible.
        /// </summary>
        [Description("Show/hide scale.")]
        [DefaultValue(true)]
        public Boolean Visible
        {
            get
            {
                return this.m_bVisible;
            }
            set
            {
                this.m_bVisible = value;
                // Visibility changes are reported with ParentRefresh, like the size settings.
                PropertyChanged(this, this, Change.ParentRefresh, "");
            }
        }
        #endregion
    }
}
