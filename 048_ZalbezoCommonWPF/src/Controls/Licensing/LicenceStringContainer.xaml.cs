/*
 * Code-behind for the licence string container; its constructor only loads the component defined
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Licensing
{
    /// <summary>
    /// Interaction logic for LicenceStringContainer.xaml
    /// </summary>
    public partial class LicenceStringContainer : UserControl
    {
        public LicenceStringContainer()
        {
            InitializeComponent();
        }
    }
}
