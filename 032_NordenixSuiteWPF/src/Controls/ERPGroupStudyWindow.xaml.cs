/*
 * Code-behind for a window whose only work is loading its XAML-defined layout. It sets no data
 * context and holds no state of its own.
 */
using System.Windows;
using Nordenix.Common.WPF.Views.Reports;
using MelroTor.Data.Entities;
using MelroTor.Persistence;
using MelroTor.Persistence.Interfaces;
using MelroTor.Persistence.Services;
using Prism.Ioc;
using Prism.Unity;

namespace Nordenix.Suite.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ERPGroupStudyWindow.xaml
    /// </summary>
    public partial class ERPGroupStudyWindow : Window
    {
        public ERPGroupStudyWindow()
        {
            InitializeComponent();
        }
    }
}
