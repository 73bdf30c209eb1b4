using System;
using System.Text.RegularExpressions;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class EmailHelper
    {
        public static bool IsValidEmail(string email)
        {
            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$"; // simple but decent
            // Throws on a null email because of Trim.
            return Regex.IsMatch(email.Trim(), pattern, RegexOptions.IgnoreCase);
        }
    }
}
