using Arction.WinForms.Charting.EventMarkers;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Position changed event args for smith event marker.
	/// </summary>
	public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
	{
		/// <summary>
		/// The new location of marker.
		/// </summary>
		public override PointSmith NewPosition
		{
			get
			{
				// A point still in its default state is replaced lazily by one computed from the
				// marker's drawn pixel position.
				if (base.NewPosition.m_bDefaultState)
				{
					double newReal = 0, newImg = 0;
					if (Marker != null && Marker.plotter != null)
					{
						// Also writes the converted values back to the marker, so reading
						// NewPosition updates Marker's real and imaginary values.
						Marker.plotter.CoordToValue (Marker.m_positionData.X, Marker.m_positionData.Y, out newReal, out newImg, false);
						Marker.m_dReal = newReal;
						Marker.m_dImg = newImg;
					}
					// With no marker or plotter the position becomes (0, 0).
					base.NewPosition = new PointSmith (newReal, newImg, null);
				}
				return base.NewPosition;
			}
		}
	}
}
