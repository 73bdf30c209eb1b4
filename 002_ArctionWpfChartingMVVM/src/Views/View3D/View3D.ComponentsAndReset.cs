/*
 * Gathers the 3D view's axes, series, annotations and models into fresh lists, and uses those
 * lists for bounds, freeing draw data, resetting and choosing series for auto-fit. The view keeps
 * one list field per kind of series or object, and a list field may be null. The getters copy
 * those fields into new lists. GetCorners, FreeDrawData, ResetState and the other reset passes
 * then loop over those copies. The private setters attach walls, the legend box and option objects
 * to this view through SetView3D, and some of them mark the axis transform as changed so it gets
 * updated.
 */
using System.Collections.Generic;
using SharpDX;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Series3D;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region Get-methods for view components

        /// <summary>
        /// Use this function to get a list containing all axes.
        /// </summary>
        /// <returns>List of axes.</returns>
        public List<Axis3DBase> GetAxes()
        {
            // Builds a new list on every call with exactly six entries: X, then Y, then Z, with
            // the primary axis before the secondary one each time. A null axis field would be
            // placed in the list as a null entry.
            return new List<Axis3DBase>
            {
                (Axis3DBase) m_XAxisPrimary3D,
                (Axis3DBase) m_XAxisSecondary3D,
                (Axis3DBase) m_YAxisPrimary3D,
                (Axis3DBase) m_YAxisSecondary3D,
                (Axis3DBase) m_ZAxisPrimary3D,
                (Axis3DBase) m_ZAxisSecondary3D
            };
        }

        internal List<UserInteractiveObject> GetInteractiveObjectsLessPriorized()
        {
            // Collects polygons, then rectangles, then mesh models, in that order. A null list is
            // skipped, so if all three are null the result is an empty list.
            var interactiveObjects = new List<UserInteractiveObject>();

            //priorized user interactive objects
            if (m_listPolygons != null)
                foreach (var poly3D in m_listPolygons)
                {
                    interactiveObjects.Add(poly3D);
                }

            if (m_listRectangles != null)
                foreach (var rectangle3D in m_listRectangles)
                {
                    interactiveObjects.Add(rectangle3D);
                }

            if (m_listMeshModels != null)
                foreach (var meshModel in m_listMeshModels)
                {
                    interactiveObjects.Add(meshModel);
                }

            return interactiveObjects;
        }

        internal EnumerableEX<SeriesBase3D> GetAllSeriesBelongingToSurface()
        {
            // The surface grid and surface mesh lists are passed along with a predicate on
            // Visible, and a null list is passed as null. The waterfall, point-line and bar lists
            // are passed as they are, with no visibility predicate.
            EnumerableEX<SeriesBase3D> result = new EnumerableEX<SeriesBase3D>();

            result.Concat((m_listSurfaceGridSeries3D != null) ? m_listSurfaceGridSeries3D.Cast<SurfaceGridSeries3D>(m => m.Visible) : null);
            result.Concat((m_listSurfaceMeshSeries3D != null) ? m_listSurfaceMeshSeries3D.Cast<SurfaceMeshSeries3D>(m => m.Visible) : null);
            result.Concat(m_listWaterfallSeries3D);
            result.Concat(m_listPointLineSeries3D);
            result.Concat(m_listBarSeries3D);

            return result;
        }

        /// <summary>
        /// Use this function to get a list containing all 3D series.
        /// </summary>
        /// <returns>List of all 3d series.</returns>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            // The returned List is filled from l before the using block disposes l, so callers get
            // a list that does not depend on the disposed collection. The order is the one set
            // above: grid, mesh, waterfall, point-line, bar.
            using (var l = GetAllSeriesBelongingToSurface())
            {
                List<SeriesBase3D> result = new List<SeriesBase3D>();
                result.AddRange(l);
                return result;
            }
        }

        /// <summary>
        /// Use this function to get a list containing all 3D series besides 3D surface series.
        /// </summary>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Only point-line and bar series are collected, point-line first. Visibility is not
            // checked, and null lists add nothing.
            List<SeriesBase3D> result = new List<SeriesBase3D>();

            if (m_listPointLineSeries3D != null)
                foreach (var pointLine3D in m_listPointLineSeries3D)
                {
                    result.Add(pointLine3D);
                }

            if (m_listBarSeries3D != null)
                foreach (var bar3D in m_listBarSeries3D)
                {
                    result.Add(bar3D);
                }

            return result;
        }
        /// <summary>
        /// Use this function to get a list containing all 3D series belonging to surface.
        /// </summary>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            // Waterfall series come first, then surface grid, then surface mesh. Unlike
            // GetAllSeriesBelongingToSurface, visibility is not checked here.
            var result = new List<SurfaceSeries3DBase>();

            if (m_listWaterfallSeries3D != null)
                foreach (var waterfall3D in m_listWaterfallSeries3D)
                {
                    result.Add(waterfall3D);
                }

            if (m_listSurfaceGridSeries3D != null)
                foreach (var surfaceGrid3D in m_listSurfaceGridSeries3D)
                {
                    result.Add(surfaceGrid3D);
                }

            if (m_listSurfaceMeshSeries3D != null)
                foreach (var surfaceMesh3D in m_listSurfaceMeshSeries3D)
                {
                    result.Add(surfaceMesh3D);
                }

            return result;
        }

        /// <summary>
        /// Use this function to get a list containing all bar 3D series.
        /// </summary>
        internal List<BarSeries3D> GetAllBarSeries3D()
        {
            // Returns a new copy of the bar series list, or an empty list when the field is null.
            // Callers can loop over the copy without touching the field itself.
            List<BarSeries3D> result = new List<BarSeries3D>();

            if (m_listBarSeries3D != null)
                foreach (var barSeries3D in m_listBarSeries3D)
                {
                    result.Add(barSeries3D);
                }

            return result;
        }

        internal List<MeshModel> GetMeshModels()
        {
            // Returns a new copy of the mesh model list, or an empty list when the field is null.
            List<MeshModel> result = new List<MeshModel>();

            if (m_listMeshModels != null)
                foreach (var meshModel in m_listMeshModels)
                {
                    result.Add(meshModel);
                }

            return result;
        }

        internal List<VolumeModel> GetVolumeModels()
        {
            // Returns a new copy of the volume model list, or an empty list when the field is
            // null.
            List<VolumeModel> result = new List<VolumeModel>();

            if (m_listVolumeModels != null)
                foreach (var meshModel in m_listVolumeModels)
                {
                    result.Add(meshModel);
                }

            return result;
        }

        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Use this function to get a list of 3D series that use the given axis.
        /// </summary>
        /// <param name="axis">Axis.</param>
        /// <returns>List of 3D series bound to the axis.</returns>
        public List<SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            // Besides answering the query, this method has side effects. Each series it visits
            // gets SetView3D(this), and if any of its axes is unset it calls AssignAxes. A series
            // is added at most once, even when two of its axes equal the one given, because the ||
            // checks stop at the first match. The order of kinds is grid, mesh, waterfall,
            // point-line, bar.
            List<SeriesBase3D> result = new List<SeriesBase3D>();

            if (m_listSurfaceGridSeries3D != null)
                foreach (var surfaceGrid3D in m_listSurfaceGridSeries3D)
                {
                    if (surfaceGrid3D != null)
                        surfaceGrid3D.SetView3D(this);
                    // AssignAxes runs before the comparison so that a series whose axes are still
                    // unset is matched against the axes it ends up with. For example, a series
                    // with m_xAxis null that AssignAxes binds to the primary X axis is returned
                    // when that axis is passed in.
                    if (surfaceGrid3D.m_xAxis == null || surfaceGrid3D.m_yAxis == null || surfaceGrid3D.m_zAxis == null)
                        surfaceGrid3D.AssignAxes();
                    if (surfaceGrid3D.m_xAxis == axis || surfaceGrid3D.m_yAxis == axis || surfaceGrid3D.m_zAxis == axis)
                        result.Add(surfaceGrid3D);
                }

            if (m_listSurfaceMeshSeries3D != null)
                foreach (var surfaceMesh3D in m_listSurfaceMeshSeries3D)
                {
                    if (surfaceMesh3D != null)
                        surfaceMesh3D.SetView3D(this);
                    if (surfaceMesh3D.m_xAxis == null || surfaceMesh3D.m_yAxis == null || surfaceMesh3D.m_zAxis == null)
                        surfaceMesh3D.AssignAxes();
                    if (surfaceMesh3D.m_xAxis == axis || surfaceMesh3D.m_yAxis == axis || surfaceMesh3D.m_zAxis == axis)
                        result.Add(surfaceMesh3D);
                }

            if (m_listWaterfallSeries3D != null)
                foreach (var waterfall3D in m_listWaterfallSeries3D)
                {
                    if (waterfall3D != null)
                        waterfall3D.SetView3D(this);
                    if (waterfall3D.m_xAxis == null || waterfall3D.m_yAxis == null || waterfall3D.m_zAxis == null)
                        waterfall3D.AssignAxes();
                    if (waterfall3D.m_xAxis == axis || waterfall3D.m_yAxis == axis || waterfall3D.m_zAxis == axis)
                        result.Add(waterfall3D);
                }

            if (m_listPointLineSeries3D != null)
                foreach (var pointLine3D in m_listPointLineSeries3D)
                {
                    if (pointLine3D != null)
                        pointLine3D.SetView3D(this);
                    if (pointLine3D.m_xAxis == null || pointLine3D.m_yAxis == null || pointLine3D.m_zAxis == null)
                        pointLine3D.AssignAxes();
                    if (pointLine3D.m_xAxis == axis || pointLine3D.m_yAxis == axis || pointLine3D.m_zAxis == axis)
                        result.Add(pointLine3D);
                }

            if (m_listBarSeries3D != null)
                foreach (var bar3D in m_listBarSeries3D)
                {
                    if (bar3D != null)
                        bar3D.SetView3D(this);
                    if (bar3D.m_xAxis == null || bar3D.m_yAxis == null || bar3D.m_zAxis == null)
                        bar3D.AssignAxes();
                    if (bar3D.m_xAxis == axis || bar3D.m_yAxis == axis || bar3D.m_zAxis == axis)
                        result.Add(bar3D);
                }

            return result;
        }

        #endregion

        #region Get boundaries

        /// <summary>
        /// Returns list of corners of everything user has added to the view including axes, walls, series and models.
        /// </summary>
        internal override List<Vector3> GetCorners()
        {
            // The base corners come first, then the axes and walls that are visible. Series and
            // other objects are added afterwards, inside the block below.
            List<Vector3> corners = base.GetCorners();
            // Axes
            foreach (Axis3DBase axis3D in GetAxes())
            {
                if (axis3D.Visible)
                {
                    // Only axes whose Visible is true add the corners of their m_IBox3D. Hidden
                    // axes do not affect the bounds.
                    foreach (var vector in axis3D.m_IBox3D.GetCorners())
                        corners.Add(vector);
                }
            }
            // Walls
            foreach (var wall in GetWalls())
            {
                // Walls add their own corners to the shared list through ref, and only when
                // m_bVisible is set.
                if (wall.m_bVisible)
                    wall.GetCorners(ref corners);
            }
            // Series

            {
                // In the AllEdges frame box style, the corners of a box built from a default
                // PointFloat3D and the view's width, height and depth are added. This makes the
                // whole frame count toward the bounds even when nothing is drawn near its edges.
                if (m_frameBoxInt.m_frameBoxStyle == FrameBox.FrameBoxStyle.AllEdges)
                {
                    var size = new SizeFloat3D((float) m_dimensions.m_dWidth, (float) m_dimensions.m_dHeight,
                        (float) m_dimensions.m_dDepth);
                    var boxPoints = new RectFloat3D(new PointFloat3D(), size);
                    for (var i = 0; i < boxPoints.Corners.Length; i++)
                        corners.Add(new Vector3(boxPoints.Corners[i].X, boxPoints.Corners[i].Y, boxPoints.Corners[i].Z));
                }
                foreach (var serie in GetAll3DSeries())
                {
                    // When m_bClipDrawingOnAxesRange is true, no series, rectangle, polygon or
                    // model adds corners. The bounds then come only from the base, the visible
                    // axes, the visible walls and the frame box.
                    if (serie.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {
                        // The call goes through the PointLineSeries3D type, so that type's own
                        // GetCorners is chosen at compile time. That holds even if its GetCorners
                        // is not an override of the base method.
                        if (serie is PointLineSeries3D)
                            ((PointLineSeries3D)serie).GetCorners(ref corners);
                        else

                            serie.GetCorners(ref corners);
                    }
                }
                if (m_listRectangles != null)
                    foreach (var rectangle3D in m_listRectangles)
                    {
                        if (rectangle3D.m_bVisible && !m_bClipDrawingOnAxesRange)
                            rectangle3D.GetCorners(ref corners);
                    }
                if (m_listPolygons != null)
                    foreach (var poly3D in m_listPolygons)
                    {
                        if (poly3D.m_bVisible && !m_bClipDrawingOnAxesRange)
                            poly3D.GetCorners(ref corners);
                    }
                if (m_listMeshModels != null)
                    foreach (var meshModel in m_listMeshModels)
                    {
                        if (meshModel.m_bVisible && !m_bClipDrawingOnAxesRange)
                            meshModel.GetCorners(ref corners);
                    }
                if (m_listVolumeModels != null)
                    foreach (var volumeModel in m_listVolumeModels)
                    {
                        if (volumeModel.m_bVisible && !m_bClipDrawingOnAxesRange)
                            volumeModel.GetCorners(ref corners);
                    }
                return corners;
            }
        }

        #endregion

        internal override void FreeDrawData(bool clearMeshModels = false)
        {
            // Every series frees its draw data first, then the base objects and annotations are
            // freed. With the default false, mesh models keep their draw data, because
            // AllButMeshModels is passed.
            foreach (var series3D in GetAll3DSeries())
            {
                series3D.FreeDrawData();
            }

            InvokeFreeDrawData(clearMeshModels ? FreeDrawDataType.All : FreeDrawDataType.AllButMeshModels);
        }

        /// <summary>
        /// Frees draw data of bar series only and leaves every other series as it is.
        /// </summary>
        internal void FreeBarDrawData()
        {
            foreach (var barSeries3D in GetAllBarSeries3D())
            {
                barSeries3D.FreeDrawData();
            }
        }

        #region Reset methods for all GraphicBase objects

        internal void ResetMeshModelsState()
        {
            // Calls Reset on each mesh model. ResetMeshModelDrawData below calls ResetDrawData
            // instead.
            foreach (var meshModel in GetMeshModels())
            {
                meshModel.Reset();
            }
        }

        internal void ResetVolumeModelsState()
        {
            // Calls Reset on each volume model. ResetVolumeModelDrawData below calls ResetDrawData
            // instead.
            foreach (var volumeModel in GetVolumeModels())
            {
                volumeModel.Reset();
            }
        }

        internal void ResetMeshModelDrawData()
        {
            foreach (var meshModel in GetMeshModels())
            {
                meshModel.ResetDrawData();
            }
        }

        internal void ResetVolumeModelDrawData()
        {
            foreach (var volumeModel in GetVolumeModels())
            {
                volumeModel.ResetDrawData();
            }
        }

        internal void ResetSeriesTransparencyRenderModeState()
        {
            if(m_listSurfaceMeshSeries3D!=null)
                foreach (var series in m_listSurfaceMeshSeries3D)
                {
                    // orderingTriangles becomes true only when the series' mode is
                    // OrderingTriangles, and false for any other mode. The same rule is applied to
                    // surface mesh, surface grid, waterfall and point-line series. Bar series are
                    // not touched.
                    series.orderingTriangles = (series.m_transparencyRenderMode ==
                                                TransparencyRenderMode.OrderingTriangles);
                }

            if(m_listSurfaceGridSeries3D!=null)
                foreach (var series in m_listSurfaceGridSeries3D)
                {
                    series.orderingTriangles = (series.m_transparencyRenderMode ==
                                                TransparencyRenderMode.OrderingTriangles);
                }

            if(m_listWaterfallSeries3D!=null)
                foreach (var series in m_listWaterfallSeries3D)
                {
                    series.orderingTriangles = (series.m_transparencyRenderMode ==
                                                TransparencyRenderMode.OrderingTriangles);
                }

            if(m_listPointLineSeries3D!=null)
                foreach (var series in m_listPointLineSeries3D)
                {
                    series.orderingTriangles = (series.m_transparencyRenderMode ==
                                                TransparencyRenderMode.OrderingTriangles);
                }
        }

        internal override void ResetState()
        {
            // Resets all five kinds of series, visible or not, in the order GetAll3DSeries returns
            // them.
            foreach (var series3D in GetAll3DSeries())
            {
                series3D.ResetState();
            }
        }

        internal void ResetPolygonsDrawData()
        {
            // Polygons get ResetDrawData. A null polygon list does nothing.
            if(m_listPolygons!=null)
                foreach (var poly in m_listPolygons)
                {
                    poly.ResetDrawData();
                }
        }

        internal void ResetRectanglesDrawData()
        {
            // Despite the Reset name, rectangles are handled with FreeDrawData.
            if(m_listRectangles!=null)
                foreach (var rectangle in m_listRectangles)
                {
                    rectangle.FreeDrawData();
                }
        }

        #endregion

        #region Includes in auto fit

        internal override List<SeriesBase3D> GetAll3DSeriesIncludedInAutoFit()
        {
            // The 10 is only the starting capacity and does not limit the count. Series are chosen
            // only by m_bIncludeInAutoFit, not by visibility, in the order point-line, bar,
            // surface grid, surface mesh, waterfall.
            List<SeriesBase3D> series3DVisibleInAutofit = new List<SeriesBase3D>(10);

            if (m_listPointLineSeries3D != null)
                foreach (PointLineSeries3D pointLineSeries3D in m_listPointLineSeries3D)
                {
                    if (pointLineSeries3D.m_bIncludeInAutoFit)
                        series3DVisibleInAutofit.Add(pointLineSeries3D);
                }

            if (m_listBarSeries3D != null)
                foreach (BarSeries3D barSeries3D in m_listBarSeries3D)
                {
                    if (barSeries3D.m_bIncludeInAutoFit)
                        series3DVisibleInAutofit.Add(barSeries3D);
                }
            // The surface grid, surface mesh and waterfall loops iterate their list fields
            // directly.
            foreach (var surfaceGrid3D in m_listSurfaceGridSeries3D)
            {
                if (surfaceGrid3D.m_bIncludeInAutoFit)
                    series3DVisibleInAutofit.Add(surfaceGrid3D);
            }
            foreach (var surfaceMesh3D in m_listSurfaceMeshSeries3D)
            {
                if (surfaceMesh3D.m_bIncludeInAutoFit)
                    series3DVisibleInAutofit.Add(surfaceMesh3D);
            }

            foreach (var waterfall3D in m_listWaterfallSeries3D)
            {
                if (waterfall3D.m_bIncludeInAutoFit)
                    series3DVisibleInAutofit.Add(waterfall3D);
            }

            return series3DVisibleInAutofit;
        }

        #endregion

        #region Backing fields for dependency properties

        private void SetBackWall(WallXY value)
        {
            // Every wall setter sets m_bAxisTransformUpdated, including when the wall is cleared
            // to null.
            m_wallBack = value;
            if (m_wallBack != null)
            {
                // The back wall is tagged Back and given the direction (0, 0, 1). The front wall
                // gets (0, 0, -1), the bottom wall (0, -1, 0) and the top wall (0, 1, 0).
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_direction.X = 0;
                m_wallBack.m_direction.Y = 0;
                m_wallBack.m_direction.Z = 1;
                m_wallBack.SetView3D(this);
            }

            m_bAxisTransformUpdated = true;
        }

        private void SetFrontWall(WallXY value)
        {
            // Same steps as SetBackWall, but with type Front and a Z direction of -1.
            m_wallFront = value;
            if (m_wallFront != null)
            {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_direction.X = 0;
                m_wallFront.m_direction.Y = 0;
                m_wallFront.m_direction.Z = -1;
                m_wallFront.SetView3D(this);
            }

            m_bAxisTransformUpdated = true;
        }

        private void SetBottomWall(WallXZ value)
        {
            // A bottom WallXZ is tagged Bottom and given a Y direction of -1 before it is attached
            // to this view.
            m_wallBottom = value;
            if (m_wallBottom != null)
            {
                m_wallBottom.m_wallType = WallType.Bottom;

                m_wallBottom.m_direction.X = 0;
                m_wallBottom.m_direction.Y = -1;
                m_wallBottom.m_direction.Z = 0;
                m_wallBottom.SetView3D(this);
            }

            m_bAxisTransformUpdated = true;
        }

        private void SetTopWall(WallXZ value)
        {
            // A top WallXZ is tagged Top and given a Y direction of +1 before it is attached to
            // this view.
            m_wallTop = value;
            if (m_wallTop != null)
            {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_direction.X = 0;
                m_wallTop.m_direction.Y = 1;
                m_wallTop.m_direction.Z = 0;
                m_wallTop.SetView3D(this);
            }

            m_bAxisTransformUpdated = true;
        }

        private void SetLegendBox3D(LegendBox3D value)
        {
            // Assigning the same non-null legend box again returns right away, so it is not
            // disposed. For any other value the current legend box is disposed first. For example,
            // passing null disposes the current box and leaves the field null.
            if (m_legendBox3D == value && value != null)
                return;
            if (m_legendBox3D != null)
            {
                m_legendBox3D.Dispose();
            }
            // The new legend box is stored only after the old one has been disposed, and it is
            // attached to this view only if it is not null.
            m_legendBox3D = value;
            if (m_legendBox3D != null)
            {
                m_legendBox3D.SetView3D(this);
            }
        }

        private void SetBarViewOptions(BarViewOptions3D value)
        {
            // A non-null value is attached to this view. Null calls HandleBarViewOptionsCleared
            // instead, so clearing the options still notifies the view.
            m_barViewOptions = value;
            if (m_barViewOptions != null)
            {
                m_barViewOptions.SetView3D(this);
            }
            else
                HandleBarViewOptionsCleared();
        }

        private void SetOrientationArrowsOptions(OrientationArrowsOptions3D value)
        {
            // Works like SetBarViewOptions: a non-null value is attached to this view, and null
            // calls HandleOrientationArrowsOptionsCleared.
            m_orientationArrowsOptions = value;
            if (m_orientationArrowsOptions != null)
            {
                m_orientationArrowsOptions.SetView3D(this);
            }
            else
                HandleOrientationArrowsOptionsCleared();
        }

        private void SetZoomPanOptions(ZoomPanOptions3D value)
        {
            // GetZoomPanOptions returns this field. A non-null value is attached to this view, and
            // null calls HandleZoomPanOptionsCleared.
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetView3D(this);
            }
            else
                HandleZoomPanOptionsCleared();
        }

        #endregion

        #region Dimensions, camera and back/front ratio handlers

        /// <summary>
        /// Camera viewpoint has changed.
        /// </summary>
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>
        /// Dimensions have changed.
        /// </summary>
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged;

        #endregion

        #region Margins handlers

        /// <summary>
        /// Handles margins changed
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            // The base handler runs first. The frame box is rebuilt only if it already exists, so
            // margin changes made before one is created skip this step.
            base.HandleMarginsChanged();

            if (m_frameBox != null)
                UpdateFrameBox();
        }

        #endregion

        internal override void InvokeFreeDrawData(FreeDrawDataType type = FreeDrawDataType.All)
        {
            // The base objects are freed before the annotations. Each annotation gets the same
            // FreeDrawDataType, so the mesh-model choice from FreeDrawData reaches them too.
            base.InvokeFreeDrawData(type);

            // With no annotation list there is nothing more to free, so the method stops after the
            // base call.
            if (m_listAnnotations == null)
                return;
            foreach (var annotation3D in m_listAnnotations)
            {
                annotation3D.FreeDrawData(type);
            }
        }

        private void FreePointLineDrawData()
        {
            // Frees draw data of point-line series only. A null list is skipped.
            if(m_listPointLineSeries3D!=null)
                foreach (var pointLine3D in m_listPointLineSeries3D)
                {
                    pointLine3D.FreeDrawData();
                }
        }
    }
}
