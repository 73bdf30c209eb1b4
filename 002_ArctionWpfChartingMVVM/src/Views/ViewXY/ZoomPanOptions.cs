using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Defines view's zoom, pan options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan options for ViewXY.")]
    public class ZoomPanOptions : ZoomPanOptionsBase
    {
        #region Static

        /// <summary>
        /// Identifies the <see cref="ZoomPanOptions.AutoYFit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoYFitProperty
            = DependencyProperty.Register("AutoYFit", typeof(AutoYFit), typeof(ZoomPanOptions), new PropertyMetadata(default(AutoYFit), OnAutoYFitPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ZoomPanOptions.AspectRatioOptions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AspectRatioOptionsProperty
            = DependencyProperty.Register("AspectRatioOptions", typeof(AspectRatioOptions), typeof(ZoomPanOptions), new PropertyMetadata(default(AspectRatioOptions), OnAspectRatioOptionsPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ZoomPanOptions.WheelZooming"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WheelZoomingProperty
            = DependencyProperty.Register("WheelZooming", typeof(WheelZooming), typeof(ZoomPanOptions), new PropertyMetadata(WheelZooming.HorizontalAndVertical, OnWheelZoomingPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="RectangleZoomMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomModeProperty
            = DependencyProperty.Register("RectangleZoomMode", typeof(RectangleZoomMode), typeof(ZoomPanOptions), new PropertyMetadata(RectangleZoomMode.HorizontalAndVertical, OnRectangleZoomModePropertyChanged));
        /// <summary>
        /// Identifies the <see cref="AltEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AltEnabledProperty
            = DependencyProperty.Register("AltEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, OnAltEnabledPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ShiftEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShiftEnabledProperty
            = DependencyProperty.Register("ShiftEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, OnShiftEnabledPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="CtrlEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CtrlEnabledProperty
            = DependencyProperty.Register("CtrlEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, OnCtrlEnabledPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="IgnoreZerosInLogFit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IgnoreZerosInLogFitProperty
            = DependencyProperty.Register("IgnoreZerosInLogFit", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, OnIgnoreZerosInLogFitPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="MultiTouchZoomEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiTouchZoomEnabledProperty
            = DependencyProperty.Register("MultiTouchZoomEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, OnMultiTouchZoomEnabledPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="MultiTouchPanEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiTouchPanEnabledProperty
            = DependencyProperty.Register("MultiTouchPanEnabled", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(true, OnMultiTouchPanEnabledPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="MultiTouchSensitivity"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiTouchSensitivityProperty
            = DependencyProperty.Register("MultiTouchSensitivity", typeof(double), typeof(ZoomPanOptionsBase), new PropertyMetadata(2.0, OnMultiTouchSensitivityPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="MultiTouchZoomDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiTouchZoomDirectionProperty
            = DependencyProperty.Register("MultiTouchZoomDirection", typeof(MultiTouchZoomDirection), typeof(ZoomPanOptionsBase), new PropertyMetadata(MultiTouchZoomDirection.Rails, OnMultiTouchZoomDirectionPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="RectangleZoomUnitsLinkYAxes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomUnitsLinkYAxesProperty
            = DependencyProperty.Register("RectangleZoomUnitsLinkYAxes", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, OnRectangleZoomUnitsLinkYAxesPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ViewFitYMarginPixels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewFitYMarginPixelsProperty
            = ChartNode.CreateProp<int, ZoomPanOptionsBase>("ViewFitYMarginPixels", 0, OnViewFitYMarginPixelsChanged, ZoomPanOptionsBase.VerifyViewFitYMarginPixels, null);
        /// <summary>
        /// Identifies the <see cref="RectangleZoomLimitInsideGraph"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RectangleZoomLimitInsideGraphProperty
            = DependencyProperty.Register("RectangleZoomLimitInsideGraph", typeof(bool), typeof(ZoomPanOptionsBase), new PropertyMetadata(false, OnRectangleZoomLimitInsideGraphPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="PanDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanDirectionProperty
            = DependencyProperty.Register("PanDirection", typeof(PanDirection), typeof(ZoomPanOptions), new PropertyMetadata(PanDirection.Both, OnPanDirectionPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="RightToLeftZoomAction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightToLeftZoomActionProperty
            = DependencyProperty.Register("RightToLeftZoomAction", typeof(RightToLeftZoomActionXY), typeof(ZoomPanOptions), new PropertyMetadata(RightToLeftZoomActionXY.ZoomToFit, OnRightToLeftZoomActionPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ZoomPanOptions.AxisWheelAction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty
            = DependencyProperty.Register("AxisWheelAction", typeof(AxisWheelAction), typeof(ZoomPanOptions), new PropertyMetadata(AxisWheelAction.Pan, OnAxisWheelActionPropertyChanged));

        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnAutoYFitPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only when the stored value differs, so assigning the same
            // instance again does not pass through SetAutoYFit.
            ZoomPanOptions This = (ZoomPanOptions)obj;
            AutoYFit newValue = (AutoYFit)e.NewValue;

            // Setting null here does not leave the option empty: SetAutoYFit disposes the old
            // instance and builds a disabled default in its place.
            This.SetAutoYFit(newValue);
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnAspectRatioOptionsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptions This = (ZoomPanOptions)dependencyObject;
            AspectRatioOptions newValue = (AspectRatioOptions)e.NewValue;

            // The field can already hold this value when CreateDefaultAspectRatio or
            // SetAspectRatioOptions wrote it before calling SetCurrentValue; returning here stops
            // a second ownership pass and a redundant change notice.
            if (This.m_aspectRatio == newValue)
            {
                return;
            }

            This.SetAspectRatioOptions(newValue);

            // Owners are told only after the new options have been adopted, so a redraw caused by
            // the notice sees the new aspect ratio.
            This.NotifyChange(0u, null);
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnWheelZoomingPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_mouseWheelZooming = (WheelZooming)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback for zooming about the zoom origin.
        /// </summary>
        internal static void OnRectangleZoomAboutOriginPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The origin flag and the simple direction are combined into one of six modes; the
            // simple direction is kept and only the flag changes, so Horizontal with the flag set
            // becomes AboutXAxisZoomOrigin.
            ZoomPanOptions This = (ZoomPanOptions)dependencyObject;
            bool aboutOrigin = (bool)e.NewValue;

            This.SetRectangleZoomMode(This.GetSimpleRectangleZoomMode, aboutOrigin);
            // The public property is refreshed from the combined field and may therefore show one
            // of the About modes, which triggers OnRectangleZoomModePropertyChanged again.
            This.SetCurrentValue(RectangleZoomModeProperty, This.m_rectangleZoomMode);
        }
        /// <summary>
        /// Define dependency property change callback for simple rectangle zoom mode.
        /// </summary>
        internal static void OnRectangleZoomSimpleModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The direction changes while the existing origin flag is kept, so Vertical while
            // about origin becomes AboutYAxisZoomOrigin.
            ZoomPanOptions This = (ZoomPanOptions)dependencyObject;
            RectangleZoomMode newValue = (RectangleZoomMode)e.NewValue;

            This.SetRectangleZoomMode(newValue, This.IsRectangleZoomAboutOrigin);
            This.SetCurrentValue(RectangleZoomModeProperty, This.m_rectangleZoomMode);
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnRectangleZoomModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The field keeps the full mode, origin included, while the property is reset below to
            // the simple direction only.
            ZoomPanOptions This = (ZoomPanOptions)dependencyObject;
            if (This.m_bRectangleZoomModeWriteBack)
            {
                return;
            }
            This.m_rectangleZoomMode = (RectangleZoomMode)e.NewValue;
            // This only logs a message when the direction is Horizontal or Vertical and an aspect
            // ratio is set; the mode itself is never changed.
            This.EnsureValidRectangleZoomMode();
            // Writing the simple direction back calls this callback again; the flag makes that
            // second pass return so the field keeps the origin part.
            This.m_bRectangleZoomModeWriteBack = true;
            try
            {
                This.SetCurrentValue(RectangleZoomModeProperty, This.GetSimpleRectangleZoomMode);
            }
            finally
            {
                This.m_bRectangleZoomModeWriteBack = false;
            }
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnAltEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bAltEnabled = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnShiftEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bShiftEnabled = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnCtrlEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bCtrlEnabled = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnIgnoreZerosInLogFitPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bIgnoreZerosInLogFit = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnMultiTouchZoomEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bMultiTouchZoomEnabled = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnMultiTouchPanEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bMultiTouchPanEnabled = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnMultiTouchSensitivityPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_dMultiTouchSensitivity = (double)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnMultiTouchZoomDirectionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_multiTouchZoomDirection = (MultiTouchZoomDirection)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnRectangleZoomUnitsLinkYAxesPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bRectangleZoomUnitsLinkYAxes = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnViewFitYMarginPixelsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The range check is done by VerifyViewFitYMarginPixels when the property is
            // registered, so the value arriving here has already passed it.
            ZoomPanOptions This = (ZoomPanOptions)dependencyObject;
            int newValue = (int)e.NewValue;

            This.m_iViewFitYMarginPixels = newValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnRectangleZoomLimitInsideGraphPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_bRectangleZoomLimitInsideGraph = (bool)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnPanDirectionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_panDirection = (PanDirection)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnRightToLeftZoomActionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_rightToLeftZoomAction = (RightToLeftZoomActionXY)e.NewValue;
        }
        /// <summary>
        /// Define dependency property change callback.
        /// </summary>
        internal static void OnAxisWheelActionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptions)dependencyObject).m_mouseWheelAction = (AxisWheelAction)e.NewValue;
        }

        #endregion Static



        #region Fields

        /// <summary>
        /// These two sub-objects are owned and disposed by this class and are never left null after
        /// construction or SetOwners.
        /// </summary>
        internal AutoYFit m_autoYFit;
        internal AspectRatioOptions m_aspectRatio;

        // WheelZooming:
        internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
        // RectangleZooming:
        internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
        [NonSerialized]
        private bool m_bRectangleZoomModeWriteBack = false;

        // Modifiers:
        internal bool m_bAltEnabled = true;
        internal bool m_bShiftEnabled = true;
        internal bool m_bCtrlEnabled = true;
        internal bool m_bIgnoreZerosInLogFit = false;

        // MultiTouch:
        internal bool m_bMultiTouchZoomEnabled = true;
        internal bool m_bMultiTouchPanEnabled = true;
        /// <summary>
        /// Kept equal to the dependency property default of 2.0 so readers of the field see the
        /// same value before any callback runs.
        /// </summary>
        internal double m_dMultiTouchSensitivity = 2.0;
        internal MultiTouchZoomDirection m_multiTouchZoomDirection = MultiTouchZoomDirection.Rails;

        internal bool m_bRectangleZoomUnitsLinkYAxes = false;
        internal int m_iViewFitYMarginPixels = 0;
        internal bool m_bRectangleZoomLimitInsideGraph = false;

        internal PanDirection m_panDirection = PanDirection.Both;
        internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
        internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;

        #endregion Fields



        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptions()
            : this(null)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptions(ViewXY owner)
            : base(owner)
        {
            // Default sub-objects must exist before the owner is first used; SetOwners rebuilds
            // them if they were lost later.
            this.SetDefaultPropertyValues();
        }

        /// <summary>
        /// Set default values.
        /// </summary>
        private void SetDefaultPropertyValues()
        {
            // The aspect ratio is built first so that checks of the rectangle zoom mode that read
            // m_aspectRatio find a value.
            CreateDefaultAspectRatio();
            CreateDefaultAutoYFit();
        }

        #endregion Constructors



        #region Properties

        /// <summary>
        /// Gets or sets auto Y fit options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets auto Y fit options. This is a dependency property.")]
        public AutoYFit AutoYFit
        {
            get
            {
                return (AutoYFit)GetValue(AutoYFitProperty);
            }
            set
            {
                SetValue(AutoYFitProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets aspect ratio options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets aspect ratio options. This is a dependency property.")]
        public AspectRatioOptions AspectRatioOptions
        {
            get
            {
                return (AspectRatioOptions)GetValue(AspectRatioOptionsProperty);
            }
            set
            {
                SetValue(AspectRatioOptionsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets user interactive device wheel zooming.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel zooming. This is a dependency property.")]
        [DefaultValue(WheelZooming.HorizontalAndVertical)]
        public WheelZooming WheelZooming
        {
            get
            {
                // dependency property.
                return (WheelZooming)GetValue(WheelZoomingProperty);
            }
            set
            {
                // dependency property.
                SetValue(WheelZoomingProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets rectangle zoom mode.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets rectangle zoom mode. This is a dependency property.")]
        [DefaultValue(RectangleZoomMode.HorizontalAndVertical)]
        public RectangleZoomMode RectangleZoomMode
        {
            get
            {
                // dependency property.
                return (RectangleZoomMode)GetValue(RectangleZoomModeProperty);
            }
            set
            {
                // dependency property.
                SetValue(RectangleZoomModeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets link zooming if possible based on Units texts.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets link zooming if possible based on Units texts. This is a dependency property.")]
        [DefaultValue(false)]
        public bool RectangleZoomUnitsLinkYAxes
        {
            get
            {
                return (bool)GetValue(RectangleZoomUnitsLinkYAxesProperty);
            }
            set
            {
                SetValue(RectangleZoomUnitsLinkYAxesProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if alt-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if alt-key is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AltEnabled
        {
            get
            {
                return (bool)GetValue(AltEnabledProperty);
            }
            set
            {
                SetValue(AltEnabledProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if shift-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if shift-key is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool ShiftEnabled
        {
            get
            {
                return (bool)GetValue(ShiftEnabledProperty);
            }
            set
            {
                SetValue(ShiftEnabledProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if Ctrl-key is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Ctrl-key is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CtrlEnabled
        {
            get
            {
                return (bool)GetValue(CtrlEnabledProperty);
            }
            set
            {
                SetValue(CtrlEnabledProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if ignore zero Y values in auto-fitting, when using logarithmic Y axis.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if ignore zero Y values in auto-fitting, when using logarithmic Y axis. This is a dependency property.")]
        [DefaultValue(false)]
        public bool IgnoreZerosInLogFit
        {
            get
            {
                return (bool)GetValue(IgnoreZerosInLogFitProperty);
            }
            set
            {
                SetValue(IgnoreZerosInLogFitProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if enable multitouch zooming.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch zooming. This is a dependency property.")]
        [DefaultValue(true)]
        public bool MultiTouchZoomEnabled
        {
            get
            {
                return (bool)GetValue(MultiTouchZoomEnabledProperty);
            }
            set
            {
                SetValue(MultiTouchZoomEnabledProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if enable multitouch panning.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enable multitouch panning. This is a dependency property.")]
        [DefaultValue(true)]
        public bool MultiTouchPanEnabled
        {
            get
            {
                return (bool)GetValue(MultiTouchPanEnabledProperty);
            }
            set
            {
                SetValue(MultiTouchPanEnabledProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets touch sensitivity.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets touch sensitivity. This is a dependency property.")]
        [DefaultValue(2d)]
        public double MultiTouchSensitivity
        {
            get
            {
                return (double)GetValue(MultiTouchSensitivityProperty);
            }
            set
            {
                SetValue(MultiTouchSensitivityProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets multitouch zoom direction.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets multitouch zoom direction. This is a dependency property.")]
        [DefaultValue(MultiTouchZoomDirection.Rails)]
        public MultiTouchZoomDirection MultiTouchZoomDirection
        {
            get
            {
                return (MultiTouchZoomDirection)GetValue(MultiTouchZoomDirectionProperty);
            }
            set
            {
                SetValue(MultiTouchZoomDirectionProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets view fitting margin in pixels, gap left into top and bottom of Y axes.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets view fitting margin in pixels, gap left into top and bottom of Y axes. This is a dependency property.")]
        [DefaultValue(0)]
        public int ViewFitYMarginPixels
        {
            get
            {
                return (int)GetValue(ViewFitYMarginPixelsProperty);
            }
            set
            {
                SetValue(ViewFitYMarginPixelsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets, if limit rectangle zoom inside graph.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets, if limit rectangle zoom inside graph. This is a dependency property.")]
        [DefaultValue(false)]
        public bool RectangleZoomLimitInsideGraph
        {
            get
            {
                return (bool)GetValue(RectangleZoomLimitInsideGraphProperty);
            }
            set
            {
                SetValue(RectangleZoomLimitInsideGraphProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets pan direction.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets pan direction. This is a dependency property.")]
        [DefaultValue(PanDirection.Both)]
        public PanDirection PanDirection
        {
            get
            {
                return (PanDirection)GetValue(PanDirectionProperty);
            }
            set
            {
                SetValue(PanDirectionProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets right-to-left zoom action.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
        [DefaultValue(RightToLeftZoomActionXY.ZoomToFit)]
        public RightToLeftZoomActionXY RightToLeftZoomAction
        {
            get
            {
                return (RightToLeftZoomActionXY)GetValue(RightToLeftZoomActionProperty);
            }
            set
            {
                SetValue(RightToLeftZoomActionProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets user interactive device wheel action on axis.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel action on axis. This is a dependency property.")]
        [DefaultValue(AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get
            {
                return (AxisWheelAction)GetValue(AxisWheelActionProperty);
            }
            set
            {
                SetValue(AxisWheelActionProperty, value);
            }
        }

        #endregion Properties



        #region Internal methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetOwners(IChartNodeInt owner)
        {
            // The result is true when any ownership changed; building a default object also counts
            // as a change.
            bool ret = base.SetOwners(owner);

            if (m_autoYFit != null)
            {
                ret |= m_autoYFit.SetOwners(this);
            }
            else
            {
                // A null sub-object, as after Dispose or deserialization, is replaced with a
                // default so the invariant of non-null children holds.
                CreateDefaultAutoYFit();
                ret = true;
            }

            if (m_aspectRatio != null)
            {
                ret |= m_aspectRatio.SetOwners(this);
            }
            else
            {
                CreateDefaultAspectRatio();
                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// Dispose subnodes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_autoYFit != null)
                {
                    m_autoYFit.Dispose();
                }
                if (m_aspectRatio != null)
                {
                    m_aspectRatio.Dispose();
                }
            }

            // The fields are cleared on both dispose paths so that a later SetOwners call
            // recreates defaults instead of reusing disposed objects.
            m_autoYFit = null;
            m_aspectRatio = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Create default values.
        /// </summary>
        private void CreateDefaultAutoYFit()
        {
            // The previous instance is disposed before being replaced because this class owns it.
            if (m_autoYFit != null)
            {
                m_autoYFit.Dispose();
            }

            m_autoYFit = new AutoYFit(this);
            // Fields are written directly and then pushed into the dependency properties below, so
            // the values apply even if the property callbacks are not run during construction.
            m_autoYFit.m_bEnabled = false;
            m_autoYFit.m_bTargetAllYAxes = false;
            // The default refresh interval is 100 milliseconds.
            m_autoYFit.m_uiUpdateIntervalMs = 100;

            m_autoYFit.SetCurrentValue(AutoYFit.EnabledProperty, m_autoYFit.m_bEnabled);
            m_autoYFit.SetCurrentValue(AutoYFit.TargetAllYAxesProperty, m_autoYFit.m_bTargetAllYAxes);
            m_autoYFit.SetCurrentValue(AutoYFit.UpdateIntervalProperty, m_autoYFit.m_uiUpdateIntervalMs);

            // SetCurrentValue keeps any binding on the property; this triggers
            // OnAutoYFitPropertyChanged, which then reaches SetAutoYFit with the same instance.
            SetCurrentValue(AutoYFitProperty, m_autoYFit);
        }
        private void CreateDefaultAspectRatio()
        {
            if (m_aspectRatio != null)
            {
                m_aspectRatio.Dispose();
            }

            m_aspectRatio = new AspectRatioOptions(this);

            SetCurrentValue(AspectRatioOptionsProperty, m_aspectRatio);
        }
        private void SetAutoYFit(AutoYFit autoYFit)
        {
            // The old instance is disposed only when it is a different object; disposing the one
            // being assigned would leave a disposed child in use.
            if (m_autoYFit != null
            && m_autoYFit != autoYFit)
            {
                m_autoYFit.Dispose();
            }
            m_autoYFit = autoYFit;

            if (m_autoYFit != null)
            {
                m_autoYFit.SetOwners(this);
            }
            else
            {
                // Null becomes a fresh default rather than a missing child.
                CreateDefaultAutoYFit();
            }
        }
        private void SetAspectRatioOptions(AspectRatioOptions aspectRatio)
        {
            if (m_aspectRatio != null
            && m_aspectRatio != aspectRatio)
            {
                m_aspectRatio.Dispose();
            }
            m_aspectRatio = aspectRatio;

            if (m_aspectRatio != null)
            {
                m_aspectRatio.SetOwners(this);
            }
            else
            {
                // Null becomes a fresh default rather than a missing child.
                CreateDefaultAspectRatio();
            }
        }

        /// <summary>
        /// Check if rectangle zooming is currently about the zoom origin.
        /// </summary>
        internal bool IsRectangleZoomAboutOrigin
        {
            get
            {
                // Only the three About modes count as zooming about the origin; any other value
                // reports false.
                switch (m_rectangleZoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                    case RectangleZoomMode.Horizontal:
                    case RectangleZoomMode.Vertical:
                        return false;

                    case RectangleZoomMode.AboutXYZoomOrigin:
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Check if rectangle zooming is currently in that mode.
        /// </summary>
        internal bool IsZoomingRectangleHorizontal
        {
            get
            {
                return m_rectangleZoomMode == RectangleZoomMode.Horizontal;
            }
        }

        #endregion



        #region Private methods

        /// <summary>
        /// Reduces a mode to its plain direction: an About mode maps to the matching direction, for
        /// example AboutXAxisZoomOrigin to Horizontal.
        /// </summary>
        private RectangleZoomMode GetSimpleRectangleZoomMode
        {
            get
            {
                switch (m_rectangleZoomMode)
                {
                    // Normal zooming:
                    case RectangleZoomMode.Horizontal:
                        return RectangleZoomMode.Horizontal;
                    case RectangleZoomMode.Vertical:
                        return RectangleZoomMode.Vertical;
                    case RectangleZoomMode.HorizontalAndVertical:
                        return RectangleZoomMode.HorizontalAndVertical;

                    // Special zooming:
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        return RectangleZoomMode.HorizontalAndVertical;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        return RectangleZoomMode.Horizontal;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        return RectangleZoomMode.Vertical;

                    default:
                        // An unknown value falls back to zooming in both directions.
                        return RectangleZoomMode.HorizontalAndVertical;
                }
            }
        }
        /// <summary>
        /// Only the three plain directions are handled; when an About mode is passed,
        /// m_rectangleZoomMode stays as it was.
        /// </summary>
        private void SetRectangleZoomMode(RectangleZoomMode newMode, bool special)
        {
            switch (newMode)
            {
                // Normal zooming:
                case RectangleZoomMode.HorizontalAndVertical:
                    {
                        if (special)
                        {
                            m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
                        }
                        else
                        {
                            m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
                        }
                    }
                    break;

                case RectangleZoomMode.Horizontal:
                    {
                        if (special)
                        {
                            m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
                        }
                        else
                        {
                            m_rectangleZoomMode = RectangleZoomMode.Horizontal;
                        }
                    }
                    break;

                case RectangleZoomMode.Vertical:
                    {
                        if (special)
                        {
                            m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
                        }
                        else
                        {
                            m_rectangleZoomMode = RectangleZoomMode.Vertical;
                        }
                    }
                    break;
            }

            EnsureValidRectangleZoomMode();
        }
        internal void EnsureValidRectangleZoomMode()
        {
            // An aspect ratio of None allows any mode; otherwise a single-direction zoom conflicts
            // with a locked ratio and is reported, and the ratio is the setting that gets ignored.
            if (m_aspectRatio != null
            && m_aspectRatio.m_aspectRatio != AspectRatio.None)
            {
                if (m_rectangleZoomMode == RectangleZoomMode.Horizontal
                 || m_rectangleZoomMode == RectangleZoomMode.Vertical)
                {
                    // With no owner there is nowhere to log, so the conflict is skipped without a
                    // message.
                    Owner?.statisticsLogger_OnMessageLogged(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Zoom mode is Horizontal or Vertical, but AspectRatio is enabled. AspectRatio is ignored in such a case.", null, false, null);
                }
            }
        }

        #endregion
    }
}
