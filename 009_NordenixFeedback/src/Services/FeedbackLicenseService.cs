/*
 * Adds the Neurofeedback feature to the shared license service. The constructor reads the API base
 * URL, function access key and key IV from app settings. IncreaseHitCount reports one more use of
 * the feature to the web license controller. It swallows every exception, so a failed report never
 * reaches the caller.
 */
using Nordenix.Common.License;
using Nordenix.Common.License.Models.Enums;
using RestSharp;
using System;
using System.Configuration;
using System.Threading.Tasks;

namespace Nordenix.Feedback.Services
{
    public class FeedbackLicenseService : LicenseServiceBase
    {
        #region Protected Actions

        protected override async Task IncreaseHitCount()
        {
            try
            {
                // Sends a GET to the increasefeedbackhitcount endpoint with the license and
                // facility codes in the query string. The function key goes in the x-functions-key
                // header, and JSON is asked for through Accept.
                var request = new RestRequest($"{NordenixWebLicenseControllerPath}/increasefeedbackhitcount?licenseCode={LicenseCode}&facilityCode={FacilityCode}", Method.Get)
                    .AddHeader("x-functions-key", FunctionAccessKey)
                    .AddHeader("Accept", "application/json");

                // The response is not read, so only an exception would show that the call failed.
                await Client.ExecuteAsync(request);
            }
            catch (Exception) { }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// If an app setting is missing, ConfigurationManager returns null for it, and that null
        /// goes to the base class as is.
        /// </summary>
        public FeedbackLicenseService(ILicenseLocator licenseLocator) : base(licenseLocator, 
            ConfigurationManager.AppSettings["APIBaseUrl"],
            LicenseFeatureType.Neurofeedback,
            ConfigurationManager.AppSettings["LicenseFunctionAccessKey"],
            ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"])
        {
        }

        #endregion
    }
}
