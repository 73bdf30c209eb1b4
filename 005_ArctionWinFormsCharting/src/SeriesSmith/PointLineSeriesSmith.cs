using System;
using System.ComponentModel;
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Axes;

using Arction.WinForms.Charting.Views.ViewSmith;

namespace Arction.WinForms.Charting.SeriesSmith
{
	/// <summary>
	/// Point line series for smith chart.
	/// </summary>
	[Serializable, Description("Point line series for smith chart.")]
	public class PointLineSeriesSmith : SeriesBaseSmith
  	{

        /// <summary>
        /// Construnctor
        /// </summary>
        public PointLineSeriesSmith() : base()
        {
			// Builds the default line, point, palette and title styles, which the drawing and
			// hit-test code later reads without checking them for null.
			Construct();
        }

        /// <summary>
        /// Construnctor
        /// </summary>
		public PointLineSeriesSmith(ViewSmith owner, AxisSmith axisSmith) : base(owner, axisSmith)
		{
			// Same setup as the parameterless constructor, but the owner view and Smith axis are
			// known up front.
			Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

		/// <summary>
		/// Prints a string containing the object data.
		/// </summary>
		public override String ToString()
		{
			return "";
		}

	}

}
