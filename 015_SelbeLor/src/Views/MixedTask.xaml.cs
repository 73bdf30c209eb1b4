using SelbeLor.Helper;
using SelbeLor.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for MixedTask.xaml
    /// </summary>
    public partial class MixedTask
    {
        public MixedTask()
        {
            InitializeComponent();
            // Focus is set on Loaded, since keyboard focus cannot be given before the control is
            // in the visual tree.
            Loaded += (s, e) =>
            {
                Focusable = true; // Focusable is required for Keyboard focus
                Keyboard.Focus(this); // prevent text box focus
                // Keeps child controls from taking focus, so key presses reach this control and
                // are not swallowed by inputs.
                FocusHelper.DisableFocusRecursive(this);
            };
        }

        /// <summary>
        /// Preview routing lets this handler see keys before any child control can mark them
        /// handled.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DataContext is TaskPage taskPageVM)
                taskPageVM.OnKeyPressed(e.Key);
        }
    }
}
