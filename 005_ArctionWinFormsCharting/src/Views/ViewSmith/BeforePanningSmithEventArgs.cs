using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Views.ViewSmith
{
    /// <summary>
	/// Arguments for BeforePanning event of the Smith view
	/// </summary>
	public class BeforePanningSmithEventArgs : BeforePropChangeEventArgs<PointSmith>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BeforePanningSmithEventArgs()
			: base()
		{
		}
	}

	/// <summary>
	/// Arguments for Panned event of the Smith view
	/// </summary>
	public class PannedSmithEventArgs : AfterPropChangeEventArgs<PointSmith>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PannedSmithEventArgs()
			: base()
		{
		}
	}
}
