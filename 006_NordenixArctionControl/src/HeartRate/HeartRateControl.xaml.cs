namespace Nordenix.Arction.Control.HeartRate
{
    /// <summary>
    /// Interaction logic for HeartRateControl.xaml
    /// </summary>
    public partial class HeartRateControl
    {
        /// <summary>
        /// Hosts an empty grid; no chart logic lives in this control.
        /// </summary>
        public HeartRateControl()
        {
            InitializeComponent();
        }
    }
}
