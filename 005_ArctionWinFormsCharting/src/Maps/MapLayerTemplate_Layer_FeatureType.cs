/*
 * Adds scale limits, a plot order and an update sequence to the common template data, all -1 until
 * they are read. DecodeData reads authority, the two scales, the plot order and the update
 * sequence in that order, then the author list, and then closes the reader, so the caller cannot
 * reuse it.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate_Layer_FeatureType : MapLayerTemplate_Common
    {
        internal int m_scaleMinimum = -1;
        internal int m_scaleMaximum = -1;
        internal int m_plotOrder = -1;
        internal int m_updateSequence = -1;

        public MapLayerTemplate_Layer_FeatureType()
        {
            
        }
        internal void DecodeData(XmlReader reader)
        {
            
            m_authority = ReadElementContentAsInt(reader, "authority"); 
            m_scaleMinimum = ReadElementContentAsInt(reader, "scaleMinimum");
            m_scaleMaximum = ReadElementContentAsInt(reader, "scaleMaximum"); 
            m_plotOrder = ReadElementContentAsInt(reader, "plotOrder"); 
            m_updateSequence = ReadElementContentAsInt(reader, "updateSequence");
            EncodingAuthors(reader);
            reader.Close();

        }
    }
}
