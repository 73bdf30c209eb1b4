using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Interface for combined DrawData handling operations.
	/// </summary>
	[Description("Interface for combined DrawData handling operations.")]
	internal interface IDDContainer
	{
		/// <summary>
		/// Free draw data.
		/// </summary>
		void FreeDrawData();
	}
}
