using Arction.WinForms.Charting.EventMarkers;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Passed data when chart event marker position has been changed.
	/// </summary>
	public class PositionChangedChartEventMarkerEventArgs : ChartEventArgs
	{
		/// <summary>
		/// X value.
		/// </summary>
		public double X = double.NaN;

		/// <summary>
		/// ChartEventMarker which was changed.
		/// </summary>
		public ChartEventMarker Marker;
	}

	/// <summary>
	/// Passed data when seriese event marker position position has been changed.
	/// </summary>
	public class PositionChangedSeriesEventMarkerEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Marker X value.
		/// </summary>
		public double X = double.NaN;

		/// <summary>
		/// Marker Y value.
		/// </summary>
		public double Y = double.NaN;

		/// <summary>
		/// SeriesEventMarker which position has changed.
		/// </summary>
		public SeriesEventMarker Marker;

		/// <summary>
		/// Set to skip marker rendering after calling the PositionChanged event. False by default.
		/// </summary>
		public bool CancelRendering;
	}

	/// <summary>
	/// Position changed event args for round type event markers.
	/// </summary>
	public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs where P : PointRound where M : RoundEventMarkerBase
	{
		/// <summary>
		/// Point that represents the new location of marker.<para/>
		/// Values can be changed.
		/// </summary>
		P m_newPosition;

		/// <summary>
		/// Point that represents the new location of marker.
		/// </summary>
		public virtual P NewPosition
		{
			get
			{
				return m_newPosition;
			}
			internal set
			{
				m_newPosition = value;
			}
		}

		/// <summary>
		/// The event marker.
		/// </summary>
		public M Marker;

		/// <summary>
		/// Set to skip marker rendering after calling the PositionChanged event. False by default.
		/// </summary>
		public bool CancelRendering;
	}
}
