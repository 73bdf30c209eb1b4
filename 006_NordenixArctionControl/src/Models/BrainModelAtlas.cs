/*
 * Names an atlas and holds its list of areas and a Selected string.
 */
using System.Collections.Generic;

namespace Nordenix.Arction.Control.Models
{
    public class BrainModelAtlas
    {
        public List<BrainModelAtlasArea> Areas { get; set; }

        public string Name { get; set; }

        public string Selected { get; set; }
    }
}
