/*
 * Lets a chart item be dragged with the mouse and turns the pointer position into values on the
 * item's axes. The device-event handler yspxp runs after the highlighting base has handled the
 * event. On every call it checks, in turn, the start, ongoing-drag, end and release stages, moving
 * the state held in xmhzw. A drag starts once the pointer has moved further than a pixel tolerance
 * from (xmiab, xmiac) while the state is Selecting. Each drag step calls SetItemDragPosition,
 * which picks axes by the chart's active view and the owner node xmhzh and stores the result in
 * m_dragPosition. DraggedByUser is raised from InvokeInteractionEvents only while dragging and
 * only when the base raised nothing.
 */
using System.Windows.Input;

namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Arction.RenderingEngine;
    using Arction.RenderingDefinitions;

    using Axes;
    using SeriesXY;
    using SeriesPolar;
    using Isolines;
    using EventMarkers;
    using Views.ViewXY;

    /// <summary>
    /// Draggable class, handles dragging maneuvers of chart object.
    /// </summary>
    [Description("Draggable class, handles dragging maneuvers of chart object.")]
    [Serializable()]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class DraggableObject : HighlightingItemBase
    {
        // Propeties.

        [NonSerialized]        
        protected int m_iMouseDragDistanceTolerance = 5;

        /// <summary>
        /// Only None is tested in this file: any other value lets a drag start even when
        /// AllowDragging is false.
        /// </summary>
        internal enum SecondaryDraggingMode
        {
            None,
            X,
            Y,
            XY
        };
        /// <summary>
        /// Not marked NonSerialized, so it survives serialization; its default is None.
        /// </summary>
        internal SecondaryDraggingMode m_bAllowSecondaryDragging;


        // State.
        [NonSerialized]
        internal bool m_bPositionSetByDragging = false;

        /// <summary>
        /// Holds the last converted drag position. It is NaN until the first SetItemDragPosition
        /// and again after deserialization, and it holds raw pixel coordinates when no axis
        /// conversion applies.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D m_dragPosition = new PointDouble2D(Double.NaN, Double.NaN);

        /// <summary>
        /// Raised from InvokeDraggedEvent through xmhzi.cslso; Dispose drops all subscribers.
        /// </summary>
        [Description("Dragged by user.")]
        virtual public event MouseEventHandler DraggedByUser;


        /// <summary>
        /// The object's own axes. SetItemDragPosition uses m_axisX and m_axisY only when the owner
        /// is neither an XY series nor an axis, and m_axisPolar only when the owner provides no
        /// polar axis.
        /// </summary>
        [NonSerialized]
        internal Arction.Wpf.ChartingMVVM.Axes.AxisX m_axisX = null;
        [NonSerialized]
        internal Arction.Wpf.ChartingMVVM.Axes.AxisY m_axisY = null;        	
        [NonSerialized]
        internal Arction.Wpf.ChartingMVVM.Axes.AxisPolar m_axisPolar = null;
        [NonSerialized]
        internal Arction.Wpf.ChartingMVVM.Axes.AxisSmith m_axisSmith = null;        

        /// <summary>
        /// Gets or sets if allow dragging by user. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if allow dragging by user. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AllowDragging
        {
            get => (bool)GetValue(AllowDraggingProperty);
            set => SetValue(AllowDraggingProperty, value);
        }
        /// <summary>
        /// Defaults to true; every change goes through OnAllowDraggingChanged, which keeps
        /// m_bAllowDragging in step.
        /// </summary>
        public static readonly DependencyProperty AllowDraggingProperty = DependencyProperty.Register(ryehn.relyo(4539), typeof(bool), typeof(DraggableObject), new PropertyMetadata(true, new PropertyChangedCallback(OnAllowDraggingChanged)));
        /// <summary>
        /// Field copy of AllowDragging, read by the event handler instead of calling GetValue.
        /// </summary>
        internal bool m_bAllowDragging = true;

        // Methods.
        public DraggableObject() :
            base()
        {
        }

        public DraggableObject(IChartNode owner) :
            base(owner)
        {
        }

        /// <summary>
        /// Clears the event and the axis references before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DraggedByUser = null;


            m_axisPolar = null;
            m_axisX = null;
            m_axisY = null;
            m_axisSmith = null;

            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserializedDraggableObject(System.Runtime.Serialization.StreamingContext context)
        {
            // NonSerialized fields come back with default values after deserialization (zero here,
            // and a zeroed point), so the tolerance and the NaN position are restored.
            m_iMouseDragDistanceTolerance = 5;
            m_dragPosition = new PointDouble2D(Double.NaN, Double.NaN);
        }

        internal override bool yspxp(UserInteractiveDeviceEventArgs deviceArgs, UserInteractiveDeviceEventType eventType, ryeax target, bool cursorSet, bool handled, bool resize)
        {
            // The base result is kept, so the call reports a change if the base or any stage below
            // made one.
            bool changed = base.yspxp(deviceArgs, eventType, target, cursorSet, handled, resize);

            // Start dragging ?
            if (xmhzw == InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved)
            {
                // Is item dragged ?
                if (m_bAllowDragging || m_bAllowSecondaryDragging != SecondaryDraggingMode.None)
                {
                    // A drag starts when the sum of horizontal and vertical pixel distances from
                    // (xmiab, xmiac) to the mouse exceeds the tolerance. Example with tolerance 5:
                    // moves of 3 and 3 give 6 and start a drag, while moves of 2 and 3 give 5 and
                    // do not. When resize is set, no drag starts and the state becomes Resize
                    // instead.
                    if (resize == false)
                        if (m_iMouseDragDistanceTolerance < (Math.Abs((xmiab) - (m_iMouseX)) + Math.Abs((xmiac) - (m_iMouseY))))
                        {
                            // Drag started.
                            this.xmhzw = InteractionState.Drag; m_bPositionSetByDragging = true;
                            SetItemDragStartPosition();
                        }
                }

                if (resize)
                {
                    // Resize ...
                    this.xmhzw = InteractionState.Resize;
                }

            }

            // End Dragging
            if (xmhzx == InteractionState.Drag && xmhzw != InteractionState.Drag)
            {
                // This block runs when xmhzx is Drag and xmhzw has left Drag. The cursor is reset
                // only if it was not already set for this event, and a last position is computed
                // with FinalPosition true.
                if (!cursorSet)
                    this.SetChartCursor(MouseCursors.Default);

                SetItemDragPosition(m_iMouseX, m_iMouseY, true);

                changed = true;
            }

            // Dragg in action.
            if (xmhzw == InteractionState.Drag)
            {
                // On every drag step, xmiaf and xmiag receive the pixel offset from (xmiab, xmiac)
                // to the current mouse position.
                xmiaf = (m_iMouseX) - (xmiab);
                xmiag = (m_iMouseY) - (xmiac);

                SetItemDragPosition(m_iMouseX, m_iMouseY, false);

                changed = true;
            }

            // Mouse button released.
            if (xmhzx != InteractionState.Unknown && eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Release.
                if (xmhzw != InteractionState.Open && xmhzw != InteractionState.Selected)
                    this.xmhzw = InteractionState.Release;

                // A button-up counts as a change whenever xmhzx is not Unknown; the state becomes
                // Release unless it is Open or Selected.
                changed = true;
            }

            // xmhzy is refreshed from ssbre() at the end of every call, whichever stages ran.
            this.xmhzy = ssbre();

            return changed;
        }

        /// <summary>
        /// Starts from the pixel coordinates, so m_dragPosition keeps raw pixels if no view, axis
        /// or conversion applies; a result is stored at the end in every case.
        /// </summary>
        protected virtual void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            double ValueX = (double)(x);
            double ValueY = (double)(y);
            m_bPositionSetByDragging = true;

            // Conversion happens only when ExtensionsClass.jdpbu(xmhzi, false) returns true.
            if (ExtensionsClass.jdpbu(xmhzi, false))
            {
                if (xmhzi.m_chartType == ActiveView.ViewXY)
                {
                    Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY view = this.xmhzi.m_viewXY;
                    Arction.Wpf.ChartingMVVM.Axes.AxisX axisX = null;
                    Arction.Wpf.ChartingMVVM.Axes.AxisY axisY = null;

                    // Series XY
                    if (xmhzh is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY)
                    {
                        Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY s = xmhzh as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY;

                        // A Band supplies its X axis only when its binding is xy; otherwise axisX
                        // stays null here and falls back to the view's first X axis below.
                        if (s is Arction.Wpf.ChartingMVVM.SeriesXY.Band)
                        {
                            if ((s as Arction.Wpf.ChartingMVVM.SeriesXY.Band).m_enumBinding == Band.BandBinding.xy)
                                axisX = s.m_axisX;
                            axisY = s.m_axisY;
                        }
                        else
                        {
                            axisX = s.m_axisX;
                            axisY = s.m_axisY;
                        }

                    }
                    else if (xmhzh is Arction.Wpf.ChartingMVVM.Axes.AxisX)
                    {
                        axisX = xmhzh as Arction.Wpf.ChartingMVVM.Axes.AxisX;
                    }
                    else if (xmhzh is Arction.Wpf.ChartingMVVM.Axes.AxisY)
                    {
                        axisY = xmhzh as Arction.Wpf.ChartingMVVM.Axes.AxisY;
                    }
                    else
                    {
                        // Default values, the object's own axes.
                        axisX = m_axisX;
                        axisY = m_axisY;
                    }

                    // Any axis still missing falls back to the view's first axis of that kind.
                    // Example: an owner that is an AxisY leaves axisX null, so view.m_listXAxes[0]
                    // is used.
                    if (axisX == null)
                        axisX = (view.m_listXAxes != null && 0 < view.m_listXAxes.Count) ? view.m_listXAxes[0] : null;

                    if (axisY == null)
                        axisY = (view.m_listYAxes != null && 0 < view.m_listYAxes.Count) ? view.m_listYAxes[0] : null;

                    // If either axis is still missing, as in a view with no axes, the pixel values
                    // are kept.
                    if (axisX != null && axisY != null)
                    {
                        // *** Orientation is X or Y ***
                        if (this is EventMarkers.ChartEventMarker)
                        {
                            EventMarkers.ChartEventMarker cem = this as EventMarkers.ChartEventMarker;
                            // A ChartEventMarker clips X when it clips inside the graph or inside
                            // the X range, and a SeriesEventMarker only by its graph clip flag.
                            // Other items, and the Y conversion, never clip.
                            axisX.CoordToValue(x, out ValueX, cem.m_bClipInsideGraph || cem.m_bClipInsideXRange, false);
                        }
                        else if (this is EventMarkers.SeriesEventMarker)
                        {
                            EventMarkers.SeriesEventMarker sem = this as EventMarkers.SeriesEventMarker;
                            axisX.CoordToValue(x, out ValueX, sem.m_bClipInsideGraph, false);
                        }
                        else
                        {
                            axisX.CoordToValue(x, out ValueX, false, false);
                        }

                        axisY.CoordToValue(y, out ValueY, false);
                    }
                }
                else if (xmhzi.m_chartType == ActiveView.ViewPolar)
                {
                    // *** Orientation is Angle or Amplitude ***
                    Arction.Wpf.ChartingMVVM.Axes.AxisPolar polarAxis = this.m_axisPolar;

                    // A polar axis from the owner, or the axis of an owning polar series or
                    // sector, takes precedence over m_axisPolar.
                    if (xmhzh is Arction.Wpf.ChartingMVVM.Axes.AxisPolar)
                    {
                        polarAxis = xmhzh as Arction.Wpf.ChartingMVVM.Axes.AxisPolar;
                    }
                    else if (xmhzh is Arction.Wpf.ChartingMVVM.SeriesPolar.SeriesBasePolar)
                    {
                        polarAxis = (xmhzh as Arction.Wpf.ChartingMVVM.SeriesPolar.SeriesBasePolar).m_axisPolar;
                    }
                    else if (xmhzh is Arction.Wpf.ChartingMVVM.SeriesPolar.Sector)
                    {
                        polarAxis = (xmhzh as Arction.Wpf.ChartingMVVM.SeriesPolar.Sector).m_axisPolar;
                    }

                    if (polarAxis != null)
                    {
                        // dRadius is half of polarAxis.xmjng and is passed to iawko together with
                        // the pixel point.
                        double dRadius = polarAxis.xmjng / 2d;

                        if (this is Arction.Wpf.ChartingMVVM.Titles.PolarSectorTitle)
                        {
                            var pssTitle = this as Arction.Wpf.ChartingMVVM.Titles.PolarSectorTitle;

                            // A PolarSectorTitle subtracts its point offset from the pixel
                            // position before conversion.
                            x -= pssTitle.m_pointOffset.m_iX;
                            y -= pssTitle.m_pointOffset.m_iY;
                        }

                        polarAxis.iawko(x, y, dRadius, out ValueX, out ValueY, false);

                        // For a Sector owner, the X value is made relative to the sector's begin
                        // angle. Example: a begin angle of 30 and a converted value of 75 give 45.
                        if (xmhzh is Arction.Wpf.ChartingMVVM.SeriesPolar.Sector)
                            ValueX -= ((this.xmhzh as Arction.Wpf.ChartingMVVM.SeriesPolar.Sector).m_dBeginAngle);
                    }
                }
                else if (xmhzi.m_chartType == ActiveView.ViewSmith)
                {
                    // Smith views use the view's own axis, not m_axisSmith, and throw
                    // ArgumentException when that axis is null.
                    Arction.Wpf.ChartingMVVM.Axes.AxisSmith axis = this.xmhzi.m_viewSmith.Axis;

                    if (axis == null) throw new System.ArgumentException(ryehn.relyo(4564));

                    axis.CoordToValue(x, y, out ValueX, out ValueY, false);
                }
            }

            m_dragPosition = new PointDouble2D(ValueX, ValueY);
        }

        /// <summary>
        /// Shows a hand cursor while dragging and the default cursor otherwise, except in Resize,
        /// where the cursor set by the base is left alone.
        /// </summary>
        public override void SetProperCursor()
        {
            base.SetProperCursor();

            if (xmhzw == InteractionState.Drag)
            {
                this.SetChartCursor(MouseCursors.Hand);
            }
            else if (xmhzw != InteractionState.Resize)
            {
                this.SetChartCursor(MouseCursors.Default);
            }
        }

        internal override bool InvokeInteractionEvents()
        {
            // The dragged event is tried only when the base raised nothing, so base interaction
            // events take precedence.
            bool invoked = base.InvokeInteractionEvents();
            if (invoked == false)
            {
                if (xmhzw == InteractionState.Drag)
                    return InvokeDraggedEvent();
            }

            return invoked;
        }

        public void ResetLocation()
        {
            // Clears the dragged flag, then calls yspxn(this, this, 0, "") on the object itself.
            m_bPositionSetByDragging = false;
            yspxn(this, this, 0, "");
        }

        protected virtual bool InvokeDraggedEvent()
        {
            // Returns false without raising anything when jdpbu(xmhzi, false) is false; otherwise
            // it returns the boolean that cslso yields for the sender and xmiaa.ixalh.
            if (ExtensionsClass.jdpbu(xmhzi, false))
            {
                object[] eventParams = { this, xmiaa.ixalh };
                return (bool)xmhzi.cslso(DraggedByUser, eventParams);
            }

            return false;

        }

        protected virtual bool SetAllowDragging(bool value)
        {
            // Returns false when the value is unchanged, so the property callback skips ckvgs;
            // disabling dragging also clears m_bPositionSetByDragging.
            if (m_bAllowDragging == value)
                return false;

            m_bAllowDragging = value;

            if (m_bAllowDragging == false)
                m_bPositionSetByDragging = false;

            return true;
        }


        internal static void OnAllowDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DraggableObject draggableObject = (DraggableObject)d;
            var newValue = (bool)e.NewValue;

            if (draggableObject.SetAllowDragging(newValue))
            {
                draggableObject.ckvgs();
            }
        }
    }
}
