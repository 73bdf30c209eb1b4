/*
 * Code-behind for a realtime media user control; its constructor only builds the layout defined in
 * its XAML, with no subscriptions or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using Prism.Ioc;
using Syncfusion.UI.Xaml.Charts;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.Common.DataTypes;

namespace Nordenix.Common.WPF.Views.Media
{
    /// <summary>
    /// Interaction logic for MediaRealtime.xaml
    /// </summary>
    public partial class MediaRealtime : UserControl
    {
        public MediaRealtime()
        {
            InitializeComponent();
        }
    }
}
