/*
 * Visual variant of the test view model. The constructor loads the enable flags and image paths
 * for the stimulus type from settings. Two commands, which take the slot index as a string, either
 * reset a slot's image or let the user pick a new image, copy it into the stimulus folder and
 * store its path. After each change the path and name lists are rebuilt from settings.
 */
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.WPF.Interfaces;
using SelbeLor.Controllers;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace SelbeLor.UserControls.TestControls

{
    public class VisualTestViewModel : TestViewModel
    {
        public DelegateCommand<string> ChangeImageCommand { get; private set; }
        public DelegateCommand<string> DefaultImageCommand { get; private set; }

        #region Constructor

        public VisualTestViewModel(ICommonSettingsService settingsService, StimType stimType)
            : base(settingsService, stimType)
        {
            // IsVisual and _enabledStimulations must be set before anything binds to Stim0 to
            // Stim3 or Header.
            IsVisual = true;
            _enabledStimulations = SettingsService.GetEnabledStims(true, StimType);
            RaisePropertyChanges();

            ChangeImageCommand = new DelegateCommand<string>(ChangeImage);
            DefaultImageCommand = new DelegateCommand<string>(DefaultImage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces both collections with new instances rather than editing them. Change
        /// notifications are therefore needed so bindings pick up the new objects. File names are
        /// shown without their extensions.
        /// </summary>
        private void RaisePropertyChanges()
        {
            FilePaths = new ObservableCollection<string>(SettingsService.GetImagePaths(StimType));
            FileNames = new ObservableCollection<string>(FilePaths.Select(x => Path.GetFileNameWithoutExtension(x)).ToList());
            RaisePropertyChanged(nameof(FilePaths));
            RaisePropertyChanged(nameof(FileNames));
        }

        #region Commands

        public void DefaultImage(string index)
        {
            var xindex = int.Parse(index);
            // Passing null as the path clears the slot's custom image in settings.
            SettingsService.SetPathForStim(true, StimType, xindex, null);
            RaisePropertyChanges();
        }

        private void ChangeImage(string index)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Select an Image",
                Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png",
                InitialDirectory = Path.GetDirectoryName(ERPDataController.AppStims)
            };
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog skips the
            // update.
            if (openFileDialog.ShowDialog() == true)
            {
                var xindex = int.Parse(index);
                var filePath = CopyToStimsFolder(openFileDialog.FileName);
                SettingsService.SetPathForStim(true, StimType, xindex, filePath);
                RaisePropertyChanges();
            }
        }
        #endregion
        #endregion
    }
}
