/*
 * Routes pointer clicks, presses and releases in the 3D view to whichever element should react,
 * offering them in a fixed order: the chart title, horizontal then vertical scroll bars, the 3D
 * legend box with its item hit tests and scroll bars, annotations from the end of
 * m_listAnnotations backwards, axis titles, and finally a scene object found by casting a pick ray
 * from the pointer. A press that no element takes is turned into a camera or axis action through
 * the per-button mapping in m_zoomPanOptions. A release first finishes a pending zoom box or
 * zoom-out held in qqfri; otherwise it delivers the release to the elements. The three handlers
 * share m_userInteraction.m_activeInteractiveObject, m_mousePositionClient and the current and
 * queued 3D button action, which DeviceButtonUpReset promotes after a release. The file also holds
 * the zoom-out range math and the raising of camera and dimension change events.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Series3D;
using ZoomBoxStyle = Arction.RenderingDefinitions.ZoomBoxStyle;

namespace Arction.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        /// <summary>
        /// Called when user interactive object's device button has been clicked.
        /// Clicked specifies device button was pressed down and released i.e. is in notpressed state.
        /// </summary>
        /// <param name="eventArguments">Device event arguments.</param>
        /// <param name="eventType">Event type i.e. primary, secondary, tertiary, dimension etc.</param>
        /// <param name="chart">LightningChart.NET object.</param>        
        /// <returns>True if state has changed.</returns>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // After the base class has handled the click, each element is offered the click with
            // the done_already_clicked action. The first one whose m_eUserInteractionState leaves
            // Idle becomes m_userInteraction.m_activeInteractiveObject, and the method returns
            // true at once, so later elements never see that click. A false result means no
            // element changed state.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            var bIsOverGraph = !(this.m_bUserInteractiveDeviceIsOverGraph);
            bool bHandled = false;
            // The latest pointer position is truncated to whole pixels for the legend bounds test;
            // for example 120.8 becomes 120.
            Arction.RenderingDefinitions.Double2 p = m_mChart.mousePositionLatestClientMouseMove;
            int mousePositionLatestClientMouseMoveX = (int)p.X;
            int mousePositionLatestClientMouseMoveY = (int)p.Y;

            // The chart title is tested first, and only when it is both visible and open to user
            // interaction, so a title reacting to the click takes precedence over every other
            // element.
            if (m_mChart.m_title.m_bVisible && m_mChart.m_title.m_bUserInteraction)
            {
                m_mChart.m_title.HandleOnEvent(eventArguments, eventType, UserInteractiveDeviceEventAction.done_already_clicked, true, bIsOverGraph, false);
                if (m_mChart.m_title.m_eUserInteractionState != UserInteractionState.Idle)
                {
                    m_userInteraction.m_activeInteractiveObject = m_mChart.m_title;
                    return true;
                }
            }

            // A true result from either scroll bar handler ends the method; horizontal bars are
            // asked before vertical ones, and both before the legend box.
            if (this.HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOverGraph))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOverGraph))
            {
                return true;
            }

            UserInteractiveObject interactiveObject;

            // The legend box takes part only when it exists, is visible and allows interaction.
            // Its item hit test below runs only while the pointer lies inside m_bounds, with the
            // edges included.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                //Check if device clicked a series checkbox
                if (mousePositionLatestClientMouseMoveX >= m_legendBox3D.m_bounds.X & mousePositionLatestClientMouseMoveX <= m_legendBox3D.m_bounds.Right &&
                    mousePositionLatestClientMouseMoveY >= m_legendBox3D.m_bounds.Y & mousePositionLatestClientMouseMoveY <= m_legendBox3D.m_bounds.Bottom)
                {
                    List<SeriesBase3D> listSeriesCombined3D = GetAll3DSeries();
                    // Clearing the legend's part id and series-under-mouse before the per-series
                    // tests keeps values from an earlier event from surviving into this one.
                    m_legendBox3D.m_partIdMouse = null;
                    m_legendBox3D.m_series3DUnderMouse = null;
                    // With checkboxes shown, each series tests its legend checkbox; otherwise it
                    // tests its legend entry objects. The first series reporting a hit ends the
                    // method with true, so at most one series reacts per click.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            if (series.Action_CheckLegendBoxCheckboxMouse3D
                                (mousePositionLatestClientMouseMoveX, mousePositionLatestClientMouseMoveY, this.m_legendBox3D, this))
                            {
                                bHandled = true;
                                return bHandled;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            if (series.Action_CheckSeriesObjectsMouse3D
                                (mousePositionLatestClientMouseMoveX, mousePositionLatestClientMouseMoveY, this.m_legendBox3D, this))
                            {
                                bHandled = true;
                                return bHandled;
                            }
                        }
                    }
                }

                // Legend scroll bars are asked only when no series entry was hit, and before the
                // legend box itself.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bIsOverGraph))
                {
                    return true;
                }

                // The legend box becomes the active object only after no item and no scroll bar
                // claimed the click.
                m_legendBox3D.HandleOnEvent(eventArguments, eventType, UserInteractiveDeviceEventAction.done_already_clicked, false, bIsOverGraph, false);
                if (m_legendBox3D.m_eUserInteractionState != UserInteractionState.Idle)
                {
                    m_userInteraction.m_activeInteractiveObject = m_legendBox3D;
                    return true;
                }
            }

            // Annotations are visited from the last list entry to the first, so when several react
            // to the pointer, the one nearest the end of the list wins.
            for (int i = m_listAnnotations.Count - 1; i >= 0; i--)
            {
                Arction.WinForms.Charting.Annotations.Annotation3D annotation = m_listAnnotations[i];
                annotation.HandleOnEvent(eventArguments, eventType, UserInteractiveDeviceEventAction.done_already_clicked, false, bIsOverGraph, false);
                if (annotation.m_eUserInteractionState != UserInteractionState.Idle)
                {
                    m_userInteraction.m_activeInteractiveObject = annotation;
                    // When the clicked annotation is in edit mode, every other annotation loses
                    // edit mode, leaving at most one editable annotation after the click.
                    if (annotation.m_annotationEditable)
                    {
                        bool bRerender = false;
                        //Remove edit mode from the other annotations.
                        foreach (Arction.WinForms.Charting.Annotations.Annotation3D ann in m_listAnnotations)
                        {
                            // Casting both sides to object makes this a reference comparison, so
                            // only the clicked instance itself is skipped, even if the type
                            // overloads equality.
                            if ((object)ann != (object)annotation && ann.m_annotationEditable)
                            {
                                ann.m_annotationEditable = false;
                                // The draw data of each annotation leaving edit mode is freed for
                                // all border types.
                                ann.FreeDrawData(BorderTypeFlags.All);
                                bRerender = true;
                            }
                        }
                        //Render.
                        if (bRerender)
                        {
                            // A single rendering request covers all annotations changed in the
                            // loop; none is made when no other annotation was editable.
                            OnViewNeedsRendering(this, this, GenericNotificationFlags.none, "");
                        }
                    }
                    return true;
                }
            }

            // Axis titles come after annotations. GetAxisTitles is called with null here and in
            // the other two handlers.
            foreach (Arction.WinForms.Charting.Titles.AxisTitle3D titleAxis in GetAxisTitles(null))
            {
                titleAxis.HandleOnEvent(eventArguments, eventType, UserInteractiveDeviceEventAction.done_already_clicked, false, bIsOverGraph, false);
                if (titleAxis.m_eUserInteractionState != UserInteractionState.Idle)
                {
                    m_userInteraction.m_activeInteractiveObject = titleAxis;
                    return true;
                }
            }

            // The pick ray for the latest pointer position is stored in m_mousePositionClient,
            // which UserInteractiveObjectDeviceMove then uses to find the scene object under the
            // pointer. Each handler in this file overwrites the same field.
            m_mousePositionClient = GetPickRay((new Vector2(mousePositionLatestClientMouseMoveX, mousePositionLatestClientMouseMoveY)));

            // The result is cast with as, so an object that is not a UserInteractiveObject is
            // treated like no hit.
            interactiveObject = UserInteractiveObjectDeviceMove(eventArguments, m_mousePositionClient) as UserInteractiveObject;

            if (interactiveObject != null)
            {
                // The type tests run in this order, and only the first match gets the
                // ButtonReleased event, so an object matching several of these types is handled
                // only by the first. An object matching none of them gets no event, but its state
                // is still checked below.
                if (interactiveObject is Arction.WinForms.Charting.Axes.Axis3DBase)
                {
                    (interactiveObject as Arction.WinForms.Charting.Axes.Axis3DBase).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is WallBase)
                {
                    (interactiveObject as WallBase).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is SeriesBase3D)
                {
                    (interactiveObject as SeriesBase3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is MeshModel)
                {
                    (interactiveObject as MeshModel).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is VolumeModel)
                {
                    (interactiveObject as VolumeModel).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is Rectangle3D)
                {
                    (interactiveObject as Rectangle3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is Polygon3D)
                {
                    (interactiveObject as Polygon3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }

                // An object left in a non-Idle state becomes active, even when no event call was
                // made for it above.
                if (interactiveObject.m_eUserInteractionState != UserInteractionState.Idle)
                {
                    m_userInteraction.m_activeInteractiveObject = interactiveObject;
                    return true; //True, because interactive object state has been changed
                }
            }

            // Reached only when no element changed state; nothing is made active.
            return false; //False, because interactive object state has not been changed.
        }
        #endregion

        #region protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        /// <summary>
        /// Called when user interactive object's device button has been released.
        /// </summary>
        /// <param name="eventArguments">Device event arguments.</param>
        /// <param name="eventType">Event type i.e. primary, secondary, tertiary, dimension etc.</param>
        /// <param name="chart">LightningChart object.</param>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an external context, the release is ignored and reported as no change.
            if (m_contextExternal == null)
            {
                return false;
            }

            var bIsOverGraph = !(this.m_bUserInteractiveDeviceIsOverGraph);
            // bNotDispose and bHandled are passed by reference through every release handler
            // below, so each handler sees the values left by earlier ones. bNotDispose starts
            // true, and the scene-object branch clears it after handling.
            bool bNotDispose = true;
            bool bHandled = false;
            // The zoom box style at entry is kept, so the return values can report whether qqfri
            // changed during this release.
            ZoomBoxStyle zoomBoxStyleOnStart = qqfri;

            // A pending zoom box or zoom-out stored in qqfri is completed here. The method then
            // returns without offering the release to any element.
            if (qqfri != ZoomBoxStyle.None)
            {
                if (qqfri == ZoomBoxStyle.DrawZoomBox)
                {
                    // Taking the Min and Max of the corner points qqfrj and qqfrk per component
                    // orders the box regardless of drag direction. For example, corners with X of
                    // 40 and -10 give a lower X of -10 and an upper X of 40 before conversion.
                    // Each component is converted using the view dimension along that axis: width,
                    // height or depth.
                    qqfrv.X = m_XAxisPrimary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.X, this.qqfrk.X), m_dimensions.m_dWidth);
                    qqfrv.Y = m_YAxisPrimary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.Y, this.qqfrk.Y), m_dimensions.m_dHeight);
                    qqfrv.Z = m_ZAxisPrimary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.Z, this.qqfrk.Z), m_dimensions.m_dDepth);

                    qqfrw.X = m_XAxisPrimary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.X, this.qqfrk.X), m_dimensions.m_dWidth);
                    qqfrw.Y = m_YAxisPrimary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.Y, this.qqfrk.Y), m_dimensions.m_dHeight);
                    qqfrw.Z = m_ZAxisPrimary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.Z, this.qqfrk.Z), m_dimensions.m_dDepth);

                    // The primary axes receive the converted box held in qqfrv and qqfrw, which
                    // stay stored on the view after this call.
                    m_XAxisPrimary3D.SetRange(qqfrv.X, qqfrw.X);
                    m_YAxisPrimary3D.SetRange(qqfrv.Y, qqfrw.Y);
                    m_ZAxisPrimary3D.SetRange(qqfrv.Z, qqfrw.Z);

                    // The secondary axes convert the same corners with their own
                    // Mech3DToAxisValue, so each gets the part of its own scale that the box
                    // covers rather than the primary values. Their results are kept only in
                    // locals.
                    double XAxisSecondaryStart = m_XAxisSecondary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.X, this.qqfrk.X), m_dimensions.m_dWidth);
                    double YAxisSecondaryStart = m_YAxisSecondary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.Y, this.qqfrk.Y), m_dimensions.m_dHeight);
                    double ZAxisSecondaryStart = m_ZAxisSecondary3D.Mech3DToAxisValue(Math.Min(this.qqfrj.Z, this.qqfrk.Z), m_dimensions.m_dDepth);

                    double XAxisSecondaryEnd = m_XAxisSecondary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.X, this.qqfrk.X), m_dimensions.m_dWidth);
                    double YAxisSecondaryEnd = m_YAxisSecondary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.Y, this.qqfrk.Y), m_dimensions.m_dHeight);
                    double ZAxisSecondaryEnd = m_ZAxisSecondary3D.Mech3DToAxisValue(Math.Max(this.qqfrj.Z, this.qqfrk.Z), m_dimensions.m_dDepth);

                    m_XAxisSecondary3D.SetRange(XAxisSecondaryStart, XAxisSecondaryEnd);
                    m_YAxisSecondary3D.SetRange(YAxisSecondaryStart, YAxisSecondaryEnd);
                    m_ZAxisSecondary3D.SetRange(ZAxisSecondaryStart, ZAxisSecondaryEnd);
                }

                else if (qqfri == ZoomBoxStyle.ZoomOut)
                {
                    // Zoom-out widens the primary and secondary axes of the dimensions named by
                    // the current button action, all by the same m_dAxisZoomOutFactor.
                    double dZoomOutFactor = m_zoomPanOptions.m_dAxisZoomOutFactor;
                    if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomXY)
                    {
                        ZoomAxisOut_Axis3DBase(m_XAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_YAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_XAxisSecondary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_YAxisSecondary3D, dZoomOutFactor);
                    }
                    else if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                    {
                        ZoomAxisOut_Axis3DBase(m_XAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_XAxisSecondary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_ZAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_ZAxisSecondary3D, dZoomOutFactor);
                    }
                    else if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                    {
                        ZoomAxisOut_Axis3DBase(m_ZAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_YAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_YAxisSecondary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_ZAxisSecondary3D, dZoomOutFactor);
                    }
                    else if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomX)
                    {
                        ZoomAxisOut_Axis3DBase(m_XAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_XAxisSecondary3D, dZoomOutFactor);
                    }
                    else if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomY)
                    {
                        ZoomAxisOut_Axis3DBase(m_YAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_YAxisSecondary3D, dZoomOutFactor);
                    }
                    else if (m_eUserInteractiveDeviceButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        ZoomAxisOut_Axis3DBase(m_ZAxisPrimary3D, dZoomOutFactor);
                        ZoomAxisOut_Axis3DBase(m_ZAxisSecondary3D, dZoomOutFactor);
                    }
                    // The button action is cleared after the zoom-out, even when it named none of
                    // the six zoom modes.
                    m_eUserInteractiveDeviceButtonAction3D = UserInteractiveDeviceButtonAction3D.None;
                }
                // Resetting qqfri ends the pending box. Because this branch is entered only with a
                // style other than None, the comparison that follows returns true.
                qqfri = ZoomBoxStyle.None;
                return !(zoomBoxStyleOnStart == qqfri);
            }

            int mousePositionLatestClientMouseMove_x;
            int mousePositionLatestClientMouseMove_y;

            // As in the click handler, the pointer position is truncated to whole pixels for the
            // legend bounds test.
            Arction.RenderingDefinitions.Double2 p = m_mChart.mousePositionLatestClientMouseMove;
            mousePositionLatestClientMouseMove_x = (int)p.X;
            mousePositionLatestClientMouseMove_y = (int)p.Y;

            // Unlike the click and press handlers, the title, scroll bars, legend, annotations and
            // axis titles are each called in turn without returning early; only a legend item hit
            // ends the method here.
            if (m_mChart.m_title.m_bVisible && m_mChart.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled, m_mChart.m_title);
            }

            this.HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled);

            this.HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled);

            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                if (mousePositionLatestClientMouseMove_x >= m_legendBox3D.m_bounds.X & mousePositionLatestClientMouseMove_x <= m_legendBox3D.m_bounds.Right &&
                    mousePositionLatestClientMouseMove_y >= m_legendBox3D.m_bounds.Y & mousePositionLatestClientMouseMove_y <= m_legendBox3D.m_bounds.Bottom)
                {

                    // Both legend mouse fields are cleared before the hit tests, so a non-null
                    // m_series3DUnderMouse after a hit comes from the calls made since.
                    m_legendBox3D.m_series3DUnderMouse = null;
                    m_legendBox3D.m_partIdMouse = null;

                    List<SeriesBase3D> listSeriesCombined3D = GetAll3DSeries();
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            // A checkbox hit on release toggles the series' visibility only when
                            // the test left m_series3DUnderMouse set. The method then returns true
                            // without offering the release to any later element.
                            if (series.Action_CheckLegendBoxCheckboxMouseUp3D
                                (mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, this.m_legendBox3D, this))
                            {
                                bool bInvalidateAll = false;
                                if (m_legendBox3D.m_series3DUnderMouse != null)
                                {
                                    series.m_bVisible = !series.m_bVisible;
                                    // Only toggling a BarSeries3D marks the view and all panel
                                    // caches dirty; other series types are toggled without that
                                    // call.
                                    bInvalidateAll |= series is Arction.WinForms.Charting.Series3D.BarSeries3D;
                                }
                                if (bInvalidateAll)
                                {
                                    AddDirtyFlag_ViewAndAllPanelsCache();
                                }
                                bHandled = true;
                                return bHandled;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            // With checkboxes hidden, each series' own mouse-up test decides, and
                            // the first hit returns true.
                            if (series.Action_CheckSeriesObjectsMouseUp3D
                                (mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, this.m_legendBox3D, this))
                            {
                                bHandled = true;
                                return bHandled;
                            }
                        }
                    }

                }

                // The legend scroll bars, and then the legend box itself, get the release after
                // the item tests, sharing the same reference flags.
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled);
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled, m_legendBox3D);

            }

            // Annotations are released from the last list entry to the first, matching the press
            // and click order.
            int nAnnotations = m_listAnnotations.Count;
            if (nAnnotations > 0)
            {
                for (int a = nAnnotations - 1; a >= 0; a--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandled, m_listAnnotations[a]);
                }
            }

            foreach (Arction.WinForms.Charting.Titles.AxisTitle3D titleAxisInside in GetAxisTitles(null))
            {
                // Each axis title gets its own handled flag, which is ORed into bHandled
                // afterwards, so every title call starts from false regardless of earlier results.
                bool bHandledTitle = false;
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOverGraph, ref bNotDispose, ref bHandledTitle, titleAxisInside);
                // An axis title that is active after the release stays active only when m_bFixed
                // is set; otherwise the active object is cleared.
                if (m_userInteraction.m_activeInteractiveObject == (object)titleAxisInside)
                {
                    if (titleAxisInside.m_bFixed == false)
                    {
                        m_userInteraction.m_activeInteractiveObject = null;
                    }
                }
                bHandled |= bHandledTitle;
            }

            // The scene hit test casts the pick ray from the truncated pointer position.
            m_mousePositionClient = GetPickRay((new Vector2((float)mousePositionLatestClientMouseMove_x, (float)mousePositionLatestClientMouseMove_y)));

            var interactiveObject = UserInteractiveObjectDeviceMove(eventArguments, m_mousePositionClient) as UserInteractiveObject;

            //Make sure that camera matrixes are updated.
            m_camera.UpdateBuffers();

            // Here the HandleOnEvent return value, not the interaction state, decides whether the
            // scene object handled the release.
            bool bHandledCandidate = false;
            if (interactiveObject != null)
            {
                if (interactiveObject is Arction.WinForms.Charting.Axes.Axis3DBase)
                {
                    bHandledCandidate = (interactiveObject as Arction.WinForms.Charting.Axes.Axis3DBase).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is WallBase)
                {
                    bHandledCandidate = (interactiveObject as WallBase).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is SeriesBase3D)
                {
                    bHandledCandidate = (interactiveObject as SeriesBase3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is MeshModel)
                {
                    bHandledCandidate = (interactiveObject as MeshModel).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is VolumeModel)
                {
                    bHandledCandidate = (interactiveObject as VolumeModel).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is Rectangle3D)
                {
                    bHandledCandidate = (interactiveObject as Rectangle3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }
                else if (interactiveObject is Polygon3D)
                {
                    bHandledCandidate = (interactiveObject as Polygon3D).HandleOnEvent(eventArguments, eventType, m_mousePositionClient, UserInteractiveDeviceEventAction.ButtonReleased);
                }

                if (bHandledCandidate)
                {
                    // If bNotDispose is already false when the scene object reports handling, that
                    // object is put back to Idle at once. It becomes the active object only when
                    // none is set yet. Afterwards bNotDispose is cleared and the release counts as
                    // handled.
                    if (bNotDispose == false)
                    {
                        ViewBase.SetInteractiveObjectToIdle(interactiveObject);
                    }
                    if (m_userInteraction.m_activeInteractiveObject == null)
                    {
                        m_userInteraction.m_activeInteractiveObject = interactiveObject;
                    }
                    bNotDispose = false;
                    bHandled = true;
                }
            }

            // Every intersection after the first in qqfnx has its intersected object set to Idle,
            // and zero or one entry changes nothing. For example, with three entries the objects
            // at indices 1 and 2 are reset and index 0 is left alone.
            int numberOfIntersections = qqfnx.Count;
            if (1 < numberOfIntersections)
            {
                for (int i = 1; i < numberOfIntersections; i++)
                {
                    ViewBase.SetInteractiveObjectToIdle(qqfnx[i].m_oIntersectedObject as UserInteractiveObject);
                }
            }

            // A handled release returns true. Otherwise the result is whether qqfri now differs
            // from its value at entry, which happens only if one of the handlers above changed it.
            if (bHandled)
            {
                return bHandled;
            }
            else
            {
                return !(qqfri == zoomBoxStyleOnStart);
            }
        }
        #endregion
        #region internal override void DeviceButtonUpReset()

        /// <summary>
        /// After the base reset, the queued next button action on the chart's m_view3D becomes the
        /// current one, the queue is set to None, and the secondary button is marked as released.
        /// </summary>
        internal override void DeviceButtonUpReset()
        {
            base.DeviceButtonUpReset();
            m_mChart.m_view3D.m_eUserInteractiveDeviceButtonAction3D = m_mChart.m_view3D.m_eUserInteractiveDeviceButtonAction3D_Next;
            m_mChart.m_view3D.m_eUserInteractiveDeviceButtonAction3D_Next = UserInteractiveDeviceButtonAction3D.None;
            m_mChart.m_view3D.m_bSecondaryButtonDown = false;
        }
        #endregion

        #region private void ZoomAxisOut_Axis3DBase(Axis3DBase axis, double zoomOutFactor)
        /// <summary>
        /// Scales an axis range around its centre: in value space for linear axes and in exponent
        /// space otherwise. A factor above 1 widens the range and a factor below 1 narrows it.
        /// SetRange is called only when an end actually changes.
        /// </summary>
        private void ZoomAxisOut_Axis3DBase(Arction.WinForms.Charting.Axes.Axis3DBase axis, double zoomOutFactor)
        {
            if (axis.m_scaleType == Arction.WinForms.Charting.Axes.AxisScaleType.Linear)
            {
                // Linear case: with minimum 0, maximum 10 and factor 2, the half-range of 5 around
                // centre 5 becomes 10, giving a new range of -5 to 15.
                double range = (axis.m_dMaximum - axis.m_dMinimum) / 2;
                double center = range + axis.m_dMinimum;
                range *= zoomOutFactor;
                double newMinimum = (center) - (range);
                double newMaximum = (center) + (range);

                // Comparing both ends skips SetRange when the range comes out unchanged, for
                // example with factor 1, minimum 0 and maximum 10.
                if ((axis.m_dMinimum != newMinimum) || (axis.m_dMaximum != newMaximum))
                {
                    axis.SetRange(newMinimum, newMaximum);
                }
            }
            else
            {
                // On a logarithmic scale the exponent range keeps its centre fixed and its
                // half-range is scaled by the factor. With base 10, range 10..1000 and factor 2,
                // the exponents 1 and 3 become 0 and 4, giving 1..10000.
                double lowerLog = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                double upperLog = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                // halfLogGrowth is how far each exponent end moves outward. A factor of 1 gives
                // zero growth, and a factor below 1 gives a negative value that pulls both ends
                // inward.
                double halfLogGrowth = (upperLog - lowerLog) / 2 * (zoomOutFactor - 1);
                lowerLog -= halfLogGrowth;
                double newMinimum = Math.Pow(axis.m_dLogBase, lowerLog);

                upperLog += halfLogGrowth;
                double newMaximum = Math.Pow(axis.m_dLogBase, upperLog);

                // A large factor can push the power past the double range, in which case the
                // maximum is held at Double.MaxValue instead of infinity.
                if (Double.IsInfinity(newMaximum))
                {
                    newMaximum = Double.MaxValue;
                }

                // A new minimum below m_dZeroLogClamp is raised to that value, so zooming out
                // never takes the lower end under the clamp.
                if (newMinimum < axis.m_dZeroLogClamp)
                {
                    newMinimum = axis.m_dZeroLogClamp;
                }

                if ((axis.m_dMinimum != newMinimum) || (axis.m_dMaximum != newMaximum))
                {
                    axis.SetRange(newMinimum, newMaximum);
                }
            }
        }
        #endregion

        #region protected override void RaiseCameraViewChangedEvent()
        /// <summary>
        /// Raises camera view changed event.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            // Nothing is raised while qqfny is null; otherwise the chart raises it with the
            // camera, this view and the external context as arguments.
            if (qqfny != null)
            {
                this.m_mChart.RaiseEvent(qqfny, new object[] { m_camera, this, m_contextExternal });
            }
        }
        #endregion
        #region protected override void RaiseDimensionsChangedEvent()
        /// <summary>
        /// Raises dimensions changed event.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            // Dimension changes follow the same pattern: qqfnz is raised with the width, height
            // and depth from m_dimensions, followed by this view and the external context.
            if (qqfnz != null)
            {
                this.m_mChart.RaiseEvent(qqfnz, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_contextExternal });
            }
        }
        #endregion

        #region protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        /// <summary>
        /// Called when user interactive object's device button has been pressed.
        /// </summary>
        /// <param name="eventArguments">Device event arguments.</param>
        /// <param name="eventType">Event type i.e. primary, secondary, tertiary, dimension etc.</param>
        /// <param name="chart">LightningChart object.</param>
        /// <returns>True if state has changed.</returns>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // A press is ignored when either the external context or the chart argument is
            // missing.
            if (m_contextExternal == null || chart == null)
            {
                return false;
            }

            base.DeviceButtonDown(eventArguments, eventType, chart);
            // The pick ray for m_pnMouseDownCoord is stored in qqfrl on every press that passes
            // the guard, before any element is asked, so it is set even when an element consumes
            // the press.
            qqfrl = GetPickRay(new Vector2((float)m_pnMouseDownCoord.X, (float)m_pnMouseDownCoord.Y));
            var bIsOverGraph = !(this.m_bUserInteractiveDeviceIsOverGraph);

            int mousePositionLatestClientMouseMove_x;
            int mousePositionLatestClientMouseMove_y;


            Arction.RenderingDefinitions.Double2 p = m_mChart.mousePositionLatestClientMouseMove;
            mousePositionLatestClientMouseMove_x = (int)p.X;
            mousePositionLatestClientMouseMove_y = (int)p.Y;

            // The chart argument's pointer position is kept unrounded and drives the scene pick
            // ray and the mouse capture below. The truncated values from m_mChart serve the legend
            // test and the pan start.
            Arction.RenderingDefinitions.Double2 chartMousePosition = chart.mousePositionLatestClientMouseMove;

            // Elements are offered the press in the same order as in the click handler;
            // HandleDeviceButtonDownAction returning true for any of them ends the method.
            if (m_mChart.m_title.m_bVisible && m_mChart.m_title.m_bUserInteraction)
            {
                if (this.HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, m_mChart.m_title))
                {
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOverGraph))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOverGraph))
            {
                return true;
            }

            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                if (mousePositionLatestClientMouseMove_x >= m_legendBox3D.m_bounds.X & mousePositionLatestClientMouseMove_x <= m_legendBox3D.m_bounds.Right &&
                    mousePositionLatestClientMouseMove_y >= m_legendBox3D.m_bounds.Y & mousePositionLatestClientMouseMove_y <= m_legendBox3D.m_bounds.Bottom)
                {
                    m_legendBox3D.m_partIdMouse = null;
                    m_legendBox3D.m_series3DUnderMouse = null;

                    List<SeriesBase3D> listSeriesCombined3D = GetAll3DSeries();
                    // These are the same legend item tests as in the click handler. A hit returns
                    // true before the legend scroll bars or the box itself are asked.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            if (series.Action_CheckLegendBoxCheckboxMouse3D
                                (mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, this.m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesCombined3D)
                        {
                            if (series.Action_CheckSeriesObjectsMouse3D
                                (mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, this.m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bIsOverGraph))
                {
                    return true;
                }

                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, m_legendBox3D))
                {
                    return true;
                }
            }

            int nAnnotations = m_listAnnotations.Count;
            if (nAnnotations > 0)
            {
                // Annotations are asked from the end of the list backwards, so the one nearest the
                // end wins.
                for (int a = nAnnotations - 1; a >= 0; a--)
                {
                    Arction.WinForms.Charting.Annotations.Annotation3D annotation = m_listAnnotations[a];

                    if (this.HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, annotation))
                    {
                        return true;
                    }
                }
            }

            foreach (Arction.WinForms.Charting.Titles.AxisTitle3D titleAxis in GetAxisTitles(null))
            {
                if (this.HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, titleAxis))
                {
                    return true;
                }
            }

            // A pick ray is cast at the chart pointer position only when no overlay element took
            // the press; an object found under it is offered the press next.
            m_mousePositionClient = GetPickRay(chartMousePosition.ToVector2());

            var interactiveObject = UserInteractiveObjectDeviceMove(eventArguments, m_mousePositionClient) as UserInteractiveObject;
            if (interactiveObject != null && this.HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, interactiveObject))
            {
                return true;
            }

            // When nothing took the press, the button states select a camera or axis action
            // through the mapping in m_zoomPanOptions.
            bool bLeftMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bMiddleMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool bRightMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            UserInteractiveDeviceButtonAction3D eInteractiveAction = GetUserInteractiveActionAccordingToMouseButton(bLeftMouseDown, bMiddleMouseDown, bRightMouseDown);

            if (eInteractiveAction == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                // Rotation captures the pointer and snapshots the camera as it is at press time:
                // target, eye position, top vector, front plane and the three rotation angles. The
                // press position is rounded to the nearest pixel.
                this.CaptureMouse(chartMousePosition, eventArguments.PointerId);

                m_vPositionClientAtMouseDown = chartMousePosition.ToVector2Rounded(Vector2Rounding.Nearest);
                m_vPanZoomStartCamTarget = new Vector3((float)(m_camera.m_target.m_dX), (float)(m_camera.m_target.m_dY), (float)(m_camera.m_target.m_dZ));
                m_vPanZoomStartCamLocation = m_camera.m_eyePosition;
                m_vPanZoomStartCamTop = m_camera.m_eyeTop;
                m_vPanZoomStartCamFrontPlane = m_camera.m_eyeFrontPlane;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;

                return true;
            }
            else if (eInteractiveAction == UserInteractiveDeviceButtonAction3D.Pan)
            {
                // Free pan starts without consulting the zoom limit option, as do the
                // primary-plane pans below.
                SurePanButtonDown(mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, eInteractiveAction);
                return true;
            }

            // Whether the pointer is over an interactive object of the view is worked out for the
            // chosen action, but only the zoom branch uses the result.
            bool bLimitingPanOrZoomToInsideViewPort = this.IsUserInteractiveDeviceOverInteractiveObject_View3D(eInteractiveAction);
            if (eInteractiveAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                SurePanButtonDown(mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, eInteractiveAction);
                return true;
            }
            else if (eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomXY
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomXZ
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomYZ
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomX
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomY
                || eInteractiveAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // Zoom starts when limiting zoom to the graph is off, or when it is on and the
                // check above succeeded. With the limit on and the check false, the zoom is
                // refused.
                if (!m_zoomPanOptions.m_bLimitZoomInsideGraph || (m_zoomPanOptions.m_bLimitZoomInsideGraph & bLimitingPanOrZoomToInsideViewPort))
                {
                    this.SurePanButtonDown(mousePositionLatestClientMouseMove_x, mousePositionLatestClientMouseMove_y, eInteractiveAction);
                    return true;
                }

                // A refused zoom clears both the current and the queued button action, and the
                // press falls through to return false.
                this.m_eUserInteractiveDeviceButtonAction3D = UserInteractiveDeviceButtonAction3D.None;
                this.m_eUserInteractiveDeviceButtonAction3D_Next = UserInteractiveDeviceButtonAction3D.None;

            }
            // Also reached when no pressed button maps to any of the handled actions.
            return false;
        }
        #endregion

        /// <summary>
        /// Each clause pairs one pressed button with its configured action, because &amp;&amp;
        /// binds tighter than ||. Actions are tried in a fixed order: Rotate, Pan, PanPrimaryXY,
        /// PanPrimaryXZ, PanPrimaryYZ, then ZoomXY, ZoomXZ, ZoomYZ, ZoomX, ZoomY and ZoomZ. The
        /// first action assigned to any pressed button is returned. For example, with left mapped
        /// to ZoomX and right mapped to Pan and both pressed, the result is Pan. None comes back
        /// when no pressed button has one of these actions.
        /// </summary>
        private UserInteractiveDeviceButtonAction3D GetUserInteractiveActionAccordingToMouseButton(bool bLeftMouseDown, bool bMiddleMouseDown, bool bRightMouseDown)
        {
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate))
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan))
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }
            if (bLeftMouseDown && (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ) ||
                bMiddleMouseDown && (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ) ||
                bRightMouseDown && (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }
            return UserInteractiveDeviceButtonAction3D.None;
        }
    }



}
