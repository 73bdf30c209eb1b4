/*
 * Shows a window whose mediaRealtime element, not the window itself, takes the
 * MediaRealtimeViewModel passed to the constructor as DataContext.
 */
using System.Windows;
using Nordenix.Common.WPF.ViewModels.Media;

namespace SelbeLor.Views.Media
{
    /// <summary>
    /// Interaction logic for ERPMediaRealtimeWindow.xaml
    /// </summary>
    public partial class ERPMediaRealtimeWindow :  Window
    {
        public ERPMediaRealtimeWindow(MediaRealtimeViewModel mediaRealtimeViewModel)
        {
            this.InitializeComponent();
            this.mediaRealtime.DataContext = mediaRealtimeViewModel;
        }
    }
}
