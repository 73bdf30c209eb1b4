/*
 * Holds the aspect ratio mode, a manual width-to-height ratio and the X and Y axis indices that a
 * ViewXY uses to keep its axes in proportion. The node reaches its view through the zoom/pan
 * options it belongs to (m_zoomOptions.m_owner); the constructor and SetOwners set that reference
 * and Dispose clears it. Each setter goes through a private helper that returns a change code, and
 * the public property passes that code to NotifyChange. _setAspectRatio can force the mode back to
 * Off when the view's Y axis layout or a logarithmic axis rules it out. While the mode is Off and
 * the user has not set the manual ratio, _update_aspect_ratio_ keeps ManualAspectRatioWH equal to
 * the ratio the chart currently shows.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Aspect ratio options for ViewXY.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Aspect ratio options for ViewXY.")]
    public class AspectRatioOptions : ChartNode
    {
        #region private data
        /// <summary>
        /// Current mode. _setAspectRatio can replace the requested value with Off after its checks,
        /// so reading the property back may not return what was set.
        /// </summary>
        internal ViewAspectRatio m_aspectRatio;
        /// <summary>
        /// Width/height ratio used in Manual mode. _update_aspect_ratio_ recomputes it until the
        /// property setter raises the flag below, and the setter never stores anything below
        /// Double.Epsilon.
        /// </summary>
        internal double m_dManualAspectRatioWH = 1.2;

        /// <summary>
        /// Indices into the view's X and Y axis lists that pick the axes whose ranges define the
        /// current ratio. _update_aspect_ratio_ does nothing while either index is out of range.
        /// </summary>
        internal int m_iXAxisIndex;
        internal int m_iYAxisIndex;

        /// <summary>
        /// Set by the ManualAspectRatioWH setter and cleared only when the mode is set to Off.
        /// While it is set, _update_aspect_ratio_ no longer overwrites the manual ratio.
        /// </summary>
        internal bool m_bUpdatedAspectRatioByPropertySetter;

        /// <summary>
        /// Back-reference to the owning zoom/pan options. It is not serialized, so after
        /// deserialization it exists only once SetOwners runs again.
        /// </summary>
        [NonSerialized]
        internal ZoomPanOptionsBase m_zoomOptions;
        #endregion

        #region public API

        /// <summary>
        /// Constructor.
        /// </summary>
        public AspectRatioOptions() { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner zoom, pan options.</param>
        public AspectRatioOptions(ZoomPanOptionsBase owner) : base(owner)
        {
            // Any ZoomPanOptionsBase is accepted here, whereas SetOwners keeps the reference only
            // when the owner is a ZoomPanOptions.
            m_zoomOptions = owner;
        }

        #region Disposing
        /// <summary>
        /// Disposing
        /// </summary>	
        protected override void Dispose(bool disposing)
        {
            // Only the back-reference is dropped; this node does not dispose the zoom options.
            m_zoomOptions = null;
            base.Dispose(disposing);
        }
        #endregion
        #region private API
        #region public API property setters/getters

        /// <summary>
        /// Stores the mode and returns 1 when it differs from the previous mode, else 0; setting
        /// Off returns 0. Example: Off to Manual returns 1, and if the view stacks its Y axes the
        /// mode is put back to Off while 1 is still returned.
        /// </summary>
        private uint _setAspectRatio(ViewAspectRatio value)
        {
            ViewAspectRatio oldValue = m_aspectRatio;
            uint result = oldValue == value ? 0u : 1u;
            m_aspectRatio = value;
            ViewXY view = null;
            if (m_zoomOptions != null)
            {
                view = m_zoomOptions.m_owner as ViewXY;
            }
            if (view != null)
            {
                if (view.m_zoomPanOptions != null)
                {                    
                    view.m_zoomPanOptions._validate();
                }
            }
            // The manual ratio is refreshed only on an actual switch into Manual, and it is read
            // through the view's ZoomPanOptions.AspectRatioOptions.
            if (view != null && oldValue != m_aspectRatio && m_aspectRatio == ViewAspectRatio.Manual)
            {
                m_dManualAspectRatioWH = view.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH;
            }
            // Turning the mode off also lets _update_aspect_ratio_ track the manual ratio again.
            if (m_aspectRatio == ViewAspectRatio.Off)
            {
                m_bUpdatedAspectRatioByPropertySetter = false;
                result = 0;
            }
            else
            {
                if (view != null)
                {
                    if (view.m_axisLayout != null)
                    {
                        // The layout and axis checks run only when a view with an axis layout and
                        // a valid chart are reachable; otherwise the requested mode is kept
                        // unchanged.
                        if (ExtensionsClass.IsValid(view.m_chart, false))
                        {
                            // Stacked and segmented Y layouts are refused: a warning message is
                            // posted and the mode is forced to Off.
                            if (view.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                                view.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                            {
                                view.m_chart.PostMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this,
                                                    StringTable.rR_MESSAGE_ASPECT_RATIO_SETTING_NOT_SUPPORTED_1 +
                                                    value.ToString() +
                                                    StringTable.rR_MESSAGE_ASPECT_RATIO_SETTING_NOT_SUPPORTED_12,
                                                    "", false, null);
                                m_aspectRatio = ViewAspectRatio.Off;
                            }
                            else
                            {
                                // One visible logarithmic X or Y axis is enough to force Off;
                                // hidden axes do not count. Each axis is also re-owned by the view
                                // during the scan.
                                bool bLogarithmicFound = false;

                                if (view.m_listXAxes != null)
                                {
                                    foreach (AxisX axisX in view.m_listXAxes)
                                    {
                                        if (axisX != null)
                                            axisX.SetOwners(view);
                                        if (axisX.m_bVisible == true)
                                        {
                                            bLogarithmicFound |= axisX.m_scaleType == ScaleType.Logarithmic;
                                        }
                                    }
                                }

                                if (view.m_listYAxes != null)
                                {
                                    foreach (AxisY axisY in view.m_listYAxes)
                                    {
                                        if (axisY != null)
                                            axisY.SetOwners(view);
                                        if (axisY.m_bVisible == true)
                                        {
                                            bLogarithmicFound |= axisY.m_scaleType == ScaleType.Logarithmic;
                                        }
                                    }
                                }

                                if (bLogarithmicFound == true)
                                {
                                    m_aspectRatio = ViewAspectRatio.Off;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Marks the ratio as user-set and raises it to at least Double.Epsilon, so 0 or -3 are
        /// stored as Double.Epsilon. Returns 1024 only when the stored value changed while the mode
        /// is Manual; in any other mode the new value is kept and 0 is returned.
        /// </summary>
        private uint _setManualAspectRatioWH(double value)
        {
            m_bUpdatedAspectRatioByPropertySetter = true;
            double dOldValue = m_dManualAspectRatioWH;
            m_dManualAspectRatioWH = value;

            if (value < Double.Epsilon)
                m_dManualAspectRatioWH = Double.Epsilon;

            uint result = 0;

            if (dOldValue != m_dManualAspectRatioWH)
            {
                if (m_aspectRatio == ViewAspectRatio.Manual)
                {
                    result = 1024u;
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// While the mode is Off and the user has not set the ratio, recomputes it as (chart width
        /// / chart height) * (X range / Y range) for the selected axes. Example: an 800x400 chart
        /// with X 0..10 and Y 0..5 gives 2 * 10 / 5 = 4. A chart without positive size,
        /// out-of-range indices or a zero Y range leaves the value unchanged.
        /// </summary>
        internal void _update_aspect_ratio_()
        {
            ViewXY view = null;
            if (m_zoomOptions != null)
            {
                view = m_zoomOptions.m_owner as ViewXY;
            }

            if (m_bUpdatedAspectRatioByPropertySetter == false)
            {
                if (m_aspectRatio == ViewAspectRatio.Off)
                {
                    if (view != null && ExtensionsClass.IsValid(m_chart, false))
                    {
                        if (0 < m_chart.m_iWidth && 0 < m_chart.m_iHeight)
                        {
                            double chartAspectRatio = (double)m_chart.m_iWidth / (double)m_chart.m_iHeight;

                            int iXAxes = view.m_listXAxes != null ? view.m_listXAxes.Count : 0;
                            int iYAxes = view.m_listYAxes != null ? view.m_listYAxes.Count : 0;

                            if (iXAxes < 1 || iYAxes < 1 || iXAxes <= m_iXAxisIndex || iYAxes <= m_iYAxisIndex || m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
                            {
                                return;
                            }

                            AxisX axisX = view.m_listXAxes[m_iXAxisIndex];
                            AxisY axisY = view.m_listYAxes[m_iYAxisIndex];

                            double xWidth = axisX.m_dMaximum - axisX.m_dMinimum;
                            double yWidth = axisY.m_dMaximum - axisY.m_dMinimum;

                            if (yWidth != 0d)
                            {
                                m_dManualAspectRatioWH = chartAspectRatio * xWidth / yWidth;
                            }
                        }
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        /// <returns>Has changes.</returns>
        /// @noITMemberFilter@
        [Description("Set subnode owners.")]
        internal override bool SetOwners(IChartNodeInt owner)
        {
            // An owner that is not a ZoomPanOptions leaves m_zoomOptions null, and _setAspectRatio
            // and _update_aspect_ratio_ then find no view.
            bool bUpdate = base.SetOwners(owner);

            //Make sure that this node has owner ZoomPanOptions
            m_zoomOptions = owner as ZoomPanOptions;

            return bUpdate;
        }

        public override string ToString()
        {
            // Returns an empty string rather than the type name.
            return "";
        }

        #region public properties

        /// <summary>
        /// Aspect ratio.
        /// </summary>
        [Description("Aspect ratio.")]
        [DefaultValue(ViewAspectRatio.Off)]
        public ViewAspectRatio AspectRatio
        {
            get { return m_aspectRatio; }
            set
            {
                // The helper's change code, 0 or 1, is handed to NotifyChange.
                uint result = _setAspectRatio(value);
                NotifyChange(this, this, result, "");
            }
        }

        /// <summary>
        /// Manual aspect ratio, width / height.
        /// </summary>
        [Description("Manual aspect ratio, width / height.")]
        [DefaultValue(typeof(double), "1.2")]
        public double ManualAspectRatioWH
        {
            get { return m_dManualAspectRatioWH; }
            set
            {
                // The helper's code, 1024 or 0, is handed to NotifyChange.
                uint result = _setManualAspectRatioWH(value);
                NotifyChange(this, this, result, "");
            }
        }

        /// <summary>
        /// Aspect ratio x-axis index.
        /// </summary>
        [Description("Aspect ratio x-axis index.")]
        [DefaultValue(0)]
        public int XAxisIndex
        {
            get { return m_iXAxisIndex; }
            set
            {
                // Clamped into 0..count-1 of the view's X axes. Without a valid chart or view the
                // maximum is 0, so any value becomes 0. Example: with 3 X axes, 7 becomes 2. With
                // an empty X axis list the maximum is -1, and the index is stored as -1.
                m_iXAxisIndex = value;
                if (m_iXAxisIndex < 0)
                {
                    m_iXAxisIndex = 0;
                }
                int iMaxIndex = 0;
                if (ExtensionsClass.IsValid(m_chart, false) && m_chart.m_viewXY != null)
                {
                    iMaxIndex = m_chart.m_viewXY.m_listXAxes.Count - 1;
                }
                if (iMaxIndex < m_iXAxisIndex)
                {
                    m_iXAxisIndex = iMaxIndex;
                }
                NotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Aspect ratio y-axis index.
        /// </summary>
        [Description("Aspect ratio y-axis index.")]
        [DefaultValue(0)]
        public int YAxisIndex
        {
            get { return m_iYAxisIndex; }
            set
            {
                // Clamped the same way as XAxisIndex, against the Y axis list.
                m_iYAxisIndex = value;
                if (m_iYAxisIndex < 0)
                {
                    m_iYAxisIndex = 0;
                }
                int iMaxIndex = 0;
                if (ExtensionsClass.IsValid(m_chart, false) && m_chart.m_viewXY != null)
                {
                    iMaxIndex = m_chart.m_viewXY.m_listYAxes.Count - 1;
                }
                if (iMaxIndex < m_iYAxisIndex)
                {
                    m_iYAxisIndex = iMaxIndex;
                }
                NotifyChange(this, this, 0u, "");
            }
        }
        #endregion

        #endregion
    }
}
