using System;

namespace Zalbezo.Common.DataTypes.Exceptions
{
    /// <summary>
    /// A licence that cannot be read or is missing data that a check needs.
    /// </summary>
    public class LicenceException : Exception
    {
        public LicenceException(string message) : base(message)
        {
        }
    }
}
