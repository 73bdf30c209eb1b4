/*
 * Groups the real-time and file media view models into one container headed "Media".
 */
using Nordenix.Common.WPF.ViewModels.Base;

namespace Nordenix.Common.WPF.ViewModels.Media
{
    public class MediaContainerViewModel : BaseContainerViewModel<MediaRealtimeViewModel, MediaFileViewModel>
    {
        public override string Header { get => "Media"; }
    }
}
