/*
 * On load the view becomes focusable, takes keyboard focus, then calls
 * FocusHelper.DisableFocusRecursive on itself; every previewed key is passed to a TaskPage data
 * context.
 */
using System.Windows;
using System.Windows.Input;
using SelbeLor.ViewModels;
using SelbeLor.Helper;

namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for VisualTask.xaml
    /// </summary>
    public partial class VisualTask
    {
        public VisualTask()
        {
            InitializeComponent();
            Loaded += ( s, e ) =>
                      {
                          Focusable = true;
                          Keyboard.Focus(this);

                          FocusHelper.DisableFocusRecursive(this);
                      };
        }

        private void UserControl_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            // Keys are ignored when DataContext is not a TaskPage.
            if ( DataContext is TaskPage vm )
            {
                vm.OnKeyPressed( e.Key );
            }
        }
    }
}
