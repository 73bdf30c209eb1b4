/*
 * Pointer input for the 3D view: button presses, pointer moves and wheel scrolls. A pick pass
 * tests the pointer's world ray against meshes, volumes, series (in parallel), walls, axes,
 * rectangles and polygons, sorts the hits by zPositionLevel and returns the object with the
 * smallest value. Move handling gives the event to the base view first, then to any object held in
 * Base3D.m_tempInputKeyDown. After that it walks the chart title, scrollbars, legend box,
 * annotations, the picked object and the remaining object lists in a fixed order, stopping at the
 * first handler that returns true. Wheel handling pans or zooms an axis under the pointer;
 * otherwise it forwards the wheel to the last active object or to the base view. Button-down
 * handling captures axes, rectangles and polygons that leave the idle state, and a helper tests
 * whether a zoom or pan press lands inside the view's extents on a plane.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.SeriesPoints;
using Arction.WinForms.Charting.TargetLightSources;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ColorPalettes;
using Arction.WinForms.Charting.Views.View2D;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Process device down action.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private bool ProcessDeviceDownAction(UserInteractiveDeviceButtonAction3D action)
        {
            // Plane actions (ZoomXY/PanPrimaryXY and the XZ and YZ pairs) intersect qqfrl with the
            // matching plane and leave the point in qqfrm. They succeed only when that point lies
            // within half the view dimension on both in-plane axes. Example: width 200 and height
            // 100 give x = 100 and y = 50, so a hit at (120, 10) fails on X and the press is
            // rejected.
            if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                // A false return from the intersection means qqfrl does not meet the XY plane, so
                // the extent test is skipped and the method ends with false.
                if (this.ComputeIntersectionPoint(ref this.qqfrl, out this.qqfrm) == true)
                {
                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float y = (float)(this.m_dimensions.m_dHeight / 2d);

                    // Bounds are inclusive and centred on the origin: with width 200, X values of
                    // -100 and 100 are both accepted.
                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                // Same test on the XZ plane, checking X against half the width and Z against half
                // the depth.
                if (this.ComputeIntersectionPointWithXZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                // Same test on the YZ plane, checking Y against half the height and Z against half
                // the depth.
                if (this.ComputeIntersectionPointWithYZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    float y = (float)(this.m_dimensions.m_dHeight / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.Y >= -y && this.qqfrm.Y <= y && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // Single-axis zooms have no fixed plane, so two planes that both contain the
                // zoomed axis are tried in turn. qqfrn starts at None and is set to each plane as
                // it is tried, so after a true return it names the plane that was hit. ZoomX tries
                // XZ first and XY second.
                this.qqfrn = UserInteractiveDeviceButtonAction3D.None;

                if (this.ComputeIntersectionPointWithXZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomXZ;

                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                    {
                        return true;
                    }

                    // The XZ point fell outside its extents, so the XY plane gets a second chance.
                    // qqfrm and qqfrn are overwritten, and if this test also misses, false is
                    // returned with qqfrn left at ZoomXY.
                    if (this.ComputeIntersectionPoint(ref this.qqfrl, out this.qqfrm) == true)
                    {
                        this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomXY;

                        float y = (float)(this.m_dimensions.m_dHeight / 2d);

                        if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (this.ComputeIntersectionPoint(ref this.qqfrl, out this.qqfrm) == true)
                {
                    // Reached only when qqfrl does not meet the XZ plane at all, which leaves XY
                    // as the only candidate.
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomXY;

                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float y = (float)(this.m_dimensions.m_dHeight / 2d);

                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // ZoomY uses the same two-step search with the XY plane first and the YZ plane as
                // fallback, both of which contain Y.
                this.qqfrn = UserInteractiveDeviceButtonAction3D.None;

                if (this.ComputeIntersectionPoint(ref this.qqfrl, out this.qqfrm) == true)
                {
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    
                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float y = (float)(this.m_dimensions.m_dHeight / 2d);

                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                    {
                        return true;
                    }

                    // The XY point was outside the extents; y from the enclosing block is reused,
                    // and only the depth bound is computed anew.
                    if (this.ComputeIntersectionPointWithYZPlane(ref this.qqfrl, out this.qqfrm) == true)
                    {
                        this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                        float z = (float)(this.m_dimensions.m_dDepth / 2d);

                        if (this.qqfrm.Z >= -z && this.qqfrm.Z <= z && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (this.ComputeIntersectionPointWithYZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    // Reached only when the XY intersection fails outright, so YZ is the only
                    // candidate.
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    float y = (float)(this.m_dimensions.m_dHeight / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.Z >= -z && this.qqfrm.Z <= z && this.qqfrm.Y >= -y && this.qqfrm.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // ZoomZ tries the XZ plane first and falls back to YZ, both of which contain Z.
                this.qqfrn = UserInteractiveDeviceButtonAction3D.None;

                if (this.ComputeIntersectionPointWithXZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    
                    float x = (float)(this.m_dimensions.m_dWidth / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.X >= -x && this.qqfrm.X <= x && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                    {
                        return true;
                    }

                    // The XZ point was outside; z is reused from above and the YZ plane is tested
                    // with half the height added.
                    if (this.ComputeIntersectionPointWithYZPlane(ref this.qqfrl, out this.qqfrm) == true)
                    {
                        this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                        float y = (float)(this.m_dimensions.m_dHeight / 2d);

                        if (this.qqfrm.Y >= -y && this.qqfrm.Y <= y && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                        {
                            return true;
                        }
                    }
                }
                else if (this.ComputeIntersectionPointWithYZPlane(ref this.qqfrl, out this.qqfrm) == true)
                {
                    // Reached only when the XZ intersection fails outright.
                    this.qqfrn = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    float y = (float)(this.m_dimensions.m_dHeight / 2d);
                    float z = (float)(this.m_dimensions.m_dDepth / 2d);

                    if (this.qqfrm.Y >= -y && this.qqfrm.Y <= y && this.qqfrm.Z >= -z && this.qqfrm.Z <= z)
                    {
                        return true;
                    }
                }
            }

            // Any other action, a missed plane, or a point outside the extents ends here. qqfrm
            // and qqfrn keep whatever the last tried intersection wrote.
            return false;
        }

        /// <summary>
        /// Called when down.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Axes, Rectangle3D and Polygon3D are handled here and never reach the base handler.
            // Each receives ButtonDown with the world pointer position. The return is true only
            // when that leaves the object non-idle while nothing is held in
            // Base3D.m_tempInputKeyDown; otherwise it is false, even if the object reacted.
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).DoDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_userInteractiveDevicePositionWorld, eUserInteractionVisualType.interactionOver);

                // The capture slot is first-come: an object already held there is not replaced, so
                // a second object pressed while another is captured returns false.
                if (item.m_userInteractionState != UserInteractiveObject.InteractionState.Idle && this.Base3D.m_tempInputKeyDown == null)
                {
                    this.Base3D.m_tempInputKeyDown = item;

                    // Switching to a new object first sets the previously active one idle, so only
                    // one object is left in an interactive state.
                    if (this.m_lastNoneIdleUserInteractiveObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_lastNoneIdleUserInteractiveObject);
                    }

                    // m_lastNoneIdleUserInteractiveObject is the object WheelScrolled later
                    // forwards wheel events to.
                    this.m_lastNoneIdleUserInteractiveObject = item;

                    return true;
                }

                return false;
            }

            // Same capture sequence as for axes, applied to Rectangle3D.
            if (item is Rectangle3D)
            {
                (item as Rectangle3D).DoDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_userInteractiveDevicePositionWorld, eUserInteractionVisualType.interactionOver);

                if (item.m_userInteractionState != UserInteractiveObject.InteractionState.Idle && this.Base3D.m_tempInputKeyDown == null)
                {
                    this.Base3D.m_tempInputKeyDown = item;

                    if (this.m_lastNoneIdleUserInteractiveObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_lastNoneIdleUserInteractiveObject);
                    }

                    this.m_lastNoneIdleUserInteractiveObject = item;

                    return true;
                }

                return false;
            }

            // Same capture sequence again, applied to Polygon3D.
            if (item is Polygon3D)
            {
                (item as Polygon3D).DoDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_userInteractiveDevicePositionWorld, eUserInteractionVisualType.interactionOver);

                if (item.m_userInteractionState != UserInteractiveObject.InteractionState.Idle && this.Base3D.m_tempInputKeyDown == null)
                {
                    this.Base3D.m_tempInputKeyDown = item;

                    if (this.m_lastNoneIdleUserInteractiveObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_lastNoneIdleUserInteractiveObject);
                    }

                    this.m_lastNoneIdleUserInteractiveObject = item;

                    return true;
                }

                return false;
            }

            // Any other item type is left to the base view's handling.
            return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }
        /// <summary>
        /// Finds the object under the pointer by collecting every pick hit into qqfnx and returning
        /// the hit object with the smallest zPositionLevel, or null when nothing is hit.
        /// position3d_min is the ray passed in by the callers. Integer screen coordinates are read
        /// again from the chart and passed with it to each pick.
        /// </summary>
        private Object ProcessDevicePointerMove(UserInteractiveDeviceEventArgs eventArguments, SharpDX.Ray position3d_min)
        {
            Object item = null;

            List<SeriesBase3D> all3DSeries = this.GetAll3DSeries();

            // qqfnx is a field reused across calls. It is created with room for 10 entries on
            // first use and cleared on later calls, so its contents only describe the most recent
            // pick.
            if (this.qqfnx == null)
            {
                this.qqfnx = new List<ClosestSeries3DPickData>(10);
            }
            else
            {
                this.qqfnx.Clear();
            }

            // Coordinates are truncated from the chart's stored pointer position in the same way
            // the move handler does it.
            Double2 position = this.m_chart.m_userInteractiveDevicePosition;
            int hitTestXCoordinate = (int)position.X;
            int hitTestYCoordinate = (int)position.Y;

            // Each pick overwrites zPositionLevel through its out parameter, and the value is
            // copied into a new pick record straight away, before the next pick runs.
            float zPositionLevel = 0;

            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel surf in (IList<MeshModel>)this.m_listMeshModels ?? Array.Empty<MeshModel>())
                {
                    // Meshes are picked whenever visible, but only those with m_bUserInteraction
                    // set are recorded. A hit on a non-interactive mesh therefore adds no entry
                    // and does not hide objects behind it.
                    if (surf.m_bVisible == true && surf.LinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel) == true)
                    {
                        if (surf.m_bUserInteraction == true)
                        {
                            ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, surf);
                            this.qqfnx.Add(pickPos2);
                        }
                    }
                }
            }

            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in (IList<VolumeModel>)this.m_listVolumeModels ?? Array.Empty<VolumeModel>())
                {
                    // Volume models have no interaction check here, so any visible volume hit is
                    // recorded.
                    if (volume.m_bVisible == true && volume.LinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel) == true)
                    {
                        ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, volume);
                        this.qqfnx.Add(pickPos2);
                    }
                }
            }

            // Series are picked on worker threads that append to the same qqfnx list. The call
            // returns only after every series has been tested.
            this.ProcessDevicePointerMoveOverSeries(all3DSeries, this.qqfnx, hitTestXCoordinate, hitTestYCoordinate, position3d_min, eventArguments);

            foreach (WallBase wall in this.GetWalls())
            {
                if (wall.m_bVisible == true)
                {
                    if (wall.PlaneLinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel) == true)
                    {
                        // A wall is recorded only when IsFacingToEyePoint is false for the
                        // camera's projection eye point; walls facing the eye are skipped.
                        if (wall.IsFacingToEyePoint(this.m_camera.m_ProjectionEyePoint) == false)
                        {
                            ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, wall);
                            this.qqfnx.Add(pickPos2);
                        }
                    }
                }
            }

            foreach (Axis3DBase axis in this.GetAxes())
            {
                Axis3DBase.AxisPickType axisAreaPicked = Axis3DBase.AxisPickType.undefined;

                if (axis.m_bVisible == true)
                {
                    // An axis counts when either its line pick or its plane pick succeeds. Because
                    // of ||, the plane pick runs only after a failed line pick, so zPositionLevel
                    // comes from whichever pick succeeded.
                    if (axis.LinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel, out axisAreaPicked) == true || axis.PlaneLinePick(position3d_min, out zPositionLevel) == true)
                    {
                        ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, axis);
                        this.qqfnx.Add(pickPos2);
                    }
                }
            }

            if (this.m_listRectangles != null)
            {
                foreach (Rectangle3D rect3d in (IList<Rectangle3D>)this.m_listRectangles ?? Array.Empty<Rectangle3D>())
                {
                    // Rectangles and polygons below are recorded on any visible hit, with no
                    // m_bUserInteraction check.
                    if (rect3d.m_bVisible == true && rect3d.LinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel) == true)
                    {
                        ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, rect3d);
                        this.qqfnx.Add(pickPos2);
                    }
                }
            }

            if (this.m_listPolygons != null)
            {
                foreach (Polygon3D poly3d in (IList<Polygon3D>)this.m_listPolygons ?? Array.Empty<Polygon3D>())
                {
                    Vector3 targetIntersectionPoint;

                    if (poly3d.m_bVisible == true && poly3d.LinePick(hitTestXCoordinate, hitTestYCoordinate, position3d_min, out zPositionLevel, out targetIntersectionPoint) == true)
                    {
                        ClosestSeries3DPickData pickPos2 = ProcessDevicePointerMove(eventArguments, zPositionLevel, poly3d);
                        this.qqfnx.Add(pickPos2);
                    }
                }
            }

            // Sorting ascending by zPositionLevel puts the smallest depth first. Example: a wall
            // at 0.8 and an axis at 0.3 sort as axis then wall, so the axis is returned. List.Sort
            // is not stable, so among equal depths any entry may come first, and the order of
            // insertion, including the thread order of series hits, does not count.
            Comparison<ClosestSeries3DPickData> sortMethod = new Comparison<ClosestSeries3DPickData>(CompareDepthString);
            this.qqfnx.Sort(sortMethod);

            if (this.qqfnx.Count > 0)
            {
                // Only the object is returned; the depth and button state in the record are
                // discarded here.
                item = this.qqfnx[0].hitObject;
            }
            else
            {
                item = null;
            }

            return item;
        }
        /// <summary>
        /// Runs series picking in parallel. The coordinates, ray, event args, the caller's result
        /// list and a new lock object are packed into one ParallelData, and its
        /// ParallelDevicePointerMoveOverSeriesTask is invoked for each series in allVisibleSeries
        /// with ParallelHelper.LoopOptions.
        /// </summary>
        internal void ProcessDevicePointerMoveOverSeries(List<SeriesBase3D> allVisibleSeries, List<ClosestSeries3DPickData> results,
            int hitTestXCoordinate, int hitTestYCoordinate, SharpDX.Ray position3d_min, UserInteractiveDeviceEventArgs eventArguments)
        {
            //Parallel
            ParallelData parallelData = new ParallelData();
            parallelData.mx = hitTestXCoordinate;
            parallelData.my = hitTestYCoordinate;
            parallelData.devicePosition = position3d_min;
            parallelData.args = eventArguments;
            parallelData.results = results;
            // A fresh lock object is created for each call and shared by every iteration of this
            // one loop.
            parallelData.resultsLockObject = new Object();

            // Parallel.ForEach returns only after every iteration finishes, so results is complete
            // when this method returns. An exception thrown by an iteration is rethrown as an
            // AggregateException.
            System.Threading.Tasks.Parallel.ForEach<SeriesBase3D>(allVisibleSeries, ParallelHelper.LoopOptions, new Action<SeriesBase3D>(parallelData.ParallelDevicePointerMoveOverSeriesTask));
        }

        /// <summary>
        /// Create sort data.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="zPositionLevel"></param>
        /// <param name="series"></param>
        /// <returns></returns>
        internal static ClosestSeries3DPickData ProcessDevicePointerMove(UserInteractiveDeviceEventArgs args, float zPositionLevel, Object series)
        {
            // Wraps one hit with the object, its depth and the button state at the time of the
            // event. series is typed Object because walls, axes, meshes, volumes, rectangles and
            // polygons are passed as well as series.
            return new ClosestSeries3DPickData() { hitObject = series, zPositionLevel = zPositionLevel, argsMouseButtonsState = args.ButtonsState };
        }

        /// <summary>
        /// Sorts the hit series by depht.
        /// </summary>
        internal static int CompareDepthString(ClosestSeries3DPickData val1, ClosestSeries3DPickData val2)
        {
            // Orders by zPositionLevel ascending. Example: 0.2 against 0.5 gives -1, 0.5 against
            // 0.5 gives 0, and 0.9 against 0.5 gives 1. If either depth is NaN, both comparisons
            // are false and the result is 1.
            if (val1.zPositionLevel < val2.zPositionLevel) { return -1; }
            else if (val1.zPositionLevel == val2.zPositionLevel) { return 0; }
            return 1;

        }

        /// <summary>
        /// Device moved.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="chart"></param>
        /// <returns></returns>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Dispatches a pointer move through a fixed priority order and returns true as soon as
            // one receiver handles it. Nothing is processed without a chart or a render engine.
            if (chart == null || this.Engine == null)
            {
                return false;
            }

            // Handlers that take an outside-graph flag receive the negation of
            // m_bUserInteractiveDeviceIsOverGraph.
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 position = this.m_chart.m_userInteractiveDevicePosition;
            // The pointer position is truncated to whole pixels; for example (120.7, 45.2) becomes
            // (120, 45) before conversion to the world ray.
            int mx = (int)position.X;
            int my = (int)position.Y;

            //Update 3D point.

            //World position
            this.m_userInteractiveDevicePositionWorld = this.TransposeScreenToUserCoordinates(new Vector2(mx, my));

            // If the base view handles the move, this returns true and no 3D object is processed.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                return true;
            }

            // ignoreUserInteraction holds a captured object that is mid-interaction and has
            // already received this move. Every later stage skips it, so it does not process the
            // same move twice.
            UserInteractiveObject ignoreUserInteraction = null;

            // The captured object goes first. If Base3D.m_tempInputKeyDown is in any state other
            // than IdleOver, Idle or Release, it receives the move ahead of every other receiver.
            if (this.Base3D.m_tempInputKeyDown is UserInteractiveObject)
            {
                UserInteractiveObject tempItem = this.Base3D.m_tempInputKeyDown as UserInteractiveObject;

                if (tempItem.m_userInteractionState != UserInteractiveObject.InteractionState.IdleOver && tempItem.m_userInteractionState != UserInteractiveObject.InteractionState.Idle && tempItem.m_userInteractionState != UserInteractiveObject.InteractionState.Release)
                {
                    ignoreUserInteraction = tempItem;

                    bool bDidMove = false;

                    // 3D axes, walls, series, meshes and volumes use the overload that takes the
                    // event type and the over visual type. Any other captured object, such as a
                    // title or the legend box, uses the overload that takes an outside-graph flag,
                    // passed as false here.
                    if (tempItem is Axis3DBase)
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, eventType, tempItem, eUserInteractionVisualType.interactionOver);
                    }
                    else if (tempItem is WallBase)
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, eventType, tempItem, eUserInteractionVisualType.interactionOver);
                    }
                    else if (tempItem is SeriesBase3D)
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, eventType, tempItem, eUserInteractionVisualType.interactionOver);
                    }
                    else if (tempItem is MeshModel)
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, eventType, tempItem, eUserInteractionVisualType.interactionOver);
                    }
                    else if (tempItem is VolumeModel)
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, eventType, tempItem, eUserInteractionVisualType.interactionOver);
                    }
                    else
                    {
                        bDidMove = this.HandleDeviceMoveAction(eventArguments, false, tempItem);
                    }

                    // If the captured object handles the move, nothing else sees it. Otherwise the
                    // capture is released, while ignoreUserInteraction still excludes that object
                    // for the rest of this call.
                    if (bDidMove)
                    {
                        return true;
                    }
                    else
                    {
                        this.Base3D.m_tempInputKeyDown = null;
                    }
                }
                else if (tempItem.m_userInteractionState == UserInteractiveObject.InteractionState.Idle)
                {
                    // An idle captured object is released. One in IdleOver or Release keeps its
                    // capture but is not excluded from the stages below.
                    this.Base3D.m_tempInputKeyDown = null;
                }
            }

            //HandleDeviceMove.
            // #0 Chart view title.
            if (this.m_chart.m_title.m_bVisible == true && this.m_chart.m_title.m_bUserInteraction == true && ignoreUserInteraction != this.m_chart.m_title)
            {
                // The chart title is tried first among ordinary receivers, but only when it is
                // visible and interactive.
                if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, this.m_chart.m_title))
                {
                    return true;
                }
            }

            // #1 Horizontal scrollbar mouse leave.
            if (this.HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, ignoreUserInteraction))
            {
                return true;
            }

            // #2 Vertical scrollbar mouse leave.
            if (this.HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, ignoreUserInteraction))
            {
                return true;
            }

            // Fetched once and used both by the legend box and by the series stage further down.
            List<SeriesBase3D> all3DSeries = this.GetAll3DSeries();

            //legend box 3d series title.
            if (this.m_legendBox3D != null)
            {
                // The legend box's hovered and pressed items are cleared on every move before
                // anything else, even when the legend box is hidden or non-interactive.
                this.m_legendBox3D.m_legendItemMouseOnTop = null;
                this.m_legendBox3D.m_legendItemMouseDownOn = null;

                if (this.m_legendBox3D.m_bVisible == true && this.m_legendBox3D.m_bUserInteraction == true && this.m_legendBox3D != ignoreUserInteraction)
                {
                    bool bLegendBoxAreaUpdated = false;

                    // Highlight tracking runs only when LegendBoxTitleStateUpdateEnabled allows
                    // it. Each series' legend entry is hit-tested against the pointer. The first
                    // hit highlights both the entry and its linked series, and every other entry
                    // and series is un-highlighted.
                    if (this.m_legendBox3D.LegendBoxTitleStateUpdateEnabled() == true)
                    {
                        bool bMouseIsOverLegendboxObject = false;

                        this.m_legendBox3D.m__bVisibleBoxUpdated = false;

                        foreach (SeriesBase3D ss in all3DSeries)
                        {
                            // The direct cast requires each 3D series to be a LegendBoxObject; the
                            // highlight work uses the series it links to rather than the entry
                            // itself.
                            LegendBoxObject lb = (LegendBoxObject)ss;

                            bool oldHighLightState = false;
                            bool newHighLightState = false;

                            SeriesBase3D series3d = lb.LinkedSeries as SeriesBase3D;

                            if (series3d != null)
                            {
                                oldHighLightState = series3d.m_bHighlighted;

                                IHighlightingItemInt highlightItem = series3d as IHighlightingItemInt;

                                // Once one entry is hit, bMouseIsOverLegendboxObject stops later
                                // entries from matching, so at most one entry is highlighted even
                                // where hit areas overlap.
                                if (bMouseIsOverLegendboxObject == false && lb.HitTest(mx, my, this.m_legendBox3D, this) == true)
                                {
                                    if (lb is IHighlightingItemInt)
                                    {
                                        (lb as IHighlightingItemInt).HighLight(true);
                                    }

                                    if (highlightItem != null)
                                    {
                                        highlightItem.SetHighlighted(true);
                                    }

                                    bLegendBoxAreaUpdated = true;
                                    bMouseIsOverLegendboxObject = true;
                                }
                                else
                                {
                                    if (lb is IHighlightingItemInt)
                                    {
                                        (lb as IHighlightingItemInt).HighLight(false);
                                    }

                                    if (highlightItem != null)
                                    {
                                        highlightItem.SetHighlighted(false);
                                    }

                                    // An un-highlight marks the legend area as updated only when
                                    // it actually changed the series flag, for example for a
                                    // series that was highlighted before this move.
                                    if (oldHighLightState != series3d.m_bHighlighted)
                                    {
                                        bLegendBoxAreaUpdated = true;
                                    }
                                }

                                newHighLightState = series3d.m_bHighlighted;
                            }

                            // The legend box is told about a series only when its highlight state
                            // changed; when the link is missing both states stay false and nothing
                            // is sent.
                            if (oldHighLightState != newHighLightState)
                            {
                                this.SetLegendBoxItemHighlightState(newHighLightState, series3d);
                            }
                        }

                        // With the pointer over an entry, this stores the legend's current
                        // interaction state as the update step and marks the box as updated. It
                        // also captures the legend box if nothing else is captured, requests a
                        // highlight refresh, and ends the dispatch.
                        if (bMouseIsOverLegendboxObject == true)
                        {
                            this.m_legendBox3D.m_UserInteractiveVisualState_UpdateStep = this.m_legendBox3D.m_userInteractionState;
                            this.m_legendBox3D.m__bVisibleBoxUpdated = true;

                            if (this.Base3D.m_tempInputKeyDown == null)
                            {
                                this.Base3D.m_tempInputKeyDown = this.m_legendBox3D;
                            }

                            this.m_legendBox3D.HighlightUpdateNeeded = true;

                            return true;
                        }
                    }

                    // After the pointer leaves the entries and the legend box is idle, all linked
                    // series highlights are cleared in one pass. The updated flag is then dropped,
                    // so this reset runs once per exit rather than on every move.
                    if (this.m_legendBox3D.m__bVisibleBoxUpdated == true && this.m_legendBox3D.m_userInteractionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        //Reset highlight state of legend box items.
                        foreach (SeriesBase3D ss in all3DSeries)
                        {
                            LegendBoxObject lb = (LegendBoxObject)ss;

                            SeriesBase3D series3d = lb.LinkedSeries as SeriesBase3D;

                            if (series3d != null)
                            {
                                IHighlightingItemInt highlightItem = series3d as IHighlightingItemInt;

                                if (highlightItem != null)
                                {
                                    highlightItem.SetHighlighted(false);
                                }
                            }
                        }

                        this.m_legendBox3D.m__bVisibleBoxUpdated = false;
                    }

                    // The legend scrollbars are tried before the legend box itself, and in either
                    // case a pending highlight change is flagged for refresh. If neither handles
                    // the move but highlights changed, the move still counts as handled.
                    if (this.HandleDeviceMoveOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, bIsOutsideGraphArea))
                    {
                        if (bLegendBoxAreaUpdated == true)
                        {
                            this.m_legendBox3D.HighlightUpdateNeeded = true;
                        }

                        return true;
                    }
                    else if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, this.m_legendBox3D))
                    {
                        if (bLegendBoxAreaUpdated == true)
                        {
                            this.m_legendBox3D.HighlightUpdateNeeded = true;
                        }

                        return true;
                    }
                    else if (bLegendBoxAreaUpdated == true)
                    {
                        return true;
                    }
                }
            }

            // #3 Annotations.
            for (int i = this.m_listAnnotations.Count - 1; 0 <= i; i--)
            {
                // Annotations are visited from the end of m_listAnnotations back to the start, so
                // the last annotation in the list gets the move first.
                Annotation3D ann = this.m_listAnnotations[i];

                if (ann.m_bVisible == true && ann != ignoreUserInteraction)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ann))
                    {
                        return true;
                    }
                }
            }

            // Pick pass over the 3D scene. The hit with the smallest depth gets the move with the
            // hover visual type before the lists below are walked.
            UserInteractiveObject hoveredObject = this.ProcessDevicePointerMove(eventArguments, this.m_userInteractiveDevicePositionWorld) as UserInteractiveObject;

            if (hoveredObject != null)
            {
                if (this.HandleDeviceMoveAction(eventArguments, eventType, hoveredObject, eUserInteractionVisualType.interactionHover))
                {
                    // When a different object takes the hover, m_lastSeriesTitleHovered is set
                    // back to idle so that it does not keep its over state.
                    if (this.m_lastSeriesTitleHovered != null && this.m_lastSeriesTitleHovered != hoveredObject)
                    {
                        SetInteractiveObjectToIdle(this.m_lastSeriesTitleHovered as UserInteractiveObject);
                    }

                    return true;
                }
            }

            // From here, each visible, non-ignored object of a kind gets the move in turn. Only
            // the one equal to the picked object is given interactionHover; the others are given
            // interactionNotSet.
            foreach (SeriesBase3D ss in all3DSeries)
            {
                eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionNotSet;

                if (hoveredObject == ss)
                {
                    lastPickEvenetType = eUserInteractionVisualType.interactionHover;
                }

                if (ss.m_bVisible == true && ss != ignoreUserInteraction)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, eventType, ss, lastPickEvenetType))
                    {
                        return true;
                    }
                }
            }

            // Meshes, then volumes, follow the same rule as series, so a mesh that was picked but
            // did not handle the move above is tried again here with the hover type.
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel surf in (IList<MeshModel>)this.m_listMeshModels ?? Array.Empty<MeshModel>())
                {
                    if (surf.m_bVisible == true && surf != ignoreUserInteraction)
                    {
                        eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionNotSet;

                        if (hoveredObject == surf)
                        {
                            lastPickEvenetType = eUserInteractionVisualType.interactionHover;
                        }

                        if (this.HandleDeviceMoveAction(eventArguments, eventType, surf, lastPickEvenetType))
                        {
                            return true;
                        }
                    }
                }
            }

            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel surf in (IList<VolumeModel>)this.m_listVolumeModels ?? Array.Empty<VolumeModel>())
                {
                    if (surf.m_bVisible == true && surf != ignoreUserInteraction)
                    {
                        eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionNotSet;

                        if (hoveredObject == surf)
                        {
                            lastPickEvenetType = eUserInteractionVisualType.interactionHover;
                        }

                        if (this.HandleDeviceMoveAction(eventArguments, eventType, surf, lastPickEvenetType))
                        {
                            return true;
                        }
                    }
                }
            }

            // Axis titles always get interactionOver because they are not in the pick pass.
            // GetAxisTitles has already filtered them by visibility, interaction and
            // ignoreUserInteraction.
            foreach (AxisTitle3D titleItem in this.GetAxisTitles(ignoreUserInteraction))
            {
                eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionOver;

                if (this.HandleDeviceMoveAction(eventArguments, eventType, titleItem, lastPickEvenetType))
                {
                    return true;
                }
            }

            // Walls follow the series rule; note that the hover type is chosen before the
            // visibility check.
            foreach (WallBase wall in this.GetWalls())
            {
                eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionNotSet;

                if (hoveredObject == wall)
                {
                    lastPickEvenetType = eUserInteractionVisualType.interactionHover;
                }

                if (wall.m_bVisible == true && wall != ignoreUserInteraction)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, eventType, wall, lastPickEvenetType))
                    {
                        return true;
                    }
                }
            }

            // Rectangles come last. Axes and polygons have no list stage here and reach move
            // handling only as the picked object or as the captured object.
            if (this.m_listRectangles != null)
            {
                foreach (Rectangle3D annotation in (IList<Rectangle3D>)this.m_listRectangles ?? Array.Empty<Rectangle3D>())
                {
                    eUserInteractionVisualType lastPickEvenetType = eUserInteractionVisualType.interactionNotSet;

                    if (hoveredObject == annotation)
                    {
                        lastPickEvenetType = eUserInteractionVisualType.interactionHover;
                    }

                    if (annotation.m_bVisible == true && annotation != ignoreUserInteraction)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, eventType, annotation, lastPickEvenetType))
                        {
                            return true;
                        }
                    }
                }
            }

            // No receiver handled the move.
            return false;
        }

        /// <summary>
        /// Gets axis titles.
        /// </summary>
        /// <returns></returns>
        private List<AxisTitle3D> GetAxisTitles(UserInteractiveObject ignoreUserInteraction)
        {
            // Collects the titles of the primary X, Y and Z axes, then the secondary ones, so at
            // most six. A title is skipped when its axis is missing or hidden, when the title is
            // hidden or non-interactive, or when it equals ignoreUserInteraction. The initial
            // capacity of 6 matches that maximum.
            List<AxisTitle3D> ls = new List<AxisTitle3D>(6);

            //Titles.
            if (this.m_XAxisPrimary3D != null && this.m_XAxisPrimary3D.m_bVisible == true && this.m_XAxisPrimary3D.Title != null)
            {
                AxisTitle3D t = this.m_XAxisPrimary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            if (this.m_YAxisPrimary3D != null && this.m_YAxisPrimary3D.m_bVisible == true && this.m_YAxisPrimary3D.Title != null)
            {
                AxisTitle3D t = this.m_YAxisPrimary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            if (this.m_ZAxisPrimary3D != null && this.m_ZAxisPrimary3D.m_bVisible == true && this.m_ZAxisPrimary3D.Title != null)
            {
                AxisTitle3D t = this.m_ZAxisPrimary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            if (this.m_XAxisSecondary3D != null && this.m_XAxisSecondary3D.m_bVisible == true && this.m_XAxisSecondary3D.Title != null)
            {
                AxisTitle3D t = this.m_XAxisSecondary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            if (this.m_YAxisSecondary3D != null && this.m_YAxisSecondary3D.m_bVisible == true && this.m_YAxisSecondary3D.Title != null)
            {
                AxisTitle3D t = this.m_YAxisSecondary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            if (this.m_ZAxisSecondary3D != null && this.m_ZAxisSecondary3D.m_bVisible == true && this.m_ZAxisSecondary3D.Title != null)
            {
                AxisTitle3D t = this.m_ZAxisSecondary3D.Title as AxisTitle3D;

                if (t.m_bVisible == true && t.m_bUserInteraction == true && t != ignoreUserInteraction)
                {
                    ls.Add(t);
                }
            }

            return ls;
        }

        /// <summary>
        /// Set highlight state.
        /// </summary>
        /// <param name="bHighlight"></param>
        /// <param name="linkedSerie"></param>
        private void SetLegendBoxItemHighlightState(bool bHighlight, SeriesBase3D linkedSerie)
        {
            // A null series is ignored; otherwise the legend box updates the entry for that
            // series.
            if (linkedSerie != null)
            {
                this.m_legendBox3D.SetHighlightItemState(bHighlight, linkedSerie);
            }
        }

        /// <summary>
        /// Mouse wheel scrolled.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="chart"></param>
        /// <returns></returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Wheel handling tries axis pan or zoom under the pointer first, then the base view or
            // the last active object.
            if (chart == null)
            {
                return false;
            }

            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            // Axis wheel actions need the pointer over an axis. The scene is picked as for a move,
            // and the picked axis must also pass its plane pick at the current ray.
            if (this.m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                Double2 position = this.m_chart.m_userInteractiveDevicePosition;
                int mx = (int)position.X;
                int my = (int)position.Y;

                this.m_userInteractiveDevicePositionWorld = this.TransposeScreenToUserCoordinates(new Vector2(mx, my));

                UserInteractiveObject hoveredObject = this.ProcessDevicePointerMove(eventArguments, this.m_userInteractiveDevicePositionWorld) as UserInteractiveObject;

                if (hoveredObject != null && hoveredObject is Axis3DBase)
                {
                    Axis3DBase axis = hoveredObject as Axis3DBase;
                    float zPositionLevel = 0;

                    if (axis.PlaneLinePick(this.m_userInteractiveDevicePositionWorld, out zPositionLevel) == true)
                    {
                        // A positive Delta counts as wheel up; zero and negative values count as
                        // down.
                        bool bWheelUp = 0 < eventArguments.Delta;

                        // Pan shifts only the picked axis, while PanAll shifts the primary and
                        // secondary axes of the same dimension. Each branch captures the picked
                        // axis and consumes the wheel.
                        if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                        {
                            this.PanAxisByWheel(bWheelUp, axis);
                            this.Base3D.m_tempInputKeyDown = axis;
                            return true;
                        }

                        if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                        {
                            if (axis is AxisX3D)
                            {
                                this.PanAxisByWheel(bWheelUp, this.m_XAxisPrimary3D);
                                this.PanAxisByWheel(bWheelUp, this.m_XAxisSecondary3D);
                            }
                            else if (axis is AxisY3D)
                            {
                                this.PanAxisByWheel(bWheelUp, this.m_YAxisPrimary3D);
                                this.PanAxisByWheel(bWheelUp, this.m_YAxisSecondary3D);
                            }
                            else if (axis is AxisZ3D)
                            {
                                this.PanAxisByWheel(bWheelUp, this.m_ZAxisPrimary3D);
                                this.PanAxisByWheel(bWheelUp, this.m_ZAxisSecondary3D);
                            }

                            // This runs even when the picked axis is none of AxisX3D, AxisY3D or
                            // AxisZ3D; in that case nothing pans but the wheel is still consumed.
                            this.Base3D.m_tempInputKeyDown = axis;
                            return true;
                        }

                        if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                        {
                            // Zoom is centred on the position along the axis that GetPickPosition
                            // returns for the current ray.
                            this.ZoomAxisByWheel(bWheelUp, axis, axis.GetPickPosition(this.m_userInteractiveDevicePositionWorld));
                            this.Base3D.m_tempInputKeyDown = axis;
                            return true;
                        }

                        if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                        {
                            // The zoom centre is computed once from the picked axis and reused for
                            // its partner axis, so both axes zoom around the same value.
                            float zoomCenter = axis.GetPickPosition(this.m_userInteractiveDevicePositionWorld);

                            if (axis is AxisX3D)
                            {
                                this.ZoomAxisByWheel(bWheelUp, this.m_XAxisPrimary3D, zoomCenter);
                                this.ZoomAxisByWheel(bWheelUp, this.m_XAxisSecondary3D, zoomCenter);
                            }
                            else if (axis is AxisY3D)
                            {
                                this.ZoomAxisByWheel(bWheelUp, this.m_YAxisPrimary3D, zoomCenter);
                                this.ZoomAxisByWheel(bWheelUp, this.m_YAxisSecondary3D, zoomCenter);
                            }
                            else if (axis is AxisZ3D)
                            {
                                this.ZoomAxisByWheel(bWheelUp, this.m_ZAxisPrimary3D, zoomCenter);
                                this.ZoomAxisByWheel(bWheelUp, this.m_ZAxisSecondary3D, zoomCenter);
                            }

                            this.Base3D.m_tempInputKeyDown = axis;
                            return true;
                        }
                    }
                }
            }

            // With no active object recorded, the base view gets the wheel.
            if (this.m_lastNoneIdleUserInteractiveObject == null && base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }

            // Otherwise the last non-idle object gets the wheel if it is still active, unless
            // interaction is suspended. In that case neither the object nor the base view is tried
            // and false is returned.
            if (this.m_bUserInteractionSuspended == false && this.m_lastNoneIdleUserInteractiveObject != null)
            {
                UserInteractiveObject lastObject = this.m_lastNoneIdleUserInteractiveObject;

                // Active means any state except IdleOver and Idle. An Annotation3D also counts as
                // active while its m_bInteractionActive flag is set.
                bool bActive = lastObject.m_userInteractionState != UserInteractiveObject.InteractionState.IdleOver && lastObject.m_userInteractionState != UserInteractiveObject.InteractionState.Idle;

                if (lastObject is Annotation3D)
                {
                    bActive |= (lastObject as Annotation3D).m_bInteractionActive;
                }

                if (bActive)
                {
                    // The object receives WheelScrolled with the over visual type and the
                    // outside-graph flag.
                    lastObject.ProcessDeviceEvent(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, eUserInteractionVisualType.interactionOver, false, bIsOutsideGraphArea, false);

                    // If the object stays non-idle after the wheel, it is captured when nothing
                    // else is, and the wheel is consumed. If it turned idle, false is returned
                    // without trying the base view.
                    if (lastObject.m_userInteractionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (this.Base3D.m_tempInputKeyDown == null)
                        {
                            this.Base3D.m_tempInputKeyDown = lastObject;
                        }

                        return true;
                    }
                }
                else if (base.WheelScrolled(eventArguments, chart))
                {
                    // An inactive last object lets the base view try the wheel.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pans the axis range by one hundredth of its length.
        /// </summary>
        /// <param name="bWheelUp"></param>
        /// <param name="axis"></param>
        private void PanAxisByWheel(bool bWheelUp, Axis3DBase axis)
        {
            // Axes with user interaction off or mouse scrolling disallowed are left unchanged.
            if (axis.m_bUserInteraction == false || axis.m_bAllowMouseScrolling == false)
            {
                return;
            }

            // Wheel up moves the range toward smaller values and wheel down toward larger ones, by
            // one percent of the current span, and the span is unchanged. Example: 0..50 has range
            // 50; wheel up gives -0.5..49.5 and wheel down gives 0.5..50.5.
            int direction = bWheelUp ? -1 : 1;
            // The previous limits are kept so NotifyRangeChangedByUser can report the old range
            // next to the new one.
            double oldMinimum = axis.m_dMinimum;
            double oldMaximum = axis.m_dMaximum;
            double range = axis.m_dMaximum - axis.m_dMinimum;
            double newMinimum = axis.m_dMinimum + direction * range / 100d;

            // m_updateSuspendCount is raised under m_updateLock before the range change and
            // lowered after the notification, so both calls run while the counter is above its
            // previous value.
            lock (this.m_chart.m_updateLock)
            {
                this.m_chart.m_updateSuspendCount++;
            }

            axis.SetRange(newMinimum, newMinimum + range);
            axis.NotifyRangeChangedByUser(oldMinimum, oldMaximum);

            lock (this.m_chart.m_updateLock)
            {
                this.m_chart.m_updateSuspendCount--;
            }
        }

    }


}
