/*
 * Holds the values of a fixed-width recording header as plain settable properties, from file name
 * and version through record count, record duration and signal count, with no parsing or checks.
 */
namespace Zalbezo.CoreUtils.Recording.EDFLib
{
    public class EDFHeaderInfo
    {
        public int NumberOfSignals { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
        public string PatientInfo { set; get; }
        public string RecordInfo { set; get; }
        public string StartDate { set; get; }
        public string StartTime { set; get; }
        public int HeaderBytes { set; get; }
        public string Reserved { set; get; }
        public int RecordCount { set; get; }
        public decimal Duration { set; get; }
    }
}
