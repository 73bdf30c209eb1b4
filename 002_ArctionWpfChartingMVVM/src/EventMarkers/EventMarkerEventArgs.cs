/*
 * Defines the argument types that report a moved marker together with its new position. The series
 * form carries X and Y, which start as NaN, and a CancelRendering flag. The round forms hold a
 * typed position that only chart code can set, and the Smith form works its position out on first
 * read.
 */
namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
  using Arction.Wpf.ChartingMVVM;

  public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
  {
    public PositionChangedSeriesEventMarkerEventArgs()
    {
    }
    public bool CancelRendering = false;
    public SeriesEventMarker Marker;
    public double X = double.NaN;
    public double Y = double.NaN;
  }

  /// <summary>
  /// User interface parameters for change event.
  /// </summary>
  public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs where P : PointRound where M : RoundEventMarkerBase
  {
    public bool CancelRendering = false;
    public M Marker;

    P positionInLabel;
    public virtual P NewPosition
    {
      get
      {
        return positionInLabel;
      }
      internal set
      {
        positionInLabel = value;
      }
    }
  }

  public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>
  {
  }

  public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
  {
    /// <summary>
    /// While the stored position is in its default state, converts the marker's label pixels
    /// through its bound round axis, writes the result back into the marker's m_dReal and m_dImg,
    /// and caches it. With no marker or no axis, it caches (0, 0).
    /// </summary>
    public override PointSmith NewPosition
    {
      get
      {
        if (base.NewPosition.m_bDefaultState)
        {
          double fReal = 0, fImg = 0;
          if (this.Marker != null)
            if (Marker.bindAxisRound != null)
            {
              Marker.bindAxisRound.CoordToValue(Marker.posInLabelPixels.X, Marker.posInLabelPixels.Y, out fReal, out fImg, false);

              Marker.m_dReal = fReal;
              Marker.m_dImg = fImg;
            }
          base.NewPosition = new PointSmith(fReal, fImg, null);
        }
        return base.NewPosition;
      }
    }
  }

}
