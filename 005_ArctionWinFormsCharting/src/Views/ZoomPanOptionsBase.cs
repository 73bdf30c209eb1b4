/*
 * Holds the interactive zoom and pan settings of a chart view: the action each device button
 * triggers, the pan threshold, the zoom factor, and the line, fill and threshold subnodes used to
 * draw zoom rectangles. The constructor builds all five subnodes with default styles through
 * _init_, and Dispose disposes them. The subnode setters either adopt the given instance and
 * re-own it to this node, or rebuild the default when given null. SetOwners re-owns the subnodes,
 * or rebuilds them all when the zoom rectangle line is missing. The button-action setters check
 * the owning ViewXY and refuse to switch a button to Zoom while any X axis scrolls in sweeping
 * mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewRound;


namespace Arction.WinForms.Charting.Views
{
    /// <summary>
    /// Zoom, pan options base for ViewXY.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options base for ViewXY.")]
    public class ZoomPanOptionsBase : ChartNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ZoomPanOptionsBase() : this(null)
        {
        }
        #region public fields

        /// <summary>
        /// Zoom rectangle line style
        /// @noITMemberFilter@
        /// </summary>
        internal LineStyle m_zoomRectLine;

        /// <summary>
        /// Defaults: primary (left) zooms, tertiary (middle) and secondary (right) pan. The public
        /// properties map primary to left, secondary to right and tertiary to middle.
        /// </summary>
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.Zoom;
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.Pan;
        internal UserInteractiveDeviceButtonAction m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.Pan;

        /// <summary>
        /// Pixels the pointer must move before panning starts; PanThreshold keeps it at 0 or more.
        /// </summary>
        internal int m_iMousePanThreshold = 5;
        /// <summary>
        /// ZoomFactor keeps this at 0.001 or more.
        /// </summary>
        internal double m_dZoomFactor = 2.0;

        internal double m_dRailAngle = 20d;

        /// <summary>
        /// Zoom rectangle fill.
        /// </summary>
        internal Fill m_zoomRectFill;
        /// <summary>
        /// Zoom out rectangle fill.
        /// </summary>
        internal Fill m_zoomOutRectFill;
        /// <summary>
        /// Rectangle zooming threshold.
        /// </summary>
        internal PointIntXY m_rectangleZoomingThreshold;

        internal LineStyle m_zoomOutRectLine;


        internal bool m_bRectangleZoomAboutOrigin;

        private bool Constructed;
        #endregion

        /// <param name="owner">Owner view.</param>
        [Description("Constructor.")]
        public ZoomPanOptionsBase(ViewBase owner) : base(owner)
        {
            // All five drawing subnodes are created here, so each of those properties has a
            // default instance from construction on. The parameterless constructor passes a null
            // owner and gets the same defaults.
            _init_();
        }
        /// <summary>
        /// Runs the five init helpers. Each one disposes any instance it replaces, which lets
        /// SetOwners use this to rebuild an existing set.
        /// </summary>
        private void _init_()
        {
            _initZoomRectLine();
            _initZoomRectFill();
            _initZoomOutRectFill();
            _initRectangleZoomingThreshold();
            _initZoomOutRectLine();
        }
        /// <summary>
        /// Builds the zoom-in rectangle outline: small-dot pattern, width 1.5, colored from
        /// DefaultColors.ZoomRectangle.
        /// </summary>
        private void _initZoomRectLine()
        {
            if(m_zoomRectLine != null)
            {
                m_zoomRectLine.Dispose();
            }
            m_zoomRectLine = new LineStyle(this);
            ChartTools.CalcColor(ref m_zoomRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomRectLine.m_theme);
            m_zoomRectLine.m_enumPattern = LinePattern.SmallDot;
            m_zoomRectLine.m_dWidth = 1.5f;
            m_zoomRectLine.m_iPatternScale = 1;
        }
        /// <summary>
        /// The zoom-in and zoom-out fills start with the same solid color taken from
        /// DefaultColors.ZoomRectangleFill.
        /// </summary>
        private void _initZoomRectFill()
        {
            if (m_zoomRectFill != null)
            {
                m_zoomRectFill.Dispose();
            }
            m_zoomRectFill = new Fill(this);
            ChartTools.CalcColor(ref m_zoomRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomRectFill.m_theme);
            m_zoomRectFill.m_enumGradientFillType = GradientFill.Solid;
        }
        private void _initZoomOutRectFill()
        {
            if (m_zoomOutRectFill != null)
            {
                m_zoomOutRectFill.Dispose();
            }
            m_zoomOutRectFill = new Fill(this);
            ChartTools.CalcColor(ref m_zoomOutRectFill.m_colorUI, DefaultColors.ZoomRectangleFill, ref m_zoomOutRectFill.m_theme);
            m_zoomOutRectFill.m_enumGradientFillType = GradientFill.Solid;
        }
        /// <summary>
        /// The default threshold is 4 by 4.
        /// </summary>
        private void _initRectangleZoomingThreshold()
        {
            if (m_rectangleZoomingThreshold != null)
            {
                m_rectangleZoomingThreshold.Dispose();
            }
            m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
        }
        /// <summary>
        /// The zoom-out outline uses the same color and width as the zoom-in outline, but it is
        /// solid and antialiased.
        /// </summary>
        private void _initZoomOutRectLine()
        {
            if(m_zoomOutRectLine != null)
            {
                m_zoomOutRectLine.Dispose();
            }
            m_zoomOutRectLine = new LineStyle(this);
            ChartTools.CalcColor(ref m_zoomOutRectLine.m_colorUI, DefaultColors.ZoomRectangle, ref m_zoomOutRectLine.m_theme);
            m_zoomOutRectLine.m_enumPattern = LinePattern.Solid;
            m_zoomOutRectLine.m_enumAntiAliasing = LineAntialias.Normal;
            m_zoomOutRectLine.m_dWidth = 1.5f;
        }
        #region private and internal methods


        #region Disposing
        /// <summary>
        /// Disposing
        /// </summary>	
        protected override void Dispose(bool disposing)
        {
            // The owned subnodes are disposed only when disposing is true; the references are
            // cleared in both cases.
            if (disposing == true)
            {
                // Owned Resources that implement IDisposable must be disposed here.
                if(m_rectangleZoomingThreshold != null)
                {
                    m_rectangleZoomingThreshold.Dispose();
                }
                if (m_zoomOutRectFill != null)
                {
                    m_zoomOutRectFill.Dispose();
                }
                if(m_zoomOutRectLine != null)
                {
                    m_zoomOutRectLine.Dispose();
                }
                if(m_zoomRectFill != null)
                {
                    m_zoomRectFill.Dispose();
                }
                if (m_zoomRectLine != null)
                {
                    m_zoomRectLine.Dispose();
                }
            }

            // Non-Owned Resources must be released here
            m_rectangleZoomingThreshold = null;
            m_zoomOutRectFill = null;
            m_zoomOutRectLine = null;
            m_zoomRectFill = null;
            m_zoomRectLine = null;
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Re-initializes the theme of the two fills only; the line styles and the threshold are
        /// left as they are.
        /// </summary>
        internal void _align_to_theme_()
        {
            if (m_zoomOutRectFill != null)
                m_zoomOutRectFill._initialize_theme_();
            if (m_zoomRectFill != null)
                m_zoomRectFill._initialize_theme_();
        }        

        #region public API property setters/getters

        /// <summary>
        /// Primary writes the left-button field, secondary the right, tertiary the middle.
        /// </summary>
        private void _setDevicePrimaryButtonAction(UserInteractiveDeviceButtonAction action)
        {
            //Store.
            _setButtonAction(action, ref m_mouseButtonActionLeft);
        }
        private void _setDeviceSecondaryButtonAction(UserInteractiveDeviceButtonAction action)
        {
            //Store.
            _setButtonAction(action, ref m_mouseButtonActionRight);
        }
        private void _setDeviceTertiaryButtonAction(UserInteractiveDeviceButtonAction action)
        {
            //Store.
            _setButtonAction(action, ref m_mouseButtonActionMiddle);
        }
        /// <summary>
        /// Stores action into the given button field. On a ViewXY with a valid chart and an X axis
        /// list, a Zoom request while any X axis uses Sweeping scroll mode is replaced by the
        /// button's current action and a warning is posted, so the field keeps its old value. Every
        /// other case ends with the requested action stored by the last line. Example: left is Pan,
        /// one axis sweeps, Zoom is requested: a warning is posted and left stays Pan.
        /// </summary>
        private void _setButtonAction(UserInteractiveDeviceButtonAction action, ref UserInteractiveDeviceButtonAction mouseAction)
        {
            ViewXY.ViewXY view = m_owner as ViewXY.ViewXY;
            if (view != null)
            {
                if (ExtensionsClass.IsValid(m_chart, false))
                {
                    if (view.m_listXAxes != null)
                    {
                        if (action == UserInteractiveDeviceButtonAction.Zoom)
                        {
                            bool bScrollingScaleModeFound = false;
                            // Every X axis is checked, and one sweeping axis is enough to refuse
                            // Zoom.
                            foreach (AxisX axisX in view.m_listXAxes)
                            {
                                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                                {
                                    bScrollingScaleModeFound = true;
                                }
                            }
                            if (bScrollingScaleModeFound == true)
                            {
                                action = mouseAction;
                                m_chart.PostMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, StringTable.rR_MESSAGE_ACTION_NOT_ALLOWED_WITH_SWEEPING_SCALE, "", true, null);
                            }
                        }
                        else
                        {
                            mouseAction = action;
                        }
                    }
                }
            }
                       
            ViewRoundBase viewRound = m_owner as ViewRoundBase;
            if(viewRound != null)
            {
                ExtensionsClass.IsValid(m_chart, false);
            }
            mouseAction = action;                                
        }

        /// <summary>
        /// Assigning the same non-null instance does nothing. Otherwise the current line is
        /// disposed before the new one is stored and re-owned, so a previously read ZoomRectLine
        /// object is disposed after a replacement. Null rebuilds the default dotted line.
        /// </summary>
        private void _setZoomRectLine(LineStyle value)
        {
            if (m_zoomRectLine == value && value != null) return;
            if (m_zoomRectLine != null)
            {
                m_zoomRectLine.Dispose();
            }
            m_zoomRectLine = value;
            if (m_zoomRectLine != null)
            {
                m_zoomRectLine.SetOwners(this);
            }
            else
            {
                _initZoomRectLine();
            }
        }

        /// <summary>
        /// Assigning the current fill does nothing. A different fill disposes the current one
        /// first, and null replaces it with a fresh default fill.
        /// </summary>
        private void _setZoomRectFill(Fill value)
        {
            if (value == m_zoomRectFill) return;
            if (m_zoomRectFill != null) m_zoomRectFill.Dispose();
            m_zoomRectFill = value;
            if (value != null)
            {
                m_zoomRectFill.SetOwners(this);
            }
            else
            {
                _initZoomRectFill();
            }
        }
        /// <summary>
        /// Follows the same rules as _setZoomRectFill, for the zoom-out fill.
        /// </summary>
        private void _setZoomOutRectFill(Fill value)
        {
            if (value == m_zoomOutRectFill) return;
            if (m_zoomOutRectFill != null) m_zoomOutRectFill.Dispose();
            m_zoomOutRectFill = value;
            if (value != null)
            {
                m_zoomOutRectFill.SetOwners(this);
            }
            else
            {
                _initZoomOutRectFill();
            }
        }
        /// <summary>
        /// Unlike the fill and zoom rectangle line setters, this one neither compares nor disposes
        /// the previous threshold. Null leads to a new 4 by 4 default, because the field is already
        /// null when the init helper checks it.
        /// </summary>
        private void _setRectangleZoomingThreshold(PointIntXY value)
        {
            m_rectangleZoomingThreshold = value;
            if (value != null)
            {
                m_rectangleZoomingThreshold.SetOwners(this);
            }
            else
            {
                _initRectangleZoomingThreshold();
            }
        }
        /// <summary>
        /// Works like _setRectangleZoomingThreshold, for the zoom-out line: the old instance is not
        /// disposed, and null rebuilds the solid default.
        /// </summary>
        private void _setZoomOutRectLine(LineStyle value)
        {
            m_zoomOutRectLine = value;
            if (m_zoomOutRectLine != null)
            {
                m_zoomOutRectLine.SetOwners(this);
            }
            else
            {
                _initZoomOutRectLine();
            }
        }
        #endregion

        #region public API property setters/getters

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        /// <returns>Has changes.</returns>
        /// @noITMemberFilter@
        [Description("Set subnode owners.")]
        internal override bool SetOwners(IChartNodeInt owner)
        {                                    
            // A missing zoom rectangle line triggers _init_, which rebuilds all five subnodes from
            // defaults and disposes any that exist. Otherwise the line is re-owned. After that,
            // each non-null subnode is re-owned to this node and any reported change is OR-ed into
            // the result.
            bool bUpdate = base.SetOwners(owner);
            if (m_zoomRectLine == null)
            {
                _init_();
            }
            else
            {
                bUpdate |= m_zoomRectLine.SetOwners(this);
            }
            if (m_zoomOutRectFill != null)
            {
                bUpdate |= m_zoomOutRectFill.SetOwners(this);
            }            
            if (m_zoomRectFill != null)
            {
                bUpdate |= m_zoomRectFill.SetOwners(this);
            }
            if (m_zoomOutRectLine != null)
            {
                bUpdate |= m_zoomOutRectLine.SetOwners(this);
            }
            if (m_rectangleZoomingThreshold != null)
            {
                bUpdate |= m_rectangleZoomingThreshold.SetOwners(this);
            }
            return bUpdate;
        }        
        #endregion


        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region public properties

        /// <summary>
        /// Primary button action.
        /// </summary>
        [Description("Primary button action.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Zoom)]
        public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction
        {
            get { return m_mouseButtonActionLeft; }
            // Goes through the sweeping-scale check in _setButtonAction. None of the three button
            // setters calls NotifyChange.
            set { _setDevicePrimaryButtonAction(value); }
        }

        /// <summary>
        /// User interactive device tertiary button action.
        /// </summary>
        [Description("User interactive device tertiary button action.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
        public UserInteractiveDeviceButtonAction DeviceTertiaryButtonAction
        {
            get { return m_mouseButtonActionMiddle; }
            set { _setDeviceTertiaryButtonAction(value); }
        }

        /// <summary>
        /// User interactive device secondary button action.
        /// </summary>
        [Description("User interactive device secondary button action.")]
        [DefaultValue(UserInteractiveDeviceButtonAction.Pan)]
        public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction
        {
            get { return m_mouseButtonActionRight; }
            set { _setDeviceSecondaryButtonAction(value); }
        }

        /// <summary>
        /// Zoom rectangle line style.
        /// </summary>
        [Description("Zoom rectangle line style")]
        public LineStyle ZoomRectLine
        {
            get { return m_zoomRectLine; }
            set { _setZoomRectLine(value); }
        }

        /// <summary>
        /// User interactive device panning threshold in pixels.
        /// </summary>
        [Description("User interactive device panning threshold in pixels.")]
        [DefaultValue(5)]
        public int PanThreshold
        {
            get { return m_iMousePanThreshold; }
            // Negative thresholds become 0; no change notification is sent.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                m_iMousePanThreshold = value;
            }
        }

        /// <summary>
        /// Zoom factor for zoom in / out.
        /// </summary>
        [Description("Zoom factor for zoom in / out")]
        [DefaultValue(typeof(double), "2")]
        public double ZoomFactor
        {
            get { return m_dZoomFactor; }
            // Values below 0.001, zero and negatives included, become 0.001; no change
            // notification is sent.
            set
            {
                if (value < 0.001)
                {
                    value = 0.001;
                }
                m_dZoomFactor = value;
            }
        }

        /// <summary>
        /// Zoom rectangle fill.
        /// </summary>
        [Description("Zoom rectangle fill.")]
        public Fill ZoomRectFill
        {
            get { return m_zoomRectFill; }
            set
            {
                // Both fill setters notify with code 0 after the replacement, unlike the line and
                // threshold setters, which send no notification.
                _setZoomRectFill(value);
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Zoom out rectangle fill.
        /// </summary>
        [Description("Zoom out rectangle fill.")]
        public Fill ZoomOutRectFill
        {
            get { return m_zoomOutRectFill; }
            set
            {
                _setZoomOutRectFill(value);
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets rectangle zooming threshold.
        /// </summary>
        [Description("Gets or sets rectangle zooming threshold.")]
        public PointIntXY RectangleZoomingThreshold
        {
            get { return m_rectangleZoomingThreshold; }
            set { _setRectangleZoomingThreshold(value); }
        }

        /// <summary>
        /// Gets or sets zoom out rectangle line style.
        /// </summary>
        [Description("Gets or sets zoom out rectangle line style.")]
        public LineStyle ZoomOutRectLine
        {
            get { return m_zoomOutRectLine; }
            set { _setZoomOutRectLine(value); }
        }
        #endregion
    }
}
