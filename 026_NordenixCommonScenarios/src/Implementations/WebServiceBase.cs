/*
 * Checks license status against a web API and turns the answer into a continue, close or
 * send-request decision, showing warning dialogs along the way. Online, CheckCommonLicense asks
 * the API; offline, the time tracker decides whether the 20-minute offline allowance has run out.
 * Failure handling leans toward allowing use: network errors, non-OK status codes and unsuccessful
 * API payloads all return true. Only a suspended license, an expired trial or a JSON
 * deserialization error returns false.
 */
using Nordenix.Common.License;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.Models.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Nordenix.Common.Scenarios.Implementations
{
    public class WebServiceBase : IWebService
    {
        readonly ITimeTracker _timeTrackingService;
        protected readonly ILicenseService LicenseService;
        readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Minutes of offline use allowed, passed to the time tracker's expiry check.
        /// </summary>
        const int DefaultNordenixLicenseOfflinePeriodMinutes = 20;

        public WebServiceBase(ILicenseService licenseService, ITimeTracker timeTracker, IMessageBoxService messageBoxService)
        {
            LicenseService = licenseService;
            _timeTrackingService = timeTracker;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Returns true when use is allowed. The query is chosen by which credentials exist: a
        /// license code wins, then an email, then the user id alone. For example, license code X
        /// with facility code F gives the base URL, then the web license path, then
        /// /isallowedwhenexpired?licenseCode=X&amp;facilityCode=F.
        /// </summary>
        public async Task<bool> CheckCommonLicense()
        {
            HttpClient client = new HttpClient();

            var userId = LicenseService.CommonLicenseUid;
            var email = LicenseService.Email;
            var licenseCode = LicenseService.LicenseCode;
            var facilityCode = LicenseService.FacilityCode;

            string baseUrl = ConfigurationManager.AppSettings["APIBaseUrl"];
            var url = baseUrl;
            if (!string.IsNullOrEmpty(licenseCode))
            {
                url += $"{LicenseService.NordenixWebLicenseControllerPath}/isallowedwhenexpired?licenseCode={licenseCode}&facilityCode={facilityCode}";
            }
            else if (!string.IsNullOrEmpty(email))
            {
                url += $"{LicenseService.LegacyControllerPath}/isallowedwhenexpiredbyuseridandemail?userId={userId}&email={email}";
            }
            else
            {
                url += LicenseService.LegacyControllerPath + $"/isallowedwhenexpired?userId=" + userId;
            }

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                // The API key travels in the x-functions-key header of every request.
                request.Headers.Add("x-functions-key", LicenseService.FunctionAccessKey);
                var response = await client.SendAsync(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var dataResponse = JsonConvert.DeserializeObject<APIDataResponse<IsAllowedWhenExpiredDto>>(await response.Content.ReadAsStringAsync());
                    // A payload marked unsuccessful is treated as allowed. A null deserialization
                    // result makes this line throw, and the general catch below then returns true.
                    if (!dataResponse.IsSuccessful)
                    {
                        return true;
                    }

                    else if (dataResponse.Data.IsSuspended)
                    {
                        return false;
                    }

                    else if (dataResponse.Data.IsTrial && dataResponse.Data.IsExpired)
                    {
                        return false;
                    }

                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // Unexpected status codes are logged without license details and use is still
                    // allowed.
                    await NordenixLogHelper.LogForDiagnosticsAsync(new Exception($"The API endpoint '{url}' returned an unexpected response code: {response.StatusCode}"), "NordenixLicense isallowedwhenexpired Error", throwInDebugMode: false, addLicenseInfo: false);
                    return true;
                }
            }
            catch (JsonSerializationException jsonEx)
            {
                try
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(jsonEx, "Rogue JsonSerializationException.", throwInDebugMode: false);
                }
                catch (Exception)
                {
                }
                return false;
            }
            catch (Exception ex)
            {
                try
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "An error occured while getting license by API. Check the EC2 instance.", throwInDebugMode: false, addLicenseInfo: false);
                }
                catch (Exception)
                {
                }
                return true;
            }
        }

        /// <summary>
        /// Defaults to Continue. Online, the offline timer is reset and a blocked license shows the
        /// warning: OK gives SendLicense, anything else gives Close. Offline, an expired allowance
        /// warns and gives Close, and the tracker is started in both offline cases so offline time
        /// keeps counting.
        /// </summary>
        public async Task<WebServiceResult> CheckLicense(bool showSendLicenseRequest)
        {
            WebServiceResult result = WebServiceResult.Continue;
            if (WebHelper.InternetAvailable())
            {
                _timeTrackingService.Reset();
                var licenseResult = await CheckCommonLicense();
                if (!licenseResult)
                {
                    var res = _showLicenseSuspendedWarningMessage(showSendLicenseRequest);
                    if (res == CustomDialogResults.OK)
                    {
                        result = WebServiceResult.SendLicense;
                    }
                    else
                    {
                        result = WebServiceResult.Close;
                    }
                }
            }
            else
            {
                if (_timeTrackingService.OfflineTimeLimitExpired(DefaultNordenixLicenseOfflinePeriodMinutes))
                {
                    _showOfflineTimeLimitWarningMessage();
                    result = WebServiceResult.Close;
                }
                _timeTrackingService.Start();
            }
            return result;
        }

        /// <summary>
        /// With showSendLicenseRequest, a two-button OK/Cancel dialog lets the caller choose a
        /// license request. Without it, only a warning is shown and Cancel is returned, which
        /// CheckLicense turns into Close.
        /// </summary>
        private CustomDialogResults _showLicenseSuspendedWarningMessage(bool showSendLicenseRequest)
        {
            if (showSendLicenseRequest)
            {
                return _messageBoxService.ShowOkCancel("Your license is not active. Please call 555-010-0199 or e-mail support@vendor.example for customer service.",
                    "License Warning", CustomDialogIcons.Warning, ["Send License Request", "Close"]);
            }
            else
            {
                _showWarningMessageAndShutDown("Your license is not active. Please call 555-010-0199 or e-mail support@vendor.example for customer service.");
                return CustomDialogResults.Cancel;
            }
        }

        private void _showOfflineTimeLimitWarningMessage()
        {
            _showWarningMessageAndShutDown("Your offline time limit has expired. Please connect to internet and restart the application!");
        }
        /// <summary>
        /// Only shows the warning; closing is left to the caller through the Close result.
        /// </summary>
        void _showWarningMessageAndShutDown(string message)
        {
            _messageBoxService.ShowWarning(message);
        }
    }
}
