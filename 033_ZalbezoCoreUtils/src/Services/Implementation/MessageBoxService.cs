/*
 * Gives callers a wide set of message and question dialogs while a subclass implements only a
 * small set of abstract primitives. Each public method fixes a caption, an icon or a button set
 * and forwards the call. The error methods use "Error" with the Stop icon, the information methods
 * use "Information" with the Information icon, and the warning methods use "Warning" with the
 * Warning icon. The question methods pass YesNo, YesNoCancel or OKCancel. Results and out values
 * come back from the primitive unchanged. How the dialogs look and behave depends entirely on the
 * subclass.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Models;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Zalbezo.CoreUtils.Services.Implementation;

public abstract class MessageBoxService: IMessageBoxService
{
    #region Abstract Methods
    /// <summary>
    /// This is the only abstract member that is public, so callers reach it directly rather than
    /// through a forwarding method.
    /// </summary>
    public abstract CustomDialogResults ShowOkCancelColored(string message, string caption, CustomDialogIcons icon,
        List<ColoredOkCancelDto> coloredOkCancelDtos, double width, double height);

    /// <summary>
    /// The plain message primitive behind the ShowError, ShowInformation and ShowWarning overloads
    /// that take no size.
    /// </summary>
    protected abstract void ShowMessage(string message, string caption, CustomDialogIcons icon);

    /// <summary>
    /// Sized variant, reached only through ShowInformation with width and height.
    /// </summary>
    protected abstract void ShowMessage(string message, string caption,  double width, double height, CustomDialogIcons icon);

    /// <summary>
    /// Hyperlink variant without a size, reached only through ShowErrorHyperlink, which always
    /// passes the Stop icon.
    /// </summary>
    protected abstract void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri,
        CustomDialogIcons icon);

    /// <summary>
    /// Sized hyperlink variant, also reached only with the Stop icon.
    /// </summary>
    protected abstract void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri, double width, double height,
        CustomDialogIcons icon);

    /// <summary>
    /// Its bool is returned unchanged by the ShowInformation and ShowWarning prompt-again methods.
    /// What true means is left to the subclass.
    /// </summary>
    protected abstract bool ShowMessageWithPromptAgain(string message, string caption, CustomDialogIcons icon);

    /// <summary>
    /// The out flag is passed straight through by ShowYesNoShowAgainPrompt, so the subclass must
    /// assign it.
    /// </summary>
    protected abstract CustomDialogResults ShowQuestionWithButtonWithPromptAgain(string message, string caption
        , CustomDialogIcons icon, CustomDialogButtons button, string checkBoxText, out bool doNotShowAgain);

    /// <summary>
    /// Caption-less form, used by the two-argument ShowYesNo, ShowYesNoCancel and ShowOkCancel.
    /// </summary>
    protected abstract CustomDialogResults ShowQuestionWithButton(string message, CustomDialogIcons icon,
        CustomDialogButtons button);

    /// <summary>
    /// In C#, default argument values come from the declaration the call binds to, and these calls
    /// bind to this base declaration. So forwards that omit labels or size get null labels and 525
    /// by 275, whatever defaults an override declares.
    /// </summary>
    protected abstract CustomDialogResults ShowQuestionWithButton(string message, string caption,
        CustomDialogIcons icon,
        CustomDialogButtons button, string[]? labels = null, double width = 525d,
        double height = 275d);

    /// <summary>
    /// A call with a CustomDialogResults fifth argument binds here and not to the labels overload,
    /// because the argument is not a string array.
    /// </summary>
    protected abstract CustomDialogResults ShowQuestionWithButton(string message, string caption,
        CustomDialogIcons icon,
        CustomDialogButtons button, CustomDialogResults defaultResult);
    #endregion

    /// <summary>
    /// Fixes the caption to "Error" and the icon to Stop.
    /// </summary>
    public void ShowError(string message)
    {
        ShowMessage(message, "Error", CustomDialogIcons.Stop);
    }

    public void ShowError(string message, string caption)
    {
        ShowMessage(message, caption, CustomDialogIcons.Stop);
    }

    /// <summary>
    /// Adds a link to the error dialog and keeps the Stop icon.
    /// </summary>
    public void ShowErrorHyperlink(string message, string caption, string hyperlinkText, string hyperlinkUri)
    {
        ShowMessage(message, caption, hyperlinkText, hyperlinkUri, CustomDialogIcons.Stop);
    }

    public void ShowErrorHyperlink(string message, string caption, string hyperlinkText, string hyperlinkUri,
        double width, double height)
    {
        ShowMessage(message, caption, hyperlinkText, hyperlinkUri, width, height,
            CustomDialogIcons.Stop);
    }

    /// <summary>
    /// Fixes the caption to "Information" and the icon to Information.
    /// </summary>
    public void ShowInformation(string message)
    {
        ShowMessage(message, "Information", CustomDialogIcons.Information);
    }

    public void ShowInformation(string message, string caption)
    {
        ShowMessage(message, caption, CustomDialogIcons.Information);
    }

    /// <summary>
    /// Only the information dialog has a sized, non-hyperlink form, and it goes to the width and
    /// height primitive.
    /// </summary>
    public void ShowInformation(string message, string caption, double width, double height)
    {
        ShowMessage(message, caption, width, height, CustomDialogIcons.Information);
    }

    /// <summary>
    /// Returns whatever flag the prompt-again primitive reports.
    /// </summary>
    public bool ShowInformationWithShowAgainPrompt(string message)
    {
        return ShowMessageWithPromptAgain(message, "Information", CustomDialogIcons.Information);
    }

    public bool ShowInformationWithShowAgainPrompt(string message, string caption)
    {
        return ShowMessageWithPromptAgain(message, caption, CustomDialogIcons.Information);
    }

    /// <summary>
    /// Fixes the caption to "Warning" and the icon to Warning.
    /// </summary>
    public void ShowWarning(string message)
    {
        ShowMessage(message, "Warning", CustomDialogIcons.Warning);
    }

    public void ShowWarning(string message, string caption)
    {
        ShowMessage(message, caption, CustomDialogIcons.Warning);
    }

    /// <summary>
    /// Same prompt-again path as the information version, but with the "Warning" caption and icon.
    /// </summary>
    public bool ShowWarningWithShowAgainPrompt(string message)
    {
        return ShowMessageWithPromptAgain(message, "Warning", CustomDialogIcons.Warning);
    }

    public bool ShowWarningWithShowAgainPrompt(string message, string caption)
    {
        return ShowMessageWithPromptAgain(message, caption, CustomDialogIcons.Warning);
    }

    /// <summary>
    /// Unlike the error, information and warning methods, the question methods take the icon from
    /// the caller.
    /// </summary>
    public CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, icon, CustomDialogButtons.YesNo);
    }

    public CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.YesNo);
    }

    /// <summary>
    /// The default result is passed along so the subclass can preselect a button.
    /// </summary>
    public CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.YesNo, defaultResult);
    }

    /// <summary>
    /// The only question method with a checkbox. The caller's text labels the checkbox, and the
    /// choice returns through doNotShowAgain.
    /// </summary>
    public CustomDialogResults ShowYesNoShowAgainPrompt(string message, string caption ,CustomDialogIcons icon, string checkBoxText,
        out bool doNotShowAgain)
    {
        return ShowQuestionWithButtonWithPromptAgain(message, caption, icon, CustomDialogButtons.YesNo, checkBoxText,
            out doNotShowAgain);
    }

    public CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, icon, CustomDialogButtons.YesNoCancel);
    }

    public CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.YesNoCancel);
    }

    /// <summary>
    /// The labels array goes to the overload with labels and size, so the dialog uses the default
    /// 525 by 275.
    /// </summary>
    public CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon, string[] labels)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.YesNoCancel, labels);
    }

    public CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.YesNoCancel, defaultResult);
    }

    public CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, icon, CustomDialogButtons.OKCancel);
    }

    public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.OKCancel);
    }

    public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, string[] labels)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.OKCancel, labels);
    }

    /// <summary>
    /// The only forward that sets both labels and size on a question dialog.
    /// </summary>
    public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, string[] labels,
        double width, double height)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.OKCancel, labels, width,
            height);
    }

    public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon, CustomDialogResults defaultResult)
    {
        return ShowQuestionWithButton(message, caption, icon, CustomDialogButtons.OKCancel, defaultResult);
    }
}
