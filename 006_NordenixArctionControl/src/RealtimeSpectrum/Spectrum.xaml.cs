using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Arction.Control.RealtimeSpectrum
{
    /// <summary>
    /// Interaction logic for Spectrum.xaml
    /// </summary>
    public partial class Spectrum
    {
        /// <summary>
        /// The chart host grids are defined in the markup; this constructor only loads it.
        /// </summary>
        public Spectrum()
        {
            InitializeComponent();
        }
    }
}
