/*
 * Lets the licence tests drive dialog code with no window. Every display and question override
 * ends in the Shown list, in call order, so a test can read Shown[0]. Questions return whatever
 * Answer holds at call time. The prompt-again variants never ask to be shown again.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Models;
using Zalbezo.CoreUtils.Services.Implementation;

namespace Program.Tests.Licence
{
    /// <summary>
    /// Records each message and answers every question with Answer.
    /// </summary>
    internal class AnsweringMessageBox : MessageBoxService
    {
        public AnsweringMessageBox(CustomDialogResults answer) => Answer = answer;
        /// <summary>
        /// Settable so that one test can change the reply between calls, as LicenceTests does when
        /// it switches from OK to Cancel.
        /// </summary>
        public CustomDialogResults Answer { get; set; }
        /// <summary>
        /// Holds messages only; captions, icons and button labels are dropped.
        /// </summary>
        public List<string> Shown { get; } = new List<string>();

        public override CustomDialogResults ShowOkCancelColored(string message, string caption, CustomDialogIcons icon,
            List<ColoredOkCancelDto> coloredOkCancelDtos, double width, double height) => Ask(message);
        protected override void ShowMessage(string message, string caption, CustomDialogIcons icon) => Shown.Add(message);
        protected override void ShowMessage(string message, string caption, double width, double height, CustomDialogIcons icon) => Shown.Add(message);
        protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri,
            CustomDialogIcons icon) => Shown.Add(message);
        protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri,
            double width, double height, CustomDialogIcons icon) => Shown.Add(message);
        protected override bool ShowMessageWithPromptAgain(string message, string caption, CustomDialogIcons icon)
        {
            Shown.Add(message);
            // Reports that the message should not be shown again.
            return false;
        }
        protected override CustomDialogResults ShowQuestionWithButtonWithPromptAgain(string message, string caption,
            CustomDialogIcons icon, CustomDialogButtons button, string checkBoxText, out bool doNotShowAgain)
        {
            // The out value must be set before returning; false means the don't-show-again box
            // counts as unticked.
            doNotShowAgain = false;
            return Ask(message);
        }
        protected override CustomDialogResults ShowQuestionWithButton(string message, CustomDialogIcons icon,
            CustomDialogButtons button) => Ask(message);
        protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon,
            CustomDialogButtons button, string[] labels = null, double width = 525d, double height = 275d) => Ask(message);
        protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon,
            CustomDialogButtons button, CustomDialogResults defaultResult) => Ask(message);

        /// <summary>
        /// Records the question before answering, so tests can check the text of questions as well
        /// as plain messages.
        /// </summary>
        private CustomDialogResults Ask(string message)
        {
            Shown.Add(message);
            return Answer;
        }
    }
}
