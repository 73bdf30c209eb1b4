/*
 * Supplies the EEG licence service on top of LicenseServiceBase. It passes the base class the EEG
 * feature type and three values read from app settings, and overrides the hit-count step with a
 * REST call.
 */
using Nordenix.Common.License;
using Nordenix.Common.License.Models.Enums;
using RestSharp;
using System;
using System.Configuration;
using System.Threading.Tasks;

namespace MelroTor.Presenter.Licensing
{
    public class EEGLicenseService : LicenseServiceBase
    {
        protected override async Task IncreaseHitCount()
        {
            // Any exception is caught and discarded, so a failed call never reaches the caller.
            try
            {
                // Licence and facility codes travel as query parameters with a function-key
                // header, and the response is not inspected.
                var request = new RestRequest($"{NordenixWebLicenseControllerPath}/increaseeeghitcount?licenseCode={LicenseCode}&facilityCode={FacilityCode}")
                    .AddHeader("x-functions-key", FunctionAccessKey)
                    .AddHeader("Accept", "application/json");

                await Client.ExecuteAsync(request);
            }
            catch (Exception) { }

        }


        public EEGLicenseService(ILicenseLocator licenseLocator)
            : base(licenseLocator, ConfigurationManager.AppSettings["APIBaseUrl"], LicenseFeatureType.EEG, ConfigurationManager.AppSettings["LicenseFunctionAccessKey"], ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"])
        {
        }
    }
}
