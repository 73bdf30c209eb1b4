namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for TopMenu.xaml
    /// </summary>
    public partial class TopMenu
    {
        public TopMenu()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}
