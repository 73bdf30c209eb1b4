/*
 * Holds the shared state and behaviour of a polar chart axis: the amplitude range, the division
 * settings, the angular origin, the placement of the amplitude axis, and the tick and grid styles.
 * Each public setting is a WPF dependency property. Its coerce callback clamps the incoming value,
 * and its changed callback copies the result into an m_ field and then calls SetLayoutPermission
 * so the chart lays out and renders again. UpdateTotalAngle folds the reversed flag, the angle
 * origin, the start angle and the amplitude-axis delta into the angles the renderer uses.
 * Interactivity turns mouse press and drag into scrolling, rotating or scaling by writing the same
 * dependency properties. The ValueToCoord and CoordToValue methods map between (angle, amplitude)
 * pairs and screen points, using the centre, the axis diameter and the inner circle percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Assemblers.Supporting;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;

namespace Arction.Wpf.ChartingMVVM.Axes
{
  /// <summary>
  /// Base for polar axes. Public settings are dependency properties whose callbacks keep the m_
  /// fields in step, and rendering reads those fields rather than calling GetValue.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Base class for polar axes.")]
  public class AxisPolarBase : AxisRoundBase
  {
    /// <summary>
    /// Owning polar view. It is set by the owner constructor and again by SetMorphType whenever the
    /// owner changes, and Dispose sets it to null.
    /// </summary>
    protected ViewPolarBase m_View;

    /// <summary> Division count between labeled amplitude values. </summary>
    internal int m_iMinorDivCount = 5;
    /// <summary> Used ticks style. </summary>
    internal AxisTickStyleRound m_majorTickStyle; 
    /// <summary>
    /// Minor tick style. Construct creates it with half the alpha of the major tick colour, and the
    /// minor grid takes its colour from it.
    /// </summary>
    internal AxisTickStyleRound m_minorTickStyle;

    /// <summary> Grid to use for major divisions. </summary>
    internal GridOptionsRound m_majorGrid;
    /// <summary> Grid to use for minor divisions. </summary>
    internal GridOptionsRound m_minorGrid;

    #region Non-serializable members
    [NonSerialized]
    internal string invisibleMinorDivisions;
    /// <summary> Amplitude axis reversed state. </summary>
    internal bool m_bAmplitudeReversed;
    [NonSerialized]
    internal double m_dReservedAngle;
    /// <summary>
    /// Draw data for the minor ticks. It is released in FreeDrawData and also when
    /// SetAndHookMinorDivTickStyle swaps in a different style.
    /// </summary>
    [NonSerialized]
    internal DrawData m_drmMinorTicks;

    /// <summary> Array of draw datas for gridlines. </summary>
    [NonSerialized]
    internal List<DrawData> m_grRmajorGridLines;
    /// <summary>
    /// Draw data for the minor grid lines. It is cleared and set to null whenever the minor grid
    /// object is replaced or removed.
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_grRminorGridLines;
    /// <summary>
    /// Draw data for the amplitude axis line. FreeDrawData disposes it, and Dispose sets it to
    /// null.
    /// </summary>
    [NonSerialized]
    internal DrawData m_drmAmplitudeAxisLine;
    /// <summary> Used for storing minimum value related to axis scroll mouse drag. </summary>
    [NonSerialized]
    private double minAmplitudeWhenDragStart;
    /// <summary> Used for storing maximum value related to axis scroll mouse drag. </summary>
    [NonSerialized]
    private double maxAmplitudeWhenDragStart;

    /// <summary> Batch text (multiple texts as one draw data). </summary>
    [NonSerialized]
    internal List<BatchTextDrawItem> batchList = new List<BatchTextDrawItem>();
    #endregion
    
    /// <summary> For the angular axis, defines the starting angle, in degrees. </summary>
    internal double m_dAngleOriginUI; // UI value   
    /// <summary> For the amplitude axis, defines the angle around the origin, in degrees. </summary>
    internal double m_dAmplitudeAxisDeltaAngleUI; // UI value
    /// <summary>
    /// Decides how UpdateTotalAngle places the amplitude axis. Absolute uses only the amplitude
    /// delta angle, while any other value adds that delta to the angular origin and the start
    /// angle.
    /// </summary>
    internal AxisAngleType m_eAmplitudeAxisAngleType; 
    /// <summary> <see cref="DragSnapToDiv"/>. </summary>
    internal bool m_bMouseDragSnapToDiv; 
    /// <summary> If this option is on, the user can scroll the axis by dragging the amplitude axis line. </summary>
    internal bool m_bAllowMouseScrolling = true;
    /// <summary>
    /// Property to control if axis angle ticks are visible. 
    /// </summary>
    protected bool m_bAngularTicksVisible = true; 
    /// <summary> Defines inner circle as percentage of full radius. </summary>
    internal int m_innerCircleRadiusPercentage; // [0,100]
    /// <summary>
    /// Mirror of AmplitudeLabelsVisible, written only by AmplitudeLabelsVisibleChanged.
    /// </summary>
    internal bool m_bAmplitudeLabelsVisible = true;
    /// <summary>
    /// Mirror of KeepDivCountOnRangeChange. When true, a range change recomputes MajorDiv so the
    /// division count stays the same; when false, the count is recomputed from MajorDiv. It is kept
    /// the opposite of m_bMouseDragSnapToDiv whenever either one is switched on.
    /// </summary>
    internal bool m_bKeepDivCount = true;
    /// <summary>
    /// Mirror of MarginInner. Its initial value of 5 matches the default in the dependency property
    /// metadata, so the field and the property agree before any set.
    /// </summary>
    internal int m_iMarginInner = 5;
    /// <summary>
    /// Mirror of MaxAmplitude, matching the property default of 10. Together with m_dMinAmplitude
    /// it is the range that every conversion and division calculation reads.
    /// </summary>
    internal double m_dMaxAmplitude = 10d;

    #region Non-serializable members    
    /// <summary> Angle origin in radians. </summary>
    [NonSerialized]
    internal double m_dAngleOriginApplied;
    /// <summary> Amplitude axis delta angle in radians. </summary>
    [NonSerialized]
    internal double m_dAmplitudeAxisDeltaAngle;
    #endregion

    #region Mouse handler related

    /// <summary> angle where user started drag. </summary>
    protected double m_dDragStartAngle; 
    /// <summary> m_dAngleOrigin where user started drag. </summary>
    protected double m_dOrigAngleAtDragStart; 

    /// <summary> Defines if the axis shares the same space with the previous axis. </summary>
    private bool m_bUsePrevAxisDiam;
    /// <summary>
    /// Start angle in radians, written through AngleAxisStart. UpdateTotalAngle adds it to the
    /// signed origin for both rendered angles, except for the amplitude axis in Absolute mode.
    /// </summary>
    private double m_dAngleAxisStart;
    /// <summary>
    /// Backing field of AmplitudeLabelsAngle. The getter reads it directly, and only
    /// SetAmplitudeLabelsAngle writes it.
    /// </summary>
    internal double m_dAmplitudeLabelsAngle;
    /// <summary>
    /// Mirror of MinAmplitude, defaulting to 0. OnMaxAmplitudeCoerce reads it, so the order in
    /// which min and max are written matters.
    /// </summary>
    internal double m_dMinAmplitude;

    #endregion

    #region Public API

    /// <summary> Minor division count between labeled (Major divisions) values. </summary>
    [Description("Gets or sets minor division count. The count of divisions inside a major division. This is a dependency property.")]
    [DefaultValue(5)]
    public int MinorDivCount
    {
      // Any value read here has been through OnMinorDivCountCoerce, so it is at least 1.
      get { return (int)GetValue(MinorDivCountProperty); }
      set { SetValue(MinorDivCountProperty, (object)value); }
    }

    /// <summary> Gets or sets inner margin. This is a dependency property. </summary>
    [Description("Gets or sets inner margin. This is a dependency property.")]
    [DefaultValue(5)]
    public int MarginInner
    { 
      get { return (int)GetValue(MarginInnerProperty); } 
      set { SetValue(MarginInnerProperty, (object)value); } 
    }

    /// <summary>
    /// Gets or sets inner circle radius as percentage of full circle. This is a dependency property. 
    /// </summary>
    [Description("Gets or sets inner circle radius as percentage of full circle. This is a dependency property.")]
    [DefaultValue(0)]
    public int InnerCircleRadiusPercentage
    {
      // Coerced into the range 0 to 100 by OnInnerCircleRadiusPercentageCoerce. For example, -5
      // becomes 0 and 150 becomes 100.
      get { return (int)GetValue(InnerCircleRadiusPercentageProperty); }
      set { SetValue(InnerCircleRadiusPercentageProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets the minimum amplitude value. This is kept less than the maximum amplitude. Defaults to 0.0.
    /// </summary>
    [Description("Gets or sets minimum axis amplitude value. This is a dependency property.")]
    [DefaultValue(typeof(double), "0")]
    public double MinAmplitude
    {
      // The coerce step clamps this to at most the current maximum minus cdMinRange. To move both
      // ends past each other, use SetRange, which orders the two writes so neither one is clamped.
      get { return (double)GetValue(MinAmplitudeProperty); }
      set { SetValue(MinAmplitudeProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets the maximum amplitude value. This is kept greater than the minimum amplitude. Defaults to 10.0.
    /// </summary>
    [Description("Gets or sets maximum axis amplitude value. This is a dependency property.")]
    [DefaultValue(typeof(double), "10")]
    public double MaxAmplitude
    {
      // Clamped to at least the current minimum plus cdMinRange. A value below that is raised
      // rather than rejected.
      get { return (double)GetValue(MaxAmplitudeProperty); }
      set { SetValue(MaxAmplitudeProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets axis reverse state. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis reverse state. This is a dependency property.")]
    [DefaultValue(false)]
    public bool Reversed
    {
      // Backed by AngularReversedProperty, which is registered under the name "Reversed". The
      // changed callback flips the sign of the origin in UpdateTotalAngle and of the angle in the
      // coordinate conversions.
      get { return (bool)GetValue(AngularReversedProperty); }
      set { SetValue(AngularReversedProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets axis reverse state. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis reverse state. This is a dependency property.")]
    [DefaultValue(false)]
    public bool AmplitudeReversed
    {
      get { return (bool)GetValue(AmplitudeReversedProperty); }
      set { SetValue(AmplitudeReversedProperty, (object)value); }
    }

    /// <summary> Gets or sets ticks style at major divisions. This is a dependency property. </summary>
    [Description("Gets or sets major division ticks style. This is a dependency property.")]
    public AxisTickStyleRound MajorDivTickStyle
    {
      get { return (AxisTickStyleRound)GetValue(MajorDivTickStyleProperty); }
      set { SetValue(MajorDivTickStyleProperty, (object)value); }
    }

    /// <summary> Gets or sets ticks style at minor divisions. <c>This is a dependency property.</c> </summary>
    [Description("Gets or sets minor division ticks style. This is a dependency property.")]
    public AxisTickStyleRound MinorDivTickStyle
    {
      get { return (AxisTickStyleRound)GetValue(MinorDivTickStyleProperty); }
      set { SetValue(MinorDivTickStyleProperty, (object)value); }
    }

    /// <summary> Gets or sets grid at major divisions. </summary>
    [Description("Gets or sets grid at major divisions. This is a dependency property.")]
    public GridOptionsRound MajorGrid
    {
      get { return (GridOptionsRound)GetValue(MajorGridProperty); }
      set { SetValue(MajorGridProperty, (object)value); }
    }

    /// <summary> Gets or sets grid at minor divisions. </summary>
    [Description("Gets or sets grid at minor divisions. This is a dependency property.")]
    public GridOptionsRound MinorGrid
    {
      get { return (GridOptionsRound)GetValue(MinorGridProperty); }
      set { SetValue(MinorGridProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets angle origin. This is a dependency property.
    /// </summary>
    [Description("Gets or sets axis' angle offset from original estimate. This is a dependency property.")]
    [DefaultValue(typeof(double), "0.0")]
    public double AngleOrigin
    {
      get { return (double)GetValue(AngleOriginProperty); }
      set { SetValue(AngleOriginProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets amplitude axis angle. This is a dependency property.
    /// </summary>
    [Description("Gets or sets amplitude axis' angle offset from original estimate. This is a dependency property.")]
    [DefaultValue(typeof(double), "0.0")]
    public double AmplitudeAxisAngle
    {
      get { return (double)GetValue(AmplitudeAxisAngleProperty); }
      set { SetValue(AmplitudeAxisAngleProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets amplitude axis angle type. This is a dependency property.
    /// </summary>
    [Description("Gets or sets amplitude axis' placement angle decider. This is a dependency property.")]
    [DefaultValue(typeof(AxisAngleType), "Relative")]
    public AxisAngleType AmplitudeAxisAngleType
    {
      get { return (AxisAngleType)GetValue(AmplitudeAxisAngleTypeProperty); }
      set { SetValue(AmplitudeAxisAngleTypeProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets amplitude line visibility. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if amplitude axis is visible. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AmplitudeAxisLineVisible
    {
      get { return (bool)GetValue(AmplitudeAxisLineVisibleProperty); }
      set { SetValue(AmplitudeAxisLineVisibleProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets amplitude label visibility. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if amplitude labels are visible. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AmplitudeLabelsVisible
    {
      get { return (bool)GetValue(AmplitudeLabelsVisibleProperty); }
      set { SetValue(AmplitudeLabelsVisibleProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets major tick interval, the value of one major division in value space. This is a dependency property.
    /// </summary>
    [Description("Gets or sets major tick interval (units / div). This is a dependency property.")]
    [DefaultValue(typeof(double), "1")]
    public double MajorDiv
    {
      get { return (double)GetValue(MajorDivProperty); }
      set { SetValue(MajorDivProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets if drag when mouse down should snap to closest div. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if axis scrolling or scaling with user interactive device snaps to divisions. This is a dependency property.")]
    [DefaultValue(false)]
    public bool DragSnapToDiv
    {
      get { return (bool)GetValue(DragSnapToDivProperty); }
      set { SetValue(DragSnapToDivProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets if division count prefer magnitude.
    /// This is useful when data is added in converged axis, and user scrolls or zooms axis.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets if division count prefer magnitude. This is a dependency property.")]
    [DefaultValue(true)]
    public bool KeepDivCountOnRangeChange
    {
      get { return (bool)GetValue(KeepDivCountOnRangeChangeProperty); }
      set { SetValue(KeepDivCountOnRangeChangeProperty, (object)value); }
    }

    /// <summary>
    /// Gets or sets if axis can be scrolled with user interactive device drag. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if axis scrolling by user is enabled. Drag from axis line. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AllowScrolling
    {
      get { return (bool)GetValue(AllowScrollingProperty); }
      set { SetValue(AllowScrollingProperty, value); }
    }

    /// <summary>
    /// Defines if the axis shares the same space with the previous axis.
    /// </summary>
    [Description("Defines if the axis shares the same space with the previous axis.")]
    [DefaultValue(false)]
    public bool UsePreviousAxisDiameter
    {
      // Returns the field that the changed callback writes. Because WPF runs that callback
      // synchronously during SetValue, a read straight after a set sees the new value.
      get { return m_bUsePrevAxisDiam; }
      set { SetValue(UsePreviousAxisDiameterProperty, value); }
    }

    /// <summary>
    /// Defines if the angular axis ticks are shown or not. 
    /// </summary>
    [Description("Defines if the angular axis ticks are shown or not.")]
    [DefaultValue(true)]
    public bool AngularTicksVisible 
    { 
      // Reads the mirror field rather than GetValue, like UsePreviousAxisDiameter. The field is
      // updated in SetAngularTicksVisible.
      get { return m_bAngularTicksVisible; } 
      set { SetValue(AngularTicksVisibleProperty, value); } 
    }

    /// <summary>
    /// Offset of the axis labels angle.
    /// </summary>
    [Description("Offset of the axis labels angle.")]
    [DefaultValue(0)]
    public double AmplitudeLabelsAngle
    {
      get { return m_dAmplitudeLabelsAngle; }
      set { SetValue(AmplitudeLabelsAngleProperty, value); }
    }

    #endregion

    #region Dependency property registration

    /// <summary>
    /// The metadata default of 5 matches the m_iMarginInner initializer. OnMarginInnerChanged
    /// requests a layout only when SetMarginInner reports a change.
    /// </summary>
    public static readonly DependencyProperty MarginInnerProperty = DependencyProperty.Register("MarginInner", typeof(int), typeof(AxisPolarBase),
      new PropertyMetadata((int)5, new PropertyChangedCallback(OnMarginInnerChanged)));

    /// <summary>
    /// Registered through the ChartNode helper with a coerce callback, so values outside 0 to 100
    /// are clamped before the changed callback stores them.
    /// </summary>
    public static readonly DependencyProperty InnerCircleRadiusPercentageProperty = ChartNode.GetDependencyProperty<int, AxisPolarBase>("InnerCircleRadiusPercentage",
      defaultValue: 0, 
      callbackPropertyChanged: OnInnerCircleRadiusPercentageChanged, 
      callbackCoerce: OnInnerCircleRadiusPercentageCoerce);

    /// <summary>
    /// The registered name "Reversed" differs from the field name, and it is what bindings and the
    /// Reversed wrapper use.
    /// </summary>
    public static readonly DependencyProperty AngularReversedProperty = DependencyProperty.Register("Reversed", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(false, new PropertyChangedCallback(AngularReversedChanged)));

    public static readonly DependencyProperty AmplitudeReversedProperty = DependencyProperty.Register("AmplitudeReversed", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(false, new PropertyChangedCallback(AmplitudeReversedChanged)));

    /// <summary>
    /// The coerce callback for this property compares against m_dMaxAmplitude, so it depends on the
    /// field value at the moment of the write.
    /// </summary>
    public static readonly DependencyProperty MinAmplitudeProperty = ChartNode.GetDependencyProperty<double, AxisPolarBase>("MinAmplitude",
      defaultValue: 0.0, 
      callbackPropertyChanged: OnMinAmplitudeChanged, 
      callbackCoerce: OnMinAmplitudeCoerce);

    public static readonly DependencyProperty MaxAmplitudeProperty = ChartNode.GetDependencyProperty<double, AxisPolarBase>("MaxAmplitude",
      defaultValue: 10.0, 
      callbackPropertyChanged: OnMaxAmplitudeChanged, 
      callbackCoerce: OnMaxAmplitudeCoerce);

    /// <summary>
    /// Defaults to null. Construct later fills this property, and the three properties that follow,
    /// with instances it creates.
    /// </summary>
    public static readonly DependencyProperty MajorDivTickStyleProperty = DependencyProperty.Register("MajorDivTickStyle", typeof(AxisTickStyleRound), typeof(AxisPolarBase),
      new PropertyMetadata(null, new PropertyChangedCallback(OnMajorDivTickStyleChanged)));

    public static readonly DependencyProperty MinorDivTickStyleProperty = DependencyProperty.Register("MinorDivTickStyle", typeof(AxisTickStyleRound), typeof(AxisPolarBase),
      new PropertyMetadata(null, new PropertyChangedCallback(OnMinorDivTickStyleChanged)));

    /// <summary>
    /// Registered with a coerce step that raises values below 1 to 1 and a validate callback,
    /// ValidateDivCount.
    /// </summary>
    public static readonly DependencyProperty MinorDivCountProperty = ChartNode.GetDependencyProperty<int, AxisPolarBase>(
      name: "MinorDivCount", 
      defaultValue: 5, 
      callbackPropertyChanged: OnMinorDivCountChanged,
      callbackCoerce: OnMinorDivCountCoerce,
      callbackValidate: ValidateDivCount);

    /// <summary>
    /// Null by default. The grid instance is assigned in Construct through CreateMajorGrid.
    /// </summary>
    public static readonly DependencyProperty MajorGridProperty = DependencyProperty.Register(
      name: "MajorGrid", 
      propertyType: typeof(GridOptionsRound), 
      ownerType: typeof(AxisPolarBase),
      typeMetadata: new PropertyMetadata(null, new PropertyChangedCallback(OnMajorGridChanged)));

    public static readonly DependencyProperty MinorGridProperty = DependencyProperty.Register(
      name: "MinorGrid", 
      propertyType: typeof(GridOptionsRound), 
      ownerType: typeof(AxisPolarBase),
      typeMetadata: new PropertyMetadata(null, new PropertyChangedCallback(OnMinorGridChanged)));

    /// <summary>
    /// Stored in degrees. AngleOriginChanged converts it to radians in m_dAngleOriginApplied.
    /// </summary>
    public static readonly DependencyProperty AngleOriginProperty = DependencyProperty.Register("AngleOrigin", typeof(double), typeof(AxisPolarBase),
      new PropertyMetadata(0.0, new PropertyChangedCallback(AngleOriginChanged)));

    public static readonly DependencyProperty AmplitudeAxisAngleTypeProperty = DependencyProperty.Register("AmplitudeAxisAngleType", typeof(AxisAngleType), typeof(AxisPolarBase),
      new PropertyMetadata(AxisAngleType.Relative, new PropertyChangedCallback(AmplitudeAxisAngleTypeChanged)));

    public static readonly DependencyProperty AmplitudeAxisAngleProperty = DependencyProperty.Register("AmplitudeAxisAngle", typeof(double), typeof(AxisPolarBase),
      new PropertyMetadata(0d, new PropertyChangedCallback(AmplitudeAxisAngleChanged)));

    public static readonly DependencyProperty AmplitudeAxisLineVisibleProperty = DependencyProperty.Register("AmplitudeAxisLineVisible", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(true, new PropertyChangedCallback(OnAmplitudeAxisLineVisibleChanged)));

    public static readonly DependencyProperty AmplitudeLabelsVisibleProperty = DependencyProperty.Register("AmplitudeLabelsVisible", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(true, new PropertyChangedCallback(AmplitudeLabelsVisibleChanged)));

    /// <summary>
    /// The coerce callback replaces zero or negative values with 0.0001. This keeps the
    /// range-divided-by-MajorDiv calculations from dividing by zero.
    /// </summary>
    public static readonly DependencyProperty MajorDivProperty = ChartNode.GetDependencyProperty<double, AxisPolarBase>("MajorDiv",
      defaultValue: 1.0, 
      callbackPropertyChanged: OnMajorDivChanged, 
      callbackCoerce: OnMajorDivCoerce);

    /// <summary>
    /// DragSnapToDiv and KeepDivCountOnRangeChange switch each other off whenever either is
    /// switched on.
    /// </summary>
    public static readonly DependencyProperty DragSnapToDivProperty = DependencyProperty.Register("DragSnapToDiv", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(false, new PropertyChangedCallback(DragSnapToDivChanged)));

    public static readonly DependencyProperty KeepDivCountOnRangeChangeProperty = DependencyProperty.Register("KeepDivCountOnRangeChange", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(true, new PropertyChangedCallback(KeepDivCountOnRangeChanged)));

    public static readonly DependencyProperty AllowScrollingProperty = DependencyProperty.Register("AllowScrolling", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(true, new PropertyChangedCallback(AllowScrollingChanged)));

    /// <summary>
    /// The changed callback requests a layout only when the mirror field actually changes.
    /// </summary>
    public static readonly DependencyProperty UsePreviousAxisDiameterProperty = DependencyProperty.Register("UsePreviousAxisDiameter", typeof(bool), typeof(AxisPolarBase),
      new PropertyMetadata(false, new PropertyChangedCallback(UsePreviousAxisDiameterChanged)));

    public static readonly DependencyProperty AngularTicksVisibleProperty = DependencyProperty.Register("AngularTicksVisible", typeof(bool), typeof(AxisPolarBase), 
      new PropertyMetadata(true, new PropertyChangedCallback(AngularTicksVisibleChanged)));

    /// <summary>
    /// Only the label positions are marked dirty on change. The charting area is not invalidated
    /// here.
    /// </summary>
    public static readonly DependencyProperty AmplitudeLabelsAngleProperty = DependencyProperty.Register("AmplitudeLabelsAngle", typeof(double), typeof(AxisPolarBase), 
      new PropertyMetadata(0.0, new PropertyChangedCallback(AmplitudeLabelsAngleChanged)));

    #endregion

    #region Constructors, Finalizer and Dispose

    /// <summary> Initializes a new instance AxisPolarBase class. </summary>
    protected AxisPolarBase(ViewPolarBase owner) : base(owner)
    { m_View = owner; }

    /// <summary> Initializes a new instance AxisPolarBase class for serialization. </summary>
    protected AxisPolarBase() : base() { }

    /// <summary> Fully initializes object. Virtual function intended to be overridden. </summary>
    protected override void Construct()
    {
      // The creation order matters. The minor tick and the major grid derive their colours from
      // m_majorTickStyle, and the minor grid derives its colour from m_minorTickStyle.
      CreateMajorTickStyle();
      CreateMinorTickStyle();
      CreateMajorGrid();
      CreateMinorGrid();

      // These values equal the ones the Create methods already pushed. The dependency property
      // system therefore sees no change, and no callback disposes or rehooks the new objects.
      this.SetCurrentValue(MajorGridProperty, m_majorGrid);
      this.SetCurrentValue(MinorGridProperty, m_minorGrid);
      this.SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
      this.SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);

      // The base construction runs after the child styles and grids exist.
      base.Construct();
    }

    /// <summary> Free all resources. Memory, drawdatas, etc. Virtual function intended to be overridden. </summary>
    protected override void Dispose(bool disposing)
    {
      // Child objects are disposed only for an explicit dispose. The references are set to null in
      // both cases.
      if (disposing)
      {
        // Must run before batchList is set to null below, because FreeDrawData clears batchList
        // and replaces it with a new list.
        FreeDrawData();

        // Labels
        if (batchList != null)
          batchList.ClearEx();

        // Major ticks
        if (m_majorTickStyle != null)
          m_majorTickStyle.Dispose();

        // Minor ticks
        if (m_minorTickStyle != null)
          m_minorTickStyle.Dispose();

        // Grid
        if (m_majorGrid != null)
          m_majorGrid.Dispose();
        if (m_minorGrid != null)
          m_minorGrid.Dispose();
      }
      m_majorGrid = null; m_minorGrid = null; batchList = null; m_View = null;
      m_drmAmplitudeAxisLine = null; m_majorTickStyle = null; m_minorTickStyle = null;

      // The base class is disposed last, after this class has released its own resources.
      base.Dispose(disposing);
    }

    /// <summary> Creates the default labels font. </summary>
    protected override void CreateLabelsFont()
    {
      // Takes the default axis-labels font and creates a reference to it owned by this axis. That
      // reference is then published as the LabelsFont value.
      m_labelsFont = DefaultFonts.GetFont(DefaultFontType.AxisLabels);
      m_labelsFontRef = m_labelsFont.CreateFontRef(this);
      this.SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
    }

    /// <summary> Free all resources. Memory, drawdatas, etc. Virtual function intended to be overridden. </summary>
    internal override void FreeDrawData()
    {
      // Releases every cached draw item and raises the dirty flags, so the next render rebuilds
      // the grid lines and the label positions from scratch.
      DrawData.DisposeAndNull(ref m_drmMinorTicks);

      DrawData.DisposeAndNull(ref m_drmAxisScaleNib);

      DrawData.DisposeAndNull(ref m_drmAmplitudeAxisLine);

      DrawData.Dispose(m_grRmajorGridLines);     DrawData.Dispose(m_grRminorGridLines);
      // Setting these flags makes the renderer recompute the label positions and grid lines even
      // though nothing in the axis settings changed.
      AmplitudeLabelsPosDirty = true;            MajorGridLinesDirty = true;
      m_grRmajorGridLines = null;                m_grRminorGridLines = null;
      m_rectTextMeasured = new RectangleRD();    batchList.ClearEx(); 
      // batchList is replaced, not set to null, so later rendering can append to it without a null
      // check.
      batchList = new List<BatchTextDrawItem>(); DrawData.DisposeAndNull(ref m_drmAxisThicknessAdjuster);

      base.FreeDrawData();
    }
    #endregion

    /// <summary>
    /// Gets or sets starting angle of axis
    /// </summary> 
    internal double AngleAxisStart
    {
      get { return m_dAngleAxisStart; }
      set
      {
        // The equality guard skips recomputing the angles when the same start angle is assigned
        // again.
        if (m_dAngleAxisStart == value)
          return;

        m_dAngleAxisStart = value;
        UpdateTotalAngle();
      }
    }

    /// <summary>
    /// Updates rendered axis angles from 'AngleAxisStart', angle origin and amplitude axis delta angle.
    /// </summary>
    internal void UpdateTotalAngle()
    {
      // mult is -1 when the angular axis is reversed. For example, with Reversed on, an origin of
      // π/2, a start of 0 and a delta of π/4, the angular axis is rendered at -π/2. The amplitude
      // axis is then at -π/4 in Relative mode, and also at -π/4 in Absolute mode, where only the
      // signed delta counts.
      int mult = m_bReversed ? -1 : 1;
      
      // Angular Axis Origin
      AngularAxisRenderedAngle = mult * m_dAngleOriginApplied + m_dAngleAxisStart;
      // Amplitude Axis Origin
      if (m_eAmplitudeAxisAngleType.Equals(AxisAngleType.Absolute))
        AmplitudeAxisRenderedAngle = (mult * m_dAmplitudeAxisDeltaAngle);
      else
        AmplitudeAxisRenderedAngle = (mult * m_dAngleOriginApplied + m_dAngleAxisStart + m_dAmplitudeAxisDeltaAngle);
    }

    /// <summary>
    /// Returns true only when the margin changes, so the caller can skip a needless layout request.
    /// It also marks the amplitude labels and the inner circle for repositioning.
    /// </summary>
    private bool SetMarginInner(int iNew)
    {
      if (m_iMarginInner == iNew)
        return false;
      m_iMarginInner = iNew;

      AmplitudeLabelsPosDirty = true;
      InnerCirclePosDirty = true;

      if(m_ViewBase != null)
        m_ViewBase.InvalidateChartingArea();
      return true;
    }

    /// <summary> Handles change notification of a child object. </summary>
    internal override void NotifyChanged(object sender, object source, uint flags, string propertyName)
    {
      // Changes from either grid or from the major tick style force the grid lines to rebuild.
      // Every notification is forwarded with this axis as the sender.
      if (sender == m_majorGrid || sender == m_minorGrid || sender == m_majorTickStyle)
        MajorGridLinesDirty = true;

      base.NotifyChanged(this, source, flags, propertyName);
    }

    /// <summary> Sets amplitude range. </summary>
    /// <param name="minimum">Minimum amplitude.</param>
    /// <param name="maximum">Maximum amplitude.</param>
    public void SetRange(double minimum, double maximum)
    {
      // Normalises the input first: swaps reversed bounds, widens a zero-width range by
      // cdMinRange, and maps infinities to the largest finite doubles. For example, SetRange(5, 2)
      // becomes 2 to 5, and SetRange(3, 3) becomes 3 to 3 plus cdMinRange.
      double min = minimum;
      double max = maximum;
      if (minimum > maximum)
      {
        min = maximum;
        max = minimum;
      }
      if (min == max)
        max = min + cdMinRange;
      if (double.IsNegativeInfinity(min))
        min = double.MinValue;
      if (double.IsPositiveInfinity(max))
        max = double.MaxValue;

      // Nothing is written and no event is raised when the normalised range equals the current
      // one.
      if (min == m_dMinAmplitude && max == m_dMaxAmplitude)
        return;

      bool minChanged = m_dMinAmplitude != min;
      bool maxChanged = m_dMaxAmplitude != max;

      // This turns off the per-property RangeChanged raising inside the min and max callbacks.
      // Listeners then get exactly one event, raised below, with both new bounds.
      m_bRangeChangedEventEnabled = false;
      // Max is written first when it grows and min first otherwise, so each coerce clamps against
      // a bound that already allows the new value.
      if (max > m_dMaxAmplitude)
      {
        // For example, moving from 0..10 to 20..30, max is written first and becomes 30, so min 20
        // passes its coerce limit of 30 minus cdMinRange. Writing min first would have clamped it
        // to 10 minus cdMinRange.
        this.SetCurrentValue(MaxAmplitudeProperty, max);
        this.SetCurrentValue(MinAmplitudeProperty, min);
      }
      else
      {
        // For example, moving from 5..10 to 0..2, min drops to 0 first, so max 2 passes its coerce
        // limit of 0 plus cdMinRange.
        this.SetCurrentValue(MinAmplitudeProperty, min);
        this.SetCurrentValue(MaxAmplitudeProperty, max);
      }
      m_bRangeChangedEventEnabled = true;

      // Both flags were captured before the writes. A handler that sets CancelRendering stops the
      // NotifyChanged call that follows.
      if (minChanged || maxChanged)
      {
        bool cancelRendering = false;
        RaiseAmplitudeRangeChangedEvent(ref cancelRendering);
        if (!cancelRendering)
          NotifyChanged(this, this, 128u, "");
      }
    }

    /// <summary> Raises the RangeChanged event. </summary>
    internal void RaiseAmplitudeRangeChangedEvent(ref bool cancelRendering)
    {
      // Raises nothing unless the chart allows events, SetRange has not suspended them, and at
      // least one handler is attached.
      if (m_chartOwner.CanRaiseEvents(false) && m_bRangeChangedEventEnabled && RangeChanged != null)
      {
        RangeChangedPolarEventArgs args = new RangeChangedPolarEventArgs();
        args.Axis = this;
        args.CancelRendering = cancelRendering;
        // The args read the mirror fields, which the changed callbacks have already updated, so
        // handlers see the new bounds.
        args.NewMax = m_dMaxAmplitude;
        args.NewMin = m_dMinAmplitude;
        RangeChanged(this, args);
        // Passes the handler's CancelRendering choice back through the ref parameter to the
        // caller.
        cancelRendering = args.CancelRendering;
      }
    }

    /// <summary>
    /// When the grid object changes, the old one is disposed and the major grid-line draw data is
    /// dropped so it is rebuilt for the new grid. A non-null grid is re-parented to this axis
    /// through SetMorphType.
    /// </summary>
    private void SetAndHookMajorGrid(GridOptionsRound grid)
    {
      if (m_majorGrid != grid)
      {
        if (m_majorGrid != null)
          m_majorGrid.Dispose();
        m_grRmajorGridLines.ClearEx();
        m_grRmajorGridLines = null;
      }

      m_majorGrid = grid;
      if (m_majorGrid != null)
      {
        m_majorGrid.SetMorphType(this);
        return;
      }

      // Reached only when the new grid is null. With no grid there are no grid lines to keep.
      m_grRmajorGridLines.ClearEx();
      m_grRmajorGridLines = null;
    }

    private void SetAndHookMinorGrid(GridOptionsRound grid)
    {
      if (m_minorGrid != grid)
      {
        if (m_minorGrid != null)
          m_minorGrid.Dispose();
        m_grRminorGridLines.ClearEx();
        m_grRminorGridLines = null;
      }

      m_minorGrid = grid;
      if (m_minorGrid != null)
      {
        m_minorGrid.SetMorphType(this);
        return;
      }

      m_grRminorGridLines.ClearEx();
      m_grRminorGridLines = null;
    }

    /// <summary>
    /// Unlike the grid helpers, this always drops the major tick draw data, even when the same
    /// style is assigned again.
    /// </summary>
    private void SetAndHookMajorDivTickStyle(AxisTickStyleRound style)
    {
      if (m_majorTickStyle != style)
      {
        if (m_majorTickStyle != null)
          m_majorTickStyle.Dispose();
      }

      m_majorTickStyle = style;
      if (m_majorTickStyle != null)
        m_majorTickStyle.SetMorphType(this);

      m_drmMajorTicks.DisposeEx();
      m_drmMajorTicks = null;
    }

    /// <summary>
    /// Disposes the previous style only when it differs from the new one. The minor tick draw data
    /// is released both on a swap and when the style is cleared.
    /// </summary>
    private void SetAndHookMinorDivTickStyle(AxisTickStyleRound style)
    {
      if (m_minorTickStyle != style)
      {
        if (m_minorTickStyle != null)
          m_minorTickStyle.Dispose();
        m_drmMinorTicks.DisposeEx();
        m_drmMinorTicks = null;
      }

      m_minorTickStyle = style;
      if (m_minorTickStyle != null)
      {
        m_minorTickStyle.SetMorphType(this);
        return;
      }

      m_drmMinorTicks.DisposeEx();
      m_drmMinorTicks = null;
    }

    #region Mouse Handling
    /// <summary> Makes sure that, when mouse over handling is required, mouse movement is intercepted. </summary>
    public override void SetProperCursor()
    {
      // In axis-drag mode the drag cursor is shown only when scrolling is allowed. Other modes
      // defer to the base class.
      if (m_cursorMode == AxisCursorMode.AxisDrag)
      {
        if (m_bAllowMouseScrolling)
          SetChartCursor(m_cursorAxisDrag);
      }
      else
        base.SetProperCursor();
    }
    #endregion

    /// <summary>
    /// Property callback. 
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void OnMinorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Like the other changed callbacks, this copies the new value into the mirror field, returns
      // early when it is unchanged, and then requests a layout.
      AxisPolarBase axis = (AxisPolarBase)d;
      int iNew = (int)e.NewValue;

      if (axis.m_iMinorDivCount == iNew)
        return;

      axis.m_iMinorDivCount = iNew;
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void OnMarginInnerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      int iNew = (int)e.NewValue;
      // SetMarginInner already invalidates the charting area. The layout request is added only on
      // a real change.
      bool changed = axis.SetMarginInner(iNew);

      if (changed)
        axis.SetLayoutPermission(1024u, null);
    }

    /// <summary>
    /// Property changed callback. 
    /// </summary>
    internal static void OnInnerCircleRadiusPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      int iNew = (int)e.NewValue;
      if (axis.m_innerCircleRadiusPercentage == iNew)
        return;

      // The stored percentage is already clamped by the coerce callback, so conversions can use it
      // directly as a fraction of the radius.
      axis.m_innerCircleRadiusPercentage = iNew;
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void AngularReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bNew = (bool)e.NewValue;

      if (axis.m_bReversed == bNew)
        return;

      axis.m_bReversed = bNew;
      // The rendered angles are recomputed at once, because they depend on the reversed sign.
      axis.UpdateTotalAngle();
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void AmplitudeReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bNew = (bool)e.NewValue;

      if (axis.m_bAmplitudeReversed == bNew)
        return;

      // Only the mirror changes. The conversion methods read it on every call, so nothing needs to
      // be recomputed here.
      axis.m_bAmplitudeReversed = bNew;
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void OnMinAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dNew = (double)e.NewValue;

      if (axis.m_dMinAmplitude == dNew)
        return;
      // The new minimum is stored before the division values are recomputed, because both branches
      // read the range from the fields.
      axis.m_dMinAmplitude = dNew;

      if (axis.m_bKeepDivCount)
      {
        // With a fixed division count, MajorDiv follows the range. For example, a range of 2..10
        // with 5 divisions gives 1.6. Writing MajorDiv triggers OnMajorDivChanged, but that
        // callback returns early because the field already holds the value.
        axis.m_dMajorDivMagnitude = (axis.m_dMaxAmplitude - axis.m_dMinAmplitude) / axis.m_iGridDivCount;
        axis.SetCurrentValue(MajorDivProperty, axis.m_dMajorDivMagnitude);
      }
      else
      {
        // With a fixed MajorDiv, the count is the range divided by MajorDiv, truncated and at
        // least 1. For example, a range of 8 with MajorDiv 3 gives 2.
        axis.m_iGridDivCount = (int)((axis.m_dMaxAmplitude - axis.m_dMinAmplitude) / axis.m_dMajorDivMagnitude);
        if (axis.m_iGridDivCount < 1)
          axis.m_iGridDivCount = 1;
        axis.SetCurrentValue(MajorDivCountProperty, axis.m_iGridDivCount);
      }

      // During SetRange the event flag is off, so this raises nothing and SetRange raises a single
      // event afterwards.
      bool cancelRendering = false;
      axis.RaiseAmplitudeRangeChangedEvent(ref cancelRendering);

      // The flag value 32768u is ORed into the layout request only when a handler asked to cancel
      // rendering.
      uint iflags = 1024u;
      if (cancelRendering)
        iflags |= 32768u;

      axis.SetLayoutPermission(iflags, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void OnMaxAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dNew = (double)e.NewValue;

      if (axis.m_dMaxAmplitude == dNew)
        return;
      // Mirrors OnMinAmplitudeChanged step for step, with the maximum as the bound that changed.
      axis.m_dMaxAmplitude = dNew;

      if (axis.m_bKeepDivCount)
      {
        // For example, a range of 0..20 with 4 divisions gives a MajorDiv of 5.
        axis.m_dMajorDivMagnitude = (axis.m_dMaxAmplitude - axis.m_dMinAmplitude) / axis.m_iGridDivCount;
        axis.SetCurrentValue(MajorDivProperty, axis.m_dMajorDivMagnitude);
      }
      else
      {
        axis.m_iGridDivCount = (int)((axis.m_dMaxAmplitude - axis.m_dMinAmplitude) / axis.m_dMajorDivMagnitude);
        if (axis.m_iGridDivCount < 1)
          axis.m_iGridDivCount = 1;

        axis.SetCurrentValue(MajorDivCountProperty, axis.m_iGridDivCount);
      }

      bool cancelRendering = false;
      axis.RaiseAmplitudeRangeChangedEvent(ref cancelRendering);

      uint iflags = 1024u;
      if (cancelRendering)
        iflags |= 32768u;

      axis.SetLayoutPermission(iflags, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void OnMajorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      AxisTickStyleRound style = (AxisTickStyleRound)e.NewValue;

      // This guard is also what makes the repeated SetCurrentValue calls in Construct do nothing,
      // because the field already holds that style.
      if (axis.m_majorTickStyle == style)
        return;

      axis.SetAndHookMajorDivTickStyle(style);
      axis.SetLayoutPermission(1024u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void OnMinorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      AxisTickStyleRound style = (AxisTickStyleRound)e.NewValue;

      if (axis.m_minorTickStyle == style)
        return;

      axis.SetAndHookMinorDivTickStyle(style);
      axis.SetLayoutPermission(1024u, null);
    }

    private void CreateMajorTickStyle()
    {
      // Sets the length 8, the grid strip colour and near alignment on the fields, then pushes the
      // same values into the style's dependency properties so the field and property agree.
      m_majorTickStyle = new AxisTickStyleRound(this);
      m_majorTickStyle.m_iLineLength = 8;
      ChartTools.SetActualColorAsRD(ref m_majorTickStyle.m_colorUI, DefaultColors.GridStripLine, ref m_majorTickStyle.m_colorRD);
      m_majorTickStyle.m_enumAlignment = Alignment.Near;

      m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
      m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
      m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
      SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
    }
    private void CreateMinorTickStyle()
    {
      m_minorTickStyle = new AxisTickStyleRound(this);
      m_minorTickStyle.m_iLineLength = 6;
      // The minor tick uses the major tick colour at half alpha. For example, an alpha of 200
      // becomes 100.
      Color a = new ColorRD((byte)(m_majorTickStyle.m_colorRD.A / 2), m_majorTickStyle.m_colorRD.R, m_majorTickStyle.m_colorRD.G, m_majorTickStyle.m_colorRD.B).ToColor();
      ChartTools.SetActualColorAsRD(ref m_minorTickStyle.m_colorUI, a, ref m_minorTickStyle.m_colorRD);
      m_minorTickStyle.m_enumAlignment = Alignment.Near;

      m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
      m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
      m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
      SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);
    }

    protected void CreateMajorGrid()
    {
      m_majorGrid = new GridOptionsRound(this);
      // The major grid uses the major tick colour at a quarter of its alpha, such as 200 becoming
      // 50, drawn as a dotted pattern at scale 2.
      Color major = new ColorRD((byte)(m_majorTickStyle.m_colorRD.A / 4), m_majorTickStyle.m_colorRD.R, m_majorTickStyle.m_colorRD.G, m_majorTickStyle.m_colorRD.B).ToColor();
      ChartTools.SetActualColorAsRD(ref m_majorGrid.m_colorUI, major, ref m_majorGrid.m_colorRD);
      m_majorGrid.m_enumPattern = LinePattern.Dot;
      m_majorGrid.m_iPatternScale = 2;
      m_majorGrid.m_bVisible = true;

      m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, m_majorGrid.m_colorUI);
      m_majorGrid.SetCurrentValue(GridOptions.PatternProperty, m_majorGrid.m_enumPattern);
      m_majorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_majorGrid.m_iPatternScale);
      m_majorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_majorGrid.m_bVisible);
      SetCurrentValue(MajorGridProperty, m_majorGrid);
    }
    protected void CreateMinorGrid()
    {
      m_minorGrid = new GridOptionsRound(this);
      // This takes a quarter of the minor tick alpha, which is itself half the major alpha. For
      // example, 200 becomes 100 and then 25, with a dotted pattern at scale 1.
      Color minor = new ColorRD((byte)(m_minorTickStyle.m_colorRD.A / 4), m_minorTickStyle.m_colorRD.R, m_minorTickStyle.m_colorRD.G, m_minorTickStyle.m_colorRD.B).ToColor();
      ChartTools.SetActualColorAsRD(ref m_minorGrid.m_colorUI, minor, ref m_minorGrid.m_colorRD);
      m_minorGrid.m_enumPattern = LinePattern.Dot;
      m_minorGrid.m_iPatternScale = 1;
      m_minorGrid.m_bVisible = true;

      m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, m_minorGrid.m_colorUI);
      m_minorGrid.SetCurrentValue(GridOptions.PatternProperty, m_minorGrid.m_enumPattern);
      m_minorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_minorGrid.m_iPatternScale);
      m_minorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_minorGrid.m_bVisible);
      SetCurrentValue(MinorGridProperty, m_minorGrid);
    }


    /// <summary> Property changed callback. </summary>
    internal static void OnMajorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {      
      AxisPolarBase axis = (AxisPolarBase)d;
      GridOptionsRound option = (GridOptionsRound)e.NewValue;

      if (axis.m_majorGrid == option)
        return;

      axis.SetAndHookMajorGrid(option);
      // Grid changes request a layout with the 0u flag value instead of the 1024u used by most
      // range and angle changes.
      axis.SetLayoutPermission(0u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void OnMinorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      GridOptionsRound option = (GridOptionsRound)e.NewValue;

      if (axis.m_minorGrid == option)
        return;

      axis.SetAndHookMinorGrid(option);
      axis.SetLayoutPermission(0u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void AngleOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dVal = (double)e.NewValue;

      if (axis.m_dAngleOriginUI == dVal)
        return;
      axis.m_dAngleOriginUI = dVal;
      // C# % keeps the sign, so the degrees stay within -360..360 before conversion. For example,
      // 450 becomes 90, or π/2, and -450 becomes -90, or -π/2.
      axis.m_dAngleOriginApplied = MathRoutines.DegreesAsRadians(dVal % 360);

      if (axis.m_dAngleOriginApplied < -2.0 * Math.PI)
        axis.m_dAngleOriginApplied += 2.0 * Math.PI;
      else if (2.0 * Math.PI < axis.m_dAngleOriginApplied)
        axis.m_dAngleOriginApplied -= 2.0 * Math.PI;

      // The rendered angles must be refreshed before the layout request, because rendering and
      // hit-testing read them.
      axis.UpdateTotalAngle();
      axis.SetLayoutPermission(1024u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void AmplitudeAxisAngleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      AxisAngleType eVal = (AxisAngleType)e.NewValue;

      if (axis.m_eAmplitudeAxisAngleType == eVal)
        return;
      axis.m_eAmplitudeAxisAngleType = eVal;
      // Switching between Absolute and Relative changes only how the amplitude axis angle is
      // combined, so the angles are recomputed at once.
      axis.UpdateTotalAngle();
      axis.SetLayoutPermission(1024u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void AmplitudeAxisAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dVal = (double)e.NewValue;

      if (axis.m_dAmplitudeAxisDeltaAngleUI == dVal)
        return;

      axis.m_dAmplitudeAxisDeltaAngleUI = dVal;
      // Uses the same degrees-to-radians normalisation as AngleOriginChanged. For example, 370
      // becomes 10 degrees.
      axis.m_dAmplitudeAxisDeltaAngle = MathRoutines.DegreesAsRadians(dVal % 360);

      if (axis.m_dAmplitudeAxisDeltaAngle < -2.0 * Math.PI)
        axis.m_dAmplitudeAxisDeltaAngle += 2.0 * Math.PI;
      else if (2.0 * Math.PI < axis.m_dAmplitudeAxisDeltaAngle)
        axis.m_dAmplitudeAxisDeltaAngle -= 2.0 * Math.PI;

      axis.UpdateTotalAngle();
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary>
    /// The count is always stored, but MajorDiv is recomputed only for a positive count. For
    /// example, 0..10 with 4 divisions gives 2.5. A zero or negative count leaves MajorDiv
    /// unchanged and requests no layout.
    /// </summary>
    protected override void SetGridDivCount(int iNew)
    {
      m_iGridDivCount = iNew;

      if (m_iGridDivCount > 0)
      {
        m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
        SetCurrentValue(MajorDivProperty, m_dMajorDivMagnitude);
        this.SetLayoutPermission(1024u, null);
      }
    }
    /// <summary> Property changed callback. </summary>
    internal static void OnMajorDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dVal = (double)e.NewValue;

      // This guard swallows the writes that the range callbacks and SetGridDivCount make, because
      // they set the field before writing the property.
      if (axis.m_dMajorDivMagnitude == dVal)
        return;

      axis.SetMajorDiv(dVal);
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary>
    /// With KeepDivCount on, a new MajorDiv rescales both bounds by the new-to-old ratio so the
    /// division count holds. For example, going from 1 to 2 turns 0..10 into 0..20 and 2..10 into
    /// 4..20.
    /// </summary>
    private void SetMajorDiv(double dNew)
    {
      AxisPolarBase a = this;
      double before = a.m_dMajorDivMagnitude;
      a.m_dMajorDivMagnitude = dNew;

      if (a.m_bKeepDivCount)
      {
        a.m_dMaxAmplitude *= a.m_dMajorDivMagnitude / before;
        a.m_dMinAmplitude *= a.m_dMajorDivMagnitude / before;

        // The fields already hold the new bounds, so the range callbacks find them equal and
        // return. No RangeChanged event or division recount comes from this path.
        a.SetCurrentValue(MaxAmplitudeProperty, a.m_dMaxAmplitude);
        a.SetCurrentValue(MinAmplitudeProperty, a.m_dMinAmplitude);
      }
      else
      {
        // Otherwise the range stays fixed and the count becomes the truncated range divided by
        // MajorDiv, at least 1. For example, a range of 10 with MajorDiv 4 gives 2.
        a.m_iGridDivCount = (int)((a.m_dMaxAmplitude - a.m_dMinAmplitude) / a.m_dMajorDivMagnitude);
        if (a.m_iGridDivCount < 1)
          a.m_iGridDivCount = 1;
        a.SetCurrentValue(MajorDivCountProperty, a.m_iGridDivCount);
      }
    }

    /// <summary> Property changed callback. </summary>
    internal static void AmplitudeLabelsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bVal = (bool)e.NewValue;
      if (axis.m_bAmplitudeLabelsVisible == bVal)
        return;
      // Only the visibility mirror changes. The layout request lets the renderer add or remove the
      // labels.
      axis.m_bAmplitudeLabelsVisible = bVal;
      axis.SetLayoutPermission(1024u, null);
    }

    /// <summary> Property changed callback. </summary>
    internal static void DragSnapToDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bNew = (bool)e.NewValue;

      if (axis.m_bMouseDragSnapToDiv == bNew)
        return;

      axis.m_bMouseDragSnapToDiv = bNew;
      // Snapping to divisions switches off keeping the division count. The property write then
      // reaches KeepDivCountOnRangeChanged, which sees its field already false and returns.
      if (axis.m_bMouseDragSnapToDiv)
      {
        axis.m_bKeepDivCount = false;
        axis.SetCurrentValue(KeepDivCountOnRangeChangeProperty, false);
      }

      // Switching snapping off leaves KeepDivCountOnRangeChange as it is.
      axis.SetLayoutPermission(0u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void KeepDivCountOnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bNew = (bool)e.NewValue;

      if (axis.m_bKeepDivCount == bNew)
        return;

      axis.m_bKeepDivCount = bNew;
      // The reverse rule applies: keeping the count switches snapping off, and switching it off
      // leaves snapping untouched.
      if (axis.m_bKeepDivCount)
      {
        axis.m_bMouseDragSnapToDiv = false;
        axis.SetCurrentValue(DragSnapToDivProperty, false);
      }

      axis.SetLayoutPermission(0u, null);
    }
    /// <summary> Property changed callback. </summary>
    internal static void AllowScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      bool bNew = (bool)e.NewValue;

      if (axis.m_bAllowMouseScrolling == bNew)
        return;

      // Interactivity reads this field both when a press starts a drag and while dragging, so the
      // change takes effect on the next mouse event.
      axis.m_bAllowMouseScrolling = bNew;
      axis.SetLayoutPermission(0u, null);
    }

    /// <summary> Property changed callback. </summary>
    private static void UsePreviousAxisDiameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = d as AxisPolarBase;
      bool bNew = (bool)e.NewValue;
      // A layout is requested only when the setter reports a change. The setter has already
      // invalidated the charting area.
      if (axis.SetUsePreviousAxisDiameter(bNew))
        axis.SetLayoutPermission(0u, null);
    }

    private bool SetUsePreviousAxisDiameter(bool bNew)
    {
      if (m_bUsePrevAxisDiam == bNew)
        return false;
      // The charting area is invalidated when a view is attached, so the diameter shared with the
      // previous axis is taken into account.
      m_bUsePrevAxisDiam = bNew;

      if (m_ViewBase != null)
        m_ViewBase.InvalidateChartingArea();

      return true;
    }

    /// <summary> Property changed callback. </summary>
    private static void AngularTicksVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = d as AxisPolarBase;
      bool bNew = (bool)e.NewValue;
      if (axis.SetAngularTicksVisible(bNew))
        axis.SetLayoutPermission(0u, null);
    }

    private bool SetAngularTicksVisible(bool bNew)
    {
      if (m_bAngularTicksVisible == bNew)
        return false;
      m_bAngularTicksVisible = bNew;

      if (m_ViewBase != null)
        m_ViewBase.InvalidateChartingArea();

      // The grid lines are rebuilt as well, because tick visibility is part of what they draw.
      MajorGridLinesDirty = true;
      return true;
    }

    /// <summary> Property changed callback. </summary>
    internal static void AmplitudeLabelsAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dNew = (double)e.NewValue;

      if (axis.SetAmplitudeLabelsAngle(dNew))
        axis.SetLayoutPermission(0u, null);
    }

    private bool SetAmplitudeLabelsAngle(double dNewAngle)
    {
      if (m_dAmplitudeLabelsAngle == dNewAngle)
        return false;
      m_dAmplitudeLabelsAngle = dNewAngle;

      // Only the label positions are marked dirty. Grid lines and draw data are kept.
      AmplitudeLabelsPosDirty = true;
      return true;
    }

    /// <summary>
    /// Property callback. 
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    internal static object OnInnerCircleRadiusPercentageCoerce(DependencyObject d, object o)
    {
      // Clamps to 0..100 instead of rejecting the value. For example, -5 gives 0 and 150 gives
      // 100.
      int iNew = (int)o;
      if (iNew < 0)
        iNew = 0;
      else if (100 < iNew)
        iNew = 100;

      return iNew;
    }
    ///<summary>
    ///Property coerce value event
    ///</summary>
    internal static object OnMinAmplitudeCoerce(DependencyObject d, object o)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dNew = (double)o;

      // Clamps against the current maximum. For example, with a maximum of 10, a requested 12
      // becomes 10 minus cdMinRange.
      if (axis.m_dMaxAmplitude - cdMinRange < dNew)
        dNew = axis.m_dMaxAmplitude - cdMinRange;

      return dNew;
    }
    /// <summary>
    /// Property callback. 
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    internal static object OnMinorDivCountCoerce(DependencyObject d, object o)
    {
      // Counts below 1 become 1, so a request of 0 or -3 yields 1.
      int iNew = (int)o;
      if (iNew < 1)
        return 1;

      return iNew;
    }
    /// <summary>
    /// Property callback. 
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    internal static object OnMaxAmplitudeCoerce(DependencyObject d, object o)
    {
      AxisPolarBase axis = (AxisPolarBase)d;
      double dNew = (double)o;

      // Clamps against the current minimum. For example, with a minimum of 5, a requested 2
      // becomes 5 plus cdMinRange.
      if (dNew < axis.m_dMinAmplitude + cdMinRange)
        dNew = axis.m_dMinAmplitude + cdMinRange;

      return dNew;
    }
    /// <summary> Property coercion methods. </summary>
    internal static object OnMajorDivCoerce(DependencyObject d, object o)
    {
      double margin = (double)o;
      // Zero or negative intervals become 0.0001, so range-divided-by-MajorDiv calculations always
      // have a positive divisor.
      if (margin <= 0)
        return 0.0001;

      return margin;
    }

    protected void ValueToString(SupplyCustomAmplitudeStringEventArgs args)
    {
      // Handlers fill the args with the custom text. With no handler attached, the args are left
      // as the caller built them.
      if (SupplyCustomAmplitudeString != null)
        SupplyCustomAmplitudeString(this, args);
    }

    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      // Serialization does not run field initializers or constructors for the non-serialized
      // fields, so the label font is rebuilt from its saved reference and batchList is created
      // again here.
      m_labelsFont = m_labelsFontRef.SaveThisFont();
      batchList = new List<BatchTextDrawItem>();
    }

    #region Dependency properties internal method

    internal override bool SetMorphType(IChartNodeInt owner)
    {
      bool bOwnerChanged = false;

      // Casting with as means an owner that is not a polar view leaves m_View null. Any owner
      // change marks the label positions and grid lines dirty.
      if (m_View != (owner as ViewPolarBase))
      {
        bOwnerChanged = true;

        AmplitudeLabelsPosDirty = true;
        MajorGridLinesDirty = true;

        m_View = (owner as ViewPolarBase);
      }

      // Each child is re-parented to this axis after the base, and a layout is needed if any of
      // them reports one.
      bool bLayoutNeeded = base.SetMorphType(owner);

      if (m_majorTickStyle != null)
        bLayoutNeeded |= m_majorTickStyle.SetMorphType(this);
      if (m_minorTickStyle != null)
        bLayoutNeeded |= m_minorTickStyle.SetMorphType(this);
      if (m_title != null)
        bLayoutNeeded |= m_title.SetMorphType(this);
      if (m_units != null)
        bLayoutNeeded |= m_units.SetMorphType(this);
      if (m_majorGrid != null)
        bLayoutNeeded |= m_majorGrid.SetMorphType(this);
      if (m_minorGrid != null)
        bLayoutNeeded |= m_minorGrid.SetMorphType(this);
      if (m_scaleNib != null)
        bLayoutNeeded |= m_scaleNib.SetMorphType(this);
      if (m_labelsFont != null)
        bLayoutNeeded |= m_labelsFontRef.SetMorphType(this);

      return (bLayoutNeeded || bOwnerChanged || AmplitudeLabelsPosDirty || AmplitudeLabelsPosDirty);
    }

    internal override bool Interactivity(UserInteractiveDeviceEventArgs inputEvent,
      UserInteractiveDeviceEventType inputEventType, ViewMouseOutState viewMouseOverState,
      bool groupSelected, bool handled, bool allowAnyInteraction)
    {
      // A hidden axis takes no part in hit-testing or dragging.
      if (m_bVisible == false)
        return false;

      // The base handling runs with groupSelected forced to true, and its return value is not
      // used.
      base.Interactivity(inputEvent, inputEventType, viewMouseOverState, true, handled, allowAnyInteraction);

      m_prevMouseOverState = m_mouseOverState;
      m_mouseOverState = MouseOverState.NotOver;
      // Hit regions are tested in priority order: the scale-start nib, the scale-end nib, the
      // amplitude axis line, then the angular circle. The first match sets the hover state.
      if (handled == false)
      {

        if (m_bAllowMouseScaling && IsMouseOverElement(m_elmtAxisMSC, inputEvent))
          m_mouseOverState = MouseOverState.OverScaleStart;
        else if (m_bAllowMouseScaling && IsMouseOverElement(m_elmtAxisMEC, inputEvent))
          m_mouseOverState = MouseOverState.OverScaleEnd;
        else if (m_bDiamAxisLineVisible && IsMouseOverAmplitudeAxisLine(m_iMouseX, m_iMouseY))
          m_mouseOverState = MouseOverState.OverAmplitudeAxisLine;
        else if (m_bAngularAxisCircleVisible && IsMouseOverAngularAxisCircle(m_iMouseX, m_iMouseY))
          m_mouseOverState = MouseOverState.OverAngularAxisCircle;

      }

      if (m_mouseOverState != MouseOverState.NotOver)
        HandleOver();
      else
        HandleNotOver();

      // Hovering promotes Idle to IdleOver, but it never interrupts a selection or a drag already
      // under way.
      if (m_mouseOverState != MouseOverState.NotOver && m_interactionState == UserInteractiveObject.InteractionState.Idle)
        m_interactionState = UserInteractiveObject.InteractionState.IdleOver;

      // A change of hover state rebuilds the line thickness adjuster so the highlight follows the
      // mouse.
      if (m_prevMouseOverState != m_mouseOverState)
        FastLineThicknessAdjusterDirty = true;

      float ax = m_ptfCenter.X; float ay = m_ptfCenter.Y;

      if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
      {
        if (inputEventType == UserInteractiveDeviceEventType.Pressed)
        {
          // Screen y grows downward, so dy is flipped to get a mathematical angle. For example,
          // with the centre at (100, 100), a press at (150, 100) gives 0 and a press at (100, 50)
          // gives π/2.
          double dx = m_iMouseDownX - ax;
          double dy = ay - m_iMouseDownY;
          double vecLen_at_MD = Math.Sqrt(dx * dx + dy * dy);
          dx /= vecLen_at_MD;
          dy /= vecLen_at_MD;
          m_dDragStartAngle = Math.Atan2(dy, dx);
          m_dOrigAngleAtDragStart = m_dAngleOriginApplied;
          // norm scaled vector is used to determine if delta X and/or Y is needed
          m_dOrigVectorLen = MathRoutines.GetCatheterFrom_Angle_and_Hypotenuse(vecLen_at_MD, m_dDragStartAngle - this.m_dAmplitudeAxisRenderedAngleRad);

          // The hover state chosen above decides the drag mode. Scrolling and scaling take effect
          // only when they are allowed, and hovering elsewhere falls back to no mode.
          switch (m_mouseOverState)
          {
            default:
              m_cursorMode = AxisCursorMode.None; m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
              break;
            case MouseOverState.OverAmplitudeAxisLine:
              if (m_bAllowMouseScrolling)
              {
                m_cursorMode = AxisCursorMode.AxisDrag;
                // The range at press time is snapshotted so each move applies its total offset to
                // the starting range, rather than adding up small steps.
                minAmplitudeWhenDragStart = m_dMinAmplitude; maxAmplitudeWhenDragStart = m_dMaxAmplitude;
              }
              break;
            case MouseOverState.OverAngularAxisCircle:
              m_cursorMode = AxisCursorMode.Rotate;
              break;
            case MouseOverState.OverScaleStart:
              if (m_bAllowMouseScaling)
              {
                m_cursorMode = AxisCursorMode.ScaleMin;
                minAmplitudeWhenDragStart = m_dMinAmplitude; maxAmplitudeWhenDragStart = m_dMaxAmplitude;
              }
              break;
            case MouseOverState.OverScaleEnd:
              if (m_bAllowMouseScaling)
              {
                m_cursorMode = AxisCursorMode.ScaleMax;
                minAmplitudeWhenDragStart = m_dMinAmplitude; maxAmplitudeWhenDragStart = m_dMaxAmplitude;
              }
              break;
          }
          FastLineThicknessAdjusterDirty = true;

          // The press is reported as handled, so the caller treats this axis as the one that took
          // the event.
          return true;
        }
        else if (inputEventType == UserInteractiveDeviceEventType.Moved)
          m_interactionState = UserInteractiveObject.InteractionState.Drag;
      }
      if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
      {
        double dx = (float)m_iMouseX - ax;
        double dy = ay - (float)m_iMouseY;
        double vecLen_at_MD = Math.Sqrt(dx * dx + dy * dy);
        dx /= vecLen_at_MD;
        dy /= vecLen_at_MD;
        double angleRad_at_MD = Math.Atan2(dy, dx);
        double deltaAngle = angleRad_at_MD - m_dDragStartAngle;
        if (m_bReversed)
          deltaAngle = -deltaAngle;

        double vecLen_at_Mouse_Down = MathRoutines.GetCatheterFrom_Angle_and_Hypotenuse(vecLen_at_MD, angleRad_at_MD - this.m_dAmplitudeAxisRenderedAngleRad);
        // The pixel movement along the amplitude axis is scaled by range over layout diameter. For
        // example, with a range of 0..10, a width of 200 and a move of 20 px toward the centre,
        // delta is 20 × 10 / 200 = 1, so scrolling yields 1..11.
        double delta = (m_dOrigVectorLen - vecLen_at_Mouse_Down) *
          (maxAmplitudeWhenDragStart - minAmplitudeWhenDragStart) / m_sizefLayoutDiameter.Width;

        if (m_bAmplitudeReversed)
          delta = -delta;
        // With snapping on, delta is rounded by RoundToNearestInterval using the current MajorDiv
        // as the interval.
        if (m_bMouseDragSnapToDiv)
          delta = ChartTools.RoundToNearestInterval(delta, m_dMajorDivMagnitude);

        switch (m_cursorMode)
        {
          case AxisCursorMode.AxisDrag:
            if (m_bAllowMouseScrolling)
            {
              // Both bounds are shifted by the same delta from the press-time snapshot, which
              // keeps the span.
              this.SetCurrentValue(MinAmplitudeProperty, (minAmplitudeWhenDragStart + delta));
              this.SetCurrentValue(MaxAmplitudeProperty, (maxAmplitudeWhenDragStart + delta));
            }
            break;
          case AxisCursorMode.Rotate:
            // The rotation adds the angle swept since the press to the origin captured then.
            // AngleOriginChanged then normalises the degrees.
            this.SetCurrentValue(AngleOriginProperty, MathRoutines.RadiansAsDegrees(m_dOrigAngleAtDragStart + deltaAngle));            
            break;
          case AxisCursorMode.ScaleMin:
            // A reversed scale nib inverts the direction, so the nib moves with the mouse.
            if (m_scaleNib.m_bReversed)
              delta = -delta;

            if (m_bAllowMouseScaling)
              this.SetCurrentValue(MinAmplitudeProperty, (minAmplitudeWhenDragStart + delta));
            break;
          case AxisCursorMode.ScaleMax:
            if (m_scaleNib.m_bReversed)
              delta = -delta;

            if (m_bAllowMouseScaling)
              this.SetCurrentValue(MaxAmplitudeProperty, (maxAmplitudeWhenDragStart + delta));
            break;
          case AxisCursorMode.None:
            break;
        }
        FastLineThicknessAdjusterDirty = true;
        // Every drag move reports itself as handled, whatever the cursor mode.
        return true;
      }
      if (m_interactionState == UserInteractiveObject.InteractionState.Release)
      {
        // After release the axis stays in Release while still hovered, and drops to Idle once the
        // mouse leaves.
        if (m_mouseOverState == MouseOverState.NotOver)
          m_interactionState = UserInteractiveObject.InteractionState.Idle;
      }
      else
      {
        // Outside a release, any drag mode is cleared, and the axis goes idle when not hovered.
        m_cursorMode = AxisCursorMode.None;
        if (m_mouseOverState == MouseOverState.NotOver)
          m_interactionState = UserInteractiveObject.InteractionState.Idle;
      }

      // Reports true when the interaction state differs from the previous one, so the caller can
      // refresh.
      if (m_interactionState != m_prevInteractionState)
        return true;

      return false;
    }
    #endregion

    #region Get, screen&value to point(x, y)
    /// <summary> Converts a value to a coordinate on graph screen using Dip. </summary>
    /// <param name="Point">Point to process (value space).</param>
    public override PointFloat ValueToCoord(IPointRound Point, bool UseDip = true)
    { return ValueToCoord((IPointPolar)Point, UseDip); }

    /// <summary> Converts a value to a coordinate on graph screen using Dip. </summary>
    /// <param name="angle">Angle to process (value space).</param>
    /// <param name="amplitude">Amplitude to process (value space).</param>
    public PointFloat ValueToCoordDouble(double angle, double amplitude, bool UseDip = true)
    {
      PointFloat point = new PointFloat();
      // Despite its name, this variable holds the radius. For example, an axis diameter of 400
      // with 25% inner circle gives a radius of 200, an inner radius of 50, and 150 / 10 = 15 px
      // per unit for a 0..10 range.
      double diameter = m_dAxisDiameter / 2;
      double innerRadius = diameter * m_innerCircleRadiusPercentage / 100.0;
      double fAmpFact = (diameter - innerRadius) / (m_dMaxAmplitude - m_dMinAmplitude);

      // Shares the mapping with the IPointPolar overload, and only the source of the angle and
      // amplitude differs.
      ValueToCoord_Implementation(angle, amplitude, innerRadius, fAmpFact, out float x, out float y, UseDip);
      point.X = x; point.Y = y;

      return point;
    }

    /// <summary> Converts a polar value to coordinate to graph screen using Dip (default always real resolution). </summary>
    /// <param name="point">Polar point to process (value space).</param>
    /// <param name="useDip">Dip (default always real resolution).</param>
    public PointFloat ValueToCoord(IPointPolar point, bool useDip = true)
    {
      PointFloat fpt = new PointFloat();

      // Same radius, inner radius and pixels-per-unit factor as ValueToCoordDouble, recomputed on
      // each call.
      double diameter = m_dAxisDiameter / 2;
      double innerRadius = diameter * m_innerCircleRadiusPercentage / 100.0;
      double fAmpFact = (diameter - innerRadius) / (m_dMaxAmplitude - m_dMinAmplitude);

      ValueToCoord_Implementation(point.Angle, point.Amplitude, innerRadius, fAmpFact, out float x, out float y, useDip);
      fpt.X = x; fpt.Y = y;
      
      return fpt;
    }


    /// <summary> Calculates inner radius and amplitude factor. </summary>
    internal void GetInnerRadiusAndAmpFactor(out double innerRadius, out double ampFact)
    {
      // Gives batch callers the two per-call factors once, so they can call
      // ValueToCoord_Implementation for many points without recomputing them.
      double diameter = m_dAxisDiameter / 2;
      innerRadius = diameter * m_innerCircleRadiusPercentage / 100.0;
      ampFact = (diameter - innerRadius) / (m_dMaxAmplitude - m_dMinAmplitude);
    }
    /// <summary> Creates a point from value (polar point) to coordinate on graph screen using Dip (default always real resolution). </summary>
    internal void ValueToCoord_Implementation(double polarAngle, double amplitude, double innerRadius, double ampFact, out float x, out float y, bool useDip = true)
    {
      // The amplitude maps linearly from the inner radius outward, and reversal anchors the
      // maximum at the inner radius. With the figures above, an amplitude of 4 gives 50 + 4 × 15 =
      // 110 px, or 50 + 6 × 15 = 140 px when reversed.
      double Amplitude;
      if (m_bAmplitudeReversed)
        Amplitude = innerRadius + (m_dMaxAmplitude - amplitude) * ampFact;
      else
        Amplitude = innerRadius + (amplitude - m_dMinAmplitude) * ampFact;

      double angle;
      // The angle is taken in degrees, converted to radians and added to the rendered angular
      // origin. Reversal negates the data angle before the addition.
      if (m_bReversed)
        angle = (-polarAngle.DegToRad() + m_dAngularAxisRenderedAngleRad);
      else
        angle = (polarAngle.DegToRad() + m_dAngularAxisRenderedAngleRad);

      // In DIP mode the pixel result is divided by the DpiHelper factors. Otherwise the factors
      // are 1 and raw pixels are returned.
      PointFloat dpi = useDip ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1, 1);
      x = (float)(m_ptfCenter.X + Amplitude * Math.Cos(angle)) / dpi.X;
      // The sine term is subtracted because screen y grows downward. For example, with the centre
      // at (300, 300), a radius of 110 and an angle of 0, the point is (410, 300).
      y = (float)(m_ptfCenter.Y - Amplitude * Math.Sin(angle)) / dpi.Y;
    }

    /// <summary> Converts value (angle in radians) to point on graph screen. </summary>
    internal Arction.RenderingDefinitions.PointFloat ValueToCoord_Implementation(double polarAngle, double amplitude, bool useDip = false)
    {
      // Takes the angle in radians, converts it to degrees for ValueToCoord, and defaults to raw
      // pixels rather than DIP.
      return ValueToCoord(new PointPolar(polarAngle.RadToDeg(), amplitude), useDip).ToRenderingPoint();
    }

    /// <summary> Converts Dip coordinate on viewport to value. </summary>
    /// <param name="Coord">Coordinate to process.</param>
    public PointPolar CoordToValue(PointFloat Coord, bool UseDip = true)
    {
      // Without a chart owner there is no DPI scale to convert with, so both components come back
      // as NaN.
      if (m_chartOwner == null)
        return new PointPolar(double.NaN, double.NaN);

      PointPolar point = new PointPolar();

      double relativeAngle, amplitude;
      // The radian angle from the conversion is stored through AngleInternal, while the amplitude
      // is stored as is.
      ScreenCoordsToValueCoords_Implementation(Coord.X, Coord.Y, m_dAxisDiameter / 2, out relativeAngle, out amplitude, UseDip);
      point.AngleInternal = relativeAngle;
      point.Amplitude = amplitude;

      return point;
    }

    public void CoordToValue(int x, int y, out double angle, out double amplitude, bool UseDip = true)
    {
      double randAngle;
      ScreenCoordsToValueCoords_Implementation(x, y, m_dAxisDiameter / 2, out randAngle, out amplitude, UseDip);
      // Unlike the PointFloat overload, this converts the angle to degrees and does not check for
      // a chart owner.
      angle = MathRoutines.RadiansAsDegrees(randAngle);
    }

    /// <summary> Converts Screen coordinate to value. </summary>
    internal void ScreenCoordsToValueCoords_Implementation(double x, double y, double rx0,
      out double relativeAngle, out double amplitude, bool UseDip = true)
    {
      // DIP input is multiplied by the chart owner's DPI scale to get pixels, which is the inverse
      // of the division in ValueToCoord_Implementation.
      PointFloat dpi = UseDip ? new PointFloat(m_chartOwner.DpiScaleX, m_chartOwner.DpiScaleY) : new PointFloat(1, 1);

      double dx = x * dpi.X - m_ptfCenter.X;
      double dy = m_ptfCenter.Y - y * dpi.Y;
      double vecLen = Math.Sqrt(dx * dx + dy * dy);
      dx /= vecLen;
      dy /= vecLen;

      // Atan2 gives a value in -π..π. The rendered origin is then removed, and the order is
      // mirrored for a reversed axis.
      relativeAngle = (Math.Atan2(dy, dx));
      if (m_bReversed) 
        relativeAngle = -relativeAngle + m_dAngularAxisRenderedAngleRad; 
      else relativeAngle = relativeAngle - m_dAngularAxisRenderedAngleRad;

      if (relativeAngle<0 || relativeAngle> 2 * Math.PI)
      {
        double mod = 2 * Math.PI;
        // Wraps the angle into 0..2π. For example, -π/2 becomes 3π/2.
        relativeAngle = ((relativeAngle % mod) + mod) % mod;
      }

      double innerRadius = rx0 * m_innerCircleRadiusPercentage / 100.0;
      double vecLen_at_RX0 = rx0 - innerRadius;

      // This inverts the forward mapping. With the earlier figures, a distance of 110 px gives 0 +
      // (110 − 50) × 10 / 150 = 4. Points inside the inner circle give values below the minimum,
      // because nothing is clamped.
      if (m_bAmplitudeReversed)
        amplitude = m_dMaxAmplitude - ((vecLen - innerRadius) * (m_dMaxAmplitude - m_dMinAmplitude) / vecLen_at_RX0);
      else
        amplitude = m_dMinAmplitude + ((vecLen - innerRadius) * (m_dMaxAmplitude - m_dMinAmplitude) / vecLen_at_RX0);
    }
    #endregion

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public override string ToString()
    { return ""; }

    internal override Arction.RenderingDefinitions.PointFloat GetTitlePosition(BorderedFilledTitle title)
    {
      // The title's value position holds the angle in radians in X and the amplitude in Y. For a
      // sector title, the sector's begin angle is added to the angle.
      double angle = title.m_valuePosition.X;      
      if (title.m_owner is Sector sector)
        angle += sector.m_dBeginAngle;

      // The point is computed in pixels and then converted to DIP, and the title's own offsets are
      // added afterwards.
      Arction.RenderingDefinitions.PointFloat point = ValueToCoord(new PointPolar(angle.RadToDeg(), title.m_valuePosition.Y), false).AsDip();
      point.X += title.m_fOffsetX;
      point.Y += title.m_fOffsetY;

      // Sector titles also get the sector's title point offset on top of the title's own offset.
      if (title.m_owner is Sector sctr)
      {
        point.X += sctr.m_title.m_pointOffset.X;
        point.Y += sctr.m_title.m_pointOffset.Y;
      }

      return point;
    }

    internal override AngularAxisTickSettings GetAngularAxisTickSettings()
    {
      // Falls back to a width of 1, colour 0 and length 5 when there is no major tick style.
      // ShowAroundCircumference is the inner radius as a fraction of the full diameter. For
      // example, 50% gives 0.25.
      return new AngularAxisTickSettings()
      {
        AngularTicksVisible = m_bAngularTicksVisible,
        TickMarkWidth = (m_majorTickStyle != null) ? m_majorTickStyle.TickMarkWidth : 1,
        ColorInARGB = (m_majorTickStyle != null) ? m_majorTickStyle.m_colorRD.ToArgb() : 0,
        LineLength = (m_majorTickStyle != null) ? m_majorTickStyle.m_iLineLength : 5,
        ShowAroundCircumference = m_innerCircleRadiusPercentage / 200f,
        AutoMargins = true, Alignment = Alignment.Near
      };
    }
    /// <summary>
    /// With no major tick style this reports a length of 0, not the 5 used in the tick settings
    /// above.
    /// </summary>
    internal override int GetAngularAxisTickLength()
    {
      return (m_majorTickStyle != null) ? m_majorTickStyle.m_iLineLength : 0;
    }

    /// <summary>
    /// Freezable cloning needs a fresh instance, so the parameterless serialization constructor is
    /// used here and no owner view is attached.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new AxisPolarBase();
    }

    #region Events

    /// <summary>
    /// Occurs when the amplitude range of this axis has changed.
    /// </summary>
    [Description("Range has changed.")]
    [field: NonSerialized]
    public event RangeChangedEventHandler RangeChanged;

    /// <summary>
    /// The delegate to use for handlers that receive the RangeChanged event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the RangeChanged event.")]
    public delegate void RangeChangedEventHandler(object sender, RangeChangedPolarEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.")]
    public delegate void SupplyCustomAmplitudeStringEventHandler(object sender, SupplyCustomAmplitudeStringEventArgs e);

    /// <summary> Event to format amplitude as a custom string. </summary>
    [Description("Event to format amplitude as a custom string.")]
    public event SupplyCustomAmplitudeStringEventHandler SupplyCustomAmplitudeString;
    #endregion
  }
}
