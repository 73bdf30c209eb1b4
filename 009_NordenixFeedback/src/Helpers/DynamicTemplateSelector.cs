/*
 * Picks a DataTemplate by using the item's TemplateKey as a resource key, searched upward from the
 * container element. Other items fall back to the default selection.
 */
using Nordenix.Feedback.Models;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Helpers
{
    public class DynamicTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TemplateItem templateItem = item as TemplateItem;

            if (templateItem is not null && container is FrameworkElement element)
                return element.FindResource(templateItem.TemplateKey) as DataTemplate;

            return base.SelectTemplate(item, container);
        }
    }
}
