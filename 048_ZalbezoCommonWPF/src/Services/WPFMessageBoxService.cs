/*
 * Implements the base message box service with the standard WPF MessageBox. Only the message,
 * caption, icon, buttons and, in one overload, the default result reach the box. Sizes,
 * hyperlinks, custom labels, colors and checkbox text are accepted but not shown. Results are
 * mapped back to CustomDialogResults through the private converters at the end.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Models;
using System.Collections.Generic;
using System.Windows;

namespace Zalbezo.Common.WPF.Services
{
	public class WPFMessageBoxService : CoreUtils.Services.Implementation.MessageBoxService
	{
		/// <summary>
		/// Only an OK button is offered, and the icon is converted by GetImage.
		/// </summary>
		protected override void ShowMessage(string message, string caption, CustomDialogIcons icon)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImage(icon));
		}

		/// <summary>
		/// Width and height are not passed on, so the box sizes itself.
		/// </summary>
		protected override void ShowMessage(string message, string caption, double width, double height, CustomDialogIcons icon)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImage(icon));
		}

		/// <summary>
		/// The hyperlink text and URI are not shown; only the message appears.
		/// </summary>
		protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri, CustomDialogIcons icon)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImage(icon));
		}

		protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri, double width, double height, CustomDialogIcons icon)
		{
			// Both the size and the hyperlink are dropped here.
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImage(icon));
		}

		/// <summary>
		/// The standard MessageBox has no "do not show again" box, so the prompt always comes back
		/// unchecked.
		/// </summary>
		protected override bool ShowMessageWithPromptAgain(string message, string caption, CustomDialogIcons icon)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImage(icon));

			return false;
		}

		/// <summary>
		/// The checkbox text is not shown, and doNotShowAgain is always false because the box has
		/// no checkbox.
		/// </summary>
		protected override CustomDialogResults ShowQuestionWithButtonWithPromptAgain(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, string checkBoxText, out bool doNotShowAgain)
		{
			doNotShowAgain = false;

			return GetResult(MessageBox.Show(message, caption, GetButton(button), GetImage(icon)));
		}

		/// <summary>
		/// Labels, colors, width and height are not used; the box always offers OK and Cancel.
		/// </summary>
		public override CustomDialogResults ShowOkCancelColored(string message, string caption, CustomDialogIcons icon, List<ColoredOkCancelDto> coloredOkCancelDtos, double width, double height)
		{
			return GetResult(MessageBox.Show(message, caption, MessageBoxButton.OKCancel, GetImage(icon)));
		}

		protected override CustomDialogResults ShowQuestionWithButton(string message, CustomDialogIcons icon, CustomDialogButtons button)
		{
			// This overload has no caption parameter, so the fixed caption "Please confirm..." is
			// used.
			MessageBoxResult result = MessageBox.Show(message, "Please confirm...", GetButton(button), GetImage(icon));

			return GetResult(result);
		}

		/// <summary>
		/// The labels, width and height parameters are not used.
		/// </summary>
		protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, string[] labels = null, double width = 525, double height = 275)
		{
			MessageBoxResult result = MessageBox.Show(message, caption, GetButton(button), GetImage(icon));

			return GetResult(result);
		}

		protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, CustomDialogResults defaultResult)
		{
			// defaultResult is converted to a MessageBoxResult and passed to the box as its
			// default result.
			MessageBoxResult result = MessageBox.Show(message, caption, GetButton(button), GetImage(icon), GetResult(defaultResult));

			return GetResult(result);
		}

		/// <summary>
		/// Stop maps to Hand, both Warning and Exclamation map to Exclamation, and any icon not
		/// listed maps to None.
		/// </summary>
		private MessageBoxImage GetImage(CustomDialogIcons icon)
		{
			MessageBoxImage result = MessageBoxImage.None;
			switch (icon)
			{
				case CustomDialogIcons.Stop:
					result = MessageBoxImage.Hand;
					break;
				case CustomDialogIcons.Information:
					result = MessageBoxImage.Information;
					break;
				case CustomDialogIcons.Exclamation:
					result = MessageBoxImage.Exclamation;
					break;
				case CustomDialogIcons.Question:
					result = MessageBoxImage.Question;
					break;
				case CustomDialogIcons.Warning:
					result = MessageBoxImage.Exclamation;
					break;
			}
			return result;
		}

		/// <summary>
		/// Any button set not listed falls back to OK.
		/// </summary>
		private MessageBoxButton GetButton(CustomDialogButtons btn)
		{
			MessageBoxButton result = MessageBoxButton.OK;
			switch (btn)
			{
				case CustomDialogButtons.OK:
					result = MessageBoxButton.OK;
					break;
				case CustomDialogButtons.OKCancel:
					result = MessageBoxButton.OKCancel;
					break;
				case CustomDialogButtons.YesNo:
					result = MessageBoxButton.YesNo;
					break;
				case CustomDialogButtons.YesNoCancel:
					result = MessageBoxButton.YesNoCancel;
					break;
			}
			return result;
		}

		/// <summary>
		/// Each of the five MessageBoxResult values maps to the CustomDialogResults value of the
		/// same name. Anything else stays None.
		/// </summary>
		private Common.DataTypes.Enums.CustomDialogResults GetResult(MessageBoxResult result)
		{
			Common.DataTypes.Enums.CustomDialogResults cdresult = Common.DataTypes.Enums.CustomDialogResults.None;

			switch (result)
			{
				case MessageBoxResult.Cancel:
					cdresult = Common.DataTypes.Enums.CustomDialogResults.Cancel;
					break;
				case MessageBoxResult.None:
					cdresult = Common.DataTypes.Enums.CustomDialogResults.None;
					break;
				case MessageBoxResult.OK:
					cdresult = Common.DataTypes.Enums.CustomDialogResults.OK;
					break;
				case MessageBoxResult.No:
					cdresult = Common.DataTypes.Enums.CustomDialogResults.No;
					break;
				case MessageBoxResult.Yes:
					cdresult = Common.DataTypes.Enums.CustomDialogResults.Yes;
					break;
			}
			return cdresult;
		}

		/// <summary>
		/// This is the reverse of the converter above for the same five values. Any other
		/// CustomDialogResults value gives MessageBoxResult.None.
		/// </summary>
		private MessageBoxResult GetResult(CustomDialogResults result)
		{
			MessageBoxResult msgresult = MessageBoxResult.None;

			switch (result)
			{
				case CustomDialogResults.Cancel:
					msgresult = MessageBoxResult.Cancel;
					break;
				case CustomDialogResults.None:
					msgresult = MessageBoxResult.None;
					break;
				case CustomDialogResults.OK:
					msgresult = MessageBoxResult.OK;
					break;
				case CustomDialogResults.No:
					msgresult = MessageBoxResult.No;
					break;
				case CustomDialogResults.Yes:
					msgresult = MessageBoxResult.Yes;
					break;
			}
			return msgresult;
		}
	}
}
