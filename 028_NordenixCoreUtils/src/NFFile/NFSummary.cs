/*
 * Holds the descriptive part of a recording document: marker labels, patient details, recording
 * details and media definitions. It can be written by XmlSerializer under the "document-summary"
 * name or by the runtime formatter. Constructors and the default factories fill in marker labels
 * and an empty recording record, and a deserialization hook brings summaries stored at older
 * format versions up to version 3. The CanSave methods gather readable validation text from the
 * patient and recording parts, IsSame compares two summaries section by section, and the last two
 * getters project patient and recording data into XDF subject and metadata objects.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Nordenix.CoreUtils.NFFile.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Serialization;

namespace Nordenix.CoreUtils.NFFile
{
    /// <summary>
    /// Version records the format level: newly built instances and instances read back by the
    /// runtime formatter both end at LatestVersionNumber.
    /// </summary>
    [Serializable]
    [XmlType("document-summary")]
    public class NFSummary
    {
        /// <summary>
        /// Latest version number.
        /// </summary>
        private const int LatestVersionNumber = 3;

        /// <summary>
        /// Marked optional so that a stream written at version 1, which lacks this field, still
        /// deserializes; the field then stays null until the hook below fills it.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private PatientInformation _patientInformation;

        [OptionalField(VersionAdded = 2)]
        private RecordingInformation _recordingInformation;

        /// <summary>
        /// Added at version 3; streams from versions 1 and 2 leave it null, and the hook replaces
        /// that null with an empty list.
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        private MediaDefinitionList _mediaDefinitions;

        /// <summary>
        /// The runtime formatter calls this after all fields are read, so Version here is the value
        /// stored in the stream; XmlSerializer does not call it, and there Version keeps the
        /// constructor's value because it is ignored for XML.
        /// </summary>
        [OnDeserialized]
        private void OnNFSummaryDeserialized(StreamingContext sc)
        {
            // Example: a version 1 stream gets default patient and recording records here, then an
            // empty media list below, and ends at version 3; a version 2 stream keeps its own
            // records and only gets the media list.
            if (Version < 2)
            {
                _patientInformation = PatientInformation.GetDefaultPatientInfo();
                _recordingInformation = RecordingInformation.GetDefaulRecordingInfo();
            }

            if (Version < 3)
            {
                _createMediaDefinitions();
            }

            // Raising the version last means a summary saved again after loading is written at the
            // current level, so these upgrades do not run again on the next load.
            Version = LatestVersionNumber;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NFSummary"/> class.
        /// </summary>
        public NFSummary()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NFSummary"/> class.
        /// </summary>
        /// <param name="setDefaults">if set to <c>true</c> [set defaults].</param>
        public NFSummary(bool setDefaults)
            : this(setDefaults, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NFSummary"/> class.
        /// </summary>
        /// <param name="markerLabels"></param>
        public NFSummary(NFMarkerLabelList markerLabels)
            : this(true, markerLabels)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NFSummary"/> class.
        /// </summary>
        /// <param name="setDefaults">if set to <c>true</c> [set defaults].</param>
        /// <param name="markerLabels"></param>
        public NFSummary(bool setDefaults, NFMarkerLabelList markerLabels)
        {
            if (setDefaults)
            {
                // A null list with setDefaults true falls back to the default list, so passing no
                // labels still yields default labels rather than an empty list.
                MarkerLabels = (markerLabels == null) ? NFMarkerLabelList.GetDefaultMarkerLabelList() : markerLabels.DeepCopy();
            }
            else
            {
                MarkerLabels = new NFMarkerLabelList();
            }

            // Patient information and media definitions are left null here, and only recording
            // information gets an empty record, so the checks below must cope with a missing
            // patient record.
            Version = LatestVersionNumber;
            RecordingInfo = new RecordingInformation();
        }

        /// <summary>
        /// Gets or sets the marker labels.
        /// </summary>
        [XmlArray("marker-labels"), XmlArrayItem("marker-label")]
        public NFMarkerLabelList MarkerLabels { get; set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        [XmlIgnore]
        public int Version { get; private set; }

        [XmlElement("patient-info")]
        public PatientInformation PatientInfo
        {
            get { return _patientInformation; }
            set { _patientInformation = value; }
        }

        [XmlElement("recording-info")]
        public RecordingInformation RecordingInfo
        {
            get { return _recordingInformation; }
            set { _recordingInformation = value; }
        }

        [XmlArray("media-definitions"), XmlArrayItem("media-definition")]
        public MediaDefinitionList MediaDefinitions
        {
            get { return _mediaDefinitions; }
            set { _mediaDefinitions = value; }
        }

        private void _createMediaDefinitions()
        {
          this.MediaDefinitions = new MediaDefinitionList();
        }

        [IgnoreDataMember]
        public int PatientAgeAtRecording
        {
            get
            {
                // A missing patient or recording record falls back to a fixed birth date or to
                // today, so with neither record present the age counts the years from that fixed
                // date to today.
                var pDateOfBirth = PatientInfo?.DateOfBirth ?? new DateTime(2000, 1, 1);
                var pRecordingTime = RecordingInfo?.RecordingTime ?? DateTime.Today;
                // Whole calendar years, the same age as used for export.
                return pRecordingTime.GetAge(pDateOfBirth);
            }
        }

        /// <summary>
        /// Can save patient information
        /// </summary>
        /// <returns></returns>
        public string PatientInfoCanSave()
        {
            // Messages are appended, each ending in a newline, so an empty result means the
            // patient part passed.
            var ret = string.Empty;
            //validate patient information before record can be saved.
            if (PatientInfo == null)
            {
                ret += "- Patient Information is required.\n";
            }
            else
            {
                var status = PatientInfo.CanSave();
                if (!status.CanSave)
                {
                    ret += status.Message;
                }
            }

            return ret;
        }

        public string RecordingInfoCanSave()
        {
            var ret = string.Empty;
            if (RecordingInfo == null)
            {
                ret += "- Recording Information is required.\n";
            }
            else if (RecordingInfo.ConditionType == EvaluatedCondition.Unknown)
            {
                // The condition is checked before the record's own CanSave, so an unknown
                // condition yields only this line and the detailed recording checks do not run
                // until a condition is set.
                ret += "- Condition is required.\n";
            }
            else
            {
                var status = RecordingInfo.CanSave();
                if (!status.CanSave)
                {
                    ret += status.Message;
                }
            }

            return ret;
        }

        public NFXDocumentSaveStatus CanSave(bool includePatient, bool includeRecording)
        {
            var msg = string.Empty;
            // Each flag turns on one check; with both false msg stays empty and the parameterless
            // status is returned. Example: a missing patient record and an unknown condition give
            // "- Patient Information is required.\n- Condition is required.\n" as the message.
            if (includePatient)
            {
                msg += PatientInfoCanSave();
            }

            if (includeRecording)
            {
                msg += RecordingInfoCanSave();
            }

            if (msg == "")
            {
                return new NFXDocumentSaveStatus();
            }

            return new NFXDocumentSaveStatus(msg);
        }

        /// <summary>
        /// Gets an instance of a default <see cref="NFSummary" /> object.
        /// This summary object contains default data in a default Marker Label List.
        /// </summary>
        /// <returns></returns>
        public static NFSummary GetDefaultSummaryBase()
        {
            // Only marker labels are defaulted here; patient information stays null and recording
            // information is the empty record made by the constructor.
            return new NFSummary(true);
        }

        public static NFSummary GetDefaultSummary()
        {
            // The constructor already sets default labels; the initializer then replaces them with
            // a fresh default list, adds default patient data and swaps the empty recording record
            // for the default one.
            var ret = new NFSummary(true)
            {
                MarkerLabels = NFMarkerLabelList.GetDefaultMarkerLabelList(),
                PatientInfo = PatientInformation.GetDefaultPatientInfo(),
                RecordingInfo = RecordingInformation.GetDefaulRecordingInfo()
            };

            return ret;
        }

        /// <summary>
        /// Determines whether two <see cref="NFSummary" /> objects are identical.
        /// </summary>
        /// <param name="summary"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool IsSame(NFSummary summary, out List<string> items)
        {
            // A null-versus-present mismatch in any section returns false at once, so items then
            // lists only the differences found in earlier sections; a version difference alone
            // still makes the result false.
            items = new List<string>();
            if (summary.Version != Version)
            {
                items.Add("Version");
            }

            //patient info
            if (_patientInformation == null && summary.PatientInfo != null)
            {
                return false;
            }

            if (_patientInformation != null && summary.PatientInfo == null)
            {
                return false;
            }

            // When both sides have no patient information there is nothing to compare here, and the
            // comparison goes on with recording information and markers.
            if (_patientInformation == null && summary.PatientInfo == null)
            {
                // nothing to compare for patient information
            }
            else if (!_patientInformation.IsSame(summary._patientInformation))
            {
                // Both records are present on this branch, so IsSame runs on this side's record
                // with the other summary's record.
                items.Add("Patient information");
            }

            //recording information
            if (_recordingInformation == null && summary._recordingInformation != null)
            {
                return false;
            }

            if (_recordingInformation != null && summary._recordingInformation == null)
            {
                return false;
            }

            // As with patient information, both missing leaves nothing to compare here.
            if (_recordingInformation == null && summary._recordingInformation == null)
            {
                // nothing to compare for recording information
            }
            else if (!_recordingInformation.IsSame(summary._recordingInformation))
            {
                items.Add("Recording information");
            }

            //markers
            if (MarkerLabels == null && summary.MarkerLabels != null)
            {
                return false;
            }

            if (MarkerLabels != null && summary.MarkerLabels == null)
            {
                return false;
            }

            // With no labels on either side, the result depends only on what the earlier sections
            // added to items.
            if (MarkerLabels == null && summary.MarkerLabels == null)
            {
                return !items.Any();
            }

            if (!MarkerLabels.IsSame(summary.MarkerLabels))
            {
                items.Add("Markers information");
            }

            return !items.Any();
        }

        public XDFSubject GetXDFSubject()
        {
            // Both records are needed because the age comes from the recording time and the birth
            // date; if either is missing, no subject is produced.
            if (PatientInfo == null)
            {
                return null;
            }

            if (RecordingInfo == null)
            {
                return null;
            }

            var ret = new XDFSubject
            {
                Id = PatientInfo.PatientId,
                Age = DateTimeHelper.GetAge(RecordingInfo.RecordingTime, PatientInfo.DateOfBirth),
                Gender = PatientInfo.Gender,
                Handedness = PatientInfo.Handedness
            };

            return ret;
        }

        public XDFNFXMetaData GetXdfnfxMetaData()
        {
            if (PatientInfo == null)
            {
                return null;
            }

            if (RecordingInfo == null)
            {
                return null;
            }

            var diagnosisList = new List<string>();
            // Example: a diagnosis list of two entries gives two strings from their ToString, and
            // an empty or null list gives a single entry taken from the Diagnosis text.
            if (!RecordingInfo.DiagnosisList.IsNullOrEmpty())
            {
                foreach (var diagn in RecordingInfo.DiagnosisList)
                {
                    diagnosisList.Add(diagn.ToString());
                }
            }
            else
            {
                diagnosisList.Add(RecordingInfo.Diagnosis);
            }

            // Text is cut to at most 255 characters before escaping: a 300-character plan keeps
            // its first 255, a 40-character plan is kept whole, and null becomes an empty string.
            var treatmentPlan = PatientInfo.TreatmentPlan == null ? "" : PatientInfo.TreatmentPlan.Substring(0, Math.Min(PatientInfo.TreatmentPlan.Length,255));
            // Escape turns XML special characters such as & and < into entities, so the result can
            // exceed 255 characters; a 255-character plan containing one & becomes 259 characters.
            treatmentPlan = SecurityElement.Escape(treatmentPlan);
            var comments = RecordingInfo.Comments == null ? "" : RecordingInfo.Comments.Substring(0, Math.Min(RecordingInfo.Comments.Length, 255));
            comments = SecurityElement.Escape(comments);
            // Dates use the invariant culture's "d" pattern, which gives month/day/year with no
            // time part regardless of the machine's culture settings.
            var ret = new XDFNFXMetaData
            {
                DOB = PatientInfo.DateOfBirth.ToString("d", CultureInfo.InvariantCulture),
                RecordingTime = RecordingInfo.RecordingTime.ToString("d", CultureInfo.InvariantCulture),
                DeviceSerialNo = RecordingInfo.DeviceSerialNumber,
                RecordingType = RecordingInfo.RecordingType,
                Diagnosis = RecordingInfo.Diagnosis,
                DiagnosisList = diagnosisList,  
                FirstName = PatientInfo.FirstName,
                LastName = PatientInfo.LastName,
                Ethnicity = PatientInfo.Ethnicity,
                Comments = comments,
                TreatmentPlan = treatmentPlan,
                
            };

            return ret;
        }
    }
}
