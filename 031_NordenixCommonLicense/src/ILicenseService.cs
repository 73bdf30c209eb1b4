/*
 * Defines the license contract: properties expose activation, expiry and suspension state,
 * facility contact details, folders and messages, and methods check features and access or call
 * the server asynchronously. The asynchronous methods return either a Result or an
 * AutoBindResultDto. Callers read state through the properties and change or refresh it through
 * the methods. The interface itself enforces no order of calls.
 */
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.License.Models.Dtos;
using Nordenix.Common.License.Models.Enums;
using System;
using System.Threading.Tasks;

namespace Nordenix.Common.License
{
    public interface ILicenseService
    {
        string LegacyControllerPath { get; }

        string NordenixWebLicenseControllerPath { get; }

        string NordenixWeblicenseSlotControllerPath { get; }

        string ApplicationName { get; }

        string CommonApplicationName { get; }

        bool IsLicenseActivated { get; }

        bool IsLicenseExpired { get; }

        bool IsSuspended { get; }

        string LicenseActivationMessage { get; }

        string CommonLicenseUid { get; }

        int FacilityId { get; }

        string FirstName { get; }

        string LastName { get; }

        string FacilityName { get; }

        string Email { get; }

        string LicenseCode { get; }

        string FacilityCode { get; }

        string AppLicenseFolder { get; }

        string NordenixCommonLicenseFolder { get; }

        DateTime? LicenseExpirationDate { get; }

        string ValidationMessage { get; }

        bool IsLicenseServerConnectionFailed { get; }

        bool IsFeatureEnabled { get; }

        string FunctionAccessKey { get; }

        /// <summary>
        /// Accepts one of the six LicenseFeatureType values.
        /// </summary>
        bool CheckFeatureEnabled(LicenseFeatureType licenseFeatureType);

        bool Activate(string activationCode);

        /// <summary>
        /// Takes the same cutOffDate as GetNotAllowedMessage, so a caller that denies access can
        /// get the matching message for that date.
        /// </summary>
        bool AllowAccessIfValid(DateTime cutOffDate);

        string GetNotAllowedMessage(DateTime cutOffDate);

        Task<Result> CheckLicense(string email);

        Task<Result> IsMachineBoundAsync(string email);


        /// <summary>
        /// Takes a slot id, email and OTP code, the same fields as VerifyBindingDto apart from the
        /// serial number.
        /// </summary>
        Task<Result> BindSlotAsync(int slotId, string email, string otpCode);



        /// <summary>
        /// Takes only the email. The two verify methods below then take the email and an OTP code,
        /// and return whether binding was automatic, an activation code and all slots.
        /// </summary>
        Task<Result> InitiateBindingAsync(string email);

        Task<AutoBindResultDto> VerifyAutoBindingAsync(string email, string otpCode);

        Task<AutoBindResultDto> VerifyAndDownloadLicenseAsync(string email, string otpCode);
    }
}
