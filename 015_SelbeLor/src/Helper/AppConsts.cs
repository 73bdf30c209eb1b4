namespace SelbeLor.Helper
{
    /// <summary>
    /// These are key names for settings and subject fields, so renaming one breaks lookups of
    /// values that are already stored.
    /// </summary>
    public static class AppConsts
    {
        /// <summary>
        /// Settings key for the notch filter type.
        /// </summary>
        public static string SettingsNameForNotchType { get; } = "NotchType";
        public static string FirstNameForSubject { get; } = "FirstName";
        public static string MiddleNameForSubject { get; } = "MiddleName";
        public static string LastNameForSubject { get; } = "LastName";
        public static string DateOfBirthForSubject { get; } = "DateOfBirth";
        public static string InformationForSubject { get; } = "Information";

        /// <summary>
        /// Used to set library default band pass enabled.
        /// </summary>
        public static string SettingsNameForBandPass = "BandPassEnabled";

        /// <summary>
        /// Used to set library default band pass min value.
        /// </summary>
        public static string SettingsNameForFMin = "FMin";

        /// <summary>
        /// Used to set library default band pass max value.
        /// </summary>
        public static string SettingsNameForFMax = "FMax";
    }
}
