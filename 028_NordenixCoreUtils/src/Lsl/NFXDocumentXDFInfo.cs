/*
 * Represents an LSL stream info as an XML info element whose desc child carries the NFX document
 * metadata. Instances come from a live inlet's StreamInfo or from XML text. Writing the header
 * chunk goes to the base class generic helper with this type, and writing the outlet description
 * goes to the description object.
 */
using System.IO;
using System.Xml.Serialization;
using Nordenix.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Lsl.MetaData;

namespace Nordenix.CoreUtils.Lsl
{
    [XmlType("info")]
    public class NFXDocumentXDFInfo : LSLStreamInfoBase
    {
        #region Properties
        [XmlElement("desc")]
        public NFXDocumentMetaDataDescription Description { get; set; }
        #endregion

        #region Member
        public override void DescriptionWrite2OutletDesc(XMLElement xmlElement)
        {
            // Requires Description to be set. FromInletInfo always sets one, but XML deserialized
            // by FromXMLString leaves it null when no desc element is present.
            Description.Write2OutletDesc(xmlElement);
        }

        public override void WriteStreamHeaderChunk(int streamid, BinaryWriter xdfwriter)
        {
            WriteStreamHeaderChunk<NFXDocumentXDFInfo>(streamid, xdfwriter);
        }
        #endregion

        #region Static Factory 
        public static NFXDocumentXDFInfo FromInletInfo(StreamInfo info)
        {
            var baseobject = FromInletInfo<NFXDocumentXDFInfo>(info);
            var description = info.desc();
            NFXDocumentMetaDataDescription meta = new NFXDocumentMetaDataDescription();
            baseobject.Description = meta;
            return baseobject;
        }

        public static new NFXDocumentXDFInfo FromXMLString(string text)
        {
            var xserializer = new XmlSerializer(typeof(NFXDocumentXDFInfo));
            return (NFXDocumentXDFInfo)xserializer.Deserialize(new StringReader(text));
        }
        #endregion
    }
}
