/*
 * Holds the list of FluentValidation failures that a licensing function app response carries.
 */
using System.Collections.Generic;
using FluentValidation.Results;

namespace Nordenix.Common.License
{
    public class NordenixLicensingFunctionAppResponse
    {
        public List<ValidationFailure> ValidationFailures { get; set; }
    }
}
