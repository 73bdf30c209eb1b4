namespace Zalbezo.Common.Services.Licensing.Enums
{
    /// <summary>
    /// Outcome of reading a licence; only LicenceOk lets a licence through. A licence that has not
    /// been read yet counts as Error.
    /// </summary>
    public enum LicenceStatus
    {
        Error,
        LicenceOk,
        LicenceVerificationFailed,
        SerialNumberValidationFailed,
        LicenceExpired
    }
}
