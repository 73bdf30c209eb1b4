using System;

namespace Nordenix.Common.WPF.Services
{
    public sealed class FacilityAuthorizationDeniedException : Exception
    {
        public FacilityAuthorizationDeniedException(string message) : base(message)
        {
        }
    }
}
