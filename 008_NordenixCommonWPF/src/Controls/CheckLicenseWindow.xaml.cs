/*
 * Takes an email, checks its format, then runs a license check behind a busy overlay and reports
 * the outcome in a message box, closing with a true result on success. CheckLicenseAsync first
 * asks whether this machine is already bound, then calls InitiateBindingAsync on both paths. A
 * bound machine goes through an OTP dialog that verifies and downloads the license, which is then
 * activated. An unbound machine goes through an OTP dialog for automatic binding and, if that did
 * not bind, a BindSlotWindow choice bound with the same OTP. Each failure comes back as a Result
 * whose Exception or Information the caller shows.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.License.Models.Dtos;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Common.WPF.Controls
{
    /// <summary>
    /// Interaction logic for CheckLicenseWindow.xaml
    /// </summary>
    public partial class CheckLicenseWindow : Window
    {
        private readonly ILicenseService _licenseService;
        private readonly IMessageBoxService _messageBoxService;
        public CheckLicenseWindow(ILicenseService licenseService, IMessageBoxService messageBoxService)
        {
            _licenseService = licenseService;
            _messageBoxService = messageBoxService;
            InitializeComponent();
            EmailTextBox.Focus();
        }

        private async void CheckButton_Click(object sender, RoutedEventArgs e)
        {
            await RunLicenseCheckAsync();
        }

        /// <summary>
        /// Pressing Enter in the email box starts the same check as the button, so both entry
        /// points share validation and busy handling.
        /// </summary>
        private async void EmailTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await RunLicenseCheckAsync();
            }
        }

        private async Task RunLicenseCheckAsync()
        {
            // Trimming means stray spaces around a pasted address neither fail validation nor get
            // sent to the license service.
            var email = EmailTextBox.Text.Trim();

            // An invalid address returns before SetBusy, so no service call is made and the
            // overlay never appears.
            if (!EmailHelper.IsValidEmail(email))
            {
                ShowValidation(true);
                return;
            }

            ShowValidation(false);
            SetBusy(true);

            // Starts from a new Result so the branches below still have a Result to inspect when
            // CheckLicenseAsync throws.
            var result = new Result();

            try
            {
                result = await CheckLicenseAsync(email);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, "Check License Error");
            }
            finally
            {
                // Clearing the busy state in finally re-enables input whether the check returned
                // or threw.
                SetBusy(false);
            }

            // Exception is checked before Information, so a Result carrying both shows only the
            // exception message.
            if (result.IsSuccessful)
            {
                _messageBoxService.ShowInformation("License activated. Please restart the Nordenix applications");
                DialogResult = true;
            }
            else if (result.Exception is not null)
            {
                _messageBoxService.ShowError(result.Exception.Message);
            }
            else
            {
                _messageBoxService.ShowError(result.Information);
            }
        }

        /// <summary>
        /// Walks the whole bind-or-refresh flow with modal dialogs and returns a single Result.
        /// IsSuccessful set to true means a license was activated or downloaded.
        /// </summary>
        private async Task<Result> CheckLicenseAsync(string email)
        {
            // 1. If already bound, re-issue and reactivate the license.
            var existingResult = await _licenseService.IsMachineBoundAsync(email);

            // Only an exception stops here; a false result without an exception means the machine
            // is not bound and falls through to the new-binding path.
            if (existingResult.Exception != null)
            {
                // If there was an exception during license check, return the result immediately
                return existingResult;
            }

            // InitiateBindingAsync runs before any OTP dialog on both paths, and its failure text
            // is returned on existingResult.
            var info = await _licenseService.InitiateBindingAsync(email);
            if (!info.IsSuccessful)
            {
                existingResult.Information = info.Information;
                return existingResult;
            }

            if (existingResult.IsSuccessful)
            {
                // Resend calls InitiateBindingAsync again, while verification downloads the
                // license; the window keeps the outcome in BindResult for the activation step.
                var otpWindow = new OtpWindow(
                    email,
                    resendAsync: async () => await _licenseService.InitiateBindingAsync(email),
                    verifyAsync: async otp => await _licenseService.VerifyAndDownloadLicenseAsync(email, otp),
                    _messageBoxService
                );

                // ShowDialog returns a nullable bool, so both false and null count as a cancel.
                if (otpWindow.ShowDialog() != true)
                {
                    existingResult.IsSuccessful = false;
                    existingResult.Information = "Verification cancelled.";
                }
                else if (!_licenseService.Activate(otpWindow.BindResult.ActivationCode))
                {
                    existingResult.IsSuccessful = false;
                    existingResult.Information = "Failed to activate the license. Please try again or contact support.";
                }
                else
                {

                    existingResult.IsSuccessful = true; // refresh successful
                }

                return existingResult;
            }

            // 2. New binding: verify the email and try to bind automatically.
            var result = new Result();

            // Verification here asks for automatic binding instead of a download. The OTP the user
            // typed stays in bindWindow.OtpCode for BindSlotAsync later.
            var bindWindow = new OtpWindow(
                    email,
                    resendAsync: async () => await _licenseService.InitiateBindingAsync(email),
                    verifyAsync: async otp => await _licenseService.VerifyAutoBindingAsync(email, otp),
                    _messageBoxService
                );

            if (bindWindow.ShowDialog() != true)
            {
                result.Information = "Verification cancelled.";
                return result;
            }

            var bindResult = bindWindow.BindResult;

            // An automatic binding already has an activation code, so no slot choice is needed.
            if (bindResult.WasBoundAutomatically)
            {
                if (!_licenseService.Activate(bindResult.ActivationCode))
                {
                    result.Information = "Failed to activate the license. Please try again or contact support.";
                    return result;
                }

                result.IsSuccessful = true;
                return result;
            }

            // A null slot list and an empty one both end with the contact-support message.
            if (bindResult.AllSlots is null || bindResult.AllSlots.Count == 0)
            {
                result.Information = "No available license slots were found for this email. Please contact support.";
                return result;
            }

            // 3. Multiple slots: let the user choose one, then bind it.
            var slotWindow = new BindSlotWindow(bindResult.AllSlots, _messageBoxService);
            // A dialog closed with true but without a SelectedSlot is still treated as a cancel.
            if (slotWindow.ShowDialog() != true || slotWindow.SelectedSlot is null)
            {
                result.Information = "Binding cancelled.";
                return result;
            }

            // Reuses the OTP from the verification dialog, so the user is not asked for a second
            // code.
            var bindSlot = await _licenseService.BindSlotAsync(
                slotWindow.SelectedSlot.Id,
                email,
                bindWindow.OtpCode);

            if (!bindSlot.IsSuccessful)
            {
                result.Information = bindSlot.Information;
                return result;
            }

            // The binding has already succeeded at this point, so both failure messages below tell
            // the user the machine is bound and only the download is missing.
            result = await _licenseService.CheckLicense(email);
            if (result.Exception is not null)
            {
                result.Information = $"This machine was bound to the selected slot, but the license could not be downloaded ({result.Exception.Message}). " +
                    "Please check your connection and try again; verifying your email will complete the activation.";
                // Clearing Exception makes RunLicenseCheckAsync take its Information branch and
                // show this fuller text instead of the bare exception message.
                result.Exception = null;
            }
            else if (!result.IsSuccessful)
            {
                result.Information =
                    $"This machine was bound to the selected slot, but the license could not be downloaded. " +
                    "Please try again; verifying your email will complete the activation.";
            }

            return result;
        }

        /// <summary>
        /// Disabling the box and button keeps Enter or a second click from starting an overlapping
        /// check while one is running.
        /// </summary>
        private void SetBusy(bool busy)
        {
            BlockingOverlay.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
            EmailTextBox.IsEnabled = !busy;
            CheckButton.IsEnabled = !busy;
        }

        /// <summary>
        /// Hiding the validation also clears StatusText, so a corrected email starts with no
        /// leftover status.
        /// </summary>
        private void ShowValidation(bool show)
        {
            ValidationText.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            EmailTextBox.BorderBrush = show
                ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EF4444"))
                : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2E2E2E"));
            if (!show) StatusText.Text = string.Empty;
        }

        /// <summary>
        /// hexColor goes through ColorConverter, so it must be a colour string that converter
        /// accepts.
        /// </summary>
        private void SetStatus(string message, string hexColor)
        {
            StatusText.Text = message;
            StatusText.Foreground = new SolidColorBrush(
                (Color)ColorConverter.ConvertFromString(hexColor));
        }
    }
}
