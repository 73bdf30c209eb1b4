/*
 * The constructor fills one channel plot with random sample data, and Instance returns a new,
 * already filled object on every access.
 */
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class WritableBitmapPlotDesignModel : WritableBitmapPlotViewModel
{
    public static WritableBitmapPlotDesignModel Instance => new WritableBitmapPlotDesignModel();

	public WritableBitmapPlotDesignModel()
	{
		GenerateDefaultValues();
	}
}
