/*
 * Code-behind for a user control typed to a BaseEEGBitmapPlotViewModel; constructing it only loads
 * the XAML-defined content.
 */
using Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;

namespace Zalbezo.Common.WPF.Controls.Graphic;

/// <summary>
/// Interaction logic for EEGBitmapPlotControl.xaml
/// </summary>
public partial class EEGBitmapPlotControl : BaseUserControl<BaseEEGBitmapPlotViewModel>
{
    public EEGBitmapPlotControl()
    {
        InitializeComponent();
    }
}
