using System;
using System.Windows;
using System.ComponentModel;
using SharpDX;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Line style draw data info.
    /// </summary>
    [Description("Line style draw data info.")]
    internal struct LineDrawInfo
    {
        /// <summary>
        /// Primitive count for line.
        /// </summary>
        [Description("Primitive count for line.")]
        public Int32 LinePrimitiveCount;

        /// <summary>
        /// Primitive count for joint.
        /// </summary>
        [Description("Primitive count for joint.")]
        public Int32 JointPrimitiveCount;
    }
}
