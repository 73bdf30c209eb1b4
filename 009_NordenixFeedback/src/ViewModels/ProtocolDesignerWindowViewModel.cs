/*
 * Edits a neurofeedback protocol in a WPF window: a name, a description and an ordered list of
 * feedback packages. Loading goes through the protocol service into Name, Description and
 * FeedbackPackages, then records the file path, which also recomputes whether that path is one of
 * the ready protocol paths. Adding or editing a package opens a modal package window, and the list
 * changes only when that window is confirmed. Saving validates a protocol built from the current
 * fields, writes it through the service, marks it saved and offers to close. Closing needs the
 * window reference that the loaded command supplies.
 */
using Microsoft.Win32;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace Nordenix.Feedback.ViewModels;

public class ProtocolDesignerWindowViewModel : NordenixCommonDocumentComponent<NFViewManagerBase>
{
    #region Constructor

    /// <summary>
    /// Chains to the two-argument constructor first, so the commands and the package collection
    /// exist before _loadProtocol fills them. A null or empty path loads nothing. A failed load
    /// shows an error but still returns a usable, empty designer.
    /// </summary>
    public ProtocolDesignerWindowViewModel(
        IAppService appService,
        INFBProtocolService protocolLoader,
        string loadedProtocol)
        : this(appService, protocolLoader)
    {
        this._loadProtocol(loadedProtocol);
    }

    public ProtocolDesignerWindowViewModel(
        IAppService appService,
        INFBProtocolService nfbProtocolService)
    {
        this._appService = appService;
        this._nfbProtocolService = nfbProtocolService;
        this.AddFeedbackCommand = new DelegateCommand(this._addFeedbackCommandHandler);
        // Created once here and never replaced, because loading clears and refills this same
        // instance rather than assigning a new one.
        this.FeedbackPackages = new ObservableCollection<FeedbackPackage>();
        this.SaveAsCommand = new DelegateCommand(this._saveAsCommandhandler);
        this.SaveCommand = new DelegateCommand(this._saveCommandhandler);
        this.CloseCommand = new DelegateCommand(this._onCloseCommandHandler);
        this.OnLoadedCommandDef = new DelegateCommand<ProtocolDesignerWindow>(this._onLoadedCommandHandler);
        this.LoadProtocolCommand = new DelegateCommand(this._loadProtocolCommandHandler);
        this.EditFeedbackPackageCommand = new DelegateCommand<FeedbackPackage>(this._editFeedbackCommandHandler);
        this.RemoveFeedbackPackageCommand = new DelegateCommand<FeedbackPackage>(this._removeMeasure);

        this.Title = "Protocol Designer";
    }
    #endregion

    #region Commands
    public DelegateCommand AddFeedbackCommand { get; }
    public DelegateCommand CloseCommand { get; }
    public DelegateCommand<ProtocolDesignerWindow> OnLoadedCommandDef { get; }
    public DelegateCommand SaveAsCommand { get; }
    public DelegateCommand SaveCommand { get; }
    public DelegateCommand<FeedbackPackage> EditFeedbackPackageCommand { get; }
    public DelegateCommand<FeedbackPackage> RemoveFeedbackPackageCommand { get; }
    public DelegateCommand LoadProtocolCommand { get; }
    #endregion

    #region Member Variables

    private readonly IAppService _appService;
    private readonly INFBProtocolService _nfbProtocolService;
    private Window _currentWindow;

    public ObservableCollection<FeedbackPackage> FeedbackPackages { get; set; }

    private string _name;
    public string Name
    {
        get => this._name;

        set
        {
            this._name = value;
            // Any name change, including the one made while loading a file, marks the protocol
            // unsaved. A change to Description does not.
            this.IsSaved = false;
            this.RaisePropertyChanged(nameof(this.Name));
        }
    }

    private string _description;
    public string Description
    {
        get => this._description;

        set
        {
            this._description = value;
            this.RaisePropertyChanged(nameof(this.Description));
        }
    }

    private string _title;
    public string Title
    {
        get => this._title;

        set
        {
            this._title = value;
            this.RaisePropertyChanged(nameof(this.Title));
        }
    }

    private string _loadedProtocolFileName;
    public string LoadedProtocolFileName
    {
        get => this._loadedProtocolFileName;

        set
        {
            this._loadedProtocolFileName = value;
            this.RaisePropertyChanged(nameof(this.LoadedProtocolFileName));
            // IsProtocolLoaded has no backing field and is computed from this path, so its change
            // has to be raised here by hand.
            this.RaisePropertyChanged(nameof(this.IsProtocolLoaded));
            // IsPreconfiguredProtocolLoaded is a plain auto-property that raises nothing itself,
            // so it is stored and then raised explicitly.
            this.IsPreconfiguredProtocolLoaded = this._getIsPreconfiguredProtocolLoaded();
            this.RaisePropertyChanged(nameof(this.IsPreconfiguredProtocolLoaded));
        }
    }

    /// <summary>
    /// Uses an exact, case-sensitive string match against each ready path. A path that differs only
    /// in letter case or in relative form counts as not preconfigured.
    /// </summary>
    private Boolean _getIsPreconfiguredProtocolLoaded()
    {
        if (String.IsNullOrEmpty(this.LoadedProtocolFileName))
        {
            return false;
        }

        foreach (string path in FeedbackAppResourcesController.ReadyProtocolPaths)
        {
            if (this.LoadedProtocolFileName.Equals(path))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsPreconfiguredProtocolLoaded { get; set; }

    public Boolean IsProtocolLoaded
    {
        get => !String.IsNullOrEmpty(this._loadedProtocolFileName);
    }
    public Boolean IsSaved { get; set; }
    public String LastSavedProtocolFile { get; set; }
    public String LastProtocolFile { get; set; }

    #endregion

    #region Load Methods
    private void _loadProtocolCommandHandler()
    {
        OpenFileDialog dialog = new OpenFileDialog
        {
            Title = "Select a Protocol File",
            Filter = "Nordenix Protocol File Format (*.prt)|*.prt"
        };

        // ShowDialog returns a nullable bool, so both false and null are treated as a cancel.
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        NordenixLogHelper.AddUserAction("ProtocolDesigner LoadProtocol: " + dialog.FileName);

        this._loadProtocol(dialog.FileName);
    }

    private void _loadProtocol(string filePath)
    {
        if (String.IsNullOrEmpty(filePath))
        {
            return;
        }

        try
        {
            var result = this._nfbProtocolService.Load(filePath);

            if (result.IsSuccessful == false)
            {
                // Turns a failed result into an exception so the catch below reports it like any
                // other load error. A failure that carries no exception gets a generic message. No
                // field has been changed at this point.
                throw result.Exception ?? new Exception("Unknown error occurred during protocol loading.");
            }

            var protocol = result.Data;

            this.Name = protocol.Name;
            this.Description = protocol.Description;

            this.FeedbackPackages.Clear();
            foreach (var item in protocol.Feedbacks)
            {
                this.FeedbackPackages.Add(item);
            }

            // Set last, so the path is recorded only after the name, description and packages were
            // all taken from the file.
            this.LoadedProtocolFileName = filePath;
        }
        catch (Exception e)
        {
            // The error is shown and the previous path is kept.
            this.MessageBoxService
                .ShowError(
                e.Message,
                "Load Protocol Error");
        }
    }
    #endregion

    #region Callback Methods
    private void _onLoadedCommandHandler(ProtocolDesignerWindow window)
    {
        // Only the first window passed in is kept. Later loaded events do not replace it.
        if (this._currentWindow == null)
        {
            this._currentWindow = window;
        }
    }
    private void _onCloseCommandHandler()
    {
        this._closeWindow();
    }

    private void _closeWindow()
    {
        // Does nothing until the loaded command has supplied a window.
        this._currentWindow?.Close();
    }

    /// <summary>
    /// Returning false keeps the window open. The user is asked only when the protocol is unsaved
    /// and has at least one package, so an unsaved protocol with just a name closes without a
    /// prompt.
    /// </summary>
    public Boolean OnClosing()
    {
        if (this.IsSaved == false
            && this.FeedbackPackages.Any()
            && this.MessageBoxService.ShowYesNo(
                "You have an unsaved protocol. Are you sure you want to close?",
                Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Exclamation) == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.No)
        {
            return false;
        }

        // Prefers the path of the last successful save and falls back to the loaded path. The
        // result is null if neither is set.
        this.LastProtocolFile = this.LastSavedProtocolFile ?? this.LoadedProtocolFileName;

        return true;
    }
    #endregion

    #region Helper Methods
    private void _openFeedbackWindow()
    {
        this._openFeedbackWindow(null);
    }

    /// <summary>
    /// A null package means a new one is being created. Otherwise the given package is edited.
    /// </summary>
    private void _openFeedbackWindow(FeedbackPackage feedbackPackage)
    {
        var viewModel = new FeedbackPackageWindowViewModel(this._appService, feedbackPackage);
        var window = new FeedbackPackageWindow {DataContext = viewModel};

        window.ShowDialog();

        // Cancelling the modal window leaves both the list and IsSaved untouched.
        if (!viewModel.IsConfirmed)
        {
            return;
        }

        if (feedbackPackage == null)
        {
            this.FeedbackPackages.Add(viewModel.FeedbackPackage);
            this.IsSaved = false;

            return;
        }

        // Finds the edited item by equality. If it is no longer in the list, the edit is dropped.
        int index = this.FeedbackPackages.IndexOf(feedbackPackage);

        if (index < 0)
        {
            return;
        }

        // Replacing by index keeps the package at its position in the ordered list.
        this.FeedbackPackages[index] = viewModel.FeedbackPackage;
        this.IsSaved = false;
    }
    #endregion

    #region Measures

    private void _addFeedbackCommandHandler()
    {
        this._openFeedbackWindow();
    }

    private void _editFeedbackCommandHandler(FeedbackPackage feedbackPackage)
    {
        this._openFeedbackWindow(feedbackPackage);
    }

    private void _removeMeasure(FeedbackPackage feedbackPackage)
    {
        // Remove returns false when the package is absent, so IsSaved changes only when something
        // was actually removed.
        if (this.FeedbackPackages.Remove(feedbackPackage))
        {
            this.IsSaved = false;
        }
    }
    #endregion

    #region Save Methods
    private void _saveAsCommandhandler()
    {
        // Validation runs before any dialog opens, so an invalid protocol never reaches the file
        // picker.
        var resultValidateProtocol = this._validateProtocol();
        if (resultValidateProtocol.IsSuccessful == false)
        {
            this.MessageBoxService.ShowError(resultValidateProtocol.Information);
            return;
        }

        var dialog = new SaveFileDialog
        {
            Title = "Save Session As",
            DefaultExt = "prt",
            Filter = "Nordenix Protocol files (*.prt)|*.prt;",
            FileName = this.Name ?? string.Empty
        };

        // For a ready protocol, the dialog opens in the user's Documents folder instead of its
        // default location.
        if (this.IsPreconfiguredProtocolLoaded)
        {
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        // A false result is reported to the user as a cancelled save.
        if (!dialog.ShowDialog().Value)
        {
            this.MessageBoxService.ShowInformation("Saving Protocol is cancelled.");
            return;
        }

        this._saveProtocol(dialog.FileName);
    }

    private void _saveCommandhandler()
    {
        var resultValidateProtocol = this._validateProtocol();
        if (resultValidateProtocol.IsSuccessful == false)
        {
            this.MessageBoxService.ShowError(resultValidateProtocol.Information);
            return;
        }

        // With no file path yet, Save falls through to Save As, which runs validation a second
        // time.
        if (String.IsNullOrEmpty(this.LoadedProtocolFileName))
        {
            this._saveAsCommandhandler();
            return;
        }

        this._saveProtocol(this.LoadedProtocolFileName);
    }

    /// <summary>
    /// Builds a temporary protocol from the current fields only to call its Validate method. On
    /// failure, the Information text is what the user sees.
    /// </summary>
    private Zalbezo.Common.DataTypes.Results.Result _validateProtocol()
    {
        NFBProtocol protocol = new NFBProtocol();
        protocol.Name = this.Name;
        protocol.Description = this.Description;
        protocol.Feedbacks = this.FeedbackPackages.ToList();

        var result = protocol.Validate();

        return result;
    }

    private void _saveProtocol(string filePath)
    {
        NFBProtocol protocol = new NFBProtocol();
        protocol.Name = this.Name;
        protocol.Description = this.Description;
        // ToList copies the list, so the protocol handed to the service holds the packages as they
        // are at this moment.
        protocol.Feedbacks = this.FeedbackPackages.ToList();

        try
        {
            var result = this._nfbProtocolService.SaveFile(protocol, filePath);

            if (result.IsSuccessful == false)
            {
                throw result.Exception ?? new Exception("Unknown error occurred during protocol saving.");
            }

            // Runs only after a successful write. The path is stored both as the last saved file
            // and as the loaded file, so a later Save targets the same file. Storing it also
            // recomputes the preconfigured flag: a ready protocol saved under a new path in
            // Documents becomes false.
            this.IsSaved = true;
            this.LastSavedProtocolFile = filePath;
            this.LoadedProtocolFileName = filePath;

            if (this.MessageBoxService
                .ShowYesNo("The Protocol is successfully saved. Do you want to close Protocol Designer?",
                    "Save Protocol", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question) ==
                Zalbezo.Common.DataTypes.Enums.CustomDialogResults.No)
            {
                // Answering No keeps the designer open with the protocol marked saved.
                return;
            }

            this._closeWindow();
        }
        catch (Exception e)
        {
            // A save error leaves IsSaved and both paths unchanged.
            this.MessageBoxService
                .ShowError(
                e.Message,
                "Save Protocol Error");

        }
    }
    #endregion
}
