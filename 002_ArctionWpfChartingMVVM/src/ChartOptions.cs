/*
 * Holds chart-wide behaviour settings as a ChartNode. Most of them are WPF dependency properties
 * whose change callbacks copy the new value into an internal m_ field for the rest of the chart to
 * read. Several callbacks then call ChartSetModified to mark the chart changed, and ShowHints also
 * asks the owner chart to validate its graphics. The getters differ: some read GetValue, while
 * ShowDebugData, ShowHints and RaiseEventsAfterDraw return the mirrored field.
 * FallbackWpfImagePresentation is a plain property that pushes its value straight into the owner
 * chart's rendering object.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Common;
using Arction.Wpf.ChartingMVVM.Common.Interfaces;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart options (settings).
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ChartOptions : ChartNode
    {
        /// <summary>
        /// When to show hints about critical properties.
        /// </summary>
        internal HintsVisible m_ShowHints = HintsVisible.Always;

        /// <summary>
        /// Fallback from D3DImage presentation to WPF ImageSource presentation.
        /// </summary>
        internal bool m_bFallbackWpfImagePresentation;

        #region constructor destructor

        /// <summary></summary>
        public ChartOptions(IChartNode owner) : base(owner)
        {
        }

        /// <summary></summary>
        public ChartOptions() : this(null)
        {
        }

        /// <summary></summary>
        public override string ToString()
        {
            // Returns an empty string whatever the current settings are.
            return "";
        }

        /// <summary></summary>
        protected override void Dispose(bool disposing)
        {
            // Holds nothing of its own to release, so disposal is left entirely to the base node.
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Fallback D3DImage presentation to use WPF ImageSource presentation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool FallbackWpfImagePresentation
        {
            get
            {
                // This property has no dependency property behind it, so the field is its only
                // storage.
                return m_bFallbackWpfImagePresentation;
            }
            set
            {
                // The field is stored first because the renderer update below negates this field
                // rather than the incoming value.
                m_bFallbackWpfImagePresentation = value;
                // Before the options are attached to a chart with a rendering object, the value is
                // only stored. Otherwise it is forwarded when that object implements IDebugRE:
                // setting true gives UseD3DImage = false.
                if (this.m_ownerChart != null)
                {
                    if (this.m_ownerChart.m_rd != null)
                        if (this.m_ownerChart.m_rd is Arction.RenderingDefinitions.IDebugRE)
                            ((Arction.RenderingDefinitions.IDebugRE)this.m_ownerChart.m_rd).UseD3DImage = !this.m_bFallbackWpfImagePresentation;
                }
            }
        }

        #region DependencyProperties

        /// <summary>
        /// Mirror of WheelRequiresFocus, kept in step by the callback below so internal code can
        /// read the setting as a plain field.
        /// </summary>
        internal bool m_bWheelRequiresFocus;

        /// <summary>
        /// The callback only copies the value and does not call ChartSetModified, so changing this
        /// setting asks for no chart update.
        /// </summary>
        public static readonly DependencyProperty WheelRequiresFocusProperty = DependencyProperty.Register("WheelRequiresFocus", typeof(bool), typeof(ChartOptions), new PropertyMetadata(false,
        (d, e) =>
        {
            (d as ChartOptions).m_bWheelRequiresFocus = (bool)e.NewValue;
        }));

        /// <summary>
        /// If True, then the mouse wheel will cause zoom only if mouse is over the Chart control and Chart control has focus.
        /// <para></para><para></para>
        /// This problem often arises when Chart is a part of multi-document interface (MDI).
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        public bool WheelRequiresFocus
        {
            get
            {
                // The getter reads the dependency property. It agrees with the mirror field
                // because both default to false and the callback copies every change.
                return (bool)GetValue(WheelRequiresFocusProperty);
            }
            set
            {
                SetValue(WheelRequiresFocusProperty, value);
            }
        }

        /// <summary>
        /// Starts as true to match the registered default, because WPF does not run the change
        /// callback for the default value.
        /// </summary>
        internal bool m_bAllowInternalMouseCursorChange = true;

        /// <summary></summary>
        public static readonly DependencyProperty AllowInternalCursorChangeProperty = DependencyProperty.Register("AllowInternalCursorChange", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(true, (d, e) =>
        {
            if (e.NewValue == e.OldValue) return;
            ((ChartOptions)d).m_bAllowInternalMouseCursorChange = (bool)e.NewValue;
        }));

        /// <summary>
        /// Allow internal mouse cursor change.
        /// Can be disabled if customs cursor handling is needed.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(true)]
        [Description("Allow internal cursor change.")]
        public bool AllowInternalCursorChange
        {
            get
            {
                return (bool)GetValue(AllowInternalCursorChangeProperty);
            }
            set
            {
                SetValue(AllowInternalCursorChangeProperty, value);
            }
        }

        /// <summary>
        /// Controls showing debugging information on chart.
        /// </summary>
        internal bool m_bShowDebugData;

        /// <summary></summary>
        public static readonly DependencyProperty ShowDebugDataProperty = DependencyProperty.Register("ShowDebugData", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(false, (d, e) =>
        {
            // The value is copied into the mirror before the update request, so code reacting to
            // the modification sees the new setting.
            ChartOptions nd = d as ChartOptions;
            nd.m_bShowDebugData = (bool)e.NewValue;
            //Update chart.
            nd.ChartSetModified(nd, nd);
        }));

        /// <summary>
        /// Controls showing debugging information on chart.
        /// </summary>
        [Category("Chart")]
        [DefaultValue(false)]
        [Description("Controls showing debugging information on chart.")]
        public bool ShowDebugData
        {
            get
            {
                // The getter returns the mirror field instead of GetValue. The callback keeps the
                // field current for every value that goes through the dependency property.
                return m_bShowDebugData;
            }
            set
            {
                SetValue(ShowDebugDataProperty, value);
            }
        }

        /// <summary></summary>
        public static readonly DependencyProperty ShowHintsProperty = DependencyProperty.Register("ShowHints", typeof(HintsVisible), typeof(ChartOptions),
        new PropertyMetadata(HintsVisible.Always, (d, e) =>
        {
            // The owner chart's graphics are validated only when the options are attached to a
            // chart, but ChartSetModified is called in either case.
            ChartOptions nd = (ChartOptions)d;
            nd.m_ShowHints = (HintsVisible)e.NewValue;
            //Update graphics.
            if (nd.m_ownerChart != null)
                nd.m_ownerChart.ValidateGraphics();
            //Update chart.
            nd.ChartSetModified(nd, nd);
        }));

        /// <summary>
        /// Selects when to show hints about the use of some critical properties.
        /// The hints appear in property grid bottom area.
        /// <para></para>
        /// NOTE: Only relevant to Chart properties in Visual Studio design-time!
        /// </summary>
        [Category("Chart")]
        [DefaultValue(HintsVisible.Always)]
        [Description("Selects when to show hints about the use of some critical properties.")]
        public HintsVisible ShowHints
        {
            get
            {
                return m_ShowHints;
            }
            set
            {
                SetValue(ShowHintsProperty, value);
            }
        }

        /// <summary>
        /// Mirror of ThrowChartExceptions, defaulting to false like the registered metadata.
        /// </summary>
        internal bool m_bThrowOnError;

        public static readonly DependencyProperty ThrowChartExceptionsProperty = DependencyProperty.Register("ThrowChartExceptions", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(false, (d, e) =>
        {
            if (e.NewValue == e.OldValue) return;
            ((ChartOptions)d).m_bThrowOnError = (bool)e.NewValue;
        }));

        /// <summary>
        /// Throw/don't throw chart exceptions.
        /// </summary>
        [Category("Chart")]
        [Description("Throw/don't throw chart exceptions.")]
        [DefaultValue(false)]
        public bool ThrowChartExceptions
        {
            get
            {
                return (bool)GetValue(ThrowChartExceptionsProperty);
            }
            set
            {
                SetValue(ThrowChartExceptionsProperty, value);
            }
        }

        /// <summary>
        /// Mirror of AllowDPIChangeInduceWindowResize, defaulting to false like the registered
        /// metadata. Its callback only copies the value.
        /// </summary>
        internal bool m_bAllowDPIChangeInduceWindowResize;

        public static readonly DependencyProperty AllowDPIChangeInduceWindowResizeProperty = DependencyProperty.Register("AllowDPIChangeInduceWindowResize", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(false, (d, e) =>
        {
            if (e.NewValue == e.OldValue)
                return;

            ((ChartOptions)d).m_bAllowDPIChangeInduceWindowResize = (bool)e.NewValue;
        }));

        /// <summary>
        /// Allow/don't allow automatic resizing of window on DPI value changes.
        /// </summary>
        [Category("Chart")]
        [Description("Allow/don't allow LightningChart automatic resize")]
        [DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize
        {
            get
            {
                return (bool)GetValue(AllowDPIChangeInduceWindowResizeProperty);
            }
            set
            {
                SetValue(AllowDPIChangeInduceWindowResizeProperty, value);
            }
        }

        /// <summary>
        /// Starts as true to match the registered default of AllowUserInteraction.
        /// </summary>
        internal bool m_bAllowUserInteractionWithInteractionDevice = true;

        public static readonly DependencyProperty AllowUserInteractionProperty = DependencyProperty.Register("AllowUserInteraction", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(true, (d, e) =>
        {
            if (e.NewValue == e.OldValue) return;

            ChartOptions nd = (ChartOptions)d;
            bool bNewState = (bool)e.NewValue;

            // A second guard against the mirror field: when the field already holds the new state,
            // nothing else runs, not even ChartSetModified.
            if (nd.m_bAllowUserInteractionWithInteractionDevice == bNewState) return;
            nd.m_bAllowUserInteractionWithInteractionDevice = bNewState;

            // Only disabling has a side effect. It clears m_dgInteraction on the XY view's map
            // when the chart, the view and the map all exist. Enabling again restores nothing
            // there and only updates the field.
            if (!bNewState)
            {
                if (nd.m_ownerChart != null)
                    if (nd.m_ownerChart.m_viewXY != null)
                        if (nd.m_ownerChart.m_viewXY.m_map != null)
                            nd.m_ownerChart.m_viewXY.m_map.m_dgInteraction = null;
            }

            // Called both when enabling and when disabling, after the field and any map state are
            // updated.
            nd.ChartSetModified(nd, nd);
        }));

        /// <summary>
        /// Allow user interaction (zoom in/out, axis move, etc.).
        /// </summary>
        [Category("Chart")]
        [Description("Allow user interaction")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get
            {
                return (bool)GetValue(AllowUserInteractionProperty);
            }
            set
            {
                SetValue(AllowUserInteractionProperty, value);
            }
        }

        /// <summary>
        /// Mirror of RaiseEventsAfterDraw, defaulting to false. Its getter reads this field
        /// directly.
        /// </summary>
        internal bool m_bRaiseEventsAfterDraw;

        public static readonly DependencyProperty RaiseEventsAfterDrawProperty = DependencyProperty.Register("RaiseEventsAfterDraw", typeof(bool), typeof(ChartOptions),
        new PropertyMetadata(false, (d, e) =>
        {
            if (e.NewValue == e.OldValue) return;

            ChartOptions nd = (ChartOptions)d;
            bool bNewState = (bool)e.NewValue;

            // The field is updated before ChartSetModified, so the modification is handled with
            // the new setting.
            nd.m_bRaiseEventsAfterDraw = bNewState;

            nd.ChartSetModified(nd, nd);
        }));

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
                // Unlike the other setters, this one uses SetCurrentValue. That changes the
                // effective value without replacing an existing binding or local value.
                SetCurrentValue(RaiseEventsAfterDrawProperty, value);
            }
        }

        /// <summary>
        /// Starts at Warning to match the registered default, so the field is correct before any
        /// callback runs.
        /// </summary>
        internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;

        public static readonly DependencyProperty ChartMessageMinimumLevelProperty = DependencyProperty.Register("ChartMessageMinimumLevel", typeof(MessageSeverity), typeof(ChartOptions),
        new PropertyMetadata(MessageSeverity.Warning, (d, e) =>
        {
            if (e.NewValue == e.OldValue) return;

            ChartOptions nd = (ChartOptions)d;
            // Messages whose severity is below this level are meant to be withheld. With the
            // default of Warning, lower-severity messages are not passed on to the user.
            MessageSeverity newState = (MessageSeverity)e.NewValue;

            nd.m_eChartMessageMinimumLevel = newState;

            nd.ChartSetModified(nd, nd);
        }));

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
                // The getter reads the dependency property, not the mirror field that other chart
                // code uses.
                return (MessageSeverity)GetValue(ChartMessageMinimumLevelProperty);
            }
            set
            {
                SetValue(ChartMessageMinimumLevelProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Copies the wheel-focus mirror from the source node, then lets the base class clone the
        /// rest. This is the only field copied explicitly here.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            ChartOptions sourceNode = sourceFreezable as ChartOptions;
            // The field is set before base.ClonePrivates runs, so anything the base clone triggers
            // already sees the copied value.
            m_bWheelRequiresFocus = sourceNode.m_bWheelRequiresFocus;

            base.ClonePrivates(sourceFreezable);
        }
    }
}
