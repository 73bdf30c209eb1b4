/*
 * User control whose code-behind only loads its XAML and holds no state or handlers.
 */
using Prism.Ioc;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Shared;
using System.Windows.Controls;
using Syncfusion.Windows.Tools.Controls;

namespace Nordenix.GenesisSleep.WPF.Views
{
    public partial class TopMenu : UserControl
    {
        public TopMenu()
        {
            InitializeComponent();
        }
    }
}
