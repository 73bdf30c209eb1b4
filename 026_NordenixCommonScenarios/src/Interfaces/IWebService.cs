/*
 * License checks: a plain allowed flag, and a decision to continue, close or request a license.
 */
using Nordenix.Common.Scenarios.Models.Enums;
using System.Threading.Tasks;

namespace Nordenix.Common.Scenarios.Interfaces
{
    public interface IWebService
    {
        Task<bool> CheckCommonLicense();

        Task<WebServiceResult> CheckLicense(bool showSendLicenseRequest);
    }
}
