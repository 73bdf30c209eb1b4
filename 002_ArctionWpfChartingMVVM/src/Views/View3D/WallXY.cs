/*
 * Builds the grid line geometry for a 3D chart wall lying in the XY plane, and exposes the axes
 * and strip colors that feed it as WPF dependency properties. Each property callback copies the
 * new value into a plain field, marks the wall for rebuild and asks for a refresh.
 * CalculateGridStripLines later reads those fields rather than calling GetValue. It picks the
 * primary or secondary X and Y axes of the owning View3D, maps their tick values onto the wall's
 * width and height, and returns vertex pairs (one pair per line) at the wall's depth offset, along
 * with label tick indexes and the m_btmX and m_btmY values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Arction.RenderingDefinitions;

using Arction.RenderingEngine11;
using Arction.RenderingEngine9;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Data;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.CursorTools;
using Arction.Wpf.ChartingMVVM.PointCursorAnnotations;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View2D;
using Arction.Wpf.ChartingMVVM.WavesAndFFT;


using Arction.DirectX;
using Arction.DirectX.Collections;
using Arction.DirectX.Mathematics;
using Arction.TaskDialog;

using SharpDX;
using SharpDX.Windows;
using SharpDX.Direct3D; //FeatureLevel
using SharpDX.Direct3D9;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("XY plane wall.")]
    public partial class WallXY : WallBase
    {
        /// <summary>
        /// Cached copy of XGridAxis, kept in step by its property callback so grid building reads a
        /// field. A value that is neither Primary nor Secondary leaves no X axis selected, so no X
        /// lines are built.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        /// <summary>
        /// Cached copy of YGridAxis, filled the same way. A value that is neither Primary nor
        /// Secondary builds no Y lines.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary;

        /// <summary>
        /// The owner and wall type go to the base. CalculateGridStripLines casts m_owner to View3D
        /// with as and then reads its axes and dimensions, so the owner has to be a View3D before
        /// grid lines are calculated.
        /// </summary>
        public WallXY(IChartNode owner, WallType type)
            : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Parameterless form, which CreateInstanceCore uses for Freezable cloning. Both
        /// constructors finish by calling Construct().
        /// </summary>
        public WallXY()
            : base()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Produces four arrays of line segments, each stored as consecutive start and end
        /// vertices, plus label tick indexes for both axes. Any output stays null when its axis is
        /// not selected or has no m_tickArray. The secondary arrays are also null when the axis has
        /// no m_axisTicks. As a side effect, the method sets m_btmX and m_btmY.
        /// </summary>
        internal override void CalculateGridStripLines(out int[] xLabelTickIndexes, out int[] yLabelTickIndexes, out Vector3[] gridTypePrimaryX, out Vector3[] gridTypeSecondaryX, out Vector3[] gridTypePrimaryY, out Vector3[] gridTypeSecondaryY)
        {
            xLabelTickIndexes = null;
            yLabelTickIndexes = null;

            AxisX3D axisX3DPrimary = null;
            AxisY3D axisY3DPrimary = null;
            // The axes and m_dimensions read below all come from this View3D.
            View3D owner = this.m_owner as View3D;
            if (this.m_xGridAxis == GridAxis.Primary)
            {
                axisX3DPrimary = owner.m_XAxisPrimary3D;
            }
            else if (this.m_xGridAxis == GridAxis.Secondary)
            {
                axisX3DPrimary = owner.m_XAxisSecondary3D;
            }

            if (this.m_yGridAxis == GridAxis.Primary)
            {
                axisY3DPrimary = owner.m_YAxisPrimary3D;
            }
            else if (this.m_yGridAxis == GridAxis.Secondary)
            {
                axisY3DPrimary = owner.m_YAxisSecondary3D;
            }

            Vector3[] primaryXTicks = null;
            Vector3[] secondaryXTicks = null;
            Vector3[] primaryYTicks = null;
            Vector3[] secondaryYTicks = null;
            float wallTotalMarginXY = 0;
            // Places the whole grid on the wall's face along Z. For a depth of 80, the Front wall
            // sits at z = -40 and the Back wall at z = +40, and any other wall type stays at z =
            // 0.
            if (this.m_wallType == WallType.Front)
            {
                wallTotalMarginXY = (float)(-owner.m_dimensions.m_dDepth / 2f);
            }
            else if (this.m_wallType == WallType.Back)
            {
                wallTotalMarginXY = (float)(owner.m_dimensions.m_dDepth / 2f);
            }

            // The X grid is built only when an axis was selected and that axis has computed ticks.
            if (axisX3DPrimary != null && axisX3DPrimary.m_tickArray != null)
            {
                // With custom ticks on, the sorted custom grid values are used; otherwise the
                // axis's own tick range is used.
                double[] range = new double[0];
                if (axisX3DPrimary.m_bCustomTicksEnabled)
                {
                    range = SortAndGetCustomTicksRange(axisX3DPrimary.m_listSortedCustomGrids);
                }
                else
                {
                    range = SortAndGetTicksRange(axisX3DPrimary);
                }

                int nValues = range.Length;
                // GetBottom receives the value count and the Primary placement for X. Its result
                // is kept in m_btmX rather than returned.
                m_btmX = GetBottom(axisX3DPrimary, nValues, XlabelPlacement.EnumXlabelPlacement.Primary);

                // Sized for the worst case of two vertices per value. Values outside the axis
                // range are skipped, and the array is trimmed afterwards.
                primaryXTicks = new Vector3[nValues * 2];
                xLabelTickIndexes = new int[nValues];
                int vertexIdxPrimary = 0;
                float xPrimary = 0;

                // X values map across the full wall width. Each X line runs vertically between
                // +height/2 and -height/2, so a height of 100 gives y = 50 down to y = -50.
                float xWidthPoint = (float)owner.m_dimensions.m_dWidth;
                float gridYPoint = (float)(owner.m_dimensions.m_dHeight / 2d);
                float gridY1Point = -gridYPoint;

                int customTickIndexCounter = 0;

                for (int i = 0; i < nValues; ++i)
                {
                    var val = range[i];
                    // The range test is inclusive, so a tick exactly at the minimum or maximum
                    // still gets a line.
                    if (axisX3DPrimary.m_dMinimum <= val && val <= axisX3DPrimary.m_dMaximum)
                    {
                        // GetPointLinear turns the axis value into a position over the xWidthPoint
                        // span, which becomes the line's X coordinate.
                        xPrimary = axisX3DPrimary.GetPointLinear(val, xWidthPoint);
                        primaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary, gridYPoint, wallTotalMarginXY);
                        primaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary, gridY1Point, wallTotalMarginXY); //from bottom to top and back from top to bottom

                        if (axisX3DPrimary.m_bCustomTicksEnabled)
                        {
                            // Only custom ticks advance customTickIndexCounter. With custom ticks
                            // off, the label index array is cut to length zero below, so it is
                            // empty rather than null.
                            UpdateCustomTickIndex(xLabelTickIndexes, ref customTickIndexCounter, val, axisX3DPrimary.m_listCustomAxisTicks);
                        }
                    }
                }

                // Trims unused slots. For example, 5 values with 3 in range fill 6 of 10 slots,
                // leaving an array of 6 vertices.
                if (primaryXTicks.Length > vertexIdxPrimary)
                {
                    //resize
                    Array.Resize<Vector3>(ref primaryXTicks, vertexIdxPrimary);
                }

                // Cuts the label index array to the number of entries UpdateCustomTickIndex
                // actually wrote.
                if (xLabelTickIndexes.Length != customTickIndexCounter)
                {
                    //resize
                    Array.Resize<int>(ref xLabelTickIndexes, customTickIndexCounter);
                }


                // The second X set comes from m_axisTicks. It is filtered and mapped the same way
                // as the first set but produces no label indexes.
                if (axisX3DPrimary.m_axisTicks != null)
                {
                    int nNoLabelValues = axisX3DPrimary.m_axisTicks.Length;
                    secondaryXTicks = new Vector3[nNoLabelValues * 2];

                    vertexIdxPrimary = 0;
                    float xPrimary2 = 0;
                    for (int i = 0; i < nNoLabelValues; ++i)
                    {
                        var val = axisX3DPrimary.m_axisTicks[i];
                        if (axisX3DPrimary.m_dMinimum <= val && val <= axisX3DPrimary.m_dMaximum)
                        {
                            xPrimary2 = axisX3DPrimary.GetPointLinear(val, xWidthPoint);
                            secondaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary2, gridYPoint, wallTotalMarginXY);
                            secondaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary2, gridY1Point, wallTotalMarginXY); //from bottom to top and back from top to bottom
                        }
                    }

                    // Trimmed to the vertices written. When no tick is in range, the result is an
                    // empty array, not null.
                    if (secondaryXTicks.Length >= vertexIdxPrimary)
                    {
                        //resize
                        Array.Resize<Vector3>(ref secondaryXTicks, vertexIdxPrimary);
                    }
                }

            }

            // The Y grid mirrors the X grid with the roles of width and height swapped. It passes
            // the Secondary placement to GetBottom and stores the result in m_btmY.
            if (axisY3DPrimary != null && axisY3DPrimary.m_tickArray != null)
            {
                double[] range = new double[0];
                if (axisY3DPrimary.m_bCustomTicksEnabled)
                {
                    range = SortAndGetCustomTicksRange(axisY3DPrimary.m_listSortedCustomGrids);
                }
                else
                {
                    range = SortAndGetTicksRange(axisY3DPrimary);
                }


                int nValues = range.Length;
                m_btmY = GetBottom(axisY3DPrimary, nValues, XlabelPlacement.EnumXlabelPlacement.Secondary);

                primaryYTicks = new Vector3[nValues * 2];
                yLabelTickIndexes = new Int32[nValues];
                int vertexIdxPrimary = 0;

                float yPoint = 0;

                // Y values map across the wall height. Each line runs horizontally from -width/2
                // to +width/2, so a width of 200 gives x = -100 to x = 100, all at the same depth
                // offset as the X lines.
                float yHeightPoint = (float)owner.m_dimensions.m_dHeight;
                float gridXPoint = -(float)(owner.m_dimensions.m_dWidth / 2d);
                float gridX1Point = -gridXPoint;

                int customTickIndexCounter = 0;

                for (int i = 0; i < nValues; ++i)
                {
                    double val = range[i];
                    if (axisY3DPrimary.m_dMinimum <= val && val <= axisY3DPrimary.m_dMaximum)
                    {
                        yPoint = axisY3DPrimary.GetPointLinear(val, yHeightPoint);
                        primaryYTicks[vertexIdxPrimary++] = new Vector3(gridXPoint, yPoint, wallTotalMarginXY);
                        primaryYTicks[vertexIdxPrimary++] = new Vector3(gridX1Point, yPoint, wallTotalMarginXY); //from bottom to top and back from top to bottom

                        if (axisY3DPrimary.m_bCustomTicksEnabled)
                        {
                            // As with X, only this call advances the counter that decides the
                            // final length of yLabelTickIndexes.
                            UpdateCustomTickIndex(yLabelTickIndexes, ref customTickIndexCounter, val, axisY3DPrimary.m_listCustomAxisTicks);
                        }
                    }
                }

                // Trimmed to the vertices actually written, as for the X lines.
                if (primaryYTicks.Length >= vertexIdxPrimary)
                {
                    Array.Resize<Vector3>(ref primaryYTicks, vertexIdxPrimary); //resize
                }

                if (yLabelTickIndexes.Length != customTickIndexCounter)
                {
                    //resize
                    Array.Resize<int>(ref yLabelTickIndexes, customTickIndexCounter);
                }


                // The second Y set comes from m_axisTicks, with the same range filter and no label
                // indexes.
                if (axisY3DPrimary.m_axisTicks != null)
                {
                    int nNoLabelValues = axisY3DPrimary.m_axisTicks.Length;
                    secondaryYTicks = new Vector3[nNoLabelValues * 2];

                    vertexIdxPrimary = 0;
                    float yPoint2 = 0;
                    for (int i = 0; i < nNoLabelValues; ++i)
                    {
                        var val = axisY3DPrimary.m_axisTicks[i];
                        if (axisY3DPrimary.m_dMinimum <= val && val <= axisY3DPrimary.m_dMaximum)
                        {
                            yPoint2 = axisY3DPrimary.GetPointLinear(val, yHeightPoint);
                            secondaryYTicks[vertexIdxPrimary++] = new Vector3(gridXPoint, yPoint2, wallTotalMarginXY);
                            secondaryYTicks[vertexIdxPrimary++] = new Vector3(gridX1Point, yPoint2, wallTotalMarginXY); //from bottom to top and back from top to bottom
                        }
                    }

                    if (secondaryYTicks.Length >= vertexIdxPrimary)
                    {
                        //resize
                        Array.Resize<Vector3>(ref secondaryYTicks, vertexIdxPrimary);
                    }
                }

            }

            // The outputs are assigned only here, so any array that was never built above is
            // returned as null.
            gridTypePrimaryX = primaryXTicks;
            gridTypeSecondaryX = secondaryXTicks;
            gridTypePrimaryY = primaryYTicks;
            gridTypeSecondaryY = secondaryYTicks;
        }

        public override string ToString()
        {
            return "";
        }


        #region Dependency properties

        /// <summary>
        /// The callback ignores a value already held in m_xGridAxis. Otherwise it stores the value,
        /// sets bReBuildStructure so the grid geometry is recalculated, and calls
        /// PropertyChangedRefreshAll(0).
        /// </summary>
        public static readonly System.Windows.DependencyProperty XGridAxisProperty =
        System.Windows.DependencyProperty.Register(
            "XGridAxis", typeof(GridAxis), typeof(WallXY),
        new System.Windows.PropertyMetadata(GridAxis.Primary,
        new System.Windows.PropertyChangedCallback((d, e) =>
            {
                var view = ((WallXY)d);
                GridAxis v = (GridAxis)e.NewValue;
                if (view.m_xGridAxis != v)
                {
                    view.m_xGridAxis = v;
                    view.bReBuildStructure = true;

                    //refresh
                    view.PropertyChangedRefreshAll(0);
                }
            }))
        );

        [System.ComponentModel.Description("Gets or sets source axis for X grid. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(GridAxis.Primary)]
        public GridAxis XGridAxis
        {
            get
            {
                return (GridAxis)GetValue(XGridAxisProperty);
            }
            set
            {
                SetValue(XGridAxisProperty, value);
            }
        }

        /// <summary>
        /// Same pattern as XGridAxis, feeding m_yGridAxis.
        /// </summary>
        public static readonly System.Windows.DependencyProperty YGridAxisProperty =
        System.Windows.DependencyProperty.Register(
            "YGridAxis", typeof(GridAxis), typeof(WallXY),
        new System.Windows.PropertyMetadata(GridAxis.Primary,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXY)d);
            GridAxis v = (GridAxis)e.NewValue;
            if (view.m_yGridAxis != v)
            {
                view.m_yGridAxis = v;
                view.bReBuildStructure = true;

                //refresh
                view.PropertyChangedRefreshAll(0);
            }
        }))
        );

        [System.ComponentModel.Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(GridAxis.Primary)]
        public GridAxis YGridAxis
        {
            get
            {
                return (GridAxis)GetValue(YGridAxisProperty);
            }
            set
            {
                SetValue(YGridAxisProperty, value);
            }
        }

        /// <summary>
        /// The WallGridStripXY value is cast to XlabelPlacement.EnumXlabelPlacement through its
        /// underlying integer. The stored m_wallGridStrips therefore means the same choice only
        /// while the numeric values of the two enums line up.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripsProperty =
        System.Windows.DependencyProperty.Register(
            "GridStrips", typeof(WallGridStripXY), typeof(WallXY),
        new System.Windows.PropertyMetadata(WallGridStripXY.Both,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXY)d);
            XlabelPlacement.EnumXlabelPlacement v = (XlabelPlacement.EnumXlabelPlacement)(WallGridStripXY)e.NewValue;
            if (view.m_wallGridStrips != v)
            {
                view.m_wallGridStrips = v;
                view.bReBuildStructure = true;

                //refresh
                view.PropertyChangedRefreshAll(0);
            }
        }))
        );

        [System.ComponentModel.Description("Gets or sets grid color strips. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(WallGridStripXY.Both)]
        public WallGridStripXY GridStrips
        {
            get
            {
                return (WallGridStripXY)GetValue(GridStripsProperty);
            }
            set
            {
                SetValue(GridStripsProperty, value);
            }
        }

        /// <summary>
        /// The WPF color is converted with ToColorRD before the comparison, so both the change test
        /// and the stored m_wallGridStripColorX use the rendering color type.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripColorXProperty =
        System.Windows.DependencyProperty.Register(
            "GridStripColorX", typeof(System.Windows.Media.Color), typeof(WallXY),
            new System.Windows.PropertyMetadata(DefaultColors.GridStripColorX,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXY)d);
            ColorRD v = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            if (view.m_wallGridStripColorX != v)
            {
                view.m_wallGridStripColorX = v;
                view.bReBuildStructure = true;

                //refresh
                view.PropertyChangedRefreshAll(0);
            }
        }))
        );

        [System.ComponentModel.Description("Gets or sets grid strip color for X dimension. This is a dependency property.")]
        public System.Windows.Media.Color GridStripColorX
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(GridStripColorXProperty);
            }
            set
            {
                SetValue(GridStripColorXProperty, value);
            }
        }

        /// <summary>
        /// Same pattern as GridStripColorX, stored in m_wallGridStripColorY.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripColorYProperty =
        System.Windows.DependencyProperty.Register(
            "GridStripColorY", typeof(System.Windows.Media.Color), typeof(WallXY),
            new System.Windows.PropertyMetadata(DefaultColors.GridStripColorY,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXY)d);
            ColorRD v = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            if (view.m_wallGridStripColorY != v)
            {
                view.m_wallGridStripColorY = v;
                view.bReBuildStructure = true;

                //refresh
                view.PropertyChangedRefreshAll(0);
            }
        }))
        );

        [System.ComponentModel.Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public System.Windows.Media.Color GridStripColorY
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(GridStripColorYProperty);
            }
            set
            {
                SetValue(GridStripColorYProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Freezable cloning calls this to get a blank instance of the concrete type, so cloning a
        /// WallXY yields a WallXY.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new WallXY();
        }
    }
}
