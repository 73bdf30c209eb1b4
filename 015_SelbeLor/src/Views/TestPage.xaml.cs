namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for TestPage.xaml
    /// </summary>
    public partial class TestPage
    {
        public TestPage()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}
