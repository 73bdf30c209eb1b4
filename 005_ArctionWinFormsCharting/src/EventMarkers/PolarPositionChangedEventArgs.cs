using Arction.WinForms.Charting;
using Arction.WinForms.Charting.EventMarkers;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Position changed event args for polar seriess event marker.
	/// </summary>
	public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>
	{
	}
}
