/*
 * Backs the play, stop and exit controls of a task run and forwards each command to an
 * IPlayStopContainer. PlayOrPause, NotPlayingAndNotPaused and CanOpenEEGPlot are plain properties,
 * so only ChangeState and ResetEEGPlotOpenProperty announce them to the view. CanOpenMediaWindow
 * raises its own notification and is true only when the container allows the media window and the
 * SaveVideo setting is on. ChangeState is public and changes state only when called from outside.
 */
using System.Windows;
using Nordenix.Common.Scenarios;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.Scenarios.Models;
using SelbeLor.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace SelbeLor.ViewModels
{
    public class PlayStopViewModel : BindableBase
    {
        private readonly IPlayStopContainer _container;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Backs CanOpenMediaWindow, which is set on load and again after Exit.
        /// </summary>
        private bool _canOpenMediaWindow;

        public string PlayOrPause { get; set; }
        public bool NotPlayingAndNotPaused { get; set; }
        public bool CanOpenEEGPlot { get; set; }
        public bool CanOpenMediaWindow
        {
            get => _canOpenMediaWindow;
            set
            {
                _canOpenMediaWindow = value;
                RaisePropertyChanged("CanOpenMediaWindow");
            }
        }
        public DelegateCommand PlayIndicatorCommand { get; private set; }
        public DelegateCommand OnLoadedCommandDef { get; private set; }
        public DelegateCommand StopIndicatorCommand { get; private set; }
        public DelegateCommand ExitIndicatorCommand { get; private set; }
        public DelegateCommand OpenEEGPlotCommand { get; private set; }
        public DelegateCommand OpenMediaWindowCommand { get; private set; }

        public PlayStopViewModel(IPlayStopContainer container, ICommonSettingsService settingsService)
        {
            _settingsService = settingsService;
            _container = container;
            NotPlayingAndNotPaused = true;
            PlayOrPause = "Play";
            // The initial plot availability is read once here; later changes reach the view only
            // through ChangeState or ResetEEGPlotOpenProperty.
            CanOpenEEGPlot = _container.CanOpenEEGPlot;

            OnLoadedCommandDef = new DelegateCommand(_onLoadedCommandHandler);
            PlayIndicatorCommand = new DelegateCommand(_executePlayIndicatorCommand);
            StopIndicatorCommand = new DelegateCommand(_executeStopIndicatorCommand);
            ExitIndicatorCommand = new DelegateCommand(_executeExitIndicatorCommand);
            OpenEEGPlotCommand = new DelegateCommand(_executeOpenEEGPlotCommand);
            OpenMediaWindowCommand = new DelegateCommand(_executeOpenMediaWindowCommand);
        }

        private void _onLoadedCommandHandler()
        {
            // Needs both conditions: with SaveVideo off, the media window stays unavailable even
            // when the container allows it.
            CanOpenMediaWindow = _container.CanOpenMediaWindow && _settingsService.SaveVideo;
        }

        private void _executeOpenMediaWindowCommand()
        {
            _container.OpenMediaWindow();
        }

        private void _executeOpenEEGPlotCommand()
        {
            _container.OpenEEGPlot();
        }

        /// <summary>
        /// Maps each command to the label, idle flag and plot availability. Pause and Stop set the
        /// same values, and so do StartPlaying and Resume, except that Resume also marks the controls as idle
        /// again.
        /// </summary>
        public void ChangeState(PlayStopCommand command)
        {
            // Each branch compares against a single value, so at most one runs; a command with no
            // branch leaves all three values unchanged but still raises their notifications.
            if(command == PlayStopCommand.StartPlaying)
            {
                PlayOrPause = "Play";
                NotPlayingAndNotPaused = false;
                CanOpenEEGPlot = _container.CanOpenEEGPlot;

            }
            if (command == PlayStopCommand.Stop)
            {
                PlayOrPause = "Pause";
                NotPlayingAndNotPaused = false;
                CanOpenEEGPlot = false;
            }
            if (command == PlayStopCommand.Pause)
            {
                PlayOrPause = "Pause";
                NotPlayingAndNotPaused = false;
                CanOpenEEGPlot = false;
            }
            if (command == PlayStopCommand.Resume)
            {
                PlayOrPause = "Play";
                NotPlayingAndNotPaused = true;
                CanOpenEEGPlot = _container.CanOpenEEGPlot;
            }

            // Needed because these three are plain auto-properties; without these calls the bound
            // controls would keep their old state.
            RaisePropertyChanged("PlayOrPause");
            RaisePropertyChanged("NotPlayingAndNotPaused");
            RaisePropertyChanged("CanOpenEEGPlot");
        }

        /// <summary>
        /// Re-reads the container's current plot availability and raises the notification that the
        /// auto-property lacks.
        /// </summary>
        public void ResetEEGPlotOpenProperty()
        {
            CanOpenEEGPlot = _container.CanOpenEEGPlot;
            RaisePropertyChanged("CanOpenEEGPlot");
        }

        public void ResetMediaWindowOpenProperty()
        {
            CanOpenMediaWindow = _container.CanOpenMediaWindow && _settingsService.SaveVideo;
        }

        private void _executeStopIndicatorCommand()
        {
            _container._stop();
        }

        private void _executePlayIndicatorCommand()
        {
            _container.PlayPauseOrResume();
        }

        private void _executeExitIndicatorCommand()
        {
            // After the container exits, both availability flags are read again so the view shows
            // what the container reports after exiting.
            _container.Exit();
            ResetEEGPlotOpenProperty();
            ResetMediaWindowOpenProperty();
        }
    }
}
