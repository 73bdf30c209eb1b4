/*
 * An Arction chart band preconfigured as a highlight from valueBegin to valueEnd, bound to the x
 * axis. It is drawn behind the series with a translucent yellow gradient and kept out of the
 * legend. Users can move it but not resize it.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using System.Windows.Media;

namespace Nordenix.Arction.Control.Models
{
    public class ChartBand : Band
    {
        public ChartBand(ViewXY viewXy, AxisX xAxis, ChartYAxis yAxis, double valueBegin, double valueEnd) : base(
            viewXy, xAxis, yAxis)
        {
            this.ShowInLegendBox = false;
            this.Behind = true;
            this.Binding = AxisBinding.XAxis;
            this.Fill.Color = Color.FromArgb(100, 255, 255, 0);
            this.Fill.GradientColor =
                ChartTools.CalcGradient(this.Fill.Color, Color.FromArgb(100, 0, 0, 0), 30);
            this.Fill.GradientDirection = 0.0f;
            this.ValueBegin = valueBegin;
            this.ValueEnd = valueEnd;
            // The title is switched on and then off again, so it ends up hidden. Its font, angle
            // and color matter only if it is made visible later.
            this.Title.Visible = true;
            this.Title.Font = new WpfFont("Segoe UI", 16.0, true);
            this.Title.Visible = false;
            this.Title.Angle = 90.0;
            this.Title.Color = Colors.White;
            this.DisableDragToAnotherAxis = false;
            this.AllowResizeByUser = false;
            this.AllowMoveByUser = true;
        }
    }
}
