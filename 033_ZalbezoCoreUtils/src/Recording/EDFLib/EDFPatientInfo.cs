/*
 * Splits a space-separated patient field into code, gender, birth date and name. It starts from
 * placeholder values, so any field missing at the end of the input keeps its placeholder.
 */
using System;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    public class EDFPatientInfo
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Code { get; set; }
        public string Gender { get; set; }
        public DateTime DOB { get; set; }

        public static EDFPatientInfo ParseFromEDFInfoPatientField(string patientInfo)
        {
            string[] splitPatientInfo = patientInfo.Split(' ');

            EDFPatientInfo retEdfPatientInfo = new EDFPatientInfo
            {
                Code = "X",
                DOB = new DateTime(2000, 1, 1),
                Gender = "X",
                LastName = "X",
                Name = "X"
            };
            if (CollectionHelper.IsNullOrEmpty(splitPatientInfo))
            {
                return retEdfPatientInfo;
            }

            // Fields are positional: code, gender, birth date, then name; each length check
            // returns early, so a one-word input sets only Code.
            retEdfPatientInfo.Code = splitPatientInfo[0];

            if (splitPatientInfo.Length < 2)
                return retEdfPatientInfo;
            retEdfPatientInfo.Gender = splitPatientInfo[1];

            if (splitPatientInfo.Length < 3)
                return retEdfPatientInfo;
       
            var dUsCulture = new System.Globalization.CultureInfo("en-US");            
            DateTime dateTime;
            // Accepts a hyphen-separated two-digit day, an English month name or abbreviation and
            // a four-digit year; an unparsable value leaves the 2000-01-01 placeholder, and
            // parsing still continues to the name.
            if (DateTime.TryParseExact(splitPatientInfo[2], new[] { "dd-MMM-yyyy", "dd-MMMM-yyyy" }, dUsCulture, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                retEdfPatientInfo.DOB = dateTime;
            }

            if (splitPatientInfo.Length < 4)
                return retEdfPatientInfo;

            // The fourth field holds names joined by underscores: the first part becomes Name and,
            // with two or more parts, the last becomes LastName, so A_B_C gives Name A and
            // LastName C; words after the fourth are ignored.
            var splitPatientName = splitPatientInfo[3].Split('_');
            if (!CollectionHelper.IsNullOrEmpty(splitPatientName))
            {
                retEdfPatientInfo.Name = splitPatientName[0];
                if (splitPatientName.Length >= 2)
                {
                    retEdfPatientInfo.LastName = splitPatientName[splitPatientName.Length - 1];
                }
            }
            return retEdfPatientInfo;
        }
    }
}
