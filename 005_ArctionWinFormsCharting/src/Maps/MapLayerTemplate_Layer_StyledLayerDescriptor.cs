/*
 * Adds an action ID to the common template data. DecodeData reads actionID before authority, then
 * the author list, and then closes the reader, so the XML must keep that element order.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate_Layer_StyledLayerDescriptor : MapLayerTemplate_Common
    {
        internal int m_actionID = -1;
        public MapLayerTemplate_Layer_StyledLayerDescriptor()
        {
            
        }
        internal void DecodeData(XmlReader reader)
        {            
            m_actionID = ReadElementContentAsInt(reader, "actionID");
            m_authority = ReadElementContentAsInt(reader, "authority"); 
            EncodingAuthors(reader);
            reader.Close();

        }
    }
}
