using System.Windows.Controls;

namespace MelroTor.WPF.Views
{
    /// <summary>
    /// Interaction logic for DummyDocument.xaml
    /// </summary>
    public partial class DummyDocument : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DummyDocument"/> class.
        /// </summary>
        public DummyDocument()
        {
            // The view contains only a Syncfusion color picker palette; there is no code-behind
            // logic.
            this.InitializeComponent();
        }
    }
}
