/*
 * Reads a simple layer description from XML: valueA, then count, then the item list, and closes
 * the reader when done.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Xml;

    internal class SimpleLayerFileInfo : LayerFileInfo
    {
        internal int valueA = -1;

        public SimpleLayerFileInfo()
        {
        }

        internal void ReadFrom(XmlReader reader)
        {
            this.valueA = ReadInt(reader, ryehn.relyo(47246));
            this.count = ReadInt(reader, ryehn.relyo(47240));

            ReadItems(reader);
            reader.Close();
        }
    }
}
