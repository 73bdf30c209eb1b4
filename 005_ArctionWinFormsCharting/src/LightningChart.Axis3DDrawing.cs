/*
 * Builds and draws one axis of the 3D view. Vertex data and text items are cached on the axis
 * object and rebuilt only when the axis is flagged dirty, has no line draw data, its title is
 * flagged, or a blink highlight is active. A rebuild picks two box corners and label offsets from
 * the dimension, location and orientation plane. khrqt turns those into line, nib and tick quads,
 * and the rebuild then generates tick values and places screen-space labels, title and units.
 * Every call then draws the cached geometry and the title and units backgrounds, and returns the
 * axis's own cached text items through the out parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using SharpDX;
using RectangleF = Arction.RenderingDefinitions.RectangleRD;
using Color = System.Drawing.Color;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Flow;
using Arction.WinForms.Charting.Geo;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewHistogram;
using Arction.WinForms.Charting.Views.ViewHeatmap;
using Arction.WinForms.Charting.Views.View3D;
using System.ComponentModel.Design;
using Arction.WinForms.Charting.LineStyles;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewSpectrogram;
using Arction.WinForms.Charting.Views.ViewSurface3D;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// The out parameters are the axis's cached label list, title and units items and their
        /// shadow lists, not copies. They are all null when no 3D view exists, and labels is null
        /// when dsuxv is null. Callers must pass a non-null axis whenever a 3D view is set, because
        /// later steps read its members directly.
        /// </summary>
        private void Draw3DAxis(Axis3DBase axis, out List<BatchTextDrawItem> labels, out BatchTextDrawItem unitsItem, out List<BatchTextDrawItem> unitsShadows, out BatchTextDrawItem titleItem, out List<BatchTextDrawItem> titleShadows)
        {
            // Every out parameter is cleared first so the early returns below leave defined
            // values. Callers have to treat each of them as possibly null.
            labels = null;
            unitsItem = null;
            unitsShadows = null;
            titleItem = null;
            titleShadows = null;

            if (this.m_view3D == null)
            {
                // Without a view there is nothing to project onto. A Debug-level NullReference
                // message goes through khrnr and the method returns with all outputs null and
                // nothing drawn.
                this.khrnr(MessageSeverity.Debug, MessageType.NullReference, this.m_view3D, SharedStrings.ViewNotDefined_UsingDefault, null);
                return;
            }

            if (axis != null)
            {
                // ylogk receives the current view on every call, before either the cached-return
                // path or the rebuild path. Anything it sets on the axis is therefore already in
                // place for the checks below.
                axis.ylogk(this.m_view3D);
            }

            // With no dsuxv the method neither rebuilds nor draws. It returns the title, units and
            // shadow items left on the axis by an earlier rebuild, while labels stays null. Before
            // any rebuild has run, those cached items are null too.
            if (this.dsuxv == null)
            {
                labels = null;
                unitsItem = axis.qqgpt;
                unitsShadows = axis.qqgpv;
                titleItem = axis.qqgps;
                titleShadows = axis.qqgpu;
                return;
            }

            bool f_forceUpdate = false;

            // A rebuild runs when qqfqg is set, when qqgpm (the line draw data assigned at the end
            // of a rebuild) has never been created, when the title's qqfet flag is set, or when
            // the axis is under user interaction with Blink highlight. The Blink case rebuilds
            // every frame, so the dsuyx counter advances and the highlight colors are recomputed.
            // Otherwise the cached geometry is only drawn.
            if (axis.qqfqg || axis.qqgpm == null || (axis.m_title != null && axis.m_title.qqfet) || f_forceUpdate || (axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink))
            {
                // Going by which locations use them, the corner fields act as follows: xypdo is
                // top-front-left, xypdp top-front-right, xypdq bottom-front-left and xypdr
                // bottom-front-right. xypds, xypdt, xypdu and xypdv are the same four corners on
                // the back face. Each axis runs between two corners that differ only in its own
                // dimension.
                var f_boxCorners = this.dsuxv.lqesp();
                unitsItem = null;
                titleItem = null;
                unitsShadows = null;
                titleShadows = null;
                // The cached title, units and shadow items are cleared before rebuilding. If the
                // title or units is missing or hidden, its item stays null, and both the drawing
                // code and the returned outputs skip it.
                axis.qqgps = null;
                axis.qqgpu = null;
                axis.qqgpt = null;
                axis.qqgpv = null;
                DrawData f_drawDataLine = null;
                DrawData f_drawDataBefore = null;
                DrawData f_drawDataAfter = null;
                // The label list is emptied in place rather than replaced. A caller still holding
                // it from a previous call sees it refilled by the tick loop below.
                axis.qqgpp.Clear();

                // By default the line uses qqgqz and both nibs use the drag nib's qqfef. The
                // highlight block below may replace one nib color and the line color.
                Color f_axisColor = axis.qqgqz;
                Color f_axisNibBeforeColor = axis.m_axisDragNib.qqfef;
                Color f_axisNibAfterColor = axis.m_axisDragNib.qqfef;

                // Passed to Initialize3DAxisDrawData together with the three colors and the
                // reversed flag. It has no other use in this method.
                const int AxisTickLineOffset = 6;

                // Hover state comes from two sources, the configured behavior qqgqj and the actual
                // behavior qqgqk, so a part is highlighted when either one matches. ScrollAndZoom
                // or ZoomBefore selects the before nib, ScrollAndZoomContinuously or ZoomAfter
                // selects the after nib, and Scroll selects the line itself.
                if (axis.m_mouseHighlight != Highlight.Off)
                {
                    bool f_arrowBeforeHover = axis.qqgqj == Axis3DBase.AxisMouseBehavior.ScrollAndZoom || axis.qqgqk == Axis3DBase.AxisMouseBehaviorActual.ZoomBefore;
                    bool f_arrowAfterHover = axis.qqgqj == Axis3DBase.AxisMouseBehavior.ScrollAndZoomContinuously || axis.qqgqk == Axis3DBase.AxisMouseBehaviorActual.ZoomAfter;
                    bool f_shiftHover = axis.qqgqj == Axis3DBase.AxisMouseBehavior.Scroll || axis.qqgqk == Axis3DBase.AxisMouseBehaviorActual.Scroll;
                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink mode advances the shared counter dsuyx once per rebuild. It uses
                        // dsuyf as the highlight color instead of the fixed gradient used in the
                        // other branch.
                        dsuyx += 1;

                        // The else-if lets only one nib be highlighted, and the before nib wins
                        // when both nib flags hold. A nib is never highlighted while the actual
                        // behavior is Scroll. The line is never highlighted while the actual
                        // behavior is ZoomBefore or ZoomAfter.
                        if (f_arrowBeforeHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.Scroll)
                        {
                            f_axisNibBeforeColor = dsuyf;
                        }
                        else if (f_arrowAfterHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.Scroll)
                        {
                            f_axisNibAfterColor = dsuyf;
                        }
                        if (f_shiftHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.ZoomAfter && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.ZoomBefore)
                        {
                            f_axisColor = dsuyf;
                        }
                    }
                    else
                    {
                        // Same selection rules as the Blink branch, but with
                        // DefaultColors.SimpleHighlightGradient and without touching dsuyx.
                        if (f_arrowBeforeHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.Scroll)
                        {
                            f_axisNibBeforeColor = DefaultColors.SimpleHighlightGradient;
                        }
                        else if (f_arrowAfterHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.Scroll)
                        {
                            f_axisNibAfterColor = DefaultColors.SimpleHighlightGradient;
                        }
                        if (f_shiftHover && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.ZoomAfter && axis.qqgqk != Axis3DBase.AxisMouseBehaviorActual.ZoomBefore)
                        {
                            f_axisColor = DefaultColors.SimpleHighlightGradient;
                        }
                    }
                }

                // Set to the view's width, height or depth for an X, Y or Z axis. cqjet uses it to
                // turn tick values into coordinates along the axis. It stays 0 if the dimension
                // matches none of the three.
                double f_dimensionSize = 0;

                // Initialize draw data for axis line, before and after nibs 
                m_rd.Initialize3DAxisDrawData(f_axisColor.ToArgb(), f_axisNibBeforeColor.ToArgb(), f_axisNibAfterColor.ToArgb(), AxisTickLineOffset, axis.m_bReversed, out f_drawDataLine, out f_drawDataBefore, out f_drawDataAfter);

                // Every Update call receives this by ref and may change it, so it is reset to 0
                // before each nib update below.
                int f_iVertexType = 0;

                // Calculate line and axis nib positions 
                Vector3 f_p1_marginMin = new Vector3();
                // Start and end corners of the axis. After lqesm they are the base for the line,
                // for the title and units anchors, and for the side test that places labels.
                Vector3 f_p2_marginMax = new Vector3();

                // These offsets push the title and units away from the axis along the remaining
                // axis of the orientation plane, for example along Y for an X axis in the XY
                // plane. Their sign depends on location, plane and the Outside alignment flags set
                // below.
                Vector3 f_p3_titleOffset = new Vector3();
                Vector3 f_p3_unitsOffset = new Vector3();

                // Always true here; forwarded to the line and nib position updates.
                bool f_bEnabled = true;

                // Each location branch below fills these. f_arrowPartBegin comes from the
                // alignment, the tick end parts come from khrqu or khrqv, and the two positions
                // across the axis come from the start corner. The position along the axis is
                // overwritten for every tick later.
                float f_arrowPartBegin = 0f;
                float f_tickPartEnd = 0f;
                float f_majorTickLength = 0f;
                float f_tickPartEndMinor = 0f;
                float f_minorTickLength = 0f;
                float f_positionX = 0f;
                float f_positionY = 0f;
                float f_positionZ = 0f;

                // Axis thickness. It is the full shift for f_arrowPartBegin and is halved for
                // AtCorner, so a thickness of 4 gives -4 or -2.
                float f_linePart = (float)axis.m_dAxisThickness;
                bool f_titleInverse = false;
                bool f_unitsInverse = false;

                float f_titleSeparation = 0;
                float f_unitsSeparation = 0;
                // Outside* alignments mark the text as inverse, which flips the sign of its
                // offset. The units flags and separation are read only inside this block. When no
                // title object exists, the units offset stays at zero and its direction is never
                // inverted.
                if (axis.m_title != null)
                {
                    if (axis.m_title != null)
                    {
                        f_titleInverse = axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd;
                        f_titleSeparation = (float)axis.m_title.m_dDistanceToAxis;
                    }
                    if (axis.m_units != null)
                    {
                        f_unitsInverse = axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd;
                        f_unitsSeparation = (float)axis.m_units.m_dDistanceToAxis;
                    }
                }

                // Tick lengths come from the tick styles and remain 0 when a style is null. Both
                // lengths are handed to khrqt and used for custom tick lengths below.
                if (axis.m_majorTickStyle != null)
                {
                    f_majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                }
                if (axis.m_minorTickStyle != null)
                {
                    f_minorTickLength = axis.m_minorTickStyle.m_iLineLength;
                }

                // Default used when no branch below assigns a plane.
                Plane3D f_axisPlane = Plane3D.XY;

                // X axis
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    // The cast relies on m_dimension matching the concrete axis type. An axis
                    // reporting X that is not an AxisX3D throws InvalidCastException here.
                    AxisX3D f_axisX3D = (AxisX3D)axis;
                    f_dimensionSize = this.dsuxv.m_dimensions.m_dWidth;
                    // Every location branch follows one rule. The alignment value that earns the
                    // full -f_linePart shift is the one passed to the tick helper: khrqv with
                    // Inside or khrqu with Outside. AtCorner always takes half. In khrqv branches
                    // an inverse title or units offset is positive along the plane's other axis
                    // and a normal one is negative; khrqu branches use the opposite signs.
                    if (f_axisX3D.m_location == AxisXLocation3D.TopFront)
                    {
                        // TopFront runs from xypdo to xypdp. The Y and Z of every tick come from
                        // the start corner.
                        f_p1_marginMin = f_boxCorners.xypdo;
                        f_p2_marginMax = f_boxCorners.xypdp;
                        f_positionY = f_boxCorners.xypdo.Y;
                        f_positionZ = f_boxCorners.xypdo.Z;

                        // The XY orientation moves the offsets along Y. With separation 10, an
                        // inverse title gets (0, 10, 0) and a normal one gets (0, -10, 0).
                        if (f_axisX3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            // With thickness 4, Inside gives -4, AtCorner gives -2, and Outside
                            // leaves 0.
                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            // khrqv fills both tick end parts, major and minor, for an Inside
                            // layout. They are then passed on to khrqt.
                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                        }
                        else
                        {
                            // The XZ orientation moves the offsets along Z, and this location uses
                            // khrqu with Outside, so an inverse offset is negative Z.
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                        }
                    }
                    else if (f_axisX3D.m_location == AxisXLocation3D.TopBack)
                    {
                        // TopBack runs from xypds to xypdt, the back counterpart of TopFront.
                        f_p1_marginMin = f_boxCorners.xypds;
                        f_p2_marginMax = f_boxCorners.xypdt;
                        f_positionY = f_boxCorners.xypds.Y;
                        f_positionZ = f_boxCorners.xypds.Z;

                        // Both planes here use khrqv with Inside, so inverse offsets are positive
                        // in Y or Z.
                        if (f_axisX3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                        }
                    }
                    else if (f_axisX3D.m_location == AxisXLocation3D.BottomFront)
                    {
                        // BottomFront runs from xypdq to xypdr. Both planes use khrqu with
                        // Outside, so inverse offsets point to negative Y or Z.
                        f_p1_marginMin = f_boxCorners.xypdq;
                        f_p2_marginMax = f_boxCorners.xypdr;
                        f_positionY = f_boxCorners.xypdq.Y;
                        f_positionZ = f_boxCorners.xypdq.Z;

                        if (f_axisX3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                        }
                    }
                    else if (f_axisX3D.m_location == AxisXLocation3D.BottomBack)
                    {
                        // BottomBack runs from xypdu to xypdv. XY uses khrqu with Outside and XZ
                        // uses khrqv with Inside.
                        f_p1_marginMin = f_boxCorners.xypdu;
                        f_p2_marginMax = f_boxCorners.xypdv;
                        f_positionY = f_boxCorners.xypdu.Y;
                        f_positionZ = f_boxCorners.xypdu.Z;

                        if (f_axisX3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                        }
                        else
                        {
                            // Example for this branch: with separation 12 and an Outside title,
                            // the offset is (0, 0, 12).
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                        }
                    }
                }

                // Y axis
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // Y axes run from a bottom corner to the top corner above it. X and Z are
                    // taken from the top corner, which shares them with the start.
                    AxisY3D f_axisY3D = (AxisY3D)axis;
                    f_dimensionSize = this.dsuxv.m_dimensions.m_dHeight;

                    if (f_axisY3D.m_location == AxisYLocation3D.FrontLeft)
                    {
                        // FrontLeft runs from xypdq to xypdo, and both planes use khrqu with
                        // Outside.
                        f_p1_marginMin = f_boxCorners.xypdq;
                        f_p2_marginMax = f_boxCorners.xypdo;
                        f_positionX = f_boxCorners.xypdo.X;
                        f_positionZ = f_boxCorners.xypdo.Z;

                        // The XY orientation moves title and units along X; the YZ orientation
                        // moves them along Z.
                        if (f_axisY3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;
                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                        }
                    }
                    else if (f_axisY3D.m_location == AxisYLocation3D.FrontRight)
                    {
                        // FrontRight runs from xypdr to xypdp. XY uses khrqv with Inside and YZ
                        // uses khrqu with Outside.
                        f_p1_marginMin = f_boxCorners.xypdr;
                        f_p2_marginMax = f_boxCorners.xypdp;
                        f_positionX = f_boxCorners.xypdp.X;
                        f_positionZ = f_boxCorners.xypdp.Z;

                        if (f_axisY3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            // Example with separation 8: an inverse title gets (8, 0, 0) and a
                            // normal one gets (-8, 0, 0).
                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                        }
                    }
                    else if (f_axisY3D.m_location == AxisYLocation3D.BackLeft)
                    {
                        // BackLeft runs from xypdu to xypds. XY uses khrqu with Outside and YZ
                        // uses khrqv with Inside.
                        f_p1_marginMin = f_boxCorners.xypdu;
                        f_p2_marginMax = f_boxCorners.xypds;
                        f_positionX = f_boxCorners.xypds.X;
                        f_positionZ = f_boxCorners.xypds.Z;

                        if (f_axisY3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                        }
                    }
                    else if (f_axisY3D.m_location == AxisYLocation3D.BackRight)
                    {
                        // BackRight runs from xypdv to xypdt, and both planes use khrqv with
                        // Inside.
                        f_p1_marginMin = f_boxCorners.xypdv;
                        f_p2_marginMax = f_boxCorners.xypdt;
                        f_positionX = f_boxCorners.xypdt.X;
                        f_positionZ = f_boxCorners.xypdt.Z;

                        if (f_axisY3D.m_orientationPlane == AxisOrientation3D.XY)
                        {
                            f_axisPlane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, 0, f_titleSeparation);
                            else
                                f_p3_titleOffset = new Vector3(0, 0, -f_titleSeparation);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, 0, f_unitsSeparation);
                            else
                                f_p3_unitsOffset = new Vector3(0, 0, -f_unitsSeparation);
                        }
                    }
                }

                // Z axis
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // Z axes run from a front corner to the matching back corner. X and Y are
                    // taken from the front start corner.
                    AxisZ3D f_axisZ3D = (AxisZ3D)axis;
                    f_dimensionSize = this.dsuxv.m_dimensions.m_dDepth;

                    if (f_axisZ3D.m_location == AxisZLocation3D.TopLeft)
                    {
                        // TopLeft runs from xypdo to xypds. XZ uses khrqu with Outside, with
                        // offsets along X; YZ uses khrqv with Inside, with offsets along Y.
                        f_p1_marginMin = f_boxCorners.xypdo;
                        f_p2_marginMax = f_boxCorners.xypds;
                        f_positionX = f_boxCorners.xypdo.X;
                        f_positionY = f_boxCorners.xypdo.Y;

                        if (f_axisZ3D.m_orientationPlane == AxisOrientation3D.XZ)
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                        }
                    }
                    // These location tests are separate ifs, but each compares the same field to a
                    // different value, so at most one of the four runs. TopRight runs from xypdp
                    // to xypdt and uses khrqv with Inside in both planes.
                    if (f_axisZ3D.m_location == AxisZLocation3D.TopRight)
                    {
                        f_p1_marginMin = f_boxCorners.xypdp;
                        f_p2_marginMax = f_boxCorners.xypdt;
                        f_positionX = f_boxCorners.xypdp.X;
                        f_positionY = f_boxCorners.xypdp.Y;

                        if (f_axisZ3D.m_orientationPlane == AxisOrientation3D.XZ)
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                        }
                    }
                    // BottomLeft runs from xypdq to xypdu and uses khrqu with Outside in both
                    // planes, so inverse offsets are negative X or negative Y.
                    if (f_axisZ3D.m_location == AxisZLocation3D.BottomLeft)
                    {
                        f_p1_marginMin = f_boxCorners.xypdq;
                        f_p2_marginMax = f_boxCorners.xypdu;
                        f_positionX = f_boxCorners.xypdq.X;
                        f_positionY = f_boxCorners.xypdq.Y;

                        if (f_axisZ3D.m_orientationPlane == AxisOrientation3D.XZ)
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                        }
                    }
                    // BottomRight runs from xypdr to xypdv. XZ uses khrqv with Inside and YZ uses
                    // khrqu with Outside.
                    if (f_axisZ3D.m_location == AxisZLocation3D.BottomRight)
                    {
                        f_p1_marginMin = f_boxCorners.xypdr;
                        f_p2_marginMax = f_boxCorners.xypdv;
                        f_positionX = f_boxCorners.xypdr.X;
                        f_positionY = f_boxCorners.xypdr.Y;

                        if (f_axisZ3D.m_orientationPlane == AxisOrientation3D.XZ)
                        {
                            f_axisPlane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqv(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Inside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(f_titleSeparation, 0, 0);
                            else
                                f_p3_titleOffset = new Vector3(-f_titleSeparation, 0, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(f_unitsSeparation, 0, 0);
                            else
                                f_p3_unitsOffset = new Vector3(-f_unitsSeparation, 0, 0);
                        }
                        else
                        {
                            f_axisPlane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                                f_arrowPartBegin = -f_linePart;
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                f_arrowPartBegin = -f_linePart / 2f;

                            this.khrqu(axis, out f_tickPartEnd, out f_tickPartEndMinor, AxisAlignment3D.Outside);

                            if (f_titleInverse)
                                f_p3_titleOffset = new Vector3(0, -f_titleSeparation, 0);
                            else
                                f_p3_titleOffset = new Vector3(0, f_titleSeparation, 0);
                            if (f_unitsInverse)
                                f_p3_unitsOffset = new Vector3(0, -f_unitsSeparation, 0);
                            else
                                f_p3_unitsOffset = new Vector3(0, f_unitsSeparation, 0);
                        }
                    }
                }

                // Both endpoints go through dsuxv.lqesm with factor 0.25f before any geometry is
                // derived from them. Tick endpoints later use 0.5f, so the two factors are not
                // interchangeable. The title and units anchors inherit the 0.25f result.
                f_p1_marginMin = this.dsuxv.lqesm(f_p1_marginMin, 0.25f);
                f_p2_marginMax = this.dsuxv.lqesm(f_p2_marginMax, 0.25f);

                // khrqt turns the endpoints, plane, thickness, arrow part and tick lengths into
                // several results. These are four-corner quads for the line and both nibs, min/max
                // offsets for major and minor ticks, and a rectangle min/max. Tick offsets are
                // relative: each tick adds its own position along the axis.
                khrqt(axis, f_p1_marginMin, f_p2_marginMax, f_axisPlane, f_linePart, f_arrowPartBegin, f_majorTickLength, f_tickPartEnd, f_minorTickLength, f_tickPartEndMinor,
                    out Vector3 f_lineP1, out Vector3 f_lineP2, out Vector3 f_lineP3, out Vector3 f_lineP4,
                    out Vector3 f_beforeNibP1, out Vector3 f_beforeNibP2, out Vector3 f_beforeNibP3, out Vector3 f_beforeNibP4,
                    out Vector3 f_afterNibP1, out Vector3 f_afterNibP2, out Vector3 f_afterNibP3, out Vector3 f_afterNibP4,
                    out Vector3 f_majorTickMin, out Vector3 f_majorTickMax, out Vector3 f_minorTickMin, out Vector3 f_minorTickMax,
                    out Vector3 f_rectangleMin, out Vector3 f_rectangleMax);

                // Update axis line and position in 3D 
                // Draws axis line 
                m_rd.Update3DAxisPosition(ref f_drawDataLine, ref f_iVertexType, ref f_lineP1, ref f_lineP2, ref f_lineP3, ref f_lineP4, ref this.dsuxv.m_camera.qqfod, f_bEnabled);

                // Two bounding boxes are kept on the axis: qqfsv spans line corners one and four,
                // and qqgqa spans the khrqt rectangle.
                axis.qqfsv = new BoundingBox(f_lineP1, f_lineP4); 
                axis.qqgqa = new BoundingBox(f_rectangleMin, f_rectangleMax); 

                // Draws axis nibs only if scaling enabled 
                if (axis.m_bAllowMouseScaling)
                {
                    // Nib vertices are updated only when mouse scaling is allowed; otherwise the
                    // nib draw data stays as Initialize3DAxisDrawData created it and is never
                    // drawn. For a reversed axis the two nib boxes swap, so qqgpy takes the
                    // after-nib quad and qqgpz the before-nib quad.
                    f_iVertexType = 0;
                    m_rd.Update3DAxisNibPosition(ref f_drawDataBefore, ref f_iVertexType, ref f_beforeNibP1, ref f_beforeNibP2, ref f_beforeNibP3, ref f_beforeNibP4, ref this.dsuxv.m_camera.qqfod, f_bEnabled);
                    if (axis.m_bReversed)
                    {
                        axis.qqgpy = new BoundingBox(f_afterNibP1, f_afterNibP3);
                        axis.qqgpz = new BoundingBox(f_beforeNibP1, f_beforeNibP3);
                    }
                    else
                    {
                        axis.qqgpy = new BoundingBox(f_beforeNibP1, f_beforeNibP3);
                        axis.qqgpz = new BoundingBox(f_afterNibP1, f_afterNibP3);
                    }

                    // Draws axis after nib 
                    f_iVertexType = 0;
                    // The vertex type was reset just before this call, because the previous nib
                    // update received it by ref.
                    m_rd.Update3DAxisNibPosition(ref f_drawDataAfter, ref f_iVertexType, ref f_afterNibP1, ref f_afterNibP2, ref f_afterNibP3, ref f_afterNibP4, ref this.dsuxv.m_camera.qqfod, f_bEnabled);
                }

                // Recalculate labels 
                Vector3 f_p_axisCenter = new Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2.0), (float)(m_view3D.m_dimensions.m_dHeight / 2.0), (float)(m_view3D.m_dimensions.m_dDepth / 2.0));
                // Pin point components of -1, 0 or 1 select an edge of the box, and multiplying
                // component-wise by the half-dimension center gives a point on that edge. Example:
                // dimensions 200 × 100 × 150 give center (100, 50, 75). An X axis at TopFront pins
                // (0, 1, -1), which becomes (0, 50, -75).
                Vector3 f_p_planeNormal = new Vector3();
                Vector3 f_p_pinPoint = new Vector3();

                // The plane normal is the axis perpendicular to the orientation plane: Z for XY, Y
                // for XZ and X for YZ. If a location matches no case, the pin point stays at the
                // origin.
                if (axis is AxisX3D)
                {
                    AxisX3D f_axisX3D = axis as AxisX3D;
                    f_p_planeNormal = f_axisX3D.m_orientationPlane == AxisOrientation3D.XY ? new Vector3(0, 0, 1) : new Vector3(0, 1, 0);

                    switch (f_axisX3D.m_location)
                    {
                        case AxisXLocation3D.BottomBack: f_p_pinPoint = new Vector3(0, -1, 1); break;
                        case AxisXLocation3D.BottomFront: f_p_pinPoint = new Vector3(0, -1, -1); break;
                        case AxisXLocation3D.TopBack: f_p_pinPoint = new Vector3(0, 1, 1); break;
                        case AxisXLocation3D.TopFront: f_p_pinPoint = new Vector3(0, 1, -1); break;
                    }
                }
                if (axis is AxisY3D)
                {
                    AxisY3D f_axisY3D = axis as AxisY3D;
                    f_p_planeNormal = f_axisY3D.m_orientationPlane == AxisOrientation3D.XY ? new Vector3(0, 0, 1) : new Vector3(1, 0, 0);

                    switch (f_axisY3D.m_location)
                    {
                        case AxisYLocation3D.FrontLeft: f_p_pinPoint = new Vector3(-1, 0, -1); break;
                        case AxisYLocation3D.BackLeft: f_p_pinPoint = new Vector3(-1, 0, 1); break;
                        case AxisYLocation3D.FrontRight: f_p_pinPoint = new Vector3(1, 0, -1); break;
                        case AxisYLocation3D.BackRight: f_p_pinPoint = new Vector3(1, 0, 1); break;
                    }
                }
                if (axis is AxisZ3D)
                {
                    AxisZ3D f_axisZ3D = axis as AxisZ3D;
                    f_p_planeNormal = f_axisZ3D.m_orientationPlane == AxisOrientation3D.XZ ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0);

                    switch (f_axisZ3D.m_location)
                    {
                        case AxisZLocation3D.BottomRight: f_p_pinPoint = new Vector3(1, -1, 0); break;
                        case AxisZLocation3D.BottomLeft: f_p_pinPoint = new Vector3(-1, -1, 0); break;
                        case AxisZLocation3D.TopLeft: f_p_pinPoint = new Vector3(-1, 1, 0); break;
                        case AxisZLocation3D.TopRight: f_p_pinPoint = new Vector3(1, 1, 0); break;
                    }
                }

                // qqgqh stores the plane through the pinned edge point with that normal, using
                // SharpDX's point-and-normal Plane constructor.
                axis.qqgqh = new Plane(f_p_pinPoint * f_p_axisCenter, f_p_planeNormal);

                // Determine tick generation steps!

                string f_strLabelWidestNumber = SharedStrings.StringAlignmentTestNumber;
                // Both formats start from the axis settings. They are replaced by the
                // widest-number result only when auto formatting is on.
                string f_strLabelsNumberFormat = axis.m_strLabelsNumberFormat;
                // Projected 2D positions of the line's first two corners. Their difference is the
                // on-screen axis vector used for tick counts and label fitting.
                Vector2 f_p1TickValue = this.dsuxv.lqesq(f_lineP1,false);
                Vector2 f_p2TickValue = this.dsuxv.lqesq(f_lineP2,false);

                string f_strLabelsTimeFormat = axis.m_strLabelsTimeFormat;

                // Logarithmic scales bypass automatic spacing and use mdksh below.
                bool f_logSplit = axis.m_scaleType == ScaleType.Logarithmic;

                SharedFont f_fontLabel = axis.qqgro;

                // Actual tick generation

                double[] f_valueTicksRange = null;
                // Only the custom-tick path fills these arrays. f_ticksDrawData holds two vertices
                // per custom tick for the DirectX 11 rebuild after the loop.
                int[] f_valueTickColors = null;
                double[] f_ticks = null;
                bool f_bCustomStyle = false;

                Vector3[] f_ticksDrawData = null;
                int f_iMajorValueTicksLength = 0;
                int f_iTicksCount = 0;

                // Automatic spacing applies only to linear scales without custom ticks. cqjey
                // takes the projected endpoints directly, and its tick array goes straight into
                // qqgqq.
                if (axis.m_bAutoDivSpacing && !f_logSplit && !axis.m_bCustomTicksEnabled)
                {
                    // cqjey also returns a widest-number string, which becomes the label format
                    // when auto formatting is on. Time and DateTime go to the time format here,
                    // as in the branch below.
                    axis.qqgqq = axis.cqjey(f_p1TickValue, f_p2TickValue, out f_strLabelWidestNumber);

                    if (axis.m_bAutoFormatLabels)
                    {
                        if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                            f_strLabelsTimeFormat = f_strLabelWidestNumber;
                        else
                            f_strLabelsNumberFormat = f_strLabelWidestNumber;
                    }
                }
                else
                {

                    // Check how many ticks fit in axis based on text dimensions!
                    string f_strLongestString = axis.cqjex();
                    // The longest label text, measured with the label font, lets qqgql estimate
                    // how many labels fit. eexgn.ympcy combines the text rectangle, the label
                    // angle and the projected axis vector. Adding 0.5 before the int cast rounds
                    // the result, so 7.6 becomes 8.
                    RectangleF f_strRect = this.dsvcm(f_strLongestString, f_fontLabel);
                    Vector2 f_p1p2Axis = f_p1TickValue - f_p2TickValue;
                    axis.qqgql = (int)(eexgn.ympcy(f_strRect, axis.m_dLabelsAngle, f_p1p2Axis) + 0.5);

                    // Custom ticks keep only entries that are visible and lie within [m_dMinimum,
                    // m_dMaximum], compacted to the front of the arrays in list order. mdksp runs
                    // first when qqgqy is set.
                    if (axis.m_bCustomTicksEnabled)
                    {
                        if (axis.qqgqy)
                        {
                            axis.mdksp();
                        }

                        IList<CustomAxisTick> f_listCustomTicks = axis.qqgqu;
                        int f_iCount = f_listCustomTicks.Count;

                        f_iTicksCount = f_iCount;
                        f_ticks = new double[f_iCount];

                        int i_actual = 0;
                        f_valueTicksRange = new double[f_iCount];
                        f_valueTickColors = new int[f_iCount];
                        f_ticksDrawData = new Vector3[f_iCount * 2];

                        double f_dValue;
                        for (int i = 0; i < f_iCount; i++)
                        {
                            if (f_listCustomTicks[i].m_bVisible)
                            {
                                // The length is stored before the range test. If the value is
                                // rejected, i_actual does not advance and the next kept tick
                                // overwrites that slot.
                                f_valueTicksRange[i_actual] = f_listCustomTicks[i].m_iLength;
                                f_dValue = f_listCustomTicks[i].m_dValue;
                                if (axis.m_dMinimum <= f_dValue && f_dValue <= axis.m_dMaximum)
                                {
                                    f_valueTickColors[i_actual] = f_listCustomTicks[i].qqfef.ToArgb();
                                    f_ticks[i_actual++] = f_dValue;
                                }
                            }
                        }
                        // Example: 5 custom ticks with one hidden and one outside the range leave
                        // i_actual at 3, so the three arrays shrink to 3. f_ticksDrawData keeps
                        // its size of 10.
                        if (i_actual != f_iCount)
                        {
                            Array.Resize(ref f_ticks, i_actual);
                            Array.Resize(ref f_valueTicksRange, i_actual);
                            Array.Resize(ref f_valueTickColors, i_actual);
                        }

                        // The tick values now live only in qqgqq, and the local reference is
                        // dropped.
                        axis.qqgqq = f_ticks;
                        f_ticks = null;
                        f_bCustomStyle = true;
                    }
                    else
                    {
                        if (f_logSplit)
                        {
                            // mdksh takes no arguments, so the log ticks depend only on state
                            // already on the axis.
                            axis.qqgqq = axis.mdksh();
                        }
                        else
                        {
                            // Even division gets the range and the projected axis length truncated
                            // to int, so a longer on-screen axis can receive a different tick set.
                            axis.qqgqq = axis.mdksg(axis.m_dMinimum, axis.m_dMaximum, (int)f_p1p2Axis.Length());
                            f_iMajorValueTicksLength = axis.qqgqq.Length;

                            if (axis.m_bAutoFormatLabels)
                            {
                                // At least two ticks are assumed, so the step divisor n - 1 never
                                // reaches zero. Example: a range of 0 to 100 with 6 ticks gives
                                // step 20; with 0 or 1 ticks the whole range of 100 is used.
                                int f_iMajorValueTicksLength2 = 2;
                                if (axis.qqgqq != null)
                                    f_iMajorValueTicksLength2 = axis.qqgqq.Length;

                                if (f_iMajorValueTicksLength2 < 2)
                                    f_iMajorValueTicksLength2 = 2;

                                double f_dDMStep = 0;

                                // mdksl fills in the widest-number string and the step through its
                                // ref parameters. The NaN argument is passed unchanged.
                                axis.mdksl((axis.m_dMaximum - axis.m_dMinimum) / (f_iMajorValueTicksLength2 - 1), ref f_strLabelWidestNumber, ref f_dDMStep, double.NaN);
                                if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                                    f_strLabelsTimeFormat = f_strLabelWidestNumber;
                                else
                                    f_strLabelsNumberFormat = f_strLabelWidestNumber;
                            }
                        }
                    }
                }

                // From here on qqgqq is the tick array, whichever branch produced it, and each
                // tick is budgeted two vertices.
                if (axis.qqgqq != null)
                {
                    f_iMajorValueTicksLength = axis.qqgqq.Length;
                }

                int f_iVerticesCount = f_iMajorValueTicksLength * 2;

                // Major tick vertices are written into axis.qqgpn, sized for every tick even
                // though out-of-range or hidden ones write nothing.
                m_rd.Initialize3DVertices(f_iVerticesCount, DrawDataType3D.Line, ref axis.qqgpn);

                int f_iTickDrawDataIndex = 0;

                // Passed by ref into every label item, so each item can see where the previous
                // label was placed.
                RectangleF f_lastPositionLabel = RectangleF.Empty;
                int f_tickColor = 0;

                // Ordinary ticks share the major style color. Custom ticks use their own colors,
                // so this stays 0 for them.
                if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                {
                    f_tickColor = axis.m_majorTickStyle.qqfef.ToArgb();
                }
                // Scratch values reused across ticks. f_p3TickStart and f_p3TickEnd keep the last
                // tick's ends after the loop.
                Vector3 f_p3MajorLabelEnd = new Vector3();
                Vector2 f_p2MajorLabelEnd = new Vector2();
                Vector3 f_p3TickStart = new Vector3();
                Vector3 f_p3TickEnd = new Vector3();
                // f_flag chooses which tick end the labels sit on, and it is computed once, at the
                // first labelled tick. f_p3AdjustPositionOnShadowAxes holds the gap shift computed
                // at the same time.
                bool f_flag = true;
                bool f_flagP1P2DistanceCalculated = false;
                Vector3 f_p3AdjustPositionOnShadowAxes = new Vector3();

                // Reads qqgqq.Length directly, so qqgqq must be non-null by this point.
                f_iTicksCount = axis.qqgqq.Length;

                // The label angle is converted from degrees to radians for khrse; 90 gives about
                // 1.5708.
                var labelRadians = (float)(axis.m_dLabelsAngle / 180 * Math.PI);

                // The viewport and camera are set from the view before the tick loop and again
                // after it, only when there are ticks to project.
                if (0 < f_iTicksCount)
                {
                    // Use same view port as in current 3D view
                    m_rd.SetViewPort(m_view3D.qqfiq);

                    // Recalculate camera for 3d axis 
                    m_view3D.lqesi();

                    // Set 3D camera for rendering 
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
                }

                // Values outside [m_dMinimum, m_dMaximum] are skipped without a vertex or a label,
                // so f_iTickDrawDataIndex counts only written vertices.
                for (int i = 0; i < f_iTicksCount; i++)
                {
                    double f_dCurrentValue = axis.qqgqq[i];
                    if (axis.m_dMinimum <= f_dCurrentValue && f_dCurrentValue <= axis.m_dMaximum)
                    {
                        // cqjet maps the value to a coordinate along the axis using the dimension
                        // size. Only the coordinate for the axis dimension changes; the other two
                        // keep the start-corner values set earlier.
                        float f_drawValue = axis.cqjet(f_dCurrentValue, f_dimensionSize);
                        if (axis.m_dimension == AxisDimension3D.X)
                        {
                            f_positionX = f_drawValue;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Y)
                        {
                            f_positionY = f_drawValue;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Z)
                        {
                            f_positionZ = f_drawValue;
                        }

                        // The loop index i counts ticks in qqgqq, which was built from the
                        // visible, in-range custom ticks in list order. This search applies the
                        // same test, so it returns the i-th passing entry. Example: i = 2 returns
                        // the third such entry.
                        if (axis.m_bCustomTicksEnabled)
                        {
                            IList<CustomAxisTick> f_listCustomTicks = axis.qqgqu;
                            int f_iCount = f_listCustomTicks.Count;

                            // If the list is empty, it is regenerated through mdksp when qqgqy is
                            // set, and then read again.
                            if (f_listCustomTicks == null || f_iCount < 1)
                            {
                                if (axis.qqgqy)
                                    axis.mdksp();

                                f_listCustomTicks = axis.qqgqu;
                                f_iCount = f_listCustomTicks.Count;
                            }

                            CustomAxisTick f_customTick = null;
                            // k advances only for entries that pass the visibility and range test,
                            // and the post-increment compares its old value with i.
                            for (int j = 0, k = 0; j < f_iCount; j++)
                            {
                                CustomAxisTick f_candidate = f_listCustomTicks[j];
                                if (f_candidate.m_bVisible && axis.m_dMinimum <= f_candidate.m_dValue && f_candidate.m_dValue <= axis.m_dMaximum && k++ == i)
                                {
                                    f_customTick = f_candidate;
                                    break;
                                }
                            }

                            if (f_customTick != null)
                            {
                                // Unset, Tick and Grid styles draw a tick whose length follows the
                                // custom tick. The start moves by the major length minus the
                                // custom length, along Y for X axes and along X for Y axes; Z axes
                                // move the end along X instead. Example: major length 8 and custom
                                // length 5 shift the start by 3.
                                if (f_customTick.m_style == CustomTickStyle.Unset || f_customTick.m_style == CustomTickStyle.Tick || f_customTick.m_style == CustomTickStyle.Grid)
                                {
                                    if (axis.m_dimension == AxisDimension3D.X)
                                    {
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY + f_majorTickLength - f_customTick.m_iLength, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }
                                    else if (axis.m_dimension == AxisDimension3D.Y)
                                    {
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX + f_majorTickLength - f_customTick.m_iLength, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }
                                    else
                                    {
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX - f_majorTickLength + f_customTick.m_iLength, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }

                                    // Each point is stored in f_ticksDrawData at the current index
                                    // before Update3DDrawDataPoint advances that index by ref.
                                    // This keeps both stores aligned for the DirectX 11 rebuild
                                    // below.
                                    f_ticksDrawData[f_iTickDrawDataIndex] = f_p3TickStart;
                                    m_rd.Update3DDrawDataPoint(ref axis.qqgpn, ref f_iTickDrawDataIndex, ref f_p3TickStart, f_customTick.qqfef.ToArgb());

                                    f_ticksDrawData[f_iTickDrawDataIndex] = f_p3TickEnd;
                                    m_rd.Update3DDrawDataPoint(ref axis.qqgpn, ref f_iTickDrawDataIndex, ref f_p3TickEnd, f_customTick.qqfef.ToArgb());
                                }
                                else
                                {

                                    // No visible tick!
                                    // Update draw data for tick 
                                    if (axis.m_dimension == AxisDimension3D.X)
                                    {
                                        // Other styles write no vertex. The plain tick ends are
                                        // still computed because the label placement below uses
                                        // them.
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }
                                    else if (axis.m_dimension == AxisDimension3D.Y)
                                    {
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }
                                    else
                                    {
                                        f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                        f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                    }
                                }
                            }
                            else
                            {

                                // Update draw data for tick
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    // No custom tick matched, so only the tick ends are computed,
                                    // for label placement.
                                    f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                    f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                }
                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {
                                    f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                    f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                }
                                else
                                {
                                    f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                                    f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                                }
                            }
                        }
                        else
                        {

                            // Update draw data for tick 
                            f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_majorTickMin.X + f_positionX, f_majorTickMin.Y + f_positionY, f_majorTickMin.Z + f_positionZ), 0.5f);
                            // Regular ticks write both ends with the shared major color, two
                            // vertices per drawn tick.
                            f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_majorTickMax.X + f_positionX, f_majorTickMax.Y + f_positionY, f_majorTickMax.Z + f_positionZ), 0.5f);
                            m_rd.Update3DDrawDataPoint(ref axis.qqgpn, ref f_iTickDrawDataIndex, ref f_p3TickStart, f_tickColor);
                            m_rd.Update3DDrawDataPoint(ref axis.qqgpn, ref f_iTickDrawDataIndex, ref f_p3TickEnd, f_tickColor);
                        }

                        // Label generation
                        // If labels are visible determine locations
                        if (axis.m_bLabelsVisible)
                        {
                            // Labels need only the tick ends, so custom styles that draw no tick
                            // still get a label here.
                            PointFloat f_p2AxisBgTransform;
                            RectangleF f_strLabelSize;

                            if (!f_flagP1P2DistanceCalculated)
                            {
                                // f_flag is true when the tick start lies farther from the axis
                                // start corner than the tick end. The unit vector pointing outward
                                // at that far end is scaled by m_dLabelTickGap, so a gap of 5
                                // places labels 5 units past the far end.
                                f_flag = (Vector3.DistanceSquared(f_p1_marginMin, f_p3TickStart) > Vector3.DistanceSquared(f_p1_marginMin, f_p3TickEnd));
                                f_flagP1P2DistanceCalculated = true;
                                Vector3 f_shiftDir;
                                if (f_flag)
                                    f_shiftDir = f_p3TickStart - f_p3TickEnd;
                                else
                                    f_shiftDir = f_p3TickEnd - f_p3TickStart;

                                f_shiftDir.Normalize();
                                f_p3AdjustPositionOnShadowAxes = (float)axis.m_dLabelTickGap * f_shiftDir;
                            }

                            ExtensionsClass.xcxep(this.dsuxv.lqesq(f_p3TickStart,false));

                            // The label anchors at the far end plus the gap. The projected near
                            // end is passed to khrse as the second reference point.
                            if (f_flag)
                            {
                                f_p3MajorLabelEnd = f_p3TickStart + f_p3AdjustPositionOnShadowAxes;
                                f_p2AxisBgTransform = this.dsuxv.lqesq(f_p3TickEnd,false).xcxep();
                            }
                            else
                            {
                                f_p3MajorLabelEnd = f_p3TickEnd + f_p3AdjustPositionOnShadowAxes;
                                f_p2AxisBgTransform = this.dsuxv.lqesq(f_p3TickStart,false).xcxep();
                            }

                            // The 3D anchor is projected to 2D before the label is sized and
                            // placed.
                            f_p2MajorLabelEnd = this.dsuxv.lqesq(f_p3MajorLabelEnd,false);

                            // mdkst supplies a label for the value. When it returns null or empty,
                            // FormatAxisValue formats the value with the time or number format
                            // chosen above.
                            string f_strLabel = axis.mdkst(f_dCurrentValue);
                            if (String.IsNullOrEmpty(f_strLabel))
                                f_strLabel = axis.FormatAxisValue(f_dCurrentValue, f_strLabelsTimeFormat, f_strLabelsNumberFormat, true);

                            PointFloat f_p2AxisLabelMajorEndBgTransform = new PointFloat(f_p2MajorLabelEnd.X, f_p2MajorLabelEnd.Y);
                            f_strLabelSize = this.dsvcm(f_strLabel, f_fontLabel);

                            // khrse combines the anchor, the reference point, the measured text
                            // size and the label angle in radians into the text position. The item
                            // then uses that position with LeftBottom alignment.
                            PointFloat f_p2LabelMin = khrse(f_p2AxisLabelMajorEndBgTransform, f_p2AxisBgTransform, f_strLabelSize, labelRadians);

                            // Each label is appended to qqgpp, the list returned as labels, with
                            // the axis's label font and the qqgra color.
                            axis.qqgpp.Add(new BatchTextDrawItem(axis, null, f_strLabel, f_p2LabelMin, f_fontLabel, axis.qqgra, Alignment.LeftBottom, Alignment.LeftBottom, axis.m_dLabelsAngle, ref f_lastPositionLabel));
                        }
                    }
                }

                // Repeats the viewport and camera setup from before the loop, now that label
                // projection is done.
                if (0 < f_iTicksCount)
                {
                    // Use same view port as in current 3D view
                    m_rd.SetViewPort(m_view3D.qqfiq);

                    // Recalculate camera for 3d axis 
                    m_view3D.lqesi();

                    // Set 3D camera for rendering 
                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
                }

                // Under DirectX 11, custom ticks are rebuilt as one line draw data with per-vertex
                // colors, two per kept tick. The previous qqgpn is passed to xcxec before being
                // replaced. The colors array matches f_ticksDrawData in length, so unused slots
                // keep default values.
                if (axis.m_bCustomTicksEnabled && m_rd.GetDirectX() == 11)
                {
                    ColorRD[] colors = new ColorRD[f_ticksDrawData.Length];
                    for (int i = 0; i < f_valueTickColors.Length; i++)
                    {
                        colors[i * 2] = (ColorRD)f_valueTickColors[i];
                        colors[i * 2 + 1] = (ColorRD)f_valueTickColors[i];
                    }
                    DrawData f_drawDataTmp = m_rd.MakeLineDrawData3D(f_ticksDrawData, true, 1.0f, LineOptimization.NotOptimized, LinePattern.Solid, 1, LineAntialias.Fast, colors);
                    ExtensionsClass.xcxec(axis.qqgpn);
                    axis.qqgpn = f_drawDataTmp;
                }

                // Minor ticks are built from the majors through khrrc, only when the minor style
                // exists and is visible and never for custom ticks. The same condition gates their
                // drawing below.
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    axis.qqgpr = khrrc(axis.qqgqq, axis);
                    int f_iMinorValueTicksLength = axis.qqgpr.Length;

                    // Minor vertex storage in qqgpo is sized at two per minor value, and
                    // f_drawIndex starts at 0 for it.
                    m_rd.Initialize3DVertices(f_iMinorValueTicksLength * 2, DrawDataType3D.Line, ref axis.qqgpo);

                    double f_dMinorValue;

                    int f_drawIndex = 0;
                    int f_tickColorMinor = axis.m_minorTickStyle.qqfef.ToArgb();

                    // Minor values outside the range are skipped. Each kept value writes two
                    // vertices in the minor style color, at the minor offsets shifted along the
                    // axis like the majors.
                    for (int i = 0; i < f_iMinorValueTicksLength; i++)
                    {
                        f_dMinorValue = axis.qqgpr[i];

                        if (axis.m_dMinimum <= f_dMinorValue && f_dMinorValue <= axis.m_dMaximum)
                        {
                            float f_drawValue = axis.cqjet(f_dMinorValue, f_dimensionSize);
                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                f_positionX = f_drawValue;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {
                                f_positionY = f_drawValue;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Z)
                            {
                                f_positionZ = f_drawValue;
                            }

                            // Update draw data for tick 
                            f_p3TickStart = this.dsuxv.lqesm(new Vector3(f_minorTickMin.X + f_positionX, f_minorTickMin.Y + f_positionY, f_minorTickMin.Z + f_positionZ), 0.5f);
                            f_p3TickEnd = this.dsuxv.lqesm(new Vector3(f_minorTickMax.X + f_positionX, f_minorTickMax.Y + f_positionY, f_minorTickMax.Z + f_positionZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.qqgpo, ref f_drawIndex, ref f_p3TickStart, f_tickColorMinor);
                            m_rd.Update3DDrawDataPoint(ref axis.qqgpo, ref f_drawIndex, ref f_p3TickEnd, f_tickColorMinor);
                        }
                    }
                }

                // Update 3D axis title 

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    // The title runs parallel to the axis, shifted by its offset. Both ends are
                    // projected so its on-screen angle follows the axis.
                    Vector3 f_pTitleStart = f_p1_marginMin + f_p3_titleOffset;
                    Vector3 f_pTitleEnd = f_p2_marginMax + f_p3_titleOffset;

                    Vector2 f_pLabel1 = this.dsuxv.lqesq(f_pTitleStart,false);
                    Vector2 f_pLabel2 = this.dsuxv.lqesq(f_pTitleEnd,false);

                    // sdayi's result is converted from radians to degrees with the sign flipped,
                    // and the title's own angle is added. Example: a projected direction of 0.5
                    // radians with title angle 0 gives about -28.6 degrees.
                    double f_dAngle = -180 * MathRoutines.sdayi(new PointFloat(f_pLabel1.X, f_pLabel1.Y), new PointFloat(f_pLabel2.X, f_pLabel2.Y)) / Math.PI + axis.m_title.m_dAngle;

                    // Unless upside-down text is allowed, a negative angle gains 360 once, and
                    // anything strictly between 90 and 270 is turned by 180. For example, 120
                    // becomes -60 and 300 stays 300.
                    if (!axis.m_title.m_bAllowUpsideDown)
                    {
                        if (f_dAngle < 0)
                            f_dAngle += 360;

                        if (f_dAngle > 90 && f_dAngle < 270)
                        {
                            f_dAngle -= 180;
                        }
                    }

                    Vector3 f_p;
                    // Beginning alignments use the start end, End alignments use the far end, and
                    // Center alignments use the midpoint.
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        f_p = f_pTitleStart;
                    }
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        f_p = f_pTitleEnd;
                    }
                    else
                    {
                        f_p = (f_pTitleStart + f_pTitleEnd) / 2;
                    }

                    // The text size is measured once and cached in qqfth. It is reused for as long
                    // as it is not RectangleRD.Empty.
                    if (axis.m_title.qqfth == RectangleRD.Empty)
                    {
                        axis.m_title.qqfth = dsvcm(axis.m_title.m_strTitleText, axis.m_title.qqfeg);
                    }

                    Vector2 f_p2 = this.dsuxv.lqesq(f_p,false);
                    PointFloat f_p2FloatBackground = new PointFloat(f_p2.X, f_p2.Y);
                    // The new item is stored on the axis, and qqftd keeps the angle used for it.
                    axis.qqgps = new BatchTextDrawItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText, f_p2FloatBackground, axis.m_title.qqfeg, axis.m_title.qqfef, Alignment.LeftBottom, Alignment.LeftBottom, f_dAngle, ref axis.m_title.qqfth);
                    axis.m_title.qqftd = f_dAngle;


                    // qqftn is the title rectangle centered on the projected point, with each
                    // value truncated by an int cast. Example: point (100.7, 50.2) and size 40 ×
                    // 12 give X 80, Y 44, width 40 and height 12.
                    axis.m_title.qqftn.X = (float)(int)(f_p2FloatBackground.X - axis.m_title.qqfth.Width / 2);
                    axis.m_title.qqftn.Y = (float)(int)(f_p2FloatBackground.Y - axis.m_title.qqfth.Height / 2);
                    axis.m_title.qqftn.Width = (float)(int)axis.m_title.qqfth.Width;
                    axis.m_title.qqftn.Height = (float)(int)axis.m_title.qqfth.Height;

                    axis.qqgpu = new List<BatchTextDrawItem>();
                    // Shadow items come from the title shadow's aqajm for the new title item.
                    axis.qqgpu.AddRange(axis.m_title.m_shadow.aqajm(axis.qqgps));
                }

                // Update 3D axis units 
                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    // Units follow the title steps with two differences. The angle is always
                    // normalized and flipped out of the 90 to 270 range, with no upside-down
                    // option. No screen rectangle or angle is saved on the units object.
                    Vector3 f_pTitleStart = f_p1_marginMin + f_p3_unitsOffset;
                    Vector3 f_pTitleEnd = f_p2_marginMax + f_p3_unitsOffset;

                    Vector2 f_pLabel1 = this.dsuxv.lqesq(f_pTitleStart,false);
                    Vector2 f_pLabel2 = this.dsuxv.lqesq(f_pTitleEnd,false);

                    double f_dAngle2 = -180 * MathRoutines.sdayi(new PointFloat(f_pLabel1.X, f_pLabel1.Y), new PointFloat(f_pLabel2.X, f_pLabel2.Y)) / Math.PI + axis.m_units.m_dAngle;

                    if (f_dAngle2 < 0)
                        f_dAngle2 += 360;

                    if (f_dAngle2 > 90 && f_dAngle2 < 270)
                    {
                        f_dAngle2 -= 180;
                    }

                    Vector3 f_p;
                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        f_p = f_pTitleStart;
                    }
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        f_p = f_pTitleEnd;
                    }
                    else
                    {
                        f_p = (f_pTitleStart + f_pTitleEnd) / 2;
                    }

                    if (axis.m_units.qqfth == RectangleRD.Empty)
                    {
                        axis.m_units.qqfth = dsvcm(axis.m_units.m_strTitleText, axis.m_units.qqfeg);
                    }

                    Vector2 f_p2 = this.dsuxv.lqesq(f_p,false);
                    PointFloat f_p2FloatBackground = new PointFloat(f_p2.X, f_p2.Y);
                    axis.qqgpt = new BatchTextDrawItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText, f_p2FloatBackground, axis.m_units.qqfeg, axis.m_units.qqfef, Alignment.LeftBottom, Alignment.LeftBottom, f_dAngle2, ref axis.m_units.qqfth);

                    axis.qqgpv = new List<BatchTextDrawItem>();
                    axis.qqgpv.AddRange(axis.m_units.m_shadow.aqajm(axis.qqgpt));
                }
                // Don't generate draw data again.
                axis.qqfqg = false;

                // Release old draw data 
                DrawData.Dispose(axis.qqgpm);
                // The previous line and nib draw data are disposed before the new ones replace
                // them. The major and minor tick draw data were updated in place by ref instead.
                DrawData.Dispose(axis.qqgpk);
                DrawData.Dispose(axis.qqgpl);

                axis.qqgpm = f_drawDataLine;
                axis.qqgpk = f_drawDataBefore;
                axis.qqgpl = f_drawDataAfter;

                if (axis.m_title != null)
                {
                    // Clearing qqfqg and the title's qqfet ends the dirty state, so later calls
                    // reuse the cache until something sets the flags again.
                    axis.m_title.qqfet = false;
                }
            }

            if (axis != null && axis.m_title != null && axis.qqgps != null)
            {
                // The title color is refreshed on every call, whether or not a rebuild ran. khrvq
                // supplies it when highlighting is enabled and the title is the view's
                // qqfiv.qftdl; otherwise the title's qqfef is used.
                if (axis.m_title.m_mouseHighlight != Highlight.Off && this.m_view3D.qqfiv.qftdl == axis.m_title)
                {
                    axis.qqgps.m_color = this.khrvq(axis.m_title);
                }
                else
                {
                    axis.qqgps.m_color = axis.m_title.qqfef;
                }
            }

            // Draw 3D axis
            m_rd.EnableAntiAlias(true);
            // Standard source-alpha blending for the axis geometry: the result is source × source
            // alpha plus destination × (1 - source alpha), for color and alpha alike.
            m_rd.SetRenderState(RenderState.OcrAlphaBlendOperation, BlendOperation.Add);
            m_rd.SetRenderState(RenderState.OcrColorBlendOperation, BlendOperation.Add);
            m_rd.SetRenderState(RenderState.OcrDestinationAlphaBlend, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState(RenderState.OcrDestinationBlend, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState(RenderState.OcrSourceAlphaBlend, BlendOption.SourceAlpha);
            m_rd.SetRenderState(RenderState.OcrSourceBlend, BlendOption.SourceAlpha);

            // khrsf(false) here and khrsf(true) at the end bracket all the drawing in this method.
            this.khrsf(false);

            m_rd.DrawWith3DDrawData(axis.qqgpm);

            // Nibs are drawn only when mouse scaling is allowed, the same condition under which
            // their vertices were updated.
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.DrawWith3DDrawData(axis.qqgpk);
                m_rd.DrawWith3DDrawData(axis.qqgpl);
            }

            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
            {
                m_rd.DrawWith3DDrawData(axis.qqgpo);
            }
            // Major ticks, custom ones included, draw only while a major style exists and is
            // visible.
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
            {
                m_rd.DrawWith3DDrawData(axis.qqgpn);
            }

            // Before the title and units backgrounds, blending switches to source One and
            // destination Zero. Those fills therefore replace what is behind them instead of
            // blending with it.
            m_rd.SetRenderState(RenderState.OcrDestinationAlphaBlend, BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState(RenderState.OcrDestinationBlend, BlendOption.Zero);
            m_rd.SetRenderState(RenderState.OcrSourceAlphaBlend, BlendOption.One);
            m_rd.SetRenderState(RenderState.OcrSourceBlend, BlendOption.One);

            bool f_bUpdatedCameraMatricesForAxisTitle = false;

            // Draw 3D axis titles! 
            if (axis.qqgps != null && axis.m_title != null)
            {
                // InitializeXYDraw switches to screen-space drawing. The flag makes it run once
                // for title and units together and ensures the 3D transforms are restored
                // afterwards.
                m_rd.InitializeXYDraw();

                f_bUpdatedCameraMatricesForAxisTitle = true;

                // The background rectangle is centered on the item location with the cached text
                // size. khrvm receives the item angle and the border settings.
                RectangleF f_titleRect = new RectangleRD((axis.qqgps.m_pnLocation.X - axis.m_title.qqfth.Width / 2), (axis.qqgps.m_pnLocation.Y - axis.m_title.qqfth.Height / 2), (axis.m_title.qqfth.Width), (axis.m_title.qqfth.Height));
                this.khrvm(f_titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.qqgps.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.qqfdz, axis.m_title.m_border.qqfea);
            }
            // For the units background, InitializeXYDraw runs here only if the title branch did
            // not already call it.
            if (axis.qqgpt != null && axis.m_units != null)
            {
                if (!f_bUpdatedCameraMatricesForAxisTitle)
                    m_rd.InitializeXYDraw();

                f_bUpdatedCameraMatricesForAxisTitle = true;

                RectangleF f_unitsRect = new RectangleRD((axis.qqgpt.m_pnLocation.X - axis.m_units.qqfth.Width / 2), (axis.qqgpt.m_pnLocation.Y - axis.m_units.qqfth.Height / 2), (axis.m_units.qqfth.Width), (axis.m_units.qqfth.Height));
                this.khrvm(f_unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.qqgpt.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.qqfdz, axis.m_units.m_border.qqfea);
            }

            if (f_bUpdatedCameraMatricesForAxisTitle)
            {
                // Reset XY screen space mode 
                m_rd.SetTransform(TransformState.View, m_view3D.m_camera.qqfob);
                // The view and projection are restored from the camera's qqfob and qqfoe, and the
                // z-buffer and oblique clipping are enabled again, so later 3D drawing is
                // unaffected.
                m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.qqfoe);
                m_rd.SetRenderState(RenderState.ZBufferEnable, ZBufferType.UseZBuffer);
                m_rd.SetRenderState(RenderState.EnableObliqueClipping, true);
            }

            this.khrsf(true);

            // Update labels fast list! 
            labels = axis.qqgpp;
            // The outputs are the axis's own cached objects. A caller that changes them changes
            // the cache, and the next rebuild clears or replaces them.
            titleItem = axis.qqgps;
            unitsItem = axis.qqgpt;
            titleShadows = axis.qqgpu;
            unitsShadows = axis.qqgpv;
        }
    }
}
