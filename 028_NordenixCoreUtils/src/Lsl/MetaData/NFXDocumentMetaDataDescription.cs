/*
 * Models the XML desc element of a stream info, holding the NFX document metadata as an
 * nfxdocument child so XmlSerializer can read or write it.
 */
using System.Xml.Serialization;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Lsl.MetaData;

namespace Nordenix.CoreUtils.Lsl.MetaData
{
    [XmlType("desc")]
    public class NFXDocumentMetaDataDescription
    {
        #region Properties
        [XmlElement("nfxdocument")]
        public NFXDocumentMetaData NFXDocument { get; set; }
        #endregion

        #region Methods
        public void Write2OutletDesc(XMLElement desc)
        {
        }
        #endregion
    }
}
