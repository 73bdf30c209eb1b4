/*
 * Base view model for task pages that run a recording through the injected recording service and
 * show a play/stop control. The constructor stores the services, creates the PlayStopViewModel and
 * sets the state to ReadyToPlay. OnNavigatedTo attaches handlers to the service's events and
 * OnNavigatedFrom detaches them; each handler only forwards to a virtual hook that derived pages
 * override. PlayPauseOrResume runs the start checks and InitializeTask before handing over to the
 * service, and the service reports the new state back through PlayStopStateChangedEvent. _stop
 * waits for the service to stop, then calls OnStop and returns the page to ReadyToPlay, so the
 * handlers must be attached before a start or the state never leaves ReadyToPlay.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Models;
using SelbeLor.Services;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.Models;
using SelbeLor.Helper;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace SelbeLor.ViewModels
{
    public abstract class IndicatorPage : BindableBase, IIndicatorPage, IPlayStopContainer, INavigationAware
    {
        /// <summary>
        /// Not readonly and not injected: the constructor takes it from the core services provider
        /// singleton.
        /// </summary>
        protected IMessageBoxService MessageBoxService;
        protected readonly ICommonSettingsService SettingsService;
        protected readonly INordenixGetConnections NFGetConnections;
        protected readonly IRegionManager RegionManager;
        protected readonly IEventAggregator EventAggregator;
        protected readonly IERPRecordingService RecordingService;
        protected readonly IDataProcessingService DataProcessingService;
        /// <summary>
        /// Called by PlayPauseOrResume only when starting from ReadyToPlay; if it throws, the start
        /// is abandoned and the service is never asked to play.
        /// </summary>
        public abstract void InitializeTask();
        /// <summary>
        /// Runs after the service's StopAsync has completed; saveFile is false when the stop came
        /// from a recording error and true for a stop through the public _stop().
        /// </summary>
        protected abstract void OnStop(bool saveFile); 
        public abstract void OpenEEGPlot();
        public abstract bool CanOpenEEGPlot { get; }
        public abstract bool CanOpenMediaWindow { get; }
        public abstract void OpenMediaWindow();
        public PlayStopViewModel PlayStopViewModel { get; set; }
        public PlayStopState PlayStopState { get; set; }


        protected IndicatorPage(IEventAggregator eventAggregator, IRegionManager regionManager, ICommonSettingsService settingsService, INordenixGetConnections nfGetConnections, IERPRecordingService recordingService, IDataProcessingService dataProcessingService)
        {
            EventAggregator = eventAggregator;
            RegionManager = regionManager;
            SettingsService = settingsService;
            NFGetConnections = nfGetConnections;
            MessageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            DataProcessingService = dataProcessingService;
            // Passes this page to the control as its container; the control gets the same settings
            // service the page uses.
            PlayStopViewModel = new PlayStopViewModel(this, settingsService);
            // Starting in ReadyToPlay makes the first PlayPauseOrResume go through the full start
            // checks.
            PlayStopState = PlayStopState.ReadyToPlay;
            RecordingService = recordingService;
        }

        #region Recording Events

        /// <summary>
        /// The handlers from here to the state-change handler only pass their arguments on to the
        /// virtual hooks below.
        /// </summary>
        void _recordingService_RecordingStartedEvent(object sender, RecordingStartedArgs e)
        {
            RecordingStarted(e);
        }

        void _recordingService_SignalUpdateEvent(object sender, SignalUpdateArgs e)
        {
            SignalUpdated(e);
        }

        void _recordingService_TimeUpdateEvent(object sender, RecordingTimeArgs e)
        {
            TimeUpdated(e);
        }

        void _recordingService_ModalityFinishedEvent(object sender, ERPModalityFinishedArgs e)
        {
            ModalityFinished(e);
        }

        private void _recordingService_TaskCompletedEvent(object sender, ERPTaskCompletedArgs e)
        {
            TaskCompleted(e);
        }

        /// <summary>
        /// Maps the service's state change onto the play/stop control. The field takes the new
        /// state; a pause shows the play option and skips the state-changed hook, a resume shows
        /// the pause option.
        /// </summary>
        void _recordingService_PlayStopStateChangedEvent(object sender, PlayStopStateEventModel e)
        {
            // The field takes the new state first, so the later branches test the new state while
            // the first branch tests the old one. Example: ReadyToPlay to Playing takes the first
            // branch and calls the hook; Playing to Paused takes the second and returns without
            // calling the hook; Paused to Playing takes the third.
            PlayStopState = e.NewState;
            // Leaving ReadyToPlay means a start succeeded; the control is told to show its pause
            // option.
            if (e.OldState == PlayStopState.ReadyToPlay)
            {
                PlayStopViewModel.ChangeState(PlayStopCommand.Pause);
            }
            else if (PlayStopState == PlayStopState.Paused)
            {
                PlayStopState = PlayStopState.Paused;
                PlayStopViewModel.ChangeState(PlayStopCommand.StartPlaying);
                return;
            }
            else if (PlayStopState == PlayStopState.Playing)
            {
                PlayStopViewModel.ChangeState(PlayStopCommand.Pause);
                PlayStopState = PlayStopState.Playing;
            }
            // Reached for every change except one into Paused, including a change that matches
            // none of the branches above; such a change leaves the control as it was but still
            // runs the hook.
            PlayStopStateChanged();
        }

        private void _recordingService_RecordingErrorEventHandler(object sender, EventArgs e)
        {
            // A recording error stops the task with saveFile false, so OnStop is told not to save.
            _stop(false);
        }

        #endregion Recording Events

        #region Task Running Abstract/Virtual Methods

        /// <summary>
        /// The default hooks do nothing; derived pages override only the ones they need.
        /// </summary>
        protected virtual void RecordingStarted(RecordingStartedArgs e)
        {

        }

        protected virtual void SignalUpdated(SignalUpdateArgs e)
        {

        }

        protected virtual void TimeUpdated(RecordingTimeArgs e)
        {
        }

        protected virtual void ModalityFinished(ERPModalityFinishedArgs e)
        {

        }

        protected virtual void TaskCompleted(ERPTaskCompletedArgs e)
        {

        }

        #endregion Task Running Abstract/Virtual Methods

        #region IIndicatorPage Implementation

        /// <summary>
        /// Derived pages must override this; the base getter always throws, and PlayPauseOrResume
        /// reads it on every start from ReadyToPlay.
        /// </summary>
        public virtual bool IsLicenceActivated
        {
            get { throw new Exception(); }
        }

        /// <summary>
        /// Settings pass-throughs: each read goes to the settings service, so these values follow
        /// the current settings.
        /// </summary>
        public bool IsTestSignal => SettingsService.IsTestSignal;

        public ERPTaskScheme ERPTaskScheme => SettingsService.ERPTaskScheme;

        /// <summary>
        /// A new object is built on every read, with six queries to the settings service; the first
        /// argument of GetEnabledStims is false for the audio set and true for the visual set.
        /// </summary>
        public virtual StimulationEnable StimulationEnables => new StimulationEnable()
        {
            AudioTaskStimEnable = new TaskStimEnable()
            {
                EnabledWaitStimulations = SettingsService.GetEnabledStims(false, Nordenix.Common.Scenarios.Models.Enums.StimType.Wait).ToArray(),
                EnabledGoStimulations = SettingsService.GetEnabledStims(false, Nordenix.Common.Scenarios.Models.Enums.StimType.Go).ToArray(),
                EnabledNoGoStimulations = SettingsService.GetEnabledStims(false, Nordenix.Common.Scenarios.Models.Enums.StimType.NoGo).ToArray()
            },
            VisualStimEnable = new TaskStimEnable()
            {
                EnabledWaitStimulations = SettingsService.GetEnabledStims(true, Nordenix.Common.Scenarios.Models.Enums.StimType.Wait).ToArray(),
                EnabledGoStimulations = SettingsService.GetEnabledStims(true, Nordenix.Common.Scenarios.Models.Enums.StimType.Go).ToArray(),
                EnabledNoGoStimulations = SettingsService.GetEnabledStims(true, Nordenix.Common.Scenarios.Models.Enums.StimType.NoGo).ToArray()
            }
        };
        /// <summary>
        /// Fixed defaults that derived pages may override.
        /// </summary>
        public virtual double GoProbability => 50;
        public virtual double VisualStimProbability => 50;
        public virtual int StimDurationTime => 100;

        public FilterPackIIRSettings DigitalFiltering => SettingsService.ERPFiltering;

        /// <summary>
        /// Each read returns the result of DeepCopy rather than the object held by the data
        /// processing service.
        /// </summary>
        public MontageOptions MontageOptions => DataProcessingService.MontageOptions.DeepCopy();

        public NordenixDeviceChainList GetDevices()
        {
            return NFGetConnections.GetConnectedEEGDevices(4);
        }

        /// <summary>
        /// Called after the state-change handler has updated the control, except on a pause, and at
        /// the end of _stop.
        /// </summary>
        public virtual void PlayStopStateChanged()
        {

        }

        #endregion IIndicatorPage Implementation

        #region Play Stop Pause

        /// <summary>
        /// From ReadyToPlay, runs the license, interface and initialization checks before the service
        /// is asked to start; from other states, goes straight to the service.
        /// </summary>
        public virtual void PlayPauseOrResume()
        {
            if (PlayStopState == PlayStopState.ReadyToPlay)
            {
                // Answering No abandons the start; Yes continues with an unlicensed session.
                if (!IsLicenceActivated)
                {
                    var result = MessageBoxService.ShowYesNo("You have not activated the program. You won't be able to save the session." +
                                        "\nTo get a license, please contact Nordenix at contact@vendor.example." + 
                                        "\nDo you want to continue?", CustomDialogIcons.Warning);
                    if (result == CustomDialogResults.No)
                    {
                        return;
                    }
                }

                // Resolved from the container at call time rather than injected, so it reads the
                // source selected at the moment of starting.
                var deviceService = Prism.Ioc.ContainerLocator.Current.Resolve<IDeviceService>();
                var deviceSelection = deviceService.SelectedEEGSource;
                // Only the Nordenix source needs an online PCAN interface; other sources skip this
                // check.
                if (deviceSelection == EEGDeviceSelectionType.Nordenix)
                {
                    var interfacesNumber = NFGetConnections.NumberOfOnlinePcanInterfaces();

                    // A count of zero or less shows an error and returns before InitializeTask, so
                    // the task is never initialized without an interface.
                    if (interfacesNumber <= 0)
                    {
                        MessageBoxService.ShowError("Streaming failed to start: No available PCAN interfaces found.\nPlease make sure that the device is connected to the computer, is turned on, \nand is not currently in use by any other software.");
                        return;
                    }
                }

                try
                {
                    InitializeTask();
                }
                catch (Exception e)
                {

                    // ExceptionHelper decides separately about logging and about telling the user,
                    // so either, both or neither may happen; the start is abandoned in every case.
                    if (ExceptionHelper.SendDiagnostics(e))
                    {
                        Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(e, "Task Initialization Error", true);
                    }
                    if (ExceptionHelper.ShowMessageToUser(e))
                    {
                        MessageBoxService.ShowError(e.Message, "Task Initialization Error");
                    }
                    return;
                }
            }

            // Reached directly from Playing or Paused, and from ReadyToPlay only after all checks
            // pass; the resulting state comes back through PlayStopStateChangedEvent rather than
            // from this call.
            RecordingService.PlayPauseOrResume();
        }

        public virtual void _stop()
        {
            // The public stop always asks OnStop to save the file.
            _stop(true);
        }

        /// <summary>
        /// The popup is created through BeginInvoke on the UI dispatcher, while StopAsync runs on a
        /// thread-pool thread. If StopAsync throws, the exception is rethrown after the finally
        /// block, and OnStop, the control reset and the state reset below do not run.
        /// </summary>
        private async void _stop(bool saveFile)
        {
            CircularProgressBarPopup progressBar = null;
            Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        progressBar = new CircularProgressBarPopup("", "Stopping Task...");
                        progressBar.ShowProgressDoNotBlockThread();
                    }));

            await Task.Run(async () =>
            {
                try
                {
                    await RecordingService.StopAsync();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    if (progressBar != null)
                    {
                        // Invoke is needed because the popup is a UI object and this code runs on
                        // a pool thread; the finally block runs whether StopAsync succeeds or
                        // throws.
                        Application.Current.Dispatcher.Invoke(() => { progressBar?.StopProgress(); });
                    }
                }
            });

            OnStop(saveFile);

            PlayStopViewModel.ChangeState(PlayStopCommand.Resume);
            // Returning to ReadyToPlay makes the next play run the license, interface and
            // initialization checks again.
            PlayStopState = PlayStopState.ReadyToPlay;

            PlayStopStateChanged();
        }

        public virtual void Exit()
        {
            // Navigating the content region away from this page makes Prism call OnNavigatedFrom,
            // which detaches the service handlers.
            RegionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToDashboard);
        }

        #endregion Play Stop Pause

        #region Prism Navigation

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance on every navigation to the page,
            // which is why the handlers are detached on leaving and attached again on arrival.
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            ApplicationHelper.SetTitle("");

            // Publishes false, the opposite of the true sent in OnNavigatedTo.
            EventAggregator.GetEvent<TopMenuHideEvent>().Publish(false);

            // Each removal matches an addition in OnNavigatedTo; because the same instance is
            // reused, skipping a removal would add a second copy of the handler on the next visit
            // and the hooks would run twice per event.
            RecordingService.PlayStopStateChangedEvent -= _recordingService_PlayStopStateChangedEvent;
            RecordingService.RecordingErrorEvent -= _recordingService_RecordingErrorEventHandler;
            RecordingService.RecordingStartedEvent -= _recordingService_RecordingStartedEvent;
            RecordingService.SignalUpdateEvent -= _recordingService_SignalUpdateEvent;
            RecordingService.TimeUpdateEvent -= _recordingService_TimeUpdateEvent;
            RecordingService.ModalityFinishedEvent -= _recordingService_ModalityFinishedEvent;
            RecordingService.TaskCompletedEvent -= _recordingService_TaskCompletedEvent;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            EventAggregator.GetEvent<TopMenuHideEvent>().Publish(true);

            // Attaching here rather than in the constructor means the page receives service events
            // only while it is the navigated page.
            RecordingService.RecordingErrorEvent += _recordingService_RecordingErrorEventHandler;
            RecordingService.PlayStopStateChangedEvent += _recordingService_PlayStopStateChangedEvent;
            RecordingService.RecordingStartedEvent += _recordingService_RecordingStartedEvent;
            RecordingService.SignalUpdateEvent += _recordingService_SignalUpdateEvent;
            RecordingService.TimeUpdateEvent += _recordingService_TimeUpdateEvent;
            RecordingService.ModalityFinishedEvent += _recordingService_ModalityFinishedEvent;
            RecordingService.TaskCompletedEvent += _recordingService_TaskCompletedEvent;
        }

        #endregion Prism Navigation
    }
}
