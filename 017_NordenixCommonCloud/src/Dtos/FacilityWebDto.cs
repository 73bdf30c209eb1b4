/*
 * Facility data with a comparison against a license request. Equals and GetDifferencesMessage
 * check the same four fields: FirstName, LastName, FacilityName and Email. So when Equals returns
 * false for a non-null request, the message names at least one mismatch. string.Equals compares
 * ordinally and is case-sensitive, and two nulls count as equal.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.Cloud.Dtos
{
    public class FacilityWebDto : IDto, IEquatable<NordenixLicenseRequestDto>
    {
        public string FacilityCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Joined on each read, and a null part becomes empty: FirstName "X" with a null LastName
        /// gives "X ".
        /// </summary>
        public string Name { get { return FirstName + " " + LastName; } }

        public string FacilityName { get; set; }

        public string Email { get; set; }

        public bool IsSuspended { get; set; }
        public double? AvailableCredits { get; set; }

        /// <summary>
        /// Returns at the first field that differs. FacilityCode, IsSuspended and AvailableCredits
        /// are not compared, and a null request is never equal.
        /// </summary>
        public bool Equals(NordenixLicenseRequestDto other)
        {
            if (other == null)
            {
                return false;
            }

            if (!string.Equals(FirstName, other.FirstName))
            {
                return false;
            }

            if (!string.Equals(LastName, other.LastName))
            {
                return false;
            }

            if (!string.Equals(FacilityName, other.FacilityName))
            {
                return false;
            }

            if (!string.Equals(Email, other.Email))
            {
                return false;
            }

            return true;
        }

        public string GetDifferencesMessage(NordenixLicenseRequestDto other)
        {
            if (other == null)
            {
                return "Request is null.";
            }

            // Each mismatch adds a line such as "existing: X - requested: Y " plus a newline. If
            // all four fields match, the result stays an empty string.
            var differencesDetected = string.Empty;
            if (!string.Equals(FirstName, other.FirstName))
            {
                differencesDetected += $"existing: {FirstName} - requested: {other.FirstName} {Environment.NewLine}";
            }

            if (!string.Equals(LastName, other.LastName))
            {
                differencesDetected += $"existing: {LastName} - requested: {other.LastName} {Environment.NewLine}";
            }

            if (!string.Equals(FacilityName, other.FacilityName))
            {
                differencesDetected += $"existing: {FacilityName} - requested: {other.FacilityName} {Environment.NewLine}";
            }

            if (!string.Equals(Email, other.Email))
            {
                differencesDetected += $"existing: {Email} - requested: {other.Email} {Environment.NewLine}";
            }

            return differencesDetected;
        }

        public override string ToString()
        {
            return $"{FirstName} {LastName}, {FacilityName}, {Email}";
        }
    }
}
