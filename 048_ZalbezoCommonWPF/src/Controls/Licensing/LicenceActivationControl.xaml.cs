/*
 * Backs a licence activation screen. The host sets an application name, a certificate public key
 * and a licence Type. ShowUid produces a UID that can be copied to the clipboard, and
 * ValidateLicence checks a pasted Base64 licence. Set ApplicationName, CertificatePublicKeyData
 * and LicenceObjectType first, because their getters are private and only ShowUid and
 * ValidateLicence read them. Most validation outcomes are shown in message boxes and also returned
 * as a bool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.Common.Services.Licensing.Enums;
using Zalbezo.Common.Services.Licensing.Models;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls.Licensing;

public partial class LicenceActivationControl
{
    public LicenceActivationControl()
    {
        InitializeComponent();
    }
}

public class LicenceActivationControlViewModel : BaseViewModel
{
    private string _applicationName;
    public string ApplicationName
    {
        private get => _applicationName;
        set
        {
            if (string.Equals(_applicationName, value, StringComparison.Ordinal))
            {
                return;
            }

            _applicationName = value;
            OnPropertyChanged(nameof(ApplicationName));
        }
    }

    private byte[] _certificatePublicKeyData;
    public byte[] CertificatePublicKeyData
    {
        private get => _certificatePublicKeyData;
        set
        {
            // Equals on arrays compares references, so assigning a different array with the same
            // bytes still raises PropertyChanged.
            if (Equals(CertificatePublicKeyData, value))
            {
                return;
            }

            _certificatePublicKeyData = value;
            OnPropertyChanged(nameof(CertificatePublicKeyData));
        }
    }

    private Type _licenceObjectType;
    public Type LicenceObjectType
    {
        private get => _licenceObjectType;
        set
        {
            if (_licenceObjectType == value)
            {
                return;
            }

            _licenceObjectType = value;
            OnPropertyChanged(nameof(LicenceObjectType));
        }
    }

    private string _licenceBase64String;
    public string LicenceBase64String
    {
        get => _licenceBase64String;
        set
        {
            if (string.Equals(_licenceBase64String, value, StringComparison.Ordinal))
            {
                return;
            }

            _licenceBase64String = value;
            OnPropertyChanged(nameof(LicenceBase64String));
        }
    }

    private string _licenceUid;
    public string LicenceUid
    {
        get => _licenceUid;
        set
        {
            if (string.Equals(_licenceUid, value, StringComparison.Ordinal))
            {
                return;
            }

            _licenceUid = value;
            OnPropertyChanged(nameof(LicenceUid));
        }
    }

    /// <summary>
    /// Fills LicenceUid from LicenceHandler.GenerateUid using ApplicationName, and the LicenceUid
    /// setter then notifies the bound view.
    /// </summary>
    public void ShowUid()
    {
        LicenceUid = LicenceHandler.GenerateUid(ApplicationName);
    }

    private RelayCommand _copyToClipboardCommand;
    public RelayCommand CopyToClipboardCommand
    {
        get => _copyToClipboardCommand;
        private set
        {
            if (Equals(_copyToClipboardCommand, value))
            {
                return;
            }

            _copyToClipboardCommand = value;
            OnPropertyChanged(nameof(CopyToClipboardCommand));
        }
    }

    public LicenceActivationControlViewModel()
    {
        // Created once here; the private setter keeps callers outside the view model from
        // replacing the command.
        CopyToClipboardCommand = new RelayCommand(CopyToClipboard);
    }

    private void CopyToClipboard()
    {
        // Copies whatever LicenceUid holds at the moment, so there is nothing generated to copy
        // until ShowUid has run.
        Clipboard.SetDataObject(LicenceUid);
    }

    /// <summary>
    /// Returns true only when the parsed licence reports LicenceOk. Blank input, the three listed
    /// failure statuses and any status not listed all return false.
    /// </summary>
    public bool ValidateLicence()
    {
        if (string.IsNullOrWhiteSpace(LicenceBase64String))
        {
            MessageBox.Show("Please input licence", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        // Surrounding whitespace is trimmed, so a licence pasted with spaces or line breaks at its
        // ends is parsed as the bare Base64 text.
        var parsedLicence = LicenceHandler.ParseLicenceFromBase64String(
            this.LicenceObjectType,
            LicenceBase64String.Trim(),
            this.CertificatePublicKeyData);

        switch (parsedLicence.LicenceValidated.LicenceStatus)
        {
            case LicenceStatus.LicenceOk:
                MessageBox.Show(parsedLicence.LicenceValidated.ValidationMessage, "Licence is valid",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            case LicenceStatus.SerialNumberValidationFailed:
            case LicenceStatus.LicenceExpired:
            case LicenceStatus.LicenceVerificationFailed:
                MessageBox.Show(
                    parsedLicence.LicenceValidated.ValidationMessage, 
                    "Licence is INVALID", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
        }

        // Reached for any status not handled above, and no message is shown in that case.
        return false;
    }
}
