/*
 * Bundles a two-dimensional sample array, an optional cleaned copy of it and two scale factors
 * used when charting. The parameterless constructor leaves every member at its default: null
 * arrays and zero scales.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using MelroTor.Presenter;
using Nordenix.Arction.Control.Helpers;

namespace Nordenix.Arction.Control.Models
{
    public class ChartData
    {
        public ChartData() { }
        /// <summary>
        /// Chains to the full constructor with CleanData set to null, so callers must expect a null
        /// CleanData.
        /// </summary>
        public ChartData(double[,] data, double hRChannelScale, double hRBChannelScale) : this(data, null, hRChannelScale, hRBChannelScale)
        {

        }

        public ChartData(double[,] data, double[,] cleanData, double hRChannelScale, double hRBChannelScale)
        {
            this.Data = data;
            this.CleanData = cleanData;
            this.HRChannelScale = hRChannelScale;
            this.HRBChannelScale = hRBChannelScale;
        }

        public double[,] Data { get; set; }

        public double[,] CleanData { get; set; }

        public double HRChannelScale { get; set; }

        public double HRBChannelScale { get; set; }
    }
}
