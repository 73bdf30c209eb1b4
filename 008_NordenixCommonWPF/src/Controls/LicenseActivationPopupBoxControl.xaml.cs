/*
 * Code-behind for a popup control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.License.Models;

namespace Nordenix.Common.WPF.Controls;

public partial class LicenseActivationPopupBoxControl 
{
    public LicenseActivationPopupBoxControl()
    {
        InitializeComponent();
    }
}
