/*
 * Backs a message box dialog: text, caption, icon, which buttons appear, their labels and colors,
 * an optional checkbox and hyperlink, and the answer chosen. Every overload funnels into the full
 * constructor, which runs InitializeDefaults first and then assigns the arguments. The button
 * visibility flags and the icon path are computed from Button and Icon, whose setters also raise
 * PropertyChanged for those derived names. Pressing OK, Yes, No or Cancel marks the dialog
 * closable, records the matching Result and calls CloseAction, which the code showing the dialog
 * has to supply.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.ViewModels.Controls.Popups;

public class PopupMessageBoxViewModel : BaseViewModel
    {
        #region Constructor

        /// <summary>
        /// The defaults give a 525 by 275 dialog with the checkbox hidden and no hyperlink.
        /// InitializeDefaults runs before the assignments, so the commands, labels and button
        /// colors exist before any argument is applied.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result = CustomDialogResults.None, bool showAgainVisibility = false,
            string checkBoxText = "", string hyperlinkText = "", string hyperlinkUri = "", double width = 525, double height = 275)
        {
            // Set default values
            InitializeDefaults();

            // Declare properties
            Message = message;
            Caption = caption;
            // Setting Button also raises notifications for YesNoVisibility, OkVisibility and
            // CancelVisibility, and setting Icon does the same for IconSource.
            Button = button;
            Icon = icon;
            // Result starts at the caller's value, None by default, and only a button command
            // changes it afterwards.
            Result = result;
            Height = height;
            Width = width;
            ShowAgainVisibility = showAgainVisibility;
            // Null, empty or whitespace-only text, such as "  ", falls back to the built-in
            // checkbox label.
            CheckBoxText = string.IsNullOrWhiteSpace(checkBoxText) ? "Do not show me again!" : checkBoxText;
            // Both hyperlink text and URI must be non-blank for IsHyperlinkVisible to be true.
            // Passing only one of them leaves the link hidden.
            HyperlinkText = hyperlinkText;
            HyperlinkUri = hyperlinkUri;
        }

        /// <summary>
        /// The shortest overload: no checkbox, no hyperlink and the default 525 by 275 size.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result)
            : this(message, caption, button, icon, result, false, string.Empty, string.Empty, string.Empty, 525, 275)
        {
        }

        /// <summary>
        /// Same as the shortest overload, but with a size chosen by the caller.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result, double width, double height)
            : this(message, caption, button, icon, result, false, string.Empty, string.Empty, string.Empty, width,
                height)
        {
        }

        /// <summary>
        /// Shows or hides the checkbox with the given text at the default size. Blank text still
        /// gets the built-in label.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result, bool showAgainVisibility, string checkBoxText)
            : this(message, caption, button, icon, result, showAgainVisibility, checkBoxText, string.Empty,
                string.Empty, 525, 275)
        {
        }

        /// <summary>
        /// The caller chooses checkbox visibility and size. The checkbox text is passed empty, so
        /// it takes the built-in label.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result, bool showAgainVisibility, double width, double height)
            : this(message, caption, button, icon, result, showAgainVisibility, string.Empty, string.Empty,
                string.Empty, width, height)
        {
        }

        /// <summary>
        /// Adds a hyperlink under the message at the default size, with the checkbox hidden.
        /// </summary>
        public PopupMessageBoxViewModel(string message, string caption, CustomDialogButtons button,
            CustomDialogIcons icon, CustomDialogResults result, string hyperlinkText, string hyperlinkUri)
            : this(message, caption, button, icon, result, false, string.Empty, hyperlinkText, hyperlinkUri, 525, 275)
        {
        }

        /// <summary>
        /// Called only from the full constructor, before any argument is applied. It sets the four
        /// button labels, binds each command to its private handler and sets the initial closing
        /// state.
        /// </summary>
        private void InitializeDefaults()
        {
            OkLabel = "Ok";
            YesLabel = "Yes";
            NoLabel = "No";
            CancelLabel = "Cancel";

            // These commands use the parameterless RelayCommand form, so any command parameter
            // sent from a binding is ignored.
            OkCommand = new RelayCommand(_executeOkCommand);
            YesCommand = new RelayCommand(_executeYesCommand);
            NoCommand = new RelayCommand(_executeNoCommand);
            CancelCommand = new RelayCommand(_executeCancelCommand);
            // HyperlinkClickCommand is created even when no link is given, and its handler returns
            // early for a blank URI.
            HyperlinkClickCommand = new RelayCommand(_executeOpenHyperlink);
            // sets default to lightgray for all buttons.
            OkButtonBackground = System.Drawing.Color.LightGray;
            CancelButtonBackground = System.Drawing.Color.LightGray;
            YesButtonBackground = System.Drawing.Color.LightGray;
            NoButtonBackground = System.Drawing.Color.LightGray;
            // The backing field already starts false, so this setter returns early and raises no
            // notification.
            CanClose = false;
        }

        #endregion

        #region Properties

        #region Default Button Labels

        /// <summary>
        /// Default Ok Button Label.
        /// </summary>
        public string OkLabel
        {
            get => _okLabel;
            set
            {
                // Label comparisons are ordinal. Changing only the letter case, for example "Ok"
                // to "OK", still counts as a change and raises PropertyChanged.
                if (string.Equals(_okLabel, value, StringComparison.Ordinal))
                    return;
                _okLabel = value;
                OnPropertyChanged(nameof(OkLabel));
            }
        }

        /// <summary>
        /// Default Yes Button Label.
        /// </summary>
        public string YesLabel
        {
            get => _yesLabel;
            set
            {
                if (string.Equals(_yesLabel, value, StringComparison.Ordinal))
                    return;
                _yesLabel = value;
                OnPropertyChanged(nameof(YesLabel));
            }
        }

        /// <summary>
        /// Default No Button Label.
        /// </summary>
        public string NoLabel
        {
            get => _noLabel;
            set
            {
                if (string.Equals(_noLabel, value, StringComparison.Ordinal))
                    return;
                _noLabel = value;
                OnPropertyChanged(nameof(NoLabel));
            }
        }

        /// <summary>
        /// Default Cancel Button Text/Label.
        /// </summary>
        public string CancelLabel
        {
            get => _cancelLabel;
            set
            {
                if (string.Equals(_cancelLabel, value, StringComparison.Ordinal))
                    return;
                _cancelLabel = value;
                OnPropertyChanged(nameof(CancelLabel));
            }
        }
        
        /// <summary>
        /// Checkbox text.
        /// </summary>
        public string CheckBoxText
        {
            get => _checkBoxText;
            set
            {
                if (string.Equals(_checkBoxText, value, StringComparison.Ordinal))
                    return;
                _checkBoxText = value;
                OnPropertyChanged(nameof(CheckBoxText));
            }
        }

        /// <summary>
        /// Hyperlink text.
        /// </summary>
        public string HyperlinkText
        {
            get => _hyperlinkText;
            set
            {
                if (string.Equals(_hyperlinkText, value, StringComparison.Ordinal))
                    return;
                _hyperlinkText = value;
                // IsHyperlinkVisible is computed from this text, so its notification is raised
                // here as well so that bindings evaluate it again.
                OnPropertyChanged(nameof(IsHyperlinkVisible));
                OnPropertyChanged(nameof(HyperlinkText));
            }
        }

        /// <summary>
        /// Hyperlink URI.
        /// </summary>
        public string HyperlinkUri
        {
            get => _hyperlinkUri;
            set
            {
                if (string.Equals(_hyperlinkUri, value, StringComparison.Ordinal))
                    return;
                _hyperlinkUri = value;
                // Same reason as for HyperlinkText: the link's visibility also depends on the URI.
                OnPropertyChanged(nameof(IsHyperlinkVisible));
                OnPropertyChanged(nameof(HyperlinkUri));
            }
        }

        #region Button Background Color Properties

        /// <summary>
        /// OK Button Background Color for easy identification.
        /// </summary>
        public System.Drawing.Color OkButtonBackground
        {
            get => _okButtonBackground;
            set
            {
                if (_okButtonBackground == value)
                    return;
                _okButtonBackground = value;
                OnPropertyChanged(nameof(OkButtonBackground));
            }
        }

        /// <summary>
        /// Cancel Button Background Color for easy identification.
        /// </summary>
        public System.Drawing.Color CancelButtonBackground
        {
            get => _cancelButtonBackground;
            set
            {
                if (_cancelButtonBackground == value)
                    return;
                _cancelButtonBackground = value;
                OnPropertyChanged(nameof(CancelButtonBackground));
            }
        }

        /// <summary>
        /// Yes Button Background Color for easy identification
        /// </summary>
        public System.Drawing.Color YesButtonBackground
        {
            get => _yesButtonBackground;
            set
            {
                if (_yesButtonBackground == value)
                    return;
                _yesButtonBackground = value;
                OnPropertyChanged(nameof(YesButtonBackground));
            }
        }
        /// <summary>
        /// No Button Background Color for easy identification
        /// </summary>
        public System.Drawing.Color NoButtonBackground
        {
            get => _noButtonBackground;
            set
            {
                if (_noButtonBackground == value)
                    return;
                _noButtonBackground = value;
                OnPropertyChanged(nameof(NoButtonBackground));
            }
        }

        #endregion

        /// <summary>
        /// Shows a hyperlink under the Message. Returns <c>True</c> when the hyperlink text and URI have been provided.
        /// </summary>
        public bool IsHyperlinkVisible => !string.IsNullOrWhiteSpace(HyperlinkText) && !string.IsNullOrWhiteSpace(HyperlinkUri);

        /// <summary>
        /// Each of the four button handlers calls this action without a null check. It must
        /// therefore be assigned before the user can press OK, Yes, No or Cancel.
        /// </summary>
        public Action CloseAction
        {
            get => closeAction;
            set
            {
                if (object.Equals(closeAction, value))
                    return;
                closeAction = value;
                OnPropertyChanged(nameof(CloseAction));
            }
        }

        #region Command Properties

        /// <summary>
        /// The command setters are private, and each command is assigned once, in
        /// InitializeDefaults.
        /// </summary>
        public RelayCommand OkCommand
        {
            get => okCommand;
            private set
            {
                if (object.Equals(okCommand, value))
                    return;
                okCommand = value;
                OnPropertyChanged(nameof(OkCommand));
            }
        }

        public RelayCommand YesCommand
        {
            get => yesCommand;
            private set
            {
                if (object.Equals(yesCommand, value))
                    return;
                yesCommand = value;
                OnPropertyChanged(nameof(YesCommand));
            }
        }

        public RelayCommand NoCommand
        {
            get => noCommand;
            private set
            {
                if (object.Equals(noCommand, value))
                    return;
                noCommand = value;
                OnPropertyChanged(nameof(NoCommand));
            }
        }

        public RelayCommand CancelCommand
        {
            get => cancelCommand;
            private set
            {
                if (object.Equals(cancelCommand, value))
                    return;
                cancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }

        public RelayCommand HyperlinkClickCommand
        {
            get => hyperlinkClickCommand;
            private set
            {
                if (object.Equals(hyperlinkClickCommand, value))
                    return;
                hyperlinkClickCommand = value;
                OnPropertyChanged(nameof(HyperlinkClickCommand));
            }
        }

        #endregion

        /// <summary>
        /// Set to <c>True</c> once a button has been pressed and <see cref="Result"/> holds the chosen answer.
        /// </summary>
        public bool CanClose
        {
            // Because the setter is private, the four button handlers are the only code that sets
            // it to true.
            get => _canClose;
            private set
            {
                if (_canClose == value)
                    return;
                _canClose = value;
                OnPropertyChanged(nameof(CanClose));
            }
        }
        #endregion

    /// <summary>
    /// Message and Caption use ordinal comparison, so only a real text change raises
    /// PropertyChanged.
    /// </summary>
    public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string Caption
        {
            get => caption;
            set
            {
                if (string.Equals(caption, value, StringComparison.Ordinal))
                    return;
                caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Height and Width get their defaults of 275 and 525 from the constructor parameters, and
        /// they are compared by exact double equality.
        /// </summary>
        public double Height
        {
            get => height;
            set
            {
                if (height == value)
                    return;
                height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        public double Width
        {
            get => width;
            set
            {
                if (width == value)
                    return;
                width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        public CustomDialogIcons Icon
        {
            get => icon;
            set
            {
                if (icon == value)
                    return;
                icon = value;
                // IconSource is derived from Icon, so its notification is raised along with the
                // one for Icon.
                OnPropertyChanged(nameof(IconSource));
                OnPropertyChanged(nameof(Icon));
            }
        }

        public CustomDialogButtons Button
        {
            get => button;
            set
            {
                if (button == value)
                    return;
                button = value;
                // The three visibility flags are computed from Button, so each of them is
                // announced before Button itself.
                OnPropertyChanged(nameof(YesNoVisibility));
                OnPropertyChanged(nameof(OkVisibility));
                OnPropertyChanged(nameof(CancelVisibility));
                OnPropertyChanged(nameof(Button));
            }
        }

        /// <summary>
        /// The button handlers set Result after CanClose is already true, so anything reacting to a
        /// Result change sees a dialog that can close.
        /// </summary>
        public CustomDialogResults Result
        {
            get => result;
            set
            {
                if (result == value)
                    return;
                result = value;
                OnPropertyChanged(nameof(Result));
            }
        }

        /// <summary>
        /// Backed by doNotShowMessageAgain and starts false.
        /// </summary>
        public bool DoNotShowMessageAgain
        {
            get => doNotShowMessageAgain;
            set
            {
                if (doNotShowMessageAgain == value)
                    return;
                doNotShowMessageAgain = value;
                OnPropertyChanged(nameof(DoNotShowMessageAgain));
            }
        }

        /// <summary>
        /// Maps Icon to a PNG under AppData/Icons. Path.GetFullPath makes it absolute against the
        /// process's current working directory, so with a working directory of C:\App, Question
        /// gives C:\App\AppData\Icons\Question.png. Warning maps to Warn.png, and any value not
        /// listed falls back to Information.png.
        /// </summary>
        public string IconSource
        {
            get
            {
                return Icon switch
                {
                    CustomDialogIcons.Exclamation => Path.GetFullPath("AppData/Icons/Exclamation.png"),
                    CustomDialogIcons.Information => Path.GetFullPath("AppData/Icons/Information.png"),
                    CustomDialogIcons.Question => Path.GetFullPath("AppData/Icons/Question.png"),
                    CustomDialogIcons.Stop => Path.GetFullPath("AppData/Icons/Stop.png"),
                    CustomDialogIcons.Warning => Path.GetFullPath("AppData/Icons/Warn.png"),
                    _ => Path.GetFullPath("AppData/Icons/Information.png")
                };
            }
        }

        /// <summary>
        /// True for YesNo and YesNoCancel. A YesNoCancel dialog therefore shows Yes, No and Cancel,
        /// while OK stays hidden.
        /// </summary>
        public bool YesNoVisibility
        {
            get
            {
                if (Button == CustomDialogButtons.YesNo ||
                    Button == CustomDialogButtons.YesNoCancel)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// True for OK and OKCancel. Any other Button value hides the OK button.
        /// </summary>
        public bool OkVisibility
        {
            get
            {
                if (Button == CustomDialogButtons.OK ||
                    Button == CustomDialogButtons.OKCancel)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// True only for the two button sets that end in Cancel: YesNoCancel and OKCancel.
        /// </summary>
        public bool CancelVisibility
        {
            get
            {
                if (Button == CustomDialogButtons.YesNoCancel ||
                    Button == CustomDialogButtons.OKCancel)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Set from the constructor's showAgainVisibility argument, which defaults to false.
        /// </summary>
        public bool ShowAgainVisibility
        {
            get => _showAgainVisibility;
            set
            {
                if (_showAgainVisibility == value)
                    return;
                _showAgainVisibility = value;
                OnPropertyChanged(nameof(ShowAgainVisibility));
            }
        }
        #endregion

        #region Fields

        private string     message;
        private             string     caption;
        private             string    _okLabel;
        private             string    _yesLabel;
        private             string    _noLabel;
        private             string    _cancelLabel;
        private string     _checkBoxText;
        private string     _hyperlinkText;
        private string     _hyperlinkUri;
        private             System.Drawing.Color    _okButtonBackground;
        private             System.Drawing.Color    _cancelButtonBackground;
        private             System.Drawing.Color    _yesButtonBackground;
        private             System.Drawing.Color    _noButtonBackground;
        private                     Action                                     closeAction;
        private             RelayCommand               okCommand;
        private             RelayCommand               yesCommand;
        private             RelayCommand               noCommand;
        private             RelayCommand               cancelCommand;
        private             RelayCommand               hyperlinkClickCommand;
        private double                     height;
        private double                     width;
        private CustomDialogIcons                   icon;
        private CustomDialogButtons                 button;
        private CustomDialogResults                 result;
        /// <summary>
        /// Only its public setter changes this value, and nothing in this class acts on it.
        /// </summary>
        private             bool                       doNotShowMessageAgain = false;
        private             bool              _showAgainVisibility = false;
        private             bool              _canClose = false;

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets CanClose and Result before calling CloseAction, so the close action, and anything
        /// that reads the dialog afterwards, already sees the final answer.
        /// </summary>
        private void _executeOkCommand()
        {
	        CanClose = true;
	        Result = CustomDialogResults.OK;
            CloseAction();
        }

        /// <summary>
        /// Same sequence as the OK handler, but records Yes.
        /// </summary>
        private void _executeYesCommand()
        {
	        CanClose = true;
	        Result = CustomDialogResults.Yes;
            CloseAction();
        }

        /// <summary>
        /// Same sequence as the OK handler, but records No.
        /// </summary>
        private void _executeNoCommand()
        {
	        CanClose = true;
	        Result = CustomDialogResults.No;
            CloseAction();
        }

        /// <summary>
        /// Same sequence as the OK handler, but records Cancel.
        /// </summary>
        private void _executeCancelCommand()
        {
	        CanClose = true;
	        Result = CustomDialogResults.Cancel;
            CloseAction();
        }

        /// <summary>
        /// Does nothing for a null or blank URI. UseShellExecute = true lets the operating system
        /// open the URI with its default handler. Without it, .NET Core and later try to start the
        /// string as an executable file.
        /// </summary>
        private void _executeOpenHyperlink()
        {
            if (string.IsNullOrWhiteSpace(HyperlinkUri))
                return;
            Process.Start(new ProcessStartInfo(HyperlinkUri)
            {
	            UseShellExecute = true
            });
        }
        #endregion
    }
