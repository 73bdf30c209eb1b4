using Zalbezo.Common.Services.Licensing.Enums;

namespace Zalbezo.Common.Services.Licensing.Models
{
    /// <summary>
    /// A licence as read: LicenseEntity is set only when the signature has verified.
    /// </summary>
    public class LicenceParsed
    {
        public LicenceValidated LicenceValidated { get; set; } = new LicenceValidated();

        public LicenseEntity LicenseEntity { get; set; }
    }

    public class LicenceValidated
    {
        public LicenceStatus LicenceStatus { get; set; }

        public string ValidationMessage { get; set; }
    }
}
