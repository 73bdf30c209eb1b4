using Zalbezo.Common.DataTypes;
using System;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class DateTimeHelper
    {
        public static int GetAge(this DateTime time, DateTime dob)
        {
            // Uses a 365-day year and truncates, so leap days can make the result one year high
            // close to a birthday.
            int age = (int) ((time - dob).TotalDays / 365);
            return age;
        }
    }
}
