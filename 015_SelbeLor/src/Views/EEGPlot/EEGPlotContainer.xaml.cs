using Prism.Regions;
using System.Windows;


namespace SelbeLor.Views.EEGPlot
{
    /// <summary>
    /// Interaction logic for EEGPlotContainer.xaml
    /// </summary>
    public partial class EEGPlotContainer : Window
    {
        public EEGPlotContainer()
        {
            // Loads the XAML-defined window layout.
            InitializeComponent();
        }
    }
}
