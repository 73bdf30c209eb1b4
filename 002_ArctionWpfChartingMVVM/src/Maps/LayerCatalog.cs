/*
 * Plain container for a named, described layer catalog that holds its LayerEntry list; the two
 * integers stay -1 until assigned.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Collections.Generic;

    internal class LayerCatalog
    {
        internal string name;

        internal string description;

        internal int firstValue = -1;

        internal int secondValue = -1;

        internal List<LayerEntry> entries = new List<LayerEntry>();

        public LayerCatalog()
        {
        }
    }
}
