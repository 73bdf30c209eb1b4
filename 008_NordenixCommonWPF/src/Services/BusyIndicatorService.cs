/*
 * Manages one shared busy-indicator popup. InitBusyIndicator creates it on the UI dispatcher and
 * binds it to the main window through the app service. Callers pass the returned instance back to
 * SetBusy, SetBusyProgress and SetFree, which act only when it matches the current popup. A
 * persist flag blocks replacement until SetFree clears it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Common.WPF.Interfaces;

namespace Nordenix.Common.WPF.Services
{
    public class BusyIndicatorService : IBusyIndicatorService
    {
        private readonly IAppService _appService;

        public BusyIndicatorService(IAppService appService) 
        {
            _appService = appService;
        }

        protected BusyIndicatorPopup _busyIndicatorPopup;
        private bool _isPersist;

        public BusyIndicatorPopup InitBusyIndicator(bool overridePrevious = false, bool isPersist = false)
        {
            // Null tells the caller it does not own the indicator; callers that get null find
            // their later calls ignored.
            if (_busyIndicatorPopup != null && !overridePrevious)
                return null;

            // A persistent popup cannot be replaced even when an override is asked for.
            if (_isPersist && _busyIndicatorPopup != null)
                return null;

            // The old popup is closed at once without the delay. The new flag is set after it,
            // because SetFree clears the flag.
            if (overridePrevious && !_isPersist)
                SetFree(_busyIndicatorPopup, false, true);
            _isPersist = isPersist;

            Application.Current.Dispatcher.Invoke(() =>
            {
                _busyIndicatorPopup = new BusyIndicatorPopup(false) { Tag = Guid.NewGuid() };
                BindPopupToMainWindow();
            });

            return _busyIndicatorPopup;
        }

        public void SetFree(BusyIndicatorPopup indicator, bool waitForCloseButton = false, bool immediatelyClose = false)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (indicator == null)
                    return;

                // The Guid Tag ties a handle to its popup, so a stale handle from a replaced popup
                // cannot close the newer one.
                if (indicator.Tag != _busyIndicatorPopup?.Tag)
                    return;

                // This 400 ms sleep runs inside Dispatcher.Invoke, so it holds the UI thread for
                // that time.
                if (!immediatelyClose)
                    Thread.Sleep(400);

                _busyIndicatorPopup?.SetFree(waitForCloseButton);
                _busyIndicatorPopup = null;

                _isPersist = false;
            });
        }

        public void SetBusyProgress(BusyIndicatorPopup indicator, int ePercent, string eMessage)
        {
            if (indicator == null) return;
            if (indicator == _busyIndicatorPopup) 
                _busyIndicatorPopup?.SetProgress( ePercent, eMessage);
        } 
        
        public void SetBusy(BusyIndicatorPopup indicator, string title = null, string description = null, bool immediately = false)
        {
            if (indicator == null || indicator != _busyIndicatorPopup) return;
            // The update runs after a short background delay, so SetBusy returns before the popup
            // changes; the lambda rereads the field and does nothing if the popup was freed
            // meanwhile.
            Task.Factory.StartNew(() => Thread.Sleep(10)).ContinueWith(_ => Application.Current.Dispatcher.Invoke(() =>
            {
                if (!string.IsNullOrEmpty(title))
                    _busyIndicatorPopup?.SetTitle(title);

                if (!string.IsNullOrEmpty(description))
                    _busyIndicatorPopup?.SetDescription(description);

                _busyIndicatorPopup?.SetBusy(immediately);
            }));
        }

        public void BindPopupToMainWindow()
        {
            _appService.BindPopupToMainWindow(_busyIndicatorPopup);
        }
    }
}
