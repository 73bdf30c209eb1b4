using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.GraphicsCore;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.AxisScales;
using Arction.Wpf.ChartingMVVM.Cursors;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Styles;
using Arction.Wpf.ChartingMVVM.ToolbarTypes;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Viewports;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// This class represents Band for XY chart.
    /// </summary>
    public class BandCollection : ChildObjectCollection<Band>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BandCollection()
            : base()
        {
        }
    }
}
