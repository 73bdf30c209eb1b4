/*
 * Supplies the source-space item selector. The item list is the area names of the first atlas from
 * a newly created LCMV5003Calculator. The shortcuts group hard-coded area names into five lobes,
 * and each lobe has a full list plus left and right halves. Every name ends in L or R, and that
 * suffix decides which half it belongs to.
 */
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.Arction.Control.Models.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Arction.Control.Models
{
    public class SourceItemList : IMeasureItemList
    {
        public ItemSelectorType ItemSelectorType => ItemSelectorType.Source;


        public List<string> GetItemList()
        {
            // A new calculator is created on every call, and only Atlases[0] is read.
            return new LCMV5003Calculator().Atlases[0].Areas.Select(a => a.AreaName).ToList();
        }


        public List<ShortcutItem> GetShortcuts()
        {
            // Each full lobe list holds its left and right names interleaved, so All equals Left
            // plus Right. Here 18 frontal names split into 9 left and 9 right.
            List<string> frontal = new()
            {
                "caudalmiddlefrontal L",
                "caudalmiddlefrontal R",
                "rostralmiddlefrontal L",
                "rostralmiddlefrontal R",
                "superiorfrontal L",
                "superiorfrontal R",
                "lateralorbitofrontal L",
                "lateralorbitofrontal R",
                "medialorbitofrontal L",
                "medialorbitofrontal R",
                "parsopercularis L",
                "parsopercularis R",
                "parsorbitalis L",
                "parsorbitalis R",
                "parstriangularis L",
                "parstriangularis R",
                "frontalpole L",
                "frontalpole R"
            };
            List<string> frontalLeft = new()
            {
                "caudalmiddlefrontal L",
                "rostralmiddlefrontal L",
                "superiorfrontal L",
                "lateralorbitofrontal L",
                "medialorbitofrontal L",
                "parsopercularis L",
                "parsorbitalis L",
                "parstriangularis L",
                "frontalpole L"
            };
            List<string> frontalRight = new()
            {
                "caudalmiddlefrontal R",
                "rostralmiddlefrontal R",
                "superiorfrontal R",
                "lateralorbitofrontal R",
                "medialorbitofrontal R",
                "parsopercularis R",
                "parsorbitalis R",
                "parstriangularis R",
                "frontalpole R"
            };
            // 14 temporal names split into 7 left and 7 right.
            List<string> temporal = new()
            {
                "superiortemporal L",
                "superiortemporal R",
                "middletemporal L",
                "middletemporal R",
                "inferiortemporal L",
                "inferiortemporal R",
                "bankssts L",
                "bankssts R",
                "fusiform L",
                "fusiform R",
                "transversetemporal L",
                "transversetemporal R",
                "temporalpole L",
                "temporalpole R"
            };
            List<string> temporalLeft = new()
            {
                "superiortemporal L",
                "middletemporal L",
                "inferiortemporal L",
                "bankssts L",
                "fusiform L",
                "transversetemporal L",
                "temporalpole L"
            };
            List<string> temporalRight = new()
            {
                "superiortemporal R",
                "middletemporal R",
                "inferiortemporal R",
                "bankssts R",
                "fusiform R",
                "transversetemporal R",
                "temporalpole R"
            };
            // 6 central names split into 3 left and 3 right.
            List<string> central = new()
            {
                "precentral L",
                "precentral R",
                "postcentral L",
                "postcentral R",
                "paracentral L",
                "paracentral R"
            };
            List<string> centralLeft = new() { "precentral L", "postcentral L", "paracentral L" };
            List<string> centralRight = new() { "precentral R", "postcentral R", "paracentral R" };
            // 8 parietal names split into 4 left and 4 right.
            List<string> parietal = new()
            {
                "inferiorparietal L",
                "inferiorparietal R",
                "superiorparietal L",
                "superiorparietal R",
                "supramarginal L",
                "supramarginal R",
                "precuneus L",
                "precuneus R"
            };
            List<string> parietalLeft = new()
            {
                "inferiorparietal L",
                "superiorparietal L",
                "supramarginal L",
                "precuneus L"
            };
            List<string> parietalRight = new()
            {
                "inferiorparietal R",
                "superiorparietal R",
                "supramarginal R",
                "precuneus R"
            };
            // 8 occipital names split into 4 left and 4 right.
            List<string> occipital = new()
            {
                "lateraloccipital L",
                "lateraloccipital R",
                "lingual L",
                "lingual R",
                "cuneus L",
                "cuneus R",
                "pericalcarine L",
                "pericalcarine R"
            };
            List<string> occipitalLeft = new()
            {
                "lateraloccipital L",
                "lingual L",
                "cuneus L",
                "pericalcarine L"
            };
            List<string> occipitalRight = new()
            {
                "lateraloccipital R",
                "lingual R",
                "cuneus R",
                "pericalcarine R"
            };
            // Five shortcuts are returned in lobe order, without commands; SetShortcutActions must
            // be called on each one before its buttons act.
            return new List<ShortcutItem>
            {
                new("Frontal", frontal, frontalLeft, frontalRight),
                new("Temporal", temporal, temporalLeft, temporalRight),
                new("Central", central, centralLeft, centralRight),
                new("Parietal", parietal, parietalLeft, parietalRight),
                new("Occipital", occipital, occipitalLeft, occipitalRight)
            };
        }

    }
}
