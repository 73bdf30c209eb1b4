/*
 * Backs a license activation popup. It pre-fills the contact fields from the license service,
 * keeps IsApplyEnabled and ErrorMessage in step with the form through _updateIsApplyEnabled, and
 * lists the periods of the SubscriptionPeriod enum. Every text or checkbox setter that changes a
 * value re-runs that validation. On construction, a background task asks a web API whether a
 * record exists for the current license id and email. When that check returns true, it drops the
 * first period before selecting the first remaining one. SendRequestCommand turns the chosen
 * period into an expiration date and a request DTO, and WindowClosedCommand publishes a close-app
 * event.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Nordenix.Common.License;
using Nordenix.Common.License.Models.Dtos;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Commands;
using System;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.CoreUtils.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.Scenarios.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.ViewModels.License
{
    public class LicenseActivationPopupBoxControlViewModel : BindableBase
    {
        #region Public

        /// <summary>
        /// The same common license id is sent as userId in the existence check.
        /// </summary>
        public string LicenceSerialNumber => _licenseService.CommonLicenseUid;

        public bool IsActivated => _licenseService.IsLicenseActivated;

        public bool IsExpired => _licenseService.IsLicenseExpired;

        // Read-Only
        public string ActivationText => _licenseService.LicenseActivationMessage;

        // Two-Way
        public string ActivationCode { get; set; }

        /// <summary>
        /// Publishes a CloseApp event on the event aggregator and leaves the actual shutdown to its
        /// subscribers.
        /// </summary>
        public DelegateCommand WindowClosedCommand { get; }
        
        /// <summary>
        /// Builds the license request DTO from the form and the selected period through
        /// _sendGenerateLicenseRequest.
        /// </summary>
        public DelegateCommand SendRequestCommand { get; }

        /// <summary>
        /// Filled from Enum.GetValues in the enum's numeric order. The background check may remove
        /// the first entry, so index 0 is not a fixed period.
        /// </summary>
        public List<SubscriptionPeriod> SubscriptionPeriods { get; }

        public event EventHandler IsLoadedEvent;

        #endregion

        #region TextChanged properties

        /// <summary>
        /// Each text and checkbox setter below follows one pattern. Only a real change stores the
        /// value, notifies the view and re-validates, so assigning the same value leaves
        /// ErrorMessage untouched.
        /// </summary>
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    RaisePropertyChanged(nameof(FirstName));
                    _updateIsApplyEnabled();
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    RaisePropertyChanged(nameof(LastName));
                    _updateIsApplyEnabled();
                }
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged(nameof(Email));
                    _updateIsApplyEnabled();
                }
            }
        }

        public string FacilityName
        {
            get => _facilityName;
            set
            {
                if (_facilityName != value)
                {
                    _facilityName = value;
                    RaisePropertyChanged(nameof(FacilityName));
                    _updateIsApplyEnabled();
                }
            }
        }

        public bool IsEEGChecked
        {
            get => _isEEGChecked;
            set
            {
                if (_isEEGChecked != value)
                {
                    _isEEGChecked = value;
                    RaisePropertyChanged(nameof(IsEEGChecked));
                    _updateIsApplyEnabled();
                }
            }
        }

        public bool IsERPChecked
        {
            get => _isERPChecked;
            set
            {
                if (_isERPChecked != value)
                {
                    _isERPChecked = value;
                    RaisePropertyChanged(nameof(IsERPChecked));
                    _updateIsApplyEnabled();
                }
            }
        }

        public bool IsFeedbackChecked
        {
            get => _isFeedbackChecked;
            set
            {
                if (_isFeedbackChecked != value)
                {
                    _isFeedbackChecked = value;
                    RaisePropertyChanged(nameof(IsFeedbackChecked));
                    _updateIsApplyEnabled();
                }
            }
        }

        public bool IsNF64Checked
        {
            get => _isNF64Checked;
            set
            {
                if (_isNF64Checked != value)
                {
                    _isNF64Checked = value;
                    RaisePropertyChanged(nameof(IsNF64Checked));
                    _updateIsApplyEnabled();
                }
            }
        }

        /// <summary>
        /// Only _updateIsApplyEnabled sets this. The equality check skips a notification when
        /// validation gives the same result again.
        /// </summary>
        public bool IsApplyEnabled
        {
            get => _isApplyEnabled;
            set
            {
                if (_isApplyEnabled != value)
                {
                    _isApplyEnabled = value;
                    RaisePropertyChanged(nameof(IsApplyEnabled));
                }
            }
        }

        /// <summary>
        /// Unlike the form setters, this one notifies on every assignment, so each clear and each
        /// append in _updateIsApplyEnabled raises a change.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Rebuilds ErrorMessage from empty and recomputes IsApplyEnabled from two tests: text
        /// fields and at least one product. Example: all four fields filled with a valid email but
        /// no product ticked gives ErrorMessage " Please choose at least one product (EEG, ERP,
        /// Feedback or NF64)." and IsApplyEnabled false.
        /// </summary>
        private void _updateIsApplyEnabled()
        {
            ErrorMessage = string.Empty;

            // The blank test on Email runs before _isValidEmail, so short-circuiting keeps a null
            // Email from reaching Regex.IsMatch, which throws on null.
            bool isFilled = 
                !string.IsNullOrWhiteSpace(FirstName) &&
                !string.IsNullOrWhiteSpace(LastName) &&
                !string.IsNullOrWhiteSpace(Email) &&
                _isValidEmail(Email) &&
                !string.IsNullOrWhiteSpace(FacilityName);

            // The messages are appended, so failing both tests shows both sentences, separated by
            // each constant's leading space.
            if (!isFilled)
            {
                ErrorMessage += _emptyTextBoxMessage;
            }

            bool isOneChecked = IsEEGChecked || 
                IsERPChecked || 
                IsFeedbackChecked || 
                IsNF64Checked;

            if (!isOneChecked)
            {
                ErrorMessage += _noCheckboxSelectedMessage;
            }
            
            IsApplyEnabled = isFilled && isOneChecked;
        }
        
        private bool _isValidEmail(string email)
        {
            var regex = new Regex(@"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$");
            return regex.IsMatch(email);
        }

        /// <summary>
        /// The background task sets this to true once the license-id check finishes, whatever its
        /// result.
        /// </summary>
        public bool LicenseActivationPopupBoxControlVMLoaded
        {
            get => _licenseActivationPopupBoxControlVMLoaded;
            set
            {
                _licenseActivationPopupBoxControlVMLoaded = value;
                RaisePropertyChanged(nameof(LicenseActivationPopupBoxControlVMLoaded));
            }
        }

        // Things immediately available
        private readonly ILicenseService _licenseService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Both messages begin with a space so they can be concatenated into one line.
        /// </summary>
        private const string _emptyTextBoxMessage = 
            " Please fill in all fields and provide a valid email.";
        private const string _noCheckboxSelectedMessage = 
            " Please choose at least one product (EEG, ERP, Feedback or NF64).";

        private string _firstName;
        private string _lastName;
        private string _email;
        private string _facilityName;

        private bool _isEEGChecked;
        private bool _isERPChecked;
        private bool _isFeedbackChecked;
        private bool _isNF64Checked;

        private bool _isApplyEnabled;

        private string _errorMessage;
        private bool _licenseActivationPopupBoxControlVMLoaded;
        private SubscriptionPeriod _selectedSubscriptionPeriod;

        #endregion

        #region Data Binding Properties

        /// <summary>
        /// Drives the expiration date in _sendGenerateLicenseRequest. _resetFields sets it to the
        /// first list entry, and the background check sets it again.
        /// </summary>
        public SubscriptionPeriod SelectedSubscriptionPeriod
        {
            get => _selectedSubscriptionPeriod;
            set
            {
                if (_selectedSubscriptionPeriod != value)
                {
                    _selectedSubscriptionPeriod = value;
                    RaisePropertyChanged(nameof(SelectedSubscriptionPeriod));
                }
            }
        }
        #endregion

        #region Constructor

        public LicenseActivationPopupBoxControlViewModel(
            ILicenseService licenceService,
            IMessageBoxService messageBoxService,
            IEventAggregator eventAggregator)
        {
            _messageBoxService = messageBoxService;
            _licenseService = licenceService;
            _eventAggregator = eventAggregator;

            WindowClosedCommand = new DelegateCommand(_closeApp);
            SendRequestCommand = new DelegateCommand(async () => await _sendGenerateLicenseRequest());

            // A mutable list is needed because the background task below may call RemoveAt(0) on
            // it.
            SubscriptionPeriods = Enum.GetValues(typeof(SubscriptionPeriod))
                .Cast<SubscriptionPeriod>()
                .ToList();

            // Runs the web check off the calling thread without awaiting it, so the constructor
            // continues to _resetFields while the request may still be running.
            Task.Run(async () =>
            {
                // A true result covers a successful lookup as well as any non-200 status or
                // exception. Any of these removes the first period in enum order.
                if (await _checkLicenseUIdExist())
                {
                    SubscriptionPeriods.RemoveAt(0);
                }

                LicenseActivationPopupBoxControlVMLoaded = true;
                // Reselects after the possible removal so the selection is an entry that is still
                // in the list.
                SelectedSubscriptionPeriod = SubscriptionPeriods.FirstOrDefault();
            });

            // Seeds the form from the license service. Changed fields validate as they are set,
            // and _resetFields ends with a final validation pass.
            _resetFields();
            // Overwrites what _resetFields computed, so the popup opens showing both prompts even
            // when the pre-filled fields would pass. IsApplyEnabled keeps its computed value.
            ErrorMessage = _emptyTextBoxMessage + _noCheckboxSelectedMessage;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the contact details from the license service, clears every product checkbox and
        /// selects the first period. The closing _updateIsApplyEnabled call is needed because
        /// setters skip validation when a value is unchanged, for example when the fields were
        /// already null and the checkboxes already false.
        /// </summary>
        private void _resetFields()
        {
            FirstName = _licenseService.FirstName;
            LastName = _licenseService.LastName;
            Email = _licenseService.Email;
            FacilityName = _licenseService.FacilityName;
            IsEEGChecked = false;
            IsERPChecked = false;
            IsFeedbackChecked = false;
            IsNF64Checked = false;
            SelectedSubscriptionPeriod = SubscriptionPeriods.FirstOrDefault();
            ErrorMessage = string.Empty;
            _updateIsApplyEnabled();
        }
        
        private async Task _sendGenerateLicenseRequest()
        {
            // Starts from the current time, so a period with no case below leaves the expiration
            // equal to the request time.
            DateTime expirationDate = DateTime.UtcNow;
            bool isTrial = false;

            switch (SelectedSubscriptionPeriod)
            {
                // Only Trial marks the request as a trial. It runs one calendar month, and
                // AddMonths clamps to the end of the month, so January 31 becomes the last day of
                // February.
                case SubscriptionPeriod.Trial:
                    isTrial = true;
                    expirationDate = DateTime.UtcNow.AddMonths(1);
                    break;
                case SubscriptionPeriod.OneYear:
                    expirationDate = DateTime.UtcNow.AddYears(1);
                    break;
                case SubscriptionPeriod.TwoYears:
                    expirationDate = DateTime.UtcNow.AddYears(2);
                    break;
                case SubscriptionPeriod.ThreeYears:
                    expirationDate = DateTime.UtcNow.AddYears(3);
                    break;
                case SubscriptionPeriod.FiveYears:
                    expirationDate = DateTime.UtcNow.AddYears(5);
                    break;
            }

            // Carries the form values, the chosen products and UTC timestamps for both expiration
            // and request time.
            var nordenixLicenseRequest = new NordenixLicenseRequestDto()
            {
                FirstName = FirstName,
                LastName = LastName,
                Email = Email,
                FacilityName = FacilityName,
                HasEeg = IsEEGChecked,
                HasErp = IsERPChecked,
                HasFeedback = IsFeedbackChecked,
                HasNF64 = IsNF64Checked,
                ExpirationDate = expirationDate,
                IsTrial = isTrial,
                RequestedDate = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Queries the license web API by license id and email. The base URL comes from the
        /// APIBaseUrl app setting, and the service's function key goes in the x-functions-key
        /// header. On HTTP 200 it returns the response's IsSuccessful flag. For any other status,
        /// or any exception, it returns true, logging the exception first.
        /// </summary>
        private async Task<bool> _checkLicenseUIdExist()
        {
            try
            {
                var client = new RestClient(ConfigurationManager.AppSettings["APIBaseUrl"]);
                var request = new RestRequest($"nordenixweblicense/getbyuseridandemail?userId={_licenseService.CommonLicenseUid}&email={_licenseService.Email}", Method.Get)
                    .AddHeader("x-functions-key", _licenseService.FunctionAccessKey)
                    .AddHeader("Accept", "application/json");

                // Execute is the synchronous RestSharp call, so the Task.Run thread blocks here
                // until the response arrives.
                var response = client.Execute(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return true;
                }

                // An empty or unreadable body raises an exception here or on the next line, and
                // the catch turns that into true.
                var json = JsonConvert.DeserializeObject<APIDataResponse<NordenixLicenseResponseDto>>(response.Content);

                return json.IsSuccessful;
            }
            catch (Exception e)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(e, "CheckLicenseUIdExistError");
                return true;
            }
        }
        
        private void _closeApp()
        {
            _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(
                new CommonInterComponentEventArgs { EventType = CommonInterComponentEventType.CloseApp });
        }

        #endregion
    }
}
