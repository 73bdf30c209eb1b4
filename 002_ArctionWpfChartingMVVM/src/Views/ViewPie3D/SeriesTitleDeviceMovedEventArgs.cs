/*
 * Event data for the legend box's title pointer events, naming the pie slice whose title the
 * pointer moved onto or off.
 */
using System.Security.Permissions;
using SharpDX;
using Arction.RenderingEngine;
using Arction.RenderingEngine.RenderingEngineBase;
using Arction.DirectX;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    ///--------------------------------------------------------------------------------------------------
    /// <summary>
    /// The event fired when pointer moves a mouse over/out title.
    /// </summary>
    ///--------------------------------------------------------------------------------------------------
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Filled in by the legend box just before its handlers are called.
        /// </summary>
        public PieSlice Series;
    }
}
