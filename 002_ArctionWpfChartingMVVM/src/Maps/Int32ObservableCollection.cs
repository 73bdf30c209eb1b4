/*
 * Passes each change to the base handler first. If the StencilArea held through a weak reference
 * is still alive, its source points are then invalidated so it rebuilds from the new values.
 */
using System.Collections.Specialized;
using System.Windows;
namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary> Observable collection of 32-bit signed integers. </summary>
    public class Int32ObservableCollection : ValueTypeCollection<int>
    {
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if (false == this.m_weakRef_StencilArea.IsAlive)
                return;

            StencilArea stencilArea = this.m_weakRef_StencilArea.Target as StencilArea;

            if (null == stencilArea)
                return;

            stencilArea.InvalidateStencilArea((uint)eChartFields.STENCILAREA_SOURCE_POINTS, null);
        }
    }
}
