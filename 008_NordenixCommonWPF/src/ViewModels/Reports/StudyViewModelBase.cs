/*
 * Base for report study view models: RunCommand invokes the subclass's RunStudy, while CanRun
 * combines the subclass's UpdateCanRun check with InProgress and is recomputed by SetInProgress,
 * raising change notifications for bound views.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;

namespace Nordenix.Common.WPF.ViewModels.Reports
{
    public abstract class StudyViewModelBase : NordenixViewModelBase
    {
        public DelegateCommand RunCommand { get; set; }

        public bool InProgress { get; set; }
        public bool CanRun { get; set; }
		public string ProgressMessage { get; set; }

		protected StudyViewModelBase()
        {
            RunCommand = new DelegateCommand(RunStudy);
            // The subclass's UpdateCanRun override runs here, before the subclass constructor body
            // has run.
            UpdateCanRunBase();
        }

        protected void UpdateCanRunBase()
        {
            // Example: UpdateCanRun true while InProgress is true gives CanRun false.
            CanRun = UpdateCanRun() && !InProgress;
            RaisePropertyChanged(nameof(CanRun));
        }

        protected void SetInProgress(bool inProgress)
        {
            InProgress = inProgress;
            RaisePropertyChanged(nameof(InProgress));
            // Runs after InProgress is assigned, so CanRun reflects the new state.
            UpdateCanRunBase();
        }

		protected void UpdateProgress(string message)
		{
			ProgressMessage = message;
			RaisePropertyChanged(nameof(ProgressMessage));
		}

		protected abstract void RunStudy();
        protected abstract bool UpdateCanRun();
    }
}
