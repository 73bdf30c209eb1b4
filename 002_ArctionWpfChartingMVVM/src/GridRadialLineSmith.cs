/*
 * Models one Smith-chart grid arc, either a PHI or an R line, keyed by a numeric Value and linked
 * into a tree of parent lines and extra lines. Setting Value or CrossPoint only raises dirty
 * flags. Update then rebuilds the arc circle (RG) from Value, derives begin and end points in
 * normalized coordinates, and turns them into start and sweep angles around the circle centre.
 * DoLayout runs after Update: it maps those points to screen space and trims the arc against the
 * plot bounds, leaving the angles and endpoints used for drawing. Mirror produces a copy of an R
 * line reflected across the horizontal axis.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using System;
using System.Collections.Generic;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM {
    /// <summary>
    /// Smith grid radial line.
    /// </summary>
    internal class GridRadialLineSmith {
        // add some debugging IDs
        internal static int GridsID = 0;
        internal readonly int GridID = 0;


        /// <summary>
        /// Owning grid; its inner axis supplies view transforms and value conversions, and
        /// AddExtraLine registers new lines with it.
        /// </summary>
        internal GridSmith grids;

        internal RadialLineType RLineType;
        /// <summary>
        /// The crossing line this one was attached to; null marks a root line, which stops the walk
        /// in GridSmith.MaxTicksHaveChanged.
        /// </summary>
        internal GridRadialLineSmith ParentLine;
        internal RGridSetter RG;
        internal bool LayoutDone;
        internal bool Enabled = true;
        internal string Label = "";
        /// <summary>
        /// Children created or adopted by this line; AddExtraLine guarantees each has the other
        /// line type.
        /// </summary>
        internal List<GridRadialLineSmith> ExtraLines = new List<GridRadialLineSmith>();
        internal RD.PointFloat StartAbs = new RD.PointFloat(0, 0);
        /// <summary>
        /// Normalized point where the line meets its parent; NaN until set, and root lines get
        /// (1,0) in the constructor.
        /// </summary>
        RD.PointFloat _CrossPoint = RD.PointFloat.NaN;
        internal RD.PointFloat BeginPoint, BeginPointAbs;
        internal RD.PointFloat EndPoint, EndPointAbs;
        internal RD.PointFloat RefPoint, EndPointExtra;

        /// <summary>
        /// Angle in degrees at the end chosen by comparing EndPointExtra with CrossPoint;
        /// GridSmith.GetGridTickStep steps outward from it.
        /// </summary>
        internal double AngleTotal;
        double _Value = double.NaN;
        /// <summary>
        /// Both flags start true so the first Update builds everything.
        /// </summary>
        bool _Value_Invalidated = true;
        bool _Coords_Invalidated = true;

        internal GridOptionsRound Options;

        /// <summary>
        /// Step number of the generating pass in GridSmith; default lines use 0 and lines built
        /// without an index use -1. It is compared between lines to judge how close a new line may
        /// be placed.
        /// </summary>
        internal int _ExtraLineIndex = -1;

        internal GridRadialLineSmith(GridSmith grids, RadialLineType type, GridRadialLineSmith parent, double value, int extraLineIndex) {
            GridID = GridsID++;
            this.grids = grids;
            ParentLine = parent;
            RLineType = type;
            _ExtraLineIndex = extraLineIndex;
            _Value = value;
            // Root lines are anchored at (1,0) through the property, which also raises the
            // coordinate flag.
            if (parent == null)
                CrossPoint = new RD.PointFloat(1, 0);
        }

        internal GridRadialLineSmith(GridSmith grids, RadialLineType type, GridRadialLineSmith parent = null, double value = double.NaN) :
            this(grids, type, parent, value, -1) {
        }

        internal GridRadialLineSmith(GridRadialLineSmith gridRadialLine)
            : this(gridRadialLine.grids, gridRadialLine.RLineType, 
                  gridRadialLine.ParentLine, gridRadialLine.Value, gridRadialLine._ExtraLineIndex) {
            BeginPointAbs = gridRadialLine.BeginPointAbs;
            BeginPoint = gridRadialLine.BeginPoint;
            EndPointAbs = gridRadialLine.EndPointAbs;
            EndPoint = gridRadialLine.EndPoint;
            EndPointExtra = gridRadialLine.EndPointExtra;
            AngleTotal = gridRadialLine.AngleTotal;
            CrossPoint = gridRadialLine.CrossPoint;
            Label = gridRadialLine.Label;
            Enabled = gridRadialLine.Enabled;
            // RG is copied into a fresh object rather than shared, so mirroring the copy leaves
            // the source arc untouched.
            RG = gridRadialLine.RG == null ? null : new RGridSetter() {
                Radius = gridRadialLine.RG.Radius, Center = gridRadialLine.RG.Center,
                Start = gridRadialLine.RG.Start, End = gridRadialLine.RG.End,
                StartNormal = gridRadialLine.RG.StartNormal, SweepNormal = gridRadialLine.RG.SweepNormal };
            // Flags are copied last because the chained constructor and the CrossPoint assignment
            // raise them; this restores the source's exact state.
            _Coords_Invalidated = gridRadialLine._Coords_Invalidated;
            _Value_Invalidated = gridRadialLine._Value_Invalidated;
        }

        internal static GridRadialLineSmith Mirror(GridRadialLineSmith gridRadialLine) {
            // Only R lines can be mirrored; the argument itself is left unchanged.
            if (gridRadialLine.RLineType != RadialLineType.R)
                throw new ArgumentException("Line type shouldn't be PHI");
            GridRadialLineSmith mirror = new GridRadialLineSmith(gridRadialLine);
            mirror.Mirror();
            return mirror;
        }

        internal void Mirror() {
            // Negating through the setter raises both dirty flags. Angles a become 360 - a (30
            // becomes 330), and every stored Y, the centre Y and the signed radius change sign.
            Value *= -1;
            //all angles
            RG.Start = 360 - RG.Start;
            RG.End = 360 - RG.End;
            //Y coordinates-- invert sign
            RG.Center.Y *= -1;
            RG.Radius *= -1;

            BeginPointAbs.Y *= -1;
            EndPointAbs.Y *= -1;
            _CrossPoint.Y *= -1;
            EndPointExtra.Y *= -1;

            AngleTotal = 360 - AngleTotal;

            // Normal angles and layout points are reset to the mirrored unclipped values,
            // discarding any earlier trimming.
            RG.StartNormal = RG.Start;
            RG.SweepNormal = RG.End;

            BeginPoint = BeginPointAbs;
            EndPoint = EndPointAbs;
        }

        internal RD.PointFloat CrossPoint {
            get { return _CrossPoint; }
            set {
                if (_CrossPoint != value) {
                    _CrossPoint = value;
                    _Coords_Invalidated = true;
                }
            }
        }
        internal double Value {
            get { return _Value; }
            set {
                // Because NaN compares unequal to itself, assigning NaN always counts as a change.
                if (_Value != value) {
                    _Value = value;
                    _Value_Invalidated = true;
                    _Coords_Invalidated = true;
                }
            }
        }

        private void UpdateValue() {
            // With no view attached RG is left as it was (null on first use); Update goes on to the
            // coordinate steps only when RG is set.
            if (grids.grids.m_View == null)
                return;
            // The radius is set before the centre because GetCenter reads RG.Radius.
            RG = new RGridSetter() { Radius = GetRadius(), StartNormal = 0, SweepNormal = 0 };
            RG.Center = GetCenter();
        }

        internal double GetRadius() {
            // PHI and R lines use different axis conversions, both with scale 1.
            if (RLineType == RadialLineType.PHI)
                return AxisSmithBase.ComplexToRad(Value, 1);
            return AxisSmithBase.ImagToRad(Value, 1);
        }

        internal RD.PointFloat GetCenter() {
            // Both circle kinds pass through (1,0): a PHI circle of radius 0.5 is centred at
            // (0.5,0), and an R circle of radius r is centred at (1,r).
            if (RLineType == RadialLineType.PHI)
                return 
                    new RD.PointFloat((float)(1 - RG.Radius), 0);
            return new RD.PointFloat(1, (float)RG.Radius);
        }

        private void CalculateCoordinates() {
            RD.PointFloat center = CrossPoint;
            // R lines run from the outer-circle point for Value to CrossPoint, or to (1,0) when
            // CrossPoint is NaN, with the higher-Y point as the begin point.
            if (RLineType == RadialLineType.R) {
                // point on the outer circle

                EndPointExtra = ExtensionsClass.ToRenderingPoint(grids.grids.ValueToNormCoord(new PointDouble(0, Value)));

                if (center.IsNaN)
                    center = new RD.PointFloat(1, 0);

                if (EndPointExtra.Y > center.Y) {
                    BeginPoint = EndPointExtra;
                    EndPoint = center;
                }
                else {
                    BeginPoint = center;
                    EndPoint = EndPointExtra;
                }
            }
            else {
                // PHI lines need a set CrossPoint and run from it to its reflection, so (0.2,0.3)
                // gives the end (0.2,-0.3). With NaN, both points keep their earlier values.
                if (!center.IsNaN) {
                    RD.PointFloat pAbs = center;
                    BeginPoint = pAbs;
                    pAbs.Y -= 2f * center.Y;
                    EndPoint = pAbs;
                }
            }

            // The Abs copies keep the unclipped points; DoLayout and Mirror restore from them
            // before any trimming.
            BeginPointAbs = BeginPoint;
            EndPointAbs = EndPoint;
        }

        private void CalculateArcGeometry() {

            // Angles are measured from the circle centre and converted to degrees. Equal angles
            // mean begin and end coincide, so 360 is added to the sweep to give a full circle.
            RG.StartNormal = Extensions.Extensions.RadToDeg(RG.Center.AngleToPoint(BeginPointAbs, true));
            RG.SweepNormal = Extensions.Extensions.RadToDeg(RG.Center.AngleToPoint(EndPointAbs, true));
            if (RG.StartNormal == RG.SweepNormal)
                RG.SweepNormal += 360.0;

            // The start angle is used when EndPointExtra lies above the cross point; otherwise the
            // sweep angle is used.
            if (EndPointExtra.Y > CrossPoint.Y)
                AngleTotal = RG.StartNormal;
            else
                AngleTotal = RG.SweepNormal;
            // Start and End keep the unclipped angles that DoLayout and Mirror restore from.
            RG.Start = RG.StartNormal;
            RG.End = RG.SweepNormal;
        }

        internal void DoLayout(RectangleRD bounds) {
            // For PHI lines this is the far side of the circle on the axis: centre 1 - r with
            // radius r gives 1 - 2r, so r = 0.25 gives 0.5. R lines use EndPointExtra instead.
            RefPoint = RLineType == RadialLineType.PHI ? new RD.PointFloat(-2 * (float)RG.Radius + 1, 0) : EndPointExtra;
            // With empty bounds, only AngleTotal is recomputed from the current angles.
            if (bounds.Width > 0 && bounds.Height > 0) {
                RD.PointFloat center = grids.grids.m_View.NormToScreen(RG.Center, false);
                RD.PointFloat refPoint = grids.grids.m_View.NormToScreen(RefPoint, false);
                // Arc radius used for the rectangle intersection, scaled by the grid's Logarithmic
                // value.
                double offsetLimit = Math.Abs(grids.Logarithmic * RG.Radius);

                // Resetting to the unclipped state on each call keeps trims from accumulating over
                // repeated layouts.
                RG.StartNormal = RG.Start;
                RG.SweepNormal = RG.End;

                BeginPoint = BeginPointAbs;
                EndPoint = EndPointAbs;
                RD.PointFloat pBegin = grids.grids.m_View.NormToScreen(BeginPoint, false);
                RD.PointFloat pEnd = grids.grids.m_View.NormToScreen(EndPoint, false);

                if (!grids.GridInversion) {
                    // Without inversion, one end of an R line is replaced by the screen point of
                    // (1,0): the begin point if the centre lies above the axis, otherwise the end
                    // point. The 360 adjustments keep start below sweep.
                    if (RLineType == RadialLineType.R) {
                        RD.PointFloat right = grids.grids.m_View.NormToScreen(new RD.PointFloat(1, 0), false);
                        if (RG.Center.Y > 0) {
                            pBegin = right;
                            RG.StartNormal = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(pBegin, true));
                            if (RG.StartNormal > RG.SweepNormal)
                                RG.StartNormal -= 360;
                        }
                        else {
                            pEnd = right;
                            RG.SweepNormal = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(pEnd, true));
                            if (RG.StartNormal > RG.SweepNormal)
                                RG.SweepNormal += 360;
                        }
                    }

                    // The points are converted back to normalized coordinates before they are
                    // stored.
                    grids.grids.m_View.ScreenToNorm(ref pBegin, false);
                    grids.grids.m_View.ScreenToNorm(ref pEnd, false);

                    BeginPoint = pBegin;
                    EndPoint = pEnd;

                }


                // Whether the begin, end and reference points lie inside the screen bounds decides
                // the clipping under inversion.
                bool inLeft = bounds.Contains(pBegin.X, pBegin.Y), inRight = bounds.Contains(pEnd.X, pEnd.Y),
                    inRef = bounds.Contains(refPoint.X, refPoint.Y);
                Enabled = true;
                if (grids.GridInversion) {
                    // Intersections are computed when any of the three points is outside, but
                    // endpoints are replaced only when the begin or end point is outside.
                    if (!inLeft || !inRight || !inRef) {
                        
                        List<RD.PointFloat> intersections = ExtensionsClass.ArcRectangleIntersections(bounds, center, offsetLimit, RG.StartNormal, RG.SweepNormal);
                        if (!inLeft || !inRight) {

                            // With no intersection the line is disabled; with one, it replaces
                            // whichever end lies outside and recomputes that end's angle.
                            if (intersections.Count <= 0)
                                Enabled = false;
                            else if (intersections.Count == 1) {
                                if (inLeft) {
                                    pEnd = intersections[0];
                                    RG.SweepNormal = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(pEnd, true));
                                }
                                else {
                                    pBegin = intersections[0];
                                    RG.StartNormal = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(pBegin, true));
                                }
                            }
                            else if (intersections.Count == 2) {
                                double angle1 = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(intersections[0], true));
                                double angle2 = 360 - Extensions.Extensions.RadToDeg(center.AngleToPoint(intersections[1], true));
                                // With two intersections the smaller screen angle becomes the
                                // start, so the visible piece keeps the same direction as the
                                // whole arc.
                                if (angle1 < angle2) {
                                    pBegin = intersections[0];
                                    pEnd = intersections[1];
                                    RG.StartNormal = angle1;
                                    RG.SweepNormal = angle2;
                                }
                                else {
                                    pEnd = intersections[0];
                                    pBegin = intersections[1];
                                    RG.SweepNormal = angle1;
                                    RG.StartNormal = angle2;
                                }
                            }
                            // Clipped points return to normalized coordinates before they are
                            // stored.
                            grids.grids.m_View.ScreenToNorm(ref pBegin, false);
                            grids.grids.m_View.ScreenToNorm(ref pEnd, false);

                            BeginPoint = pBegin;
                            EndPoint = pEnd;
                        }
                    }
                }
            }

            // Same rule as in CalculateArcGeometry, now applied to the possibly clipped angles.
            if (EndPointExtra.Y > CrossPoint.Y) {
                AngleTotal = RG.StartNormal;
            }
            else
                AngleTotal = RG.SweepNormal;
            // Set even when the bounds are empty and no screen work was done.
            LayoutDone = true;
        }

        internal GridRadialLineSmith CreateExtraLine(double value, int index) {
            // The new child takes the other line type, the given value and the given step index,
            // and is registered with both the grid and ExtraLines.
            GridRadialLineSmith gridRadialLine = new GridRadialLineSmith(grids, ExtensionsClass.OtherLineType(RLineType), this, value, index);

            AddExtraLine(gridRadialLine);

            return gridRadialLine;
        }

        internal void AddExtraLine(GridRadialLineSmith gridRadialLine) {
            // Lines of the same type are rejected. Otherwise grids and ParentLine are re-pointed
            // to this line, so lines built elsewhere can be adopted.
            if (gridRadialLine.RLineType == RLineType)
                throw new ArgumentException("Graph lines connected directly via Parent-ExtraLine connection should always be different.");
            gridRadialLine.grids = grids;
            gridRadialLine.ParentLine = this;
            grids.AddGridLine(gridRadialLine);
            ExtraLines.Add(gridRadialLine);
        }

        internal GridRadialLineSmith CreateExtraLine(GridRadialLineSmith gridRadialLine) {
            // A mirrored copy is added, not the argument itself; the argument must be an R line.
            gridRadialLine = Mirror(gridRadialLine);
            AddExtraLine(gridRadialLine);
            return gridRadialLine;
        }

        internal Arction.Wpf.ChartingMVVM.PointFloat CoordToValue(double tickValue) {
            Arction.Wpf.ChartingMVVM.PointFloat coord;
            // The line's own value fills one component of the Smith point and the tick value fills
            // the other: PHI uses (Value, tick) and R uses (tick, Value). Each PointSmith is
            // disposed right after conversion.
            if (RLineType == RadialLineType.PHI) {
                using (PointSmith imagValues = new PointSmith(Value, tickValue, true, null)) {
                    coord = grids.grids.ValueToCoord(imagValues, false);
                }
            }
            else {
                using (PointSmith imagValues = new PointSmith(tickValue, Value, true, null)) {
                    coord = grids.grids.ValueToCoord(imagValues, false);
                }
            }
            return coord;
        }

        internal void Update() {
            if (_Value_Invalidated) {
                UpdateValue();
                // While RG is null the flags stay set, so a later call retries. Once the value is
                // rebuilt, the coordinates are always recomputed.
                if (RG == null)
                    return;
                _Value_Invalidated = false;
                _Coords_Invalidated = true;
            }

            if (_Coords_Invalidated) {
                CalculateCoordinates();
                CalculateArcGeometry();
                _Coords_Invalidated = false;
            }
        }
    }
}
