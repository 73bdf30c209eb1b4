/*
 * Computes 3D geometry for one chart axis from its start point s and end point e: a band of width
 * majorLength beside the axis line, two rectangles sized by the axis drag nib near its ends,
 * tick-mark band limits and a bounding box. CalculateAxisGeometry3D picks a branch from the plane
 * and the axis dimension (X or Z in XZ, X or Y in XY, Y or Z in YZ). It lays points along the axis
 * direction and one perpendicular direction. For recognised axis locations it then shifts the
 * rectangles and pushes the bounding corner outward by the view's wheel area thickness.
 * CalculateTickMargins and CalculateTickMarginsWithThickness turn the same major and minor tick
 * style fields into start and end margins for inside or outside alignment, the second also
 * accounting for axis thickness. The methods read axis fields and m_view3D and return results only
 * through out parameters, without changing chart or axis state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SharpDX;
using Arction.Wpf.ChartingMVVM.Axes;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, 
        IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Axis Tick Marks and Title Positioning

        /// <summary>
        /// Returns eighteen points through out parameters. l1/l2 are the inset axis line, and l3/l4
        /// are that line moved a further majorLength outward. l5 to l8 are the corners of the start
        /// rectangle and l9 to l12 the corners of the end rectangle. l13 to l16 hold major and
        /// minor tick band limits in the perpendicular coordinate only, and l19/l20 are opposite
        /// corners of a bounding box.
        /// </summary>
        void CalculateAxisGeometry3D(
            Axes.Axis3DBase axis, Vector3 s, Vector3 e, Plane3D p, float majorLength, float offset,
            float majorTickLength, float marginStart, float minorTickLength, float marginEnd, 
            out Vector3 l1, out Vector3 l2, out Vector3 l3, out Vector3 l4, out Vector3 l5, 
            out Vector3 l6, out Vector3 l7, out Vector3 l8, out Vector3 l9, out Vector3 l10, 
            out Vector3 l11, out Vector3 l12, out Vector3 l13, out Vector3 l14, out Vector3 l15, 
            out Vector3 l16, out Vector3 l19, out Vector3 l20)
        {
            // Initialize results
            l1 = new Vector3();
            // Starting every output at zero means that a plane and dimension pair with no branch
            // below, such as XZ with a Y axis, falls off the end and returns all-zero vectors.
            l2 = new Vector3();
            l3 = new Vector3();
            l4 = new Vector3();
            l5 = new Vector3();
            l6 = new Vector3();
            l7 = new Vector3();
            l8 = new Vector3();
            l9 = new Vector3();
            l10 = new Vector3();
            l11 = new Vector3();
            l12 = new Vector3();
            l13 = new Vector3();
            l14 = new Vector3();
            l15 = new Vector3();
            l16 = new Vector3();
            l19 = new Vector3();
            l20 = new Vector3();

            // Both margins are moved by the same offset that shifts l1 and l2 off the axis, so the
            // tick bands share that base. Example: offset 5 and marginStart -8 give 5 + -8 = -3.
            marginStart += offset;
            marginEnd += offset;

            // Calculate borders of major tick marks area

            float majorAxisOffset = 0;
            // Near, or any other alignment, leaves the offset at 0. Center gives half of
            // majorLength and Far gives all of it. Example: majorLength 10 with Center gives 5.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    majorAxisOffset = majorLength / 2;
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                    majorAxisOffset = majorLength;
            }  
          
            // Calculate borders of minor tick marks area

            float minorAxisOffset = 0;
            // The minor offset is also scaled by majorLength, not by minorTickLength. Example:
            // majorLength 10 with Center gives 5 whatever the minor tick length is.
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    minorAxisOffset = majorLength / 2;
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                    minorAxisOffset = majorLength;
            }

            // Need to use axisNibWidth and axisNibHeight for longer side of the axis,
            // so tick/title can be always visible even when the axis is scaled to shorter size.
            float scaleWheelMargin = axis.m_bAllowMouseScaling ? (float)(axis.m_axisDragNib.m_size.Width) : 0.0f;
            // When mouse scaling is off, scaleWheelMargin is 0, so l1 and l2 sit exactly at the
            // perpendicular-shifted s and e. The nib width and height set the size of both end
            // rectangles in every branch.
            float axisNibWidth = (float)axis.m_axisDragNib.m_size.m_dWidth;
            float axisNibHeight = (float)axis.m_axisDragNib.m_size.m_dHeight;

            // If XZ PLANE

            if (p == Plane3D.XZ)
            {
                // X axis lying in the XZ plane: points run along X, and Z is the perpendicular
                // direction that takes offset and majorLength.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    // Each end is inset by scaleWheelMargin along the axis. Example: s.X 0, e.X
                    // 100 and margin 10 give l1.X 10 and l2.X 90, and l3/l4 repeat these values at
                    // Z + majorLength.
                    l1.X = s.X + scaleWheelMargin;
                    l1.Y = s.Y;
                    l1.Z = s.Z + offset;

                    l2.X = e.X - scaleWheelMargin;
                    l2.Y = e.Y;
                    l2.Z = e.Z + offset;

                    l3.X = s.X + scaleWheelMargin;
                    l3.Y = s.Y;
                    l3.Z = s.Z + offset + majorLength;

                    l4.X = e.X - scaleWheelMargin;
                    l4.Y = e.Y;
                    l4.Z = e.Z + offset + majorLength;

                    // Title Texture

                    // TOP LEFT OF TITLE

                    l5.X = l1.X - scaleWheelMargin;
                    // Subtracting scaleWheelMargin again puts the start rectangle at s.X. Its top
                    // edge lies on the outer edge of the major band (l1.Z + majorLength), and it
                    // extends axisNibWidth along +X and axisNibHeight back toward the axis.
                    l5.Y = l1.Y;
                    l5.Z = l1.Z + majorLength;

                    // TOP RIGHT

                    l6.X = l5.X + axisNibWidth;
                    l6.Y = l5.Y;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X + axisNibWidth;
                    l7.Y = l5.Y;
                    l7.Z = l5.Z - axisNibHeight;

                    // BOTTOM LEFT

                    l8.X = l5.X;
                    l8.Y = l5.Y;
                    l8.Z = l5.Z - axisNibHeight;

                    // TOP LEFT

                    l9.X = l2.X;
                    // The end rectangle starts at the inset end l2.X and extends axisNibWidth
                    // along +X. Vertically it matches the start rectangle, hanging axisNibHeight
                    // down from the band's outer edge.
                    l9.Y = l2.Y;
                    l9.Z = l2.Z + majorLength;

                    // TOP RIGHT

                    l10.X = l9.X + axisNibWidth;
                    l10.Y = l9.Y;
                    l10.Z = l9.Z;

                    // BOTTOM RIGHT

                    l11.X = l9.X + axisNibWidth;
                    l11.Y = l9.Y;
                    l11.Z = l9.Z - axisNibHeight;

                    // BOTTOM LEFT

                    l12.X = l9.X;
                    l12.Y = l9.Y;
                    l12.Z = l9.Z - axisNibHeight;

                    // If the axis is not an AxisX3D, no location shift is made. l20 then receives
                    // only its X coordinate further down, and its Y and Z stay 0.
                    AxisX3D x = axis as AxisX3D;
                    if (x != null)
                    {
                        // Back locations move both rectangles by (axisNibHeight - majorLength)
                        // along Z, so they start at the axis line instead of ending at the band
                        // edge. Example: with majorLength 10 and nibHeight 30, the span
                        // l1.Z-20..l1.Z+10 becomes l1.Z..l1.Z+30.
                        if (x.m_location == AxisXLocation3D.BottomBack ||
                            x.m_location == AxisXLocation3D.TopBack)
                        {
                            l5.Z += (axisNibHeight - majorLength);
                            l6.Z += (axisNibHeight - majorLength);
                            l7.Z += (axisNibHeight - majorLength);
                            l8.Z += (axisNibHeight - majorLength);
                            l9.Z += (axisNibHeight - majorLength);
                            l10.Z += (axisNibHeight - majorLength);
                            l11.Z += (axisNibHeight - majorLength);
                            l12.Z += (axisNibHeight - majorLength);
                            // The bounding corner is pushed one wheel area thickness outward in
                            // both perpendicular directions: +Z on the back side, and +Y for
                            // TopBack or -Y otherwise.
                            l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (x.m_location == AxisXLocation3D.TopBack)
                                l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Front locations push the corner to -Z. BottomFront goes to -Y, and
                            // every other front location (the else case) goes to +Y.
                            l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (x.m_location == AxisXLocation3D.BottomFront)
                                l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // Bounding area
                    l19.X = s.X;
                    // l19 is the raw start point, without the offset or scaleWheelMargin
                    // adjustments. Together with l20 it spans the axis plus its wheel area.
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    l20.X = e.X; // Other coordinates are defined depending on front/back/top/bottom axis location                    

                    // Only the Z coordinate of l13 to l16 is set, and X and Y stay 0. Example:
                    // offset 5, marginStart -8, majorAxisOffset 5 and majorTickLength 8 give l13.Z
                    // = -3 + 5 = 2 and l14.Z = 10.
                    l13.Z = marginStart + majorAxisOffset;
                    l14.Z = marginStart + majorTickLength + majorAxisOffset;
                    l15.Z = marginEnd + minorAxisOffset;
                    l16.Z = marginEnd + minorTickLength + minorAxisOffset;

                    // Each dimension branch returns on its own. Control reaches the end of the
                    // method only for unmatched plane and dimension pairs.
                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // Z axis lying in the XZ plane: points run along Z, and X takes offset and
                    // majorLength. Here the rectangle sides are swapped, with axisNibHeight along
                    // X and axisNibWidth along Z.
                    l1.X = s.X + offset;
                    l1.Y = s.Y;
                    l1.Z = s.Z + scaleWheelMargin;

                    l2.X = e.X + offset;
                    l2.Y = e.Y;
                    l2.Z = e.Z - scaleWheelMargin;

                    l3.X = s.X + offset + majorLength;
                    l3.Y = s.Y;
                    l3.Z = s.Z + scaleWheelMargin;

                    l4.X = e.X + offset + majorLength;
                    l4.Y = e.Y;
                    l4.Z = e.Z - scaleWheelMargin;

                    // Title Texture

                    // TOP LEFT OF TITLE

                    l5.X = l1.X;
                    // l5.Z removes scaleWheelMargin again, putting the start rectangle's edge at
                    // s.Z. The rectangle then extends axisNibWidth along +Z from there, and
                    // axisNibHeight along +X from the axis line.
                    l5.Y = l1.Y;
                    l5.Z = l1.Z - scaleWheelMargin;

                    // TOP RIGHT

                    l6.X = l5.X + axisNibHeight;
                    l6.Y = l5.Y;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X + axisNibHeight;
                    l7.Y = l5.Y;
                    l7.Z = l5.Z + axisNibWidth;

                    // BOTTOM LEFT

                    l8.X = l5.X;
                    l8.Y = l5.Y;
                    l8.Z = l5.Z + axisNibWidth;

                    // TOP LEFT

                    l9.X = l2.X;
                    // Unlike the X-axis case, l9 copies l2 without adding majorLength. The end
                    // rectangle therefore spans l2.Z..l2.Z + axisNibWidth and l2.X..l2.X +
                    // axisNibHeight.
                    l9.Y = l2.Y;
                    l9.Z = l2.Z;

                    // TOP RIGHT

                    l10.X = l9.X + axisNibHeight;
                    l10.Y = l9.Y;
                    l10.Z = l9.Z;

                    // BOTTOM RIGHT

                    l11.X = l9.X + axisNibHeight;
                    l11.Y = l9.Y;
                    l11.Z = l9.Z + axisNibWidth;

                    // BOTTOM LEFT

                    l12.X = l9.X;
                    l12.Y = l9.Y;
                    l12.Z = l9.Z + axisNibWidth;

                    AxisZ3D z = axis as AxisZ3D;
                    if (z != null)
                    {
                        // Left locations move the rectangles by -(axisNibHeight - majorLength)
                        // along X, so their far edge lands on the band's outer edge. Example: with
                        // majorLength 10 and nibHeight 30, the span l1.X..l1.X+30 becomes
                        // l1.X-20..l1.X+10.
                        if (z.m_location == AxisZLocation3D.TopLeft ||
                            z.m_location == AxisZLocation3D.BottomLeft)
                        {
                            l5.X -= (axisNibHeight - majorLength);
                            l6.X -= (axisNibHeight - majorLength);
                            l7.X -= (axisNibHeight - majorLength);
                            l8.X -= (axisNibHeight - majorLength);
                            l9.X -= (axisNibHeight - majorLength);
                            l10.X -= (axisNibHeight - majorLength);
                            l11.X -= (axisNibHeight - majorLength);
                            l12.X -= (axisNibHeight - majorLength);
                            // Left locations push the bounding corner to -X. TopLeft then adds the
                            // thickness in Y, and BottomLeft subtracts it.
                            l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (z.m_location == AxisZLocation3D.TopLeft)
                                l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Right locations push the corner to +X. BottomRight goes to -Y, and
                            // the other right location goes to +Y.
                            l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (z.m_location == AxisZLocation3D.BottomRight)
                                l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // Bounding area
                    l19.X = s.X;
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    // Only Z is fixed here, and X and Y come from the location branch. For a
                    // non-AxisZ3D axis, X and Y stay 0.
                    l20.Z = e.Z;// Other coordinates are defined depending on front/back/top/bottom axis location

                    // The tick band limits go into X, the perpendicular coordinate of this branch,
                    // and Y and Z stay 0.
                    l13.X = marginStart + majorAxisOffset;
                    l14.X = marginStart + majorTickLength + majorAxisOffset;
                    l15.X = marginEnd + minorAxisOffset;
                    l16.X = marginEnd + minorTickLength + minorAxisOffset;

                    return;
                }
            }

            // If XY PLANE

            else if (p == Plane3D.XY)
            {
                // X axis lying in the XY plane: points run along X, and Y takes offset and
                // majorLength. The layout mirrors the XZ case, with Y in place of Z.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    l1.X = s.X + scaleWheelMargin;
                    l1.Y = s.Y + offset;
                    l1.Z = s.Z;

                    l2.X = e.X - scaleWheelMargin;
                    l2.Y = e.Y + offset;
                    l2.Z = e.Z;

                    l3.X = s.X + scaleWheelMargin;
                    l3.Y = s.Y + offset + majorLength;
                    l3.Z = s.Z;

                    l4.X = e.X - scaleWheelMargin;
                    l4.Y = e.Y + offset + majorLength;
                    l4.Z = e.Z;

                    // Title Texture

                    // TOP LEFT OF TITLE

                    l5.X = l1.X - scaleWheelMargin;
                    // The start rectangle begins at s.X, after scaleWheelMargin is removed again.
                    // Its top sits at the band's outer edge (l1.Y + majorLength), and it extends
                    // axisNibHeight downward in Y.
                    l5.Y = l1.Y + majorLength;
                    l5.Z = l1.Z;

                    // TOP RIGHT

                    l6.X = l5.X + axisNibWidth;
                    l6.Y = l5.Y;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X + axisNibWidth;
                    l7.Y = l5.Y - axisNibHeight;
                    l7.Z = l5.Z;

                    // BOTTOM LEFT

                    l8.X = l5.X;
                    l8.Y = l5.Y - axisNibHeight;
                    l8.Z = l5.Z;

                    // TOP LEFT

                    l9.X = l2.X;
                    l9.Y = l2.Y + majorLength;
                    l9.Z = l2.Z;

                    // TOP RIGHT

                    l10.X = l9.X + axisNibWidth;
                    l10.Y = l9.Y;
                    l10.Z = l9.Z;
                    
                    // BOTTOM RIGHT

                    l11.X = l9.X + axisNibWidth;
                    l11.Y = l9.Y - axisNibHeight;
                    l11.Z = l9.Z;

                    // BOTTOM LEFT

                    l12.X = l9.X;
                    l12.Y = l9.Y - axisNibHeight;
                    l12.Z = l9.Z;

                    AxisX3D x = axis as AxisX3D;
                    if (x != null)
                    {
                        // Top locations move both rectangles up by (axisNibHeight - majorLength),
                        // so they run from the axis line l1.Y up to l1.Y + axisNibHeight.
                        if (x.m_location == AxisXLocation3D.TopFront ||
                            x.m_location == AxisXLocation3D.TopBack)
                        {
                            l5.Y += (axisNibHeight - majorLength);
                            l6.Y += (axisNibHeight - majorLength);
                            l7.Y += (axisNibHeight - majorLength);
                            l8.Y += (axisNibHeight - majorLength);
                            l9.Y += (axisNibHeight - majorLength);
                            l10.Y += (axisNibHeight - majorLength);
                            l11.Y += (axisNibHeight - majorLength);
                            l12.Y += (axisNibHeight - majorLength);
                            // Top locations push the corner to +Y. TopBack adds the thickness in
                            // Z, and TopFront subtracts it.
                            l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (x.m_location == AxisXLocation3D.TopBack)
                                l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Bottom locations push the corner to -Y. BottomBack goes to +Z, and
                            // the other bottom location goes to -Z.
                            l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (x.m_location == AxisXLocation3D.BottomBack)
                                l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // Bounding area
                    l19.X = s.X;
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    // Only X is fixed here. If the axis is not an AxisX3D, Y and Z of l20 remain
                    // 0.
                    l20.X = e.X; // Other coordinates are defined depending on front/back/top/bottom axis location

                    // The tick band limits use the Y coordinate, and X and Z stay 0.
                    l13.Y = marginStart + majorAxisOffset;
                    l14.Y = marginStart + majorTickLength + majorAxisOffset;
                    l15.Y = marginEnd + minorAxisOffset;
                    l16.Y = marginEnd + minorTickLength + minorAxisOffset;

                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // Y axis lying in the XY plane: points run along Y, and X takes offset and
                    // majorLength.
                    l1.X = s.X + offset;
                    l1.Y = s.Y + scaleWheelMargin;
                    l1.Z = s.Z;

                    l2.X = e.X + offset;
                    l2.Y = e.Y - scaleWheelMargin;
                    l2.Z = e.Z;

                    l3.X = s.X + offset + majorLength;
                    l3.Y = s.Y + scaleWheelMargin;
                    l3.Z = s.Z;

                    l4.X = e.X + offset + majorLength;
                    l4.Y = e.Y - scaleWheelMargin;
                    l4.Z = e.Z;

                    // Title Texture

                    // TOP LEFT OF TITLE

                    l5.X = l1.X - axisNibHeight + majorLength;
                    // The start rectangle spans X from l1.X + majorLength - axisNibHeight to l1.X
                    // + majorLength, ending at the band's outer edge. In Y it reaches axisNibWidth
                    // below the inset start l1.Y.
                    l5.Y = l1.Y;
                    l5.Z = l1.Z;

                    // TOP RIGHT

                    l6.X = l5.X;
                    l6.Y = l5.Y - axisNibWidth;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X + axisNibHeight;
                    l7.Y = l5.Y - axisNibWidth;
                    l7.Z = l5.Z;

                    // BOTTOM LEFT

                    l8.X = l5.X + axisNibHeight;
                    l8.Y = l5.Y;
                    l8.Z = l5.Z;

                    // TOP LEFT

                    l9.X = l2.X + majorLength - axisNibHeight;
                    // The end rectangle spans Y from l2.Y to l2.Y + axisNibWidth, past the inset
                    // end. It uses the same X range relative to l2 as the start rectangle uses
                    // relative to l1.
                    l9.Y = l2.Y + axisNibWidth;
                    l9.Z = l2.Z;

                    // TOP RIGHT

                    l10.X = l9.X;
                    l10.Y = l9.Y - axisNibWidth;
                    l10.Z = l9.Z;

                    // BOTTOM RIGHT

                    l11.X = l9.X + axisNibHeight;
                    l11.Y = l9.Y - axisNibWidth;
                    l11.Z = l9.Z;

                    // BOTTOM LEFT

                    l12.X = l9.X + axisNibHeight;
                    l12.Y = l9.Y;
                    l12.Z = l9.Z;

                    // if a left axis is on the back right or front right corner, flip the axis title direction
                    AxisY3D y = axis as AxisY3D;
                    if (y != null)
                    {
                        // Right locations move the rectangles by +(axisNibHeight - majorLength) in
                        // X, so they run from the axis line out to l1.X + axisNibHeight. Example:
                        // with majorLength 10 and nibHeight 30, the span l1.X-20..l1.X+10 becomes
                        // l1.X..l1.X+30.
                        if (y.m_location == AxisYLocation3D.BackRight ||
                            y.m_location == AxisYLocation3D.FrontRight)
                        {
                            l5.X += (axisNibHeight - majorLength);
                            l6.X += (axisNibHeight - majorLength);
                            l7.X += (axisNibHeight - majorLength);
                            l8.X += (axisNibHeight - majorLength);
                            l9.X += (axisNibHeight - majorLength);
                            l10.X += (axisNibHeight - majorLength);
                            l11.X += (axisNibHeight - majorLength);
                            l12.X += (axisNibHeight - majorLength);
                            // Right locations push the corner to +X. BackRight adds the thickness
                            // in Z, and FrontRight subtracts it.
                            l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (y.m_location == AxisYLocation3D.BackRight)
                                l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Left locations push the corner to -X. BackLeft goes to +Z, and the
                            // other left location goes to -Z.
                            l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (y.m_location == AxisYLocation3D.BackLeft)
                                l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // These are independent of the bounding box, so their order relative to
                    // l19/l20 does not matter. Only X is set.
                    l13.X = marginStart + majorAxisOffset;
                    l14.X = marginStart + majorTickLength + majorAxisOffset;
                    l15.X = marginEnd + minorAxisOffset;
                    l16.X = marginEnd + minorTickLength + minorAxisOffset;

                    // Bounding area

                    l19.X = s.X;
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    // Only Y is fixed here, and X and Z come from the location branch above.
                    l20.Y = e.Y; // Other coordinates are defined depending on front/back/top/bottom axis location

                    return;
                }
            }

            // If YZ PLANE

            else if (p == Plane3D.YZ)
            {
                // Y axis lying in the YZ plane: points run along Y, and Z takes offset and
                // majorLength.
                if (axis.m_dimension == AxisDimension3D.Y)
                {
                    l1.X = s.X;
                    l1.Y = s.Y + scaleWheelMargin;
                    l1.Z = s.Z + offset;

                    l2.X = e.X;
                    l2.Y = e.Y - scaleWheelMargin;
                    l2.Z = e.Z + offset;

                    l3.X = s.X;
                    l3.Y = s.Y + scaleWheelMargin;
                    l3.Z = s.Z + offset + majorLength;

                    l4.X = e.X;
                    l4.Y = e.Y - scaleWheelMargin;
                    l4.Z = e.Z + offset + majorLength;

                    // Title Texture

                    // TOP LEFT OF TITLE

                    l5.X = l1.X;
                    // The start rectangle spans Z from l1.Z + majorLength - axisNibHeight to l1.Z
                    // + majorLength. It extends axisNibWidth below the inset start in Y.
                    l5.Y = l1.Y;
                    l5.Z = l1.Z - axisNibHeight + majorLength;

                    // TOP RIGHT

                    l6.X = l5.X;
                    l6.Y = l5.Y - axisNibWidth;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X;
                    l7.Y = l5.Y - axisNibWidth;
                    l7.Z = l5.Z + axisNibHeight;

                    // BOTTOM LEFT

                    l8.X = l5.X;
                    l8.Y = l5.Y;
                    l8.Z = l5.Z + axisNibHeight;

                    // TOP LEFT

                    l9.X = l2.X;
                    l9.Y = l2.Y + axisNibWidth;
                    l9.Z = l2.Z - axisNibHeight + majorLength;

                    // TOP RIGHT

                    l10.X = l9.X;
                    l10.Y = l9.Y - axisNibWidth;
                    l10.Z = l9.Z;

                    // BOTTOM RIGHT

                    l11.X = l9.X;
                    l11.Y = l9.Y - axisNibWidth;
                    l11.Z = l9.Z + axisNibHeight;

                    // BOTTOM LEFT

                    l12.X = l9.X;
                    l12.Y = l9.Y;
                    l12.Z = l9.Z + axisNibHeight;

                    AxisY3D y = axis as AxisY3D;
                    if (y != null)
                    {
                        // Back locations move the rectangles by +(axisNibHeight - majorLength) in
                        // Z, so they run from the axis line to l1.Z + axisNibHeight.
                        if (y.m_location == AxisYLocation3D.BackLeft ||
                            y.m_location == AxisYLocation3D.BackRight)
                        {
                            l5.Z += (axisNibHeight - majorLength);
                            l6.Z += (axisNibHeight - majorLength);
                            l7.Z += (axisNibHeight - majorLength);
                            l8.Z += (axisNibHeight - majorLength);
                            l9.Z += (axisNibHeight - majorLength);
                            l10.Z += (axisNibHeight - majorLength);
                            l11.Z += (axisNibHeight - majorLength);
                            l12.Z += (axisNibHeight - majorLength);
                            // Back locations push the corner to +Z. BackLeft subtracts the
                            // thickness in X, and BackRight adds it.
                            l20.Z = e.Z + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (y.m_location == AxisYLocation3D.BackLeft)
                                l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Front locations push the corner to -Z. FrontLeft goes to -X, and the
                            // other front location goes to +X.
                            l20.Z = e.Z - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (y.m_location == AxisYLocation3D.FrontLeft)
                                l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // Only the Z coordinate of the tick band limits is set.
                    l13.Z = marginStart + majorAxisOffset;
                    l14.Z = marginStart + majorTickLength + majorAxisOffset;
                    l15.Z = marginEnd + minorAxisOffset;
                    l16.Z = marginEnd + minorTickLength + minorAxisOffset;

                    // Bounding area

                    l19.X = s.X;
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    // Only Y is fixed here. If the axis is not an AxisY3D, X and Z stay 0.
                    l20.Y = e.Y; // Other coordinates are defined depending on front/back/top/bottom axis location

                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // Z axis lying in the YZ plane: points run along Z, and Y takes offset and
                    // majorLength.
                    l1.X = s.X;
                    l1.Y = s.Y + offset;
                    l1.Z = s.Z + scaleWheelMargin;

                    l2.X = e.X;
                    l2.Y = e.Y + offset;
                    l2.Z = e.Z - scaleWheelMargin;

                    l3.X = s.X;
                    l3.Y = s.Y + offset + majorLength;
                    l3.Z = s.Z + scaleWheelMargin;

                    l4.X = e.X;
                    l4.Y = e.Y + offset + majorLength;
                    l4.Z = e.Z - scaleWheelMargin;

                    // TOP LEFT OF TITLE

                    l5.X = l1.X;
                    // This branch uses axisNibWidth rather than scaleWheelMargin to place the
                    // start rectangle. It spans l1.Z - axisNibWidth..l1.Z, and in Y it runs from
                    // l1.Y + majorLength - axisNibHeight to the band edge.
                    l5.Y = l1.Y + majorLength - axisNibHeight;
                    l5.Z = l1.Z - axisNibWidth;

                    // TOP RIGHT

                    l6.X = l5.X;
                    l6.Y = l5.Y + axisNibHeight;
                    l6.Z = l5.Z;

                    // BOTTOM RIGHT

                    l7.X = l5.X;
                    l7.Y = l5.Y + axisNibHeight;
                    l7.Z = l5.Z + axisNibWidth;

                    // BOTTOM LEFT

                    l8.X = l5.X;
                    l8.Y = l5.Y;
                    l8.Z = l5.Z + axisNibWidth;

                    // TOP LEFT

                    l9.X = l2.X;
                    // The end rectangle spans l2.Z..l2.Z + axisNibWidth and the same Y range as
                    // the start rectangle.
                    l9.Y = l2.Y + majorLength - axisNibHeight;
                    l9.Z = l2.Z;

                    // TOP RIGHT

                    l10.X = l9.X;
                    l10.Y = l9.Y + axisNibHeight;
                    l10.Z = l9.Z;

                    // BOTTOM RIGHT

                    l11.X = l9.X;
                    l11.Y = l9.Y + axisNibHeight;
                    l11.Z = l9.Z + axisNibWidth;

                    // BOTTOM LEFT

                    l12.X = l9.X;
                    l12.Y = l9.Y;
                    l12.Z = l9.Z + axisNibWidth;

                    // if a right axis is on the top left or top right corner, flip the axis title direction
                    AxisZ3D z = axis as AxisZ3D;
                    if (z != null)
                    {
                        // Top locations move the rectangles up by (axisNibHeight - majorLength),
                        // so they run from the axis line l1.Y to l1.Y + axisNibHeight.
                        if (z.m_location == AxisZLocation3D.TopLeft ||
                            z.m_location == AxisZLocation3D.TopRight)
                        {
                            l5.Y += (axisNibHeight - majorLength);
                            l6.Y += (axisNibHeight - majorLength);
                            l7.Y += (axisNibHeight - majorLength);
                            l8.Y += (axisNibHeight - majorLength);
                            l9.Y += (axisNibHeight - majorLength);
                            l10.Y += (axisNibHeight - majorLength);
                            l11.Y += (axisNibHeight - majorLength);
                            l12.Y += (axisNibHeight - majorLength);
                            // Top locations push the corner to +Y. TopLeft subtracts the thickness
                            // in X, and TopRight adds it.
                            l20.Y = e.Y + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (z.m_location == AxisZLocation3D.TopLeft)
                                l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                        else
                        {
                            // Bottom locations push the corner to -Y. BottomLeft goes to -X, and
                            // the other bottom location goes to +X.
                            l20.Y = e.Y - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            if (z.m_location == AxisZLocation3D.BottomLeft)
                                l20.X = e.X - (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                            else
                                l20.X = e.X + (float)m_view3D.m_zoomPanOptions.m_dWheelAreaThickness;
                        }
                    }

                    // Only the Y coordinate of the tick band limits is set.
                    l13.Y = marginStart + majorAxisOffset;
                    l14.Y = marginStart + majorTickLength + majorAxisOffset;
                    l15.Y = marginEnd + minorAxisOffset;
                    l16.Y = marginEnd + minorTickLength + minorAxisOffset;

                    // Bounding area

                    l19.X = s.X;
                    l19.Y = s.Y;
                    l19.Z = s.Z;

                    // Only Z is fixed here, and X and Y come from the location branch.
                    l20.Z = e.Z;// Other coordinates are defined depending on front/back/top/bottom axis location

                    return;
                }
            }
        }

        /// <summary>
        /// Returns how far each tick type reaches past the axis line, as a value of 0 or below when
        /// line lengths are not negative. marginStart comes from the major tick style and marginEnd
        /// from the minor one, and a null style leaves its margin at 0.
        /// </summary>
        void CalculateTickMargins(Axes.Axis3DBase axis, out float marginStart, out float marginEnd, AxisAlignment3D alignment)
        {
            float majorLength = 0;
            float minorLength = 0;

            marginStart = 0;
            marginEnd = 0;

            // For inside alignment, Near ticks give the full negative length, Center gives half of
            // it, and Far gives 0.
            if (alignment == AxisAlignment3D.Inside)
            {
                if (axis.m_majorTickStyle != null)
                {
                    // The integer line length is stored in a float, so halving does not truncate.
                    // Example: length 7 with Center gives -3.5.
                    majorLength = axis.m_majorTickStyle.m_iLineLength;
                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                        marginStart = -majorLength;
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                        marginStart = -majorLength / 2;
                }

                if (axis.m_minorTickStyle != null)
                {
                    minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                        marginEnd = -minorLength;
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                        marginEnd = -minorLength / 2;
                }
            }
            else // AxisAlignment3D.Outside
            {
                // Outside alignment mirrors the inside case: Far gives the full negative length,
                // Center gives half, and Near gives 0.
                if (axis.m_majorTickStyle != null)
                {
                    majorLength = axis.m_majorTickStyle.m_iLineLength;
                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                        marginStart = -majorLength;
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                        marginStart = -majorLength / 2;
                }

                if (axis.m_minorTickStyle != null)
                {
                    minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                        marginEnd = -minorLength;
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                        marginEnd = -minorLength / 2;
                }
            }

        }

        /// <summary>
        /// Same idea as CalculateTickMargins, but starting from the axis thickness. Both margins
        /// default to -thickness, and Outside alignment keeps that default whatever the tick styles
        /// are.
        /// </summary>
        void CalculateTickMarginsWithThickness(Axes.Axis3DBase axis, out float marginStart, out float marginEnd, AxisAlignment3D alignment)
        {
            float axisThickness = (float)axis.m_dAxisThickness;
            marginStart = -axisThickness;
            marginEnd = -axisThickness;

            // Any alignment other than Outside is handled here, not just Inside.
            if (alignment != AxisAlignment3D.Outside)
            {
                if (axis.m_majorTickStyle != null)
                {
                    float majorLength = axis.m_majorTickStyle.m_iLineLength;
                    // Near gives thickness minus length, and Center gives half the negative
                    // length, ignoring thickness. Far keeps -thickness. Example: thickness 3 and
                    // length 8 give -5 for Near, -4 for Center and -3 for Far.
                    if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                        marginStart = axisThickness - majorLength;
                    else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                        marginStart = -majorLength / 2;
                }

                // The minor tick style sets marginEnd by the same rule, and a null style leaves it
                // at -thickness.
                if (axis.m_minorTickStyle != null)
                {
                    float minorLength = axis.m_minorTickStyle.m_iLineLength;
                    if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                        marginEnd = axisThickness - minorLength;
                    else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                        marginEnd = -minorLength / 2;
                }
            }
        }
        #endregion
    }
}
