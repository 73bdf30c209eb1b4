/*
 * Sizes a ComboBox to its widest item by opening its drop-down through UI Automation so item
 * containers get generated, measuring them, then closing it again. One handler listens to both the
 * generator's StatusChanged and DropDownOpened; it waits until containers exist, detaches itself
 * from both, measures, sets Width and collapses.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalbezo.Common.WPF.Extensions
{
    public static class ComboBoxExtensionMethods
    {
        public static void SetWidthFromItems(this ComboBox comboBox)
        {
            // Starting width, kept when no item container is wider, so the result is never below
            // 19.
            double comboBoxWidth = 19;

            // Create AutomationPeer
            var peer = new ComboBoxAutomationPeer(comboBox);

            // Get the expand/collapse pattern
            var provider = (IExpandCollapseProvider)peer.GetPattern(PatternInterface.ExpandCollapse);

            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            var eventHandler = default(System.EventHandler);
            eventHandler = (sender, args) =>
            {
                // ItemContainerGenerator must have finished generating its
                // items
                if (comboBox.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Remove the event handler
                comboBox.ItemContainerGenerator.StatusChanged -= eventHandler;
                comboBox.DropDownOpened -= eventHandler;

                // Measure each item container and keep the widest
                foreach (var item in comboBox.Items)
                {
                    var comboBoxItem = comboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                    if (comboBoxItem == null)
                    {
                        continue;
                    }

                    // Measuring with unbounded space gives each item's natural width; items
                    // without a generated container are skipped above.
                    comboBoxItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    if (comboBoxItem.DesiredSize.Width > comboBoxWidth)
                    {
                        comboBoxWidth = comboBoxItem.DesiredSize.Width;
                    }
                }

                comboBox.Width = comboBoxWidth;

                // Now collapse
                provider.Collapse();
            };

            comboBox.ItemContainerGenerator.StatusChanged += eventHandler;
            comboBox.DropDownOpened += eventHandler;

            // Start the expand/collapse
            if (comboBox.IsEnabled)
            {
                provider.Expand();
            }
        }
    }
}
