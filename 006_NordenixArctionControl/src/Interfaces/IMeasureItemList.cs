/*
 * Describes a provider of item names and shortcut items, tagged with the ItemSelectorType it
 * serves.
 */
using System.Collections.Generic;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Enums;

namespace Nordenix.Arction.Control.Interfaces;

public interface IMeasureItemList
{
    ItemSelectorType ItemSelectorType { get; }
    List<string>GetItemList();
    List<ShortcutItem> GetShortcuts();
}
