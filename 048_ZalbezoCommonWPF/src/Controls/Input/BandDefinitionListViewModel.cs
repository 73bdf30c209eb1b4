/*
 * Holds the band definitions that the list control edits, together with the commands behind its
 * add, delete, open, save, save-as and reset actions. Open and save read and write the whole Bands
 * collection as XML through XmlSerializer. The path of the last opened or saved file is kept so
 * that a plain save can reuse it. Add, delete and open report changes through BandsChanged, a
 * rejected addition raises ErrorOnBandAddition, and reset only raises ResetRequested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Microsoft.Win32;
using Zalbezo.Common.ViewModels.Base;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.WPF.Services;

namespace Zalbezo.Common.WPF.Controls.Input
{
    public class BandDefinitionListViewModel : BaseViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private string _filePath = null;

        /// <summary>
        /// The list is copied into a new ObservableCollection, so adding or removing items in the
        /// caller's list later does not affect Bands.
        /// </summary>
        public BandDefinitionListViewModel(List<BandDefinition> bands)
        {
            Bands = new ObservableCollection<BandDefinition>(bands);

            _messageBoxService = new WPFMessageBoxService();

            AddBandDefinitionCommand = new RelayCommand(ExecuteAddBandDefinitionCommand);
            DeleteBandDefinitionCommand = new RelayCommand<object>(ExecuteDeleteBandDefinitionCommand);
            OpenBandDefinitionsCommand = new RelayCommand(ExecuteOpenBandDefinitionsCommand);
            SaveBandDefinitionsCommand = new RelayCommand(ExecuteSaveBandDefinitionsCommand);
            SaveAsBandDefinitionsCommand = new RelayCommand(ExecuteSaveAsBandDefinitionsCommand);
            ResetBandDefinitionsCommand = new RelayCommand(ExecuteResetBandDefinitionsCommand);
        }

        #region ICommands

        public ICommand AddBandDefinitionCommand { get; }

        private void ExecuteAddBandDefinitionCommand()
        {
            var newBand = new BandDefinition()
            {
                Label = AddedLabel,
                FMinHz = AddedFMinHz,
                FMaxHz = AddedFMaxHz
            };

            // Only Label is compared, using case-sensitive string equality, so "Alpha" and "alpha"
            // can both exist; when a match is found, the error event is raised and Bands stays
            // unchanged.
            if (Bands.Any(item => item.Label == newBand.Label))
            {
                ErrorOnBandAddition?.Invoke(this,
                    new MessageEventArgs("Band definition with same Label already exists!"));
                return;
            }

            Bands.Add(newBand);
            BandsChanged?.Invoke(this, new EventArgs());
        }

        public ICommand DeleteBandDefinitionCommand { get; }

        private void ExecuteDeleteBandDefinitionCommand(object obj)
        {
            var toBeRemoved = obj as BandDefinition;
            Bands.Remove(toBeRemoved);
            BandsChanged?.Invoke(this, new EventArgs());
        }

        public ICommand OpenBandDefinitionsCommand { get; }

        private void ExecuteOpenBandDefinitionsCommand()
        {
            var fileDialog = new OpenFileDialog
            {
                Title = "Open Existing Band Definitions",
                DefaultExt = "xml",
                Filter = "EEGWorks files (*.xml)|*.xml"
            };

            if (fileDialog.ShowDialog() == true)
            {
                var x = new XmlSerializer(typeof(ObservableCollection<BandDefinition>));
                using (var fileRead = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read))
                {
                    // Assigns a new collection instead of filling the old one, so bindings update
                    // through the Bands property change; if Deserialize throws, the lines after it
                    // do not run and _filePath is not set.
                    Bands = (ObservableCollection<BandDefinition>)x.Deserialize(fileRead);
                    BandsChanged?.Invoke(this, new EventArgs());
                    _filePath = fileDialog.FileName;
                    _messageBoxService.ShowInformation($"Finished opening file: {_filePath}");
                }
            }
        }

        public ICommand SaveBandDefinitionsCommand { get; }

        private void ExecuteSaveBandDefinitionsCommand()
        {
            // If no path has been remembered yet, because nothing has been opened or saved, the
            // save falls through to the save-as dialog.
            if (string.IsNullOrEmpty(_filePath))
            {
                ExecuteSaveAsBandDefinitionsCommand();
                return;
            }

            Save(_filePath);
        }

        public ICommand SaveAsBandDefinitionsCommand { get; }

        private void ExecuteSaveAsBandDefinitionsCommand()
        {
            var fileDialog = new SaveFileDialog
            {
                Title = "Save Band Definitions As",
                DefaultExt = "xml",
                Filter = "EEGWorks files (*.xml)|*.xml",
                FileName = "band_definitions"
            };

            if (fileDialog.ShowDialog() == true)
            {
                Save(fileDialog.FileName);
                // Setting the path after Save means a later plain save writes to this same file
                // without asking.
                _filePath = fileDialog.FileName;
                return;
            }
            _messageBoxService.ShowInformation($"Saving band definitions is cancelled.");
        }

        public ICommand ResetBandDefinitionsCommand { get; }

        /// <summary>
        /// Only raises ResetRequested and leaves Bands unchanged, so any restoring of the list must
        /// be done by a subscriber.
        /// </summary>
        private void ExecuteResetBandDefinitionsCommand() => ResetRequested?.Invoke(this, new EventArgs());


        #endregion
        #region Events

        public event EventHandler BandsChanged;

        public event EventHandler<MessageEventArgs> ErrorOnBandAddition;

        public event EventHandler ResetRequested;

        #endregion
        #region Methods

        private void Save(string filePath)
 {
				     var x = new XmlSerializer(typeof(ObservableCollection<BandDefinition>));
            // File.Create truncates an existing file, so the file ends up holding only the current
            // Bands.
            var fileWrite = File.Create(filePath);
            x.Serialize(fileWrite, Bands);
            fileWrite.Close();

            // Shows only the file name, e.g. band_definitions for a path ending in
            // band_definitions.xml.
            _messageBoxService.ShowInformation($"Finished saving file: {Path.GetFileNameWithoutExtension(filePath)}");
 }

        /// <summary>
        /// Replaces the collection without raising BandsChanged and without clearing _filePath, so
        /// a following plain save still writes to the last file.
        /// </summary>
        public void SetBandDefinitions(List<BandDefinition> bands)
        {
            Bands = new ObservableCollection<BandDefinition>(bands);
        }

        #endregion

        #region Properties

        private double _addedFMaxHz;

        public double AddedFMaxHz
        {
            get => _addedFMaxHz;
            set
            {
                if (_addedFMaxHz == value)
                    return;
                _addedFMaxHz = value;
                OnPropertyChanged();
            }
        }

        private double _addedFMinHz;

        public double AddedFMinHz
        {
            get => _addedFMinHz;
            set
            {
                if (_addedFMinHz == value)
                    return;
                _addedFMinHz = value;
                OnPropertyChanged();
            }
        }

        private string _addedLabel;

        public string AddedLabel
        {
            get => _addedLabel;
            set
            {
                if (string.Equals(_addedLabel, value, StringComparison.Ordinal))
                    return;
                _addedLabel = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<BandDefinition> _bands;

        public ObservableCollection<BandDefinition> Bands
        {
            get => _bands;
            set
            {
                // Uses reference equality, so assigning the same collection instance raises no
                // change notification.
                if (Equals(_bands, value))
                    return;
                _bands = value;
                OnPropertyChanged();
            }
        }

        #endregion


    }
}
