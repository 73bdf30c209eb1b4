using System.Windows.Controls;

namespace Nordenix.Arction.Control.Charts.Series
{
    ///<summary>
    /// Code-behind for the SeriesChartControl.
    ///</summary>
    public partial class SeriesChartControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout.
        /// </summary>
        public SeriesChartControl()
        {
            InitializeComponent();
        }
    }
}
