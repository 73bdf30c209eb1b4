/*
 * Holds a map template's title, abstract, SRS, nominal scale and layer list; the numeric fields
 * start at -1 and the layer list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate
    {
        internal string m_mapTitle;
        internal string m_mapAbstract;
        internal int m_mapSrs = -1;
        internal int m_mapNominalScale = -1;        
        internal List<MapLayerTemplate_Layer> m_layers = new List<MapLayerTemplate_Layer>();
        
        public MapLayerTemplate()
        {
            
        }
    }
}
