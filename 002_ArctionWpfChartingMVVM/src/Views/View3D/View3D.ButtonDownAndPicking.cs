/*
 * Handles a pointer button press in the 3D view. The press is offered in a fixed priority order to
 * the chart title, the scrollbars, the legend box, the annotations, the titles of unplaced axes
 * and then the nearest picked scene object; the first handler that returns true consumes it. If
 * none does, the buttons pressed are mapped to a rotate, pan or zoom action that starts a drag.
 * Picking builds a reused list of hit records from mesh models, volume models, series (tested in
 * parallel), walls, axes, rectangles and polygons, then sorts it by distance so the closest hit
 * wins. The fields xmimn, xmimo, xmimp and xmiky are written during the press and read by the
 * helper methods that run later in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.GDIPlus;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using SharpDX;
using System.Threading.Tasks;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Returns true when some element or drag action takes the press, and false when nothing
        /// does. The checks run in priority order, and the first handler that returns true ends the
        /// method, so the elements checked later never see that press.
        /// </summary>
        protected override bool DeviceButtonDown(
         UserInteractiveDeviceEventArgs eventArguments,
         UserInteractiveDeviceEventType eventType,
         LightningChart chart)
        {
            // The method leaves here before the base handler runs, so a null xmhzh or chart leaves
            // every field untouched.
            if (xmhzh is null || chart is null)
            {
                return false;
            }

            // Base.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            // The result is kept in the field xmimn rather than in a local because
            // IsMouseOnGraphDimension later passes it by ref to ixlrr, ixlrs and ixlrt for its
            // plane tests.
            this.xmimn = krkfm(new Vector2((float) m_pnMouseDownCoord.X, (float) m_pnMouseDownCoord.Y));
            // This inverted flag is passed unchanged to every HandleDeviceButtonDownAction call
            // below.
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;


            // Act.
            int xMousePos = (int) this.xmhzi.rdxmb.X;
            // Both coordinates are truncated toward zero, so a position of 120.7 becomes 120. They
            // are used for the legend bounds test and as the start point of pan and zoom.
            int yMousePos = (int) this.xmhzi.rdxmb.Y;

            // Title.
            if (this.xmhzi.m_title.m_bVisible && this.xmhzi.m_title.m_bUserInteraction)
            {
                // The title is checked first, so a press on it never reaches the scrollbars, the
                // legend or the scene below it.
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, this.xmhzi.m_title))
                    return true;
            }

            // Scrollbars:
            // Check horizontal scrollbars
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
                return true;
            // Check vertical scrollbars
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
                return true;

            // This is declared here but only assigned in the annotations step.
            int iAnnotationsCount;
            // The legend takes part only when it exists, is visible and has user interaction
            // enabled.
            if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction)
            {
                // The bounds test is inclusive on all four edges, so a pointer exactly on Right or
                // Bottom still counts as inside.
                if (xMousePos >= this.m_legendBox3D.xmicn.X && xMousePos <= this.m_legendBox3D.xmicn.Right &&
                  yMousePos >= this.m_legendBox3D.xmicn.Y && yMousePos <= this.m_legendBox3D.xmicn.Bottom)
                {
                    // Both fields are cleared before any series gets its turn, so values left over
                    // from an earlier press cannot carry over.
                    this.m_legendBox3D.xmics = null;
                    this.m_legendBox3D.xmicr = null;
                    // Each series in turn gets the press, and the first series that returns true
                    // consumes it.
                    List<Series3D.SeriesBase3D> seriesList = this.GetAll3DSeries();
                    // The checkbox setting decides which series method gets the press: capty when
                    // checkboxes are shown, captz otherwise.
                    if (this.m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (Series3D.SeriesBase3D series3D in seriesList)
                        {
                            if (series3D.capty(xMousePos, yMousePos, this.m_legendBox3D, this))
                                return true;
                        }
                    }
                    else
                    {
                        foreach (Series3D.SeriesBase3D series3D in seriesList)
                        {
                            if (series3D.captz(xMousePos, yMousePos, this.m_legendBox3D, this))
                                return true;
                        }
                    };
                }

                // This call and the next one sit outside the bounds test above, so the legend's
                // scrollbars and the legend itself still get the press when the pointer is outside
                // xmicn.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, bIsOutsideGraphArea))
                    return true;
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, this.m_legendBox3D))
                    return true;
            }

            // Annotations.
            iAnnotationsCount = this.m_listAnnotations.Count;
            // The empty case is skipped; the loop below would do nothing for it anyway.
            if (iAnnotationsCount > 0)
            {
                // The loop runs from the end of the list to the start, so the annotation stored
                // last gets the first chance to take the press.
                for (int i = iAnnotationsCount - 1; 0 <= i; i += -1)
                {
                    Annotation3D annotation = this.m_listAnnotations[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, annotation))
                        return true;
                }
            }

            // Axis title for custom unplaced axes.
            foreach (AxisTitle3D title in ixlrm(null))
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, title))
                    return true;
            }

            // The pick input is built from the current pointer position chart.rdxmb, not from the
            // mouse-down coordinate used for xmimn. It is stored in xmiky because
            // HandleDeviceButtonDownAction passes that field on to axes, rectangles and polygons.
            this.xmiky = krkfm(ExtensionsClass.jdpdk(chart.rdxmb));
            // The "as" cast turns a nearest hit that is not a UserInteractiveObject into null.
            // Such a press then falls through to the drag handling below, as it does when nothing
            // was hit.
            UserInteractiveObject objectPicked = PickObject(eventArguments, xmiky) as UserInteractiveObject;
            if (objectPicked != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, objectPicked))
                    return true;
            }

            // Chart drag.
            bool isLeftBtnPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool isMiddleBtnPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool isRightBtnPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // When several buttons are pressed at once, the action found first in
            // UserInteractiveActionUsed's fixed order wins.
            UserInteractiveDeviceButtonAction3D actionType = UserInteractiveActionUsed(isLeftBtnPressed, isMiddleBtnPressed, isRightBtnPressed);
            // Rotate calls krkez with the pointer position and id, then stores the camera state as
            // it is at press time before it consumes the press.
            if (actionType == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                krkez(chart.rdxmb, eventArguments.PointerId);
                this.xmind = ExtensionsClass.jdpdj(chart.rdxmb, ryebb.kgcqw);

                // The camera target stores doubles in m_dX, m_dY and m_dZ, so each component is
                // cast to float to build the Vector3.
                this.m_vPanZoomStartCamTarget = new Vector3((float) this.m_camera.m_target.m_dX, (float) this.m_camera.m_target.m_dY, (float) this.m_camera.m_target.m_dZ);
                this.m_vPanZoomStartCamLocation = this.m_camera.xmijf;
                this.xming = this.m_camera.xmijd;
                this.xminh = this.m_camera.xmijg;

                // The three rotation angles are stored as they are at the moment of the press.
                this.m_dCamRotationXOnStart = this.m_camera.m_dRotationX;
                this.m_dCamRotationYOnStart = this.m_camera.m_dRotationY;
                this.m_dCamRotationZOnStart = this.m_camera.m_dRotationZ;

                return true;
            }
            else if (actionType == UserInteractiveDeviceButtonAction3D.Pan)
            {
                // Free pan starts at once at the truncated pointer position, with no check against
                // the graph bounds.
                this.krkgi(xMousePos, yMousePos, actionType);
                return true;
            }
            else
            {
                // This runs for every action other than Rotate and Pan, including the PanPrimary
                // actions that ignore its result. The call writes xmimo and, for single-axis
                // zooms, xmimp.
                bool isMouseOnGraphDimension = IsMouseOnGraphDimension(actionType);
                // Panning along a primary plane starts whether or not the pointer lies over the
                // graph.
                if (actionType == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || actionType == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || actionType == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                {
                    this.krkgi(xMousePos, yMousePos, actionType);
                    return true;
                }
                //zoom
                else if (actionType == UserInteractiveDeviceButtonAction3D.ZoomXY || actionType == UserInteractiveDeviceButtonAction3D.ZoomXZ || actionType == UserInteractiveDeviceButtonAction3D.ZoomYZ || actionType == UserInteractiveDeviceButtonAction3D.ZoomX || actionType == UserInteractiveDeviceButtonAction3D.ZoomY || actionType == UserInteractiveDeviceButtonAction3D.ZoomZ)
                {
                    // A zoom starts when the limit is off. When the limit is on, it starts only if
                    // the pointer is over the graph: limit on and pointer over the graph starts
                    // the zoom, while limit on and pointer off the graph falls through to the
                    // reset.
                    if (!m_zoomPanOptions.m_bLimitZoomInsideGraph ||
                      (m_zoomPanOptions.m_bLimitZoomInsideGraph & isMouseOnGraphDimension))
                    {
                        this.krkgi(xMousePos, yMousePos, actionType);
                        return true;
                    }
                    // When a zoom is refused, both xmine and xminf are set to None, and the method
                    // then returns false.
                    this.xmine = this.xminf = UserInteractiveDeviceButtonAction3D.None;
                }
            }
            // This is reached for the None action and for a refused zoom.
            return false;
        }
        /// <summary>
        /// Maps the pressed buttons to one action through the per-button settings in
        /// m_zoomPanOptions. Actions are tested in a fixed order: Rotate, Pan, PanPrimaryXY, XZ,
        /// YZ, ZoomXY, XZ, YZ, ZoomX, Y, Z. For example, with left mapped to ZoomX, right mapped to
        /// Pan and both pressed, the result is Pan.
        /// </summary>
        UserInteractiveDeviceButtonAction3D UserInteractiveActionUsed(bool leftPressed, bool middlePressed, bool rightPressed)
        {
            // Since && binds tighter than ||, each clause pairs one pressed button with that
            // button's own setting.
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan)
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }
            if (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ || middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ || rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }
            // This is reached when no pressed button is mapped to any listed action, including the
            // case where no button is pressed at all.
            return UserInteractiveDeviceButtonAction3D.None;
        }
        /// <summary>
        /// Returns true when the point written to xmimo by ixlrr, ixlrs or ixlrt falls inside the
        /// graph box. The XY actions use ixlrr and test X and Y, the XZ actions use ixlrs and test
        /// X and Z, and the YZ actions use ixlrt and test Y and Z. An action not listed here
        /// returns false without touching xmimp.
        /// </summary>
        bool IsMouseOnGraphDimension(UserInteractiveDeviceButtonAction3D action)
        {
            if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                if (ixlrr(ref this.xmimn, out this.xmimo))
                {
                    // The bounds are centred on zero and inclusive. For example, a width of 100
                    // allows X from -50 to 50.
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                if (ixlrs(ref this.xmimn, out this.xmimo))
                {
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -z <= this.xmimo.Z && this.xmimo.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                if (ixlrt(ref this.xmimn, out this.xmimo))
                {
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-y <= this.xmimo.Y && this.xmimo.Y <= y && -z <= this.xmimo.Z && this.xmimo.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // ZoomX tries the XZ plane first and then the XY plane. xmimp names the last plane
                // whose intersection call succeeded, and it stays None when neither call succeeds.
                this.xmimp = UserInteractiveDeviceButtonAction3D.None;
                if (ixlrs(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -z <= this.xmimo.Z && this.xmimo.Z <= z)
                    {
                        return true;
                    }
                    // The XY plane is still tried when the XZ intersection exists but lands
                    // outside the box. If this call fails, xmimp keeps ZoomXZ while the method
                    // returns false.
                    if (ixlrr(ref this.xmimn, out this.xmimo))
                    {
                        this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomXY;
                        float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                        if (-x <= this.xmimo.X && this.xmimo.X <= x && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (ixlrr(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // ZoomY tries the XY plane first and then the YZ plane, recording each plane in
                // xmimp in the same way as ZoomX.
                this.xmimp = UserInteractiveDeviceButtonAction3D.None;
                if (ixlrr(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                    {
                        return true;
                    }
                    // A successful call here overwrites xmimo, so the XY point tested above is
                    // lost.
                    if (ixlrt(ref this.xmimn, out this.xmimo))
                    {
                        this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                        if (-z <= this.xmimo.Z && this.xmimo.Z <= z && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (ixlrt(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-z <= this.xmimo.Z && this.xmimo.Z <= z && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                    {

                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // ZoomZ tries the XZ plane first and then the YZ plane, with the same xmimp
                // bookkeeping as ZoomX.
                this.xmimp = UserInteractiveDeviceButtonAction3D.None;
                if (ixlrs(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float x = (float) (this.m_dimensions.m_dWidth / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-x <= this.xmimo.X && this.xmimo.X <= x && -z <= this.xmimo.Z && this.xmimo.Z <= z)
                    {
                        return true;
                    }
                    if (ixlrt(ref this.xmimn, out this.xmimo))
                    {
                        this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                        if (-z <= this.xmimo.Z && this.xmimo.Z <= z && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (ixlrt(ref this.xmimn, out this.xmimo))
                {
                    this.xmimp = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                    float y = (float) (this.m_dimensions.m_dHeight / 2.0);
                    float z = (float) (this.m_dimensions.m_dDepth / 2.0);
                    if (-z <= this.xmimo.Z && this.xmimo.Z <= z && -y <= this.xmimo.Y && this.xmimo.Y <= y)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Handles clicking on a 3d axis.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction
          (UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Axes, rectangles and polygons each get the press through their own method, together
            // with xmiky and ryeax.wrncf. Any other item type goes to the base implementation.
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).mkkfd(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.xmiky, ryeax.wrncf);

                // An item takes the press only if its xmhzw is nonzero and xmidx.hqqbf is still
                // empty, so the first item to take it during a press keeps it. The object
                // previously held in xmidz is passed to SetInteractiveObjectToIdle before xmidz is
                // replaced.
                if (item.xmhzw != 0 && this.xmidx.hqqbf is null)
                {
                    this.xmidx.hqqbf = item;
                    if (this.xmidz != item)
                        SetInteractiveObjectToIdle(this.xmidz as UserInteractiveObject);
                    this.xmidz = item;
                    return true;
                }
                return false;
            }
            else if (item is Rectangle3D)
            {
                (item as Rectangle3D).ttswl(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.xmiky, ryeax.wrncf);

                // This follows the same rule as for axes: take the press only if nothing holds
                // hqqbf yet, and idle the previous xmidz when it is a different object.
                if (item.xmhzw != 0 && this.xmidx.hqqbf is null)
                {
                    this.xmidx.hqqbf = item;
                    if (this.xmidz != item)
                        SetInteractiveObjectToIdle(this.xmidz as UserInteractiveObject);
                    this.xmidz = item;
                    return true;
                }
                return false;
            }
            else if (item is Polygon3D)
            {
                (item as Polygon3D).ttswl(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.xmiky, ryeax.wrncf);

                // This follows the same take-the-press rule as for axes and rectangles.
                if (item.xmhzw != 0 && this.xmidx.hqqbf is null)
                {
                    this.xmidx.hqqbf = item;
                    if (this.xmidz != item)
                        SetInteractiveObjectToIdle(this.xmidz as UserInteractiveObject);
                    this.xmidz = item;
                    return true;
                }
                return false;
            }
            // Every type other than the three above is handled by the base class.
            return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }
        /// <summary>
        /// Hit-tests every pickable scene object against the pointer and the given ray. It returns
        /// the target of the hit with the smallest distance, or null when nothing is hit.
        /// </summary>
        object PickObject(UserInteractiveDeviceEventArgs eventArgs, Ray ray)
        {
            object obj = null;

            List<Series3D.SeriesBase3D> all3DSeries = this.GetAll3DSeries();

            // The hit list is created once, with a capacity of 10, and cleared on later calls, so
            // no hits from an earlier press remain. After the method returns, it still holds this
            // press's hits, sorted.
            if (this.xmiiz is null)
            {
                this.xmiiz = new List<ryece>(10);
            }
            else
            {
                this.xmiiz.Clear();
            }

            // These coordinates are truncated the same way as in DeviceButtonDown.
            var dPos = this.xmhzi.rdxmb;
            int x = (int) dPos.X;
            int y = (int) dPos.Y;

            // Every hit test below writes its distance into this one shared variable, and the
            // value is copied into a hit record right away.
            float fSel = 0.0f;

            // Hit test model objects.
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel item in this.m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                {
                    // Unlike the other collections here, mesh models also need m_bUserInteraction
                    // before a hit is recorded.
                    if (item.m_bVisible && item.iwwdt(x, y, ray, out fSel))
                    {
                        if (item.m_bUserInteraction)
                        {
                            ryece data = CreateHitData(eventArgs, fSel, item);
                            this.xmiiz.Add(data);
                        }
                    }
                }
            }

            // Hit test volume models.
            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel item in this.m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                {
                    // Volume models are recorded whenever they are visible and hit.
                    if (item.m_bVisible && item.xyunn(x, y, ray, out fSel))
                    {
                        ryece data = CreateHitData(eventArgs, fSel, item);
                        this.xmiiz.Add(data);
                    }
                }
            }

            // Hit test 3d series.
            HitTestSeries(all3DSeries, xmiiz, x, y, ray, eventArgs);

            // Hit test walls.
            foreach (WallBase wall in this.GetWalls())
            {
                // A visible wall that is hit is recorded only when spcde returns false for the
                // camera's xmijf.
                if (wall.m_bVisible && wall.spcdd(x, y, ray, out fSel))
                {
                    if (!wall.spcde(m_camera.xmijf))
                    {
                        ryece data = CreateHitData(eventArgs, fSel, wall);
                        this.xmiiz.Add(data);
                    }
                }
            }

            // Hit test axes.
            foreach (Axis3DBase axis in this.GetAxes())
            {
                Axis3DBase.jvjjy spec = Axis3DBase.jvjjy.rpkax;
                if (axis.m_bVisible)
                {
                    bool bCanPick = false;
                    // The axis is first tested with mkkfh, which takes the pixel position and the
                    // ray. If that misses, mkkfi is tried with the ray alone; either success
                    // supplies the distance.
                    if (axis.mkkfh(x, y, ray, out fSel, out spec))
                    {
                        bCanPick = true;
                    }
                    else if (axis.mkkfi(ray, out fSel))
                    {
                        bCanPick = true;
                    }
                    if (bCanPick)
                    {
                        ryece data = CreateHitData(eventArgs, fSel, axis);
                        this.xmiiz.Add(data);
                    }
                }
            }

            // Hit test rectangles.
            if (this.m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in this.m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    // Rectangles are recorded whenever they are visible and hit.
                    if (rectangle.m_bVisible && rectangle.ttsvz(x, y, ray, out fSel))
                    {
                        ryece data = CreateHitData(eventArgs, fSel, rectangle);
                        this.xmiiz.Add(data);
                    }
                }

            }

            // Hit test polygons.
            if (this.m_listPolygons != null)
            {
                foreach (Polygon3D polygon in this.m_listPolygons ?? Enumerable.Empty<Polygon3D>())
                {
                    Vector3 v3PointOut;
                    // The intersection point returned in v3PointOut is not used; only the distance
                    // is kept.
                    if (polygon.m_bVisible && polygon.exycn(x, y, ray, out fSel, out v3PointOut))
                    {
                        ryece data = CreateHitData(eventArgs, fSel, polygon);
                        this.xmiiz.Add(data);
                    }
                }

            }
            // The sort puts the shortest distance first. List.Sort is not stable, so among equal
            // distances the winner does not depend on the order the hits were added.
            System.Comparison<ryece> comparison = new System.Comparison<ryece>(CompareHitDistance);
            this.xmiiz.Sort(comparison);

            if (0 < this.xmiiz.Count)
            {
                // The nearest hit supplies the picked object.
                obj = this.xmiiz[0].tkdvm;
            }
            else
            {
                obj = null;
            }

            return obj;
        }

        /// <summary>
        /// Hit-tests each series in parallel, using ryedd.jsskx as the loop options, and appends
        /// each accepted hit to the list it is given. Adds to the list are serialized through a
        /// lock object created for each call, because List&lt;T&gt; does not support concurrent
        /// writers. Hits arrive in no fixed order, which is why PickObject sorts afterwards.
        /// </summary>
        internal void HitTestSeries(List<Series3D.SeriesBase3D> seriesList, List<ryece> hits, int x, int y, Ray ray, UserInteractiveDeviceEventArgs eventArgs)
        {
            object @lock = new object();

            Parallel.ForEach(seriesList, ryedd.jsskx, iterator2);

            void iterator2(Series3D.SeriesBase3D series)
            {
                // A hidden series is skipped before all three of its calls, including the two zone
                // calls at the end.
                if (!series.m_bVisible)
                    return;

                if (series.ttddo(eventArgs, x, y, ray, out var selectedDistance))
                {
                    // A series hit is recorded only when the pointer also lies inside the chart's
                    // viewport.
                    if (UserInteractiveUtilityMethods.IsXYInsideGraph(x, y, chartRenderTargetTransform.ViewPort))
                    {
                        ryece data = CreateHitData(eventArgs, selectedDistance, series);
                        lock (@lock)
                        {
                            hits.Add(data);
                        }
                    }
                }

                // This call and the next run for every visible series, hit or not. Each overwrites
                // selectedDistance, and the value they write is not used afterwards.
                series.ttdmi(eventArgs, x, y, ray, out selectedDistance); //highlight zone

                series.ttdoa(eventArgs, x, y, ray, out selectedDistance); //focus zone
            }
        }


        /// <summary>
        /// Builds a hit record that holds the target, its distance and the event's ButtonsState.
        /// </summary>
        internal static ryece CreateHitData(UserInteractiveDeviceEventArgs eventArgs, float distance, object target)
        {
            ryece inner = (new ryece(){
                tkdvm = target,
                tkdvn = distance,
                tkdvo = eventArgs.ButtonsState
             });
            return inner;
        }
        /// <summary>
        /// Orders hits by ascending distance, for use with List.Sort. For example, 2.5 against 4.0
        /// gives -1, equal distances give 0, and 4.0 against 2.5 gives 1.
        /// </summary>
        internal static int CompareHitDistance(ryece first, ryece second)
        {
            if (first.tkdvn < second.tkdvn)
            {
                return -1;
            }
            if (first.tkdvn == second.tkdvn)
            {
                return 0;
            }
            return 1;
        }
    }
}
