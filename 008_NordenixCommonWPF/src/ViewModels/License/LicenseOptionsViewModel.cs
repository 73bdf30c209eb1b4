/*
 * Presents the current license details held by the license service and loads the facility's
 * available credits. When the control loads, and only for an activated license, a background REST
 * call fetches the credit balance by facility id. A 200 response sets AvailableCredits and clears
 * IsLoading, which starts true. CreditsDetailsEnabled combines those two values and gates the
 * credit details dialog. The other commands open the purchase page through the shell, the bundled
 * EULA HTML file, and a modal license check window.
 */
using Zalbezo.Common.ViewModels.Base;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Controls;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Credits;
using Nordenix.Common.WPF.Views.License;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RestSharp;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Nordenix.Common.WPF.ViewModels.License
{
    public class LicenseOptionsViewModel : BindableBase
    {
        // Things immediately available
        private readonly ILicenseService _licenseService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppService _appService;
        
        /// <summary>
        /// Null until a credit request succeeds. The AvailableCredits setter keeps it at zero or
        /// above.
        /// </summary>
        private double? _availableCredits;
        private bool _isLoading;

        public ICommand OnLoadedCommandDef { get; set; }
        public ICommand ShowCreditsDetailsCommand { get; }
        public ICommand PurchaseCreditsCommand { get; }
        public ICommand ShowLicenseAgreementCommand { get; set; }
        public ICommand CheckExistingLicenseCommand { get; set; }
        
        #region DataBinding Properties

        // Read-Only
        public string ActivationText => _licenseService.LicenseActivationMessage;

        /// <summary>
        /// Formatted with the current culture's "d" short-date pattern. It is null when the service
        /// has no expiration date.
        /// </summary>
        public string LicenseExpirationDate => _licenseService.LicenseExpirationDate?.ToString("d");

        // Two-Way
        public bool LicenseEditMode { get; set; } = false;
        /// <summary>
        /// True while editing or while the license is not activated.
        /// </summary>
        public bool IsRequireActivate => LicenseEditMode || IsActivated == false;

        // License data
        public bool IsActivated => _licenseService.IsLicenseActivated;

        public string LicenceSerialNumber => Syncfusion.Windows.Shared.StringExtensions.IsNullOrWhiteSpace(_licenseService.CommonLicenseUid) ? _licenseService.CommonLicenseUid : _licenseService.CommonLicenseUid;

        /// <summary>
        /// A null name concatenates as an empty string, so with neither name set this yields a
        /// single space.
        /// </summary>
        public string Name => _licenseService.FirstName + " " + _licenseService.LastName;

        public string FacilityName => _licenseService.FacilityName;

        public string Email => _licenseService.Email;

        /// <summary>
        /// False while loading. Otherwise it is true only once a credit value is present.
        /// </summary>
        public bool CreditsDetailsEnabled => IsLoading ? false : AvailableCredits.HasValue;

        public bool IsValidationMessageEmpty => string.IsNullOrEmpty(ValidationMessage);

        public string ValidationMessage => _licenseService.ValidationMessage;

        public double? AvailableCredits
        {
            get => _availableCredits;
            set
            {
                // Negative balances are clamped, so -2.5 becomes 0. Null passes through unchanged
                // because null < 0.0 is false.
                _availableCredits = value < 0.0 ? 0 : value;
                RaisePropertyChanged(nameof(AvailableCredits));
                // CreditsDetailsEnabled reads this value, so it is re-notified as well.
                RaisePropertyChanged(nameof(CreditsDetailsEnabled));
            }
        }
        
        #endregion

        #region Constructor

        public LicenseOptionsViewModel(
            ILicenseService licenseService,
            IMessageBoxService messageBoxService,
            IEventAggregator eventAggregator,
            IAppService appService)
        {
            _licenseService = licenseService;
            _messageBoxService = messageBoxService;
            _eventAggregator = eventAggregator;
            _appService = appService;
            OnLoadedCommandDef = new RelayCommand<LicenseOptionsControl>(_onloadedCommand);
            ShowCreditsDetailsCommand = new DelegateCommand(_showCreditsDetailsCommandHandler);
            ShowLicenseAgreementCommand = new DelegateCommand(_showLicenseAgreementCommandHandler);
            PurchaseCreditsCommand = new DelegateCommand(_purchaseCreditsCommandHandler);
            CheckExistingLicenseCommand  = new DelegateCommand(async () => await _checkExistingLicenseCommandHandler());

            // Starts in the loading state. Only a successful credit fetch clears it, so an
            // inactive license or a failed request keeps CreditsDetailsEnabled false.
            IsLoading = true;
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
                // CreditsDetailsEnabled also depends on this flag.
                RaisePropertyChanged(nameof(CreditsDetailsEnabled));
            }
        }

        #endregion

        #region Command Handlers

        private void _purchaseCreditsCommandHandler()
        {
            // UseShellExecute hands the URL to the system's default handler.
            Process.Start(new ProcessStartInfo(CreditsController.PurchaseCreditsUrl) { UseShellExecute = true });
        }

        private void _showCreditsDetailsCommandHandler()
        {
            // AvailableCredits.Value throws InvalidOperationException when no balance has loaded,
            // which is the same condition that makes CreditsDetailsEnabled false.
            CreditsDetailsWindow window = new CreditsDetailsWindow
            {
                DataContext = new CreditsDetailsViewModel(_licenseService, _messageBoxService, _appService, AvailableCredits.Value)
            };

            // The popup is bound to the main window through the app service, then ShowDialog
            // blocks until it closes.
            _appService.BindPopupToMainWindow(window);
            window.ShowDialog();
        }

        private void _showLicenseAgreementCommandHandler()
        {
            // The EULA path is resolved against the application base directory, not the working
            // directory.
            HtmlHelper.OpenHtml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEULA.html"));
        }

        private async Task _checkExistingLicenseCommandHandler()
        {
            new CheckLicenseWindow(_licenseService, _messageBoxService).ShowDialog();
        }

        /// <summary>
        /// Skips the fetch for an unactivated license. The request runs in an unawaited Task.Run. A
        /// non-200 status leaves AvailableCredits and IsLoading as they were, and a 200 body is
        /// read as a bare JSON number.
        /// </summary>
        private async void _onloadedCommand(LicenseOptionsControl control)
        {
            if (!_licenseService.IsLicenseActivated)
            {
                return;
            }
            
            Task.Run(async () =>
            {
                var client = new RestClient(ConfigurationManager.AppSettings["APIBaseUrl"]);
                var request = new RestRequest($"availablecredits/getbyfacilityid/{_licenseService.FacilityId}", Method.Get)
                    .AddHeader("x-functions-key", _licenseService.FunctionAccessKey)
                    .AddHeader("Accept", "application/json");

                var response = await client.ExecuteAsync(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return;
                }

                AvailableCredits = JsonConvert.DeserializeObject<double>(response.Content);
                IsLoading = false;
            });
        }
        #endregion
        
        public void Reset()
        {
        }
    }
}
