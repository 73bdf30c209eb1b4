namespace Nordenix.Common.WPF.Views.StimulationTargeting
{
    using System;
    using System.Windows;
    using Nordenix.Arction.Control.StimulationTargeting;
    using Nordenix.Common.WPF.ViewModels.StimulationTargeting;

    /// <summary>
    /// Interaction logic for StimulationTargetingToolWindow.xaml
    /// </summary>
    public partial class StimulationTargetingToolWindow : Window, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StimulationTargetingToolWindow"/> class.
        /// </summary>
        public StimulationTargetingToolWindow()
        {
            // InitializeComponent must run first, because it creates BrainControl before the
            // handler below is attached to it.
            InitializeComponent();

            // Add event handler for when the selected atlas area changes on the brain control
            BrainControl.ChangedSelectedAtlasArea += this.BrainControlOnChangedSelectedAtlasArea;
        }

        /// <summary>
        /// The brain control on changed selected atlas area.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BrainControlOnChangedSelectedAtlasArea(object sender, RoutedEventArgs e)
        {
            (this.DataContext as StimulationTargetingBrainModelViewModel)?.UpdateSelectedAtlasArea(Convert.ToInt32(e.OriginalSource));
        }

        /// <summary>
        /// Disposes the <see cref="StimulationTargetingToolWindow"/>.
        /// </summary>
        public void Dispose()
        {
            // BrainControl is set to null at the end, so a second call returns here instead of
            // disposing the control again.
            if (this.BrainControl == null)
            {
                return;
            }

            // Remove event handler for when the selected atlas area changes on the brain control
            this.BrainControl.ChangedSelectedAtlasArea -= this.BrainControlOnChangedSelectedAtlasArea;

            // The handler is detached first so the disposed control keeps no reference back to
            // this window.
            this.BrainControl.Dispose();

            this.BrainControl = null;
        }
    }
}
