/*
 * Supplies the surface item selector. Its items are the channel name list from EEG1020Helper, and
 * ShortcutItemHelper derives the shortcuts from that same list.
 */
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.Arction.Control.Models.Enums;
using System.Collections.Generic;

namespace Nordenix.Arction.Control.Models
{
    public class SurfaceItemList : IMeasureItemList
    {
        public ItemSelectorType ItemSelectorType => ItemSelectorType.Surface;


        public List<string> GetItemList()
        {
            return EEG1020Helper.NordenixChannelNames19;
        }


        public List<ShortcutItem> GetShortcuts()
        {
            // Builds the shortcuts from GetItemList, so the items and the shortcuts come from the
            // same channel list.
            return ShortcutItemHelper.GetEEGChannelShortcutItems(GetItemList());
        }
    }
}
