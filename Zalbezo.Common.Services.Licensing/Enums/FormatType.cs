namespace Zalbezo.Common.Services.Licensing.Enums
{
    /// <summary>
    /// How a licence property marked with ShowInLicenceInfoAttribute is shown.
    /// </summary>
    public enum FormatType
    {
        Undefined,
        DateFormat,
        DateTimeFormat,
        EnumDescription,
        Integer
    }
}
