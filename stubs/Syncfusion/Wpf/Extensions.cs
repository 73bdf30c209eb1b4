// Stand-in for Syncfusion.Data.Extensions (collection helpers of the Syncfusion controls).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syncfusion.Data.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new ObservableCollection<T>(source);
    }
}
