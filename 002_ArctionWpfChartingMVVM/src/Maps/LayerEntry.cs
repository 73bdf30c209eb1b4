/*
 * Describes one layer file: its name, file name, parsed file info, layer type (default Other) and
 * text encoding (default UTF-8).
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Text;

    internal class LayerEntry
    {
        internal string name;

        internal string fileName;

        internal LayerFileInfo fileInfo;

        internal MapLayer.LayerType layerType = MapLayer.LayerType.Other;

        internal Encoding textEncoding = Encoding.UTF8;

        public LayerEntry()
        {
        }
    }
}
