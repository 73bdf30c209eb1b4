/*
 * Serves as the base for 3D chart views: it owns the dimensions box, camera, margin border and
 * light list, and it converts data values through 3D axes into world coordinates centred on that
 * box. It projects world points to screen pixels, casts screen points back into picking rays, and
 * drives rotate, pan, wheel zoom and zoom-to-fit. Both constructors run Initializer, and
 * dependency property callbacks later swap those objects in, building a default again whenever
 * null is assigned. Camera and dimension notifications arriving in ChartPropertyChange drop the
 * cached draw data and mark sorting dirty. A drag starts with StartMouseDrag, which records the
 * camera state, and each later move computes its delta against that record in
 * UserInteractiveDeviceMoved and OnGeometryTransform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.RenderingEngine;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view base class.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D view base class.")]
    public abstract class View3DBase : ViewBase
    {
        #region Fields
        /// <summary>
        /// Width
        /// </summary>
        internal const double DimensionsX = 100.0;
        /// <summary>
        /// Height
        /// </summary>
        internal const double DimensionsY = 50.0;
        /// <summary>
        /// Depth
        /// </summary>
        internal const double DimensionsZ = 100.0;

        /// <summary>
        /// Dimensions
        /// </summary>
        internal SizeDoubleXYZ m_dimensions = null;
        /// <summary>
        /// Camera
        /// </summary>
        internal Camera3D m_camera = null;
        #endregion

        #region Fields - Give control to derived classes
        /// <summary>
        /// Backing field of IsSortingDirty. It starts true, and OnDeserialized sets it true again
        /// because NonSerialized fields come back with their default value after deserialization.
        /// </summary>
        [NonSerialized]
        private bool m_bSortingDirty = true;
        /// <summary>
        /// Starts true and is set true again by OnDeserialized, so a newly built or newly
        /// deserialized view always begins with a relayout request.
        /// </summary>
        [NonSerialized]
        internal bool m_bRelayoutRequired = true;
        /// <summary>
        /// Holds the number of lights left in m_listLights after the last call to
        /// SetPredefinedLightingSchemeWithoutRefresh.
        /// </summary>
        [NonSerialized]
        internal int nLightCountOld = 0;
        /// <summary>
        /// Cached draw data of the view.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawData;
        #endregion

        #region Fields - Help ZoomPan
        /// <summary>
        /// Mouse start pos.
        /// </summary>
        [NonSerialized]
        internal PointInt m_mouseStartPosZoomPan = new PointInt();
        /// <summary>
        /// Mouse button action.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionZoomPan = UserInteractiveDeviceButtonAction3D.None;
        /// <summary>
        /// Mouse button action.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
        /// <summary>
        /// Camera target recorded by StartMouseDrag. OnPanGeometry adds each pan delta to this
        /// start value, so the delta is measured from where the drag began and does not pile up
        /// from move to move.
        /// </summary>
        [NonSerialized]
        protected Vector3 m_vPanZoomStartCamTarget;
        /// <summary>
        /// Camera location recorded by StartMouseDrag at the start of a zoom or pan drag.
        /// </summary>
        [NonSerialized]
        protected Vector3 m_vPanZoomStartCamLocation;
        /// <summary>
        /// View matrix at the start of the drag. OnGeometryTransform unprojects the start and the
        /// current mouse positions with the product of this matrix and m_matStartProjZoomPan, so
        /// both points use the camera as it was before the drag, even though panning moves the
        /// camera.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matStartViewZoomPan;
        /// <summary>
        /// Projection matrix at the start of the drag, used together with m_matStartViewZoomPan
        /// when OnGeometryTransform unprojects mouse positions.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matStartProjZoomPan;
        /// <summary>
        /// These three rotation angles are fields for derived classes. Because they are
        /// NonSerialized, they read as 0.0 after deserialization until something assigns them.
        /// </summary>
        [NonSerialized]
        protected double m_dCamRotationXOnStart = 0.0;
        [NonSerialized]
        protected double m_dCamRotationYOnStart = 0.0;
        [NonSerialized]
        protected double m_dCamRotationZOnStart = 0.0;
        #endregion

        #region Fields - Help UserInteractiveObjects
        /// <summary>
        /// Holds value if user is rotating Axis3D item.
        /// </summary>
        [NonSerialized]
        internal bool m_bCamRotate = false;
        /// <summary>
        /// Control mouse ray.
        /// </summary>
        [NonSerialized]
        internal Ray m_rayMouseInfo = new Ray();
        #endregion

        #region Fields - Help engine
        /// <summary>
        /// Material
        /// </summary>
        [NonSerialized]
        internal RenderingEngine.RenderingEngineBase.Material m_materialSuperSelected;
        /// <summary>
        /// Material
        /// </summary>
        [NonSerialized]
        internal RenderingEngine.RenderingEngineBase.Material m_materialSuperRed;
        /// <summary>
        /// Material
        /// </summary>
        [NonSerialized]
        internal RenderingEngine.RenderingEngineBase.Material m_materialSuperWhite;
        #endregion

        #region Fields - Lights
        /// <summary>
        /// Lights
        /// </summary>
        internal Light3DCollection m_listLights = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public View3DBase() : base()
        {
            // Both constructors run Initializer after the base constructor, so the materials,
            // dimensions, camera and border exist before any property of the view is read.
            Initializer();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Owner chart. May not be null.</param>
        public View3DBase(LightningChart owner) : base(owner)
        {
            // Same setup as the parameterless constructor, with the owner chart passed on to the
            // base class first.
            Initializer();
        }

        /// <summary>
        /// Builds the highlight and white materials, resets margins to zero, and creates the
        /// default dimensions, camera and margin border. OnDeserialized repeats the material setup
        /// because those material fields are NonSerialized.
        /// </summary>
        private void Initializer()
        {
            this.m_materialSuperRed = new RenderingEngine.RenderingEngineBase.Material();
            this.m_materialSuperRed.m_ambientColor = RenderingDefinitions.ColorRD.FromArgb(0);
            this.m_materialSuperRed.m_emissiveColor = RenderingDefinitions.ColorRD.FromArgb(0);
            // Diffuse and specular are opaque white with a specular power of 1, so this material
            // shows under light through its diffuse and specular terms only.
            this.m_materialSuperRed.m_diffuseColor = RenderingDefinitions.ColorRD.FromArgb(255, 255, 255, 255);
            this.m_materialSuperRed.m_specularColor = RenderingDefinitions.ColorRD.FromArgb(255, 255, 255, 255);
            this.m_materialSuperRed.m_fSpecularPower = 1.0f;

            // This material is allocated here, as OnDeserialized does before setting the
            // same colour.
            this.m_materialSuperWhite = new RenderingEngine.RenderingEngineBase.Material();
            // Only the diffuse colour is set; every other member of this material keeps the value
            // the Material constructor gives it.
            this.m_materialSuperWhite.m_diffuseColor = RenderingDefinitions.ColorRD.White;

            //Set initial values.
            this.Margins = new Thickness(0);

            //Create model data objects.
            CreateDimensions();
            // CreateCamera disposes any existing camera first and then builds one from the Default
            // predefined camera.
            CreateCamera();
            // The border is created last and starts hidden.
            CreateMarginBorder();
        }

        /// <summary>
        /// Disposes the previous border, if there is one, and installs a new hidden ThinBorder. The
        /// field is assigned before SetCurrentValue, so when OnMarginBorderChange runs it finds the
        /// field already equal to the new value and returns early. That skips a second disposal and
        /// a state notification.
        /// </summary>
        private void CreateMarginBorder()
        {
            //Create margins border.
            m_tbMarginBorder?.Dispose();
            m_tbMarginBorder = new ThinBorder(this, false);
            // SetCurrentValue changes the effective value of BorderProperty without replacing a
            // local value a user may have set.
            this.SetCurrentValue(BorderProperty, m_tbMarginBorder);
            // The margin border is created invisible; it shows only once its Visible property is
            // set to true.
            m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called by derived class when light list is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void LightsListChanged(object sender, ListChangedEventArgs e)
        {
            //Dispose removed Light3D's also (if created by constructor).
            if (this.m_listLights != null)
            {
                // Becomes true when any light in the list has neither the constructor flag nor the
                // user-code flag set. Such a light counts as added to the list in the normal way.
                bool bCreatedByUser = false;
                foreach (Light3D light in this.m_listLights)
                {
                    // A single unflagged light is enough. For example, with the list [default A,
                    // default B, added C], C triggers the cleanup and A and B are removed.
                    if (!light.m_bIsCreatedByContructor && !light.m_bIsCreatedByUserCode)
                    {
                        bCreatedByUser = true;
                        break;
                    }
                }
                // When no such light is present, the constructor lights are kept, so the view
                // keeps its default lighting.
                if (bCreatedByUser)
                {
                    //Delete possible default lights that are created by constructor if list is normally modified.
                    for (int iLight = (this.m_listLights.Count - 1); iLight >= 0; iLight--)
                    {
                        // The loop runs from the last index down to 0, so RemoveAt never shifts an
                        // element the loop has not reached yet.
                        if (this.m_listLights[iLight].m_bIsCreatedByContructor)
                        {
                            // Each removed light is disposed before it leaves the list, because
                            // nothing else keeps a reference to it.
                            this.m_listLights[iLight].Dispose();
                            this.m_listLights.RemoveAt(iLight);
                        }
                    }
                }
            }

            //Raise parent event.
            ItemListChanged(sender, e);
        }

        /// <summary>
        /// Creates and sets up Dimensions object.
        /// </summary>
        protected virtual void CreateDimensions()
        {
            // Defaults are 100 wide, 50 high and 100 deep. The field is assigned before
            // SetCurrentValue, so OnDimensionsChange sees no change and returns without sending a
            // notification.
            this.m_dimensions = new SizeDoubleXYZ(this, DimensionsX, DimensionsY, DimensionsZ);
            this.SetCurrentValue(DimensionsProperty, m_dimensions);
        }

        /// <summary>
        /// Creates and sets up Camera object.
        /// </summary>
        protected virtual void CreateCamera()
        {
            // Disposes the old camera before replacing it. When this runs from OnCameraChange
            // after null was assigned, the field is already null and nothing is disposed.
            if (m_camera != null)
                m_camera.Dispose();
            m_camera = new Camera3D(this);
            // The new camera starts from the Default predefined position before it is published
            // through CameraProperty.
            m_camera.SetPredefinedCamera(PredefinedCamera.Default);
            // CameraProperty's callback compares the new value with m_camera, which is already
            // assigned, so it returns early.
            this.SetCurrentValue(CameraProperty, m_camera);
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">True if managed objects should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on the managed path. On both paths the fields are
            // nulled and the base class disposes its own part.
            if (disposing)
            {
                if (m_dimensions != null)
                    m_dimensions.Dispose();
                // DisposeAll disposes every light in the collection, including lights added by
                // user code.
                if (m_listLights != null)
                    m_listLights.DisposeAll();
                if (m_camera != null)
                    m_camera.Dispose();
            }
            // The fields are cleared even when disposing is false, so later code sees null instead
            // of a disposed object.
            m_dimensions = null;
            m_camera = null;
            m_listLights = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Events
        /// <summary>
        /// Called when Dimensions property is changed to give chance for inherited classes to override.
        /// </summary>
        /// <param name="newValue"></param>
        private void OnDimensionsChange(SizeDoubleXYZ newValue)
        {
            //Set.
            this.m_dimensions = newValue;

            // A new dimensions object is attached to this view through InitializeIndexes. A null
            // value is replaced at once by a default box, because conversions such as
            // Point3DToCoordW read m_dimensions without a null check.
            if (m_dimensions != null)
            {
                //Subscribe.
                m_dimensions.InitializeIndexes(this);
            }
            else
            {
                //Far too important for this to be null!
                CreateDimensions();
            }

            //Dirty.
            IsSortingDirty = true;
        }
        /// <summary>
        /// Called when Border property is changed to give chance for inherited classes to override.
        /// </summary>
        internal void OnMarginBorderChange(ThinBorder newValue)
        {
            //Dispose old if not same as new.
            if (m_tbMarginBorder != null && m_tbMarginBorder != newValue)
            {
                // The old border is disposed only when a different object replaces it. Assigning
                // the same instance again keeps it alive.
                m_tbMarginBorder.Dispose();
            }
            
            //Set.
            this.m_tbMarginBorder = newValue;

            // A non-null border is attached to this view through InitializeIndexes.
            if (m_tbMarginBorder != null)
            {
                //Subscribe.
                m_tbMarginBorder.InitializeIndexes(this);
            }
            else
            {
                // Null is replaced with a new hidden default border. At this point the field is
                // null, so the Dispose inside CreateMarginBorder does nothing.
                CreateMarginBorder();
            }
        }
        /// <summary>
        /// Called when Camera property is changed to give chance for inherited classes to override.
        /// </summary>
        /// <param name="newValue"></param>
        private void OnCameraChange(Camera3D newValue)
        {
            //Set.
            this.m_camera = newValue;

            // A non-null camera is attached through InitializeIndexes. Null leads to CreateCamera,
            // because most methods here read m_camera without checking for null.
            if (m_camera != null)
            {
                //Subscribe.
                m_camera.InitializeIndexes(this);
            }
            else
            {
                //Far too important for this to be null!
                CreateCamera();
            }
        }

        /// <summary>
        /// Gets or sets whether sorting of the scene must be refreshed.
        /// </summary>
        internal bool IsSortingDirty
        {
            // Reading returns the flag without any side effect.
            get { return m_bSortingDirty; }
            set
            {
                // Every assignment, including setting false, calls the SortingDirty hook after the
                // flag is stored.
                m_bSortingDirty = value;
                // Derived classes override SortingDirty to react; in this class it does nothing.
                SortingDirty();
            }
        }

        /// <summary>
        /// Called when Camera 3D View is changed.
        /// Used by MouseHandling methods.
        /// </summary>
        /// <param name="moveVec"></param>
        /// <param name="pointerID"></param>
        internal void OnCamViewChange(Double2 moveVec, uint pointerID)
        {
            // The rotation is skipped when no camera exists, but m_bCamRotate is still set below.
            if (m_camera != null)
            {
                // GetRotationFactor turns pixel movement into radians. With a chart 720 pixels
                // high and sensitivity 1, a 10 pixel move turns the camera by about 0.087 radians,
                // or 5 degrees.
                m_camera.Rotate(moveVec * GetRotationFactor(), pointerID);
            }
            // While this flag is set, UserInteractiveDeviceMoved sends moves to RotateByPointer
            // and OnCameraKeyDown ignores keys, until AbortMouseHandling clears it.
            this.m_bCamRotate = true;
        }

        /// <summary>
        /// Called when sorting is set dirty to give chance for inherited classes to override.
        /// </summary>
        protected virtual void SortingDirty()
        { }

        /// <summary>
        /// Called when Camera 3D View aspect is changed.
        /// Used by MouseHandling methods.
        /// </summary>
        internal void OnCamAspectChange()
        {
            // The outer guard requires a camera, a chart and positive chart, viewport and zoom
            // region heights, so none of the three divisions below can divide by zero.
            if ((this.m_camera != null) && 
				(this.m_lightningChart != null) && 
				(0 < this.m_lightningChart.m_iChartHeight) && 
				(0.0f < this.m_rectCameraViewport.Height) && 
				(0.0f < this.m_rectZoomRegion.Height))
            {
                // Example: a chart of 1000x500 gives a device aspect of 2.0, a camera viewport of
                // 800x400 gives 2.0, and a zoom region of 600x400 gives 1.5.
                float fDeviceAspect = 1.0f;
                // This check repeats the outer guard, so the 1.0 default is never used on this
                // path.
                if ((this.m_lightningChart != null) && (this.m_lightningChart.m_iChartHeight > 0))
                    fDeviceAspect = (float)this.m_lightningChart.m_iChartWidth / this.m_lightningChart.m_iChartHeight;
                float fViewXYPortAspect = 1.0f;
                if (this.m_rectCameraViewport.Height > 0.0f)
                    fViewXYPortAspect = this.m_rectCameraViewport.Width / this.m_rectCameraViewport.Height;
                float fView3DPortAspect = 1.0f;
                if (this.m_rectZoomRegion.Height > 0.0f)
                    fView3DPortAspect = this.m_rectZoomRegion.Width / this.m_rectZoomRegion.Height;
                // All three aspects go to the camera together, so it can tell the whole chart, the
                // camera viewport and the padded zoom region apart.
                m_camera.SetAspect(fDeviceAspect, fViewXYPortAspect, fView3DPortAspect);
            }
        }

        /// <summary>
        /// Checks if wall is visible and faces the camera.
        /// </summary>
        /// <param name="wall">Wall.</param>
        /// <returns>True if wall is visible.</returns>
        internal bool IsWallVisible(WallBase wall)
        {
            // Checks null wall, null camera and wall visibility first, then asks whether the wall
            // faces away from the camera's current location.
            return wall != null && m_camera != null && wall.m_bVisible && !wall.IsBackFacing(m_camera.m_vLocation);
        }

        /// <summary>
        /// Converts a value to 3D world coordinate along one axis.
        /// </summary>
        private static float ValueToCoordW(double value, Axis3DBase axis, double factor, double dimension)
        {
            // On a linear axis the value range [minimum, maximum] maps onto [-dimension/2,
            // +dimension/2], so the box is centred on the world origin.
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // On a reversed axis the mapping runs the other way. With minimum 0, maximum 10,
                // dimension 100 and factor 10, a value of 3 becomes +20 instead of -20.
                if (axis.m_bReversed)
                    return (float)(dimension / 2.0 - (value - axis.m_dMinimum) * factor);
                // Same example without reversal: -50 + (3 - 0) * 10 = -20. Values outside the axis
                // range land outside the box without clamping.
                return (float)(-dimension / 2.0 + (value - axis.m_dMinimum) * factor);
            }
            // Any other scale type is converted by the axis itself, and the factor argument is not
            // used.
            return axis.ConvertValueToCoordW(value, dimension);
        }

        /// <summary>
        /// Gets scale factor of axis range to given dimension.
        /// </summary>
        private static double GetAxisScaleFactor(Axis3DBase axis, double dimension)
        {
            // The factor is world units per axis unit. For a 100 wide box and an axis from 0 to 10
            // it is 10.
            if (axis.m_dMaximum - axis.m_dMinimum != 0.0)
                return dimension / (axis.m_dMaximum - axis.m_dMinimum);
            // A zero axis range gives a factor of 0, so every linear value maps to -dimension/2,
            // or to +dimension/2 when the axis is reversed, and nothing is divided by zero.
            return 0.0;
        }

        /// <summary>
        /// Converts a data point to 3D world coordinates.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="z">Z value.</param>
        /// <param name="xAxis">X axis.</param>
        /// <param name="yAxis">Y axis.</param>
        /// <param name="zAxis">Z axis.</param>
        /// <returns>World coordinates.</returns>
        protected Vector3 Point3DToCoordW(double x, double y, double z, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis)
        {
            // Converts a single point. The scale factor for each axis is computed again on every
            // call, whereas PointsToCoordW computes it once per array.
            Vector3 result = new Vector3();
            // X uses the box width, Y the height and Z the depth, each through its own axis.
            result.X = ValueToCoordW(x, xAxis, GetAxisScaleFactor(xAxis, m_dimensions.m_dWidth), m_dimensions.m_dWidth);
            result.Y = ValueToCoordW(y, yAxis, GetAxisScaleFactor(yAxis, m_dimensions.m_dHeight), m_dimensions.m_dHeight);
            result.Z = ValueToCoordW(z, zAxis, GetAxisScaleFactor(zAxis, m_dimensions.m_dDepth), m_dimensions.m_dDepth);
            return result;
        }

        /// <summary>
        /// Converts data points to 3D world coordinates in parallel.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="xAxis">X axis.</param>
        /// <param name="yAxis">Y axis.</param>
        /// <param name="zAxis">Z axis.</param>
        /// <param name="maxCount">Maximum count of points to convert.</param>
        /// <returns>World coordinates.</returns>
        internal Vector3[] PointsToCoordW(PointDouble3D[] points, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis, int maxCount)
        {
            // maxCount limits how many points are converted, counted from the start of the array.
            // It must not be negative, because the result array is sized from it.
            int iCount = points.Length;
            if (maxCount < iCount)
                iCount = maxCount;
            // The result never holds more than points.Length entries.
            Vector3[] result = new Vector3[iCount];
            // The three factors are computed once and captured by the parallel loop, so no
            // iteration computes them again.
            double dFactorX = GetAxisScaleFactor(xAxis, m_dimensions.m_dWidth);
            double dFactorY = GetAxisScaleFactor(yAxis, m_dimensions.m_dHeight);
            double dFactorZ = GetAxisScaleFactor(zAxis, m_dimensions.m_dDepth);
            // Each iteration writes only result[i], so the parallel loop needs no locking.
            // ParallelismSettings.Options supplies the loop options.
            Parallel.For(0, iCount, ParallelismSettings.Options, i =>
            {
                result[i].X = ValueToCoordW(points[i].X, xAxis, dFactorX, m_dimensions.m_dWidth);
                result[i].Y = ValueToCoordW(points[i].Y, yAxis, dFactorY, m_dimensions.m_dHeight);
                result[i].Z = ValueToCoordW(points[i].Z, zAxis, dFactorZ, m_dimensions.m_dDepth);
            });
            return result;
        }

        /// <summary>
        /// Reads a point of the series by index, by the points type of the series.
        /// </summary>
        private static void GetSeriesPoint(PointLineSeries3D series, int index, out double x, out double y, out double z)
        {
            // All three outputs start at zero, so an index beyond the active array, a null array
            // or an unhandled points type yields (0, 0, 0).
            x = 0.0;
            y = 0.0;
            z = 0.0;
            // m_pointsType chooses which of the three point arrays holds the series data.
            switch (series.m_pointsType)
            {
                case PointsType3D.Points:
                    // The bounds check guards only against reading past the array; index is
                    // assumed to be non-negative.
                    if (series.m_points != null && series.m_points.Length > index)
                    {
                        x = series.m_points[index].X;
                        y = series.m_points[index].Y;
                        z = series.m_points[index].Z;
                    }
                    break;
                case PointsType3D.CompactPoints:
                    // Compact points are read the same way, from m_pointsCompact.
                    if (series.m_pointsCompact != null && series.m_pointsCompact.Length > index)
                    {
                        x = series.m_pointsCompact[index].X;
                        y = series.m_pointsCompact[index].Y;
                        z = series.m_pointsCompact[index].Z;
                    }
                    break;
                case PointsType3D.CompactPointsColor:
                    // Colored compact points contribute only their coordinates here.
                    if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > index)
                    {
                        x = series.m_pointsCompactColored[index].X;
                        y = series.m_pointsCompactColored[index].Y;
                        z = series.m_pointsCompactColored[index].Z;
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts points of point line series to 3D world coordinates.
        /// </summary>
        /// <param name="series">Series.</param>
        /// <returns>World coordinates with source point indexes, or null.</returns>
        internal PointFloat3DWithIndex[] PointLineSeriesToCoordW(PointLineSeries3D series)
        {
            // A null series returns null instead of throwing.
            if (series == null)
                return null;

            Axis3DBase axisX = series.m_axisX;
            Axis3DBase axisY = series.m_axisY;
            Axis3DBase axisZ = series.m_axisZ;
            // The break settings are read only when data breaking is enabled, so the defaults here
            // have no effect otherwise.
            bool bDataBreaking = series.IsDataBreakingEnabled();
            bool bBreakOnNaN = false;
            double dBreakValue = 0.0;
            if (bDataBreaking)
            {
                bBreakOnNaN = series.m_dataBreaking.m_bUseNaN;
                dBreakValue = series.m_dataBreaking.m_dValue;
            }
            // A series with no points returns null, not an empty array.
            if (series.m_iPointCount < 1)
                return null;

            // The axis factors are computed once for the whole series.
            double dFactorX = GetAxisScaleFactor(axisX, m_dimensions.m_dWidth);
            double dFactorY = GetAxisScaleFactor(axisY, m_dimensions.m_dHeight);
            double dFactorZ = GetAxisScaleFactor(axisZ, m_dimensions.m_dDepth);

            int iPointCount = series.m_iPointCount;
            // A closing point back to the start is added only for a closed line with at least 3
            // points. Example: 5 points on a closed line give an array of 6.
            int iClosingPointCount = (!series.m_bClosedLine || 3 > iPointCount) ? 0 : 1;
            PointFloat3DWithIndex[] result = new PointFloat3DWithIndex[iPointCount + iClosingPointCount];

            // With data breaking, gap points are left out and the output is packed, so the array
            // can end up shorter than the point count.
            if (bDataBreaking)
            {
                int iOutIndex = 0;
                for (int i = 0; i < iPointCount; i++)
                {
                    double x, y, z;
                    GetSeriesPoint(series, i, out x, out y, out z);
                    // With NaN breaking, a point is a gap when any coordinate is NaN. Otherwise it
                    // is a gap when any coordinate equals the break value exactly.
                    bool bGap = bBreakOnNaN
                        ? (ChartTools.IsNaN(x) || ChartTools.IsNaN(y) || ChartTools.IsNaN(z))
                        : (x == dBreakValue || y == dBreakValue || z == dBreakValue);
                    if (bGap)
                    {
                        // If the first or last point is a gap, the closing point is dropped, so
                        // the line does not close through a missing point.
                        if (0 < iClosingPointCount && (i == 0 || i == iPointCount - 1))
                            iClosingPointCount = 0;
                    }
                    else
                    {
                        // Kept points are written one after another. Index records the source
                        // position, so the caller can still map each output point back to its data
                        // point.
                        result[iOutIndex].X = ValueToCoordW(x, axisX, dFactorX, m_dimensions.m_dWidth);
                        result[iOutIndex].Y = ValueToCoordW(y, axisY, dFactorY, m_dimensions.m_dHeight);
                        result[iOutIndex].Z = ValueToCoordW(z, axisZ, dFactorZ, m_dimensions.m_dDepth);
                        // Example: 5 points, not closed, with point 2 NaN, give 4 outputs whose
                        // Index values are 0, 1, 3 and 4.
                        result[iOutIndex].Index = i;
                        iOutIndex++;
                    }
                }
                // The closing point copies result[0], the first kept point, and its Index stays at
                // the default value.
                if (0 < iClosingPointCount)
                {
                    result[iOutIndex].X = result[0].X;
                    result[iOutIndex].Y = result[0].Y;
                    result[iOutIndex].Z = result[0].Z;
                    iOutIndex++;
                }
                // The array is shrunk to the number of entries written, so no unwritten zero
                // entries are returned.
                if (result.Length != iOutIndex)
                    Array.Resize(ref result, iOutIndex);
                return result;
            }

            // Without breaking, point i always goes to result[i], so the order is kept whether the
            // loop runs in parallel or not.
            Action<int> convertPoint = i =>
            {
                double x, y, z;
                GetSeriesPoint(series, i, out x, out y, out z);
                result[i].X = ValueToCoordW(x, axisX, dFactorX, m_dimensions.m_dWidth);
                result[i].Y = ValueToCoordW(y, axisY, dFactorY, m_dimensions.m_dHeight);
                result[i].Z = ValueToCoordW(z, axisZ, dFactorZ, m_dimensions.m_dDepth);
                result[i].Index = i;
            };
            // Only series with more than 100000 points are converted in parallel. Smaller series
            // use a plain loop.
            if (100000 < iPointCount)
            {
                Parallel.For(0, iPointCount, ParallelismSettings.Options, convertPoint);
            }
            else
            {
                for (int i = 0; i < iPointCount; i++)
                    convertPoint(i);
            }
            // The closing point fills the last slot, which the conversion loop left empty. Its
            // Index stays at the default value.
            if (0 < iClosingPointCount)
            {
                result[result.Length - 1].X = result[0].X;
                result[result.Length - 1].Y = result[0].Y;
                result[result.Length - 1].Z = result[0].Z;
            }
            return result;
        }

        /// <summary>
        /// Moves point towards camera location by given distance.
        /// </summary>
        internal Vector3 MoveTowardsCamera(Vector3 point, float distance)
        {
            // direction points from the point to the camera and is normalised, so distance is in
            // world units. A negative distance moves the point away from the camera.
            Vector3 direction = m_camera.m_vLocation - point;
            direction.Normalize();
            return point + direction * distance;
        }

        /// <summary>
        /// Moves point towards camera location by given distance.
        /// </summary>
        internal PointFloat3D MoveTowardsCamera(PointFloat3D point, float distance)
        {
            // Same as the Vector3 overload, for PointFloat3D. The offset is converted back to
            // PointFloat3D before it is added.
            Vector3 direction = m_camera.m_vLocation - point.ToVector3();
            direction.Normalize();
            return point + (direction * distance).ToPointFloat3D();
        }

        /// <summary>
        /// Moves points towards camera location by given distance.
        /// </summary>
        internal Vector3[] MoveTowardsCamera(Vector3[] points, float distance)
        {
            // Returns a new array and leaves the input unchanged. Each point gets its own
            // direction, so points at different places move along different lines toward the
            // camera.
            int iCount = points.Length;
            Vector3[] result = new Vector3[iCount];
            for (int i = 0; i < iCount; i++)
            {
                Vector3 direction = m_camera.m_vLocation - points[i];
                direction.Normalize();
                result[i] = points[i] + direction * distance;
            }
            return result;
        }

        /// <summary>
        /// Gets the corner points of the dimensions box.
        /// </summary>
        internal DimensionsCorners GetDimensionsCorners()
        {
            // The box is centred on the origin and the front face is at -depth/2. With the default
            // 100x50x100, FrontTopLeft is (-50, 25, -50) and BackBottomRight is (50, -25, 50).
            float fHalfWidth = (float)(m_dimensions.m_dWidth / 2.0);
            float fHalfHeight = (float)(m_dimensions.m_dHeight / 2.0);
            float fHalfDepth = (float)(m_dimensions.m_dDepth / 2.0);
            return new DimensionsCorners()
            {
                m_vFrontTopLeft = new Vector3(-fHalfWidth, fHalfHeight, -fHalfDepth),
                m_vFrontTopRight = new Vector3(fHalfWidth, fHalfHeight, -fHalfDepth),
                m_vFrontBottomLeft = new Vector3(-fHalfWidth, -fHalfHeight, -fHalfDepth),
                m_vFrontBottomRight = new Vector3(fHalfWidth, -fHalfHeight, -fHalfDepth),
                m_vBackTopLeft = new Vector3(-fHalfWidth, fHalfHeight, fHalfDepth),
                m_vBackTopRight = new Vector3(fHalfWidth, fHalfHeight, fHalfDepth),
                m_vBackBottomLeft = new Vector3(-fHalfWidth, -fHalfHeight, fHalfDepth),
                m_vBackBottomRight = new Vector3(fHalfWidth, -fHalfHeight, fHalfDepth)
            };
        }

        /// <summary>
        /// Converts 3D world coordinate to screen coordinate.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        /// <returns>Screen coordinate.</returns>
        public PointInt Convert3DWorldCoordToScreenCoord(double x, double y, double z)
        {
            // Projects with DPI scaling on, then rounds each coordinate to an integer.
            Vector2 screenPoint = Point3DToScreenPoint(new Vector3((float)x, (float)y, (float)z), true);
            return new PointInt(MathRoutines.RoundToInt(screenPoint.X), MathRoutines.RoundToInt(screenPoint.Y));
        }

        /// <summary>
        /// Projects 3D world point to screen inside margins.
        /// </summary>
        internal Vector2 Point3DToScreenPoint(Vector3 point, bool bDpiScale = false)
        {
            // The projection fills the chart area inside the margins. With a 1000x600 chart and
            // margins of 50 on each side, the area is 900x500 and its centre is (500, 300).
            float fWidth = m_lightningChart.m_iChartWidth - m_iMarginLeft - m_iMarginRight;
            float fHeight = m_lightningChart.m_iChartHeight - m_iMarginTop - m_iMarginBottom;
            float fLeft = m_iMarginLeft;
            float fTop = m_iMarginTop;
            // TransformCoordinate divides by w, so vProjected holds normalised device coordinates
            // where -1..1 spans the visible area.
            Vector3 vProjected = Vector3.TransformCoordinate(point, m_camera.m_matViewProjection);
            float fCenterX = fLeft + fWidth / 2f;
            float fCenterY = fTop + fHeight / 2f;
            // The Y axis is flipped because screen Y grows downward. In the example above, NDC
            // (0.5, 0.5) maps to (725, 175).
            Vector2 screenPoint = new Vector2(fCenterX + fWidth / 2f * vProjected.X, fCenterY - vProjected.Y * fHeight / 2f);
            // With bDpiScale, the pixel position is converted through DpiHelper.PxToDip, once with
            // the horizontal flag and once with the vertical flag.
            if (bDpiScale)
            {
                screenPoint.X = DpiHelper.PxToDip(screenPoint.X, true);
                screenPoint.Y = DpiHelper.PxToDip(screenPoint.Y, false);
            }
            return screenPoint;
        }

        /// <summary>
        /// Projects 3D world point to screen over the whole chart area.
        /// </summary>
        internal Vector2 Point3DToChartScreenPoint(Vector3 point, bool bDpiScale = false)
        {
            Vector3 vProjected;
            // Unlike Point3DToScreenPoint, this maps to the whole chart with margins ignored. For
            // an 800x600 chart, NDC (0, 0) maps to (400, 300).
            Vector3.TransformCoordinate(ref point, ref m_camera.m_matViewProjection, out vProjected);
            float fHalfWidth = m_lightningChart.m_iChartWidth / 2f;
            float fHalfHeight = m_lightningChart.m_iChartHeight / 2f;
            Vector2 screenPoint = new Vector2(fHalfWidth + fHalfWidth * vProjected.X, fHalfHeight - vProjected.Y * fHalfHeight);
            if (bDpiScale)
            {
                screenPoint.X = DpiHelper.PxToDip(screenPoint.X, true);
                screenPoint.Y = DpiHelper.PxToDip(screenPoint.Y, false);
            }
            return screenPoint;
        }

        /// <summary>
        /// Set predefined lighting scheme without refresh.
        /// </summary>
        /// <param name="scheme">Lighting scheme.</param>
        [Description("Set predefined lighting scheme without refresh.")]
        protected void SetPredefinedLightingSchemeWithoutRefresh(LightingScheme scheme)
        {
            // Without a light list there is nothing to rebuild, so the call does nothing.
            if (m_listLights == null)
                return;

            // The existing lights are disposed before Clear, because the list is their only owner
            // here.
            foreach (Light3D light in m_listLights)
                light.Dispose();
            m_listLights.Clear();

            // The chart counts as initializing when it is missing or its initializing flag is set.
            // The flag is passed to every new light and decides whether updates are suspended.
            bool bInitializing = (m_lightningChart == null) || m_lightningChart.m_bInitializing;
            // Outside initialization, the chart's update suspend count goes up here and down again
            // at the end, so the lights can be added without triggering updates in between.
            if (!bInitializing)
                ChangeUpdateSuspendCount(1);

            switch (scheme)
            {
                // Default is one directional light plus a point light at (0, 50, -60) with
                // constant, linear and quadratic attenuation of 0.5, 0.001 and 0.0003.
                case LightingScheme.Default:
                    {
                        AddDirectionalLight(bInitializing, false);
                        Light3D pointLight = CreatePointLight(bInitializing, 0.0, DimensionsY, -60.0);
                        pointLight.m_dAttn0 = 0.5;
                        pointLight.m_dAttn1 = 0.001;
                        pointLight.m_dAttn2 = 0.0003;
                        AddPointLight(pointLight, false);
                        break;
                    }
                // This scheme multiplies the attenuation values the new light starts with by ten,
                // so the point light fades faster and the scene looks darker.
                case LightingScheme.DarkPointOfLightAndDirectionalFromCamera:
                    {
                        AddDirectionalLight(bInitializing, false);
                        Light3D pointLight = CreatePointLight(bInitializing, 0.0, DimensionsY, -60.0);
                        pointLight.m_dAttn0 *= 10.0;
                        pointLight.m_dAttn1 *= 10.0;
                        pointLight.m_dAttn2 *= 10.0;
                        AddPointLight(pointLight, false);
                        break;
                    }
                // A single directional light with light gray diffuse and black ambient.
                case LightingScheme.DirectionalFromCamera:
                    AddDirectionalLight(bInitializing, true);
                    break;
                // Three coloured point lights, one for each colour, each with the same attenuation
                // set.
                case LightingScheme.DiscoCMY:
                    AddDiscoLights(bInitializing, ColorRD.Cyan, ColorRD.Magenta, ColorRD.Yellow, 0.01, 0.03, 0.0001);
                    break;
                // The RGB variant uses a much larger constant attenuation (0.3) than the CMY
                // variant (0.01).
                case LightingScheme.DiscoRGB:
                    AddDiscoLights(bInitializing, ColorRD.Red, ColorRD.Green, ColorRD.Blue, 0.3, 0.005, 0.0001);
                    break;
            }

            // A scheme value not listed above leaves the list empty, and the stored count is then
            // 0.
            nLightCountOld = m_listLights.Count;

            // Restores the suspend count raised at the start, only in the same non-initializing
            // case.
            if (!bInitializing)
                ChangeUpdateSuspendCount(-1);
        }

        /// <summary>
        /// Changes the chart's suspend count under its sync root lock. It is called only when not
        /// initializing, which guarantees m_lightningChart is not null.
        /// </summary>
        private void ChangeUpdateSuspendCount(int change)
        {
            lock (m_lightningChart.m_syncRoot)
            {
                m_lightningChart.m_iUpdateSuspendCount += change;
            }
        }

        private void AddDirectionalLight(bool bInitializing, bool bGrayDiffuse)
        {
            // The location is based on the current dimensions. For the default 100x50x100 it is
            // (-25, 50, -200), the same place CreateDefaultLights uses for its directional light.
            Light3D light = new Light3D(this, bInitializing);
            light.m_type = LightType.Directional;
            light.m_location.SetValues(-m_dimensions.m_dWidth / 4.0, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2.0);
            light.m_target.SetValues(0.0, 0.0, 0.0);
            // Only the camera-based scheme replaces the colours the Light3D constructor gives.
            if (bGrayDiffuse)
            {
                light.m_diffuseColor = ColorRD.FromArgb(224, 224, 224);
                light.m_ambientColor = ColorRD.Black;
            }
            light.m_bEnabled = true;
            // The fields are set directly first, then copied into the dependency properties with
            // SetCurrentValue, so the property values match the fields.
            light.SetCurrentValue(Light3D.TypeProperty, light.m_type);
            // The colours are copied only when they were changed above, so the other schemes keep
            // the light's default colour properties.
            if (bGrayDiffuse)
            {
                light.SetCurrentValue(Light3D.DiffuseColorProperty, light.m_diffuseColor.ToColor());
                light.SetCurrentValue(Light3D.AmbientColorProperty, light.m_ambientColor.ToColor());
            }
            light.SetCurrentValue(Light3D.EnabledProperty, light.m_bEnabled);
            // Adding the light is the last step, after all its properties are set.
            m_listLights.Add(light);
        }

        private Light3D CreatePointLight(bool bInitializing, double x, double y, double z)
        {
            // Builds a point light at a fixed world position, not tied to the camera, but does not
            // add it to the list. The caller first adjusts attenuation or colours and then calls
            // AddPointLight.
            Light3D light = new Light3D(this, bInitializing);
            light.m_type = LightType.PointOfLight;
            light.m_location.SetValues(x, y, z);
            light.m_bLocationFromCamera = false;
            light.m_bEnabled = true;
            return light;
        }

        private void AddPointLight(Light3D light, bool bColored)
        {
            // Copies type, location mode, enabled state and attenuation from the fields into the
            // dependency properties, and then adds the light.
            light.SetCurrentValue(Light3D.TypeProperty, light.m_type);
            light.SetCurrentValue(Light3D.LocationFromCameraProperty, light.m_bLocationFromCamera);
            light.SetCurrentValue(Light3D.EnabledProperty, light.m_bEnabled);
            // Diffuse and specular colours are copied only for coloured lights. The default point
            // lights keep their constructor colours.
            if (bColored)
            {
                light.SetCurrentValue(Light3D.DiffuseColorProperty, light.m_diffuseColor.ToColor());
                light.SetCurrentValue(Light3D.SpecularColorProperty, light.m_specularColor.ToColor());
            }
            light.SetCurrentValue(Light3D.AttenuationConstantProperty, light.m_dAttn0);
            light.SetCurrentValue(Light3D.AttenuationLinearProperty, light.m_dAttn1);
            light.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light.m_dAttn2);
            m_listLights.Add(light);
        }

        private void AddDiscoLights(bool bInitializing, ColorRD color1, ColorRD color2, ColorRD color3,
                                    double attenuationConstant, double attenuationLinear, double attenuationQuadratic)
        {
            // The positions form a triangle at the height of the default box: (-30, 50, -30), (30,
            // 50, -30) and (0, 50, 30). The position arrays and the colours array each have three
            // entries, so the loop indexes all three in step.
            double[] locationsX = { -30.0, 30.0, 0.0 };
            double[] locationsZ = { -30.0, -30.0, 30.0 };
            ColorRD[] colors = { color1, color2, color3 };
            for (int i = 0; i < colors.Length; i++)
            {
                Light3D light = CreatePointLight(bInitializing, locationsX[i], DimensionsY, locationsZ[i]);
                // Diffuse and specular both take the scheme colour.
                light.m_diffuseColor = colors[i];
                light.m_specularColor = colors[i];
                light.m_dAttn0 = attenuationConstant;
                light.m_dAttn1 = attenuationLinear;
                light.m_dAttn2 = attenuationQuadratic;
                AddPointLight(light, true);
            }
        }

        /// <summary>
        /// Set predefined lighting scheme.
        /// </summary>
        /// <param name="scheme">Lighting scheme.</param>
        public void SetPredefinedLightingScheme(LightingScheme scheme)
        {
            // Rebuilds the lights, then asks for a redraw only when the view belongs to a chart.
            SetPredefinedLightingSchemeWithoutRefresh(scheme);
            if (m_lightningChart == null)
                return;
            m_lightningChart.InvalidateChart();
        }

        /// <summary>
        /// Wraps access to possible derived classes which have this property.
        /// </summary>
        /// <returns>ZoomPanOptions</returns>
        internal abstract ZoomPanOptions3DBase GetZoomPanOptions();
        /// <summary>
        /// Called when mouse wheel is scrolled over chart.
        /// </summary>
        /// <param name="eventArguments">Eventrguments</param>
        /// <param name="chart">LightningChart</param>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // A view without an owner ignores the wheel.
            if (m_owner == null)
                return false;

            bool bAllowZoom = false;
            double zoomFactor = 1.0;
            // Zoom settings are read directly from View3D or ViewPie3D. Any other derived view
            // keeps zoom disabled, so the wheel does nothing there.
            if (this is View3D)
            {
                bAllowZoom = (this as View3D).m_zoomPanOptions.m_bAllowZoom;
                zoomFactor = (this as View3D).m_zoomPanOptions.m_dZoomFactor;
            }
            else if (this is ViewPie3D.ViewPie3D)
            {
                bAllowZoom = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_bAllowZoom;
                zoomFactor = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_dZoomFactor;
            }

            if (bAllowZoom)
            {
                // Clear3D is called before the camera changes.
                Clear3D();
                // Returns true only when the wheel delta changed something.
                if (OnCameraMouseWheel(zoomFactor, (int)eventArguments.Delta))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called when mouse wheel is used to zoom in or out.
        /// </summary>
        /// <param name="zoomFactor">Zoom factor.</param>
        /// <param name="nDelta">Wheel delta.</param>
        internal bool OnCameraMouseWheel(double zoomFactor, int nDelta)
        {
            bool bHandled = false;
            // The legacy orthographic projection zooms by scaling the scene itself. The other
            // projections change the camera's view distance.
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                bHandled = OnCameraMouseWheelLegacyOrthographic(zoomFactor, nDelta);
            }
            else
            {
                // A negative delta multiplies the distance by the factor and moves the camera
                // away. A positive delta divides it and moves closer. With distance 200 and factor
                // 1.1, +120 gives about 181.8 and -120 gives 220.
                if (nDelta < 0)
                    m_camera.ViewDistance = m_camera.m_dViewDistance * zoomFactor;
                else if (nDelta > 0)
                    m_camera.ViewDistance = m_camera.m_dViewDistance / zoomFactor;

                // A delta of zero changes nothing and reports not handled.
                if (nDelta != 0)
                    bHandled = true;
            }
            return bHandled;
        }

        private bool OnCameraMouseWheelLegacyOrthographic(double zoomFactor, int nDelta)
        {
            bool bHandled = false;
            // Adjust Rectangle sizes
            if (nDelta > 0) // zoom in the scene
            {
                // A positive delta enlarges the scene. In a View3D every 3D rectangle grows by the
                // factor and is marked size-dirty, so it is rebuilt at its new size.
                if (this is View3D)
                {
                    View3D view3D = this as View3D;
                    if (view3D.m_listRectangles != null)
                    { 
                        IList<Rectangle3D> rectangles = view3D.m_listRectangles;
                        foreach (Rectangle3D rec3D in (rectangles ?? new List<Rectangle3D>()))
                        {
                            rec3D.m_size.SetValues(rec3D.m_size.m_dWidth * zoomFactor, rec3D.m_size.m_dHeight * zoomFactor);
                            rec3D.m_bSizeDirty = true;
                        }
                    }
                }

                // Dimensions
                m_dimensions.m_dWidth *= zoomFactor;
                // Width and height are scaled on the fields and then copied to the dependency
                // properties. Depth is scaled through its property. Example: 100x50x100 with
                // factor 1.25 becomes 125x62.5x125.
                m_dimensions.m_dHeight *= zoomFactor;
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);
                m_dimensions.Depth *= zoomFactor;
            }
            else if (nDelta < 0) // zoom out the scene
            {
                // A negative delta shrinks the scene by dividing rectangle sizes and dimensions by
                // the factor, which undoes one positive step.
                if (this is View3D)
                {
                    View3D view3D = this as View3D;
                    if (view3D.m_listRectangles != null)
                    { 
                        IList<Rectangle3D> rectangles = view3D.m_listRectangles;
                        foreach (Rectangle3D rec3D in (rectangles ?? new List<Rectangle3D>()))
                        {
                            rec3D.m_size.m_dWidth /= zoomFactor;
                            rec3D.m_size.m_dHeight /= zoomFactor;
                            rec3D.m_bSizeDirty = true;
                        }
                    }
                }

                // Dimensions
                m_dimensions.m_dWidth /= zoomFactor;
                // Width and height are copied back to the properties the same way as when
                // enlarging.
                m_dimensions.m_dHeight /= zoomFactor;
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);
                m_dimensions.Depth /= zoomFactor;
            }
            // The camera view changed event is raised even for a zero delta.
            RaiseCameraViewChangedEvent();

            if (nDelta != 0)
                bHandled = true;
            return bHandled;
        }

        /// <summary>
        /// Cast a ray into 3D scene below mouse.
        /// </summary>
        /// <param name="vMousePos">Location.</param>
        /// <returns>Ray</returns>
        internal Ray MouseCastPickingRay(Vector2 vMousePos)
        {
            //Create a picking ray for checking what objects are below mouse.
            RectangleRD cameraTrueSubViewportArea = m_rectCameraViewport;
            // Two points at the mouse position are unprojected, one at depth 0 (near plane) and
            // one at depth 1 (far plane), using the camera viewport and the camera's combined
            // view-projection matrix.
            Vector3 vStart = new Vector3(vMousePos.X, vMousePos.Y, 0.0f);
            Vector3 vEnd = new Vector3(vMousePos.X, vMousePos.Y, 1.0f);
            Vector3 vCamPickStart;
            Vector3.Unproject(ref vStart, cameraTrueSubViewportArea.Left, cameraTrueSubViewportArea.Top, cameraTrueSubViewportArea.Width, cameraTrueSubViewportArea.Height, 0.0f, 1.0f, ref m_camera.m_matViewProjection, out vCamPickStart);
            Vector3 vCamPickEnd;
            Vector3.Unproject(ref vEnd, cameraTrueSubViewportArea.Left, cameraTrueSubViewportArea.Top, cameraTrueSubViewportArea.Width, cameraTrueSubViewportArea.Height, 0.0f, 1.0f, ref m_camera.m_matViewProjection, out vCamPickEnd);
            // The ray starts at the near point and its direction is the difference between the far
            // and near points, so the direction also carries the near-to-far length.
            return new SharpDX.Ray(vCamPickStart, vCamPickEnd - vCamPickStart);
        }

        /// <summary>
        /// Zoom to fit dimensions and axes to visible area.
        /// </summary>
        /// <param name="area">Area to include to visible area.</param>
        public void ZoomToFit(ZoomArea3D area = ZoomArea3D.DataAndLabelsArea)
        {
            // Only DataAndLabelsArea is handled. Any other area returns after a warning
            // diagnostic, and the camera stays unchanged.
            if (area == ZoomArea3D.DataAndLabelsArea)
            {
                ZoomToDataAndLabelsArea();
                return;
            }
            ExpFunctionalityMessages.ItemNotImplementedYet("View3DBase.ZoomToFit");
            OnGeneralDiagnosticsEvent(MessageSeverity.Warning, MessageType.MissingImplementation, "Non implemented ZoomArea.", null, false, null, null);
        }

        /// <summary>
        /// Checks the camera, then picks the fitting method by projection. Both orthographic kinds
        /// share one path, perspective has its own, and any other projection gives a warning.
        /// </summary>
        private void ZoomToDataAndLabelsArea()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            switch (m_camera.m_eProjection)
            {
                case ProjectionType.Orthographic:
                case ProjectionType.OrthographicLegacy:
                    ZoomToDataAndLabelsAreaCommon();
                    break;
                case ProjectionType.Perspective:
                    ZoomToDataAndLabelsAreaPerspective();
                    break;
                default:
                    OnGeneralDiagnosticsEvent(MessageSeverity.Warning, MessageType.MissingImplementation, "Unimplemented view type.", null, false, null, null);
                    ExpFunctionalityMessages.ItemNotImplementedYet("Unimplemented view type.");
                    break;
            }
        }

        /// <summary>
        /// The points come from GetPointsForZoomToFit. The base version returns an empty list, so a
        /// view that doesn't override it gets false here and an empty distance array.
        /// </summary>
        private bool CalculateDistancesBetweenPointsAndRay(Vector3[] pointsAlongRay, out float[] distances)
        {
            List<Vector3> labelPoints = GetPointsForZoomToFit();
            if (labelPoints.Count == 0)
            {
                distances = new float[0];
                return false;
            }
        
            // MathRoutines returns one distance for each direction passed in, in the same order.
            float[] distanceAlongAxes = MathRoutines.GetDistancesBetweenPointsAndRay(pointsAlongRay, labelPoints);
            distances = distanceAlongAxes;
            return true;
        }

        private void ZoomToDataAndLabelsAreaCommon()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            // The columns of the view matrix give the camera's left, up and backward directions in
            // world space. The four rays below point right, up, left and down in turn.
            var viewMatrix = m_camera.m_matView;
            var axisLeft = viewMatrix.Column1.ToVector3();
            var axisUp = viewMatrix.Column2.ToVector3();
            var axisBackward = viewMatrix.Column3.ToVector3();

            var axisList = new[]
            {
                -axisLeft,
                axisUp,
                axisLeft,
                -axisUp
            };

            var target = m_camera.m_target.ToVector3();

            float[] distances;
            if (CalculateDistancesBetweenPointsAndRay(axisList, out distances) == false)
            {
                OnGeneralDiagnosticsEvent(MessageSeverity.Warning, MessageType.CantCompleteOperation, "No labels or non visible axes defined.", null, false, null, null);
                return;
            }

            // Four rays must give four distances. The code below reads indexes 0 to 3 without any
            // other check.
            ExpFunctionalityMessages.AssertEqual(distances.Length, 4L, "At least one of the axis was lost. Check the results");

            //Direction along axis list: ray First direction to opposite direction
            var size = new PointFloat(distances[0] + distances[2], distances[1] + distances[3]);
            // Without padding the offset stays zero. Example with distances (30, 20, 10, 40): size
            // is (30+10, 20+40) = (40, 60).
            var paddingOffset = new PointFloat();

            //Apply margins
            Thickness padding = GetZoomPadding();
            // Padding enlarges the area to fit, so that the content fills the padded zoom region
            // and not the whole camera viewport.
            PointFloat paddingF = padding.ToPointFloat();
            if (paddingF.Y > 0 || paddingF.X > 0)
            {
                PointFloat sizeWithoutPadding = size;
                // Dividing by the zoom-region-to-viewport ratio enlarges size. For a 800x600
                // viewport and a 600x500 zoom region the ratio is (0.75, 0.833), so (40, 60)
                // becomes (53.3, 72).
                size /= m_rectZoomRegion.ToSizePointFloat() / m_rectCameraViewport.ToSizePointFloat();
                // Each padding ratio is padding.Right or padding.Top divided by the matching
                // component of paddingF. A zero component gives 0, so nothing is divided by zero.
                var paddingRatio = new PointFloat((float)(paddingF.X == 0f ? 0.0 : padding.Right / paddingF.X),
                                                  (float)(paddingF.Y == 0f ? 0.0 : padding.Top / paddingF.Y));
                // The extra size is split by that ratio to shift the centre, so uneven padding
                // moves the content off centre.
                paddingOffset = (size - sizeWithoutPadding) * paddingRatio;
            }

            // The target moves so that the extent along each screen axis is centred. Example
            // without padding: distances[2] = 10 and size.X = 40 give 10 - 20 = -10 along the left
            // axis.
            var offsetLeft = axisLeft * (distances[2] - size.X / 2f + paddingOffset.X);
            var offsetUp = axisUp * (distances[1] - size.Y / 2f + paddingOffset.Y);

            // The camera works out how far away it must be for a view area of this size.
            float distance = m_camera.OrthographicViewAreaToDistance(new SizeFloat(size.X, size.Y));

            // The new target keeps the old target's part along the backward axis and replaces its
            // on-screen parts with the centring offsets.
            var newTarget = offsetLeft + offsetUp + target.ProjectOnto(axisBackward);
            // The eye is placed in front of the target along the view direction, at the computed
            // distance.
            var eye = newTarget + axisBackward * -distance;

            m_camera.SetView(eye, newTarget, new Vector3());

            // The legacy orthographic projection also scales the scene. The fitted extent is
            // compared with a 200x200 area adjusted to the viewport's aspect ratio.
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                float aspectRatio = m_rectCameraViewport.GetAspectRatio();
                var legacyArea = new PointFloat(200f, 200f);
                MathRoutines.FitToAspectRatio(ref legacyArea, aspectRatio);
                PointFloat scale = legacyArea / size;
                // The smaller scale is used, so both axes fit. Example: size (40, 60) against a
                // fitted (200, 200) gives scale (5, 3.33) and zoom 3.33.
                float zoom = Math.Min(scale.X, scale.Y);
                // The delta sign is +1 for a positive zoom, so the legacy wheel handler multiplies
                // dimensions and rectangles by zoom.
                OnCameraMouseWheelLegacyOrthographic(zoom, zoom > 0f ? 1 : -1);
            }
        }

        private void ZoomToDataAndLabelsAreaPerspective()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            // For a perspective matrix, M11 and M22 hold the cotangent of half the horizontal and
            // vertical field of view. So 2*atan(1/M11) gives the full angle. M22 = 1 gives 90
            // degrees.
            var projectionMatrix = m_camera.m_matProjection;
            float fov = (float)(2.0 * Math.Atan(1f / projectionMatrix.M11));
            float vfov = (float)(2.0 * Math.Atan(1f / projectionMatrix.M22));

            var viewMatrix = m_camera.m_matView;

            // These three columns of the view matrix are used as the backward direction and the
            // two rotation axes for the frustum edges.
            var axisBackward = (Vector3)viewMatrix.Column3;
            var axisLeft = (Vector3)viewMatrix.Column2;
            var axisUp = (Vector3)viewMatrix.Column1;

            // Turning the backward direction by plus and minus half the field of view around each
            // axis gives the directions of the four edges of the view frustum.
            var axisLeftT = Quaternion.RotationAxis(axisLeft, -fov / 2);
            var axisRightT = Quaternion.RotationAxis(axisLeft, +fov / 2);

            var axisUpT = Quaternion.RotationAxis(axisUp, -vfov / 2);
            var axisDownT = Quaternion.RotationAxis(axisUp, +vfov / 2);

            // Each edge direction crossed with its rotation axis gives the normal of that frustum
            // side. The rays toward the zoom-to-fit points are measured along these normals.
            var axisLeftNormal = Vector3.Cross(Vector3.Transform(axisBackward, axisLeftT).Normalized(), axisLeft);

            var axisRightV = Vector3.Transform(axisBackward, axisRightT).Normalized();
            var axisRightNormal = Vector3.Cross(axisRightV, -axisLeft);

            var axisUpV = Vector3.Transform(axisBackward, axisUpT).Normalized();
            var axisUpNormal = Vector3.Cross(axisUpV, axisUp);

            var axisDownNormal = Vector3.Cross(Vector3.Transform(axisBackward, axisDownT).Normalized(), -axisUp);

            // The order left, up, right, down fixes what distances[0] to distances[3] mean below.
            var lenArray = new[]
            {
                axisLeftNormal,
                axisUpNormal,
                axisRightNormal,
                axisDownNormal
            };

            float[] distances;
            if (CalculateDistancesBetweenPointsAndRay(lenArray, out distances) == false)
            {
                OnGeneralDiagnosticsEvent(MessageSeverity.Warning, MessageType.CantCompleteOperation, "No labels or non visible axes defined.", null, false, null, null);
                return;
            }

            //Direction along axis list: ray First direction to opposite direction
            var leftLen = distances[0];
            // Each length is how far the outermost point lies along that side's normal.
            var upLen = distances[1];
            var rightLen = distances[2];
            var downLen = distances[3];

            var target = m_camera.m_target.ToVector3();

            Vector3 rightPointAt, leftPointAt, upPointAt, downPointAt;

            //Apply margins
            var padding = GetZoomPadding();
            // With padding, each extreme point is moved by its padding in screen pixels and mapped
            // back into the scene through Convert2DPointTo3DWorldCoordinate, so the fit leaves
            // that margin free.
            var paddingF = padding.ToPointFloat();
            if (paddingF.X > 0 || paddingF.Y > 0)
            {
                // Right and bottom padding move the points in the positive screen direction. Left
                // and top padding move them in the negative direction.
                rightPointAt = Convert2DPointTo3DWorldCoordinate(axisRightNormal * rightLen, axisBackward, new Vector2((float)padding.Right, 0.0f));
                leftPointAt = Convert2DPointTo3DWorldCoordinate(axisLeftNormal * leftLen, axisBackward, new Vector2(-(float)padding.Left, 0.0f));
                upPointAt = Convert2DPointTo3DWorldCoordinate(axisUpNormal * upLen, axisBackward, new Vector2(0.0f, -(float)padding.Top));
                downPointAt = Convert2DPointTo3DWorldCoordinate(axisDownNormal * downLen, axisBackward, new Vector2(0.0f, (float)padding.Bottom));
            }
            else
            {
                // Without padding, the extreme points are the normals scaled by their lengths.
                rightPointAt = axisRightNormal * rightLen;
                leftPointAt = axisLeftNormal * leftLen;
                upPointAt = axisUpNormal * upLen;
                downPointAt = axisDownNormal * downLen;
            }

            float scaleLR;
            float scaleUD;
            // Where the left and right frustum sides, each moved to its extreme point, meet is a
            // camera position where both extremes sit on the edges. The same is done for the top
            // and bottom sides.
            Vector3 intersectionPointLR = MathRoutines.FindClosestIntersectionPointBetweenTwoLines(-axisRightV, rightPointAt, axisLeftNormal, leftPointAt, out scaleLR);
            Vector3 intersectionPointUD = MathRoutines.FindClosestIntersectionPointBetweenTwoLines(-axisUpV, upPointAt, axisDownNormal, downPointAt, out scaleUD);

            Vector3 center;
            // The intersection farther from the origin is kept as the base, so the camera stands
            // far enough back for both pairs. The other intersection adds only its offset along
            // one axis.
            if (intersectionPointLR.LengthSquared() > intersectionPointUD.LengthSquared())
            {
                var vUD2LR = Vector3.Dot(intersectionPointUD - intersectionPointLR, axisLeft.Normalized()) * axisLeft;
                center = intersectionPointLR + vUD2LR;
            }
            else
            {
                var vUD2LR = Vector3.Dot(intersectionPointLR - intersectionPointUD, axisUp.Normalized()) * axisUp;
                center = intersectionPointUD + vUD2LR;
            }

            float scaleP;
            // The new target comes from the line through the old target along the backward axis,
            // matched against the line through the new eye position.
            var newCamTarget = MathRoutines.FindClosestIntersectionPointBetweenTwoLines(axisBackward, center, axisBackward, target, out scaleP);
            // SetView puts the eye at the computed centre and looks at the new target.
            m_camera.SetView(center, newCamTarget, new Vector3());
        }

        //Returns world position of mouse pointer. To be used with perspective camera
        private Vector3 Convert2DPointTo3DWorldCoordinate(Vector3 pointAlongAxisVector, Vector3 normalVector, Vector2 offset)
        {
            // Projects the point to screen pixels inside the margins, shifts it by the padding
            // offset, and casts a picking ray there.
            var axisPointScreen = Point3DToScreenPoint(pointAlongAxisVector, false) + offset;
            var ray = MouseCastPickingRay(axisPointScreen);
            Vector3 intersectionPoint;
            var plane = new Plane(pointAlongAxisVector, normalVector);

            // The ray is cut with a plane through the original point whose normal is the given
            // vector, which puts the shifted screen position back into the scene.
            ray.Intersects(ref plane, out intersectionPoint);

            return intersectionPoint;
        }

        internal void OnCameraKeyDown(Keys keyboardKey, ModifierKeysState modifierKeysState,
                                      UserInteractiveDeviceEventArgsKeyList ekKeyList)
        {
            // Keys are ignored while the camera is being rotated with the pointer.
            if (m_bCamRotate)
                return;

            // Annotation depth changes only while the modifier key is pressed. Left moves the
            // target Z by +1 and Right by -1.
            if (modifierKeysState == ModifierKeysState.Pressed)
            {
                if (keyboardKey == Keys.Left)
                {
                    AdjustSelectedAnnotationTargetZ(1);
                    return;
                }

                if (keyboardKey == Keys.Right)
                {
                    AdjustSelectedAnnotationTargetZ(-1);
                }
            }
        }

        /// <summary>
        /// Adjusts Z target of the selected 3D annotation.
        /// </summary>
        /// <param name="zChange">Z change.</param>
        protected void AdjustSelectedAnnotationTargetZ(int zChange)
        {
            // Only applies in a View3D when the selected object is a 3D annotation.
            if (m_selectedObject != null && m_selectedObject is Annotation3DBase && this is View3D)
            {
                Annotation3DBase annotation = m_selectedObject as Annotation3DBase;
                if (annotation.m_bAllowUserInteraction)
                {
                    // The annotation must allow user interaction and be either under the pointer
                    // or selected.
                    if (annotation.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                        annotation.m_interactionState == UserInteractiveObject.InteractionState.Selected)
                    {
                        annotation.AdjustSelectedAnnotationTargetZ(zChange);
                        // Sends a property change with ID 0 and an empty description, so the
                        // change travels up the usual notification chain.
                        ChartPropertyChange(annotation, annotation, 0u, "");
                    }
                }
            }
        }

        /// <summary>
        /// Raises CameraViewChangedEvent
        /// </summary>
        protected virtual void RaiseCameraViewChangedEvent() { }
        /// <summary>
        /// Raises DimensionsChangedEvent
        /// </summary>
        protected virtual void RaiseDimensionsChangedEvent() { }

        /// <summary>
        /// Clears 3D after 3D is updated.
        /// </summary>
        internal virtual void Clear3D(Clear3DMode mode = Clear3DMode.All)
        { }
        #endregion

        #region Events (Serialization)
        /// <summary>
        /// Used to execute additional processing, if any, after deserializing a structure or class instance.
        /// </summary>
        /// <param name="context">References the source and destination of a given serialized stream.</param>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            //Fields - Give control to derived classes
            this.m_bSortingDirty = true;
            // NonSerialized fields come back with default values after deserialization, so the
            // flags and mouse state are set again here.
            this.m_bRelayoutRequired = true;

            //Fields - Help ZoomPan
            this.m_mouseStartPosZoomPan = new PointInt();
            // Both mouse action fields go back to None, so no drag is in progress after loading.
            this.m_mouseButtonActionZoomPan = UserInteractiveDeviceButtonAction3D.None;
            this.m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;

            //Fields - Help engine
            this.m_materialSuperSelected = new RenderingEngine.RenderingEngineBase.Material();
            // These material values must match the ones set in Initializer; a change in one place
            // needs the same change in the other.
            this.m_materialSuperRed = new RenderingEngine.RenderingEngineBase.Material();
            this.m_materialSuperRed.m_ambientColor = RenderingDefinitions.ColorRD.FromArgb(0);
            this.m_materialSuperRed.m_emissiveColor = RenderingDefinitions.ColorRD.FromArgb(0);
            this.m_materialSuperRed.m_diffuseColor = RenderingDefinitions.ColorRD.FromArgb(255, 255, 255, 255);
            this.m_materialSuperRed.m_specularColor = RenderingDefinitions.ColorRD.FromArgb(255, 255, 255, 255);
            this.m_materialSuperRed.m_fSpecularPower = 1.0f;
            this.m_materialSuperWhite = new RenderingEngine.RenderingEngineBase.Material();
            this.m_materialSuperWhite.m_diffuseColor = RenderingDefinitions.ColorRD.White;
        }
        #endregion

        #region Interfaces
        /// <summary>
        /// Sets owner and indexes in all child objects. This is needed, if object list indexes are changed somehow.
        /// </summary>
        internal override bool InitializeIndexes(IChartNodeInt owner)
        {
            // The base class goes first, then lights, dimensions and camera. Each is attached to
            // this view as its owner.
            bool bChanged = base.InitializeIndexes(owner);
            //Lights
            if (this.m_listLights != null)
            {
                IList<Light3D> lights = this.m_listLights;
                // A null list can't reach this line, so the fallback empty list is never iterated.
                foreach (Light3D light in (lights ?? new List<Light3D>()))
                {
                    // |= is not short-circuiting, so every child is initialized even after one
                    // reports a change. The result is true if any child changed.
                    bChanged |= light.InitializeIndexes(this);
                }
            }
            //Dimensions
            if (this.m_dimensions != null)
            {
                bChanged |= this.m_dimensions.InitializeIndexes(this);
            }
            //Camera
            if (this.m_camera != null)
            {
                // The camera is attached last, after the lights and the dimensions.
                bChanged |= this.m_camera.InitializeIndexes(this);
            }
            // True when the base class or any child changed its owner or indexes.
            return bChanged;
        }

        /// <summary>
        /// By intercepting all notifications from all parent hierarchy objects this method gives the opportunity 
        /// to stop notifications and to perform actions on behalf of the object
        /// whose notifications are suppressed by the intercepting object.
        /// </summary>
        /// <param name="sender">Object that is sending notification. This is forwarded to parent.</param>
        /// <param name="obj">Original sender object of notification.</param>
        /// <param name="propertyID">Property ID of original sender object.</param>
        /// <param name="description">Description of property.</param>
        internal override void ChartPropertyChange(object sender, object obj, uint propertyID, string description)
        {
            // The notification is forwarded with this view as sender, so the parent sees the view
            // instead of the child.
            base.ChartPropertyChange(this, obj, propertyID, description);
            // A change from the camera drops the cached draw data, marks sorting dirty and raises
            // the camera event, so depth order is worked out again from the new viewpoint.
            if (sender is Camera3D)
            {
                this.m_drawData = null;
                this.IsSortingDirty = true;
                RaiseCameraViewChangedEvent();
            }
            // A change of the dimensions object does the same and raises the dimensions event. A
            // single call can match both checks.
            if (obj == this.m_dimensions)
            {
                this.m_drawData = null;
                this.IsSortingDirty = true;
                RaiseDimensionsChangedEvent();
            }
        }
        #endregion

        #region Notes
        /// <summary>
        /// Stores the start state of zoom and pan drag operation.
        /// </summary>
        internal virtual void StartMouseDrag(int nMouseX, int nMouseY, UserInteractiveDeviceButtonAction3D mouseButtonAction)
        {
            // Both action fields get the same value. AbortMouseHandling clears only
            // m_mouseButtonAction.
            this.m_mouseButtonAction = mouseButtonAction;
            this.m_mouseButtonActionZoomPan = mouseButtonAction;
            this.m_mouseStartPosZoomPan = new PointInt(nMouseX, nMouseY);

            // The target is copied from its separate double fields into a Vector3, so later pans
            // work from a fixed snapshot.
            this.m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
            this.m_vPanZoomStartCamLocation = this.m_camera.m_vLocation;
            // The matrices are copied at drag start. OnGeometryTransform unprojects both ends of
            // the movement with them.
            this.m_matStartViewZoomPan = m_camera.m_matView;
            this.m_matStartProjZoomPan = m_camera.m_matProjection;
        }
        /// <summary>
        /// Gets rotation sensitivity.
        /// </summary>
        /// <returns></returns>
        protected double GetRotationSensitivity()
        {
            // Without zoom-pan options, sensitivity is 1.0.
            ZoomPanOptions3DBase zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
                return zoomPanOptions.m_dRotationSensitivity;
            else
                return 1.0;
        }

        private double GetRotationFactor()
        {
            // One full turn, 360 degrees, spans the chart height, converted to radians and scaled
            // by sensitivity. At 720 pixels and sensitivity 1 that is about 0.0087 radians per
            // pixel.
            if (this.m_lightningChart != null)
                return 360.0 / this.m_lightningChart.m_iChartHeight * GetRotationSensitivity() * Math.PI / 180.0;
            else
                return 360.0 / 800 * Math.PI / 180.0; //Use some default if chart is not available.
        }

        /// <summary>
        /// Gets Pan sensitivity.
        /// </summary>
        /// <returns></returns>
        protected double GetPanSensitivity()
        {
            // Without zoom-pan options, pan sensitivity is 1.0.
            ZoomPanOptions3DBase zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
                return zoomPanOptions.m_dPanSensitivity;
            else
                return 1.0;
        }

        /// <summary>
        /// Check if cordinates are on graph.
        /// </summary>
        /// <param name="coord">CoordRelative</param>
        /// <returns>Returns True if coordinates are on graph</returns>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // A view without an owner never reports the position as over the graph.
            if (m_owner == null)
                return false;

            // Bounds are inclusive on both ends, so X = width and Y = height still count as
            // inside.
            return (0 <= coord.X && coord.X <= this.m_lightningChart.m_iChartWidth &&
                0 <= coord.Y && coord.Y <= this.m_lightningChart.m_iChartHeight);
        }

        protected override bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            LightningChart chart)
        {
            // A null chart ends handling before the base class is called.
            if (chart == null)
                return false;
            // The base class gets the double-click first. Zoom-to-fit runs only if the base class
            // did not handle it.
            bool bHandled = base.DeviceButtonDoubleClicked(eventArguments, eventType, chart);
            if (!bHandled)
            { 
                if (eventArguments.ButtonPressed(UserInteractiveDeviceButton.Primary))
                {
                    ZoomPanOptions3DBase zoomPanOptions = GetZoomPanOptions();
                    // Zoom-to-fit needs a primary-button double-click and the
                    // ZoomToDataAndLabelsArea option.
                    if (zoomPanOptions != null &&
                        zoomPanOptions.m_leftDoubleClickAction == DoubleClickAction3D.ZoomToDataAndLabelsArea)
                    {
                        ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                        bHandled = true;
                    }
                }
            }
            return bHandled;
        }

        /// <summary>
        /// Called when a pointer device is moved over the control.
        /// </summary>
        /// <param name="eventArguments">Eventrguments</param>
        /// <param name="eventType">Event type</param>
        /// <param name="chart">LightningChart</param>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base class always runs first; its result is ignored.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // The position comes from the chart's stored mouse position, not from eventArguments.
            Double2 mousePosition = this.m_lightningChart.m_mousePosition;
            int nMouseX = (int)mousePosition.X;
            int nMouseY = (int)mousePosition.Y;

            //Ensure that too long mouse clicks are not being handled.
            if (MoveOnSameCoordinate(nMouseX, nMouseY))
            {
                // A move that stays on the same spot is treated as handled, so a long click does
                // not start a drag.
                return true;
            }

            //Check TransformCamera first!
            if (m_bCamRotate)
            {
                // Transforms the camera rotation according to the mouse move.
                this.m_camera.RotateByPointer(chart.m_mousePosition * GetRotationFactor(), eventArguments.PointerId);

                // RotateByPointer gets the chart's mouse position scaled by the rotation factor,
                // together with the pointer ID. The current position then becomes the new start
                // position.
                this.m_mouseStartPosZoomPan.X = nMouseX;
                this.m_mouseStartPosZoomPan.Y = nMouseY;
                return true;
            }
            else if(this.m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
            {
                // Clear3D before the transform, so the next render draws the moved geometry.
                Clear3D(); //Force redraw in "Render" method.
                
                // Transforms the geometry rotation according to the mouse move.
                OnGeometryTransform(nMouseX, nMouseY);

                return true;
            }

            // With no rotation or drag in progress, the move is not handled here.
            return false;
        }

        /// <summary>
        /// Handles geomety transformation when interacted by the mouse.
        /// </summary>
        /// <param name="nMouseX">Mouse x position.</param>
        /// <param name="nMouseY">Mouse y position.</param>
        internal void OnGeometryTransform(int nMouseX, int nMouseY)
        {
            // Without a drag action the change stays zero.
            Vector3 vMouseChange;
            vMouseChange = new Vector3();

            // The grid is the chart area inside the margins, given by offset and size.
            float fGridPosX = this.m_iMarginLeft;
            float fGridPosY = this.m_iMarginTop;
            float fGridWidth = this.m_lightningChart.m_iChartWidth - fGridPosX - this.m_iMarginRight;
            float fGridHeight = this.m_lightningChart.m_iChartHeight - fGridPosY - this.m_iMarginBottom;
            if (m_camera.m_eProjection == ProjectionType.Orthographic ||
                m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                //Compute relative change along the screen pixel space.
                Vector3 vStart = Vector3.Unproject(new SharpDX.Vector3(this.m_mouseStartPosZoomPan.X, this.m_mouseStartPosZoomPan.Y, 0.0f), fGridPosX, fGridPosY, fGridWidth, fGridHeight, 0, 1.0f, m_matStartViewZoomPan * m_matStartProjZoomPan);
                Vector3 vEnd = Vector3.Unproject(new SharpDX.Vector3(nMouseX, nMouseY, 0.0f), fGridPosX, fGridPosY, fGridWidth, fGridHeight, 0, 1.0f, m_matStartViewZoomPan * m_matStartProjZoomPan);

                // The inner action check repeats the check made before entering this method.
                if (m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    // The movement is negated, so the camera target moves against the mouse and
                    // the scene appears to follow the pointer.
                    vMouseChange = vEnd - vStart;
                    vMouseChange *= -1.0f;

                    //Zoom or pan.
                    if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan ||
                        m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                        m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                        m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        // The four pan actions all pan the same way here, using the full 3D
                        // movement.
                        OnPanGeometry(vMouseChange, nMouseX, nMouseY);
                    }
                    else if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                             m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                             m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                             m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX ||
                             m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY ||
                             m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        // Zoom actions go to OnZoomGeometry, which does nothing in this class.
                        OnZoomGeometry(nMouseX, nMouseY);
                    }
                }
            }
            else if (m_camera.m_eProjection == ProjectionType.Perspective)
            {
                //Zoom or pan.
                if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                {
                    // In perspective views the mouse position is first scaled to -1..1 over the
                    // grid size, with Y flipped. On a 600 wide grid, x = 300 becomes 0.
                    float fMouseStartX = (2.0f * m_mouseStartPosZoomPan.X) / fGridWidth - 1.0f;
                    float fMouseStartY = -(2.0f * m_mouseStartPosZoomPan.Y) / fGridHeight + 1.0f;
                    // The scaled positions are unprojected through a 1x1 viewport placed at each
                    // mouse position, using the drag-start matrices.
                    Vector3 vStart = Vector3.Unproject(new SharpDX.Vector3(fMouseStartX, fMouseStartY, 0.0f), m_mouseStartPosZoomPan.X, m_mouseStartPosZoomPan.Y, 1, 1, 0, 1.0f, m_matStartViewZoomPan * m_matStartProjZoomPan);
                    float fMouseEndX = (2.0f * nMouseX) / fGridWidth - 1.0f;
                    float fMouseEndY = -(2.0f * nMouseY) / fGridHeight + 1.0f;
                    Vector3 vEnd = Vector3.Unproject(new SharpDX.Vector3(fMouseEndX, fMouseEndY, 0.0f), nMouseX, nMouseY, 1, 1, 0, 1.0f, m_matStartViewZoomPan * m_matStartProjZoomPan);
                    // Unlike the orthographic path, the perspective movement is not negated. It is
                    // scaled by pan sensitivity and halved.
                    vMouseChange = (vEnd - vStart) * (float)GetPanSensitivity() /2.0f;
                    OnPanGeometry(vMouseChange, nMouseX, nMouseY);
                }
                else if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                         m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                         m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                         m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX ||
                         m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY ||
                         m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                {
                    OnZoomGeometry(nMouseX, nMouseY);
                }
            }
            else
            {
                // Any projection not handled above throws.
                throw new ChartException(this, MessageType.MissingImplementation, "Camera projection type is missing an implementation.", true);
            }
        }

        /// <summary>
        /// Gets bigges abs value from the vertex and sets it
        /// </summary>
        /// <param name="newTarget"></param>
        /// <returns></returns>
        private Vector3 FindBiggestAbsValueVector(Vector3 newTarget)
        {
            Vector3 newTargetP;

            if (newTarget.X > newTarget.Y
                &&
                newTarget.X > newTarget.Z)
            {
                newTargetP = Vector3.UnitX * newTarget.X;
            }
            else if (newTarget.Y > newTarget.X
                     &&
                     newTarget.Y > newTarget.Z)
            {
                newTargetP = Vector3.UnitY * newTarget.Y;
            }
            else
            {
                newTargetP = Vector3.UnitZ * newTarget.Z;
            }
            return newTargetP;
        }

        /// <summary>
        /// Compute relative change along the screen pixel space.
        /// </summary>
        /// <param name="vPanMove">Pan move delta.</param>
        /// <param name="nMouseX">Mouse x position.</param>
        /// <param name="nMouseY">Mouse y position.</param>
        internal virtual void OnPanGeometry(Vector3 vPanMove, int nMouseX, int nMouseY)
        {
            // The target is set to its drag-start value plus the movement, so repeated moves in
            // one drag never add up.
            this.m_camera.m_target.m_dX = this.m_vPanZoomStartCamTarget.X + vPanMove.X;
            this.m_camera.m_target.m_dY = this.m_vPanZoomStartCamTarget.Y + vPanMove.Y;
            // X and Y are written to fields, and Z through its property, so whatever the Z setter
            // does sees X and Y already updated.
            this.m_camera.m_target.Z = this.m_vPanZoomStartCamTarget.Z + vPanMove.Z;
        }
        /// <summary>
        /// Compute zoom geometry.
        /// </summary>
        /// <param name="nMouseX">Mouse x position.</param>
        /// <param name="nMouseY">Mouse y position.</param>
        internal virtual void OnZoomGeometry(int nMouseX, int nMouseY)
        { }
        /// <summary>
        /// Handles device move action.
        /// </summary>
        /// <param name="eventArguments">Event args.</param>
        /// <param name="eventType">Event type.</param>
        /// <param name="uiObject">UserInteractiveObject.</param>
        /// <param name="dragOperation">Drag operation.</param>
        internal virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            UserInteractiveObject uiObject, DragOperation dragOperation)
        {
            // True when the object is in an active interaction state or focus handling dealt with
            // it.
            bool frameWork3ItemChanged = false;
            // Each supported 3D type gets the mouse ray from m_rayMouseInfo. Only the first
            // matching type check runs.
            if (uiObject is Axis3DBase)
            {
                (uiObject as Axis3DBase).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is WallBase)
            {
                (uiObject as WallBase).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is SeriesBase3D)
            {
                (uiObject as SeriesBase3D).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is MeshModel)
            {
                (uiObject as MeshModel).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is VolumeModel)
            {
                (uiObject as VolumeModel).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is Rectangle3D)
            {
                (uiObject as Rectangle3D).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else if (uiObject is Polygon3D)
            {
                (uiObject as Polygon3D).OnMouseMove(eventArguments, eventType, m_rayMouseInfo, dragOperation);
            }
            else
            {
                // Objects of any other type go to the base handler, whose result is returned
                // directly.
                return base.HandleDeviceMoveAction(eventArguments, false, uiObject);
            }

            // Any of these states counts as a change to this object.
            if (uiObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                uiObject.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                // Dragging, resizing and rotating set a temporary transform flag, so the object
                // shows the pointer change until the next update.
                if (uiObject.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                    uiObject.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                    uiObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate)
                {
                    // Update till the next update time (IEffect)
                    uiObject.m_bDeviceTempTransform = true;
                }
                // Idle-over and selection states also count, so hover and selection feedback
                // redraw.
                frameWork3ItemChanged = true;
            }
            else if (uiObject.m_bFocusHandled)
            {
                // Handled at focus handling code. Move restored back to 'None'.
                frameWork3ItemChanged = true;
            }

            // The first object that changed during the interaction is kept; later ones do not
            // replace it.
            if (frameWork3ItemChanged)
            {
                if (this.m_deviceInteraction.m_changedObject == null)
                    this.m_deviceInteraction.m_changedObject = uiObject;
            }

            return frameWork3ItemChanged;
        }
        /// <summary>
        /// Aborting clears the drag action and the rotation flag, so MouseHandlingActive returns
        /// false afterwards.
        /// </summary>
        internal override void AbortMouseHandling()
        {
            base.AbortMouseHandling();
            this.m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            this.m_bCamRotate = false;
        }
        internal override bool MouseHandlingActive()
        {
            // Handling is active while a drag action is set or the camera is rotating.
            return (m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None) || this.m_bCamRotate;
        }
        /// <summary>
        /// Gets series that are visible and can be seen in the scene.
        /// </summary>
        /// <returns></returns>
        internal virtual List<SeriesBase3D> GetSeriesToProcess()
        {
            // The base class has no series and returns an empty list, with room for 10 entries.
            return new List<SeriesBase3D>(10);
        }
        /// <summary>
        /// Gets points that needs to be visible on screen or in 3D-World when Zoom to fit algorithm is used to calculate proper zoom.
        /// </summary>
        /// <returns>Points that need to be visible when zoom to fit algorithm is used.</returns>
        internal virtual List<Vector3> GetPointsForZoomToFit()
        {
            // The base class returns no points, so zoom-to-fit gives a warning unless a derived
            // view overrides this.
            return new List<Vector3>();
        }
        #endregion

        #region Module
        /// <summary>
        /// Create and return default lighting scheme.
        /// </summary>
        /// <returns>Lighting scheme.</returns>
        public static Light3DCollection CreateDefaultLights()
        {
            // Builds a new standalone collection that is not attached to any view. Its lights are
            // set through public properties, not through fields.
            Light3DCollection listLights = new Light3DCollection();

            //Directional light looks tight
            Light3D lightA = new Light3D();
            // The directional light sits at (-25, 50, -200), which matches the default scheme's
            // position for the default box.
            lightA.Enabled = true;
            lightA.m_location.X = -25.0;
            lightA.m_location.Y = DimensionsY;
            lightA.m_location.Z = -200.0;
            lightA.Type = LightType.Directional;

            // Visible exactly only when being inside the PointLight bounding sphere.
            Light3D lightB = new Light3D();
            // The point light uses the same attenuation as the Default scheme; its location stays
            // at its default value.
            lightB.AttenuationConstant = 0.5;
            lightB.AttenuationLinear = 0.001;
            lightB.AttenuationQuadratic = 0.0003;
            lightB.Enabled = true;
            lightB.LocationFromCamera = false;
            lightB.Type = LightType.PointOfLight;

            // The directional light comes first in the list, then the point light.
            listLights.Add(lightA);
            listLights.Add(lightB);

            return listLights;
        }

        /// <summary>
        /// Calc effects when margins are changed.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            // After the base margins are computed, the 3D zoom region is set to the area inside
            // the margins minus the zoom padding.
            base.CalcMarginEffects();

            //3D target area
            m_rectZoomRegion = new RectangleRD();
            // Without zoom-pan options, the zoom region stays an empty rectangle.
            ZoomPanOptions3DBase zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
            {
                // Example: view 800x600, margins 10 and padding 20 on each side give the rectangle
                // (30, 30, 740, 540).
                m_rectZoomRegion = new RectangleRD((float)(m_margins.Left + zoomPanOptions.m_ppZoomPadding.Left),
                                    (float)(m_margins.Top + zoomPanOptions.m_ppZoomPadding.Top),
                                    (float)(m_viewSize.X - m_margins.Right - m_margins.Left - zoomPanOptions.m_ppZoomPadding.Left - zoomPanOptions.m_ppZoomPadding.Right),
                                    (float)(m_viewSize.Y - m_margins.Bottom - m_margins.Top - zoomPanOptions.m_ppZoomPadding.Top - zoomPanOptions.m_ppZoomPadding.Bottom));
            }
        }

        /// <summary>
        /// Gets zoom padding - that is - area where zoom or pan operations are done.
        /// </summary>
        /// <returns></returns>
        protected override Thickness GetZoomPadding()
        {
            // Without zoom-pan options there is no padding.
            ZoomPanOptions3DBase zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
            {
                return zoomPanOptions.m_ppZoomPadding;
            }
            else
            {
                return new Thickness();
            }
        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// DependencyProperty for Dimensions - size of the 3D space.
        /// </summary>
        public static readonly DependencyProperty DimensionsProperty =
            DependencyProperty.Register("Dimensions", typeof(SizeDoubleXYZ), typeof(View3DBase),
                                        new PropertyMetadata(null, OnDimensionsChange));

        /// <summary>
        /// Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.
        /// </summary>
        [Description("Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.")]
        public virtual SizeDoubleXYZ Dimensions
        {
            // Reads the dependency property, which normally holds the same object as m_dimensions.
            get { return (SizeDoubleXYZ)GetValue(DimensionsProperty); }
            set
            {
                // Setting the property runs the static OnDimensionsChange callback.
                SetValue(DimensionsProperty, value);
            }
        }
        /// <summary>
        /// Called when Dimensions property is changed.
        /// </summary>
        internal static void OnDimensionsChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            View3DBase owner = (View3DBase)o;
            // The callback returns early when the field already holds the value. This is what
            // makes the SetCurrentValue in CreateDimensions have no effect, and it sends a state
            // notification only for a real replacement.
            SizeDoubleXYZ newValue = (SizeDoubleXYZ)e.NewValue;

            //Check if Dimensions is actually being changed.
            if (owner.m_dimensions == newValue)
                return;

            //Change.
            owner.OnDimensionsChange(newValue);

            //Notify about state change.
            owner.NotifyChartStatePropertyChange(1024u, null);
        }

        /// <summary>
        /// DependencyProperty for Border - Border of the chart surface.
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register("Border", typeof(ThinBorder), typeof(View3DBase),
                                        new PropertyMetadata(null, OnMarginBorderChange));

        /// <summary>
        /// Gets or sets Border of the 3D chart view. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Border of the 3D chart view. This is a dependency property.")]
        public virtual ThinBorder Border
        {
            // Reads the dependency property, which normally holds the same object as
            // m_tbMarginBorder.
            get { return (ThinBorder)GetValue(BorderProperty); }
            set
            {
                SetValue(BorderProperty, value);
            }
        }
        /// <summary>
        /// Called when Border property is changed.
        /// </summary>
        internal static void OnMarginBorderChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            View3DBase owner = (View3DBase)o;
            // Same early return as for dimensions; a real replacement sends state ID 1024.
            ThinBorder newValue = (ThinBorder)e.NewValue;

            //Check if Border is actually being changed.
            if (owner.m_tbMarginBorder == newValue)
                return;

            //Change.
            owner.OnMarginBorderChange(newValue);

            //Notify about state change.
            owner.NotifyChartStatePropertyChange(1024u, null);
        }

        /// <summary>
        /// DependencyProperty for Camera - Camera of the chart engine.
        /// </summary>
        public static readonly DependencyProperty CameraProperty =
            DependencyProperty.Register("Camera", typeof(Camera3D), typeof(View3DBase),
                                        new PropertyMetadata(null, OnCameraChange));

        /// <summary>
        /// Gets or sets camera (point of view). This is a dependency property.
        /// </summary>
        [Description("Gets or sets camera (point of view). This is a dependency property.")]
        public Camera3D Camera
        {
            // Reads the dependency property, which normally holds the same object as m_camera.
            get { return (Camera3D)GetValue(CameraProperty); }
            set
            {
                SetValue(CameraProperty, value);
            }
        }
        /// <summary>
        /// Called when Camera property is changed.
        /// </summary>
        internal static void OnCameraChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            View3DBase owner = (View3DBase)o;
            // A real camera replacement notifies with state ID 0, unlike the dimensions and border
            // callbacks.
            Camera3D newValue = (Camera3D)e.NewValue;

            //Check if Camera is actually being changed.
            if (owner.m_camera == newValue)
                return;

            //Change.
            owner.OnCameraChange((Camera3D)e.NewValue);

            //Notify about state change.
            owner.NotifyChartStatePropertyChange(0u, null);
        }

        /// <summary>
        /// DependencyProperty for AutoSizeMargins
        /// </summary>
        public static readonly DependencyProperty AutoSizeMarginsProperty =
            DependencyProperty.Register("AutoSizeMargins", typeof(bool), typeof(View3DBase),
                                        new PropertyMetadata(false, OnAutoSizeMarginsChange));
        /// <summary>
        /// Automatically size margins based on LegendBox position and size.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
        public bool AutoSizeMargins
        {
            get { return (bool)GetValue(AutoSizeMarginsProperty); }
            set
            {
                SetValue(AutoSizeMarginsProperty, value);
            }
        }
        /// <summary>
        /// Called when AutoSizeMargins property is changed
        /// </summary>
        private static void OnAutoSizeMarginsChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Margins are handled again only when the flag actually changes, and then state ID
            // 1024 is sent. Otherwise ID 0 is still sent.
            View3DBase owner = (View3DBase)o;
            bool newValue = (bool)e.NewValue;
            uint propertyId_ = 0;
            if (newValue != owner.m_bAutoSizeMargins)
            {
                owner.m_bAutoSizeMargins = newValue;
                owner.HandleMarginsChanged();
                propertyId_ = 1024u;
            }

            //Notify about state change.
            owner.NotifyChartStatePropertyChange(propertyId_, null);
        }

        #endregion
    }
}
