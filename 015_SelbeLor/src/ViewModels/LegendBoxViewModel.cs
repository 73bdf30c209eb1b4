/*
 * Keeps the legend entries for a legend box in an observable collection whose contents
 * SetLegendItems replaces.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace SelbeLor.ViewModels
{
    public class LegendBoxViewModel : BindableBase
    {
        public ObservableCollection<LegendItemViewModel> LegendItems { get; set; }

        public LegendBoxViewModel()
        {
            LegendItems = new ObservableCollection<LegendItemViewModel>();
        }

        public void SetLegendItems(List<LegendItemViewModel> legendItems)
        {
            // Clearing and refilling keeps the same collection instance, so bindings to
            // LegendItems stay attached; every Add raises its own change notification.
            LegendItems.Clear();

            foreach (var legend in legendItems)
            {
                LegendItems.Add(legend);
            }
        }
    }
}
