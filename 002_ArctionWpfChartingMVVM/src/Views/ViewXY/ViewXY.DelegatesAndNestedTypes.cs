using System.Windows;
using System.Drawing;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Internal;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    /// 
    public partial class ViewXY : View2D
    {
        private sealed partial class rebjc
        {
            /// <summary>
            /// Fills one row of rendering points from the intensity grid row with the same index;
            /// the row array is reused across calls when its length still matches the column count.
            /// </summary>
            internal void xqskz(int rowIndex)
            {
                // A missing row or one sized for an older column count is replaced, so the loop
                // below never indexes past the end of the array.
                if (rheuk.pamfy[rowIndex] == null || rheuk.pamfy[rowIndex].Length != rheuk.pamfz)
                {
                    rheuk.pamfy[rowIndex] = new IntensityRenderingPoint[rheuk.pamfz];
                }
                for (int i = 0; i < rheuk.pamfz; i++)
                {
                    IntensityPoint point = rheuk.pamga[rowIndex, i];
                    // X is mirrored about rheuj: the offset from pamgb is scaled by pamgc and
                    // subtracted. For example, with rheuj 500, pamgb 10, pamgc 2 and point.X 40, X
                    // becomes 500 - 60 = 440.
                    rheuk.pamfy[rowIndex][i].X = rheuj - (float)((point.X - rheuk.pamgb) * rheuk.pamgc);
                    // Value is narrowed from double to float, so large or very precise values lose
                    // precision here.
                    rheuk.pamfy[rowIndex][i].Value = (float)point.Value;

                    // Per-point colors take precedence over the single color in pamgi; when
                    // neither flag is set, Color is left as it was, which may be a value from an
                    // earlier fill of a reused array.
                    if (rheuk.pamgf)
                    {
                        // Reads the color at the same row and column in pamgg, so that grid must
                        // be at least as large as the intensity grid.
                        rheuk.pamfy[rowIndex][i].Color = rheuk.pamgg.m_data[rowIndex, i].Color.jdozc();
                    }
                    else if (rheuk.pamgh)
                    {
                        rheuk.pamfy[rowIndex][i].Color = rheuk.pamgi;
                    }
                }
            }
        }



        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        ///
        /// <param name="sender">
        /// Source of the event
        /// </param>
        /// <param name="e">
        /// Event information
        /// </param>
        /// 
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);



        /// <summary>
        /// The delegate to use for handlers that receive the BeforeZooming event.
        /// </summary>
        ///
        /// <param name="sender">
        /// Source of the event
        /// </param>
        /// <param name="e">
        /// Event information
        /// </param>
        /// 
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);



        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>
        ///
        /// <param name="sender">
        /// Source of the event
        /// </param>
        /// <param name="e">
        /// Event information
        /// </param>
        /// 
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);



        /// <summary>
        /// The delegate to use for handlers that receive the YAxisGapChanged event.
        /// </summary>
        ///
        /// <param name="sender">
        /// Source of the event
        /// </param>
        /// <param name="e">
        /// Event information
        /// </param>
        /// 
        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);



        /// <summary>
        /// The delegate to use for handlers that receive the Zoomed event.
        /// </summary>
        ///
        /// <param name="sender">
        /// Source of the event
        /// </param>
        /// <param name="e">
        /// Event information
        /// </param>
        /// 
        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);
        /// <summary>
        /// Three-valued internal state used by the view; its members carry no meaning beyond their
        /// position here.
        /// </summary>
        internal enum rebiw
        {
            grtxw,
            grtxx,
            grtxy

        };
    }
}
