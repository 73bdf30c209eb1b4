/*
 * Base view model for a stimulus test panel. It exposes four enable flags (Stim0 to Stim3) backed
 * by a list that a subclass must fill, and it writes every flag change straight through to the
 * settings service. It also copies a chosen stimulus file into the application's stimulus folder,
 * renaming it when the name is already taken.
 */
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.WPF.Interfaces;
using SelbeLor.Controllers;
using SelbeLor.Services;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace SelbeLor.UserControls.TestControls
{
    public class TestViewModel : BindableBase
    {
        public ObservableCollection<string> FilePaths { get; set; }
        protected List<bool> _enabledStimulations { get; set; }
        public ObservableCollection<string> FileNames { get; set; }
        public string Header => StimType.ToString() + " " + (IsVisual ? "Visuals" : "Sounds");

        #region Properties
        /// <summary>
        /// Each StimN property reads and writes slot N of _enabledStimulations. The list must hold
        /// at least four entries before binding, or the getter throws.
        /// </summary>
        public bool Stim0
        {
            get { return _enabledStimulations[0]; }
            set
            {
                _enabledStimulations[0] = value;
                SettingsService.SetEnableForStim(IsVisual, StimType, 0, value);
            }
        }
        public bool Stim1
        {
            get { return _enabledStimulations[1]; }
            set
            {
                _enabledStimulations[1] = value;
                SettingsService.SetEnableForStim(IsVisual, StimType, 1, value);
            }
        }
        public bool Stim2
        {
            get { return _enabledStimulations[2]; }
            set
            {
                _enabledStimulations[2] = value;
                SettingsService.SetEnableForStim(IsVisual, StimType, 2, value);
            }
        }
        public bool Stim3
        {
            get { return _enabledStimulations[3]; }
            set
            {
                _enabledStimulations[3] = value;
                SettingsService.SetEnableForStim(IsVisual, StimType, 3, value);
            }
        }
        #endregion
        protected readonly ICommonSettingsService SettingsService;
        protected readonly IMessageBoxService MessageBoxService;
        protected readonly StimType StimType;
        protected bool IsVisual;

        /// <summary>
        /// IsVisual stays false and _enabledStimulations stays null here. Subclasses set both in
        /// their own constructors.
        /// </summary>
        public TestViewModel(ICommonSettingsService settingsService, StimType stimType)
        {
            SettingsService = settingsService;
            // Takes the message box service from whatever provider CoreServicesProvider holds at
            // construction time.
            MessageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            StimType = stimType;
        }

        /// <summary>
        /// Returns the path the caller should store. That is either the original path, or the path
        /// of a new copy under AppStims.
        /// </summary>
        protected string CopyToStimsFolder(string filePath)
        {
            var selectedFile = filePath;
            var fileDirectory = Path.GetDirectoryName(selectedFile);
            // Cuts off the directory and its separator. For example, "C:\pics\cat.png" gives
            // "cat.png".
            var selectedFileName = selectedFile.Substring(fileDirectory.Length + 1);
            // The test is against the parent of AppStims, not AppStims itself. A file whose
            // directory contains that parent path is returned unchanged.
            if (!fileDirectory.Contains(Path.GetDirectoryName(ERPDataController.AppStims)))
            {
                var file = Path.Combine(ERPDataController.AppStims, selectedFileName);
                if (File.Exists(file))
                {
                    var extension = Path.GetExtension(file);
                    var name = Path.GetFileNameWithoutExtension(file);
                    var dir = Directory.CreateDirectory(ERPDataController.AppStims);
                    var index = 1;
                    // Finds the next free suffix among files whose names start with the base name.
                    // For example, if "cat (2).png" exists, the text after the last '(' is "2)",
                    // which parses to 2, so index becomes 3 and the copy is named "cat (3).png".
                    // Bracket text that is not a number makes int.Parse throw.
                    foreach (var x in dir.GetFiles().Where(x => x.Name.StartsWith(name)))
                    {
                        var f = Path.GetFileNameWithoutExtension(x.Name).Split('(').Last();
                        if (f.Contains(")"))
                        {
                            int xindex = int.Parse(f.Remove(f.Length - 1, 1));
                            if (xindex >= index)
                                index = xindex + 1;
                        }
                    }
                    selectedFileName = name + " (" + index + ")" + extension;
                    file = Path.Combine(ERPDataController.AppStims, selectedFileName);
                }

                var source = new FileInfo(selectedFile);
                // With overwrite set to false, the copy throws if the target already exists.
                source.CopyTo(file, false);
                return file;
            }

            return selectedFile;
        }
    }
}
