namespace Arction.Wpf.ChartingMVVM.SeriesSmith
{
    using System;
    using System.ComponentModel;

    using Axes;
    using SeriesRound;
    using System.Windows;
    using Arction.Wpf.ChartingMVVM.Views.ViewSmith;


    /// <summary>
    /// This PointLineSeriesSmith class implements <b>Smith chart</b> point line series.<br/>
    /// In Smith chart point line series impedance values are connected with a line. Point line series can be enhanced with different markers.<br/>
    /// Point line series are especially suited for displaying scattered and unordered values.
    /// </summary>
    // Serialization attribute.
    [Serializable]
    // Description attribute.
    [Description("Point line series for smith chart.")]
    public class PointLineSeriesSmith : SeriesBaseSmith
    {
        #region constructing_and_disposing

        /// <summary>
        /// Initializes a new instance of the PointLineSeriesSmith class.
        /// </summary>
        public PointLineSeriesSmith()
        {
            // Both constructors run the same setup so a series made by the parameterless path,
            // which WPF uses when cloning, ends up configured like one made with an owner.
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the PointLineSeriesSmith class with reference to owner.
        /// </summary>
        /// <param name="owner">View that owns this series.</param>
        /// <param name="axisSmith">Axis.</param>
        public PointLineSeriesSmith(ViewSmith owner, AxisSmith axisSmith)
            : base(owner, axisSmith)
        {
            Construct();
        }

        /// <summary>
        /// Releases unmanaged resources used by the series and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // No resources of its own to release; the base class disposes the drawing data built
            // for this series.
            base.Dispose(disposing);
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns a string representation of the PointLineSeriesSmith class.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string on purpose, so anything that lists series by their string
            // form shows no text for them.
            return "";
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the PointLineSeriesSmith class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this, so a copy is built with the parameterless constructor
            // and has no owner or axis until it is added to a chart.
            return new PointLineSeriesSmith();
        }
        #endregion
    }
}
