/*
 * Dialog contract. Error, information and warning messages return nothing or, in the show-again
 * variants, a bool; yes/no, yes/no/cancel and ok/cancel prompts return CustomDialogResults.
 * Overloads add a caption, a size, custom button labels, a default result or colored entries.
 */
using System.Collections.Generic;

using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Models;

namespace Zalbezo.CoreUtils.Services.Interfaces
{
    public interface IMessageBoxService
    {
        void ShowError(string message);
        void ShowError(string message, string caption);
        /// <summary>
        /// The link text and target URI are passed separately from the message.
        /// </summary>
        void ShowErrorHyperlink(string message, string caption, string hyperlinkText, string hyperlinkUri);
        void ShowErrorHyperlink(string message, string caption, string hyperlinkText, string hyperlinkUri, double width, double height);
        void ShowInformation(string message);
        void ShowInformation(string message, string caption);
        void ShowInformation(string message, string caption, double width, double height);
        /// <summary>
        /// This contract does not fix the meaning of the returned bool.
        /// </summary>
        bool ShowInformationWithShowAgainPrompt(string message);
        bool ShowInformationWithShowAgainPrompt(string message, string caption);
        void ShowWarning(string message);
        void ShowWarning(string message, string caption);
        bool ShowWarningWithShowAgainPrompt(string message);
        bool ShowWarningWithShowAgainPrompt(string message, string caption);
        CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon);
        CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon);
        /// <summary>
        /// Returns the dialog result and also reports the checkbox state, labelled by checkBoxText,
        /// through doNotShowAgain.
        /// </summary>
        CustomDialogResults ShowYesNoShowAgainPrompt(string message, string caption, CustomDialogIcons icon, string checkBoxText, out bool doNotShowAgain);
        CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon);
        /// <summary>
        /// Also takes a defaultResult of the same CustomDialogResults type that it returns.
        /// </summary>
        CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult);
        CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon);
        /// <summary>
        /// The signature does not fix the expected length of labels.
        /// </summary>
        CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon, string[] labels);
        CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult);
        CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon);
        CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon);
        CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, string[] labels);
        /// <summary>
        /// Adds explicit width and height to the labelled ok/cancel prompt.
        /// </summary>
        CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, string[] labels, double width, double height);
        CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult);
        /// <summary>
        /// Takes a list of ColoredOkCancelDto entries plus width and height.
        /// </summary>
        CustomDialogResults ShowOkCancelColored(string message, string caption, CustomDialogIcons icon, List<ColoredOkCancelDto> coloredOkCancelDtos, double width, double height);
    }
}
