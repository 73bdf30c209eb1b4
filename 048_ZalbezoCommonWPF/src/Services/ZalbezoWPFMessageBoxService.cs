/*
 * Implements the base message box service with the custom PopupMessageBox window. Each call builds
 * a PopupMessageBoxViewModel and opens the window modally on the UI thread through
 * Dispatcher.Invoke. As a result, the calling thread waits until the window closes. The window's
 * DataContext is that view model. After the dialog returns, the method reads the view model's
 * Result or DoNotShowMessageAgain. Sizes, hyperlinks, labels and button colors are handed to the
 * view model or to the window.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Controls.Popups;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.Common.WPF.Models;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Zalbezo.Common.WPF.Services
{
	public class ZalbezoWpfMessageBoxService : CoreUtils.Services.Implementation.MessageBoxService
	{
		protected override void ShowMessage(string message, string caption, CustomDialogIcons icon)
		{
			// Uses _showMessageBox with only OK and its default size of 525 by 450.
			_showMessageBox(message, caption, CustomDialogButtons.OK, icon);
		}

		protected override void ShowMessage(string message, string caption, double width, double height, CustomDialogIcons icon)
		{
			_showMessageBox(message, caption, CustomDialogButtons.OK, icon, width: width, height: height);
		}

		protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri, CustomDialogIcons icon)
		{
			// The size falls back to the defaults of _showMessageBoxWithHyperlink.
			_showMessageBoxWithHyperlink(message, caption, hyperlinkText, hyperlinkUri, icon);
		}

		protected override void ShowMessage(string message, string caption, string hyperlinkText, string hyperlinkUri, double width, double height, CustomDialogIcons icon)
		{
			_showMessageBoxWithHyperlink(message, caption, hyperlinkText, hyperlinkUri, icon, width, height);
		}

		protected override bool ShowMessageWithPromptAgain(string message, string caption, CustomDialogIcons icon)
		{
			return _showMessageBoxWithPromptAgain(message, caption, icon);
		}

		/// <summary>
		/// This works like _showMessageBox, but the checkbox is shown with checkBoxText. Besides
		/// the chosen button, the checkbox state comes back through doNotShowAgain. The owner is
		/// always the main window here.
		/// </summary>
		protected override CustomDialogResults ShowQuestionWithButtonWithPromptAgain(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, string checkBoxText, out bool doNotShowAgain)
		{
			PopupMessageBoxViewModel popupVM = new(
				message: message,
				caption: caption,
				button: button,
				icon: icon,
				showAgainVisibility: true,
				checkBoxText: checkBoxText
			);

			Application.Current.Dispatcher.Invoke(() =>
			{
				Window win = new PopupMessageBox()
				{
					DataContext = popupVM,
					Owner = Application.Current.MainWindow
				};

				// The view model is given a way to close this window only if it has none yet; with
				// ??=, an action that is already set is kept.
				popupVM.CloseAction ??= new Action(() =>
				{
					win.Close();
				});

				win.ShowDialog();
			});

			// ShowDialog has returned by this point, so the values read are those the view model
			// held when the window closed.
			doNotShowAgain = popupVM.DoNotShowMessageAgain;

			return popupVM.Result;
		}

		protected override CustomDialogResults ShowQuestionWithButton(string message, CustomDialogIcons icon, CustomDialogButtons button)
		{
			// The overload without a caption uses the fixed caption "Please confirm...".
			return _showMessageBox(message, "Please confirm...", button, icon);
		}

		protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, string[] labels = null, double width = 525, double height = 275)
		{
			// This overload's default height is 275, not the 450 that _showMessageBox uses as its
			// default.
			return _showMessageBox(message, caption, button, icon, labels: labels, width: width, height: height);
		}

		public override CustomDialogResults ShowOkCancelColored(string message, string caption, CustomDialogIcons icon, List<ColoredOkCancelDto> coloredOkCancelDtos, double width, double height)
		{
			return _showMessageBoxColored(message, caption, icon, coloredOkCancelDtos, width: width, height: height);
		}

		protected override CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogIcons icon, CustomDialogButtons button, CustomDialogResults defaultResult)
		{
			return _showMessageBox(message, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// Width and height size the window itself; on the view model they are set only in the
		/// two-label OKCancel case below.
		/// </summary>
		private CustomDialogResults _showMessageBox(string message, string caption, CustomDialogButtons button, CustomDialogIcons icon,
			CustomDialogResults defaultResult = CustomDialogResults.None, string[] labels = null, double width = 525, double height = 450)
		{
			PopupMessageBoxViewModel popupVM = new(message, caption, button, icon, defaultResult, width, height);

			// Custom labels apply only when the count matches the button set: the enum value of
			// YesNoCancel is the expected length here, and OKCancel needs exactly two. Any other
			// count keeps the default labels.
			if (button == CustomDialogButtons.YesNoCancel && labels != null && labels.Length == (int)CustomDialogButtons.YesNoCancel)
			{
				popupVM.YesLabel = labels[0];
				popupVM.NoLabel = labels[1];
				popupVM.CancelLabel = labels[2];
			}

			// For example, OKCancel with labels {"Save", "Discard"} sets OkLabel to Save and
			// CancelLabel to Discard.
			if (button == CustomDialogButtons.OKCancel && labels != null && labels.Length == 2)
			{
				popupVM.OkLabel = labels[0];
				popupVM.CancelLabel = labels[1];
				popupVM.Width = width;
				popupVM.Height = height;
			}

			Application.Current.Dispatcher.Invoke(() =>
			{
				Window win = new PopupMessageBox()
				{
					DataContext = popupVM,
					Height = height,
					Width = width,
				};
				// The popup is owned by the main window only when that window exists and is
				// active; otherwise it opens without an owner.
				if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsActive)
				{
					win.Owner = Application.Current.MainWindow;
				}

				popupVM.CloseAction ??= new Action(() =>
				{
					win.Close();
				});

				// ShowDialog blocks until the window closes, so Result below is read only after it
				// has closed.
				win.ShowDialog();
			});

			return popupVM.Result;
		}

		private CustomDialogResults _showMessageBoxColored(string message, string caption, CustomDialogIcons icon,
			List<ColoredOkCancelDto> coloredOkCancelDtos, double width = 525, double height = 450)
		{
			PopupMessageBoxViewModel popupVM = new(message, caption, CustomDialogButtons.OKCancel, icon, width: width, height: height);

			// Labels and colors are used only when there are exactly two entries, the first for OK
			// and the second for Cancel. Any other count, or null, keeps the defaults.
			if (coloredOkCancelDtos != null && coloredOkCancelDtos.Count == 2)
			{
				popupVM.OkLabel = coloredOkCancelDtos[0].Label;
				popupVM.OkButtonBackground = coloredOkCancelDtos[0].Color;

				popupVM.CancelLabel = coloredOkCancelDtos[1].Label;
				popupVM.CancelButtonBackground = coloredOkCancelDtos[1].Color;
			}

			// Unlike _showMessageBox, this method always sets the size on the view model.
			popupVM.Width = width;
			popupVM.Height = height;

			Application.Current.Dispatcher.Invoke(() =>
			{
				Window win = new PopupMessageBox()
				{
					DataContext = popupVM,
					Height = height,
					Width = width,
				};
				if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsActive)
				{
					win.Owner = Application.Current.MainWindow;
				}

				popupVM.CloseAction ??= new Action(() =>
				{
					win.Close();
				});

				win.ShowDialog();
			});

			return popupVM.Result;
		}

		private bool _showMessageBoxWithPromptAgain(string message, string caption, CustomDialogIcons icon)
		{
			// The checkbox is shown with empty text, and only OK is offered.
			PopupMessageBoxViewModel popupVM = new(
				message: message,
				caption: caption,
				icon: icon,
				button: CustomDialogButtons.OK,
				showAgainVisibility: true,
				checkBoxText: string.Empty);

			Application.Current.Dispatcher.Invoke(() =>
			{
				Window win = new PopupMessageBox()
				{
					DataContext = popupVM,
					Owner = Application.Current.MainWindow
				};

				popupVM.CloseAction ??= new Action(() =>
				{
					win.Close();
				});

				win.ShowDialog();
			});
			// Only the checkbox state is returned, not the button that was pressed.
			return popupVM.DoNotShowMessageAgain;
		}

		/// <summary>
		/// Width and height go only to the view model here; unlike _showMessageBox, the window
		/// itself is not sized.
		/// </summary>
		private void _showMessageBoxWithHyperlink(string message, string caption, string hyperlinkText, string hyperlinkUri, CustomDialogIcons icon, double width = 525, double height = 450)
		{
			PopupMessageBoxViewModel popupVM = new(
				message: message,
				caption: caption,
				button: CustomDialogButtons.OK,
				icon: icon,
				hyperlinkText: hyperlinkText,
				hyperlinkUri: hyperlinkUri,
				width: width,
				height: height);

			Application.Current.Dispatcher.Invoke(() =>
			{
				// The owner is set to the main window without checking whether it exists or is
				// active.
				Window win = new PopupMessageBox() { DataContext = popupVM, Owner = Application.Current.MainWindow };

				popupVM.CloseAction ??= new Action(() =>
				{
					win.Close();
				});

				win.ShowDialog();
			});
		}
	}
}
