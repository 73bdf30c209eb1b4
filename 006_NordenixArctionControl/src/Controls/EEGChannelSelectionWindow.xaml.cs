/*
 * A window that closes itself when its channel selection view model raises RequestClose.
 */
using System.Windows;

namespace Nordenix.Arction.Control.Controls
{
    public partial class EEGChannelSelectionWindow : Window
    {
        public EEGChannelSelectionWindow()
        {
            InitializeComponent();

            // DataContext is read on Loaded rather than in the constructor, so a context assigned
            // after construction is still found. Any other context type adds no close hook.
            Loaded += (s, e) =>
            {
                if (DataContext is EEGChannelSelectionWindowViewModel viewModel)
                {
                    viewModel.RequestClose += (sender, args) => Close();
                }
            };
        }
    }
}
