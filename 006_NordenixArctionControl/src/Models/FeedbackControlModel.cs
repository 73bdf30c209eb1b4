/*
 * Collects the settings a feedback chart starts with: scroll options and mode, recording flag,
 * trace thickness and protocol ranges. It also holds the sampling frequency and the initial
 * visible x window. Init, FirstSampleTimeStamp and XAxisForceByRange are left at their defaults
 * and set later.
 */
using Arction.Wpf.Charting;
using System;
using Nordenix.CoreUtils.Neurofeedback;

namespace Nordenix.Arction.Control.Models
{
    public class FeedbackControlModel
    {

        public FeedbackControlModel(EEGScrollTypeOptions scrollTypeOptions, XAxisScrollMode scrollMode, bool isRecordingMode,double traceThickness,ProtocolRanges protocolRanges, double startTime = 0, double startupScreenLength = 16, double samplingFreq = 21)
        {

            this.SamplingFrequency = samplingFreq;
            this.ScrollMode = scrollMode;
            this.XMin = startTime;
            // XMax takes startupScreenLength directly, so the window runs from startTime to that
            // value; the defaults give 0 to 16.
            this.XMax = startupScreenLength;
            this.IsRecordingMode = isRecordingMode;
            this.ScrollTypeOptions = scrollTypeOptions;
            this.TraceThickness = traceThickness;
            this.ProtocolRanges = protocolRanges;
        }

        /// <summary>
        /// Rounds the window width up to whole units, so XMin 0.5 and XMax 16 give 16.
        /// </summary>
        public int XLen => (int)Math.Ceiling(this.XMax - this.XMin);

        public EEGScrollTypeOptions ScrollTypeOptions { get; set; }

        public XAxisScrollMode ScrollMode { get; set; }

        public bool IsRecordingMode { get; set; }

        public double XMin { get; set; }

        public double XMax { get; set; }

        public bool Init { get; set; }

        public double SamplingFrequency { get; set; }

        public double TraceThickness { get; set; }

        public ProtocolRanges ProtocolRanges { get; set; }

        public double FirstSampleTimeStamp { get; set; }

        public bool XAxisForceByRange { get; set; }
    }
}
