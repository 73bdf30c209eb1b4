namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for Toolbars.xaml
    /// </summary>
    public partial class Toolbars
    {
        public Toolbars()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}
