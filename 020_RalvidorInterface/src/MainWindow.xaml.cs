/*
 * Scrolls the message view to its end whenever the view model reports a new RalvidorMessage.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RalvidorInterface
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Subscription only happens when the DataContext is already a MainWindowViewModel once
            // InitializeComponent has run.
            if (this.DataContext is MainWindowViewModel vm)
                vm.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RalvidorMessage")
            {
                // Invoke runs the scroll on the window's own dispatcher thread, whichever thread
                // raised the change.
                this.Dispatcher.Invoke(() =>
                {
                    MessageScrollViewer.ScrollToEnd();
                });
            }
        }
    }
}
