/*
 * Outcome of an operation: a success flag, information text and an optional exception.
 */
using System;

namespace Zalbezo.Common.DataTypes.Results
{
    public class Result
    {
        public bool IsSuccessful { get; set; }
        public string Information { get; set; }
        public Exception Exception { get; set; }
    }
}
