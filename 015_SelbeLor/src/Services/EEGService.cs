/*
 * Keeps one EEG bitmap plot and one plot container as settable properties, nothing more.
 */
using SelbeLor.Interfaces;
using SelbeLor.UserControls;
using SelbeLor.Views.EEGPlot;

namespace SelbeLor.Services
{
    public class EEGService : IEEGService
    {
        public EEGBitmapPlot EEGBitmapPlot { get; set; }
        public EEGPlotContainer EEGPlotContainer { get; set; }
    }
}
