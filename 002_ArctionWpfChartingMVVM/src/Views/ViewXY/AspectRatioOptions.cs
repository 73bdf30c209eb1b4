/*
 * Holds the aspect-ratio settings of an XY view as WPF dependency properties, and each one is
 * mirrored into an internal field that the rest of the chart reads. A property change reaches a
 * static callback. The callback returns early when the mirror already holds the new value;
 * otherwise it updates the mirror, through a TrackChange method for the two ratio properties, and
 * passes the resulting change id to SendEvent. The owning zoom-pan options object is kept in
 * m_owner. When that object's own owner is a ViewXY, the view supplies the axis lists, axis layout
 * and chart used for validation. UpdateManualAspectRatioFromAxes derives the width/height ratio
 * from the current axis ranges and chart size while the mode is Off.
 */
using System;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Options for ViewAspectRatio.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Aspect ratio options for ViewXY.")]
    public class AspectRatioOptions : ChartNode
    {
        /// <summary>
        /// Property backed by dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AspectRatioProperty =
           System.Windows.DependencyProperty.Register("AspectRatio",
               typeof(ViewAspectRatio),
               typeof(AspectRatioOptions),
               new System.Windows.PropertyMetadata(ViewAspectRatio.Off, AspectRatioPropertyChanged));

        /// <summary>
        /// Property backed by dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ManualAspectRatioWHProperty =
            System.Windows.DependencyProperty.Register("ManualAspectRatioWH",
                typeof(double),
                typeof(AspectRatioOptions),
                new System.Windows.PropertyMetadata(1.2, ManualAspectRatioWHPropertyChanged));

        /// <summary>
        /// Property backed by dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty XAxisIndexProperty =
            DependencyPropertyFromValueType<int, AspectRatioOptions>("XAxisIndex",
                0,
                XAxisIndexPropertyChanged,
                coerceFunc: (d, baseValue) =>
                {
                    // Clamps the requested index into 0..Count-1 of the view's x-axis list; for
                    // example, with three x axes, 5 becomes 2 and -4 becomes 0. The view is
                    // reached through the zoom-pan owner's own owner, and when no view or list is
                    // found the count stays 0, so the value coerces to 0.
                    AspectRatioOptions owner = (AspectRatioOptions)d;

                    int newValue = (int)baseValue;
                    if (newValue < 0)
                    {
                        newValue = 0;
                    }

                    int count = 0;
                    ViewXY viewXY = null;
                    if (null != owner.m_owner)
                    {
                        viewXY = owner.m_owner.m_owner as ViewXY;
                    }

                    if (null != viewXY)
                    {
                        if (null != viewXY.m_listXAxes)
                        {
                            count = viewXY.m_listXAxes.Count - 1;
                        }
                    }

                    if (count < newValue)
                    {
                        newValue = count;
                    }

                    return newValue;
                });

        /// <summary>
        /// Property backed by dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty YAxisIndexProperty =
            DependencyPropertyFromValueType<int, AspectRatioOptions>("YAxisIndex",
                0,
                YAxisIndexPropertyChanged,
                coerceFunc: (d, baseValue) =>
                {
                    // Same clamping as XAxisIndex, but the view is found through the chart's
                    // m_viewXY, and only when IsOwnerValid(false) succeeds; otherwise the count
                    // stays 0 and the index is forced to 0.
                    AspectRatioOptions owner = (AspectRatioOptions)d;

                    int newValue = (int)baseValue;
                    if (newValue < 0)
                    {
                        newValue = 0;
                    }

                    int count = 0;

                    if (owner.m_chart.IsOwnerValid(false) && null != owner.m_chart.m_viewXY)
                    {
                        if (null != owner.m_chart.m_viewXY.m_listYAxes)
                        {
                            count = owner.m_chart.m_viewXY.m_listYAxes.Count - 1;
                        }
                    }

                    if (count < newValue)
                    {
                        newValue = count;
                    }

                    return newValue;
                });

        /// <summary>
        /// Aspect ratio.
        /// </summary>
        [System.ComponentModel.Description("Aspect ratio.")]
        [System.ComponentModel.DefaultValue(ViewAspectRatio.Off)]
        public ViewAspectRatio AspectRatio
        {
            get
            {
                return (ViewAspectRatio)GetValue(AspectRatioProperty);
            }
            set
            {
                SetValue(AspectRatioProperty, value);
            }
        }

        /// <summary>
        /// Mirror of AspectRatio, written only in TrackChange_AspectRatio; the change callback
        /// compares against it, so a value equal to the mirror raises no event.
        /// </summary>
        internal ViewAspectRatio m_aspectRatio;
        /// <summary>
        /// Mirror of ManualAspectRatioWH, starting at the same 1.2 as the property default.
        /// UpdateManualAspectRatioFromAxes also overwrites it without touching the dependency
        /// property, so the two can differ.
        /// </summary>
        internal double m_dManualAspectRatioWH = 1.2;
        /// <summary>
        /// If 'AspectRatio' is set to 'Manual' then this value defines the width / height ratio.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets manual aspect ratio, width / height. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "1.2")]
        public double ManualAspectRatioWH
        {
            get
            {
                return (double)GetValue(ManualAspectRatioWHProperty);
            }
            set
            {
                SetValue(ManualAspectRatioWHProperty, value);
            }
        }

        /// <summary>
        /// Mirror of XAxisIndex after coercion; UpdateManualAspectRatioFromAxes reads it and still
        /// range-checks it against the current axis list.
        /// </summary>
        internal int m_iXAxisIndex;
        /// <summary>
        /// Gets or sets index for x axis. Is used if 'AspectRatio' is 'XtoY'.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets aspect ratio x-axis index. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(0)]
        public int XAxisIndex
        {
            get
            {
                return (int)GetValue(XAxisIndexProperty);
            }
            set
            {
                SetValue(XAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Mirror of YAxisIndex after coercion, checked the same way as m_iXAxisIndex before use.
        /// </summary>
        internal int m_iYAxisIndex;
        /// <summary>
        /// Gets or sets index for y axis. Is used if 'AspectRatio' is 'XtoY'.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets aspect ratio y-axis index. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(0)]
        public int YAxisIndex
        {
            get
            {
                return (int)GetValue(YAxisIndexProperty);
            }
            set
            {
                SetValue(YAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Set once ManualAspectRatioWH is assigned through its property and cleared when
        /// AspectRatio turns Off; while it is set, UpdateManualAspectRatioFromAxes leaves the
        /// manual ratio alone.
        /// </summary>
        internal bool m_bUpdatedAspectRatioByPropertySetter;

        /// <summary>
        /// NonSerialized because of memory leaks.. It should be obvious, that this is "double-linked-list", so avoid all kinds of loops and therefore memory-leaks.
        /// </summary>
        [NonSerialized]
        internal ZoomPanOptionsBase m_owner;

        /// <summary>
        /// Used by CreateInstanceCore; m_owner stays null until RegisterOwner supplies one.
        /// </summary>
        public AspectRatioOptions()
        {
        }

        /// <summary>
        /// Keeps a typed reference to the zoom-pan options besides passing it to the base node.
        /// </summary>
        public AspectRatioOptions(ZoomPanOptionsBase owner) : base(owner)
        {
            this.m_owner = owner;
        }

        protected override void Dispose(bool disposing)
        {
            // Drops the owner link before base disposal so this node no longer refers to the
            // zoom-pan options.
            m_owner = null;
            base.Dispose(disposing);
        }

        uint TrackChange_AspectRatio(ViewAspectRatio value)
        {
            ViewAspectRatio prevValue = m_aspectRatio;
            // Id 1 marks an actual mode change; 0 means the mode is unchanged.
            uint id = prevValue == value
                ? 0u
                : 1u;

            m_aspectRatio = value;
            ViewXY viewXY = null;
            if (null != m_owner)
            {
                viewXY = m_owner.m_owner as ViewXY;
            }

            if (null != viewXY)
            {
                if (null != viewXY.m_zoomPanOptions)
                {
                    // The zoom-pan options are notified before the validation below, so they see
                    // the requested mode even if it is reset to Off afterwards.
                    viewXY.m_zoomPanOptions.OnPropertyChanged();
                }
            }

            if (null != viewXY)
            {
                if (prevValue != m_aspectRatio)
                {
                    if (m_aspectRatio == ViewAspectRatio.Manual)
                    {
                        // On a switch to Manual, the mirror is refreshed from the
                        // ManualAspectRatioWH property of the view's current options object,
                        // replacing any value UpdateManualAspectRatioFromAxes wrote into it.
                        m_dManualAspectRatioWH = viewXY.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH;
                    }
                }
            }

            if (m_aspectRatio == ViewAspectRatio.Off)
            {
                // Turning Off always reports id 0 and re-enables automatic updates of the manual
                // ratio from the axes.
                m_bUpdatedAspectRatioByPropertySetter = false;
                id = 0u;
            }
            else
            {
                if (null != viewXY && null != viewXY.m_axisLayout && viewXY.m_chart.IsOwnerValid(false))
                {
                    if (viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                        viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                    {
                        // Stacked and Segmented y layouts reject every non-Off mode: a warning is
                        // logged and the mode is forced back to Off. SetCurrentValue fires the
                        // change callback again, which returns early because the mirror already
                        // holds Off; the id computed above is still returned.
                        viewXY.m_chart.LogMessage(MessageSeverity.Warning,
                            MessageType.InvalidPropertySetting,
                            this,
                            "AspectRatio cannot be set to " +
                            value +
                            " because YAxesLayout of the AxisLayout is set to Stacked or Segmented",
                            "",
                            false,
                            null);

                        m_aspectRatio = ViewAspectRatio.Off;
                        SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                    }
                    else
                    {
                        // Any visible logarithmic axis, x or y, also forces the mode back to Off,
                        // this time without a warning. Each non-null axis is re-registered to the
                        // view during the scan.
                        bool bAxesHaveAnyLogs = false;
                        if (null != viewXY.m_listXAxes)
                        {
                            var axes = viewXY.m_listXAxes;
                            foreach (AxisX axis in axes)
                            {
                                if (null != axis)
                                {
                                    axis.RegisterOwner(viewXY);
                                }

                                if (axis.m_bVisible)
                                {
                                    bAxesHaveAnyLogs |= axis.m_scaleType == ScaleType.Logarithmic;
                                }
                            }
                        }

                        if (null != viewXY.m_listYAxes)
                        {
                            var axes = viewXY.m_listYAxes;
                            foreach (AxisY axis in axes)
                            {
                                if (null != axis)
                                {
                                    axis.RegisterOwner(viewXY);
                                }

                                if (axis.m_bVisible)
                                {
                                    bAxesHaveAnyLogs |= axis.m_scaleType == ScaleType.Logarithmic;
                                }
                            }
                        }

                        if (bAxesHaveAnyLogs)
                        {
                            m_aspectRatio = ViewAspectRatio.Off;
                            SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                        }
                    }
                }
            }

            return id;
        }

        uint TrackChange_ManualAspectRatioWH(double value)
        {
            // Marks the ratio as user-set so that axis-derived updates stop overwriting it.
            m_bUpdatedAspectRatioByPropertySetter = true;

            double prevValue = m_dManualAspectRatioWH;
            m_dManualAspectRatioWH = value;
            // Zero and negative ratios are raised to Double.Epsilon, the smallest positive double,
            // so the stored ratio stays positive; for example, 0 or -2 both store Double.Epsilon.
            if (value < Double.Epsilon)
            {
                m_dManualAspectRatioWH = Double.Epsilon;
            }

            uint id = 0u;
            if (prevValue != m_dManualAspectRatioWH)
            {
                // Id 1024 is reported only when the stored ratio changed and the mode is Manual;
                // in other modes the new ratio is stored but reported as 0.
                if (m_aspectRatio == ViewAspectRatio.Manual)
                {
                    id = 1024u;
                }
            }

            return id;
        }

        internal void UpdateManualAspectRatioFromAxes()
        {
            ViewXY viewXY = null;
            if (null != m_owner)
            {
                viewXY = m_owner.m_owner as ViewXY;
            }

            // Runs only in Off mode, when the ratio was not set through the property, a view is
            // present, the chart is valid and both pixel sizes are positive.
            if (!m_bUpdatedAspectRatioByPropertySetter &&
                m_aspectRatio == ViewAspectRatio.Off &&
                null != viewXY &&
                m_chart.IsOwnerValid(false) &&
                0 < m_chart.m_iActualSizeY &&
                0 < m_chart.m_iActualSizeX)
            {
                // Pixel height divided by pixel width.
                double dRatio = m_chart.m_iActualSizeY / (double)m_chart.m_iActualSizeX;

                int iAxesX = viewXY.m_listXAxes == null ? 0 : viewXY.m_listXAxes.Count;
                int iAxesY = viewXY.m_listYAxes == null ? 0 : viewXY.m_listYAxes.Count;

                // Leaves the ratio unchanged when either axis list is empty or a stored index
                // falls outside its list.
                if (iAxesX < 1 || iAxesY < 1 ||
                    iAxesX <= m_iXAxisIndex ||
                    iAxesY <= m_iYAxisIndex ||
                    m_iXAxisIndex < 0 ||
                    m_iYAxisIndex < 0)
                {
                    return;
                }

                AxisX axisX = viewXY.m_listXAxes[m_iXAxisIndex];
                AxisY axisY = viewXY.m_listYAxes[m_iYAxisIndex];

                double dXRange = axisX.m_dMaximum - axisX.m_dMinimum;
                double dYRange = axisY.m_dMaximum - axisY.m_dMinimum;

                // Width/height ratio equals (pixel height / pixel width) times x range divided by
                // y range. With an 800 wide, 400 high chart, x 0..100 and y 0..50, this gives 0.5
                // * 100 / 50 = 1.0. A zero y range keeps the previous value.
                if (dYRange != 0)
                {
                    m_dManualAspectRatioWH = dRatio * dXRange / dYRange;
                }
            }
        }

        /// <summary>
        /// Needed to remove references to ourself.
        /// Call actual implementation and return true if owner was set.
        /// </summary>
        /// <param name="owner"></param>
        /// <returns>true if owner was set, otherwise false.</returns>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool RegisterOwner(IChartNodeInt owner)
        {
            bool retVal = base.RegisterOwner(owner);
            // m_owner becomes null when the new owner is not a ZoomPanOptions, which also cuts the
            // path to ViewXY that the coercion and tracking code rely on.
            m_owner = owner as ZoomPanOptions;

            return retVal;
        }

        public override string ToString()
        {
            return "";
        }

        #region DependencyPropertiesHandling

        /// <summary>
        /// Every dependency property must handle its changes.
        /// </summary>
        /// <param name="d">Dependency object whose property has been changed.</param>
        /// <param name="e">Event arguments.</param>
        static void AspectRatioPropertyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AspectRatioOptions smd = (AspectRatioOptions)d;
            ViewAspectRatio value = (ViewAspectRatio)e.NewValue;

            // The mirror is compared rather than e.OldValue, so a value already applied through
            // TrackChange, such as a reset to Off, is not processed twice.
            if (smd.m_aspectRatio == value)
            {
                return;
            }

            var id = smd.TrackChange_AspectRatio(value);
            smd.SendEvent(id, null);
        }

        static void ManualAspectRatioWHPropertyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AspectRatioOptions option = (AspectRatioOptions)d;
            double value = (double)e.NewValue;

            // Skips values the mirror already holds, including ones written directly into it by
            // UpdateManualAspectRatioFromAxes.
            if (option.m_dManualAspectRatioWH == value)
            {
                return;
            }

            // The id is 0 unless the mode is Manual, so SendEvent still runs but signals no ratio
            // change in other modes.
            var id = option.TrackChange_ManualAspectRatioWH(value);
            option.SendEvent(id, null);
        }

        static void XAxisIndexPropertyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AspectRatioOptions option = (AspectRatioOptions)d;
            int value = (int)e.NewValue;

            if (option.m_iXAxisIndex == value)
            {
                return;
            }

            // Index changes only update the mirror and always send id 0; the coercion has already
            // clamped the value.
            option.m_iXAxisIndex = value;
            option.SendEvent(0u, null);
        }

        static void YAxisIndexPropertyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AspectRatioOptions option = (AspectRatioOptions)d;
            int value = (int)e.NewValue;

            if (option.m_iYAxisIndex == value)
            {
                return;
            }

            // Same handling as the x index: the mirror is updated and id 0 is sent.
            option.m_iYAxisIndex = value;
            option.SendEvent(0u, null);
        }

        #endregion DependencyPropertiesHandling

        /// <summary>
        /// Freezable cloning creates the copy through this method, so the new instance starts
        /// without an owner.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new AspectRatioOptions();
        }
    }
}
