using System.ComponentModel;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Grid options.
	/// </summary>
	[Description("Grid options.")]
	public interface IGridOptions
	{
		/// <summary>
		/// Grid visible.
		/// </summary>
		[Description("Grid visible.")]
		bool Visible
		{
			get;
			set;
		}

		/// <summary>
		/// Grid color.
		/// </summary>
		[Description("Grid color.")]
		Color Color
		{
			get;
			set;
		}

		/// <summary>
		/// Grid pattern.
		/// </summary>
		[Description("Grid pattern.")]
		LinePattern Pattern
		{
			get;
			set;
		}

		/// <summary>
		/// Pattern scale.
		/// </summary>
		[Description("Pattern scale.")]
		int PatternScale
		{
			// Kept as an int, unlike the double coordinates used elsewhere.
			get;
			set;
		}
		/// <summary>
		/// Every object already has ToString, so redeclaring it here only makes it visible through
		/// the interface and costs implementers nothing.
		/// </summary>
		string ToString();
	}
}
