/*
 * License service for the ERP feature that builds its base from app configuration values and
 * reports usage to a remote license endpoint. The constructor passes the API base URL, the ERP
 * feature type and the function access key and IV settings to the base class.
 */
using Nordenix.Common.License;
using RestSharp;
using System;
using System.Configuration;
using System.Threading.Tasks;
using Nordenix.Common.License.Models.Enums;

namespace SelbeLor.Services
{
    public class ERPLicenseService : LicenseServiceBase
    {
        /// <summary>
        /// Sends one request that carries the license and facility codes in the query string and
        /// the function key in a header; any exception is caught, so a failed request never reaches
        /// the caller.
        /// </summary>
        protected override async Task IncreaseHitCount()
        {
            try
            {
                var req = new RestRequest(NordenixWebLicenseControllerPath + $"/increaseerphitcount?licenseCode={LicenseCode}&facilityCode={FacilityCode}")
                        .AddHeader("x-functions-key", FunctionAccessKey)
                        .AddHeader("Accept", "application/json");
                await Client.ExecuteAsync(req);
            }
            catch (Exception) { }
        }

        public ERPLicenseService(ILicenseLocator licenseLocator) : base(licenseLocator, ConfigurationManager.AppSettings["APIBaseUrl"],
            LicenseFeatureType.ERP, ConfigurationManager.AppSettings["LicenseFunctionAccessKey"], ConfigurationManager.AppSettings["LicenseFunctionAccessKeyIV"]) { }
    }
}
