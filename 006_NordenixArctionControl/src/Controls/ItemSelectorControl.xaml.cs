using System.Windows.Controls;

namespace Nordenix.Arction.Control.Controls
{
    /// <summary>
    /// This is a WPF item selector control.
    /// </summary>
    public partial class ItemSelectorControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Only loads the XAML layout.
        /// </summary>
        public ItemSelectorControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
