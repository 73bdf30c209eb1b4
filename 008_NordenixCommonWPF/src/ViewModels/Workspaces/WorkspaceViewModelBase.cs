/*
 * Shows the current workspace folder and database directory and lets the user switch to the folder
 * of a chosen .db file. It also owns the ImportPatientViewModelBase used for imports. After
 * switching, it re-reads the database directory from ViewManager and publishes ChangedWorkspace,
 * so other components, the import view model included, clear and reload their patients.
 */
using System.IO;
using Microsoft.Win32;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.Events;
using Syncfusion.Data.Extensions;

namespace Nordenix.Common.WPF.ViewModels.Workspaces
{
    public class WorkspaceViewModelBase : NordenixCommonDocumentComponent<Models.ViewManagers.WorkspaceViewManagerBase>
    {
        public override string Header => "Database";

        public ImportPatientViewModelBase ImportPatientVM { get; set; }

        #region Commands

        public RelayCommand SelectWorkspaceCommand { get; set; }

        #endregion Commands

        #region Properties

        public string CurrentWorkspacePath { get; set; }

        public string CurrentDatabasePath { get; set; }

        #endregion Properties

        public WorkspaceViewModelBase()
        {
            // Both paths are read from ViewManager here, so it must already be available when this
            // constructor runs.
            CurrentWorkspacePath = ViewManager.CurrentWorkspace();
            CurrentDatabasePath = ViewManager.CurrentDatabaseDir;
            ImportPatientVM = new ImportPatientViewModelBase();

            SelectWorkspaceCommand = new RelayCommand(SelectWorkspaceCommandHandler);
        }

        public void SelectWorkspaceCommandHandler()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open an Existing Database",
                Filter = "SQLite Database File  (*.db)|*.db"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // The workspace is the folder that contains the chosen file, not the file itself.
                var directory = Path.GetDirectoryName(openFileDialog.FileName);

                CurrentWorkspacePath = directory;

                RaisePropertyChanged(nameof(CurrentWorkspacePath));

                // ChangeWorkspace has to run before CurrentDatabaseDir is read and before the
                // event is sent, so listeners reload from the new location.
                ViewManager.ChangeWorkspace(CurrentWorkspacePath);

                CurrentDatabasePath = ViewManager.CurrentDatabaseDir;

                RaisePropertyChanged(nameof(CurrentDatabasePath));
                EventAggregator.GetEvent<PatientInterComponentEvent>()
                    .Publish(new PatientInterComponentEventArgs()
                    {
                        EventType = PatientInterComponentEventType.ChangedWorkspace
                    });
            }
        }
    }
}
