/*
 * Holds multi-channel plot state as one WritableBitmapPolyPlotViewModel, plus a scale divisor and
 * an adorner flag. GenerateDefaultValues, Initiate and Reset each replace PolyPlotVM instead of
 * changing it, so bindings get a PropertyChanged for PolyPlotVM every time. One of them must run
 * before FeedChunk, because PolyPlotVM starts null. FeedChunk passes each incoming chunk on with
 * SelectedScale as the divisor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class BaseEEGBitmapPlotViewModel : BaseViewModel


{
    #region Properties
    public int SelectedScale
	{
		get => _selectedScale;
        set
        {
            if (_selectedScale == value)
                return;
            _selectedScale = value;
            OnPropertyChanged(nameof(SelectedScale));
        }
	}

    public WritableBitmapPolyPlotViewModel PolyPlotVM
    {
        get => polyPlotVM;
        set
        {
            if (Equals(polyPlotVM, value))
                return;
            polyPlotVM = value;
            OnPropertyChanged(nameof(PolyPlotVM));
        }
    }

    public bool DisplayAdorner
    {
        get => displayAdorner;
        set
        {
            if (displayAdorner == value)
                return;
            displayAdorner = value;
            OnPropertyChanged(nameof(DisplayAdorner));
        }
    }
    #endregion

    #region Fields

    private int _selectedScale;
    private WritableBitmapPolyPlotViewModel polyPlotVM;
    private bool displayAdorner;

    #endregion

    #region Constructor

    public BaseEEGBitmapPlotViewModel()
    {
	    SelectedScale = 100;
	    DisplayAdorner = true;
    }

    #endregion

    #region Methods

    public void GenerateDefaultValues()
	{
		PolyPlotVM = new WritableBitmapPolyPlotViewModel();
		PolyPlotVM.GenerateDefaultValues();
	}

	public void Initiate(string[] channames, int plotlengths)
	{
		PolyPlotVM = new WritableBitmapPolyPlotViewModel();
		PolyPlotVM.Initiate(channames, plotlengths);
    }

    /// <summary>
    /// Leaves an empty Plots collection instead of null, so later FeedChunk calls return early
    /// without touching any plot.
    /// </summary>
    public void Reset()
    {
	    PolyPlotVM = new WritableBitmapPolyPlotViewModel()
	    {
		    Plots = new ObservableCollection<WritableBitmapPlotViewModel>()
	    };
    }

	public void FeedChunk(List<Tuple<double, double[]>> samples)
	{
		// Each channel value is divided by SelectedScale. For example, a raw 250 with the default
		// scale of 100 is plotted as 2.5.
		PolyPlotVM.FeedChunk(samples, SelectedScale);
	}
    #endregion
}
