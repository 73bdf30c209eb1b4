/*
 * Holds EEG stream metadata that maps to an XML "desc" element and can be written into an LSL
 * stream description. Write2OutletDesc walks through the optional sections, and each one appends
 * its own child element. The read-only accessor properties pull single values from the subject,
 * experiment, facility, acquisition and NFX sections. When a section or value is missing, they
 * fall back to "Unknown", an empty list, zero or a fixed date. FactoryDefault supplies a starting
 * setup with channels from EEGChannel.Factory1020Channels, a reference and a generic acquisition.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Zalbezo.CoreUtils.Helpers;

using System.Xml.Serialization;
using System.Xml;

using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.Lsl.MetaData
{
    [XmlType("desc")]
    public class LSLEEGMetaData
    {
        /// <summary>
        /// This is the fallback returned by every string accessor below when its section or value
        /// is missing.
        /// </summary>
        const string _unknown = "Unknown";

        /// <summary>
        /// Serialized as a channels element that wraps one element per channel.
        /// </summary>
        [XmlArray("channels")]
        public EEGChannel[] Channels { get; set; }

        [XmlElement("acquisition")]
        public Acquisition Acquisition { get; set; }

        [XmlElement("reference")]
        public Reference Reference { get; set; }

        [XmlElement("subject")]
        public XDFSubject Subject { get; set; }

        [XmlElement("experiment")]
        public XDFExperiment Experiment { get; set; }

        [XmlElement("facility")]
        public XDFFacility Facility { get; set; }

        [XmlElement("nfx")]
        public XDFNFXMetaData NFX { get; set; }

        /// <summary>
        /// Channels are written only when the array has entries. The other sections follow in a
        /// fixed order (reference, acquisition, subject, experiment, facility), and any null
        /// section is skipped. NFX is read by the accessors but is not written to the outlet.
        /// </summary>
        public void Write2OutletDesc(XMLElement desc)
        {
            if (!CollectionHelper.IsNullOrEmpty(Channels))
            {
                XMLElement channels = desc.append_child("channels");
                foreach (EEGChannel c in Channels)
                {
                    c.Write2OutletChannels(channels);
                }
            }
            Reference?.Write2OutletDesc(desc);
            Acquisition?.Write2OutletDesc(desc);
            Subject?.Write2OutletDesc(desc);
            Experiment?.Write2OutletDesc(desc);
            Facility?.Write2OutletDesc(desc);
        }

        /// <summary>
        /// Builds a fresh FactoryDefault instance on each call before writing it, so the written
        /// defaults do not depend on any instance a caller holds.
        /// </summary>
        public static void WriteDefaultEEGMetaData2Desc(XMLElement desc)
        {
            var defaultEEGMetaData = FactoryDefault();
            defaultEEGMetaData.Write2OutletDesc(desc);
        }


        /// <summary>
        /// Returns NFX.Comments unless NFX is missing or CollectionHelper.IsNullOrEmpty reports the
        /// text as null or empty. The string accessors below follow the same pattern for their own
        /// fields.
        /// </summary>
        public string Comments
        {
            get
            {
                if (NFX == null)
                {
                    return _unknown;
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(NFX.Comments))
                    {
                        return NFX.Comments;
                    }
                    return _unknown;
                }
            }
        }

        public string Diagnosis
        {
            get 
            {
                if(NFX == null)
                {
                    return _unknown; 
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(NFX.Diagnosis))
                    {
                        return NFX.Diagnosis;
                    }
                    return _unknown;
                }
            }
        }

        public List<string> DiagnosisList
        {
            get
            {
                if (NFX == null)
                {
                    return new List<string>(); ;
                }
                else
                {
                    // Returns NFX's own list, so a caller's changes to it reach NFX. A missing or
                    // empty list instead yields a new, unlinked empty list on every call.
                    if (!CollectionHelper.IsNullOrEmpty(NFX.DiagnosisList))
                    {
                        return NFX.DiagnosisList;
                    }
                    return new List<string>();
                }
            }
        }

        public string Clinician
        {
            get
            {
                // The null-conditional handles a missing Experiment and a missing Investigator in
                // one test.
                if (Experiment?.Investigator == null)
                {
                    return _unknown;
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(Experiment.Investigator.Name))
                    {
                        return Experiment.Investigator.Name;
                    }
                    return _unknown;
                }
            }
        }

        public string Technician
        {
            get
            {
                if (Facility == null)
                {
                    return _unknown;
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(Facility.Technician))
                    {
                        return Facility.Technician;
                    }
                    return _unknown;
                }
            }
        }

        public string DeviceType
        {
            get 
            {
                if(Acquisition == null)
                {
                    return _unknown;
                }

                // Reports the acquisition model, not the manufacturer.
                if (!CollectionHelper.IsNullOrEmpty(Acquisition.Model))
                {
                    return Acquisition.Model;
                }
                return _unknown;
            }
        }

        public string Condition
        {
            get
            {
                if (Experiment?.Task == null)
                {
                    return _unknown;
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(Experiment.Task.Label))
                    {
                        return Experiment.Task.Label;
                    }
                    return _unknown;
                }
            }
        }

        public DateTime DOB
        {
            get 
            {
                // Fallback used when NFX is missing, its DOB text is empty, or parsing that text
                // fails.
                DateTime defaultDOB = new DateTime(2000, 1, 1);
                if (NFX == null)
                {
                    return defaultDOB;
                }
                else
                {
                    if(CollectionHelper.IsNullOrEmpty(NFX.DOB))
                    {
                        return defaultDOB;
                    }

                    DateTime dt;
                    // TryParse uses the current culture, so the same DOB text can parse to
                    // different dates, or fail, under different regional settings.
                    if(DateTime.TryParse(NFX.DOB, out dt))
                    {
                        return dt;
                    }
                    return defaultDOB;
                }
            }
        }

        public string Gender
        {
            get
            {
                if (Subject == null)
                {
                    return _unknown;
                }
                else
                {
                    if (!CollectionHelper.IsNullOrEmpty(Subject.Gender))
                    {
                        return Subject.Gender;
                    }
                    return _unknown;
                }
            }
        }

        public string Handedness
        {
            get
            {
                if (Subject == null)
                {
                    return _unknown;
                }

                if (!CollectionHelper.IsNullOrEmpty(Subject.Handedness))
                {
                    return Subject.Handedness;
                }
                else
                {
                    return _unknown;
                }
            }
        }

        public int Id
        {
            // Zero stands for a missing subject, so a subject whose Id is zero cannot be told
            // apart from it.
            get { return Subject == null ? 0 : Subject.Id; }
        }

        /// <summary>
        /// Only channels, reference and acquisition are filled. Subject, Experiment, Facility and
        /// NFX stay null, so their accessors return the fallbacks and Write2OutletDesc skips them.
        /// </summary>
        public static LSLEEGMetaData FactoryDefault()
        {
            return new LSLEEGMetaData()
            {
                Channels = EEGChannel.Factory1020Channels(),
                Reference = new Reference()
                {
                    Label = "A1A2",
                    CommonAverage = "No",
                    Substracted = "Yes"
                },
                Acquisition = new Acquisition()
                {
                    Manufacturer = "Generic Manufacturer",
                    Model = "Generic Model",
                    Precision = 16,
                    CompensatedLag = 0.0,
                }
            };
        }
    }

    [XmlType("reference")]
    public class Reference
    {
        [XmlElement("label")]
        public string Label { get; set; }

        [XmlElement("subtracted")]
        public string Substracted { get; set; }

        [XmlElement("common_average")]
        public string CommonAverage { get; set; }

        /// <summary>
        /// Null fields are replaced with fixed defaults before writing. In contrast, the subject,
        /// task, investigator and facility writers pass their strings through unchanged.
        /// </summary>
        public void Write2OutletDesc(XMLElement desc)
        {
            XMLElement reference = desc.append_child("reference");
            
            reference.append_child_value("label", (Label == null) ? "NoLabel" : Label);
            reference.append_child_value("subtracted", (Substracted == null) ? "Yes" : Substracted);
            reference.append_child_value("common_average", (CommonAverage == null) ? "No" : CommonAverage);
        }
    }

    [XmlType("experiment")]
    public class XDFExperiment
    {
        [XmlElement("task")]
        public XDFTask Task { get; set; }

        [XmlElement("investigator")]
        public XDFInvestigator Investigator { get; set; }

        public void Write2OutletDesc(XMLElement desc)
        {
            // The experiment element is appended even when both Task and Investigator are null;
            // task is written before investigator.
            XMLElement experiment = desc.append_child("experiment");
            Task?.Write2OutletDesc(experiment);
            Investigator?.Write2OutletDesc(experiment);
        }
    }

    [XmlType("facility")]
    public class XDFFacility
    {
        [XmlElement("technician")]
        public string Technician { get; set; }

        public void Write2OutletDesc(XMLElement experiment)
        {
            // LSLEEGMetaData.Write2OutletDesc calls this with the top-level description element,
            // so facility sits beside experiment rather than inside it.
            experiment.append_child("facility").append_child_value("technician", Technician);            
        }
    }

    [XmlType("investigator")]
    public class XDFInvestigator
    {
        [XmlElement("name")]
        public string Name { get; set; }

        public void Write2OutletDesc(XMLElement experiment)
        {
            // XDFExperiment.Write2OutletDesc calls this, so investigator is nested inside the
            // experiment element, after task.
            experiment.append_child("investigator").append_child_value("name", Name);
        }
    }

    [XmlType("nfx")]
    public class XDFNFXMetaData
    {
        /// <summary>
        /// Kept as text; LSLEEGMetaData.DOB parses it again on each read.
        /// </summary>
        [XmlElement("dob")]
        public string DOB { get; set; }

        [XmlElement("recordingtime")]
        public string RecordingTime { get; set; }

        [XmlElement("deviceserialno")]
        public string DeviceSerialNo { get; set; }

        [XmlElement("recordingtype")]
        public string RecordingType { get; set; }

        [XmlElement("diagnosis")]
        public string Diagnosis { get; set; }

        /// <summary>
        /// Because this is a List marked XmlElement, XmlSerializer writes each entry as its own
        /// repeated diagnosislist element, with no wrapping element.
        /// </summary>
        [XmlElement("diagnosislist")]
        public List<string> DiagnosisList { get; set; }

        [XmlElement("firstname")]
        public string FirstName { get; set; }

        [XmlElement("lastname")]
        public string LastName { get; set; }

        [XmlElement("Ethnicity")]
        public string Ethnicity { get; set; }

        [XmlElement("treatmentplan")]
        public string TreatmentPlan { get; set; }

        [XmlElement("comments")]
        public string Comments { get; set; }

        [XmlElement("timecroppingtype")]
        public string TimeCroppingType { get; set; }
    }

    [XmlType("subject")]
    public class XDFSubject
    {
        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("age")]
        public int Age { get; set; }

        [XmlElement("gender")]
        public string Gender { get; set; }

        [XmlElement("handedness")]
        public string Handedness { get; set; }

        public void Write2OutletDesc(XMLElement desc)
        {
            XMLElement subject = desc.append_child("subject");
            // Id and Age are value types, so they are always written as numbers, with zero when
            // unset.
            subject.append_child_value("id", Id.ToString());
            subject.append_child_value("age", Age.ToString());
            subject.append_child_value("gender", Gender);
            subject.append_child_value("handedness", Handedness);
        }
    }

    [XmlType("task")]
    public class XDFTask
    {
        [XmlElement("label")]
        public string Label { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("citation")]
        public string Citation { get; set; }

        public void Write2OutletDesc(XMLElement experiment)
        {
            // All three strings are written as given, with no placeholder substituted for null.
            XMLElement task = experiment.append_child("task");
            task.append_child_value("label", Label);
            task.append_child_value("description", Description);
            task.append_child_value("citation", Citation);
        }
    }
}
