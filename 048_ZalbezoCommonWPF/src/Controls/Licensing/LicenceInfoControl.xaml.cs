/*
 * Code-behind for the licence info control; its constructor only loads the component defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Licensing
{
    /// <summary>
    /// Interaction logic for LicenceInfoControl.xaml
    /// </summary>
    public partial class LicenceInfoControl : UserControl
    {
        public LicenceInfoControl()
        {
            InitializeComponent();
        }
    }
}
