/*
 * Code-behind for the head model view. Its constructor only loads the content defined in XAML.
 */
using Nordenix.Arction.Control.ViewModels.Controls;
using Nordenix.CoreUtils;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Arction.Control.Controls
{
    /// <summary>
    /// Interaction logic for HeadModelControl.xaml.
    /// </summary>
    public partial class HeadModelControl : UserControl
    {
        public HeadModelControl()
        {
            InitializeComponent();
        }
    }
}
