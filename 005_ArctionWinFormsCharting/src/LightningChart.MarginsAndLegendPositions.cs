/*
 * Keeps the XY view's margin fields in step with the chart's layout values, draws Fill styles into
 * shapes, and places legend boxes and the parts of their items. update_chart_margins copies layout
 * values and the edges of dsuyw into m_viewXY, resets the rounded-corner state and then calls
 * update_segments. Both draw_fill overloads can first draw a rotated shape into the stencil, then
 * build colour draw data for the gradient type into draw data fields of the Fill itself, draw it,
 * and disable the stencil again. checklegpositions and update_some_legend_boxes_position move
 * legend rectangles using their current size and position: the first aligns margin legends into
 * shared columns, and the second anchors graph legends to a Y-axis segment. small_icons and
 * big_icons work out checkbox, image, text and cell coordinates for one legend item from its row
 * and column.
 */
namespace Arction.WinForms.Charting {
    using System;
    using System.Windows.Forms;
    using Arction.RenderingDefinitions;
    using Arction.WinForms.Charting.Views;
    using Arction.WinForms.Charting.Views.ViewXY;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable {

        /// <summary>
        /// Update chart margins
        /// </summary>
        private void update_chart_margins() {

            // dsuza and dsuyz are written first because the next two lines read them, so dsuya
            // ends equal to dsuzl and dsuyb equal to dsuzk.
            dsuza = dsuzl;
            dsuyz = dsuzk;
            dsuya = dsuza;
            dsuyb = dsuyz;

            // Each margin is the matching edge of dsuyw truncated toward zero to an int, so an
            // edge at 12.9 gives a margin of 12.
            m_viewXY.m_iMarginLeft = (int)dsuyw.Left;
            m_viewXY.m_iMarginTop = (int)dsuyw.Top;
            m_viewXY.m_iMarginRight = (int)dsuyw.Right;
            m_viewXY.m_iMarginBottom = (int)dsuyw.Bottom;

            // Whenever dsvhe exists, its rounded-corner transform is reset and its rectangle set
            // to RectangleRD.Empty, so no transform or rectangle from the previous layout stays on
            // it.
            if (dsvhe != null) {
                if (dsvhe.m_rdRoundedCorners != null) {
                    dsvhe.m_rdRoundedCorners.ResetTransform();
                }

                dsvhe.SetRoundedCornersRect(RectangleRD.Empty);
            }

            // Runs last, after the margin fields and the rounded-corner state above have been
            // updated.
            update_segments();
        }

        /// <summary>
        /// Draw/render a fill model
        /// </summary>
        /// <param name = "area">The area for the fill</param>
        /// <param name = "transl">A translation point</param>
        /// <param name = "rotation">The rotation angle </param>
        /// <param name = "fillStyle">The fill</param>
        /// <param name = "legend">Whether the fill is drawn for a legend</param>
        /// <param name = "rotateAroundCenter">Whether the fill is clipped by a stencil of the rotated shape</param>
        internal void draw_fill(
            RectangleRD area,
            PointFloat transl,
            double rotation,
            Fill fillStyle,
            bool legend,
            bool rotateAroundCenter
        ) {

            // A null Fill or one with style None draws nothing. No stencil is enabled in that
            // case, so the DisableStencil at the end is never reached without a matching stencil.
            if (fillStyle == null || fillStyle.m_enumStyle == FillStyle.None) {
                return;
            }

            float width;
            float height;

            PointFloat pt;

            width = area.Width;
            height = area.Height;

            // With rotateAroundCenter a shape is first drawn into the stencil so the colour fill
            // drawn afterwards is clipped by it. The stencil is disabled again at the end of the
            // method.
            if (rotateAroundCenter) {

                var rotationPt = new PointFloat(
                    area.X + area.Width / 2.0f,
                    area.Y + area.Height / 2.0f
                );

                // Offset of the translation point from the area centre, scaled to pixels with the
                // sign of Y flipped. For a 100×50 area, transl (0, 0.5) gives (50, 0) and transl
                // (0.5, 0.5) gives (0, 0), which leaves the pivot at the centre.
                var ptRotationPointInRect = new PointFloat(
                    (0.5f - transl.X) * width,
                    (transl.Y - 0.5f) * height
                    );

                //rotate the point around the center of the rectangle
                PointFloat ptRotatePoint = MathRoutines.RotatePointAroundPoint(
                    new PointFloat(ptRotationPointInRect.X, ptRotationPointInRect.Y),
                    MathRoutines.DegreesAsRadians(rotation)
                );

                // The rotated offset is truncated to whole pixels before it moves the pivot. X is
                // added and Y subtracted, matching the sign flip above.
                rotationPt.X += (int)ptRotatePoint.X;
                rotationPt.Y -= (int)ptRotatePoint.Y;

                // The offset is already folded into rotationPt, so the stencil shape is anchored
                // at its own middle.
                pt = new PointFloat(0.5f, 0.5f);
                if (legend) {
                    // A multiple of 90 degrees with a centred translation leaves the rectangle
                    // axis aligned, so the plain area overload is used; any other angle or pivot
                    // needs the rotated-rectangle overload. In C#, -180 % 90.0 is -0.0, which also
                    // compares equal to 0.0.
                    if (rotation % 90.0 == 0.0 && transl.X == 0.5 && transl.Y == 0.5) {
                        m_rd.MakeRectangle(
                            area,
                            rotation,
                            ColorRD.White,
                            ColorRD.White,
                            ref fillStyle.m_drawDataStencil
                        );
                    } else {
                        m_rd.MakeRectangle(
                            pt,
                            rotationPt,
                            width,
                            height,
                            (float)rotation,
                            ColorRD.White,
                            ColorRD.White,
                            ref fillStyle.m_drawDataStencil
                        );
                    }

                } else {
                    float minWidthOrHeight;
                    minWidthOrHeight = width < height ? width : height;

                    // Outside legends the stencil is an ellipse for RadialStretched and a circle
                    // for every other gradient type, never a rectangle.
                    var isRadial = fillStyle.m_enumGradientFillType == GradientFill.RadialStretched;

                    //radial
                    if (isRadial) {
                        // The ellipse axes are the sides times √2 plus one pixel, kept as floats;
                        // for 100×50 that is about 142.4×71.7.
                        width = (float)(width * Math.Sqrt(2)) + 1;
                        height = (float)(height * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(
                            rotationPt,
                            0,
                            2 * Math.PI,
                            MathRoutines.DegreesAsRadians(rotation),
                            width,
                            height,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            minWidthOrHeight,
                            ref fillStyle.m_drawDataStencil
                        );

                    } else {
                        // Circle of radius half the shorter side, for 100×50 a radius of 25.
                        // tmp___0 and rdBound are passed by reference only for this call and are
                        // not read afterwards.
                        PointFloat[] tmp___0 = null;
                        RectangleRD rdBound = new RectangleRD();
                        m_rd.MakeCircleSectorDrawData(
                            rotationPt,
                            0,
                            2 * Math.PI, 0, 0,
                            minWidthOrHeight / 2.0,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            minWidthOrHeight / 2.0 + 1, ref tmp___0, ref rdBound,
                            ref fillStyle.m_drawDataStencil
                        );
                    }
                }

                // The stencil is cleared before the new shape is drawn into it.
                m_rd.ClearStencil(dsvbm, 0);

                m_rd.DrawDataAsStencil(fillStyle.m_drawDataStencil);
            }

            // Width and height are reset here because the RadialStretched stencil branch enlarged
            // them by √2. ptLocation starts at the area centre.
            float fillWidth = area.Width;
            float fillHeight = area.Height;
            width = area.Width;
            height = area.Height;

            var ptLocation = new PointFloat(area.X + fillWidth / 2.0f, area.Y + fillHeight / 2.0f);

            var gradientFill = fillStyle.m_enumGradientFillType;

            if (gradientFill != GradientFill.Solid) {

                // Only these four gradient types build colour draw data in this branch. For any
                // other non-solid type m_drawDataColorFill is left as it is and is drawn below if
                // it is not null.
                if (gradientFill == GradientFill.Cylindrical || gradientFill == GradientFill.Linear || gradientFill == GradientFill.Radial || gradientFill == GradientFill.RadialStretched) {

                    // Same pivot shift as for the stencil: the rotated, truncated translation
                    // offset moves ptLocation away from the area centre.
                    var ptRotationPointInRect = new PointFloat(
                        (0.5f - transl.X) * width,
                        (transl.Y - 0.5f) * height
                    );

                    //rotate the point around the center of the rectangle
                    PointFloat ptRotatePoint = MathRoutines.RotatePointAroundPoint(
                        new PointFloat(ptRotationPointInRect.X, ptRotationPointInRect.Y),
                        MathRoutines.DegreesAsRadians(rotation)
                    );

                    ptLocation.X += (int)ptRotatePoint.X;
                    ptLocation.Y -= (int)ptRotatePoint.Y;

                    // The offset has already moved ptLocation, so the shapes below are anchored at
                    // their middle.
                    transl.X = 0.5f;
                    transl.Y = 0.5f;

                    double dCylindricalAngle = 0;
                    double dGradientDirection = 0;

                    if (gradientFill == GradientFill.Cylindrical ||
                        gradientFill == GradientFill.Linear) {

                        // The shape rotation is added to the gradient direction, with both reduced
                        // modulo 360, so rotation 30 and direction 350 give 20. The C# remainder
                        // keeps the sign of its left operand, so rotation -30 with direction 0
                        // gives -30.
                        dCylindricalAngle = fillStyle.m_dGradientDirection % 360.0;
                        dGradientDirection = (rotation % 360.0 + dCylindricalAngle) % 360.0;

                        // For legends and non-square areas, the fill is enlarged to the bounding
                        // box of the area turned by the gradient's own direction, not by the shape
                        // rotation. A square area outside a legend keeps its own size.
                        if (legend || area.Width != area.Height) {
                            float transformedWidth;
                            float transformedHeight;
                            transformedWidth = area.Width;
                            transformedHeight = area.Height;
                            width = area.Width;
                            height = area.Height;
                            //Make sure that the cylindrical angle is between [0,360]

                            if (dCylindricalAngle < 0) {
                                dCylindricalAngle += 360.0;
                            }

                            // The angle is folded into 0 to 90 degrees. The ranges 90 to 180 and
                            // 270 to 360 also swap width and height, which gives the same bounding
                            // box as the unfolded angle. For 120 degrees on 100×50, the sides
                            // become 50×100 and the angle becomes 30.
                            if (dCylindricalAngle <= 90) {
                                //first quadrant: no swap
                            } else if (dCylindricalAngle <= 180) {
                                float temporary;
                                temporary = transformedHeight;
                                transformedHeight = transformedWidth;
                                transformedWidth = temporary;

                                dCylindricalAngle -= 90;
                            } else if (dCylindricalAngle <= 270) {
                                dCylindricalAngle -= 180;
                            } else {
                                float temporary;
                                temporary = transformedHeight;
                                transformedHeight = transformedWidth;
                                transformedWidth = temporary;

                                dCylindricalAngle -= 270;
                            }

                            dCylindricalAngle = MathRoutines.DegreesAsRadians(dCylindricalAngle);
                            double sin = Math.Sin(dCylindricalAngle);
                            double cos = Math.Cos(dCylindricalAngle);

                            // Bounding box of the turned rectangle, rounded up to whole pixels:
                            // 100×50 at 30 degrees gives ceil(86.6 + 25) = 112 by ceil(50 + 43.3)
                            // = 94.
                            fillWidth = (int)Math.Ceiling(transformedWidth * cos + transformedHeight * sin);
                            fillHeight = (int)Math.Ceiling(transformedWidth * sin + transformedHeight * cos);
                        }
                    }

                    // The cylinder is given the end, start and end colours in that order, and the
                    // linear gradient runs from start to end. Both use the combined direction, not
                    // the folded angle used for sizing.
                    if (gradientFill == GradientFill.Cylindrical) {

                        m_rd.MakeCylinder(
                            new PointFloat(transl.X, transl.Y),
                            ptLocation,
                            fillWidth,
                            fillHeight,
                            (float)dGradientDirection,
                            fillStyle.m_colorScaleEnd,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            ref fillStyle.m_drawDataColorFill
                        );

                    } else if (gradientFill == GradientFill.Linear) {

                        m_rd.MakeRectangle(
                            new PointFloat(transl.X, transl.Y),
                            ptLocation,
                            fillWidth,
                            fillHeight,
                            (float)dGradientDirection,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            ref fillStyle.m_drawDataColorFill
                        );
                    } else { //radial

                        // Radial fills use half the shorter side as the radius. Legends use the
                        // diagonal plus two instead, so for 30×20 the value is (int)36.06 + 2 =
                        // 38, a radius of 19 that reaches past the corners.
                        float minWidthOrHeight;
                        minWidthOrHeight = width < height ? width : height;

                        if (legend) {
                            minWidthOrHeight = (int)Math.Sqrt(width * width + height * height) + 2;
                        }

                        var isRadial = fillStyle.m_enumGradientFillType == GradientFill.RadialStretched;

                        if (isRadial) {
                            // Here the √2 scaling is truncated to whole pixels before one is
                            // added, so a side of 100 gives 142, unlike the float scaling in the
                            // stencil branch.
                            width = (int)(width * Math.Sqrt(2)) + 1;
                            height = (int)(height * Math.Sqrt(2)) + 1;
                            m_rd.MakeEllipseSectorDrawData(
                                ptLocation,
                                0,
                                2 * Math.PI,
                                MathRoutines.DegreesAsRadians(rotation),
                                width,
                                height,
                                fillStyle.m_colorScaleStart,
                                fillStyle.m_colorScaleEnd,
                                minWidthOrHeight,
                                ref fillStyle.m_drawDataColorFill
                            );

                        } else {
                            PointFloat[] tmp__ = null;
                            RectangleRD rdBound = new RectangleRD();
                            m_rd.MakeCircleSectorDrawData(
                                ptLocation,
                                0,
                                2 * Math.PI,
                                0,
                                0,
                                minWidthOrHeight / 2.0,
                                fillStyle.m_colorScaleStart,
                                fillStyle.m_colorScaleEnd,
                                minWidthOrHeight / 2.0 + 1,
                                ref tmp__,
                                ref rdBound,
                                ref fillStyle.m_drawDataColorFill
                            );
                        }
                    }
                }

            } else if (rotation % 90.0 == 0.0 && transl.X == 0.5 && transl.Y == 0.5) {

                // Solid fill: a multiple of 90 degrees with a centred translation uses the area
                // overload. Both colour arguments are the start colour, which gives one flat
                // colour.
                m_rd.MakeRectangle(
                    area,
                    rotation,
                    fillStyle.m_colorScaleStart,
                    fillStyle.m_colorScaleStart,
                    ref fillStyle.m_drawDataColorFill
                );

            } else {

                // ptLocation is still the area centre here because the translation offset is
                // applied only in the gradient branch. transl itself is passed as the anchor of
                // the rotated rectangle.
                m_rd.MakeRectangle(
                    new PointFloat(transl.X, transl.Y),
                    ptLocation,
                    width,
                    height,
                    (float)rotation,
                    fillStyle.m_colorScaleStart,
                    fillStyle.m_colorScaleStart,
                    ref fillStyle.m_drawDataColorFill
                );
            }

            // Drawn only when some branch has produced draw data.
            if (fillStyle.m_drawDataColorFill != null) {

                m_rd.DrawWithDrawData(fillStyle.m_drawDataColorFill);

            }

            // Pairs with the stencil drawn at the start. Without rotateAroundCenter the stencil
            // state is not touched.
            if (rotateAroundCenter) {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Same drawing as the overload above but without a translation point, so the shape always
        /// pivots on the area centre. The gradient direction and fill size are worked out before
        /// the gradient type is checked, even for solid fills, which do not use them.
        /// </summary>
        internal void draw_fill(RectangleRD area, double rotation, Fill fillStyle, bool legend, bool rotateAroundCenter) {

            // A null Fill or style None returns before any stencil work.
            if (fillStyle == null || fillStyle.m_enumStyle == FillStyle.None) {
                return;
            }

            float width;
            float height;

            width = area.Width;
            height = area.Height;

            float transformedWidth;
            float transformedHeight;

            if (rotateAroundCenter) {

                PointFloat rotationCenter = new PointFloat(
                    area.X + area.Width / 2.0f,
                    area.Y + area.Height / 2.0f
                    );

                // The anchor is always the middle of the shape.
                PointFloat transl = new PointFloat(0.5f, 0.5f);

                if (legend) {

                    // For legends only the angle decides: a multiple of 90 uses the axis-aligned
                    // area overload, and any other angle uses the rotated rectangle.
                    if (rotation % 90.0 == 0.0) {
                        m_rd.MakeRectangle(
                            area,
                            rotation,
                            ColorRD.White,
                            ColorRD.White,
                            ref fillStyle.m_drawDataStencil
                        );
                    } else {
                        m_rd.MakeRectangle(
                            transl,
                            rotationCenter,
                            width,
                            height,
                            (float)rotation,
                            ColorRD.White,
                            ColorRD.White,
                            ref fillStyle.m_drawDataStencil
                        );
                    }

                } else {

                    // Outside legends the stencil is a √2-enlarged ellipse for RadialStretched and
                    // a circle of radius half the shorter side for every other type, as in the
                    // other overload.
                    float dMinWidthOrHeight = width < height ? width : height;

                    if (fillStyle.m_enumGradientFillType == GradientFill.RadialStretched) {
                        width = (float)(width * Math.Sqrt(2)) + 1;
                        height = (float)(height * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(
                            rotationCenter,
                            0,
                            2 * Math.PI,
                            MathRoutines.DegreesAsRadians(rotation),
                            width,
                            height,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            dMinWidthOrHeight,
                            ref fillStyle.m_drawDataStencil
                        );

                    } else {

                        PointFloat[] tmp___0 = null;
                        RectangleRD rdBound = new RectangleRD();

                        m_rd.MakeCircleSectorDrawData(
                            rotationCenter,
                            0,
                            2 * Math.PI,
                            0, 0,
                            dMinWidthOrHeight / 2.0,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            dMinWidthOrHeight / 2.0 + 1.0,
                            ref tmp___0,
                            ref rdBound,
                            ref fillStyle.m_drawDataStencil
                        );
                    }
                }

                // The stencil is cleared before the shape is drawn into it.
                m_rd.ClearStencil(dsvbm, 0);

                m_rd.DrawDataAsStencil(fillStyle.m_drawDataStencil);
            }

            // These values are reset because the stencil branch may have enlarged width and
            // height. ptLocation is the area centre and never moves in this overload.
            transformedWidth = area.Width;
            transformedHeight = area.Height;
            width = area.Width;
            height = area.Height;

            float fillWidth = transformedWidth;
            float fillHeight = transformedHeight;

            var ptLocation = new PointFloat(area.X + fillWidth / 2.0f, area.Y + fillHeight / 2.0f);

            //Make sure that the cylindrical angle is between [0,360]
            double cylindricalAngle = fillStyle.m_dGradientDirection % 360.0;

            //Rotate the fill direction by the shape rotation 
            double fGradientDir = (rotation % 360.0 + cylindricalAngle) % 360.0;
            // Legends and non-square areas get the bounding box of the area turned by the folded
            // gradient direction, for example 112×94 for 100×50 at 30 degrees. Square areas
            // outside a legend keep the area size.
            if (legend || area.Width != area.Height) {

                // -30 becomes 330 here. That falls in the fourth quadrant, so the sides swap and
                // the angle becomes 60.
                if (cylindricalAngle < 0) {
                    cylindricalAngle += 360;
                }

                // Folding with swaps works as in the first overload; for example, 200 degrees
                // keeps the sides and becomes 20.
                if (cylindricalAngle <= 90) {
                    //first quadrant: no swap
                } else if (cylindricalAngle <= 180) {

                    float temporary;
                    temporary = transformedHeight;
                    transformedHeight = transformedWidth;
                    transformedWidth = temporary;

                    cylindricalAngle -= 90;
                } else if (cylindricalAngle <= 270) {
                    cylindricalAngle -= 180;
                } else {
                    float temporary;
                    temporary = transformedHeight;
                    transformedHeight = transformedWidth;
                    transformedWidth = temporary;

                    cylindricalAngle -= 270;
                }

                cylindricalAngle = MathRoutines.DegreesAsRadians(cylindricalAngle);

                double sin = Math.Sin(cylindricalAngle);
                double cos = Math.Cos(cylindricalAngle);

                // Rounded up to whole pixels.
                fillWidth = (int)Math.Ceiling(transformedWidth * cos + transformedHeight * sin);
                fillHeight = (int)Math.Ceiling(transformedWidth * sin + transformedHeight * cos);
            } else {
                cylindricalAngle = MathRoutines.DegreesAsRadians(cylindricalAngle);
            }

            var gradientFill = fillStyle.m_enumGradientFillType;

            if (gradientFill != GradientFill.Solid) {

                if (gradientFill == GradientFill.Cylindrical || gradientFill == GradientFill.Linear || gradientFill == GradientFill.Radial || gradientFill == GradientFill.RadialStretched) {

                    // Every gradient shape is anchored at its middle on the area centre.
                    PointFloat transl = new PointFloat(0.5f, 0.5f);

                    // The cylinder gets the end, start and end colours, and the linear rectangle
                    // runs from start to end. Both use the combined direction fGradientDir.
                    if (gradientFill == GradientFill.Cylindrical) {

                        m_rd.MakeCylinder(
                            transl,
                            ptLocation,
                            fillWidth,
                            fillHeight,
                            (float)fGradientDir,
                            fillStyle.m_colorScaleEnd,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            ref fillStyle.m_drawDataColorFill
                        );

                    } else if (gradientFill == GradientFill.Linear) {

                        m_rd.MakeRectangle(transl,
                            ptLocation,
                            fillWidth,
                            fillHeight,
                            (float)fGradientDir,
                            fillStyle.m_colorScaleStart,
                            fillStyle.m_colorScaleEnd,
                            ref fillStyle.m_drawDataColorFill
                        );

                    } else { //radial

                        // Half the shorter side as the radius, or for legends the diagonal plus
                        // two, so 30×20 gives 38.
                        float minWidthOrHeight;
                        minWidthOrHeight = width < height ? width : height;

                        if (legend) {
                            minWidthOrHeight = (int)Math.Sqrt(width * width + height * height) + 2;
                        }

                        if (fillStyle.m_enumGradientFillType == GradientFill.RadialStretched) {
                            // The √2 scaling is truncated before one is added, so 100 gives 142.
                            width = (int)(width * Math.Sqrt(2)) + 1;
                            height = (int)(height * Math.Sqrt(2)) + 1;
                            m_rd.MakeEllipseSectorDrawData(
                                ptLocation,
                                0,
                                2 * Math.PI,
                                MathRoutines.DegreesAsRadians(rotation),
                                width,
                                height,
                                fillStyle.m_colorScaleStart,
                                fillStyle.m_colorScaleEnd,
                                minWidthOrHeight,
                                ref fillStyle.m_drawDataColorFill
                            );

                        } else {

                            PointFloat[] tmp__ = null;
                            RectangleRD rdBound = new RectangleRD();

                            m_rd.MakeCircleSectorDrawData(
                                ptLocation,
                                0,
                                2 * Math.PI,
                                0, 0,
                                minWidthOrHeight / 2.0,
                                fillStyle.m_colorScaleStart,
                                fillStyle.m_colorScaleEnd,
                                minWidthOrHeight / 2.0 + 1.0,
                                ref tmp__,
                                ref rdBound,
                                ref fillStyle.m_drawDataColorFill
                            );
                        }
                    }
                }

            } else if (rotation % 90.0 == 0.0) {

                // Solid fill at a multiple of 90 degrees uses the area overload, with the start
                // colour for both colour arguments.
                m_rd.MakeRectangle(
                    area,
                    rotation,
                    fillStyle.m_colorScaleStart,
                    fillStyle.m_colorScaleStart,
                    ref fillStyle.m_drawDataColorFill
                );

            } else {

                // Any other angle gives a rotated rectangle anchored at its middle on the area
                // centre, sized by the area rather than the enlarged fill size.
                PointFloat transl = new PointFloat(0.5f, 0.5f);

                m_rd.MakeRectangle(transl,
                    ptLocation,
                    width,
                    height,
                    (float)rotation,
                    fillStyle.m_colorScaleStart,
                    fillStyle.m_colorScaleStart,
                    ref fillStyle.m_drawDataColorFill
                );
            }

            // Drawn only when some branch has produced draw data.
            if (fillStyle.m_drawDataColorFill != null) {

                m_rd.DrawWithDrawData(fillStyle.m_drawDataColorFill);

            }

            // Pairs with the stencil drawn at the start of the method.
            if (rotateAroundCenter) {
                m_rd.DisableStencil();
            }

        }

        /// <summary>
        /// Lines up the visible legend boxes outside the margins in the left and right margin
        /// columns. A first pass measures each column from the boxes' current rectangles, and a
        /// second pass sets each box's X from its AlignmentInVerticalMargin.
        /// </summary>
        private void checklegpositions() {

            // Left column: leftMarginLeft takes the X of the last left-side box seen, and
            // leftMarginRight keeps the largest right edge.
            int leftMarginLeft = 0;
            int leftMarginRight = 0;

            // Right column: rightMarginLeft starts at int.MaxValue and keeps the smallest X, while
            // rightMarginRight takes the right edge of the last right-side box seen.
            int rightMarginLeft = 0x7FFFFFFF;
            int rightMarginRight = 0;

            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++) {

                var legend = m_viewXY.m_listLegendBoxes[i];

                if (legend.m_bVisible && legend.m_bInsideMargins == false) {

                    switch (legend.m_position) {
                        // Top-centre and bottom-centre boxes belong to neither column and are not
                        // moved.
                        case LegendBoxPosition.TopCenter:
                        case LegendBoxPosition.BottomCenter:
                            break;

                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:

                            leftMarginLeft = legend.m_rect.X;

                            if (leftMarginRight < legend.m_rect.X + legend.m_rect.Width) {
                                leftMarginRight = legend.m_rect.X + legend.m_rect.Width;
                            }

                            break;

                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:

                            rightMarginRight = legend.m_rect.X + legend.m_rect.Width;

                            if (rightMarginLeft > legend.m_rect.X) {
                                rightMarginLeft = legend.m_rect.X;
                            }

                            break;

                        // A box centred in the graph's right margin sets the column's right edge
                        // to dsuza - 1 and widens the left edge to fit the box's width.
                        case LegendBoxPosition.GraphRightMarginCenter:

                            rightMarginRight = dsuza - 1;

                            if (rightMarginRight - legend.m_rect.Width < rightMarginLeft) {
                                rightMarginLeft = rightMarginRight - legend.m_rect.Width;
                            }

                            break;
                    }
                }
            }

            // Column midpoints for centre alignment. Left boxes at X 5 with widths 80 and 120 give
            // a column from 5 to 125 with midpoint 65, and the 80-wide box moves to X 25.
            int middle1 = (leftMarginLeft + leftMarginRight) / 2;
            int middle2 = (rightMarginLeft + rightMarginRight) / 2;

            // The second pass uses the same visibility and margin filter, so it moves only boxes
            // measured above. Any alignment value other than the three handled leaves X unchanged.
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++) {

                var legend = m_viewXY.m_listLegendBoxes[i];

                if (legend.m_bVisible && legend.m_bInsideMargins == false) {

                    switch (legend.m_position) {
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:

                            switch (legend.m_alignmentInVerticalMargin) {

                                // Left
                                case AlignmentInVerticalMargin.Left:
                                    legend.m_rect.X = leftMarginLeft;
                                    break;

                                // Center
                                case AlignmentInVerticalMargin.Center:
                                    legend.m_rect.X = middle1 - legend.m_rect.Width / 2;
                                    break;

                                // Right
                                case AlignmentInVerticalMargin.Right:
                                    legend.m_rect.X = leftMarginRight - legend.m_rect.Width;
                                    break;
                            }

                            break;

                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                        case LegendBoxPosition.GraphRightMarginCenter:

                            switch (legend.m_alignmentInVerticalMargin) {

                                // left
                                case AlignmentInVerticalMargin.Left:
                                    legend.m_rect.X = rightMarginLeft;
                                    break;

                                // center
                                case AlignmentInVerticalMargin.Center:
                                    legend.m_rect.X = middle2 - legend.m_rect.Width / 2;
                                    break;

                                // right
                                case AlignmentInVerticalMargin.Right:
                                    legend.m_rect.X = rightMarginRight - legend.m_rect.Width;
                                    break;
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Place legend boxes over graph.
        /// </summary>
        private void update_some_legend_boxes_position(LegendBoxXY legend) {

            // Only boxes outside the margins are placed, and only if their position lies between
            // GraphTopLeft and GraphBottomRight in the enum's numeric order. Positions in that
            // range without a case below keep their rectangle.
            if (legend.m_bInsideMargins == false) {

                if (legend.m_position >= LegendBoxPosition.GraphTopLeft &&
                    legend.m_position <= LegendBoxPosition.GraphBottomRight) {

                    GraphSegmentInfo info = m_viewXY.m_graphSegmentInfo;

                    bool extraSpacing = m_viewXY.m_bAutoSpaceLegendBoxes;
                    int targetSegmentIndex = legend.m_iSegmentIndex;
                    YAxesLayout layout = m_viewXY.m_axisLayout.m_YAxesLayout;

                    // && binds tighter than ||, so the index falls back to segment 0 in two cases:
                    // a stacked layout with no Y axis at that index, or any layered layout.
                    if (layout == YAxesLayout.Stacked &&
                        m_viewXY.m_listYAxes.Count - 1 < targetSegmentIndex ||
                        layout == YAxesLayout.Layered) {
                        targetSegmentIndex = 0;
                    }

                    switch (legend.m_position) {
                        case LegendBoxPosition.GraphTopLeft:

                            // Left-aligned boxes start one pixel right of dsvgz, but never closer
                            // than one pixel to the left margin.
                            legend.m_rect.X = (int)dsvgz + 1;

                            if (legend.m_rect.X < m_viewXY.m_iMarginLeft + 1) {
                                legend.m_rect.X = m_viewXY.m_iMarginLeft + 1;
                            }

                            graphtopleftintopcenterandtopright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;

                        case LegendBoxPosition.GraphTopCenter:

                            // The box is centred on the graph rectangle. Its width is halved with
                            // integer division, so a width of 81 shifts it by 40.
                            legend.m_rect.X = (int)(m_viewXY.m_graphRect.X + m_viewXY.m_graphRect.Width / 2.0f - legend.m_rect.Width / 2);

                            graphtopleftintopcenterandtopright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;

                        case LegendBoxPosition.GraphTopRight:

                            // The box's right edge sits on the graph's right edge.
                            legend.m_rect.X = (int)(m_viewXY.m_graphRect.Right - legend.m_rect.Width);

                            graphtopleftintopcenterandtopright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;

                        case LegendBoxPosition.GraphLeftMarginCenter:

                            // The box is centred vertically on the target segment, so top 100,
                            // bottom 300 and height 40 give Y 180. Only Y changes here; in this
                            // file X for these positions is set only by checklegpositions.
                            legend.m_rect.Y = (int)((info.SegmentTops[targetSegmentIndex] + info.SegmentBottoms[targetSegmentIndex]) / 2.0f - legend.m_rect.Height / 2);

                            break;

                        case LegendBoxPosition.GraphRightMarginCenter:

                            legend.m_rect.Y = (int)((info.SegmentTops[targetSegmentIndex] + info.SegmentBottoms[targetSegmentIndex]) / 2.0f - legend.m_rect.Height / 2);

                            break;

                        case LegendBoxPosition.GraphBottomLeft:

                            // Same horizontal rule as GraphTopLeft.
                            legend.m_rect.X = (int)dsvgz + 1;

                            if (legend.m_rect.X < m_viewXY.m_iMarginLeft + 1) {
                                legend.m_rect.X = m_viewXY.m_iMarginLeft + 1;
                            }

                            graphbottomleftandbottomcenterandbottomright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;

                        case LegendBoxPosition.GraphBottomCenter:

                            legend.m_rect.X = (int)(m_viewXY.m_graphRect.X + m_viewXY.m_graphRect.Width / 2.0f - legend.m_rect.Width / 2);

                            graphbottomleftandbottomcenterandbottomright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;

                        case LegendBoxPosition.GraphBottomRight:

                            legend.m_rect.X = (int)(m_viewXY.m_graphRect.Right - legend.m_rect.Width);

                            graphbottomleftandbottomcenterandbottomright(legend, info, extraSpacing, targetSegmentIndex, layout);

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Y for the top-anchored graph positions, starting from the target segment's top.
        /// </summary>
        private void graphtopleftintopcenterandtopright(LegendBoxXY legend, GraphSegmentInfo info, bool extraSpacing, int targetSegmentIndex, YAxesLayout layout) {

            legend.m_rect.Y = (int)info.SegmentTops[targetSegmentIndex];

            // With auto spacing the box is lifted above the segment top into the gap: top 100,
            // height 40, gap 10 and border 1 give 100 - (40 + 5 + 1) = 54. For the first segment
            // or a layered layout, half the gap is added back, which gives 59.
            if (extraSpacing == true) {

                legend.m_rect.Y -= (int)(legend.m_rect.Height + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth);

                if (layout == YAxesLayout.Layered || targetSegmentIndex == 0) {
                    legend.m_rect.Y += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }

            } else if (targetSegmentIndex == 0) {
                // Without auto spacing the box sits at the segment top, one pixel lower for the
                // first segment.
                legend.m_rect.Y += 1;
            }

            // Outside layered layouts, outside-segment alignment moves the box down by its border
            // width. It moves down by half the gap more when the box's own segment index, not the
            // possibly reset target index, is above 0.
            if (legend.m_alignmentInSegmentGap == AlignmentInSegmentGap.OutsideSegment && layout != YAxesLayout.Layered) {

                // In case of outside alignment, segment top falls in between graph rect top and the top of this segment
                legend.m_rect.Y += legend.m_iBorderWidth;

                if (legend.m_iSegmentIndex > 0) {
                    legend.m_rect.Y += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
        }

        /// <summary>
        /// Sets Y for the bottom-anchored graph positions, starting from the target segment's
        /// bottom.
        /// </summary>
        private void graphbottomleftandbottomcenterandbottomright(LegendBoxXY legend, GraphSegmentInfo info, bool extraSpacing, int targetSegmentIndex, YAxesLayout layout) {

            legend.m_rect.Y = (int)info.SegmentBottoms[targetSegmentIndex];

            // With auto spacing the box starts below the segment bottom by half the gap plus the
            // border, so bottom 300, gap 10 and border 1 give 306.
            if (extraSpacing == true) {

                legend.m_rect.Y += (int)(m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth);

                if (layout != YAxesLayout.Layered) {

                    // Outside-segment alignment takes that offset back again, which leaves Y at
                    // the segment bottom.
                    if (legend.m_alignmentInSegmentGap == AlignmentInSegmentGap.OutsideSegment) {

                        // In case of outside alignment, segment bottom falls in between graph rect top and the top of this segment
                        legend.m_rect.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;

                    } else {

                        // For the last segment of a segmented or stacked layout, half the gap is
                        // taken back, so 306 becomes 301.
                        if ((layout == YAxesLayout.Segmented && legend.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1) ||
                            (layout == YAxesLayout.Stacked && legend.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1)) {

                            // Bottom segment
                            legend.m_rect.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;

                        }
                    }
                } else {

                    // Layered layouts take back half the gap, so 306 becomes 301.
                    legend.m_rect.Y -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }

            } else {

                // Without auto spacing the box is raised by m_iHeight from the segment bottom. It
                // is raised one pixel more for the last Y axis outside layered layouts.
                legend.m_rect.Y -= legend.m_iHeight;

                if (layout != YAxesLayout.Layered && targetSegmentIndex == m_viewXY.m_listYAxes.Count - 1) {
                    legend.m_rect.Y--;
                }
            }
        }

        /// <summary>
        /// Works out the positions of the checkbox, image, text and whole cell of one legend item
        /// for the small icon mode, using the cell's row and column and the given X and Y offsets.
        /// </summary>
        private static void small_icons(
            LegendBoxBase legend,
             int left,
             int top,
             int margin,
             int offsetX,
             int offsetY,
             int row,
             int column,
             int rowHeight,
             int columnWidth,
             int itemHeight,
             bool bTouched,
             bool bCellMousedOver,
             out int textLeft,
             out int itemTop,
             out int checkBoxLeft,
             out int checkBoxTop,
             out int imageLeft,
             out int checkBoxCenterY,
             out int cellLeft,
             out int cellTop,
             ref PointInt ptContentLeftAndTopForImage
            ) {

            // Items are laid out left to right as checkbox, image, text: left 10, margin 4, column
            // 1, column width 100 and offsetX 0 give checkBoxLeft 114. Legends on the right shift
            // everything by 8 pixels.
            checkBoxLeft = left + margin + column * columnWidth - offsetX;

            if (legend.isLegendToTheRight()) {
                checkBoxLeft += 8;
            }

            imageLeft = checkBoxLeft;

            // The checkbox takes m_iImageWidth plus a 4-pixel gap, so with width 12 the image
            // starts at 130.
            if (legend.m_bShowCheckboxes) {

                imageLeft = imageLeft + (legend.m_iImageWidth + 4);

            }

            textLeft = imageLeft;

            // The icon takes its width plus 4, so with icon width 16 the text starts at 150.
            // Without checkboxes or icons, all three positions are the same.
            if (legend.m_bShowIcons) {

                textLeft = textLeft + (legend.m_iJITLoadIconWidth + 4);

            }

            // The item top comes from the row plus 2 pixels, and moves 2 more when bTouched is
            // set.
            itemTop = top + margin + row * rowHeight - offsetY + 2;

            if (bTouched == true) {

                itemTop = itemTop + 2;
            }

            // A checkbox taller than the item pushes the item down by half the difference. For
            // checkbox 16 and item 12 that is 2.
            if (legend.m_bShowCheckboxes && itemHeight < legend.m_iImageWidth) {

                itemTop = itemTop + (legend.m_iImageWidth - itemHeight) / 2;
            }

            // The checkbox is centred on the item and then lifted 4 pixels: itemTop 20, item 12
            // and checkbox 16 give 20 + 6 - 8 - 4 = 14, with centre 22.
            checkBoxTop = itemTop + itemHeight / 2 - legend.m_iImageWidth / 2 - 4;

            checkBoxCenterY = checkBoxTop + legend.m_iImageWidth / 2;

            // The cell corner leaves out the margin and the extra 2 pixels.
            cellLeft = left + column * columnWidth - offsetX;

            cellTop = top + row * rowHeight - offsetY;

            // ptContentLeftAndTopForImage is written only when bTouched is false; otherwise the
            // caller's value is returned unchanged.
            if (!bTouched) {

                // With both checkbox and icon, X is the distance from checkbox to text. When the
                // checkbox is taller than the item, Y adds the checkbox centring shift to the
                // margin.
                if (legend.m_bShowCheckboxes && legend.m_bShowIcons) {

                    ptContentLeftAndTopForImage = new PointInt(
                        textLeft - checkBoxLeft,
                        itemHeight < legend.m_iImageWidth ? itemTop - checkBoxTop + margin : margin);

                    // When the cell is moused over, the icon width is taken off X.
                    if (bCellMousedOver == true) {
                        ptContentLeftAndTopForImage.X -= legend.m_iJITLoadIconWidth;
                    }

                } else if (legend.m_bShowCheckboxes && !legend.m_bShowIcons) {

                    // With a checkbox only, X gets 4 extra pixels.
                    ptContentLeftAndTopForImage = new PointInt(
                        textLeft - checkBoxLeft + 4,
                        itemHeight < legend.m_iImageWidth ? itemTop - checkBoxTop + margin : margin);
                } else if (!legend.m_bShowCheckboxes && legend.m_bShowIcons) {
                    // With an icon only, horizontal span layouts use the margin, and other layouts
                    // use the icon width plus 4.
                    if (legend.m_layout == LegendBoxLayout.HorizontalColumnSpan ||
                        legend.m_layout == LegendBoxLayout.HorizontalRowSpan) {

                        ptContentLeftAndTopForImage = new PointInt(
                            margin,
                            margin);
                    } else {

                        ptContentLeftAndTopForImage = new PointInt(
                            textLeft - imageLeft,
                            margin);
                    }
                } else {

                    // With neither shown, the margin is used on both axes.
                    ptContentLeftAndTopForImage = new PointInt(
                        margin,
                        margin);
                }

                // Legends on the right add the same 8 pixels as checkBoxLeft.
                if (legend.isLegendToTheRight()) {
                    ptContentLeftAndTopForImage.X += 8;
                }
            }
        }

        /// <summary>
        /// Same layout as small_icons but for the large icon mode. Icons are hidden while the cell
        /// is moused over, touched items move down 4 pixels instead of 2, and the content offsets
        /// use other constants.
        /// </summary>
        private static void big_icons(LegendBoxBase legend,
             int left,
             int top,
             int margin,
             int offsetX,
             int offsetY,
             int row,
             int column,
             int rowHeight,
             int columnWidth,
             int itemHeight,
             bool bTouched,
             bool bCellMousedOver,
             out int textLeft,
             out int itemTop,
             out int checkBoxLeft,
             out int checkBoxTop,
             out int imageLeft,
             out int checkBoxCenterY,
             out int cellLeft,
             out int cellTop,
             ref PointInt ptContentLeftAndTopForImage
            ) {

            // A moused-over cell counts as having no icon, so the text starts right after the
            // checkbox.
            bool showIcons = legend.m_bShowIcons && bCellMousedOver == false;

            checkBoxLeft = left + margin + column * columnWidth - offsetX;

            if (legend.isLegendToTheRight()) {
                checkBoxLeft += 8;
            }

            imageLeft = checkBoxLeft;

            if (legend.m_bShowCheckboxes) {

                imageLeft = imageLeft + (legend.m_iImageWidth + 4);

            }

            textLeft = imageLeft;

            if (showIcons) {

                textLeft = textLeft + (legend.m_iJITLoadIconWidth + 4);

            }

            itemTop = top + margin + row * rowHeight - offsetY + 2;

            // The item moves down 4 pixels here, against 2 in small_icons.
            if (bTouched == true) {
                itemTop += 4;
            }

            if (legend.m_bShowCheckboxes && itemHeight < legend.m_iImageWidth) {
                itemTop += (legend.m_iImageWidth - itemHeight) / 2;
            }

            checkBoxTop = itemTop + itemHeight / 2 - legend.m_iImageWidth / 2 - 4;

            checkBoxCenterY = checkBoxTop + legend.m_iImageWidth / 2;

            cellLeft = left + column * columnWidth - offsetX;

            cellTop = top + row * rowHeight - offsetY;

            if (!bTouched) {

                if (legend.m_bShowCheckboxes && showIcons) {

                    ptContentLeftAndTopForImage = new PointInt(
                        textLeft - checkBoxLeft,
                        itemHeight < legend.m_iImageWidth ? itemTop - checkBoxTop + margin : margin);

                } else if (legend.m_bShowCheckboxes && !showIcons) {

                    // A checkbox without an icon shifts the content by 8, not 4.
                    ptContentLeftAndTopForImage = new PointInt(
                        textLeft - checkBoxLeft + 8,
                        itemHeight < legend.m_iImageWidth ? itemTop - checkBoxTop + margin : margin);
                } else if (!legend.m_bShowCheckboxes && showIcons) {

                    // With an icon only, X is the margin plus the icon width plus 4, so margin 4
                    // and icon 16 give 24.
                    ptContentLeftAndTopForImage = new PointInt(
                        4 + margin + legend.m_iJITLoadIconWidth,
                        margin);
                } else {
                    // With neither shown, X is a fixed 8 and Y is the margin.
                    ptContentLeftAndTopForImage = new PointInt(
                        8,
                        margin);
                }

                // Legends on the right add the same 8 pixels as checkBoxLeft.
                if (legend.isLegendToTheRight()) {
                    ptContentLeftAndTopForImage.X += 8;
                }
            }
        }
    }
}
