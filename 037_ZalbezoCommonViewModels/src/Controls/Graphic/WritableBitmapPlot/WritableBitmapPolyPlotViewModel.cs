/*
 * Keeps one WritableBitmapPlotViewModel per channel in Plots, in the same order as the channel
 * columns of incoming samples. Initiate and GenerateDefaultValues each build a fresh collection
 * that replaces the old one. FeedChunk then sends column i of every sample to Plots[i].
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class WritableBitmapPolyPlotViewModel : BaseViewModel
{
    #region Properties

    public ObservableCollection<WritableBitmapPlotViewModel> Plots
    {
        get => plots;
        set
        {
            if (Equals(Plots, value))
                return;
            plots = value;
            OnPropertyChanged(nameof(Plots));
        }
    }
    #endregion

    #region Fields

    private ObservableCollection<WritableBitmapPlotViewModel> plots;

    #endregion

    #region Constructor

    public WritableBitmapPolyPlotViewModel()
    {

    }
    #endregion

    #region Methods

    public void GenerateDefaultValues()
    {
        Plots = new ObservableCollection<WritableBitmapPlotViewModel>();

        for (var i = 0; i < 2; i++)
	        Plots.Add(GenerateBitmapPlotViewModel());

        WritableBitmapPlotViewModel GenerateBitmapPlotViewModel()
        {
	        var wbpvm = new WritableBitmapPlotViewModel();
	        wbpvm.GenerateDefaultValues();
	        return wbpvm;
        }
    }

    public void Initiate(string[] channames, int plotlengths)
    {
	    Plots = new ObservableCollection<WritableBitmapPlotViewModel>();

	    foreach (var chaname in channames)
	    {
		    var plotCollection = new ObservableChunkCollection<double>();

		    // Each plot starts as plotlengths zeros. For example, 3 names and a length of 500 give
		    // three plots of 500 zeros each. An empty channames array gives an empty Plots.
		    for (var i = 0; i < plotlengths; i++)
			    plotCollection.Add(0);

		    Plots.Add(new WritableBitmapPlotViewModel()
		    {
			    ChannelName    = chaname,
			    PlotCollection = plotCollection
		    });
	    }
    }

	public void FeedChunk(List<Tuple<double, double[]>> samples, double scale)
	{
		if (!Plots.Any())
            return;

        // The channel count is read from the first sample, so samples must be non-empty and Plots
        // must hold at least that many entries. With 2 channels, Plots[0] receives column 0 and
        // Plots[1] receives column 1.
        for (var i = 0; i < samples[0].Item2.Length; i += 1)
				Plots[i].FeedChunk(samples, i, scale);
	}
    #endregion
}
