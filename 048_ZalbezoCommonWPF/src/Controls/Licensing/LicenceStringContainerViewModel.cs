/*
 * Holds a licence string for display and provides a command that copies it to the clipboard, with
 * a flag that tells whether there is anything to copy.
 */
using System;
using System.Windows;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls.Licensing
{
    public class LicenceStringContainerViewModel : BaseViewModel
    {
        #region Properties

        private string _licenceString;

        public string LicenceString
        {
            get => _licenceString;
            set
            {
                if (string.Equals(_licenceString, value, StringComparison.Ordinal))
                    return;
                _licenceString = value;
                // CopyToClipboardEnabled is derived from LicenceString, so it is notified here as
                // well; setting "" or null makes it false.
                OnPropertyChanged(nameof(CopyToClipboardEnabled));
                OnPropertyChanged();
            }
        }

        public bool CopyToClipboardEnabled => !string.IsNullOrEmpty(LicenceString);

        private RelayCommand _copyToClipboardCommand;

        public RelayCommand CopyToClipboardCommand
        {
            get => _copyToClipboardCommand;
            private set
            {
                if (Equals(_copyToClipboardCommand, value))
                    return;
                _copyToClipboardCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public LicenceStringContainerViewModel()
        {
            // The command is created once here, and its private setter prevents callers from
            // replacing it.
            CopyToClipboardCommand = new RelayCommand(CopyToClipboard);
        }

        #endregion

        #region Methods

        private void CopyToClipboard()
        {
            Clipboard.SetDataObject(LicenceString);
        }

        #endregion
    }
}
