/*
 * Holds the shared EEG bitmap plot and its container, so views can reach them.
 */
using SelbeLor.UserControls;
using SelbeLor.Views.EEGPlot;

namespace SelbeLor.Interfaces
{
    public interface IEEGService
    {
        EEGBitmapPlot EEGBitmapPlot { get; set; }

        EEGPlotContainer EEGPlotContainer { get; set; }
    }
}
