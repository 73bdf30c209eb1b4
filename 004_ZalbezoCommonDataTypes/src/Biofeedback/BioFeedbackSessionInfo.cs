/*
 * Carries a session's task name and its reward and inhibit variable names. It converts them to and
 * from XML text with XmlSerializer, using the element names taskname, reward and inhibit.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Zalbezo.Common.DataTypes.Biofeedback
{
    [XmlType("SessionInfo")]
    public class BioFeedbackSessionInfo
    {
        [XmlElement("taskname")]
        public string TaskName { get; set; }
        [XmlElement("reward")]
        public string RewardVariable { get; set; }
        [XmlElement("inhibit")]
        public string InhibitVariable { get; set; }

        public string ToXMLString()
        {

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from adding the
            // xsi and xsd namespace declarations to the root element.
            ns.Add(string.Empty, string.Empty);
            XmlSerializer xsr = new XmlSerializer(typeof(BioFeedbackSessionInfo));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            using (var stringWriter = new StringWriter())
            {
                // The writer is disposed before stringWriter is read, so all buffered output has
                // been flushed into it.
                using (var writer = XmlWriter.Create(stringWriter, settings))
                {
                    xsr.Serialize(writer, this, ns);
                }
                return stringWriter.ToString();

            }
        }

        public static BioFeedbackSessionInfo FromXMLString(string str)
        {

            XmlSerializer xsr = new XmlSerializer(typeof(BioFeedbackSessionInfo));
            return  (BioFeedbackSessionInfo)xsr.Deserialize(new StringReader(str));
        }
    }
}
