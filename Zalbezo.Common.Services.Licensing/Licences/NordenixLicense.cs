/*
 * Extends the created, duration and expiry fields of LicenseEntity with the holder's licence and
 * facility codes, e-mail, and one flag per program. Passed as licenceObjectType, it is the type
 * the verified licence JSON is read into. Each property is marked with ShowInLicenceInfo and the
 * label it is listed under.
 */
using Zalbezo.Common.Services.Licensing.Models;

namespace Zalbezo.Common.Services.Licensing.Licences
{
    /// <summary>
    /// The suite's licence: who holds it and which programs it enables.
    /// </summary>
    public class NordenixLicense : LicenseEntity
    {
        [ShowInLicenceInfo("Licence code")]
        public string LicenseCode { get; set; }

        [ShowInLicenceInfo("Facility code")]
        public string FacilityCode { get; set; }

        [ShowInLicenceInfo("E-mail")]
        public string FacilityEmail { get; set; }

        [ShowInLicenceInfo("EEG")]
        public bool HasEeg { get; set; }

        [ShowInLicenceInfo("ERP")]
        public bool HasErp { get; set; }

        [ShowInLicenceInfo("Neurofeedback")]
        public bool HasFeedback { get; set; }

        [ShowInLicenceInfo("NF64")]
        public bool HasNF64 { get; set; }
    }
}
