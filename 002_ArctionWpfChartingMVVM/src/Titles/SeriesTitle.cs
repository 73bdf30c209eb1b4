/*
 * Keeps a bordered, filled text title for a series and holds its placement settings in two forms:
 * plain fields read by the chart code, and WPF dependency properties for bindings. Each property
 * change callback copies the new value into its field only when it differs, then asks for a new
 * layout through DesignOnChartLoaded, so writes that already match the field stop there. Dragging
 * the title, or locking its position, turns a pixel point into X and Y data values. This uses the
 * owner series' axes and falls back to the view's first axes. The Offset point is owned by the
 * title and is disposed when it is replaced or when the title is disposed.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Titles
{    
    #region SeriesTitle
    /// <summary>
    /// Series title class. It's a base class for most of series titles.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Series title class. It's a base class for most of series titles.")]
    public class SeriesTitle : BorderedFilledTitle
    {
        #region fields

        /// <summary>
        /// Mirrors VerticalAlignProperty; the change callback compares against this field to skip a
        /// redundant layout.
        /// </summary>
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;

        /// <summary>
        /// Mirrors HorizontalAlignProperty in the same way as the vertical alignment.
        /// </summary>
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Left;

        /// <summary>
        /// Offset point owned by this title. SetOffset and SetDefaultOffset dispose any replaced
        /// instance, and SetDefaults gives every new title its own (0,0) point.
        /// </summary>
        internal PointIntXY m_offset;

        /// <summary>
        /// Mirrors LimitInsideGraphMarginsProperty; it is true by default both here and in the
        /// registered metadata.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;

        /// <summary>
        /// Mirrors AutoPlacementProperty. Its callback is the only one here that passes 1 rather
        /// than 0 to DesignOnChartLoaded.
        /// </summary>
        internal bool m_bAutoPlacement = true;

        /// <summary>
        /// Mirrors LockAutoPositionProperty. It is set through SetbLockAutoPosition, which also
        /// computes or clears the locked data position.
        /// </summary>
        internal bool m_bLockAutoPosition = false;

        /// <summary>
        /// Marked NonSerialized, so binary serialization skips it and it holds its default value
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        internal AutoPlacementArea _mAutoPlacementUsedArea;

        #endregion

        #region public functions

        /// <summary>
        /// Owner-less constructor, also used by CreateInstanceCore when WPF needs a blank
        /// Freezable.
        /// </summary>
        public SeriesTitle()
            : this(null, LoadedCountMode.DesignOnChartLoaded)
        {

        }

        public SeriesTitle(IChartNode owner)
            : this(owner, LoadedCountMode.DesignOnChartLoaded)
        {

        }

        #endregion

        #region internal functions

        /// <summary>
        /// All public constructors end here. The base is built first, so SetDefaults can then write
        /// both the fields and the dependency properties.
        /// </summary>
        internal SeriesTitle(IChartNode owner, LoadedCountMode P_14)
            : base(owner, P_14)
        {
            SetDefaults();
        }

        /// <summary>
        /// Runs after deserialization and rebuilds m_colorRGBInternal from the deserialized
        /// m_colorUI, so the two color forms agree.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //update internal color
            m_colorRGBInternal = m_colorUI.ToColorRGBRef();
        }


        #endregion

        #region private functions

        /// <summary>
        /// Fields are written first and only then pushed into the dependency properties with
        /// SetCurrentValue. The change callbacks then find the field already equal to the new value
        /// and return without another layout pass. SetCurrentValue, unlike SetValue, leaves any
        /// existing bindings on these properties in place.
        /// </summary>
        void SetDefaults()
        {
            m_bVisible = false;
            m_strTitleText = "Series Title";
            m_dAngle = 0;
            // CalcSetValue sets the internal RGB color and the UI color from the same red value.
            // That value is later converted back to a WPF color for ColorProperty.
            ChartTools.CalcSetValue(ref m_colorRGBInternal, RenderingDefinitions.ColorRD.Red, ref m_colorUI);
            m_enumHorizAlign = AlignmentHorizontal.Left;
            m_enumVertAlign = AlignmentVertical.Center;

            // The offset is created before the mirroring calls, so OffsetProperty also receives
            // the new (0,0) instance.
            SetDefaultOffset();
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(TextProperty, m_strTitleText);
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(ColorProperty, m_colorRGBInternal.ToArgbToColor());
            SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
        }

        /// <summary>
        /// The offset is disposed only on an explicit dispose, but its reference is cleared in both
        /// cases before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //dispose subproperties
                if (m_offset != null) m_offset.Dispose();
            }

            //assign to null to clear reference
            m_offset = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces any existing offset with a fresh (0,0) point owned by this title. Because
        /// m_offset is assigned before SetCurrentValue, OnOffsetChanged sees the same reference and
        /// does not call SetOffset again.
        /// </summary>
        void SetDefaultOffset()
        {
            if (m_offset != null) m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// Lets the base create m_shadow, then turns it into a drop shadow in black at alpha 200,
        /// shifted by 1 in X and Y. As in SetDefaults, the fields are written first and the
        /// matching dependency properties after them.
        /// </summary>
        protected override void CreateShadow()
        {
            base.CreateShadow();

            ChartTools.CalcSetValue(ref m_shadow.m_colorRGBInternal, RenderingDefinitions.ColorRD.FromArgb(200, RenderingDefinitions.ColorRD.Black), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorRGBInternal.ToArgbToColor());
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
        }




        /// <summary>
        /// Disposes the old offset unless the same instance is set again, then adopts the new one
        /// and registers it with this title as caller. A null offset is never kept: it is replaced
        /// by a new (0,0) point, which is also written back to OffsetProperty.
        /// </summary>
        void SetOffset(PointIntXY offset)
        {
            if((m_offset != null) && (m_offset != offset)) m_offset.Dispose();
            m_offset = offset;
            if(m_offset != null) m_offset.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(this);
            else SetDefaultOffset();
        }

        /// <summary>
        /// Locking pins the title at the centre of its last measured rectangle and stores that
        /// centre as data values in m_pCalcLockedPosition. Unlocking sets both stored coordinates
        /// to NaN and clears m_bAutoPlacementFinished, the flag that SetItemDragPosition sets.
        /// </summary>
        void SetbLockAutoPosition(bool locked)
        {
            m_bLockAutoPosition = locked;
            if (m_bLockAutoPosition)
            {
                //this locks text postion
                if (m_rectangleArea != RenderingDefinitions.RectangleRD.Empty)
                {
                    // The computed azimuth shifts are reset to zero before the centre is measured.
                    m_iCalcAzimuthSx = 0;
                    m_iCalcAzimuthSy = 0;

                    m_iCalcAzimuthOx = 0;
                    m_iCalcAzimuthOy = 0;

                    // X centre in pixels is the left edge plus 1 plus half the width, truncated to
                    // int. The Y value computed here is replaced below by a rounded one.
                    m_iCalcDxMeasured = (int)((m_rectangleArea.X + 1) + (m_rectangleArea.Width / 2));
                    m_iCalcDyMeasured = (int)((m_rectangleArea.Y) + (m_rectangleArea.Height / 2));
                    double YdCoord = m_rectangleArea.Y;
                    double HeightD2 = m_rectangleArea.Height / 2d;
                    // The final Y centre uses Math.Round, which rounds halves to even. A top of 10
                    // and height of 7 give 13.5 and so 14; a top of 10 and height of 5 give 12.5
                    // and so 12.
                    m_iCalcDyMeasured = (int)Math.Round(YdCoord + HeightD2);

                    // The same pixel centre is copied into the values used by later placement
                    // calculations.
                    m_iCalcXValueForCalculations = m_iCalcDxMeasured;
                    m_iCalcYValueForCalculations = m_iCalcDyMeasured;
                    
                    // Pixels are converted with the series' own axes. Without one, the view's
                    // first axis is used if a rendering device and an axis list exist; otherwise
                    // the value stays 0. An owner that is not SeriesBaseXY leaves
                    // m_pCalcLockedPosition unchanged.
                    if (m_owner is SeriesBaseXY)
                    {
                        var series = m_owner as SeriesBaseXY;
                        double valueX = 0;
                        double valueY = 0;
                        if (series.m_axisX != null)
                            series.m_axisX.CoordToValue(m_iCalcDxMeasured, out valueX, false, false);
                        else if (ExtensionsClass.HasRenderingDevice(_mRenderingDevice, false) &&
                            (_mRenderingDevice.m_viewXY != null) &&
                            (_mRenderingDevice.m_viewXY.m_listXAxes != null) &&
                            (_mRenderingDevice.m_viewXY.m_listXAxes.Count > 0))
                            _mRenderingDevice.m_viewXY.m_listXAxes[0].CoordToValue(m_iCalcDxMeasured, out valueX, false, false);

                        if (series.m_axisY != null)
                            series.m_axisY.CoordToValue(m_iCalcDyMeasured, out valueY, false);
                        else if (ExtensionsClass.HasRenderingDevice(_mRenderingDevice, false) &&
                            (_mRenderingDevice.m_viewXY != null) &&
                            (_mRenderingDevice.m_viewXY.m_listYAxes != null) &&
                            (_mRenderingDevice.m_viewXY.m_listYAxes.Count > 0))
                            _mRenderingDevice.m_viewXY.m_listYAxes[0].CoordToValue(m_iCalcDyMeasured, out valueY, false);

                        m_pCalcLockedPosition = new Renderer.PointFloat2D(valueX, valueY);
                    }
                }
            }
            else
            {
                m_bAutoPlacementFinished = false;
                m_pCalcLockedPosition = new Renderer.PointFloat2D(double.NaN, double.NaN);
            }
        }


        #endregion

        #region protected functions





        /// <summary>
        /// After the base moves the title, the drop point in pixels is converted to axis values,
        /// with the same axis fallback as SetbLockAutoPosition. The result is stored in
        /// m_pCalcAutoPlacementUsedArea. Auto placement is marked finished on every call, whether
        /// FinalPosition is true or not.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            base.SetItemDragPosition(x, y, FinalPosition);

            m_bAutoPlacementFinished = true;

            if (m_owner is SeriesBaseXY)
            {
                var series = m_owner as SeriesBaseXY;
                double valueX = 0;
                double valueY = 0;
                if (series.m_axisX != null)
                    series.m_axisX.CoordToValue(x, out valueX, false, false);
                else if (ExtensionsClass.HasRenderingDevice(_mRenderingDevice, false) &&
                    (_mRenderingDevice.m_viewXY != null) &&
                    (_mRenderingDevice.m_viewXY.m_listXAxes != null) &&
                    (_mRenderingDevice.m_viewXY.m_listXAxes.Count > 0))
                    _mRenderingDevice.m_viewXY.m_listXAxes[0].CoordToValue(x, out valueX, false, false);

                if (series.m_axisY != null)
                    series.m_axisY.CoordToValue(y, out valueY, false);
                else if (ExtensionsClass.HasRenderingDevice(_mRenderingDevice, false) &&
                    (_mRenderingDevice.m_viewXY != null) &&
                    (_mRenderingDevice.m_viewXY.m_listYAxes != null) &&
                    (_mRenderingDevice.m_viewXY.m_listYAxes.Count > 0))
                    _mRenderingDevice.m_viewXY.m_listYAxes[0].CoordToValue(y, out valueY, false);

                m_pCalcAutoPlacementUsedArea = new PointDouble2D(valueX, valueY);
            }
            else
            {
                // For owners other than SeriesBaseXY this throws, but only after the base move and
                // the finished flag have already been applied.
                throw new Exception("Incorrect m_SeriesParent.SeriesXY_interface_ChartingMVVM: " + m_owner.ToString());
            }
        }

        /// <summary>
        /// Combines the base result with those of the offset and the font, each called with this
        /// title as caller. The result is true if any of them reported a change.
        /// </summary>
        internal override bool CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(IChartNodeInt calledFrom)
        {
            bool bAnyChanges = base.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(calledFrom);

            if (m_offset != null) bAnyChanges |= m_offset.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(this);

            if (m_fontRef != null) bAnyChanges |= m_fontRef.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(this);
            return bAnyChanges;
        }


        #endregion
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        #region DEPENDENCYPROPERTIES
        /// <summary>
        /// Each callback below casts the sender to SeriesTitle and updates the field only when the
        /// value really changed, then requests a layout pass. Writes that already match the field,
        /// such as those from SetDefaults, end at the comparison.
        /// </summary>
        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (AlignmentVertical)e.NewValue;
            if (repeater.m_enumVertAlign != args)
            {
                repeater.m_enumVertAlign = args;
                repeater.DesignOnChartLoaded(0, null);
            }
        }

        internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (AlignmentHorizontal)e.NewValue;
            if (repeater.m_enumHorizAlign != args)
            {
                repeater.m_enumHorizAlign = args;
                repeater.DesignOnChartLoaded(0, null);
            }
        }

        /// <summary>
        /// Offsets are compared by reference. Assigning a different PointIntXY with equal X and Y
        /// still counts as a change and disposes the old instance.
        /// </summary>
        internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (PointIntXY)e.NewValue;
            if ((object)repeater.m_offset != (object)args)
            {
                repeater.SetOffset(args);
                repeater.DesignOnChartLoaded(0, null);
            }
        }

        internal static void OnLimitInsideGraphMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (bool)e.NewValue;
            if (repeater.m_bLimitInsideGraphMargins != args)
            {
                repeater.m_bLimitInsideGraphMargins = args;
                repeater.DesignOnChartLoaded(0, null);
            }
        }

        /// <summary>
        /// Unlike the other callbacks, this passes 1 as the first argument to DesignOnChartLoaded.
        /// </summary>
        internal static void OnAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (bool)e.NewValue;
            if (repeater.m_bAutoPlacement != args)
            {
                repeater.m_bAutoPlacement = args;
                repeater.DesignOnChartLoaded(1, null);
            }
        }

        /// <summary>
        /// The lock goes through SetbLockAutoPosition, so the locked data position is computed or
        /// cleared before the layout pass.
        /// </summary>
        internal static void OnLockAutoPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle)d;
            var args = (bool)e.NewValue;
            if (repeater.m_bLockAutoPosition != args)
            {
                repeater.SetbLockAutoPosition(args);
                repeater.DesignOnChartLoaded(0, null);
            }
        }
        #endregion

        #region BASEPROPERTIES

        /// <summary>
        /// The wrappers below read and write only the dependency properties; the fields are updated
        /// by the change callbacks, not by these setters.
        /// </summary>
        [Description("Gets or sets vertical alignment within Y axis. This is a dependency property.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return (AlignmentVertical)GetValue(SeriesTitle.VerticalAlignProperty);
            }
            set
            {
                SetValue(SeriesTitle.VerticalAlignProperty, value);
            }
        }

        [Description("Gets or sets horizontal alignment within X axis. This is a dependency property.")]
        [DefaultValue(AlignmentHorizontal.Left)]
        public AlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (AlignmentHorizontal)GetValue(SeriesTitle.HorizontalAlignProperty);
            }
            set
            {
                SetValue(SeriesTitle.HorizontalAlignProperty, value);
            }
        }

        /// <summary>
        /// There is no DefaultValue attribute here: the registered default is null, and each
        /// instance gets its own (0,0) point from SetDefaults.
        /// </summary>
        [Description("Gets or sets offset of its aligned position. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)GetValue(SeriesTitle.OffsetProperty);
            }
            set
            {
                SetValue(SeriesTitle.OffsetProperty, value);
            }
        }

        [Description("Gets or sets if limits text inside graph margins area. This is a dependency property.")]
        [DefaultValue(true)]
        public bool LimitInsideGraphMargins
        {
            get
            {
                return (bool)GetValue(SeriesTitle.LimitInsideGraphMarginsProperty);
            }
            set
            {
                SetValue(SeriesTitle.LimitInsideGraphMarginsProperty, value);
            }
        }

        [Description("Gets or sets if place title automatically on chart near the series data. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AutoPlacement
        {
            get
            {
                return (bool)GetValue(SeriesTitle.AutoPlacementProperty);
            }
            set
            {
                SetValue(SeriesTitle.AutoPlacementProperty, value);
            }
        }

        [Description("Gets or sets if lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title. This is a dependency property.")]
        [DefaultValue(false)]
        public bool LockAutoPosition
        {
            get
            {
                return (bool)GetValue(SeriesTitle.LockAutoPositionProperty);
            }
            set
            {
                SetValue(SeriesTitle.LockAutoPositionProperty, value);
            }
        }
        #endregion

        #region DEPENDENCYPROPERTIES

        /// <summary>
        /// The registered defaults match the initial field values and the DefaultValue attributes
        /// on the wrappers.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignProperty =
            DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(SeriesTitle), new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignChanged));

        public static readonly DependencyProperty HorizontalAlignProperty =
            DependencyProperty.Register("HorizontalAlign", typeof(AlignmentHorizontal), typeof(SeriesTitle), new PropertyMetadata(AlignmentHorizontal.Left, OnHorizontalAlignChanged));

        /// <summary>
        /// A null default avoids one PointIntXY being shared as the default of every title;
        /// SetDefaultOffset supplies a separate point for each instance.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(SeriesTitle), new PropertyMetadata(null, OnOffsetChanged));

        public static readonly DependencyProperty LimitInsideGraphMarginsProperty =
            DependencyProperty.Register("LimitInsideGraphMargins", typeof(bool), typeof(SeriesTitle), new PropertyMetadata(true, OnLimitInsideGraphMarginsChanged));

        public static readonly DependencyProperty AutoPlacementProperty =
            DependencyProperty.Register("AutoPlacement", typeof(bool), typeof(SeriesTitle), new PropertyMetadata(true, OnAutoPlacementChanged));

        public static readonly DependencyProperty LockAutoPositionProperty =
           DependencyProperty.Register("LockAutoPosition", typeof(bool), typeof(SeriesTitle), new PropertyMetadata(false, OnLockAutoPositionChanged));
        #endregion

        #region Freezable

        /// <summary>
        /// Freezable cloning calls this for a blank instance. It uses the owner-less constructor,
        /// so the copy starts from the SetDefaults values before WPF copies the properties over.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SeriesTitle();
        }
        #endregion
    }
    #endregion
}
