/*
 * Event data carrying the 3D series whose legend title the mouse entered or left.
 */
namespace Arction.WinForms.Charting.Views.View3D
{
    public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
    {
#pragma warning disable 1591

        public Arction.WinForms.Charting.Series3D.SeriesBase3D Series = null;

#pragma warning restore 1591
    }
}
