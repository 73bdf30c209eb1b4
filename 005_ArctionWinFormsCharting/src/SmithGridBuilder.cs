/*
 * Builds and maintains the tree of grid arcs for a Smith chart axis. Reset seeds two lists: list 0
 * gets one base round of kind idbtc, and list 1 gets two iebd base rounds valued -value and value.
 * Layout calls Generate, which rebuilds only after a spacing or label setting has changed.
 * Generate derives a series of rounded values with NextValue and RoundValue, and for each value
 * attaches a new child round under a candidate picked from the other list; AddChild then registers
 * it back into Rounds. Layout then updates every registered round in parallel and fits it to the
 * plot rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using System.Linq;
using System.Threading.Tasks;
using Arction.WinForms.Charting.Extensions;
using PointFloat = Arction.RenderingDefinitions.PointFloat;

class SmithGridBuilder
{
    internal AxisSmith Axis;
    /// <summary>
    /// Two lists selected by Kind.xcxeg(). Generate reads the last entry of each list and NextValue
    /// reads list 1, so neither list may be empty once Reset has run.
    /// </summary>
    internal List<SmithGridRound>[] Rounds = new List<SmithGridRound>[] { new List<SmithGridRound>(), new List<SmithGridRound>() };
    /// <summary>
    /// Created once and reused by every Reset; only their values change, so Update recomputes them
    /// only when a value actually differs.
    /// </summary>
    internal SmithGridRound[] BaseRounds = new SmithGridRound[3];
    /// <summary>
    /// NaN until set. Generate uses it as the spacing scale, and FitToRectangle uses it to turn an
    /// arc radius into a pixel radius.
    /// </summary>
    double m_roundDistMin = double.NaN;
    internal double RoundDistMin
    {
        get { return m_roundDistMin; }
        set
        {
            if (m_roundDistMin != value)
            {
                m_roundDistMin = value;
                m_roundDistChanged = true;
            }
        }
    }

    double m_maxGridLabelValue = double.NaN;
    /// <summary>
    /// Only flags regeneration when labels are not in distance units, because RoundValue reads it
    /// only in that mode.
    /// </summary>
    internal double MaxGridLabelValue
    {
        get { return m_maxGridLabelValue; }
        set
        {
            if (m_maxGridLabelValue != value)
            {
                m_maxGridLabelValue = value;
                if (!m_labelDistUnit)
                    m_settingsChanged = true;
            }
        }
    }
    /// <summary>
    /// Starts true so the first Layout always generates.
    /// </summary>
    bool m_roundDistChanged = true;
    internal bool NormGridVisible
    {
        get { return m_normGridVisible; }
        set
        {
            if (m_normGridVisible != value)
            {
                m_normGridVisible = value;
            }
        }
    }
    double m_labelMinRelSize = 2;
    internal double LabelMinRelSize
    {
        get { return m_labelMinRelSize; }
        set
        {
            if (m_labelMinRelSize != value)
            {
                m_labelMinRelSize = value;
                m_settingsChanged = true;
            }
        }
    }
    double m_labelMinAbsSize;
    internal double LabelMinAbsSize
    {
        get { return m_labelMinAbsSize; }
        set
        {
            if (m_labelMinAbsSize != value)
            {
                m_labelMinAbsSize = value;
                m_settingsChanged = true;
            }
        }
    }
    /// <summary>
    /// Target spacing, default 80. If it exceeds RoundDistMin, Generate leaves only the base
    /// rounds.
    /// </summary>
    double m_roundAbsDistMin = 80;
    internal double RoundAbsDistMin
    {
        get { return m_roundAbsDistMin; }
        set
        {
            if (m_roundAbsDistMin != value)
            {
                m_roundAbsDistMin = value;
                m_settingsChanged = true;
            }
        }
    }
    /// <summary>
    /// Order window: when a candidate's order is within this many steps of the last round's parent
    /// order, Generate halves the minimum label distance.
    /// </summary>
    int m_roundVisible = 2;
    internal int RoundVisible
    {
        get { return m_roundVisible; }
        set
        {
            if (m_roundVisible != value)
            {
                m_roundVisible = value;
                m_settingsChanged = true;
            }
        }
    }
    bool m_normGridVisible = true;
    bool m_settingsChanged = true;
    /// <summary>
    /// When true, RoundValue rounds normalized values directly. Otherwise it rounds in AbsReal
    /// units and converts back with NormReal.
    /// </summary>
    bool m_labelDistUnit;
    internal bool LabelDistUnit
    {
        get { return m_labelDistUnit; }
        set
        {
            if (m_labelDistUnit != value)
            {
                m_labelDistUnit = value;
                m_settingsChanged = true;
            }
        }
    }
    /// <summary>
    /// Two user line sets, indexed like Rounds. A null slot yields no extra rounds.
    /// </summary>
    internal IList<GridOptionsSmithExtraLine>[] ExtraLines = new IList<GridOptionsSmithExtraLine>[2];
    /// <summary>
    /// When false, Layout skips FitToRectangle and keeps the visibility and clipping from the
    /// previous fit.
    /// </summary>
    internal bool UpdateVisibility = true;
    internal SmithGridBuilder(AxisSmith axis, double value=double.NaN)
    {
        Axis = axis;
        Reset(value);
    }
    /// <summary>
    /// Clears both lists and puts the base rounds back. For example, value 0.2 gives base values
    /// 0.2, -0.2 and 0.2, and Update recomputes only rounds whose value changed.
    /// </summary>
    internal void Reset(double value)
    {
        foreach (var list in Rounds)
            list.Clear();
        for (int index = 0; index < 3; index++)
        {
            if (BaseRounds[index] == null)
                BaseRounds[index] = new SmithGridRound(this, index == 0 ? eexgx.idbtc : eexgx.iebd, null, double.NaN, 0);
        }
        Rounds[0].Add(BaseRounds[0]);
        Rounds[1].Add(BaseRounds[1]);
        Rounds[1].Add(BaseRounds[2]);
        BaseRounds[0].Value = value;
        BaseRounds[1].Value = -value;
        BaseRounds[2].Value = value;
        foreach (SmithGridRound round in BaseRounds)
        {
            round.Update();
        }
    }
    /// <summary>
    /// Extra rounds have no parent, so their start center is (1,0). They are never registered in
    /// Rounds, so Layout does not refit them. Hidden lines are skipped without computing any
    /// geometry.
    /// </summary>
    internal List<SmithGridRound> CreateExtraRounds(eexgx kind, RectangleRD plotRect)
    {
        List<SmithGridRound> rounds = new List<SmithGridRound>();
        if (ExtraLines[kind.xcxeg()] != null)
            foreach (var line in ExtraLines[kind.xcxeg()])
            {
                SmithGridRound round = new SmithGridRound(this, kind, null, Axis.NormImg(line.Value));
                if (line.Visible)
                {
                    round.Options = line;
                    round.Update();
                    round.FitToRectangle(plotRect);
                    rounds.Add(round);
                }
            }
        return rounds;
    }
    /// <summary>
    /// Called from SmithGridRound.AddChild, which is how generated children enter the lists Layout
    /// walks.
    /// </summary>
    internal void Register(SmithGridRound round)
    {
        Rounds[round.Kind.xcxeg()].Add(round);
    }
    /// <summary>
    /// Flattens both lists into one index range. For example, with 3 rounds in list 0 and 4 in list
    /// 1, index 5 maps to Rounds[1][2].
    /// </summary>
    internal void Layout(RectangleRD plotRect)
    {
        bool regenerated = Generate();
        int realCount = Rounds[0].Count;
        int count = realCount + Rounds[1].Count;
        Parallel.For(0, count, eexgo.kdxmq, index =>
        {
            SmithGridRound round = index < realCount ? Rounds[0][index] : Rounds[1][index - realCount];
            if (regenerated)
                round.Update();
            if (UpdateVisibility)
                round.FitToRectangle(plotRect);
        });
    }
    /// <summary>
    /// Throws when there is no axis. It returns false when nothing changed or when spacing is too
    /// large, and true only after a full rebuild.
    /// </summary>
    internal bool Generate()
    {
        if (Axis == null)
            throw new Exception(eexkz.snhnm(51913));
        if (!m_roundDistChanged && !m_settingsChanged) return false;
        // The first value comes from a third of the absolute spacing, rounded to a whole number in
        // AbsReal units and normalized back.
        double value = Axis.NormReal(Math.Round(Axis.AbsReal(AxisSmithBase.agxuq(m_roundAbsDistMin / 3, m_roundDistMin))));
        Reset(value);
        // The flags stay set on this path, so the next Layout tries again.
        if (m_roundAbsDistMin > m_roundDistMin)
            return false;
        double previous = value;
        // Each rounded value is expected to be smaller than the previous one. stallCount is never
        // reset, so the seventh non-decreasing step overall throws. The loop ends once NextValue
        // returns zero or less.
        for (uint order = 1, stallCount = 0; ;order++)
        {
            // RoundValue appends to the label only when it snaps the value to 1; every other round
            // gets an empty label.
            string label = "";
            double next = NextValue(value);
            if (next <= 0)
               break;
            value = RoundValue(next, value, ref label);
            if (previous <= value)
            {
                if (stallCount++ > 5)
                    throw new Exception(eexkz.snhnm(51906));
            }
            previous = value;

            // Handles list 1 first, then list 0, each time attaching the new round under a round
            // of the other list.
            for (int listIndex=(int)1;listIndex>=0;listIndex--)
            {
                int lastIndex = Rounds[listIndex].Count - 1;
                SmithGridRound last = Rounds[listIndex][lastIndex];
                List<SmithGridRound> others = Rounds[last.Kind.xcxef()];
                int index = 0;
                SmithGridRound candidate=null;
                PointFloat candidatePoint = new PointFloat(float.NaN, float.NaN);
                // Searches backward for a candidate. The search stops at the first round without a
                // parent, or at the first candidate whose point at value lies closer than
                // minDistance to the last round's point. Base rounds sit at index 0 and have no
                // parent, so the loop always ends with a candidate.
                for (index = others.Count - 1;index >= 0;index--) 
                {
                    candidate = others[index];
                    candidatePoint = candidate.PointAt(value).xcxcp();
                    if (candidate.Parent == null)
                        break;
                    double minDistance = m_roundAbsDistMin / m_labelMinRelSize - m_labelMinAbsSize;
                    // Walks last back to a round whose parent was added before the candidate; a
                    // base round has no parent and stops the walk.
                    while (last.Parent != null && last.Parent.Order >= candidate.Order)
                        last = Rounds[listIndex][--lastIndex];
                    if (last.Parent != null && last.Parent.Order + m_roundVisible >= candidate.Order)
                        minDistance = m_roundAbsDistMin / m_labelMinRelSize * 0.5 - m_labelMinAbsSize;
                    PointFloat lastPoint = last.PointAt(candidate.Value).xcxcp();
                    if (candidatePoint.DistanceTo(lastPoint) < minDistance)
                        break;
                }
                // The candidate's crossing point, converted through the view, becomes the new
                // round's start center.
                Arction.WinForms.Charting.PointFloat center = candidatePoint.xcxco();
                Axis.m_View.CoordsToUCValue(ref center);
                SmithGridRound round = new SmithGridRound(this, candidate.Kind.xcxeh(), candidate, value, (int)order);
                round.StartCenter = center.xcxcp();
                round.Label = label;
                // The new round is updated before mirroring because the mirrored copy duplicates
                // its Arc and points. AddMirroredChild also registers the copy.
                if (candidate.Kind == eexgx.idbtc)
                {
                    round.Update();
                    candidate.AddMirroredChild(round);
                }
                candidate.AddChild(round);
            }
        }
        // Cleared only after a complete rebuild.
        m_roundDistChanged = false;
        m_settingsChanged = false;
        return true;
    }
    /// <summary>
    /// Takes the larger of two values. The first steps value one spacing further via agxuo and
    /// agxuq. The second projects a point from the last list-1 round's edge point along its label
    /// angle by the spacing and reads that point's imaginary value.
    /// </summary>
    private double NextValue(double value)
    {
        double byDistance = AxisSmithBase.agxuq(AxisSmithBase.agxuo(value, m_roundDistMin) + m_roundAbsDistMin, m_roundDistMin);
        SmithGridRound last = Rounds[1][Math.Max(Rounds[1].Count - 1, 0)];
        PointFloat offset = PointFloat.FromAngle(last.LabelAngle.DegToRad(), m_roundAbsDistMin);
        // Flips the vertical component before adding it to the screen point.
        offset.Y *= -1;
        PointFloat labelPoint = Axis.m_View.nwlhc(last.EdgePoint) + offset;
        double byLabel = Axis.NormImg(Axis.CoordToValue(labelPoint.xcxco()).ImgValue);
        return Math.Max(byDistance, byLabel);
    }
    /// <summary>
    /// half lies half a spacing beyond value, and step is the gap between them in the rounding
    /// unit. The value snaps to 1 when 1 lies between half and value or between value and previous.
    /// Otherwise it is rounded down to a readable figure. A NaN result becomes 0, which ends
    /// Generate's loop on the next step.
    /// </summary>
    private double RoundValue(double value, double previous, ref string label)
    {
        double result = double.NaN;
        double half = AxisSmithBase.agxuq(AxisSmithBase.agxuo(value, m_roundDistMin) + 0.5 * m_roundAbsDistMin, m_roundDistMin);
        double current = value, target = half;
        if (!m_labelDistUnit)
        {
            current = Axis.AbsReal(current);
            target = Axis.AbsReal(target);
        }
        double step = Math.Abs(current - target);
        if ((half < 1 && 1 < value) || (value < 1 && 1 < previous))
        {
            value = 1;
            result = (double)value;
            double labelValue = result;
            if (!m_labelDistUnit)
            {
                current = Axis.AbsReal(value);
                // Decimal count follows step. For example, step 0.03 gives log10 of about -1.52,
                // so the label keeps 2 decimals. When MaxGridLabelValue is at least 10 and step is
                // at least 1, the label is a whole number.
                double magnitude = Math.Log10(step);
                labelValue = Math.Round(current, (int)Math.Floor(Math.Abs(magnitude)) + 1);
                if (m_maxGridLabelValue >= 10)
                {
                    if (magnitude < 0)
                        labelValue = Math.Round(current, (int)Math.Floor(Math.Abs(magnitude)) + 1);
                    else
                        labelValue = Math.Round(current);
                }
                else
                {
                    labelValue = Math.Round(current, (int)Math.Floor(Math.Abs(magnitude)) + 1);
                }
            }
            label += labelValue.ToString();
        }
        else
        {
            double exponent = Math.Log10(current);
            // For current above 10, it rounds down to a multiple of 5·10^(floor(exp)-1). For
            // example, 237 gives unit 50 and result 200. If that drops more than 0.4 of step, say
            // step 40 (37/40 > 0.4), it uses unit 2·10^floor(log10 step) = 20 instead, giving 220.
            if (exponent > 1)
            {
                double unit = Math.Pow(10, Math.Floor(exponent - 1)) * 5;
                result = Math.Floor(current / unit) * unit;
                if ((current - result) / step > 0.4)
                {
                    exponent = Math.Log10(step);
                    unit = Math.Pow(10, Math.Floor(exponent)) * 2;
                    result = Math.Floor(current / unit) * unit;
                }
            }
            else if (!Double.IsNaN(value))
            {
                // For small values, it rounds to floor(|log10 step|)+1 decimals; step 0.03 gives 2
                // decimals.
                exponent = Math.Log10(step);
                result = Math.Round(current, (int)Math.Floor(Math.Abs(exponent)) + 1);
            }
            if (!m_labelDistUnit)
                result = Axis.NormReal(result);
        }
        if (Double.IsNaN(result))
            return 0;
        return result;
    }
}
