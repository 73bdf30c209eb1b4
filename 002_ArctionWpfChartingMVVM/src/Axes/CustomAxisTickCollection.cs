namespace Arction.Wpf.ChartingMVVM.Axes
{
	/// <summary>
	/// Collection class for <see cref="CustomAxisTick"/> objects
	/// </summary>
    public class CustomAxisTickCollection : ChildObjectCollection<CustomAxisTick>
    {
		/// <summary>
		/// Holds custom ticks. The ownership handling comes from ChildObjectCollection.
		/// </summary>
		public CustomAxisTickCollection()
	    {
	    }
    }
}
