/*
 * Lists five series chart modes: one free mode and four tied to markers.
 */
namespace Nordenix.Arction.Control.Charts.Series.Models;

public enum SeriesChartMode
{
    Free,
    MarkerSelection,
    MarkerIntervalSelection,
    MarkerView,
    ShowOnlySelectedMarkers,
}
