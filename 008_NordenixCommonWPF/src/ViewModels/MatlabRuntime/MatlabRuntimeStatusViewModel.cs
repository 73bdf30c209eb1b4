/*
 * Reports the MATLAB runtime's startup status for binding. InitializeCommand calls
 * InitializeMatlabRuntimeAsync, which shows an Initializing state and message and awaits the
 * service's EnsureInitializedAsync. It then copies the service's own State and the result's
 * Information text. IsInitializing, IsReady and IsFailed are derived from State and are
 * re-notified whenever it changes.
 */
using System.Threading.Tasks;
using System.Windows.Threading;
using Nordenix.CoreUtils.DataProcessing;
using Prism.Commands;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.ViewModels.MatlabRuntime
{
    public class MatlabRuntimeStatusViewModel : BindableBase
    {
        private readonly IMatlabRuntimeService _matlabRuntime;
        private MatlabRuntimeState _state;
        /// <summary>
        /// Shown until InitializeCommand first runs.
        /// </summary>
        private string _statusMessage = "MATLAB runtime not started";

        public MatlabRuntimeStatusViewModel(IMatlabRuntimeService matlabRuntime)
        {
            _matlabRuntime = matlabRuntime;
            InitializeCommand = new DelegateCommand(async () => await InitializeMatlabRuntimeAsync());
        }

        public DelegateCommand InitializeCommand { get; }

        public MatlabRuntimeState State
        {
            get => _state;
            private set
            {
                // SetProperty returns false when the value is unchanged, so the derived flags are
                // re-raised only on a real transition.
                if (!SetProperty(ref _state, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(IsInitializing));
                RaisePropertyChanged(nameof(IsReady));
                RaisePropertyChanged(nameof(IsFailed));
            }
        }

        public bool IsInitializing => State == MatlabRuntimeState.Initializing;

        public bool IsReady => State == MatlabRuntimeState.Ready;

        public bool IsFailed => State == MatlabRuntimeState.Failed;

        public string StatusMessage
        {
            get => _statusMessage;
            private set => SetProperty(ref _statusMessage, value);
        }

        public async Task InitializeMatlabRuntimeAsync()
        {
            State = MatlabRuntimeState.Initializing;
            StatusMessage = "Starting MATLAB runtime...";

            var result = await _matlabRuntime.EnsureInitializedAsync();
            // The state is read back from the service instead of being inferred from the result,
            // so the view shows whatever state the service ended in.
            State = _matlabRuntime.State;
            StatusMessage = result.Information;
        }
    }
}
