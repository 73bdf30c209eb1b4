/*
 * Builds the grid line geometry for a 3D chart wall lying in the XZ plane, and exposes the source
 * axes and strip colors as WPF dependency properties. Property callbacks copy each new value into
 * a field, flag a structure rebuild and request a refresh. CalculateGridStripLines reads those
 * fields, takes the chosen X and Z axes from the owning View3D, and lays their ticks out on a
 * horizontal plane at the top or bottom of the chart box. The Z results travel through the Y-named
 * outputs, m_btmY and the Y color field.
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
    [System.ComponentModel.Description("XZ plane wall.")]
    public partial class WallXZ : WallBase
    {
        /// <summary>
        /// Cached copy of XGridAxis, written by its callback. A value other than Primary or
        /// Secondary leaves no X axis, so no X lines are built.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        /// <summary>
        /// Cached copy of ZGridAxis, handled the same way as the X field.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary;

        /// <summary>
        /// The owner passed here must be a View3D for CalculateGridStripLines, which casts m_owner
        /// with as and reads its axes and dimensions.
        /// </summary>
        public WallXZ(IChartNode owner, WallType type)
            : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Used by CreateInstanceCore for Freezable cloning. Both constructors end with
        /// Construct().
        /// </summary>
        public WallXZ()
            : base()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns line segments as start and end vertex pairs. The X grid goes to the X outputs,
        /// and the Z grid goes to the Y-named outputs and yLabelTickIndexes. An output stays null
        /// when its axis is not selected or lacks m_tickArray, and the secondary arrays also stay
        /// null without m_axisTicks. The method also sets m_btmX and m_btmY.
        /// </summary>
        internal override void CalculateGridStripLines(out int[] xLabelTickIndexes, out int[] yLabelTickIndexes, out Vector3[] gridTypePrimaryX, out Vector3[] gridTypeSecondaryX, out Vector3[] gridTypePrimaryY, out Vector3[] gridTypeSecondaryY)
        {
            xLabelTickIndexes = null;
            yLabelTickIndexes = null;

            AxisX3D axisX3DPrimary = null;
            AxisZ3D axisZ3DPrimary = null;
            // Both axis fields and m_dimensions below are read from this View3D.
            View3D owner = this.m_owner as View3D;
            if (this.m_xGridAxis == GridAxis.Primary)
            {
                axisX3DPrimary = owner.m_XAxisPrimary3D;
            }
            else if (this.m_xGridAxis == GridAxis.Secondary)
            {
                axisX3DPrimary = owner.m_XAxisSecondary3D;
            }

            if (this.m_zGridAxis == GridAxis.Primary)
            {
                axisZ3DPrimary = owner.m_ZAxisPrimary3D;
            }
            else if (this.m_zGridAxis == GridAxis.Secondary)
            {
                axisZ3DPrimary = owner.m_ZAxisSecondary3D;
            }

            Vector3[] primaryXTicks = null;
            Vector3[] secondaryXTicks = null;
            Vector3[] primaryYTicks = null;
            Vector3[] secondaryYTicks = null;
            float wallTotalMarginXY = 0;
            // Fixes the plane's height. With a height of 100, the Top wall lies at y = +50 and the
            // Bottom wall at y = -50, and other wall types use y = 0.
            if (this.m_wallType == WallType.Top)
            {
                wallTotalMarginXY = (float)(owner.m_dimensions.m_dHeight / 2f);
            }
            else if (this.m_wallType == WallType.Bottom)
            {
                wallTotalMarginXY = (float)(-owner.m_dimensions.m_dHeight / 2f);
            }

            // X lines are built only for a selected axis that has computed ticks.
            if (axisX3DPrimary != null && axisX3DPrimary.m_tickArray != null)
            {
                // Custom ticks take their values from the sorted custom grid list; otherwise the
                // axis tick range is used.
                double[] range = axisX3DPrimary.m_bCustomTicksEnabled ? SortAndGetCustomTicksRange(axisX3DPrimary.m_listSortedCustomGrids) : SortAndGetTicksRange(axisX3DPrimary);

                int nValues = range.Length;
                // GetBottom receives the Primary placement here, and its result is kept in m_btmX.
                m_btmX = GetBottom(axisX3DPrimary, nValues, XlabelPlacement.EnumXlabelPlacement.Primary);

                // Allocates room for two vertices per value. Skipped out-of-range values leave
                // slack that is trimmed after the loop.
                primaryXTicks = new Vector3[nValues * 2];
                xLabelTickIndexes = new int[nValues];
                int vertexIdxPrimary = 0;
                float xPrimary = 0;

                // X values map across the wall width. Each X line runs along Z from -depth/2 to
                // +depth/2, so a depth of 80 gives z = -40 to z = 40.
                float xWidthPoint = (float)owner.m_dimensions.m_dWidth;
                float gridY1Point = -(float)(owner.m_dimensions.m_dDepth / 2d);
                float gridYPoint = -gridY1Point;

                int customTickIndexCounter = 0;

                for (int i = 0; i < nValues; ++i)
                {
                    var val = range[i];
                    // Values equal to the axis minimum or maximum are kept, because the test is
                    // inclusive.
                    if (axisX3DPrimary.m_dMinimum <= val && val <= axisX3DPrimary.m_dMaximum)
                    {
                        xPrimary = axisX3DPrimary.GetPointLinear(val, xWidthPoint);
                        primaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary, wallTotalMarginXY, gridY1Point);
                        primaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary, wallTotalMarginXY, gridYPoint); //from bottom to top and back from top to bottom

                        if (axisX3DPrimary.m_bCustomTicksEnabled)
                        {
                            // The counter moves only through this call. With custom ticks off,
                            // xLabelTickIndexes is resized to an empty array.
                            UpdateCustomTickIndex(xLabelTickIndexes, ref customTickIndexCounter, val, axisX3DPrimary.m_listCustomAxisTicks);
                        }
                    }
                }

                // Drops unused slots. For example, 4 values with 2 in range fill 4 of 8 slots, so
                // 4 vertices remain.
                if (primaryXTicks.Length > vertexIdxPrimary)
                {
                    //resize
                    Array.Resize<Vector3>(ref primaryXTicks, vertexIdxPrimary);
                }

                // Keeps only the label indexes that UpdateCustomTickIndex recorded.
                if (xLabelTickIndexes.Length != customTickIndexCounter)
                {
                    //resize
                    Array.Resize<int>(ref xLabelTickIndexes, customTickIndexCounter);
                }


                // The second X set uses m_axisTicks with the same filtering and mapping, and
                // records no label indexes.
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
                            secondaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary2, wallTotalMarginXY, gridY1Point);
                            secondaryXTicks[vertexIdxPrimary++] = new Vector3(xPrimary2, wallTotalMarginXY, gridYPoint); //from bottom to top and back from top to bottom
                        }
                    }

                    // Cut to the vertices written, which gives an empty array when none fall in
                    // range.
                    if (secondaryXTicks.Length >= vertexIdxPrimary)
                    {
                        //resize
                        Array.Resize<Vector3>(ref secondaryXTicks, vertexIdxPrimary);
                    }
                }

            }

            // The Z grid follows the X pattern, but its vertices go to the Y-named arrays.
            if (axisZ3DPrimary != null && axisZ3DPrimary.m_tickArray != null)
            {
                double[] range = axisZ3DPrimary.m_bCustomTicksEnabled ? SortAndGetCustomTicksRange(axisZ3DPrimary.m_listSortedCustomGrids) : SortAndGetTicksRange(axisZ3DPrimary);


                int nValues = range.Length;
                // Uses the Secondary placement, and the result is stored in m_btmY.
                m_btmY = GetBottom(axisZ3DPrimary, nValues, XlabelPlacement.EnumXlabelPlacement.Secondary);

                primaryYTicks = new Vector3[nValues * 2];
                yLabelTickIndexes = new Int32[nValues];
                int vertexIdxPrimary = 0;

                float yPoint = 0;

                // Z values map across the wall depth. Each Z line runs along X from -width/2 to
                // +width/2, so a width of 200 gives x = -100 to x = 100, at the wall's height.
                float yHeightPoint = (float)owner.m_dimensions.m_dDepth;
                float gridXPoint = -(float)(owner.m_dimensions.m_dWidth / 2d);
                float gridX1Point = -gridXPoint;

                int customTickIndexCounter = 0;

                for (int i = 0; i < nValues; ++i)
                {
                    double val = range[i];
                    if (axisZ3DPrimary.m_dMinimum <= val && val <= axisZ3DPrimary.m_dMaximum)
                    {
                        yPoint = axisZ3DPrimary.GetPointLinear(val, yHeightPoint);
                        primaryYTicks[vertexIdxPrimary++] = new Vector3(gridXPoint, wallTotalMarginXY, yPoint);
                        primaryYTicks[vertexIdxPrimary++] = new Vector3(gridX1Point, wallTotalMarginXY, yPoint); //from bottom to top and back from top to bottom

                        if (axisZ3DPrimary.m_bCustomTicksEnabled)
                        {
                            // Only this call advances the counter that sets the final length of
                            // yLabelTickIndexes.
                            UpdateCustomTickIndex(yLabelTickIndexes, ref customTickIndexCounter, val, axisZ3DPrimary.m_listCustomAxisTicks);
                        }
                    }
                }

                // Trimmed to the vertices actually written.
                if (primaryYTicks.Length >= vertexIdxPrimary)
                {
                    Array.Resize<Vector3>(ref primaryYTicks, vertexIdxPrimary); //resize
                }

                if (yLabelTickIndexes.Length != customTickIndexCounter)
                {
                    //resize
                    Array.Resize<int>(ref yLabelTickIndexes, customTickIndexCounter);
                }


                // The second Z set comes from m_axisTicks and produces no label indexes.
                if (axisZ3DPrimary.m_axisTicks != null)
                {
                    int nNoLabelValues = axisZ3DPrimary.m_axisTicks.Length;
                    secondaryYTicks = new Vector3[nNoLabelValues * 2];

                    vertexIdxPrimary = 0;
                    float yPoint2 = 0;
                    for (int i = 0; i < nNoLabelValues; ++i)
                    {
                        var val = axisZ3DPrimary.m_axisTicks[i];
                        if (axisZ3DPrimary.m_dMinimum <= val && val <= axisZ3DPrimary.m_dMaximum)
                        {
                            yPoint2 = axisZ3DPrimary.GetPointLinear(val, yHeightPoint);
                            secondaryYTicks[vertexIdxPrimary++] = new Vector3(gridXPoint, wallTotalMarginXY, yPoint2);
                            secondaryYTicks[vertexIdxPrimary++] = new Vector3(gridX1Point, wallTotalMarginXY, yPoint2); //from bottom to top and back from top to bottom
                        }
                    }

                    if (secondaryYTicks.Length >= vertexIdxPrimary)
                    {
                        //resize
                        Array.Resize<Vector3>(ref secondaryYTicks, vertexIdxPrimary);
                    }
                }

            }

            // Outputs are assigned only here, so anything not built above comes back null.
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
        /// The callback skips a value already in m_xGridAxis. Otherwise it stores the value, sets
        /// bReBuildStructure and calls PropertyChangedRefreshAll(0).
        /// </summary>
        public static readonly System.Windows.DependencyProperty XGridAxisProperty =
        System.Windows.DependencyProperty.Register(
            "XGridAxis", typeof(GridAxis), typeof(WallXZ),
        new System.Windows.PropertyMetadata(GridAxis.Primary,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXZ)d);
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
        /// Same pattern as XGridAxis, feeding m_zGridAxis.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ZGridAxisProperty =
        System.Windows.DependencyProperty.Register(
            "ZGridAxis", typeof(GridAxis), typeof(WallXZ),
        new System.Windows.PropertyMetadata(GridAxis.Primary,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXZ)d);
            GridAxis v = (GridAxis)e.NewValue;
            if (view.m_zGridAxis != v)
            {
                view.m_zGridAxis = v;
                view.bReBuildStructure = true;

                //refresh
                view.PropertyChangedRefreshAll(0);
            }
        }))
        );

        [System.ComponentModel.Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(GridAxis.Primary)]
        public GridAxis ZGridAxis
        {
            get
            {
                return (GridAxis)GetValue(ZGridAxisProperty);
            }
            set
            {
                SetValue(ZGridAxisProperty, value);
            }
        }

        /// <summary>
        /// WallGridStripXZ is cast to XlabelPlacement.EnumXlabelPlacement by its underlying
        /// integer, so the stored m_wallGridStrips depends on both enums sharing numeric values.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripsProperty =
        System.Windows.DependencyProperty.Register(
            "GridStrips", typeof(WallGridStripXZ), typeof(WallXZ),
        new System.Windows.PropertyMetadata(WallGridStripXZ.Both,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXZ)d);
            XlabelPlacement.EnumXlabelPlacement v = (XlabelPlacement.EnumXlabelPlacement)(WallGridStripXZ)e.NewValue;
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
        [System.ComponentModel.DefaultValue(WallGridStripXZ.Both)]
        public WallGridStripXZ GridStrips
        {
            get
            {
                return (WallGridStripXZ)GetValue(GridStripsProperty);
            }
            set
            {
                SetValue(GridStripsProperty, value);
            }
        }

        /// <summary>
        /// The color is converted with ToColorRD first, so the comparison and the stored
        /// m_wallGridStripColorX are in the rendering color type.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripColorXProperty =
        System.Windows.DependencyProperty.Register(
            "GridStripColorX", typeof(System.Windows.Media.Color), typeof(WallXZ),
            new System.Windows.PropertyMetadata(DefaultColors.GridStripColorX,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXZ)d);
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
        /// The Z strip color is stored in m_wallGridStripColorY and defaults to
        /// DefaultColors.GridStripColorY. This matches how this wall routes its Z grid through the
        /// Y-named outputs.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GridStripColorZProperty =
        System.Windows.DependencyProperty.Register(
            "GridStripColorZ", typeof(System.Windows.Media.Color), typeof(WallXZ),
            new System.Windows.PropertyMetadata(DefaultColors.GridStripColorY,
        new System.Windows.PropertyChangedCallback((d, e) =>
        {
            var view = ((WallXZ)d);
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

        [System.ComponentModel.Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public System.Windows.Media.Color GridStripColorZ
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(GridStripColorZProperty);
            }
            set
            {
                SetValue(GridStripColorZProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Freezable cloning calls this to create a blank instance, so cloning a WallXZ yields a
        /// WallXZ.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new WallXZ();
        }
    }
}
