using System;
using System.Globalization;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class FormattingHelper
    {
        /// <summary>
        /// Only the first and last words are used, so middle names are dropped: "Ann Marie Lee"
        /// gives "Ann" with last name "Lee".
        /// </summary>
        public static string GetNameLastNameFromFullName(string fullName, out string lastName)
        {
            // Initialize the last name to string.empty
            lastName = string.Empty;

            // Check if the full name is null or empty
            if (CollectionHelper.IsNullOrEmpty(fullName))
            {
                return string.Empty;
            }

            // Split the full name by spaces
            string[] parts = fullName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // If there are no parts, return an empty string
            if (CollectionHelper.IsNullOrEmpty(parts))
            {
                return string.Empty;
            }

            // If there is only one part, it's the first name
            if (parts.Length == 1)
            {
                return parts[0];
            }

            // Assume the last part is the last name
            lastName = parts[parts.Length - 1];

            // Return the first part as the first name
            return parts[0];
        }

        /// <summary>
        /// Pads or rounds to exactly numberOfCharacters characters. Rounding goes away from zero,
        /// e.g. 3.14159 with width 5 gives "3.142". Values too wide for the width saturate to
        /// nines, e.g. 123456 with width 4 gives "9999".
        /// </summary>
        public static string ToFixedLengthString(this double val, Int32 numberOfCharacters)
        {
            Boolean fVal = val >= 0;
            Int32 vali = (Int32)val;
            string vals = vali.ToString(CultureInfo.InvariantCulture);
            int numberOfCahrInVal;

            // Values in (-1, 0) truncate to "0" but need two characters for the "-".
            if (!fVal &&
                vali == 0)
            {
                numberOfCahrInVal = 2;
                vals = "-0";
            }
            else
            {
                numberOfCahrInVal = vals.Length;
            }

            if (numberOfCahrInVal > numberOfCharacters)
            {
                return fVal ? new String('9', numberOfCharacters) :
                    "-" + new String('9', Math.Max(0, numberOfCharacters - 1));
            }

            if (numberOfCahrInVal == numberOfCharacters)
            {
                return vals;
            }

            if (numberOfCahrInVal == numberOfCharacters - 1)
            {
                return vals + " ";
            }

            // One character is reserved for the decimal point; the rest become decimals.
            var numberOfRemainingCharacters = numberOfCharacters - 1 - numberOfCahrInVal;
            double factor = 1;
            for (var i = 0; i < numberOfRemainingCharacters; i++)
            {
                factor *= 10;
            }

            double bigValue;

            if (fVal)
            {
                bigValue = Math.Ceiling(val * factor) / factor;
            }
            else
            {
                bigValue = Math.Floor(val * factor) / factor;
            }

            // ToString may drop trailing zeros, so the padding restores the full width.
            return bigValue.ToString(CultureInfo.InvariantCulture).PadRight(numberOfCharacters, ' ');
        }
    }
}
