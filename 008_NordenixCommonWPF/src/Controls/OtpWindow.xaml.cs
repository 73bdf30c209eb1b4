/*
 * Collects a six-digit one-time code across six single-character text boxes and passes it to a
 * verify delegate supplied by the caller. When that delegate returns a result, the window exposes
 * it as the bind result. Input handlers move focus forward after each digit and back on Backspace.
 * Verify is enabled only while every box holds one character. A separate resend path calls another
 * delegate, then starts a one-second timer that keeps Resend disabled for a cooldown. SetBusy
 * serves both paths and recomputes the button states from the digits and the remaining cooldown.
 */
using Nordenix.Common.License.Models.Dtos;
using Zalbezo.CoreUtils.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Nordenix.Common.WPF.Controls;

public partial class OtpWindow : Window
{
    private readonly Func<Task> _resendAsync;
    private readonly Func<string, Task<AutoBindResultDto?>> _verifyAsync;
    private readonly IMessageBoxService _messageBoxService;
    private readonly TextBox[] _digitBoxes;
    private DispatcherTimer? _resendTimer;
    /// <summary>
    /// Seconds left before Resend may be enabled again. It stays 0 until the first successful
    /// resend, so SetBusy allows Resend from the start.
    /// </summary>
    private int _resendCooldownSeconds;

    /// <summary>
    /// Set only when the verify delegate returns a non-null result, and null otherwise.
    /// </summary>
    public AutoBindResultDto? BindResult { get; private set; }
    public string OtpCode { get; private set; } = string.Empty;

    public OtpWindow(
        string email,
        Func<Task> resendAsync,
        Func<string, Task<AutoBindResultDto?>> verifyAsync,
        IMessageBoxService messageBoxService)
    {
        _resendAsync = resendAsync;
        _verifyAsync = verifyAsync;
        _messageBoxService = messageBoxService;
        InitializeComponent();

        SubtitleText.Text = $"A 6-digit code was sent to {email}. Enter it below.";

        // The focus moves below rely on this order: index 0 is the first digit and index 5 is the
        // last.
        _digitBoxes = new[] { D1, D2, D3, D4, D5, D6 };
        D1.Focus();
    }

    private void Digit_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Allow only digits
        e.Handled = !char.IsDigit(e.Text, 0);
    }

    private void Digit_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Back)
            return;

        var current = (TextBox)sender;
        if (current.Text.Length > 0)
        {
            // Clear current box; next Back will move focus left
            current.Clear();
            e.Handled = true;
        }
        else
        {
            // Move focus to previous box
            int idx = Array.IndexOf(_digitBoxes, current);
            // In the first box there is nowhere to move, but the key is still swallowed.
            if (idx > 0)
                _digitBoxes[idx - 1].Focus();
            e.Handled = true;
        }
    }

    private void Digit_TextChanged(object sender, TextChangedEventArgs e)
    {
        var current = (TextBox)sender;
        if (current.Text.Length == 1)
        {
            int idx = Array.IndexOf(_digitBoxes, current);
            // The last box keeps focus after its digit is typed.
            if (idx < _digitBoxes.Length - 1)
                _digitBoxes[idx + 1].Focus();
        }

        UpdateVerifyButton();
    }

    private async void D6_KeyDown(object sender, KeyEventArgs e)
    {
        // Auto-submit when the last digit is filled and Enter is pressed
        if (e.Key == Key.Enter && VerifyButton.IsEnabled)
            await SubmitOtpAsync();
    }

    private void UpdateVerifyButton()
    {
        bool allFilled = true;
        foreach (var box in _digitBoxes)
        {
            if (box.Text.Length != 1) { allFilled = false; break; }
        }
        VerifyButton.IsEnabled = allFilled;
    }

    private async void VerifyButton_Click(object sender, RoutedEventArgs e)
    {
        await SubmitOtpAsync();
    }

    private async Task SubmitOtpAsync()
    {
        // Both Verify and the Enter shortcut run only when all six boxes hold one character, so
        // the code is six characters. For example, boxes 4,0,7,1,9,2 give "407192".
        OtpCode = D1.Text + D2.Text + D3.Text + D4.Text + D5.Text + D6.Text;
        SetBusy(true);

        var result = await _verifyAsync(OtpCode);
        // A null result means the code was rejected. The window stays open, the boxes are emptied
        // and focus returns to the first box for another try.
        if (result == null)
        {
            SetStatus("Invalid or expired code. Please try again.", "#EF4444");
            ClearDigits();
            SetBusy(false);
            return;
        }

        BindResult = result;
        // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog return
        // true. The busy overlay is left on because the window is closing.
        DialogResult = true;
    }

    private async void ResendButton_Click(object sender, RoutedEventArgs e)
    {
        ResendButton.IsEnabled = false;
        SetBusy(true);
        try
        {
            await _resendAsync();
            SetStatus("A new code has been sent.", "#4ADE80");
            StartResendCooldown(60);
        }
        catch (Exception ex)
        {
            _messageBoxService.ShowError(ex.Message, "Resend Failed");
            ResendButton.IsEnabled = true;
        }
        finally
        {
            // SetBusy(false) re-enables Resend only when the cooldown is 0. After a success the
            // cooldown is 60, so Resend stays disabled. After a failure before any cooldown,
            // Resend is enabled again.
            SetBusy(false);
        }
    }

    private void StartResendCooldown(int seconds)
    {
        _resendCooldownSeconds = seconds;
        ResendCountdown.Visibility = Visibility.Visible;
        UpdateCountdownText();

        // A new timer is created on each call. DispatcherTimer ticks run on the UI thread, so the
        // handler can update controls directly.
        _resendTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _resendTimer.Tick += (_, _) =>
        {
            _resendCooldownSeconds--;
            // With 60 seconds, the text shows (60s), then (59s), down to (1s). The 60th tick
            // reaches 0, stops the timer, enables Resend and hides the countdown.
            if (_resendCooldownSeconds <= 0)
            {
                _resendTimer!.Stop();
                ResendButton.IsEnabled = true;
                ResendCountdown.Visibility = Visibility.Collapsed;
            }
            else
            {
                UpdateCountdownText();
            }
        };
        _resendTimer.Start();
    }

    private void UpdateCountdownText() =>
        ResendCountdown.Text = $"({_resendCooldownSeconds}s)";

    public void SetBusy(bool busy)
    {
        BlockingOverlay.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        foreach (var box in _digitBoxes)
            box.IsEnabled = !busy;
        // Verify is re-enabled only if all six boxes are still filled. Resend is re-enabled only
        // once the cooldown has run out.
        VerifyButton.IsEnabled = !busy && IsAllFilled();
        ResendButton.IsEnabled = !busy && _resendCooldownSeconds <= 0;
    }

    public void SetStatus(string message, string hexColor)
    {
        StatusText.Text = message;
        // hexColor must be a string that ColorConverter can parse, such as "#EF4444".
        StatusText.Foreground = new System.Windows.Media.SolidColorBrush(
            (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hexColor));
    }

    public void ClearDigits()
    {
        foreach (var box in _digitBoxes)
            box.Clear();
        D1.Focus();
    }

    private bool IsAllFilled()
    {
        foreach (var box in _digitBoxes)
            if (box.Text.Length != 1) return false;
        return true;
    }
}
