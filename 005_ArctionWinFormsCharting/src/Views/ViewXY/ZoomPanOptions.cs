using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.ToolInternal;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewXY;

// ReSharper disable once CheckNamespace
namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>

    /// XY graph view. Allows super-fast data visualization in XY graph.

    /// </summary>

    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once InconsistentNaming
    public partial class ViewXY : View2D
    {
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);

        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);

        /// <summary>
        /// Numeric values are explicit, so None is the default (0) of an uninitialized field.
        /// </summary>
        internal enum UpdatePhase
        {
            None = 0,
            Pending = 1,
            Completed = 2,
        }
    }

    /// <summary>
    /// Y-axis segment.
    /// </summary>
    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once InconsistentNaming
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Y-axis segment.")]
    public class YAxisSegment : ChartNode
    {
        /// <summary>
        /// The index and revision are runtime bookkeeping that is not serialized, so after
        /// deserialization they start at 0.
        /// </summary>
        [NonSerialized]
        internal int m_iSegmentIndex;
        
        [NonSerialized] 
        internal int m_iSegmentRevision;
        
        /// <summary>
        /// Height defaults to 1.0. Values are stored unchecked, so zero or negative heights are
        /// passed on as given.
        /// </summary>
        internal double m_dHeight = 1.0;
        
        public YAxisSegment()
        {
            Init();
        }
        
        public YAxisSegment(IChartNode owner) : base(owner)
        {
            Init();
        }
        
        private void Init()
        {
            // Nothing at this moment!
        }
        
        [DefaultValue(1.0)]
        public double Height
        {
            get { return m_dHeight; }
            set
            {
                // The value is stored before notifying, so the notified code reads the new height.
                m_dHeight = value;
                xvryd(this, this, 0, "");
            }
        }
    }

    /// <summary>
    /// Zoom, pan options for ViewXY.
    /// </summary>
    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once InconsistentNaming
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for ViewXY.")]
    public class ZoomPanOptions : ZoomPanOptionsBase
    {
        internal AutoYFit m_autoYFit;
        internal AspectRatioOptions m_aspectRatio;
        internal bool m_bIgnoreZerosInLogFit;
        internal MultiTouchZoomDirection m_multiTouchZoomDirection;
        internal bool m_bRectangleZoomUnitsLinkYAxes;
        internal int m_iViewFitYMarginPixels;
        internal bool m_bRectangleZoomLimitInsideGraph;

        /// <summary>
        /// Gets or sets auto fit features.
        /// </summary>
        [Description("Auto Y fit options.")]
        public AutoYFit AutoYFit
        {
            get { return m_autoYFit; }
            set { SetAutoYFit(value); }
        }
        
        /// <summary>
        /// Gets or sets aspect ratio options.
        /// </summary>
        [Description("Aspect ratio options.")]
        public AspectRatioOptions AspectRatioOptions
        {
            get { return m_aspectRatio; }
            set
            {
                // The replacement happens before notification, so listeners observe the new
                // options object.
                SetAspectRatioOptions(value);
                xvryd(this, this, 0, "");
            }
        }
        
        /// <summary>
        /// Gets or sets wheel zooming axis behaviour during device wheel zooming.
        /// </summary>
        [Description("Device wheel zooming.")]
        [DefaultValue(WheelZooming.HorizontalAndVertical)]
        public WheelZooming WheelZooming
        {
            get { return m_mouseWheelZooming; }
            set { m_mouseWheelZooming = value; }
        }
        
        /// <summary>
        /// Gets or sets is Alt-key enabled during zooming and panning.
        /// </summary>
        [Description("Alt-key enabled.")]
        [DefaultValue(true)]
        public virtual bool AltEnabled
        {
            get { return m_bAltEnabled; }
            set { m_bAltEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets is Shift-key enabled during zooming and panning.
        /// </summary>
        [Description("Shift-key enabled.")]
        [DefaultValue(true)]
        public bool ShiftEnabled
        {
            get { return m_bShiftEnabled; }
            set { m_bShiftEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets is Ctrl-key enabled during zooming and panning.
        /// </summary>
        [Description("Ctrl-key enabled.")]
        [DefaultValue(true)]
        public bool CtrlEnabled
        {
            get { return m_bCtrlEnabled; }
            set { m_bCtrlEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether the logarithm fit function ignores zero values in data and 
        /// fits data without the zero values.
        /// </summary>
        [DefaultValue(false)]
        public bool IgnoreZerosInLogFit
        {
            get { return m_bIgnoreZerosInLogFit; }
            set { m_bIgnoreZerosInLogFit = value; }
        }
        
        /// <summary>
        /// Gets or sets whether multi-touch zooming is enabled.
        /// </summary>
        [Description("Enable multi-touch zooming.")]
        [DefaultValue(true)]
        public bool MultiTouchZoomEnabled
        {
            get { return m_bMultiTouchZoomEnabled; }
            set { m_bMultiTouchZoomEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets whether multi-touch panning is enabled.
        /// </summary>
        [Description("Enable multi-touch panning.")]
        [DefaultValue(true)]
        public bool MultiTouchPanEnabled
        {
            get { return m_bMultiTouchPanEnabled; }
            set { m_bMultiTouchPanEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets multi-touch zoom direction.
        /// </summary>
        [Description("Multi-touch zoom direction.")]
        [DefaultValue(MultiTouchZoomDirection.Rails)]
        public MultiTouchZoomDirection MultiTouchZoomDirection
        {
            get { return m_multiTouchZoomDirection; }
            set { m_multiTouchZoomDirection = value; }
        }
        
        /// <summary>
        /// Gets or sets touch sensitivity.
        /// </summary>
        [Description("Gets or sets touch sensitivity.")]
        [DefaultValue(2.0)]
        public double MultiTouchSensitivity
        {
            get { return m_dMultiTouchSensitivity; }
            set { m_dMultiTouchSensitivity = value; }
        }
        
        /// <summary>
        /// Gets or sets whether zooming is defined by Units.
        /// </summary>
        [Category("Chart")]
        [Description("Link zooming if possible based on Units texts.")]
        [DefaultValue(false)]
        public bool RectangleZoomUnitsLinkYAxes
        {
            get { return m_bRectangleZoomUnitsLinkYAxes; }
            set 
            { 
                m_bRectangleZoomUnitsLinkYAxes = value;
            }
        }
        
        /// <summary>
        /// Gets or sets margin in pixels.
        /// During fit operation, data graphs are extended so that rectangular margins of Margin
        /// size are left between data and axis edges.
        /// </summary>
        [Description("Margin in pixels.")]
        [DefaultValue(0)]
        public int ViewFitYMarginPixels
        {
            get { return m_iViewFitYMarginPixels; }
            set
            {
                // Values outside 0..200 are clamped rather than rejected, so setting -5 stores 0
                // and setting 500 stores 200.
                if (value < 0) value = 0;
                if (value > 200) value = 200;
                m_iViewFitYMarginPixels = value;
            }
        }
        
        /// <summary>
        /// Gets or sets rectangle zoom mode. Defines how a rectangle drawn for zooming is translated into zooming operation.
        /// </summary>
        [Description("Zoom mode.")]
        [DefaultValue(RectangleZoomMode.HorizontalAndVertical)]
        public RectangleZoomMode RectangleZoomMode
        {
            get { return m_rectangleZoomMode; }
            set
            {
                m_rectangleZoomMode = value;
                // The mode is stored before the check runs, so the check sees the new value. The
                // check only reports and never reverts the setting.
                CheckZoomModeWithAspectRatio();
            }
        }
        
        /// <summary>
        /// Gets or sets whether rectangle zoom operation is limited inside graph.
        /// </summary>
        [Category("Chart")]
        [Description("Limit rectangle zoom inside graph.")]
        [DefaultValue(false)]
        public bool RectangleZoomLimitInsideGraph
        {
            get { return m_bRectangleZoomLimitInsideGraph; }
            set
            {
                m_bRectangleZoomLimitInsideGraph = value;
            }
        }

        /// <summary>
        /// Gets or sets panning direction.
        /// </summary>
        [Description("Pan direction.")]
        [DefaultValue(PanDirection.Both)]
        public PanDirection PanDirection
        {
            get { return m_panDirection; }
            set { m_panDirection = value; }
        }

        /// <summary>
        /// Right-to-left zoom action.
        /// </summary>
        [Description("Right-to-left zoom action.")]
        [DefaultValue(RightToLeftZoomActionXY.ZoomToFit)]
        public RightToLeftZoomActionXY RightToLeftZoomAction
        {
            get { return m_rightToLeftZoomAction; }
            set { m_rightToLeftZoomAction = value; }
        }

        /// <summary>
        /// Gets or sets user interactive device wheel action on axis.
        /// </summary>
        [Description("User interactive device wheel action on axis.")]
        [DefaultValue(AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get { return m_mouseWheelAction; }
            set { m_mouseWheelAction = value; }
        }

        internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
        internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
        internal bool m_bAltEnabled = true;
        internal bool m_bShiftEnabled = true;
        internal bool m_bCtrlEnabled = true;
        internal bool m_bMultiTouchZoomEnabled = true;
        internal bool m_bMultiTouchPanEnabled = true;
        internal double m_dMultiTouchSensitivity = 2.0;
        internal PanDirection m_panDirection = PanDirection.Both;
        internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
        internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptions(ViewXY owner) : base(owner)
        {
            CreateSubNodes();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptions() : this(null)
        {
        }

        /// <summary>
        /// Aspect ratio options are created first, so they already exist when other setup runs.
        /// </summary>
        private void CreateSubNodes()
        {
            CreateAspectRatioOptions();
            CreateAutoYFit();
        }

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool changed = base.ylogk(owner);

            // The |= operator keeps a change reported by base or by the other subnode, so one
            // unchanged subnode does not hide another's change.
            if (m_autoYFit != null) changed |= m_autoYFit.ylogk(this);
            else
            {
                CreateAutoYFit();
                changed = true;
            }

            if (m_aspectRatio != null) changed |= m_aspectRatio.ylogk(this);
            else
            {
                CreateAspectRatioOptions();
                changed = true;
            }

            return changed;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed objects.

                if (m_autoYFit != null)
                {
                    m_autoYFit.Dispose();
                }

                if (m_aspectRatio != null)
                {
                    m_aspectRatio.Dispose();
                }
            }

            // Free unmanaged objects

            m_autoYFit = null;
            m_aspectRatio = null;

            // Call base class Dispose().

            base.Dispose(disposing);
        }

        private void CreateAutoYFit()
        {
            // Any previous instance is disposed before being replaced, so recreating never leaks
            // the old subnode.
            if (m_autoYFit != null)
            {
                m_autoYFit.Dispose();
            }

            m_autoYFit = new AutoYFit(this);

            // Defaults for a new instance are automatic fit off, fitting only the targeted axis,
            // and a 100 ms update interval. These are written to fields directly, so no change
            // notification is raised.
            m_autoYFit.m_bEnabled = false;
            m_autoYFit.m_bTargetAllYAxes = false;
            m_autoYFit.m_uiUpdateIntervalMs = 100;
        }

        private void CreateAspectRatioOptions()
        {
            if (m_aspectRatio != null)
            {
                m_aspectRatio.Dispose();
            }

            m_aspectRatio = new AspectRatioOptions(this);
        }

        private void SetAutoYFit(AutoYFit value)
        {
            // The old instance is disposed only when a different object is assigned. Re-assigning
            // the same instance keeps it alive and just re-attaches its owner.
            if (m_autoYFit != null && m_autoYFit != value)
            {
                m_autoYFit.Dispose();
            }

            m_autoYFit = value;

            if (m_autoYFit != null)
            {
                m_autoYFit.ylogk(this);
            }
            else
            {
                // Assigning null never leaves the property empty. A fresh default instance is
                // created instead, so readers of m_autoYFit can rely on it being non-null after
                // this call.
                CreateAutoYFit();
            }
        }

        private void SetAspectRatioOptions(AspectRatioOptions value)
        {
            if (m_aspectRatio != null && m_aspectRatio != value)
            {
                m_aspectRatio.Dispose();
            }

            m_aspectRatio = value;

            if (m_aspectRatio != null)
            {
                m_aspectRatio.ylogk(this);
            }
            else
            {
                // Assigning null replaces the options with a new default instance rather than
                // clearing them.
                CreateAspectRatioOptions();
            }
        }

        /// <summary>
        /// The About-origin modes zoom relative to an origin. The plain modes and any unknown value
        /// return false.
        /// </summary>
        internal bool IsZoomAboutOrigin()
        {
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

                default:
                    return false;
            }
        }

        internal bool IsHorizontalZoom()
        {
            return m_rectangleZoomMode == RectangleZoomMode.Horizontal;
        }

        // ReSharper disable once UnusedMethodReturnValue.Local
        private RectangleZoomMode GetBaseZoomMode()
        {
            switch (m_rectangleZoomMode)
            {
                case RectangleZoomMode.Horizontal:
                    return RectangleZoomMode.Horizontal;
                case RectangleZoomMode.Vertical:
                    return RectangleZoomMode.Vertical;
                case RectangleZoomMode.HorizontalAndVertical:
                    return RectangleZoomMode.HorizontalAndVertical;
                case RectangleZoomMode.AboutXYZoomOrigin:
                    return RectangleZoomMode.HorizontalAndVertical;
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                    return RectangleZoomMode.Horizontal;
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                    return RectangleZoomMode.Vertical;
                default:
                    return RectangleZoomMode.HorizontalAndVertical;
            }
        }
        
        // ReSharper disable once UnusedMember.Local
        private void SetZoomMode(RectangleZoomMode mode, bool aboutOrigin)
        {
            switch (mode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                    if (aboutOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
                    }

                    break;

                case RectangleZoomMode.Horizontal:

                    if (aboutOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.Horizontal;
                    }

                    break;

                case RectangleZoomMode.Vertical:

                    if (aboutOrigin)
                    {
                        m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
                    }
                    else
                    {
                        m_rectangleZoomMode = RectangleZoomMode.Vertical;
                    }
                    break;
            }

            CheckZoomModeWithAspectRatio();
        }
        
        internal void CheckZoomModeWithAspectRatio()
        {
            // This only matters when aspect ratio options exist and are not Free. With Free, every
            // rectangle zoom mode is accepted silently.
            if ((m_aspectRatio != null) && (m_aspectRatio.m_aspectRatio != AspectRatio.Free))
            {
                RectangleZoomMode mode = m_rectangleZoomMode;

                // With a fixed aspect ratio, only Horizontal and Vertical produce an
                // informational message. The mode is still stored, and HorizontalAndVertical and the
                // About-origin modes pass without a message.
                if ((mode == RectangleZoomMode.Vertical || mode == RectangleZoomMode.Horizontal) && qqfed != null)
                {
                    qqfed.khrnr(MessageSeverity.Information,
                        MessageType.InvalidPropertySetting, this, eexkz.snhnm(50528), null, false, null);
                }
            }
        }
    }
}
