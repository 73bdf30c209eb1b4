namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.Serialization.Formatters.Binary;
    using Arction.Wpf.ChartingMVVM;
    using Arction.Wpf.ChartingMVVM.Base;
    using Arction.Wpf.ChartingMVVM.SeriesXY;
    using Arction.DirectX;
    using System.Runtime.InteropServices.ComTypes;
    using Arction.RenderingDefinitions;
    using System.Windows;
    using System.Windows.Media;
    using Arction.Wpf.ChartingMVVM.Annotations;
    using Tools;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;
    using System.ComponentModel.Design;
    using System.Windows.Media.Animation;
    using Arction.Wpf.ChartingMVVM.Boxing3D;
    using System.Collections.ObjectModel;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.BoxChart;
    using Arction.Wpf.ChartingMVVM.ChartModifiers;
    using Arction.Wpf.ChartingMVVM.CandleStick;
    using Arction.Wpf.ChartingMVVM.FibonacciTools;
    using Ellipse = System.Windows.Shapes.Ellipse;
    using Line = Arction.Wpf.ChartingMVVM.Annotations.props.Line;
    using Arction.Wpf.ChartingMVVM.Pies3D;
    using Brush = System.Windows.Media.Brush;
    using Size = Arction.RenderingDefinitions.Size;
    using Arction.Wpf.ChartingMVVM.Charts3D;
    using Arction.Wpf.ChartingMVVM.Charts3D.Helpers;
    using System.Resources;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Contours;
    using Arction.Wpf.ChartingMVVM.SeriesXY.FastPoint;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Fields;
    using Microsoft.Win32;
    using Arction.Wpf.ChartingMVVM.SeriesXY.FillArea;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Heatmaps;
    using Axis = Arction.Wpf.ChartingMVVM.Axes.Axis;
    using ColorBandType = Arction.Wpf.ChartingMVVM.Axes.ColorBandType;
    using Arction.Wpf.ChartingMVVM.SeriesBars;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Volumics;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Smith;
    using Arction.Wpf.ChartingMVVM.SeriesXY.Waterfall;

    /// <summary>
    /// Collection of tile layers.
    /// </summary>
    public class TileLayerCollection : ChildObjectCollection<TileLayer>
    {
        #region ***Constructors and destructors****

        /// <summary>
        /// Initializes the <see cref="TileLayerCollection"/> class.
        /// </summary>
        public TileLayerCollection()
        {
        }

        #endregion ***Constructors and destructors****
    }
}
