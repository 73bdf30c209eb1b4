/*
 * An Arction y axis that lays channels out as rows, with one custom tick label per channel index
 * and index 0 in the top row. The constructor sizes the axis from the highest ChannelIndex and
 * builds the ticks before setting the range. FitY refits the range only when forceAvailable is
 * true, then re-centers a lone tick label. Zooming, scaling, scrolling and series drag-and-drop
 * are switched off.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Markings;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Nordenix.Arction.Control.Models
{
    public class ChartYAxis : AxisY
    {
        public ChartYAxis(ViewXY viewXy, bool gridVisible, List<ChannelInfo> channels, int labelAngle, bool useCustomMajorTicks = true)
            : base(viewXy)
        {
            this.AllowScaling = false;
            this.AutoFormatLabels = false;
            // Gaps in the indices still count as rows, so indices 0 and 3 give 4 rows. Max throws
            // on an empty channel list.
            int rowCount = channels.Max(c => c.ChannelIndex) + 1;
            this.CustomTicksEnabled = useCustomMajorTicks;
            this.InitCustomTicksWithName(channels);
            this.LabelsAngle = labelAngle;
            this.LabelsVisible = true;
            this.AutoDivSpacing = false;
            this.MajorDiv = 1.0;
            this.Title.Text = "Channels";
            this.MajorGrid.Visible = gridVisible;
            this.MajorGrid.Pattern = (LinePattern)0b11111111_11111111;
            this.MajorGrid.Color = Colors.LightGray;
            // With several rows the range runs from -1 to rowCount, leaving one unit of margin
            // around ticks 0 to rowCount-1. With a single row, the range and division count are
            // left as they are.
            if (rowCount > 1)
                this.MajorDivCount = rowCount;
            if (rowCount > 1)
                this.SetRange(-1.0, rowCount);
            this.MinorGrid.Visible = false;
            this.MinorGrid.Pattern = (LinePattern)0b11111111_11111111;
            this.MinorGrid.Color = Colors.LightGray;
            this.AllowAutoYFit = true;
            this.LabelsColor = Colors.White;
            this.LabelsVisible = true;
            this.LabelsFont = new WpfFont("Segoe UI", 12.5);
            this.Alignment = AlignmentHorizontal.Right;
            this.MajorDivTickStyle.Alignment = global::Arction.Wpf.Charting.Alignment.Near;
            this.MajorDivTickStyle.LineLength = 20;
            this.MajorDivTickStyle.Color = Colors.LightGray;
            this.MajorDivTickStyle.Visible = true;
            this.AutoDivSpacing = false;
            this.AutoDivSpacing = false;
            this.MinorDivTickStyle.Alignment = global::Arction.Wpf.Charting.Alignment.Near;
            this.MinorDivTickStyle.Color = Colors.LightGray;
            this.MinorDivTickStyle.Visible = true;
            this.Title.Visible = false;
            this.ZoomingEnabled = false;
            this.AllowUserInteraction = false;
            this.AllowScrolling = false;
            this.AllowSeriesDragDrop = false;
        }



        public void InitCustomTicksWithName(List<ChannelInfo> channels)
        {
            this.CustomTicks = new List<CustomAxisTick>();
            int maxIndex = channels.Max(c => c.ChannelIndex) + 1;

            for (int i = 0; i < maxIndex; i++)
            {
                ChannelInfo channelInfo =
                    channels.Where(c => c.ChannelIndex == i).FirstOrDefault();
                CustomAxisTick customAxisTick = new(this)
                {
                    AxisValue = (maxIndex == 1 ? (this.Maximum+this.Minimum)/2 : maxIndex - i - 1),
                    LabelText = channelInfo?.Name.Replace(" ", "\n"),
                    Visible = true,
                };
                this.CustomTicks.Add(customAxisTick);

            }

        }

        public bool FitY(bool force = false,bool forceAvailable = false)
        {
            // Without forceAvailable nothing is refitted and false is returned.
            if(!forceAvailable)
                return false;

            bool updated = false;
            // Fits with a zero margin; updated receives the changed flag reported by Fit.
            Fit(0.0, out updated);
            FixSingleChannelNamePosition();
            return updated;
        }

        public void FixSingleChannelNamePosition()
        {
            if (this.CustomTicks == null) return;
            if (this.CustomTicks.Count != 1) return;

            CustomAxisTick customAxisTick = this.CustomTicks.FirstOrDefault();
            // A lone tick moves to the midpoint of the fitted range, so a range of 2 to 6 puts it
            // at 4. InvalidateCustomTicks makes the chart redraw it.
            customAxisTick.AxisValue = (this.Maximum + this.Minimum) / 2;
            this.InvalidateCustomTicks();
        }
    }
}
