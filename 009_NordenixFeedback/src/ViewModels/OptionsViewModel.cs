/*
 * Provides the Options view, whose one command deletes temporary recordings. The deletion runs
 * only after the user confirms in a yes/no dialog. Any exception from
 * FeedbackDataController.ClearTemp is caught and shown with its message rather than propagated.
 * InvalidatePage adds nothing beyond the base behaviour.
 */
using System;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Feedback.Controllers;
using Prism.Commands;
using System.Windows.Controls;

namespace Nordenix.Feedback.ViewModels
{
    public class OptionsViewModel : NordenixCommonViewComponent<NFViewManagerBase>
    {
        public DelegateCommand DeleteTemporaryRecordingsCommand { get; set; }
        public override string Header
        {
            get => "Options";
        }

        public OptionsViewModel()
        {
            DeleteTemporaryRecordingsCommand = new DelegateCommand(_deleteTemporaryRecordings);
        }


        private void _deleteTemporaryRecordings()
        {
            var result = MessageBoxService.ShowYesNo("Are you sure you want to delete temporary files?", "Are you sure?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
            // Any answer other than an explicit Yes cancels, including a closed dialog.
            if(result != Zalbezo.Common.DataTypes.Enums.CustomDialogResults.Yes)
            {
                return;
            }
            try
            {
                // The success message is reached only if ClearTemp returns without throwing.
                FeedbackDataController.ClearTemp();

                MessageBoxService.ShowInformation("Temporary Files deleted.", "Success.");

            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError($"Deleting Temporary Files failed: {ex.Message}", "Failed.");
            }

        }

        public override void InvalidatePage()
        {
            base.InvalidatePage();
        }
    }
}
