/*
 * Holds one channel's plotted values and its display name. FeedChunk takes one column out of a
 * multi-channel chunk, divides it by the scale and hands it to PlotCollection. PlotCollection must
 * already be set, either by GenerateDefaultValues or by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class WritableBitmapPlotViewModel : BaseViewModel
    {
        #region Properties
        
        public ObservableChunkCollection<double> PlotCollection
        {
            get => plotCollection;
            set
            {
                if (Equals(PlotCollection, value))
                    return;
                plotCollection = value;
                OnPropertyChanged(nameof(PlotCollection));
            }
        }

        public string ChannelName
        {
            get => channelName;
	        set
            {
	            if (string.Equals(channelName, value, StringComparison.Ordinal))
		            return;
	            channelName = value;
	            OnPropertyChanged(nameof(ChannelName));

            }
        }
        #endregion

        #region Fields

        private ObservableChunkCollection<double> plotCollection;
        private string channelName;

        #endregion

        #region Constructor
        public WritableBitmapPlotViewModel()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Produces 200 values in [-1, 1): NextDouble returns a value in [0, 1), which is doubled
        /// and then shifted down by one.
        /// </summary>
        public void GenerateDefaultValues()
		{
			var samples = 200;
			PlotCollection = new ObservableChunkCollection<double>();
			var rand = new Random();

			for (int i = 0; i < samples; i++)
				PlotCollection.Add(rand.NextDouble() * 2 - 1);

			ChannelName = "CH1";
		}

		public void FeedChunk(List<Tuple<double, double[]>> Samples, int chanindex, double scale)
		{
			// Only Item2 of each tuple is read, and Item1 is ignored. For example, with chunks
			// [(t0, [10, 20]), (t1, [30, 40])], chanindex 1 and scale 10, the result is [2, 4].
			var samples = Samples.Select(item => item.Item2[chanindex] / scale).ToList();

			PlotCollection.FeedChunk(samples);
		}
        #endregion
    }
