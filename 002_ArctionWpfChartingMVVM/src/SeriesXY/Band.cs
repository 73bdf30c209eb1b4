/*
 * Represents a rectangular band between a begin and an end value along either the X or the Y axis.
 * It is drawn with a fill, a border and a series title, and the user can move or resize it with
 * the mouse. Each public WPF dependency property mirrors an m_ backing field: its change callback
 * copies the new value into the field, clamps ValueBegin and ValueEnd to MinLimit..MaxLimit when
 * UseLimits is on, and invalidates the chart node with flag bits. Mouse input enters through
 * RulesApply, which moves the interaction state through Selecting, Drag, Resize and Release and
 * turns pixel movement into axis values measured from the values captured when the drag started.
 * DetectBorder and IsPositionOver hit-test the rectangle lists for X binding and
 * m_rectResizeAreaLegacy for Y binding. ExecuteActions then raises DraggedByUser or ResizedByUser,
 * and value changes that reach InvalidateOnBandValuesChange raise ValuesChanged, whose handler can
 * set CancelRendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axes;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Band series is X or Y axis bound vertical or horizontal rectangular area.
    /// </summary>
    [System.Serializable]
    [Description("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
    public class Band : SeriesBaseXY
    {
        /// <summary>
        /// Default title placement. InitTitle assigns the same Right and Top values directly to
        /// each title it creates.
        /// </summary>
        internal const Arction.Wpf.ChartingMVVM.Titles.AlignmentHorizontal DefaultTitleHorizontalAlignment = Arction.Wpf.ChartingMVVM.Titles.AlignmentHorizontal.Right;
        internal const Arction.Wpf.ChartingMVVM.Titles.AlignmentVertical DefaultTitleVerticalAlignment = Arction.Wpf.ChartingMVVM.Titles.AlignmentVertical.Top;
        /// <summary>
        /// Backing field for Title, owned by the band: the instance is disposed when
        /// ChangeTitleInstance replaces it, when InitTitle rebuilds it, and in Dispose.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Titles.SeriesTitle m_title = null;
        /// <summary>
        /// Chooses the axis the band spans. It decides which axis converts mouse movement in
        /// RulesApply, which hit-test data DetectBorder and IsPositionOver use, and which pair of
        /// cursor shapes SetProperCursor picks.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Axes.AxisBinding m_enumBinding = Arction.Wpf.ChartingMVVM.Axes.AxisBinding.XAxis;
        /// <summary>
        /// When true, ValidateValues clamps after each programmatic change, and RulesApply pins
        /// dragged values to MinLimit and MaxLimit.
        /// </summary>
        internal bool m_bUseLimits = false;
        /// <summary>
        /// The lower and upper clamp bounds start at double.MinValue and double.MaxValue, the same
        /// as the registered property defaults, so turning on UseLimits alone clamps nothing.
        /// </summary>
        internal double m_dMinLimit = double.MinValue;
        internal double m_dMaxLimit = double.MaxValue;
        /// <summary>
        /// Backing field for Fill, owned by the band. ChangeFillInstance disposes the previous
        /// instance and builds a default one when null is assigned.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Fill m_fill = null;
        /// <summary>
        /// Kept at 1 or more, because OnBorderWidthCoerced raises smaller values before the change
        /// callback copies them here.
        /// </summary>
        internal double m_dBorderWidth = 1.0d;
        /// <summary>
        /// WPF form of the border color. SetBorderColorUIandColor keeps it paired with the
        /// rendering form m_colorBorder, and it is the form that survives serialization.
        /// </summary>
        internal System.Windows.Media.Color m_colorBorderUI;
        /// <summary>
        /// Band extent along the bound axis. Nothing requires begin &lt;= end: the drag code and
        /// DetectBorder each have a branch for a band whose begin is the larger value.
        /// </summary>
        internal double m_dValueBegin = 0.0d;
        internal double m_dValueEnd = 1.0d;
        /// <summary>
        /// Mirrors of AllowMoveByUser and AllowResizeByUser, read by RulesApply, SetProperCursor
        /// and DetectBorder. Their callbacks do not invalidate, so a change takes effect from the
        /// next mouse event.
        /// </summary>
        internal bool m_bAllowMoveByUser = true;
        internal bool m_bAllowResizeByUser = true;
        /// <summary>
        /// Mirror of Behind. A change invalidates the node with flag value 32.
        /// </summary>
        internal bool m_bIsBehind = false;
        /// <summary>
        /// Width in pixels of the grab zone just inside each band edge. DetectBorder treats a point
        /// within this many pixels of an edge as being over that edge.
        /// </summary>
        internal int m_iResizeBorderWidth = 6;

        /// <summary>
        /// Rendering form of the border color, black at alpha 128. It is not serialized, so
        /// OnDeserialized rebuilds it from m_colorBorderUI.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorBorder = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.Black);

        /// <summary>
        /// Fill for the legend icon. FreeChartData and Dispose each dispose it and set it to null.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Fill m_fillLegendIcon = null;

        /// <summary>
        /// Screen rectangles of the drawn band, held in two lists. For X binding, IsPositionOver
        /// accepts a point inside any rectangle of either list, and DetectBorder takes the leftmost
        /// and rightmost rectangles of their union as the band edges.
        /// </summary>
        [NonSerialized]
        internal List<Arction.RenderingDefinitions.RectangleRD> m_rectsDrawOver = new List<Arction.RenderingDefinitions.RectangleRD>();

        /// <summary>
        /// Searched together with m_rectsDrawOver. OnDeserialized recreates both lists empty
        /// because they are not serialized.
        /// </summary>
        [NonSerialized]
        internal List<Arction.RenderingDefinitions.RectangleRD> m_rectsDrawHere = new List<Arction.RenderingDefinitions.RectangleRD>();

        /// <summary>
        /// Rendering data. FreeChartData releases it through DrawData.DisposeAndNull, and Dispose
        /// drops the reference.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_drawData = null;

        /// <summary>
        /// Hit area used in place of the rectangle lists when the band is bound to the Y axis.
        /// IsPositionOver tests it directly, and DetectBorder treats its top and bottom strips as
        /// the resize edges.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.RectangleRD m_rectResizeAreaLegacy = Arction.RenderingDefinitions.RectangleRD.Empty;
        /// <summary>
        /// A drag threshold of 5 pixels, measured as the horizontal plus the vertical distance from
        /// the mouse-down point. RulesApply compares against the same value.
        /// </summary>
        protected const int m_iMouseDragDistanceTolerance = 5;

        /// <summary>
        /// Whenever resizing is allowed, DetectBorder sets this to whether the last point it tested
        /// lay on an edge. SetProperCursor and the drag-start step in RulesApply read it.
        /// </summary>
        [NonSerialized]
        internal bool m_bOverBorder = false;

        /// <summary>
        /// Set back to true by FreeDrawData and by OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal bool m_bDrawData = true;

        /// <summary>
        /// Reset to -1 after deserialization.
        /// </summary>
        [NonSerialized]
        internal float m_bUseLimitsPreviousSeriesRight = -1.0f;

        /// <summary>
        /// Band values captured when a drag or resize starts. Mouse deltas are measured from the
        /// mouse-down point, so they are added to these captured values and not to the current
        /// ones. Adding the full delta to values that have already moved would push the band
        /// further on each mouse event.
        /// </summary>
        [NonSerialized]
        private double m_dStartValueBegin = 0.0d;

        [NonSerialized]
        private double m_dStartValueEnd = 0.0d;

        /// <summary>
        /// Selects the edge a resize moves: left means ValueBegin and right means ValueEnd. They
        /// are set after DetectBorder has corrected for a reversed band and a reversed axis.
        /// </summary>
        [NonSerialized]
        private bool m_bIsOverBorderLeft = false;

        [NonSerialized]
        private bool m_bIsOverBorderRight = false;

        /// <summary>
        /// Values last reported through ResizedByUser. They start as NaN, and NaN compares unequal
        /// to every value, so the first resize passes the change check in InvokeResizedByUserEvent.
        /// </summary>
        [NonSerialized]
        private double m_dResizedValueBegin = double.NaN;

        [NonSerialized]
        private double m_dResizedValueEnd = double.NaN;


        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public Arction.Wpf.ChartingMVVM.Titles.SeriesTitle Title
        {
            // Assigning goes through SetValue, so OnTitleChanged does the work: it disposes the
            // previous title and attaches the new one to this band.
            get { return (Arction.Wpf.ChartingMVVM.Titles.SeriesTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the band is bound to X or Y axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the band is bound to X or Y axis. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(AxisBinding.XAxis)]
        public Arction.Wpf.ChartingMVVM.Axes.AxisBinding Binding
        {
            // Assigning runs OnBindingChanged, which copies the value to m_enumBinding and
            // invalidates. The current begin and end are kept as they are and read on the other
            // axis.
            get { return (Arction.Wpf.ChartingMVVM.Axes.AxisBinding)GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if limit the ValueBegin and ValueEnd inside the MinLimit...MaxLimit range. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if limit the ValueBegin and ValueEnd inside the MinLimit...MaxLimit range. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UseLimits
        {
            // Turning this on clamps the current values at once through OnUseLimitsChanged.
            // Turning it off leaves values that were already clamped as they are.
            get { return (bool)GetValue(UseLimitsProperty); }
            set { SetValue(UseLimitsProperty, value); }
        }

        /// <summary>
        /// Gets or sets minimum value for ValueBegin or ValueEnd. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum value for ValueBegin or ValueEnd. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double MinLimit
        {
            // A new limit re-clamps the current values only while UseLimits is true. Otherwise it
            // is just stored for later use.
            get { return (double)GetValue(MinLimitProperty); }
            set { SetValue(MinLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets maximum value for ValueBegin or ValueEnd. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum value for ValueBegin or ValueEnd. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "10")]
        public double MaxLimit
        {
            // If MaxLimit is set below MinLimit, ValidateValues leaves both values at MaxLimit
            // because its upper-bound checks run last.
            get { return (double)GetValue(MaxLimitProperty); }
            set { SetValue(MaxLimitProperty, value); }
        }

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Arction.Wpf.ChartingMVVM.Fill Fill
        {
            // Assigning null does not leave the band without a fill, because ChangeFillInstance
            // creates a new default fill.
            get { return (Arction.Wpf.ChartingMVVM.Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets border width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "1")]
        public double BorderWidth
        {
            // Values below 1 are raised to 1 by OnBorderWidthCoerced. For example, assigning 0.5
            // reads back as 1.
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets border color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border color. This is a dependency property.")]
        public System.Windows.Media.Color BorderColor
        {
            // Assigning updates both the WPF color and the rendering color through
            // SetBorderColorUIandColor.
            get { return (System.Windows.Media.Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets band begin value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band begin value. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double ValueBegin
        {
            // With UseLimits on, the value read back can differ from the one assigned, because
            // OnValueBeginChanged clamps it and writes the result back. For example, with limits 0
            // to 10, assigning 15 reads back as 10.
            get { return (double)GetValue(ValueBeginProperty); }
            set { SetValue(ValueBeginProperty, value); }
        }

        /// <summary>
        /// Gets or sets band end value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band end value. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), "1")]
        public double ValueEnd
        {
            // Clamped the same way as ValueBegin. Setting the end below the begin gives a reversed
            // band, not an error.
            get { return (double)GetValue(ValueEndProperty); }
            set { SetValue(ValueEndProperty, value); }
        }

        /// <summary>
        /// Allows user to move the band.
        /// </summary>
        [Description("Allows user to move the band.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowMoveByUser
        {
            // Only copied to the backing field, with no redraw. RulesApply sees the new value on
            // the next mouse event.
            get { return (bool)GetValue(AllowMoveByUserProperty); }
            set { SetValue(AllowMoveByUserProperty, value); }
        }

        /// <summary>
        /// Allows user to resize the band.
        /// </summary>
        [Description("Allows user to resize the band.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowResizeByUser
        {
            // When false, DetectBorder returns without marking any edge and RulesApply does not
            // enter the Resize state, though the band can still be moved.
            get { return (bool)GetValue(AllowResizeByUserProperty); }
            set { SetValue(AllowResizeByUserProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the band is behind line series or on front of it. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the band is behind line series or on front of it. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }

        /// <summary>
        /// Gets or sets band resize border width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets band resize border width. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(6)]
        public int ResizeBorderWidth
        {
            // DetectBorder uses this as the grab width in pixels. A change invalidates the node
            // with flag value 0.
            get { return (int)GetValue(ResizeBorderWidthProperty); }
            set { SetValue(ResizeBorderWidthProperty, value); }
        }


        /// <summary>
        /// Creates a band with no axes or owning view. Construct still builds the default fill,
        /// title and border color.
        /// </summary>
        public Band()
            : base()
        {
            Construct();
        }

        /// <summary>
        /// Stores the axes and the owning view before Construct builds the default fill, title and
        /// border color.
        /// </summary>
        public Band(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY owner, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY)
            : base((IChartNode)owner)
        {
            m_axisX = axisX;
            m_axisY = axisY;
            SetViewXY(owner);
            Construct();
        }

        /// <summary>
        /// Runs base.Construct first. Then it creates the fill and the title and pushes each into
        /// its dependency property, so the backing fields and the property values start out
        /// identical.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            //Create fill
            InitFill();

            //Create title
            InitTitle();

            //Apply border color
            SetBorderColorUIandColor(ExtensionsClass.ToMediaColor(m_colorBorder));

            // m_colorBorderUI already holds this color, so OnBorderColorChanged, if it runs at
            // all, returns without invalidating.
            SetCurrentValue(BorderColorProperty, m_colorBorderUI);
        }


        /// <summary>
        /// Replaces any existing fill with a new one owned by this band. It is called from
        /// Construct, from SetChartNode when no fill exists, and from ChangeFillInstance when null
        /// is assigned.
        /// </summary>
        private void InitFill()
        {
            if (m_fill != null) m_fill.Dispose();
            m_fill = new Arction.Wpf.ChartingMVVM.Fill(this);

            // The defaults are silver and gray, each at alpha 150. CalcColor receives the fill's
            // rendering and UI color fields by reference, and the UI fields are then copied into
            // the fill's own dependency properties.
            ChartTools.CalcColor(ref m_fill.m_colorAsUsed, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.Silver), ref m_fill.m_colorUI);
            ChartTools.CalcColor(ref m_fill.m_colorGradientAsUsed, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.Gray), ref m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            // m_fill already refers to this fill, so the identity check in OnFillChanged returns
            // early. Without that check the callback would dispose the fill just created.
            this.SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// Replaces any existing title with a new one carrying the default text, right and top
        /// alignment, black color, no shadow, and dragging turned off.
        /// </summary>
        private void InitTitle()
        {
            if (m_title != null) m_title.Dispose();
            m_title = new Arction.Wpf.ChartingMVVM.Titles.SeriesTitle(this, eRenderTargetEnumInt.NONE);
            m_title.m_shadow.m_style = Titles.TextShadowStyle.Off;

            m_title.m_strTitleText = "Band Series";

            m_title.m_enumHorizAlign = Arction.Wpf.ChartingMVVM.Titles.AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = Arction.Wpf.ChartingMVVM.Titles.AlignmentVertical.Top;
            ChartTools.CalcColor(ref m_title.m_colorAsUsed, Arction.RenderingDefinitions.ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_bAllowDragging = false;

            // Each field set above is copied into the matching dependency property of the title,
            // so the title's properties read the same values as its fields.
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(TitleBase.ColorProperty, ExtensionsClass.ToMediaColor(m_title.m_colorAsUsed));
            m_title.SetCurrentValue(DraggableObject.AllowDraggingProperty, m_title.m_bAllowDragging);
            // As with the fill, OnTitleChanged finds m_title equal to the new value and returns,
            // so this title is not disposed.
            this.SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// A legend entry needs a title. With one, the title text is returned and the
        /// show-in-legend flag decides; without one, no entry and null text.
        /// </summary>
        internal override bool GetAddLegendEntry(out string titleText)
        {
            if (m_title != null)
            {
                titleText = m_title.m_strTitleText;
                return m_bShowInLegendBox;
            }

            titleText = null;
            return false;
        }

        /// <summary>
        /// Takes the legend box color from the title's rendering color. Without a title it returns
        /// a default-constructed ColorRD.
        /// </summary>
        internal override Arction.RenderingDefinitions.ColorRD GetLegendBoxColor()
        {
            if (m_title != null)
            {
                return m_title.m_colorAsUsed;
            }
            return new Arction.RenderingDefinitions.ColorRD();
        }

        /// <summary>
        /// Returns the title itself, which can be null after a null Title has been assigned and
        /// before SetChartNode builds a new one.
        /// </summary>
        internal override Arction.Wpf.ChartingMVVM.Titles.SeriesTitle GetLegendBoxTitle()
        {
            return m_title;
        }


        /// <summary>
        /// The owned fill, legend fill and title are disposed only when disposing is true. The
        /// references are cleared in both cases before the base marks the object disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed resources
                if (m_fill != null) m_fill.Dispose();
                if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();
                if (m_title != null) m_title.Dispose();
            }
            m_fill = null;
            m_fillLegendIcon = null;
            m_dataSet = null;

            m_drawData = null;

            m_title = null;

            // Mark this object as disposed
            base.Dispose(disposing);
        }


        /// <summary>
        /// Disposes the current title before taking the new one, so a title that has been replaced
        /// must not be reused. A null value leaves the band without a title until SetChartNode
        /// calls InitTitle.
        /// </summary>
        private void ChangeTitleInstance(Arction.Wpf.ChartingMVVM.Titles.SeriesTitle value)
        {
            if (m_title != null) m_title.Dispose();
            m_title = value;
            if (m_title != null)
            {
                m_title.SetChartNode(this);
            }
        }

        /// <summary>
        /// The same-instance check avoids disposing a fill that is being reassigned. For null,
        /// InitFill builds a default whose SetCurrentValue call meets the early return in
        /// OnFillChanged, because m_fill already holds it.
        /// </summary>
        private void ChangeFillInstance(Fill fill)
        {
            if (m_fill == fill) return;
            if (m_fill != null) m_fill.Dispose();
            m_fill = fill;
            if (m_fill != null)
            {
                m_fill.SetChartNode(this);
            }
            else
                InitFill();
        }

        /// <summary>
        /// The single place that sets both forms of the border color, so m_colorBorder never lags
        /// behind m_colorBorderUI.
        /// </summary>
        private void SetBorderColorUIandColor(System.Windows.Media.Color value)
        {
            m_colorBorderUI = value;
            m_colorBorder = ExtensionsClass.ToColorRD(m_colorBorderUI);
        }

        /// <summary>
        /// Clamps each value on its own and never swaps them, so a reversed band stays reversed.
        /// With limits 0 to 10, begin -2 and end 12 become 0 and 10, while begin 15 and end 20 both
        /// become 10, a band of zero width.
        /// </summary>
        private void ValidateValues()
        {
            if (m_dValueBegin < m_dMinLimit)
                m_dValueBegin = m_dMinLimit;
            if (m_dValueEnd < m_dMinLimit)
                m_dValueEnd = m_dMinLimit;
            if (m_dValueEnd > m_dMaxLimit)
                m_dValueEnd = m_dMaxLimit;
            if (m_dValueBegin > m_dMaxLimit)
                m_dValueBegin = m_dMaxLimit;

            // Writing back re-enters OnValueBeginChanged and OnValueEndChanged. Those callbacks
            // find their field equal to the value and return, so no second clamp or event follows.
            this.SetCurrentValue(ValueBeginProperty, m_dValueBegin);
            this.SetCurrentValue(ValueEndProperty, m_dValueEnd);
        }

        /// <summary>
        /// Formatters do not run field initializers, so each NonSerialized field is rebuilt here.
        /// Rendering colors are derived again from the serialized WPF colors.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_rectsDrawOver = new List<Arction.RenderingDefinitions.RectangleRD>();
            m_rectsDrawHere = new List<Arction.RenderingDefinitions.RectangleRD>();
            m_rectResizeAreaLegacy = Arction.RenderingDefinitions.RectangleRD.Empty;
            m_dResizedValueBegin = double.NaN;
            m_dResizedValueEnd = double.NaN;
            m_bDrawData = true;
            m_bUseLimitsPreviousSeriesRight = -1.0f;

            SetBorderColorUIandColor(m_colorBorderUI);
            // Assumes the title and the fill were serialized non-null, since both are dereferenced
            // without a check.
            m_title.m_colorAsUsed = ExtensionsClass.ToColorRD(m_title.m_colorUI);
            m_fill.m_colorAsUsed = ExtensionsClass.ToColorRD(m_fill.m_colorUI);
            m_fill.m_colorGradientAsUsed = ExtensionsClass.ToColorRD(m_fill.m_colorGradientUI);
        }

        /// <summary>
        /// Reattaches the band to a new parent, then makes sure a title and a fill exist: missing
        /// ones are created, and existing ones are reattached to this band. The result is true if
        /// any of the three attach calls returned true.
        /// </summary>
        internal override bool SetChartNode(IChartNodeInt parent)
        {
            bool ret = base.SetChartNode(parent);
            if (m_title == null)
            {
                InitTitle();
            }
            else
            {
                ret |= m_title.SetChartNode(this);
            }
            if (m_fill == null)
            {
                InitFill();
            }
            else
            {
                ret |= m_fill.SetChartNode(this);
            }
            return ret;

        }


        /// <summary>
        /// Removes all series. Do not call this in handler of RequiredDataEveryXY or RequiredDataXY event.
        /// </summary>
        public override void Clear()
        {
        }

        /// <summary>
        /// Sets band begin and end value.
        /// </summary>
        /// <param name="begin">The begin value of the band.</param>
        /// <param name="end">The end value of the band.</param>
        public void SetValues(double begin, double end)
        {
            // The old values are kept so InvalidateOnBandValuesChange can tell whether anything
            // changed after clamping.
            double oldBegin = m_dValueBegin;
            double oldEnd = m_dValueEnd;
            m_dValueBegin = begin;
            m_dValueEnd = end;
            // With limits on, the pair is clamped before it is stored in the properties. Begin
            // greater than end is accepted and not reordered.
            if (m_bUseLimits)
            {
                ValidateValues();
            }
            else
            {
                // Each write re-enters the property callback, which finds the field already equal
                // and returns. This way ValuesChanged fires only once, from the call below.
                this.SetCurrentValue(ValueBeginProperty, m_dValueBegin);
                this.SetCurrentValue(ValueEndProperty, m_dValueEnd);
            }

            InvalidateOnBandValuesChange(oldBegin, oldEnd);
        }

        /// <summary>
        /// Uses exact comparison, so only a real difference in either value after clamping leads to
        /// an event and an invalidation. For example, a clamped drag that stays pinned at a limit
        /// produces neither.
        /// </summary>
        private void InvalidateOnBandValuesChange(double oldBegin, double oldEnd)
        {
            if (oldBegin != m_dValueBegin || oldEnd != m_dValueEnd)
            {

                // The base flag value is 32. When a handler sets CancelRendering, 32768 is added
                // to it.
                uint flags = 32u;
                bool bCancelRendering = false;
                // Handlers run synchronously before the invalidation and see the values after
                // clamping. Only CancelRendering is read back from the arguments.
                if (ValuesChanged != null)
                {
                    ValuesChangedEventArgs args = new ValuesChangedEventArgs();
                    args.CancelRendering = bCancelRendering;
                    args.NewBeginValue = m_dValueBegin;
                    args.NewEndValue = m_dValueEnd;
                    args.Band = this;
                    ValuesChanged(this, args);
                    bCancelRendering = args.CancelRendering;
                }
                if (bCancelRendering)
                {
                    flags |= 32768u;
                }

                ChartNodeInvalidate(this, this, flags, "");
            }
        }

        /// <summary>
        /// Besides the base data, frees the title's draw data and the fill's cached data, and marks
        /// m_bDrawData true.
        /// </summary>
        internal override void FreeDrawData(bool clearPointCoordData = false)
        {
            base.FreeDrawData(clearPointCoordData);
            if (m_title != null) m_title.FreeDrawData();
            if (m_fill != null) m_fill.FreeCachedData();
            m_bDrawData = true;
        }

        /// <summary>
        /// Releases the rendering data and the legend icon fill. The title and the main fill are
        /// kept.
        /// </summary>
        internal override void FreeChartData()
        {
            base.FreeChartData();

            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_drawData);
            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
                m_fillLegendIcon = null;
            }
        }

        /// <summary>
        /// Sets proper cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            // Leaves the cursor alone when interaction is off or when neither move nor resize is
            // allowed. Cursor pairs are SizeWE and VSplit for X binding, and SizeNS and HSplit for
            // Y binding.
            if (!m_bUserInteraction || (!m_bAllowResizeByUser && !m_bAllowMoveByUser))
            {
                return;
            }

            // Checks run in order Drag, Resize, Selecting or Selected, then IdleOver. Any other
            // state, such as Idle or Release, leaves the cursor unchanged.
            if (m_bAllowMoveByUser && m_enumUserInteractionState == InteractionState.Drag)
            {
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    SetChartCursor(MouseCursors.SizeWE);
                }
                else
                {
                    SetChartCursor(MouseCursors.SizeNS);
                }
                return;
            }

            if (m_bAllowResizeByUser && m_enumUserInteractionState == InteractionState.Resize)
            {
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    SetChartCursor(MouseCursors.VSplit);
                }
                else
                {
                    SetChartCursor(MouseCursors.HSplit);
                }
                return;
            }

            // While a press is in progress, m_bOverBorder from the last DetectBorder call chooses
            // between the resize and the move cursor. When moving is not allowed either, the
            // default cursor is shown.
            if (m_enumUserInteractionState == InteractionState.Selecting || m_enumUserInteractionState == InteractionState.Selected)
            {
                if (m_bAllowResizeByUser && m_bOverBorder)
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else
                {
                    if (m_bAllowMoveByUser)
                    {
                        if (m_enumBinding == AxisBinding.XAxis)
                        {
                            SetChartCursor(MouseCursors.SizeWE);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.SizeNS);
                        }
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
                return;
            }
            
            // When hovering, the edge is tested at the current mouse position. That call also
            // refreshes m_bOverBorder as a side effect.
            if (m_enumUserInteractionState == InteractionState.IdleOver)
            {
                bool bLeftBorder = false;
                bool bRightBorder = false;
                if (m_viewXY != null)
                {
                    DetectBorder(m_iMouseX, m_iMouseY, ref bLeftBorder, ref bRightBorder);
                }
                else
                {
                    // Without a view, the point -10, -10 is tested instead of the mouse position.
                    DetectBorder(-10, -10, ref bLeftBorder, ref bRightBorder);
                }

                if (m_bAllowResizeByUser && (bLeftBorder || bRightBorder))
                {
                    if (m_enumBinding == AxisBinding.XAxis)
                    {
                        SetChartCursor(MouseCursors.VSplit);
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else
                {
                    if (m_bAllowMoveByUser)
                    {
                        if (m_enumBinding == AxisBinding.XAxis)
                        {
                            SetChartCursor(MouseCursors.SizeWE);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.SizeNS);
                        }
                    }
                    else
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
            }

        }

        /// <summary>
        /// Gets if the mouse is over this chart node.
        /// </summary>
        /// <param name="x">The X coordinate of the mouse location.</param>
        /// <param name="y">The Y coordinate of the mouse location.</param>
        /// <param name="useDIP">if to use Device Independent Pixel for calculations.</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // An invisible band is never hit.
            if (m_bVisible == false) return false;

            // Converts device-independent coordinates to window-relative pixel coordinates before
            // any hit test.
            if(useDIP) UserInteractiveObject.MakeCoordinatesRelativeToWindow(ref x, ref y);

            // The resize zones count as part of the band, so an edge can be grabbed even where it
            // is not inside the drawn rectangles.
            if (IsOverBorder(x, y) != OverBorderStatus.None)
            {
                return true;
            }

            // For X binding, a hit is any point inside any rectangle of either list, with edges
            // included.
            if (m_enumBinding == AxisBinding.XAxis)
            {
                foreach (Arction.RenderingDefinitions.RectangleRD rect in m_rectsDrawOver)
                {
                    if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
                        return true;
                }
                foreach (Arction.RenderingDefinitions.RectangleRD rect in m_rectsDrawHere)
                {
                    if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
                        return true;
                }
                return false;
            }
            else
            {
                // For Y binding, only the legacy rectangle is tested, with edges included.
                if (m_rectResizeAreaLegacy.X <= x && x <= m_rectResizeAreaLegacy.Right
                    && m_rectResizeAreaLegacy.Top <= y && y <= m_rectResizeAreaLegacy.Bottom)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// User interactive device over border status.
        /// </summary>
        [Description("User interactive device over border status.")]
        public enum OverBorderStatus
        {
            /// <summary>
            /// None.
            /// </summary>
            [Description("None.")]
            None = 0,

            /// <summary>
            /// Right.
            /// </summary>
            [Description("Right.")]
            Right = 1,

            /// <summary>
            /// Top.
            /// </summary>
            [Description("Top.")]
            Top = 2,

            /// <summary>
            /// Left.
            /// </summary>
            [Description("Left.")]
            Left = 3,

            /// <summary>
            /// Bottom.
            /// </summary>
            [Description("Bottom.")]
            Bottom = 4,
        }

        /// <summary>
        /// Gets over border status.
        /// </summary>
        /// <param name="x">The x coordinate of the mouse location.</param>
        /// <param name="y">The y coordinate of the mouse location.</param>
        public virtual OverBorderStatus IsOverBorder(int x, int y)
        {
            // Reports only Left, Right or None. Top and Bottom are never returned, because for Y
            // binding DetectBorder maps the top and bottom strips to the right and left flags.
            if (m_bVisible == false)
                return OverBorderStatus.None;

            bool bOverLeft = false, bOverRight = false;
            DetectBorder(x, y, ref bOverLeft, ref bOverRight);

            // DetectBorder leaves at most one flag set, so the order of these two checks does not
            // change the result.
            if (bOverLeft) return OverBorderStatus.Left;
            if (bOverRight) return OverBorderStatus.Right;

            return OverBorderStatus.None;
        }


        internal override bool RulesApply(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType deviceType, ChartValueRoundingRule state, bool bDragging, bool bChangedSeriesUnderMouse, bool bSeriesUnderMouse)
        {
            // With the band hidden or interaction off, all interaction state is reset and the
            // event is not claimed.
            if (!m_bVisible || !m_bUserInteraction)
            {
                m_enumUserInteractionState = InteractionState.Idle;
                m_bCheckResize = false;
                m_bOverBorder = false;
                m_bIsOverBorderLeft = false;
                m_bIsOverBorderRight = false;
                return false;

            }

            // The base updates the shared interaction state and mouse coordinates. If it claimed
            // the event but left the band Idle, there is nothing for the band to do.
            bool ret = base.RulesApply(args, deviceType, state, bDragging, bChangedSeriesUnderMouse, bSeriesUnderMouse);
            if (ret && m_enumUserInteractionState == InteractionState.Idle)
                return false;

            bool bOverLeft = false, bOverRight = false;

            //If don't have exceeded the drag distance tolerance threshold, but might be dragging.
            if (m_bAllowMoveByUser
                && m_enumUserInteractionState == InteractionState.Selecting 
                && deviceType == UserInteractiveDeviceEventType.Moved
                && (5 < Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)))
            {
                // Mouse down at (100, 50) and now at (103, 53) gives 3 + 3 = 6, which is more than
                // 5, so a band in Selecting moves to Drag on a move event.
                m_enumUserInteractionState = InteractionState.Drag;
                SetItemDragStartPosition();
            }

            // Resizing needs the mouse-down point, not the current one, to lie on an edge, plus
            // the same 5-pixel movement. When moving is allowed and this is a move event, the
            // block above has already left Selecting, and the switch to Resize then happens in the
            // drag-start block below through m_bOverBorder.
            if (m_bAllowResizeByUser &&
                 IsOverBorder(m_iMouseDownX, m_iMouseDownY) != OverBorderStatus.None &&
                (m_enumUserInteractionState == InteractionState.Selecting &&
                (5 < Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY))))
            {

                SetItemDragStartPosition();
                m_enumUserInteractionState = InteractionState.Resize;

            }

            // While resizing, the edge is detected again at the mouse-down point on each call, so
            // the grabbed edge stays tied to where the press began.
            if (m_enumUserInteractionState == InteractionState.Resize)
            {
                //Recalc left and right side detection
                DetectBorder(m_iMouseDownX, m_iMouseDownY, ref bOverLeft, ref bOverRight);
                m_bOverBorder = bOverLeft || bOverRight;

                if (m_bOverBorder)
                {
                    m_bIsOverBorderLeft = bOverLeft;
                    m_bIsOverBorderRight = bOverRight;
                }
            }

            // In the other states, such as IdleOver, Selected or Release, the edge is detected at
            // the current mouse position. This also refreshes m_bOverBorder.
            if (m_enumUserInteractionState != InteractionState.Idle
                && m_enumUserInteractionState != InteractionState.Selecting
                && m_enumUserInteractionState != InteractionState.Drag
                && m_enumUserInteractionState != InteractionState.Resize)
            {
                DetectBorder(m_iMouseX, m_iMouseY, ref bOverLeft, ref bOverRight);
            }

            // On the first call in Drag or Resize, the state differs from the previous one. The
            // current values are captured as the reference for all later deltas, and the state is
            // settled: Resize when the last edge test found an edge and resizing is allowed,
            // otherwise Drag when moving is allowed.
            if (m_enumUserInteractionState == InteractionState.Resize
                || m_enumUserInteractionState == InteractionState.Drag)
            {
                //Dragging/Resizing just started, store values at drag start
                if (m_enumUserInteractionStatePrevious != m_enumUserInteractionState)
                {
                    ret = true;

                    m_dStartValueBegin = m_dValueBegin;
                    m_dStartValueEnd = m_dValueEnd;

                    if (m_bOverBorder && m_bAllowResizeByUser)
                    {
                        // The local edge flags hold a result only if DetectBorder ran earlier in
                        // this call, which happens only when the state was already Resize.
                        m_bIsOverBorderLeft = bOverLeft;
                        m_bIsOverBorderRight = bOverRight;
                        m_enumUserInteractionState = InteractionState.Resize;
                    }

                    else if (m_bAllowMoveByUser)
                        m_enumUserInteractionState = InteractionState.Drag;

                }
            }

            // On release the event is claimed, the cursor is reset unless a chart-level drag is in
            // progress, and the edge selection is cleared.
            if (m_enumUserInteractionState == InteractionState.Release)
            {
                ret = true;
                if (!bDragging) SetChartCursor(MouseCursors.Default);
                m_bIsOverBorderLeft = false;
                m_bIsOverBorderRight = false;
            }

            if (m_enumUserInteractionState == InteractionState.Drag)
            {
                ret = true;

                // Both start at the current values; if the axis is missing or a time-axis
                // conversion fails, SetValues leaves the band where it is.
                double newBeginVal = m_dValueBegin;
                double newEndVal = m_dValueEnd;
                // For an X-bound drag, linear axes turn the pixel movement into a value delta and
                // add it to the start values. Time axes instead shift the start values' pixel
                // positions and convert them back.
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    if (m_axisX != null)
                    {
                        if (m_axisX.m_scaleType == ScaleType.Linear)
                        {
                            double deltaX = 0.0d;
                            // With scale breaks, the delta is the difference between the values
                            // under the current and the mouse-down pixels, so it follows the
                            // broken scale. Without breaks, GetAxisValueByDistance converts the
                            // horizontal pixel distance.
                            if (m_axisX.m_scaleBreakSegments != null && 0 < m_axisX.m_scaleBreakSegments.Count)
                            {
                                double valueAtMouse = m_axisX.CoordToValueWithBreaks(m_iMouseX);
                                double valueAtMouseDown = m_axisX.CoordToValueWithBreaks(m_iMouseDownX);
                                deltaX = valueAtMouse - valueAtMouseDown;
                            }
                            else
                            {
                                deltaX = m_chart.m_viewXY.GetAxisValueByDistance(m_axisX, m_iMouseX - m_iMouseDownX, 0, -1, -1d);
                            }
                            // The width comes from the current values, which keep the start width
                            // during a drag because both ends move together. It is negative for a
                            // reversed band.
                            double tmpWidth = m_dValueEnd - m_dValueBegin;
                            if (m_bUseLimits)
                            {
                                // Normal band, limits 0 to 10, start 2 to 5, width 3. A delta of
                                // -4 would put the begin at -2, so the band pins to 0 to 3. A
                                // delta of +7 would put the end at 12, so it pins to 7 to 10.
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (m_dStartValueBegin + deltaX < m_dMinLimit)
                                        newBeginVal = m_dMinLimit;
                                    else if (m_dStartValueEnd + deltaX > m_dMaxLimit)
                                        newBeginVal = m_dMaxLimit - tmpWidth;
                                    else
                                        newBeginVal = m_dStartValueBegin + deltaX;

                                    newEndVal = newBeginVal + tmpWidth;
                                }
                                else
                                {
                                    // Reversed band, start 8 to 5, width -3: the begin is tested
                                    // against MaxLimit and the end against MinLimit. A delta of +4
                                    // would put the begin at 12, so the begin pins to 10 and the
                                    // end becomes 7.
                                    if (m_dStartValueBegin + deltaX > m_dMaxLimit)
                                        newBeginVal = m_dMaxLimit;
                                    else if (m_dStartValueEnd + deltaX < m_dMinLimit)
                                        newBeginVal = m_dMinLimit - tmpWidth;
                                    else
                                        newBeginVal = m_dStartValueBegin + deltaX;

                                    newEndVal = newBeginVal + tmpWidth;
                                }
                            }
                            else
                            {
                                newBeginVal = m_dStartValueBegin + deltaX;
                                newEndVal = m_dStartValueEnd + deltaX;
                            }
                        }
                        else // m_axisX.m_scaleType == ScaleType.Time
                        {
                            // Works in pixels: the start values are converted to coordinates,
                            // shifted by the horizontal mouse movement and converted back. The
                            // coordinates are truncated to int before the shift.
                            int deltaX = m_iMouseX - m_iMouseDownX;
                            float startCoordinatesBegin = m_axisX.ValueToCoord(m_dStartValueBegin, false);
                            float startCoordinatesEnd = m_axisX.ValueToCoord(m_dStartValueEnd, false);

                            double resValueBegin = 0.0d, resValueEnd = 0.0d;
                            // Both conversions must succeed. Otherwise the new values keep the
                            // current values, and SetValues changes nothing.
                            if (m_axisX.CoordToValue((int)startCoordinatesBegin + deltaX, out resValueBegin, false, false)
                                && m_axisX.CoordToValue((int)startCoordinatesEnd + deltaX, out resValueEnd, false, false))
                            {
                                if (m_bUseLimits)
                                {
                                    // Pixel width of the band at drag start. When one edge is
                                    // pinned to a limit, the other edge is placed this many pixels
                                    // away, so the band keeps its on-screen width rather than its
                                    // value width.
                                    float distanceInCoordinates = startCoordinatesEnd - startCoordinatesBegin;
                                    if (m_dValueBegin < m_dValueEnd)
                                    {
                                        // If the begin would cross MinLimit, it pins there and the
                                        // end is the value found one pixel width past the MinLimit
                                        // coordinate. If that conversion fails, the end keeps its
                                        // current value.
                                        if (resValueBegin < m_dMinLimit)
                                        {
                                            newBeginVal = m_dMinLimit;
                                            //Calc pair
                                            float newLimitMinCoord = m_axisX.ValueToCoord(m_dMinLimit, false) + distanceInCoordinates;
                                            double calculatedLimtMax = 0.0d;
                                            if (m_axisX.CoordToValue((int)newLimitMinCoord, out calculatedLimtMax, false, false))
                                            {
                                                newEndVal = calculatedLimtMax;
                                            }
                                        }
                                        else if (resValueEnd > m_dMaxLimit)
                                        {
                                            newEndVal = m_dMaxLimit;
                                            //Calc pair
                                            float newLimitMinCoord = m_axisX.ValueToCoord(m_dMaxLimit, false) - distanceInCoordinates;
                                            double calculatedLimtMin = 0.0d;
                                            if (m_axisX.CoordToValue((int)newLimitMinCoord, out calculatedLimtMin, false, false))
                                            {
                                                newBeginVal = calculatedLimtMin;
                                            }

                                        }
                                        else
                                        {
                                            newBeginVal = resValueBegin;
                                            newEndVal = resValueEnd;
                                        }
                                    }
                                    else
                                    {
                                        // For a reversed band the roles flip: the begin is checked
                                        // against MaxLimit and the end against MinLimit, with the
                                        // paired edge again one pixel width away.
                                        if (resValueBegin > m_dMaxLimit)
                                        {
                                            newBeginVal = m_dMaxLimit;
                                            //Calc pair
                                            float newLimitMinCoord = m_axisX.ValueToCoord(m_dMaxLimit, false) + distanceInCoordinates;
                                            double calculatedLimtMax = 0.0d;
                                            if (m_axisX.CoordToValue((int)newLimitMinCoord, out calculatedLimtMax, false, false))
                                            {
                                                newEndVal = calculatedLimtMax;
                                            }
                                        }
                                        else if (resValueEnd < m_dMinLimit)
                                        {
                                            newEndVal = m_dMinLimit;
                                            //Calc pair
                                            float newLimitMinCoord = m_axisX.ValueToCoord(m_dMinLimit, false) - distanceInCoordinates;
                                            double calculatedLimtMin = 0.0d;
                                            if (m_axisX.CoordToValue((int)newLimitMinCoord, out calculatedLimtMin, false, false))
                                            {
                                                newBeginVal = calculatedLimtMin;
                                            }
                                        }
                                        else
                                        {
                                            newBeginVal = resValueBegin;
                                            newEndVal = resValueEnd;
                                        }
                                    }
                                }
                                else
                                {
                                    newBeginVal = resValueBegin;
                                    newEndVal = resValueEnd;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // For a Y-bound linear drag, the value delta from the vertical pixel
                            // distance is subtracted from the start values, where the X branch
                            // adds it. There is no scale-break case on this path.
                            double deltaY = m_chart.m_viewXY.GetAxisValueByDistance(m_axisY, 0, m_iMouseY - m_iMouseDownY, -1, -1d);
                            double delta = m_dValueEnd - m_dValueBegin;
                            if (m_bUseLimits)
                            {
                                // Same pinning as the X branch with the sign of the delta flipped.
                                // The begin is tested as start begin minus delta, and the width is
                                // kept.
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (m_dStartValueBegin - deltaY < m_dMinLimit)
                                        newBeginVal = m_dMinLimit;
                                    else if (m_dStartValueEnd - deltaY > m_dMaxLimit)
                                        newBeginVal = m_dMaxLimit - delta;
                                    else
                                        newBeginVal = m_dStartValueBegin - deltaY;

                                    newEndVal = newBeginVal + delta;
                                }
                                else
                                {
                                    if (m_dStartValueBegin - deltaY > m_dMaxLimit)
                                        newBeginVal = m_dMaxLimit;
                                    else if (m_dStartValueEnd - deltaY < m_dMinLimit)
                                        newBeginVal = m_dMinLimit - delta;
                                    else
                                        newBeginVal = m_dStartValueBegin - deltaY;

                                    newEndVal = newBeginVal + delta;
                                }
                            }
                            else
                            {
                                newBeginVal = m_dStartValueBegin - deltaY;
                                newEndVal = m_dStartValueEnd - deltaY;
                            }
                        }
                        else
                        {
                            // On other Y scales, GetPosition maps the start values to pixel Y
                            // inside the axis's graph segment, given by top and height. The
                            // vertical mouse movement is added in pixels, and CoordToValue maps
                            // back within the same segment.
                            float top, height;
                            m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                            float coordAtStartDragBegin = m_chart.m_viewXY.GetPosition(0d, m_dStartValueBegin, top, height, m_axisX, m_axisY).Y;
                            float coordAtStartDragEnd = m_chart.m_viewXY.GetPosition(0d, m_dStartValueEnd, top, height, m_axisX, m_axisY).Y;
                            int deltaY = m_iMouseY - m_iMouseDownY;
                            if (m_bUseLimits)
                            {
                                float distanceInCoordinates = coordAtStartDragEnd - coordAtStartDragBegin;
                                // rememberMinLimit and rememberMaxLimit are the shifted begin and
                                // end values that the limit checks below compare, with the same
                                // pin-and-pair logic as the X time branch.
                                double rememberMinLimit = m_axisY.CoordToValue(coordAtStartDragBegin + deltaY, top, height);
                                double rememberMaxLimit = m_axisY.CoordToValue(coordAtStartDragEnd + deltaY, top, height);
                                if (m_dValueBegin < m_dValueEnd)
                                {
                                    if (rememberMinLimit < m_dMinLimit)
                                    {
                                        newBeginVal = m_dMinLimit;
                                        //Calc pair
                                        float newLimitMinCoord = m_chart.m_viewXY.GetPosition(0d, m_dMinLimit, top, height, m_axisX, m_axisY).Y + distanceInCoordinates;
                                        newEndVal = m_axisY.CoordToValue(newLimitMinCoord, top, height);
                                    }
                                    else if (rememberMaxLimit > m_dMaxLimit)
                                    {
                                        newEndVal = m_dMaxLimit;
                                        //Calc pair
                                        float newLimitMinCoord = m_chart.m_viewXY.GetPosition(0d, m_dMaxLimit, top, height, m_axisX, m_axisY).Y - distanceInCoordinates;
                                        newBeginVal = m_axisY.CoordToValue(newLimitMinCoord, top, height);
                                    }
                                    else
                                    {
                                        newBeginVal = rememberMinLimit;
                                        newEndVal = rememberMaxLimit;
                                    }
                                }
                                else
                                {
                                    if (rememberMinLimit > m_dMaxLimit)
                                    {
                                        newBeginVal = m_dMaxLimit;
                                        //Calc pair
                                        float newLimitMinCoord = m_chart.m_viewXY.GetPosition(0d, m_dMaxLimit, top, height, m_axisX, m_axisY).Y + distanceInCoordinates;
                                        newEndVal = m_axisY.CoordToValue(newLimitMinCoord, top, height);
                                    }
                                    else if (rememberMaxLimit < m_dMinLimit)
                                    {
                                        newEndVal = m_dMinLimit;
                                        //Calc pair
                                        float newLimitMinCoord = m_chart.m_viewXY.GetPosition(0d, m_dMinLimit, top, height, m_axisX, m_axisY).Y - distanceInCoordinates;
                                        newBeginVal = m_axisY.CoordToValue(newLimitMinCoord, top, height);
                                    }
                                    else
                                    {
                                        newBeginVal = rememberMinLimit;
                                        newEndVal = rememberMaxLimit;
                                    }
                                }

                            }
                            else
                            {
                                // Without limits, both shifted pixel positions are converted
                                // straight back to values.
                                newBeginVal = m_axisY.CoordToValue(coordAtStartDragBegin + deltaY, top, height);
                                newEndVal = m_axisY.CoordToValue(coordAtStartDragEnd + deltaY, top, height);
                            }

                        }
                    }
                }


                // Both ends are applied in one call, so limits are enforced on the pair and
                // ValuesChanged fires once per move.
                SetValues(newBeginVal, newEndVal);
            }
            else if (m_enumUserInteractionState == InteractionState.Resize)
            {
                //Resize shape
                ret = true;

                // A resize moves only the edge chosen by m_bIsOverBorderLeft or
                // m_bIsOverBorderRight, through the ValueBegin or ValueEnd property, so each
                // change passes through its property callback, clamping and ValuesChanged. If
                // neither flag is set, nothing changes.
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    if (m_axisX != null)
                    {
                        if (m_axisX.m_scaleType == ScaleType.Linear)
                        {
                            // With scale breaks, the edge jumps to the value under the mouse. A
                            // NaN result leaves the edge in place.
                            if (m_axisX.m_scaleBreakSegments != null && 0 < m_axisX.m_scaleBreakSegments.Count)
                            {
                                double valueAtMouse = m_axisX.CoordToValueWithBreaks(m_iMouseX);
                                if (!double.IsNaN(valueAtMouse))
                                {
                                    if (m_bIsOverBorderLeft)
                                        ValueBegin = valueAtMouse;
                                    else if (m_bIsOverBorderRight)
                                        ValueEnd = valueAtMouse;
                                }
                            }
                            else
                            {
                                // Without breaks, the pixel distance is passed as mouse-down minus
                                // current, and the converted delta is subtracted from the start
                                // value of the grabbed edge.
                                double deltaX = m_chart.m_viewXY.GetAxisValueByDistance(m_axisX, m_iMouseDownX - m_iMouseX, 0, -1, -1d);
                                if (m_bIsOverBorderLeft)
                                    ValueBegin = m_dStartValueBegin - deltaX;
                                else if (m_bIsOverBorderRight)
                                    ValueEnd = m_dStartValueEnd - deltaX;
                            }
                        }
                        else // m_axisX.m_scaleType == ScaleType.Time
                        {
                            // On a time axis, the edge takes the value under the mouse unless the
                            // conversion yields NaN.
                            double resVal = 0.0d;
                            m_axisX.CoordToValue(m_iMouseX, out resVal, false, false);
                            if (!double.IsNaN(resVal))
                            {
                                if (m_bIsOverBorderLeft)
                                    ValueBegin = resVal;
                                else if (m_bIsOverBorderRight)
                                    ValueEnd = resVal;
                            }
                        }
                    }
                }
                else
                {
                    if (m_axisY != null)
                    {
                        if (m_axisY.m_scaleType == ScaleType.Linear)
                        {
                            // A Y linear resize uses the same vertical delta and sign as the Y
                            // drag, applied to the grabbed edge only.
                            double deltaY = m_chart.m_viewXY.GetAxisValueByDistance(m_axisY, 0, m_iMouseY - m_iMouseDownY, -1, -1d);
                            if (m_bIsOverBorderLeft)
                                ValueBegin = m_dStartValueBegin - deltaY;
                            else if (m_bIsOverBorderRight)
                                ValueEnd = m_dStartValueEnd - deltaY;
                        }
                        else // m_axisY.m_scaleType == ScaleType.Time
                        {
                            // Other Y scales set the grabbed edge straight to the value under the
                            // mouse.
                            double resVal = 0.0d;
                            m_axisY.CoordToValue(m_iMouseY, out resVal, false);
                            if (m_bIsOverBorderLeft)
                                ValueBegin = resVal;
                            else if (m_bIsOverBorderRight)
                                ValueEnd = resVal;
                        }
                    }
                }

            }

            // The cursor shape is refreshed only when no chart-level drag is in progress.
            if (!bDragging)
                SetProperCursor();

            // Any state change during this call marks the chart-state layout cache as needing an
            // update.
            if (m_enumUserInteractionStatePrevious != m_enumUserInteractionState)
            {
                m_bLayoutCache_ChartStateMust = true;
            }

            return ret;
        }

        /// <summary>
        /// Sets at most one of the two flags and clears them only on the early return below, so
        /// callers pass them in as false. When resizing is not allowed, both the flags and
        /// m_bOverBorder are left untouched.
        /// </summary>
        private void DetectBorder(int x, int y, ref bool bOverLeft, ref bool bOverRight)
        {
            // The base hit test runs only when both axes exist. Without them, the edge tests below
            // decide on their own.
            if (m_axisX != null && m_axisY != null)
            {
                if (!base.IsPositionOver(x, y, false))
                {
                    bOverLeft = false;
                    bOverRight = false;
                    return;
                }
            }
            //Isset allow resize by user
            if (m_bAllowResizeByUser)
            {
                //detection pix border width
                float fBorder = (float)m_iResizeBorderWidth;
                bool bInverted = false;

                // X binding: the edges are the leftmost and rightmost of all drawn rectangles. The
                // axis reversal flag is read for the swap at the end.
                if (m_enumBinding == AxisBinding.XAxis)
                {
                    if (m_axisX != null) bInverted = m_axisX.m_bReversed;
                    List<Arction.RenderingDefinitions.RectangleRD> rects = new List<Arction.RenderingDefinitions.RectangleRD>();

                    // The two lists are merged into a new list, so the search below does not
                    // change either one.
                    rects.AddRange(m_rectsDrawOver);
                    rects.AddRange(m_rectsDrawHere);
                    //Find min rectangle and max rectangle
                    if (0 < rects.Count)
                    {
                        Arction.RenderingDefinitions.RectangleRD lineMin = rects[0];
                        Arction.RenderingDefinitions.RectangleRD lineMax = rects[0];
                        // The search keeps the rectangle with the smallest X as the left edge and
                        // the one with the largest Right as the right edge. On a tie, the earlier
                        // rectangle is kept.
                        for (int index = 1; index < rects.Count; ++index)
                        {
                            Arction.RenderingDefinitions.RectangleRD mainLine = rects[index];
                            if (mainLine.X < lineMin.X)
                            {
                                lineMin = mainLine;
                            }
                            if (lineMax.Right < mainLine.Right)
                            {
                                lineMax = mainLine;
                            }
                        }
                        
                        //Calc rect borders   
                        if (0.0f < lineMin.Width && lineMin.X <= x && x <= lineMin.X + fBorder)
                        {
                            // x lies within the grab width inside the leftmost rectangle: with
                            // ResizeBorderWidth 6 and X at 100, that is x from 100 to 106. Left is
                            // tested first, so in a band narrower than twice the grab width the
                            // overlap goes to the left edge. Zero-width rectangles never match.
                            bOverLeft = true;
                        }
                        else if (0.0f < lineMax.Width && lineMax.Right - fBorder <= x && x <= lineMax.Right)
                        {
                            bOverRight = true;
                        }
                    }
                }
                else
                {
                    // Y binding uses the legacy rectangle: its top strip counts as the right edge
                    // and its bottom strip as the left, before the swaps below. Axis reversal is
                    // read only when x lies inside the rectangle.
                    if (m_rectResizeAreaLegacy.Left <= x && x <= m_rectResizeAreaLegacy.Right)
                    {
                        if (m_rectResizeAreaLegacy.Y <= y && y <= m_rectResizeAreaLegacy.Y + fBorder)
                            bOverRight = true;
                        else if (m_rectResizeAreaLegacy.Bottom - fBorder <= y && y <= m_rectResizeAreaLegacy.Bottom)
                            bOverLeft = true;

                        if (m_axisY != null) bInverted = m_axisY.m_bReversed;
                    }
                }

                if (bOverLeft || bOverRight)
                {
                    // Edge names describe screen position, and the swaps below turn them into
                    // which value moves. On an X axis that is not reversed, with begin 8 and end
                    // 2, the left pixel edge shows 2, which is ValueEnd, so left becomes right. A
                    // reversed band on a reversed axis is swapped twice and ends unchanged.
                    m_bOverBorder = true;

                    //Set that left and right point has different value for detection.
                    if (bOverLeft && m_dValueBegin > m_dValueEnd)
                    {
                        bOverLeft = false;
                        bOverRight = true;
                    }
                    else if (bOverRight && m_dValueBegin > m_dValueEnd)
                    {
                        bOverLeft = true;
                        bOverRight = false;
                    }

                    //If axis is inverted change detection value
                    if (bInverted)
                    {
                        bOverLeft = !bOverLeft;
                        bOverRight = !bOverRight;

                    }

                }
                else
                    m_bOverBorder = false;
            }
        }

        /// <summary>
        /// Acts only when the base did not handle the action. A drag raises DraggedByUser on each
        /// call, a new press from IdleOver raises the button-down event, and a resize raises
        /// ResizedByUser.
        /// </summary>
        internal override bool ExecuteActions()
        {
            bool ret = base.ExecuteActions();
            if(!ret)
            {
                if (m_enumUserInteractionState == InteractionState.Drag)
                {
                    ret = InvokeDraggedByUserEvent();
                }
                else if (m_enumUserInteractionState == InteractionState.Selecting)
                {
                    // The button-down event fires only for the press itself: the state came from
                    // IdleOver and the device event is Down.
                    if (m_enumUserInteractionStatePrevious == InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Down)
                    {
                        ret = InvokeButtonDownEvent();
                    }
                }
                else if (m_enumUserInteractionState == InteractionState.Resize)
                {
                    // A press that starts directly in Resize reports button-down. Later calls in
                    // Resize report the resize.
                    if (m_enumUserInteractionStatePrevious == InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Down)
                    {
                        ret = InvokeButtonDownEvent();
                    }
                    else
                    {
                        ret = InvokeResizedByUserEvent();
                    }
                }
            }
            return ret;
        }

        protected virtual bool InvokeDraggedByUserEvent()
        {
            // Raises the event only when the chart allows events. The view's current device
            // arguments are passed along, so m_viewXY must be set at that point.
            return ExtensionsClass.CanRaiseEvents(m_chart, false)
                && m_chart.RaiseEvent(DraggedByUser, new object[] { this, m_viewXY.m_userInteractiveDeviceArgs });
        }

        protected virtual bool InvokeResizedByUserEvent()
        {
            // Reports only when a value differs from the last one reported. If neither changed, it
            // returns true without raising.
            if(m_dResizedValueBegin != m_dValueBegin || m_dResizedValueEnd != m_dValueEnd)
            {
                if (ExtensionsClass.CanRaiseEvents(m_chart, false))
                {
                    // The reported values are recorded before raising, so a repeat call with the
                    // same values during or after the handler does not report again.
                    m_dResizedValueBegin = m_dValueBegin;
                    m_dResizedValueEnd = m_dValueEnd;
                    BandResizedByUserEventArgs args = new BandResizedByUserEventArgs();
                    args.Band = this;
                    args.ValueBegin = m_dValueBegin;
                    args.ValueEnd = m_dValueEnd;
                    args.CancelRendering = false;
                    // The result of RaiseEvent is returned. CancelRendering is passed as false and
                    // is not read back.
                    return m_chart.RaiseEvent(ResizedByUser, new object[] { this, args });
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Gets string representation of this series.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string whatever the title or values are.
            return "";
        }

        /// <summary>
        /// Moved by user event. Handler(object sender, System.EventArgs args).
        /// </summary>
        [Description("Moved by user.")]
        public virtual event EventHandler<EventArgs> DraggedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);

        /// <summary>
        /// Band has been resized by user. Handler(Series sender, BandResizedByUserEventArgs args).
        /// </summary>
        [Description("Band has been resized by user.")]
        public virtual event ResizedByUserEventHandler ResizedByUser;


        /// <summary>
        /// Band begin and/or end value have been changed.
        /// </summary>
        [Description("Band begin and/or end value have been changed.")]
        public event ValuesChangedEventHandler ValuesChanged;



        /// <summary>
        /// The delegate to use for handlers that receive the ValuesChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ValuesChanged event.")]
        public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);


        /// <summary>
        /// Every property callback below casts the sender to Band and returns early when the new
        /// value equals the backing field. That check makes the write-backs from SetCurrentValue
        /// inside this class end without further work.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            Band series = (Band)d;

            Arction.Wpf.ChartingMVVM.Titles.SeriesTitle value = (Arction.Wpf.ChartingMVVM.Titles.SeriesTitle)e.NewValue;

            if (series.m_title == value)
            {
                // Changed to itself
                return;
            }

            // The old title is disposed and the new one attached, then the node is invalidated
            // with flag value 32.
            series.ChangeTitleInstance(value);
            series.InvalidateChartNode(32u, null);
        }

        internal static void OnBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            AxisBinding value = (AxisBinding)e.NewValue;
            if (series.m_enumBinding == value)
            {
                // Changed to itself
                return;
            }
            // Only the field changes. Values, limits and hit-test data are not converted to the
            // other axis.
            series.m_enumBinding = value;

            series.InvalidateChartNode(32u, null);
        }

        internal static void OnUseLimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            bool value = (bool)e.NewValue;
            if (series.m_bUseLimits == value)
            {
                // Changed to itself
                return;
            }
            series.m_bUseLimits = value;


            // Only turning limits on does anything more. The values before clamping are kept so
            // ValuesChanged fires only if clamping moved them.
            if (series.m_bUseLimits == true)
            {
                double keepValueBegin = series.m_dValueBegin;
                double keepValueEnd = series.m_dValueEnd;
                series.ValidateValues();
                series.InvalidateOnBandValuesChange(keepValueBegin, keepValueEnd);
            }

        }

        internal static void OnMinLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            double value = (double)e.NewValue;
            if (series.m_dMinLimit == value)
            {
                // Changed to itself
                return;
            }

            // The values are kept before the limit changes so that a clamp caused by the new limit
            // is detected and reported once.
            double keepValueBegin = series.m_dValueBegin;
            double keepValueEnd = series.m_dValueEnd;
            series.m_dMinLimit = value;
            if (series.m_bUseLimits == true)
            {
                series.ValidateValues();
                series.InvalidateOnBandValuesChange(keepValueBegin, keepValueEnd);
            }
        }

        internal static void OnMaxLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            double value = (double)e.NewValue;
            if (series.m_dMaxLimit == value)
            {
                // Changed to itself
                return;
            }
            double keepValueBegin = series.m_dValueBegin;
            double keepValueEnd = series.m_dValueEnd;
            // Mirrors OnMinLimitChanged. With limits on and begin 2, end 9, setting MaxLimit to 5
            // clamps the end to 5 and raises ValuesChanged.
            series.m_dMaxLimit = value;
            if (series.m_bUseLimits == true)
            {
                series.ValidateValues();
                series.InvalidateOnBandValuesChange(keepValueBegin, keepValueEnd);
            }
        }

        internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            Fill value = (Fill)e.NewValue;
            if (series.m_fill == value)
            {
                // Changed to itself
                return;
            }
            // The fill change invalidates with flag value 96, as do the border width and border
            // color changes.
            series.ChangeFillInstance(value);
            series.InvalidateChartNode(96u, null);
        }

        internal static void OnBorderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            double value = (double)e.NewValue;
            if (series.m_dBorderWidth == value)
            {
                // Changed to itself
                return;
            }
            // The value here has already been coerced to at least 1.
            series.m_dBorderWidth = value;
            series.InvalidateChartNode(96u, null);
        }

        internal static void OnBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (series.m_colorBorderUI == value)
            {
                // Changed to itself
                return;
            }
            // Updates both color forms together before invalidating.
            series.SetBorderColorUIandColor(value);
            series.InvalidateChartNode(96u, null);
        }

        internal static void OnValueBeginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            double value = (double)e.NewValue;
            if (series.m_dValueBegin == value)
            {
                // Changed to itself
                return;
            }
            // With limits 0 to 10, assigning 15 stores 15, ValidateValues clamps it to 10 and
            // writes it back, and ValuesChanged then reports the move from the old begin to 10.
            double oldValue = series.m_dValueBegin;
            series.m_dValueBegin = value;
            if (series.m_bUseLimits == true)
            {
                series.ValidateValues();
            }
            // The current end is passed as the old end, so only a change in begin counts. An end
            // that ValidateValues also clamps is not compared against its earlier value.
            series.InvalidateOnBandValuesChange(oldValue, series.m_dValueEnd);
        }
        internal static void OnValueEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            double value = (double)e.NewValue;
            if (series.m_dValueEnd == value)
            {
                // Changed to itself
                return;
            }
            // Mirrors OnValueBeginChanged with the roles of begin and end exchanged.
            double oldValue = series.m_dValueEnd;
            series.m_dValueEnd = value;
            if (series.m_bUseLimits == true)
            {
                series.ValidateValues();
            }
            series.InvalidateOnBandValuesChange(series.m_dValueBegin, oldValue);
        }

        internal static void OnAllowMoveByUserChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            bool value = (bool)e.NewValue;
            // No same-value check and no invalidation: the flag is just stored for the next mouse
            // event.
            series.m_bAllowMoveByUser = value;
        }

        internal static void OnAllowResizeByUserChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            bool value = (bool)e.NewValue;
            // Like AllowMoveByUser, the flag is stored without invalidating.
            series.m_bAllowResizeByUser = value;
        }

        internal static void OnBehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            bool value = (bool)e.NewValue;
            if (series.m_bIsBehind == value)
            {
                // Changed to itself
                return;
            }
            // Changing the drawing order needs a redraw, so the node is invalidated with flag
            // value 32.
            series.m_bIsBehind = value;

            series.InvalidateChartNode(32u, null);
        }

        internal static void OnResizeBorderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Band series = (Band)d;

            // Property -> backing field copy back
            int value = (int)e.NewValue;
            if (series.m_iResizeBorderWidth == value)
            {
                // Changed to itself
                return;
            }
            // The grab width only affects hit testing, and the invalidation uses flag value 0.
            series.m_iResizeBorderWidth = value;
            series.InvalidateChartNode(0u, null);
        }

        internal static object OnBorderWidthCoerced(DependencyObject d, object baseValue)
        {
            // Coercion runs before the change callback, so m_dBorderWidth never holds a value
            // below 1. For example, 0 becomes 1 and 2.5 stays 2.5.
            double value = (double)baseValue;

            if (value < 1.0d)
                value = 1.0d;

            return value;
        }

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(Arction.Wpf.ChartingMVVM.Titles.SeriesTitle), typeof(Band), new PropertyMetadata(null, OnTitleChanged));
        /// <summary>
        /// Identifies the <see cref="Binding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register("Binding", typeof(Arction.Wpf.ChartingMVVM.Axes.AxisBinding), typeof(Band), new PropertyMetadata(AxisBinding.XAxis, OnBindingChanged));
        /// <summary>
        /// Identifies the <see cref="UseLimits"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseLimitsProperty = DependencyProperty.Register("UseLimits", typeof(bool), typeof(Band), new PropertyMetadata(false, OnUseLimitsChanged));
        /// <summary>
        /// Identifies the <see cref="MinLimit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinLimitProperty = DependencyProperty.Register("MinLimit", typeof(double), typeof(Band), new PropertyMetadata(double.MinValue, OnMinLimitChanged));
        /// <summary>
        /// Identifies the <see cref="MaxLimit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxLimitProperty = DependencyProperty.Register("MaxLimit", typeof(double), typeof(Band), new PropertyMetadata(double.MaxValue, OnMaxLimitChanged));
        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Arction.Wpf.ChartingMVVM.Fill), typeof(Band), new PropertyMetadata(null, OnFillChanged));
        /// <summary>
        /// Identifies the <see cref="BorderWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = ChartNode.Create<double, Band>("BorderWidth", 1.0d, OnBorderWidthChanged, OnBorderWidthCoerced, null);
        /// <summary>
        /// Identifies the <see cref="BorderColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(System.Windows.Media.Color), typeof(Band), new PropertyMetadata(System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.Black.R, System.Windows.Media.Colors.Black.G, System.Windows.Media.Colors.Black.B), OnBorderColorChanged));
        /// <summary>
        /// Identifies the <see cref="ValueBegin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueBeginProperty = DependencyProperty.Register("ValueBegin", typeof(double), typeof(Band), new PropertyMetadata(0.0d, OnValueBeginChanged));
        /// <summary>
        /// Identifies the <see cref="ValueEnd"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueEndProperty = DependencyProperty.Register("ValueEnd", typeof(double), typeof(Band), new PropertyMetadata(1.0d, OnValueEndChanged));
        /// <summary>
        /// Identifies the <see cref="AllowMoveByUser"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowMoveByUserProperty = DependencyProperty.Register("AllowMoveByUser", typeof(bool), typeof(Band), new PropertyMetadata(true, OnAllowMoveByUserChanged));
        /// <summary>
        /// Identifies the <see cref="AllowResizeByUser"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowResizeByUserProperty = DependencyProperty.Register("AllowResizeByUser", typeof(bool), typeof(Band), new PropertyMetadata(true, OnAllowResizeByUserChanged));
        /// <summary>
        /// Identifies the <see cref="Behind"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind", typeof(bool), typeof(Band), new PropertyMetadata(false, OnBehindChanged));
        /// <summary>
        /// Identifies the <see cref="ResizeBorderWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ResizeBorderWidthProperty = DependencyProperty.Register("ResizeBorderWidth", typeof(int), typeof(Band), new PropertyMetadata(6, OnResizeBorderWidthChanged));



        #region Freezable

        /// <summary>
        /// Freezable cloning needs a fresh instance, and the parameterless constructor gives it the
        /// default fill, title and border color through Construct.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Band();
        }


        #endregion Freezable
    }
}
