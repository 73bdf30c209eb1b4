using System.Windows.Controls;
using System.Windows.Input;
using SelbeLor.Helper;
using SelbeLor.ViewModels;

namespace SelbeLor.Views
{
    public partial class AudioTask : UserControl
    {
        public AudioTask()
        {
            InitializeComponent();
            // As on the visual and mixed pages: the page takes the keyboard focus and its children
            // don't, so the response key reaches UserControl_PreviewKeyDown.
            Loaded += (s, e) =>
            {
                Focusable = true;
                Keyboard.Focus(this);
                FocusHelper.DisableFocusRecursive(this);
            };
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DataContext is TaskPage vm)
                vm.OnKeyPressed(e.Key);
        }
    }
}
