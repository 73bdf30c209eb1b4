/*
 * Checks and maintains a machine-bound license by combining a signed local licence.lic file with a
 * web license API. The constructor decrypts the function key, loads the embedded certificate bytes
 * and derives the machine UID, then runs Initialize. Initialize parses the local file, may clean
 * up obsolete installs, queries the web license and re-activates when the server sends a new
 * activation code. Only after that is IsFeatureEnabled fixed. LicenseParsed and _nordenixLicense
 * are shared state: Activate and _setNordenixLicense replace them together, and the status
 * properties read them. The binding methods post to the slot endpoints and report through Result
 * objects or null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using FluentValidation.Results;
using Nordenix.Common.License.Models.Dtos;
using Zalbezo.Common.DataTypes.Exceptions;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.License.Models.Enums;
using Zalbezo.Common.Services.Licensing.Enums;
using Zalbezo.Common.Services.Licensing.Licences;
using Zalbezo.Common.Services.Licensing.Models;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.Controllers;
using Newtonsoft.Json;
using RestSharp;

namespace Nordenix.Common.License
{
    /// <summary>
    /// Common License Service
    /// </summary>
    public abstract class LicenseServiceBase : ILicenseService
    {
        /// <summary>
        /// Api to update license
        /// </summary>
        public string LegacyControllerPath => @"/nordenixlicense";
        
        /// <summary>
        /// Base path for the web license lookups that Initialize and CheckLicense build query
        /// strings onto.
        /// </summary>
        public string NordenixWebLicenseControllerPath => "/weblicense";
        /// <summary>
        /// Base path for the binding endpoints that the slot methods below post to.
        /// </summary>
        public string NordenixWeblicenseSlotControllerPath => "/weblicenseslot";
        
        public string AppLicenseFolder => _licenseLocator.AppLicenseFolder;

        /// <summary>
        /// Folder that holds licence.lic; Initialize, _setNordenixLicense and Activate all build
        /// the same file path from it.
        /// </summary>
        public string NordenixCommonLicenseFolder => Path.Combine(BaseAppResourcesController.CommonFolder, "License");
        public string ApplicationName => _licenseLocator.ApplicationName;

        public string CommonApplicationName => _licenseLocator.CommonApplicationName;

        /// <summary>
        /// Set once in the constructor after Initialize, so it reflects whichever license
        /// Initialize left in place and does not change if Activate is called later.
        /// </summary>
        public bool IsFeatureEnabled { get; }
        
        public string FunctionAccessKey { get; }

        /// <summary>
        /// Check if the license is activated (Not Expired)
        /// </summary>
        public bool IsLicenseActivated
        {
            get
            {
                // When the machine UID equals this fixed value, the license is never reported as
                // activated, whatever the parsed status says.
                if (CommonLicenseUid == @"13Q2QDP-TMS3FB-1VY7N3Z-T6EA0A")

                    return false;

                // With no local license the parsed status alone decides; with one, the license
                // must also cover the feature type given to the constructor.
                if (_nordenixLicense == null)
                    return LicenseParsed.LicenceValidated.LicenceStatus == LicenceStatus.LicenceOk;

                return IsFeatureEnabled && LicenseParsed.LicenceValidated.LicenceStatus == LicenceStatus.LicenceOk;
            }
        }

        protected virtual Task IncreaseHitCount()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Check if license is still valid based on date and parameters
        /// Date check is based from Internet and license dates
        /// </summary>
        public bool IsLicenseExpired
        {
            get
            {
                // Anything not activated counts as expired, so the date check below only runs for
                // an activated license.
                if(!IsLicenseActivated)
                    return true;

                if(_nordenixLicense == null)
                    return true;

                // The local clock is the fallback; the network date replaces it whenever
                // GetDateTimeFromNet returns a value.
                var currentTime = DateTime.Now;

                var networkTime = GetDateTimeFromNet();

                if (networkTime.HasValue)
                    currentTime = networkTime.Value;

                // A MinValue expiration is derived once and written back onto the cached license
                // as creation time plus DurationInMonths. For example, a license created in March
                // with 12 months expires in March of the next year. A null license entity throws
                // LicenceException instead.
                if (_nordenixLicense.ExpirationDate == DateTime.MinValue)
                    _nordenixLicense.ExpirationDate =
                        LicenseParsed.LicenseEntity?.CreateDateTime.AddMonths(LicenseParsed.LicenseEntity
                            .DurationInMonths) ?? throw new LicenceException("Unknown licence entity");

                // Only a time strictly later than the expiration counts as expired; the exact
                // expiration instant is still valid.
                return currentTime > _nordenixLicense.ExpirationDate;
            }
        }

        /// <summary>
        /// Set license  activation message
        /// </summary>
        public string LicenseActivationMessage
        {
            get
            {
                // Not-activated is checked first, so the expired message appears only for a
                // license that is activated.
                if (!IsLicenseActivated)
                    return "Please acquire a licence";
               
                return IsLicenseExpired ? "Your licence has expired. Please update your licence" : "Activated";
            }
        }
        
        /// <summary>
        /// Check if the license can't be verified due to no internet connection or the service is unreachable
        /// </summary>
        public bool IsLicenseServerConnectionFailed { get; private set; }

        /// <summary>
        /// The message returned from the license server
        /// </summary>
        public string ValidationMessage => LicenseParsed.LicenceValidated.ValidationMessage;

        /// <summary>
        /// Machine UID generated from CommonApplicationName in the constructor; every server
        /// request identifies this device by it.
        /// </summary>
        public string CommonLicenseUid { get; }
        
        /// <summary>
        /// Set to true by Initialize when the web license has no activation code.
        /// </summary>
        public bool IsSuspended { get; set; }

        /// <summary>
        /// NF License Expiration Date
        /// </summary>
        public DateTime? LicenseExpirationDate => LicenseParsed.LicenseEntity?.ExpirationDate;

        #region Web Data Properties

        /// <summary>
        /// Stays -1, and the other web fields stay null, until Initialize gets a web license that
        /// passes the device and email checks.
        /// </summary>
        private int _facilityId = -1;
        private string _firstName;
        private string _lastName;
        private string _facilityName;         
        private string _email;
        private string _licenseCode;
        private string _facilityCode;

        public int FacilityId => _facilityId;
        public string FirstName => _firstName;
        public string LastName => _lastName;
        public string FacilityName => _facilityName;
        public string Email => _email;
        public string LicenseCode => _licenseCode;
        public string FacilityCode => _facilityCode;

        #endregion Web Data Properties

        #region Protected members

        /// <summary>
        /// Base URL the single RestClient is built on; all request paths below are relative to it.
        /// </summary>
        protected readonly string ApiBaseUrl;
        protected readonly RestClient Client;

        private LicenseFeatureType _featureType;
        /// <summary>
        /// Result of the latest parse. _setNordenixLicense and Activate replace it, and Initialize
        /// writes status and messages onto it directly.
        /// </summary>
        protected LicenceParsed LicenseParsed;

        /// <summary>
        /// Certificate bytes read from the embedded resource; every parse of a license string is
        /// checked against them.
        /// </summary>
        private readonly byte[] _commonCertificatePublicKeyData;
        /// <summary>
        /// Parsed license entity cast to NordenixLicense. It is null when no valid local license
        /// exists or when Initialize rejected the device or email.
        /// </summary>
        protected NordenixLicense _nordenixLicense;
        private readonly ILicenseLocator _licenseLocator;
        private bool _hitCountIncreased;

        #endregion Protected members

        /// <summary>
        /// Order matters here. The locator must be set before the resource name is read, and the
        /// certificate, UID and empty LicenseParsed must exist before Initialize parses files and
        /// sends requests.
        /// </summary>
        public LicenseServiceBase(ILicenseLocator licenseLocator, string apiBaseUrl, LicenseFeatureType licenseFeatureType,
            string licenseFunctionAccessKey, string licenseFunctionAccessKeyIv)
        {
            _licenseLocator = licenseLocator;
            ApiBaseUrl = apiBaseUrl;
            Client = new RestClient(ApiBaseUrl);
            _featureType = licenseFeatureType;
            // The key arrives encrypted and is decrypted with the given IV; the result is sent as
            // the x-functions-key header on each request.
            FunctionAccessKey = CryptographyHelper.Decrypt(licenseFunctionAccessKey, licenseFunctionAccessKeyIv);
            var assembly = Assembly.GetExecutingAssembly();
            using (var ms = new MemoryStream())
            {
                // If the resource is missing, the null-conditional skips the copy and the key data
                // stays an empty array.
                assembly.GetManifestResourceStream(_licenseLocator.CommonCertificateResource)?.CopyTo(ms);
                _commonCertificatePublicKeyData = ms.ToArray();
            }

            CommonLicenseUid = LicenceHandler.GenerateUid(CommonApplicationName);

            // Gives Initialize an object to record status and messages on before any file has been
            // parsed.
            LicenseParsed = new LicenceParsed();

            Initialize();
            // Evaluated after Initialize, so it sees the license that Initialize kept, replaced or
            // cleared.
            IsFeatureEnabled = CheckFeatureEnabled(_featureType);
        }

        /// <summary>
        /// Get License Information from Web using license key as reference
        /// </summary>
        protected virtual async void Initialize()
        {
            // The local file is parsed before any network check, so an offline machine keeps its
            // last verified license; the steps below overwrite it only when the server answers.
            var licenseFile = Path.Combine(NordenixCommonLicenseFolder, "licence.lic");

            if (File.Exists(licenseFile))
            {
                _setNordenixLicense();

                // Uses the file's creation time, so cleanup waits on when the file was first
                // created, not on later rewrites.
                var creationDate = File.GetCreationTime(licenseFile);

                //obsolete apps are only removed once the licence file is older than 7 days
                if (creationDate.AddDays(7) < DateTime.Now)
                {
                    // The helper contains no await, so its task is already complete and Initialize
                    // continues without yielding back to the constructor.
                    await _uninstallObsoleteAppsAndFolders();
                }
            }

            // When offline, the local parse is kept and only the message and the connection flag
            // change.
            if (!WebHelper.InternetAvailable())
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "Unable to verify the license. The user might be offline or the server is currently unreachable. ";
                IsLicenseServerConnectionFailed = true;

                return;
            }

            // Nothing more can be checked without a local license, because the lookup keys come
            // from it.
            if (_nordenixLicense == null)
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "Your copy of this application is not activated.";
                return;
            }
            
            RestRequest request = null;
            // The lookup key depends on what the local license holds. A license code (with its
            // facility code) is tried first, then the facility email with the machine UID, and
            // otherwise the legacy path by UID alone.
            if (!string.IsNullOrEmpty(_nordenixLicense.LicenseCode))
            {
                request = new RestRequest(
                    NordenixWebLicenseControllerPath + $"/getbylicensecodeandfacilitycode?licenseCode={_nordenixLicense.LicenseCode}&facilityCode={_nordenixLicense.FacilityCode}",
                    Method.Get);
            }
            else if (!string.IsNullOrEmpty(_nordenixLicense.FacilityEmail))
            {
                request = new RestRequest(
                    NordenixWebLicenseControllerPath + $"/getbyserialnumberandemail?serialNumber={CommonLicenseUid}&email={_nordenixLicense.FacilityEmail}",
                    Method.Get);
            }
            else
            {
                request = new RestRequest(LegacyControllerPath + $"/getbyuserid/{CommonLicenseUid}",
                    Method.Get);
            }

            request.AddHeader("x-functions-key", FunctionAccessKey);
            request.AddHeader("Accept", "application/json");

            // Sent synchronously, unlike the binding methods, which use ExecuteAsync.
            var licenseResponse = Client.Execute(request);

            // Any non-OK status is treated like an unreachable server; the local parse and its
            // status are left unchanged.
            if (licenseResponse.StatusCode != HttpStatusCode.OK)
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "Your copy of this application is not activated Status Code: " + licenseResponse.StatusCode;
                IsLicenseServerConnectionFailed = true;
                return;
            }

            var data =
                JsonConvert.DeserializeObject<APIDataResponse<NordenixLicenseResponseDto>>(licenseResponse
                    .Content);

            // A response that reports failure downgrades the status to Error but keeps the local
            // license object.
            if (!data.IsSuccessful)
            {
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                LicenseParsed.LicenceValidated.ValidationMessage = "Your copy of this application is not activated.";
                return;
            }

            var webLicense = data.Data;

            if (webLicense == null)
            {
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                return;
            }

            // A null serial list skips the device check. A list without this machine's UID clears
            // both the parsed entity and the cached license, so later expiry checks report
            // expired.
            if (webLicense.SerialNumbers != null && !webLicense.SerialNumbers.Contains(CommonLicenseUid))
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "This device is not authorized to use this license. To continue, please rebind this machine.";
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                LicenseParsed.LicenseEntity = null;
                _nordenixLicense = null;
                return;
            }

            // Checked only when the local license carries an email. string.Equals here is ordinal
            // and case-sensitive, so a difference in letter case also counts as a mismatch.
            if (!string.IsNullOrEmpty(_nordenixLicense.FacilityEmail) &&
                !string.Equals(webLicense.Email, _nordenixLicense.FacilityEmail))
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "Email does not match the license. Please rebind this machine.";
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                LicenseParsed.LicenseEntity = null;
                _nordenixLicense = null;
                return;
            }

            // Web data is copied only after both checks pass.
            _facilityId = webLicense.FacilityId;
            _firstName = webLicense.FirstName;
            _lastName = webLicense.LastName;
            _facilityName = webLicense.FacilityName;
            _email = webLicense.Email;
            _licenseCode = webLicense.LicenseCode;
            _facilityCode = webLicense.FacilityCode;

            // The returned task is not awaited; the base implementation completes at once, and
            // derived classes can override it.
            IncreaseHitCount();

            var activationCode = webLicense.ActivationCode;
                
            // An empty activation code marks the subscription suspended; the local license stays
            // cached, but its status becomes Error.
            if (string.IsNullOrEmpty(activationCode))
            {
                LicenseParsed.LicenceValidated.ValidationMessage = "Your subscription is suspended. Call Support...";
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                IsSuspended = true;
                return;
            }

            // When the response equals the cached license, by whatever Equals the DTO type
            // defines, the local file is kept and no activation happens.
            if (webLicense.Equals(_nordenixLicense))
                return;

            // Activate validates and stores the new code. On failure the earlier file and cached
            // license remain, but the status is set to Error.
            if (!Activate(activationCode))
            {
                LicenseParsed.LicenceValidated.LicenceStatus = LicenceStatus.Error;
                return;
            }
            
            // Re-reads the file that Activate just wrote, so LicenseParsed again matches what is
            // on disk.
            _setNordenixLicense();
        }

        #region License Maintenance

        /// <summary>
        /// Runs the folder's Update.exe with --uninstall when it exists, then deletes the folder
        /// recursively. Any exception is caught and ignored, so a failed uninstall step also skips
        /// the delete.
        /// </summary>
        private void _uninstallSquirrelApplication(string installationDirectory)
        {
            try
            {
                var updateExe = Path.Combine(installationDirectory, "Update.exe");

                if (File.Exists(updateExe))
                {
                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName = updateExe,
                            Arguments = "--uninstall",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            CreateNoWindow = true
                        }
                    };

                    process.Start();
                    // Output is read to the end before WaitForExit, so the child cannot stall on a
                    // full redirected output pipe.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }

                Directory.Delete(installationDirectory, true);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Removes three app installs through _uninstallSquirrelApplication, then deletes seven
        /// data folders under LocalApplicationData. Each delete has its own try block, so one
        /// failure does not stop the rest, and absent folders are skipped.
        /// </summary>
        private async Task _uninstallObsoleteAppsAndFolders()
        {
            var eegApp = "MelroTor";
            var eegInstallationDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), eegApp);
            
            if (Directory.Exists(eegInstallationDirectory))
            {
                _uninstallSquirrelApplication(eegInstallationDirectory);
            }
            
            var acqApp = "MelroTor-Acquisition";
            var acqDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), acqApp);
            
            if (Directory.Exists(acqDirectory))
            {
                _uninstallSquirrelApplication(acqDirectory);
            }
            
            var erpApp = "SelbeLor";
            var erpDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), erpApp);
            
            if (Directory.Exists(erpDirectory))
            {
                _uninstallSquirrelApplication(erpDirectory);
            }


            // From here the same variable is reused for each data folder name in turn.
            var melroTorDevDirectory = GetLocalApplicationDataFolder("MelroTorDev");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }

            melroTorDevDirectory = GetLocalApplicationDataFolder("MelroTorLicense");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            
            melroTorDevDirectory = GetLocalApplicationDataFolder("MelroTorReport");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            
            melroTorDevDirectory = GetLocalApplicationDataFolder("SelbeLorLicence");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            
            melroTorDevDirectory = GetLocalApplicationDataFolder("NordenixLicense");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            
            melroTorDevDirectory = GetLocalApplicationDataFolder("NFEEGSplashScreen");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }

            melroTorDevDirectory = GetLocalApplicationDataFolder("Nordenix_Suite");

            if (Directory.Exists(melroTorDevDirectory))
            {
                try
                {
                    Directory.Delete(melroTorDevDirectory, true);
                }
                catch (Exception)
                {
                }
            }
        }

        
        #endregion

        /// <summary>
        /// Reads and parses licence.lic with the embedded certificate, replacing both shared
        /// fields. File.ReadAllText throws if the file is missing, and the cast yields null when
        /// the parse produced no entity.
        /// </summary>
        private void _setNordenixLicense()
        {
            LicenseParsed =
                LicenceHandler.ParseLicenceFromBase64String(typeof(NordenixLicense), File.ReadAllText(Path.Combine(NordenixCommonLicenseFolder, "licence.lic")), _commonCertificatePublicKeyData);
            
            _nordenixLicense = (NordenixLicense)LicenseParsed.LicenseEntity;
        }

        /// <summary>
        /// Looks up the web license by machine UID and the given email and activates its code.
        /// Unlike Initialize, it performs no device-list or email comparison. An HTTP failure is
        /// reported in Exception, while a rejected or suspended license is reported in Information.
        /// </summary>
        public async Task<Result> CheckLicense(string email)
        {
            var result = new Result();
            // Both query values are URL-escaped here, whereas the Initialize requests insert them
            // as they are.
            var request = new RestRequest(
                NordenixWebLicenseControllerPath + $"/getbyserialnumberandemail?serialNumber={Uri.EscapeDataString(CommonLicenseUid)}&email={Uri.EscapeDataString(email)}",
                Method.Get);

            request.AddHeader("x-functions-key", FunctionAccessKey);

            request.AddHeader("Accept", "application/json");

            var licenseResponse = await Client.ExecuteAsync(request);

            if (licenseResponse.StatusCode != HttpStatusCode.OK)
            {
                result.Exception = new Exception("Unexpected error status code: " + licenseResponse.StatusCode);
                return result;
            }

            var data =
                JsonConvert.DeserializeObject<APIDataResponse<NordenixLicenseResponseDto>>(licenseResponse
                    .Content);

            // A null body, a failed flag and empty data all give the same not-activated message.
            if (data?.IsSuccessful != true || data.Data == null)
            {
                result.Information =  "Your copy of this application is not activated.";
                return result;
            }

            var webLicense = data.Data;

            if (string.IsNullOrEmpty(webLicense.ActivationCode))
            {
                result.Information =  "Your subscription is suspended. Call Support...";
                return result;
            }

            if (!Activate(webLicense.ActivationCode))
            {
                result.Information = "Your copy of this application is not activated.";
                return result;
            }
            
            _setNordenixLicense();
            
            result.IsSuccessful = true;
            return result;
        }

        /// <summary>
        /// Asks the slot endpoint whether this machine UID is bound for the email. IsSuccessful
        /// carries the server's boolean, so false means either not bound or a failed call;
        /// Exception or Information tells the two apart.
        /// </summary>
        public async Task<Result> IsMachineBoundAsync(string email)
        {
            var result = new Result();
            var body = JsonConvert.SerializeObject(new InitiateBindingDto
            {
                Email = email,
                SerialNumber = CommonLicenseUid
            });

            var request = new RestRequest(
                NordenixWeblicenseSlotControllerPath + $"/isbound",
                Method.Post);

            request.AddHeader("x-functions-key", FunctionAccessKey);

            request.AddHeader("Accept", "application/json");
            request.AddStringBody(body, DataFormat.Json);

            var licenseResponse = await Client.ExecuteAsync(request);

            if (licenseResponse.StatusCode != HttpStatusCode.OK)
            {
                result.Exception = new Exception("Unexpected error status code: " + licenseResponse.StatusCode);
                return result;
            }

            var data =
                JsonConvert.DeserializeObject<APIDataResponse<bool>>(licenseResponse.Content);

            if (data?.IsSuccessful != true)
            {
                result.Information =  "Unable to verify the license binding.";
                return result;
            }

            result.IsSuccessful = data.Data;
            
            return result;
        }

        /// <summary>
        /// Posts the slot, email, machine UID and OTP to bindverify. An OTP without an email is
        /// refused locally before any request, while an empty email with no OTP is sent as it is.
        /// </summary>
        public async Task<Result> BindSlotAsync(int slotId, string email, string otpCode)
        {
            var result = new Result();

            if (string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(otpCode))
            {
                result.Information = "email is required for otp Code binding";
                return result;
            }
            
            var body = JsonConvert.SerializeObject(new VerifyBindingDto
            {
                SlotId = slotId,
                Email = email,
                SerialNumber = CommonLicenseUid,
                OtpCode = otpCode
            });

            var request = new RestRequest(
                NordenixWeblicenseSlotControllerPath + $"/bindverify",
                Method.Post);
        
            request.AddHeader("x-functions-key", FunctionAccessKey);
        
            request.AddHeader("Accept", "application/json");
            
            request.AddStringBody(body, DataFormat.Json);
        
            var licenseResponse = await Client.ExecuteAsync(request);
        
            if (licenseResponse.StatusCode != HttpStatusCode.OK)
            {
                // Unlike IsMachineBoundAsync, an HTTP failure here is reported in Information, not
                // Exception.
                result.Information = $"Unexpected error status code: {licenseResponse.StatusCode}";
                return result;
            }

            var data = JsonConvert.DeserializeObject<APIResponse>(licenseResponse.Content);
        
            if (!data.IsSuccessful)
            {
                // The server's own failure text is passed through to the caller.
                result.Information = data.ExceptionMessage;
                return result;
            }
            
            result.IsSuccessful = true;
            return result;
        }
        
        /// <summary>
        /// Posts the email and machine UID to bindinitiate and reports success or the server's
        /// failure text, with the same result handling as BindSlotAsync.
        /// </summary>
        public async Task<Result> InitiateBindingAsync(string email)
        {
            var result = new Result();
            var body = JsonConvert.SerializeObject(new InitiateBindingDto
            {
                Email = email,
                SerialNumber = CommonLicenseUid
            });

            var request = new RestRequest(
                NordenixWeblicenseSlotControllerPath + $"/bindinitiate",
                Method.Post);
        
            request.AddHeader("x-functions-key", FunctionAccessKey);
        
            request.AddHeader("Accept", "application/json");
            request.AddStringBody(body, DataFormat.Json);
        
            var licenseResponse = await Client.ExecuteAsync(request);
        
            if (licenseResponse.StatusCode != HttpStatusCode.OK)
            {
                result.Information = $"Unexpected error: {licenseResponse.StatusCode}";
                return result;
            }

            var data = JsonConvert.DeserializeObject<APIResponse>(licenseResponse.Content);
        
            if (!data.IsSuccessful)
            {
                result.Information =  data.ExceptionMessage;
                return result;
            }
            
            result.IsSuccessful = true;
            return result;
        }
        
        /// <summary>
        /// Returns the server's AutoBindResultDto, or null for a non-OK status, a null body or a
        /// failed flag, so callers cannot tell these cases apart. Nothing is activated or written
        /// locally here.
        /// </summary>
        public async Task<AutoBindResultDto> VerifyAutoBindingAsync(string email, string otpCode)
        {
            var body = JsonConvert.SerializeObject(new VerifyAutoBindingDto
            {
                Email = email,
                SerialNumber = CommonLicenseUid,
                OtpCode = otpCode
            });

            var request = new RestRequest(
                NordenixWeblicenseSlotControllerPath + "/autobindverify",
                Method.Post);

            request.AddHeader("x-functions-key", FunctionAccessKey);
            request.AddHeader("Accept", "application/json");
            request.AddStringBody(body, DataFormat.Json);

            var licenseResponse = await Client.ExecuteAsync(request);

            if (licenseResponse.StatusCode != HttpStatusCode.OK)
                return null;

            var data = JsonConvert.DeserializeObject<APIDataResponse<AutoBindResultDto>>(licenseResponse.Content);

            return data?.IsSuccessful == true ? data.Data : null;
        }

        /// <summary>
        /// Same body and null handling as VerifyAutoBindingAsync, but posted to verifyanddownload;
        /// the returned DTO is handed back without activating anything locally.
        /// </summary>
        public async Task<AutoBindResultDto> VerifyAndDownloadLicenseAsync(string email, string otpCode)
        {
            var body = JsonConvert.SerializeObject(new VerifyAutoBindingDto
            {
                Email = email,
                SerialNumber = CommonLicenseUid,
                OtpCode = otpCode
            });

            var request = new RestRequest(
                NordenixWeblicenseSlotControllerPath + "/verifyanddownload",
                Method.Post);

            request.AddHeader("x-functions-key", FunctionAccessKey);
            request.AddHeader("Accept", "application/json");
            request.AddStringBody(body, DataFormat.Json);

            var licenseResponse = await Client.ExecuteAsync(request);

            if (licenseResponse.StatusCode != HttpStatusCode.OK)
                return null;

            var data = JsonConvert.DeserializeObject<APIDataResponse<AutoBindResultDto>>(licenseResponse.Content);

            return data?.IsSuccessful == true ? data.Data : null;
        }

        /// <summary>
        /// Parses and validates the code before touching disk, and only a code with LicenceOk
        /// status is written. Any exception is printed and returns false, leaving the shared fields
        /// unchanged.
        /// </summary>
        public bool Activate(string activationCode)
        {
            try
            {
                var licenceParsed = LicenceHandler.ParseLicenceFromBase64String(typeof(NordenixLicense), activationCode,
                    _commonCertificatePublicKeyData); 

                if (licenceParsed.LicenceValidated.LicenceStatus != LicenceStatus.LicenceOk)
                    return false;

                //Write to text file
                var licensingFolder = NordenixCommonLicenseFolder;
                var licenseFilePath = Path.Combine(licensingFolder, "licence.lic");
                var licenseFileTempPath = licenseFilePath + ".tmp";

                if (!Directory.Exists(licensingFolder))
                {
                    Directory.CreateDirectory(licensingFolder);
                }

                // Writing to a .tmp file first and then swapping it in means the existing
                // licence.lic is never left half-written. File.Replace is called with no backup
                // file.
                File.WriteAllText(licenseFileTempPath, activationCode);

                if (File.Exists(licenseFilePath))
                {
                    File.Replace(licenseFileTempPath, licenseFilePath, null);
                }
                else
                {
                    File.Move(licenseFileTempPath, licenseFilePath);
                }

                // The shared fields are updated only after the file is in place, so memory and
                // disk stay in step.
                LicenseParsed = licenceParsed;
                _nordenixLicense = ((NordenixLicense) LicenseParsed.LicenseEntity);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return false;
        }

        /// <summary>
        /// With no cached license, every feature is off. Suite and Assessment are on for any
        /// license, the other listed types follow their matching flag, and an unlisted type stays
        /// false.
        /// </summary>
        public bool CheckFeatureEnabled(LicenseFeatureType licenseFeatureType)
        {
            if (_nordenixLicense == null)
                return false;

            var enable = false;
            switch (licenseFeatureType)
            {
                case LicenseFeatureType.Suite:
                    enable = true;
                    break;
                case LicenseFeatureType.EEG:
                    enable = _nordenixLicense.HasEeg;
                    break;
                case LicenseFeatureType.ERP:
                    enable = _nordenixLicense.HasErp;
                    break;
                case LicenseFeatureType.Neurofeedback:
                    enable = _nordenixLicense.HasFeedback;
                    break;
                case LicenseFeatureType.Assessment:
                    enable = true;
                    break;
                case LicenseFeatureType.NF64:
                    enable = _nordenixLicense.HasNF64;
                    break;
                default:
                    break;
            }

            return enable;

        }

        /// <summary>
        /// Returns the HTTP Date header of the InternetCheckUrl host, or null on any failure,
        /// including a missing setting, a timeout after 5000 ms or an unparseable header.
        /// </summary>
        protected DateTime? GetDateTimeFromNet()
        {
            try
            {
                WebRequest request = null;
                request = WebRequest.Create(ConfigurationManager.AppSettings["InternetCheckUrl"]);
                request.Timeout = 5000;

                // AssumeUniversal without AdjustToUniversal converts the GMT time to local time,
                // so it compares directly with DateTime.Now in IsLicenseExpired.
                using (var response = request.GetResponse())
                {
                    //get today's date from the host that the InternetCheckUrl setting names
                    return DateTime.ParseExact(response.Headers["date"],"ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                        CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.AssumeUniversal);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the expiration is strictly after the cut-off. An expiration still at
        /// MinValue, because IsLicenseExpired has not derived it yet, always gives false.
        /// </summary>
        public bool AllowAccessIfValid(DateTime cutOffDate)
        {
            if(_nordenixLicense == null)
                return false;
            
            return _nordenixLicense.ExpirationDate > cutOffDate;
        }

        /// <summary>
        /// Appends the cached license's expiration date when one exists; otherwise it asks for an
        /// unexpired licence.
        /// </summary>
        public string GetNotAllowedMessage(DateTime cutOffDate)
        {
            var info = "This feature is available after " + cutOffDate.ToShortDateString() + ". ";

            if (_nordenixLicense != null)
                info += "Your license has been expired on " +
                        _nordenixLicense.ExpirationDate.ToShortDateString() +
                        ". Please use the Activate/Purchase License on the NF-Suite Main menu to request a license extension.";
            else info += "You need an unexpired licence for this feature";

            return info;

        }

        /// <summary>
        /// Used by the cleanup code to build paths under the user's LocalApplicationData folder.
        /// </summary>
        internal static string GetLocalApplicationDataFolder(string folderName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folderName);
        }
    }
}
