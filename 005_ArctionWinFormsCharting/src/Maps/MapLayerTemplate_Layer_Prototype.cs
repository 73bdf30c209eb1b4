/*
 * Adds remove, action, nominal scale and connection fields to the common template data, all -1
 * until they are read. DecodeData reads removeID, authority, nominalScale and connectedUpTo in
 * that order, then the author list, and then closes the reader.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate_Layer_Prototype : MapLayerTemplate_Common
    {
        internal int m_removeID = -1;
        internal int m_actionID = -1;
        internal int m_nominalScale = -1;
        internal int m_connectedUpTo = -1;
        public MapLayerTemplate_Layer_Prototype()
        {

        }
        internal void DecodeData(XmlReader reader)
        {
            m_removeID = ReadElementContentAsInt(reader, "removeID");
            m_authority = ReadElementContentAsInt(reader, "authority"); 
            m_nominalScale = ReadElementContentAsInt(reader, "nominalScale");
            m_connectedUpTo = ReadElementContentAsInt(reader, "connectedUpTo");
            EncodingAuthors(reader);
            reader.Close();

        }
    }
}
