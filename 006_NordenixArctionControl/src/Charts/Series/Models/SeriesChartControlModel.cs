/*
 * Holds the settings and runtime state of a series chart: x-axis range and scroll mode, division
 * and center limits, sampling rate, legend, title and trace options. The constructor copies each
 * argument into a settable property and also turns the grid on. Properties it does not set, such
 * as OldDivision, FirstSampleTimeStamp, Init, EventCounter and LabelAngle, start at their type
 * defaults and are filled in later by the code that uses the model. XLen is not stored; it is
 * recomputed from XMin and XMax on every read.
 */
using Arction.Wpf.Charting;
using System;

namespace Nordenix.Arction.Control.Charts.Series.Models
{
    public class SeriesChartControlModel
    {

        /// <summary>
        /// Only scrollMode, isRecordingMode and traceThickness are required. The defaults give an x
        /// range of 0 to 16, a division of 250, a sampling rate of 256 and a visible legend.
        /// </summary>
        public SeriesChartControlModel(XAxisScrollMode scrollMode, bool isRecordingMode, double traceThickness,
            int minCenter = 0, int maxCenter = 0, 
            double xMin = 0, double xMax = 16,
            bool isEnabledAutoFitY = false, 
            bool isTitleVisible = false,
            bool xAxisForceByRange = false, 
            int center = 0, double division = 250,
            bool selection = false,
            int maxDivision = 0, int minDivision = 0,
            int divisionStep = 0, 
            bool isEnabledDivision = true,
            bool forceFitOnLoad = false,
            int samplingRate = 256,
            bool showLegend = true,
            bool initCleanChannels = false)
        {
            // The int sampling rate is stored in the double SamplingFrequency property, so later
            // arithmetic on it is done in floating point.
            SamplingFrequency = samplingRate;
            ShowLegend = showLegend;
            ForceFitOnLoad = forceFitOnLoad;
            IsEnabledDivision = isEnabledDivision;
            MaxDivision = maxDivision;
            MinDivision = minDivision;
            Division = division;
            DivisionStep = divisionStep;
            MinCenter = minCenter;
            MaxCenter = maxCenter;
            Selection = selection;
            Center = center;
            XAxisForceByRange = xAxisForceByRange;
            XMin = xMin;
            XMax = xMax;
            IsTitleVisible = isTitleVisible;
            IsEnabledAutoFitY = isEnabledAutoFitY;
            IsRecordingMode = isRecordingMode;
            ScrollMode = scrollMode;
            // IsAvailableGrid has no constructor parameter, so every new model starts with the
            // grid available.
            IsAvailableGrid = true;
            TraceThickness = traceThickness;
            InitCleanChannels = initCleanChannels;

        }

        public bool ShowLegend { get; set; }

        public int XLen
        {
            get
            {
                // Rounds the range width up to a whole count. With XMin 0 and XMax 16.2 the result
                // is 17, and with the defaults it is 16. A reversed range gives zero or a negative
                // value: XMin 5 and XMax 2 give -3.
                return (int)Math.Ceiling(XMax - XMin); // x axis width amount of samples
            }
        }

        public XAxisScrollMode ScrollMode { get; set; }
        public bool IsRecordingMode { get; set; }

        public double XMin { get; set; }
        public double XMax { get; set; }
        public bool IsEnabledAutoFitY { get; set; }
        public bool IsTitleVisible { get; set; }
        public bool XAxisForceByRange { get; set; }
        public int Center { get; set; }
        public double Division { get; set; }
        public bool Selection { get; set; }
        public int MinCenter { get; set; }
        public int MaxCenter { get; set; }
        public int MaxDivision { get; set; }
        public int MinDivision { get; set; }
        public int DivisionStep { get; set; }
        public bool IsEnabledDivision { get; set; }
        public bool ForceFitOnLoad { get; set; }
        public double OldDivision { get; set; }
        public double FirstSampleTimeStamp { get; set; }
        public bool Init { get; set; }
        public double SamplingFrequency { get; set; }
        public bool IsAvailableGrid { get; set; }
        public int EventCounter { get; set; }
        public int LabelAngle { get; set; }
        /// <summary>
        /// After construction, only code in the same assembly can change the thickness.
        /// </summary>
        public double TraceThickness { get; internal set; }
        public bool InitCleanChannels { get; set; }

        public void SetDefaults()
        {
        }

    }
}
