// Stand-in for Syncfusion.Windows.Controls.Notification (SfBusyIndicator): a plain content control with a header and
// a busy flag.
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Notification
{
    public class SfBusyIndicator : ContentControl
    {
        public bool IsBusy { get; set; }

        public object Header { get; set; }
    }
}
