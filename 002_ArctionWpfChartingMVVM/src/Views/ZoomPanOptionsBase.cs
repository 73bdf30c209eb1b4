using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views
{
    /// <summary>
    /// Zoom Pan Options Base.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options base for ViewXY.")]
    public class ZoomPanOptionsBase : ChartNode
    {
        #region fields

        /// <summary>
        /// Zoom rectangle line.
        /// </summary>
        internal LineStyle m_zoomRectLine;
        /// <summary>
        /// Zoom rectangle fill.
        /// </summary>
        internal Fill m_zoomRectFill;
        /// <summary>
        /// Zoom out rectangle fill.
        /// </summary>
        internal Fill m_zoomOutRectFill;
        /// <summary>
        /// Rectangle zooming threshold X and Y.
        /// </summary>
        internal PointIntXY m_rectangleZoomingThreshold;
        /// <summary>
        /// Zoom out rectangle line.
        /// </summary>
        internal LineStyle m_zoomOutRectLine;

        /// <summary>
        /// The left mouse button press and mouse hold and drag action.
        /// </summary>
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.Zoom;
        /// <summary>
        /// The middle mouse button press and mouse hold and drag action.
        /// </summary>
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.Pan;
        /// <summary>
        /// The right mouse button press and mouse hold and drag action.
        /// </summary>
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.Pan;

        /// <summary>
        /// The threshold x an y pixels before the mouse pan motion action begins.
        /// </summary>
        internal Int32 m_iMousePanThreshold = 5;
        /// <summary>
        /// The zoom factor when zooming in and out using double click and mouse wheel.
        /// </summary>
        internal Double m_dZoomFactor = 2.0;
        /// <summary>
        /// The multi-touch rail lock angle - this is the angle in degrees that the user drags their finger during multi-touch interaction - to trigger the lock.
        /// </summary>
        internal Double m_dRailAngle = 20.0;
        /// <summary>
        /// Rectangle is zoomed about origin.
        /// </summary>
        internal Boolean m_bRectangleZoomAboutOrigin;
        /// <summary>
        /// Constructed?
        /// </summary>
        private Boolean Constructed;
        #endregion

        #region construction and destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsBase()
            : this((ViewBase)null)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptionsBase(ViewBase owner)
            : base(owner)
        {
            //Construct properties.
            Construct();
        }


        /// <summary>
        /// Construct object.
        /// </summary>
        private void Construct()
        {
            // Each Construct method disposes any existing instance first, so Construct can be
            // called again, as SetOwner does, without leaking sub-nodes.
            ConstructZoomRectLine();

            ConstructZoomRectFill();

            ConstructZoomOutRectFill();

            ConstructRectangleZoomingThreshold();

            ConstructZoomOutRectLine();
        }
        /// <summary>
        /// Construct Zoom rectangle line.
        /// </summary>
        private void ConstructZoomRectLine()
        {
            // Any previous line is disposed before it is replaced, because the options object owns
            // its sub-nodes.
            if (this.m_zoomRectLine != null)
            {
                this.m_zoomRectLine.Dispose();
            }

            // The field is assigned before SetCurrentValue below. The change callback then sees
            // the field equal to the new value and returns without disposing it or constructing
            // again.
            this.m_zoomRectLine = new LineStyle(this);
            ChartTools.SetColorMemberRGBA(ref this.m_zoomRectLine.m_colorUI, DefaultColors.SeriesLine, ref this.m_zoomRectLine.m_changedProperties);
            this.m_zoomRectLine.m_enumPattern = LinePattern.SmallDot;
            this.m_zoomRectLine.m_dWidth = 1.5;
            this.m_zoomRectLine.m_iPatternScale = 1;
            //To update dependency properties!
            this.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, this.m_zoomRectLine.m_colorUI);
            this.m_zoomRectLine.SetCurrentValue(LineStyle.PatternProperty, this.m_zoomRectLine.m_enumPattern);
            this.m_zoomRectLine.SetCurrentValue(LineStyle.WidthProperty, this.m_zoomRectLine.m_dWidth);
            this.m_zoomRectLine.SetCurrentValue(LineStyle.PatternScaleProperty, this.m_zoomRectLine.m_iPatternScale);

            // Publishes the new line through the dependency property so bindings and GetValue
            // return the same instance as the field.
            this.SetCurrentValue(ZoomRectLineProperty, this.m_zoomRectLine);
        }
        /// <summary>
        /// Construct Zoom rectangle fill.
        /// </summary>
        private void ConstructZoomRectFill()
        {
            if (this.m_zoomRectFill != null)
            {
                this.m_zoomRectFill.Dispose();
            }

            // The field is set before SetCurrentValue, so the ZoomRectFill callback's equality
            // check stops it and OnPropertyChanged is not raised.
            this.m_zoomRectFill = new Fill(this);
            ChartTools.SetColorMemberRGBA(ref this.m_zoomRectFill.m_colorUI, DefaultColors.View, ref this.m_zoomRectFill.m_changedProperties);
            this.m_zoomRectFill.m_enumGradientFillType = GradientFill.Solid;
            //To update dependency properties!
            this.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, this.m_zoomRectFill.m_colorUI);
            this.m_zoomRectFill.SetCurrentValue(Fill.GradientFillProperty, this.m_zoomRectFill.m_enumGradientFillType);

            this.SetCurrentValue(ZoomRectFillProperty, this.m_zoomRectFill);
        }
        /// <summary>
        /// Construct Zoom out rectangle fill.
        /// </summary>
        private void ConstructZoomOutRectFill()
        {
            if (this.m_zoomOutRectFill != null)
            {
                this.m_zoomOutRectFill.Dispose();
            }

            // The field is set before SetCurrentValue, so the ZoomOutRectFill callback returns on
            // its equality check.
            this.m_zoomOutRectFill = new Fill(this);
            ChartTools.SetColorMemberRGBA(ref this.m_zoomOutRectFill.m_colorUI, DefaultColors.View, ref this.m_zoomOutRectFill.m_changedProperties);
            this.m_zoomOutRectFill.m_enumGradientFillType = GradientFill.Solid;
            //To update dependency properties!
            this.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, this.m_zoomOutRectFill.m_colorUI);
            this.m_zoomOutRectFill.SetCurrentValue(Fill.GradientFillProperty, this.m_zoomOutRectFill.m_enumGradientFillType);

            this.SetCurrentValue(ZoomOutRectFillProperty, this.m_zoomOutRectFill);
        }
        /// <summary>
        /// Construct Rectangle zooming threshold X and Y.
        /// </summary>
        private void ConstructRectangleZoomingThreshold()
        {
            if (this.m_rectangleZoomingThreshold != null)
            {
                this.m_rectangleZoomingThreshold.Dispose();
            }

            // The default rectangle zoom threshold is 4 pixels in both X and Y.
            this.m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);

            this.SetCurrentValue(RectangleZoomingThresholdProperty, this.m_rectangleZoomingThreshold);
        }
        /// <summary>
        /// Construct Zoom out rectangle line.
        /// </summary>
        private void ConstructZoomOutRectLine()
        {
            if (this.m_zoomOutRectLine != null)
            {
                this.m_zoomOutRectLine.Dispose();
            }

            // The field is set first, so the ZoomOutRectLine callback returns on its equality
            // check.
            this.m_zoomOutRectLine = new LineStyle(this);
            ChartTools.SetColorMemberRGBA(ref this.m_zoomOutRectLine.m_colorUI, DefaultColors.SeriesLine, ref this.m_zoomOutRectLine.m_changedProperties);
            this.m_zoomOutRectLine.m_enumPattern = LinePattern.Solid;
            this.m_zoomOutRectLine.m_enumAntiAliasing = LineAntialias.Normal;
            this.m_zoomOutRectLine.m_dWidth = 1.5;
            //To update dependency properties!
            this.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, this.m_zoomOutRectLine.m_colorUI);
            this.m_zoomOutRectLine.SetCurrentValue(LineStyle.PatternProperty, this.m_zoomOutRectLine.m_enumPattern);
            this.m_zoomOutRectLine.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_zoomOutRectLine.m_enumAntiAliasing);
            this.m_zoomOutRectLine.SetCurrentValue(LineStyle.WidthProperty, this.m_zoomOutRectLine.m_dWidth);

            this.SetCurrentValue(ZoomOutRectLineProperty, this.m_zoomOutRectLine);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            // Sub-nodes are disposed only on an explicit dispose. The references are cleared in
            // both cases.
            if (disposing)
            {
                if (this.m_rectangleZoomingThreshold != null)
                {
                    this.m_rectangleZoomingThreshold.Dispose();
                }
                if (this.m_zoomOutRectFill != null)
                {
                    this.m_zoomOutRectFill.Dispose();
                }
                if (this.m_zoomOutRectLine != null)
                {
                    this.m_zoomOutRectLine.Dispose();
                }
                if (this.m_zoomRectFill != null)
                {
                    this.m_zoomRectFill.Dispose();
                }
                if (this.m_zoomRectLine != null)
                {
                    this.m_zoomRectLine.Dispose();
                }
            }
            // The fields are cleared so later calls such as EnsureAlphaForRectangles or SetOwner
            // see null.
            this.m_rectangleZoomingThreshold = null;
            this.m_zoomOutRectFill = null;
            this.m_zoomOutRectLine = null;
            this.m_zoomRectFill = null;
            this.m_zoomRectLine = null;

            base.Dispose(disposing);
        }
        #endregion


        /// <summary>
        /// Either fill may be null after Dispose, so each one is checked before use.
        /// </summary>
        internal void EnsureAlphaForRectangles()
        {
            if (m_zoomOutRectFill != null)
            {
                m_zoomOutRectFill.EnsureAlphaForFill();
            }

            if (m_zoomRectFill != null)
            {
                m_zoomRectFill.EnsureAlphaForFill();
            }
        }

        /// <summary>
        /// Gets or sets user interactive device primary button action. This is a dependency property.
        /// </summary>
        /// <value>The user primary device button action.</value>
        [Description("Gets or sets user interactive device primary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Zoom)]
        public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction
        {
            get
            {
                // Maps to the left mouse button field through OnDeviceButtonActionLeftChanged. The
                // default is Zoom.
                return (UserInteractiveDeviceButtonAction)this.GetValue(DevicePrimaryButtonActionProperty);
            }
            set
            {
                this.SetValue(DevicePrimaryButtonActionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets user interactive device tertiary button action. This is a dependency property.
        /// </summary>
        /// <value>The user tertiary device button action.</value>
        [Description("Gets or sets user interactive device tertiary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
        public UserInteractiveDeviceButtonAction DeviceTertiaryButtonAction
        {
            get
            {
                // Maps to the middle mouse button field. The default is Pan.
                return (UserInteractiveDeviceButtonAction)this.GetValue(DeviceTertiaryButtonActionProperty);
            }
            set
            {
                this.SetValue(DeviceTertiaryButtonActionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets user device interactive secondary button action. This is a dependency property.
        /// </summary>
        /// <value>The user secondary device button action.</value>
        [Description("Gets or sets user device interactive secondary button action. This is a dependency property.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
        public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction
        {
            get
            {
                // Maps to the right mouse button field. The default is Pan.
                return (UserInteractiveDeviceButtonAction)this.GetValue(DeviceSecondaryButtonActionProperty);
            }
            set
            {
                this.SetValue(DeviceSecondaryButtonActionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom rectangle line style. This is a dependency property.
        /// </summary>
        /// <value>The Zoom rectangle line.</value>
        [Description("Gets or sets zoom rectangle line style. This is a dependency property.")]
        public LineStyle ZoomRectLine
        {
            get
            {
                // Setting null makes the change callback rebuild the default dotted line.
                return (LineStyle)this.GetValue(ZoomRectLineProperty);
            }
            set
            {
                this.SetValue(ZoomRectLineProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets user interactive device panning threshold in pixels. This is a dependency property.
        /// </summary>
        /// <value>The The threshold x an y pixels before the mouse pan motion action begins.</value>
        [Description("Gets or sets user interactive device panning threshold in pixels. This is a dependency property.")]
        [DefaultValue(5)]
        public Int32 PanThreshold
        {
            get
            {
                return (Int32)this.GetValue(PanThresholdProperty);
            }
            set
            {
                // The coerce callback clamps negative values to 0. For example, -3 is stored as 0,
                // and the field is then updated in the change callback.
                SetValue(PanThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom factor. This is a dependency property.
        /// </summary>
        /// <value>The The zoom factor when zooming in and out using double click and mouse wheel.</value>
        [Description("Gets or sets zoom factor. This is a dependency property.")]
        [DefaultValue(2.0d)]
        public Double ZoomFactor
        {
            get
            {
                return (Double)this.GetValue(ZoomFactorProperty);
            }
            set
            {
                // The coerce callback raises values below 0.001 to 0.001. For example, 0 or -2
                // becomes 0.001, which keeps the factor positive for wheel and double-click zoom.
                SetValue(ZoomFactorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom rectangle fill. This is a dependency property.
        /// </summary>
        /// <value>The zoom rectangle fill.</value>
        [Description("Gets or sets zoom rectangle fill. This is a dependency property.")]
        public Fill ZoomRectFill
        {
            get
            {
                // Unlike the line properties, a change to this fill also raises OnPropertyChanged.
                return (Fill)this.GetValue(ZoomRectFillProperty);
            }
            set
            {
                this.SetValue(ZoomRectFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom out rectangle fill. This is a dependency property.
        /// </summary>
        /// <value>The zoom out rectangle fill.</value>
        [Description("Gets or sets zoom out rectangle fill. This is a dependency property.")]
        public Fill ZoomOutRectFill
        {
            get
            {
                return (Fill)this.GetValue(ZoomOutRectFillProperty);
            }
            set
            {
                this.SetValue(ZoomOutRectFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets multitouch rail angle. This is a dependency property.
        /// </summary>
        /// <value>The The multi-touch rail lock angle - this is the angle in degrees that the user drags their finger during multi-touch interaction - to trigger the lock.</value>
        [Description("Gets or sets multitouch rail angle. This is a dependency property.")]
        [DefaultValue(20.0d)]
        public Double RailAngle
        {
            get
            {
                return (Double)this.GetValue(RailAngleProperty);
            }
            set
            {
                // There is no coercion here, so any double, including negative values, reaches the
                // rail angle field.
                this.SetValue(RailAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets rectangle zooming threshold. This is a dependency property.
        /// </summary>
        /// <value>The rectangle zooming threshold.</value>
        [Description("Gets or sets rectangle zooming threshold. This is a dependency property.")]
        public PointIntXY RectangleZoomingThreshold
        {
            get
            {
                // Null is not kept. The change callback replaces it with a new default threshold.
                return (PointIntXY)this.GetValue(RectangleZoomingThresholdProperty);
            }
            set
            {
                this.SetValue(RectangleZoomingThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom out rectangle line style. This is a dependency property.
        /// </summary>
        /// <value>The Zoom out rectangle line.</value>
        [Description("Gets or sets zoom out rectangle line style. This is a dependency property.")]
        public LineStyle ZoomOutRectLine
        {
            get
            {
                return (LineStyle)this.GetValue(ZoomOutRectLineProperty);
            }
            set
            {
                this.SetValue(ZoomOutRectLineProperty, value);
            }
        }

        /// <summary>
        /// Create a new instance of the freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates the ViewXY ZoomPanOptions subtype, so copies of this base
            // are always that derived type.
            return new Arction.Wpf.ChartingMVVM.Views.ViewXY.ZoomPanOptions();
        }

        #region DependencyProperty registeration

        /// <summary>
        /// Identifies the <see cref="DevicePrimaryButtonAction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DevicePrimaryButtonActionProperty =
            DependencyProperty.Register(nameof(DevicePrimaryButtonAction), typeof(UserInteractiveDeviceButtonAction), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(UserInteractiveDeviceButtonAction.Zoom
            , new PropertyChangedCallback((ra, a) => { ((ZoomPanOptionsBase)ra).OnDeviceButtonActionLeftChanged((UserInteractiveDeviceButtonAction)a.NewValue); })
            ));
        /// <summary>
        /// Identifies the <see cref="DeviceTertiaryButtonAction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DeviceTertiaryButtonActionProperty =
            DependencyProperty.Register(nameof(DeviceTertiaryButtonAction), typeof(UserInteractiveDeviceButtonAction), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(UserInteractiveDeviceButtonAction.Pan
            , new PropertyChangedCallback((ra, a) => { ((ZoomPanOptionsBase)ra).OnDeviceButtonActionMiddleChanged((UserInteractiveDeviceButtonAction)a.NewValue); })));
        /// <summary>
        /// Identifies the <see cref="DeviceSecondaryButtonAction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DeviceSecondaryButtonActionProperty =
            DependencyProperty.Register(nameof(DeviceSecondaryButtonAction), typeof(UserInteractiveDeviceButtonAction), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(UserInteractiveDeviceButtonAction.Pan
            , new PropertyChangedCallback((ra, a) => { ((ZoomPanOptionsBase)ra).OnDeviceButtonActionRightChanged((UserInteractiveDeviceButtonAction)a.NewValue); })));
        /// <summary>
        /// Identifies the <see cref="ZoomRectLine"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomRectLineProperty =
            DependencyProperty.Register(nameof(ZoomRectLine), typeof(LineStyle), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(null
            , new PropertyChangedCallback((ra, a) => { ((ZoomPanOptionsBase)ra).OnZoomRectLineChanged((LineStyle)a.NewValue); })));
        /// <summary>
        /// Identifies the <see cref="PanThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanThresholdProperty =
            CreateDependencyProperty<Int32, ZoomPanOptionsBase>(nameof(PanThreshold), 5
            , (ra, a) => { ((ZoomPanOptionsBase)ra).m_iMousePanThreshold = (Int32)a.NewValue; }
            , (ra, a) => { var value = (Int32)a; if (value < 0) { value = 0; } return value; }, null);
        /// <summary>
        /// Identifies the <see cref="ZoomFactor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty =
            CreateDependencyProperty<Double, ZoomPanOptionsBase>(nameof(ZoomFactor), 2.0
            , (ra, a) => { ((ZoomPanOptionsBase)ra).m_dZoomFactor = (Double)a.NewValue; }
            , (ra, a) => { var value = (Double)a; if (value < 0.001) { value = 0.001; } return value; }, null);
        /// <summary>
        /// Identifies the <see cref="ZoomRectFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomRectFillProperty =
            DependencyProperty.Register(nameof(ZoomRectFill), typeof(Fill), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(null
            , new PropertyChangedCallback((ra, a) => { var z = (ZoomPanOptionsBase)ra; var value = (Fill)a.NewValue; if (z.m_zoomRectFill == value) { return; } z.OnZoomRectFillChanged(value); z.OnPropertyChanged(0, null); })));
        /// <summary>
        /// Identifies the <see cref="ZoomOutRectFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomOutRectFillProperty =
            DependencyProperty.Register(nameof(ZoomOutRectFill), typeof(Fill), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(null
            , new PropertyChangedCallback((ra, a) => { var z = (ZoomPanOptionsBase)ra; var value = (Fill)a.NewValue; if (z.m_zoomOutRectFill == value) { return; } z.OnZoomOutRectFillChanged(value); z.OnPropertyChanged(0, null); })));
        /// <summary>
        /// Identifies the <see cref="RailAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RailAngleProperty =
            DependencyProperty.Register(nameof(RailAngle), typeof(Double), typeof(ZoomPanOptionsBase), new PropertyMetadata(20.0d, new PropertyChangedCallback((ra, a) => { ((ZoomPanOptionsBase)ra).m_dRailAngle = (double)a.NewValue; })));
        /// <summary>
        /// Identifies the <see cref="RectangleZoomingThreshold"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomingThresholdProperty =
            DependencyProperty.Register(nameof(RectangleZoomingThreshold), typeof(PointIntXY), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(null
            , new PropertyChangedCallback((ra, a) => { var z = (ZoomPanOptionsBase)ra; var value = (PointIntXY)a.NewValue; if (z.m_rectangleZoomingThreshold == value) { return; } z.OnRectangleZoomingThresholdChanged(value); })));
        /// <summary>
        /// Identifies the <see cref="ZoomOutRectLine"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomOutRectLineProperty =
            DependencyProperty.Register(nameof(ZoomOutRectLine), typeof(LineStyle), typeof(ZoomPanOptionsBase)
            , new PropertyMetadata(null
            , new PropertyChangedCallback((ra, a) => { var z = (ZoomPanOptionsBase)ra; var value = (LineStyle)a.NewValue; if (z.m_zoomOutRectLine == value) { return; } z.OnZoomOutRectLineChanged(value); })));

        #endregion

        #region Dependency property changed

        /// <summary>
        /// Dependency property action device button action left changed.
        /// </summary>
        /// <param name="action">New action.</param>
        private void OnDeviceButtonActionLeftChanged(UserInteractiveDeviceButtonAction action)
        {
            OnDeviceButtonActionChanged(action, ref this.m_mouseButtonActionLeft);
        }
        /// <summary>
        /// Dependency property action device button action right changed.
        /// </summary>
        /// <param name="action">New action.</param>
        private void OnDeviceButtonActionRightChanged(UserInteractiveDeviceButtonAction action)
        {
            OnDeviceButtonActionChanged(action, ref this.m_mouseButtonActionRight);
        }
        /// <summary>
        /// Dependency property action device button action middle changed.
        /// </summary>
        /// <param name="action">New action.</param>
        private void OnDeviceButtonActionMiddleChanged(UserInteractiveDeviceButtonAction action)
        {
            OnDeviceButtonActionChanged(action, ref this.m_mouseButtonActionMiddle);
        }


        /// <summary>
        /// Copies a button's new drag action into its field. Zoom is refused while any X axis
        /// scrolls in Sweeping mode. The check runs only once the owner is a loaded ViewXY with an
        /// X axis list, so values set during construction or before load are always taken as they
        /// are.
        /// </summary>
        private void OnDeviceButtonActionChanged(UserInteractiveDeviceButtonAction newAction, ref UserInteractiveDeviceButtonAction currentAction)
        {
            var view = this.m_owner as Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY;


            if (view != null && ExtensionsClass.IsWindowLoaded(m_lcc, false) && view.m_listXAxes != null)
            {
                //Verify allowed settings - zoom/pan an all buttons!
                if (newAction == UserInteractiveDeviceButtonAction.Zoom)
                {
                    //Constraints with SweepingAxes - buttons cannot be set to zoom!
                    var containsSweepingXAxes = false;
                    // All axes are scanned. A single Sweeping axis is enough to block zoom.
                    foreach (var xAxis in view.m_listXAxes)
                    {
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                        {
                            containsSweepingXAxes = true;
                        }
                    }
                    if (containsSweepingXAxes)
                    {
                        //Undo change!
                        newAction = currentAction;
                        m_lcc.DataErrorAdd(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, WarningMessages.m_sZoomingNotAllowedWithSweepingXAxes, "", true, null);
                    }
                }
                else
                {
                    currentAction = newAction;
                }
            }
            //Allow change
            currentAction = newAction;
        }


        /// <summary>
        /// Dependency property ZoomRectLine changed.
        /// </summary>
        /// <param name="value">New value.</param>
        private void OnZoomRectLineChanged(LineStyle value)
        {
            // Returning only when the same non-null instance is assigned again stops the
            // constructors' own SetCurrentValue call from disposing the line they have just
            // created. A null value falls through, so the default line is rebuilt.
            if (this.m_zoomRectLine == value && value != null) { return; }
            if (this.m_zoomRectLine != null) { this.m_zoomRectLine.Dispose(); }
            this.m_zoomRectLine = value;
            if (this.m_zoomRectLine != null) { this.m_zoomRectLine.SetOwner(this); } else { ConstructZoomRectLine(); }
        }
        /// <summary>
        /// Dependency property OnZoomRectFillChanged
        /// </summary>
        /// <param name="value">New value.</param>
        private void OnZoomRectFillChanged(Fill value)
        {
            // Assigning the current instance again is a no-op. Without this check the fill would
            // be disposed and then kept as the active fill.
            if (value == this.m_zoomRectFill)
            {
                return;
            }
            if (this.m_zoomRectFill != null)
            {
                this.m_zoomRectFill.Dispose();
            }
            this.m_zoomRectFill = value;
            // A non-null fill is taken over by this node. Null rebuilds the default solid fill, so
            // the field is never left null after a change.
            if (value != null)
            {
                this.m_zoomRectFill.SetOwner(this);
            }
            else
            {
                ConstructZoomRectFill();
            }
        }
        /// <summary>
        /// Dependency property OnZoomOutRectFillChanged
        /// </summary>
        /// <param name="value">New value.</param>
        private void OnZoomOutRectFillChanged(Fill value)
        {
            if (value == this.m_zoomOutRectFill)
            {
                return;
            }
            if (this.m_zoomOutRectFill != null)
            {
                this.m_zoomOutRectFill.Dispose();
            }
            this.m_zoomOutRectFill = value;
            // A non-null fill is taken over by this node. Null rebuilds the default fill.
            if (value != null)
            {
                this.m_zoomOutRectFill.SetOwner(this);
            }
            else
            {
                ConstructZoomOutRectFill();
            }
        }
       
        /// <summary>
        /// Dependency property RectangleZoomingThreshold
        /// </summary>
        /// <param name="value">New value.</param>
        private void OnRectangleZoomingThresholdChanged(PointIntXY value)
        {
            // The dependency property callback has already returned if this is the same instance.
            // Null is replaced with the default threshold of 4 by 4.
            this.m_rectangleZoomingThreshold = value;
            if (value != null)
            {
                m_rectangleZoomingThreshold.SetOwner(this);
            }
            else
            {
                ConstructRectangleZoomingThreshold();
            }            
        }
        /// <summary>
        /// Dependency property ZoomOutRectLine
        /// </summary>
        /// <param name="value">New value.</param>
        private void OnZoomOutRectLineChanged(LineStyle value)
        {
            // The dependency property callback has already returned if this is the same instance.
            // Null is replaced with the default solid zoom out line.
            this.m_zoomOutRectLine = value;
            if (value != null)
            {
                this.m_zoomOutRectLine.SetOwner(this);
            }
            else
            {
                ConstructZoomOutRectLine();
            }            
        }

        #endregion


        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override Boolean SetOwner(IChartNodeInt owner)
        {
            // A missing zoom line is taken to mean the sub-nodes were never built, for example
            // after the parameterless constructor path or deserialization, so all of them are
            // constructed with defaults.
            Boolean changed = base.SetOwner(owner);
            if (this.m_zoomRectLine == null)
            {
                this.Construct();
            }
            else
            {
                // The result is ORed so that the method reports a change when the base or any
                // sub-node changed owner.
                changed |= this.m_zoomRectLine.SetOwner(this);
            }
            if (this.m_zoomOutRectFill != null)
            {
                changed |= this.m_zoomOutRectFill.SetOwner(this);
            }
            if (this.m_zoomRectFill != null)
            {
                changed |= this.m_zoomRectFill.SetOwner(this);
            }
            if (this.m_zoomOutRectLine != null)
            {
                changed |= this.m_zoomOutRectLine.SetOwner(this);
            }
            if (this.m_rectangleZoomingThreshold != null)
            {
                changed |= this.m_rectangleZoomingThreshold.SetOwner(this);
            }
            return changed;
        }

        /// <summary>
        /// Return string.
        /// </summary>
        public override String ToString()
        {
            // Returns an empty string, so property grids show no summary text for this node.
            return "";
        }
    }
}
