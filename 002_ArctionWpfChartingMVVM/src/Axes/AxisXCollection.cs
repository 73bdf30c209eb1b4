/*
 * Holds the X axes of an XY view and tells the parent ViewXY after each collection change. m_flags
 * is set to a fixed value on construction.
 */
using System.Collections.Specialized;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    public class AxisXCollection : ChildObjectCollection<AxisX>
    {
        public AxisXCollection()
        {
            this.m_flags = 1024u;
        }

        internal override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The parent is read before base handling, and it is null when there is no parent or
            // the parent is not a ViewXY.
            ViewXY owner = m_weakParent.Target as ViewXY;
            base.OnCollectionChanged(sender, e);
            if (owner != null)
                owner.OnAxisCollectionChanged();
        }
    }
}
