/*
 * Busy indicators are handled by handle: InitBusyIndicator returns the popup, and SetBusy,
 * SetBusyProgress and SetFree each take that popup to update or release it.
 */
using Zalbezo.Common.WPF.Controls.Popups;

namespace Nordenix.Common.WPF.Interfaces
{
    /// <summary>
    /// Shows a busy indicator
    /// </summary>
    public interface IBusyIndicatorService
    {
        BusyIndicatorPopup InitBusyIndicator(bool overridePrevious = false, bool isPersist = false);
        void SetFree(BusyIndicatorPopup indicator, bool waitForCloseButton = false, bool immediatelyClose = false);
        void SetBusyProgress(BusyIndicatorPopup indicator, int ePercent, string eMessage);
        void SetBusy(BusyIndicatorPopup indicator, string title = null, string description = null, bool immediately = false);
    }
}
