/*
 * Contract for selection state that raises PropertyChanged through INotifyPropertyChanged; each of
 * its Names, Values and Data lists can be replaced whole through its setter.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal interface ISelectionModel : INotifyPropertyChanged
    {
        bool IsActive { get; set; }
        string Title { get; set; }
        List<string> Names { get; set; }
        List<string> Values { get; set; }
        List<byte[]> Data { get; set; }
    }
}
