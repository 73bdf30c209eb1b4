using System;
using System.Linq;

namespace Nordenix.Report
{
    /// <summary>
    /// Holds clinician (front desk person) related information that is shown
    /// at cover page and footer of every report page.
    /// </summary>
    public class ClinicianInformation
    {
        /// <summary>
        /// Name of the clinician
        /// </summary>
        public string Name { get; set; }

        public string LastName { get; set; }

        public string LicenseInfo { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// Holds address information (street, city, province)
        /// </summary>
        public string AddressLine1 { get; set; }

        /// <summary>
        /// Holds address information (zip)
        /// </summary>
        public string AddressLine2 { get; set; }

        /// <summary>
        /// Builds placeholder clinician details so the cover page and footer always have text.
        /// Every call returns a new instance, so callers can change it safely.
        /// </summary>
        public static ClinicianInformation GetADummyClinicianInformation()
        {
            return new ClinicianInformation
            {
                Name = "Unknown",
                LastName = "Unknown",
                AddressLine1 = $"{"1234 Main Street, City, zip code"}",
                AddressLine2 = string.Empty,
                Fax = $"{"xxx-xxx-xxxx"}",
                Phone = $"{"xxx-xxx-xxxx"}",
                Email = $"{"xxxxxxx@xxxx.com"}",
                LicenseInfo = $"{"License ID: xxxx.xxxxx"}",
            };
        }

        /// <summary>
        /// Given a full-name (at most two words assumed), creates a dummy
        /// clinician information.
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static ClinicianInformation GetADummyClinicianInformation(string fullName)
        {
            // Starts from the placeholder so that any field the name does not fill keeps its
            // value.
            var info = GetADummyClinicianInformation();
            // A null, empty or blank name returns the full placeholder, with both names "Unknown".
            if (string.IsNullOrWhiteSpace(fullName)) return info;

            fullName = fullName.Trim();

            // Split on spaces only; RemoveEmptyEntries turns repeated spaces into a single break.
            var tokens = fullName.Split(new[] {' '},
                StringSplitOptions.RemoveEmptyEntries);
            var wordCount = tokens.Length;
            if (wordCount == 0) return info;

            // Report designer will have to edit twice probably, therefore
            // we use the last word as the last name, and rest as the first name.

            info.LastName = tokens[wordCount - 1];
            // All words before the last become the first name. For "Ann Marie Lee" this gives Name
            // "Ann Marie" and LastName "Lee". A single word becomes the last name and leaves Name
            // empty.
            info.Name = string.Join(" ", tokens.Take(wordCount - 1));

            return info;
        }
    }
}
