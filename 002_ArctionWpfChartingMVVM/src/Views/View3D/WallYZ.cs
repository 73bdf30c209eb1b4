/*
 * Describes a wall on the YZ plane of a 3D view and builds the vertex pairs for its grid lines.
 * Each dependency property callback copies the new value into a plain field, sets m_bGridsDirty
 * and calls NotifyChange. CalculateWallGrids later reads those fields rather than the properties.
 * It takes the Y and Z axes from the owning View3D and the view's dimensions, places the wall at
 * minus or plus half the width in the first vector component, and returns major and minor line
 * endpoints for each dimension with tick merge indices.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.ComponentModel.Design;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine9;
using SharpDX;
using SharpDX.Direct3D9;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Arction.RenderingEngine11;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Axes.Markers;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Infrastructure;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// YZ plane wall.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("YZ plane wall.")]
    public class WallYZ : WallBase
    {
        #region Dependency propertied

        /// <summary>
        /// Source axis for Y grid property YGridAxisProperty.
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty = DependencyProperty.Register("YGridAxis", typeof(GridAxis), typeof(WallYZ),
             new PropertyMetadata(GridAxis.Primary, new PropertyChangedCallback(OnYGridAxisChanged)));

        /// <summary>
        /// Gets or sets source axis for Y grid. This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        [DefaultValue((GridAxis.Primary))]
        public GridAxis YGridAxis
        {
            get { return (GridAxis)GetValue(YGridAxisProperty); }
            // Setting this raises OnYGridAxisChanged, which mirrors the value into m_yGridAxis;
            // CalculateWallGrids reads only that field, so setting the field directly would skip
            // the dirty flag and change notification.
            set { SetValue(YGridAxisProperty, value); }
        }

        /// <summary>
        /// Source axis for Z grid property ZGridAxisProperty.
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty = DependencyProperty.Register("ZGridAxis", typeof(GridAxis), typeof(WallYZ),
             new PropertyMetadata(GridAxis.Primary, new PropertyChangedCallback(OnZGridAxisChanged)));

        /// <summary>
        /// Gets or sets source axis for Z grid. This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        [DefaultValue((GridAxis.Primary))]
        public GridAxis ZGridAxis
        {
            get { return (GridAxis)GetValue(ZGridAxisProperty); }
            // Mirrored into m_zGridAxis by OnZGridAxisChanged, the field that CalculateWallGrids
            // uses to choose the Z axis.
            set { SetValue(ZGridAxisProperty, value); }
        }

        /// <summary>
        /// Grid color strips property GridStripsProperty.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty = DependencyProperty.Register("GridStrips", typeof(WallGridStripYZ), typeof(WallYZ),
             new PropertyMetadata(WallGridStripYZ.Both, new PropertyChangedCallback(OnGridStripsChanged)));

        /// <summary>
        /// Gets or sets grid color strips. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        [DefaultValue((WallGridStripYZ.Both))]
        public WallGridStripYZ GridStrips
        {
            get { return (WallGridStripYZ)GetValue(GridStripsProperty); }
            // The chosen strip mode is converted and stored in the base field m_wallGridStrips by
            // OnGridStripsChanged.
            set { SetValue(GridStripsProperty, value); }
        }

        /// <summary>
        /// Color strip property GridStripColorYProperty.
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty = DependencyProperty.Register("GridStripColorY", typeof(System.Windows.Media.Color), typeof(WallYZ),
             new PropertyMetadata(DefaultColors.DirtyCharcoal100, new PropertyChangedCallback(OnGridStripColorYChanged)));

        /// <summary>
        /// Gets or sets grid strip color for Y dimension. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public System.Windows.Media.Color GridStripColorY
        {
            get { return (System.Windows.Media.Color)GetValue(GridStripColorYProperty); }
            // Stored as a rendering color in m_colorStripY by OnGridStripColorYChanged.
            set { SetValue(GridStripColorYProperty, value); }
        }

        /// <summary>
        /// Color strip property GridStripColorZProperty.
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty = DependencyProperty.Register("GridStripColorZ", typeof(System.Windows.Media.Color), typeof(WallYZ),
             new PropertyMetadata(DefaultColors.DirtyCharcoal150, new PropertyChangedCallback(OnGridStripColorZChanged)));

        /// <summary>
        /// Gets or sets grid strip color for Z dimension. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public System.Windows.Media.Color GridStripColorZ
        {
            get { return (System.Windows.Media.Color)GetValue(GridStripColorZProperty); }
            // Stored as a rendering color in m_colorStripZ by OnGridStripColorZChanged.
            set { SetValue(GridStripColorZProperty, value); }
        }

        #endregion Dependency propertied

        /// <summary>
        /// Axis used for Y.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary;
        /// <summary>
        /// Axis used for Z.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary;

        #region Constructors etc

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WallYZ()
        {
            // Shared setup, also run by the owner-and-type constructor, so both construction paths
            // end in the same state.
            this.Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="type"></param>
        public WallYZ(IChartNode owner, WallType type) : base(owner, type)
        {
            // The base constructor records the owner and wall type, which CalculateWallGrids later
            // reads as m_owner and m_wallType.
            this.Construct();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Constructors etc

        #region Methods

        /// <summary>
        /// Calculate wall grids.
        /// </summary>
        [Description("Calculate wall grids.")]
        internal override void CalculateWallGrids(out int[] mergeIndicesMajorY, out int[] mergeIndicesMinorY, out SharpDX.Vector3[] gridLinesMajorY, out SharpDX.Vector3[] gridLinesMinorY,
            out SharpDX.Vector3[] gridLinesMajorZ, out SharpDX.Vector3[] gridLinesMinorZ)
        {
            // Out parameters must be assigned on every path; these stay null whenever the matching
            // axis or its major grid list is missing.
            mergeIndicesMajorY = null;
            mergeIndicesMinorY = null;

            AxisY3D axisY = null;
            AxisZ3D axisZ = null;
            // The owner is used as a View3D for its axes and dimensions; the as cast gives null
            // for any other owner type.
            View3D view3D = base.m_owner as View3D;

            #region Get Y axis

            // Only Primary and Secondary are matched; any other value leaves axisY null, so the Y
            // section is skipped and its outputs stay null.
            if (m_yGridAxis == Views.View3D.GridAxis.Primary)
            {
                axisY = view3D.m_YAxisPrimary3D;

            }
            else if (m_yGridAxis == Views.View3D.GridAxis.Secondary)
            {
                axisY = view3D.m_YAxisSecondary3D;
            }

            #endregion Get Y axis

            #region Get Z axis
            // Z axis selection follows the same rule, driven by m_zGridAxis.
            if (m_zGridAxis == Views.View3D.GridAxis.Primary)
            {
                axisZ = view3D.m_ZAxisPrimary3D;
            }
            else if (m_zGridAxis == Views.View3D.GridAxis.Secondary)
            {
                axisZ = view3D.m_ZAxisSecondary3D;
            }
            #endregion Get Z axis

            #region Calculate

            SharpDX.Vector3[] posMajorList = null;
            SharpDX.Vector3[] posMinorList = null;
            SharpDX.Vector3[] zPosMajorList = null;
            SharpDX.Vector3[] zPosMinorList = null;
            float yPos = 0;
            // The wall's first coordinate is half the view width on the left or right side; for a
            // width of 100, Left gives -50 and Right gives 50, and any other wall type keeps 0.
            if (base.m_wallType == WallType.Left)
            {
                yPos = (float)(-view3D.m_dimensions.m_dWidth / 2.0);
            }
            else if (m_wallType == WallType.Right)
            {
                yPos = (float)(view3D.m_dimensions.m_dWidth / 2.0);
            }

            #region Y grids

            // The major grid list must exist even when custom ticks are on, although the values
            // then come from the custom grid list.
            if (axisY != null && axisY.m_listSortedMajorGrids != null)
            {
                // With custom ticks enabled, grid values come from the custom grid list; otherwise
                // the base class derives them from the axis.
                double[] gridValuesY = (axisY.m_bCustomTicksEnabled == true) ? base.GetCustomGridValues(axisY.m_listSortedCustomGrids) : base.GetGridValues(axisY);
                int count = gridValuesY.Length;

                // The strip count is kept in m_dyGridCount for the color strip drawing, computed
                // from the full value count before any range filtering.
                this.m_dyGridCount = GetGridStripCount(axisY, count, GridStripDimension.Y);
                // Each grid value yields two endpoints, so the array is sized for the case where
                // every value is inside the axis range.
                posMajorList = new SharpDX.Vector3[count * 2];
                mergeIndicesMajorY = new int[count];

                #region Major ticks

                int counter = 0;
                float yGridHeight = 0;
                float height = (float)view3D.m_dimensions.m_dHeight;
                // Each Y grid line runs across the full depth, from minus to plus half of it; for
                // a depth of 40, from z = -20 to z = 20.
                float depth = -(float)(view3D.m_dimensions.m_dDepth / 2.0);
                float zPos = -depth;
                int ticksCount = 0;

                for (int v = 0; v < count; v++)
                {
                    double offset = gridValuesY[v];
                    // Bounds are inclusive: with minimum 0 and maximum 10, a value of 10 is drawn
                    // and 10.5 is dropped.
                    if (axisY.m_dMinimum <= offset && offset <= axisY.m_dMaximum)
                    {
                        // The axis maps the value onto the view height, giving the shared height
                        // of both endpoints.
                        yGridHeight = axisY.ValueToCoordinate(offset, height);

                        posMajorList[counter++] = new SharpDX.Vector3(yPos, yGridHeight, depth);
                        posMajorList[counter++] = new SharpDX.Vector3(yPos, yGridHeight, zPos);

                        if (axisY.m_bCustomTicksEnabled == true)
                        {
                            // ticksCount is passed by reference and afterwards becomes the final
                            // length of mergeIndicesMajorY.
                            UpdateCustomTickIndex(mergeIndicesMajorY, ref ticksCount, offset, axisY.m_listCustomAxisTicks);
                        }
                    }
                }

                //Resize lists
                if (posMajorList.Length >= counter)
                {
                    // counter never exceeds the array length, so this trims to the endpoints
                    // written; for 5 values with 3 in range, 10 slots shrink to 6.
                    Array.Resize(ref posMajorList, counter);
                }

                // Without custom ticks, ticksCount stays 0 and the merge index array shrinks to
                // length zero rather than null.
                if (mergeIndicesMajorY.Length != ticksCount)
                {
                    Array.Resize(ref mergeIndicesMajorY, ticksCount);
                }

                #endregion Major ticks

                #region Minor ticks

                // Minor grids always come from the sorted minor list, even when custom ticks are
                // enabled, and get no merge indices.
                if (axisY.m_listSortedMinorGrids != null)
                {
                    int countMinor = axisY.m_listSortedMinorGrids.Length;
                    // Sized for two endpoints per minor value, then trimmed after filtering like
                    // the major list.
                    posMinorList = new SharpDX.Vector3[countMinor * 2];

                    counter = 0;

                    for (int v = 0; v < countMinor; v++)
                    {
                        double offset = axisY.m_listSortedMinorGrids[v];
                        if (axisY.m_dMinimum <= offset && offset <= axisY.m_dMaximum)
                        {

                            yGridHeight = axisY.ValueToCoordinate(offset, height);

                            posMinorList[counter++] = new SharpDX.Vector3(yPos, yGridHeight, depth);
                            posMinorList[counter++] = new SharpDX.Vector3(yPos, yGridHeight, zPos);
                        }
                    }

                    if (posMinorList.Length >= counter)
                    {
                        Array.Resize(ref posMinorList, counter);
                    }
                }

                #endregion Minor ticks
            }


            #endregion Y grids

            #region Z grids

            // The Z section mirrors the Y section, but each line runs vertically at a fixed depth
            // coordinate.
            if (axisZ != null && axisZ.m_listSortedMajorGrids != null)
            {
                double[] gridValuesZ = (axisZ.m_bCustomTicksEnabled == true) ? base.GetCustomGridValues(axisZ.m_listSortedCustomGrids) : base.GetGridValues(axisZ);
                int count = gridValuesZ.Length;
                // The Z strip count goes to m_dzGridCount, again from the unfiltered value count.
                this.m_dzGridCount = GetGridStripCount(axisZ, count, GridStripDimension.Z);
                zPosMajorList = new SharpDX.Vector3[count * 2];
                // Merge indices for Z ticks are written into the mergeIndicesMinorY output
                // parameter.
                mergeIndicesMinorY = new int[count];

                #region Major ticks
                int counter = 0;
                float zGridHeight = 0;
                // Z values are mapped over the view depth, so the result is used as the third
                // vector component.
                float width = (float)view3D.m_dimensions.m_dDepth;
                // Z lines span the wall height from plus to minus half of it; for a height of 60,
                // from 30 to -30.
                float yPosition = (float)(view3D.m_dimensions.m_dHeight / 2.0);
                float yPosition2 = -yPosition;
                int ticksCount = 0;

                for (int v = 0; v < count; v++)
                {
                    double offset = gridValuesZ[v];
                    if (axisZ.m_dMinimum <= offset && offset <= axisZ.m_dMaximum)
                    {
                        zGridHeight = axisZ.ValueToCoordinate(offset, width);

                        // Both endpoints share the wall's first coordinate and the mapped depth,
                        // and differ only in height.
                        zPosMajorList[counter++] = new SharpDX.Vector3(yPos, yPosition, zGridHeight);
                        zPosMajorList[counter++] = new SharpDX.Vector3(yPos, yPosition2, zGridHeight);

                        if (axisZ.m_bCustomTicksEnabled == true)
                        {
                            UpdateCustomTickIndex(mergeIndicesMinorY, ref ticksCount, offset, axisZ.m_listCustomAxisTicks);
                        }
                    }
                }

                //Resize lists
                if (zPosMajorList.Length >= counter)
                {
                    Array.Resize(ref zPosMajorList, counter);
                }


                // With custom ticks disabled this also gives an empty array, since ticksCount
                // stays 0.
                if (mergeIndicesMinorY.Length != ticksCount)
                {
                    Array.Resize(ref mergeIndicesMinorY, ticksCount);
                }
                #endregion Major ticks

                #region Minor ticks

                // As for Y, minor Z lines use the sorted minor list and get no merge indices.
                if (axisZ.m_listSortedMinorGrids != null)
                {
                    int countMinor = axisZ.m_listSortedMinorGrids.Length;
                    zPosMinorList = new SharpDX.Vector3[countMinor * 2];

                    counter = 0;

                    for (int v = 0; v < countMinor; v++)
                    {
                        double offset = axisZ.m_listSortedMinorGrids[v];
                        if (axisZ.m_dMinimum <= offset && offset <= axisZ.m_dMaximum)
                        {

                            zGridHeight = axisZ.ValueToCoordinate(offset, width);

                            zPosMinorList[counter++] = new SharpDX.Vector3(yPos, yPosition, zGridHeight);
                            zPosMinorList[counter++] = new SharpDX.Vector3(yPos, yPosition2, zGridHeight);
                        }
                    }


                    // Trims to the endpoints written; values outside the axis range leave unused
                    // slots before this point.
                    if (zPosMinorList.Length >= counter)
                    {
                        Array.Resize(ref zPosMinorList, counter);
                    }
                }

                #endregion Minor ticks
            }

            #endregion Z grids




            #endregion Calculate

            // Any dimension whose axis or major list was missing returns null arrays here, so
            // callers must handle null outputs.
            gridLinesMajorY = posMajorList;
            gridLinesMinorY = posMinorList;
            gridLinesMajorZ = zPosMajorList;
            gridLinesMinorZ = zPosMinorList;

        }

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The wall has no text form; ToString always returns an empty string.
            string returnString = "";

            return returnString;
        }

        #endregion Methods

        #region Event handlers

        /// <summary>
        /// Each callback follows the same pattern: cast the object, compare the new value with the
        /// cached field, and on change store it, mark grids dirty and notify.
        /// </summary>
        static void OnYGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs pce)
        {
            WallYZ owner = d as WallYZ;
            GridAxis value = (GridAxis)pce.NewValue;
            // Returning early for an unchanged value avoids needless grid recalculation and change
            // notifications.
            if (owner.m_yGridAxis == value)
            {
                return;
            }

            owner.m_yGridAxis = value;

            // The dirty flag makes the grids be recomputed, using the field just updated.
            owner.m_bGridsDirty = true;
            owner.NotifyChange(0, null);
        }

        static void OnZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs pce)
        {
            WallYZ owner = d as WallYZ;
            GridAxis value = (GridAxis)pce.NewValue;
            if (owner.m_zGridAxis == value)
            {
                return;
            }

            owner.m_zGridAxis = value;

            owner.m_bGridsDirty = true;
            // The notification is sent only after the field is updated, so a redraw it triggers
            // sees the new axis.
            owner.NotifyChange(0, null);
        }

        static void OnGridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs pce)
        {
            WallYZ owner = d as WallYZ;
            // The new value is cast through WallGridStripYZ to GridStripDimension, which maps by
            // underlying numeric value before it is stored in the base field.
            GridStripDimension value = (GridStripDimension)(WallGridStripYZ)pce.NewValue;
            if (owner.m_wallGridStrips == value)
            {
                return;
            }

            owner.m_wallGridStrips = value;

            owner.m_bGridsDirty = true;
            owner.NotifyChange(0, null);
        }

        static void OnGridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs pce)
        {
            WallYZ owner = d as WallYZ;
            // The color is converted to the rendering color type first, so the comparison with the
            // cached field uses the same type as the stored value.
            ColorRD value = ((System.Windows.Media.Color)pce.NewValue).ToColorRD();
            if (owner.m_colorStripY == value)
            {
                return;
            }

            owner.m_colorStripY = value;

            owner.m_bGridsDirty = true;
            owner.NotifyChange(0, null);
        }

        static void OnGridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs pce)
        {
            WallYZ owner = d as WallYZ;
            ColorRD value = ((System.Windows.Media.Color)pce.NewValue).ToColorRD();
            if (owner.m_colorStripZ == value)
            {
                return;
            }

            // Only the cached rendering color changes here; the grids are marked dirty so strips
            // are redrawn with it.
            owner.m_colorStripZ = value;

            owner.m_bGridsDirty = true;
            owner.NotifyChange(0, null);
        }
       
        #endregion Event handlers

        #region Freezable methods

        /// <summary>
        /// Freezable method CreateInstanceCore.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // We must implement CreateInstanceCore for Freezable.
            return new WallYZ();
        }

        #endregion Freezable methods
    }
}
