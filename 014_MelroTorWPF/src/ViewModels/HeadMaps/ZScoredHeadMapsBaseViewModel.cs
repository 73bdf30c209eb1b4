/*
 * Generic base for document components that offer a head map type and an absolute or z-score
 * sub-type, with an availability flag and message for the view. UpdateAvailabilityMessage
 * recomputes both, asks the view manager only when z-score is selected, and raises their change
 * notifications itself. The constructor sets the AbsolutePowerBand and Absolute defaults and binds
 * SelectedHeadMapTypeCommand to OnSelectHeadMapType.
 */
using Nordenix.Arction.Control.Models.HeadMaps;
using MelroTor.WPF.Annotations;
using MelroTor.WPF.Models.ViewManagers.HeadMaps;
using MelroTor.WPF.ViewModels.Base;
using Syncfusion.Windows.Shared;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace MelroTor.WPF.ViewModels.HeadMaps
{
    public class ZScoredHeadMapsBaseViewModel<T> : NordenixDocumentComponent<T> where T : NFViewManagerBase
    {
        public bool IsHeadMapsAvailable { get; set; }
        public string HeadMapAvailabilityMessage { get; set; }
        public CustomHeadMapType SelectedHeadMapSelection { get; set; }

        public CustomHeadMapSubType SelectedHeadMapSubSelection { get; set; }

        public DelegateCommand<object> SelectedHeadMapTypeCommand { get; }

        protected void UpdateAvailabilityMessage()
        {
            // Starting from available with an empty message means switching back to Absolute
            // clears any earlier z-score error.
            IsHeadMapsAvailable = true;
            HeadMapAvailabilityMessage = "";

            if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
            {
                IsHeadMapsAvailable = ViewManager.GetZScoreAvailabilityForSelectedParameters(out var errorMessage);
                HeadMapAvailabilityMessage = errorMessage;
            }

            // These are plain auto-properties, so bindings update only through these explicit
            // notifications.
            RaisePropertyChanged(nameof(IsHeadMapsAvailable));
            RaisePropertyChanged(nameof(HeadMapAvailabilityMessage));
        }

        protected ZScoredHeadMapsBaseViewModel()
        {
            SelectedHeadMapTypeCommand = new DelegateCommand<object>(OnSelectHeadMapType);
            SelectedHeadMapSelection = CustomHeadMapType.AbsolutePowerBand;
            SelectedHeadMapSubSelection = CustomHeadMapSubType.Absolute;
            UpdateAvailabilityMessage();
        }

        [UsedImplicitly]
        public virtual void OnSelectHeadMapType(object obj = null)
        {
           // Overrides that call the base get this availability refresh before their own work.
           UpdateAvailabilityMessage();
        }
    }
}
