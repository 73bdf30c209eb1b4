/*
 * Routes change notifications and pointer button presses and releases for a 3D chart view to the
 * parts that must react. PropertyChanged looks at the sender, source and flag bits and invalidates
 * cached draw data on axes, walls, legend, series and models; it may raise the camera or dimension
 * events and always ends by passing the change to the base class. FreeDrawData runs the full set
 * of invalidations, using the dirty level stored by its overload. DeviceButtonClicked and
 * DeviceButtonUp test interactive items in a fixed priority order, ending with a ray cast into the
 * 3D scene, and record the one that reacted in m_interactionContext. Box and zoom-out gestures are
 * applied to both primary and secondary axes when the button is released.
 */
namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System;

    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;

    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.Annotations;
    using Arction.Wpf.ChartingMVVM.DataCursor;
    using Arction.Wpf.ChartingMVVM.Titles;
    using Arction.Wpf.ChartingMVVM.Series3D;
    using Arction.Wpf.ChartingMVVM.TypeConverters;

    using SharpDX;

    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Runs every branch whose condition matches, so one call can hit several of them, for
        /// example a Camera3D sender that is also flagged VisibilityChanged. The base class always
        /// receives the change, with this view passed as the sender.
        /// </summary>
        internal override void PropertyChanged(object sender, object source, uint flags, string id)
        {
            // Set by the axis, camera and dimensions branches; at the end it marks every
            // point-line series to check its data again.
            bool bDirtyGraph = false;
            if (sender is Axis3DBase)
            {
                // Each masked comparison is true only when all bits of that flag are set in flags.
                // A scale or auto-fit change also moves the data coordinates of polygons, meshes
                // and volumes that are bound to this axis.
                if ((flags & (uint)ChildPropertyChangedFlags.Axis3D_Scale) == (uint)ChildPropertyChangedFlags.Axis3D_Scale || (flags & (uint)ChildPropertyChangedFlags.Axis_AutoFit) == (uint)ChildPropertyChangedFlags.Axis_AutoFit)
                {
                    Action_AxisScaleChanged((Axis3DBase)sender);
                    Action_Polygon3DModel_AxisUpdateValuesCoords((Axis3DBase)sender);
                    Action_MeshModel_AxisUpdateValuesCoords((Axis3DBase)sender);
                    Action_VolumeModel_AxisUpdateValuesCoords((Axis3DBase)sender);
                }
                // Runs for any change from an axis, including ones without the scale or auto-fit
                // bits.
                Action_AxisScaleOrPositionChanged((Axis3DBase)sender);
                bDirtyGraph = true;
            }

            // Freeing the series' draw data when its points change makes its geometry be built
            // again.
            if (sender is Series3D.SeriesBase3D && (flags & (uint)ChildPropertyChangedFlags.Series3D_SeriesPoints) == (uint)ChildPropertyChangedFlags.Series3D_SeriesPoints)
            {
                ((Series3D.SeriesBase3D)sender).FreeDrawData(); //Free draw data of the series.
            }

            // A wall change also sets m_bCursorNeedsMoving so the cursor is positioned again.
            if (source is WallBase)
            {
                Action_ThreeDWallChanged();
                m_bCursorNeedsMoving = true;
            }
     
            //Dirty legend box if title inside / legend box inside anything change.
            if ((source is Titles.SeriesTitle3D || source is LegendBox3D) && m_legendBox3D != null && m_legendBox3D.m_bVisible)
            {
                // Only a visible legend box is invalidated here. The VisibilityChanged check
                // further down invalidates it whatever its visibility.
                Action_LegendBoxEntitiesChanged();
            }

            // A camera change invalidates the axes, all zoom and pan coordinates (Complete_Clear)
            // and the walls. The rotation and zoom step runs only when that flag is present.
            if (sender is Camera3D)
            {
                Action_AxisScaleChanged();
                
                Action_ZoomOrPanCoordinatesChanged(ZoomOrPanCoordinatesDirtyLevel.Complete_Clear);
                
                Action_ThreeDWallChanged();
                bDirtyGraph = true;

                // HasFlag, like the masked comparisons above, needs every bit of
                // View3DRotationAndOrZoomChanged to be set.
                if(((ChildPropertyChangedFlags)flags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
                {
                    Action_3DAxisRotationOrScaleChanged();
                }
            }
     
            if(source is BarViewOptions3D)
            {
                Action_BarViewOptionsChanged(false);
            }

            // Changing the box dimensions affects nearly every cached geometry, so this branch
            // clears axes, walls, bar layout, zoom and pan state, the view-to-view transform and
            // the perspective matrix.
            if (source == m_dimensions)
            {
                Action_AxisScaleChanged();

                Action_ThreeDWallChanged();

                Action_BarViewOptionsChanged(false);

                Action_AxisScaleOrPositionChanged();
                
                Action_ZoomOrPanCoordinatesChanged( ZoomOrPanCoordinatesDirtyLevel.Complete_Clear);
                Action_ClearViewToViewTransform();
                Action_ClearPerspectiveMatrix();

                // Surface series reset their cached scale range; point-line series are only
                // flagged to check their data. Other series types are left to the steps above.
                foreach(SeriesBase3D series in GetAll3DSeries())
                {
                    if(series is SurfaceSeries3DBase)
                        ((SurfaceSeries3DBase)series).Action_SurfaceScaleMinOrMaxOrInertsChanged();
                    else if (series is PointLineSeries3D)
                        ((PointLineSeries3D)series).m_bSeriesTImeToCheckDataChange = true;
                }
                bDirtyGraph = true;
            }

            // An image change is handed to Action_Annotation_ImagesChanged together with the id.
            // Any other annotation change frees its draw data to be recalculated.
            if (sender is Arction.Wpf.ChartingMVVM.Annotations.Annotation3D)
            {           
                Arction.Wpf.ChartingMVVM.Annotations.Annotation3D annotation = (Arction.Wpf.ChartingMVVM.Annotations.Annotation3D)sender;
                if ((flags & (uint)ChildPropertyChangedFlags.AnnotationImages) == (uint)ChildPropertyChangedFlags.AnnotationImages)
                {
                    Action_Annotation_ImagesChanged(annotation, id, this);
                }
                else
                {
                    annotation.FreeDrawData(ZoomOrPanCoordinatesDirtyLevel.ToBe_Recalculated);
                }
            }

            // Action_LegendBoxEntitiesNeedUpdating is asked only when the legend box exists and is
            // visible, because the && stops at the first false test.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && Action_LegendBoxEntitiesNeedUpdating())
            {
                Action_LegendBoxEntitiesChanged();
            }

            if ((flags & (uint)ChildPropertyChangedFlags.VisibilityChanged) == (uint)ChildPropertyChangedFlags.VisibilityChanged)
            {
                Action_LegendBoxEntitiesChanged();
            }

            // A second camera block, run after the legend checks. It clears m_autoScrollState,
            // asks for the cursor to move and, if xmija is set, calls it through m_chart.UIThread
            // with the camera, this view and m_internalEventArguments.
            if (sender is Camera3D)
            {
                m_autoScrollState = null;

                m_bCursorNeedsMoving = true;

                if (xmija != null)
                {
                    m_chart.UIThread(xmija, new object[] { m_camera, this, m_internalEventArguments });
                }

            }

            // Same pattern for dimensions: xmijb receives width, height and depth as separate
            // values, followed by the view and the internal event arguments.
            if (source == m_dimensions)
            {
                m_autoScrollState = null;
                m_bCursorNeedsMoving = true;

                if (xmijb != null)
                {
                    m_chart.UIThread(xmijb, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_internalEventArguments });
                }
            }

            if (bDirtyGraph)
            {
                // A null list is treated as empty through Array.Empty, so the loop runs zero times
                // rather than throwing.
                IList<PointLineSeries3D> ll = m_listPointLineSeries3D;
                foreach (PointLineSeries3D series in ll ?? Array.Empty<PointLineSeries3D>())
                {
                    series.m_bSeriesTImeToCheckDataChange = true;
                }
            }

            //Pass all event to the base class.
            base.PropertyChanged(this, source, flags, id);
        }

        /// <summary>
        /// Stores the level before the full free, so this call and every later parameterless
        /// FreeDrawData pass it to the zoom/pan and data cursor steps.
        /// </summary>
        internal void FreeDrawData(ZoomOrPanCoordinatesDirtyLevel dirtyLevel)
        {
            m_zoomOrPanDirtyLevel = dirtyLevel;
            FreeDrawData();
        }

        /// <summary>
        /// Full invalidation. The legend box frees its own data first, then every Action_ step
        /// runs, using the stored m_zoomOrPanDirtyLevel for zoom and pan.
        /// </summary>
        internal override void FreeDrawData()
        {
            if (m_legendBox3D != null)
            {
                m_legendBox3D.FreeDrawData();
            }

            Action_AxisScaleChanged();
            Action_ThreeDWallChanged();
            Action_LegendBoxEntitiesChanged();
            Action_SeriesChanged();
            Action_AxisScaleOrPositionChanged();
            Action_BarViewOptionsChanged(false);
            Action_ClearViewToViewTransform();
            Action_ClearPerspectiveMatrix();
            Action_ZoomOrPanCoordinatesChanged(m_zoomOrPanDirtyLevel);

            // xmimw is only asked to free its data and keeps the same object, while xmimi and
            // xmimj are disposed and set to null.
            if (xmimw != null)
            {
                xmimw.FreeDrawData();
            }

            if (xmimi != null)
            {
                xmimi.Dispose();
                xmimi = null;
            }

            if (xmimj != null)
            {
                xmimj.Dispose();
                xmimj = null;
            }

            // The data cursor gets the same stored dirty level as the zoom/pan step above.
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_zoomOrPanDirtyLevel);
            }

            // The base class is freed last, after all of this view's items.
            base.FreeDrawData();
        }

        /// <summary>
        /// Polygons without all three zoom axes assigned are initialised first, so the comparison
        /// below has axes to test. Only polygons bound to the changed axis on any dimension
        /// recompute their 3D coordinates; null entries are skipped.
        /// </summary>
        private void Action_Polygon3DModel_AxisUpdateValuesCoords(Axis3DBase axis)
        {
            if (m_listPolygons != null)
            {
                foreach (Polygon3D poly in m_listPolygons)
                {
                    if (poly != null)
                    {
                        if (poly.m_xAxisForZooming == null || poly.m_yAxisForZooming == null || poly.m_zAxisForZooming == null)
                        {
                            poly.Init3DPolygonSeries(this);
                        }

                        if (poly.m_xAxisForZooming == axis || poly.m_yAxisForZooming == axis || poly.m_zAxisForZooming == axis)
                        {
                            poly.Update3DPoly3DCoordsOnly();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as for polygons: meshes are initialised with Init3DPolygonSeries when an
        /// axis is missing. A mesh bound to the changed axis maps its points into 3D coordinates
        /// again.
        /// </summary>
        private void Action_MeshModel_AxisUpdateValuesCoords(Axis3DBase axis)
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh != null)
                    {
                        if (mesh.m_xAxisForZooming == null || mesh.m_yAxisForZooming == null || mesh.m_zAxisForZooming == null)
                        {
                            mesh.Init3DPolygonSeries(this);
                        }

                        if (mesh.m_xAxisForZooming == axis || mesh.m_yAxisForZooming == axis || mesh.m_zAxisForZooming == axis)
                        {
                            mesh.InitMeshModelPointsInto3DCoords();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for volume models. A model bound to the changed axis recomputes its corners
        /// with CalcVolumeCorners.
        /// </summary>
        private void Action_VolumeModel_AxisUpdateValuesCoords(Axis3DBase axis)
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel model in m_listVolumeModels)
                {
                    if (model != null)
                    {
                        if (model.m_xAxisForZooming == null || model.m_yAxisForZooming == null || model.m_zAxisForZooming == null)
                        {
                            model.Init3DPolygonSeries(this);
                        }

                        if (model.m_xAxisForZooming == axis || model.m_yAxisForZooming == axis || model.m_zAxisForZooming == axis)
                        {
                            model.CalcVolumeCorners();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees draw data on all six axes; Action_Axis_FreeDrawData skips any that are null.
        /// </summary>
        internal override void Action_AxisScaleChanged()
        {
            Action_Axis_FreeDrawData(m_XAxisPrimary3D);
            Action_Axis_FreeDrawData(m_XAxisSecondary3D);

            Action_Axis_FreeDrawData(m_YAxisPrimary3D);
            Action_Axis_FreeDrawData(m_YAxisSecondary3D);

            Action_Axis_FreeDrawData(m_ZAxisPrimary3D);
            Action_Axis_FreeDrawData(m_ZAxisSecondary3D);

            // xmimq is reset to all double.MinValue components, the same value
            // Action_ThreeDWallChanged stores.
            xmimq = new PointDouble3D(System.Double.MinValue, System.Double.MinValue, System.Double.MinValue);
       }

        /// <summary>
        /// Null check so callers can pass secondary axes that may not exist.
        /// </summary>
        private void Action_Axis_FreeDrawData(Axis3DBase axis)
        {
            if (axis != null)
            {
                axis.FreeDrawData();
            }
        }

        /// <summary>
        /// Tells each existing wall of the six that it changed, then resets xmimq the same way
        /// Action_AxisScaleChanged does.
        /// </summary>
        internal void Action_ThreeDWallChanged()
        {
            if (m_wallBack != null)
            {
                m_wallBack.Action_ThreeDWallChanged();
            }

            if (m_wallFront != null)
            {
                m_wallFront.Action_ThreeDWallChanged();
            }

            if (m_wallLeft != null)
            {
                m_wallLeft.Action_ThreeDWallChanged();
            }

            if (m_wallRight != null)
            {
                m_wallRight.Action_ThreeDWallChanged();
            }

            if (m_wallTop != null)
            {
                m_wallTop.Action_ThreeDWallChanged();
            }

            if (m_wallBottom != null)
            {
                m_wallBottom.Action_ThreeDWallChanged();
            }

            xmimq = new PointDouble3D(System.Double.MinValue, System.Double.MinValue, System.Double.MinValue);
        }

        /// <summary>
        /// Returns a new list on each call, in the order back, front, bottom, top, left, right,
        /// leaving out null walls. Adding to or removing from the result does not change the view.
        /// </summary>
        public System.Collections.Generic.List<WallBase> GetWalls()
        {
            System.Collections.Generic.List<WallBase> walls = new System.Collections.Generic.List<WallBase>();
            if (m_wallBack != null)
            {
                walls.Add(m_wallBack);
            }

            if (m_wallFront != null)
            {
                walls.Add(m_wallFront);
            }

            if (m_wallBottom != null)
            {
                walls.Add(m_wallBottom);
            }

            if (m_wallTop != null)
            {
                walls.Add(m_wallTop);
            }

            if (m_wallLeft != null)
            {
                walls.Add(m_wallLeft);
            }

            if (m_wallRight != null)
            {
                walls.Add(m_wallRight);
            }

            return walls;
        }

        /// <summary>
        /// With useDIP the coordinates are converted in place by DIP_FormattedCoordsToPoints before
        /// the test.
        /// </summary>
        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                UserInteractiveObject.DIP_FormattedCoordsToPoints(ref x, ref y);
            }

            return PositionOverGraph(new CoordXY(x, y));
        }

        /// <summary>
        /// Two steps: a cheap 2D margin test, then ray tests against three planes of the box. The
        /// first passing plane returns true.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // The coordinate is passed through ExtensionsClass.JustSomeHelpMeth to get the integer
            // point tested below.
            PointInt pInt = ExtensionsClass.JustSomeHelpMeth( new Double2(coord.X, coord.Y), InstanceID.FillAndEdgeProps);

            int x = pInt.X;
            int y = pInt.Y;
            // The point must lie inside the chart minus its margins. Example: width 800, left
            // margin 40, right margin 20 accepts x from 40 to 780, ends included.
            if ((m_iMarginLeft > x || x > m_chart.m_iChartWidth - m_iMarginRight) ||
                (m_iMarginTop > y || y > m_chart.m_iChartHeight - m_iMarginBottom))
            {
                return false;
            }

            //Check if mouse is cursor over any wall
            //Get ray from 3D coords, from mouse point
            Ray ray = GetRayFrom2DPoint(new Vector2(x, y));

            Vector3 intersectionPoint;

            // The box is taken as centred on the origin. Example: width 100 gives halfWidth 50, so
            // a hit needs X between -50 and 50.
            float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
            float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
            float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);

            // Each plane test counts only when an intersection is returned and both in-plane
            // coordinates lie within the box half extents. The third coordinate is not checked.
            if (GettingIntersectionPoint_X_Y(ref ray, out intersectionPoint) == true && (-halfWidth) <= intersectionPoint.X && intersectionPoint.X <= halfWidth && (-halfHeight) <= intersectionPoint.Y && intersectionPoint.Y <= halfHeight)
            {
                return true;
            }

            if (GettingIntersectionPoint_X_Z(ref ray, out intersectionPoint) == true && (-halfWidth) <= intersectionPoint.X && intersectionPoint.X <= halfWidth && (-halfDepth) <= intersectionPoint.Z && intersectionPoint.Z <= halfDepth)
            {
                return true;
            }

            if (GettingIntersectionPoint_Z_Y(ref ray, out intersectionPoint) == true && (-halfHeight) <= intersectionPoint.Y && intersectionPoint.Y <= halfHeight && (-halfDepth) <= intersectionPoint.Z && intersectionPoint.Z <= halfDepth)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries handlers in priority order: chart title, horizontal and vertical scroll bars,
        /// legend box, annotations, axis titles, and finally a ray pick in the scene. The first
        /// that reacts ends the search with true.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // Idle means the pointer is not over the graph, taken from the flag kept by the base
            // class.
            bool bIdleState = !this.m_bUserInteractiveDeviceIsOverGraph;

            // Pixel tests below use the chart's current interaction coordinates truncated to int,
            // not the event arguments.
            Double2 userInteraction = m_chart.m_currentUserInteractionCoords;
            int x = (int)userInteraction.X;
            int y = (int)userInteraction.Y;

            //Check title click
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                // The title counts as hit when PropertyChange leaves its m_uiState other than
                // None. It then becomes the object updated by later pointer events.
                m_chart.m_title.PropertyChange(eventArguments, eventType, PropertyChangeSource.Axis, true, bIdleState, false);
                if (m_chart.m_title.m_uiState != UserInteractionState.None)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = m_chart.m_title;

                    return true;
                }
            }

            //ScrollBars:
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIdleState))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIdleState))
            {
                return true;
            }

            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // Series legend entries are tested only when the point lies inside the legend
                // rectangle stored on the previous draw. The ends of the rectangle are included.
                if (x >= m_legendBox3D.m_prevLegendBoxRectangle.X && x <= m_legendBox3D.m_prevLegendBoxRectangle.Right && y >= m_legendBox3D.m_prevLegendBoxRectangle.Y && y <= m_legendBox3D.m_prevLegendBoxRectangle.Bottom)
                {
                    //Check legend box series-Buttons
                    List<SeriesBase3D> seriesBase3DList = GetAll3DSeries();
                    // These two fields are cleared before the series checks, which may set them
                    // again.
                    m_legendBox3D.m_beforeLbr = null;
                    m_legendBox3D.m_beforeLb = null;
                    // With checkboxes only the knob counts as a hit; without them the whole entry
                    // does. The first series that reports a hit ends the method.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D item in seriesBase3DList)
                        {
                            if (item.PropertyChangeIfClickHitsLegendKnob(x, y, m_legendBox3D, this) == true)
                                return true;
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D item in seriesBase3DList)
                        {
                            if (item.PropertyChangeIfClickHitsLegendBox(x, y, m_legendBox3D, this) == true)
                                return true;
                        }
                    }
                }
                // Legend scroll bars and the legend body are checked even when the point is
                // outside the stored rectangle.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bIdleState))
                {
                    return true;
                }

                m_legendBox3D.PropertyChange(eventArguments, eventType, PropertyChangeSource.Axis, false, bIdleState, false);
                if (m_legendBox3D.m_uiState != UserInteractionState.None)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = m_legendBox3D;

                    return true;
                }
            }


            // Annotations are tested from the last list entry to the first, so later entries win
            // when they overlap.
            for (int i = m_listAnnotations.Count - 1; i >= 0; i--)
            {
                Arction.Wpf.ChartingMVVM.Annotations.Annotation3D ann3D = m_listAnnotations[i];
                ann3D.PropertyChange(eventArguments, eventType, PropertyChangeSource.Axis, false, bIdleState, false);
                if (ann3D.m_uiState != UserInteractionState.None)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = ann3D;

                    // Keeps at most one annotation with its image selected: others lose selection
                    // and have their draw data freed.
                    if (ann3D.m_bImageSelected)
                    {
                        bool hadOtherAnnotationsSelected = false;
                        foreach (Arction.Wpf.ChartingMVVM.Annotations.Annotation3D otherAnn in m_listAnnotations)
                        {
                            if (otherAnn != ann3D && otherAnn.m_bImageSelected)
                            {
                                otherAnn.m_bImageSelected = false;
                                otherAnn.FreeDrawData(ZoomOrPanCoordinatesDirtyLevel.ToBe_Recalculated);
                                hadOtherAnnotationsSelected = true;
                            }
                        }
                        if (hadOtherAnnotationsSelected)
                        {
                            // A change notification with zero flags and an empty id is raised only
                            // when another annotation was deselected.
                            PropertyChanged(this, this, 0, "");
                        }
                    }
                    return true;
                }
            }

            //Check axis click
            List<AxisTitle3D> titles = GetConnectedAxes(null);
            foreach (AxisTitle3D title in titles)
            {
                title.PropertyChange(eventArguments, eventType, PropertyChangeSource.Axis, false, bIdleState, false);
                if (title.m_uiState != UserInteractionState.None)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = title;

                    return true;
                }
            }

            // The ray from the pointer is kept in m_orderedClickOnceOnly and reused by the
            // type-specific tests below.
            m_orderedClickOnceOnly = GetRayFrom2DPoint(new Vector2(x, y));

            // GetInto3DCoordsWithPopThis picks one object along the ray; anything that is not a
            // UserInteractiveObject becomes null and is ignored.
            UserInteractiveObject uiObject = GetInto3DCoordsWithPopThis(eventArguments, m_orderedClickOnceOnly) as UserInteractiveObject;

            if (uiObject != null)
            {
                //Set state to clicked
                if (uiObject is Axis3DBase)
                {
                    ((Axis3DBase)uiObject).TestOverAxisTitle(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is WallBase)
                {
                    ((WallBase)uiObject).TestOverChartWall(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is SeriesBase3D)
                {
                    ((SeriesBase3D)uiObject).Series3DOverUIObjectUpdatesIfPoints(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is MeshModel)
                {
                    ((MeshModel)uiObject).EntityOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is VolumeModel)
                {
                    ((VolumeModel)uiObject).EntityOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is Rectangle3D)
                {
                    ((Rectangle3D)uiObject).Shape3DRelatedOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is Polygon3D)
                {
                    ((Polygon3D)uiObject).Shape3DRelatedOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }


                // Checked for every picked type, including types not matched by the branches
                // above, which are never given the test.
                if (uiObject.m_uiState != UserInteractionState.None)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = uiObject;

                    return true;
                }
            }

            // False means no handler reacted to the press.
            return false;
        }

        /// <summary>
        /// Applies a pending zoom gesture and returns; otherwise every handler gets the release.
        /// eventArgumentsInIdleState and hadInteraction are shared by ref and collect the results.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without m_internalEventArguments no release is processed.
            if (m_internalEventArguments == null)
            {
                return false;
            }

            bool bIdleState = !this.m_bUserInteractiveDeviceIsOverGraph;

            bool eventArgumentsInIdleState = true;
            bool hadInteraction = false;
            // hadZoom keeps the zoom mode at entry; the return values compare the mode with it.
            ZoomBoxStyle hadZoom = this.xmimk;
            if (this.xmimk != ZoomBoxStyle.None)
            {
                if (this.xmimk == ZoomBoxStyle.Box)
                {
                    // Min and max are taken for each component, so the box may be dragged in any
                    // direction. Example: corners with X of 30 and 10 give a range from the value
                    // at 10 to the value at 30.
                    xmimx.X = m_XAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.X, xmimm.X), m_dimensions.m_dWidth);
                    xmimx.Y = m_YAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.Y, xmimm.Y), m_dimensions.m_dHeight);
                    xmimx.Z = m_ZAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.Z, xmimm.Z), m_dimensions.m_dDepth);

                    xmimy.X = m_XAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.X, xmimm.X), m_dimensions.m_dWidth);
                    xmimy.Y = m_YAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.Y, xmimm.Y), m_dimensions.m_dHeight);
                    xmimy.Z = m_ZAxisPrimary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.Z, xmimm.Z), m_dimensions.m_dDepth);

                    m_XAxisPrimary3D.SetRange(xmimx.X, xmimy.X);
                    m_YAxisPrimary3D.SetRange(xmimx.Y, xmimy.Y);
                    m_ZAxisPrimary3D.SetRange(xmimx.Z, xmimy.Z);


                    // Secondary axes convert the same box corners through their own scales, so
                    // each gets a range in its own units.
                    double secondaryMinX = m_XAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.X, xmimm.X), m_dimensions.m_dWidth);
                    double secondaryMinY = m_YAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.Y, xmimm.Y), m_dimensions.m_dHeight);
                    double secondaryMinZ = m_ZAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Min(xmiml.Z, xmimm.Z), m_dimensions.m_dDepth);

                    double secondaryMaxX = m_XAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.X, xmimm.X), m_dimensions.m_dWidth);
                    double secondaryMaxY = m_YAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.Y, xmimm.Y), m_dimensions.m_dHeight);
                    double secondaryMaxZ = m_ZAxisSecondary3D.ConvertToValueAndLimitOnLimit(Math.Max(xmiml.Z, xmimm.Z), m_dimensions.m_dDepth);

                    m_XAxisSecondary3D.SetRange(secondaryMinX, secondaryMaxX);
                    m_YAxisSecondary3D.SetRange(secondaryMinY, secondaryMaxY);
                    m_ZAxisSecondary3D.SetRange(secondaryMinZ, secondaryMaxZ);

                }
                else if (this.xmimk == ZoomBoxStyle.ZoomOut)
                {
                    // Only the axes named by zm_currentUIAction are widened, each pair primary and
                    // secondary, with the same factor.
                    double dFactor = m_zoomPanOptions.m_dAxisZoomOutFactor;

                    if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
                    {
                        Action_3DDragSingleAxisZoomOut(m_XAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_YAxisPrimary3D, dFactor);

                        Action_3DDragSingleAxisZoomOut(m_XAxisSecondary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_YAxisSecondary3D, dFactor);
                    }
                    else if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                    {
                        Action_3DDragSingleAxisZoomOut(m_XAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_XAxisSecondary3D, dFactor);

                        Action_3DDragSingleAxisZoomOut(m_ZAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_ZAxisSecondary3D, dFactor);

                    }
                    else if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                    {
                        Action_3DDragSingleAxisZoomOut(m_ZAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_YAxisPrimary3D, dFactor);

                        Action_3DDragSingleAxisZoomOut(m_YAxisSecondary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_ZAxisSecondary3D, dFactor);

                    }
                    else if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomX)
                    {
                        Action_3DDragSingleAxisZoomOut(m_XAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_XAxisSecondary3D, dFactor);
                    }
                    else if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomY)
                    {
                        Action_3DDragSingleAxisZoomOut(m_YAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_YAxisSecondary3D, dFactor);
                    }
                    else if (zm_currentUIAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        Action_3DDragSingleAxisZoomOut(m_ZAxisPrimary3D, dFactor);
                        Action_3DDragSingleAxisZoomOut(m_ZAxisSecondary3D, dFactor);
                    }

                    // The drag action is cleared only on the zoom-out path.
                    zm_currentUIAction = UserInteractiveDeviceButtonAction3D.None;
                }
                // The mode is reset whichever zoom style was active. The return value is true
                // because hadZoom was not None.
                this.xmimk = ZoomBoxStyle.None;

                return this.xmimk != hadZoom;
            }

            //Check title click
            Double2 userInteraction = m_chart.m_currentUserInteractionCoords;
            int x = (int)userInteraction.X;
            int y = (int)userInteraction.Y;

            // Unlike the press handler, every handler below runs in turn, with no early exit
            // except the legend entry hits.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction, m_chart.m_title);
            }

            //ScrollBars:
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction);

            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction);

            //Buttons
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // m_beforeLbr is cleared first so that, after CheckIfClickHitsLegendKnob, it is
                // non-null only if that call set it.
                if (x >= m_legendBox3D.m_prevLegendBoxRectangle.X && x <= m_legendBox3D.m_prevLegendBoxRectangle.Right && y >= m_legendBox3D.m_prevLegendBoxRectangle.Y && y <= m_legendBox3D.m_prevLegendBoxRectangle.Bottom)
                {
                    m_legendBox3D.m_beforeLbr = null;
                    m_legendBox3D.m_beforeLb = null;
                    List<SeriesBase3D> seriesBase3DList = GetAll3DSeries();
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D item in seriesBase3DList)
                        {
                            if (item.CheckIfClickHitsLegendKnob(x, y, m_legendBox3D, this) == true)
                            {
                                // Visibility is toggled only when a knob hit set m_beforeLbr, and
                                // the new value is written to VisibleProperty with
                                // SetCurrentValue.
                                bool hadBarSeriesVisible = false;
                                if (m_legendBox3D.m_beforeLbr != null)
                                {
                                    //Toggle between true / false.
                                    item.m_bVisible = !item.m_bVisible;
                                    hadBarSeriesVisible |= item is BarSeries3D;
                                    item.SetCurrentValue(SeriesBase3D.VisibleProperty, item.m_bVisible);
                                }

                                // Bars get an extra layout update, since a bar series changing
                                // visibility is handled separately.
                                if (hadBarSeriesVisible)
                                {
                                    Action_BarSeriesVisibilityChanged();
                                }

                                return true;
                            }
                        }
                    }
                    else//no checkboxes, whole legendbox is button.
                    {
                        // Without checkboxes a hit returns true right away and toggles nothing
                        // here.
                        foreach (SeriesBase3D item in seriesBase3DList)
                        {
                            if (item.CheckIfClickHitsLegendBox(x, y, m_legendBox3D, this) == true)
                            {
                                return true;
                            }
                        }
                    }
                }
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction);

                HandleDeviceButtonUpAction(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction, m_legendBox3D);
            }


            // Annotations again run from the last to the first. Each is handed the release
            // whatever the earlier ones did.
            int iAnns3DCount = m_listAnnotations.Count;
            if (iAnns3DCount > 0)
            {
                for (int i = iAnns3DCount - 1; 0 <= i; i--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref hadInteraction, (Arction.Wpf.ChartingMVVM.Annotations.Annotation3D)m_listAnnotations[i]);
                }
            }


            //AXIS TITLE
            foreach (AxisTitle3D title in GetConnectedAxes(null))
            {
                // A local flag is used for each title so the check below can look at this title
                // alone before it is added to hadInteraction.
                bool locoHadInteraction = false;
                HandleDeviceButtonUpAction(eventArguments, eventType, bIdleState, ref eventArgumentsInIdleState, ref locoHadInteraction, title);
                // A title with m_bNotifyChangesToChart false does not stay as the current object
                // once its release is handled.
                if (m_interactionContext.m_currentObjectWithUIToUpdate == title && !title.m_bNotifyChangesToChart)
                {
                    m_interactionContext.m_currentObjectWithUIToUpdate = null;
                }
                hadInteraction |= locoHadInteraction;
            }

            m_orderedClickOnceOnly = GetRayFrom2DPoint(new Vector2(x, y));

            UserInteractiveObject uiObject = GetInto3DCoordsWithPopThis(eventArguments, m_orderedClickOnceOnly) as UserInteractiveObject;
            // The inverse view matrix is recomputed after the pick and before the type-specific
            // tests run.
            m_camera.CalculateInvertOfViewMatrix();
            bool bMouseOverUIObject = false;
            if (uiObject != null)
            {
                //Set state to clicked
                if (uiObject is Axis3DBase)
                {
                    bMouseOverUIObject = ((Axis3DBase)uiObject).TestOverAxisTitle(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is WallBase)
                {
                    bMouseOverUIObject = ((WallBase)uiObject).TestOverChartWall(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is SeriesBase3D)
                {
                    bMouseOverUIObject = ((SeriesBase3D)uiObject).Series3DOverUIObjectUpdatesIfPoints(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is MeshModel)
                {
                    bMouseOverUIObject = ((MeshModel)uiObject).EntityOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is VolumeModel)
                {
                    bMouseOverUIObject = ((VolumeModel)uiObject).EntityOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is Rectangle3D)
                {
                    bMouseOverUIObject = ((Rectangle3D)uiObject).Shape3DRelatedOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }
                else if (uiObject is Polygon3D)
                {
                    bMouseOverUIObject = ((Polygon3D)uiObject).Shape3DRelatedOverUIObjectUpdates(eventArguments, eventType, m_orderedClickOnceOnly, PropertyChangeSource.View3D);
                }


                // When a handler above already left idle state, the picked object is set back to
                // idle. It becomes the current object only if none was set earlier.
                if (bMouseOverUIObject)
                {
                    if (!eventArgumentsInIdleState)
                    {
                        ViewBase.SetInteractiveObjectToIdle(uiObject);
                    }

                    if (m_interactionContext.m_currentObjectWithUIToUpdate == null)
                    {
                        m_interactionContext.m_currentObjectWithUIToUpdate = uiObject;
                    }

                    eventArgumentsInIdleState = false;
                    hadInteraction = true;
                }
            }


            // Every entry after the first in xmiiz has its owner set to idle; entry zero is left
            // as it is. Owners that are not UserInteractiveObject are passed as null.
            int leftoverRaysC = xmiiz.Count;
            if (1 < leftoverRaysC)
            {
                for (int i = 1; i < leftoverRaysC; i++)
                {
                    ViewBase.SetInteractiveObjectToIdle(xmiiz[i].m_ownerObject as UserInteractiveObject);
                }
            }

            // With no interaction, the result is true only if a handler above changed the zoom
            // mode since entry.
            if (!hadInteraction)
            {
                return (this.xmimk != hadZoom);
            }

            return true;
        }

        /// <summary>
        /// After the base class finishes scrolling, the action recorded at scroll start becomes the
        /// current action. The started action is cleared and the scrolling flag reset, all through
        /// m_chart.m_view3D.
        /// </summary>
        internal override void Action_FinishScrollingIfWasScrolling()
        {
            base.Action_FinishScrollingIfWasScrolling();

            m_chart.m_view3D.zm_currentUIAction = m_chart.m_view3D.m_startedUIAction;
            m_chart.m_view3D.m_startedUIAction = UserInteractiveDeviceButtonAction3D.None;
            m_chart.m_view3D.m_bScrollingInProgress = false;
        }

        /// <summary>
        /// Widens the axis range around its centre by the factor, then writes the fields back to
        /// the Minimum and Maximum properties with SetCurrentValue. SetRange is called only when a
        /// bound actually changes.
        /// </summary>
        private void Action_3DDragSingleAxisZoomOut(Axis3DBase axis, double axisZoomOutFactor)
        {
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // Linear example: min 0, max 10, factor 2 gives a half range of 5 and a centre of
                // 5; the half range becomes 10, so the new range is -5 to 15.
                double previousDiff = axis.m_dMaximum - axis.m_dMinimum;
                previousDiff /= 2.0;

                double center = axis.m_dMinimum + previousDiff;
                previousDiff *= axisZoomOutFactor;

                double newMin, newMax;
                newMin = center - previousDiff;
                newMax = center + previousDiff;

                if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
                {
                    axis.SetRange(newMin, newMax);
                }
            }
            else        //DataScale.Logarithmic:
            {
                // In logarithmic zoom-out the exponent range is widened around its centre by the
                // factor. For example, with base 10, min 10, max 1000 and factor 2, the exponents
                // 1 and 3 become 0 and 4, giving 1..1e4.
                double exp = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                double expMax = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                double growth = (expMax - exp) / 2.0 * (axisZoomOutFactor - 1.0);
                double newMin = Math.Pow(axis.m_dLogBase, exp - growth);

                exp = expMax + growth;
                double newMax = Math.Pow(axis.m_dLogBase, exp);

                // A power that overflows is capped at double.MaxValue, and a minimum below
                // m_dZeroLogClamp is raised to it. This keeps both bounds finite and at or above
                // the clamp.
                if (double.IsInfinity(newMax))
                {
                    newMax = double.MaxValue;
                }

                if (newMin < axis.m_dZeroLogClamp)
                {
                    newMin = axis.m_dZeroLogClamp;
                }

                if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
                {
                    axis.SetRange(newMin, newMax);
                }
            }

            // Runs on both scale paths, even when SetRange was skipped, so the properties always
            // match the fields.
            axis.SetCurrentValue(AxisBase.MinimumProperty, axis.m_dMinimum);
            axis.SetCurrentValue(AxisBase.MaximumProperty, axis.m_dMaximum);
        }

        /// <summary>
        /// Fire camera changed event
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            // Same xmija call as in PropertyChanged, run through m_chart.UIThread only when xmija
            // is set.
            if (this.xmija != null)
            {
                m_chart.UIThread(this.xmija, new object[] { this.m_camera, this, this.m_internalEventArguments });
            }
        }

        /// <summary>
        /// Fire dimensions changed event
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            // Same xmijb call as in PropertyChanged, passing the three dimension values
            // separately.
            if (this.xmijb != null)
            {
                m_chart.UIThread(this.xmijb, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, this.m_internalEventArguments });
            }
        }
    }
}
