/*
 * Reads a grid layer description from XML: three integers and count, then the item list, closing
 * the reader afterwards.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Xml;

    internal class GridLayerFileInfo : LayerFileInfo
    {
        internal int valueA = -1;

        internal int valueB = -1;

        internal int valueC = -1;

        internal int valueD = -1;

        public GridLayerFileInfo()
        {
        }

        internal void ReadFrom(XmlReader reader)
        {
            // ReadToFollowing only moves forward, so valueA's element must come before the count
            // element in the document.
            this.valueA = ReadInt(reader, ryehn.relyo(47323));
            this.count = ReadInt(reader, ryehn.relyo(47269));
            this.valueC = ReadInt(reader, ryehn.relyo(47275));
            this.valueD = ReadInt(reader, ryehn.relyo(47294));

            ReadItems(reader);
            reader.Close();
        }
    }
}
