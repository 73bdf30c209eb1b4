/*
 * Shows the given license slots in a list and lets the user pick one. Rebind with nothing selected
 * shows an error and keeps the dialog open. Otherwise the chosen slot is stored in SelectedSlot
 * and the dialog closes with a true result.
 */
using System.Windows;
using Nordenix.Common.License.Models.Dtos;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Nordenix.Common.WPF.Controls
{
    public partial class BindSlotWindow : Window
    {
        private readonly IMessageBoxService _messageBoxService;

        public NordenixWebLicenseSlotDto SelectedSlot { get; private set; }

        public BindSlotWindow(List<NordenixWebLicenseSlotDto> slots, IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
            InitializeComponent();
            SlotsListView.ItemsSource = slots;
        }

        private void RebindButton_Click(object sender, RoutedEventArgs e)
        {
            if (SlotsListView.SelectedItem is not NordenixWebLicenseSlotDto selected)
            {
                _messageBoxService.ShowError("Please select a slot to rebind.");
                return;
            }

            SelectedSlot = selected;
            DialogResult = true;
        }
    }
}
