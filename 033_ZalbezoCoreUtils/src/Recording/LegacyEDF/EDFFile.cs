/*
 * Holds the header fields of a legacy EDF recording, such as version, patient and record text,
 * start date and time, record count and per-record duration, together with its channels and EDF+
 * annotation list; it only stores values and parses nothing itself.
 */
using System;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;

namespace Zalbezo.CoreUtils.Recording.LegacyEDF
{
    public class EDFFile
    {
        public List<Channel> Channels { get; set; }
        public int NumberOfSignals { get; set; }

        public string FileName { get; set; }
        public string Version { get; set; }
        public string PatientInfo { get; set; }
        public string RecordInfo { get; set; }

        public string StartDate { get; set; }
        public string StartTime { get; set; }

        public Int32 HeaderBytes { get; set; }
        public string Reserved { get; set; }

        public Int32 RecordCount { get; set; }
        public decimal Duration { get; set; }

        public Boolean IsEDFPlus { get; set; }
        public Boolean IsDiscontinuous { get; set; }

        public EDFTALList EDFAnnotations { get; set; }

        /// <summary>
        /// Duration times RecordCount, multiplied as decimal and then converted to Double; for
        /// example, 0.5 times 120 records gives 60.0.
        /// </summary>
        public Double TotalRecordDuration => (Double)(Duration * RecordCount);
    }
}
