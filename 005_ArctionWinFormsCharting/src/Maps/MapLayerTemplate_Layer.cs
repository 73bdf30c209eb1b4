/*
 * Describes one layer in a map template: its name, style instruction and shared template data, a
 * layer type that defaults to Other, and an object-file encoding that defaults to UTF-8.
 */
using System.Text;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate_Layer
    {
        internal string m_strLayerName; 
        internal string m_strStyleInstruction;
        internal MapLayerTemplate_Common m_MapLayerTemplate_Common;
        internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;
        internal Encoding m_ObjectFilesEncoding = Encoding.UTF8;
        public MapLayerTemplate_Layer()
        {

        }
    }
}
