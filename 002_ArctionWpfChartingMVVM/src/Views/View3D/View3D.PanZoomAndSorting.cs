/*
 * Handles interactive panning and zoom-box feedback for the 3D view. It also releases fill
 * textures held by axes, annotations, rectangles, series and mesh models, runs a sorted render
 * pass with alpha blending, and reacts to resizing. Pan and zoom read state captured when the drag
 * began: xmine selects the action, xmiky is the ray tested against the box walls, xmimo is the
 * reference point, and the m_rangePanOrZoomStart fields hold the starting axis ranges. Each
 * wall-plane helper picks whichever of two opposite walls passes the angle test against
 * xmimn.Direction, so the pointer is projected onto that wall. Zoom feedback fills the corners
 * xmiml and xmimm and has the rendering engine rebuild the box tube into xmimi and xmimj.
 */
using System;
using System.Collections.Generic;
using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region Mouse panning and zooming
        /// <summary>
        /// krkgj applies one pan step. Every result is built from the state stored at drag start
        /// plus the current offset or intersection, never from the previous step. So calling it
        /// repeatedly with growing offsets gives the same end state as a single call with the final
        /// offset.
        /// </summary>
        internal override void krkgj(Vector3 offset, int x, int y)
        {
            // Clears the zoom box style so no zoom box stays visible while a pan is in progress.
            xmimk = Arction.RenderingDefinitions.ZoomBoxStyle.None;

            var action = xmine;
            switch (action)
            {
                // Plain Pan moves the camera target and leaves axis ranges alone: with a start
                // target of (0,0,0) and an offset of (10,0,-5), the target becomes (10,0,-5).
                case UserInteractiveDeviceButtonAction3D.Pan:
                    {
                        Vector3 positionNow = m_vPanZoomStartCamTarget + offset;
                        m_camera.m_target.SetValues(positionNow.X, positionNow.Y, positionNow.Z);
                    }
                    break;

                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    {
                        Vector3 xaxesOutOfMove;
                        // When the ray does not hit the chosen wall, this step is skipped and the
                        // axes keep the ranges set by the last successful step.
                        if (!IntersectXZPlane(ref xmiky, out xaxesOutOfMove))
                            break;

                        // On a linear axis, the reference X and the current X are both converted
                        // to axis values with mkkeu over the width, and both start limits shift by
                        // their difference. Example: a start range of 0..100 where the reference
                        // maps to 40 and the current point to 30 gives a dragged amount of 10 and
                        // a range of 10..110. The range therefore moves opposite to the pointer,
                        // so the data follows it.
                        if (this.m_XAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double xaxesAtMouseDown = m_XAxisPrimary3D.mkkeu(xmimo.X, m_dimensions.m_dWidth);

                            double xaxesOutOfNow = this.m_XAxisPrimary3D.mkkeu(xaxesOutOfMove.X, m_dimensions.m_dWidth);

                            double dXDraggedAmount = xaxesAtMouseDown - xaxesOutOfNow;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dXDraggedAmount, m_rangePanOrZoomStartAMax + dXDraggedAmount);
                        }
                        else
                        {
                            // On a log axis, each start limit is mapped to model space with mkkew,
                            // shifted by offset.X there, and mapped back with mkkeu. Shifting in
                            // model space keeps the visible span in decades unchanged.
                            double dimension = m_dimensions.m_dWidth;
                            double min = m_XAxisPrimary3D.mkkeu(m_XAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMin, dimension) + offset.X, dimension);
                            double max = m_XAxisPrimary3D.mkkeu(m_XAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMax, dimension) + offset.X, dimension);
                            // A log axis cannot take an infinite or too-small minimum, so min is
                            // raised to m_dZeroLogClamp. An infinite max is replaced by
                            // double.MaxValue so SetRange gets finite limits.
                            if (double.IsInfinity(min) || min < m_XAxisPrimary3D.m_dZeroLogClamp)
                                min = m_XAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_XAxisPrimary3D.SetRange(min, max);
                        }

                        // Z is handled like X but over the depth, and uses the second (B) pair of
                        // start limits.
                        if (m_ZAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double xaxesAtMouseDown = m_ZAxisPrimary3D.mkkeu(xmimo.Z, m_dimensions.m_dDepth);

                            double xaxesOutOfNow = this.m_ZAxisPrimary3D.mkkeu(xaxesOutOfMove.Z, m_dimensions.m_dDepth);

                            double dZDraggedAmount = xaxesAtMouseDown - xaxesOutOfNow;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dZDraggedAmount, m_rangePanOrZoomStartBMax + dZDraggedAmount);
                        }
                        else
                        {
                            double dimension = m_dimensions.m_dDepth;
                            double min = m_ZAxisPrimary3D.mkkeu(m_ZAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMin, dimension) + offset.Z, dimension);
                            double max = m_ZAxisPrimary3D.mkkeu(m_ZAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMax, dimension) + offset.Z, dimension);
                            if (double.IsInfinity(min) || min < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                min = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_ZAxisPrimary3D.SetRange(min, max);
                        }
                    }
                    break;

                // For XY panning the X axis uses the A start limits over the width and the Y axis
                // uses the B limits over the height.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    {
                        Vector3 xaxesOutOfMove;
                        if (!IntersectXYPlane(ref xmiky, out xaxesOutOfMove))
                            break;

                        if (this.m_XAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double xaxesAtMouseDown = m_XAxisPrimary3D.mkkeu(xmimo.X, m_dimensions.m_dWidth);

                            double xaxesOutOfNow = this.m_XAxisPrimary3D.mkkeu(xaxesOutOfMove.X, m_dimensions.m_dWidth);

                            double dXDraggedAmount = xaxesAtMouseDown - xaxesOutOfNow;
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dXDraggedAmount, m_rangePanOrZoomStartAMax + dXDraggedAmount);
                        }
                        else
                        {
                            double dimension = m_dimensions.m_dWidth;
                            double min = m_XAxisPrimary3D.mkkeu(m_XAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMin, dimension) + offset.X, dimension);
                            double max = m_XAxisPrimary3D.mkkeu(m_XAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMax, dimension) + offset.X, dimension);
                            if (double.IsInfinity(min) || min < m_XAxisPrimary3D.m_dZeroLogClamp)
                                min = m_XAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_XAxisPrimary3D.SetRange(min, max);
                        }

                        // The Y axis follows the same linear and log rules as X, measured over the
                        // height.
                        if (m_YAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double xaxesAtMouseDown = m_YAxisPrimary3D.mkkeu(xmimo.Y, m_dimensions.m_dHeight);

                            double xaxesOutOfNow = this.m_YAxisPrimary3D.mkkeu(xaxesOutOfMove.Y, m_dimensions.m_dHeight);

                            double dYDraggedAmount = xaxesAtMouseDown - xaxesOutOfNow;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dYDraggedAmount, m_rangePanOrZoomStartBMax + dYDraggedAmount);
                        }
                        else
                        {
                            double dimension = m_dimensions.m_dHeight;
                            double min = m_YAxisPrimary3D.mkkeu(m_YAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMin, dimension) + offset.Y, dimension);
                            double max = m_YAxisPrimary3D.mkkeu(m_YAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMax, dimension) + offset.Y, dimension);
                            if (double.IsInfinity(min) || min < m_YAxisPrimary3D.m_dZeroLogClamp)
                                min = m_YAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_YAxisPrimary3D.SetRange(min, max);
                        }
                    }
                    break;

                // In YZ panning, Y takes the A start limits and Z the B limits. A always belongs
                // to the first axis named by the action and B to the second.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    {
                        Vector3 yaxesOutOfMove;
                        if (!IntersectYZPlane(ref xmiky, out yaxesOutOfMove))
                            break;

                        if (this.m_YAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double yaxesAtMouseDown = m_YAxisPrimary3D.mkkeu(xmimo.Y, m_dimensions.m_dHeight);

                            double yaxesOutOfNow = this.m_YAxisPrimary3D.mkkeu(yaxesOutOfMove.Y, m_dimensions.m_dHeight);

                            double dYDraggedAmount = yaxesAtMouseDown - yaxesOutOfNow;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dYDraggedAmount, m_rangePanOrZoomStartAMax + dYDraggedAmount);
                        }
                        else
                        {
                            double dimension = m_dimensions.m_dHeight;
                            double min = m_YAxisPrimary3D.mkkeu(m_YAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMin, dimension) + offset.Y, dimension);
                            double max = m_YAxisPrimary3D.mkkeu(m_YAxisPrimary3D.mkkew(m_rangePanOrZoomStartAMax, dimension) + offset.Y, dimension);
                            if (double.IsInfinity(min) || min < m_YAxisPrimary3D.m_dZeroLogClamp)
                                min = m_YAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_YAxisPrimary3D.SetRange(min, max);
                        }

                        if (m_ZAxisPrimary3D.m_scaleType == ViewXY.LogScaleType.Linear)
                        {
                            double xaxesAtMouseDown = m_ZAxisPrimary3D.mkkeu(xmimo.Z, m_dimensions.m_dDepth);

                            double xaxesOutOfNow = this.m_ZAxisPrimary3D.mkkeu(yaxesOutOfMove.Z, m_dimensions.m_dDepth);

                            double dZDraggedAmount = xaxesAtMouseDown - xaxesOutOfNow;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dZDraggedAmount, m_rangePanOrZoomStartBMax + dZDraggedAmount);
                        }
                        else
                        {
                            double dimension = m_dimensions.m_dDepth;
                            double min = m_ZAxisPrimary3D.mkkeu(m_ZAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMin, dimension) + offset.Z, dimension);
                            double max = m_ZAxisPrimary3D.mkkeu(m_ZAxisPrimary3D.mkkew(m_rangePanOrZoomStartBMax, dimension) + offset.Z, dimension);
                            if (double.IsInfinity(min) || min < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                min = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            if (double.IsInfinity(max))
                                max = double.MaxValue;
                            m_ZAxisPrimary3D.SetRange(min, max);
                        }
                    }
                    break;

                // None and Rotate change nothing here, so the zoom box style cleared above is the
                // only effect.
                case UserInteractiveDeviceButtonAction3D.None:
                    break;
                case UserInteractiveDeviceButtonAction3D.Rotate:
                    break;
            }
        }

        /// <summary>
        /// krkgk updates the zoom box while dragging. x and y are compared with m_pnMouseDownCoord
        /// to decide the zoom direction and whether the drag is large enough, while the 3D corners
        /// come from the ray intersection.
        /// </summary>
        internal override void krkgk(int x, int y)
        {
            this.xmimk = Arction.RenderingDefinitions.ZoomBoxStyle.None;

            // A right-to-left drag with RightToLeftZoomAction3D.None stops here, leaving the style
            // at None so no box is drawn.
            if (x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == Arction.Wpf.ChartingMVVM.Views.View3D.RightToLeftZoomAction3D.None)
                return;

            // Half dimensions give the walls of the model box, which spans -w/2..w/2, -h/2..h/2
            // and -d/2..d/2 around the origin, matching the planes used by the intersection
            // helpers.
            float boundX = (float)(m_dimensions.m_dWidth / 2);
            float boundY = (float)(m_dimensions.m_dHeight / 2);
            float boundZ = (float)(m_dimensions.m_dDepth / 2);

            // XY is the default cross plane. Each case that projects onto another wall overrides
            // it.
            Arction.RenderingDefinitions.Plane3D crossPlane = Arction.RenderingDefinitions.Plane3D.XY;

            // Both pixel deltas must reach the threshold. With a threshold of (4,4), a drag of 10
            // px across and 2 px down returns here, leaving the box style None.
            if (m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                int deltaX = Math.Abs(m_pnMouseDownCoord.X - x);
                int deltaY = Math.Abs(m_pnMouseDownCoord.Y - y);

                if (deltaX < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                || deltaY < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                    return;
            }

            switch (xmine)
            {
                // ZoomXY projects onto an XY wall and sets the full depth -boundZ..boundZ. X and Y
                // come from the reference point and the current point.
                case UserInteractiveDeviceButtonAction3D.ZoomXY:
                    {
                        Vector3 position;
                        if (!IntersectXYPlane(ref xmiky, out position))
                            return;

                        xmiml.Z = -boundZ;
                        xmimm.Z = boundZ;

                        // With m_bLimitZoomInsideGraph set, the point is clamped to the box. With
                        // a width of 200, boundX is 100, so an X of 130 becomes 100.
                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.X < -boundX) position.X = -boundX;
                            if (boundX < position.X) position.X = boundX;

                            if (position.Y < -boundY) position.Y = -boundY;
                            if (boundY < position.Y) position.Y = boundY;
                        }

                        // Corners are ordered by X so that xmiml holds the smaller X. Each Y stays
                        // with its own X, so Y is not sorted separately.
                        if (xmimo.X < position.X)
                        {
                            xmiml.X = xmimo.X;
                            xmiml.Y = xmimo.Y;
                            xmimm.X = position.X;
                            xmimm.Y = position.Y;
                        }
                        else
                        {
                            xmiml.X = position.X;
                            xmiml.Y = position.Y;
                            xmimm.X = xmimo.X;
                            xmimm.Y = xmimo.Y;
                        }

                    }
                    break;

                case UserInteractiveDeviceButtonAction3D.ZoomXZ:
                    {
                        crossPlane = Arction.RenderingDefinitions.Plane3D.XZ;

                        Vector3 position;
                        if (!IntersectXZPlane(ref xmiky, out position))
                            return;

                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.X < -boundX) position.X = -boundX;
                            if (boundX < position.X) position.X = boundX;

                            if (position.Z < -boundZ) position.Z = -boundZ;
                            if (boundZ < position.Z) position.Z = boundZ;
                        }

                        // The XZ box spans the full height, with xmiml on the +Y side and xmimm on
                        // the -Y side.
                        xmiml.Y = boundY;
                        xmimm.Y = -boundY;

                        // Same X ordering as for XY, with Z travelling together with its X.
                        if (xmimo.X < position.X)
                        {
                            xmiml.X = xmimo.X;
                            xmiml.Z = xmimo.Z;
                            xmimm.X = position.X;
                            xmimm.Z = position.Z;
                        }
                        else
                        {
                            xmiml.X = position.X;
                            xmiml.Z = position.Z;
                            xmimm.X = xmimo.X;
                            xmimm.Z = xmimo.Z;
                        }


                    }
                    break;

                case UserInteractiveDeviceButtonAction3D.ZoomYZ:
                    {
                        crossPlane = Arction.RenderingDefinitions.Plane3D.YZ;

                        Vector3 position;
                        if (!IntersectYZPlane(ref xmiky, out position))
                            return;

                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.Y < -boundY) position.Y = -boundY;
                            if (boundY < position.Y) position.Y = boundY;

                            if (position.Z < -boundZ) position.Z = -boundZ;
                            if (boundZ < position.Z) position.Z = boundZ;
                        }

                        // The YZ box spans the full width. Here xmiml receives the larger Y
                        // together with that point's Z, and xmimm receives the smaller Y.
                        xmiml.X = -boundX;
                        xmimm.X = boundX;

                        if (xmimo.Y < position.Y)
                        {
                            xmiml.Y = position.Y;
                            xmiml.Z = position.Z;
                            xmimm.Y = xmimo.Y;
                            xmimm.Z = xmimo.Z;
                        }
                        else
                        {
                            xmiml.Y = xmimo.Y;
                            xmiml.Z = xmimo.Z;
                            xmimm.Y = position.Y;
                            xmimm.Z = position.Z;
                        }
                    }
                    break;

                // ZoomX takes its wall from xmimp, which must be ZoomXZ or ZoomXY. If xmimp is
                // anything else, or the ray misses that wall, nothing is drawn. Only X is dragged,
                // and Y and Z cover the whole box.
                case UserInteractiveDeviceButtonAction3D.ZoomX:
                    {
                        Vector3 position;

                        if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.XZ;
                        else if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.XY;
                        else
                            return;

                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.X < -boundX) position.X = -boundX;
                            if (boundX < position.X) position.X = boundX;
                        }

                        // Sorts the two X values so xmiml.X never exceeds xmimm.X.
                        if (xmimo.X < position.X)
                        {
                            xmiml.X = xmimo.X;
                            xmimm.X = position.X;
                        }
                        else
                        {
                            xmiml.X = position.X;
                            xmimm.X = xmimo.X;
                        }

                        xmiml.Y = boundY;
                        xmiml.Z = -boundZ;
                        xmimm.Y = -boundY;
                        xmimm.Z = boundZ;
                    }
                    break;

                // ZoomY accepts an xmimp of ZoomXY or ZoomYZ. The dragged Y span is sorted, and X
                // and Z fill the whole box.
                case UserInteractiveDeviceButtonAction3D.ZoomY:
                    {
                        Vector3 position;

                        if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomXY && IntersectXYPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.XY;
                        else if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.YZ;
                        else
                            return;

                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.Y < -boundY) position.Y = -boundY;
                            if (boundY < position.Y) position.Y = boundY;
                        }

                        if (xmimo.Y < position.Y)
                        {
                            xmiml.Y = xmimo.Y;
                            xmimm.Y = position.Y;
                        }
                        else
                        {
                            xmiml.Y = position.Y;
                            xmimm.Y = xmimo.Y;
                        }

                        xmiml.X = -boundX;
                        xmiml.Z = -boundZ;
                        xmimm.X = boundX;
                        xmimm.Z = boundZ;
                    }
                    break;

                // ZoomZ accepts an xmimp of ZoomXZ or ZoomYZ. The dragged Z span is sorted, and X
                // and Y fill the whole box.
                case UserInteractiveDeviceButtonAction3D.ZoomZ:
                    {
                        Vector3 position;

                        if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomXZ && IntersectXZPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.XZ;
                        else if (xmimp == UserInteractiveDeviceButtonAction3D.ZoomYZ && IntersectYZPlane(ref xmiky, out position))
                            crossPlane = Arction.RenderingDefinitions.Plane3D.YZ;
                        else
                            return;

                        if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                        {
                            if (position.Z < -boundZ) position.Z = -boundZ;
                            if (boundZ < position.Z) position.Z = boundZ;
                        }

                        if (xmimo.Z < position.Z)
                        {
                            xmiml.Z = xmimo.Z;
                            xmimm.Z = position.Z;
                        }
                        else
                        {
                            xmiml.Z = position.Z;
                            xmimm.Z = xmimo.Z;
                        }

                        xmiml.X = -boundX;
                        xmiml.Y = -boundY;
                        xmimm.X = boundX;
                        xmimm.Y = boundY;
                    }
                    break;
            }


            {
                // Only a right-to-left drag with RightToLeftZoomAction3D.ZoomOut gives a ZoomOut
                // box. Any left-to-right drag, and right-to-left drags with any other setting that
                // got past the early return, draw a ZoomIn box.
                if (x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == Views.View3D.RightToLeftZoomAction3D.ZoomOut)
                    xmimk = Arction.RenderingDefinitions.ZoomBoxStyle.ZoomOut;
                else
                    xmimk = Arction.RenderingDefinitions.ZoomBoxStyle.ZoomIn;

                // The two calls differ only in the edge line style, zoom-in or zoom-out. The fill
                // color xmioc and the front-cross flag are shared, and the engine writes the built
                // draw data back through the refs xmimi and xmimj.
                if (xmimk == Arction.RenderingDefinitions.ZoomBoxStyle.ZoomIn)
                {
                    xmhzi.m_rd.Create3DBoxTube(ref this.xmimi, ref this.xmimj,
                        xmimk, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, xmiml, xmimm,
                        m_zoomPanOptions.xmioc.ToArgb(),
                        m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern,
                        m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
                        m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomIn.xmhzu,
                        crossPlane);
                }
                else
                {
                    xmhzi.m_rd.Create3DBoxTube(ref this.xmimi, ref this.xmimj,
                        xmimk, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, xmiml, xmimm,
                        m_zoomPanOptions.xmioc.ToArgb(),
                        m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern,
                        m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                        m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomOut.xmhzu,
                        crossPlane);
                }
            }
        }

        #region GetXYZFromMousePosition
        /// <summary>
        /// Starts from the back XY wall at z = -depth/2 with normal -Z. If the angle between
        /// -xmimn.Direction and that normal exceeds 90 degrees, it uses the front wall at z =
        /// +depth/2 instead. Plane.Intersects returns false when the ray does not hit the plane,
        /// and callers then skip the step.
        /// </summary>
        private bool IntersectXYPlane(ref Ray ray, out Vector3 position)
        {
            Plane pXY = new Plane(new Vector3(0, 0, (float)-m_dimensions.m_dDepth / 2.0f), new Vector3(0, 0, -1));
            double angle = ryedc.rhdlo(-xmimn.Direction, pXY.Normal);
            if (Math.PI / 2.0 < angle)
                pXY = new Plane(new Vector3(0, 0, (float)m_dimensions.m_dDepth / 2.0f), new Vector3(0, 0, 1f)); // opposite side
            return pXY.Intersects(ref ray, out position);
        }
        private bool IntersectXZPlane(ref Ray ray, out Vector3 position)
        {
            // Starts from the top wall at y = +height/2 with normal +Y. If the angle test exceeds
            // 90 degrees, it switches to the bottom wall at y = -height/2.
            Plane pXZ = new Plane(new Vector3(0, (float)m_dimensions.m_dHeight / 2.0f, 0), new Vector3(0, 1f, 0));
            double angle = ryedc.rhdlo(-xmimn.Direction, pXZ.Normal);
            if (Math.PI / 2.0 < angle)
                pXZ = new Plane(new Vector3(0, (float)-m_dimensions.m_dHeight / 2.0f, 0), new Vector3(0, -1f, 0)); // opposite side
            return pXZ.Intersects(ref ray, out position);
        }
        private bool IntersectYZPlane(ref Ray ray, out Vector3 position)
        {
            // Starts from the left wall at x = -width/2 with normal -X, and switches to the right
            // wall when the angle test exceeds 90 degrees. The point's Z of -depth/2 does not move
            // the plane, because the normal has no Z part.
            Plane pYZ = new Plane(new Vector3((float)-m_dimensions.m_dWidth / 2.0f, 0, (float)-m_dimensions.m_dDepth / 2.0f), new Vector3(-1f, 0, 0));
            double angle = ryedc.rhdlo(-xmimn.Direction, pYZ.Normal);
            if (Math.PI / 2.0 < angle)
                pYZ = new Plane(new Vector3((float)m_dimensions.m_dWidth / 2.0f, 0, (float)-m_dimensions.m_dDepth / 2.0f), new Vector3(1f, 0, 0)); // opposite side
            return pYZ.Intersects(ref ray, out position);
        }
        #endregion GetXYZFromMousePosition
        #endregion

        #region Texture release
        /// <summary>
        /// ixlru releases fill resources. For axis title fills and annotation fills it calls alrea
        /// on any bitmap fill and then yidqo on the fill itself. Rectangles use tdngm, and surface
        /// grid and mesh series use daqjh on their bitmap fill. Every owner and fill is
        /// null-checked, so missing axes, lists or fills are simply skipped.
        /// </summary>
        internal void ixlru()
        {
            // Gathering all six axes in one list lets a single loop cover primary and secondary
            // axes. Unset axes stay in the list as null and are skipped below.
            List<Arction.Wpf.ChartingMVVM.Axes.Axis3DBase> listAxes = new List<Arction.Wpf.ChartingMVVM.Axes.Axis3DBase>();
            listAxes.Add(m_XAxisPrimary3D);
            listAxes.Add(m_XAxisSecondary3D);
            listAxes.Add(m_YAxisPrimary3D);
            listAxes.Add(m_YAxisSecondary3D);
            listAxes.Add(m_ZAxisPrimary3D);
            listAxes.Add(m_ZAxisSecondary3D);
            foreach (var xaxis in listAxes)
            {
                if (xaxis != null)
                {
                    if (xaxis.m_title != null)
                    {
                        if (xaxis.m_title.m_fill != null)
                        {
                            if (xaxis.m_title.m_fill.m_bitmapFill != null)
                                xaxis.m_title.m_fill.m_bitmapFill.alrea();
                            xaxis.m_title.m_fill.yidqo();
                        }

                    }
                }
            }


            if (m_listAnnotations != null)
            {
                foreach (var annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null)
                    {
                        if (annotation.m_fill.m_bitmapFill != null)
                            annotation.m_fill.m_bitmapFill.alrea();
                        annotation.m_fill.yidqo();
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (var rectangle in m_listRectangles)
                {
                    if (rectangle.m_rectangleFill != null)
                        rectangle.m_rectangleFill.tdngm();
                }
            }

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (var series3d in m_listSurfaceGridSeries3D)
                {
                    if (series3d.m_bitmapFill != null)
                        series3d.m_bitmapFill.daqjh();
                }
            }

            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (var series3d in m_listSurfaceMeshSeries3D)
                {
                    if (series3d.m_bitmapFill != null)
                        series3d.m_bitmapFill.daqjh();
                }
            }

            // Mesh model textures are disposed only when ExtensionsClass.jdpbu(xmhzi, false)
            // returns true. Models without xmilc are skipped.
            if (ExtensionsClass.jdpbu(xmhzi, false))
            {
                if (m_listMeshModels != null)
                {
                    foreach (var model in m_listMeshModels)
                    {
                        if (model.xmilc != null)
                            model.xmilc.DrawData.DisposeTextures();
                    }
                }
            }

        }
        #endregion

        #region Sorted rendering
        /// <summary>
        /// ixlrv draws the sorted objects in xmimw. A missing xmhzi or rendering engine ends the
        /// pass silently, but an xmimw of null throws. So xmimw must exist whenever xmhzi is set.
        /// </summary>
        internal void ixlrv()
        {
            if (this.xmhzi == null)
                return;

            if (xmimw == null)
                throw new Exception("Not initialized properly");

            Arction.RenderingEngine.IRenderingEngine renderEngine = this.xmhzi.m_rd;
            if (renderEngine == null)
                return;

            // Lights are disabled, culling is turned off so both faces draw, and the shared
            // material xminj is applied before any sorted object is drawn.
            renderEngine.DisableLights();
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.CullMode, Arction.RenderingDefinitions.Cull.None);
            renderEngine.SetMaterial(this.xminj);
            renderEngine.EnableAntiAlias(true);

            // Sets standard alpha blending for both color and alpha: result = source * srcAlpha +
            // destination * (1 - srcAlpha). Example: red at alpha 0.25 over blue gives 0.25 red
            // plus 0.75 blue. This is why the objects are drawn in sorted order.
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.AlphaBlendOperation, Arction.RenderingDefinitions.BlendOperation.Add);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.BlendOperation, Arction.RenderingDefinitions.BlendOperation.Add);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.SeparateAlphaDestinationBlend, Arction.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.DestinationBlend, Arction.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.SeparateAlphaSourceBlend, Arction.RenderingDefinitions.BlendOption.SourceAlpha);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.SourceBlend, Arction.RenderingDefinitions.BlendOption.SourceAlpha);

            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.SpecularEnable, false);
            renderEngine.SetRenderState(Arction.RenderingDefinitions.RenderState.Lighting, false);

            // cslyh(true) and cslyh(false) bracket the sorted draw. Any new drawing in this pass
            // belongs between them, and the closing call must not be skipped.
            xmhzi.cslyh(true);
            this.xmimw.rqlrl(renderEngine);
            xmhzi.cslyh(false);

        }
        #endregion

        #region Resize
        /// <summary>
        /// The resize runs the base handling first and then the view-specific steps in a fixed
        /// order: krkfa, mtqmq(false), ixlre, qnhma, ixlqh.
        /// </summary>
        internal override void mtqmr(int width, int height)
        {
            base.mtqmr(width, height);
            krkfa();
            mtqmq(false);
            ixlre();
            qnhma();
            ixlqh();
        }
        #endregion

        #region Internal frame box
        /// <summary>
        /// wnvmk keeps m_frameBoxInt and xmimw.bmnxw in step. An unchanged value returns early, and
        /// a new value is copied to xmimw. So xmimw must be non-null before the setter is used.
        /// </summary>
        internal FrameBox wnvmk
        {
            private set
            {
                if (value == m_frameBoxInt)
                    return;

                m_frameBoxInt = value;

                xmimw.bmnxw = value;
            }

            get { return m_frameBoxInt; }
        }
        #endregion

        #region View3D Mandatory Interface Implementation
        /// <summary>
        /// Creates borders for a given box as draw data object.
        /// </summary>
        /// <param name="rect">The box or the rectangle for which the line data object is created.</param>
        /// <param name="color">Color of the borders as ARGB integer.</param>
        /// <returns>The draw data object of the box rectangle borders.</returns>
        public Arction.RenderingEngine.DrawData MakeBoxBordersDrawData(Arction.RenderingDefinitions.RectFloat3D rect, int color)
        {
            // Converts the ARGB integer once, for all edges.
            var rendering_color = Arction.RenderingDefinitions.ColorRD.FromArgb(color);

            Arction.RenderingDefinitions.PointFloat3D[] corners = rect.Corners;

            // The target array is fixed at eight entries, so rect.Corners is expected to supply at
            // most eight corners.
            SharpDX.Vector3[] _corners = new SharpDX.Vector3[8];

            for (int i = 0; i < corners.Length; i++)
            {
                var corner = corners[i];
                _corners[i] = new Vector3(corner.X, corner.Y, corner.Z);
            }

            // Twelve edges are listed as 24 endpoints taken in pairs: corners 0-1-2-3 form one
            // closed ring, 4-5-6-7 the opposite ring, and the last four pairs join each corner i
            // to corner i+4.
            SharpDX.Vector3[] lineData = new SharpDX.Vector3[]
            {
                _corners[0],_corners[1], _corners[1],_corners[2], _corners[2],_corners[3],_corners[3],_corners[0],
                _corners[4],_corners[5],_corners[5],_corners[6],_corners[6],_corners[7], _corners[7],_corners[4],
                _corners[0],_corners[4],_corners[1],_corners[5],_corners[2],_corners[6], _corners[3],_corners[7],
            };

            // The edges are built as a solid, unoptimized line with fast antialiasing and mitering
            // off, in the converted color.
            return this.xmhzi.m_rd.MakeLineDrawData3D(lineData, true, 1,
                                                      Arction.RenderingDefinitions.LineOptimization.None,
                                                      Arction.RenderingDefinitions.LinePattern.Solid, 1,
                                                      Arction.RenderingDefinitions.LineAntialias.Fast, rendering_color, Arction.RenderingDefinitions.LineJointMitering.Off);
        }
        #endregion

        #region SortingDirty (for sort algorithm)
        /// <summary>
        /// Tells renderer that sort object must be dirty on next render.
        /// </summary>
        protected override void SortingDirty()
        {
            // Forwards the dirty flag to xmimw only once it exists. Calls made before that are
            // ignored.
            if (xmimw != null)
                xmimw.ugrhg();
        }
        #endregion
    }
}
