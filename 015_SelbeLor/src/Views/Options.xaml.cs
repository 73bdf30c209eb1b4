/*
 * Forwards settings-box values to the view model when each box loses focus, and records a
 * single-key shortcut. Clicking the shortcut border starts listening. This highlights the border
 * and swaps the bound text for a prompt. The next non-modifier key is written to the shared
 * settings service, and listening stops, which restores the one-way binding to
 * TaskPageClickShortcutKey. Losing focus while listening also stops it and shows the stored key.
 */
using Nordenix.Common.WPF.Interfaces;
using SelbeLor.ViewModels;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : UserControl
    {
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Shared by the mouse, key and focus handlers; it keeps a second stop from rebinding
        /// again.
        /// </summary>
        private bool _isListeningForShortcut = false;

        public Options()
        {
            InitializeComponent();
            // Resolved from the Prism container at construction, so the container must be ready
            // before this control is created.
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        }
        // Each settings box hands its value on when it loses focus: the view model clamps and stores it.
        private void NumberOfModalities_LostFocus(object sender, RoutedEventArgs e) =>
            (DataContext as OptionsViewModel)?.NumberOfModalitiesChangedCommand.Execute((string)((FrameworkElement)sender).Tag);

        private void GoPercentage_LostFocus(object sender, RoutedEventArgs e) =>
            (DataContext as OptionsViewModel)?.GoPercentageChangedCommand.Execute((string)((FrameworkElement)sender).Tag);

        private void PercentageForVisualStim_LostFocus(object sender, RoutedEventArgs e) =>
            (DataContext as OptionsViewModel)?.PercentageForVisualStimChangedCommand.Execute();

        private void ShortcutBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Make sure the border has keyboard focus to receive key events
            ShortcutBorder.Focus();
            if (!_isListeningForShortcut)
                StartListeningForShortcut();
        }
        private void StartListeningForShortcut()
        {
            _isListeningForShortcut = true;
            ShortcutBorder.BorderBrush = Brushes.PaleVioletRed; // Highlight border
            // The binding is removed so the prompt text stays until listening ends.
            BindingOperations.ClearBinding(ShortcutTextBlock, TextBlock.TextProperty);
            ShortcutTextBlock.Text = "Press any key...";
        }

        private void StopListeningForShortcut()
        {
            if (!_isListeningForShortcut)
                return;

            _isListeningForShortcut = false;
            ShortcutBorder.BorderBrush = Brushes.Gray; // Reset border color
            // The path resolves against the DataContext, so the saved key is displayed again.
            var binding = new Binding("TaskPageClickShortcutKey")
            { 
                Mode = BindingMode.OneWay
            };
            BindingOperations.SetBinding(ShortcutTextBlock, TextBlock.TextProperty, binding);
        }

        private void ShortcutBorder_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_isListeningForShortcut)
                return;
            

            // Modifier keys alone are ignored and listening continues; pressing Ctrl and then K
            // saves K.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.LeftAlt || e.Key == Key.RightAlt
                || e.Key == Key.LWin || e.Key == Key.RWin)
            {
                return;
            }
            
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so Alt+F
            // saves F.
            Key keyToSave = e.Key == Key.System ? e.SystemKey : e.Key;

            _settingsService.TaskPageClickShortcut = keyToSave;

            StopListeningForShortcut();
            // Marks the key as consumed so it does not reach other handlers.
            e.Handled = true;
        }

        private void ShortcutBorder_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the border while listening cancels without saving a new key.
            if (_isListeningForShortcut)
            {
                StopListeningForShortcut();
                ShortcutTextBlock.Text = _settingsService.TaskPageClickShortcut.ToString();
            }
        }
    }
}
