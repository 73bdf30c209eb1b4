/*
 * Builds and lays out the full set of Smith grid lines for one axis. Lines are kept in two lists
 * indexed by line type and seeded by three default lines; changes to settings only mark dirty
 * flags. DoLayout calls MaxTicksHaveChanged, which, when the grid is dirty, reseeds the defaults
 * and repeatedly picks a next step value, attaching new lines to crossing lines where spacing
 * allows. All lines are then updated if the grid was rebuilt and laid out against the bounds in
 * parallel. OfferExtraLines builds separate, user-configured lines that are laid out but not
 * stored.
 */
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using System.Windows;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    internal class GridSmith
    {
        /// <summary>
        /// Axis that supplies view transforms and value conversions; the lines reach it as
        /// grids.grids.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Axes.AxisSmith grids;
        double _OffsetLimit;
        bool _parallel;

        /// <summary>
        /// PrepareGridLines puts the PHI default in list 0 and the two R defaults in list 1;
        /// AddGridLine picks a list through LineTypeIndex.
        /// </summary>
        internal List<GridRadialLineSmith>[] _GridLines = new List<GridRadialLineSmith>[]
            {new List<GridRadialLineSmith>(), new List<GridRadialLineSmith>() };

        /// <summary>
        /// Created once and reused on every reseed.
        /// </summary>
        internal GridRadialLineSmith[] _GridDefault = new GridRadialLineSmith[3];

        /// <summary>
        /// User extra-line options per side; a null entry counts as empty in OfferExtraLines.
        /// </summary>
        internal System.Collections.Generic.IList<GridOptionsSmithExtraLine>[] _GridExtraLines =
            new System.Collections.Generic.IList<GridOptionsSmithExtraLine>[2];

        /// <summary>
        /// _GridSpacing is used both as a screen offset in GetGridTickStep and as an offset in the
        /// angle space of NormalizeAngle360. With the defaults, 80 / 2 gives a minimum spacing of
        /// 40 between lines.
        /// </summary>
        double _GridLimitPerAxis = 2, _GridSpacing = 80;
        int _GridExtraLinesZeroOffset = 2;
        double _Logarithmic = double.NaN;
        double _LogarithmicBase = double.NaN;

        /// <summary>
        /// Both flags start true so the first layout builds the grid.
        /// </summary>
        bool _GridCoords_Invalidated = true, _Logarithmic_Invalidated = true;

        bool _invert = true;

        /// <summary>
        /// When false, DoLayout skips the per-line layout.
        /// </summary>
        internal bool _decimals = true;

        internal GridSmith(Arction.Wpf.ChartingMVVM.Axes.AxisSmith grids, double logarithmic = double.NaN) { this.grids = grids; PrepareGridLines(logarithmic); }

        internal void PrepareGridLines(double logarithmic)
        {
            foreach (List<GridRadialLineSmith> gridsQuadrant in _GridLines)
            {
                gridsQuadrant.Clear();
            }

            // Defaults are built only when missing, so reseeding keeps the same objects. The two R
            // defaults get opposite values (0.3 and -0.3, say), forming a mirrored pair.
            for (int i = 0; i < 3; i++)
                if (_GridDefault[i] == null)
                    _GridDefault[i] = new GridRadialLineSmith(this, i == 0 ? RadialLineType.PHI : RadialLineType.R, null, double.NaN, 0);

            _GridLines[0].Add(_GridDefault[0]);
            _GridLines[1].Add(_GridDefault[1]);
            _GridLines[1].Add(_GridDefault[2]);

            _GridDefault[0].Value = logarithmic;
            _GridDefault[1].Value = -logarithmic;
            _GridDefault[2].Value = logarithmic;

            // Each Update recomputes only what the new value actually changed.
            foreach (GridRadialLineSmith gl in _GridDefault)
                gl.Update();
        }

        #region grid axis properties
        internal double GridLimitPerAxis
        {
            get { return _GridLimitPerAxis; }
            set
            {
                if (_GridLimitPerAxis != value)
                {
                    _GridLimitPerAxis = value;
                    _GridCoords_Invalidated = true;
                }
            }
        }
        internal double GridSpacing
        {
            get { return _GridSpacing; }
            set
            {
                if (_GridSpacing != value)
                {
                    _GridSpacing = value;
                    _GridCoords_Invalidated = true;
                }
            }
        }
        internal double Logarithmic
        {
            get { return _Logarithmic; }
            set
            {
                if (_Logarithmic != value)
                {
                    _Logarithmic = value;
                    _Logarithmic_Invalidated = true;
                }
            }
        }
        internal double LogarithmicBase
        {
            get { return _LogarithmicBase; }
            set
            {
                if (_LogarithmicBase != value)
                {
                    _LogarithmicBase = value;
                    // Only the non-parallel path of NextGridStep uses the base, so the grid is
                    // invalidated only then.
                    if (!_parallel)
                        _GridCoords_Invalidated = true;
                }
            }
        }
        internal double OffsetLimit
        {
            get { return _OffsetLimit; }
            set
            {
                if (_OffsetLimit != value)
                {
                    _OffsetLimit = value;
                    _GridCoords_Invalidated = true;
                }
            }
        }
        internal int GridExtraLinesZeroOffset
        {
            get { return _GridExtraLinesZeroOffset; }
            set
            {
                if (_GridExtraLinesZeroOffset != value)
                {
                    _GridExtraLinesZeroOffset = value;
                    _GridCoords_Invalidated = true;
                }
            }
        }
        /// <summary>
        /// Changing this raises no dirty flag; it is read directly during each line's layout.
        /// </summary>
        internal bool GridInversion
        {
            get { return _invert; }
            set
            {
                if (_invert != value)
                {
                    _invert = value;
                }
            }
        }
        internal bool Parallel
        {
            get { return _parallel; }
            set
            {
                if (_parallel != value)
                {
                    _parallel = value;
                    _GridCoords_Invalidated = true;
                }
            }
        }


        internal List<GridRadialLineSmith> OfferExtraLines(RadialLineType side, RectangleRD bounds)
        {
            List<GridRadialLineSmith> exL = new List<GridRadialLineSmith>();
            foreach (GridOptionsSmithExtraLine vac in _GridExtraLines[ExtensionsClass.LineTypeIndex(side)] ?? new GridOptionsSmithExtraLine[] { })
            {
                // A line is created for every option, but only visible ones are updated, laid out
                // and returned; none are added to _GridLines.
                GridRadialLineSmith gridRadialLine = new GridRadialLineSmith(this, side, null, grids.NormImg(vac.Value));
                if (vac.Visible)
                {
                    gridRadialLine.Options = vac;
                    gridRadialLine.Update();
                    gridRadialLine.DoLayout(bounds);
                    exL.Add(gridRadialLine);
                }
            }
            return exL;
        }
        internal void AddGridLine(GridRadialLineSmith gridRadialLine)
        {
            _GridLines[ExtensionsClass.LineTypeIndex(gridRadialLine.RLineType)].Add(gridRadialLine);
        }

        internal void DoLayout(RectangleRD bounds)
        {
            bool toggle = MaxTicksHaveChanged();
            // A single index range covers both lists. With 2 and 5 lines, indices run 0..6, and i
            // = 4 maps to list 1, item 2. Each iteration touches its own line.
            int rstep = _GridLines[0].Count;
            int rtot = rstep + _GridLines[1].Count;
            System.Threading.Tasks.Parallel.For(0, rtot, PLevel.PParallelOptions, delegate (int i)
            {
                GridRadialLineSmith gridline = i < rstep ? _GridLines[0][i] : _GridLines[1][i - rstep];
                // Lines are recomputed only after a rebuild.
                if (toggle) gridline.Update();
                if (_decimals) gridline.DoLayout(bounds);
            });
        }

        internal bool MaxTicksHaveChanged()
        {
            if (grids == null)
                throw new Exception("_gridAxis.GridControl is null");

            // A clean state returns false without rebuilding.
            if (!_Logarithmic_Invalidated && !_GridCoords_Invalidated)
                return false;
            // The starting step is one third of the spacing, normalized, converted to real units,
            // rounded and converted back.
            double changedGridSpacing = grids.NormReal(Math.Round(grids.AbsReal(AxisSmithBase.NormalizeAngle360(_GridSpacing / 3, Logarithmic))));
            PrepareGridLines(changedGridSpacing);
            // This returns false with the flags still set, so the next layout runs the rebuild
            // again.
            if (_GridSpacing > Logarithmic)
                return false;
            double gridStep = changedGridSpacing, lastStep = gridStep;
            // step numbers each pass and becomes the new lines' _ExtraLineIndex; blah counts
            // passes where the step failed to shrink.
            int step = 1, blah = 0;
            while (true)
            { //do iteration
                string sBefore = "";
                double tickStep = GetGridTickStep(gridStep);
                // A non-positive tick step ends generation.
                if (tickStep <= 0)
                    break;

                gridStep = NextGridStep(tickStep, gridStep, ref sBefore);
                // The counter is never reset, so the seventh non-shrinking step over all passes
                // throws.
                if (lastStep <= gridStep)
                {
                    if (blah++ > 5) throw new Exception("Unable to find grid step for complex smith chart");
                }
                lastStep = gridStep;

                //------------------------ Generate lines from major grid lines ---------------------------
                for (int h = 1; h >= 0; h--)
                {
                    int li = _GridLines[h].Count - 1;
                    GridRadialLineSmith grl = _GridLines[h][li];
                    List<GridRadialLineSmith> intersectors = _GridLines[Arction.Wpf.ChartingMVVM.ExtensionsClass.OtherLineTypeIndex(grl.RLineType)];
                    int j = 0; GridRadialLineSmith intsec = null; RD.PointFloat prev = RD.PointFloat.NaN;
                    // Crossing lines are walked newest first, and prev holds the point on each at
                    // gridStep. Reaching a root line attaches the new line there.
                    for (j = intersectors.Count - 1; j >= 0; j--)
                    {
                        intsec = intersectors[j];
                        prev = ExtensionsClass.ToRenderingPoint(intsec.CoordToValue(gridStep));
                        if (intsec.ParentLine == null)
                            break;

                        double dist = _GridSpacing / _GridLimitPerAxis - _OffsetLimit;
                        // grl is moved back to a line whose parent comes from an earlier pass than
                        // intsec.
                        while (grl.ParentLine != null && grl.ParentLine._ExtraLineIndex >= intsec._ExtraLineIndex)
                            grl = _GridLines[h][(li = li - 1)];
                        // With default settings the limit of 40 halves to 20 when the two lines
                        // come from passes within _GridExtraLinesZeroOffset of each other.
                        if (grl.ParentLine != null && grl.ParentLine._ExtraLineIndex + _GridExtraLinesZeroOffset >= intsec._ExtraLineIndex)
                            dist = _GridSpacing / _GridLimitPerAxis * 0.5 - _OffsetLimit;
                        RD.PointFloat curr = ExtensionsClass.ToRenderingPoint(grl.CoordToValue(intsec.Value));

                        // The walk stops at the first crossing line that lies closer than dist
                        // to the last line; the new line attaches there.
                        if (prev.DistanceTo(curr) < dist)
                            break;
                    }
                    // move grid line to calculated position
                    PointFloat newAbs = ExtensionsClass.ToChartPoint(prev);
                    grids.m_View.CoordsToUCValue(ref newAbs, false);
                    // The new line takes the type opposite to intsec, has intsec as parent, value
                    // gridStep and index step, and is anchored at prev after the view's
                    // conversion.
                    GridRadialLineSmith newGL = new GridRadialLineSmith(this, ExtensionsClass.OtherLineType(intsec.RLineType),
                        intsec, gridStep, step);
                    newGL.CrossPoint = ExtensionsClass.ToRenderingPoint(newAbs);
                    newGL.Label = sBefore;
                    // When intsec is a PHI line, the new R line is updated first so that a
                    // mirrored copy with valid geometry can be added too; the line itself is added
                    // afterwards.
                    if (intsec.RLineType == RadialLineType.PHI)
                    {
                        newGL.Update();
                        intsec.CreateExtraLine(newGL);
                    }
                    intsec.AddExtraLine(newGL);
                }
                ++step;
            }

            // Flags are cleared only after generation completes.
            _Logarithmic_Invalidated = false;
            _GridCoords_Invalidated = false;
            return true;
        }
        double GetGridTickStep(double gridValue)
        {
            // The first candidate advances gridValue by the spacing in angle space. The second
            // offsets the newest list-1 line's outer point by _GridSpacing along its AngleTotal,
            // with Y flipped before adding it to a screen point. The larger candidate is returned.
            double after_GridSpacing = AxisSmithBase.NormalizeAngle360(AxisSmithBase.ComplexToRad(gridValue, Logarithmic) + _GridSpacing, Logarithmic);
            GridRadialLineSmith prevL = _GridLines[1][Math.Max(_GridLines[1].Count - 1, 0)];
            RD.PointFloat p = RD.PointFloat.FromAngle(Extensions.Extensions.DegToRad(prevL.AngleTotal), _GridSpacing);
            p.Y *= -1f;
            RD.PointFloat loc = grids.m_View.NormToScreen(prevL.EndPointExtra, false) + p;
            double testAV = grids.NormImg(grids.CoordToValue(ExtensionsClass.ToChartPoint(loc), false).ImgValue);
            return Math.Max(after_GridSpacing, testAV);
        }
        double NextGridStep(double gridTickStep, double gridStep,ref string sbefore)
        {
            double result = double.NaN;
            // offset is the tick step advanced by half a spacing. Without parallel mode the
            // comparisons are made in absolute real units.
            double offset = AxisSmithBase.NormalizeAngle360(AxisSmithBase.ComplexToRad(gridTickStep, Logarithmic) +
                                                              0.5 * _GridSpacing, Logarithmic);
            double bef=gridTickStep, remGridTickStep = offset;
            if (!_parallel)
            {
                bef = grids.AbsReal(bef);
                remGridTickStep = grids.AbsReal(remGridTickStep);
            }
            double Diff = Math.Abs(bef - remGridTickStep);
            // If 1 lies between offset and the tick step, or between the tick step and gridStep,
            // the result snaps to 1. The label is then "1", or the rounded logarithmic base when
            // not in parallel mode.
            if ((offset < 1 && 1 < gridTickStep) ||
                (gridTickStep < 1 && 1 < gridStep))
            {
                gridTickStep = 1;
                result = 1;
                double value = 1;
                if (!_parallel)
                {
                    value = grids.AbsReal(gridTickStep);
                    double _grIntervalLog = Math.Log10(Diff);

                    // The digit count comes from the size of Diff: Diff = 0.03 gives log -1.52, so
                    // 2 digits.
                    value = Math.Round(value, (int)Math.Floor(Math.Abs(_grIntervalLog)) + 1);

                    if (this._LogarithmicBase >= 10)
                    {
                        if (_grIntervalLog < 0)
                        {
                            value = Math.Round(_LogarithmicBase, (int)Math.Floor(Math.Abs(_grIntervalLog)) + 1);
                        }
                        else
                        {
                            value = Math.Round(_LogarithmicBase);
                        }
                    }
                    else
                    {
                        value = Math.Round(_LogarithmicBase, (int)Math.Floor(Math.Abs(_grIntervalLog)) + 1);
                    }
                }
                sbefore = sbefore + value.ToString();
            }
            else
            {
                // Example: bef = 347 gives log 2.54 and pow = 50, so the result is 300. If (347 -
                // 300) / Diff exceeds 0.4 (Diff = 60, say), pow becomes 20 and the result becomes
                // 340.
                double log = Math.Log10(bef);
                if (log > 1)
                {
                    double pow = Math.Pow(10, Math.Floor(log - 1)) * 5;
                    result = Math.Floor(bef / pow) * pow;
                    if ((bef - result) / Diff > 0.4)
                    {
                        log = Math.Log10(Diff);
                        pow = Math.Pow(10, Math.Floor(log)) * 2;
                        result = Math.Floor(bef / pow) * pow;
                    }
                }
                else if (!Double.IsNaN(gridTickStep))
                {
                    // For log ≤ 1, bef is rounded to digits taken from Diff: 0.4567 with Diff 0.03
                    // gives 0.46.
                    log = Math.Log10(Diff);
                    result = Math.Round(bef, (int)Math.Floor(Math.Abs(log)) + 1);
                }
                if (!_parallel)
                    result = grids.NormReal(result);
            }

            // A NaN result is returned as 0.
            return Double.IsNaN(result) ? 0 : result;
        }

        #endregion
    }


}
