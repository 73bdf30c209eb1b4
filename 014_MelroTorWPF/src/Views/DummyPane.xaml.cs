using System.Windows.Controls;

namespace MelroTor.WPF.Views
{
    /// <summary>
    /// Defines a dummy pane.
    /// </summary>
    public partial class DummyPane : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DummyPane"/> class.
        /// </summary>
        public DummyPane()
        {
            // An empty grid with no behavior, usable as a placeholder docking pane.
            this.InitializeComponent();
        }
    }
}
