/*
 * Builds the GPU geometry for the callout styles of an annotation: rectangle, rounded rectangle,
 * ellipse and triangle. Each routine takes the shape's corner vertices or its size, the data point
 * in pixels and a transform. It returns a filled triangle list and, when the border is visible, a
 * closed line strip, both created through the parent's device. The rectangle and rounded-rectangle
 * routines find which side the segment from the data point to this.xmjtb crosses first. They cut
 * an arrow base out of that side and add a triangle whose apex is this.xmjtb, splicing the same
 * three points into the border walk. Every routine leaves both outputs null when there is no
 * parent or device, so callers must accept null draw data.
 */
using System;
using SharpDX;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /// <summary>
        /// Draw special annotation "Callout", which arrow pointing towards side of rectangle.
        /// </summary>
        private void DrawRectangleCalloutTest(SharpDX.Matrix mat, PointFloat pointfDataPointInPXCoords, SharpDX.Vector2[] vVertices, out DrawData drawDataFill, out DrawData drawDataBorder)
        {
            // Both outputs start null so that the early return below hands back no fill and no
            // border.
            drawDataFill = null;
            drawDataBorder = null;

            // p0 and p1 end up as the base of the arrow on the crossed side. bDone stops the side
            // search after the first hit.
            PointFloat p0 = new PointFloat();
            PointFloat p1 = new PointFloat();
            bool bDone = false;
            // At most one of the four side flags becomes true. They choose where the arrow is
            // placed in the fill list and in the border walk.
            bool bTop = false;
            bool bBottom = false;
            bool bLeft = false;
            bool bRight = false;

            // Without a device no draw data can be created, so the method returns with both
            // outputs still null.
            if (this.Parent == null || this.Parent.Device == null)
            {
                return;
            }

            // P is the apex of the arrow triangle in both the fill and the border.
            PointFloat P = this.xmjtb;

            // The side search runs only for the Callout style. For any other style every flag
            // stays false and only the plain two-triangle rectangle is produced.
            if (this.m_style == AnnotationStyle.Callout)
            {
                if (!bDone)
                {
                    // vVertices 0 and 1 form the side treated as top, 2 and 3 the bottom, 0 and 2
                    // the left, and 1 and 3 the right. The border walk below relies on this
                    // layout.
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(vVertices[0].X, vVertices[0].Y),
                                    new PointFloat(vVertices[1].X, vVertices[1].Y)
                                };

                    // A side counts as crossed when SegmentIntersectsPolyline reports a hit for
                    // the segment from the data point to P. Sides are tried top, bottom, left,
                    // right and the first match wins, so a segment through a corner goes to the
                    // earlier side in that order.
                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        // p0 keeps the first listed vertex of the side and p1 the second. The
                        // border walk depends on this order to insert the arrow in the right
                        // direction.
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bTop = true;
                    }
                }

                // Bottom side, from vertex 2 to vertex 3, tried only if the top was not crossed.
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(vVertices[2].X, vVertices[2].Y),
                                    new PointFloat(vVertices[3].X, vVertices[3].Y)
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bBottom = true;
                    }
                }

                // Left side, from vertex 0 to vertex 2.
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(vVertices[0].X, vVertices[0].Y),
                                    new PointFloat(vVertices[2].X, vVertices[2].Y)
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bLeft = true;
                    }
                }

                // Right side, from vertex 1 to vertex 3. If none of the four sides is crossed, no
                // arrow is drawn.
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(vVertices[1].X, vVertices[1].Y),
                                    new PointFloat(vVertices[3].X, vVertices[3].Y)
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bRight = true;
                    }
                }

                // Make 3 changes towards middle.
                if (bBottom || bTop || bLeft || bRight)
                {
                    // The arrow base is narrowed to a quarter of the side. Points at fractions
                    // 0.25, 0.5 and 0.75 along p0 to p1 are taken, and the quarter on the side
                    // nearer this.xmjtb is kept, either 0.25–0.5 or 0.5–0.75.
                    PointFloat tp0 = ChartTools.CalcPointAt(p0, p1, 0.25f);
                    PointFloat tp1 = ChartTools.CalcPointAt(p0, p1, 0.50f);
                    PointFloat t2 = ChartTools.CalcPointAt(p0, p1, 0.75f);

                    // Squared distances are enough for the comparison, so no square root is taken.
                    // Example: side (0,0)-(100,0) with this.xmjtb at (90,-20) gives 65²+20²=4625
                    // to (25,0) and 15²+20²=625 to (75,0). The base therefore becomes
                    // (50,0)-(75,0).
                    float fDist0 = (this.xmjtb.X - tp0.X) * (this.xmjtb.X - tp0.X) + (this.xmjtb.Y - tp0.Y) * (this.xmjtb.Y - tp0.Y);
                    float fDist1 = (this.xmjtb.X - t2.X) * (this.xmjtb.X - t2.X) + (this.xmjtb.Y - t2.Y) * (this.xmjtb.Y - t2.Y);
                    // On a tie, such as this.xmjtb straight above the middle of the side, the else
                    // branch takes the 0.5–0.75 quarter.
                    if (fDist0 < fDist1)
                    {
                        p0 = tp0;
                        p1 = tp1;
                    }
                    else
                    {
                        p0 = tp1;
                        p1 = t2;
                    }
                }
            }

            // Six vertices make the two triangles (0,3,2) and (0,1,3) that cover the rectangle. A
            // crossed side adds a seventh triangle for the arrow.
            int iVertexCount = 6;
            // bDone can only become true for the Callout style, so this adds three vertices
            // exactly when a side was found.
            if (this.m_style == AnnotationStyle.Callout && bDone)
            {
                iVertexCount += 3;
            }

            PointFloat[] vVert = null;
            // The array is sized exactly, so the writes below must match iVertexCount or the next
            // write goes out of range.
            vVert = new PointFloat[iVertexCount];
            int iV = 0;
            vVert[iV].X = vVertices[0].X;
            vVert[iV++].Y = vVertices[0].Y;
            vVert[iV].X = vVertices[3].X;
            vVert[iV++].Y = vVertices[3].Y;
            vVert[iV].X = vVertices[2].X;
            vVert[iV++].Y = vVertices[2].Y;
            vVert[iV].X = vVertices[0].X;
            vVert[iV++].Y = vVertices[0].Y;
            vVert[iV].X = vVertices[1].X;
            vVert[iV++].Y = vVertices[1].Y;
            vVert[iV].X = vVertices[3].X;
            vVert[iV++].Y = vVertices[3].Y;
            // The arrow vertex order differs by side: bottom and left use p0, p1, P while top and
            // right use p0, P, p1. Keep this pairing when editing either branch.
            if (bBottom || bLeft)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
            }
            else if (bTop || bRight)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }

            Arction.RenderingEngine.DrawData drawData = null;
            // The fill goes to the device as a triangle list in the color held in xmjtp. The
            // device may assign drawData through ref, and it is then cast to DrawData.
            this.Parent.Device.CreateTriangleList(ref drawData, vVert, Arction.RenderingDefinitions.ColorRD.FromArgb(xmjtp), false);

            // The as cast yields null rather than throwing if the device returns another draw data
            // type.
            drawDataFill = drawData as DrawData;

            // The border is built only when m_bBorderVisible is set; otherwise drawDataBorder
            // stays null.
            if (this.m_bBorderVisible)
            {
                // Five points close the loop 0→1→3→2→0, and a crossed side adds its three arrow
                // points.
                int iV2 = 5;
                if (this.m_style == AnnotationStyle.Callout && bDone)
                {
                    iV2 += 3;
                }

                PointFloat[] vert2 = new PointFloat[iV2];
                int iVT = 0;
                // The walk goes along the top, right, bottom and left sides. Each side's arrow is
                // spliced in right after the vertex where the walk enters that side.
                vert2[iVT].X = vVertices[0].X;
                vert2[iVT++].Y = vVertices[0].Y;
                // Along the top the walk runs 0→1, the same direction as p0→p1, so p0 comes first.
                if (bTop)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                vert2[iVT].X = vVertices[1].X;
                vert2[iVT++].Y = vVertices[1].Y;
                // The right side is walked 1→3, again matching p0→p1.
                if (bRight)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                vert2[iVT].X = vVertices[3].X;
                vert2[iVT++].Y = vVertices[3].Y;
                // Along the bottom the walk runs from vertex 3 to 2, against p0→p1 (2→3), so p1
                // comes first.
                if (bBottom)
                {
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                }
                vert2[iVT].X = vVertices[2].X;
                vert2[iVT++].Y = vVertices[2].Y;
                // The left side is walked 2→0, against its p0→p1 order of 0→2, so it is reversed
                // like the bottom.
                if (bLeft)
                {
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                }
                // Repeating vertex 0 closes the strip.
                vert2[iVT].X = vVertices[0].X;
                vert2[iVT++].Y = vVertices[0].Y;
                drawDataBorder = this.Parent.Device.CreateLineStrip(vert2, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Draw special annotation "Callout", which arrow pointing towards side of round rectangle.
        /// </summary>
        private void DrawRoundRectangleCalloutTest(SharpDX.Matrix mat, PointFloat pointfDataPointInPXCoords, SharpDX.Vector2[] vVertices, out DrawData drawDataFill, out DrawData drawDataBorder)
        {
            // Both outputs start null so the early return leaves no draw data.
            drawDataFill = null;
            drawDataBorder = null;

            if (this.Parent == null || this.Parent.Device == null)
            {
                return;
            }

            // The corner radius is clamped so that two corners fit along each side. With radius 10
            // and width 15 it becomes 7.5, and the height check can then shrink it further.
            float fRadius = this.m_iCornerRoundRadius;
            if (this.xmjsw.Width < 2 * fRadius)
            {
                fRadius = this.xmjsw.Width / 2;
            }
            if (this.xmjsw.Height < 2 * fRadius)
            {
                fRadius = this.xmjsw.Height / 2;
            }


            // Arc resolution grows with the square root of the radius: radius 8 gives 4+2*4=12.
            int iTessellation = 4 + 2 * (int)Math.Sqrt(2 * (float)fRadius);
            {
                // This always adds between 1 and 4, adding a full 4 when the count is already a
                // multiple of 4: 12 becomes 16 and 13 becomes 16. The result divides by 4 so each
                // corner gets the same number of segments.
                iTessellation += 4 - (iTessellation % 4); // align tessellation to value of 4's( divisible by 4 )
            }
            // iCorner is the number of segments per quarter arc; with 16 points it is 4. A radius
            // of 0 gives 4+4=8 points and corners of 2 zero-length segments.
            int iCorner = iTessellation / 4;

            // Builds a full circle of radius fRadius around the origin: point i is (fRadius,0)
            // rotated by i*2π/iTessellation about Z.
            SharpDX.Vector2 v3d = new SharpDX.Vector2(fRadius, 0);
            SharpDX.Matrix m2 = SharpDX.Matrix.Identity;

            SharpDX.Vector2[] vVerts = new SharpDX.Vector2[iTessellation];
            for (int i = 0; i < iTessellation; i++)
            {
                vVerts[i] = SharpDX.Vector2.TransformCoordinate(v3d, m2);
                // The matrix for the next point is prepared at the end of each pass, so point 0
                // uses the identity.
                m2 = SharpDX.Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / iTessellation);
            }

            // calculate corners
            int iCornerVerts = iCorner + 1;
            // Each corner arc has iCorner+1 points and shares its end points with the next
            // quadrant. Quadrant 0 (0–90°) goes to vRightBottom, 1 to vLeftBottom, 2 to vLeftTop
            // and 3 to vRightTop, matching the corner centers used in the translations below.
            SharpDX.Vector2[] vLeftTop = new SharpDX.Vector2[iCornerVerts];
            SharpDX.Vector2[] vLeftBottom = new SharpDX.Vector2[iCornerVerts];
            SharpDX.Vector2[] vRightBottom = new SharpDX.Vector2[iCornerVerts];
            SharpDX.Vector2[] vRightTop = new SharpDX.Vector2[iCornerVerts];
            Array.Copy(vVerts, 0, vRightBottom, 0, iCornerVerts);
            Array.Copy(vVerts, iCorner, vLeftBottom, 0, iCornerVerts);
            Array.Copy(vVerts, 2 * iCorner, vLeftTop, 0, iCornerVerts);
            // Quadrant 3 would run past the end of the circle array. Only iCorner points are
            // copied, and its last point wraps round to vVerts[0].
            Array.Copy(vVerts, 3 * iCorner, vRightTop, 0, iCornerVerts - 1);
            vRightTop[iCorner] = vVerts[0];

            // Local anchors before transforming: Top (0,r) and Bottom (0,H-r) end the straight
            // part of the edge at x=0, and Right (W,r) and Left (W,H-r) end the straight part at
            // x=W. TopLeft/TopRight bound the straight top edge, BottomLeft2/BottomRight2 the
            // bottom edge. TopLeft2, TopRight2, BottomLeft and BottomRight are the corner centers.
            SharpDX.Vector2 Top;
            Top.X = 0.0f;
            Top.Y = fRadius;
            SharpDX.Vector2 Bottom;
            Bottom.X = 0.0f;
            Bottom.Y = this.xmjsw.Height - fRadius;
            SharpDX.Vector2 Right;
            Right.X = this.xmjsw.Width;
            Right.Y = fRadius;
            SharpDX.Vector2 Left;
            Left.X = this.xmjsw.Width;
            Left.Y = this.xmjsw.Height - fRadius;
            SharpDX.Vector2 TopLeft;
            TopLeft.X = fRadius;
            TopLeft.Y = 0.0f;
            SharpDX.Vector2 TopLeft2;
            TopLeft2.X = fRadius;
            TopLeft2.Y = fRadius;

            SharpDX.Vector2 TopRight;
            TopRight.X = this.xmjsw.Width - fRadius;
            TopRight.Y = 0.0f;
            SharpDX.Vector2 TopRight2;
            TopRight2.X = this.xmjsw.Width - fRadius;
            TopRight2.Y = fRadius;

            SharpDX.Vector2 BottomLeft;
            BottomLeft.X = fRadius;
            BottomLeft.Y = this.xmjsw.Height - fRadius;
            SharpDX.Vector2 BottomLeft2;
            BottomLeft2.X = fRadius;
            BottomLeft2.Y = this.xmjsw.Height;

            SharpDX.Vector2 BottomRight;
            BottomRight.X = this.xmjsw.Width - fRadius;
            BottomRight.Y = this.xmjsw.Height - fRadius;
            SharpDX.Vector2 BottomRight2;
            BottomRight2.X = this.xmjsw.Width - fRadius;
            BottomRight2.Y = this.xmjsw.Height;

            // SharpDX multiplies row vectors, so each arc is first moved to its corner center and
            // then transformed by mat.
            SharpDX.Matrix m = SharpDX.Matrix.Translation(fRadius, fRadius, 0) * mat;
            SharpDX.Vector2.TransformCoordinate(vLeftTop, ref m, vLeftTop); // local

            m = SharpDX.Matrix.Translation(fRadius, this.xmjsw.Height - fRadius, 0) * mat;
            SharpDX.Vector2.TransformCoordinate(vLeftBottom, ref m, vLeftBottom); // local

            m = SharpDX.Matrix.Translation(this.xmjsw.Width - fRadius, this.xmjsw.Height - fRadius, 0) * mat;
            SharpDX.Vector2.TransformCoordinate(vRightBottom, ref m, vRightBottom); // local

            m = SharpDX.Matrix.Translation(this.xmjsw.Width - fRadius, fRadius, 0) * mat;
            SharpDX.Vector2.TransformCoordinate(vRightTop, ref m, vRightTop); // local

            // The anchors already sit in the box's local coordinates, so only mat is applied to
            // them.
            Top = SharpDX.Vector2.TransformCoordinate(Top, mat); // local
            Bottom = SharpDX.Vector2.TransformCoordinate(Bottom, mat); // local
            Right = SharpDX.Vector2.TransformCoordinate(Right, mat); // local
            Left = SharpDX.Vector2.TransformCoordinate(Left, mat); // local
            TopLeft = SharpDX.Vector2.TransformCoordinate(TopLeft, mat); // local
            TopLeft2 = SharpDX.Vector2.TransformCoordinate(TopLeft2, mat); // local
            TopRight = SharpDX.Vector2.TransformCoordinate(TopRight, mat); // local
            TopRight2 = SharpDX.Vector2.TransformCoordinate(TopRight2, mat); // local
            BottomLeft = SharpDX.Vector2.TransformCoordinate(BottomLeft, mat); // local
            BottomLeft2 = SharpDX.Vector2.TransformCoordinate(BottomLeft2, mat); // local
            BottomRight = SharpDX.Vector2.TransformCoordinate(BottomRight, mat); // local
            BottomRight2 = SharpDX.Vector2.TransformCoordinate(BottomRight2, mat); // local

            // Besides the four straight-side flags, four corner flags record a hit on an arc. At
            // most one of the eight ends up true.
            PointFloat p0 = new PointFloat();
            PointFloat p1 = new PointFloat();
            bool bDone = false;
            bool bTop = false;
            bool bBottom = false;
            bool bLeft = false;
            bool bRight = false;
            bool bTopLeft = false;
            bool bTopRight = false;
            bool bBottomLeft = false;
            bool bBottomRight = false;

            PointFloat P = this.xmjtb;

            // Straight sides are tested first, in the order top, bottom, left, right. The arcs
            // follow in the order top-left, bottom-left, top-right, bottom-right, and the first
            // hit wins.
            if (this.m_style == AnnotationStyle.RoundedCallout)
            {
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(TopLeft.X, TopLeft.Y), // local
                                    new PointFloat(TopRight.X, TopRight.Y) // local
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bTop = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(BottomLeft2.X, BottomLeft2.Y), // local
                                    new PointFloat(BottomRight2.X, BottomRight2.Y) // local
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bBottom = true;
                    }
                }

                // The left side is the segment from Top to Bottom at x=0.
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(Top.X, Top.Y), // local
                                    new PointFloat(Bottom.X, Bottom.Y) // local
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bLeft = true;
                    }
                }

                // The right side is the segment from Right to Left at x=W.
                if (!bDone)
                {
                    PointFloat[] lines = new PointFloat[]
                                {
                                    new PointFloat(Right.X, Right.Y), // local
                                    new PointFloat(Left.X, Left.Y) // local
                                };

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[1];
                        bDone = true;
                        bRight = true;
                    }
                }

                if (!bDone)
                {
                    // The arc passes through PointConversions.ReversePointFloats before the test.
                    // Its first and last points then become p0 and p1, so a corner arrow's base
                    // spans the whole arc.
                    PointFloat[] lines = PointConversions.ReversePointFloats(vLeftTop);

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[iCornerVerts - 1];
                        bDone = true;
                        bTopLeft = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] lines = PointConversions.ReversePointFloats(vLeftBottom);

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[iCornerVerts - 1];
                        bDone = true;
                        bBottomLeft = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] lines = PointConversions.ReversePointFloats(vRightTop);

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[iCornerVerts - 1];
                        bDone = true;
                        bTopRight = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] lines = PointConversions.ReversePointFloats(vRightBottom);

                    if (MathRoutines.SegmentIntersectsPolyline(pointfDataPointInPXCoords, P, lines))
                    {
                        p0 = lines[0];
                        p1 = lines[iCornerVerts - 1];
                        bDone = true;
                        bBottomRight = true;
                    }
                }
            }

            // Only straight sides are narrowed to a quarter. Corner hits keep the full arc ends as
            // the base.
            if (bRight || bLeft || bTop || bBottom)
            {
                // Make 3 changes towards middle.
                PointFloat tp0 = ChartTools.CalcPointAt(p0, p1, 0.25f);
                PointFloat tp1 = ChartTools.CalcPointAt(p0, p1, 0.50f);
                PointFloat t2 = ChartTools.CalcPointAt(p0, p1, 0.75f);

                // Squared distances from this.xmjtb to the 0.25 and 0.75 points pick the nearer
                // quarter, as in the plain rectangle callout.
                float fDist0 = (this.xmjtb.X - tp0.X) * (this.xmjtb.X - tp0.X) + (this.xmjtb.Y - tp0.Y) * (this.xmjtb.Y - tp0.Y);
                float fDist1 = (this.xmjtb.X - t2.X) * (this.xmjtb.X - t2.X) + (this.xmjtb.Y - t2.Y) * (this.xmjtb.Y - t2.Y);
                if (fDist0 < fDist1)
                {
                    p0 = tp0;
                    p1 = tp1;
                }
                else
                {
                    p0 = tp1;
                    p1 = t2;
                }
            }

            // iVertexCount counts triangles: iTessellation corner fan triangles (iCorner per
            // corner) plus 6 for the three rectangles. With iCorner 4 this gives 22 triangles.
            int iVertexCount = iTessellation + 6;
            if (bBottomRight || bBottomLeft || bTopLeft || bTopRight)
            {
                // A corner hit replaces that corner's iCorner fan triangles with 2, giving 20 for
                // iCorner 4.
                iVertexCount = 3 * iCorner + 2 + 6;
            }
            else if (bRight || bLeft || bBottom || bTop)
            {
                // A side hit keeps all four fans and adds one arrow triangle, giving 23 for
                // iCorner 4.
                iVertexCount = iTessellation + 7;
            }

            PointFloat[] vVert = null;
            // Three points per triangle.
            int iVerticeCount = iVertexCount * 3;
            vVert = new PointFloat[iVerticeCount];
            int iV = 0;
            // A hit corner becomes the triangle p0, p1, corner center plus the arrow triangle p0,
            // P, p1. The arrow's apex P is this.xmjtb.
            if (bTopLeft)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = TopLeft2.X;
                vVert[iV++].Y = TopLeft2.Y;
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }
            else
            {
                // An untouched corner is a fan of iCorner triangles, each from two neighbouring
                // arc points to the corner center TopLeft2.
                for (int i = 0; i < iCorner; i++)
                {
                    vVert[iV].X = vLeftTop[i].X; // local
                    vVert[iV++].Y = vLeftTop[i].Y; // local
                    vVert[iV].X = vLeftTop[i + 1].X; // local
                    vVert[iV++].Y = vLeftTop[i + 1].Y; // local
                    vVert[iV].X = TopLeft2.X;
                    vVert[iV++].Y = TopLeft2.Y;
                }
            }
            if (bBottomLeft)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = BottomLeft.X;
                vVert[iV++].Y = BottomLeft.Y;
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }
            else
            {
                for (int i = 0; i < iCorner; i++)
                {
                    vVert[iV].X = vLeftBottom[i].X; // local
                    vVert[iV++].Y = vLeftBottom[i].Y; // local
                    vVert[iV].X = vLeftBottom[i + 1].X; // local
                    vVert[iV++].Y = vLeftBottom[i + 1].Y; // local
                    vVert[iV].X = BottomLeft.X;
                    vVert[iV++].Y = BottomLeft.Y;
                }
            }
            if (bBottomRight)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = BottomRight.X;
                vVert[iV++].Y = BottomRight.Y;
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }
            else
            {
                for (int i = 0; i < iCorner; i++)
                {
                    vVert[iV].X = vRightBottom[i].X; // local
                    vVert[iV++].Y = vRightBottom[i].Y; // local
                    vVert[iV].X = vRightBottom[i + 1].X; // local
                    vVert[iV++].Y = vRightBottom[i + 1].Y; // local
                    vVert[iV].X = BottomRight.X;
                    vVert[iV++].Y = BottomRight.Y;
                }
            }
            if (bTopRight)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = TopRight2.X;
                vVert[iV++].Y = TopRight2.Y;
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }
            else
            {
                for (int i = 0; i < iCorner; i++)
                {
                    vVert[iV].X = vRightTop[i].X; // local
                    vVert[iV++].Y = vRightTop[i].Y; // local
                    vVert[iV].X = vRightTop[i + 1].X; // local
                    vVert[iV++].Y = vRightTop[i + 1].Y; // local
                    vVert[iV].X = TopRight2.X;
                    vVert[iV++].Y = TopRight2.Y;
                }
            }

            // The top strip between y=0 and y=r over the straight top edge, as two triangles.
            vVert[iV].X = TopLeft.X;
            vVert[iV++].Y = TopLeft.Y;
            vVert[iV].X = TopRight2.X;
            vVert[iV++].Y = TopRight2.Y;
            vVert[iV].X = TopLeft2.X;
            vVert[iV++].Y = TopLeft2.Y;
            vVert[iV].X = TopLeft.X;
            vVert[iV++].Y = TopLeft.Y;
            vVert[iV].X = TopRight.X;
            vVert[iV++].Y = TopRight.Y;
            vVert[iV].X = TopRight2.X;
            vVert[iV++].Y = TopRight2.Y;

            // The bottom strip between y=H-r and y=H.
            vVert[iV].X = BottomLeft.X;
            vVert[iV++].Y = BottomLeft.Y;
            vVert[iV].X = BottomRight2.X;
            vVert[iV++].Y = BottomRight2.Y;
            vVert[iV].X = BottomLeft2.X;
            vVert[iV++].Y = BottomLeft2.Y;
            vVert[iV].X = BottomLeft.X;
            vVert[iV++].Y = BottomLeft.Y;
            vVert[iV].X = BottomRight.X;
            vVert[iV++].Y = BottomRight.Y;
            vVert[iV].X = BottomRight2.X;
            vVert[iV++].Y = BottomRight2.Y;

            // The middle band spans the full width from y=r to y=H-r, filling the area between the
            // straight left and right edges.
            vVert[iV].X = Top.X;
            vVert[iV++].Y = Top.Y; // local
            vVert[iV].X = Left.X;
            vVert[iV++].Y = Left.Y; // local
            vVert[iV].X = Bottom.X;
            vVert[iV++].Y = Bottom.Y; // local
            vVert[iV].X = Top.X;
            vVert[iV++].Y = Top.Y; // local
            vVert[iV].X = Right.X;
            vVert[iV++].Y = Right.Y; // local
            vVert[iV].X = Left.X;
            vVert[iV++].Y = Left.Y; // local

            // The side arrow triangle uses the same per-side vertex order as the plain rectangle
            // callout.
            if (bTop)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }
            else if (bBottom)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
            }
            else if (bLeft)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
            }
            else if (bRight)
            {
                vVert[iV].X = p0.X;
                vVert[iV++].Y = p0.Y;
                vVert[iV].X = P.X;
                vVert[iV++].Y = P.Y;
                vVert[iV].X = p1.X;
                vVert[iV++].Y = p1.Y;
            }

            // Trims the array when fewer points were written than allocated, so unwritten default
            // points are not sent to the device.
            if (iV != iVerticeCount)
            {
                Array.Resize(ref vVert, iV);
            }

            Arction.RenderingEngine.DrawData drawData = null;
            this.Parent.Device.CreateTriangleList(ref drawData, vVert, Arction.RenderingDefinitions.ColorRD.FromArgb(xmjtp), false);

            drawDataFill = drawData as DrawData;
            // The border is built only when m_bBorderVisible is set.
            if (this.m_bBorderVisible)
            {
                // The plain outline has four arcs of iCorner+1 points plus one closing point,
                // 4*iCorner+5 in all. A corner hit swaps one arc for 3 points, and a side hit adds
                // 3.
                int iV2 = 8 + 4 * (iCorner - 1) + 1;
                if (bBottomRight || bBottomLeft || bTopLeft || bTopRight)
                {
                    iV2 = 3 * (iCorner + 1) + 3 + 1;
                }
                else if (bRight || bLeft || bBottom || bTop)
                {
                    iV2 = 4 * (iCorner + 1) + 3 + 1;
                }

                PointFloat[] vert2 = new PointFloat[iV2];
                int iVT = 0;
                // The walk visits the top-left arc, top side, top-right arc, right side,
                // bottom-right arc, bottom side, bottom-left arc and left side. The straight edges
                // come from the strip joining consecutive arcs.
                if (bTopLeft)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                else
                {
                    // An untouched arc is copied in its stored order, which follows increasing
                    // angle around the shape.
                    for (int i = 0; i < iCornerVerts; i++)
                    {
                        vert2[iVT].X = vLeftTop[i].X; // local
                        vert2[iVT++].Y = vLeftTop[i].Y; // local
                    }
                }
                if (bTop)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                if (bTopRight)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                else
                {
                    for (int i = 0; i < iCornerVerts; i++)
                    {
                        vert2[iVT].X = vRightTop[i].X; // local
                        vert2[iVT++].Y = vRightTop[i].Y; // local
                    }
                }
                if (bRight)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                if (bBottomRight)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                else
                {
                    for (int i = 0; i < iCornerVerts; i++)
                    {
                        vert2[iVT].X = vRightBottom[i].X; // local
                        vert2[iVT++].Y = vRightBottom[i].Y; // local
                    }
                }
                // Along the bottom the walk goes from BottomRight2 toward BottomLeft2, against
                // p0→p1, so p1 comes first.
                if (bBottom)
                {
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                }
                if (bBottomLeft)
                {
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                }
                else
                {
                    for (int i = 0; i < iCornerVerts; i++)
                    {
                        vert2[iVT].X = vLeftBottom[i].X; // local
                        vert2[iVT++].Y = vLeftBottom[i].Y; // local
                    }
                }
                // The left side is walked upward from Bottom to Top, against its p0→p1 order, so
                // it is reversed like the bottom.
                if (bLeft)
                {
                    vert2[iVT].X = p1.X;
                    vert2[iVT++].Y = p1.Y;
                    vert2[iVT].X = P.X;
                    vert2[iVT++].Y = P.Y;
                    vert2[iVT].X = p0.X;
                    vert2[iVT++].Y = p0.Y;
                }

                // The strip is closed by repeating its first point, whichever branch wrote it.
                vert2[iVT].X = vert2[0].X;
                vert2[iVT++].Y = vert2[0].Y;


                drawDataBorder = this.Parent.Device.CreateLineStrip(vert2, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Draw special annotation "Callout", which arrow pointing towards side of ellipse.
        /// </summary>
        private void DrawEllipseCalloutTest(SharpDX.Matrix mat, PointFloat pointfDataPointInPXCoords, SharpDX.Vector2[] vVertices, out DrawData drawDataFill, out DrawData drawDataBorder)
        {
            drawDataFill = null;
            drawDataBorder = null;

            if (this.Parent == null || this.Parent.Device == null)
            {
                return;
            }

            // The tessellation uses the larger of width and height: a 100 by 50 box gives
            // 4+2*(int)Math.Sqrt(200)=4+2*14=32 points.
            double r = this.xmjsw.Width;
            if (this.xmjsw.Height > r)
            {
                r = this.xmjsw.Height;
            }
            int iTessellation = 4 + 2 * (int)Math.Sqrt(2 * r);

            // A circle of diameter 1 is built first, so that scaling by width and height yields an
            // ellipse that fills the box exactly.
            SharpDX.Vector2 v3d = new SharpDX.Vector2(0.5f, 0);
            SharpDX.Matrix m2 = SharpDX.Matrix.Identity;

            SharpDX.Vector2[] vVerts = new SharpDX.Vector2[iTessellation];
            for (int i = 0; i < iTessellation; i++)
            {
                vVerts[i] = SharpDX.Vector2.TransformCoordinate(v3d, m2);
                m2 = SharpDX.Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / iTessellation);
            }

            SharpDX.Matrix mScale = SharpDX.Matrix.Scaling(this.xmjsw.Width, this.xmjsw.Height, 1.0f);
            SharpDX.Matrix mTranslate = SharpDX.Matrix.Translation(this.xmjsw.Width / 2.0f, this.xmjsw.Height / 2.0f, 0);
            // In row-vector order the circle is scaled to W by H, then shifted to center (W/2,H/2)
            // so it spans 0..W and 0..H, and finally transformed by mat.
            SharpDX.Matrix m = mScale * mTranslate * mat;
            SharpDX.Vector2.TransformCoordinate(vVerts, ref m, vVerts); // local

            int iVerticeCount = iTessellation * 3;
            PointFloat[] vVert = null;
            vVert = new PointFloat[iVerticeCount];
            int iV = 0;
            // Each fill triangle joins two neighbouring rim points to the data point itself, not
            // to the ellipse center. The fill therefore covers the ellipse together with the area
            // reaching toward the data point. The last pass wraps round to point 0.
            for (int i = 0; i < iTessellation; i++)
            {
                if (i >= iTessellation - 1)
                {
                    vVert[iV].X = vVerts[i].X; // local
                    vVert[iV++].Y = vVerts[i].Y; // local
                    vVert[iV].X = vVerts[0].X; // local
                    vVert[iV++].Y = vVerts[0].Y; // local
                    vVert[iV].X = pointfDataPointInPXCoords.X;
                    vVert[iV++].Y = pointfDataPointInPXCoords.Y;
                }
                else
                {
                    vVert[iV].X = vVerts[i].X; // local
                    vVert[iV++].Y = vVerts[i].Y; // local
                    vVert[iV].X = vVerts[i + 1].X; // local
                    vVert[iV++].Y = vVerts[i + 1].Y; // local
                    vVert[iV].X = pointfDataPointInPXCoords.X;
                    vVert[iV++].Y = pointfDataPointInPXCoords.Y;
                }
            }

            // Trims the array if fewer points were written than allocated.
            if (iV != iVerticeCount)
            {
                Array.Resize(ref vVert, iV);
            }

            Arction.RenderingEngine.DrawData drawData = null;
            this.Parent.Device.CreateTriangleList(ref drawData, vVert, Arction.RenderingDefinitions.ColorRD.FromArgb(xmjtp), false);

            drawDataFill = drawData as DrawData;
            // The border is only the closed rim, iTessellation points plus the repeated first
            // point, with no line toward the data point.
            if (this.m_bBorderVisible)
            {
                // border
                PointFloat[] vert2 = new PointFloat[iTessellation + 1];
                int iVT = 0;
                for (int i = 0; i < iTessellation; i++)
                {
                    vert2[iVT].X = vVerts[i].X; // local
                    vert2[iVT++].Y = vVerts[i].Y; // local
                }
                vert2[iVT].X = vVerts[0].X; // local
                vert2[iVT++].Y = vVerts[0].Y; // local
                drawDataBorder = this.Parent.Device.CreateLineStrip(vert2, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Draws triangle callout.
        /// </summary>
        private void DrawTriangleCalloutTest(SharpDX.Matrix mat, PointFloat pointfDataPointInPXCoords, SharpDX.Vector2[] vVertices, out DrawData drawDataFill, out DrawData drawDataBorder)
        {
            drawDataFill = null;
            drawDataBorder = null;

            if (this.Parent == null || this.Parent.Device == null)
            {
                return;
            }

            // draw special annotation
            //- first calculate vertices.
            PointFloat[] vert = new PointFloat[3];
            // The corners are vVertices 0 and 1 and the midpoint of vertices 2 and 3. For example,
            // (0,0), (100,0), (0,50) and (100,50) give a third corner of (50,50).
            vert[0].X = vVertices[0].X; // local
            vert[0].Y = vVertices[0].Y; // local
            vert[1].X = vVertices[1].X; // local
            vert[1].Y = vVertices[1].Y; // local
            vert[2].X = (vVertices[2].X + vVertices[3].X) / 2.0f; // local
            vert[2].Y = (vVertices[2].Y + vVertices[3].Y) / 2.0f; // local

            // fill the triangle
            PointFloat[] vV = new PointFloat[3];
            // vV is a separate array holding the same three points for the single fill triangle.
            vV[0].X = vert[0].X;
            vV[0].Y = vert[0].Y;
            vV[1].X = vert[1].X;
            vV[1].Y = vert[1].Y;
            vV[2].X = vert[2].X;
            vV[2].Y = vert[2].Y;
            Arction.RenderingEngine.DrawData drawData = null;
            this.Parent.Device.CreateTriangleList(ref drawData, vV, Arction.RenderingDefinitions.ColorRD.FromArgb(xmjtp), false);

            // draw the border
            drawDataFill = drawData as DrawData;
            // The border is drawn only when m_bBorderVisible is set.
            if (this.m_bBorderVisible)
            {
                // border
                PointFloat[] vert2 = new PointFloat[4];
                // Three corners plus vertex 0 again make a closed strip of four points.
                int iV = 0;
                for (int i = 0; i < 3; i++)
                {
                    vert2[iV].X = vert[i].X;
                    vert2[iV++].Y = vert[i].Y;
                }
                vert2[iV].X = vert[0].X;
                vert2[iV++].Y = vert[0].Y;
                drawDataBorder = this.Parent.Device.CreateLineStrip(vert2, false, m_lineStyleBorder, true);
            }
        }
    }
}
