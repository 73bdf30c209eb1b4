/*
 * Holds the zoom, pan and rotation settings of a 3D view as WPF dependency properties, with each
 * change callback copying the new value into an internal field that other code reads. Construction
 * builds owned objects (two zoom-box line styles and a rectangle zooming threshold) and then
 * pushes them into their dependency properties through SetCurrentValue, so the change callbacks
 * see values they already hold. Some callbacks only store the value, while others also call
 * NotifyChartNode. GetAutoFitRange reads the series of the attached view and merges their data
 * extents. Disposal, deserialization and Freezable cloning each keep these owned objects and their
 * device-form colors consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using ThisClass = Arction.Wpf.ChartingMVVM.Views.View3D.ZoomPanOptions3D;
using DependencyClass = Arction.Wpf.ChartingMVVM.Views.View3D.ZoomPanOptions3DDependencyProperties;
using BaseClass = Arction.Wpf.ChartingMVVM.Views.View3D.ZoomPanOptions3DBase;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Zoom, pan and rotation options for View3D.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan and rotation options for View3D.")]
    public class ZoomPanOptions3D : BaseClass
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptions3D() : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptions3D(View3DBase owner) : base(owner)
        {
            // The base constructor has run and the field initializers have set _colorZoomBoxD,
            // which this initializer relies on when it derives the UI zoom box color.
            _init_ZoomPanOptions3D_CS();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose of unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned sub-objects are disposed only on an explicit dispose; the references below are
            // cleared in both cases, so a later dispose call finds nulls and skips them.
            if (disposing)
            {
                #region Code

                #region m_lineStyleEdgeZoomIn

                // The zoom-in line style is created by this object in the initializer, or replaced
                // through its property setter, so this object disposes it.
                if (m_lineStyleEdgeZoomIn != null)
                {
                    m_lineStyleEdgeZoomIn.Dispose();
                }
                #endregion

                #region m_lineStyleEdgeZoomOut

                if (m_lineStyleEdgeZoomOut != null)
                {
                    m_lineStyleEdgeZoomOut.Dispose();
                }
                #endregion

                #region m_pointZoomingThreshold

                // The rectangle zooming threshold is also owned here: _init_defaults and the
                // threshold setter create or hand it over.
                if (m_rectangleZoomingThreshold != null)
                {
                    m_rectangleZoomingThreshold.Dispose();
                }
                #endregion

                #endregion //end Code

            }
            // Clearing the references after disposal means no later code can reach a disposed
            // style or threshold through these fields.
            m_lineStyleEdgeZoomIn = null;
            m_lineStyleEdgeZoomOut = null;
            m_rectangleZoomingThreshold = null;
            // Dropping the view reference makes GetAutoFitRange return its empty result after
            // disposal.
            m_axisView3D = null;

            // The base class is disposed last, after this class has released everything it owns.
            base.Dispose(disposing);
        }

        #endregion

        #region Privates

        /// <summary>
        /// Field mirror of DevicePrimaryButtonAction, kept in sync by its change callback; the
        /// initial value equals the property's metadata default, so the field is correct before any
        /// callback fires.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;
        /// <summary>
        /// Mirror of DeviceTertiaryButtonActionProperty; its default, Pan, matches that property's
        /// metadata.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;
        /// <summary>
        /// Mirror of DeviceSecondaryButtonActionProperty, also defaulting to Pan as its metadata
        /// does.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;
        /// <summary>
        /// Mirror of RightToLeftZoomAction, default ZoomOut to match its metadata.
        /// </summary>
        internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;

        /// <summary>
        /// Mirror of AutoFit; its callback compares against this field before it sends a
        /// notification, so it has to start at the metadata default, false.
        /// </summary>
        internal bool m_bAutoFit = false;
        /// <summary>
        /// Mirror of AxisWheelAction, default Pan.
        /// </summary>
        internal AxisWheelAction m_mouseWheelAction = ChartingMVVM.AxisWheelAction.Pan;
        /// <summary>
        /// Mirror of WheelAreaThickness; the default 2 matches the property metadata.
        /// </summary>
        internal double m_dWheelAreaThickness = 2;

        /// <summary>
        /// Mirror of LimitBoxZoomInsideGraph, default true.
        /// </summary>
        internal bool m_bLimitZoomInsideGraph = true;
        /// <summary>
        /// Mirror of BoxZoomingOutCrossVisible; its callback notifies only when the value differs
        /// from this field.
        /// </summary>
        internal bool m_bDrawFrontCrossWhenZoomingOut = true;
        /// <summary>
        /// Mirror of BoxZoomOutFactor, default 2.0, matching the value passed to
        /// ChartNode.Register.
        /// </summary>
        internal double m_dAxisZoomOutFactor = 2.0;

        /// <summary>
        /// UI-form zoom box color; its change callback updates it together with _colorZoomBoxD.
        /// </summary>
        internal Color m_colorZoomBoxUI;
        /// <summary>
        /// Owned line styles for the zoom-in and zoom-out boxes. Each is disposed when it is
        /// replaced or when this object is disposed.
        /// </summary>
        internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn, m_lineStyleEdgeZoomOut;
        /// <summary>
        /// Owned threshold object. It is never left null after a setter call, because a null value
        /// is replaced by a new 4 by 4 default.
        /// </summary>
        internal PointIntXY m_rectangleZoomingThreshold;

        /// <summary>
        /// The device color is excluded from serialization and rebuilt from m_colorZoomBoxUI in
        /// OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD _colorZoomBoxD = DefaultColors.ZoomBox.ToDevice();

        /// <summary>
        /// Builds the owned objects and then publishes them through SetCurrentValue.
        /// SetCurrentValue changes the effective value without replacing a binding or other value
        /// source that may be set on the property.
        /// </summary>
        void _init_ZoomPanOptions3D_CS()
        {
            // The style receives this object as its owner and gets its colors from the default
            // zoom box line color.
            m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
            // ChartTools.SetValues receives the device-form default along with references to both
            // of the style's color fields.
            ChartTools.SetValues(ref m_lineStyleEdgeZoomIn._colorD, DefaultColors.ZoomBoxLine.ToDevice(), ref m_lineStyleEdgeZoomIn.m_colorUI);

            m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
            ChartTools.SetValues(ref m_lineStyleEdgeZoomOut._colorD, DefaultColors.ZoomBoxLine.ToDevice(), ref m_lineStyleEdgeZoomOut.m_colorUI);

            // Creates the default threshold before the dependency properties are set below.
            _init_defaults();

            // The UI color is derived from the device color that the field initializer set, so
            // both forms start from the same default.
            m_colorZoomBoxUI = _colorZoomBoxD.ToMedia();

            m_lineStyleEdgeZoomIn.SetCurrentValue(LineStyle3DZoomBox.ColorProperty, DefaultColors.ZoomBoxLine);
            // The change callback calls _setZoomInBoxLineStyle with the instance already stored in
            // the field, so it returns false at the identity check: nothing is disposed and no
            // notification is sent.
            this.SetCurrentValue(ThisClass.ZoomInBoxLineStyleProperty, m_lineStyleEdgeZoomIn);

            m_lineStyleEdgeZoomOut.SetCurrentValue(LineStyle3DZoomBox.ColorProperty, DefaultColors.ZoomBoxLine);
            // As with the zoom-in style, the identity check makes this call only record the
            // property value.
            this.SetCurrentValue(ThisClass.ZoomOutBoxLineStyleProperty, m_lineStyleEdgeZoomOut);

            // If the callback runs, m_colorZoomBoxUI already equals this color, so its inequality
            // check skips both the update and the notification.
            this.SetCurrentValue(ThisClass.ZoomBoxColorProperty, m_colorZoomBoxUI);
        }

        /// <summary>
        /// Replaces the threshold with a new 4 by 4 default and publishes it. It is called from the
        /// initializer, when the field is still null, and from _setRectangleZoomingThreshold when
        /// null is assigned.
        /// </summary>
        void _init_defaults()
        {
            #region Code

            // Any current threshold is disposed before a new one replaces it.
            if (m_rectangleZoomingThreshold != null)
            {
                m_rectangleZoomingThreshold.Dispose();
            }
            m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
            // The change callback then finds the field already equal to this new instance and
            // returns at once, so this call does not recurse.
            this.SetCurrentValue(ThisClass.RectangleZoomingThresholdProperty, m_rectangleZoomingThreshold);

            #endregion
        }

        /// <summary>
        /// Returns true only when a new non-null style was installed, and that result tells the
        /// callback whether to notify. Example: assigning the same instance returns false with no
        /// side effects; assigning null disposes the old style, leaves the field null and returns
        /// false.
        /// </summary>
        bool _setZoomInBoxLineStyle(LineStyle3DZoomBox lineStyleZoomInBox)
        {
            if (m_lineStyleEdgeZoomIn != null)
            {
                if (m_lineStyleEdgeZoomIn == lineStyleZoomInBox)
                {
                    return false;
                }
                // The replaced style is disposed here, so a caller must not keep using an instance
                // after assigning a different one.
                m_lineStyleEdgeZoomIn.Dispose();//This will release memory resources used by this object.
            }

            m_lineStyleEdgeZoomIn = lineStyleZoomInBox;
            if (m_lineStyleEdgeZoomIn != null)
            {
                // SetValues(this) is given this object, as the constructor does with new
                // LineStyle3DZoomBox(this).
                m_lineStyleEdgeZoomIn.SetValues(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same contract as _setZoomInBoxLineStyle, applied to the zoom-out box style.
        /// </summary>
        bool _setZoomOutBoxLineStyle(LineStyle3DZoomBox lineStyleZoomOutBox)
        {
            if (m_lineStyleEdgeZoomOut != null)
            {
                if (m_lineStyleEdgeZoomOut == lineStyleZoomOutBox)
                {
                    return false;
                }
                // The previous zoom-out style is disposed before it is replaced.
                m_lineStyleEdgeZoomOut.Dispose();//This will release memory resources used by this object.
            }

            m_lineStyleEdgeZoomOut = lineStyleZoomOutBox;
            if (m_lineStyleEdgeZoomOut != null)
            {
                m_lineStyleEdgeZoomOut.SetValues(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Installs a threshold assigned through the dependency property. A null value is turned
        /// into a fresh 4 by 4 default by _init_defaults, and that default is then set back onto
        /// the property.
        /// </summary>
        void _setRectangleZoomingThreshold(PointIntXY pointZoomingThreshold)
        {
            // The field is overwritten before the null check, so on the null path _init_defaults
            // sees a null field and does not dispose the previous threshold.
            m_rectangleZoomingThreshold = pointZoomingThreshold;
            if (m_rectangleZoomingThreshold != null)
            {
                // A non-null threshold is given this object through SetValues, as the default
                // threshold is through its constructor.
                this.m_rectangleZoomingThreshold.SetValues(this);
            }
            else
            {
                _init_defaults();
            }
        }

        #endregion

        #region Public functions

        #region GetAutoFitRange

        /// <summary>
        /// Gets automatic fit axis ranges to added series data values. This function only returns data value ranges.
        /// It does not modify axis ranges.
        /// If there are no series or series does not contain any data, returned ranges are invalid (minimum = double.MaxValue, maximum = double.MinValue)
        /// and return value is false.
        /// </summary>
        public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
        {
            // Without an attached view there are no series to measure, so the "invalid" range
            // described in the summary is returned.
            if (this._axisView3D == null)
            {
                minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
                maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
                return false;
            }
            // The out parameters must be assigned on every path. The loop below reuses them as
            // scratch space for each series' extents.
            minimum = default(PointDouble3D);
            maximum = default(PointDouble3D);
            List<SeriesBase3D> serList = this.m_axisView3D.GetSeriesList();

            #region get min/max from series

            // With an empty list, control falls through to the final return false and both outputs
            // keep their default values.
            if (serList.Count > 0)
            {
                // The accumulators start at inverted extremes, so the first series with data sets
                // them directly.
                double x1 = double.MaxValue, y1 = double.MaxValue, z1 = double.MaxValue, x2 = double.MinValue, y2 = double.MinValue, z2 = double.MinValue;
                int serCount = serList.Count;
                bool dataVisible = false;
                for (int iSeries = 0; iSeries < serCount; iSeries++)
                {
                    SeriesBase3D series = serList[iSeries];
                    // Series that report no data are skipped in the union. Their out values are
                    // not read.
                    if (series.GetMinMaxValues(out minimum, out maximum))
                    {
                        // Each axis is merged on its own. Example: series A has X 0..10 and series
                        // B has X -5..3, so x1 becomes -5 and x2 becomes 10.
                        if (minimum.X < x1) x1 = minimum.X;
                        if (minimum.Y < y1) y1 = minimum.Y;
                        if (minimum.Z < z1) z1 = minimum.Z;

                        if (maximum.X > x2) x2 = maximum.X;
                        if (maximum.Y > y2) y2 = maximum.Y;
                        if (maximum.Z > z2) z2 = maximum.Z;

                        dataVisible = true;
                    }

                    // The base level of a bar series is added to the Y extent even when that
                    // series reported no data, but that alone does not set dataVisible.
                    if (series is BarSeries3D)
                    {
                        double dBaseLevel = (series as BarSeries3D).m_dBaseLevel;
                        // Only one side is updated. Example: data Y 5..20 with base level 0 gives
                        // y1 = 0; base level 30 gives y2 = 30.
                        if (dBaseLevel < y1) y1 = dBaseLevel;
                        else if (dBaseLevel > y2) y2 = dBaseLevel;
                    }
                }

                //set
                minimum.X = x1;
                // Together with the X line above, these assignments replace the values the last
                // series call left in the outputs with the merged extents.
                minimum.Y = y1;
                minimum.Z = z1;

                maximum.X = x2;
                maximum.Y = y2;
                maximum.Z = z2;

                // The result is true only if at least one series returned data; otherwise the
                // outputs hold the accumulated values, which may still be the inverted extremes.
                return dataVisible;
            }
            #endregion

            return false;
        }

        #endregion

        /// <summary>
        /// Runs after serializer deserialization to rebuild the device-form colors, which are not
        /// serialized or not otherwise restored, from the serialized UI colors.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            _colorZoomBoxD = m_colorZoomBoxUI.ToDevice();

            // The deserialized line styles must be present here, because their UI colors are read
            // directly.
            m_lineStyleEdgeZoomIn._colorD = m_lineStyleEdgeZoomIn.m_colorUI.ToDevice();
            m_lineStyleEdgeZoomOut._colorD = m_lineStyleEdgeZoomOut.m_colorUI.ToDevice();
        }

        public override string ToString()
        {
            // Returns an empty string instead of the default type-name text.
            return "";
        }

        #endregion

        #region Dependency properties

        #region DevicePrimaryButtonAction

        /// <summary>
        /// Metadata default Rotate matches m_mouseButtonActionLeft's initializer.
        /// </summary>
        public static readonly DependencyProperty DevicePrimaryButtonActionProperty =
            DependencyProperty.Register(DependencyClass.DevicePrimaryButtonActionProperty,
          typeof(UserInteractiveDeviceButtonAction3D), typeof(ThisClass),
          new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Rotate, _OnDevicePrimaryButtonActionChanged));

        /// <summary>
        /// Only the mirror field is updated; no chart notification is sent for button-action
        /// changes.
        /// </summary>
        static void _OnDevicePrimaryButtonActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // The primary button action is stored in the field named for the left button.
            _this.m_mouseButtonActionLeft = (UserInteractiveDeviceButtonAction3D)e.NewValue;
        }

        /// <summary>
        /// Gets or sets user interactive device primary button action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device primary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction3D.Rotate)]
        public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
        {
            get { return (UserInteractiveDeviceButtonAction3D)GetValue(DevicePrimaryButtonActionProperty); }
            set { SetValue(DevicePrimaryButtonActionProperty, value); }
        }

        #endregion //end DevicePrimaryButtonAction Property

        #region DeviceTertiaryButtonAction

        /// <summary>
        /// The tertiary action mirrors into m_mouseButtonActionMiddle; default Pan.
        /// </summary>
        public static readonly DependencyProperty DeviceTertiaryButtonActionProperty =
            DependencyProperty.Register(DependencyClass.DeviceTertiaryButtonActionProperty,
          typeof(UserInteractiveDeviceButtonAction3D), typeof(ThisClass),
          new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Pan, _OnDeviceTertiaryButtonActionChanged));

        static void _OnDeviceTertiaryButtonActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // Copies the value into the field; no notification is sent.
            _this.m_mouseButtonActionMiddle = (UserInteractiveDeviceButtonAction3D)e.NewValue;
        }

        /// <summary>
        /// Gets or sets user interactive device tertiary button action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device tertiary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
        public UserInteractiveDeviceButtonAction3D DeviceTertiaryButtonButtonAction
        {
            get { return (UserInteractiveDeviceButtonAction3D)GetValue(ThisClass.DeviceTertiaryButtonActionProperty); }
            set { SetValue(DeviceTertiaryButtonActionProperty, value); }
        }

        #endregion

        #region DeviceSecondaryButtonAction

        /// <summary>
        /// The secondary action mirrors into m_mouseButtonActionRight; default Pan.
        /// </summary>
        public static readonly DependencyProperty DeviceSecondaryButtonActionProperty =
            DependencyProperty.Register(DependencyClass.DeviceSecondaryButtonActionProperty,
          typeof(UserInteractiveDeviceButtonAction3D), typeof(ThisClass),
          new PropertyMetadata(UserInteractiveDeviceButtonAction3D.Pan, _OnDeviceSecondaryButtonActionChanged));

        static void _OnDeviceSecondaryButtonActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // Copies the value into the field only.
            _this.m_mouseButtonActionRight = (UserInteractiveDeviceButtonAction3D)e.NewValue;
        }

        /// <summary>
        /// Gets or sets user interactive device secondary button action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device secondary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
        public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction
        {
            get { return (UserInteractiveDeviceButtonAction3D)GetValue(ThisClass.DeviceSecondaryButtonActionProperty); }
            set { SetValue(DeviceSecondaryButtonActionProperty, value); }
        }

        #endregion

        #region RightToLeftZoomAction

        /// <summary>
        /// Default ZoomOut matches the field initializer of m_rightToLeftZoomAction.
        /// </summary>
        public static readonly DependencyProperty RightToLeftZoomActionProperty =
            DependencyProperty.Register(DependencyClass.RightToLeftZoomActionProperty,
          typeof(RightToLeftZoomAction3D), typeof(ThisClass),
          new PropertyMetadata(RightToLeftZoomAction3D.ZoomOut, _OnRightToLeftZoomActionChanged));

        static void _OnRightToLeftZoomActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // Stored without notifying the chart node.
            _this.m_rightToLeftZoomAction = (RightToLeftZoomAction3D)e.NewValue;
        }

        /// <summary>
        /// Gets or sets right-to-left zoom action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
        [DefaultValue(RightToLeftZoomAction3D.ZoomOut)]
        public RightToLeftZoomAction3D RightToLeftZoomAction
        {
            get { return (RightToLeftZoomAction3D)GetValue(ThisClass.RightToLeftZoomActionProperty); }
            set { SetValue(RightToLeftZoomActionProperty, value); }
        }

        #endregion //end RightToLeftZoomAction Property

        #region AutoFit

        /// <summary>
        /// AutoFit is one of the properties whose change notifies the chart.
        /// </summary>
        public static readonly DependencyProperty AutoFitProperty =
            DependencyProperty.Register(DependencyClass.AutoFitProperty,
          typeof(bool), typeof(ThisClass),
          new PropertyMetadata(false, _OnAutoFitChanged));

        static void _OnAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            bool value = (bool)e.NewValue;

            Boolean valueNew = value;
            // A value equal to the mirror field is ignored, so repeated sets send no extra
            // notifications.
            if (_this.m_bAutoFit == valueNew) return;

            _this.m_bAutoFit = valueNew;

            #region OnOptionsChanged

            // The notification combines the general options-changed flag with the AutoFit-specific
            // flag in one bitwise OR.
            _this.NotifyChartNode(ChangeType.MAX_opt_OnOptionsChanged | ChangeType.OPT_AutoFit);

            #endregion
        }

        /// <summary>
        /// Gets or sets if auto fit axis ranges to added series data values.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if auto fit axis ranges to added series data values. This is a dependency property.")]
        [DefaultValue(false)]
        public bool AutoFit
        {
            get { return (bool)GetValue(ThisClass.AutoFitProperty); }
            set { SetValue(AutoFitProperty, value); }
        }

        #endregion //end AutoFit Property

        #region AxisWheelAction

        /// <summary>
        /// The metadata default matches m_mouseWheelAction's initializer, Pan.
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty =
            DependencyProperty.Register(DependencyClass.AxisWheelActionProperty,
          typeof(AxisWheelAction), typeof(ThisClass),
          new PropertyMetadata(ChartingMVVM.AxisWheelAction.Pan, _OnAxisWheelActionChanged));

        static void _OnAxisWheelActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // Copies the wheel action into the field; no notification.
            _this.m_mouseWheelAction = (AxisWheelAction)e.NewValue;
        }

        /// <summary>
        /// Gets or sets wheel action on axis.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wheel action on axis. This is a dependency property.")]
        [DefaultValue(ChartingMVVM.AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get { return (AxisWheelAction)GetValue(ThisClass.AxisWheelActionProperty); }
            set { SetValue(AxisWheelActionProperty, value); }
        }

        #endregion //end AxisWheelAction Property Code

        #region WheelAxisThickness

        /// <summary>
        /// Metadata default 2 matches m_dWheelAreaThickness; the DefaultValue attribute on the
        /// property states the same number as a string.
        /// </summary>
        public static readonly DependencyProperty WheelAreaThicknessProperty =
            DependencyProperty.Register(DependencyClass.WheelAreaThicknessProperty,
          typeof(double), typeof(ThisClass),
          new PropertyMetadata((double)2, _OnWheelAxisThicknessChanged));

        static void _OnWheelAxisThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;

            // The thickness is stored as given, with no validation or notification in this
            // callback.
            _this.m_dWheelAreaThickness = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets wheel reactive axis thickness.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wheel reactive axis thickness. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double WheelAreaThickness
        {
            get { return (double)GetValue(ThisClass.WheelAreaThicknessProperty); }
            set { SetValue(WheelAreaThicknessProperty, value); }
        }

        #endregion //end WheelAxisThickness Property

        #region MultiTouchSensitivity

        //MultiTouchSensitivity Dependency Property
        public static readonly DependencyProperty MultiTouchSensitivityProperty =
            DependencyProperty.Register(DependencyClass.MultiTouchSensitivityProperty,
                typeof(double), typeof(ThisClass),
                new PropertyMetadata(1.1, _OnMultiTouchSensitivityChanged));

        //MultiTouchSensitivity Dependency Property
        static void _OnMultiTouchSensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // The sensitivity is copied into m_dMultiTouchSensitivity with no notification. The
            // metadata default is 1.1.
            _this.m_dMultiTouchSensitivity = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets touch sensitivity.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets touch sensitivity. This is a dependency property.")]
        [DefaultValue(1.1)]
        public double MultiTouchSensitivity
        {
            get
            {
                return (double)GetValue(ThisClass.MultiTouchSensitivityProperty);
            }
            set
            {
                SetValue(ThisClass.MultiTouchSensitivityProperty, value);
            }
        }

        #endregion //end MultiTouchSensitivity

        #region ZoomBoxColor

        /// <summary>
        /// The metadata default is DefaultColors.ZoomBox, the same color the constructor derives
        /// for m_colorZoomBoxUI.
        /// </summary>
        public static readonly DependencyProperty ZoomBoxColorProperty =
            DependencyProperty.Register(DependencyClass.ZoomBoxColorProperty,
          typeof(Color), typeof(ThisClass),
          new PropertyMetadata(DefaultColors.ZoomBox, _OnZoomBoxColorChanged));

        static void _OnZoomBoxColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            Color value = (Color)e.NewValue;

            Color colorNew = value;
            // Comparing with the UI field skips redundant updates, including the one the
            // constructor triggers.
            if (colorNew != _this.m_colorZoomBoxUI)
            {
                // The UI and device-form color fields are passed to ChartTools.SetValues together,
                // so the color used for drawing follows the new value before the chart is
                // notified.
                ChartTools.SetValues(ref _this.m_colorZoomBoxUI, colorNew, ref _this._colorZoomBoxD);

                #region OnOptionsChanged
                _this.NotifyChartNode(ChangeType.MAX_opt_OnOptionsChanged);
                #endregion
            }
        }

        /// <summary>
        /// Gets or sets zoom box color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom box color. This is a dependency property.")]
        public Color ZoomBoxColor
        {
            get { return (Color)GetValue(ThisClass.ZoomBoxColorProperty); }
            set { SetValue(ZoomBoxColorProperty, value); }
        }

        #endregion //end ZoomBoxColor

        #region ZoomInBoxLineStyle

        /// <summary>
        /// The metadata default is null; the constructor replaces it with an owned instance through
        /// SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty ZoomInBoxLineStyleProperty =
            DependencyProperty.Register(DependencyClass.ZoomInBoxLineStyleProperty,
          typeof(LineStyle3DZoomBox), typeof(ThisClass),
          new PropertyMetadata(null, _OnZoomInBoxLineStyleChanged));

        static void _OnZoomInBoxLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            LineStyle3DZoomBox value = (LineStyle3DZoomBox)e.NewValue;

            // Notifies only when _setZoomInBoxLineStyle installed a new non-null style; assigning
            // null or the same instance sends nothing.
            if (_this._setZoomInBoxLineStyle(value))
            {
                #region OnOptionsChanged
                _this.NotifyChartNode(ChangeType.MAX_opt_OnOptionsChanged);
                #endregion
            }
        }

        /// <summary>
        /// Gets or sets zoom in box line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom in box line style. This is a dependency property.")]
        public LineStyle3DZoomBox ZoomInBoxLineStyle
        {
            get { return (LineStyle3DZoomBox)GetValue(ThisClass.ZoomInBoxLineStyleProperty); }
            set { SetValue(ZoomInBoxLineStyleProperty, value); }
        }

        #endregion //end ZoomInBoxLineStyle

        #region ZoomOutBoxLineStyle

        /// <summary>
        /// Null default, replaced at construction like the zoom-in style.
        /// </summary>
        public static readonly DependencyProperty ZoomOutBoxLineStyleProperty =
            DependencyProperty.Register(DependencyClass.ZoomOutBoxLineStyleProperty,
          typeof(LineStyle3DZoomBox), typeof(ThisClass),
          new PropertyMetadata(null, _OnZoomOutBoxLineStyleChanged));

        static void _OnZoomOutBoxLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            LineStyle3DZoomBox value = (LineStyle3DZoomBox)e.NewValue;

            // The same notify-on-true rule as the zoom-in style.
            if (_this._setZoomOutBoxLineStyle(value))
            {
                #region OnOptionsChanged
                _this.NotifyChartNode(ChangeType.MAX_opt_OnOptionsChanged);
                #endregion
            }
        }

        /// <summary>
        /// Gets or sets zoom out box line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets zoom out box line style. This is a dependency property.")]
        public LineStyle3DZoomBox ZoomOutBoxLineStyle
        {
            get { return (LineStyle3DZoomBox)GetValue(ThisClass.ZoomOutBoxLineStyleProperty); }
            set { SetValue(ZoomOutBoxLineStyleProperty, value); }
        }

        #endregion //end m_lineZoomOutBox property

        #region LimitBoxZoomInsideGraph

        /// <summary>
        /// Default true matches m_bLimitZoomInsideGraph.
        /// </summary>
        public static readonly DependencyProperty LimitBoxZoomInsideGraphProperty =
            DependencyProperty.Register(DependencyClass.LimitBoxZoomInsideGraphProperty,
          typeof(bool), typeof(ThisClass),
          new PropertyMetadata(true, _OnLimitBoxZoomInsideGraphChanged));

        static void _OnLimitBoxZoomInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            // Stored without any chart notification.
            _this.m_bLimitZoomInsideGraph = (bool)e.NewValue;
        }

        /// <summary>
        /// Limit box zooming inside graph.
        /// This is a dependency property.
        /// </summary>
        [Description("Limit box zooming inside graph.")]
        [DefaultValue(true)]
        public bool LimitBoxZoomInsideGraph
        {
            get { return (bool)GetValue(ThisClass.LimitBoxZoomInsideGraphProperty); }
            set { SetValue(LimitBoxZoomInsideGraphProperty, value); }
        }

        #endregion //end LimitZoomInsideGraph

        #region BoxZoomingOutCrossVisible

        /// <summary>
        /// Default true matches m_bDrawFrontCrossWhenZoomingOut.
        /// </summary>
        public static readonly DependencyProperty BoxZoomingOutCrossVisibleProperty =
            DependencyProperty.Register(DependencyClass.BoxZoomingOutCrossVisibleProperty,
          typeof(bool), typeof(ThisClass),
          new PropertyMetadata(true, _OnBoxZoomingOutCrossVisibleChanged));

        static void _OnBoxZoomingOutCrossVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            bool value = (bool)e.NewValue;

            // Notifies only on a real change of the mirror field.
            if (_this.m_bDrawFrontCrossWhenZoomingOut != value)
            {
                _this.m_bDrawFrontCrossWhenZoomingOut = value;

                #region OnOptionsChanged

                _this.NotifyChartNode(ChangeType.MAX_opt_OnOptionsChanged);

                #endregion
            }
        }

        /// <summary>
        /// Draw cross at zoom box front face when zooming out.
        /// This is a dependency property.
        /// </summary>
        [Description("Draw cross at zoom box front face when zooming out.")]
        [DefaultValue(true)]
        public bool BoxZoomingOutCrossVisible
        {
            get { return (bool)GetValue(ThisClass.BoxZoomingOutCrossVisibleProperty); }
            set { SetValue(BoxZoomingOutCrossVisibleProperty, value); }
        }

        #endregion //end DrawFrontCrossWhenZoomingOut

        #region BoxZoomOutFactor

        /// <summary>
        /// The callback is a static method, so its position before the registration field does not
        /// matter to the field initializer that references it.
        /// </summary>
        static void _OnBoxZoomOutFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            double value = (double)e.NewValue;

            // The value reaching this callback has passed the validation callback given in the
            // registration below.
            _this.m_dAxisZoomOutFactor = value;
        }

        /// <summary>
        /// Registered through ChartNode.Register with default 2.0 and
        /// BaseClass.ValidateValueAxisZoomOutFactor as the validation callback. A value that
        /// validation rejects causes WPF to throw on assignment, and the mirror field keeps its old
        /// value.
        /// </summary>
        public static readonly DependencyProperty BoxZoomOutFactorProperty =
            ChartNode.Register<double, ThisClass>(DependencyClass.BoxZoomOutFactorProperty,
                2.0,
                _OnBoxZoomOutFactorChanged,
                BaseClass.ValidateValueAxisZoomOutFactor,
                null
            );


        /// <summary>
        /// Zoom out factor. It's used when box-zooming out.
        /// This is a dependency property.
        /// </summary>
        [Description("Zoom out factor. It's used when box-zooming out.")]
        [DefaultValue(2.0)]
        public double BoxZoomOutFactor
        {
            get { return (double)GetValue(ThisClass.BoxZoomOutFactorProperty); }
            set { SetValue(BoxZoomOutFactorProperty, value); }
        }

        #endregion //end ZoomOutFactor

        #region RectangleZoomingThreshold

        /// <summary>
        /// Null default; the constructor installs a 4 by 4 threshold through _init_defaults.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomingThresholdProperty =
            DependencyProperty.Register(DependencyClass.RectangleZoomingThresholdProperty,
          typeof(PointIntXY), typeof(ThisClass),
          new PropertyMetadata(null, _OnRectangleZoomingThresholdChanged));

        static void _OnRectangleZoomingThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ThisClass _this = (ThisClass)d;
            PointIntXY value = (PointIntXY)e.NewValue;

            // The identity check stops the re-entrant call that _init_defaults causes when it
            // publishes its new default.
            if (_this.m_rectangleZoomingThreshold == value) return;

            _this._setRectangleZoomingThreshold(value);
        }

        /// <summary>
        /// Gets or sets rectangle zooming threshold.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets rectangle zooming threshold. This is a dependency property.")]
        public PointIntXY RectangleZoomingThreshold
        {
            get { return (PointIntXY)GetValue(ThisClass.RectangleZoomingThresholdProperty); }
            set { SetValue(RectangleZoomingThresholdProperty, value); }
        }

        #endregion //end m_pointZoomingThreshold

        #endregion //end Dependency properties

        #region Freezable

        /// <summary>
        /// Freezable cloning needs a new empty instance. This one runs the parameterless
        /// constructor, so it starts with a null owner and its own default styles and threshold.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ThisClass();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // No private state beyond the base class is copied here; the mirror fields are kept
            // current only by the property change callbacks.
            base.ClonePrivates(sourceFreezable);
        }

        #endregion //end Freezable
    }
}
