/*
 * Pairs an atlas's position in a calculator's atlas list with its area names.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.Inverse.SourceModel.Atlas
{
    public class AtlasAreaList
    {
        public int AtlasIndex { get; set; }
        public List<string> AreaNames { get; set; }
    }
}
