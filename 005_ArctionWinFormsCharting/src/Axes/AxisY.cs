using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.ComponentModel;
using SharpDX;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Extensions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Y Axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Y-axis class.")]
    public class AxisY : AxisXYBase
    {
        #region Private variables
        #region Ones that should be serialized
        internal double m_dPositionInPercents; // Distance of Y axis from left or right in percents of the width of view (when AxisLayout.YAxesLayout == Normal).
        internal int m_iPositionOffset; // Additional distance of Y axis in pixels
        internal bool m_bAllowAutoYFit = true; // Whether the axis can be auto-fitted
        /// <summary>
        /// CalculateAxisWidth turns this value into axisFactor with ExtensionsClass.xcxes. It
        /// splits both the axis line thickness and the scale nib width into a near share (value ×
        /// factor) and a far share (value × (1 − factor)). The value is also part of the estimation
        /// snapshot, so RestoreEstimationProperties can overwrite it.
        /// </summary>
        internal AlignmentHorizontal m_enumAlignment = AlignmentHorizontal.Left;
        internal MiniScale m_miniScale; // Miniature scale
        [NonSerialized]
        internal PointLineSeriesBase m_paletteSeries; // Series, from which to take the palette when this.UsePalette is true.
        internal bool m_bUsePalette = true; // When this is true, the palette of PaletteSeries is used for Y-axis coloring
        internal AxisYTitle m_title; // Y Axis Title. By default this is rotated to be vertical.
        internal AxisYTitle m_units; // Y Axis Units.
        /// <summary>
        /// Only the index is persisted. SetSegmentIndex resolves it to m_segment when the owner's
        /// layout has that many segments. GetGraphSegmentTopAndHeight reads the index directly and
        /// falls back to the last segment when the index is out of range.
        /// </summary>
        internal int m_iSegmentIndex;// Index of m_listYAxisSegments.
        /// <summary>
        /// Changed only through ExplicitAutoPlacementSide, whose setter skips the notification when
        /// the value does not change.
        /// </summary>
        internal YAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide;
        #endregion Ones that should be serialized

        [NonSerialized]
        internal float m_fMaxLabelDimension = -1f; // Maximum label dimension from previous estimation session. -1 = Not valid.

        // Caching variables for label dimension
        [NonSerialized] private bool m_bEstimationPropertiesTakable = true; // True when the current graphing property values are takable
        /// <summary>
        /// Pixel size that EstimateLabelDimension returns on a cache hit. A hit needs the font
        /// family, height, size and style, the value type and the label angle to equal the cached
        /// values below, and qqgrc must be above zero.
        /// </summary>
        [NonSerialized] private int m_iCachedLabelDimension = -1; // Resulting dimension
        [NonSerialized] private string m_strCachedFontFamily; // From the property cache
        [NonSerialized] private float m_fCachedFontSize = -1f; // From the property cache
        [NonSerialized] private int m_iCachedFontHeight = -1; // From the property cache
        [NonSerialized] private SharedFontStyle m_cachedFontStyle; // From the property cache
        /// <summary>
        /// These start values differ from what a new axis holds: InitializeAxisY sets the value
        /// type to Number, and the cached font family starts null. For such an axis the first
        /// EstimateLabelDimension call therefore computes instead of returning a cached result.
        /// </summary>
        [NonSerialized] private AxisValueType m_cachedValueType = AxisValueType.DateTime; // From the property cache
        [NonSerialized] private double m_dCachedLabelsAngle = double.MaxValue; // From the property cache

        /// <summary>
        /// Set by the constructors that take an owner and replaced by ylogk. While it is null, the
        /// coordinate conversions return false, null or 0, and GetDataMinMax and
        /// GetBarsMinMaxOfThisYAxis report no data.
        /// </summary>
        [NonSerialized] internal Views.ViewXY.ViewXY m_ownerView; // This is not serialized. Set at ViewXY instead.
        /// <summary>
        /// Resolved from m_iSegmentIndex by SetSegmentIndex, and set to null when the index lies
        /// outside the owner's segment list.
        /// </summary>
        [NonSerialized] internal YAxisSegment m_segment; // The segment is not serialized. Instead, the segment's index is serialized.
        /// <summary>
        /// All four DrawData members are released through ExtensionsClass.xcxec and then set to
        /// null in FreeDrawData.
        /// </summary>
        [NonSerialized] internal DrawData m_axisDrawData; // Axis's shape drawer component
        [NonSerialized] internal DrawData m_titleDrawData; // Title's drawer component
        [NonSerialized] internal DrawData m_scaleDrawData; // Scale n' ticks drawer component
        [NonSerialized] internal DrawData m_unitsDrawData; // Units drawer component
        [NonSerialized] internal eexfl m_barGroupInfoFirst;
        [NonSerialized] internal eexfl m_barGroupInfoSecond;
        /// <summary>
        /// When this list is non-null and bars are grouped by location, the Stack branch of
        /// GetBarsMinMaxOfThisYAxis sums the kdlbi values of each entry instead of walking every
        /// bar series.
        /// </summary>
        [NonSerialized] internal List<eexfl> m_listStackedBarGroups; // For each category of each value point, the bar values stacked at the point.
        /// <summary>
        /// Filled by CreateEstimationCache inside StoreEstimationProperties and applied back by
        /// RestoreEstimationProperties.
        /// </summary>
        [NonSerialized] private eexkx m_estimationCache;
        /// <summary>
        /// GetLabelValues treats its cache as valid only when m_lastLabelValues and this string are
        /// both non-null. InvalidateLabelFormatCache nulls the three format strings but keeps the
        /// values, so nulling this field alone is enough to force the next call to recompute.
        /// </summary>
        [NonSerialized] internal string m_strLastAutoFormat; // Last session's automatic format, or null if no label session was done
        [NonSerialized] internal string m_strLastNumberFormat; // Last session's number format, or null if no label session was done
        [NonSerialized] internal string m_strLastTimeFormat; // Last session's time format, or null if no label session was done

        /// <summary>
        /// Both widths are rewritten on each CalculateAxisWidth run and set to 0 when the title or
        /// units object is missing or hidden. They therefore reflect only the last width
        /// calculation.
        /// </summary>
        [NonSerialized] internal float m_fTitleWidth; // YAxis's title width taken into account auto allocation of titles.
        [NonSerialized] internal float m_fUnitsWidth; // YAxis's units width taken into account auto allocation of titles.
        [NonSerialized] internal float m_fAllocatedWidth;
        /// <summary>
        /// True when m_fSegmentTop and m_fSegmentHeight hold a resolved geometry.
        /// GetGraphSegmentTopAndHeight sets it, and leaves it false when a segmented layout had to
        /// fall back to the last segment. FreeDrawData clears it.
        /// </summary>
        [NonSerialized] internal bool m_bSegmentCacheValid; // Calculation validation flag
        [NonSerialized] internal float m_fSegmentHeight; // AxisY's single segment height.
        [NonSerialized] internal float m_fSegmentTop; // AxisY's single segment top.
        [NonSerialized] internal double[] m_lastLabelValues; // Last session's label values
        [NonSerialized] internal PointFloat[] m_cachedPoints;
        #endregion Private variables

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisY()
        {
            // The parameterless form leaves m_ownerView null. ylogk can attach an owner later;
            // until then, conversions that need an owner return false, null or 0.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">View owner.</param>
        public AxisY(Views.ViewXY.ViewXY owner)
            : base(owner)
        {
            this.m_ownerView = owner;

            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">View owner.</param>
        /// <param name="attachToView">Whether to attach to this.ViewXY.YAxes list.</param>
        public AxisY(Views.ViewXY.ViewXY owner, bool attachToView)
            : base(owner)
        {
            this.m_ownerView = owner;

            Construct();

            // The axis is added to the owner's list directly, so owner must be non-null when
            // attachToView is true; otherwise a NullReferenceException is thrown here.
            if (attachToView)
                this.m_ownerView.m_listYAxes.Add(this);
        }
        #endregion Constructor

        #region Dispose
        /// <summary>
        /// Disposes this AxisY instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on the disposing path. The references below are
            // cleared on both paths, so a disposed axis no longer holds its owner view or its
            // children.
            if (disposing)
            {
                FreeDrawData();

                if (null != m_miniScale)
                    m_miniScale.Dispose();
                if (null != m_title)
                    m_title.Dispose();
                if (null != m_units)
                    m_units.Dispose();
            }

            // The palette series and the owner view are only released, not disposed. The axis
            // receives both from outside, through PaletteSeries and the constructor or ylogk.
            this.m_paletteSeries = null;
            this.m_title = null;
            this.m_units = null;

            this.m_ownerView = null;
            this.m_miniScale = null;
            this.m_strCachedFontFamily = null;

            base.Dispose(disposing);
        }
        #endregion Dispose

        #region CreateTitle
        ///<summary>
        /// Creates value m_title.
        ///</summary>
        protected virtual void CreateTitle()
        {
            // Disposing any existing title first lets this method replace a title without leaving
            // the old one undisposed.
            if (null != this.m_title)
                this.m_title.Dispose();

            this.m_title = new AxisYTitle(this, eexea.rdajy);
        }
        #endregion CreateTitle

        #region CreateUnits
        ///<summary>
        /// Creates value m_units.
        ///</summary>
        protected virtual void CreateUnits()
        {
            if (null != this.m_units)
                this.m_units.Dispose();

            // Units use the same AxisYTitle type as the title but start hidden, horizontal (angle
            // 0), without a shadow and with the text "Units".
            this.m_units = new AxisYTitle(this, eexea.rdajz);
            this.m_units.m_bVisible = false;

            // Overridden default properties
            this.m_units.m_dAngle = 0;
            // wxpnd receives both m_colorUI and qqfef by reference. After deserialization,
            // OnDeserialized rebuilds m_colorUI from qqfef alone.
            ChartTools.wxpnd(ref this.m_units.m_colorUI, DefaultColors.AxisUnits, ref this.m_units.qqfef);
            this.m_units.m_shadow.m_style = TextShadowStyle.Off;
            this.m_units.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left; // stay close to the graph
            this.m_units.m_enumVertAlign = YAxisTitleAlignmentVertical.Top; // stay close to the graph
            this.m_units.m_strTitleText = "Units";
        }
        #endregion CreateUnits

        #region CreateScaleNib
        /// <summary>
        /// Creates scale nib.
        /// </summary>
        protected override void CreateScaleNib()
        {
            // The base nib is created first and then resized to a height of 8 and a width of 3.
            // That width is what CalculateAxisWidth splits between the near and far sides of the
            // axis line.
            base.CreateScaleNib();

            m_scaleNib.m_size.m_dHeight = 8;
            m_scaleNib.m_size.m_dWidth = 3;
        }
        #endregion CreateScaleNib

        #region CreateMiniScale
        private void CreateMiniScale()
        {
            if (null != m_miniScale)
                m_miniScale.Dispose();
            // Any previous mini-scale is disposed before it is replaced, and the new one starts
            // hidden.
            m_miniScale = new MiniScale(this);
            m_miniScale.m_bVisible = false;
        }
        #endregion CreateMiniScale

        #region OnDeserialized
        /// <summary>
        /// This gets called when objects graph has been loaded. Handy to create localized objects that cannot be serialized.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // NonSerialized fields come back as 0, null or false after deserialization. Every
            // cache key and the cached dimension are therefore set back to the same "not
            // estimated" sentinels used at construction, so EstimateLabelDimension cannot take
            // those defaults for a valid cache.
            this.m_fMaxLabelDimension = -1f;

            // Caching variables for label dimension
            this.m_bEstimationPropertiesTakable = true;
            this.m_iCachedLabelDimension = -1;
            this.m_fCachedFontSize = -1;
            this.m_iCachedFontHeight = -1;
            this.m_cachedFontStyle = default(SharedFontStyle);
            this.m_cachedValueType = AxisValueType.DateTime;
            this.m_dCachedLabelsAngle = double.MaxValue;

            // Only the units color is rebuilt here. It is derived from qqfef, the value that wxpnd
            // set alongside m_colorUI in CreateUnits.
            if (m_units != null)
                m_units.m_colorUI = ExtensionsClass.xcxbi(m_units.qqfef);
        }
        #endregion OnDeserialized

        #region ylogk
        /// <summary>
        /// Re-parents the axis. The base is updated first, and then the title, units and mini-scale
        /// are attached to this axis. The result is true when any step reports a change. |= on bool
        /// always evaluates its right side, so every child is visited even after an earlier step
        /// has reported a change.
        /// </summary>
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool changed = base.ylogk(owner);

            // An owner that is not a ViewXY yields null here. Coordinate conversions then return
            // false, null or 0, and data fitting finds nothing.
            m_ownerView = owner as Views.ViewXY.ViewXY;

            if (null != m_title)
                changed |= m_title.ylogk(this);

            if (null != m_units)
                changed |= m_units.ylogk(this);

            if (null != m_miniScale)
                changed |= m_miniScale.ylogk(this);

            return changed;
        }
        #endregion ylogk

        #region xvryd
        internal override void xvryd(object sender, object source, uint flags, string propertyName)
        {
            // The label cache is cleared before the notification is forwarded. The next
            // GetLabelValues call then rebuilds label values and formats from the current range
            // and settings.
            InvalidateLabelFormatCache();

            base.xvryd(sender, source, flags, propertyName);
        }
        #endregion xvryd

        #region Properties
        /// <summary>
        /// Gets or sets whether automatic Y fitting is allowed.
        /// </summary>
        [Description("Allow automatic Y fitting.")]
        [DefaultValue(true)]
        public bool AllowAutoYFit
        {
            get { return this.m_bAllowAutoYFit; }
            // Unlike most setters here, this one sends no change notification and does not clear
            // the label format cache.
            set { this.m_bAllowAutoYFit = value; }
        }

        /// <summary>
        /// Gets or sets Y axis placement as percents of the graph width.
        /// </summary>
        [Description("Y Axis placement as percents of the graph width.")]
        [DefaultValue(typeof(double), "0")]
        public double Position
        {
            get { return this.m_dPositionInPercents; }
            set
            {
                // There is no equality check, so assigning the same value still notifies and
                // clears the label format cache. The value is also part of the estimation
                // snapshot.
                this.m_dPositionInPercents = value;
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets position offset, which shifts the axis by the pixel count set.
        /// </summary>
        [Description("Position offset shifts the axis by pixel count set.")]
        [DefaultValue(0)]
        public int PositionOffset
        {
            get { return this.m_iPositionOffset; }
            set
            {
                // Same notify-on-every-assignment pattern as Position. The pixel offset is not
                // part of the estimation snapshot.
                this.m_iPositionOffset = value;
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets axis alignment from its calculated position.
        /// </summary>
        [Description("Axis alignment from its calculated position.")]
        [DefaultValue(AlignmentHorizontal.Left)]
        public AlignmentHorizontal Alignment
        {
            get { return this.m_enumAlignment; }
            set
            {
                // Because the alignment belongs to the estimation snapshot, a value set between
                // StoreEstimationProperties and RestoreEstimationProperties is replaced by the
                // snapshot value on Restore.
                this.m_enumAlignment = value;
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets the series from which the palette is retrieved for Y value range.
        /// </summary>
        [Description("Palette is retrieved from this series for Y value range.")]
        public PointLineSeriesBase PaletteSeries
        {
            get { return this.m_paletteSeries; }
            set
            {
                this.m_paletteSeries = value;
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets whether the palette of the referenced series is used for Y-axis coloring.
        /// </summary>
        [Description("Use palette from referenced series for Y-axis coloring.")]
        public bool UsePalette
        {
            get { return this.m_bUsePalette; }
            set
            {
                this.m_bUsePalette = value;
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets axis automatic location, when YAxisAutoPlacement is Explicit.
        /// </summary>
        [Description("Axis automatic location, when YAxisAutoPlacement is Explicit.")]
        [DefaultValue(YAxisExplicitAutoPlacementSide.Left)]
        public YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get { return this.m_eExplicitAutoPlacementSide; }
            set
            {
                // The only setter here that compares before notifying, and the only one that
                // passes flag 1024 to xvryd.
                if (value != this.m_eExplicitAutoPlacementSide)
                {
                    this.m_eExplicitAutoPlacementSide = value;
                    this.xvryd(this, this, 1024, "");
                }
            }
        }
        #endregion Properties

        #region MiniScale
        /// <summary>
        /// Gets or sets miniature scale symbol.
        /// </summary>
        [Description("Miniature scale symbol.")]
        public MiniScale MiniScale
        {
            get { return this.m_miniScale; }
            set 
            {
                // SetMiniScale disposes the old instance only when a different one is supplied, so
                // assigning the same instance again keeps it alive. A null value leaves the axis
                // without a mini-scale and skips the attach call.
                SetMiniScale(value);
                this.xvryd(this, this, 0, ""); 
            }
        }
        private void SetMiniScale(MiniScale miniScale)
        {
            if (null != this.m_miniScale && !object.ReferenceEquals(this.m_miniScale, miniScale))
                this.m_miniScale.Dispose();

            this.m_miniScale = miniScale;

            if (null != this.m_miniScale)
                this.m_miniScale.ylogk(this);
        }
        #endregion MiniScale

        #region Title
        /// <summary>
        /// Gets or sets axis m_title.
        /// </summary>
        [Description("Axis title.")]
        public AxisYTitle Title
        {
            get { return this.m_title; }
            set 
            {
                // Same replace-and-attach pattern as MiniScale. A different old title is disposed,
                // the new one is passed this axis through ylogk, and then a change notification
                // follows.
                SetTitle(value);
                this.xvryd(this, this, 0, ""); 
            }
        }
        private void SetTitle(AxisYTitle title)
        {
            if (null != this.m_title && !object.ReferenceEquals(this.m_title, title))
                this.m_title.Dispose();

            this.m_title = title;

            if (null != this.m_title)
                this.m_title.ylogk(this);
        }
        #endregion Title

        #region Units
        /// <summary>
        /// Gets or sets axis unit label.
        /// </summary>
        [Description("Axis units.")]
        public AxisYTitle Units
        {
            get { return this.m_units; }
            set 
            {
                // Same replace-and-attach pattern as Title, applied to the units label.
                SetUnits(value);
                this.xvryd(this, this, 0, ""); 
            }
        }
        private void SetUnits(AxisYTitle units)
        {
            if (null != this.m_units && !object.ReferenceEquals(this.m_units, units))
                this.m_units.Dispose();

            this.m_units = units;

            if (null != this.m_units)
                this.m_units.ylogk(this);
        }
        #endregion Units

        #region SegmentIndex
        /// <summary>
        /// Gets or sets the segment index referring to the specific axis segment of ViewXY's axis layout.
        /// Setting this value is significant when ViewXY's AxisLayout.YAxesLayout is Segmented. Setting this otherwise has no effect at all.
        /// </summary>
        [Description("Axis segment index. Used only with YAxesLayout Segmented.")]
        [DefaultValue(0)]
        public int SegmentIndex
        {
            get { return this.m_iSegmentIndex; }
            set
            {
                // SetSegmentIndex runs first, so m_segment already matches the new index when the
                // change notification is sent.
                SetSegmentIndex(value);
                this.xvryd(this, this, 0, "");
            }
        }
        private void SetSegmentIndex(int segmentIndex)
        {
            // The index is stored even when it is out of range. Example: with three segments, 3 or
            // -1 sets m_segment to null, while GetGraphSegmentTopAndHeight still places the axis
            // in segment 2. Without an owner, layout or segment list, m_segment keeps its previous
            // value.
            this.m_iSegmentIndex = segmentIndex;
            if (null != m_ownerView && null != m_ownerView.m_axisLayout && null != m_ownerView.m_axisLayout.m_listYAxisSegments)
            {
                if (0 <= m_iSegmentIndex && m_iSegmentIndex < m_ownerView.m_axisLayout.m_listYAxisSegments.Count)
                {
                    this.m_segment = m_ownerView.m_axisLayout.m_listYAxisSegments[this.m_iSegmentIndex];
                }
                else
                {
                    this.m_segment = null;
                }
            }
        }
        #endregion SegmentIndex

        #region GetAutoDivisionValues
        internal double[] GetAutoDivisionValues(float segmentHeight, out string format, LightningChart.onyai measureText)
        {
            int divisionCount = 1;
            // The step comes from the segment height and the measured label height. mdksk then
            // turns that step and the current minimum and maximum into the label values, and
            // passes the matching format back through format.
            double step = CalculateAutoDivisionStep(segmentHeight, out divisionCount, measureText);
            return mdksk(step, this.m_dMinimum, this.m_dMaximum, out format);
        }
        #endregion GetAutoDivisionValues

        #region EstimateLabelDimension
        /// <summary>
        /// Returns the rounded-up pixel extent of the longer end label, reusing the cached result
        /// when nothing it depends on has changed. FreeDrawData sets qqgrc to -1, which breaks the
        /// cache condition, so the first call after freeing draw data recomputes.
        /// </summary>
        internal int EstimateLabelDimension(bool allowWithoutDevice)
        {
            // First detect and apply caching
            if (m_strCachedFontFamily == this.qqgro.Family && m_iCachedFontHeight == this.qqgro.Height && m_fCachedFontSize == this.qqgro.Size && m_cachedFontStyle == this.qqgro.Style &&
                m_cachedValueType == this.m_valueType && m_dCachedLabelsAngle == this.m_dLabelsAngle && qqgrc > 0f)
            {
                // Use cache
                return m_iCachedLabelDimension;
            }

            // These early returns give a fixed 20 and leave the cache untouched, so a later call
            // with a ready qqfed computes a real value. When allowWithoutDevice is true, a missing
            // dsvhe does not stop the estimate.
            if (this.qqfed == null)
                return 20;
            if (this.qqfed.m_rd == null)
                return 20;
            if (!allowWithoutDevice && this.qqfed.dsvhe == null)
                return 20;

            string maxLabel = "";
            string minLabel = "";

            float segmentHeight, segmentTop;
            // Label values depend on the segment height, so the current segment geometry is
            // fetched first. If the lookup fails, the height passed on is 0.
            GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            string fallbackFormat = "SegmentedExponential";
            string timeFormat = this.m_strLabelsTimeFormat;
            string labelFormat = this.m_strLabelsNumberFormat;
            if (this.qqgrc < 0) // negative means it's not yet estimated
            {
                // EstimateMaxLabelWidth fills qqgrc here. A positive qqgrc is also one of the
                // conditions for the cache hit at the top of this method.
                EstimateMaxLabelWidth(ref this.qqgrc, segmentHeight, this.qqfed.dsvcm);
            }
            // The arguments bind by position to GetLabelValues' numberFormat, timeFormat and
            // autoFormat parameters. fallbackFormat therefore receives the number format and
            // labelFormat receives the auto format, and both may come from the label cache.
            double[] labelValues = GetLabelValues(segmentHeight, ref fallbackFormat, ref timeFormat, ref labelFormat, this.qqfed.dsvcm);
            if (labelValues != null && labelValues.Length > 0)
            {
                // Now determine maximum and minimum values
                double minValue = labelValues[0];
                double maxValue = labelValues[labelValues.Length - 1];

                if (this.m_valueType == AxisValueType.Number)
                {
                    // With auto-format on, labelFormat now holds the auto format returned by
                    // GetLabelValues. Otherwise fallbackFormat, which came back through the
                    // number-format slot, is used.
                    if (this.m_bAutoFormatLabels)
                    {
                        maxLabel = FormatAxisValue(maxValue, timeFormat, labelFormat, true);
                        minLabel = FormatAxisValue(minValue, timeFormat, labelFormat, true);
                    }
                    else
                    {
                        maxLabel = FormatAxisValue(maxValue, timeFormat, fallbackFormat, true);
                        minLabel = FormatAxisValue(minValue, timeFormat, fallbackFormat, true);
                    }
                }
                else if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                {
                    // Big labels
                    if (maxValue >= 0)
                    {
                        DateTime time = DateTime.MaxValue;
                        try
                        {
                            TimeSpan span = TimeSpan.FromSeconds(maxValue);
                            time = new DateTime(span.Ticks);
                        }
                        catch
                        {
                        }
                        maxLabel = time.ToString(timeFormat);
                    }
                    else
                    {
                        DateTime time = DateTime.MaxValue;
                        try
                        {
                            TimeSpan span = TimeSpan.FromSeconds(-maxValue);
                            time = new DateTime(span.Ticks);
                        }
                        catch
                        {
                        }
                        maxLabel = "-" + time.ToString(timeFormat);
                    }
                    // Small labels
                    if (minValue >= 0)
                    {
                        DateTime time = DateTime.MaxValue;
                        try
                        {
                            TimeSpan span = TimeSpan.FromSeconds(minValue);
                            time = new DateTime(span.Ticks);
                        }
                        catch
                        {
                        }
                        minLabel = time.ToString(timeFormat);
                    }
                    else
                    {
                        DateTime time = DateTime.MaxValue;
                        try
                        {
                            time = new DateTime((TimeSpan.FromSeconds(-minValue)).Ticks);
                        }
                        catch
                        {
                        }
                        minLabel = "-" + time.ToString(timeFormat);
                    }
                }
                else
                {
                    if (this.m_bAutoFormatLabels)
                    {
                        maxLabel = FormatAxisValue(maxValue, timeFormat, labelFormat, true);
                        minLabel = FormatAxisValue(minValue, timeFormat, labelFormat, true);
                    }
                    else
                    {
                        maxLabel = FormatAxisValue(maxValue, timeFormat, fallbackFormat, true);
                        minLabel = FormatAxisValue(minValue, timeFormat, fallbackFormat, true);
                    }
                }
            }

            if (!String.IsNullOrEmpty(maxLabel))
            {
                Vector2 direction = new Vector2(0, 1);
                string longestLabel = maxLabel;
                // The longer string is chosen by character count, not by measured width. On a tie,
                // the maximum label is kept.
                if (minLabel.Length > longestLabel.Length)
                    longestLabel = minLabel;
                // eexgn.ympcy combines the measured rectangle, the label angle and the (0, 1)
                // direction into one float extent. Math.Ceiling then rounds it up; for example,
                // 17.2 px is cached as 18.
                float dimension = eexgn.ympcy(qqfed.dsvcm(longestLabel, qqgro), m_dLabelsAngle, direction);

                this.m_iCachedLabelDimension = (int)Math.Ceiling(dimension);
            }
            else
                this.m_iCachedLabelDimension = 0;

            // Cache keys are written after every full computation, including one that yields 0.
            // The font height is stored truncated to int.
            this.m_strCachedFontFamily = this.qqgro.Family;
            this.m_cachedFontStyle = this.qqgro.Style;
            this.m_fCachedFontSize = this.qqgro.Size;
            this.m_iCachedFontHeight = (int)this.qqgro.Height;

            this.m_cachedValueType = this.m_valueType;
            this.m_dCachedLabelsAngle = this.m_dLabelsAngle;

            return this.m_iCachedLabelDimension;
        }
        #endregion EstimateLabelDimension

        #region CalculateAutoDivisionStep
        /// <summary>
        /// Splits the segment height into as many divisions as labels fit, using the label height
        /// qqgql plus m_dAutoDivSpacePercent percent of spacing. Example: height 400, label height
        /// 16 and 25 % spacing give 16 × 1.25 = 20 px per label, so count is 20. A range of 0..100
        /// then gives a step of 5, and because 100 % 5 is 0, divisionCount becomes 21.
        /// </summary>
        internal double CalculateAutoDivisionStep(float segmentHeight, out int divisionCount, LightningChart.onyai measureText)
        {
            int count;
            double step;

            // qqgql is measured only while it is not yet set (≤ 0). The minimum and maximum are
            // formatted with the number format, and the taller of the two measured rectangles,
            // projected with the label angle, gives the label height.
            if (qqgql <= 0)
            {
                // Label individual dimension for single label height estimation.
                string format = "";
                double formatStep = 0;
                mdksl((m_dMaximum - m_dMinimum) / this.m_iGridDivCount, ref format, ref formatStep, double.NaN);
                RectangleRD maxRect = measureText(m_dMaximum.ToString(m_strLabelsNumberFormat), qqgro);
                RectangleRD minRect = measureText(m_dMinimum.ToString(m_strLabelsNumberFormat), qqgro);
                float labelHeight = 0;
                if (minRect.Height < maxRect.Height)
                {
                    labelHeight = eexgn.ympcy(maxRect, m_dLabelsAngle, new Vector2(0.0f, 1.0f));
                    qqgql = (int)Math.Ceiling(labelHeight);
                }
                else
                {
                    labelHeight = eexgn.ympcy(minRect, m_dLabelsAngle, new Vector2(0.0f, 1.0f));
                }
                qqgql = (int)Math.Ceiling(labelHeight);
            }
            // The cast truncates, so a partial label slot is dropped. A count of 0 or 1 makes the
            // whole range a single step.
            count = (int)(segmentHeight / (qqgql * (100 + this.m_dAutoDivSpacePercent) / 100));
            if (count <= 1)
                step = m_dMaximum - m_dMinimum;
            else
                step = (m_dMaximum - m_dMinimum) / count;

            // Math.Abs keeps the step positive for an inverted range, and the m_cdDIT floor keeps
            // it non-zero when the minimum equals the maximum.
            step = Math.Max(Math.Abs(step), m_cdDIT);

            divisionCount = count;
            // divisionCount gains one when the maximum lies on a step boundary (remainder within
            // m_cdDIT), so the label at the maximum is counted too.
            if (m_dMaximum % step <= m_cdDIT)
                divisionCount++;

            return step;
        }
        #endregion CalculateAutoDivisionStep

        #region CoordToValue
        /// <summary>
        /// Returns value at given coordinate.
        /// </summary>
        /// <param name="coordY">Coordinate</param>
        /// <param name="value">Value</param>
        /// <param name="useDIP">When true, the coordinate is given in DIP coordinates. When false - pixel coordinates.</param>
        public bool CoordToValue(float coordY, out double value, bool useDIP = true)
        {
            // DIP input is converted to pixels first, so CoordToValuePx and the conversion core
            // work only in pixels.
            if (useDIP)
                coordY = Extensions.Extensions.DipToPx(coordY, false);
            return CoordToValuePx(coordY, out value);
        }
        internal bool CoordToValuePx(float coordY, out double value)
        {
            // Returns false with value 0 when there is no owner or no qqfed. Otherwise the current
            // segment geometry feeds CoordToValueCore.
            if (null != m_ownerView && null != qqfed)
            {
                float segmentTop, segmentHeight;
                GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                value = CoordToValueCore(coordY, segmentTop, segmentHeight);
                return true;
            }
            value = 0;
            return false;
        }
        #endregion CoordToValue

        #region CoordsToValues
        /// <summary>
        /// Converts multiple coordinates to values (performance is better that the version where coordinates are given as single values).
        /// </summary>
        /// <param name="coordsY">Coordinates.</param>
        /// <param name="values">Values.</param>
        /// <param name="useDIP">When true, the coordinates are given in DIP coordinates. When false - pixel coordinates.</param>
        /// <returns></returns>
        public bool CoordsToValues(float[] coordsY, out double[] values, bool useDIP = true)
        {
            // Unlike CoordToValue, this method also returns false when the segment geometry cannot
            // be resolved, leaving values null. DIP scaling is applied per element inside
            // CoordsToValuesInSegment.
            values = null;
            if (null == m_ownerView || null == qqfed)
                return false;
            float segmentTop;
            float segmentHeight;
            if (!GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight))
                return false;
            values = CoordsToValuesInSegment(coordsY, segmentTop, segmentHeight, useDIP);
            return true;
        }
        #endregion CoordsToValues

        #region CoordToValueInSegment
        internal double CoordToValueInSegment(float coordY, float segmentTop, float segmentHeight)
        {
            // Lets callers that already hold the segment geometry skip the lookup in
            // GetGraphSegmentTopAndHeight.
            return CoordToValueCore(coordY, segmentTop, segmentHeight);
        }
        #endregion CoordToValueInSegment

        #region ValueToCoordInSegment
        internal float ValueToCoordInSegment(double value, float segmentTop, float segmentHeight)
        {
            // Linear: scale is pixels per value unit over h − 1 pixel rows, with the minimum on
            // the bottom row (top + h − 1). Example: top 50, height 201, range 0..100 give scale
            // 2, so value 25 maps to 50 + 200 − 50 = 200. Reversed puts the minimum on the top
            // row. A zero range keeps scale at 0, so every value maps to that one end row.
            double scale = 0;
            if (this.m_scaleType == ScaleType.Linear)
            {
                if (this.m_dMaximum - this.m_dMinimum != 0)
                    scale = (segmentHeight - 1) / (this.m_dMaximum - this.m_dMinimum);
                if (this.m_bReversed == true)
                    return segmentTop - (float)((value - this.m_dMinimum) * (-scale));
                else
                    return segmentTop + segmentHeight - 1 - (float)((value - this.m_dMinimum) * scale);
            }
            else
            {
                // Logarithmic: mdksj(value) is placed linearly between qqgqp, the bottom end, and
                // qqgqo, the top end, over the same h − 1 rows. Reversed measures the offset
                // downward from the top instead.
                if (this.m_bReversed == true)
                    return segmentTop + (float)((mdksj(value) - qqgqp) * (segmentHeight - 1) / (qqgqo - qqgqp));
                else
                    return segmentTop + segmentHeight - 1 - (float)((mdksj(value) - qqgqp) * (segmentHeight - 1) / (qqgqo - qqgqp));
            }
        }
        #endregion ValueToCoordInSegment

        #region ValuesToCoordsInSegment
        internal float[] ValuesToCoordsInSegment(double[] values, float segmentTop, float segmentHeight, bool useDIP = false)
        {
            // Optimized version.
            if (values == null)
                return null;
            // Same formulas as ValueToCoordInSegment, with the scale worked out once outside the
            // loops. A null array returns null and an empty one returns an empty array.
            int count = values.Length;
            float[] coords = new float[count];
            double scale = 0;
            // With useDIP true, each pixel result is divided by DpiHelper.DpiXFactor; otherwise
            // the factor is 1 and the results stay in pixels.
            float dpiFactor = useDIP ? DpiHelper.DpiXFactor : 1;
            if (this.m_scaleType == ScaleType.Linear)
            {
                if (this.m_dMaximum - this.m_dMinimum != 0)
                    scale = (segmentHeight - 1) / (this.m_dMaximum - this.m_dMinimum);
                if (this.m_bReversed == true)
                {
                    for (int i = 0; i < count; i++)
                        coords[i] = (segmentTop - (float)((values[i] - this.m_dMinimum) * (-scale))) / dpiFactor;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                        coords[i] = (segmentTop + segmentHeight - 1 - (float)((values[i] - this.m_dMinimum) * scale)) / dpiFactor;
                }
            }
            else
            {
                if (this.m_bReversed == true)
                {
                    for (int i = 0; i < count; i++)
                        coords[i] = (segmentTop + (float)((mdksj(values[i]) - qqgqp) * (segmentHeight - 1) / (qqgqo - qqgqp))) / dpiFactor;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                        coords[i] = (segmentTop + segmentHeight - 1 - (float)((mdksj(values[i]) - qqgqp) * (segmentHeight - 1) / (qqgqo - qqgqp))) / dpiFactor;
                }
            }
            return coords;
        }
        #endregion ValuesToCoordsInSegment

        #region GetGraphSegmentTopAndHeight
        /// <summary>
        /// Gets the top and the height of the graph segment in which this axis is drawn.
        /// </summary>
        /// <param name="segmentTop"></param>
        /// <param name="segmentHeight"></param>
        public bool GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight)
        {
            // Both outputs start at 0, so a false return leaves top and height at 0. The cached
            // values are reused only when the flag is set and the cached height is non-zero.
            segmentTop = 0f;
            segmentHeight = 0f;
            if (this.m_bSegmentCacheValid && 0f != this.m_fSegmentHeight)
            {
                segmentTop = this.m_fSegmentTop;
                segmentHeight = this.m_fSegmentHeight;
                return true;
            }

            if (null != this.m_ownerView)
            {
                // Without an axis layout the segment count is 0, which sends the lookup to the
                // normal or stacked path.
                int segmentCount = (null != this.m_ownerView.m_axisLayout) ? this.m_ownerView.m_axisLayout.m_listYAxisSegments.Count : 0;

                // If there are segments (YAxesLayout.Segmented mode)
                if (null != m_ownerView.m_axisLayout &&
                    m_ownerView.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented &&
                    0 < segmentCount)
                {
                    // An out-of-range index falls back to the last segment. Example: index 5 with
                    // three segments uses segment 2. The cache flag then stays false, so later
                    // calls resolve the segment again instead of trusting the fallback.
                    int segmentIndex = this.m_iSegmentIndex;
                    if (segmentIndex < 0 || segmentCount <= segmentIndex)
                        segmentIndex = segmentCount - 1;

                    segmentTop = this.m_fSegmentTop = m_ownerView.m_axisLayout.m_listYAxisSegments[segmentIndex].qqfhm;
                    segmentHeight = this.m_fSegmentHeight = m_ownerView.m_axisLayout.m_listYAxisSegments[segmentIndex].qqfmg;
                    this.m_bSegmentCacheValid = (segmentIndex == this.m_iSegmentIndex);

                    return true;
                }

                // Else this is normal Y axes layout

                GraphSegmentInfo segmentInfo = m_ownerView.qqflh;
                // Normal and stacked layouts read the view's qqflh segment info. In Stacked layout
                // the axis uses its own position in m_listYAxes; example: the second of three
                // stacked axes takes SegmentTops[1] as its top and SegmentBottoms[1] −
                // SegmentTops[1] as its height. Other layouts, or a single segment, use the whole
                // graph from FirstSegmentTop with GraphHeight.
                if (null != segmentInfo)
                {
                    int stackedIndex = 0;
                    // Get the stacked index
                    if (null != m_ownerView.m_axisLayout &&
                        m_ownerView.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
                    {
                        stackedIndex = (m_ownerView.m_listYAxes != null) ? m_ownerView.m_listYAxes.IndexOf(this) : -1;
                    }

                    // An axis missing from m_listYAxes gets -1 here, and the method returns false
                    // without caching anything.
                    if (0 <= stackedIndex)
                    {
                        segmentTop = segmentInfo.FirstSegmentTop;
                        segmentHeight = segmentInfo.GraphHeight;
                        if (segmentInfo.SegmentCount > 1 && stackedIndex < segmentInfo.SegmentCount)
                        {
                            segmentTop = segmentInfo.SegmentTops[stackedIndex];
                            segmentHeight = segmentInfo.SegmentBottoms[stackedIndex] - segmentTop;
                        }
                        this.m_fSegmentTop = segmentTop;
                        this.m_fSegmentHeight = segmentHeight;
                        this.m_bSegmentCacheValid = true;
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion GetGraphSegmentTopAndHeight

        #region Fit
        /// <summary>
        /// Fit the Y Axis to the data in visible area (including other series of ViewXY).
        /// </summary>
        /// <param name="marginPercents">A margin added to Min and Max Y as a percentage of the corrected Max - Min difference.</param>
        /// <param name="scaleChanged">Whether the scale changed (Y axis scale is persistent).</param>
        /// <param name="thorough"></param>
        /// <param name="ignoreLogZeros"></param>
        public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            // The khrir and khris(true) calls wrap FitToData. In the percentage overloads they are
            // skipped when ExtensionsClass.xcxeb(qqfed, false) is false, but the fit still runs.
            scaleChanged = false;
            if (ExtensionsClass.xcxeb(this.qqfed, false))
            {
                this.qqfed.khrir();
            }
            // Percentage margin without limits; the pixel margin argument is ignored on this path.
            FitToData(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, false, 0.0, 0.0);
            if (ExtensionsClass.xcxeb(this.qqfed, false))
            {
                this.qqfed.khris(true);
            }
        }

        /// <summary>
        /// Fit the Y Axis to the data in visible area (including other series of ViewXY).
        /// </summary>
        /// <param name="marginPercents">A margin added to Min and Max Y as a percentage of the corrected Max - Min difference.</param>
        /// <param name="scaleChanged">Whether the scale changed (Y axis scale is persistent).</param>
        /// <param name="thorough"></param>
        /// <param name="ignoreLogZeros"></param>
        /// <param name="limitMinimum"></param>
        /// <param name="limitMaximum"></param>
        public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros, double limitMinimum, double limitMaximum)
        {
            scaleChanged = false;
            if (ExtensionsClass.xcxeb(this.qqfed, false))
            {
                this.qqfed.khrir();
            }
            // Same as the first overload, but FitToData clamps the result to
            // limitMinimum..limitMaximum.
            FitToData(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);
            if (ExtensionsClass.xcxeb(this.qqfed, false))
            {
                this.qqfed.khris(true);
            }
        }

        /// <summary>
        /// Fit the Y Axis to the data in visible area (including other series of ViewXY).
        /// The fitted scale will have a margin in Top and Bottom given in pixel count.
        /// </summary>
        /// <param name="marginPixels">A margin added to Min and Max Y as pixel counts. The value is converted to Y axis minimum and maximum to make this margin visible on both top and bottom.</param>
        /// <param name="scaleChanged">Whether the scale changed (Y axis scale is persistent).</param>
        /// <param name="thorough"></param>
        /// <param name="ignoreLogZeros"></param>
        public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            scaleChanged = false;
            // The pixel-margin overloads return without fitting when qqfed is null, and otherwise
            // call khrir and khris unconditionally.
            if (this.qqfed == null)
            {
                return;
            }
            this.qqfed.khrir();
            // Pixel margin without limits; marginPercents is ignored on this path.
            FitToData(true, 0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, false, 0.0, 0.0);
            this.qqfed.khris(true);
        }

        /// <summary>
        /// Fit the Y Axis to the data in visible area (including other series of ViewXY).
        /// The fitted scale will have a margin in Top and Bottom given in pixel count.
        /// </summary>
        /// <param name="marginPixels">A margin added to Min and Max Y as pixel counts. The value is converted to Y axis minimum and maximum to make this margin visible on both top and bottom.</param>
        /// <param name="scaleChanged">Whether the scale changed (Y axis scale is persistent).</param>
        /// <param name="thorough"></param>
        /// <param name="ignoreLogZeros"></param>
        /// <param name="limitMinimum"></param>
        /// <param name="limitMaximum"></param>
        public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros, double limitMinimum, double limitMaximum)
        {
            scaleChanged = false;
            if (this.qqfed == null)
            {
                return;
            }
            this.qqfed.khrir();
            FitToData(true, 0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);
            this.qqfed.khris(true);
        }
        #endregion Fit

        #region GetDataMinMaxInVisibleRange
        /// <summary>
        /// Returns the visible minimum and maximum of all series of this axis. Returns false, if no such points.
        /// </summary>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        public bool GetSeriesMinMax(out double minimum, out double maximum)
        {
            // Runs a thorough scan with onlyVisibleSeries false, so hidden series and series
            // excluded from auto-fit count too. FitToData passes true for that argument instead.
            bool thorough = true;
            bool ignoreLogZeros = false;
            bool useLimits = false;
            double limitMinimum = 0;
            double limitMaximum = 0;
            return GetDataMinMax(out minimum, out maximum, thorough, ignoreLogZeros, useLimits, limitMinimum, limitMaximum, false);
        }

        /// <summary>
        /// Collects a Y minimum and maximum per series assigned to this axis, adds bar extents,
        /// merges them, and widens a zero-width result. It returns false when nothing contributed.
        /// </summary>
        internal bool GetDataMinMax(out double minimum, out double maximum, bool thorough, bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum, bool onlyVisibleSeries)
        {
            minimum = 0;
            maximum = 0;
            bool ignoreZeros = false;
            // Ignoring zeros forces a thorough scan, because the stored visible min and max
            // statistics may include zero values.
            if (m_scaleType == ScaleType.Logarithmic && ignoreLogZeros)
            {
                ignoreZeros = true;
                thorough = true; // Stored statistics can't be used when zeros are ignored
            }
            if (m_ownerView == null)
                return false;
            // Each series writes only its own slot of the array, indexed by series position, so
            // the parallel loop needs no locking. The merge afterwards runs sequentially.
            IList<SeriesBaseXY> seriesList = m_ownerView.GetSeriesOfAxisY(this);
            int seriesCount = seriesList.Count;
            SeriesMinMax[] seriesMinMax = new SeriesMinMax[seriesCount];
            bool barsFound = false;
            Parallel.For(0, seriesCount, eexgo.kdxmq, (index) =>
            {
                SeriesBaseXY series = seriesList[index];
                // With onlyVisibleSeries false, both the visibility check and the auto-fit check
                // pass for every series.
                if (!onlyVisibleSeries || series.m_bVisible)
                {
                    if (!onlyVisibleSeries || series.m_bIncludeInAutoFit)
                    {
                        // Series missing either qqffl or qqffm are skipped, and their slot stays
                        // invalid.
                        if (null != series.qqffl && null != series.qqffm)
                        {
                            if (series is HighLowSeriesBase)
                            {
                                HighLowSeriesBase highLow = series as HighLowSeriesBase;
                                // A stored statistic is used only when the scan is not thorough
                                // and StatDataValid is set. Otherwise the series is scanned across
                                // its X axis minimum to maximum.
                                if (thorough || !highLow.m_stat.StatDataValid)
                                {
                                    double maxValue;
                                    double minValue;
                                    double xMaximum = highLow.qqffl.m_dMaximum;
                                    if (highLow.GetMinMaxFromXRange(out minValue, out maxValue,
                                                                    highLow.qqffl.m_dMinimum, xMaximum,
                                                                    ignoreZeros))
                                    {
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                    // Area series always take their base value as minimum, so the
                                    // fill base stays inside the range. Example: data 10..40 with
                                    // base 0 gives 0..40. The slot still counts only if the scan
                                    // succeeded.
                                    if (highLow is AreaSeries)
                                    {
                                        seriesMinMax[index].Minimum = (highLow as AreaSeries).m_dBaseValue;
                                    }
                                }
                                else
                                {
                                    if (highLow.m_stat.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = highLow.m_stat.VisibleYMax;
                                        seriesMinMax[index].Minimum = highLow.m_stat.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is PointLineSeriesBase)
                            {
                                PointLineSeriesBase pointLine = series as PointLineSeriesBase;
                                if (thorough || !pointLine.m_stat.StatDataValid)
                                {
                                    double maxValue;
                                    double minValue;
                                    double xMaximum = pointLine.qqffl.m_dMaximum;
                                    // In Sweeping mode the scanned X range is extended by one full
                                    // range width. Example: X axis 0..10 scans 0..20.
                                    if (pointLine.qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping)
                                    {
                                        xMaximum += pointLine.qqffl.m_dMaximum - pointLine.qqffl.m_dMinimum;
                                    }

                                    // With data breaking enabled, points equal to the break value
                                    // are excluded from the scan, and the ignoreZeros option is
                                    // not applied on this path.
                                    if (pointLine.DataBreaking.Enabled == true)
                                    {
                                        if (pointLine.GetMinMaxFromXRangeIgnoreValue(out minValue, out maxValue,
                                                                                     pointLine.qqffl.m_dMinimum, xMaximum,
                                                                                     pointLine.DataBreaking.m_dValue))
                                        {
                                            seriesMinMax[index].Maximum = maxValue;
                                            seriesMinMax[index].Minimum = minValue;
                                            seriesMinMax[index].IsValid = true;
                                        }
                                    }
                                    else if (pointLine.GetMinMaxFromXRange(out minValue, out maxValue,
                                                                           pointLine.qqffl.m_dMinimum, xMaximum,
                                                                           ignoreZeros))
                                    {
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                                else
                                {
                                    if (pointLine.m_stat.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = pointLine.m_stat.VisibleYMax;
                                        seriesMinMax[index].Minimum = pointLine.m_stat.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is BlockSeriesBase)
                            {
                                BlockSeriesBase block = series as BlockSeriesBase;
                                double xMaximum = block.qqffl.m_dMaximum;
                                if (block.qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping)
                                    xMaximum += block.qqffl.m_dMaximum - block.qqffl.m_dMinimum;
                                // Block series also rescan when the stored X window differs from
                                // the current one. A successful scan writes its result back into
                                // qqfwd, so a later non-thorough call over the same window can
                                // reuse it.
                                if (thorough || !block.qqfwd.StatDataValid ||
                                    block.qqfwd.VisibleXMin != block.qqffl.m_dMinimum || block.qqfwd.VisibleXMax != xMaximum)
                                {
                                    double maxValue;
                                    double minValue;
                                    if (block.GetMinMaxFromXRange(out minValue, out maxValue,
                                                                  block.qqffl.m_dMinimum, xMaximum,
                                                                  ignoreZeros))
                                    {
                                        // m_dOffset shifts both extremes. Example: data 0..5 with
                                        // offset 10 gives 10..15.
                                        minValue += block.m_dOffset;
                                        maxValue += block.m_dOffset;
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;

                                        // Accelerate next usage
                                        block.qqfwd.VisibleYMax = maxValue;
                                        block.qqfwd.VisibleYMin = minValue;
                                        block.qqfwd.VisibleXMin = block.qqffl.m_dMinimum;
                                        block.qqfwd.VisibleXMax = xMaximum;
                                        block.qqfwd.StatDataValid = true;
                                    }
                                }
                                else
                                {
                                    if (block.qqfwd.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = block.qqfwd.VisibleYMax;
                                        seriesMinMax[index].Minimum = block.qqfwd.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is IntensityGridSeries)
                            {
                                IntensityGridSeries grid = (IntensityGridSeries)series;
                                // Intensity grids contribute their stored Y bounds directly,
                                // without any X-range filtering.
                                if (!ignoreZeros || grid.m_dYMax != 0)
                                {
                                    seriesMinMax[index].Maximum = grid.m_dYMax;
                                }
                                if (!ignoreZeros || grid.m_dYMin != 0)
                                {
                                    seriesMinMax[index].Minimum = grid.m_dYMin;
                                }
                                seriesMinMax[index].IsValid = true;
                            }
                            else if (series is IntensityMeshSeries)
                            {
                                double xMin;
                                double xMax;
                                double yMin;
                                double yMax;
                                double zMin;
                                double zMax;
                                // Only the Y pair of the mesh's six extremes is used.
                                if (((IntensityMeshSeries)series).GetMinimumsAndMaximums(out xMin, out xMax, out yMin, out yMax, out zMin, out zMax))
                                {
                                    if (!ignoreZeros || yMin != 0)
                                    {
                                        seriesMinMax[index].Minimum = yMin;
                                    }
                                    if (!ignoreZeros || yMax != 0)
                                    {
                                        seriesMinMax[index].Maximum = yMax;
                                    }
                                    seriesMinMax[index].IsValid = true;
                                }
                            }
                            else if (series is StockSeries)
                            {
                                StockSeries stock = series as StockSeries;
                                // Stock series follow the stored-or-scan rule without the Sweeping
                                // extension.
                                if (thorough || !stock.m_stat.StatDataValid)
                                {
                                    double maxValue;
                                    double minValue;
                                    double xMaximum = stock.qqffl.m_dMaximum;
                                    if (stock.GetMinMaxFromXRange(out minValue, out maxValue,
                                                                  stock.qqffl.m_dMinimum, xMaximum,
                                                                  ignoreZeros))
                                    {
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                                else
                                {
                                    if (stock.m_stat.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = stock.m_stat.VisibleYMax;
                                        seriesMinMax[index].Minimum = stock.m_stat.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is PolygonSeries)
                            {
                                PolygonSeries polygon = (PolygonSeries)series;
                                if (thorough || !polygon.qqfwd.StatDataValid)
                                {
                                    double maxValue;
                                    double minValue;
                                    // Polygon and line collections scan through their own range
                                    // methods (mbxuf, qpcke) over the X axis range, without the
                                    // Sweeping extension.
                                    if (polygon.mbxuf(out minValue, out maxValue,
                                                      series.qqffl.m_dMinimum, series.qqffl.m_dMaximum,
                                                      ignoreZeros))
                                    {
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                                else
                                {
                                    if (polygon.qqfwd.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = polygon.qqfwd.VisibleYMax;
                                        seriesMinMax[index].Minimum = polygon.qqfwd.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is LineCollection)
                            {
                                LineCollection lines = (LineCollection)series;
                                if (thorough || !lines.m_stat.StatDataValid)
                                {
                                    double maxValue;
                                    double minValue;
                                    if (lines.qpcke(out minValue, out maxValue,
                                                    series.qqffl.m_dMinimum, series.qqffl.m_dMaximum,
                                                    ignoreZeros))
                                    {
                                        seriesMinMax[index].Maximum = maxValue;
                                        seriesMinMax[index].Minimum = minValue;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                                else
                                {
                                    if (lines.m_stat.StatDataValid)
                                    {
                                        seriesMinMax[index].Maximum = lines.m_stat.VisibleYMax;
                                        seriesMinMax[index].Minimum = lines.m_stat.VisibleYMin;
                                        seriesMinMax[index].IsValid = true;
                                    }
                                }
                            }
                            else if (series is ConstantLine)
                            {
                                // A constant line contributes its one value as both minimum and
                                // maximum; a zero value is dropped when zeros are ignored.
                                double lineValue = (series as ConstantLine).m_dValue;
                                if (!ignoreZeros || lineValue != 0)
                                {
                                    seriesMinMax[index].Maximum = lineValue;
                                    seriesMinMax[index].Minimum = lineValue;
                                    seriesMinMax[index].IsValid = true;
                                }
                            }
                        }
                    }
                }
            });
            // The sentinels start inverted, so any real bar value replaces them. If none does,
            // they leave the merged result unchanged.
            double barsMaximum = double.MinValue;
            double barsMinimum = double.MaxValue;

            // Process bar values
            if (m_ownerView.m_listBarSeries != null && m_ownerView.m_listBarSeries.Count > 0)
            {
                // Vertical bars put their values on Y, so only the bars of this axis are measured.
                // For horizontal bars, the bar locations of every visible bar series in the view
                // form the Y extent instead.
                if (m_ownerView.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                {
                    //Min max from bar charts.
                    if (GetBarsMinMaxOfThisYAxis(out barsMinimum, out barsMaximum, ignoreZeros))
                    {
                        barsFound = true;
                    }
                }
                else
                {
                    barsFound = true;
                    if (qqfed.m_viewXY.m_listBarSeries != null)
                    {
                        foreach (BarSeries barSeries in qqfed.m_viewXY.m_listBarSeries)
                        {
                            if (barSeries.m_bVisible)
                            {
                                foreach (BarSeriesValue barValue in barSeries.m_aValues)
                                {
                                    if (barValue.Location < barsMinimum)
                                        barsMinimum = barValue.Location;
                                    if (barsMaximum < barValue.Location)
                                        barsMaximum = barValue.Location;
                                }
                            }
                        }
                    }
                    int startMargin = 0;
                    int endMargin = 0;

                    BarViewOptions barOptions = qqfed.m_viewXY.m_barViewOptions;
                    if (qqfed.m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX axisX in qqfed.m_viewXY.m_listXAxes)
                        {
                            bool hasBars = false;
                            foreach (SeriesBaseXY seriesOfX in qqfed.m_viewXY.GetSeriesOfAxisX(axisX))
                            {
                                if (seriesOfX is BarSeries && seriesOfX.m_bVisible)
                                {
                                    hasBars = true;
                                    break;
                                }
                            }
                            if (hasBars)
                            {
                                if (null != axisX.qqgth)
                                {
                                    int width = 0;
                                    if (barOptions.m_enumStacking == BarsStacking.SideBySide)
                                    {
                                        // Side-by-side stacking makes the pixel margin kdlbm plus
                                        // one spacing between neighbouring kdlbi entries. Example:
                                        // kdlbm 20, three entries and spacing 4 give 28.
                                        width = axisX.qqgth.kdlbm + ((axisX.qqgth.kdlbi.Count - 1) * barOptions.m_iBarSpacing);
                                    }
                                    else
                                    {
                                        width = axisX.qqgth.kdlbm;
                                    }
                                    if (width > startMargin)
                                        startMargin = width;
                                }
                                if (null != axisX.qqgti)
                                {
                                    int width = 0;
                                    if (barOptions.m_enumStacking == BarsStacking.SideBySide)
                                    {
                                        width = axisX.qqgti.kdlbm + ((axisX.qqgti.kdlbi.Count - 1) * barOptions.m_iBarSpacing);
                                    }
                                    else
                                    {
                                        width = axisX.qqgti.kdlbm;
                                    }
                                    if (width > endMargin)
                                        endMargin = width;
                                }
                                // A temporary axis carrying the bar range lets lfmyo convert the
                                // pixel margins into value distances on that range. It is disposed
                                // right away. This runs once per X axis with visible bars, so each
                                // such axis widens the range again.
                                AxisY tempAxis = new AxisY(null);
                                tempAxis.ylogk(m_ownerView);
                                tempAxis.m_dMinimum = barsMinimum;
                                tempAxis.m_dMaximum = barsMaximum;
                                barsMinimum -= qqfed.m_viewXY.lfmyo(tempAxis, 0, startMargin, -1, -1);
                                barsMaximum += qqfed.m_viewXY.lfmyo(tempAxis, 0, endMargin, -1, -1);
                                tempAxis.Dispose();
                            }
                        }
                    }
                }
            }

            // Sequential merge of the valid per-series slots; invalid slots are ignored.
            double minimumValue = double.MaxValue;
            double maximumValue = double.MinValue;
            bool seriesFound = false;
            for (int i = 0; i < seriesCount; ++i)
            {
                if (seriesMinMax[i].IsValid)
                {
                    if (seriesMinMax[i].Maximum > maximumValue)
                    {
                        maximumValue = seriesMinMax[i].Maximum;
                    }
                    if (seriesMinMax[i].Minimum < minimumValue)
                    {
                        minimumValue = seriesMinMax[i].Minimum;
                    }
                    seriesFound = true;
                }
            }

            if (barsFound)
            {
                if (barsMaximum > maximumValue)
                    maximumValue = barsMaximum;
                if (barsMinimum < minimumValue)
                    minimumValue = barsMinimum;
            }

            if (barsFound || seriesFound)
            {
                // A zero-width range is widened. Linear: ±1, so all values at 5 give 4..6.
                // Logarithmic: divided and multiplied by the log base, so 5 with base 10 gives
                // 0.5..50; values below m_cdDIT use m_cdDIT/base..m_cdDIT×base.
                if (minimumValue == maximumValue)
                {
                    if (this.m_scaleType == ScaleType.Linear)
                    {
                        minimumValue -= 1.0;
                        maximumValue += 1.0;
                    }
                    else
                    {
                        if (minimumValue < m_cdDIT)
                        {
                            minimumValue = m_cdDIT / this.m_dLogBase;
                            maximumValue = m_cdDIT * this.m_dLogBase;
                        }
                        else
                        {
                            minimumValue /= m_dLogBase;
                            maximumValue *= m_dLogBase;
                        }
                    }
                }
                // Both sentinels remaining means no value contributed, for example horizontal bars
                // with no values, so false is returned.
                if (maximumValue == double.MinValue && minimumValue == double.MaxValue)
                    return false;
                minimum = minimumValue;
                maximum = maximumValue;
                return true;
            }
            else
                return false;
        }
        #endregion GetDataMinMaxInVisibleRange

        #region FitToData
        internal void FitToData(bool marginInPixels, double marginPercents, int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum)
        {
            scaleChanged = false; // Not changed
            // The old range is kept so that scaleChanged can be decided after SetRange.
            double oldMaximum = m_dMaximum;
            double oldMinimum = m_dMinimum;
            double dataMinimum = 0; // Minimum of data
            double dataMaximum = 0; // Maximum of data
            if (GetDataMinMax(out dataMinimum, out dataMaximum, thorough, ignoreLogZeros, useLimits, limitMinimum, limitMaximum, true))
            {
                // We got the data values.
                if (marginInPixels)
                {
                    // Pixel margin: the range is first set to the data extremes, clamped to the
                    // limits when requested. The margin is then applied by zooming the view.
                    double newMaximum = dataMaximum;
                    double newMinimum = dataMinimum;
                    if (useLimits)
                    {
                        if (newMaximum > limitMaximum)
                            newMaximum = limitMaximum;
                        if (newMinimum < limitMinimum)
                            newMinimum = limitMinimum;
                    }

                    // The sentinels mean no value was found for that end, so the current axis end
                    // is kept instead.
                    if (double.MaxValue == newMinimum)
                        newMinimum = m_dMinimum;
                    if (double.MinValue == newMaximum)
                        newMaximum = m_dMaximum;
                    SetRange(newMinimum, newMaximum);

                    float segmentTop, segmentHeight;
                    GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    // The zoom runs only for a non-zero margin that is less than half the segment
                    // height. Example: height 400 and margin 20 give scaleFactor 360 / 400 = 0.9
                    // around the segment centre.
                    if (marginPixels != 0 && marginPixels * 2 < segmentHeight)
                    {
                        // The X part of the centre is left + width / 2 of the view's qqflk
                        // rectangle; the Y part is the rounded middle of this axis's segment.
                        PointInt center = new PointInt((m_ownerView.qqflk.Left + m_ownerView.qqflk.Left + m_ownerView.qqflk.Width) / 2f, MathRoutines.RoundToInt(segmentTop + segmentHeight / 2));
                        double scaleFactor = (segmentHeight - 2 * marginPixels) / segmentHeight;
                        m_ownerView.lfmyh(center, scaleFactor, false, true, true, false);
                        m_ownerView.oktud();
                    }
                }
                else
                {
                    // Fit by giving percentage as a margin
                    double margin = (marginPercents * (dataMaximum - dataMinimum)) / 100;
                    double newMaximum = dataMaximum + margin;
                    double newMinimum = dataMinimum - margin;
                    if (useLimits)
                    {
                        if (newMaximum > limitMaximum)
                            newMaximum = limitMaximum;
                        if (newMinimum < limitMinimum)
                            newMinimum = limitMinimum;
                    }

                    if (double.MaxValue == newMinimum)
                        newMinimum = m_dMinimum;
                    if (double.MaxValue == newMaximum)
                        newMaximum = m_dMaximum;
                    SetRange(newMinimum, newMaximum);
                }

                // The scale counts as changed only when either end moved by more than m_cdDIT, so
                // rounding noise does not report a change.
                if (m_cdDIT < Math.Abs(oldMaximum - m_dMaximum) || m_cdDIT < Math.Abs(oldMinimum - m_dMinimum))
                {
                    scaleChanged = true; // Scale has changed
                }
            }
        }
        #endregion FitToData

        #region GetBarsMinMaxOfThisYAxis
        /// <summary>
        /// Returns Min and Max of only bars of this axis.
        /// </summary>
        /// <param name="totalMin"></param>
        /// <param name="totalMax"></param>
        /// <param name="ignoreZeros"></param>
        public bool GetBarsMinMaxOfThisYAxis(out double totalMin, out double totalMax, bool ignoreZeros)
        {
            // Only visible BarSeries assigned to this axis count. The sentinels stay in place, and
            // the method returns false, when there is no owner or no such series.
            totalMax = double.MinValue;
            totalMin = double.MaxValue;
            if (m_ownerView == null)
                return false;
            // Which series belongs to the axis
            IList<SeriesBaseXY> seriesList = m_ownerView.GetSeriesOfAxisY(this);
            bool barsFound = false;
            int maxValueCount = 0;
            int valueCount = 0;
            foreach (SeriesBaseXY series in seriesList)
            {
                if (series is BarSeries && series.m_bVisible)
                {
                    barsFound = true;
                    valueCount = (series as BarSeries).m_aValues.Length;
                    if (valueCount > maxValueCount)
                        maxValueCount = valueCount;
                }
            }
            if (!barsFound)
                return false;

            bool groupByLocation = m_ownerView.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation;
            // Stretch-to-sum stacking ignores the values and spans 0 up to the configured stack
            // sum.
            if (m_ownerView.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
            {
                totalMin = 0;
                totalMax = m_ownerView.m_barViewOptions.m_dStackSum;
            }
            else if (m_ownerView.m_barViewOptions.m_enumStacking == BarsStacking.SideBySide)
            {
                // Side by side: each bar reaches base level + value, and the base level is
                // included as a minimum. Example: base 0 with values 3 and -2 gives -2..3. With
                // ByLocation grouping, only bars strictly inside the X axis range count.
                foreach (SeriesBaseXY series in seriesList)
                {
                    if (series is BarSeries && series.m_bVisible)
                    {
                        BarSeries bars = series as BarSeries;
                        for (int count = bars.m_aValues.Length, i = 0; i < count; i++)
                        {
                            if (!ignoreZeros || bars.m_aValues[i].Value != 0)
                            {
                                if (!groupByLocation || (bars.m_aValues[i].Location > bars.qqffl.m_dMinimum && bars.m_aValues[i].Location < bars.qqffl.m_dMaximum))
                                {
                                    if (bars.m_dBaseLevel + bars.m_aValues[i].Value > totalMax)
                                        totalMax = bars.m_dBaseLevel + bars.m_aValues[i].Value;
                                    if (bars.m_dBaseLevel + bars.m_aValues[i].Value < totalMin)
                                        totalMin = bars.m_dBaseLevel + bars.m_aValues[i].Value;
                                    if (bars.m_dBaseLevel < totalMin)
                                        totalMin = bars.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }
            else if (m_ownerView.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
            {
                // Stack: positive and negative parts are summed separately for each value index,
                // so bars stacked upward and downward are measured apart.
                double[] positiveSums = null;
                double[] negativeSums = null;

                // Faster solution.
                if (this.m_listStackedBarGroups != null & groupByLocation)
                {
                    maxValueCount = m_listStackedBarGroups.Count;
                    positiveSums = new double[maxValueCount];
                    negativeSums = new double[maxValueCount];
                    for (int i = 0; i < maxValueCount; i++)
                    {
                        var group = m_listStackedBarGroups[i];
                        int groupCount = group.kdlbi.Count;
                        double positiveSum = 0;
                        double negativeSum = 0;
                        for (int j = 0; j < groupCount; j++)
                        {
                            double value = group.kdlbi[j].Value;
                            if (0 <= value)
                            {
                                positiveSum += value;
                            }
                            else
                            {
                                negativeSum += value;
                            }
                        }
                        positiveSums[i] = positiveSum;
                        negativeSums[i] = negativeSum;
                    }
                }
                else
                {
                    // The series path subtracts each series' base level, and a zero goes into the
                    // negative sum. Example: values 5 and -3 at index 0 with base 0 give +5 and
                    // -3. Both lists grow to the longest series.
                    List<double> positiveList = new List<double>();
                    List<double> negativeList = new List<double>();
                    foreach (SeriesBaseXY series in seriesList)
                    {
                        if (series is BarSeries && series.m_bVisible)
                        {
                            BarSeries bars = series as BarSeries;
                            int count = bars.m_aValues.Length;
                            while (positiveList.Count < count)
                            {
                                positiveList.Add(0);
                                negativeList.Add(0);
                            }
                            for (int i = 0; i < count; i++)
                            {
                                double value = bars.m_aValues[i].Value - bars.m_dBaseLevel;
                                if (0 < value)
                                {
                                    positiveList[i] += value;
                                }
                                else
                                {
                                    negativeList[i] += value;
                                }
                            }
                        }
                    }
                    maxValueCount = positiveList.Count;
                    positiveSums = positiveList.ToArray();
                    negativeSums = negativeList.ToArray();
                }

                // The extremes are the largest positive sum and the smallest negative sum. Because
                // every sum starts at 0, any index makes the maximum ≥ 0 and the minimum ≤ 0.
                for (int i = 0; i < maxValueCount; i++)
                {
                    if (positiveSums[i] > totalMax)
                        totalMax = positiveSums[i];
                    if (negativeSums[i] < totalMin)
                        totalMin = negativeSums[i];
                }
            }
            // True whenever a visible bar series exists, even if no value passed the filters. In
            // that case the sentinels are returned, and GetDataMinMax merges them without effect.
            return barsFound;
        }
        #endregion GetBarsMinMaxOfThisYAxis

        #region FreeDrawData
        internal override void FreeDrawData()
        {
            // Freeing draw data also drops the label formats and the segment cache, and sets qqgrc
            // to -1. The next layout therefore re-measures labels and re-resolves the segment.
            InvalidateLabelFormatCache(); // Free possible auto-format labels related stuff.
            this.m_bSegmentCacheValid = false;
            this.qqgrc = -1f;

            base.FreeDrawData();

            ExtensionsClass.xcxec(this.m_unitsDrawData);
            ExtensionsClass.xcxec(this.m_titleDrawData);
            ExtensionsClass.xcxec(this.m_scaleDrawData);
            ExtensionsClass.xcxec(this.m_axisDrawData);

            if (null != this.m_title)
                this.m_title.FreeDrawData();
            if (null != this.m_units)
                this.m_units.FreeDrawData();

            // The references are nulled after xcxec so that a second FreeDrawData call has nothing
            // left to release.
            this.m_unitsDrawData = null;
            this.m_titleDrawData = null;
            this.m_scaleDrawData = null;
            this.m_axisDrawData = null;
        }
        #endregion FreeDrawData

        #region ValueToCoord
        /// <summary>
        /// ValueToCoord
        /// </summary>
        /// <param name="value"></param>
        /// <param name="useDIP">When true, function returns value in DIP coordinates. When false - pixel coordinates.</param>
        /// <returns></returns>
        public float ValueToCoord(double value, bool useDIP = true)
        {
            // Works in pixels and converts to DIP through PxToDip only when asked.
            float px = ValueToCoordPx(value);
            if (!useDIP)
                return px;
            return Extensions.Extensions.PxToDip(px, true);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal float ValueToCoordRounded(double value)
        {
            float px = ValueToCoordPx(value);
            // Rounds half up. Example: 10.5 becomes 11 and 10.4 becomes 10.
            return (float)Math.Floor(px + 0.5);
        }

        internal float ValueToCoordPx(double value)
        {
            // Returns 0 when there is no owner or the owner has no qqflh.
            if (null == m_ownerView || null == m_ownerView.qqflh)
                return 0;
            float segmentTop, segmentHeight;
            GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            return ValueToCoordInSegment(value, segmentTop, segmentHeight);
        }
        #endregion ValueToCoord

        #region ValuesToCoords
        /// <summary>
        /// Converts multiple values to coordinates (performance is better that the version where values are given as single values).
        /// </summary>
        /// <param name="values">Values.</param>
        /// <param name="useDIP">When true, function returns value in DIP coordinates. When false - pixel coordinates.</param>
        /// <returns></returns>
        public float[] ValuesToCoords(double[] values, bool useDIP = true)
        {
            // Returns null when there is no owner or no qqfed; otherwise each value goes through
            // the same formulas as ValueToCoordInSegment.
            if (null == m_ownerView || null == qqfed)
                return null;
            float segmentTop, segmentHeight;
            GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            return ValuesToCoordsInSegment(values, segmentTop, segmentHeight, useDIP);
        }
        #endregion ValuesToCoords

        #region CoordToValueCore
        /// <summary>
        /// Inverse of ValueToCoordInSegment. Linear example: top 50, height 201, range 0..100 give
        /// scale 0.5, so coordinate 200 yields 0 + (250 − 200) × 0.5 = 25, and reversed yields 100
        /// − 25 = 75. A height of 1 leaves scale 0, so every coordinate returns the minimum (or the
        /// maximum when reversed).
        /// </summary>
        internal double CoordToValueCore(float coordY, float segmentTop, float segmentHeight)
        {
            double scale = 0;
            if (this.m_scaleType == ScaleType.Linear)
            {
                scale = 0;
                if (segmentHeight - 1 != 0)
                    scale = (m_dMaximum - m_dMinimum) / (segmentHeight - 1);
                if (this.m_bReversed == false)
                {
                    return m_dMinimum + (segmentTop + segmentHeight - 1 - coordY) * scale;
                }
                else
                {
                    return m_dMaximum + (segmentTop + segmentHeight - 1 - coordY) * (-scale);
                }
            }
            else
            {
                // Logarithmic: the exponent is interpolated between qqgqp and qqgqo and then
                // raised on m_dLogBase. Example: base 10, exponents 0..3, top 0, height 301,
                // coordinate 100 give exponent 3 × 200 / 300 = 2, so the value is 100.
                double logMinimum = qqgqp;
                double logMaximum = qqgqo;
                double exponent = 1.0;
                if (this.m_bReversed == false)
                {
                    exponent = logMinimum + (logMaximum - logMinimum) * (segmentTop + segmentHeight - 1 - coordY) / (segmentHeight - 1);
                }
                else
                {
                    exponent = (coordY - segmentTop) * (logMaximum - logMinimum) / (segmentHeight - 1d) + logMinimum;
                }
                return Math.Pow(this.m_dLogBase, exponent);
            }
        }
        #endregion CoordToValueCore

        #region CoordsToValuesInSegment
        // Optimized version.
        internal double[] CoordsToValuesInSegment(float[] coordsY, float segmentTop, float segmentHeight, bool useDIP = false)
        {
            // Same formulas as CoordToValueCore, with the linear scale computed once outside the
            // loops. A null array returns null.
            if (coordsY == null)
                return null;
            int count = coordsY.Length;
            double[] values = new double[count];
            // With useDIP true, each input is multiplied by qqfed.dsvbs before the pixel formula,
            // so qqfed must be non-null in that case.
            float dipFactor = useDIP ? qqfed.dsvbs : 1.0f;
            if (this.m_scaleType == ScaleType.Linear)
            {
                double scale = 0;
                if (segmentHeight - 1 != 0)
                    scale = (m_dMaximum - m_dMinimum) / (segmentHeight - 1);
                if (this.m_bReversed == false)
                {
                    for (int i = 0; i < count; i++)
                        values[i] = m_dMinimum + (segmentTop + segmentHeight - 1 - coordsY[i] * dipFactor) * scale;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                        values[i] = m_dMaximum + (segmentTop + segmentHeight - 1 - coordsY[i] * dipFactor) * (-scale);
                }
            }
            else
            {
                double logMinimum = qqgqp;
                double logMaximum = qqgqo;
                double exponent = 1.0f;
                if (this.m_bReversed == false)
                {
                    for (int i = 0; i < count; i++)
                    {
                        exponent = logMinimum + (logMaximum - logMinimum) * (segmentTop + segmentHeight - 1 - coordsY[i] * dipFactor) / (segmentHeight - 1);
                        values[i] = Math.Pow(this.m_dLogBase, exponent);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        exponent = (coordsY[i] * dipFactor - segmentTop) * (logMaximum - logMinimum) / (segmentHeight - 1d) + logMinimum;
                        values[i] = Math.Pow(this.m_dLogBase, exponent);
                    }
                }
            }
            return values;
        }
        #endregion CoordsToValuesInSegment

        #region CalculateAxisWidth
        /// <summary>
        /// Calculates also YAxisTitle's and YAxisUnit's maximum width needed in pixels.
        /// </summary>
        /// <param name="axisLayout"></param>
        /// <param name="measureText">Text measure delegate</param>
        /// <param name="nearSideRatio">Share of the width on the near side of the axis line.</param>
        internal float CalculateAxisWidth(AxisLayout axisLayout, LightningChart.onyai measureText, out double nearSideRatio)
        {
            // Works out the axis width as the largest extent on the near side plus the largest on
            // the far side. Each part (line, ticks with labels, units, title, scale nib) is split
            // by its alignment factor into near = size × f and far = size × (1 − f).
            Alignment titleAlignment = Charting.Alignment.Left;
            Alignment unitsAlignment = Charting.Alignment.Left;
            Alignment majorTickAlignment = Charting.Alignment.Left;
            Alignment minorTickAlignment = Charting.Alignment.Left;
            double titleDistance = 0;
            double unitsDistance = 0;
            float segmentTop;
            float segmentHeight;
            GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            // A segment without height yields width 0 and an even split of 0.5.
            if (segmentHeight <= 0)
            {
                nearSideRatio = 0.5;
                return 0;
            }
            int divisionCount = 0;
            // Called for its effect on qqgql: the first call measures and stores the label height.
            // The returned step is not needed here.
            this.CalculateAutoDivisionStep(segmentHeight, out divisionCount, measureText);

            float labelWidth = 0;
            if (this.m_bLabelsVisible == true)
            {
                // Label width is estimated only when labels are visible; zero also counts as not
                // estimated here.
                if (this.qqgrc <= 0f) // Not yet estimated
                {
                    EstimateMaxLabelWidth(ref this.qqgrc, segmentHeight, measureText);
                }
                labelWidth = this.qqgrc;
            }

            float majorTickLength = 0f;
            float minorTickLength = 0f;
            if (m_majorTickStyle != null)
            {
                majorTickAlignment = m_majorTickStyle.m_enumAlignment;
                if (m_majorTickStyle.m_bVisible == true)
                    majorTickLength = m_majorTickStyle.m_iLineLength;
            }

            // With custom ticks and visible labels, mdksx supplies the major tick length and minor
            // ticks take no space; the minor alignment then stays Left.
            if (0f < labelWidth && this.m_bCustomTicksEnabled == true)
            {
                majorTickLength = this.mdksx();
                minorTickLength = 0f;
            }
            else if (null != m_minorTickStyle)
            {
                minorTickAlignment = m_minorTickStyle.m_enumAlignment;
                if (m_minorTickStyle.m_bVisible == true)
                    minorTickLength = m_minorTickStyle.m_iLineLength;
            }

            float scaleNibWidth = 0f;
            if (null != this.m_scaleNib)
                scaleNibWidth = (float)m_scaleNib.m_size.m_dWidth;

            m_fTitleWidth = 0f;
            if (null != m_title && m_title.m_bVisible == true)
            {
                // A title width below zero means not yet measured. It is measured once with the
                // title's own font and angle, and reused until qqfto is reset.
                if (m_title.qqfto < 0f)
                    m_title.qqfto = AxisBase.mdksy(m_title.m_strTitleText, m_title.qqfeg, m_title.m_dAngle, measureText).Width;
                titleDistance = m_title.m_iDistanceFromAxis;
                m_fTitleWidth = m_title.qqfto; // Store title width for future use
                titleAlignment = ExtensionsClass.xcxet(m_title.m_enumHorizAlign);
            }
            m_fUnitsWidth = 0f;
            if (null != m_units && m_units.m_bVisible == true)
            {
                if (m_units.qqfto < 0f)
                    m_units.qqfto = AxisBase.mdksy(m_units.m_strTitleText, m_units.qqfeg, m_units.m_dAngle, measureText).Width;
                unitsDistance = m_units.m_iDistanceFromAxis;
                m_fUnitsWidth = m_units.qqfto; // Store units width for future use
                unitsAlignment = ExtensionsClass.xcxet(m_units.m_enumHorizAlign);
            }
            
            // Y Axis title auto placement
            bool autoPlacement = false;
            if (axisLayout != null)
            {
                // Auto placement is off when no layout is supplied.
                autoPlacement = axisLayout.m_bYAxisTitleAutoplacement;
            }

            double titleFactor = ExtensionsClass.xcxeq(titleAlignment);
            double unitsFactor = ExtensionsClass.xcxeq(unitsAlignment);
            double majorTickFactor = ExtensionsClass.xcxeq(majorTickAlignment);
            double minorTickFactor = ExtensionsClass.xcxeq(minorTickAlignment);
            double axisFactor = ExtensionsClass.xcxes(m_enumAlignment);

            double axisNear = m_dAxisThickness * axisFactor;
            double axisFar = m_dAxisThickness * (1 - axisFactor);

            double maxTickLength = Math.Max(majorTickLength, minorTickLength);
            double ticksNear, ticksFar;

            // The width of major or minor tick and the label
            if (majorTickAlignment != Charting.Alignment.Center)
            {
                // Non-centred ticks: the gap and label sit beyond the ticks on the side chosen by
                // the major alignment. Assumed example with factor 1, major 5, gap 3 and label 30:
                // ticksNear = 5 + 33 = 38 and ticksFar = 0. With auto placement, the title and
                // units distance follow the same side.
                ticksNear = Math.Max(majorTickLength * majorTickFactor, minorTickLength * minorTickFactor) + (this.m_dLabelTickGap + labelWidth) * majorTickFactor;
                ticksFar = Math.Max(majorTickLength * (1 - majorTickFactor), minorTickLength * (1 - minorTickFactor)) + (this.m_dLabelTickGap + labelWidth) * (1 - majorTickFactor);
                if (autoPlacement == true)
                    titleDistance = unitsDistance = titleFactor * ticksNear + (1 - titleFactor) * ticksFar;
            }
            else
            {
                // Centred ticks reserve the larger of tick length and label width, plus the gap,
                // on both sides, and auto placement sets the title and units distance to 0.
                ticksNear = ticksFar = Math.Max(maxTickLength, (double)labelWidth) + this.m_dLabelTickGap;
                if (autoPlacement == true)
                    titleDistance = unitsDistance = 0d;
            }

            // The width of units
            double unitsNear, unitsFar;
            if (unitsFactor != 0.5)
            {
                // A side-aligned units label adds its width and distance beyond the axis line on
                // its side; a centred one spans factor × width on each side with no distance.
                unitsNear = axisNear + (m_fUnitsWidth + unitsDistance) * unitsFactor;
                unitsFar = axisFar + (m_fUnitsWidth + unitsDistance) * (1 - unitsFactor);
            }
            else
            {
                unitsNear = unitsFar = m_fUnitsWidth * unitsFactor;
            }

            // The width of title
            double titleNear, titleFar;
            if (titleFactor != 0.5)
            {
                // Same split for the title as for the units.
                titleNear = axisNear + (m_fTitleWidth + titleDistance) * titleFactor;
                titleFar = axisFar + (m_fTitleWidth + titleDistance) * (1 - titleFactor);
            }
            else
            {
                titleNear = titleFar = m_fTitleWidth * titleFactor;
            }

            double scaleNibNear = scaleNibWidth * axisFactor;
            double scaleNibFar = scaleNibWidth * (1 - axisFactor);

            // Each side keeps only its widest part, because the parts overlap instead of stacking.
            // Example: near parts 1, 38, 0, 0 and 1.5 with all far parts at most 1.5 give 38 + 1.5
            // = 39.5.
            double nearWidth = Math.Max(Math.Max(Math.Max(Math.Max(axisNear, ticksNear), unitsNear), titleNear), scaleNibNear);
            double farWidth = Math.Max(Math.Max(Math.Max(Math.Max(axisFar, ticksFar), unitsFar), titleFar), scaleNibFar);

            double totalWidth = nearWidth + farWidth;
            nearSideRatio = nearWidth / totalWidth;
            return (float)totalWidth;
        }
        #endregion CalculateAxisWidth

        #region EstimateMaxLabelWidth
        /// <summary>
        /// Grows maxWidth by Math.Max over every label value, so the result is at least the value
        /// passed in. A null or empty set of label values sets it to 0.
        /// </summary>
        private void EstimateMaxLabelWidth(ref float maxWidth, float segmentHeight, LightningChart.onyai measureText)
        {
            SharedFont font = qqgro;
            string numberFormat = m_strLabelsNumberFormat;
            string timeFormat = m_strLabelsTimeFormat;
            string autoFormat = "SegmentedExponential";
            
            // Here the arguments line up with GetLabelValues' numberFormat, timeFormat and
            // autoFormat parameters in the same order.
            double[] labelValues = GetLabelValues(segmentHeight, ref numberFormat, ref timeFormat, ref autoFormat, measureText);
            if (labelValues != null && labelValues.Length > 0)
            {
                // Create temporary label list
                List<string> labels = new List<string>();

                int maxHeight = 0;
                for (int count = labelValues.Length, i = 0; i < count; i++)
                {
                    double value = labelValues[i];
                    // Custom text from mdkst takes precedence, and an empty result falls back to
                    // the formatted value.
                    string label = mdkst(value);
                    if (label == null || label.Length == 0)
                    {
                        label = FormatAxisValue(value, timeFormat, numberFormat, true);
                    }

                    labels.Add(label);
                    SizeFloat size = AxisBase.mdksy(label, font, m_dLabelsAngle, measureText);
                    maxWidth = Math.Max(maxWidth, size.Width);
                    maxHeight = Math.Max(maxHeight, (int)size.Height);
                }

                // End-point labels are measured only when they would be drawn: not suppressed, and
                // PreferEndPointLabelsOverNearbyMajorTick off.
                if (this.m_bEndPointLabelsVisible == true)
                {
                    string endLabel = String.Empty;
                    bool suppressed = false;
                    if (labels.Count > 0)
                    {
                        // The minimum label is suppressed when the first regular label lies within
                        // maxHeight pixels of the minimum's coordinate. Example: minimum at 400
                        // and maxHeight 14: a first label at 390 suppresses it (386 ≤ 390), while
                        // one at 380 does not.
                        float firstCoord = ValueToCoordPx(labelValues[0]);
                        // Label will be suppressed if it is nearly at the first label location
                        suppressed = ValueToCoordPx(m_dMinimum) - maxHeight <= firstCoord;
                    }
                    
                    if (suppressed == false && this.m_bPreferEndPointLabelsOverNearbyMajorTick == false)
                    {
                        endLabel = mdkst(m_dMinimum);
                        if (string.IsNullOrEmpty(endLabel))
                        {
                            // End labels without custom text use the format from mdksu for that
                            // exact value.
                            string format = mdksu(m_dMinimum);
                            endLabel = FormatAxisValue(m_dMinimum, timeFormat, format, true);
                        }
                        
                        maxWidth = Math.Max(maxWidth, AxisBase.mdksy(endLabel, font, m_dLabelsAngle, measureText).Width);
                    }

                    suppressed = false;
                    if (labels.Count > 0)
                    {
                        // The maximum label is suppressed when the last regular label lies within
                        // maxHeight pixels of the maximum's coordinate.
                        float lastCoord = ValueToCoordPx(labelValues[labelValues.Length - 1]);
                        // Label will be suppressed if it is nearly at the last label location
                        suppressed = ValueToCoordPx(m_dMaximum) + maxHeight >= lastCoord;
                    }
                    if (suppressed == false && this.m_bPreferEndPointLabelsOverNearbyMajorTick == false)
                    {
                        endLabel = mdkst(m_dMaximum);
                        if (String.IsNullOrEmpty(endLabel))
                        {
                            string format = mdksu(m_dMaximum);
                            endLabel = FormatAxisValue(m_dMaximum, timeFormat, format, true);
                        }
                        maxWidth = Math.Max(maxWidth, AxisBase.mdksy(endLabel, font, m_dLabelsAngle, measureText).Width);
                    }
                    // End-point checks use ValueToCoordPx, which resolves the segment itself and
                    // does not use the segmentHeight argument.
                    return;
                }
            }
            else
                maxWidth = 0;
        }
        #endregion EstimateMaxLabelWidth

        #region GetLabelValues
        internal double[] GetLabelValues(float segmentHeight, ref string numberFormat, ref string timeFormat, ref string autoFormat, LightningChart.onyai measureText)
        {
            // No change in estimates: keep the existing ones.
            if (null != m_lastLabelValues && null != m_strLastAutoFormat)
            {
                numberFormat = m_strLastNumberFormat;
                timeFormat = m_strLastTimeFormat;
                autoFormat = m_strLastAutoFormat;

                return m_lastLabelValues;
            }

            // There are changes in estimate
            double[] values = null;
            bool logarithmic = this.m_scaleType == ScaleType.Logarithmic;

            // Automatic division spacing applies only to linear scales without custom ticks. With
            // auto-format on, the generated format replaces the time format for Time or DateTime
            // axes and the number format otherwise.
            if (m_bAutoDivSpacing && logarithmic == false && m_bCustomTicksEnabled == false)
            {
                values = GetAutoDivisionValues(segmentHeight, out autoFormat, measureText);
                if (this.m_bAutoFormatLabels == true)
                {
                    if (this.m_valueType == AxisValueType.Time || this.m_valueType == AxisValueType.DateTime)
                    {
                        timeFormat = autoFormat;
                    }
                    else
                        numberFormat = autoFormat;
                }
            }
            else if (m_bCustomTicksEnabled)
            {
                // Custom ticks inside minimum..maximum are kept in list order, and the formats are
                // left as passed in. Example: ticks 5, 50 and 150 with range 0..100 give [5, 50].
                List<CustomAxisTick> ticks = qqgqu;
                int tickCount = ticks.Count;
                double[] tickValues = new double[tickCount];
                double tickValue;
                int valueCount = 0;
                for (int i = 0; i < tickCount; i++)
                {
                    tickValue = ticks[i].m_dValue;
                    if (this.m_dMinimum <= tickValue && tickValue <= this.m_dMaximum)
                    {
                        tickValues[valueCount++] = tickValue;
                    }
                }
                if (valueCount != tickCount)
                {
                    Array.Resize(ref tickValues, valueCount);
                }
                values = tickValues;
            }
            else if (null != m_majorGrid && null != m_majorTickStyle)
            {
                if (logarithmic == true)
                {
                    // Logarithmic labels come from mdksh, and their auto format comes from mdksn.
                    values = mdksh();

                    if (this.m_bAutoFormatLabels == true)
                    {
                        autoFormat = mdksn();

                        if (this.m_valueType == AxisValueType.Time || this.m_valueType == AxisValueType.DateTime)
                        {
                            timeFormat = autoFormat;
                        }
                        else
                            numberFormat = autoFormat;
                    }
                }
                else
                {
                    values = mdksg(m_dMinimum, m_dMaximum, segmentHeight);

                    if (this.m_bAutoFormatLabels == true)
                    {
                        // The auto format follows the average spacing of the generated values,
                        // with at least two counted. Example: 0..100 with six values gives a step
                        // of 20.
                        int valueCount = 2;
                        if (values != null)
                            valueCount = values.Length;
                        if (valueCount < 2)
                            valueCount = 2;
                        double step = 0;
                        mdksl((this.m_dMaximum - this.m_dMinimum) / (valueCount - 1), ref autoFormat, ref step, double.NaN);

                        if (this.m_valueType == AxisValueType.Time || this.m_valueType == AxisValueType.DateTime)
                        {
                            timeFormat = autoFormat;
                        }
                        else
                            numberFormat = autoFormat;
                    }
                }
            }

            // Update cache
            m_lastLabelValues = values;
            m_strLastNumberFormat = numberFormat;
            m_strLastTimeFormat = timeFormat;
            m_strLastAutoFormat = autoFormat;

            return values;
        }
        #endregion GetLabelValues

        #region BeginZoom
        internal void BeginZoom(PointFloat startPoint, PointFloat endPoint)
        {
            if (this.m_bZoomingEnabled == true)
            {
                // The zoom anchors are stored in value units, so later drag updates can keep those
                // values under the pointer.
                qtbcg();

                float viewMinimumCoord = this.ValueToCoordPx(qqgup);
                // Informs if the end range point is a greater number than the start range point
                this.qqgus = (Math.Abs(viewMinimumCoord - endPoint.Y) < Math.Abs(viewMinimumCoord - startPoint.Y));

                this.CoordToValuePx(startPoint.Y, out this.qqgut);
                this.CoordToValuePx(endPoint.Y, out this.qqguu);
            }
        }
        #endregion BeginZoom

        #region UpdateZoom
        internal void UpdateZoom(PointFloat startPoint, PointFloat endPoint, PointFloat currentStart, PointFloat currentEnd)
        {
            if (this.m_bZoomingEnabled == true)
            {
                // The range is measured in exponent space on logarithmic scales, so the zoom ratio
                // scales decades rather than raw values.
                double viewRange; // ViewMaximum - ViewMinimum

                if (this.m_scaleType == ScaleType.Linear)
                    viewRange = this.qqguq - this.qqgup;
                else
                {
                    viewRange = Math.Log(this.qqguq, this.m_dLogBase) - Math.Log(this.qqgup, this.m_dLogBase);
                }

                double startDelta = Math.Abs(startPoint.Y - endPoint.Y);
                double currentDelta = Math.Abs(currentStart.Y - currentEnd.Y);
                // Deltas below one pixel are raised to 1, which avoids division by zero and
                // extreme ratios.
                if (startDelta < 1) startDelta = 1;
                if (currentDelta < 1) currentDelta = 1;
                // The new range width scales with the ratio of the pixel spans. Example: range
                // 100, pointers 50 px apart at start and 100 px apart now give 100 × 0.5 = 50.
                double curViewWorldWidthByStartAndEndDelta = viewRange * (startDelta / currentDelta);

                double graphHeight = this.qqgud.Height;
                float y = 0f;
                // Without a stored graph rectangle, the segment geometry supplies the height and y
                // supplies the top.
                if (graphHeight == 0)
                {
                    float segmentHeight = 0f;
                    this.GetGraphSegmentTopAndHeight(out y, out segmentHeight);
                    graphHeight = segmentHeight;
                }

                if (this.m_scaleType == ScaleType.Linear)
                {
                    // The new minimum is solved so that the anchored value sits exactly under the
                    // current pointer. Example: bottom 400, height 400 and width 50 give scale 8;
                    // value 30 at y 240 yields a minimum of (240 − 400 + 240) / 8 = 10 and a
                    // maximum of 60.
                    double scale = graphHeight / curViewWorldWidthByStartAndEndDelta;
                    if (this.m_bReversed == true)
                    {
                        double ctop = this.qqgud.Top;
                        if (ctop == 0d)
                            ctop = y;
                        if (this.qqgus)
                            this.qqgrd = (ctop + scale * this.qqguu - currentEnd.Y) / scale;
                        else
                            this.qqgrd = (ctop + scale * this.qqgut - currentStart.Y) / scale;
                    }
                    else
                    {
                        double cbottom = this.qqgud.Bottom;
                        if (cbottom == 0d)
                            cbottom = y + graphHeight;
                        if (this.qqgus == true)
                            this.qqgrd = (currentEnd.Y - cbottom + scale * this.qqguu) / scale;
                        else
                            this.qqgrd = (currentStart.Y - cbottom + scale * this.qqgut) / scale;
                    }
                    this.qqgre = this.qqgrd + curViewWorldWidthByStartAndEndDelta;
                }
                else // LOG
                {
                    // Same anchoring as the linear case, worked out on exponents and then raised
                    // on m_dLogBase.
                    double yy;
                    if (this.m_bReversed == true)
                    {
                        double ctop = this.qqgud.Top;
                        if (ctop == 0d)
                            ctop = y;
                        if (this.qqgus)
                            yy = curViewWorldWidthByStartAndEndDelta * (currentEnd.Y - ctop - graphHeight * Math.Log(this.qqguu, m_dLogBase) / curViewWorldWidthByStartAndEndDelta) / -graphHeight;
                        else
                            yy = curViewWorldWidthByStartAndEndDelta * (currentStart.Y - ctop - graphHeight * Math.Log(this.qqgut, m_dLogBase) / curViewWorldWidthByStartAndEndDelta) / -graphHeight;
                    }
                    else
                    {
                        double cbottom = this.qqgud.Bottom;
                        if (cbottom == 0d)
                            cbottom = y + graphHeight;
                        if (this.qqgus)
                            yy = curViewWorldWidthByStartAndEndDelta * (currentEnd.Y - cbottom + graphHeight * Math.Log(this.qqguu, m_dLogBase) / curViewWorldWidthByStartAndEndDelta) / graphHeight;
                        else
                            yy = curViewWorldWidthByStartAndEndDelta * (currentStart.Y - cbottom + graphHeight * Math.Log(this.qqgut, m_dLogBase) / curViewWorldWidthByStartAndEndDelta) / graphHeight;
                    }

                    this.qqgrd = Math.Pow(this.m_dLogBase, yy);
                    this.qqgre = Math.Pow(this.m_dLogBase, yy + curViewWorldWidthByStartAndEndDelta);
                }

                // A maximum at or below the minimum is lifted to minimum + cdMinRange. If that
                // addition does not change the double, as with very large values, mdkrr pads the
                // range instead.
                if (this.qqgre <= this.qqgrd)
                    // Would cause minimum gt maximum
                    this.qqgre = this.qqgrd + cdMinRange;

                if (this.qqgre == this.qqgrd)
                {
                    AxisBase.mdkrr(ref this.qqgrd, ref this.qqgre, true); // Assign specific padding between range
                }
            }
        }
        #endregion UpdateZoom

        #region InvalidateLabelFormatCache
        /// <summary>
        /// Only the format strings are cleared. That is enough to invalidate GetLabelValues, which
        /// requires both m_lastLabelValues and m_strLastAutoFormat to be set.
        /// </summary>
        internal void InvalidateLabelFormatCache()
        {
            // Property of estimation changed --> revalidate on next estimation session
            m_strLastAutoFormat = null;
            m_strLastNumberFormat = null;
            m_strLastTimeFormat = null;
        }
        #endregion InvalidateLabelFormatCache

        #region ToString
        /// <summary>
        /// Makes string from this.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "YAxis";
        }
        #endregion ToString

        #region GetCustomTickValues
        internal double[] GetCustomTickValues(ref bool[] visibilities, ref double[] lengths, ref int[] colors, bool reserved, bool forTicks, ref double maxLength)
        {
            // Returns null, and leaves the ref arrays untouched, when custom ticks are off.
            double[] values = null;
            if (m_bCustomTicksEnabled)
            {
                int colorIndex = 0;
                if (forTicks)
                {
                    // Tick mode keeps visible Tick or TickAndGrid entries inside minimum..maximum.
                    // Each one's color is written twice into consecutive slots. maxLength also
                    // considers out-of-range visible ticks. visibilities stays indexed by original
                    // tick position while values, lengths and colors are compacted.
                    IList<CustomAxisTick> ticks = qqgqw;
                    int tickCount = ticks.Count;
                    double[] tickValues = new double[tickCount];
                    lengths = new double[tickCount];
                    int valueCount = 0;
                    visibilities = new bool[tickCount];
                    colors = new int[tickCount * 2];
                    for (int i = 0; i < tickCount; i++)
                    {
                        visibilities[i] = ticks[i].m_bVisible;
                        if (visibilities[i])
                        {
                            if (ticks[i].m_style == CustomTickStyle.TickAndGrid || ticks[i].m_style == CustomTickStyle.Tick)
                            {
                                lengths[valueCount] = ticks[i].m_iLength;
                                maxLength = Math.Max(lengths[valueCount], maxLength);
                                double tickValue = ticks[i].m_dValue;
                                if (m_dMinimum <= tickValue && tickValue <= m_dMaximum)
                                {
                                    tickValues[valueCount++] = tickValue;
                                    colors[colorIndex] = ticks[i].qqfef.ToArgb();
                                    colors[colorIndex + 1] = colors[colorIndex];
                                    colorIndex += 2;
                                }
                            }
                        }
                    }
                    if (valueCount != tickCount)
                    {
                        Array.Resize(ref tickValues, valueCount);
                        Array.Resize(ref lengths, valueCount);
                        Array.Resize(ref colors, valueCount * 2);
                    }
                    values = tickValues;
                }
                else
                {
                    // Grid mode keeps every tick inside minimum..maximum regardless of visibility
                    // or style. A color is set only for visible Grid or TickAndGrid ticks, so the
                    // others keep 0.
                    List<CustomAxisTick> ticks = qqgqv;
                    int tickCount = ticks.Count;
                    double[] tickValues = new double[tickCount];
                    lengths = new double[tickCount];
                    int valueCount = 0;
                    visibilities = new bool[tickCount];
                    colors = new int[tickCount];
                    for (int i = 0; i < tickCount; i++)
                    {
                        visibilities[i] = ticks[i].m_bVisible;
                        double tickValue = ticks[i].m_dValue;
                        if (m_dMinimum <= tickValue && tickValue <= m_dMaximum)
                        {
                            if (visibilities[i])
                            {
                                if (ticks[i].m_style == CustomTickStyle.TickAndGrid || ticks[i].m_style == CustomTickStyle.Grid)
                                {
                                    colors[valueCount] = ticks[i].qqfef.ToArgb();
                                }
                            }
                            tickValues[valueCount++] = ticks[i].m_dValue;
                        }
                    }
                    if (valueCount != tickCount)
                    {
                        Array.Resize(ref tickValues, valueCount);
                        Array.Resize(ref colors, valueCount);
                    }
                    values = tickValues;
                }
            }
            return values;
        }
        #endregion GetCustomTickValues

        #region GetGridLineColors
        internal int[] GetGridLineColors(PointFloat[] points, int[] colors, bool[] visibilities, Views.ViewXY.ViewXY view, int height, int width, GridOptions gridOptions)
        {
            // Optimized version.
            int[] lineColors = null;
            // Points come in pairs, two per line, so the point count halved must equal the color
            // count; otherwise null is returned.
            if (points == null ||
                colors == null ||
                width <= 0 ||
                height <= 0 ||
                points.Length / 2 != colors.Length)
            {
                return null;
            }
            int pointCount = points.Length;
            int colorIndex = 0;
            float left = 0;
            float right = 0;
            left = view.m_iMarginLeft;
            right = width - view.m_iMarginRight;
            int segmentsPerPattern = 1;
            int patternLength = 5;
            int patternCount = 1;
            // The pattern count is the visible width between the view margins divided by the
            // scaled pattern length, rounded up. Example: width 840 with margins 40 and 40 leaves
            // 760; a Dash pattern at scale 2 is 10 long, giving 76 patterns.
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                segmentsPerPattern = 1;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((right - left) / patternLength);
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                segmentsPerPattern = 1;
                patternLength = 4;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((right - left) / patternLength);
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                segmentsPerPattern = 2;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((right - left) / patternLength);
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                segmentsPerPattern = 1;
                patternLength = 2;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((right - left) / patternLength);
            }
            else
            {
                segmentsPerPattern = 1;
                patternCount = 1;
            }
            // Each line gets segmentCount × 2 entries of its own color. In the Dash example above,
            // that is 152 entries per line.
            int segmentCount = patternCount * segmentsPerPattern;
            int lineCount = pointCount / 2;
            if (lineCount != 0 && lineCount * segmentCount * 2 > 0)
            {
                lineColors = new int[lineCount * segmentCount * 2];
                int color = 0;
                for (int line = 0; line < lineCount; line++)
                {
                    color = colors[line];
                    for (int i = 0; i < segmentCount * 2; i++)
                    {
                        lineColors[colorIndex++] = color;
                    }
                }
            }
            return lineColors;
        }
        #endregion GetGridLineColors

        #region estimate validation
        /// <summary>
        /// Snapshots the alignment and position settings that RestoreEstimationProperties writes
        /// back. A missing title or units object is recorded as Left. Both tick styles must be
        /// non-null here.
        /// </summary>
        private eexkx CreateEstimationCache()
        {
            return new eexkx()
            {
                lvuer = m_title != null ? m_title.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
                lvues = m_units != null ? m_units.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
                lvuet = this.m_enumAlignment,
                lvueu = m_majorTickStyle.m_enumAlignment,
                lvuev = m_minorTickStyle.m_enumAlignment,
                lvuew = m_dPositionInPercents
            };
        }

        /// <summary>
        /// Pairs with RestoreEstimationProperties. Only the first Store after a Restore takes a
        /// snapshot; later Stores keep it.
        /// </summary>
        internal void StoreEstimationProperties()
        {
            // Copy the current graphing properties to the current estimation session
            if (this.m_bEstimationPropertiesTakable)
            {
                this.m_estimationCache = CreateEstimationCache();
            }
            this.m_bEstimationPropertiesTakable = false;
        }

        /// <summary>
        /// Writes the snapshot back and reopens snapshotting, so settings changed in between are
        /// replaced by their stored values.
        /// </summary>
        internal void RestoreEstimationProperties()
        {
            // Apply cached values for the current estimation session
            ApplyEstimationCache(this.m_estimationCache);
            this.m_bEstimationPropertiesTakable = true;
        }

        /// <summary>
        /// Missing title, units or tick style objects are skipped, while the axis alignment and
        /// position are always written.
        /// </summary>
        private void ApplyEstimationCache(eexkx cache)
        {
            // Set the graphing properties according to estimation property cache
            if (m_title != null)
                m_title.m_enumHorizAlign = cache.lvuer;
            if (m_units != null)
                m_units.m_enumHorizAlign = cache.lvues;
            if (m_majorTickStyle != null)
                m_majorTickStyle.m_enumAlignment = cache.lvueu;
            if (m_minorTickStyle != null)
                m_minorTickStyle.m_enumAlignment = cache.lvuev;

            this.m_dPositionInPercents = cache.lvuew;
            this.m_enumAlignment = cache.lvuet;
        }
        #endregion estimate validation

        private void InitializeAxisY()
        {
            // Sets the default axis color through wxpnd, then forces the value type to Number
            // before the child objects are created.
            ChartTools.wxpnd(ref m_axisColorUI, DefaultColors.YAxis, ref qqgqz);

            this.m_valueType = AxisValueType.Number;

            // Each Create method disposes any existing child first, so re-running this method
            // replaces the mini-scale, title and units.
            CreateMiniScale();
            CreateTitle();
            CreateUnits();
        }

        /// <summary>
        /// Constructs the axis.
        /// </summary>
        protected override void Construct()
        {
            // The base part is set up before the Y-specific defaults, so these defaults override
            // any base values.
            base.Construct();
            InitializeAxisY();
        }

        #region Series min max

        /// <summary>
        /// Per-series result slot for GetDataMinMax. An array of this struct starts with IsValid
        /// false in every slot, so series that contribute nothing are skipped in the merge.
        /// </summary>
        internal struct SeriesMinMax
        {
            internal double Minimum;
            internal double Maximum;
            internal bool IsValid;
        }
        #endregion
    }
}
