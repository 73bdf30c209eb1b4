/// <summary>
/// Represents one automatically placed label: it wraps a text draw item whose related object is a
/// chart series, keeps the label's position in axis values plus optional data points, and converts
/// them to screen coordinates through that series' X and Y axes. The constructor calls UpdateAxes
/// to cache those axes, and GetPosition, GetPointPosition and OverlapsWith all dereference them, so
/// they need a related SeriesBaseXY with both axes set. OverlapsWith compares two labels by the
/// screen boxes of their series titles. Reset drops the point data and moves the value position to
/// (0, 0).
/// </summary>
[System.ComponentModel.TypeConverter (typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
[System.ComponentModel.Description ("Automatically positioned label item.")]
class AutoPlacedLabelItem
{
  [System.NonSerialized]
  internal Arction.RenderingDefinitions.BatchTextDrawItem m_textItem;
  /// <summary>
  /// Value-space position of the label; it starts at (NaN, NaN) here, while Reset later writes (0,
  /// 0).
  /// </summary>
  internal Arction.Wpf.ChartingMVVM.PointDouble2D m_valuePosition = new Arction.Wpf.ChartingMVVM.PointDouble2D (double.NaN, double.NaN);
  internal Arction.Wpf.ChartingMVVM.PointDouble2D m_valuePositionPrevious = new Arction.Wpf.ChartingMVVM.PointDouble2D (double.NaN, double.NaN);

  internal int m_pointCount;
  /// <summary>
  /// Data points in axis values; GetPointPosition maps one of them to the screen, and Reset nulls
  /// this array and zeroes m_pointCount together.
  /// </summary>
  internal Arction.Wpf.ChartingMVVM.PointDouble2D[] m_points;

  [System.NonSerialized]
  internal Arction.RenderingDefinitions.PointFloat[] m_screenPoints;


  internal int m_pointIndex;


  internal Arction.Wpf.ChartingMVVM.Axes.AxisX m_axisX;
  internal Arction.Wpf.ChartingMVVM.Axes.AxisY m_axisY;
  private Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY m_viewXY;
  public AutoPlacedLabelItem (Arction.RenderingDefinitions.BatchTextDrawItem textItem)
  {
    this.m_textItem = textItem;
    UpdateAxes();
  }
  /// <summary>
  /// Refreshes the cached axes from the text item's related series; when the related object is not
  /// a SeriesBaseXY both axes become null, but m_viewXY keeps whatever it held before.
  /// </summary>
  internal void UpdateAxes ()
  {
    if (m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY) {
      Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY sbase = m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY;
      this.m_axisX = sbase.m_axisX;
      this.m_axisY = sbase.m_axisY;


      // The object cast forces a reference comparison, bypassing any overloaded == on the axis
      // type.
      if ((object)this.m_axisX != null)
      {

        this.m_viewXY = (this.m_axisX.Owner as Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY);
      }
    } else {
      this.m_axisX = null;
      this.m_axisY = null;
    }
  }
  /// <summary>
  /// Finds the title of each label's series (point-line, bar, polygon, constant line or band) and
  /// tests whether the two titles overlap, each centred on its label's screen position at its
  /// rendered size.
  /// </summary>
  internal bool OverlapsWith (AutoPlacedLabelItem other)
  {
    Arction.Wpf.ChartingMVVM.Titles.TitleBase otherTitle = null;
    Arction.Wpf.ChartingMVVM.Titles.TitleBase thisTitle = null;
    if (this.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase) {
      thisTitle = (this.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
    } else if (this.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries) {
      thisTitle = (this.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries).m_title;
    } else if (this.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries) {
      thisTitle = (this.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries).m_title;
    } else if (this.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine) {
      thisTitle = (this.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine).m_title;
    } else if (this.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.Band) {
      thisTitle = (this.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.Band).m_title;
    }

    if (other.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase) {
      otherTitle = (other.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase).m_title;
    } else if (other.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries) {
      otherTitle = (other.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries).m_title;
    } else if (other.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries) {
      otherTitle = (other.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries).m_title;
    } else if (other.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine) {
      otherTitle = (other.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine).m_title;
    } else if (other.m_textItem.m_objectRelated is Arction.Wpf.ChartingMVVM.SeriesXY.Band) {
      otherTitle = (other.m_textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.Band).m_title;
    }

    // A label whose related object is none of the five kinds, or whose title is null, is never
    // reported as overlapping.
    if ((object)otherTitle == null || (object)thisTitle == null)
      return false;


    Arction.Wpf.ChartingMVVM.PointFloat thisPos;
    thisPos.X = this.m_axisX.ValueToCoord (this.m_valuePosition.X, true);
    thisPos.Y = this.m_axisY.ValueToCoordinate (this.m_valuePosition.Y);

    // Box centred on the position and truncated to whole pixels; for example, position (100, 50)
    // with a 40 by 20 title gives left 80, top 40, width 40, height 20.
    Arction.RenderingDefinitions.RectangleRD rect1 = new Arction.RenderingDefinitions.RectangleRD((int)(thisPos.X-thisTitle.m_renderedSize.Width/2.0f), (int)(thisPos.Y-thisTitle.m_renderedSize.Height/2.0f), (int)thisTitle.m_renderedSize.Width, (int)thisTitle.m_renderedSize.Height);

    Arction.Wpf.ChartingMVVM.PointFloat pos2;
    pos2.X = other.m_axisX.ValueToCoord(other.m_valuePosition.X, true);
    pos2.Y = other.m_axisY.ValueToCoordinate(other.m_valuePosition.Y);

    Arction.RenderingDefinitions.RectangleRD rect2 = new Arction.RenderingDefinitions.RectangleRD((int)(pos2.X - otherTitle.m_renderedSize.Width / 2.0f), (int)(pos2.Y - otherTitle.m_renderedSize.Height / 2.0f), (int)otherTitle.m_renderedSize.Width, (int)otherTitle.m_renderedSize.Height);

    return rect1.IntersectsWith(rect2);
  }
  internal void Reset ()
  {
    lock (this)
    {
      this.m_screenPoints = null;
    }
    this.m_points = null;
    this.m_valuePosition = new Arction.Wpf.ChartingMVVM.PointDouble2D (0.0, 0.0);
    this.m_pointCount = 0;
  }
  internal Arction.RenderingDefinitions.PointFloat GetPosition ()
  {
    return new Arction.RenderingDefinitions.PointFloat (this.m_axisX.ValueToCoord (this.m_valuePosition.X, true), this.m_axisY.ValueToCoordinate (this.m_valuePosition.Y));
  }

  /// <summary>
  /// Returns (float.MaxValue, float.MaxValue) as a far-off position when no points are stored;
  /// index is not range-checked, so it must lie within m_points.
  /// </summary>
  internal Arction.RenderingDefinitions.PointFloat GetPointPosition (int index)
  {
    if (this.m_points == null)
      return new Arction.RenderingDefinitions.PointFloat (float.MaxValue, float.MaxValue);
    return new Arction.RenderingDefinitions.PointFloat (this.m_axisX.ValueToCoord (this.m_points[index].X, true), this.m_axisY.ValueToCoordinate (this.m_points[index].Y));
  }
}
