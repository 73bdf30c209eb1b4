using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Polyline joints drawing style.
    /// </summary>
    [Description("Polyline joints drawing style.")]
    internal enum JointDrawStyle : int
    {
        /// <summary>
        /// Polyline joints are connected with circles.
        /// </summary>
        [Description("Polyline joints are connected with circles.")]
        Circles = 0,
        /// <summary>
        /// Polyline joints are connected with simple triangles.
        /// </summary>
        [Description("Polyline joints are connected with simple triangles.")]
        Triangles = 1
    }
}
