using System.Collections.Specialized;

#region usings

using Arction.Wpf.ChartingMVVM.Views.ViewXY;

#endregion

namespace Arction.Wpf.ChartingMVVM.Axes
{
	/// <summary>
	/// Cover class for Y axis list
	/// </summary>
    public class AxisYCollection : ChildObjectCollection<AxisY>
    {
		#region constructors

	    public AxisYCollection()
	    {
		    // Property changes matching this mask bit are not forwarded through the collection.
		    IgnorePropertyMask = 1024;
	    }

		#endregion

		#region public virtual methods

		/// <summary>
		/// The owner is captured before the base handler runs. The Y axis panel and margin are
		/// recomputed only after the base has processed the change. With no ViewXY owner, the view
		/// calls are skipped.
		/// </summary>
		internal override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var view = m_owner.Target as ViewXY;

			base.OnCollectionChanged(sender, e);

			if (view != null)
			{
				view.UpdateYAxisPanelVisibility();
				view.CalculateAxisYMargin();
			}
		}

		#endregion

    }
}
