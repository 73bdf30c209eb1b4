/*
 * The constructor fills the poly plot with generated sample data, and Instance returns a new,
 * already filled object on every access.
 */
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class BaseEEGBitmapPlotDesignModel : BaseEEGBitmapPlotViewModel
{
    public static BaseEEGBitmapPlotDesignModel Instance => new BaseEEGBitmapPlotDesignModel();

	public BaseEEGBitmapPlotDesignModel()
	{
		GenerateDefaultValues();
	}
}
