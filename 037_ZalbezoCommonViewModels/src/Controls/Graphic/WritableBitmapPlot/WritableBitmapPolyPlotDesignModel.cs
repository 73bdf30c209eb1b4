/*
 * The constructor fills the poly plot with two randomly filled channel plots, and Instance returns
 * a new, already filled object on every access.
 */
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

public class WritableBitmapPolyPlotDesignModel : WritableBitmapPolyPlotViewModel
{
	public static WritableBitmapPolyPlotDesignModel Instance => new WritableBitmapPolyPlotDesignModel();

    public WritableBitmapPolyPlotDesignModel() : base()
    {
        GenerateDefaultValues();
    }
}
