/*
 * Backs an observation selector. It holds every PersistentObservationType value and the current
 * selection, and reports user changes through SelectedObservationsChangedEvent along with a
 * refreshed IsSaltBridgeSelected. The setter moves the change handler from the old collection to
 * the new one, while SetSelectedObservations refills the existing collection without raising the
 * change event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Nordenix.CoreUtils.NFFile;
using Prism.Mvvm;

namespace MelroTor.WPF.ViewModels.DocumentDashboards
{
    /// <summary>
    /// ViewModel for PersistentObservationsSelectorView
    /// </summary>
    public class PersistentObservationsViewModel : BindableBase
    {
        private ObservableCollection<PersistentObservationType> _selectedObservations;

        public event EventHandler SelectedObservationsChangedEvent;

        public ObservableCollection<PersistentObservationType> SelectedObservations
        {
            get => _selectedObservations;
            set
            {
                // Detaching from the old collection stops it from notifying this object after
                // replacement; a null value leaves no handler attached.
                if (_selectedObservations != null)
                {
                    _selectedObservations.CollectionChanged -= SelectedObservations_CollectionChanged;
                }

                _selectedObservations = value;

                if (_selectedObservations != null)
                {
                    _selectedObservations.CollectionChanged += SelectedObservations_CollectionChanged;
                }

                RaisePropertyChanged(nameof(SelectedObservations));
                RaisePropertyChanged(nameof(IsSaltBridgeSelected));
            }
        }

        /// <summary>
        /// Informs the user that if subject has Salt Bridge observation selected
        /// </summary>
        public bool IsSaltBridgeSelected => SelectedObservations.Contains(PersistentObservationType.SaltBridge);

        /// <summary>
        /// List of possible observation types
        /// </summary>
        public ObservableCollection<PersistentObservationType> ObservationTypeList { get; } =
            new ObservableCollection<PersistentObservationType>(Enum.GetValues(typeof(PersistentObservationType))
                .Cast<PersistentObservationType>());

        public PersistentObservationsViewModel()
        {
            SelectedObservations = new ObservableCollection<PersistentObservationType>();
        }

        public void SetSelectedObservations(IEnumerable<PersistentObservationType> observations)
        {
            // The handler is detached during the refill, so loading N observations raises neither
            // N notifications nor SelectedObservationsChangedEvent; IsSaltBridgeSelected is raised
            // once at the end.
            SelectedObservations.CollectionChanged -= SelectedObservations_CollectionChanged;
            SelectedObservations.Clear();

            // Null input clears the selection, and duplicates are added as given.
            foreach (var persistentObservationType in observations ?? Enumerable.Empty<PersistentObservationType>())
            {
                SelectedObservations.Add(persistentObservationType);
            }

            SelectedObservations.CollectionChanged += SelectedObservations_CollectionChanged;
            RaisePropertyChanged(nameof(IsSaltBridgeSelected));
        }

        private void SelectedObservations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsSaltBridgeSelected));

            // Fires for every add, remove, replace or clear made after loading, once
            // IsSaltBridgeSelected has been refreshed.
            SelectedObservationsChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
