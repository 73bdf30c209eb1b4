/*
 * Ways incoming data chunks update the chart. Overwrite is zero.
 */
namespace Zalbezo.Common.WPF.Controls.Graphic.EEGBitmapChart
{
    public enum DataFeedMode
    {
        Overwrite = 0,
        Redraw = 1,
        Slide = 2,
        Append = 3
    }
}
