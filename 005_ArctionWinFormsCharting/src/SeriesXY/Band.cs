/*
 * Implements a chart series that fills a rectangular band between a begin value and an end value
 * on the X or the Y axis, and lets the user drag the band or resize it by one edge with the
 * pointer. Values come in through SetValues, the ValueBegin/ValueEnd and limit setters, or pointer
 * handling. Each of these paths clamps to MinLimit/MaxLimit through CheckValues when limits are
 * on, then goes through ValuesHaveChanged, which raises ValuesChanged and requests a redraw.
 * UserInteractiveDeviceMoved steps through the interaction states Selecting, Drag, Resize and
 * Release. When a drag or resize begins it snapshots the values, and every later move derives new
 * values from that snapshot plus the pointer offset from the press point. Edge hit tests read
 * border rectangles stored on the instance, and InvokePointerEvents turns the resulting state into
 * DraggedByUser, ResizedByUser or button-down events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;


using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Titles;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;


namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Band series is X or Y axis bound vertical or horizontal rectangular area.
    /// </summary>
    [Serializable]
    [Description("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
    public class Band : SeriesBaseXY
    {
        #region Internal member variables.



        /// <summary>
        /// Title alignment defaults for the band; InitializeTitleXY applies the same Right and Top
        /// values when it builds a new title.
        /// </summary>
        internal const AlignmentHorizontal DefaultTitleHorizontalAlignment = AlignmentHorizontal.Right;

        internal const AlignmentVertical DefaultTitleVerticalAlignment = AlignmentVertical.Top;

        /// <summary>
        /// Band title; the Title setter can make it null, in which case GetDefaults reports no
        /// legend entry and GetColor returns the default color until AssignParent builds a new
        /// title.
        /// </summary>
        internal SeriesTitle m_title = null;

        /// <summary>
        /// Chooses both the axis that begin and end are measured on and the hit-test geometry: X
        /// binding uses the horizontal and vertical border rectangle lists, Y binding uses
        /// m_rcBorder alone.
        /// </summary>
        internal AxisBinding m_enumBinding = AxisBinding.XAxis;

        /// <summary>
        /// When true, CheckValues clamps each edge into the limits on every value change, and the
        /// drag computations keep the band width while pinning it against a limit.
        /// </summary>
        internal bool m_bUseLimits = false;

        /// <summary>
        /// Limit defaults span the whole double range, so turning limits on without setting them
        /// changes no finite value.
        /// </summary>
        internal double m_dMinLimit = Double.MinValue;

        internal double m_dMaxLimit = Double.MaxValue;

        /// <summary>
        /// Area fill; SetFill keeps it non-null by building a default fill when given null.
        /// </summary>
        internal Fill m_fill = null;

        /// <summary>
        /// The BorderWidth setter raises negative values to 0 before storing them here.
        /// </summary>
        internal double m_dBorderWidth = 1;

        /// <summary>
        /// Begin and end may be in either order; the drag, limit and hit-test code each branch on
        /// whether begin is below end.
        /// </summary>
        internal double m_dValueBegin = 0;

        internal double m_dValueEnd = 1;

        internal bool m_bIsBehind = false;

        /// <summary>
        /// Serializable border color as set by the user; SetBorderColor keeps m_line_color, its
        /// rendering copy, in step, and Construct overwrites this initial black with the converted
        /// m_line_color.
        /// </summary>
        internal System.Drawing.Color m_colorBorderUI = Color.Black;

        internal Fill m_fillLegendIcon = null;

        /// <summary>
        /// The move and resize permissions are read on each pointer event and by SetProperCursor;
        /// changing them raises no property change.
        /// </summary>
        internal bool m_bAllowMoveByUser = true;

        internal bool m_bAllowResizeByUser = true;

        /// <summary>
        /// Thickness in pixels of the strip along each band edge that counts as a resize handle in
        /// the private IsOverBorder test.
        /// </summary>
        internal int m_iResizeBorderWidth = 6;

        /// <summary>
        /// Pointer travel threshold in pixels, measured as |dx| + |dy| from the press point, that
        /// Selecting must exceed before it turns into Drag or Resize.
        /// </summary>
        protected const int m_iMouseDragDistanceTolerance = 5;


        #endregion



        #region Private member variables.



        /// <summary>
        /// Legend area draw data, released by FreeLegendDrawData.
        /// </summary>
        [NonSerialized()]
        internal Arction.RenderingEngine.DrawData m_drawDataArea = null;

        /// <summary>
        /// Rendering copy of the border color, black at alpha 128 by default; it is not serialized,
        /// so OnDeserialized rebuilds it from m_colorBorderUI.
        /// </summary>
        [NonSerialized()]
        internal ColorRD m_line_color = ColorRD.FromArgb(128, ColorRD.Black);

        /// <summary>
        /// Border rectangles used for X-bound hit testing: IsPositionOver checks containment in
        /// each one, and the private IsOverBorder takes the leftmost and rightmost of them as the
        /// resize edges.
        /// </summary>
        [NonSerialized()]
        internal List<RectangleRD> m_rcHorizontalBorder = new List<RectangleRD>();

        [NonSerialized()]
        internal List<RectangleRD> m_rcVerticalBorder = new List<RectangleRD>();

        /// <summary>
        /// Band rectangle used for Y-bound hit testing and edge detection.
        /// </summary>
        [NonSerialized()]
        internal RectangleRD m_rcBorder = RectangleRD.Empty;

        /// <summary>
        /// The private IsOverBorder sets this as a side effect when resizing is allowed and the
        /// point passes its first test; SetProperCursor and the Drag-or-Resize choice in
        /// UserInteractiveDeviceMoved read it.
        /// </summary>
        [NonSerialized()]
        internal bool m_bIsOverBorder = false;

        /// <summary>
        /// FreeDrawData and OnDeserialized set this back to true.
        /// </summary>
        [NonSerialized()]
        internal bool m_bFirstTimePaint = true;

        [NonSerialized()]
        internal float m_fTempTitleOffsetXpx = -1.0f;

        /// <summary>
        /// Values captured when a drag or resize begins. Each pointer move derives new values from
        /// these plus the total pointer offset since the press, so rounding does not build up from
        /// move to move.
        /// </summary>
        [NonSerialized()]
        private double m_dValueBeginSaved;

        [NonSerialized()]
        private double m_dValueEndSaved;

        /// <summary>
        /// Edge that a resize works on, after the swap and axis-reversal adjustments in the private
        /// IsOverBorder; left means ValueBegin and right means ValueEnd.
        /// </summary>
        [NonSerialized()]
        private bool m_bIsOverBorderLeft;

        [NonSerialized()]
        private bool m_bIsOverBorderRight;


        /// <summary>
        /// Values last reported through ResizedByUser; starting them at NaN makes the first
        /// comparison in InvokeResizedByUserEvent unequal.
        /// </summary>
        [NonSerialized()]
        private double m_dValueBeginTriggered = double.NaN;

        [NonSerialized()]
        private double m_dValueEndTriggered = double.NaN;



        #endregion





        #region Public events.



        /// <summary>
        /// Moved by user.
        /// </summary>
        [Description("Moved by user.")]
        [field: NonSerialized()]
        public virtual event EventHandler<EventArgs> DraggedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);

        /// <summary>
        /// Band has been resized by user.
        /// </summary>
        [Description("Band has been resized by user.")]
        [field: NonSerialized()]
        public virtual event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the ValuesChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ValuesChanged event.")]
        public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);

        /// <summary>
        /// Band begin and/or end value have been changed event.
        /// </summary>
        [Description("Band begin and/or end value have been changed.")]
        [field: NonSerialized()]
        public event ValuesChangedEventHandler ValuesChanged;



        #endregion 









        #region User interactive device over border status type.



        /// <summary>
        /// User interactive device over border status.
        /// </summary>
        [Description("User interactive device over border status.")]
        public enum OverBorderStatus
        {
            /// <summary>
            /// None.
            /// </summary>
            [Description("None.")]
            None,

            /// <summary>
            /// Right.
            /// </summary>
            [Description("Right.")]
            Right,

            /// <summary>
            /// Top.
            /// </summary>
            [Description("Top.")]
            Top,

            /// <summary>
            /// Left.
            /// </summary>
            [Description("Left.")]
            Left,

            /// <summary>
            /// Bottom.
            /// </summary>
            [Description("Bottom.")]
            Bottom
        }



        #endregion

















        #region Public member functions.



        /// <summary>
        /// Constructor.
        /// </summary>
        public Band()
        {
            // Builds the band without an owner or axes; only the default fill, title and border
            // color are set up.
            Construct();
        }




        /// <summary>
        /// Constructor.
        /// </summary>
        public Band(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY) : base (owner)
        {
            // The axes and the view are set before Construct builds the default fill and title.
            m_axisX = axisX;

            m_axisY = axisY;

            AssignView(owner);

            Construct();

        }



        /// <summary>
        /// Constructor.
        /// </summary>
        protected override void Construct()
        {
            // Base construction runs first; the fill and title are then rebuilt, and any existing
            // ones are disposed.
            base.Construct();


            InitializeFillXY();

            InitializeTitleXY();

            // Sets m_colorBorderUI from the default semi-transparent m_line_color, replacing the
            // plain black initializer.
            SetBorderColor(ExtensionsClass.ToColor(m_line_color));

        }





        /// <summary>
        /// Replaces the fill with a new one owned by this band, disposing the old one first. It
        /// sets semi-transparent silver as the main color and gray as the gradient color, each
        /// stored in both its drawing form and its UI form.
        /// </summary>
        private void InitializeFillXY()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = new Fill(this);

            ChartTools.SetColorAndUI(ref m_fill.m_colorToDraw, ColorRD.FromArgb(150, ColorRD.Silver), ref m_fill.m_colorUI);

            ChartTools.SetColorAndUI(ref m_fill.m_colorGradientToDraw, ColorRD.FromArgb(150, ColorRD.Gray), ref m_fill.m_colorGradientUI);
        }







        /// <summary>
        /// Replaces the title with a new XY series title: no shadow, localized default text,
        /// top-right alignment, black text, and dragging switched off.
        /// </summary>
        private void InitializeTitleXY()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new SeriesTitle(this, SeriesTitleDefaultAttributes.XY);

            m_title.m_shadow.m_style = TextShadowStyle.Off;

            // The default title text comes from the localization table.
            m_title.m_strTitleText = Localization.GetString(5866);

            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;

            m_title.m_enumVertAlign = AlignmentVertical.Top;

            ChartTools.SetColorAndUI(ref m_title.m_colorToDraw, ColorRD.Black, ref m_title.m_colorUI);

            m_title.m_bAllowDragging = false;
        }









        /// <summary>
        /// Get default parameter.
        /// </summary>
        /// <param name="strTitle"></param>
        /// <returns></returns>
        internal override bool GetDefaults(out string strTitle)
        {
            // Returns the title text and the legend-box visibility flag; with no title the text is
            // null and the band reports false.
            if (m_title != null)
            {
                strTitle = m_title.m_strTitleText;

                return m_bShowInLegendBox;
            }

            strTitle = null;

            return false;
        }


        /// <summary>
        /// Get title color.
        /// </summary>
        /// <returns></returns>
        internal override ColorRD GetColor()
        {
            // Title draw color, or the default ColorRD value when there is no title.
            if (m_title != null)
            {
                return m_title.m_colorToDraw;
            }
            else
            {
                return default;
            }
        }


        /// <summary>
        /// Get series title.
        /// </summary>
        /// <returns></returns>
        internal override SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }


       












        /// <summary>
        /// Children are disposed only on the disposing path, but their references are nulled on
        /// both paths, so the band drops them before the base dispose either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }

                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }


                if (m_title != null)
                {
                    m_title.Dispose();
                }
            }

            m_fill = null;

            m_fillLegendIcon = null;

            m_dataSource = null;

            m_drawDataArea = null;

            m_title = null;

            base.Dispose(disposing);
        }











        /// <summary>
        /// Disposes the current title before taking the new one, unless both are the same instance;
        /// a null title is kept as null.
        /// </summary>
        private void SetTitle(SeriesTitle newTitle)
        {
            if (m_title == newTitle)
            {
                return;
            }

            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = newTitle;

            if (m_title != null)
            {
                m_title.AssignParent(this);
            }
        }


        /// <summary>
        /// Follows the same replacement pattern as SetTitle, except that a null value leads to a
        /// fresh default fill, so the band is never left without a fill.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fill == value)
            {
                return;
            }

            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = value;

            if (m_fill != null)
            {
                m_fill.AssignParent(this);
            }
            else
            {
                InitializeFillXY();
            }
        }


        /// <summary>
        /// Stores the UI color and derives the rendering color from it; OnDeserialized calls this
        /// to rebuild the copy that is not serialized.
        /// </summary>
        private void SetBorderColor(System.Drawing.Color value)
        {
            m_colorBorderUI = value;

            m_line_color = ExtensionsClass.FromColor(m_colorBorderUI);
        }





        /// <summary>
        /// Clamps each edge into [m_dMinLimit, m_dMaxLimit] on its own and never reorders them.
        /// With limits 0 and 10, begin -5 and end 15 become 0 and 10, and begin 12 with end 3
        /// becomes 10 and 3.
        /// </summary>
        private void CheckValues()
        {
            if (m_dValueBegin < m_dMinLimit)
            {
                m_dValueBegin = m_dMinLimit;
            }

            if (m_dValueEnd < m_dMinLimit)
            {
                m_dValueEnd = m_dMinLimit;
            }

            if (m_dValueEnd > m_dMaxLimit)
            {
                m_dValueEnd = m_dMaxLimit;
            }

            if (m_dValueBegin > m_dMaxLimit)
            {
                m_dValueBegin = m_dMaxLimit;
            }

        }













        /// <summary>
        /// OnDeserialized.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The formatter neither restores nor re-initializes non-serialized fields, so the
            // caches, snapshots and flags are reset here. Without this the rectangle lists would
            // be null when hit testing reads them.
            m_rcHorizontalBorder = new List<RectangleRD>();

            m_rcVerticalBorder = new List<RectangleRD>();

            m_rcBorder = RectangleRD.Empty;

            // The snapshots stay NaN until the next drag or resize captures real values.
            m_dValueBeginSaved = double.NaN;

            m_dValueEndSaved = double.NaN;

            m_bFirstTimePaint = true;

            m_fTempTitleOffsetXpx = -1.0f;


            // Rebuilds m_line_color from the deserialized UI color.
            SetBorderColor(m_colorBorderUI);


            // These lines assume the fill was serialized non-null.
            if (m_title != null)
            {
                m_title.m_colorToDraw = ExtensionsClass.FromColor(m_title.m_colorUI);
            }

            // The fill's drawing colors are rebuilt from its serialized UI colors, in the same way
            // as the title's color above.
            m_fill.m_colorToDraw = ExtensionsClass.FromColor(m_fill.m_colorUI);

            m_fill.m_colorGradientToDraw = ExtensionsClass.FromColor(m_fill.m_colorGradientUI);
        }















        /// <summary>
        /// Assign parent for child object.
        /// </summary>
        /// <param name="parent"></param>
        internal override bool AssignParent(IChartNodeInt parent)
        {
            // Reparents the title and the fill, creating a default for whichever is null. The
            // result ORs the base result with each child's result, so it reports a change if any
            // of them changed.
            bool datapivotsubsetindex_changed = base.AssignParent(parent);


            if (m_title == null)
            {
                InitializeTitleXY();
            }
            else 
            {
                datapivotsubsetindex_changed |= m_title.AssignParent(this);
            }


            if (m_fill == null)
            {
                InitializeFillXY();
            }
            else 
            {
                datapivotsubsetindex_changed |= m_fill.AssignParent(this);
            }


            return datapivotsubsetindex_changed;
        }





        /// <summary>
        /// Clear.
        /// </summary>
        public override void Clear()
        {
        }









        /// <summary>
        /// Sets the begin and end values of a band.
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        public void SetValues(double begin, double end)
        {
            // Both values are stored before clamping, so one ValuesChanged covers the pair; the
            // old values are taken first so ValuesHaveChanged can tell whether anything moved.
            double valueBeginOld = m_dValueBegin;
            double valueEndOld = m_dValueEnd;

            m_dValueBegin = begin;
            m_dValueEnd = end;

            // Clamping happens only when limits are on; otherwise any pair, including begin
            // greater than end, is stored as given.
            if (m_bUseLimits) CheckValues();

            ValuesHaveChanged(valueBeginOld, valueEndOld);
        }





        /// <summary>
        /// Raises ValuesChanged and requests a redraw only when begin or end differs from the given
        /// old value. A handler sees the values already stored, and can affect only rendering,
        /// through CancelRendering.
        /// </summary>
        private void ValuesHaveChanged(double valueBeginOld, double valueEndOld)
        {
            if (valueBeginOld != m_dValueBegin || valueEndOld != m_dValueEnd)
            {

                uint changeFlags = (uint)PropertyChangeFlags.STYLE;

                bool cancel = false;

                if (ValuesChanged != null)
                {
                    ValuesChangedEventArgs ev = new ValuesChangedEventArgs();

                    ev.CancelRendering = cancel;
                    ev.NewBeginValue = m_dValueBegin;
                    ev.NewEndValue = m_dValueEnd;
                    ev.Band = this;

                    ValuesChanged(this, ev);

                    cancel = ev.CancelRendering;
                }


                if (cancel)
                {
                    // A cancelled rendering adds the INVISIBLE flag to the STYLE change.
                    changeFlags |= (uint)PropertyChangeFlags.INVISIBLE;
                }

                // The redraw request is sent whether or not a ValuesChanged handler is attached.
                old_PropertyChanged( this, this, changeFlags, "");
            }
        }















        /// <summary>
        /// Free all created (graphics) objects.
        /// </summary>
        internal override void FreeDrawData(bool disposing = false)
        {


            // Base draw data is freed first, then the title's and the fill's, and
            // m_bFirstTimePaint is set so the next paint is treated as the first one.
            base.FreeDrawData(disposing);


            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (m_fill != null)
            {
                m_fill.ATConstruct();
            }


            m_bFirstTimePaint = true;
        }








        /// <summary>
        /// Frees only legend drawing resources: the legend area draw data, and the legend icon
        /// fill, which is disposed and nulled.
        /// </summary>
        internal override void FreeLegendDrawData()
        {


            base.FreeLegendDrawData();


            DrawData.DisposeAndNull(ref m_drawDataArea);


            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();

                m_fillLegendIcon = null;
            }
        }










        /// <summary>
        /// mouse over move cursors
        /// </summary>
        public override void SetProperCursor()
        {

            // Picks the cursor from the interaction state. Move cursors are used while dragging or
            // hovering a movable body: north-south for Y binding, west-east for X. Split cursors
            // are used while resizing or over an edge, and the default cursor otherwise. Nothing
            // is set when interaction is off or when both move and resize are disallowed.
            if (m_bUserInteraction == false || (m_bAllowResizeByUser == false && m_bAllowMoveByUser == false))
            {
                return;
            }


            if (m_bAllowMoveByUser == true && m_enumInteractionState == InteractionState.Drag)
            {
                if (m_enumBinding == AxisBinding.YAxis)
                {
                    SetChartCursor(MouseCursors.SizeNS);
                }
                else
                {
                    SetChartCursor(MouseCursors.SizeWE);
                }
            }
            else
            if (m_bAllowResizeByUser == true && m_enumInteractionState == InteractionState.Resize)
            {
                if (m_enumBinding == AxisBinding.YAxis)
                {
                    SetChartCursor(MouseCursors.HSplit);
                }
                else
                {
                    SetChartCursor(MouseCursors.VSplit);
                }
            }
            else 
            if (m_enumInteractionState == InteractionState.Selecting || m_enumInteractionState == InteractionState.Selected)
            {
                // While selecting or selected, the edge flag left by the last border test decides
                // between the split cursor and the move cursor.
                if (m_bAllowResizeByUser == true && m_bIsOverBorder == true)
                {
                    if (m_enumBinding == AxisBinding.YAxis)
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                }
                else
                {
                    if (m_bAllowMoveByUser == true)
                    {
                        if (m_enumBinding == AxisBinding.YAxis)
                        {
                            SetChartCursor(MouseCursors.SizeNS);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.SizeWE);
                        }
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
            }
            else 
            if (m_enumInteractionState == InteractionState.IdleOver)
            {
                // Hover runs a fresh border test at the pointer; without event args it tests the
                // fixed point (-10, -10) instead.
                bool bIsOverBorderLeft = false, bIsOverBorderRight = false;

                if (m_userInteractiveDeviceEventArgs != null)
                {
                    IsOverBorder(this.m_iMouseX, this.m_iMouseY, ref bIsOverBorderLeft, ref bIsOverBorderRight);
                }
                else
                {
                    IsOverBorder(-10, -10, ref bIsOverBorderLeft, ref bIsOverBorderRight);
                }


                if (m_bAllowResizeByUser == true && (bIsOverBorderLeft || bIsOverBorderRight))
                {
                    if (m_enumBinding == AxisBinding.YAxis)
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                }
                else
                {
                    if (m_bAllowMoveByUser == true)
                    {
                        if (m_enumBinding == AxisBinding.YAxis)
                        {
                            SetChartCursor(MouseCursors.SizeNS);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.SizeWE);
                        }
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
            }


        }











        /// <summary>
        /// Checks if given position (in pixels) is over the series item or any of its components.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A hidden band is never hit. An edge hit counts first; otherwise X binding tests each
            // stored horizontal and vertical border rectangle, inclusive on all sides, and Y
            // binding tests m_rcBorder.
            if (m_bVisible == false)
            {
                return false;
            }


            if (useDIP)
            {
                // Converts x and y from device-independent units to pixels before any test.
                UserInteractiveObject.ConvertToPIX(ref x, ref y);
            }

            var areaSide = IsOverBorder(x, y);

            if (areaSide != OverBorderStatus.None)
            {
                return true;
            }


            if (m_enumBinding == AxisBinding.XAxis)
            {
                foreach (var r in m_rcHorizontalBorder)
                {
                    if (x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom)
                    {
                        return true;
                    }
                }

                foreach (var r in m_rcVerticalBorder)
                {
                    if (x >= r.X && x <= r.Right && y >= r.Y && y <= r.Bottom)
                    {
                        return true;
                    }
                }

                return false;
            }

            if (m_rcBorder.X <= x && x <= m_rcBorder.Right && m_rcBorder.Top <= y && y <= m_rcBorder.Bottom)
            {
                return true;
            }

            return false;
        }












        /// <summary>
        /// Checks which resize border, if any, the given position (in pixels) is over.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public virtual OverBorderStatus IsOverBorder(int x, int y)
        {
            // Public wrapper over the private edge test. Hidden bands return None, and Left is
            // checked before Right.
            if (m_bVisible == false)
            {
                return OverBorderStatus.None;
            }


            bool left = false, right = false;

            IsOverBorder(x, y, ref left, ref right);

            if (left)
            {
                return OverBorderStatus.Left;
            }

            if (right)
            {
                return OverBorderStatus.Right;
            }


            return OverBorderStatus.None;
        }











        /// <summary>
        /// Handles user interactive device movement: dragging and resizing of the band.
        /// </summary>
        internal override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs uide, UserInteractiveDeviceEventType eventType, UserInteraction configureUserInteractionFeatures, bool bIsInsideClip, bool calledFromMouseDown, bool bShiftPressed)
        {
            // Processes one pointer event and returns whether the chart should update. A hidden or
            // non-interactive band drops to Idle with all hover and edge flags cleared.
            if (m_bVisible == false || m_bUserInteraction == false)
            {
                m_enumInteractionState = InteractionState.Idle;

                m_bUserMouseIsOver = false;

                m_bIsOverBorder = false;
                m_bIsOverBorderRight = false;
                m_bIsOverBorderLeft = false;

                return false;
            }



            // If base handling asks for an update while the state stays Idle, processing ends with
            // false and none of the drag or resize handling below runs.
            bool update = base.UserInteractiveDeviceMoved(uide, eventType, configureUserInteractionFeatures, bIsInsideClip, calledFromMouseDown, bShiftPressed);


            if (update == true && m_enumInteractionState == InteractionState.Idle)
            {
                return false;
            }

            bool is_over_left = false, is_over_right = false;






            //Drag

            if (m_bAllowMoveByUser == true && m_enumInteractionState == InteractionState.Selecting &&
                eventType == UserInteractiveDeviceEventType.Moved && m_iMouseDragDistanceTolerance < (Math.Abs(m_iDragStartPositionX - m_iMouseX) + Math.Abs(m_iDragStartPositionY - m_iMouseY)))
            {
                // A drag starts once a pointer move while selecting exceeds the tolerance. From a
                // press at (100, 50), a move to (104, 52) travels 4 + 2 = 6 > 5 and starts a drag;
                // a move to (103, 51) travels 4 and does not.
                m_enumInteractionState = InteractionState.Drag;

                SetItemDragStartPosition();
            }









            // Resize

            if (m_bAllowResizeByUser == true && IsOverBorder(m_iDragStartPositionX, m_iDragStartPositionY) != OverBorderStatus.None &&
                (m_enumInteractionState == InteractionState.Selecting &&
                (m_iMouseDragDistanceTolerance < (Math.Abs(m_iDragStartPositionX - m_iMouseX) + Math.Abs(m_iDragStartPositionY - m_iMouseY)))))
            {
                // A resize starts only from Selecting, under the same tolerance, when the press
                // point lies on an edge. If moving is allowed, the drag test above has already
                // left Selecting, so this branch does not fire. The public IsOverBorder call still
                // runs and can update m_bIsOverBorder from the press point, which the
                // Drag-or-Resize choice below reads.
                SetItemDragStartPosition();


                m_enumInteractionState = InteractionState.Resize;
            }








            if (m_enumInteractionState == InteractionState.Resize)
            {
                // In Resize the edge sides are taken from the press point, not the current
                // pointer, so the chosen edge stays fixed while the pointer moves away from it.
                IsOverBorder(m_iDragStartPositionX, m_iDragStartPositionY, ref is_over_left, ref is_over_right);

                m_bIsOverBorder = is_over_left || is_over_right;

                if (m_bIsOverBorder == true)
                {
                    m_bIsOverBorderLeft = is_over_left;
                    m_bIsOverBorderRight = is_over_right;
                }
            }







            // In the remaining states, such as hover, the edge test runs at the current pointer
            // and refreshes m_bIsOverBorder and the local sides.
            if (m_enumInteractionState != InteractionState.Idle && m_enumInteractionState != InteractionState.Selecting && m_enumInteractionState != InteractionState.Drag && m_enumInteractionState != InteractionState.Resize)
            {
                IsOverBorder(this.m_iMouseX, this.m_iMouseY, ref is_over_left, ref is_over_right);
            }









            if (m_enumInteractionState == InteractionState.Resize || m_enumInteractionState == InteractionState.Drag)
            {

                // On the first event in Drag or Resize the values are snapshotted and the final
                // mode is chosen. The state becomes Resize when m_bIsOverBorder is set and
                // resizing is allowed, with the sides taken from the locals; otherwise Drag when
                // moving is allowed; otherwise it is left as it is.
                if (m_enumInteractionStateOld != m_enumInteractionState)
                {

                    update = true;

                    m_dValueBeginSaved = this.m_dValueBegin;

                    m_dValueEndSaved = this.m_dValueEnd;




                    if (m_bIsOverBorder == true && m_bAllowResizeByUser)
                    {
                        m_bIsOverBorderLeft = is_over_left;

                        m_bIsOverBorderRight = is_over_right;

                        m_enumInteractionState = InteractionState.Resize;
                    }
                    else if (m_bAllowMoveByUser == true)
                    {
                        m_enumInteractionState = InteractionState.Drag;
                    }
                }
            }







            if (m_enumInteractionState == InteractionState.Release)
            {
                // Release forces an update and clears the edge sides, so the next resize must
                // detect its edge again.
                update = true;

                if (bIsInsideClip == false)
                {
                    // Outside the clip area the cursor goes back to default; SetProperCursor,
                    // which runs later for the same case, has no branch for Release and leaves the
                    // cursor as set here.
                    SetChartCursor(MouseCursors.Default);
                }


                m_bIsOverBorderLeft = false;

                m_bIsOverBorderRight = false;
            }







            if (m_enumInteractionState == InteractionState.Drag)
            {
                // Drag moves both edges together. Each case below computes candidate values from
                // the snapshot and the pointer offset since the press, and SetValues then stores
                // them, clamps them when limits are on and raises ValuesChanged.
                update = true;


                // Both values start at the current values. If the bound axis is null, or the X
                // conversions fail, SetValues leaves the band where it is.
                double dMouseDragValueBegin = m_dValueBegin;
                double dMouseDragValueEnd = m_dValueEnd;


                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // Linear Y turns the vertical pixel offset into a value offset and
                            // subtracts it from the snapshot, whereas the linear X branch adds its
                            // offset.
                            double delta_in_value = m_chart.m_viewXY.GetAxisValueSize(m_axisY, 0, m_iMouseY - m_iDragStartPositionY, -1, -1);
                            // Band width, which stays constant while limits pin one edge; it is
                            // negative when begin is above end.
                            double d = m_dValueEnd - m_dValueBegin;

                            if (m_bUseLimits == true)
                            {
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    // Begin below end, with limits: whichever edge would cross its
                                    // limit is pinned, and the other follows at width d. With min
                                    // 0, max 10 and a snapshot of 2..5 (d = 3), a shift that would
                                    // give -2..1 yields 0..3, and one that would give 7..12 yields
                                    // 7..10.
                                    if (m_dValueBeginSaved - delta_in_value < m_dMinLimit)
                                    {
                                        dMouseDragValueBegin = m_dMinLimit;
                                    }
                                    else
                                    if (m_dValueEndSaved - delta_in_value > m_dMaxLimit)
                                    {
                                        // End is pinned at max by putting begin at max - d; with
                                        // max 10 and d = 3, begin becomes 7.
                                        dMouseDragValueBegin = m_dMaxLimit - d;
                                    }
                                    else
                                    {
                                        dMouseDragValueBegin = m_dValueBeginSaved - delta_in_value;
                                    }

                                    dMouseDragValueEnd = dMouseDragValueBegin + d;
                                }
                                else
                                {
                                    // Begin above end: begin is checked against max and end
                                    // against min. With a snapshot of 5..2 (d = -3), a shift to
                                    // 12..9 yields 10..7.
                                    if (m_dValueBeginSaved - delta_in_value > m_dMaxLimit)
                                    {
                                        dMouseDragValueBegin = m_dMaxLimit;
                                    }
                                    else
                                    if (m_dValueEndSaved - delta_in_value < m_dMinLimit)
                                    {
                                        // End is pinned at min with a negative d: begin = min - d,
                                        // so with min 0 and d = -3 the band becomes 3..0.
                                        dMouseDragValueBegin = m_dMinLimit - d;
                                    }
                                    else
                                    {
                                        dMouseDragValueBegin = m_dValueBeginSaved - delta_in_value;
                                    }

                                    dMouseDragValueEnd = dMouseDragValueBegin + d;
                                }

                            }
                            else
                            {
                                // Without limits both edges shift by the same value offset.
                                dMouseDragValueBegin = m_dValueBeginSaved - delta_in_value;
                                dMouseDragValueEnd = m_dValueEndSaved - delta_in_value;
                            }
                        }
                        else
                        {
                            // Non-linear Y works in pixels: the snapshot edges are converted to
                            // coordinates, shifted by the pointer's pixel offset and converted
                            // back, so the band keeps its on-screen height rather than its value
                            // width.
                            m_axisY.GetGraphSegmentTopAndHeight(out var graph_segment_top, out var graph_segment_height);

                            float bandBeginCoord = m_chart.m_viewXY.CalcPointXY(0, this.m_dValueBeginSaved, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y;
                            float bandEndCoord = m_chart.m_viewXY.CalcPointXY(0, this.m_dValueEndSaved, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y;
                            int deltaInPix = m_iMouseY - m_iDragStartPositionY;


                            if (m_bUseLimits == true)
                            {
                                // Pixel height of the band; when one edge is pinned, the other is
                                // placed d pixels from the limit's coordinate, which keeps the
                                // on-screen size.
                                float d = bandEndCoord - bandBeginCoord;

                                double dMouseDragValueBegin_notConstrained = m_axisY.CoordToValueNonLog(bandBeginCoord + deltaInPix, graph_segment_top, graph_segment_height);
                                double dMouseDragValueEnd_notConstrained = m_axisY.CoordToValueNonLog(bandEndCoord + deltaInPix, graph_segment_top, graph_segment_height);

                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (dMouseDragValueBegin_notConstrained < m_dMinLimit)
                                    {
                                        dMouseDragValueBegin = m_dMinLimit;

                                        // The min limit's coordinate plus the pixel height gives
                                        // the coordinate where end must sit while begin rests on
                                        // the limit.
                                        float mouseDragValueBegin_forThatLimit = (float)m_chart.m_viewXY.CalcPointXY(0, m_dMinLimit, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y + d;

                                        dMouseDragValueEnd = m_axisY.CoordToValueNonLog(mouseDragValueBegin_forThatLimit, graph_segment_top, graph_segment_height);
                                    }
                                    else
                                    if (dMouseDragValueEnd_notConstrained > m_dMaxLimit)
                                    {
                                        dMouseDragValueEnd = m_dMaxLimit;

                                        float mouseDragValueEnd_forThatLimit = (float)m_chart.m_viewXY.CalcPointXY(0, m_dMaxLimit, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y - d;

                                        // Mirror case: end is pinned at max, and begin is placed d
                                        // pixels before the max limit's coordinate.
                                        dMouseDragValueBegin = m_axisY.CoordToValueNonLog(mouseDragValueEnd_forThatLimit, graph_segment_top, graph_segment_height);
                                    }
                                    else
                                    {
                                        dMouseDragValueBegin = dMouseDragValueBegin_notConstrained;
                                        dMouseDragValueEnd = dMouseDragValueEnd_notConstrained;
                                    }
                                }
                                else
                                {
                                    if (dMouseDragValueBegin_notConstrained > m_dMaxLimit)
                                    {
                                        dMouseDragValueBegin = m_dMaxLimit;

                                        float mouseDragValueBegin_forThatLimit = (float)m_chart.m_viewXY.CalcPointXY(0, m_dMaxLimit, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y + d;

                                        dMouseDragValueEnd = m_axisY.CoordToValueNonLog(mouseDragValueBegin_forThatLimit, graph_segment_top, graph_segment_height);
                                    }
                                    else
                                    if (dMouseDragValueEnd_notConstrained < m_dMinLimit)
                                    {
                                        dMouseDragValueEnd = m_dMinLimit;

                                        float mouseDragValueEnd_forThatLimit = (float)m_chart.m_viewXY.CalcPointXY(0, m_dMinLimit, graph_segment_top, graph_segment_height, m_axisX, m_axisY).Y - d;

                                        dMouseDragValueBegin = m_axisY.CoordToValueNonLog(mouseDragValueEnd_forThatLimit, graph_segment_top, graph_segment_height);
                                    }
                                    else
                                    {
                                        dMouseDragValueBegin = dMouseDragValueBegin_notConstrained;
                                        dMouseDragValueEnd = dMouseDragValueEnd_notConstrained;
                                    }
                                }
                            }
                            else
                            {
                                // Without limits both shifted coordinates are converted straight
                                // back to values.
                                dMouseDragValueBegin = m_axisY.CoordToValueNonLog(bandBeginCoord + deltaInPix, graph_segment_top, graph_segment_height);
                                dMouseDragValueEnd = m_axisY.CoordToValueNonLog(bandEndCoord + deltaInPix, graph_segment_top, graph_segment_height);
                            }
                        }
                    }
                }
                else
                {
                    if (m_axisX != null)
                    {
                        if (m_axisX.m_scaleType == ScaleType.Linear)
                        {
                            double delta_in_value = 0;

                            // With cached X values, the offset is the difference between the
                            // values that CoordToValue_alsoWithCursorSimulation returns for the
                            // current pointer and for the press point.
                            if (m_axisX.XValuesCached != null && m_axisX.XValuesCached.Count > 0)
                            {
                                double new_mouse_value = m_axisX.CoordToValue_alsoWithCursorSimulation(m_iMouseX);
                                double original_mouse_value = 0;

                                original_mouse_value = m_axisX.CoordToValue_alsoWithCursorSimulation(m_iDragStartPositionX);

                                delta_in_value = new_mouse_value - original_mouse_value;
                            }
                            else
                            {
                                // Without cached X values, the pixel offset is converted by
                                // GetAxisValueSize, the same helper the Y branch uses.
                                delta_in_value = m_chart.m_viewXY.GetAxisValueSize(m_axisX, m_iMouseX - m_iDragStartPositionX, 0, -1, -1);
                            }


                            // Width from the current values; the limit handling mirrors the Y
                            // branch, with the offset added instead of subtracted.
                            double d = m_dValueEnd - m_dValueBegin;

                            if (m_bUseLimits == true)
                            {
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    // With min 0, max 10, a snapshot of 2..5 and an offset of -4,
                                    // begin would be -2, so the band becomes 0..3.
                                    if (m_dValueBeginSaved + delta_in_value < m_dMinLimit)
                                    {
                                        dMouseDragValueBegin = m_dMinLimit;
                                    }
                                    else
                                    if (m_dValueEndSaved + delta_in_value > m_dMaxLimit)
                                    {
                                        dMouseDragValueBegin = m_dMaxLimit - d;
                                    }
                                    else
                                        dMouseDragValueBegin = m_dValueBeginSaved + delta_in_value;
                                    dMouseDragValueEnd = dMouseDragValueBegin + d;
                                }
                                else
                                {
                                    if (m_dValueBeginSaved + delta_in_value > m_dMaxLimit)
                                    {
                                        dMouseDragValueBegin = m_dMaxLimit;
                                    }
                                    else
                                    if (m_dValueEndSaved + delta_in_value < m_dMinLimit)
                                    {
                                        // With a snapshot of 5..2 (d = -3) and an offset of -4,
                                        // end would be -2, so begin becomes 0 - (-3) = 3 and end
                                        // 0.
                                        dMouseDragValueBegin = m_dMinLimit - d;
                                    }
                                    else
                                        dMouseDragValueBegin = m_dValueBeginSaved + delta_in_value;
                                    dMouseDragValueEnd = dMouseDragValueBegin + d;
                                }

                            }
                            else
                            {
                                // Without limits the same value offset is added to both snapshot
                                // edges.
                                dMouseDragValueBegin = m_dValueBeginSaved + delta_in_value;
                                dMouseDragValueEnd = m_dValueEndSaved + delta_in_value;
                            }
                        }
                        else
                        {
                            // Non-linear X also works in pixels, truncating coordinates to whole
                            // pixels for CoordToValue.
                            int deltaInPix = m_iMouseX - m_iDragStartPositionX;

                            float bandBeginCoord = m_axisX.ValueToCoord(m_dValueBeginSaved);
                            float bandEndCoord = m_axisX.ValueToCoord(m_dValueEndSaved);

                            double mouseDragValueBegin_notConstrained = 0;
                            double mouseDragValueEnd_notConstrained = 0;

                            // Both edge conversions must succeed; if either fails, the candidates
                            // keep the current values and the band does not move on this event.
                            if (m_axisX.CoordToValue((int)bandBeginCoord + deltaInPix, out mouseDragValueBegin_notConstrained) == true &&
                                m_axisX.CoordToValue((int)bandEndCoord + deltaInPix, out mouseDragValueEnd_notConstrained) == true)
                            {
                                if (m_bUseLimits == true)
                                {
                                    // Pixel width of the band; the partner of a pinned edge is
                                    // placed d pixels from the limit coordinate and converted
                                    // back.
                                    float d = bandEndCoord - bandBeginCoord;

                                    if (m_dValueBegin < m_dValueEnd)
                                    {
                                        if (mouseDragValueBegin_notConstrained < m_dMinLimit)
                                        {
                                            dMouseDragValueBegin = m_dMinLimit;

                                            float mouseDragValueBegin_forThatLimit = m_axisX.ValueToCoord(m_dMinLimit) + d;
                                            double mouseDragValueBegin = 0;
                                            // If this conversion fails, only the clamped edge gets
                                            // a real value and the other keeps its current value.
                                            if (m_axisX.CoordToValue((int)mouseDragValueBegin_forThatLimit, out mouseDragValueBegin) == true)
                                            {
                                                dMouseDragValueEnd = mouseDragValueBegin;
                                            }
                                        }
                                        else
                                        if (mouseDragValueEnd_notConstrained > m_dMaxLimit)
                                        {
                                            dMouseDragValueEnd = m_dMaxLimit;

                                            float mouseDragValueEnd_forThatLimit = m_axisX.ValueToCoord(m_dMaxLimit) - d;
                                            double mouseDragValueEnd = 0;
                                            if (m_axisX.CoordToValue((int)mouseDragValueEnd_forThatLimit, out mouseDragValueEnd) == true)
                                            {
                                                dMouseDragValueBegin = mouseDragValueEnd;
                                            }
                                        }
                                        else
                                        {
                                            // Inside the limits both unconstrained values are
                                            // used.
                                            dMouseDragValueBegin = mouseDragValueBegin_notConstrained;
                                            dMouseDragValueEnd = mouseDragValueEnd_notConstrained;
                                        }
                                    }
                                    else
                                    {
                                        if (mouseDragValueBegin_notConstrained > m_dMaxLimit)
                                        {
                                            dMouseDragValueBegin = m_dMaxLimit;

                                            float mouseDragValueBegin_forThatLimit = m_axisX.ValueToCoord(m_dMaxLimit) + d;
                                            double mouseDragValueBegin = 0;
                                            if (m_axisX.CoordToValue((int)mouseDragValueBegin_forThatLimit, out mouseDragValueBegin) == true)
                                            {
                                                dMouseDragValueEnd = mouseDragValueBegin;
                                            }
                                        }
                                        else
                                        if (mouseDragValueEnd_notConstrained < m_dMinLimit)
                                        {
                                            dMouseDragValueEnd = m_dMinLimit;

                                            float mouseDragValueEnd_forThatLimit = m_axisX.ValueToCoord(m_dMinLimit) - d;
                                            double mouseDragValueEnd = 0;
                                            if (m_axisX.CoordToValue((int)mouseDragValueEnd_forThatLimit, out mouseDragValueEnd) == true)
                                            {
                                                dMouseDragValueBegin = mouseDragValueEnd;
                                            }
                                        }
                                        else
                                        {
                                            dMouseDragValueBegin = mouseDragValueBegin_notConstrained;
                                            dMouseDragValueEnd = mouseDragValueEnd_notConstrained;
                                        }
                                    }
                                }
                                else
                                {

                                    dMouseDragValueBegin = mouseDragValueBegin_notConstrained;

                                    dMouseDragValueEnd = mouseDragValueEnd_notConstrained;
                                }


                            }
                        }
                    }
                }


                // Both edges are stored in one call, so the limits and ValuesChanged handle them
                // as a pair.
                SetValues(dMouseDragValueBegin, dMouseDragValueEnd);

            }

















            //Resize

            if (m_enumInteractionState == InteractionState.Resize)
            {
                // A resize moves only the edge chosen at the start, begin for left and end for
                // right, through the ValueBegin or ValueEnd setter, which clamps with limits and
                // raises ValuesChanged. The edges are not reordered, so moving one past the other
                // leaves begin above end.
                update = true;



                if (m_enumBinding == AxisBinding.YAxis)
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // Linear Y subtracts the value offset of the vertical pixel movement
                            // from the snapshot edge, the same sign rule as the Y drag.
                            double delta_in_value = m_chart.m_viewXY.GetAxisValueSize(m_axisY, 0, m_iMouseY - m_iDragStartPositionY, -1, -1);



                            if (m_bIsOverBorderLeft == true)
                            {
                                ValueBegin = (m_dValueBeginSaved - delta_in_value);
                            }
                            else
                            if (m_bIsOverBorderRight == true)
                            {
                                ValueEnd = (m_dValueEndSaved - delta_in_value);
                            }
                        }
                        else
                        {
                            double dMouseValue = 0;

                            // Non-linear Y takes the value under the pointer directly.
                            m_axisY.CoordToValue(m_iMouseY, out dMouseValue, false);


                            if (m_bIsOverBorderLeft == true)
                            {
                                ValueBegin = dMouseValue;
                            }
                            else
                            if (m_bIsOverBorderRight == true)
                            {
                                ValueEnd = dMouseValue;
                            }
                        }
                    }
                }
                else
                {
                    if (m_axisX != null)
                    {
                        if (m_axisX.m_scaleType == ScaleType.Linear)
                        {
                            if (m_axisX.XValuesCached != null && m_axisX.XValuesCached.Count > 0)
                            {
                                double new_mouse_value = 0;

                                // With cached X values the edge jumps to the value under the
                                // pointer, and a NaN result leaves it unchanged.
                                new_mouse_value = m_axisX.CoordToValue_alsoWithCursorSimulation(m_iMouseX);

                                if (!Double.IsNaN(new_mouse_value))
                                {

                                    if (m_bIsOverBorderLeft == true)
                                    {
                                        ValueBegin = (new_mouse_value);
                                    }
                                    else
                                    if (m_bIsOverBorderRight == true)
                                    {
                                        ValueEnd = (new_mouse_value);
                                    }
                                }
                            }
                            else
                            {
                                // The offset is measured as press minus pointer and then
                                // subtracted from the snapshot edge, the reverse of the drag code,
                                // which measures pointer minus press and adds it.
                                double delta_in_value = m_chart.m_viewXY.GetAxisValueSize(m_axisX, m_iDragStartPositionX - m_iMouseX, 0, -1, -1);


                                if (m_bIsOverBorderLeft == true)
                                {
                                    ValueBegin = (m_dValueBeginSaved - delta_in_value);
                                }
                                else
                                if (m_bIsOverBorderRight == true)
                                {
                                    ValueEnd = (m_dValueEndSaved - delta_in_value);
                                }
                            }
                        }
                        else
                        {
                            double dValue = 0;

                            // Non-linear X uses the value under the pointer and skips NaN results.
                            m_axisX.CoordToValue(m_iMouseX, out dValue, false);

                            if (!Double.IsNaN(dValue))
                            {
                                if (m_bIsOverBorderLeft == true)
                                {
                                    ValueBegin = (dValue);
                                }
                                else
                                if (m_bIsOverBorderRight == true)
                                {
                                    ValueEnd = (dValue);
                                }
                            }
                        }
                    }
                }
            }


            // Outside the clip area the cursor is refreshed here.
            if (bIsInsideClip == false)
            {
                SetProperCursor();
            }


            // Any state change in this event marks the band as having taken the pointer.
            if (m_enumInteractionStateOld != m_enumInteractionState)
            {
                m_bUserMouseTookElement = true;
            }


            return update;
        }









        /// <summary>
        /// Checks which part of resize border is over.
        /// </summary>
        private void IsOverBorder(int x, int y, ref bool left, ref bool right)
        {

            // Sets left and right to the resize edge the point is on, and updates m_bIsOverBorder.
            // When both axes are present and the base test puts the point outside the series, both
            // flags are cleared and the method returns at once, leaving m_bIsOverBorder as it was.
            // When resizing is disallowed, the flags are left as passed in.
            if (m_axisX != null && m_axisY != null && base.IsPositionOver(x, y) == false)
            {
                left = false;

                right = false;

                return;
            }







            if (m_bAllowResizeByUser)
            {
                // Edge strip thickness in pixels, taken from ResizeBorderWidth.
                float BorderWidthPix = m_iResizeBorderWidth;

                bool isInverted = false;

                if (m_enumBinding == AxisBinding.XAxis)
                {
                    if (m_axisX != null)
                    {
                        isInverted = m_axisX.m_bReversed;
                    }


                    // X binding: the rectangle with the smallest X and the one with the largest
                    // Right bound the band, and only x is compared against their edge strips.
                    var rcAll = new List<RectangleRD>();

                    rcAll.AddRange(m_rcHorizontalBorder);

                    rcAll.AddRange(m_rcVerticalBorder);


                    if (rcAll.Count > 0)
                    {
                        var rectLeft = rcAll[0];
                        var rectRight = rcAll[0];


                        for (int i = 1; i < rcAll.Count; i++)
                        {
                            var rc = rcAll[i];

                            if (rc.X < rectLeft.X)
                            {
                                rectLeft = rc;
                            }

                            if (rectRight.Right < rc.Right)
                            {
                                rectRight = rc;
                            }
                        }


                        // The strips are inclusive and the left one is checked first. With the
                        // left rectangle at X = 100, the right one ending at 300 and a width of 6,
                        // x = 103 is left, x = 297 is right and x = 200 is neither. A rectangle of
                        // zero width never counts.
                        if (0 < rectLeft.Width && x >= rectLeft.X && x <= (rectLeft.X + BorderWidthPix))
                        {
                            left = true;
                        }
                        else 
                        if (0 < rectRight.Width && x >= (rectRight.Right - BorderWidthPix) && x <= rectRight.Right)
                        {
                            right = true;
                        }
                    }
                }
                else
                {
                    // Y binding: with x inside m_rcBorder, the top strip reports right and the
                    // bottom strip reports left, before the adjustments below.
                    if (m_rcBorder.Left <= x && x <= m_rcBorder.Right)
                    {
                        if (y >= m_rcBorder.Y && y <= (m_rcBorder.Y + BorderWidthPix))
                        {
                            right = true;
                        }
                        else if (y >= (m_rcBorder.Bottom - BorderWidthPix) && y <= m_rcBorder.Bottom)
                        {
                            left = true;
                        }


                        if (m_axisY != null)
                        {
                            isInverted = m_axisY.m_bReversed;
                        }
                    }
                }






                if (left || right)
                {
                    m_bIsOverBorder = true;


                    // When begin is above end the side is swapped, because end is then the smaller
                    // value and sits where begin normally would.
                    if (left == true && m_dValueBegin > m_dValueEnd)
                    {
                        left = false;

                        right = true;
                    }
                    else
                    if (right == true && m_dValueBegin > m_dValueEnd)
                    {
                        right = false;

                        left = true;
                    }




                    // A reversed axis flips the screen order of values, so the side flips again.
                    // Only one side is set at this point, so negating both swaps it; begin above
                    // end on a reversed axis therefore returns to the first side.
                    if (isInverted == true)
                    {
                        left = !left;

                        right = !right;
                    }
                }
                else
                {
                    m_bIsOverBorder = false;
                }
            }
        }






        /// <summary>
        /// Trigger actions for this item.
        /// </summary>
        internal override bool InvokePointerEvents()
        {
            // Base pointer events run first; band events are raised only when the base produced no
            // update.
            bool update = base.InvokePointerEvents();

            if (update == false)
            {
                if (m_enumInteractionState == InteractionState.Drag)
                {
                    update = InvokeDraggedByUserEvent();
                }
                else if (m_enumInteractionState == InteractionState.Selecting)
                {
                    // A press that moves the band from hover into Selecting or Resize raises the
                    // button-down event; other events in Resize report ResizedByUser.
                    if (m_enumInteractionStateOld == InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        update = InvokeButtonDownEvent();
                    }
                }
                else if (m_enumInteractionState == InteractionState.Resize)
                {
                    if (m_enumInteractionStateOld == InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                    {
                        update = InvokeButtonDownEvent();
                    }
                    else
                    {
                        update = InvokeResizedByUserEvent();
                    }
                }
            }

            return update;
        }


        /// <summary>
        /// Trigger DraggedByUser event.
        /// </summary>
        protected virtual bool InvokeDraggedByUserEvent()
        {
            // The && skips the DraggedByUser handler when the plot-area pointer-event gate fails.
            return ExtensionsClass.InvokePlotAreaPointerEvents(m_chart, false) && m_chart.InvokeFunctionInTryCatch(DraggedByUser, this, m_userInteractiveDeviceEventArgs.SourceEventArgs);
        }


        /// <summary>
        /// Trigger ResizedByUser event.
        /// </summary>
        protected virtual bool InvokeResizedByUserEvent()
        {
            // A resize is reported only when the values differ from the last reported ones; with
            // no change, nothing is raised and true is returned.
            if (m_dValueBeginTriggered != m_dValueBegin || m_dValueEndTriggered != m_dValueEnd)
            {
                // If the gate fails, false is returned and the remembered values stay, so the same
                // change is reported on a later call.
                if (ExtensionsClass.InvokePlotAreaPointerEvents(m_chart, false) == true)
                {
                    m_dValueBeginTriggered = m_dValueBegin;

                    m_dValueEndTriggered = m_dValueEnd;


                    BandResizedByUserEventArgs ev = new BandResizedByUserEventArgs();

                    ev.Band = this;
                    ev.ValueBegin = m_dValueBegin;
                    ev.ValueEnd = m_dValueEnd;
                    ev.CancelRendering = false;


                    return m_chart.InvokeFunctionInTryCatch(ResizedByUser, this, ev);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }


        public override string ToString()
        {
            // Returns an empty string for every band.
            return "";
        }

        #endregion








        #region Public properties.



        /// <summary>Series title.</summary>
        [Description("Series title.")]
        public SeriesTitle Title
        {
            get
            {
                return m_title;
            }

            set
            {
                // A null title is stored as null, and the STYLE change is raised whether or not
                // the instance changed.
                SetTitle(value);

                old_PropertyChanged(this, this, (uint)PropertyChangeFlags.STYLE);
            }
        }











        /// <summary>
        /// Is the band bound to X or Y axis.
        /// </summary>
        [Description("Is the band bound to X or Y axis.")]
        [DefaultValue(AxisBinding.XAxis)]
        public AxisBinding Binding
        {
            get
            {
                return m_enumBinding;
            }

            set
            {
                // Changing the binding leaves the values as they are, so they are read on the
                // other axis from then on.
                m_enumBinding = value;

                old_PropertyChanged(this, this, (uint)PropertyChangeFlags.STYLE);

            }
        }










        /// <summary>
        /// Use limits for the begin and end of plot area.
        /// </summary>
        [Description("Maximum value for ValueBegin or ValueEnd.")]
        [DefaultValue(false)]
        public bool UseLimits
        {

            get
            {
                return m_bUseLimits;
            }

            set
            {
                // Turning limits on clamps the current values at once; turning them off leaves the
                // values as they are.
                m_bUseLimits = value;

                if (m_bUseLimits == true)
                {
                    double valueBeginOld = m_dValueBegin;

                    double valueEndOld = m_dValueEnd;

                    CheckValues();

                    ValuesHaveChanged(valueBeginOld, valueEndOld);
                }

            }
        }












        /// <summary>
        /// Minimum value.
        /// </summary>
        [Description("Minimum value for ValueBegin or ValueEnd.")]
        [DefaultValue(Double.MinValue)]
        public double MinLimit
        {
            get
            {
                return m_dMinLimit;
            }

            set
            {
                double valueBeginOld = m_dValueBegin;

                double valueEndOld = m_dValueEnd;

                // The new limit is stored even if it is above MaxLimit. With MinLimit 8 and
                // MaxLimit 5, CheckValues leaves both edges at 5, because the max checks run last.
                // No change notification is sent beyond ValuesHaveChanged.
                m_dMinLimit = value;

                if (m_bUseLimits == true)
                {
                    CheckValues();

                    ValuesHaveChanged(valueBeginOld, valueEndOld);
                }

            }
        }














        /// <summary>
        /// Maximum value.
        /// </summary>
        [Description("Maximum value for ValueBegin or ValueEnd.")]
        [DefaultValue(Double.MaxValue)]
        public double MaxLimit
        {
            get
            {
                return m_dMaxLimit;
            }

            set
            {
                double valueBeginOld = m_dValueBegin;

                double valueEndOld = m_dValueEnd;

                m_dMaxLimit = value;

                if (m_bUseLimits == true)
                {
                    CheckValues();

                    ValuesHaveChanged(valueBeginOld, valueEndOld);
                }

                // Unlike MinLimit, this setter sends a property change in every case, after any
                // clamping.
                old_PropertyChanged(this, this);
            }
        }











        /// <summary>
        /// Get or set area fill style.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }

            set
            {
                // A null value installs a default fill through SetFill; the change is flagged as
                // both style and axis arrangement.
                SetFill(value);

                old_PropertyChanged(this, this, (uint)(PropertyChangeFlags.STYLE | PropertyChangeFlags.AXIS_DIVISIONS_AND_ARRANGEMENT));
            }
        }














        /// <summary>
        /// Get or set border width.
        /// </summary>
        [Description("Border width.")]
        [DefaultValue(typeof(double), "1")]
        public double BorderWidth
        {
            get
            {
                return m_dBorderWidth;
            }

            set
            {
                // Negative widths are stored as 0.
                if (value < 0)
                {
                    value = 0;
                }

                m_dBorderWidth = value;

                old_PropertyChanged(this, this, (uint)(PropertyChangeFlags.STYLE | PropertyChangeFlags.AXIS_DIVISIONS_AND_ARRANGEMENT));
            }
        }














        /// <summary>
        /// Get or set border color.
        /// </summary>
        [Description("Border color.")]
        public Color BorderColor
        {
            get
            {
                return m_colorBorderUI;
            }

            set
            {
                // Updates both the UI copy and the rendering copy of the color.
                SetBorderColor(value);

                old_PropertyChanged(this, this, (uint)(PropertyChangeFlags.STYLE | PropertyChangeFlags.AXIS_DIVISIONS_AND_ARRANGEMENT));
            }
        }











        /// <summary>
        /// Get or set band begin value.
        /// </summary>
        [Description("Band begin value.")]
        [DefaultValue(typeof(double), "0")]
        public double ValueBegin
        {
            get
            {
                return m_dValueBegin;
            }

            set
            {


                // Stores begin, clamps both edges if limits are on, then compares the old begin
                // with the new one; the end passed in is its value after clamping.
                double valueBeginOld = m_dValueBegin;

                m_dValueBegin = value;



                if (m_bUseLimits == true)
                {
                    CheckValues();
                }


                ValuesHaveChanged(valueBeginOld, m_dValueEnd);
            }
        }






        /// <summary>
        /// Get or set band end value.
        /// </summary>
        [Description("Band end value.")]
        [DefaultValue(typeof(double), "1")]
        public double ValueEnd
        {
            get
            {
                return m_dValueEnd;
            }

            set
            {


                // Mirror of ValueBegin for the end edge.
                double valueEndOld = m_dValueEnd;

                m_dValueEnd = value;



                if (m_bUseLimits == true)
                {
                    CheckValues();
                }


                ValuesHaveChanged(m_dValueBegin, valueEndOld);
            }
        }















        /// <summary>
        /// Allow a moving the band by user.
        /// </summary>
        [Description("Allows moving the band by user.")]
        [DefaultValue(true)]
        public bool AllowMoveByUser
        {
            get
            {
                return m_bAllowMoveByUser;
            }

            set
            {
                // Read only during pointer handling and cursor choice; setting it requests no
                // redraw.
                m_bAllowMoveByUser = value;
            }
        }












        /// <summary>
        /// Allow a resizing the band by user.
        /// </summary>
        [Description("Allows resizing the band by user.")]
        [DefaultValue(true)]
        public bool AllowResizeByUser
        {
            get
            {
                return m_bAllowResizeByUser;
            }

            set
            {
                // Also gates the edge test: with resizing off, the private IsOverBorder reports no
                // edge.
                m_bAllowResizeByUser = value;
            }
        }









        /// <summary>
        /// Behind.
        /// </summary>
        [Description("Is the band behind line series or on front of it.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get
            {
                return m_bIsBehind;
            }

            set
            {
                // Requests only a STYLE redraw.
                m_bIsBehind = value;

                old_PropertyChanged(this, this, (uint)PropertyChangeFlags.STYLE);

            }
        }









        /// <summary>
        /// Resize border width.
        /// </summary>
        [Description("Band resize border width.")]
        [DefaultValue(6)]
        public int ResizeBorderWidth
        {
            get
            {
                return m_iResizeBorderWidth;
            }

            set
            {
                // There is no range check; the value is used directly as the pixel width of the
                // edge strips, so 0 leaves only the exact edge pixel as a handle.
                m_iResizeBorderWidth = value;

                old_PropertyChanged(this, this);

            }
        }


        #endregion
    }
}
