/*
 * Describes one recording session for a patient, linked by PatientID: its evaluation tasks,
 * channels, signal and record counts, and nominal sample rate.
 */
using System;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Evaluation;

namespace Zalbezo.Common.DataTypes.LocalDb
{
    public class Session
    {
        public Session()
        {
            // Only tasklist is created here; Channels stays null until assigned, and Nominal_Srate
            // starts at 250.
            tasklist = new List<EvalTask>();
        }

        public List<EvalTask> tasklist;
        public double Nominal_Srate { get; set; } = 250;
        public int NumberOfSignals { get; set; }
        public uint RecordCount { get; set; }
        public int SessionID { get; set; }
        public string SessionName { get; set; }
        public string SessionDesc { get; set; }
        public string InletInfo;
        public List<Channel> Channels;
        public DateTime DOS { get; set; }
        public string ServiceType { get; set; }
        public int PatientID { get; set; }
        public string Status { get; set; }
    }

}
