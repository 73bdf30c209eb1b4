/*
 * Holds the recording metadata stored in a document, serialized to XML as recording-info, and
 * turns it into other forms: an identification line, XDF experiment and facility objects, and an
 * eyes condition. Instances come from the constructor, the fixed default factory, or conversion of
 * an NFE/NFB file's metadata. Device type and serial number sit in backing fields whose getters
 * substitute "Unknown". After deserialization a version check converts the older free-text
 * Diagnosis into DiagnosisList. CanSave, SetMissingFields and IsSame let callers check, complete
 * and compare an instance before it is saved.
 */
using Nordenix.CoreUtils.NFFile.Models;
using Newtonsoft.Json;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl.MetaData;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    [XmlType("recording-info")]
    public class RecordingInformation
    {
        /// <summary>
        /// Version given to new instances and raised to after deserialization.
        /// </summary>
        public const int LatestVersionNumber = 1;
        #region Members

        private string _deviceType;
        private string _deviceSerialNumber;

        /// <summary>
        /// Device codes that IsQ21 accepts; matching uses each code's GetDescription text, not the
        /// enum name.
        /// </summary>
        private static List<NordenixDeviceType> _q21DeviceCodes = new List<NordenixDeviceType>
        {
            NordenixDeviceType.NordenixQ21,
            NordenixDeviceType.NordenixQ21Alpha,
            NordenixDeviceType.NordenixQ21Beta,
            NordenixDeviceType.NordenixQ21BetaRc,
            NordenixDeviceType.NordenixQDevice,
            NordenixDeviceType.NordenixRoot
        };


        /// <summary>
        /// Extra device type text that IsQ21 accepts besides the code descriptions. It is a public
        /// static field, so assigning it anywhere changes what IsQ21 matches.
        /// </summary>
        public static string DoubleDeviceName = "Q21Double";
        #endregion
        #region C'Ctor
        /// <summary>
        /// Sets Version to the latest and starts with an empty, non-null DiagnosisList, so
        /// instances built here never need the diagnosis conversion.
        /// </summary>
        public RecordingInformation()
        {
            Version = LatestVersionNumber;
            DiagnosisList = new List<PatientDiagnosisType>();
        }
        #endregion
        /// <summary>
        /// Do not make List<string> use custom object
        /// </summary>
        [XmlElement("persistent-observations")]
        public List<PersistentObservationType> PersistentObservations { get; set; } =new List<PersistentObservationType>();

        /// <summary>
        /// Compared as an unordered set in IsSame, where null and empty count as equal.
        /// </summary>
        [XmlElement("salt-bridge-channels")]
        public List<string> SaltBridgeChannels { get; set; } = new List<string>();


        /// <summary>
        /// Excluded from XML, so an XML-loaded object keeps the constructor's value. Only the
        /// constructor, the deserialization callback and the default factory set it.
        /// </summary>
        [XmlIgnore] public int Version { get; private set; }

        /// <summary>
        /// OptionalField lets binary streams without this field still deserialize, leaving it null
        /// for _createDiagnosisList to fill.
        /// </summary>
        [OptionalField(VersionAdded = 1)] private List<PatientDiagnosisType> _diagnosisList;

        /// <summary>
        /// Runs after serializers that honor OnDeserialized, which XmlSerializer does not. When the
        /// restored Version is below 1 the old Diagnosis text is converted; Version is then raised
        /// so the object counts as current.
        /// </summary>
        [OnDeserialized]
        void OnRecordingInformationDeserialized(StreamingContext sc)
        {
            if (Version < 1)
                _createDiagnosisList();
            Version = LatestVersionNumber;
        }

        /// <summary>
        /// Leaves an existing list untouched. Otherwise it creates an empty list and, if Diagnosis
        /// has text, adds at most one entry. Keywords are tested in order on the lower-cased text,
        /// so "ADHD and substance use" maps to PrimaryDisorderADHD because "adhd" comes before
        /// "substance". Text with none of the keywords goes to GetValueFromDescription, and nothing
        /// is added when that returns null.
        /// </summary>
        private void _createDiagnosisList()
        {
            if (DiagnosisList != null)
                return;
            DiagnosisList = new List<PatientDiagnosisType>();
            if (Diagnosis.IsNullOrEmpty())
                return;
            PatientDiagnosisType? diagType;
            string diag = Diagnosis.ToLower(CultureInfo.InvariantCulture);
            if (diag.Contains("none"))
                diagType = PatientDiagnosisType.None;
            else if (diag.Contains("adhd"))
                diagType = PatientDiagnosisType.PrimaryDisorderADHD;
            else if (diag.Contains("substance"))
                diagType = PatientDiagnosisType.PrimaryDisorderSubstanceAlcoholAbuse;
            else if (diag.Contains("tbi"))
                diagType = PatientDiagnosisType.TBIAndConcussion;
            else
                diagType = (PatientDiagnosisType?)Diagnosis.GetValueFromDescription(typeof(PatientDiagnosisType));
            if (diagType != null)
                DiagnosisList.Add((PatientDiagnosisType)diagType);

        }
        /// <summary>
        /// Builds a space-separated line from the recording date, technician and device. Spaces in
        /// the technician become underscores, and a null technician leaves an empty slot. For
        /// example, 1 Jan 2021, technician "Lab Tech", device "Q21" and serial "42" give "Startdate
        /// 01-Jan-2021 EEG Lab_Tech Q21_42". The month abbreviation follows the current culture
        /// because none is passed.
        /// </summary>
        public string GetEDFRecordingInfoString()
        {
            return "Startdate " + RecordingTime.ToString("dd-MMM-yyyy") + " EEG " +
                   (Technician != null ? Technician.Replace(' ', '_') : "") + " " + DeviceType + "_" +
                   DeviceSerialNumber;
        }


        /// <summary>
        /// device type
        /// </summary>
        [XmlElement("device-type")]

        public string DeviceType
        {
            // Returns "Unknown" when the stored value is null or empty, so readers, XML
            // serialization included, never see null here.
            get
            {
                if (!string.IsNullOrEmpty(_deviceType))
                    return _deviceType;
                return "Unknown";
            }
            set { _deviceType = value; }
        }

        /// <summary>
        /// For NFE files we do not have device type, but the session date is before Q21 was launched hence must be older device.
        /// So then the function returns false for backwards compatible with QDevice.
        /// </summary>
        /// <returns></returns>
        public bool IsQ21()
        {
            // Matching is exact and case-sensitive, first against DoubleDeviceName and then
            // against each Q21 code description; "Unknown" or any other text gives false.
            if (DeviceType.IsNullOrEmpty())
                return false;
            if (DeviceType.Equals(DoubleDeviceName))
                return true;
            foreach (var dc in _q21DeviceCodes)
            {
                if (DeviceType.Equals(dc.GetDescription()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// device serial number
        /// </summary>
        [XmlElement("device-serial-number")]
        public string DeviceSerialNumber
        {
            // Same fallback as DeviceType: a null or empty stored value reads as "Unknown".
            get
            {
                if (!string.IsNullOrEmpty(_deviceSerialNumber))
                    return _deviceSerialNumber;
                return "Unknown";
            }
            set { _deviceSerialNumber = value; }
        }

        /// <summary>
        /// recording time
        /// </summary>
        [XmlElement("recording-time")]
        public DateTime RecordingTime { get; set; }



        /// <summary>
        /// diagnosis
        /// </summary>
        [XmlElement("diagnosis")]
        public string Diagnosis { get; set; }

        /// <summary>
        /// diagnosi list
        /// </summary>
        [XmlElement("diagnosisList")]
        public List<PatientDiagnosisType> DiagnosisList
        {
            // Reads and writes _diagnosisList, the field that carries OptionalField, so the XML
            // element and the binary field share one list.
            get => _diagnosisList;
            set => _diagnosisList = value;
        }

        /// <summary>
        /// recording type
        /// </summary>
        [XmlElement("recording-type")]
        public string RecordingType { get; set; }

        /// <summary>
        /// eyes open closed
        /// </summary>
        [XmlElement("eyes-open-closed")]
        public string EyesOpenClosed
        {
            get; set;
        }

        /// <summary>
        /// Recomputed from EyesOpenClosed on every read and never stored.
        /// </summary>
        public EvaluatedCondition ConditionType
        {
            get
            {
                return GetConditionType(EyesOpenClosed);
            }
        }

        public static EvaluatedCondition GetConditionType(string condition)
        {
            // Null becomes empty text and so yields Unknown. "closed" is tested before "open", so
            // "open then closed" maps to EyesClosed. Text with neither word but containing
            // "neurofeedback" in any case maps to Neurofeedback.
            string cond = (condition == null) ? "" : condition.ToLower(CultureInfo.InvariantCulture);
            if (cond.Contains("closed"))
                return EvaluatedCondition.EyesClosed;
            if (cond.Contains("open"))
                return EvaluatedCondition.EyesOpen;
            if (cond.Contains(EvaluatedCondition.Neurofeedback.ToString().ToLower()))
                return EvaluatedCondition.Neurofeedback;
             
            return EvaluatedCondition.Unknown;
        }

        /// <summary>
        /// clinician
        /// </summary>
        [XmlElement("clinician")]
        public string Clinician { get; set; }

        /// <summary>
        /// technician
        /// </summary>
        [XmlElement("technician")]
        public string Technician { get; set; }

        /// <summary>
        /// comments
        /// </summary>
        [XmlElement("comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Gathers the names of missing fields into one message status, or returns a savable status
        /// when none are found. RecordingTime is not checked because a DateTime always has a value.
        /// </summary>
        public NFXDocumentSaveStatus CanSave()
        {
            var errorFields = new List<string>();
            if (DeviceType.IsNullOrEmpty())
                errorFields.Add(" Device Type");
            var a = RecordingTime;
            if (errorFields.Count > 0)
                return
                    new NFXDocumentSaveStatus("Recording information has missing fields (" +
                        string.Join(", ", errorFields) + ")\n\n\n");
            return new NFXDocumentSaveStatus();
        }

        /// <summary>
        /// Replaces null or empty device fields with "Unknown" and leaves every other field as it
        /// is.
        /// </summary>
        public void SetMissingFields()
        {
            if (DeviceType.IsNullOrEmpty())
                DeviceType = "Unknown";
            if (DeviceSerialNumber.IsNullOrEmpty())
                DeviceSerialNumber = "Unknown";
            var a = RecordingTime;
        }

        /// <summary>
        /// Sets only the three base fields; diagnosis, clinician and the other text fields stay
        /// unchanged.
        /// </summary>
        public void SetBaseFields(DateTime recordingTime, string deviceType, string deviceSerialNumber)
        {
            DeviceType = deviceType;
            DeviceSerialNumber = deviceSerialNumber;
            RecordingTime = recordingTime;
        }

        /// <summary>
        /// Returns a fully filled sample with fixed values, including a UTC recording time and one
        /// diagnosis. Version is set directly, which the private setter allows inside this class.
        /// </summary>
        public static RecordingInformation GetDefaulRecordingInfo()
        {
            return new RecordingInformation
            {
                DeviceType = "Unknown",
                DeviceSerialNumber = "Unknown",
                RecordingTime = new DateTime(2021, 1, 1, 18, 12, 15, DateTimeKind.Utc),

                Diagnosis = "Depression",
                RecordingType = "Pre-Treatment",
                EyesOpenClosed = "Open",
                Clinician = "John Doe",
                Technician = "Jane Doe",
                Comments = "Eat Your Protein",
                DiagnosisList = new List<PatientDiagnosisType>
                {
                    PatientDiagnosisType.SeizureDisorderFocal
                },
                Version = LatestVersionNumber
            };
        }

        /// <summary>
        /// Copies NFE/NFB metadata. Device type and serial become "Unknown" because the metadata
        /// supplies neither. DiagnosisList stays the empty list from the constructor while
        /// Diagnosis keeps the raw text.
        /// </summary>
        public static RecordingInformation FromNfeOrNfbFile(NfeOrNfbFile file)
        {
            var metaData = file.MetaData;
            string eyesOpen;
            // Splits on spaces and matches whole words, ignoring case: "eyes OPEN" becomes "Eyes
            // Open" and "Closed eyes" becomes "Eyes Closed", while "Opened" matches neither and is
            // kept as is. Here "open" wins when both words appear, the reverse of
            // GetConditionType's order.
            string[] eoWords = metaData.EyesOpenClosed.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // we dont know what is "open", let look for "open" and "closed" words
            if (eoWords.Any(x => x.Equals("open", StringComparison.InvariantCultureIgnoreCase)))
                eyesOpen = "Eyes Open";
            else if (eoWords.Any(x => x.Equals("closed", StringComparison.InvariantCultureIgnoreCase)))
                eyesOpen = "Eyes Closed";
            else
                eyesOpen = metaData.EyesOpenClosed;

            var ri = new RecordingInformation
            {
                DeviceType = "Unknown",
                DeviceSerialNumber = "Unknown",
                RecordingTime = metaData.RecordingDateTime,
                Diagnosis = metaData.Diagnosis,
                RecordingType = metaData.RecordingType,
                EyesOpenClosed = eyesOpen,
                Clinician = metaData.Clinician,
                Technician = metaData.Technician,
                Comments = metaData.Comments
            };
            return ri;
        }

        /// <summary>
        /// Diagnosis lists match when they are the same reference, or when their counts are equal
        /// and every entry here appears in the other. Order is therefore ignored, and [A, A] equals
        /// [A, B]. Observations and salt-bridge channels use _isSameSet, and text fields use
        /// ordinal string equality. Device fields compare through their getters, so an unset value
        /// equals "Unknown". RecordingTime and Version are not compared.
        /// </summary>
        public bool IsSame(RecordingInformation summaryRecordingInformation)
        {
            if (summaryRecordingInformation == null)
                return false;
            return ((summaryRecordingInformation.DiagnosisList == DiagnosisList ||
                     (summaryRecordingInformation.DiagnosisList.Count == DiagnosisList.Count &&
                      DiagnosisList.All(dl => summaryRecordingInformation.DiagnosisList.Contains(dl)))) &&
                    _isSameSet(summaryRecordingInformation.PersistentObservations, PersistentObservations) &&
                    _isSameSet(summaryRecordingInformation.SaltBridgeChannels, SaltBridgeChannels) &&
                    summaryRecordingInformation.Clinician == Clinician &&
                    summaryRecordingInformation.Comments == Comments &&
                    summaryRecordingInformation.Diagnosis == Diagnosis &&
                    summaryRecordingInformation.Technician == Technician &&
                    summaryRecordingInformation.DeviceType == DeviceType &&
                    summaryRecordingInformation.RecordingType == RecordingType &&
                    summaryRecordingInformation.DeviceSerialNumber == DeviceSerialNumber &&
                    summaryRecordingInformation.EyesOpenClosed == EyesOpenClosed);
        }

        /// <summary>
        /// Treats null as empty, so null and empty lists are equal. Lists with the same nonzero
        /// count match when each item of a is found in b through Contains; order is ignored.
        /// </summary>
        private static bool _isSameSet<T>(List<T> a, List<T> b)
        {
            int ac = a?.Count ?? 0;
            int bc = b?.Count ?? 0;
            if (ac != bc)
                return false;
            if (ac == 0)
                return true;
            return a.All(b.Contains);
        }

        /// <summary>
        /// Maps the eyes condition to the XDF task label and the clinician to the investigator;
        /// citation and description are fixed values.
        /// </summary>
        public XDFExperiment GetXDFExperiment()
        {
            return new XDFExperiment
            {
                Task = new XDFTask { Label = EyesOpenClosed, Citation = "none", Description = "" },
                Investigator = new XDFInvestigator { Name = Clinician }
            };
        }

        /// <summary>
        /// Only the technician is carried into the facility object.
        /// </summary>
        public XDFFacility GetXDFFacility()
        {
            return new XDFFacility { Technician = Technician };
        }

        /// <summary>
        /// Accepts times from 1 Jan 1900 up to and including the current local time; an unset
        /// DateTime, which is year 1, fails.
        /// </summary>
        public bool IsRecordingTimeValid()
        {
            var rt = new DateTime(1900, 1, 1);
            return RecordingTime >= rt && RecordingTime <= DateTime.Now;
        }
    }
}
