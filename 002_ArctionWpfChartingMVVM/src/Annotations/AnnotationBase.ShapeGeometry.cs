/*
 * Builds the render geometry of an annotation box. ComputeRenderData resolves the screen position,
 * anchor and size for slot iIndex (0, or any other value for the second slot) and hands them to
 * UpdateGeometry. UpdateGeometry places the box with a translate–rotate–translate matrix, asks
 * style-specific builders for fill and outline data, enlarges the stored size of callouts whose
 * tip lies outside the box, adds a shadow copy and text placement, and marks the slot valid.
 * CreateTriangleShapeData and CreateRoundedShapeData turn box corners or a local box size into a
 * triangle list plus a closed outline, recording the outline's padded extent in m_rtBorder through
 * UpdateBorderBounds. Results live in per-slot fields (the 0- and 1-suffixed members) that both
 * compute methods write.
 */
using System;
using System.Linq;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

using TDrawData = Arction.RenderingEngine.DrawData;
using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    abstract public partial class AnnotationBase : Arction.Wpf.ChartingMVVM.DraggableObject, IDDContainer
    {

        #region ------------------private functions-------------------

        /// <summary>
        /// Makes a triangle from corners 0 and 1 of v2RectCornersInRenderscale plus the midpoint of
        /// corners 2 and 3, so the array needs at least four entries. The fill goes into dataDraw
        /// and, only when the border is visible, the outline into dataOutline; only the corner
        /// array and the fill and border fields are read.
        /// </summary>
        internal void CreateTriangleShapeData(Matrix mTransformWithScaling, PointFloat pnAnchorPoint, Vector2[] v2RectCornersInRenderscale, PointFloat pnCalloutPointAtXY, SizeFloat dim
            , ref TDrawData dataDraw, ref TDrawData dataOutline)
        {
            var ptCorners = new PointFloat[3];
            ptCorners[0].X = v2RectCornersInRenderscale[0].X;
            ptCorners[0].Y = v2RectCornersInRenderscale[0].Y;
            ptCorners[1].X = v2RectCornersInRenderscale[1].X;
            ptCorners[1].Y = v2RectCornersInRenderscale[1].Y;
            // Apex is the midpoint of corners 2 and 3, e.g. (0,40) and (100,40) give (50,40).
            ptCorners[2].X = (v2RectCornersInRenderscale[2].X + v2RectCornersInRenderscale[3].X) / 2.0f;
            ptCorners[2].Y = (v2RectCornersInRenderscale[2].Y + v2RectCornersInRenderscale[3].Y) / 2.0f;

            // Fill vertices are a separate array with the same three points; the fill is built
            // from this copy and the outline below from ptCorners.
            PointFloat[] ptCornersShadow = new PointFloat[3];
            ptCornersShadow[0].X = ptCorners[0].X;
            ptCornersShadow[0].Y = ptCorners[0].Y;
            ptCornersShadow[1].X = ptCorners[1].X;
            ptCornersShadow[1].Y = ptCorners[1].Y;
            ptCornersShadow[2].X = ptCorners[2].X;
            ptCornersShadow[2].Y = ptCorners[2].Y;
            // The three points form one triangle in m_iFillColorArgb, written into dataDraw by
            // reference.
            RenderingEngine.m_rd.MakeTriangleDrawData(ref dataDraw, ptCornersShadow, m_iFillColorArgb, true);

            if (m_bBorderVisible)
            {
                // Four points: the three corners, then the first one repeated, so the line closes
                // the triangle.
                var ptPolyLine = new PointFloat[4];
                int i = 0;
                for (int s = 0; s < 3; s++)
                {
                    ptPolyLine[i].X = ptCorners[s].X;
                    ptPolyLine[i++].Y = ptCorners[s].Y;
                }
                ptPolyLine[i].X = ptCorners[0].X; ptPolyLine[i++].Y = ptCorners[0].Y;

                // Line data styled from m_lineStyleBorder (width, pattern, anti-aliasing, colour,
                // join); the same points then set m_rtBorder.
                dataOutline = RenderingEngine.m_rd.MakeLineDrawData(ptPolyLine, false, (float)m_lineStyleBorder.m_dWidth,
                    m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_colorRD.ToArgb(), m_lineStyleBorder.m_lineJoin, true, false);
                //  border
                UpdateBorderBounds(ptPolyLine);
            }
        }

        /// <summary>
        /// Builds a rounded rectangle of local size dim, mapped by mTransformWithScaling, as a
        /// triangle list into dataDraw and a closed outline into dataOutline. For RoundedCallout it
        /// also adds a tip to pnCalloutPointAtXY on the first straight side or corner arc crossed
        /// by the segment from pnAnchorPoint to that point. Each corner is a quarter circle around
        /// a center inset by the radius from both adjacent sides.
        /// </summary>
        internal void CreateRoundedShapeData(Matrix mTransformWithScaling, PointFloat pnAnchorPoint, PointFloat pnCalloutPointAtXY
            , SizeFloat dim
            , ref TDrawData dataDraw, ref TDrawData dataShadow, ref TDrawData dataOutline)
        {
            // The radius is capped at half the width, then at half the height, so opposite arcs
            // never overlap; e.g. radius 30 in a 100×40 box becomes 20.
            var dCornerRadius = (float)this.m_iCornerRoundRadius;
            if (dim.Width < 2.0f * dCornerRadius)
            {
                dCornerRadius = dim.Width / 2.0f;
            }
            if (dim.Height < 2.0f * dCornerRadius)
            {
                dCornerRadius = dim.Height / 2.0f;
            }

            // Segment count for the whole circle grows with the square root of the radius: radius
            // 8 gives 4 + 2·4 = 12.
            var iSector = 4 + 2 * (int)Math.Sqrt(2.0 * dCornerRadius);
            // Rounds up to a multiple of 4 so each corner gets the same count; an exact multiple
            // still gains 4, so 12 becomes 16 and quarterCorner is 4.
            iSector += 4 - iSector % 4;

            // Radii of 4 or less use a fixed 8 segments, two per corner.
            if (dCornerRadius <= 4.0f)
            {
                iSector = 8;
            }

            // Segments per corner; each corner arc then has quarterCorner + 1 points
            // (iExtraPoints).
            var quarterCorner = iSector / 4;
            var vr = new Vector2(dCornerRadius, 0);
            Matrix ma = Matrix.Identity;
            // va holds one circle of radius dCornerRadius around the origin in indices 0..iSector,
            // starting at angle 0 and stepping 360/iSector degrees; the array has spare room at
            // the end.
            var va = new Vector2[iSector + 4];
            int ix = 0;
            va[0].X = dCornerRadius; va[0].Y = 0.0f;
            // First quarter: points 1..quarterCorner-1 rotate (r,0) by i steps, and index
            // quarterCorner is then set exactly to (0,r) rather than rotated.
            for (int i = 1; i < quarterCorner; i++)
            {
                ma = SharpDX.Matrix.RotationZ(i * 2.0f * (float)Math.PI / iSector);
                ix++;
                va[ix] = SharpDX.Vector2.TransformCoordinate(vr, ma);
            }
            ix++;
            va[ix].X = 0.0f; va[ix].Y = dCornerRadius;
            ix++;
            var iExtraPoints = quarterCorner + 1;
            // The other three quarters mirror the first: index quarterCorner+i takes (-x, y) of
            // point quarterCorner-i, index 2·quarterCorner+i takes (-x,-y) of point i, and
            // 3·quarterCorner+i takes (x,-y) of point quarterCorner-i, so index 4·quarterCorner
            // lands back on (r,0).
            for (int i = 1; i <= quarterCorner; i++)
            {
                va[ix].X = -va[quarterCorner - i].X;
                va[ix].Y = va[quarterCorner - i].Y;

                va[ix + quarterCorner].X = -va[i].X;
                va[ix + quarterCorner].Y = -va[i].Y;

                va[ix + quarterCorner * 2].X = va[quarterCorner - i].X;
                va[ix + quarterCorner * 2].Y = -va[quarterCorner - i].Y;
                ix++;
            }

            // Splits the circle into four arcs that share endpoints: v1 covers 0–90 degrees, v2
            // 90–180, v3 180–270, and v4 270–360 with its last point set to va[0].
            var v1 = new Vector2[iExtraPoints];
            Array.Copy(va, 0, v1, 0, iExtraPoints);
            var v2 = new Vector2[iExtraPoints];
            Array.Copy(va, quarterCorner, v2, 0, iExtraPoints);
            var v3 = new Vector2[iExtraPoints];
            Array.Copy(va, 2 * quarterCorner, v3, 0, iExtraPoints);
            var v4 = new Vector2[iExtraPoints];
            Array.Copy(va, 3 * quarterCorner, v4, 0, iExtraPoints - 1);
            v4[quarterCorner] = va[0];

            // Translate visible points.
            mTransformWithScaling.TranslationVector = new Vector3((float)(int)mTransformWithScaling.TranslationVector.X,
                (float)(int)mTransformWithScaling.TranslationVector.Y, mTransformWithScaling.TranslationVector.Z);

            // Each arc moves to its corner center before the box transform (the left matrix
            // applies first): v3 to (r,r), v2 to (r,H-r), v1 to (W-r,H-r), v4 to (W-r,r) in local
            // units. The box translation was truncated to whole units just above.
            Matrix mVa = Matrix.Translation(dCornerRadius, dCornerRadius, 0.0f) * mTransformWithScaling;
            // Transforms in place: the source array is also the destination.
            Vector2.TransformCoordinate(v3, ref mVa, v3);

            Matrix mVd = Matrix.Translation(dCornerRadius, dim.Height - dCornerRadius, 0.0f) * mTransformWithScaling;
            Vector2.TransformCoordinate(v2, ref mVd, v2);

            Matrix mVc = Matrix.Translation(dim.Width - dCornerRadius, dim.Height - dCornerRadius, 0.0f) * mTransformWithScaling;
            Vector2.TransformCoordinate(v1, ref mVc, v1);

            Matrix mVb = Matrix.Translation(dim.Width - dCornerRadius, dCornerRadius, 0.0f) * mTransformWithScaling;
            Vector2.TransformCoordinate(v4, ref mVb, v4);

            //  Find visible corner points.
            var t3sz = new Vector2(v3[0].X, v3[0].Y);
            // Straight sides between arcs, in local terms: t3sz (v3[0]) to t3ez (end of v2) is the
            // x = 0 side from y = r to H - r, and t3wz (end of v4) to t3nz (v1[0]) is the x = W
            // side.
            var t3ez = new Vector2(v2[quarterCorner].X, v2[quarterCorner].Y);
            var t3wz = new Vector2(v4[quarterCorner].X, v4[quarterCorner].Y);
            var t3nz = new Vector2(v1[0].X, v1[0].Y);

            //  pass scaling and translation to rotation only
            mTransformWithScaling.M41 = MathRoutines.RoundToInt(mTransformWithScaling.M41);
            mTransformWithScaling.M42 = MathRoutines.RoundToInt(mTransformWithScaling.M42);
            // tve1 (end of v3) to tve3 (v4[0]) is the y = 0 side and tve6 (v2[0]) to tve8 (end of
            // v1) the y = H side. tve2, tve4, tve5 and tve7 are the transformed arc centers used
            // as fan hubs for v3, v4, v2 and v1.
            var tve1 = new Vector2(v3[quarterCorner].X, v3[quarterCorner].Y);
            var tve2 = new Vector2(dCornerRadius, dCornerRadius);
            tve2 = SharpDX.Vector2.TransformCoordinate(tve2, mTransformWithScaling);

            var tve3 = new Vector2(v4[0].X, v4[0].Y);

            var tve4 = new Vector2(dim.Width - dCornerRadius, dCornerRadius);
            tve4 = SharpDX.Vector2.TransformCoordinate(tve4, mTransformWithScaling);

            var tve5 = new Vector2(dCornerRadius, dim.Height - dCornerRadius);
            tve5 = SharpDX.Vector2.TransformCoordinate(tve5, mTransformWithScaling);

            var tve6 = new Vector2(v2[0].X, v2[0].Y);

            var tve7 = new Vector2(dim.Width - dCornerRadius, dim.Height - dCornerRadius);
            tve7 = SharpDX.Vector2.TransformCoordinate(tve7, mTransformWithScaling);

            var tve8 = new Vector2(v1[quarterCorner].X, v1[quarterCorner].Y);

            // tvi10/tvi11 will hold the base of the callout tip. At most one of the eight flags is
            // set, and all stay false for other styles or when nothing is crossed.
            var tvi10 = new PointFloat();
            var tvi11 = new PointFloat();
            var bNE = false;
            var bNW = false;
            var bSE = false;
            var bSW = false;
            var bN = false;
            var bS = false;
            var bW = false;
            var bE = false;

            // Tests run in a fixed order, four straight sides then four arcs, and the first
            // crossing wins. Flag names map to local sides: bNE y = 0, bSE y = H, bNW x = 0, bSW x
            // = W, bN arc v3, bS arc v2, bE arc v4, bW arc v1.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                var bCalloutFound = false;
                if (!bCalloutFound)
                {
                    var ptsN = new PointFloat[] { new PointFloat(tve1.X, tve1.Y), new PointFloat(tve3.X, tve3.Y) };
                    // IntersectsPolyline serves as a yes/no test; the base ends are then read from
                    // the same array.
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[1];
                        bCalloutFound = true;
                        bNE = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = new PointFloat[] { new PointFloat(tve6.X, tve6.Y), new PointFloat(tve8.X, tve8.Y) };
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[1];
                        bCalloutFound = true;
                        bSE = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = new PointFloat[] { new PointFloat(t3sz.X, t3sz.Y), new PointFloat(t3ez.X, t3ez.Y) };
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[1];
                        bCalloutFound = true;
                        bNW = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = new PointFloat[] { new PointFloat(t3wz.X, t3wz.Y), new PointFloat(t3nz.X, t3nz.Y) };
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[1];
                        bCalloutFound = true;
                        bSW = true;
                    }
                }
                if (!bCalloutFound)
                {
                    // For an arc hit the tip base spans the whole arc, from its first point to its
                    // last.
                    var ptsN = AnnotationGeometry.ToPointArray(v3);
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[iExtraPoints - 1];
                        bCalloutFound = true;
                        bN = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = AnnotationGeometry.ToPointArray(v2);
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[iExtraPoints - 1];
                        bCalloutFound = true;
                        bS = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = AnnotationGeometry.ToPointArray(v4);
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[iExtraPoints - 1];
                        bCalloutFound = true;
                        bE = true;
                    }
                }
                if (!bCalloutFound)
                {
                    var ptsN = AnnotationGeometry.ToPointArray(v1);
                    if (MathRoutines.IntersectsPolyline(pnAnchorPoint, pnCalloutPointAtXY, ptsN))
                    {
                        tvi10 = ptsN[0];
                        tvi11 = ptsN[iExtraPoints - 1];
                        bCalloutFound = true;
                        bW = true;
                    }
                }
            }

            // For a straight side the base shrinks to the quarter nearer the tip. Points at 25%,
            // 50% and 75% along the side are compared by squared distance. E.g. side
            // (0,0)-(100,0), tip (10,50): d2 = 15²+50² = 2725 and d3 = 65²+50² = 6725, so the base
            // runs 25..50.
            if (bSW || bSE || bNW || bNE)
            {
                var pnCalloutTextCenter2 = ChartTools.Interpolate(tvi10, tvi11, 0.25f);
                var pnCalloutTextCenter = ChartTools.Interpolate(tvi10, tvi11, 0.50f);
                var pnCalloutTextCenter3 = ChartTools.Interpolate(tvi10, tvi11, 0.75f);

                var d2 = (pnCalloutPointAtXY.X - pnCalloutTextCenter2.X) * (pnCalloutPointAtXY.X - pnCalloutTextCenter2.X)
                    + (pnCalloutPointAtXY.Y - pnCalloutTextCenter2.Y) * (pnCalloutPointAtXY.Y - pnCalloutTextCenter2.Y);
                var d3 = (pnCalloutPointAtXY.X - pnCalloutTextCenter3.X) * (pnCalloutPointAtXY.X - pnCalloutTextCenter3.X)
                    + (pnCalloutPointAtXY.Y - pnCalloutTextCenter3.Y) * (pnCalloutPointAtXY.Y - pnCalloutTextCenter3.Y);
                // The nearer quarter point wins; equal distances pick the 50..75 half.
                if (d2 < d3)
                {
                    tvi10 = pnCalloutTextCenter2;
                    tvi11 = pnCalloutTextCenter;
                }
                else
                {
                    tvi10 = pnCalloutTextCenter;
                    tvi11 = pnCalloutTextCenter3;
                }
            }


            // Triangle count: each arc fans into quarterCorner triangles (iSector in all), plus 6
            // for the body. An arc hit swaps that arc's fan for 2 triangles (3/4·iSector + 8), and
            // a side hit adds 1 tip triangle (iSector + 7).
            int iNoOfPoints = iSector + 6;
            if (bS || bW || bN || bE)
            {
                iNoOfPoints = iSector * 3 / 4 + 2 + 6;
            }
            else if (bNE || bNW || bSE || bSW)
            {
                iNoOfPoints = iSector + 6 + 1;
            }

            PointFloat[] ViaRounded = null;
            // Three vertices per triangle, e.g. iSector 16 with no hit gives 22 triangles and 66
            // vertices.
            int iNoOfViaPoints = iNoOfPoints * 3;
            ViaRounded = new PointFloat[iNoOfViaPoints];
            int iViaIndex = 0;
            // Per corner, either the fan (arc point i, arc point i+1, center) or, for the hit arc,
            // the triangle (base start, base end, center) plus the tip triangle (base start, tip,
            // base end).
            if (bN)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = tve2.X; ViaRounded[iViaIndex++].Y = tve2.Y;

                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < quarterCorner; i++)
                {
                    ViaRounded[iViaIndex].X = v3[i].X; ViaRounded[iViaIndex++].Y = v3[i].Y;
                    ViaRounded[iViaIndex].X = v3[i + 1].X; ViaRounded[iViaIndex++].Y = v3[i + 1].Y;
                    ViaRounded[iViaIndex].X = tve2.X; ViaRounded[iViaIndex++].Y = tve2.Y;
                }
            }
            if (bS)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = tve5.X; ViaRounded[iViaIndex++].Y = tve5.Y;

                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < quarterCorner; i++)
                {
                    ViaRounded[iViaIndex].X = v2[i].X; ViaRounded[iViaIndex++].Y = v2[i].Y;
                    ViaRounded[iViaIndex].X = v2[i + 1].X; ViaRounded[iViaIndex++].Y = v2[i + 1].Y;
                    ViaRounded[iViaIndex].X = tve5.X; ViaRounded[iViaIndex++].Y = tve5.Y;
                }
            }
            if (bW)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = tve7.X; ViaRounded[iViaIndex++].Y = tve7.Y;

                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < quarterCorner; i++)
                {
                    ViaRounded[iViaIndex].X = v1[i].X; ViaRounded[iViaIndex++].Y = v1[i].Y;
                    ViaRounded[iViaIndex].X = v1[i + 1].X; ViaRounded[iViaIndex++].Y = v1[i + 1].Y;
                    ViaRounded[iViaIndex].X = tve7.X; ViaRounded[iViaIndex++].Y = tve7.Y;
                }
            }
            if (bE)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = tve4.X; ViaRounded[iViaIndex++].Y = tve4.Y;

                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < quarterCorner; i++)
                {
                    ViaRounded[iViaIndex].X = v4[i].X; ViaRounded[iViaIndex++].Y = v4[i].Y;
                    ViaRounded[iViaIndex].X = v4[i + 1].X; ViaRounded[iViaIndex++].Y = v4[i + 1].Y;
                    ViaRounded[iViaIndex].X = tve4.X; ViaRounded[iViaIndex++].Y = tve4.Y;
                }
            }
            // Six triangles fill the body between the arcs: two on the band from y = 0 to y = r,
            // two on the band from y = H - r to y = H, and two on the middle rectangle spanning x
            // = 0 to x = W.
            ViaRounded[iViaIndex].X = tve1.X; ViaRounded[iViaIndex++].Y = tve1.Y;
            ViaRounded[iViaIndex].X = v4[quarterCorner].X; ViaRounded[iViaIndex++].Y = v4[quarterCorner].Y;
            ViaRounded[iViaIndex].X = v3[0].X; ViaRounded[iViaIndex++].Y = v3[0].Y;
            ViaRounded[iViaIndex].X = tve1.X; ViaRounded[iViaIndex++].Y = tve1.Y;
            ViaRounded[iViaIndex].X = tve3.X; ViaRounded[iViaIndex++].Y = tve3.Y;
            ViaRounded[iViaIndex].X = v4[quarterCorner].X; ViaRounded[iViaIndex++].Y = v4[quarterCorner].Y;
            ViaRounded[iViaIndex].X = v2[quarterCorner].X; ViaRounded[iViaIndex++].Y = v2[quarterCorner].Y;
            ViaRounded[iViaIndex].X = tve8.X; ViaRounded[iViaIndex++].Y = tve8.Y;
            ViaRounded[iViaIndex].X = tve6.X; ViaRounded[iViaIndex++].Y = tve6.Y;
            ViaRounded[iViaIndex].X = v2[quarterCorner].X; ViaRounded[iViaIndex++].Y = v2[quarterCorner].Y;
            ViaRounded[iViaIndex].X = v1[0].X; ViaRounded[iViaIndex++].Y = v1[0].Y;
            ViaRounded[iViaIndex].X = tve8.X; ViaRounded[iViaIndex++].Y = tve8.Y;
            ViaRounded[iViaIndex].X = t3sz.X; ViaRounded[iViaIndex++].Y = t3sz.Y;
            ViaRounded[iViaIndex].X = t3nz.X; ViaRounded[iViaIndex++].Y = t3nz.Y;
            ViaRounded[iViaIndex].X = t3ez.X; ViaRounded[iViaIndex++].Y = t3ez.Y;
            ViaRounded[iViaIndex].X = t3sz.X; ViaRounded[iViaIndex++].Y = t3sz.Y;
            ViaRounded[iViaIndex].X = t3wz.X; ViaRounded[iViaIndex++].Y = t3wz.Y;
            ViaRounded[iViaIndex].X = t3nz.X; ViaRounded[iViaIndex++].Y = t3nz.Y;
            // A side hit adds one tip triangle; the vertex order differs between the two pairs of
            // sides.
            if (bNE)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }
            else if (bNW)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
            }
            else if (bSE)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
            }
            else if (bSW)
            {
                ViaRounded[iViaIndex].X = tvi10.X; ViaRounded[iViaIndex++].Y = tvi10.Y;
                ViaRounded[iViaIndex].X = pnCalloutPointAtXY.X; ViaRounded[iViaIndex++].Y = pnCalloutPointAtXY.Y;
                ViaRounded[iViaIndex].X = tvi11.X; ViaRounded[iViaIndex++].Y = tvi11.Y;
            }

            // Trims the array if fewer vertices were written than counted.
            if (iViaIndex != iNoOfViaPoints)
            {
                System.Array.Resize(ref ViaRounded, iViaIndex);
            }

            // The fill is one triangle list in m_iFillColorArgb.
            RenderingEngine.m_rd.MakeTriangleDrawData(ref dataDraw, ViaRounded, m_iFillColorArgb, true);

            // border
            var iNoOfBorderLinePoints = 8 + 4 * (quarterCorner - 1) + 1;
            // Outline length: four arcs of quarterCorner + 1 points plus the closing point. A hit
            // arc is replaced by 3 points (base, tip, base), and a side hit inserts 3 extra
            // points.
            if (bS || bW || bN || bE)
            {
                iNoOfBorderLinePoints = 3 * (quarterCorner + 1) + 3 + 1;
            }
            else if (bNW || bNE || bSW || bSE)
            {
                iNoOfBorderLinePoints = 4 * (quarterCorner + 1) + 3 + 1;
            }
            var ptPolyLine = new PointFloat[iNoOfBorderLinePoints];
            int l = 0;
            // Walks around the box: arc v3, side y = 0, arc v4, side x = W, arc v1, side y = H,
            // arc v2, side x = 0. Consecutive arc ends form the straight sides, and a tip triple
            // is inserted where the hit lies.
            if (bN)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < iExtraPoints; i++)
                {
                    ptPolyLine[l].X = v3[i].X; ptPolyLine[l++].Y = v3[i].Y;
                }
            }
            if (bNE)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            if (bE)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < iExtraPoints; i++)
                {
                    ptPolyLine[l].X = v4[i].X; ptPolyLine[l++].Y = v4[i].Y;
                }
            }
            if (bSW)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            if (bW)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < iExtraPoints; i++)
                {
                    ptPolyLine[l].X = v1[i].X; ptPolyLine[l++].Y = v1[i].Y;
                }
            }
            // On the y = H and x = 0 sides the walk runs from the side's end back to its start, so
            // tvi11 comes first to keep the tip in path order.
            if (bSE)
            {
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
            }
            if (bS)
            {
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
            }
            else
            {
                for (int i = 0; i < iExtraPoints; i++)
                {
                    ptPolyLine[l].X = v2[i].X; ptPolyLine[l++].Y = v2[i].Y;
                }
            }
            if (bNW)
            {
                ptPolyLine[l].X = tvi11.X; ptPolyLine[l++].Y = tvi11.Y;
                ptPolyLine[l].X = pnCalloutPointAtXY.X; ptPolyLine[l++].Y = pnCalloutPointAtXY.Y;
                ptPolyLine[l].X = tvi10.X; ptPolyLine[l++].Y = tvi10.Y;
            }
            // Repeats the first point to close the loop.
            ptPolyLine[l].X = ptPolyLine[0].X; ptPolyLine[l++].Y = ptPolyLine[0].Y;

            // The outline array is built whatever the border setting; only with a visible border
            // does it become line data and update m_rtBorder.
            if (m_bBorderVisible)
            {
                dataOutline = RenderingEngine.m_rd.MakeLineDrawData(ptPolyLine, false, (float)m_lineStyleBorder.m_dWidth,
                    m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_colorRD.ToArgb(), m_lineStyleBorder.m_lineJoin, true, false);

                //  border
                UpdateBorderBounds(ptPolyLine);
            }

        }

        /// <summary>
        /// Axis-aligned bounding box of the points, widened on every side by the border width and
        /// stored in m_rtBorder; callers here pass at least four points.
        /// </summary>
        private void UpdateBorderBounds(PointFloat[] pa)
        {
            float dXMin = float.MaxValue;
            float dYMin = float.MaxValue;
            float dXMax = float.MinValue;
            float dYMax = float.MinValue;

            var iLength = pa.Length;
            for (var i = 0; i < iLength; i++)
            {
                if (pa[i].X < dXMin)
                {
                    dXMin = pa[i].X;
                }
                if (dXMax < pa[i].X)
                {
                    dXMax = pa[i].X;
                }
                if (pa[i].Y < dYMin)
                {
                    dYMin = pa[i].Y;
                }
                if (dYMax < pa[i].Y)
                {
                    dYMax = pa[i].Y;
                }
            }

            // E.g. points spanning x 10..110 and y 20..60 with width 2 give the rectangle (8, 18,
            // 104, 44).
            var fOutlineHalf = (float)this.m_lineStyleBorder.m_dWidth;
            this.m_rtBorder = new RectangleRD(dXMin - fOutlineHalf, dYMin - fOutlineHalf, dXMax - dXMin + fOutlineHalf * 2.0f, dYMax - dYMin + fOutlineHalf * 2.0f);
        }

        /// <summary>
        /// Recomputes slot iIndex. It returns early without a rendering engine or its m_rd, clears
        /// that slot's draw data, and asks GetUpdateFlags whether the arrow and shape need
        /// rebuilding. It then resolves position and size and hands them to UpdateGeometry. dValue1
        /// and dValue2 go to the X axis conversion and to ComputeLocation.
        /// </summary>
        internal void ComputeRenderData(double dValue1, double dValue2, int iIndex)
        {
            if (this.RenderingEngine == null || this.RenderingEngine.m_rd == null)
            {
                return;
            }

            ResetDrawData(iIndex, true);
            if (RenderingEngine.m_renderer != null)
            {
                // Renderer-held data is freed only when a renderer exists.
                DisposeRenderData(true);
            }
            var bUpdateArrow = false;
            var bUpdateShape = false;
            GetUpdateFlags(out bUpdateArrow, out bUpdateShape, dValue1, dValue2, iIndex);

            PointFloat pix;
            PointFloat anchor;
            anchor = new PointFloat();
            SizeFloat dim;
            SizeFloat dimRender;

            PointFloat axisAnchor;
            axisAnchor = new PointFloat();
            PointDoubleXY axya = new PointDoubleXY();
            // With axis-value positioning, the anchor pixel is converted from the stored axis
            // values before ComputeLocation, and those values are saved in axya.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && this.m_axisX != null && this.m_axisY != null)
            {
                axisAnchor.X = this.m_axisX.ValueToCoord(this.m_pnAnchorAxisValues.X, dValue1, dValue2);
                axisAnchor.Y = this.m_axisY.ValueToCoord(this.m_pnAnchorAxisValues.Y);
                axya.X = this.m_pnAnchorAxisValues.X;
                axya.Y = this.m_pnAnchorAxisValues.Y;
            }

            ComputeLocation(dValue1, dValue2, iIndex, out pix, out anchor, out dim, out dimRender, true);
            // The pre-computed axis anchor replaces the one ComputeLocation returned, and the
            // saved axis values are written back, so m_pnAnchorAxisValues ends as it was before
            // the call.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && this.m_axisX != null && this.m_axisY != null)
            {
                anchor = axisAnchor;
                this.m_pnAnchorAxisValues.X = axya.X;
                this.m_pnAnchorAxisValues.Y = axya.Y;
            }

            // Slot 0 fields for iIndex 0, slot 1 fields for any other index.
            if (iIndex == 0)
            {
                this.m_pntRender0.X = anchor.X;
                this.m_pntRender0.Y = anchor.Y;

                this.m_pix0.X = pix.X;
                this.m_pix0.Y = pix.Y;
                this.m_rsScale_Zoom0 = dimRender;
            }
            else
            {
                this.m_pntRender1.X = anchor.X;
                this.m_pntRender1.Y = anchor.Y;

                this.m_pix1.X = pix.X;
                this.m_pix1.Y = pix.Y;
                this.m_rsScale_Zoom1 = dimRender;
            }
            axya.Dispose();
            // Argument order: pix becomes UpdateGeometry's pnAnchor, and anchor becomes its pnPos,
            // the point the box is placed at.
            UpdateGeometry(iIndex, bUpdateArrow, bUpdateShape, pix, anchor, dim, dimRender);
        }

        /// <summary>
        /// Places the box for slot iIndex at pnPos and rebuilds the arrow transforms and shape data
        /// as the flags ask. It then rebuilds the shadow (when fill data has points) and the text
        /// placement, and marks the slot valid. rsLocationOrig is the unscaled box size; szComputed
        /// is stored as the slot's size and may grow for callouts.
        /// </summary>
        internal void UpdateGeometry(int iIndex, bool bUpdateArrow, bool bUpdateShape, PointFloat pnAnchor, PointFloat pnPos, SizeFloat rsLocationOrig, SizeFloat szComputed)
        {
            // Runs before the renderer check, so it happens even when the method returns early.
            ReleaseDrawData(true);

                if (this.RenderingEngine == null || this.RenderingEngine.m_renderer == null)
                    return;

                // m_v2Anchor starts as the anchor fraction; callout growth below may shift it.
                this.m_v2Anchor.X = (float)m_pnAnchor.m_dX;
                this.m_v2Anchor.Y = (float)m_pnAnchor.m_dY;

                if (iIndex == 0)
                {
                    this.m_pntRender0 = pnPos;
                    this.m_rsLocation0 = rsLocationOrig;
                    this.m_rsScale_Zoom0 = szComputed;
                }
                else
                {
                    this.m_pntRender1 = pnPos;
                    this.m_rsLocation1 = rsLocationOrig;
                    this.m_rsScale_Zoom1 = szComputed;
                }

                // The arrow runs from pnPos to pnAnchor, and the three resulting matrices are
                // written straight into member fields.
                if (bUpdateArrow)
                {
                    //  Get arrow transformation.
                    var ptsLine = new PointFloat[2] { new PointFloat(pnPos.X, pnPos.Y), new PointFloat(pnAnchor.X, pnAnchor.Y) };
                    this.RenderingEngine.m_renderer.ComputeArrowTransforms(ptsLine, m_lineStyleArrow, m_arrowStyleBegin, m_arrowStyleEnd,
                        out this.m_matTransform0, out this.m_matTransform1, out this.m_matTransform2);
                }

                // Local box corners (0,0), (W,0), (0,H), (W,H) in that order, with v2W5 their
                // center (W/2, H/2); the builders and the callout code index vertices by this
                // order.
                var v2W1 = new SharpDX.Vector2();
                v2W1.X = 0;
                v2W1.Y = 0;
                var v2W2 = new SharpDX.Vector2();
                v2W2.X = rsLocationOrig.Width;
                v2W2.Y = 0;
                var v2W3 = new SharpDX.Vector2();
                v2W3.X = 0;
                v2W3.Y = rsLocationOrig.Height;
                var v2W4 = new SharpDX.Vector2();
                v2W4.X = rsLocationOrig.Width;
                v2W4.Y = rsLocationOrig.Height;
                var v2W5 = new SharpDX.Vector2();
                v2W5.X = (v2W1.X + v2W2.X) / 2.0f;
                v2W5.Y = (v2W1.Y + v2W3.Y) / 2.0f;

                // mat1 moves the box's anchor fraction to the origin, e.g. anchor (0.5,0.5) on a
                // 100×40 box shifts by (-50,-20). Next comes rotation about that point by the
                // negated m_dAngle (identity at 0), then translation to pnPos; SharpDX applies the
                // left matrix first.
                Matrix mat1 = Matrix.Translation((float)(-m_pnAnchor.m_dX * rsLocationOrig.Width), (float)(-m_pnAnchor.m_dY * rsLocationOrig.Height), 0f);
                var mRotation = Matrix.Identity;
                if (m_dAngle != 0.0)
                {
                    mRotation = Matrix.RotationZ((float)-MathRoutines.DegreesAsRadians(m_dAngle));
                }

                var mat3 = Matrix.Translation(pnPos.X, pnPos.Y, 0f);
                var matTransform = mat1 * mRotation * mat3;

                var vertices = new Vector2[] { v2W1, v2W2, v2W3, v2W4 };
                var rectPoints = new PointFloat[4];
                // Corners are transformed in place into screen positions.
                Vector2.TransformCoordinate(vertices, ref matTransform, vertices);
                for (int i = 0; i < 4; i++)
                {
                    rectPoints[i].X = vertices[i].X;
                    rectPoints[i].Y = vertices[i].Y;
                }

                // The center is stored per slot and passed to the builders.
                v2W5 = SharpDX.Vector2.TransformCoordinate(v2W5, matTransform);
                var pnCenter = new PointFloat(v2W5.X, v2W5.Y);
                if (iIndex == 0)
                {
                    this.m_pnRenderBoxCenter0 = pnCenter;
                }
                else
                {
                    this.m_pnRenderBoxCenter1 = pnCenter;
                }

                // Style picks the builder; styles not listed get no new shape data here.
                if (bUpdateShape)
                {
                    if (m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout)
                    {
                        this.BuildRectangleData(matTransform, pnCenter, vertices, out this.m_drawDrawData, out this.m_drawOutlineData);
                    }
                    else if (m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout)
                    {
                        this.BuildRoundedRectangleData(matTransform, pnCenter, vertices, out this.m_drawDrawData, out this.m_drawOutlineData);
                    }
                    else if (m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                    {
                        this.BuildEllipseData(matTransform, pnCenter, vertices, out this.m_drawDrawData, out this.m_drawOutlineData);
                    }
                    else if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    {
                        this.BuildTriangleData(matTransform, pnCenter, vertices, out this.m_drawDrawData, out this.m_drawOutlineData);
                    }
                    // Callouts measure the anchor's offset from the center against two axes. One
                    // runs from the center to the midpoint of vertices 1 and 3 (local x = W side);
                    // the other to the midpoint of vertices 0 and 1 (local y = 0 side).
                    if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                    {
                        SharpDX.Vector2 draggerPoint = new SharpDX.Vector2();
                        draggerPoint.X = pnAnchor.X - pnCenter.X;
                        draggerPoint.Y = pnAnchor.Y - pnCenter.Y;

                        SharpDX.Vector2 va1 = new SharpDX.Vector2((vertices[3].X + vertices[1].X) / 2.0f, (vertices[3].Y + vertices[1].Y) / 2.0f);
                        SharpDX.Vector2 vf1 = new SharpDX.Vector2();
                        vf1.X = va1.X - pnCenter.X;
                        vf1.Y = va1.Y - pnCenter.Y;
                        var ratioOutside = AnnotationGeometry.ProjectionRatio(draggerPoint, vf1);
                        SharpDX.Vector2 vo1 = new SharpDX.Vector2();
                        vo1.X = ratioOutside * vf1.X;
                        vo1.Y = ratioOutside * vf1.Y;

                        SharpDX.Vector2 va2 = new SharpDX.Vector2((vertices[0].X + vertices[1].X) / 2.0f, (vertices[0].Y + vertices[1].Y) / 2.0f);
                        SharpDX.Vector2 vf2 = new SharpDX.Vector2();
                        vf2.X = va2.X - pnCenter.X;
                        vf2.Y = va2.Y - pnCenter.Y;
                        var ratioInside = AnnotationGeometry.ProjectionRatio(draggerPoint, vf2);
                        SharpDX.Vector2 vo2 = new SharpDX.Vector2();
                        vo2.X = ratioInside * vf2.X;
                        vo2.Y = ratioInside * vf2.Y;

                        var fDx = rsLocationOrig.Width / 2.0f;
                        float fDy;
                        // A ratio beyond ±1 grows the width by (|ratio| - 1)·W/2; e.g. W = 100 and
                        // ratio 3 adds 100.
                        if (ratioOutside > 1)
                        {
                            szComputed.Width = szComputed.Width + (ratioOutside - 1) * fDx;
                            // Skipped on zero width to avoid dividing by zero.
                            if (szComputed.Width != 0.0f)
                            {
                                // Keeps the anchor's distance from the x = 0 side, so the box
                                // grows toward x = W. Anchor 0.5 and W 100 with a width going from
                                // 100 to 200 gives 0.25.
                                this.m_v2Anchor.X = (float)(m_pnAnchor.m_dX * (double)rsLocationOrig.Width / szComputed.Width);
                            }
                        }
                        else if (ratioOutside < -1)
                        {
                            var ratioOutsideAbs = ratioOutside * -1.0f;
                            szComputed.Width = szComputed.Width + (ratioOutsideAbs - 1) * fDx;
                            if (szComputed.Width != 0.0f)
                            {
                                // Keeps the distance from the x = W side instead: the same numbers
                                // give 1 - 0.5·100/200 = 0.75.
                                this.m_v2Anchor.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX) * rsLocationOrig.Width / szComputed.Width);
                            }
                        }
                        fDy = rsLocationOrig.Height / 2.0f;
                        // Height grows the same way; a ratio above 1 grows toward the y = 0 side,
                        // keeping the anchor's distance from y = H.
                        if (ratioInside > 1)
                        {
                            szComputed.Height = szComputed.Height + (ratioInside - 1) * fDy;
                            if (szComputed.Height != 0.0f)
                            {
                                this.m_v2Anchor.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY) * rsLocationOrig.Height / szComputed.Height);
                            }
                        }
                        else if (ratioInside < -1)
                        {
                            var ratioInsideAbs = ratioInside * -1.0f;
                            szComputed.Height = szComputed.Height + (ratioInsideAbs - 1) * fDy;

                            if (szComputed.Height != 0.0f)
                            {
                                // A ratio below -1 keeps the distance from the y = 0 side, so the
                                // box grows toward y = H.
                                this.m_v2Anchor.Y = (float)(this.m_pnAnchor.m_dY * rsLocationOrig.Height / szComputed.Height);
                            }
                        }
                        // The enlarged size replaces the slot size stored at the top of the
                        // method.
                        if (iIndex == 0)
                        {
                            this.m_rsScale_Zoom0 = szComputed;
                        }
                        else
                        {
                            this.m_rsScale_Zoom1 = szComputed;
                        }
                    }
                }

                // Shadow: each fill vertex is shifted by the shadow offset and drawn as a triangle
                // list in the shadow colour. This runs whenever fill data has points, even if the
                // shape was not rebuilt.
                if (this.m_drawDrawData != null && this.m_drawDrawData.dataXY != null && 0 < this.m_drawDrawData.dataXY.Count)
                {
                    float fShadowOffsetX = m_shadow.m_offset.m_iX;
                    float fShadowOffsetY = m_shadow.m_offset.m_iY;
                    var n = this.m_drawDrawData.dataXY.Count;
                    var pts2 = new PointFloat[n];
                    if (0 < n)
                    {
                        var pts1 = this.m_drawDrawData.dataXY.ToArray();
                        for (var i = 0; i < n; i++)
                        {
                            pts2[i].X = pts1[i].X + fShadowOffsetX;
                            pts2[i].Y = pts1[i].Y + fShadowOffsetY;
                        }
                    }

                    TDrawData pDD = null;
                    // The shadow is built with the shadow colour.
                    this.RenderingEngine.m_renderer.CreateTriangleDrawData(ref pDD, pts2, m_shadow.m_colorRD, false);
                    // The as cast leaves m_drawShadowData null if the renderer returns another
                    // draw data type.
                    this.m_drawShadowData = pDD as TriangleDrawData;
                }

                var pixTextLoc = new PointFloat();
                var dmnTextSize = new SizeFloat();
                // Text position and size come from the unscaled box size, position, anchor
                // fraction, alignments, angle and padding, and are stored per slot.
                AnnotationGeometry.ComputeTextLocation(rsLocationOrig, pnPos, new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY),
                    m_textStyle.m_enumHorizAlign, m_textStyle.m_enumVertAlign,
                    m_dAngle, m_iAutoSizePadding, out pixTextLoc, out dmnTextSize);

                if (iIndex == 0)
                {
                    this.m_textPosPixels0 = pixTextLoc;
                    this.m_textPosSize0 = dmnTextSize;
                }
                else
                {
                    this.m_textPosPixels1 = pixTextLoc;
                    this.m_textPosSize1 = dmnTextSize;
                }

                // Marks this slot's draw data as ready; iIndex indexes m_bValidDDO directly.
                this.m_bValidDDO[iIndex] = true;
        }
        #endregion
    }
}
