/*
 * Presents a chart view whose plot area is a Smith chart. It keeps the Axis, ZoomCenter and
 * DataCursor dependency properties in step with the m_Axis, m_pucZoomCenterDefault and
 * m_dataCursor fields, and most calculations, conversions and device handlers reach the axis
 * through m_Axis. The zoom center moves both ways. Values written to ZoomCenter are converted to a
 * unit-circle point and passed to the base SetZoomCenter, and base center changes are converted
 * back into the same PointSmith object. m_bSettingZoomCenter stops these two paths from feeding
 * each other. View geometry changes recompute the circle diameters and mark the axis caches dirty,
 * and mouse or touch events go to the axis before the base view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.SeriesSmith;
using Arction.Wpf.ChartingMVVM.SeriesSmith.YValueConvertors;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.RenderingDefinitions;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith
{
    /// <summary>
    /// Smith Charting View
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class ViewSmith : ViewSmithBase
    {
        #region ======================================================================================================= SERIALIZATION

        /// <summary>
        /// Handler method to be called when Deserialized is called for serialization
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The zoom center field is [NonSerialized], so it is null after deserialization and is
            // rebuilt here with the same default (50, 0) that Construct uses, owned by this view.
            m_pucZoomCenterDefault = new PointSmith(50, 0, this);
        }

        #endregion ==================================================================================================

        #region ======================================================================================================= ATTRIBUTES
        /// <summary>
        /// Mirrors the Axis dependency property and is assigned by OnAxisPropertyChanged. Most
        /// members test it for null before use, and the zoom center paths throw ArgumentException
        /// when it is missing.
        /// </summary>
        internal AxisSmith m_Axis;                          // An axis

        /// <summary>
        /// The PointSmith object that ZoomCenter exposes. It is updated in place with
        /// SetCircleAndNormal rather than replaced when the view center moves, so holders of the
        /// reference see the current center.
        /// </summary>
        [NonSerialized]
        PointSmith m_pucZoomCenterDefault;

        /// <summary>
        /// Mirrors the DataCursor dependency property through OnDataCursorPropertyChanged.
        /// StoreDataCursorForUndoProps also replaces it, and that path does not update the
        /// property.
        /// </summary>
        internal DataCursorSmith m_dataCursor;

        /// <summary>
        /// Property for axis
        /// </summary>
        [Description("Gets or sets pan Smith axis. This is a dependency property..")]
        [Category("Chart")]
        public AxisSmith Axis
        {
            // Setting the property runs OnAxisPropertyChanged. That callback disposes the previous
            // axis, takes ownership of the new one and replaces null with a fresh default axis.
            get { return (AxisSmith)GetValue(AxisProperty); }
            set { SetValue(AxisProperty, value); }
        }

        /// <summary>
        /// Property for zoom center
        /// </summary>
        [Category("Chart")]
        [Description("View center coordinates")]
        public PointSmith ZoomCenter
        {
            // Setting this runs HandleZoomCenterDefaultChanged, which pans the view to the point.
            // It throws ArgumentException if m_Axis is null at that moment.
            get { return (PointSmith)GetValue(ZoomCenterProperty); }
            set { SetValue(ZoomCenterProperty, value); }
        }

        /// <summary>
        /// Property for data cursor
        /// </summary>
        [Description("Axis value indicator length. This is a dependency property.")]
        public DataCursorSmith DataCursor
        {
            // The setter is registered through ChartNode.RegisterMethodNotifyProperty. Its change
            // callback keeps m_dataCursor in sync and reports a dataCursor property update.
            get { return (DataCursorSmith)GetValue(DataCursorProperty); }
            set { SetValue(DataCursorProperty, value); }
        }

        /// <summary>
        /// True only while HandleZoomCenterChanged(PointSmith) is inside base.SetZoomCenter. During
        /// that call ZoomCenterChanged and HandleObjectUpdated skip writing the center back into
        /// the point that is being applied.
        /// </summary>
        bool m_bSettingZoomCenter = false;
        #endregion ==================================================================================================

        #region ======================================================================================================= EVENTS

        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

        /// <summary>
        /// Panning is about to start.
        /// </summary>
        [field: NonSerialized]
        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning;

        /// <summary>
        /// Panning has ended.
        /// </summary>
        [field: NonSerialized]
        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned;

        #endregion ==================================================================================================

        #region ======================================================================================================= DEPENDENCY PROPERTIES

        /// <summary>
        /// Axis
        /// Identifies the <see cref="AxisProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisProperty = DependencyProperty.Register("Axis", typeof(AxisSmith), typeof(ViewSmith), new PropertyMetadata(null, new PropertyChangedCallback(OnAxisPropertyChanged)));

        /// <summary>
        /// ZoomCenter
        /// Identifies the <see cref="ZoomCenterProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomCenterProperty = DependencyProperty.Register("ZoomCenter", typeof(PointSmith), typeof(ViewSmith), new PropertyMetadata(null, new PropertyChangedCallback(OnZoomCenterPropertyChanged)));

        /// <summary>
        /// DataCursor
        /// Identifies the <see cref="DataCursorProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterMethodNotifyProperty<DataCursorSmith, ViewSmith>("DataCursor", null, new PropertyChangedCallback(OnDataCursorPropertyChanged), null);
        #endregion ==================================================================================================

        #region ======================================================================================================= CONSTRUCTORS
        /// <summary>
        /// Construct() -derived chart type specific constructor code
        /// </summary>
        protected override void Construct()
        {
            // Creates the data cursor and assigns it to its property before the base construction
            // code runs.
            ConstructView();
            // The defaults below are set after base.Construct, so the axis is created once the
            // base view is initialized.
            base.Construct();

            //Set default values
            m_pucZoomCenterDefault = new PointSmith(50, 0, this);
            // SetCurrentValue changes the value without replacing its source, so a style or
            // binding on Axis still applies. It triggers OnAxisPropertyChanged, which stores this
            // axis in m_Axis.
            SetCurrentValue(AxisProperty, new AxisSmith(this));
        }

        /// <summary>
        /// Constructs child objects (should only be called from Construct())
        /// </summary>
        internal override void ConstructView()
        {
            //Create children
            m_dataCursor = new DataCursorSmith(this);

            //Set stylable dependency properties
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }

        /// <summary>
        /// Constructs a Smith view.
        /// </summary>
        public ViewSmith() : base() { }

        /// <summary>
        /// Constructs a round view.
        /// </summary>
        public ViewSmith(LightningChart owner) : base(owner) { }

        #endregion ==================================================================================================

        #region ======================================================================================================= DISPOSE
        /// <summary>
        /// Dispose()
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on an explicit Dispose. The references below are
            // cleared in both cases.
            if (disposing)
            {
                // The axis field is nulled straight after disposal, so the later assignment to
                // null is redundant on this path but still covers the finalizer path.
                if (m_Axis != null)
                {
                    m_Axis.Dispose();
                    m_Axis = null;
                }

                // The data cursor is disposed here without also clearing its dependency property
                // value.
                if (m_dataCursor != null)
                    m_dataCursor.Dispose();

                //Dispose zoom center point
                ExtensionsClass.DisposeObject(m_pucZoomCenterDefault);
            }

            // Clearing the references even when disposing is false drops them from this view
            // without touching objects that may already be finalized.
            m_pucZoomCenterDefault = null;
            m_Axis = null;
            m_dataCursor = null;

            // Base disposal runs last, after the Smith-specific children are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases only the axis draw data. OnAxisPropertyChanged also calls this after swapping
        /// axes so the old drawing data is dropped.
        /// </summary>
        internal override void FreeNativeResources()
        {
            if (m_Axis != null)
                m_Axis.FreeDrawData();
        }

        #endregion ===================================================================================================

        #region ======================================================================================================= INTERNAL HANDLING AND PROPAGATING
        /// <summary>
        /// HandleOwner()
        /// </summary>
        /// <returns></returns>
        internal override bool HandleOwnerInt(IChartNodeInt pParentObject)
        {
            // The chart is read before base.HandleOwnerInt may change the owner, so the comparison
            // below can detect a move to another chart.
            LightningChart pchart = Chart;
            // retVal is OR-ed with the child results, so the method returns true if the base or
            // any re-owned child returned true.
            bool retVal = base.HandleOwnerInt(pParentObject);
            // Only a change of chart forces a geometry recalculation. Re-owning under the same
            // chart leaves the cached diameters alone.
            bool chartChanged = pchart != Chart;

            // The axis and the zoom center point are re-parented to this view so their updates
            // come back to HandleObjectUpdated.
            if (m_Axis != null)
                retVal |= m_Axis.HandleOwnerInt(this);
            if (m_pucZoomCenterDefault != null)
                retVal |= m_pucZoomCenterDefault.HandleOwnerInt(this);
            // HandleViewChanged recomputes the diameters for the new chart's dimensions.
            if (chartChanged)
                HandleViewChanged();

            // True when the base or either child reported a change.
            return retVal;
        }

        /// <summary>
        /// HandleObjectUpdated()
        /// </summary>
        /// <param name="pObject">Object</param>
        /// <param name="pUpdated">Updated</param>
        /// <param name="uiPropertyID">PropertyID</param>
        /// <param name="strPropertyName">strPropertyName</param>
        internal override void HandleObjectUpdated(object pObject, object pUpdated, uint uiPropertyID, string strPropertyName)
        {
            // Any axis update may change the value-to-unit-circle mapping, so the zoom center
            // point is refreshed from the current center below.
            if (pObject == m_Axis)
            {
                // When either the start or the end flag is set, the end flag is cleared before the
                // ID reaches the base class. For example, an ID with both flags passes on with
                // only the start flag, and an ID with only the end flag passes on with neither.
                if ((uiPropertyID & (uint)PropertyIDs.View2D.Axes.Updated.axisStart) != 0 ||
                    (uiPropertyID & (uint)PropertyIDs.View2D.Axes.Updated.axisEnd) != 0)
                {
                    uiPropertyID &= ~(uint)PropertyIDs.View2D.Axes.Updated.axisEnd;
                }

                // Converts the current unit-circle center back to Smith values with the axis as it
                // now stands and writes them into the zoom center point.
                HandleZoomCenterChanged(m_pucZoomCenterDefault, m_pucZoomCenter);
            }

            // A change reported by the zoom center point itself, such as an edit to its
            // components, pans the view. The flag check ignores the reports this view causes while
            // it applies a center.
            if (pUpdated == m_pucZoomCenterDefault && !m_bSettingZoomCenter)
            {
                // The pan is wrapped in a BeginMultipleChange/EndMultipleChange pair so the
                // updates it raises are grouped into one change.
                Chart.BeginMultipleChange();
                HandleZoomCenterChanged(m_pucZoomCenterDefault);
                Chart.EndMultipleChange(true);
            }

            // The base always receives the notification, with the ID possibly narrowed by the axis
            // check above.
            base.HandleObjectUpdated(pObject, pUpdated, uiPropertyID, strPropertyName);
        }
        #endregion ==================================================================================================

        #region ======================================================================================================= CALCULATIONS & COORDINATE TRANSFORMATIONS
        /// <summary>
        /// Calculates the circle radius implementation for current smith type
        /// </summary>
        /// <param name="zoomFactor">Zoom factor compared to original circle radii (not considering axis and view padding)</param>
        /// <returns>Calculated radius in pixels</returns>
        protected override double CalcRadius(double zoomFactor)
        {
            // Without an axis the radius is 0 pixels.
            if (m_Axis == null)
                return 0;

            // The log call evaluates the axis-based CalcRadius overload once more just to build
            // its message, so that calculation runs twice per call.
            Log.Info("pyramidize  {0}, {1}, {2}", new object[]{m_fDiameterNaturalPx,
                                                                    CalcRadius(zoomFactor, m_Axis),
                                                               zoomFactor});
            // The Smith-specific radius comes from the overload that takes the axis, which
            // accounts for its settings.
            return CalcRadius(zoomFactor, m_Axis);
        }

        /// <summary>
        /// HandleViewChanged()
        /// </summary>
        protected override void HandleViewChanged()
        {
            // Without an axis only the base recalculation, the view ID refresh and the series
            // cache flags below take effect.
            if (m_Axis != null)
            {
                AxisSmith axis = m_Axis;

                // The current circle size is the natural diameter scaled by zoom. For example, a
                // natural diameter of 400 px at zoom scale 1.5 gives 600 px.
                double dDiameterCurrentPx = m_fDiameterNaturalPx * m_dZoomScale;

                // The axis derives the major circle diameter from the current diameter. The result
                // is stored both on the view and on the axis, and the view also keeps it as a
                // float radius.
                double dMajDiameter = axis.GetDiameterMajor(dDiameterCurrentPx);
                m_fDiameterMajor = dMajDiameter;
                m_fRadiusMajor = (float)(m_fDiameterMajor / 2);

                axis.m_dDiameterMajor = dMajDiameter;

                // An infinite major diameter throws ArgumentException here, before any cache is
                // marked dirty.
                if (double.IsInfinity(m_fDiameterMajor))
                    throw new System.ArgumentException("Major diameter is too infinity. Please specify width and height.");

                m_fDiameterCurrentMin = dDiameterCurrentPx;
                // Stores the squared outer radius so later containment tests can compare squared
                // distances without a square root. For the 600 px example this is 300² = 90000.
                m_dOuterRadSq = Math.Pow(m_fDiameterCurrentMin / 2, 2);

                // The axis caches its diameter line visibility and is marked dirty so it redraws
                // with the new geometry. The content mask is invalidated as well.
                m_Axis.m_bDiameterAxisLineVisibleInCache = m_Axis.m_bDiamAxisLineVisible;
                m_Axis.m_bCacheDirty = true;
                m_bContentMaskDirty = true;
            }

            // The base view recalculates first, then the view calculation ID is refreshed.
            base.HandleViewChanged();
            // The center is copied to the axis after the base call, so the axis gets the value as
            // the base recalculation left it.
            RecalculateViewCalcUid();

            //Update view center for axis
            if (m_Axis != null)
                m_Axis.m_pfViewCenterPx = m_pfCenterPx;
            
            //Force line series coordinate conversion update
            if (m_listSmithLineSeries != null)
                foreach (var series in m_listSmithLineSeries)
                    series.m_forceCoordinateConversionCache = true;
        }

        #endregion ==================================================================================================

        #region ======================================================================================================= MOUSE/TOUCH INTERACTION
        /// <summary>
        /// The axis mouse-over state is reset to "nothing" before each device check so a state from
        /// an earlier event does not carry over. This dereferences m_Axis without a null check.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            // The base check runs after the reset.
            m_Axis.m_mouseOverState = AxisRoundBase.MouseOverState.MouseOverNothingOnAxis;
            base.UserDeviceCheckStarting();
        }

        /// <summary>
        /// HandleDeviceMoved()
        /// </summary>
        /// <param name="type">EventType</param>
        /// <param name="eventArguments">EventArguments</param>
        /// <param name="bIsOutsideGraphArea">Is mouse outside graph area</param>
        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            // Axis movement is handled here unless the axis is already the object that handled the
            // event, mibHandled. This keeps the same move from being processed twice.
            if (type == View2D.ObjectType.AXIS)
            {
                // The axis is used through its AxisSmithBase type, which the shared move handler
                // takes.
                AxisSmithBase axis = m_Axis;

                // Skips the axis when it is already the handling object.
                if (axis != mibHandled)
                {
                    // If the axis consumes the move, the base handlers for other objects are
                    // skipped.
                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
                        return true;
                }
            }

            // The front argument is not passed on, so the base receives its default value.
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled);
        }

        /// <summary>
        /// DeviceButtonDownCheck()
        /// </summary>
        /// <param name="type">EventType</param>
        /// <param name="eventArguments">EventArguments</param>
        /// <param name="bIsOutsideGraphArea">Is mouse outside graph area</param>
        /// <returns>True - handled</returns>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // Axis presses are handled here first. Returning true stops the base from seeing the
            // press.
            if (type == View2D.ObjectType.AXIS)
            {
                // The axis is used through its AxisSmithBase type.
                AxisSmithBase axis = m_Axis;

                // Because && binds tighter than ||, this reads "visible, or both the diameter line
                // and the angular circle are hidden". For example, an invisible axis with its
                // diameter line shown is skipped.
                if (axis.m_bVisible || !axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible)
                {
                    // A press consumed by the axis returns true at once.
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))
                        return true;
                }
            }

            // The base handles every press the axis did not consume.
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
        }

        /// <summary>
        /// DeviceButtonUpCheck()
        /// </summary>
        /// <param name="type">EventType</param>
        /// <param name="eventArguments">EventArguments</param>
        /// <param name="eventType">EventType</param>
        /// <param name="bIsOutsideGraphArea">Is mouse outside graph area</param>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            // Releases go to the axis under the same visibility rule as presses, so a press the
            // axis accepted also gets its release.
            if (type == View2D.ObjectType.AXIS)
            {
                // The axis is used through its AxisSmithBase type.
                AxisSmithBase axis = m_Axis;

                // The same rule as for presses: visible, or both the diameter line and the angular
                // circle hidden.
                if (axis.m_bVisible || !axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible)
                {
                    // The release handler can set bExit through the ref parameter.
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, axis);
                    // When the axis handler sets bExit, the base is not called.
                    if (bExit)
                        return;
                }
            }

            // Otherwise the base processes the release with the same ref flags.
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
        }

        /// <summary>
        /// DeviceButtonClickCheck()
        /// </summary>
        /// <param name="type">EventType</param>
        /// <param name="eventArguments">EventArguments</param>
        /// <param name="eventType">EventType</param>
        /// <param name="bIsOutsideGraphArea">Is mouse outside graph area</param>
        /// <returns>True - handled</returns>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            // Unlike press and move, a click goes to the base handlers first, and the axis is
            // consulted only if nothing else took it.
            if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front))
                return true;

            // Only clicks on the axis object type reach the axis.
            if (type == View2D.ObjectType.AXIS)
            {
                // Lets the axis hit-test the click with its round-axis logic. The outcome is read
                // from m_deviceOverState, not from a return value.
                m_Axis.HandleDeviceClickForAxisRound(eventArguments, eventType, TargetValueRot.Free, false, bIsOutsideGraphArea, false);
                // Any state other than "nothing on axis" means the click landed on an axis
                // element.
                if (!(m_Axis.m_deviceOverState == AxisRoundBase.MouseOverState.MouseOverNothingOnAxis))
                {
                    //Store object
                    HitTesting.lastOnChart = m_Axis;
                    // The axis is recorded in HitTesting.lastOnChart as the object last clicked on
                    // the chart, and the click counts as handled.
                    return true;
                }
            }

            // No axis hit means the click stays unhandled.
            return false;
        }

        /// <summary>
        /// FireBeforePanningEvent()
        /// </summary>
        /// <param name="newCenter">New center</param>
        /// <returns>Cancel</returns>
        protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
        {
            // Without subscribers or an axis, panning is never cancelled.
            if (BeforePanning != null && m_Axis != null)
            {
                // Converts the proposed unit-circle center into Smith values and sets its circle
                // form for the axis reference value.
                PointSmith NewCenter = m_Axis.ConvertGainPUC2ValueSmith(newCenter.GetPointFloat().ToPointDouble());
                // Sets the circle form of the new center for the axis reference value.
                NewCenter.SetCircleForSmithPoint(m_Axis.m_dRefValue);

                // OldValue is the live zoom center object itself, not a snapshot, so a handler
                // that keeps it will see later changes.
                BeforePanningSmithEventArgs e = new BeforePanningSmithEventArgs()
                {
                    Cancel = false,
                    NewValue = NewCenter,
                    OldValue = m_pucZoomCenterDefault
                };

                // Subscribers can set Cancel on the arguments.
                BeforePanning(this, e);

                // A true return tells the caller to cancel the pan.
                return e.Cancel;
            }

            // With no subscribers or no axis, the pan is never cancelled.
            return false;
        }

        /// <summary>
        /// FirePannedEvent()
        /// </summary>
        /// <param name="oldCenter">Old center</param>
        /// <returns>Cancel</returns>
        protected override bool FirePannedEvent(PointUnitCircle oldCenter)
        {
            // Mirrors FireBeforePanningEvent. Here the old unit-circle center is converted, and
            // the new value is the live zoom center object.
            if (Panned != null && m_Axis != null)
            {
                // Converts the old unit-circle center into Smith values and sets its circle form
                // for the axis reference value.
                PointSmith oldPoint = m_Axis.ConvertGainPUC2ValueSmith(oldCenter.GetPointFloat().ToPointDouble());
                oldPoint.SetCircleForSmithPoint(m_Axis.m_dRefValue);

                // NewValue is the live zoom center object, not a snapshot.
                PannedSmithEventArgs e = new PannedSmithEventArgs()
                {
                    CancelRendering = false,
                    NewValue = m_pucZoomCenterDefault,
                    OldValue = oldPoint
                };

                // Subscribers can set CancelRendering on the arguments.
                Panned(this, e);

                // Returns the handler's CancelRendering choice to the caller.
                return e.CancelRendering;
            }

            // With no subscribers or no axis, rendering is not cancelled.
            return false;
        }

        #endregion ==================================================================================================

        #region ======================================================================================================= CALCULATE VIEW DATA BOUNDS
        protected override RectangleXYF GetDataBounds()
        {
            // Both corners start at the default PointFloat. If no point qualifies, the result is a
            // zero-size rectangle at that default position.
            PointFloat leftBottomCorner = new PointFloat();
            PointFloat rightBottomCorner = new PointFloat();
            PointFloat topleft;
            PointFloat pixelValue;
            // The first qualifying point seeds both the minimum and maximum corners, so the box is
            // not stretched toward the origin.
            bool isFirstPoint = true;

            // The view center, used below to measure how far each point lies from the circle.
            PointFloat PUC_center_PointF = m_pfCenterPx;

            // The squared major radius, compared against squared distances. For example, a major
            // diameter of 500 gives 250² = 62500, so a point at squared distance 70000 is dropped
            // when clipping.
            double PowFrMDCS = Math.Pow(this.m_fDiameterMajor / 2, 2);
            // m_listSmithLineSeries is iterated without a null check here.
            foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
            {
                // Series excluded from auto-fit add nothing to the bounds.
                if (!series.IncludeInAutoFit)
                    continue;

                // Each remaining point is mapped to pixels and checked against the circle.
                foreach (SmithSeriesPoint point in series.Points)
                {
                    // Points are mapped to pixels through the Axis property, not m_Axis.
                    pixelValue = Axis.ValueToCoord(point, false);

                    // Clipped series contribute only points inside the major circle.
                    if (series.ClipInsideGraph && ExtensionsClass.DistanceSquareTo(pixelValue, PUC_center_PointF) > PowFrMDCS)
                        continue;

                    // The first qualifying point seeds the running minimum and maximum.
                    if (isFirstPoint)
                    {
                        // Later points only widen the box from here on.
                        isFirstPoint = false;
                        // Both corners start at this point.
                        leftBottomCorner = rightBottomCorner = pixelValue;
                        // The first point is not compared against itself.
                        continue;
                    }

                    //Minx
                    if (pixelValue.X < leftBottomCorner.X)
                        leftBottomCorner.X = pixelValue.X;

                    //Miny
                    if (pixelValue.Y < leftBottomCorner.Y)
                        leftBottomCorner.Y = pixelValue.Y;

                    //Maxx
                    if (pixelValue.X > rightBottomCorner.X)
                        rightBottomCorner.X = pixelValue.X;

                    //Maxy
                    if (pixelValue.Y > rightBottomCorner.Y)
                        rightBottomCorner.Y = pixelValue.Y;
                }
            }

            // Despite its name, topleft holds the width and height. For example, a minimum of (10,
            // 20) and a maximum of (110, 70) give a rectangle of (10, 20, 100, 50).
            topleft = rightBottomCorner - leftBottomCorner;
            // Returns x, y, width, height in pixels.
            return new RectangleXYF(leftBottomCorner.X, leftBottomCorner.Y, topleft.X, topleft.Y);
        }
        #endregion ==================================================================================================

        #region ======================================================================================================= ZOOMING & PANNING

        /// <summary>
        /// Zooms the view.
        /// </summary>
        /// <param name="corner1">1st corner of a zoom rectangle.</param>
        /// <param name="corner2">2nd corner of a zoom rectangle.</param>
        public void Zoom(PointSmith corner1, PointSmith corner2)
        {
            // Without an axis the call does nothing.
            if (m_Axis == null)
                return;

            // Both corners are mapped to pixels with the same flag used for the data bounds.
            PointFloat pfc1 = m_Axis.ValueToCoord(corner1, false);
            // The second corner goes through the same mapping.
            PointFloat pfc2 = m_Axis.ValueToCoord(corner2, false);

            // Width and height are negative when corner2 lies left of or above corner1. For
            // example, pixels (100, 50) and (300, 250) give (100, 50, 200, 200).
            RectangleXYF zoomRectangle = new RectangleXYF(pfc1.X, pfc1.Y, pfc2.X - pfc1.X, pfc2.Y - pfc1.Y);
            // The rectangle is adjusted by reference with FixAspectRatio before zooming.
            FixAspectRatio(ref zoomRectangle, true);
            // Zooming is done by the RectangleXYF overload of Zoom.
            Zoom(zoomRectangle);
        }

        /// <summary>
        /// Returns the Smith values at the view's top-left pixel (0, 0) and at its pixel size. This
        /// dereferences m_Axis without a null check.
        /// </summary>
        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
        {
            // The top-left pixel of the view.
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            // The pixel size is used as the bottom-right coordinate.
            rightBottomCorner = m_Axis.CoordToValue(new PointFloat(m_fPixelSize), false);
        }

        /// <summary>
        /// Returns the values at all four view corners, clockwise from the top-left.
        /// </summary>
        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
        {
            // The pixel size serves as the bottom-right coordinate for the corners below.
            PointFloat lowerRightCornerCoord = m_fPixelSize.ToPointFloat();

            // The top-left corner is pixel (0, 0).
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            // The top-right corner takes its x from the pixel size and y = 0.
            rightTopCorner = m_Axis.CoordToValue(new PointFloat(lowerRightCornerCoord.X, 0), false);
            // The bottom-right corner is the pixel size itself.
            rightBottomCorner = m_Axis.CoordToValue(lowerRightCornerCoord, false);
            // The bottom-left corner takes x = 0 and its y from the pixel size.
            leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, lowerRightCornerCoord.Y), false);
        }

        /// <summary>
        /// OnZoomCenterPropertyChanged()
        /// </summary>
        /// <param name="d">DepedencyObject</param>
        /// <param name="e">DependencyPropertyChangedEvnetArgs</param>
        private static void OnZoomCenterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ViewSmith).HandleZoomCenterDefaultChanged(e.NewValue as PointSmith);
        }

        /// <summary>
        /// HandleZoomCenterDefaultChanged()
        /// </summary>
        /// <param name="pucZoomCenterDefault">New zoom center</param>
        private void HandleZoomCenterDefaultChanged(PointSmith pucZoomCenterDefault)
        {
            // The comparison uses !=, so reassigning the object already in use changes nothing.
            if (pucZoomCenterDefault != m_pucZoomCenterDefault)
            {
                //If required axis is null throw error
                if (m_Axis == null) throw new ArgumentException("ZoomCenterProperty cannot be use unless axis is specified.");

                // A null zoom center is replaced by the point (axis reference value, 0).
                if (pucZoomCenterDefault == null)
                    pucZoomCenterDefault = new PointSmith(m_Axis.m_dRefValue, 0, null);

                // A point still in its default state takes on the current center values instead of
                // moving the view. Any other point pans the view to itself.
                if (pucZoomCenterDefault.m_bDefaultState)
                    pucZoomCenterDefault.SetCircleAndNormal(m_pucZoomCenterDefault.RealValue, m_pucZoomCenterDefault.ImgValue);
                else
                    HandleZoomCenterChanged(pucZoomCenterDefault);

                // The new point is owned by this view, so its own later changes come back through
                // HandleObjectUpdated.
                pucZoomCenterDefault.HandleOwnerInt(this);
                // The point is stored even if the pan was rejected. In that case
                // HandleZoomCenterChanged has already written the actual center into it.
                m_pucZoomCenterDefault = pucZoomCenterDefault;
            }
        }

        /// <summary>
        /// HandleZoomCenterChanged()
        /// </summary>
        /// <param name="pucZoomCenterDefault">Zoom center</param>
        /// <returns>True - zoom center was set</returns>
        private bool HandleZoomCenterChanged(PointSmith pucZoomCenterDefault)
        {
            // Panning needs the axis to convert Smith values to unit-circle coordinates.
            if (m_Axis == null) throw new ArgumentException("ZoomCenterProperty cannot be use unless Axis is specified.");

            // Works on a copy, so setting the normal form does not change the caller's point.
            PointSmith PUC_center_new = new PointSmith(pucZoomCenterDefault);
            // Sets the normal form of the copy for the axis reference value before converting it.
            PUC_center_new.SetNormalOnlyForSmithPoint(m_Axis.m_dRefValue);

            // The Smith value becomes a gain-plane unit-circle point that the base zoom logic can
            // use.
            PointUnitCircle PUC_center_upcNew = new PointUnitCircle(m_Axis.ConvertValue2GainPUC(PUC_center_new));

            // The flag is set only around the base call. This keeps ZoomCenterChanged from
            // rewriting the point while it is being applied.
            m_bSettingZoomCenter = true;
            // Hands the converted center to the base zoom logic.
            bool result = base.SetZoomCenter(PUC_center_upcNew);
            // The flag is cleared only after the base call returns.
            m_bSettingZoomCenter = false;

            // If the base rejects the center, the point is reset to the center actually in effect
            // so the property does not show a position the view never reached.
            if (!result)
                HandleZoomCenterChanged(pucZoomCenterDefault, m_pucZoomCenter);

            // True when the base accepted the center.
            return result;
        }

        /// <summary>
        /// OnZoomCenterChanged()
        /// </summary>
        protected override void ZoomCenterChanged()
        {
            // The base update runs first, so m_pucZoomCenter already holds the new center when it
            // is converted below.
            base.ZoomCenterChanged();
            // Without an axis the center cannot be converted back.
            if (m_Axis == null)
                return;

            // A center this view is applying itself is not written back into the point.
            if (m_bSettingZoomCenter)
                return;

            // Other center changes, such as panning by mouse, are written back into the zoom
            // center point.
            HandleZoomCenterChanged(m_pucZoomCenterDefault, m_pucZoomCenter);
        }

        /// <summary>
        /// Updates the zoom center point from the current center
        /// </summary>
        /// <param name="pucZoomCenterDefault"></param>
        /// <param name="currentCenter"></param>
        private void HandleZoomCenterChanged(PointSmith pucZoomCenterDefault, PointUnitCircle currentCenter)
        {
            //If required axis is null throw error
            if (m_Axis == null) throw new ArgumentException("ZoomCenterProperty cannot be use unless axis is specified.");

            //Update ZoomCenterProperty
            PointSmith PUC_center_float_converted = m_Axis.ConvertGainPUC2ValueSmith(currentCenter.GetPointFloat().ToPointDouble());
            // Converts the unit-circle center back to Smith values and sets its circle form for
            // the axis reference value.
            PUC_center_float_converted.SetCircleForSmithPoint(m_Axis.m_dRefValue);
            // The point is updated in place only when the comparison finds a difference, so the
            // same object stays behind ZoomCenter.
            if (PUC_center_float_converted != pucZoomCenterDefault)
                pucZoomCenterDefault.SetCircleAndNormal(PUC_center_float_converted.RealValue, PUC_center_float_converted.ImgValue);
        }

        #endregion ==================================================================================================

        #region ======================================================================================================= PALETTE
        /// <summary>
        /// Returns false without assigning any palette colors for this view.
        /// </summary>
        internal override bool SetPaletteColors()
        {
            // Always false.
            return false;
        }
        #endregion ==================================================================================================

        #region ======================================================================================================= RELEASE FIXED SIZE MEMORY

        /// <summary>
        /// FreeFixedSizeNativeMemory()
        /// </summary>
        internal override void FreeFixedSizeNativeMemory()
        {
            //Annotations
            if (!(m_listAnnotations == null))
                foreach (var annotation in m_listAnnotations)
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                        annotation.m_fill.m_bitmapFill.FreeNativeResources();

            //Event markers
            if (m_listEventMarkers != null)
                foreach (var EventMarker in m_listEventMarkers)
                    if (EventMarker.m_symbol != null)
                        EventMarker.m_symbol.FreeNativeResources();

            //Series
            if (m_listSmithLineSeries != null)
            {
                // Only the bitmap fills of series titles are freed. Other series resources are not
                // touched here.
                foreach (var series in m_listSmithLineSeries)
                {
                    //Series title
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                        series.m_title.m_fill.m_bitmapFill.FreeNativeResources();
                }
            }

            // The base releases its own fixed-size memory after the Smith-specific resources
            // above.
            base.FreeFixedSizeNativeMemory();
        }
        #endregion ==================================================================================================

        #region ======================================================================================================= LAYOUTING & ARRANGING
        /// <summary>
        /// HandleMarginsChanged()
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            // Only delegates to the base.
            base.HandleMarginsChanged();
        }

        #endregion ==================================================================================================

        #region ======================================================================================================= LEGENDBOX

        /// <summary>
        /// CreateRoundLegendBoxLayout()
        /// </summary>
        /// <param name="scale">Scale factor</param>
        /// <param name="LegendBoxResID">Resource Is to use (last one used is cached)</param>
        /// <returns>Layout</returns>
        internal RoundLegendBoxLayout CreateRoundLegendBoxLayout(float scale, LightningChart.View2DResourceCaches LegendBoxResID)
        {
            // The layout is created before the owner check, so it is discarded when null is
            // returned below.
            RoundLegendBoxLayout layout = new RoundLegendBoxLayout(m_legendBox, LegendBoxResID, scale);

            //Measure each row
            LightningChart chart = Owner as LightningChart;

            // Without a LightningChart owner no layout is produced.
            if (chart == null)
                return null;

            // The legend box is read once and used for both layout modes below.
            LegendBoxBase hResLegendBox = m_legendBox;

            // Series are gathered with CalcSeriesForRoundLegendBox, and their titles are collected
            // below.
            List<SeriesBaseRound> series = CalcSeriesForRoundLegendBox();

            // Each title of a listed series adds one legend entry.
            List<string> seriesTitles = new List<string>();
            //Gather titiles
            foreach (SeriesBaseRound serie in series)
            {
                // Series with isDrawn set, or hidden from the legend box, get no entry.
                if (serie.isDrawn || !serie.m_bShowInLegendBox)
                    continue;

                // Stores the series title text for measuring.
                seriesTitles.Add(serie.m_title.m_strTitleText);
            }

            //Calc columns
            if (hResLegendBox.m_layout == LegendBoxLayout.Horizontal || hResLegendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                // Horizontal: one column per title, all in one row, unless spanning applies below.
                int count = 0;
                // Each title is measured into the layout.
                foreach (string strTitle in seriesTitles)
                {
                    count++;
                    // Measures the row text into the layout.
                    HandleLegendBoxRowText(LegendBoxResID, hResLegendBox, layout, strTitle);
                }

                // The column width is the measured maximum character height plus 4 pixels.
                layout.m_iColumnWidth = (int)layout.m_sizeRowMaxCharHeight + 4;
                // One column per title.
                layout.m_iColumnCount = count;
                // A single row unless spanning applies.
                layout.m_iRowCount = 1;

                // Rows are added only in HorizontalRowSpan mode, when the columns are wider than
                // the chart.
                if (layout.m_iColumnWidth * count > chart.m_fPixelSizeAbs.X && hResLegendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // For example, a column width of 24, 10 titles and a chart 100 px wide give
                    // 240 / 100, rounded up to 3 rows.
                    layout.m_iRowCount = (int)Math.Ceiling((layout.m_iColumnWidth * count) / (float)chart.m_fPixelSizeAbs.X);
                    // Never more rows than titles.
                    if (layout.m_iRowCount > count)
                        layout.m_iRowCount = count;
                    // Columns per row are rounded down, 10 / 3 = 3, so the check below adds rows
                    // until every title fits: 3×3 = 9 < 10 gives 4 rows.
                    layout.m_iColumnCount = (int)Math.Floor(count / (float)layout.m_iRowCount);
                    if (layout.m_iColumnCount > 0) while (layout.m_iColumnCount * layout.m_iRowCount < count)
                            layout.m_iRowCount += 1;
                }
            }
            else if (hResLegendBox.m_layout == LegendBoxLayout.Vertical || hResLegendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                // Vertical: sums one row height per title to get the total legend height.
                int iRowTotalHeight = 0;
                // Each title is measured into the layout.
                foreach (string strSerieTitle in seriesTitles)
                {
                    // Measures the row text into the layout.
                    HandleLegendBoxRowText(LegendBoxResID, hResLegendBox, layout, strSerieTitle);
                    // The current m_iRowMaxCharHeight is added for each row.
                    iRowTotalHeight += layout.m_iRowMaxCharHeight;
                }

                // No extra height is added, so the total equals the row sum.
                int iAdditionalHeight = 0;
                // The total legend height.
                int iTotalHeight = iRowTotalHeight + iAdditionalHeight;

                // The column width follows the same rule as the horizontal layout.
                layout.m_iColumnWidth = (int)layout.m_sizeRowMaxCharHeight + 4;
                // A single column unless spanning applies.
                layout.m_iColumnCount = 1;
                // The row count is the total height divided by the row height.
                layout.m_iRowCount = (int)(iTotalHeight / (float)layout.m_iRowMaxCharHeight);

                //More than 1 column needed
                if (iTotalHeight > chart.m_fPixelSizeAbs.Y && hResLegendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // For example, 10 rows of 20 px (200 px) in a 90 px chart give 3 columns.
                    layout.m_iColumnCount = (int)Math.Ceiling((iTotalHeight) / (float)chart.m_fPixelSizeAbs.Y); ;
                    // The rows per column are the total height divided by the columns and the row
                    // height: (int)(200 / 3 / 20) = 3.
                    layout.m_iRowCount = (int)((float)(iTotalHeight) / (float)layout.m_iColumnCount / layout.m_iRowMaxCharHeight);
                    // Columns grow until they hold every row: 3×3 = 9 < 10 gives 4 columns.
                    if (layout.m_iRowCount > 0) while (layout.m_iColumnCount * layout.m_iRowCount < iTotalHeight / layout.m_iRowMaxCharHeight)
                            layout.m_iColumnCount += 1;
                }
            }

            // Turns the column and row counts and sizes into the legend box size and position,
            // written to the layout's out fields.
            LegendBoxPositioning.CalcPositionForLegendBox(
                chart, hResLegendBox,
                layout.m_iColumnCount,
                layout.m_iColumnWidth,
                layout.m_iRowCount,
                layout.m_iRowMaxCharHeight,
                out layout.m_iLegendBoxWidth,
                out layout.m_iLegendBoxHeight,
                out layout.m_iLegendBoxX,
                out layout.m_iLegendBoxY,
                layout.m_fScale);
            // The layout now holds counts, sizes and position.
            return layout;

        }
        #endregion ==================================================================================================

        #region ======================================================================================================= DATA CURSOR
        /// <summary>
        /// Activates/deactivates the cursor
        /// </summary>
        /// <param name="bActive">true - activate</param>
        private void SetActiveDataCursor(bool bActive)
        {
            // Does nothing when there is no data cursor.
            if (m_dataCursor != null)
                m_dataCursor.HandleActiveChanged(bActive);
        }

        /// <summary>
        /// OnDataCursorPropertyChanged()
        /// Called when DataCursor property is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void OnDataCursorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for ViewSmith, so the cast holds.
            ViewSmith view = (ViewSmith)d;

            // Only a different object updates the field and raises the dataCursor update, with
            // this view passed as both the source and the updated object.
            if (e.NewValue != e.OldValue)
            {
                // The old cursor is not disposed here.
                view.m_dataCursor = (DataCursorSmith)e.NewValue;
                // Raises the dataCursor property update through HandleObjectUpdated.
                view.HandleObjectUpdated(view, view, (uint)PropertyIDs.View2D.ViewProps.dataCursor, null);
            }
        }

        /// <summary>
        /// Stores current Data Cursor (only regarding these two properties, not whole property objects);
        /// </summary>
        /// <param name="cursor"></param>
        internal void StoreDataCursorForUndoProps(DataCursorSmith cursor)
        {
            // The old cursor is disposed only when a different one replaces it. Passing the
            // current cursor keeps it alive.
            if (m_dataCursor != null && m_dataCursor != cursor)
                m_dataCursor.Dispose();

            // Only the field is replaced; the DataCursor property keeps its value.
            m_dataCursor = cursor;
            // A non-null cursor is re-owned by this view.
            if (m_dataCursor != null)
                m_dataCursor.HandleOwnerInt(this);
        }


        /// <summary>
        /// Exposes the field, which may differ from the DataCursor property value after
        /// StoreDataCursorForUndoProps.
        /// </summary>
        internal override Arction.Wpf.ChartingMVVM.DataCursor.DataCursor GetDataCursor()
        {
            // Returns the field as it stands.
            return m_dataCursor;
        }

        #endregion ==================================================================================================

        /// <summary>
        /// Keeps m_Axis in step with the Axis property and never leaves the view without an axis.
        /// </summary>
        internal static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for ViewSmith, so the cast holds.
            ViewSmith view = (ViewSmith)d;

            // Null is allowed here and handled below.
            AxisSmith NewAxis = (AxisSmith)e.NewValue;

            //Check if no change.
            if (view.m_Axis == NewAxis && view.m_Axis != null)
                return;

            //Delete existing
            if (view.m_Axis != null)
                view.m_Axis.Dispose();

            // The previous axis was disposed above. A null value is replaced by a fresh default
            // axis.
            if (NewAxis != null)
                NewAxis.HandleOwnerInt(view);
            else
                NewAxis = new AxisSmith(view);

            // The field is updated before the property write-back below.
            view.m_Axis = NewAxis;
            // Writing the default axis back re-enters this callback. The new value then equals the
            // non-null m_Axis, so it returns early without disposing anything.
            if (e.NewValue == null)
                view.SetCurrentValue(AxisProperty, NewAxis);
            // Drops the previous axis draw data.
            view.FreeNativeResources();


            // Raises a general update with property ID 0.
            view.NotifyObjectUpdated(0, null);
        }


        #region ======================================================================================================= WPF
        /// <summary>
        /// CreateInstanceCore()
        /// </summary>
        /// <returns>Freezable</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning requires a new instance of the concrete type.
            return new ViewSmith();
        }
        #endregion ==================================================================================================
    }
}
