using System;
using System.ComponentModel;
using System.Drawing.Design;

using Arction.WinForms.Charting.Styles;
using Arction.WinForms.Charting.ViewXY;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.Polar;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.LowLevel;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// LightningChart options
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ChartOptions : ChartNode
    {
        /// <summary>
        /// Shared with the initializer of m_ShowHints; the DefaultValue attribute on ShowHints
        /// repeats HintsVisible.Always, so both must change together.
        /// </summary>
        [NonSerialized]
        const HintsVisible m_ShowHints_DefaultValue = HintsVisible.Always;

        #region Member variables

        /// <summary>
        /// Default values of these fields must match the DefaultValue attributes on their
        /// properties, or the designer will serialize or reset them wrongly.
        /// </summary>
        internal bool m_bWheelRequiresFocus = false;

        internal bool m_bAllowInternalMouseCursorChange = true;

        internal bool m_bShowDebugData = false;

        internal HintsVisible m_ShowHints = m_ShowHints_DefaultValue;

        internal bool m_bThrowOnError = false;

        internal bool m_bAllowUserInteractionWithInteractionDevice = true;

        internal bool m_bRaiseEventsAfterDraw = false;

        internal bool m_bAllowDPIChangeInduceWindowResize = false;

        internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner node</param>
        public ChartOptions(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChartOptions() : this(null) { }

        /// <summary>
        /// Returns an empty string, so the property grid shows no summary text next to the
        /// expandable options node.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Holds no resources of its own; disposal is left entirely to ChartNode.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }





        /// <summary>
        /// Defines if the chart reacts to wheel events without focus.
        /// </summary>
        [Category("Chart")]
        [Description("Defines if the chart reacts to wheel events without focus.")]
        [DefaultValue(false)]
        public bool WheelRequiresFocus
        {
            get
            {
                return m_bWheelRequiresFocus;
            }
            set
            {
                m_bWheelRequiresFocus = value;
            }
        }

        /// <summary>
        /// Allow internal cursor change.
        /// </summary>
        [Category("Chart")]
        [Description("Allow internal cursor change.")]
        [DefaultValue(true)]
        public bool AllowInternalCursorChange
        {
            get
            {
                return m_bAllowInternalMouseCursorChange;
            }
            set
            {
                m_bAllowInternalMouseCursorChange = value;
            }
        }

        /// <summary>
        /// Controls showing debugging information on chart.
        /// </summary>
        [Category("Chart")]
        [Description("Controls showing debugging information on chart.")]
        [DefaultValue(false)]
        public bool ShowDebugData
        {
            get
            {
                return m_bShowDebugData;
            }
            set
            {
                // Changes to the properties that call Invalidate reach the owner so the chart
                // redraws; WheelRequiresFocus, AllowInternalCursorChange, ThrowChartExceptions,
                // AllowDPIChangeInduceWindowResize and ChartMessageMinimumLevel only store the
                // value and cause no redraw.
                m_bShowDebugData = value;

                //Notify properties change
                Invalidate(this);
            }
        }

        /// <summary>
        /// Selects when to show hints about the use of some critical properties.
        /// </summary>
        [Category("Chart")]
        [Description("Selects when to show hints about the use of some critical properties.")]
        [DefaultValue(HintsVisible.Always)]
        public HintsVisible ShowHints
        {
            get
            {
                return m_ShowHints;
            }
            set
            {
                m_ShowHints = value;
                // Cached hints are cleared so that the new visibility takes effect on the next
                // draw instead of leaving earlier hints on screen; with no owning chart there is
                // nothing to clear.
                if (m_chart != null) m_chart.lvg_clear_hints();

                //Notify properties change
                Invalidate(this);
            }
        }

        /// <summary>
        /// Throw chart exceptions on all ChartMessage events with a MessageSeverity above Warning.
        /// </summary>
        [Category("Chart")]
        [Description("Throw chart exceptions on all ChartMessage events with a MessageSeverity above Warning.")]
        [DefaultValue(false)]
        public bool ThrowChartExceptions
        {
            get
            {
                return m_bThrowOnError;
            }
            set
            {
                // The getter returns exactly the stored value and the setter accepts any value
                // without validation.
                m_bThrowOnError = value;
            }
        }

        /// <summary>
        /// When disabled, it disables all user interaction with the chart.
        /// </summary>
        [Category("Chart")]
        [Description("Allow user interaction")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get
            {
                return m_bAllowUserInteractionWithInteractionDevice;
            }
            set
            {
                m_bAllowUserInteractionWithInteractionDevice = value;

                // Only the transition to false clears the drag axis; re-enabling leaves the drag
                // state as it is, and the user must start a new drag.
                if (m_bAllowUserInteractionWithInteractionDevice == false)  // When disabling user interaction, stop any ongoing scrollbar drag as well.
                {
                    // Each link in the chain can be null: the options may have no owning chart yet
                    // (the parameterless constructor passes a null owner), and the chart may have
                    // no XY view or map at this point.
                    if (m_chart != null && m_chart.m_viewXY != null && m_chart.m_viewXY.m_map != null)
                    {
                        m_chart.m_viewXY.m_map.m_scrollbarMouseDrag_AxisXY = null;
                    }
                }

                //Notify properties change
                Invalidate(this);
            }
        }

        /// <summary>
        /// Defines if raising certain events is delayed until end of the frame.
        /// </summary>
        [Category("Chart")]
        [Description("Defines if raising certain events is delayed until end of the frame.")]
        [DefaultValue(false)]
        public bool RaiseEventsAfterDraw
        {
            get
            {
                return m_bRaiseEventsAfterDraw;
            }
            set
            {
                m_bRaiseEventsAfterDraw = value;

                //Notify properties change
                Invalidate(this);
            }
        }

        /// <summary>
        /// Enables or Disables LightningChart reposition/resize if DPI or moved to a different monitor.
        /// </summary>
        [Category("Chart")]
        [Description("Enable LightningChart resizing / repositioning")]
        [DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize
        {
            get
            {
                return m_bAllowDPIChangeInduceWindowResize;
            }
            set
            {
                m_bAllowDPIChangeInduceWindowResize = value;
            }
        }
        

        /// <summary>
        /// Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.
        /// </summary>
        [Category("Chart")]
        [Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.")]
        [DefaultValue(MessageSeverity.Warning)]
        public MessageSeverity ChartMessageMinimumLevel
        {
            get
            {
                return m_eChartMessageMinimumLevel;
            }
            set
            {
                // Any MessageSeverity value is stored as given; no range check is made here.
                m_eChartMessageMinimumLevel = value;
            }
        }
    }
}
