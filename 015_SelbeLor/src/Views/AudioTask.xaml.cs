using System.Windows.Controls;
using System.Windows.Input;
using SelbeLor.ViewModels;

namespace SelbeLor.Views
{
    public partial class AudioTask : UserControl
    {
        public AudioTask()
        {
            InitializeComponent();
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DataContext is TaskPage vm)
                vm.OnKeyPressed(e.Key);
        }
    }
}
