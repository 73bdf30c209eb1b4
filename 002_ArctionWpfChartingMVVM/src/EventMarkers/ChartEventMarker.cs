/*
 * Defines a chart event marker that is placed by an X value in an XY view, drawn with a
 * point-shape symbol and an optional label, and can be dragged by the user. Most settings live
 * twice: once in an internal m_ field that the chart code reads, and once in a dependency property
 * whose change callback copies the new value into the field and calls ChartPropertyChanged. The
 * constructors and CreateSymbol write the fields first and then push them into the dependency
 * properties with SetCurrentValue. During a drag, SetItemDragStartPosition records pixel offsets,
 * SetItemDragPosition turns pointer pixels into graph values, and setItemPositionPixel updates the
 * X value or the pixel offset and raises PositionChanged.
 */
namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
  using Arction.Wpf.ChartingMVVM;
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Media;
  using Titles;
  using TypeConverters;
  using Axes;
  using ViewXY = Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY;

  [System.ComponentModel.Description("Chart event marker class.")]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Serializable]
  public class ChartEventMarker : EventMarkerCommonBase<PointShapeStyle>
  {
    /// <summary>
    /// Index into the view's X axis list, where -1 means no axis; setOwner uses it to resolve
    /// bindAxisX once the marker has a view.
    /// </summary>
    internal int m_iAssignXAxisIndex;
    internal double m_dXValue;
    /// <summary>
    /// When true, the marker is placed at m_dXValue on the bound X axis; when false, a drag moves
    /// m_offset in pixels instead.
    /// </summary>
    internal bool m_bBindToXAxis = true;
    internal bool m_bClipInsideXRange = true;
    internal ChartEventMarkerVerticalPosition m_enumVertPosition = ChartEventMarkerVerticalPosition.GraphCenter;

    public ChartEventMarker(ViewXY ownerView, PointShapeStyle symbol, ChartEventMarkerVerticalPosition verticalPos, bool bindToXAxis, AxisX axisX, double xValue, EventMarkerTitle label, PointInt offset) : base(ownerView)
    {
      // Runs first so that the marker is visible before the other fields are filled in.
      Reset();

      m_dXValue = xValue;

      setLabel(label);

      this.m_bBindToXAxis = bindToXAxis;

      if (axisX != null)
      {
        // IndexOf gives -1 when the axis is not in this view's list, and -1 is also stored when
        // the view has no axis list.
        int axisXIndex = (ownerView.m_listXAxes == null) ? -1 : ownerView.m_listXAxes.IndexOf(axisX);
        m_iAssignXAxisIndex = axisXIndex;
      }
      else m_iAssignXAxisIndex = -1;

      bindAxisX = axisX;

      // Clipping follows the bind flag, so an unbound marker starts unclipped.
      m_bClipInsideXRange = bindToXAxis;

      setSymbol(symbol);

      m_enumVertPosition = verticalPos;

      m_offset.m_iX = offset.X;
      m_offset.m_iY = offset.Y;

      //Dependency properties.
      this.SetCurrentValue(XValueProperty, m_dXValue);
      // The fields already hold these values, so the callbacks that compare against their field
      // return early and do not call ChartPropertyChanged a second time.
      this.SetCurrentValue(LabelProperty, m_label);
      this.SetCurrentValue(BindToXAxisProperty, m_bBindToXAxis);
      // If the index differs from the current property value and the view is assigned,
      // OnAssignXAxisIndexChanged rebinds bindAxisX from the index, and an index of -1 clears it.
      this.SetCurrentValue(AssignXAxisIndexProperty, m_iAssignXAxisIndex);
      this.SetCurrentValue(ClipInsideXRangeProperty, m_bClipInsideXRange);
      this.SetCurrentValue(SymbolProperty, m_symbol);
      this.SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);

      // Keeps the offset's own dependency properties in step with the pixel fields copied above.
      m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
      m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
    }

    /// <summary>
    /// Parameterless form, used by CreateInstanceCore when the marker is cloned.
    /// </summary>
    public ChartEventMarker()
    {
      Reset();
    }

    void Reset()
    {
      m_bVisible = true;

      SetCurrentValue(VisibleProperty, m_bVisible);
    }

    #region class_methods_overrides

    /// <summary>
    /// Replaces any existing symbol with a new one that owns this marker: a red, black and yellow
    /// gradient running right, in a 10 by 10 rectangle. It then mirrors each field into its
    /// dependency property so that bindings see the defaults.
    /// </summary>
    protected override void CreateSymbol()
    {
      base.CreateSymbol();

      if (m_symbol != null)
        m_symbol.Dispose();
      m_symbol = new PointShapeStyle(this);

      ChartTools.SetColorDefaultIfTransparent(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1);
      ChartTools.SetColorDefaultIfTransparent(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2);
      ChartTools.SetColorDefaultIfTransparent(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3);
      m_symbol.m_enumLinearGradientDirection = Direction.Right;
      m_symbol.m_enumShape = Shape.Rectangle;
      m_symbol.m_dHeight = 10;
      m_symbol.m_dWidth = 10;

      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, m_symbol.m_color1UI);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, m_symbol.m_color2UI);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color3Property, m_symbol.m_color3UI);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_symbol.m_enumShape);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.HeightProperty, m_symbol.m_dHeight);
      m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.WidthProperty, m_symbol.m_dWidth);

      // OnSymbolChanged returns early here, because m_symbol already holds this instance.
      this.SetCurrentValue(SymbolProperty, m_symbol);
    }

    /// <summary>
    /// Creates the area on first use, then refills it from the symbol on every read; with no symbol
    /// it returns the last area unchanged.
    /// </summary>
    internal override RectArea getLabelArea
    {
      get
      {
        if (m_rectAreaLabel == null)
          m_rectAreaLabel = new RectArea();

        if (m_symbol != null)
        {
          ExtensionsClass.FillRectDataAreaEx(m_symbol, ref m_rectAreaLabel);
        }

        return m_rectAreaLabel;
      }
    }

    internal override Shape getSymbolShape()
    {
      if (m_symbol != null)
        return m_symbol.m_enumShape;
      // The fallback matches the shape that CreateSymbol sets by default.
      return Shape.Rectangle;
    }

    #region item_markers

    /// <summary>
    /// Gives -1 when there is no symbol; the setter is ignored in that case.
    /// </summary>
    internal override int pointerIndex
    {
      get
      {
        if (m_symbol != null)
          return (int)m_symbol.pointerIndex;
        else
          return -1;
      }
      set
      {
        if (m_symbol != null)
          m_symbol.pointerIndex = value;
      }
    }

    /// <summary>
    /// Records the label's start corner and the offset from that corner to the symbol's centre. For
    /// example, symbol X0 = 100, width 10 and label X0 = 80 give dragOffSetX = 105 - 80 = 25.
    /// </summary>
    protected override void SetItemDragStartPosition()
    {
      tmpItemInitialScreenLabelX0 = rectAreaLabelX0;
      tmpItemInitialScreenLabelY0 = rectAreaLabelY0;
      AxisX ax = bindAxisX;
      ViewXY view = ownerView.m_viewXY;
      if (ax == null && view.m_listXAxes != null)
      {
        var listAxes = view.m_listXAxes;
        var axisItem = listAxes[0];
      }
      dragOffSetX = (int)(rectAreaSymbolX0 + m_symbol.Width / 2) - rectAreaLabelX0;
      dragOffSetY = (int)(rectAreaSymbolY0 + m_symbol.Height / 2) - rectAreaLabelY0;
    }

    /// <summary>
    /// Converts a pointer pixel into tmpItemFinalGraphPos. It uses the first X axis when the marker
    /// has no bound axis or is not bound, and the first Y axis when no Y axis is bound; if either
    /// axis is still missing, nothing is set.
    /// </summary>
    protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
    {
      if (ExtensionsClass.IsViewAssigned(ownerView, false) && ownerView.m_viewXY != null)
      {
        AxisX ax = bindAxisX;
        AxisY ay = bindAxisY;

        ViewXY view = ownerView.m_viewXY;

        if (ax == null || m_bBindToXAxis == false)
          ax = (view.m_listXAxes != null && view.m_listXAxes.Count > 0) ? view.m_listXAxes[0] : null;

        if (ay == null)
          ay = (view.m_listYAxes != null && view.m_listYAxes.Count > 0) ? view.m_listYAxes[0] : null;

        if (ax != null && ay != null)
        {
          double graphX;
          // Clipping applies when either the graph flag or the X range flag is set.
          ax.CoordToValue(x + dragOffSetX, out graphX, (m_bClipInsideGraph || m_bClipInsideXRange));

          double graphY;
          // Removes the marker's vertical pixel offset so that the Y value refers to the unshifted
          // position.
          int h = y + dragOffSetY - m_offset.m_iY; ;

          // Clamps h between the top margin and the series area height minus the bottom margin.
          // With a top margin of 20, a height of 400 and a bottom margin of 30, h stays within 20
          // to 370.
          if (m_bClipInsideGraph)
          {
            if (h < ownerView.m_viewXY.m_iMarginTop)
              h = ownerView.m_viewXY.m_iMarginTop;
            else if (ownerView.m_iSeriesAreaHeight - ownerView.m_viewXY.m_iMarginBottom < h)
              h = ownerView.m_iSeriesAreaHeight - ownerView.m_viewXY.m_iMarginBottom;
          }

          ay.YCoordToValue(h, out graphY);
          tmpItemFinalGraphPos = new PointDouble2D(graphX, graphY);
        }
      }
    }

    /// <summary>
    /// Returns false at once when the marker is hidden or user interaction is off. The base class
    /// handles the interaction state. While dragging, an unbound marker copies the mouse position
    /// into m_offset, and a bound marker recomputes its X value from the label position plus both
    /// drag offsets.
    /// </summary>
    internal override bool setItemPositionPixel(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, RectInt rectChartMinimized, bool shiftPressed, bool controlPressed, bool altPressed)
    {
      if (!m_bVisible || !m_bUserInteraction)
        return false;

      double oldX = this.m_dXValue;

      bool ret = base.setItemPositionPixel(e, eventType, rectChartMinimized, shiftPressed, controlPressed, altPressed);

      if (m_intrState == UserInteractiveObject.InteractionState.Drag)
      {
        if (m_bBindToXAxis == false)
        {
          m_offset.m_iX = m_iMouseX;
          m_offset.m_iY = m_iMouseY;
          m_offset.SetCurrentValue(PointIntXY.XProperty, m_iMouseX);
          m_offset.SetCurrentValue(PointIntXY.YProperty, m_iMouseY);
        }
        else
        {
          if (bindAxisX != null)
          {
            bindAxisX.CoordToValue(rectAreaLabelX0 + dragOffSetX + mouseDragStartOffsetX, out m_dXValue, (m_bClipInsideGraph || m_bClipInsideXRange));
            this.SetCurrentValue(XValueProperty, m_dXValue);
          }
        }
      }

      // double.Equals treats NaN as equal to NaN, so NaN staying NaN does not count as a move.
      if (!m_dXValue.Equals(oldX) && m_bVisible)
      {
        ret = true;

        somePropertyChanged = true;

        if (PositionChanged != null)
        {
          var e3 = new PositionChangedChartEventMarkerEventArgs();
          e3.Marker = this;
          e3.X = m_dXValue;
          PositionChanged(this, e3);
        }
      }

      // Discards cached draw data after any property change, including the X value change flagged
      // just above.
      if (somePropertyChanged)
        FreeDrawData(false);

      return ret;
    }

    /// <summary>
    /// Binds the stored axis index only when no axis is bound yet, binding is on, a view is
    /// assigned and the index is within the list; otherwise bindAxisX is left as it was.
    /// </summary>
    internal override bool setOwner(IChartNodeInt owner)
    {
      bool ret = base.setOwner(owner);

      if (bindAxisX == null && m_bBindToXAxis && ExtensionsClass.IsViewAssigned(ownerView, false) && ownerView.m_viewXY != null
        && ownerView.m_viewXY.m_listXAxes != null && m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < ownerView.m_viewXY.m_listXAxes.Count)
        bindAxisX = ownerView.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];

      return ret;
    }
    #endregion

    public override string ToString()
    {
      return "";
    }
    #endregion

    #region PositionChanged_event

    [Description("The delegate to use for handlers that receive the PositionChanged event.")]
    public delegate void PositionChangedEventHandler(Object sender, PositionChangedChartEventMarkerEventArgs e);

    [Description("Event marker X or Y value has been changed.")]
    public event PositionChangedEventHandler PositionChanged;
    #endregion

    [Description("Gets or sets if the marker is bound to X axis by XValue. This is a dependency property.")]
    [DefaultValue(true)]
    public bool BindToXAxis
    {
      get { return (bool)GetValue(BindToXAxisProperty); }
      set { SetValue(BindToXAxisProperty, value); }
    }
    public static readonly DependencyProperty BindToXAxisProperty = DependencyProperty.Register("BindToXAxis", typeof(bool), typeof(ChartEventMarker), new PropertyMetadata(true, new PropertyChangedCallback(OnBindToXAxisChanged)));
    static void OnBindToXAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      // The equality check stops the callback when the field was written before the property, as
      // the constructor does.
      bool newVal = (bool)e.NewValue; if (cs.m_bBindToXAxis == newVal) return; cs.m_bBindToXAxis = newVal;
      cs.ChartPropertyChanged(0, null);
    }

    [Description("Gets or sets if clips inside X axis range. This is a dependency property.")]
    [DefaultValue(true)]
    public bool ClipInsideXRange
    {
      get { return (bool)GetValue(ClipInsideXRangeProperty); }
      set { SetValue(ClipInsideXRangeProperty, value); }
    }
    public static readonly DependencyProperty ClipInsideXRangeProperty = DependencyProperty.Register("ClipInsideXRange", typeof(bool), typeof(ChartEventMarker), new PropertyMetadata(true, new PropertyChangedCallback(OnClipInsideXRangeChanged)));
    static void OnClipInsideXRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      bool newVal = (bool)e.NewValue; if (cs.m_bClipInsideXRange == newVal) return; cs.m_bClipInsideXRange = newVal;
      cs.ChartPropertyChanged(0, null);
    }

    [Description("Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.")]
    [DefaultValue(0)]
    public int AssignXAxisIndex
    {
      get { return (int)GetValue(AssignXAxisIndexProperty); }
      set { SetValue(AssignXAxisIndexProperty, value); }
    }
    public static readonly DependencyProperty AssignXAxisIndexProperty = DependencyProperty.Register("AssignXAxisIndex", typeof(int), typeof(ChartEventMarker), new PropertyMetadata(0, new PropertyChangedCallback(OnAssignXAxisIndexChanged)));
    /// <summary>
    /// With an assigned view, -1 clears the binding, an out-of-range index throws before the field
    /// is updated, and a valid index rebinds the axis; ChartPropertyChanged runs only when the
    /// bound axis object changed. Without a view, only the index is stored, and setOwner resolves
    /// it later.
    /// </summary>
    static void OnAssignXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      int newVal = (int)e.NewValue;

      if (ExtensionsClass.IsViewAssigned(cs.ownerView, false))
      {
        AxisX former = cs.bindAxisX;

        if (newVal == -1) { cs.bindAxisX = null; }
        else
        {
          if (newVal >= 0 && newVal < ((cs.ownerView.m_viewXY.m_listXAxes != null) ? cs.ownerView.m_viewXY.m_listXAxes.Count : 0))
            cs.bindAxisX = cs.ownerView.m_viewXY.m_listXAxes[newVal];
          else throw new Exception(StringTableBase.m_strIndexBelowZeroExceeds);
        }

        cs.m_iAssignXAxisIndex = newVal;

        if (cs.bindAxisX != former)
          cs.ChartPropertyChanged(0, null);
      }
      else
      {
        cs.m_iAssignXAxisIndex = newVal;
      }
    }

    [Description("Gets or sets event marker vertical position. This is a dependency property.")]
    [DefaultValue(ChartEventMarkerVerticalPosition.GraphCenter)]
    public ChartEventMarkerVerticalPosition VerticalPosition
    {
      get { return (ChartEventMarkerVerticalPosition)GetValue(VerticalPositionProperty); }
      set { SetValue(VerticalPositionProperty, value); }
    }
    public static readonly DependencyProperty VerticalPositionProperty = DependencyProperty.Register("VerticalPosition", typeof(ChartEventMarkerVerticalPosition), typeof(ChartEventMarker), new PropertyMetadata(ChartEventMarkerVerticalPosition.GraphCenter, new PropertyChangedCallback(OnVerticalPositionChanged)));
    static void OnVerticalPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      ChartEventMarkerVerticalPosition newVal = (ChartEventMarkerVerticalPosition)e.NewValue;
      if (cs.m_enumVertPosition == newVal) return; cs.m_enumVertPosition = newVal;
      cs.ChartPropertyChanged(0, null);
    }

    [Description("Gets or sets X value of marker. This is a dependency property.")]
    [DefaultValue(typeof(double), "0")]
    public double XValue
    {
      get { return (double)GetValue(XValueProperty); }
      set { SetValue(XValueProperty, value); }
    }
    public static readonly DependencyProperty XValueProperty = DependencyProperty.Register("XValue", typeof(double), typeof(ChartEventMarker), new PropertyMetadata(0.0, new PropertyChangedCallback(OnXValueChanged)));
    /// <summary>
    /// Updates the field only on a real change. PositionChanged is raised only when the marker has
    /// an owner view and a handler, and the chart is notified either way.
    /// </summary>
    static void OnXValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      double newVal = (double)e.NewValue;

      if (cs.m_dXValue != newVal)
      {
        cs.m_dXValue = newVal;

        if ((cs.PositionChanged != null) && (cs.ownerView != null) && (cs.PositionChanged != null))
        {
          var e2 = new PositionChangedChartEventMarkerEventArgs();
          e2.X = cs.m_dXValue;
          e2.Marker = cs;
          cs.PositionChanged(cs, e2);
        }
        cs.ChartPropertyChanged(0, null);
      }
    }

    [Description("Gets or sets marker symbol. This is a dependency property.")]
    public PointShapeStyle Symbol
    {
      get { return (PointShapeStyle)GetValue(SymbolProperty); }
      set { SetValue(SymbolProperty, value); }
    }
    public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(PointShapeStyle), typeof(ChartEventMarker), new PropertyMetadata(null, new PropertyChangedCallback(OnSymbolChanged)));
    /// <summary>
    /// setSymbol does the replacement, and the reference check skips the case where the symbol was
    /// already stored by CreateSymbol or the constructor.
    /// </summary>
    static void OnSymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartEventMarker cs = (ChartEventMarker)d;
      PointShapeStyle newVal = (PointShapeStyle)e.NewValue;

      if (cs.m_symbol == newVal) return;
      cs.setSymbol(newVal);
      cs.ChartPropertyChanged(0, null);
    }

    // 'Freezable' interface implementation
    protected override Freezable CreateInstanceCore()
    {
      // The copy starts from the parameterless constructor, so it is visible; Freezable cloning
      // then copies the property values onto it.
      return new ChartEventMarker();
    }
  }

  public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
  {
    public PositionChangedChartEventMarkerEventArgs()
    {
    }
    public ChartEventMarker Marker;
    /// <summary>
    /// NaN until the marker fills in its new X value.
    /// </summary>
    public double X = double.NaN;
  }

}
