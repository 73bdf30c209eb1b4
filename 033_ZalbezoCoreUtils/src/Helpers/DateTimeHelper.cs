using Zalbezo.Common.DataTypes;
using System;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class DateTimeHelper
    {
        public static int GetAge(this DateTime time, DateTime dob)
        {
            // Counts the whole calendar years elapsed since the date of birth.
            int age = time.Year - dob.Year;
            if (dob > time.AddYears(-age)) age--;
            return age;
        }
    }
}
