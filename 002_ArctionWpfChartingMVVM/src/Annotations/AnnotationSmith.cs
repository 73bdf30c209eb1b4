namespace Arction.Wpf.ChartingMVVM.Annotations
{
  using System;
  using System.ComponentModel;
  using System.Windows;

  using Arction.RenderingDefinitions;
  using Arction.Wpf.ChartingMVVM;
  using Arction.Wpf.Windows;
  using Arction.Wpf.ChartingMVVM.Axes;
  using Arction.Wpf.ChartingMVVM.TypeConverters;
  using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
  using Arction.Wpf.ChartingMVVM.RenderableChartNodes.Drawing;

  /// <summary>
  /// Annotation for ViewSmith.
  /// </summary>
  /// <remarks>
  /// Default LocationAxisValues: (0.2, 0.3).
  /// </remarks>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Annotation for ViewSmith.")]
  public class AnnotationSmith : AnnotationRound
  {
    // Extra dependency properties for axis-bound store data.
    /// <summary>
    /// Location.
    /// </summary>
    public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register("LocationAxisValues",
      typeof(PointSmith),
      typeof(AnnotationSmith),
      new PropertyMetadata(null, OnLocationAxisValuesChanged));

    /// <summary>
    /// Target.
    /// </summary>
    public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register("TargetAxisValues",
      typeof(PointSmith),
      typeof(AnnotationSmith),
      new PropertyMetadata(null, OnTargetAxisValuesChanged));




    // PUBLIC PROPERTIES

    /// <summary>
    /// Gets or sets location axis values. This is a dependency property.
    /// </summary>
    [Description("Gets or sets location axis values. This is a dependency property.")]
    public PointSmith LocationAxisValues
    {
      get
      {
        return GetValue(LocationAxisValuesProperty) as PointSmith;
      }
      set
      {
        SetValue(LocationAxisValuesProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets target axis values. This is a dependency property.
    /// </summary>
    [Description("Gets or sets target axis values. This is a dependency property.")]
    public PointSmith TargetAxisValues
    {
      get
      {
        return GetValue(TargetAxisValuesProperty) as PointSmith;
      }
      set
      {
        SetValue(TargetAxisValuesProperty, value);
      }
    }

    // DATA
    internal PointSmith m_locationAxisValues = null;

    /// <summary>
    /// Holds the same PointSmith instance as the TargetAxisValues dependency property, so the
    /// changed-callback can tell a real change from a re-set by comparing references.
    /// </summary>
    internal PointSmith m_pnTargetAxisValues = null;


    // EVENTS

    /// <summary>
    /// The delegate to use for handlers that receive the TargetChangedByUser event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
    public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserSmithEventArgs e);

    /// <summary>
    /// Target has changed.
    /// </summary>
    [Description("Target has changed.")]
    [field: NonSerialized()]
    public event TargetChangedByUserEventHandler TargetChangedByUser;

    /// <summary>
    /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
    public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserSmithEventArgs e);

    /// <summary>
    /// Location screen coordinates have changed.
    /// </summary>
    [Description("Location screen coordinates have changed.")]
    [field: NonSerialized()]
    public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;


    // CONSTRUCTORS
    /// <summary>
    /// Explicitly assigns axis
    /// </summary>
    /// <param name="owner">Can not be null </param>
    /// <param name="axis">Can be null </param>
    public AnnotationSmith(ViewSmith owner, AxisSmith axis)
      : base(owner)
    {
      // A null axis is allowed here; SetChartProp later fills it from the owner view's axis when
      // that view is set.
      this.m_axisSmith = axis;
      Init();
    }//constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationSmith"/> class. Does not have an owner.
    /// </summary>
    public AnnotationSmith()
    {
      Init();
    }//constructor

    private void Init()
    {
      // Both points always get a default of (0.2, 0.3), so the axis-value accessors below never
      // meet a null point after construction.
      InitLocationAxisValues();
      InitTargetAxisValues();
    }//meth

    #region DISPOSE

    ///<summary>
    /// Releases the resources used by an instance of the <see cref="AnnotationSmith"/>  class.
    ///</summary>
    ///<param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_locationAxisValues != null)
        {
          m_locationAxisValues.Dispose();
        }//if

        if (m_pnTargetAxisValues != null)
        {
          m_pnTargetAxisValues.Dispose();
        }//if
      }//if
      // Cleared even when disposing is false, so a finalizer path drops the references without
      // calling into the point objects.
      m_locationAxisValues = null;
      m_pnTargetAxisValues = null;
      base.Dispose(disposing);
    }//meth

    #endregion

    internal override bool SetChartProp(IChartNodeInt chart)
    {
      // After Dispose the point fields are null, so this early return keeps the target point call
      // below from failing.
      if (m_disposed)
      {
        return false;
      }//if

      bool boolDirty = base.SetChartProp(chart);

      // check if axis can be assigned from owner, must be able to convert
      if ((m_axisSmith == null) && m_view.IsNotNullReference(false))
      {
        // Only taken while no axis is assigned; an axis given to the constructor is never replaced
        // by the view's axis.
        m_axisSmith = m_view.m_viewSmith.Axis;
      }//if

      // Rebinds the target and location points to this annotation.
      boolDirty |= m_pnTargetAxisValues.SetChartProp(this);
      boolDirty |= m_locationAxisValues.SetChartProp(this);

      return boolDirty;
    }

    internal override PointFloat GetTargetImageCoord(double voltageDivX, double voltageDivY, int iZoom = 0)
    {
      PointFloat p;

      p = new PointFloat();

      // In axis-value mode without an axis, the result stays at (0, 0) rather than at the stored
      // screen target.
      if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
      {
        // convert axis values to screen coordinates
        if (m_axisSmith != null)
        {
          m_axisSmith.ValueToCoord(
            this.m_pnTargetAxisValues.RealValue, this.m_pnTargetAxisValues.ImgValue,
            out p.X, out p.Y);
        }
      }
      else
      {
        p.X = (float)m_targetScreenCoord.m_dX;
        p.Y = (float)m_targetScreenCoord.m_dY;
      }

      return p;
    }

    internal override PointFloat GetLocationImageCoord(double voltageDivX, double voltageDivY, int iZoom = 0)
    {
      PointFloat p = new PointFloat();
      p.X = 0;
      p.Y = 0;

      // convert axis values to screen coordinates
      if (this.m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisSmith != null)
      {
        m_axisSmith.ValueToCoord(
          this.m_locationAxisValues.RealValue, this.m_locationAxisValues.ImgValue,
          out p.X, out p.Y);
      }
      // Default to absolute based on top left corner. 
      // Relative is for absolute based on target position.
      else if (this.m_locationCoordSystem == CoordinateSystem.AbsoluteTopLeft)
      {
        p.X = (float)m_pnLocationScreenCoords.m_dX;
        p.Y = (float)m_pnLocationScreenCoords.m_dY;
      }
      else // first you need get the target position and it's relative in nature from there on
        if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
      {
        //location relative is handled as absolute coords anchored on Target position
        PointFloat pTarget = GetTargetImageCoord(-1, -1);
        // add relative offset to absolute screen position
        p.X = pTarget.X;
        p.Y = pTarget.Y;
        p.X += (float)m_pnLocationRelativeOffset.X;
        p.Y += (float)m_pnLocationRelativeOffset.Y;
      }//else if

      return p;
    }

    // Handlers for public location dependency properties:
    private void Location_changed(PointSmith newLocation)
    {
      // The old point is disposed only when a different instance arrives; setting the same
      // instance again must not dispose the live point.
      if ((m_locationAxisValues != null) && (m_locationAxisValues != newLocation))
      {
        // remove handlers first
        m_locationAxisValues.Dispose();
      }//if

      this.m_locationAxisValues = newLocation;


      if (m_locationAxisValues != null)
      {
        m_locationAxisValues.SetChartProp(this);
      }
      else
      {
        // A null assignment is replaced by a fresh default point, so the field is never left null.
        InitLocationAxisValues();
      }//else
    }//meth

    private void Target_changed(PointSmith newTarget)
    {
      // The same rule as for the location: only a different instance causes the old target point
      // to be disposed.
      if ((m_pnTargetAxisValues != null) && (m_pnTargetAxisValues != newTarget))
      {
        // remove handlers first
        m_pnTargetAxisValues.Dispose();
      }//if

      this.m_pnTargetAxisValues = newTarget;


      if (m_pnTargetAxisValues != null)
      {
        m_pnTargetAxisValues.SetChartProp(this);
      }
      else
      {
        InitTargetAxisValues();
      }//else
    }//meth


    /// <summary>
    /// Method to convert Location screen coords back to axis values
    /// </summary>
    protected override void SetLocationFromAxisValues(PointFloat Coords)
    {
      double dx, dy;

      // Unlike the other conversions, this one has no null check and needs an assigned axis.
      m_axisSmith.CoordToValue(Coords.X, Coords.Y, out dx, out dy);

      this.m_locationAxisValues.SetValues(dx, dy);
    }//meth

    /// <summary>
    /// Move location axis values by user.
    /// </summary>
    protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
    {
      if (m_axisSmith != null)
      {
        double dx, dy;
        // convert back to axis values and update axis values
        this.m_axisSmith.CoordToValue(
          pnRenderLocationCoordOnButtonDown.X + (x - ButtonDownRenderPosition.X),
          pnRenderLocationCoordOnButtonDown.Y + (y - ButtonDownRenderPosition.Y),
          out dx, out dy);

        this.m_locationAxisValues.SetValues(dx, dy);
      }//if
    }//meth

    /// <summary>
    /// Adjust location axis values by user.
    /// </summary>
    protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
    {
      PointFloat pnScreenLocation = new PointFloat();
      pnScreenLocation.X = 0;
      pnScreenLocation.Y = 0;
      // This overwrites the zero initialisation above; the screen position at button-down is the
      // value used.
      pnScreenLocation = ButtonDownScreenPosition;

      // convert back to axis values and update axis values
      if (m_axisSmith != null)
      {
        double dx, dy;
        // The screen position is truncated to int before the axis-coordinate offset is added.
        this.m_axisSmith.CoordToValue(
          (float)(m_buttonDownAxisCoordX + (int)pnScreenLocation.X),
          (float)(m_buttonDownAxisCoordY + (int)pnScreenLocation.Y),
          out dx, out dy);
        this.m_locationAxisValues.SetValues(dx, dy);
      }//if
    }//meth

    /// <summary>
    /// Move target axis values or screen coordinates by user.
    /// </summary>
    protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
    {
      if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
      {
        // convert back to axis values and update axis values
        if (m_axisSmith != null)
        {
          double dx, dy;

          // The target centre is the mouse position minus the offset recorded at button-down, so
          // the target does not jump to the cursor.
          this.m_axisSmith.CoordToValue(
            x - vButtonDownFromTargetRenderCenter.X,
            y - vButtonDownFromTargetRenderCenter.Y,
            out dx, out dy);
          // Writes through the property onto the stored target point instance, the same object
          // m_pnTargetAxisValues holds.
          this.TargetAxisValues.SetValues(dx, dy);
        }//if
      }
      else
      {
        // target screen coordinates
        m_targetScreenCoord.m_dX = x;
        m_targetScreenCoord.m_dY = y;
        // In screen mode the target follows the cursor exactly; the button-down offset is not
        // used.
        m_targetScreenCoord.RaiseCoordsChangedByUser();
      }//else
    }//meth

    private void InitLocationAxisValues()
    {
      // Set default (0.2, 0.3).
      m_locationAxisValues = new PointSmith(0.2, 0.3, this);

      // init it.
      SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
    }//meth

    private void InitTargetAxisValues()
    {
      // Use default (0.2, 0.3).
      m_pnTargetAxisValues = new PointSmith(0.2, 0.3, this);

      // init it.
      SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
    }//meth


    #region RAISE_EVENTS

    internal override void RaiseTargetChangedByUser(ref bool bCancelRendering)
    {
      if (TargetChangedByUser != null)
      {
        TargetChangedByUserSmithEventArgs e = new TargetChangedByUserSmithEventArgs();
        e.Annotation = this;
        e.RealValue = m_pnTargetAxisValues.RealValue;
        // Handlers receive the caller's current cancel flag and can change it; the result is
        // copied back through the ref argument.
        e.CancelRendering = bCancelRendering;
        e.ImgValue = m_pnTargetAxisValues.ImgValue;
        TargetChangedByUser(this, e);
        bCancelRendering = e.CancelRendering;
      }//if
    }//meth

    internal override void RaiseLocationAxisValuesChangedByUser(ref bool bCancelRendering)
    {
      if (LocationAxisValuesChangedByUser != null)
      {
        LocationAxisValuesChangedByUserSmithEventArgs e = new LocationAxisValuesChangedByUserSmithEventArgs();
        e.Annotation = this;
        e.RealValue = m_locationAxisValues.RealValue;
        e.CancelRendering = bCancelRendering;
        e.ImgValue = m_locationAxisValues.ImgValue;
        LocationAxisValuesChangedByUser(this, e);
        bCancelRendering = e.CancelRendering;
      }//if
    }//meth

    #endregion RAISE_EVENTS

    internal override bool SizingAutomatic()
    {
      return m_sizing == AnnotationRoundSizing.Automatic;
    }

    /// <summary>
    /// Handle user over resize nib, convert from automatic to screen coords if need be
    /// </summary>
    protected override void HandleUserOverResizeNib()
    {
      base.HandleUserOverResizeNib();


      // handle automatic resize by user, so do the axis conversions!
      if (m_sizing == AnnotationRoundSizing.Automatic)
      {
        // handle resize operation manually by user
        // convert now from automatic to manual screen sizing since user might want to 
        // keep the changes in screen size
        SizeFloat pnSize = GetSizeImageCoord(-1, -1);
        m_sizeScreenCoords.m_dWidth = pnSize.Width;
        m_sizeScreenCoords.m_dHeight = pnSize.Height;
        m_sizing = AnnotationRoundSizing.ScreenCoordinates;
        m_sizeScreenCoords.RaiseSizeChangedByUser();

        // SetCurrentValue updates the Sizing property to match the field without removing a
        // binding on it.
        this.SetCurrentValue(AnnotationRound.SizingProperty, m_sizing);
      }//if
    }//meth

    #region DEPENDENCY_PROPERTIES

    internal static void OnLocationAxisValuesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationSmith wrapper = (AnnotationSmith)sender;
      PointSmith newValue = (PointSmith)e.NewValue;
      // Reference comparison: this catches the echo from the Init methods' SetCurrentValue so they
      // are not handled twice.
      if (wrapper.m_locationAxisValues == newValue)
      {
        return;
      }//if

      wrapper.Location_changed(newValue);
      wrapper.PropertyChanged(0, null);
    }//meth

    internal static void OnTargetAxisValuesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationSmith wrapper = (AnnotationSmith)sender;
      PointSmith newValue = (PointSmith)e.NewValue;
      if (wrapper.m_pnTargetAxisValues == newValue)
      {
        return;
      }//if

      wrapper.Target_changed(newValue);
      wrapper.PropertyChanged(0, null);
    }//meth

    #endregion DEPENDENCY_PROPERTIES

  } //class
}//namespace
