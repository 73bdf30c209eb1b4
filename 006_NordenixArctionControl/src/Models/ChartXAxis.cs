/*
 * An Arction x axis configured as a time axis. Its range comes from min and max, and it scrolls in
 * the given mode. Labels are formatted as HH:mm:ss, with one major division per unit and five
 * minor divisions between them. Zooming is enabled, but user interaction through the axis itself
 * is turned off.
 */
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Titles;

namespace Nordenix.Arction.Control.Models
{
    public class ChartXAxis : AxisX
    {
        public ChartXAxis(double min, double max, XAxisScrollMode scrollMode)
        {
            this.Maximum = max;
            this.Minimum = min;
            this.ScrollingGap = 1.0;
            this.SweepingGap = 1.0;
            this.ScrollMode = scrollMode;
            this.Title.Text = "Time";
            this.Title.Visible = false;
            this.ZoomingEnabled = true;
            this.ScrollPosition = 0.0;
            this.AllowUserInteraction = false;
            this.AutoFormatLabels = false;
            // Because AutoFormatLabels is off, the DateTime value type makes labels use
            // LabelsTimeFormat instead of an automatic format.
            this.ValueType = AxisValueType.DateTime;
            this.LabelsTimeFormat = "HH:mm:ss";
            this.AutoDivSpacing = false;
            // With AutoDivSpacing off, MajorDiv fixes the major tick spacing at exactly 1.0 axis
            // unit instead of letting the chart choose it.
            this.MajorDiv = 1.0;
            this.MajorDivTickStyle.Color = Colors.LightGray;
            this.MajorDivTickStyle.LineLength = 20;
            this.MajorDivTickStyle.Visible = true;
            this.MajorDivTickStyle.Alignment = Alignment.Near;
            this.MajorGrid.Pattern = unchecked((LinePattern)0b11111111_11111111_11111111_11111111);
            this.MajorGrid.Color = Colors.LightGray;
            // Five minor divisions put four minor ticks between each pair of major ticks.
            this.MinorDivCount = 5;
            this.MinorGrid.Pattern = (LinePattern)0b11111111_11111111;
            this.MinorGrid.Visible = true;
            this.MinorGrid.Color = Colors.DarkGray;
            this.MinorGrid.PatternScale = 2;
            this.MinorDivTickStyle.Color = Colors.DarkGray;
            this.MinorDivTickStyle.LineLength = 10;
            this.MinorDivTickStyle.Visible = true;
            this.MinorDivTickStyle.Alignment = Alignment.Near;
            this.LabelsPosition = Alignment.Far ;
        }
    }
}
