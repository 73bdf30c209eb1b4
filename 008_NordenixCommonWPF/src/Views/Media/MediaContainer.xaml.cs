using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.Media
{
    /// <summary>
    /// Interaction logic for MediaContainer.xaml
    /// </summary>
    public partial class MediaContainer : UserControl
    {
        /// <summary>
        /// Hosts layout only; no code-behind logic.
        /// </summary>
        public MediaContainer()
        {
            InitializeComponent();
        }        
    }
}
