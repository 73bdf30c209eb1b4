#region Using directives.
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
#endregion

namespace Arction.Wpf.ChartingMVVM.Axes
{
  /// <summary>
  /// Y-axis class.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Y-axis class.")]
  public class AxisY : AxisXYBase
  {
    #region Dependency properties.
    /// <summary>
    /// Identifies the AllowAutoYFit dependency property.
    /// </summary>
    public static readonly DependencyProperty AllowAutoYFitProperty =
      DependencyProperty.Register("AllowAutoYFit"
      , typeof(bool)
      , typeof(AxisY)
      , new PropertyMetadata(true, new PropertyChangedCallback(OnAllowAutoYFitChanged)));

    /// <summary>
    /// Identifies the Position dependency property.
    /// </summary>
    public static readonly DependencyProperty PositionProperty =
      DependencyProperty.Register("Position"
      , typeof(double)
      , typeof(AxisY)
      , new PropertyMetadata(0.0, new PropertyChangedCallback(OnPositionChanged)));

    /// <summary>
    /// Identifies the PositionOffset dependency property.
    /// </summary>
    public static readonly DependencyProperty PositionOffsetProperty =
      DependencyProperty.Register("PositionOffset"
      , typeof(int)
      , typeof(AxisY)
      , new PropertyMetadata(0, new PropertyChangedCallback(OnPositionOffsetChanged)));

    /// <summary>
    /// Identifies the Alignment dependency property.
    /// </summary>
    public static readonly DependencyProperty AlignmentProperty =
      DependencyProperty.Register("Alignment"
      , typeof(AlignmentHorizontal)
      , typeof(AxisY)
      , new PropertyMetadata(AlignmentHorizontal.Left, new PropertyChangedCallback(OnAlignmentChanged)));

    /// <summary>
    /// Identifies the MiniScale dependency property.
    /// </summary>
    public static readonly DependencyProperty MiniScaleProperty =
      DependencyProperty.Register("MiniScale"
      , typeof(MiniScale)
      , typeof(AxisY)
      , new PropertyMetadata(null, new PropertyChangedCallback(OnMiniScaleChanged)));

    /// <summary>
    /// Identifies the PaletteSeries dependency property.
    /// </summary>
    public static readonly DependencyProperty PaletteSeriesProperty =
      DependencyProperty.Register("PaletteSeries"
      , typeof(PointLineSeriesBase)
      , typeof(AxisY)
      , new PropertyMetadata(null, new PropertyChangedCallback(OnPaletteSeriesChanged)));

    /// <summary>
    /// Identifies the UsePalette dependency property.
    /// </summary>
    public static readonly DependencyProperty UsePaletteProperty =
      DependencyProperty.Register("UsePalette"
      , typeof(bool)
      , typeof(AxisY)
      , new PropertyMetadata(true, new PropertyChangedCallback(OnUsePaletteChanged)));

    /// <summary>
    /// Identifies the Title dependency property.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
      DependencyProperty.Register("Title"
      , typeof(AxisYTitle)
      , typeof(AxisY)
      , new PropertyMetadata(null, new PropertyChangedCallback(OnTitleChanged)));

    /// <summary>
    /// Identifies the Units dependency property.
    /// </summary>
    public static readonly DependencyProperty UnitsProperty =
      DependencyProperty.Register("Units"
      , typeof(AxisYTitle)
      , typeof(AxisY)
      , new PropertyMetadata(null, new PropertyChangedCallback(OnUnitsChanged)));

    /// <summary>
    /// Identifies the SegmentIndex dependency property.
    /// </summary>
    public static readonly DependencyProperty SegmentIndexProperty =
      DependencyProperty.Register("SegmentIndex"
      , typeof(int)
      , typeof(AxisY)
      , new PropertyMetadata(0, new PropertyChangedCallback(OnSegmentIndexChanged)));

    /// <summary>
    /// Identifies the YAxisExplicitAutoPlacementSide dependency property.
    /// </summary>
    public static readonly DependencyProperty YAxisExplicitAutoPlacementSideProperty =
      DependencyProperty.Register("ExplicitAutoPlacementSide"
      , typeof(YAxisExplicitAutoPlacementSide)
      , typeof(AxisY)
      , new PropertyMetadata(YAxisExplicitAutoPlacementSide.Left, new PropertyChangedCallback(OnExplicitAutoPlacementSideChanged)));
    #endregion

    #region Public properties.
    /// <summary>
    /// Gets or sets if automatic Y fitting is allowed. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if automatic Y fitting is allowed. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AllowAutoYFit
    {
      get
      {
        return (bool)GetValue(AxisY.AllowAutoYFitProperty);
      }
      set
      {
        SetValue(AxisY.AllowAutoYFitProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets axis placement as percents of the graph width. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis placement as percents of the graph width. This is a dependency property.")]
    [DefaultValue(typeof(double), "100")]
    public double Position
    {
      get
      {
        return (double)GetValue(AxisY.PositionProperty);
      }
      set
      {
        SetValue(AxisY.PositionProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.
    /// </summary>
    [Description("Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.")]
    [DefaultValue(0)]
    public int PositionOffset
    {
      get
      {
        return (int)GetValue(AxisY.PositionOffsetProperty);
      }
      set
      {
        SetValue(AxisY.PositionOffsetProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets axis alignment from its calculated position. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis alignment from its calculated position. This is a dependency property.")]
    [DefaultValue(AlignmentHorizontal.Left)]
    public AlignmentHorizontal Alignment
    {
      get
      {
        return (AlignmentHorizontal)GetValue(AxisY.AlignmentProperty);
      }
      set
      {
        SetValue(AxisY.AlignmentProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets miniatyre scale symbol. This is a dependency property.
    /// </summary>
    [Description("Gets or sets miniatyre scale symbol. This is a dependency property.")]
    public MiniScale MiniScale
    {
      get
      {
        return (MiniScale)GetValue(AxisY.MiniScaleProperty);
      }
      set
      {
        SetValue(AxisY.MiniScaleProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.
    /// </summary>
    [Description("Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.")]
    public PointLineSeriesBase PaletteSeries
    {
      get
      {
        return (PointLineSeriesBase)GetValue(AxisY.PaletteSeriesProperty);
      }
      set
      {
        SetValue(AxisY.PaletteSeriesProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.")]
    public bool UsePalette
    {
      get
      {
        return (bool)GetValue(AxisY.UsePaletteProperty);
      }
      set
      {
        SetValue(AxisY.UsePaletteProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets axis title. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis title. This is a dependency property.")]
    public AxisYTitle Title
    {
      get
      {
        return (AxisYTitle)GetValue(AxisY.TitleProperty);
      }
      set
      {
        SetValue(AxisY.TitleProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets axis units. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis units. This is a dependency property.")]
    public AxisYTitle Units
    {
      get
      {
        return (AxisYTitle)GetValue(AxisY.UnitsProperty);
      }
      set
      {
        SetValue(AxisY.UnitsProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.")]
    [DefaultValue(0)]
    public int SegmentIndex
    {
      get
      {
        return (int)GetValue(AxisY.SegmentIndexProperty);
      }
      set
      {
        SetValue(AxisY.SegmentIndexProperty, value);
      }
    }

    /// <summary>
    /// Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.
    /// </summary>
    [Description("Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.")]
    [DefaultValue(YAxisExplicitAutoPlacementSide.Left)]
    public YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
    {
      get
      {
        return (YAxisExplicitAutoPlacementSide)GetValue(AxisY.YAxisExplicitAutoPlacementSideProperty);
      }
      set
      {
        SetValue(AxisY.YAxisExplicitAutoPlacementSideProperty, value);
      }
    }
    #endregion

    #region Public member variables.
    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal double m_dPositionInPercents = 0.0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal int m_iPositionOffset = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal bool m_bAllowAutoYFit = true;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal MiniScale m_miniScale = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal PointLineSeriesBase xmjpv = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal AlignmentHorizontal m_enumAlignment = AlignmentHorizontal.Left;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal bool m_bUsePalette = true;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal AxisYTitle m_title = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal AxisYTitle m_units = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal int m_iSegmentIndex = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    internal YAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide;
    #endregion

    #region Private unstandard serializable member variables.
    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjpz = -1f;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal Views.ViewXY.ViewXY xmjkg;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal Views.ViewXY.YAxisSegment xmjpw;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal DrawData xmiby;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal DrawData xmibz;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal DrawData xmjmp;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal DrawData xmjpx;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal ryeca xmjoh;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal ryeca xmjoi;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal List<ryeca> xmjpy;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private ryehl m_storedAlignmentState;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private bool m_bAlignmentStateStorable = true;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private int m_iCachedLabelsWidth = -1;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private string m_strCachedFontFamily = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private float m_fCachedFontSize = -1f;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private int m_iCachedFontHeight = -1;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private SharedFontStyle m_cachedFontStyle = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private AxisValueType m_cachedValueType = AxisValueType.DateTime;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    private double m_dCachedLabelsAngle = double.MaxValue;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjqj = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjqk = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjox = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal bool xmjql;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjqm = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal float xmjqn = 0;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal double[] xmjqo = null;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal string xmjqp;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal string xmjqq;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal string xmjqr;

    /// <summary>
    /// This is a privately handled variable.
    /// </summary>
    [NonSerialized]
    internal PointFloat[] xmjqs = null;
    #endregion

    #region Construction & destruction.
    /// <summary>
    /// Constructor.
    /// </summary>
    public AxisY()
      : base()
    {
      Construct();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">Owner.</param>
    public AxisY(Views.ViewXY.ViewXY owner)
      : base(owner)
    {
      xmjkg = owner;

      Construct();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">Owner.</param>
    /// <param name="attachToView">Attach this instance to view when true.</param>
    public AxisY(Views.ViewXY.ViewXY owner, bool attachToView)
      : base(owner)
    {
      xmjkg = owner;

      Construct();

      if (attachToView)
        xmjkg.m_listYAxes.Add(this);
    }

    /// <summary>
    /// This method releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Dispose child managed objects.
        FreeDrawData();
        if (m_miniScale != null) m_miniScale.Dispose();
        if (m_title != null) m_title.Dispose();
        if (m_units != null) m_units.Dispose();
      }

      xmjpv = null;
      m_title = null;
      m_units = null;
      xmjkg = null;
      m_miniScale = null;
      m_strCachedFontFamily = null;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Create axis title.
    /// </summary>
    protected virtual void CreateTitle()
    {
      if (m_title != null)
        m_title.Dispose();
      m_title = new AxisYTitle(this, ryeao.qspkq);

      SetCurrentValue(TitleProperty, m_title);
    }

    /// <summary>
    /// Create axis units.
    /// </summary>
    protected virtual void CreateUnits()
    {
      if (m_units != null)
        m_units.Dispose();
      m_units = new AxisYTitle(this, ryeao.qspkr);

      m_units.m_bVisible = false;
      m_units.m_dAngle = 0;
      ChartTools.xjast(ref m_units.m_colorUI, DefaultColors.srgis, ref m_units.xmhzk);
      m_units.m_shadow.m_style = TextShadowStyle.Off;
      m_units.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
      m_units.m_enumVertAlign = YAxisTitleAlignmentVertical.Top;
      m_units.m_strTitleText = "Units";

      m_units.SetCurrentValue(TitleBase.VisibleProperty, m_units.m_bVisible);
      m_units.SetCurrentValue(TitleBase.AngleProperty, m_units.m_dAngle);
      m_units.SetCurrentValue(TitleBase.ColorProperty, m_units.m_colorUI);
      m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
      m_units.SetCurrentValue(AxisYTitle.HorizontalAlignProperty, m_units.m_enumHorizAlign);
      m_units.SetCurrentValue(AxisYTitle.VerticalAlignProperty, m_units.m_enumVertAlign);
      m_units.SetCurrentValue(TitleBase.TextProperty, m_units.m_strTitleText);

      SetCurrentValue(UnitsProperty, m_units);
    }

    /// <summary>
    /// Create axis scale nib.
    /// </summary>
    protected override void CreateScaleNib()
    {
      base.CreateScaleNib();

      // Default Size for Y-scale.
      m_scaleNib.m_size.m_dHeight = 8;
      m_scaleNib.m_size.m_dWidth = 3;
      m_scaleNib.m_size.esawq();
    }

    /// <summary>
    /// Create miniatyre scale structure.
    /// </summary>
    private void CreateMiniScale()
    {
      if (m_miniScale != null)
        m_miniScale.Dispose();
      m_miniScale = new MiniScale(this);
      m_miniScale.m_bVisible = false;

      m_miniScale.SetCurrentValue(MiniScale.VisibleProperty, m_miniScale.m_bVisible);
      SetCurrentValue(MiniScaleProperty, m_miniScale);
    }

    /// <summary>
    /// Called after the object has been deserialized.
    /// </summary>
    /// <param name="context">The value for streaming context.</param>
    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      xmjpz = -1f;
      m_bAlignmentStateStorable = true;
      m_iCachedLabelsWidth = -1;
      m_fCachedFontSize = -1f;
      m_iCachedFontHeight = -1;
      m_cachedFontStyle = (SharedFontStyle)0;
      m_cachedValueType = AxisValueType.DateTime;
      m_dCachedLabelsAngle = double.MaxValue;

      // The colour field is not serialized directly, so it is rebuilt from the stored colour value
      // after load.
      if (m_units != null)
        m_units.m_colorUI = ExtensionsClass.jdozb(m_units.xmhzk);
    }
    #endregion

    #region Serialization.
    internal override bool yspxo(IChartNodeInt owner)
    {
      bool changed = base.yspxo(owner);

      xmjkg = owner as Views.ViewXY.ViewXY;

      if (m_title != null)
        changed |= m_title.yspxo(this);
      if (m_units != null)
        changed |= m_units.yspxo(this);
      if (m_miniScale != null)
        changed |= m_miniScale.yspxo(this);

      return changed;
    }

    #region Set methods.
    internal override void yspxn(object sender, object value, uint flags, string propertyName)
    {
      kwhwb();

      base.yspxn(sender, value, flags, propertyName);
    }

    private void SetMiniScale(MiniScale miniScale)
    {
      if (m_miniScale != null && m_miniScale != miniScale)
        m_miniScale.Dispose();

      m_miniScale = miniScale;

      if (m_miniScale != null)
        m_miniScale.yspxo(this);
    }

    private void SetTitle(AxisYTitle title)
    {
      if (m_title != null && m_title != title)
        m_title.Dispose();

      m_title = title;

      if (m_title != null)
        m_title.yspxo(this);
    }

    private void SetUnits(AxisYTitle units)
    {
      if (m_units != null && m_units != units)
        m_units.Dispose();

      m_units = units;

      if (m_units != null)
        m_units.yspxo(this);
    }

    private void SetSegmentIndex(int segmentIndex)
    {
      m_iSegmentIndex = segmentIndex;

      if (xmjkg != null && xmjkg.m_axisLayout != null && xmjkg.m_axisLayout.m_listYAxisSegments != null)
      {
        if (0 <= m_iSegmentIndex && m_iSegmentIndex < xmjkg.m_axisLayout.m_listYAxisSegments.Count)
          xmjpw = xmjkg.m_axisLayout.m_listYAxisSegments[m_iSegmentIndex];
        else
          xmjpw = null;
      }
    }
    #endregion

    internal double[] kwhvj(float length, out string format, LightningChart.yvqdy measureText)
    {
      int divisionCount = 1;
      double divisionValue = kwhvl(length, out divisionCount, measureText);
      return dcfev(divisionValue, m_dMinimum, m_dMaximum, out format);
    }

    /// <summary>
    /// Returns the width in pixels needed for the Y labels, measured from the longest of the first
    /// and last label strings. The result is cached against the font family, height, size, style,
    /// value type and label angle. The cache is used only while xmjmc is positive.
    /// </summary>
    internal int kwhvk(bool forceMeasure)
    {
      if (m_strCachedFontFamily == m_labelsFont.Family &&
        m_iCachedFontHeight == m_labelsFont.Height &&
        m_fCachedFontSize == m_labelsFont.Size &&
        m_cachedFontStyle == m_labelsFont.Style &&
        m_cachedValueType == m_valueType &&
        m_dCachedLabelsAngle == m_dLabelsAngle)
      {
        if (0f < xmjmc)
          return m_iCachedLabelsWidth;
      }

      // Without a rendering context or measure delegate, a fixed fallback width of 20 is returned
      // and the cache is left unchanged. forceMeasure skips only the rdxsi check.
      if (xmhzi == null)
        return 20;
      if (xmhzi.m_rd == null)
        return 20;
      if (forceMeasure == false && xmhzi.rdxsi == null)
        return 20;

      string maxLabel = "";
      string minLabel = "";

      // Create Y-axis scale labels.
      GetGraphSegmentTopAndHeight(out float top, out float graphHeight);

      // Get less space between the labels.
      var numberFormat = ryehn.relyo(86486);
      var timeFormat = m_strLabelsTimeFormat;
      var autoFormat = m_strLabelsNumberFormat;
      if (xmjmc < 0)
        MeasureLabelsWidth(ref xmjmc, graphHeight, xmhzi.rdxnq);

      double[] labelValues = kwhvy(graphHeight, ref numberFormat, ref timeFormat, ref autoFormat, xmhzi.rdxnq);
      if (labelValues != null && labelValues.Length != 0)
      {
        double minValue = labelValues[0];
        double maxValue = labelValues[labelValues.Length - 1];
        if (m_valueType == AxisValueType.Number)
        {
          if (m_bAutoFormatLabels)
          {
            maxLabel = FormatAxisValue(maxValue, timeFormat, autoFormat, true);
            minLabel = FormatAxisValue(minValue, timeFormat, autoFormat, true);
          }
          else
          {
            maxLabel = FormatAxisValue(maxValue, timeFormat, numberFormat, true);
            minLabel = FormatAxisValue(minValue, timeFormat, numberFormat, true);
          }
        }
        else if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
        {
          // TimeSpan and DateTime construction throw on out-of-range seconds. In that case the
          // label falls back to DateTime.MaxValue formatted with timeFormat.
          if (0 <= maxValue)
          {
            DateTime maxTime = DateTime.MaxValue;
            try
            {
              var maxSpan = TimeSpan.FromSeconds(maxValue);
              maxTime = new DateTime(maxSpan.Ticks);
            }
            catch { }
            maxLabel = maxTime.ToString(timeFormat);
          }
          else
          {
            // Negative times are formatted as the magnitude with a prefix string. DateTime cannot
            // hold ticks below zero, so the sign has to be added separately.
            DateTime negativeMaxTime = DateTime.MaxValue;
            try
            {
              var negativeMaxSpan = TimeSpan.FromSeconds(-maxValue);
              negativeMaxTime = new DateTime(negativeMaxSpan.Ticks);
            }
            catch { }
            maxLabel = ryehn.relyo(86484) + negativeMaxTime.ToString(timeFormat);
          }

          // Fix for values smaller than "1 January 0001 00:00:00".
          if (0 <= minValue)
          {
            DateTime minTime = DateTime.MaxValue;
            try
            {
              var minSpan = TimeSpan.FromSeconds(minValue);
              minTime = new DateTime(minSpan.Ticks);
            }
            catch { }
            minLabel = minTime.ToString(timeFormat);
          }
          else
          {
            DateTime negativeMinTime = DateTime.MaxValue;
            try
            {
              negativeMinTime = new DateTime(TimeSpan.FromSeconds(-minValue).Ticks);
            }
            catch { }
            minLabel = ryehn.relyo(86484) + negativeMinTime.ToString(timeFormat);
          }
        }
        else
        {
          if (m_bAutoFormatLabels)
          {
            maxLabel = FormatAxisValue(maxValue, timeFormat, autoFormat, true);
            minLabel = FormatAxisValue(minValue, timeFormat, autoFormat, true);
          }
          else
          {
            maxLabel = FormatAxisValue(maxValue, timeFormat, numberFormat, true);
            minLabel = FormatAxisValue(minValue, timeFormat, numberFormat, true);
          }
        }
      }

      // Only the longer of the two strings is measured. It is rotated by the label angle and
      // projected onto the horizontal direction (0,1), then rounded up to whole pixels.
      if (string.IsNullOrEmpty(maxLabel) == false)
      {
        SharpDX.Vector2 direction = new SharpDX.Vector2(0, 1);
        string longestLabel = maxLabel;
        if (minLabel.Length > longestLabel.Length)
          longestLabel = minLabel;
        var labelRect = xmhzi.rdxnq(longestLabel, m_labelsFont);
        var labelExtent = ryedc.rhdlm(labelRect, m_dLabelsAngle, direction);
        m_iCachedLabelsWidth = (int)Math.Ceiling((double)labelExtent);
      }
      else
        m_iCachedLabelsWidth = 0;

      m_strCachedFontFamily = m_labelsFont.Family;
      m_cachedFontStyle = m_labelsFont.Style;
      m_fCachedFontSize = m_labelsFont.Size;
      m_iCachedFontHeight = (int)m_labelsFont.Height;
      m_cachedValueType = m_valueType;
      m_dCachedLabelsAngle = m_dLabelsAngle;

      return m_iCachedLabelsWidth;
    }

    /// <summary>
    /// Returns the value step between auto divisions so that each division is at least one label
    /// extent plus m_dAutoDivSpacePercent. Example: length 200, label extent 20, spacing 50% gives
    /// 30 px per division, count 6, and a range of 0..60 gives a step of 10.
    /// </summary>
    internal double kwhvl(float length, out int divisionCount, LightningChart.yvqdy measureText)
    {
      // xmjln caches the label extent in pixels and is measured only when it is not positive. The
      // final Ceiling after the if/else assigns it on both branches.
      if (xmjln <= 0)
      {
        string format = "";
        double labelValue = 0;
        dcfew((m_dMaximum - m_dMinimum) / m_iGridDivCount, ref format, ref labelValue, double.NaN);

        // Defines distance between divisions .
        var maxRect = measureText(m_dMaximum.ToString(m_strLabelsNumberFormat), m_labelsFont);
        var minRect = measureText(m_dMinimum.ToString(m_strLabelsNumberFormat), m_labelsFont);
        float labelExtent = 0f;
        if (minRect.Height < maxRect.Height)
        {
          labelExtent = ryedc.rhdlm(maxRect, m_dLabelsAngle, new SharpDX.Vector2(0, 1));
          xmjln = (int)Math.Ceiling((double)labelExtent);
        }
        else
          labelExtent = ryedc.rhdlm(minRect, m_dLabelsAngle, new SharpDX.Vector2(0, 1));
        xmjln = (int)Math.Ceiling((double)labelExtent);
      }
      int count = (int)(length / (xmjln * (100 + m_dAutoDivSpacePercent) / 100)); // added minimum limit distance
      double divisionValue;
      // Space for one label or fewer makes the whole range a single division.
      if (count <= 1)
        divisionValue = m_dMaximum - m_dMinimum; // when the range between max and min is less or equal to minimum label limit distance 
      else
        divisionValue = (m_dMaximum - m_dMinimum) / count; // real value between divisions
      // The step is kept positive and at least m_cdDIT, so a zero or reversed range cannot produce
      // a zero or negative step.
      divisionValue = Math.Max(Math.Abs(divisionValue), m_cdDIT);

      divisionCount = count;

      // When the maximum falls on a step boundary, one extra division is counted for the end
      // label.
      if (m_dMaximum % divisionValue <= m_cdDIT)
        divisionCount = divisionCount + 1;
      return divisionValue;
    }

    /// <summary>
    /// Returns value of given coordinate in browser window or view.
    /// </summary>
    /// <param name="coordY">Coordinate.</param>
    /// <param name="value">Value.</param>
    /// <param name="useDIP">Flag stating whether parameters use DIPs or pixels.</param>
    /// <returns>The conversion succeeded.</returns>
    public bool CoordToValue(float coordY, out double value, bool useDIP = true)
    {
      if (useDIP)
        coordY = coordY.DipToPx(false);

      return kwhvm(coordY, out value);
    }

    internal bool kwhvm(float coord, out double value)
    {
      if (xmjkg != null && xmhzi != null)
      {
        GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
        value = kwhvu(coord, segmentTop, segmentHeight);
        return true;
      }

      value = 0;
      return false;
    }

    /// <summary>
    /// Converts an array of coordinates to values.
    /// </summary>
    /// <param name="coordsY">Array of coordinates.</param>
    /// <param name="values">The converted values are stored here on success.</param>
    /// <param name="useDIP">Flag stating whether parameters use DIPs or pixels.</param>
    /// <returns>Success.</returns>
    public bool CoordsToValues(float[] coordsY, out double[] values, bool useDIP = true)
    {
      values = null;
      if (xmjkg == null || xmhzi == null)
        return false;
      if (!GetGraphSegmentTopAndHeight(out float top, out float graphHeight))
        return false;
      values = kwhvv(coordsY, top, graphHeight, useDIP);
      return true;
    }

    internal double kwhvn(float coord, float top, float height)
    {
      return kwhvu(coord, top, height);
    }

    /// <summary>
    /// Maps a value to a pixel row inside a segment whose top edge is top and whose height is
    /// height. The usable span is height - 1, so the minimum lands on the last row and the maximum
    /// lands on top. Example: top 10, height 101, range 0..50 gives 2 px per unit, so value 25 maps
    /// to 10 + 100 - 50 = 60.
    /// </summary>
    internal float kwhvo(double value, float top, float height)
    {
      double pixelsPerUnit = 0;
      if (m_scaleType == ScaleType.Linear)
      {
        // A zero range leaves pixelsPerUnit at 0, so every value collapses onto the bottom row (or
        // onto top when reversed) and nothing divides by zero.
        if (m_dMaximum - m_dMinimum != 0)
          pixelsPerUnit = (height - 1) / (m_dMaximum - m_dMinimum);
        if (m_bReversed)
          return top - (float)((value - m_dMinimum) * (-pixelsPerUnit));
        else
          return top + height - 1f - (float)((value - m_dMinimum) * pixelsPerUnit);
      }
      else
      {
        // The log branch works in exponent space through dcfeu, xmjlr and xmjlq. Nothing guards
        // against xmjlq equal to xmjlr, so the caller must provide a non-empty log range.
        if (m_bReversed)
          return top + (float)((dcfeu(value) - xmjlr) * (height - 1) / (xmjlq - xmjlr));
        else
          return top + height - 1f - (float)((dcfeu(value) - xmjlr) * (height - 1) / (xmjlq - xmjlr));
      }
    }

    /// <summary>
    /// This is the array form of kwhvo with the same formulas. When useDIP is set, each result is
    /// divided by the DPI factor so the coordinates come back in device-independent units. A null
    /// input gives a null result.
    /// </summary>
    internal float[] kwhvp(double[] values, float top, float height, bool useDIP = false)
    {
      if (values == null)
        return null;

      int count = values.Length;
      float[] coords = new float[count];

      double pixelsPerUnit = 0;

      float dpiFactor = useDIP ? DpiHelper.DpiXFactor : 1f;

      if (m_scaleType == ScaleType.Linear)
      {
        if (m_dMaximum - m_dMinimum != 0)
          pixelsPerUnit = (height - 1) / (m_dMaximum - m_dMinimum);
        if (m_bReversed)
        {
          for (int i = 0; i < count; i++)
            coords[i] = (top - (float)((values[i] - m_dMinimum) * (-pixelsPerUnit))) / dpiFactor;
        }
        else
        {
          for (int i = 0; i < count; i++)
            coords[i] = (top + height - 1f - (float)((values[i] - m_dMinimum) * pixelsPerUnit)) / dpiFactor;
        }
      }
      else
      {
        if (m_bReversed)
        {
          for (int i = 0; i < count; i++)
            coords[i] = (top + (float)((dcfeu(values[i]) - xmjlr) * (height - 1) / (xmjlq - xmjlr))) / dpiFactor;
        }
        else
        {
          for (int i = 0; i < count; i++)
            coords[i] = (top + height - 1f - (float)((dcfeu(values[i]) - xmjlr) * (height - 1) / (xmjlq - xmjlr))) / dpiFactor;
        }
      }

      return coords;
    }

    /// <summary>
    /// Outputs graph graphical segment's top coordinate and height.
    /// </summary>
    /// <param name="segmentTop">Output top coordinate of the graph graphical segment. Exists only when the method returns true.</param>
    /// <param name="segmentHeight">Output height of the graph graphical segment. Exists only when the method returns true.</param>
    /// <returns>True if succeeded, false otherwise.</returns>
    public bool GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight)
    {
      // The cached top and height are reused only while xmjql is set and the height is non-zero.
      // FreeDrawData clears xmjql, which forces a new lookup after a layout change.
      if (xmjql && 0 != xmjqm)
      {
        segmentTop = xmjqn;
        segmentHeight = xmjqm;
        return true;
      }

      segmentTop = 0;
      segmentHeight = 0;

      if (xmjkg != null)
      {
        int segmentCount = xmjkg.m_axisLayout != null ? xmjkg.m_axisLayout.m_listYAxisSegments.Count : 0;

        if (xmjkg.m_axisLayout != null && xmjkg.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented && 0 < segmentCount)
        {
          // An index outside the segment list falls back to the last segment. In that case xmjql
          // stays false, so the fallback is looked up again on every call instead of being cached.
          int segmentIndex = m_iSegmentIndex;
          if (segmentIndex < 0 || segmentCount <= segmentIndex)
            segmentIndex = segmentCount - 1;

          segmentTop = xmjqn = xmjkg.m_axisLayout.m_listYAxisSegments[segmentIndex].xmicu;
          segmentHeight = xmjqm = xmjkg.m_axisLayout.m_listYAxisSegments[segmentIndex].xmihh;
          xmjql = (segmentIndex == m_iSegmentIndex);

          return true;
        }
        else
        {
          var graphInfo = xmjkg.xmigi;
          if (graphInfo == null)
            return false;

          // Only the Stacked layout gives each axis its own segment, chosen by its index in
          // m_listYAxes. Every other layout uses index 0, the full graph height. An axis missing
          // from the list gets -1 and the method returns false.
          int axisIndex = 0;
          if (xmjkg.m_axisLayout != null && xmjkg.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
            axisIndex = xmjkg.m_listYAxes != null ? xmjkg.m_listYAxes.IndexOf(this) : -1;

          if (0 <= axisIndex)
          {
            segmentTop = graphInfo.FirstSegmentTop;
            segmentHeight = graphInfo.GraphHeight;

            // Per-axis segment bounds apply only when more than one segment exists and this axis
            // index has a matching segment. Otherwise the whole graph area is used.
            if (1 < graphInfo.SegmentCount && axisIndex < graphInfo.SegmentCount)
            {
              segmentTop = graphInfo.SegmentTops[axisIndex];
              segmentHeight = graphInfo.SegmentBottoms[axisIndex] - segmentTop;
            }

            xmjqn = segmentTop;
            xmjqm = segmentHeight;
            xmjql = true;

            return true;
          }
          else
            return false;
        }
      }
      else
        return false;
    }

    /// <summary>
    /// Fits axis to displayed data using the given margin from data bounds in percents.
    /// </summary>
    /// <param name="marginPercents">Margin in percents.</param>
    /// <param name="scaleChanged">Whether the scale (range) of axis changed.</param>
    /// <param name="thorough">If true, then always calculate minimum and maximum from the data.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
    {
      scaleChanged = false;

      if (ExtensionsClass.jdpbu(xmhzi, false))
        xmhzi.cslqa();

      kwhvr(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, false, 0, 0);

      if (ExtensionsClass.jdpbu(xmhzi, false))
        xmhzi.cslqb(true);
    }

    /// <summary>
    /// Fits axis to displayed data using the given margin from data bounds in percents.
    /// </summary>
    /// <param name="marginPercents">Margin in percents.</param>
    /// <param name="scaleChanged">Whether the scale (range) of axis changed.</param>
    /// <param name="thorough">If true, then always calculate minimum and maximum from the data.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    /// <param name="limitMinimum">Minimum allowed minimum of axis range.</param>
    /// <param name="limitMaximum">Maximum allowed maximum of axis range.</param>
    public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros
      , double limitMinimum, double limitMaximum)
    {
      scaleChanged = false;

      if (ExtensionsClass.jdpbu(xmhzi, false))
        xmhzi.cslqa();

      kwhvr(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

      if (ExtensionsClass.jdpbu(xmhzi, false))
        xmhzi.cslqb(true);
    }

    /// <summary>
    /// Fits axis to displayed data so that graph ends are data bounds plus margin of "marginPixels" pixels.
    /// </summary>
    /// <param name="marginPixels">Margin in pixels.</param>
    /// <param name="scaleChanged">Whether the scale (range) of axis changed.</param>
    /// <param name="thorough">If true, then always calculate minimum and maximum from the data.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
    {
      scaleChanged = false;
      if (xmhzi == null)
        return;
      xmhzi.cslqa();

      kwhvr(true, 0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, false, 0, 0);

      xmhzi.cslqb(true);
    }

    /// <summary>
    /// Fits axis to displayed data so that graph ends are data bounds plus margin of "marginPixels" pixels.
    /// </summary>
    /// <param name="marginPixels">Margin in pixels.</param>
    /// <param name="scaleChanged">Whether the scale (range) of axis changed.</param>
    /// <param name="thorough">If true, then always calculate minimum and maximum from the data.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    /// <param name="limitMinimum">Minimum allowed minimum of axis range.</param>
    /// <param name="limitMaximum">Maximum allowed maximum of axis range.</param>
    public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros
      , double limitMinimum, double limitMaximum)
    {
      scaleChanged = false;
      if (xmhzi == null)
        return;
      xmhzi.cslqa();

      kwhvr(true, 0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

      xmhzi.cslqb(true);
    }

    /// <summary>
    /// Outputs series' minimum and maximum values on Y-axis.
    /// </summary>
    /// <param name="minimum">Output series' minimum value on this Y-axis. Exists only when the method returns true.</param>
    /// <param name="maximum">Output series' maximum value on this Y-axis. Exists only when the method returns true.</param>
    /// <returns>True for success, false otherwise.</returns>
    public bool GetSeriesMinMax(out double minimum, out double maximum)
    {
      return kwhvq(out minimum, out maximum, true, false, false, 0, 0, false);
    }

    /// <summary>
    /// Outputs series' minimum and maximum values on Y-axis.
    /// </summary>
    /// <param name="minimum">Output series' minimum value on this Y-axis. Exists only when the method returns true.</param>
    /// <param name="maximum">Output series' maximum value on this Y-axis. Exists only when the method returns true.</param>
    /// <param name="recalculate">If true, then always try to calculate minimum and maximum. Otherwise use cached values if they are valid.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    /// <param name="useLimits">If true, then use given limit minimum and maximum.</param>
    /// <param name="limitMinimum">Limit minimum.</param>
    /// <param name="limitMaximum">Limit maximum.</param>
    /// <param name="visibleOnly">If set to true, takes series visibility and auto fit inclusion into account, otherwise ignores them.</param>
    /// <returns>True for success, false otherwise.</returns>
    internal bool kwhvq(out double minimum, out double maximum, bool recalculate, bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum
      , bool visibleOnly)
    {
      // Gathers the Y minimum and maximum of every series bound to this axis, plus the bars, and
      // returns false if nothing contributed. Each series type has its own way of getting its
      // range. Cached statistics are used unless recalculate is set or the cache is invalid.
      minimum = 0;
      maximum = 0;

      bool ignoreZeros = false;

      // A log scale with ignoreLogZeros forces recalculation, because cached statistics may
      // include zeros.
      if (m_scaleType == ScaleType.Logarithmic & ignoreLogZeros)
      {
        ignoreZeros = true;
        recalculate = true;
      }

      if (xmjkg == null)
        return false;

      var seriesList = xmjkg.GetSeriesOfAxisY(this);
      int seriesCount = seriesList.Count;
      SeriesRange[] ranges = new SeriesRange[seriesCount];
      bool barsIncluded = false; // Whether bars have been taken into account.
      // Each parallel iteration writes only to its own ranges slot, so no locking is needed.
      // Series that hit none of the branches leave IsValid false and are skipped in the merge.
      Parallel.For(0, seriesCount, ryedd.jsskx, index =>
      {
        var series = seriesList[index];

        if (visibleOnly && series.m_bVisible == false)
          return;
        if (visibleOnly && series.m_bIncludeInAutoFit == false)
          return;
        if (series.xmiaq == null)
          return;
        if (series.xmiar == null)
          return;

        if (series is HighLowSeriesBase)
        {
          var highLow = series as HighLowSeriesBase;
          if (recalculate || !highLow.m_stat.StatDataValid)
          {
            if (highLow.GetMinMaxFromXRange(out double highLowMin, out double highLowMax, highLow.xmiaq.m_dMinimum
              , highLow.xmiaq.m_dMaximum, ignoreZeros))
            {
              ranges[index].Maximum = highLowMax;
              ranges[index].Minimum = highLowMin;
              ranges[index].IsValid = true;
            }

            // For area series the minimum is replaced by the base value, even when the min/max
            // lookup above found nothing. IsValid still depends on that lookup succeeding.
            if (highLow is AreaSeries)
              ranges[index].Minimum = (highLow as AreaSeries).m_dBaseValue;

            return;
          }
          else if (highLow.m_stat.StatDataValid)
          {
            ranges[index].Maximum = highLow.m_stat.VisibleYMax;
            ranges[index].Minimum = highLow.m_stat.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is PointLineSeriesBase)
        {
          var pointLine = series as PointLineSeriesBase;
          if (recalculate || !pointLine.m_stat.StatDataValid)
          {
            var xMaximum = pointLine.xmiaq.m_dMaximum;
            // In sweeping mode the X window is widened by one more full range so that data from
            // the previous sweep pass is also included.
            if (pointLine.xmiaq.m_enumScrollMode == XAxisScrollMode.Sweeping)
              xMaximum += pointLine.xmiaq.m_dMaximum - pointLine.xmiaq.m_dMinimum;

            if (pointLine.DataBreaking.Enabled)
            {
              if (pointLine.GetMinMaxFromXRangeIgnoreValue(out double breakingMin, out double breakingMax, pointLine.xmiaq.m_dMinimum
                , xMaximum, pointLine.DataBreaking.m_dValue))
              {
                ranges[index].Maximum = breakingMax;
                ranges[index].Minimum = breakingMin;
                ranges[index].IsValid = true;

                return;
              }
            }
            else
            {
              if (pointLine.GetMinMaxFromXRange(out double lineMin, out double lineMax, pointLine.xmiaq.m_dMinimum
                , xMaximum, ignoreZeros))
              {
                ranges[index].Maximum = lineMax;
                ranges[index].Minimum = lineMin;
                ranges[index].IsValid = true;

                return;
              }
            }
          }
          else if (pointLine.m_stat.StatDataValid)
          {
            ranges[index].Maximum = pointLine.m_stat.VisibleYMax;
            ranges[index].Minimum = pointLine.m_stat.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is BlockSeriesBase)
        {
          var block = series as BlockSeriesBase;
          var xMaximum = block.xmiaq.m_dMaximum;
          if (block.xmiaq.m_enumScrollMode == XAxisScrollMode.Sweeping)
            xMaximum += block.xmiaq.m_dMaximum - block.xmiaq.m_dMinimum;
          // Block series also recalculate when the cached X window differs from the current one.
          // The result is written back into xmirf. The series offset is added before the result is
          // stored.
          if (recalculate || !block.xmirf.StatDataValid || block.xmirf.VisibleXMin != block.xmiaq.m_dMinimum ||
            block.xmirf.VisibleXMax != xMaximum)
          {
            if (block.GetMinMaxFromXRange(out double blockMin, out double blockMax, block.xmiaq.m_dMinimum
              , xMaximum, ignoreZeros))
            {
              blockMin += block.m_dOffset;
              blockMax += block.m_dOffset;

              ranges[index].Maximum = blockMax;
              ranges[index].Minimum = blockMin;
              ranges[index].IsValid = true;

              block.xmirf.VisibleYMax = blockMax;
              block.xmirf.VisibleYMin = blockMin;
              block.xmirf.VisibleXMin = block.xmiaq.m_dMinimum;
              block.xmirf.VisibleXMax = xMaximum;
              block.xmirf.StatDataValid = true;

              return;
            }
          }
          else if (block.xmirf.StatDataValid)
          {
            ranges[index].Maximum = block.xmirf.VisibleYMax;
            ranges[index].Minimum = block.xmirf.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is IntensityGridSeries)
        {
          var grid = (IntensityGridSeries)series;
          if (ignoreZeros == false ||
            ignoreZeros == true && 0 != grid.m_dYMax)
            ranges[index].Maximum = grid.m_dYMax;
          if (ignoreZeros == false ||
            ignoreZeros == true && 0 != grid.m_dYMin)
            ranges[index].Minimum = grid.m_dYMin;

          ranges[index].IsValid = true;

          return;
        }
        else if (series is IntensityMeshSeries)
        {
          if ((series as IntensityMeshSeries).GetMinimumsAndMaximums(out double meshXMin, out double meshXMax, out double meshYMin, out double meshYMax, out double meshValueMin, out double meshValueMax))
          {
            if (ignoreZeros == false ||
            ignoreZeros == true && 0 != meshYMin)
              ranges[index].Minimum = meshYMin;

            if (ignoreZeros == false ||
            ignoreZeros == true && 0 != meshYMax)
              ranges[index].Maximum = meshYMax;

            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is StockSeries)
        {
          var stock = series as StockSeries;
          if (recalculate || !stock.m_stat.StatDataValid)
          {
            double xMaximum = stock.xmiaq.m_dMaximum;
            if (stock.GetMinMaxFromXRange(out double stockMin, out double stockMax, stock.xmiaq.m_dMinimum, xMaximum
              , ignoreZeros))
            {
              ranges[index].Maximum = stockMax;
              ranges[index].Minimum = stockMin;
              ranges[index].IsValid = true;

              return;
            }
          }
          else if (stock.m_stat.StatDataValid)
          {
            ranges[index].Maximum = stock.m_stat.VisibleYMax;
            ranges[index].Minimum = stock.m_stat.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is PolygonSeries)
        {
          var polygon = series as PolygonSeries;
          if (recalculate || !polygon.xmirf.StatDataValid)
          {
            if (polygon.iiqbg(out double polygonMin, out double polygonMax, series.xmiaq.m_dMinimum, series.xmiaq.m_dMaximum
              , ignoreZeros))
            {
              ranges[index].Maximum = polygonMax;
              ranges[index].Minimum = polygonMin;
              ranges[index].IsValid = true;

              return;
            }
          }
          else if (polygon.xmirf.StatDataValid)
          {
            ranges[index].Maximum = polygon.xmirf.VisibleYMax;
            ranges[index].Minimum = polygon.xmirf.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is LineCollection)
        {
          var lines = series as LineCollection;
          if (recalculate || !lines.m_stat.StatDataValid)
          {
            var found = lines.mvjhv(out double linesMin, out double linesMax, series.xmiaq.m_dMinimum, series.xmiaq.m_dMaximum
              , ignoreZeros);
            if (found)
            {
              ranges[index].Maximum = linesMax;
              ranges[index].Minimum = linesMin;
              ranges[index].IsValid = true;

              return;
            }
          }
          else if (lines.m_stat.StatDataValid)
          {
            ranges[index].Maximum = lines.m_stat.VisibleYMax;
            ranges[index].Minimum = lines.m_stat.VisibleYMin;
            ranges[index].IsValid = true;

            return;
          }
        }
        else if (series is ConstantLine)
        {
          double constantValue = (series as ConstantLine).m_dValue;
          if (ignoreZeros == false ||
            ignoreZeros == true && 0 != constantValue)
          {
            ranges[index].Maximum = constantValue;
            ranges[index].Minimum = constantValue;
            ranges[index].IsValid = true;

            return;
          }
        }
      });

      // Bar limits start at the inverted sentinels MinValue and MaxValue. If no bar values change
      // them, the sentinel check further down returns false.
      double barsMax = double.MinValue;
      double barsMin = double.MaxValue;
      if (xmjkg.m_listBarSeries != null && xmjkg.m_listBarSeries.Count > 0)
      {
        if (xmjkg.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
        {
          if (GetBarsMinMaxOfThisYAxis(out barsMin, out barsMax, ignoreZeros))
            barsIncluded = true;
        }
        else
        {
          // For horizontal bars, the bar locations lie along this axis. The range is then widened
          // by the pixel thickness of the widest bar group below and above, converted to values
          // through a temporary axis that spans the bar range.
          barsIncluded = true;

          // Horizontal bars: locations lie on this axis.
          if (xmhzi.m_viewXY.m_listBarSeries != null)
          {
            foreach (BarSeries bars in xmhzi.m_viewXY.m_listBarSeries)
            {
              if (bars.m_bVisible)
              {
                foreach (BarSeriesValue barValue in bars.m_aValues)
                {
                  if (barValue.Location < barsMin)
                    barsMin = barValue.Location;
                  if (barsMax < barValue.Location)
                    barsMax = barValue.Location;
                }
              }
            }
          }

          int widthBelow = 0;
          int widthAbove = 0;
          BarViewOptions barOptions = xmhzi.m_viewXY.m_barViewOptions;
          if (xmhzi.m_viewXY.m_listXAxes != null)
          {
            foreach (AxisX axisX in xmhzi.m_viewXY.m_listXAxes)
            {
              bool hasVisibleBars = false;
              foreach (SeriesBaseXY seriesOfX in xmhzi.m_viewXY.GetSeriesOfAxisX(axisX))
              {
                if (seriesOfX is BarSeries && seriesOfX.m_bVisible)
                {
                  hasVisibleBars = true;
                  break;
                }
              }

              if (hasVisibleBars)
              {
                if (axisX.xmjoh != null)
                {
                  int width = 0;
                  // With Overlap stacking, the group width also includes the spacing between each
                  // pair of overlapping bars.
                  if (barOptions.m_enumStacking == BarsStacking.Overlap)
                    width = axisX.xmjoh.daptj + (axisX.xmjoh.daptf.Count - 1) * barOptions.m_iBarSpacing;
                  else
                    width = axisX.xmjoh.daptj;
                  if (width > widthBelow)
                    widthBelow = width;
                }
                if (axisX.xmjoi != null)
                {
                  int width = 0;
                  if (barOptions.m_enumStacking == BarsStacking.Overlap)
                    width = axisX.xmjoi.daptj + (axisX.xmjoi.daptf.Count - 1) * barOptions.m_iBarSpacing;
                  else
                    width = axisX.xmjoi.daptj;
                  if (width > widthAbove)
                    widthAbove = width;
                }

                // The temporary axis lets bkiyv convert the pixel widths using the bar range
                // instead of this axis's range. It is disposed right after use.
                AxisY tempAxis = new AxisY(null);
                tempAxis.yspxo(xmjkg);
                tempAxis.m_dMinimum = barsMin;
                tempAxis.m_dMaximum = barsMax;
                barsMin -= xmhzi.m_viewXY.bkiyv(tempAxis, 0, widthBelow, -1, -1d);
                barsMax += xmhzi.m_viewXY.bkiyv(tempAxis, 0, widthAbove, -1, -1d);
                tempAxis.Dispose();
              }
            }
          }
        }
      }

      double dataMin = double.MaxValue; // calculate min
      double dataMax = double.MinValue; // calculate max
      bool dataFound = false; // determines whether is correct data values have been gathered
      for (int i = 0; i < seriesCount; i++)
      {
        if (ranges[i].IsValid == true)
        {
          if (ranges[i].Maximum > dataMax)
            dataMax = ranges[i].Maximum;
          if (ranges[i].Minimum < dataMin)
            dataMin = ranges[i].Minimum;

          dataFound = true;
        }
      }

      // If bars were checked, include their range.
      if (barsIncluded)
      {
        if (barsMax > dataMax)
          dataMax = barsMax;
        if (barsMin < dataMin)
          dataMin = barsMin;
      }

      if (barsIncluded | dataFound)
      {
        // If max == min.
        if (dataMin == dataMax)
        {
          if (m_scaleType == ScaleType.Linear)
          {
            dataMin--;
            dataMax++;
          }
          else
          {
            if (dataMin < m_cdDIT)
            {
              dataMin = m_cdDIT / m_dLogBase;
              dataMax = m_cdDIT * m_dLogBase;
            }
            else
            {
              dataMin /= m_dLogBase;
              dataMax *= m_dLogBase;
            }
          }
        }

        // The sentinels are still in place when the only contributor was bars that had no values.
        if (dataMax == double.MinValue && dataMin == double.MaxValue)
          return false;

        minimum = dataMin;
        maximum = dataMax;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Fits the axis to data bounds with a margin.
    /// </summary>
    /// <param name="usePixels">Margin is set in pixels if true, otherwise percents</param>
    /// <param name="marginPercents">Value of the margin in percents.</param>
    /// <param name="marginPixels">Pixel value in pixels, that is added or subracted from fitting result.
    /// This option is used to combat lacking accuracy in the value-coordinate conversions.</param>
    /// <param name="scaleChanged">Is set false if no scale changed.</param>
    /// <param name="recalculate">If true, then always calculate minimum and maximum from the data.</param>
    /// <param name="ignoreLogZeros">If true, then log zeros are ignored.</param>
    /// <param name="useLimits">If true, then the limits are applied.</param>
    /// <param name="limitMinimum">Minimum value allowed.</param>
    /// <param name="limitMaximum">Maximum value allowed.</param>
    internal void kwhvr(bool usePixels, double marginPercents, int marginPixels, out bool scaleChanged, bool recalculate, bool ignoreLogZeros, bool useLimits
      , double limitMinimum, double limitMaximum)
    {
      // Fits the axis to the data range. In percent mode, the margin is a share of the data span
      // on each side. Example: data 0..100 with 10% gives -10..110. In pixel mode the range is
      // first set to the data exactly, then zoomed out around the centre so that marginPixels
      // remain at each end.
      scaleChanged = false;
      double oldMaximum = m_dMaximum;
      double oldMinimum = m_dMinimum;

      double dataMin = 0; // min from data
      double dataMax = 0; // max from data

      if (kwhvq(out dataMin, out dataMax, recalculate, ignoreLogZeros, useLimits, limitMinimum, limitMaximum, true))
      {
        // Do calculation from full data.
        if (usePixels) // pixels
        {
          double newMaximum = dataMax;
          double newMinimum = dataMin;
          if (useLimits)
          {
            if (newMaximum > limitMaximum)
              newMaximum = limitMaximum;
            if (newMinimum < limitMinimum)
              newMinimum = limitMinimum;
          }

          if (double.MaxValue == newMinimum)
            newMinimum = m_dMinimum;
          if (double.MinValue == newMaximum)
            newMaximum = m_dMaximum;
          SetRange(newMinimum, newMaximum);

          GetGraphSegmentTopAndHeight(out float top, out float height);
          // The pixel margin is applied only while both margins together are smaller than the
          // segment height. Otherwise the zoom factor would be zero or negative.
          if (marginPixels != 0 && 2 * marginPixels < height)
          {
            PointInt center = new PointInt((xmjkg.xmigl.Left + xmjkg.xmigl.Left + xmjkg.xmigl.Width) / 2f
              , (float)MathRoutines.RoundToInt(top + height / 2f));
            // The zoom factor is the fraction of the height that the data should fill. Example:
            // height 200 with a margin of 10 gives 180/200 = 0.9.
            double zoomFactor = (height - 2f * marginPixels) / height;
            xmjkg.bkiyo(center, zoomFactor, false, true, true, false);
            xmjkg.krkgd();
          }
        }
        else // percents
        {
          double margin = marginPercents * (dataMax - dataMin) / 100;
          double newMaximum = dataMax + margin;
          double newMinimum = dataMin - margin;
          if (useLimits)
          {
            if (newMaximum > limitMaximum)
              newMaximum = limitMaximum;
            if (newMinimum < limitMinimum)
              newMinimum = limitMinimum;
          }

          // This guard only catches the MaxValue sentinel, including on the maximum side, unlike
          // the pixel branch.
          if (double.MaxValue == newMinimum)
            newMinimum = m_dMinimum;
          if (double.MaxValue == newMaximum)
            newMaximum = m_dMaximum;
          SetRange(newMinimum, newMaximum);
        }

        // A scale change is reported only when an end moves by more than m_cdDIT, which filters
        // out floating-point noise.
        if (m_cdDIT < Math.Abs(oldMaximum - m_dMaximum) ||
          m_cdDIT < Math.Abs(oldMinimum - m_dMinimum))
          scaleChanged = true;
      }
    }

    /// <summary>
    /// Calculates Y-Axis bars minimums and maximums in case of BarOrientation.Vertical in the given parameters.
    /// Depending on the AInBarStacking stacking either total sum is returned or stacked sums.
    /// Return value denotes whether any bar series was found so that the values had any meaning.
    /// </summary>
    /// <param name="totalMin">Given parameter that will be checked and will contain new minimum.</param>
    /// <param name="totalMax">Given parameter that will be checked and will contain new maximum.</param>
    /// <param name="ignoreZeros">If set to true, bars' value filtration takes place.</param>
    /// <returns>True if the values have any meaning, false otherwise.</returns>
    public bool GetBarsMinMaxOfThisYAxis(out double totalMin, out double totalMax, bool ignoreZeros)
    {
      // Returns vertical-bar limits for this axis that depend on the stacking mode.
      // StackStretchToSum always spans from 0 to the stack sum. Overlap uses each bar's base plus
      // its value, together with the base itself. Stack sums the positive and negative parts at
      // each index separately.
      totalMax = double.MinValue;
      totalMin = double.MaxValue;

      if (xmjkg == null)
        return false;

      var seriesList = xmjkg.GetSeriesOfAxisY(this);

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

      // Determine whether only bars inside graph area are taken into account (true).
      // or also whether outside (false).
      bool insideOnly = xmjkg.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation;

      if (xmjkg.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
      {
        totalMin = 0;
        totalMax = xmjkg.m_barViewOptions.m_dStackSum;
      }
      else if (xmjkg.m_barViewOptions.m_enumStacking == BarsStacking.Overlap)
      {
        foreach (SeriesBaseXY series in seriesList)
        {
          if (series is BarSeries && series.m_bVisible)
          {
            BarSeries bars = series as BarSeries;
            int count = bars.m_aValues.Length;
            for (int i = 0; i < count; i++)
            {
              if (ignoreZeros && bars.m_aValues[i].Value == 0)
                continue;

              if (insideOnly && (bars.m_aValues[i].Location <= bars.xmiaq.m_dMinimum
                || bars.m_aValues[i].Location >= bars.xmiaq.m_dMaximum))
                continue;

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
      else if (xmjkg.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
      {
        maxValueCount = 0;
        double[] positiveSums = null; // positive
        double[] negativeSums = null; // negative
        if (xmjpy != null && insideOnly)
        {
          // Take bars from cache instead.
          maxValueCount = xmjpy.Count;
          positiveSums = new double[maxValueCount];
          negativeSums = new double[maxValueCount];

          for (int i = 0; i < maxValueCount; i++)
          {
            var cached = xmjpy[i];
            int count = cached.daptf.Count;
            double po = 0;
            double ne = 0;
            for (int j = 0; j < count; j++)
            {
              double val = cached.daptf[j].Value;
              if (0 <= val)
                po += val;
              else
                ne += val;
            }
            positiveSums[i] = po;
            negativeSums[i] = ne;
          }
        }
        else
        {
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
                positiveList.Add(0); // po
                negativeList.Add(0); // ne
              }

              for (int i = 0; i < count; i++)
              {
                // In the uncached path the values are measured from the bar base level before
                // being summed. The cached path sums the raw values.
                double val = bars.m_aValues[i].Value - bars.m_dBaseLevel;
                if (0 < val)
                  positiveList[i] += val;
                else
                  negativeList[i] += val;
              }
            }
          }

          maxValueCount = positiveList.Count;
          positiveSums = positiveList.ToArray();
          negativeSums = negativeList.ToArray();
        }

        // Get result from stacked sums.
        for (int i = 0; i < maxValueCount; i++)
        {
          if (positiveSums[i] > totalMax)
            totalMax = positiveSums[i];
          if (negativeSums[i] < totalMin)
            totalMin = negativeSums[i];
        }
      }
      return barsFound;
    }

    /// <summary>
    /// This method releases drawing internal draw data.
    /// </summary>
    internal override void FreeDrawData()
    {
      kwhwb();

      xmjql = false;
      xmjmc = -1;
      base.FreeDrawData();

      ExtensionsClass.jdpbv(xmjpx);
      ExtensionsClass.jdpbv(xmibz);
      ExtensionsClass.jdpbv(xmjmp);
      ExtensionsClass.jdpbv(xmiby);

      if (m_title != null)
        m_title.FreeDrawData();
      if (m_units != null)
        m_units.FreeDrawData();

      xmjpx = null;
      xmibz = null;
      xmjmp = null;
      xmiby = null;
    }

    /// <summary>
    /// Converts given value to coordinate in current axis.
    /// </summary>
    /// <param name="value">Value to convert to coordinate.</param>
    /// <param name="useDIP">Flag stating whether parameters use DIPs or pixels.</param>
    /// <returns>Conversion result.</returns>
    public float ValueToCoord(double value, bool useDIP = true)
    {
      float result = kwhvt(value);

      if (!useDIP)
        return result;

      return result.PxToDip(true);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal float kwhvs(double value)
    {
      return (float)Math.Floor(kwhvt(value) + 0.5);
    }

    internal float kwhvt(double value)
    {
      if (xmjkg == null || xmjkg.xmigi == null)
        return 0;

      GetGraphSegmentTopAndHeight(out float top, out float graphHeight);
      return kwhvo(value, top, graphHeight);
    }

    /// <summary>
    /// Converts an array of values to a float array.
    /// </summary>
    /// <param name="values">Array of values.</param>
    /// <param name="useDIP">Flag stating whether parameters use DIPs or pixels.</param>
    /// <returns>If successful, the converted array is returned. Otherwise, null is returned.</returns>
    public float[] ValuesToCoords(double[] values, bool useDIP = true)
    {
      if (xmjkg == null || xmhzi == null)
        return null;

      GetGraphSegmentTopAndHeight(out float top, out float graphHeight);
      return kwhvp(values, top, graphHeight, useDIP);
    }

    /// <summary>
    /// This is the inverse of kwhvo. The row top + height - 1 maps back to the minimum and the row
    /// top maps back to the maximum. A height of 1 gives unitsPerPixel 0, so every coordinate
    /// returns the minimum, or the maximum when reversed.
    /// </summary>
    internal double kwhvu(float coord, float top, float height)
    {
      if (m_scaleType == ScaleType.Linear)
      {
        double unitsPerPixel = 0;
        if (height - 1 != 0)
          unitsPerPixel = (m_dMaximum - m_dMinimum) / (height - 1);
        if (m_bReversed == false)
          return m_dMinimum + (top + height - 1 - coord) * unitsPerPixel;
        else
          return m_dMaximum + (top + height - 1 - coord) * (-unitsPerPixel);
      }
      else
      {
        double logMinimum = xmjlr;
        double logMaximum = xmjlq;
        double exponent = 1;
        // The log branch has no guard for height 1, so height - 1 is 0 and the exponent becomes
        // infinite or NaN.
        if (m_bReversed == false)
          exponent = logMinimum + (logMaximum - logMinimum) * (top + height - 1 - coord) / (height - 1);
        else
          exponent = (coord - top) * (logMaximum - logMinimum) / (height - 1d) + logMinimum;

        return Math.Pow(m_dLogBase, exponent);
      }
    }

    /// <summary>
    /// This is the array form of kwhvu. Each coordinate is multiplied by the DPI factor before
    /// conversion, which is the reverse of the division done in kwhvp.
    /// </summary>
    internal double[] kwhvv(float[] coords, float top, float height, bool useDIP = false)
    {
      if (coords == null)
        return null;

      int count = coords.Length;
      double[] values = new double[count];

      float dpiFactor = useDIP ? xmhzi.rdxmw : 1;

      if (m_scaleType == ScaleType.Linear)
      {
        double unitsPerPixel = 0;
        if (height - 1 != 0)
          unitsPerPixel = (m_dMaximum - m_dMinimum) / (height - 1);
        if (m_bReversed == false)
        {
          for (int i = 0; i < count; i++)
            values[i] = m_dMinimum + (top + height - 1 - coords[i] * dpiFactor) * unitsPerPixel;
        }
        else
        {
          for (int i = 0; i < count; i++)
            values[i] = m_dMaximum + (top + height - 1 - coords[i] * dpiFactor) * (-unitsPerPixel);
        }
      }
      else
      {
        double logMinimum = xmjlr;
        double logMaximum = xmjlq;
        double exponent = 1;
        if (!m_bReversed)
        {
          for (int i = 0; i < count; i++)
          {
            exponent = logMinimum + (logMaximum - logMinimum) * (top + height - 1 - coords[i] * dpiFactor) / (height - 1);
            values[i] = Math.Pow(m_dLogBase, exponent);
          }
        }
        else
        {
          for (int i = 0; i < count; i++)
          {
            exponent = (coords[i] * dpiFactor - top) * (logMaximum - logMinimum) / (height - 1d) + logMinimum;
            values[i] = Math.Pow(m_dLogBase, exponent);
          }
        }
      }

      return values;
    }

    /// <summary>
    /// Returns the total axis thickness in pixels needed for the line, ticks, labels, title, units
    /// and nib. zeroFraction receives the share of that thickness lying before the axis line.
    /// Example: 30 px before and 10 px after gives a total of 40 and a zeroFraction of 0.75.
    /// </summary>
    internal float kwhvw(AxisLayout layout, LightningChart.yvqdy measureText, out double zeroFraction)
    {
      ChartingMVVM.Alignment titleAlign, unitsAlign, majorAlign, minorAlign;
      titleAlign = unitsAlign = majorAlign = minorAlign = ChartingMVVM.Alignment.Far;
      double titleDistance = 0; // Axis title distance from axis.
      double unitsDistance = 0; // Axis units distance from axis.
      GetGraphSegmentTopAndHeight(out float graphTop, out float graphHeight);
      // A segment with no height reserves no space and places the axis in the middle.
      if (graphHeight <= 0)
      {
        zeroFraction = 0.5;
        return 0;
      }

      int divisionCount = 0;
      kwhvl(graphHeight, out divisionCount, measureText);

      // Labels dimensions.
      float labelsWidth = 0;
      if (m_bLabelsVisible)
      {
        if (xmjmc <= 0)
          MeasureLabelsWidth(ref xmjmc, graphHeight, measureText);
        labelsWidth = xmjmc;
      }

      float majorTickLength = 0; // tick start
      float minorTickLength = 0; // grid start
      if (m_majorTickStyle != null)
      {
        majorAlign = m_majorTickStyle.m_enumAlignment;
        if (m_majorTickStyle.m_bVisible)
          majorTickLength = m_majorTickStyle.m_iLineLength;
      }

      // When custom ticks and labels are visible, the longest custom tick replaces the major tick
      // length and minor ticks are ignored.
      if (labelsWidth > 0f && m_bCustomTicksEnabled)
      {
        majorTickLength = dcffi();
        minorTickLength = 0;
      }
      else if (m_minorTickStyle != null)
      {
        minorAlign = m_minorTickStyle.m_enumAlignment;
        if (m_minorTickStyle.m_bVisible)
          minorTickLength = m_minorTickStyle.m_iLineLength;
      }

      // Scale nib dimension.
      float nibWidth = 0;
      if (m_scaleNib != null)
        nibWidth = (float)m_scaleNib.m_size.m_dWidth;

      xmjqj = 0; // Axis title size.
      if (m_title != null && m_title.m_bVisible)
      {
        // A negative xmiop means the title width has not been measured yet. The measured width is
        // cached on the title.
        if (m_title.xmiop < 0)
        {
          m_title.xmiop = AxisBase.dcffj(m_title.m_strTitleText, m_title.xmhzl, m_title.m_dAngle
            , measureText).Width;
        }
        titleDistance = m_title.m_iDistanceFromAxis;
        xmjqj = m_title.xmiop;
        titleAlign = ExtensionsClass.jdpcm(m_title.m_enumHorizAlign);
      }

      xmjqk = 0; // Axis units size.
      if (m_units != null && m_units.m_bVisible)
      {
        if (m_units.xmiop < 0)
        {
          m_units.xmiop = AxisBase.dcffj(m_units.m_strTitleText, m_units.xmhzl, m_units.m_dAngle, measureText)
            .Width;
        }
        unitsDistance = m_units.m_iDistanceFromAxis;
        xmjqk = m_units.xmiop;
        unitsAlign = ExtensionsClass.jdpcm(m_units.m_enumHorizAlign);
      }

      bool titleAutoPlacement = false;
      if (layout != null)
        titleAutoPlacement = layout.m_bYAxisTitleAutoplacement;

      // Convert parameters to fractions.

      double titleFraction = ExtensionsClass.jdpcj(titleAlign); // Title.
      double unitsFraction = ExtensionsClass.jdpcj(unitsAlign); // Units.
      double majorFraction = ExtensionsClass.jdpcj(majorAlign);
      double minorFraction = ExtensionsClass.jdpcj(minorAlign);
      double axisFraction = ExtensionsClass.jdpcl(m_enumAlignment);

      double thicknessBefore = axisFraction * m_dAxisThickness; // Above zero-value.
      double thicknessAfter = m_dAxisThickness * (1f - axisFraction); // Below zero-value.

      double maxTickLength = Math.Max(majorTickLength, minorTickLength);

      double ticksBefore, ticksAfter;
      // Off-centre ticks split their lengths and the label band according to their alignment
      // fraction. Centred ticks need the same space on both sides. Automatic title placement then
      // sets the title distance just outside the ticks.
      if (majorAlign != ChartingMVVM.Alignment.Center)
      {
        ticksBefore = Math.Max(majorTickLength * majorFraction, minorTickLength * minorFraction) + (m_dLabelTickGap + labelsWidth) * majorFraction;
        ticksAfter = Math.Max(majorTickLength * (1f - majorFraction), minorTickLength * (1f - minorFraction)) +
          (m_dLabelTickGap + labelsWidth) * (1f - majorFraction);
        if (titleAutoPlacement)
          titleDistance = unitsDistance = titleFraction * ticksBefore + (1f - titleFraction) * ticksAfter;
      }
      else
      {
        ticksBefore = ticksAfter = Math.Max(maxTickLength, labelsWidth) + m_dLabelTickGap;
        if (titleAutoPlacement)
          titleDistance = unitsDistance = 0;
      }

      double unitsBefore, unitsAfter;
      // Centred units or titles take half of their own size on each side and ignore the axis
      // thickness and distance.
      if (unitsFraction != 0.5)
      {
        unitsBefore = thicknessBefore + (xmjqk + unitsDistance) * unitsFraction;
        unitsAfter = thicknessAfter + (xmjqk + unitsDistance) * (1f - unitsFraction);
      }
      else
        unitsBefore = unitsAfter = xmjqk * unitsFraction;

      double titleBefore, titleAfter;
      if (titleFraction != 0.5)
      {
        titleBefore = thicknessBefore + (xmjqj + titleDistance) * titleFraction;
        titleAfter = thicknessAfter + (xmjqj + titleDistance) * (1f - titleFraction);
      }
      else
        titleBefore = titleAfter = xmjqj * titleFraction;

      // Include scale nib.

      double nibBefore = nibWidth * axisFraction;
      double nibAfter = nibWidth * (1.0 - axisFraction);

      // Each side is as wide as its widest part, because the parts overlap instead of stacking.
      double totalBefore = Math.Max(Math.Max(Math.Max(Math.Max(thicknessBefore, ticksBefore), unitsBefore), titleBefore), nibBefore);
      double totalAfter = Math.Max(Math.Max(Math.Max(Math.Max(thicknessAfter, ticksAfter), unitsAfter), titleAfter), nibAfter);
      double total = totalBefore + totalAfter;

      zeroFraction = totalBefore / total;

      return (float)total;
    }

    /// <summary>
    /// labelsWidth only grows here, so the caller must reset it before measuring. End-point labels
    /// are counted only when they do not overlap the nearest tick label and end points are not set
    /// to give way to nearby major ticks.
    /// </summary>
    private void MeasureLabelsWidth(ref float labelsWidth, float graphHeight, LightningChart.yvqdy measureText)
    {
      if (m_labelsFontRef.xmhzh == null)
        m_labelsFontRef.yspxo(this);

      SharedFont font = m_labelsFont;
      string numberFormat = m_strLabelsNumberFormat;
      string timeFormat = m_strLabelsTimeFormat;

      // Get less space between the labels.
      var autoFormat = ryehn.relyo(86482);
      double[] labelValues = kwhvy(graphHeight, ref numberFormat, ref timeFormat, ref autoFormat, measureText);
      if (labelValues != null && labelValues.Length != 0)
      {
        List<string> labels = new List<string>();
        int maxLabelHeight = 0;
        for (int count = labelValues.Length, i = 0; i < count; i++)
        {
          double labelValue = labelValues[i];
          string label = dcffe(labelValue);
          if (label == null || label.Length == 0)
            label = FormatAxisValue(labelValue, timeFormat, numberFormat, true);

          labels.Add(label);
          var labelSize = AxisBase.dcffj(label, font, m_dLabelsAngle, measureText);
          labelsWidth = Math.Max(labelsWidth, labelSize.Width);
          maxLabelHeight = Math.Max(maxLabelHeight, (int)labelSize.Height);
        }

        if (m_bEndPointLabelsVisible)
        {
          string endLabel = string.Empty;
          bool overlaps = false;
          if (labels.Count > 0)
          {
            overlaps = kwhvt(m_dMinimum) - maxLabelHeight <=
              kwhvt(labelValues[0]);
          }
          if (overlaps == false && m_bPreferEndPointLabelsOverNearbyMajorTick == false)
          {
            endLabel = dcffe(m_dMinimum);
            if (string.IsNullOrEmpty(endLabel))
            {
              string format = dcfff(m_dMinimum);
              endLabel = FormatAxisValue(m_dMinimum, timeFormat, format, true);
            }
            labelsWidth = Math.Max(labelsWidth, AxisBase.dcffj(endLabel, font
              , m_dLabelsAngle, measureText).Width);
          }
          overlaps = false;
          if (labels.Count > 0)
          {
            overlaps = kwhvt(m_dMaximum) + maxLabelHeight >=
              kwhvt(labelValues[labelValues.Length - 1]);
          }
          if (overlaps == false && m_bPreferEndPointLabelsOverNearbyMajorTick == false)
          {
            endLabel = dcffe(m_dMaximum);
            if (string.IsNullOrEmpty(endLabel))
            {
              string format = dcfff(m_dMaximum);
              endLabel = FormatAxisValue(m_dMaximum, timeFormat, format, true);
            }
            labelsWidth = Math.Max(labelsWidth, AxisBase.dcffj(endLabel, font
              , m_dLabelsAngle, measureText).Width);
          }
        }
      }
      else
        labelsWidth = 0;
    }

    /// <summary>
    /// Returns the label values and formats, cached in xmjqo and xmjqp through xmjqr. kwhwb clears
    /// only the format fields, which is enough to force a rebuild on the next call.
    /// </summary>
    internal double[] kwhvy(float graphHeight, ref string numberFormat, ref string timeFormat, ref string autoFormat
      , LightningChart.yvqdy measureText)
    {
      if (xmjqo != null && xmjqp != null)
      {
        numberFormat = xmjqq;
        timeFormat = xmjqr;
        autoFormat = xmjqp;
        return xmjqo;
      }

      double[] labelValues = null;
      bool logarithmic;

      if (m_scaleType == ScaleType.Logarithmic)
        logarithmic = true;
      else
        logarithmic = false;

      // Get autoscaled labels, autoformatted labels and autoscaled labels, or customly set labels.
      if (m_bAutoDivSpacing && !logarithmic && !m_bCustomTicksEnabled)
      {
        labelValues = kwhvj(graphHeight, out autoFormat, measureText);

        if (m_bAutoFormatLabels)
        {
          if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            timeFormat = autoFormat;
          else
            numberFormat = autoFormat;
        }
      }
      else if (m_bCustomTicksEnabled)
      {
        // Only custom ticks inside the current range are kept. Their order follows the sorted
        // list.
        var customTicks = m_listSortedCustomTicks;
        int tickCount = customTicks.Count;
        double[] tickValues = new double[tickCount];
        double tickValue;
        int resultCount = 0;
        for (int i = 0; i < tickCount; i++)
        {
          tickValue = customTicks[i].m_dValue;
          if (m_dMinimum <= tickValue && tickValue <= m_dMaximum)
            tickValues[resultCount++] = tickValue;
        }
        if (resultCount != tickCount)
          Array.Resize(ref tickValues, resultCount);

        labelValues = tickValues;
      }
      else if (m_majorGrid != null && m_majorTickStyle != null)
      {
        if (logarithmic)
        {
          labelValues = dcfes();

          if (m_bAutoFormatLabels)
          {
            autoFormat = dcfey();

            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
              timeFormat = autoFormat;
            else
              numberFormat = autoFormat;
          }
        }
        else
        {
          labelValues = dcfer(m_dMinimum, m_dMaximum, graphHeight);

          // Get autoformatted labels and matching time format.
          if (m_bAutoFormatLabels)
          {
            // The auto format comes from the step between labels, with a minimum of two labels to
            // avoid dividing by zero.
            int minLabelCount = 2;

            if (null != labelValues)
              minLabelCount = labelValues.Length;

            if (minLabelCount < 2)
              minLabelCount = 2;

            double dummyLabelValue = 0;
            dcfew((m_dMaximum - m_dMinimum) / (minLabelCount - 1), ref autoFormat, ref dummyLabelValue, double.NaN);

            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
              timeFormat = autoFormat;
            else
              numberFormat = autoFormat;
          }
        }
      }

      xmjqo = labelValues;
      xmjqq = numberFormat;
      xmjqr = timeFormat;
      xmjqp = autoFormat;

      return labelValues;
    }

    internal void kwhvz(PointFloat startPoint, PointFloat endPoint)
    {
      if (m_bZoomingEnabled)
      {
        kqjws();

        // Zooming image
        float minimumCoord = kwhvt(xmjpp);

        // Mouse was moved up or down in scaled range.
        if (Math.Abs(minimumCoord - endPoint.Y) < Math.Abs(minimumCoord - startPoint.Y))
          xmjps = true;
        else
          xmjps = false;

        kwhvm(startPoint.Y, out xmjpt);
        kwhvm(endPoint.Y, out xmjpu);
      }
    }

    /// <summary>
    /// Converts a zoom drag into a new range in xmjmd and xmjme. The new span is the pre-zoom span
    /// scaled by the ratio of selection height to area height, and both heights are clamped to at
    /// least 1 pixel.
    /// </summary>
    internal void kwhwa(PointFloat selectionStart, PointFloat selectionEnd, PointFloat areaStart, PointFloat areaEnd)
    {
      if (m_bZoomingEnabled)
      {
        // Calculate scaled, unzoomed area size in unit coordinates.
        double scaledRange;
        if (m_scaleType == ScaleType.Linear)
          scaledRange = xmjpq - xmjpp;
        else
          scaledRange = Math.Log(xmjpq, m_dLogBase) - Math.Log(xmjpp, m_dLogBase);

        // Calculate "images" of the selection background rectangle.
        double selectionSize, areaSize;
        selectionSize = Math.Abs(selectionStart.Y - selectionEnd.Y);
        areaSize = Math.Abs(areaStart.Y - areaEnd.Y);
        if (selectionSize < 1)
          selectionSize = 1;
        if (areaSize < 1)
          areaSize = 1;
        double newRange = scaledRange * (selectionSize / areaSize);

        double areaHeight = xmjpd.Height;
        float top = 0;
        // A zero-height zoom area falls back to the graph segment. The zero edges below fall back
        // to that segment's top as well.
        if (areaHeight == 0)
        {
          float height = 0;
          GetGraphSegmentTopAndHeight(out top, out height);
          areaHeight = height;
        }

        // Take new selection and use it as new axis min-max range.
        if (m_scaleType == ScaleType.Linear)
        {
          double pixelsPerUnit = areaHeight / newRange;
          if (m_bReversed)
          {
            double edge = xmjpd.Top;
            if (edge == 0)
              edge = top;

            if (xmjps)
              xmjmd = (edge + pixelsPerUnit * xmjpu - areaEnd.Y) / pixelsPerUnit;
            else
              xmjmd = (edge + pixelsPerUnit * xmjpt - areaStart.Y) / pixelsPerUnit;
          }
          else
          {
            double edge = xmjpd.Bottom;
            if (edge == 0)
              edge = top + areaHeight;

            if (xmjps)
              xmjmd = (areaEnd.Y - edge + pixelsPerUnit * xmjpu) / pixelsPerUnit;
            else
              xmjmd = (areaStart.Y - edge + pixelsPerUnit * xmjpt) / pixelsPerUnit;
          }

          xmjme = xmjmd + newRange;
        }
        else
        {
          double logMinimum;

          if (m_bReversed)
          {
            double edge = xmjpd.Top;
            if (edge == 0)
              edge = top;
            if (xmjps)
            {
              logMinimum = newRange * (areaEnd.Y - edge
                - areaHeight * Math.Log(xmjpu, m_dLogBase) / newRange) / -areaHeight;
            }
            else
            {
              logMinimum = newRange * (areaStart.Y - edge
                - areaHeight * Math.Log(xmjpt, m_dLogBase) / newRange) / -areaHeight;
            }
          }
          else
          {
            double edge = xmjpd.Bottom;
            if (edge == 0)
              edge = top + areaHeight;
            if (xmjps)
            {
              logMinimum = newRange * (areaEnd.Y - edge
                + areaHeight * Math.Log(xmjpu, m_dLogBase) / newRange) / areaHeight;
            }
            else
            {
              logMinimum = newRange * (areaStart.Y - edge
                + areaHeight * Math.Log(xmjpt, m_dLogBase) / newRange) / areaHeight;
            }
          }

          xmjmd = Math.Pow(m_dLogBase, logMinimum);
          xmjme = Math.Pow(m_dLogBase, logMinimum + newRange);
        }

        // Check some min max relation.
        if (xmjme <= xmjmd)
          xmjme = xmjmd + cdMinRange;

        // If the range between minimum and maximum is too small, enlarge it.
        if (xmjme == xmjmd)
          AxisBase.dcfec(ref xmjmd, ref xmjme, true);
      }
    }

    internal void kwhwb()
    {
      xmjqp = null;
      xmjqq = null;
      xmjqr = null;
    }

    public override string ToString()
    {
      return ryehn.relyo(86480);
    }

    #region New code.
    /// <summary>
    /// Builds arrays of custom tick or grid values within the current range. The tick colour array
    /// has two entries per tick, one per line end. Ticks that are outside the range or hidden are
    /// dropped, and all arrays are trimmed to the same count.
    /// </summary>
    internal double[] kwhwc(ref bool[] visible, ref double[] lengths, ref int[] colors, bool reserved, bool ticks
      , ref double maxLength)
    {
      double[] result = null;

      if (m_bCustomTicksEnabled)
      {
        int colorIndex = 0;
        if (ticks)
        {
          // Ticks.

          IList<CustomAxisTick> sortedCustomTicks = xmjlw;
          int axisTickCount = sortedCustomTicks.Count;
          double[] requestedLabelValues = new double[axisTickCount];
          lengths = new double[axisTickCount];
          int resCnt = 0;
          visible = new bool[axisTickCount];
          colors = new int[axisTickCount * 2];
          for (int tickCounter = 0; tickCounter < axisTickCount; tickCounter++)
          {
            visible[tickCounter] = sortedCustomTicks[tickCounter].m_bVisible;
            if (visible[tickCounter])
            {
              if (sortedCustomTicks[tickCounter].m_style == CustomTickStyle.LabelTickAndGrid
                || sortedCustomTicks[tickCounter].m_style == CustomTickStyle.Tick)
              {
                lengths[resCnt] = sortedCustomTicks[tickCounter].m_iLength;
                maxLength = Math.Max(lengths[resCnt], maxLength);

                double value = sortedCustomTicks[tickCounter].m_dValue;
                if (m_dMinimum <= value && value <= m_dMaximum)
                {
                  requestedLabelValues[resCnt++] = value;
                  colors[colorIndex] = sortedCustomTicks[tickCounter].xmhzk.ToArgb();
                  colors[colorIndex + 1] = colors[colorIndex];
                  colorIndex += 2;
                }
              }
            }
          }

          if (resCnt != axisTickCount)
          {
            Array.Resize(ref requestedLabelValues, resCnt);
            Array.Resize(ref lengths, resCnt);
            Array.Resize(ref colors, resCnt * 2);
          }

          result = requestedLabelValues;
        }
        else
        {
          // Grids.

          IList<CustomAxisTick> sortedCustomGrids = m_listSortedCustomGrids;
          int axisTickCount = sortedCustomGrids.Count;
          double[] requestedGridValues = new double[axisTickCount];
          lengths = new double[axisTickCount];
          int resCnt = 0;
          visible = new bool[axisTickCount];
          colors = new int[axisTickCount];
          for (int gridCounter = 0; gridCounter < axisTickCount; gridCounter++)
          {
            visible[gridCounter] = sortedCustomGrids[gridCounter].m_bVisible;

            double value = sortedCustomGrids[gridCounter].m_dValue;
            if (m_dMinimum <= value && value <= m_dMaximum)
            {
              if (visible[gridCounter])
              {
                if (sortedCustomGrids[gridCounter].m_style == CustomTickStyle.LabelTickAndGrid
                  || sortedCustomGrids[gridCounter].m_style == CustomTickStyle.Grid)
                {
                  colors[resCnt] = sortedCustomGrids[gridCounter].xmhzk.ToArgb();
                }
              }

              requestedGridValues[resCnt++] = sortedCustomGrids[gridCounter].m_dValue;
            }
          }

          if (resCnt != axisTickCount)
          {
            Array.Resize(ref requestedGridValues, resCnt);
            Array.Resize(ref colors, resCnt);
          }

          result = requestedGridValues;
        }
      }

      return result;
    }

    /// <summary>
    /// Expands one colour per grid line into one colour for every vertex of the dash segments
    /// across the plot width. Example: a dash scale of 2 gives a 10 px pattern, so a 400 px width
    /// needs 40 patterns, which is 80 vertices for the line.
    /// </summary>
    internal int[] kwhwd(PointFloat[] points, int[] colors, bool[] visible, Views.ViewXY.ViewXY view, int height
      , int width, GridOptions gridOptions)
    {
      int[] result = null;

      if (points == null || colors == null || width <= 0 || height <= 0)
        return null;

      // Each grid line has two points and one color.
      if (points.Length / 2 != colors.Length)
        return null;

      int pointCount = points.Length;
      int resultIndex = 0;
      float left = 0.0f;
      float right = 0.0f;
      left = (float)view.m_iMarginLeft;
      right = width - view.m_iMarginRight;

      int segmentCount = 1;
      int patternLength = 5;
      int patternCount = 1;

      if (gridOptions.m_enumPattern == LinePattern.Dash)
      {
        segmentCount = 1;
        patternLength *= gridOptions.m_iPatternScale;
        patternCount = (int)Math.Ceiling((double)((right - left) /
          patternLength)); // patterns per grid line.
      }
      else if (gridOptions.m_enumPattern == LinePattern.Dot)
      {
        segmentCount = 1;
        patternLength = 4;
        patternLength *= gridOptions.m_iPatternScale;
        patternCount = (int)Math.Ceiling((double)((right - left) / patternLength));
      }
      else if (gridOptions.m_enumPattern == LinePattern.DashDot)
      {
        segmentCount = 2;
        patternLength *= gridOptions.m_iPatternScale;
        patternCount = (int)Math.Ceiling((double)((right - left) / patternLength));
      }
      else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
      {
        segmentCount = 1;
        patternLength = 2;
        patternLength *= gridOptions.m_iPatternScale;
        patternCount = (int)Math.Ceiling((double)((right - left) / patternLength));
      }
      else
      {
        segmentCount = 1;
        patternCount = 1;
      }

      int segmentsPerLine = patternCount * segmentCount;
      int lineCount = pointCount / 2;

      if (lineCount != 0)
      {
        if (lineCount * segmentsPerLine * 2 > 0)
        {
          result = new int[lineCount * segmentsPerLine * 2];
          int color = 0;
          for (int line = 0; line < lineCount; line++)
          {
            color = colors[line];
            for (int i = 0; i < segmentsPerLine * 2; i++)
            {
              result[resultIndex++] = color;
            }
          }
        }
      }

      return result;
    }
    #endregion

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    private ryehl GetAlignmentState()
    {
      ryehl state = new ryehl();
      state.kscmo = m_title != null ? m_title.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Right;
      state.kscmp = m_units != null ? m_units.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Right;
      state.kscmq = m_enumAlignment;
      state.kscmr = m_majorTickStyle.m_enumAlignment;
      state.kscms = m_minorTickStyle.m_enumAlignment;
      state.kscmt = m_dPositionInPercents;
      return state;
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal void kwhwf()
    {
      // Only the first call stores the state, and kwhwg must run before a new one can be stored.
      // Repeated calls therefore keep the original alignment.
      if (m_bAlignmentStateStorable)
        m_storedAlignmentState = GetAlignmentState();
      m_bAlignmentStateStorable = false;
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal void kwhwg()
    {
      ApplyAlignmentState(m_storedAlignmentState);
      m_bAlignmentStateStorable = true;
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    private void ApplyAlignmentState(ryehl state)
    {
      if (m_title != null)
        m_title.m_enumHorizAlign = state.kscmo;
      if (m_units != null)
        m_units.m_enumHorizAlign = state.kscmp;
      if (m_majorTickStyle != null)
        m_majorTickStyle.m_enumAlignment = state.kscmr;
      if (m_minorTickStyle != null)
        m_minorTickStyle.m_enumAlignment = state.kscms;

      m_dPositionInPercents = state.kscmt;
      m_enumAlignment = state.kscmq;
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    private void InitializeAxisY()
    {
      ChartTools.xjast(ref m_axisColorUI, DefaultColors.srgip, ref xmjlz);

      m_valueType = AxisValueType.Number;
      CreateMiniScale();
      CreateTitle();
      CreateUnits();
    }

    /// <summary>
    /// Initializes the axis defaults.
    /// </summary>
    protected override void Construct()
    {
      base.Construct();
      InitializeAxisY();

      SetCurrentValue(AxisBase.AxisColorProperty, m_axisColorUI);
      SetCurrentValue(AxisBase.ValueTypeProperty, m_valueType);
    }
    #endregion

    #region Dependency properties handling.

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal AxisY(Views.ViewXY.ViewXY owner, bool flag, bool reserved)
      : base(owner, flag)
    {
      xmjkg = owner;

      Construct();
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnAllowAutoYFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as AxisY).m_bAllowAutoYFit = (bool)e.NewValue;
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      double newValue = (double)e.NewValue;

      if (axis.m_dPositionInPercents == newValue)
        return;
      axis.m_dPositionInPercents = newValue;

      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnPositionOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      int newValue = (int)e.NewValue;

      if (axis.m_iPositionOffset == newValue)
        return;
      axis.m_iPositionOffset = newValue;
      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      AlignmentHorizontal newValue = (AlignmentHorizontal)e.NewValue;

      if (axis.m_enumAlignment == newValue)
        return;
      axis.m_enumAlignment = newValue;
      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnMiniScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      MiniScale newValue = (MiniScale)e.NewValue;

      if (axis.m_miniScale == newValue)
        return;
      axis.SetMiniScale(newValue);

      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnPaletteSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      PointLineSeriesBase newValue = (PointLineSeriesBase)e.NewValue;

      if (axis.xmjpv == newValue)
        return;
      axis.xmjpv = newValue;
      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnUsePaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      bool newValue = (bool)e.NewValue;

      if (axis.m_bUsePalette == newValue)
        return;
      axis.m_bUsePalette = newValue;
      axis.ckvgs(0, null);
    }
    #endregion

    #region Sub-properties.

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      AxisYTitle newValue = (AxisYTitle)e.NewValue;

      // Re-assigning the same title only re-parents it. Replacing the title disposes the old one
      // inside SetTitle.
      if (axis.m_title == newValue && newValue != null)
      {
        axis.m_title.yspxo(axis);
        return;
      }
      axis.SetTitle(newValue);
      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      AxisYTitle newValue = (AxisYTitle)e.NewValue;

      if (axis.m_units == newValue && newValue != null)
      {
        axis.m_units.yspxo(axis);
        return;
      }
      axis.SetUnits(newValue);
      axis.ckvgs(0, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnSegmentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      int newValue = (int)e.NewValue;

      if (axis.m_iSegmentIndex == newValue)
        return;
      axis.SetSegmentIndex(newValue);
      // A segment change passes flag 1 instead of 0, which separates layout changes from property
      // changes in ckvgs.
      axis.ckvgs(1, null);
    }

    /// <summary>
    /// This is a privately handled member function.
    /// </summary>
    internal static void OnExplicitAutoPlacementSideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisY axis = (AxisY)d;
      YAxisExplicitAutoPlacementSide newValue = (YAxisExplicitAutoPlacementSide)e.NewValue;

      if (axis.m_eExplicitAutoPlacementSide == newValue)
        return;
      axis.m_eExplicitAutoPlacementSide = newValue;
      axis.ckvgs(1024, null);
    }
    #endregion

    protected override Freezable CreateInstanceCore()
    {
      return new AxisY();
    }

    /// <summary>
    /// Minimum and maximum of one series.
    /// </summary>
    internal struct SeriesRange
    {
      internal double Minimum;
      internal double Maximum;
      internal bool IsValid;
    }
  }
}
