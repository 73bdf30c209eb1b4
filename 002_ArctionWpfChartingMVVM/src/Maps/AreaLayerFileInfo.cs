/*
 * Reads an area layer description from XML: count and four integers in a fixed element order, then
 * the item list.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Xml;

    internal class AreaLayerFileInfo : LayerFileInfo
    {
        internal int valueB = -1;

        internal int valueE = -1;

        internal int valueF = -1;

        internal int valueG = -1;

        public AreaLayerFileInfo()
        {
        }

        internal void ReadFrom(XmlReader reader)
        {
            this.count = ReadInt(reader, ryehn.relyo(47262));
            this.valueB = ReadInt(reader, ryehn.relyo(47460));
            this.valueE = ReadInt(reader, ryehn.relyo(47476));
            this.valueF = ReadInt(reader, ryehn.relyo(47485));
            this.valueG = ReadInt(reader, ryehn.relyo(47430));

            ReadItems(reader);
            // Because the reader is closed here, the caller's reader cannot be used after ReadFrom
            // returns.
            reader.Close();
        }
    }
}
