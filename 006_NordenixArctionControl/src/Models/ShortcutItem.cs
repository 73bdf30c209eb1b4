/*
 * A named shortcut over a group of items, with commands to select all of them, only the left
 * subset or only the right subset.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Nordenix.Arction.Control.Models
{
    public class ShortcutItem
    {
        public string Name { get; }
        public ICommand AllCommand { get; set; }
        public ICommand LeftCommand { get; set; }
        public ICommand RightCommand { get; set; }
        public List<string> AllItems { get; }
        public List<string> LeftItems { get; }
        public List<string> RightItems { get; }

        /// <summary>
        /// The left and right buttons appear when either subset has items.
        /// </summary>
        public bool ShowLRButtons => LeftItems.Any() || RightItems.Any();

        public ShortcutItem(string name, List<string> allItems, List<string> leftItems,
            List<string> rightItems)

        {
            this.Name = name;
            this.AllItems = allItems;
            this.LeftItems = leftItems;
            this.RightItems = rightItems;
        }

        /// <summary>
        /// The command properties stay null until this is called, so the buttons do nothing before
        /// then.
        /// </summary>
        public void SetShortcutActions(Action allCommand, Action leftCommand, Action rightCommand)
        {
            this.AllCommand = new DelegateCommand(allCommand);
            // Left and Right can execute only while their list is non-empty; All has no condition
            // and is always executable.
            this.LeftCommand = new DelegateCommand(leftCommand, () => this.LeftItems.Count > 0);
            this.RightCommand = new DelegateCommand(rightCommand, () => this.RightItems.Count > 0);
        }
    }
}
