/*
 * Exception that puts a subject's name and short-format date of birth into its Data dictionary.
 */
using System;

#nullable enable

namespace SelbeLor.Models
{
    public class ErpException : Exception
    {
        public ErpException(string name, DateTime dob, string message) : base(message)
        {
            Data.Add("Name",name);
            Data.Add("DOB", dob.ToString("d"));
        }
    }
}
