/*
 * Backs the suite options screen: most bindable properties read and write straight through the
 * injected settings service, and changes that other components must react to are published on the
 * event aggregator. Commands open file and folder pickers to move the database or backup folder,
 * restore a backup by copying it over the live database file, open the patient import window, and
 * clear temporary recordings or the Matlab runtime cache. Reset asks the service and the report
 * options to restore defaults, then raises change notifications so bindings reread the restored
 * values.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.WPF;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Options;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Suite.WPF.Models;
using Nordenix.Suite.WPF.Models.ViewManagers;
using Nordenix.Suite.WPF.ViewModels;
using Nordenix.Suite.WPF.Views.Workspaces;
using Zalbezo.Common.Matlab;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Zalbezo.CoreUtils.Matlab;
using Nordenix.Common.Scenarios.Controllers;
using SelbeLor.Controllers;

namespace Nordenix.Suite.WPF.ViewModels
{
  public class SuiteOptionsViewModel : NordenixDocumentComponent<NFViewManagerBase>
  {
    #region Properties

    private readonly ICommonSettingsService _settingService;
    private readonly IEventAggregator _eventAggregator;

    public DelegateCommand OnClosingCommand { get; }
    public DelegateCommand ResetCommand { get; }
    public DelegateCommand ScrollSpeedOptionChangedCommand { get; }
    public DelegateCommand DeleteTemporaryRecordingsCommand { get; }
    public DelegateCommand UseGenderAwareZScoresInfoCommand { get; }
    public DelegateCommand ChangeDatabaseCommand { get; }
    public DelegateCommand BrowseBackupFolderCommand { get; }
    public DelegateCommand LoadFromBackupCommand { get; }
    public DelegateCommand ImportPatientCommand { get; }
    public DelegateCommand DeleteCacheCommand { get; }

    public string TotalTempSize
    {
      get
      {
        // The three temporary sizes are summed and divided by 1024 * 1024 to report megabytes;
        // nothing is cached, so the value is recomputed on each read.
        return ((EEGAppResourcesController.TempTotalSize +
                ERPDataController.GetSizeOfAppSessions() +
                FeedbackDataController.GetTempSize()) / (1024 * 1024)).ToString() + " MB";
      }
    }

    #endregion Properties

    #region Constructors

    public SuiteOptionsViewModel(ICommonSettingsService settingsService, IEventAggregator eventAggregator)
    {
      _settingService = settingsService;
      _eventAggregator = eventAggregator;
      // Report options are created here and never replaced in this class, which is why reset can
      // call into them without a null check.
      ReportVM = new ReportOptionsViewModel();

      OnClosingCommand = new DelegateCommand(_onClosingCommandHandler);
      ResetCommand = new DelegateCommand(_resetCommandHandler);
      ScrollSpeedOptionChangedCommand = new DelegateCommand(_scrollSpeedOptionChanged);
      DeleteTemporaryRecordingsCommand = new DelegateCommand(_deleteTemporaryRecordings);
      UseGenderAwareZScoresInfoCommand = new DelegateCommand(_showUseGenderAwareZScoresInfo);
      ChangeDatabaseCommand = new DelegateCommand(_changeDatabaseHandler);
      BrowseBackupFolderCommand = new DelegateCommand(_browseBackupFolderHandler);
      LoadFromBackupCommand = new DelegateCommand(_loadFromBackupHandler);
      ImportPatientCommand = new DelegateCommand(_importPatientHandler);
      DeleteCacheCommand = new DelegateCommand(DeleteCache);
      // Evaluated once at construction; installing the runtime later is not picked up until the
      // view model is recreated.
      IsDeleteCacheEnabled = MatlabRuntimeDetector.Is2024AOr2026AInstalled;
      // List order defines the indexes used by ZScoreNormalRangeColorIndex, so reordering changes
      // which colour an index maps to.
      ZScoreNormalRangeColors =
      [
        new ColorSelectionModel("Green", "#FF008000"),
        new ColorSelectionModel("LightGreen", "#FF90EE90"),
        new ColorSelectionModel("GreenYellow", "#FFADFF2F"),
        new ColorSelectionModel("White", "#FFFFFFFF"),
        new ColorSelectionModel("Black", "#FF000000"),
      ];

      // Positions must match the integer values of EEGScrollType, because CurrentScrollSpeedOption
      // indexes this list by the cast enum; the texts must also match the literals compared in
      // that setter and in IsSetStepScrollSpeedSelected.
      ScrollSpeedOptions = ["One Page At a Time", "Set Step (second)"];
    }

    private void _onClosingCommandHandler()
    {
      ReportVM?.OnClosingCommandHandler();
    }

    private void _resetCommandHandler()
    {
      _settingService.ResetSuiteSettings();
      ReportVM.ResetReportSettings();
      // The service has already changed the stored values, so these notifications are what make
      // the bound controls show the defaults.
      _raisePropertyChanges();
    }

    #endregion Constructors

    #region Workspace Options

    public string CurrentDatabasePath
    {
      // Read-only here; it changes when WorkspacePath and DBFileName are set in the database
      // handler.
      get => _settingService.SQLLiteFilePath;
    }

    private void _changeDatabaseHandler()
    {
      var fileDialog = new OpenFileDialog
      {
        Title = "Select Database File",
        Filter = "SQLite Database File (*.db)|*.db"
      };

      if (fileDialog.ShowDialog() != true)
        return;

      // Only the folder is compared, case-insensitively: a file at C:\Data\p.db with the backup
      // folder set to c:\data is rejected.
      string selectedPath = Path.GetDirectoryName(fileDialog.FileName);
      if (string.Equals(selectedPath, _settingService.BackupFolderPath, StringComparison.OrdinalIgnoreCase))
      {
        MessageBox.Show("Database folder cannot be the same as the backup folder.");
        return;
      }

      // The folder and the file name are stored separately, then the path is refreshed and
      // ChangedWorkspace is published so patient components can react to the new database.
      _settingService.WorkspacePath = selectedPath;
      string newDatabaseFileName = Path.GetFileName(fileDialog.FileName);
      _settingService.DBFileName = newDatabaseFileName;
      RaisePropertyChanged(nameof(CurrentDatabasePath));
      _eventAggregator.GetEvent<PatientInterComponentEvent>().Publish(new PatientInterComponentEventArgs
      {
        EventType = PatientInterComponentEventType.ChangedWorkspace
      });
    }
    #endregion Workspace Options

    #region Backup Options

    public bool BackupEnabled
    {
      get => _settingService.BackupEnabled;
      set
      {
        _settingService.BackupEnabled = value;
        RaisePropertyChanged(nameof(BackupEnabled));
      }
    }

    public string BackupFolderPath
    {
      get => _settingService.BackupFolderPath;
    }

    private void _browseBackupFolderHandler()
    {
      var folderBrowser = new CommonOpenFileDialog
      {
        Title = "Select Backup Folder",
        IsFolderPicker = true,
        InitialDirectory = _settingService.BackupFolderPath
      };

      if (folderBrowser.ShowDialog() != CommonFileDialogResult.Ok)
        return;

      // Mirrors the check in the database handler: the chosen folder is compared with
      // WorkspacePath ignoring case.
      if (string.Equals(folderBrowser.FileName, _settingService.WorkspacePath, StringComparison.OrdinalIgnoreCase))
      {
        MessageBox.Show("Backup folder cannot be the same as the database folder.");
        return;
      }

      _settingService.BackupFolderPath = folderBrowser.FileName;
      RaisePropertyChanged(nameof(BackupFolderPath));
    }

    private void _loadFromBackupHandler()
    {
      var fileDialog = new OpenFileDialog
      {
        Title = "Select Backup File to Restore",
        Filter = "Database Backup (*.db)|*.db",
        InitialDirectory = _settingService.BackupFolderPath
      };

      if (fileDialog.ShowDialog() != true)
        return;

      // Any answer other than Yes cancels the restore.
      if (MessageBoxService.ShowYesNo(
            "This will replace your current patient database with the selected backup. " +
            "The application will need to restart.\n\nAre you sure?",
            "Restore Database", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question) != Zalbezo.Common.DataTypes.Enums.CustomDialogResults.Yes)
        return;

      try
      {
        // The overwrite flag lets the copy replace the existing database file; any exception from
        // the copy is shown as an error instead of propagating.
        System.IO.File.Copy(fileDialog.FileName, _settingService.SQLLiteFilePath, true);
        MessageBoxService.ShowInformation("Database restored successfully. Please restart the application for changes to take effect.", "Restore Complete");
      }
      catch (Exception ex)
      {
        MessageBoxService.ShowError("Failed to restore database: " + ex.Message, "Restore Error");
      }
    }

    private void _importPatientHandler()
    {
      var importPatientView = new ImportPatient
      {
        DataContext = new Nordenix.Suite.WPF.ViewModels.Workspaces.ImportPatientViewModel()
      };

      // The import view gets its own view model instance, and ShowDialog blocks until this window
      // closes.
      var window = new System.Windows.Window
      {
        Title  = "Import Patient",
        Width  = 900,
        Height = 600,
        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
        Content = importPatientView
      };
      App.BindPopupToMainWindow(window);
      window.ShowDialog();
    }

    #endregion Backup Options

    /// <summary>
    /// Raises notifications for the suite settings the reset can change; properties not listed here
    /// are not refreshed by a reset.
    /// </summary>
    private void _raisePropertyChanges()
    {
      RaisePropertyChanged(nameof(DoNotShowSplashScreen));
      RaisePropertyChanged(nameof(BackupEnabled));
      RaisePropertyChanged(nameof(BackupFolderPath));
      RaisePropertyChanged(nameof(EEGStartupScreenLength));
      RaisePropertyChanged(nameof(EEGDivision));
      RaisePropertyChanged(nameof(ScrollSpeedLength));
      RaisePropertyChanged(nameof(EEGTraceThickness));
      RaisePropertyChanged(nameof(CurrentScrollSpeedOption));
      RaisePropertyChanged(nameof(HRChannelScale));
      RaisePropertyChanged(nameof(HRBChannelScale));
    }

    public ReportOptionsViewModel ReportVM { get; set; }

    public bool DoNotShowSplashScreen
    {
      get => _settingService.DoNotShowSplashScreen;
      // This setter raises no change notification; the value is still written to the service.
      set => _settingService.DoNotShowSplashScreen = value;
    }

    public double EEGDivision
    {
      get => _settingService.EEGDivision;
      set => _settingService.EEGDivision = value;
    }

    public double MinEEGStartupScreenLength
    {
      get => _settingService.MinEEGStartupScreenLength;
    }

    public double MaxEEGStartupScreenLength
    {
      get => _settingService.MaxEEGStartupScreenLength;
    }

    public double EEGStartupScreenLength
    {
      get => _settingService.EEGStartupScreenLength;
      set => _settingService.EEGStartupScreenLength = value;
    }

    public double EEGTraceThickness
    {
      get => _settingService.EEGTraceThickness;
      set
      {
        _settingService.EEGTraceThickness = value;
        // Publishing UpdateEEGChannelOptions lets other components apply the new thickness.
        PrismHelper.PublishCommonInterComponentEvent(_eventAggregator, CommonInterComponentEventType.UpdateEEGChannelOptions);
      }
    }

    public List<string> ScrollSpeedOptions { get; set; }

    public string CurrentScrollSpeedOption
    {
      // The stored scroll type is cast to int and used as a list position.
      get => ScrollSpeedOptions[(int)_settingService.EEGPlotScrollTypeOptions.ScrollType];
      set
      {
        // A new options object is built that keeps the current step length; any text other than
        // exactly "One Page At a Time" maps to SetStep.
        _settingService.EEGPlotScrollTypeOptions = new EEGScrollTypeOptions
        {
          ScrollType = value.Equals("One Page At a Time") ? EEGScrollType.OnePageAtATime : EEGScrollType.SetStep,
          StepLength = _settingService.EEGPlotScrollTypeOptions.StepLength
        };
        _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
        {
          EventType = CommonInterComponentEventType.UpdateEEGPlotScrollOptions
        });
      }
    }

    /// <summary>
    /// Computed from the current option text; its change notification comes from the scroll-speed
    /// command, not from this property.
    /// </summary>
    public bool IsSetStepScrollSpeedSelected => CurrentScrollSpeedOption == "Set Step (second)";

    public int ScrollSpeedLength
    {
      get => _settingService.EEGPlotScrollTypeOptions.StepLength;
      set
      {
        // Keeps the current scroll type and replaces only the step length; like the scroll-type
        // setter, it publishes UpdateEEGPlotScrollOptions.
        _settingService.EEGPlotScrollTypeOptions = new EEGScrollTypeOptions
        {
          ScrollType = _settingService.EEGPlotScrollTypeOptions.ScrollType,
          StepLength = value
        };
        _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
        {
          EventType = CommonInterComponentEventType.UpdateEEGPlotScrollOptions
        });
      }
    }

    public double HRChannelScale
    {
      get => _settingService.HRChannelScale;
      set => _settingService.HRChannelScale = value;
    }

    public double HRBChannelScale
    {
      get => _settingService.HRBChannelScale;
      set => _settingService.HRBChannelScale = value;
    }

    /// <summary>
    /// Fixed bounds for the range control, not read from settings.
    /// </summary>
    public double ZScoreRangeMin => 1;
    public double ZScoreRangeMax => 6;

    public double ZScoreRange
    {
      get => _settingService.ZScoreRange;
      set
      {
        // Keeps the normal range below the full range: with a normal range of 3, setting the range
        // to 2.5 stores range 2.5 and normal range 2.0 together.
        if (value <= ZScoreNormalRange)
        {
          _settingService.SetZScoreRanges(value, value - 0.5);
        }
        else
        {
          _settingService.ZScoreRange = value;
        }

        RaisePropertyChanged(nameof(ZScoreRange));
        // The maximum is derived from ZScoreRange, so it must be re-announced with it.
        RaisePropertyChanged(nameof(ZScoreNormalRangeMax));
        RaisePropertyChanged(nameof(ZScoreNormalRange));
      }
    }

    public double ZScoreNormalRangeMin => 0.5;
    /// <summary>
    /// For example, a range of 4 gives a maximum normal range of 3.5.
    /// </summary>
    public double ZScoreNormalRangeMax => ZScoreRange - 0.5;

    public double ZScoreNormalRange
    {
      get => _settingService.ZScoreNormalRange;
      set
      {
        // No clamping here; staying within 0.5 and ZScoreNormalRangeMax depends on the bound
        // control.
        _settingService.ZScoreNormalRange = value;
        RaisePropertyChanged(nameof(ZScoreNormalRange));
      }
    }

    public ObservableCollection<ColorSelectionModel> ZScoreNormalRangeColors { get; }

    public int ZScoreNormalRangeColorIndex
    {
      get
      {
        // Hex codes are matched ignoring case; when the stored colour matches no entry,
        // FirstOrDefault yields null and IndexOf returns -1.
        ColorSelectionModel color = ZScoreNormalRangeColors.FirstOrDefault(c => c.HexCode.ToLower().Equals(_settingService.ZScoreNormalRangeColor.ToLower()));
        return ZScoreNormalRangeColors.IndexOf(color);
      }
      set
      {
        // Value must be from 0 to Count - 1, since it indexes the collection directly.
        ColorSelectionModel color = ZScoreNormalRangeColors[value];
        _settingService.ZScoreNormalRangeColor = color.HexCode;
        RaisePropertyChanged(nameof(ZScoreNormalRangeColorIndex));
      }
    }

    /// <summary>
    /// A null tooltip when the feature is enabled means no tooltip is shown; the :d format prints
    /// the cut-off as a short date.
    /// </summary>
    public string UseGenderAwareZScoresTooltip =>
      !IsUseGenderAwareZScoresEnabled
        ? $"Gender-aware Z-scores are available for licenses expiring after " +
          $"{CutOffDateHelper.GenderAwareZScoresCutOffDate:d}."
        : null;

    /// <summary>
    /// Rechecked on every read.
    /// </summary>
    public bool IsUseGenderAwareZScoresEnabled => CutOffDateHelper.CheckGenderAwareZScoresCutOffDate();

    public bool UseGenderAwareZScores
    {
      get => _settingService.UseGenderAwareZScores;
      set
      {
        _settingService.UseGenderAwareZScores = value;
        RaisePropertyChanged(nameof(UseGenderAwareZScores));
      }
    }

    private void _showUseGenderAwareZScoresInfo()
    {
      // Opens the local Z-score help file at the gender-aware section anchor.
      Zalbezo.CoreUtils.Helpers.HtmlHelper.OpenHtmlSection(
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEEGHelpFiles", "ZScores.html"),
        "#gender-aware-z-scores");
    }

    public bool IsDeleteCacheEnabled { get; set; }

    public string DeleteCacheToolTip
    {
      get
      {
        if (!IsDeleteCacheEnabled)
        {
          return "This button is disabled because MatlabCompiler is not Installed";
        }

        return "Delete Matlab Cache";
      }
    }

    private void DeleteCache()
    {
      // The result reports whether every cache folder for the current user was deleted, and the
      // message shown follows it.
      if (MatlabHelper.TryDeleteMCRCacheRoot(Environment.UserName))
        MessageBoxService.ShowInformation("Matlab Runtime Cache deleted");
      else
        MessageBoxService.ShowError("At least one of the cache folders could not be deleted.");
    }

    private void _deleteTemporaryRecordings()
    {
      // When the common folder is missing, the command returns without asking or reporting
      // anything.
      if (!Directory.Exists(CommonAppResourcesController.CommonFolder))
        return;

      // Only an explicit No cancels, unlike the restore prompt, where anything but Yes cancels.
      if (MessageBoxService.ShowYesNo("This will delete NF-EEG, NF-ERP, NF-Neurofeedback temporary files. Are you sure?",
        "Are you sure?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question) == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.No)
        return;

      try
      {
        // The three stores are cleared in order; an exception in one skips the remaining ones and
        // the success message.
        EEGDataController.ClearTemp();
        ERPDataController.EmptyCache();
        FeedbackDataController.ClearTemp();
        MessageBoxService.ShowInformation("Temporary Files deleted.", "Clear Temp");
      }
      catch (Exception ex)
      {
        MessageBoxService.ShowError("Deleting Temporary Files failed: " + ex.Message, "Failed.");
      }

      // Raised after success or failure, so the shown size reflects whatever was actually deleted.
      RaisePropertyChanged(nameof(TotalTempSize));
    }

    private void _scrollSpeedOptionChanged()
    {
      // Bound to the scroll-option selection so controls tied to the Set Step state re-evaluate
      // after the option changes.
      RaisePropertyChanged(nameof(IsSetStepScrollSpeedSelected));
    }
  }
}
