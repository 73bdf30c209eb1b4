/*
 * Records one ERP task run: its length, date, task metadata, filter settings, scheme, optional
 * stimulus flags and video details, shaped for XmlSerializer. RecordLength is serialized through a
 * string property in XML duration form. ExtractFilterPackIIRSettingsFromOldXML rebuilds the filter
 * settings from an older XML layout while none are set. GetTaskScheme turns the stored scheme text
 * into an enum, with Oddball as the fallback.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.CoreUtils.Models.Enums;

using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;


namespace Nordenix.CoreUtils.DataProcessing
{
    public class TaskSummary

    {
        public TaskSummary()
        {
            VideoSaveStatus = ERPSaveStatus.Empty;
        }

        /// <summary>
        /// FilterSettings must already hold a wrapper. The method acts only while the wrapper's
        /// inner settings are null. A missing FilterSettings child gives factory defaults.
        /// Otherwise a fixed baseline is overridden by each recognized child, while unknown
        /// children and unparsable values keep the baseline.
        /// </summary>
        public void ExtractFilterPackIIRSettingsFromOldXML(XContainer element)
        {
            if (FilterSettings.FilterSettings != null)
                return; // don't overwrite. This function must run only once.

            var allFilterSettingsElements = element.Elements().ToList();
            // Matched by full element name, which includes any namespace, so a namespaced
            // FilterSettings element is not found.
            var filterSetting = allFilterSettingsElements.Find(e => e.Name.ToString().Equals("FilterSettings"));
            if (filterSetting == null)
            {
                FilterSettings.FilterSettings = FilterPackIIRSettings.FactoryDefault();
                return; // Nothing to do.
            }

            var convertedFilterSetting = new FilterPackIIRSettings(NotchType.Notch60Hz, true, 0.5, 64, true, 3);
            foreach (var item in filterSetting.Elements())
            {
                string value = item.Value;

                switch (item.Name.LocalName)
                {
                    case "NotchType":
                        if (Enum.TryParse(value, out NotchType parsedNoteType))
                            convertedFilterSetting.NotchType = parsedNoteType;
                        break;
                    case "BandPassEnabled":
                        // Unparsable text counts as enabled. Otherwise the parsed value is used.
                        convertedFilterSetting.BandPassEnabled = !bool.TryParse(value, out var bypass) || bypass;
                        break;
                    case "FMin":
                        if (double.TryParse(value, out var fmin))
                            convertedFilterSetting.FMin = fmin;
                        break;
                    case "FMax":
                        if (double.TryParse(value, out var fmax))
                            convertedFilterSetting.FMax = fmax;
                        break;
                    case "ByPassThisBlock":
                        // The meaning is inverted here: only a parsable true disables the band
                        // pass. This case and BandPassEnabled write the same property, so
                        // whichever element comes later wins.
                        convertedFilterSetting.BandPassEnabled = !(bool.TryParse(value, out var bp) && bp);
                        break;
                    case "NotchBandwidth":
                        if (double.TryParse(value, out var notchWidth))
                            convertedFilterSetting.NotchBandwidth = notchWidth;
                        break;
                }
            }

            FilterSettings.FilterSettings = convertedFilterSetting;
        }

        [XmlIgnore]
        public TimeSpan RecordLength { get; set; }
        [XmlElement(DataType = "duration", ElementName = "RecordLength")]
        [Browsable(false)] // to hide operator visibility in property grid
        public string RecordLengthString
        {
            // Written as XML duration text; for example, 90 seconds becomes PT1M30S. Null or empty
            // input reads back as zero.
            get { return XmlConvert.ToString(RecordLength); }
            set { RecordLength = String.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value); }
        }

        public DateTime RecordedOn { get; set; }
        public ERPTaskMetaData TaskData { get; set; }

        public TaskFilterSettings FilterSettings { get; set; }

        [XmlIgnore]
        public string TaskDataTempFilePath { get; set; }

        public string TaskScheme { get; set; }

        public bool? IsWarningStimEnabled { get; set; }

        public bool? IsRippleEffectEnabled { get; set; }

        public string VideoPath { get; set; }
        public double VideoOffset { get; set; }
        public ERPSaveStatus VideoSaveStatus { get; set; }

        /// <summary>
        /// Null text, or any text containing Oddball, gives Oddball. Other text is parsed as an
        /// enum name, falling back to Oddball when parsing fails.
        /// </summary>
        public ERPTaskScheme GetTaskScheme()
        {
            var result = ERPTaskScheme.Oddball;

            if (TaskScheme == null)
                return result;

            if (TaskScheme.Contains("Oddball"))
                return result;

            if (Enum.TryParse(TaskScheme, out ERPTaskScheme scheme))
            {
                result = scheme;
            }

            return result;
        }
    }
}
