/*
 * Holds one circular grid arc of a Smith chart, along with its parent and child links in the
 * builder's tree. Geometry is lazy: changing Value sets both dirty flags, while changing
 * StartCenter sets only the points flag. Update recomputes the radius and center in Arc, then the
 * end points and angles. FitToRectangle restores the unclipped Base points and the sdaoh/sdaoj
 * angles, converts them through the view, and clips them to the plot rectangle, setting IsVisible
 * and LabelAngle. CreateMirrored copies an idbtc round and reflects it across the horizontal axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Extensions;
using PointFloat = Arction.RenderingDefinitions.PointFloat;

class SmithGridRound
{
    /// <summary>
    /// Incremented on every construction, including copies, and used to give each round its Id.
    /// </summary>
    public static int InstanceCount = 0;
    public int Id;
    public eexgx Kind;
    public SmithGridBuilder Builder;
    public SmithGridRound Parent;
    /// <summary>
    /// Null until ComputeGeometry runs with a view. sdaok holds the radius and sdaol the center.
    /// sdaog and sdaoi are the working start and end angles in degrees, and sdaoh and sdaoj keep
    /// the unclipped ones.
    /// </summary>
    public eexgy Arc;
    /// <summary>
    /// Start center, float.NaN if not needed. Real coord.
    /// </summary>
    internal PointFloat StartCenter
    {
        get { return m_startCenter; }
        set
        {
            if (m_startCenter != value)
            {
                m_startCenter = value;
                m_pointsDirty = true;
            }
        }
    }
    /// <summary>
    /// Parent-less rounds get (1,0) in the constructor. Children get the center Generate computes.
    /// </summary>
    private PointFloat m_startCenter = new PointFloat(float.NaN,float.NaN);
    /// <summary>
    /// If true, part is inside plot rectangle.
    /// </summary>
    public bool IsVisible = true;
    /// <summary>
    /// Set by FitToRectangle; a round that was never fitted keeps its unclipped points.
    /// </summary>
    public bool IsFitted;
    internal double Value
    {
        get { return m_value; }
        set
        {
            if (m_value != value)
            {
                m_value = value;
                m_geometryDirty = true;
                m_pointsDirty = true;
            }
        }
    }
    private double m_value = double.NaN;
    /// <summary>
    /// StartPoint and EndPoint may be clipped, and after a fit they may hold points converted by
    /// m_View.nwlgz. The Base fields keep the unclipped chart coordinates that each fit restarts
    /// from.
    /// </summary>
    public PointFloat StartPoint;
    public PointFloat BaseStartPoint;
    public PointFloat EndPoint;
    public PointFloat BaseEndPoint;
    public PointFloat EdgePoint;
    /// <summary>
    /// Set during FitToRectangle and used as a third test point for clipping.
    /// </summary>
    public PointFloat FarPoint;
    public double LabelAngle;
    internal bool ArcMoved;
    public string Label = "";
    public List<SmithGridRound> Children = new List<SmithGridRound>();
    public GridOptionsRound Options;
    internal PointFloat Offset = new PointFloat(0f, 0f);
    /// <summary>
    /// Order in which the round was added.
    /// </summary>
    public int Order = -1;
    private bool m_geometryDirty = true;
    private bool m_pointsDirty = true;
    #region Constructor
    /// <summary>
    /// Assigns m_value directly; both dirty flags already start true, so the first Update computes
    /// everything.
    /// </summary>
    internal SmithGridRound(SmithGridBuilder builder, eexgx kind, SmithGridRound parent, double value, int order)
    {
        Id = InstanceCount++;
        Builder = builder;
        Parent = parent;
        Kind = kind;
        Order = order;
        m_value = value;
        if (parent == null)
            StartCenter = new PointFloat(1f, 0f);
    }
    internal SmithGridRound(SmithGridBuilder builder, eexgx kind, SmithGridRound parent = null, double value = double.NaN) : this(builder, kind, parent, value, -1)
    { }
    /// <summary>
    /// Copies Arc into a new instance, so mirroring the copy leaves the source untouched. Children,
    /// Options and FarPoint are not copied.
    /// </summary>
    internal SmithGridRound(SmithGridRound source) : this(source.Builder, source.Kind, source.Parent, source.Value, source.Order)
    {
        BaseStartPoint = source.BaseStartPoint;
        StartPoint = source.StartPoint;
        BaseEndPoint = source.BaseEndPoint;
        EndPoint = source.EndPoint;
        EdgePoint = source.EdgePoint;
        LabelAngle = source.LabelAngle;
        StartCenter = source.StartCenter;
        Label = source.Label;
        IsVisible = source.IsVisible;
        Arc = source.Arc == null ? null : new eexgy() { sdaok = source.Arc.sdaok, sdaol = source.Arc.sdaol,
            sdaoh = source.Arc.sdaoh, sdaoj = source.Arc.sdaoj, sdaog = source.Arc.sdaog, sdaoi = source.Arc.sdaoi };
        m_pointsDirty = source.m_pointsDirty;
        m_geometryDirty = source.m_geometryDirty;
    }
    /// <summary>
    /// Only idbtc rounds can be mirrored; any other kind throws.
    /// </summary>
    internal static SmithGridRound CreateMirrored(SmithGridRound source)
    {
        if (source.Kind != eexgx.idbtc)
            throw new ArgumentException(eexkz.snhnm(52041));
        SmithGridRound mirrored = new SmithGridRound(source);
        mirrored.Mirror();
        return mirrored;
    }
    /// <summary>
    /// Needs Arc, so call it after Update. Negating Value goes through the setter and marks both
    /// flags dirty, so a later Update rebuilds from the negated value. Angles reflect as 360 minus
    /// the angle, so 30° becomes 330°. The center is flipped through its field to avoid the setter.
    /// </summary>
    internal void Mirror()
    {
        Value *= -1;
        Arc.sdaoh = 360d - Arc.sdaoh;
        Arc.sdaoj = 360d - Arc.sdaoj;
        Arc.sdaol.Y *= -1.0f;
        Arc.sdaok *= -1;
        BaseStartPoint.Y *= -1;
        BaseEndPoint.Y *= -1;
        m_startCenter.Y *= -1;
        EdgePoint.Y *= -1;
        LabelAngle = 360d - LabelAngle;
        Arc.sdaog = Arc.sdaoh;
        Arc.sdaoi = Arc.sdaoj;
        StartPoint = BaseStartPoint;
        EndPoint = BaseEndPoint;
    }
    #endregion
    /// <summary>
    /// Uses axis parameters and the value to compute radius and center of the arc.
    /// </summary>
    private void ComputeGeometry()
    {
        // Without a view, Arc stays null and Update keeps the dirty flags so it can retry later.
        if (Builder.Axis.m_View == null) return;
        Arc = new eexgy() { sdaok = ComputeRadius(), sdaog = 0, sdaoi = 0 };
        Arc.sdaol=ComputeCenter();
    }
    /// <summary>
    /// Helper for ComputeGeometry
    /// </summary>
    internal double ComputeRadius()
    {
        return Kind == eexgx.idbtc ?
            AxisSmithBase.agxuo(Value, 1) : AxisSmithBase.agxun(Value, 1);
    }
    /// <summary>
    /// Helper for ComputeGeometry
    /// </summary>
    internal PointFloat ComputeCenter()
    {
        // The circle always passes through (1,0). An idbtc round is centered on the horizontal
        // axis at (1-r, 0), so r = 0.25 gives (0.75,0). Any other kind is centered at (1, r). The
        // center reads Arc.sdaok, which ComputeGeometry assigns first.
        return Kind == eexgx.idbtc ?
            new PointFloat((float)(1 - Arc.sdaok), 0) : new PointFloat(1, (float)Arc.sdaok);
    }
    /// <summary>
    /// Uses parameters that are already computed and when starting center is valid.
    /// </summary>
    private void ComputeEndPoints()
    {
        // For idbtc, the arc runs between the edge point from agxus and the start center, and the
        // point with the larger Y becomes the start. For other kinds, it runs from the start
        // center to that center's reflection across the horizontal axis. With a NaN center, those
        // rounds keep their previous points.
        PointFloat center = StartCenter;
        if (Kind == eexgx.idbtc)//Normalized impedance
        {
            EdgePoint = Builder.Axis.agxus(new PointDouble(0, Value)).xcxcp();
            if (center.IsNaN) center = new PointFloat(1.0f, 0f);
            if (EdgePoint.Y > center.Y)
                { StartPoint = EdgePoint; EndPoint = center; }
            else
                { StartPoint = center; EndPoint = EdgePoint; }
        }
        else if (!center.IsNaN)
        {
            PointFloat point = center;
            StartPoint = point;
            point.Y -= 2 * center.Y;
            EndPoint = point;
        }
        BaseStartPoint = StartPoint;
        BaseEndPoint = EndPoint;
    }
    /// <summary>
    /// Helper for Update
    /// </summary>
    private void ComputeAngles()
    {
        Arc.sdaog = Arc.sdaol.AngleToPoint(BaseStartPoint, true).RadToDeg();
        Arc.sdaoi = Arc.sdaol.AngleToPoint(BaseEndPoint, true).RadToDeg();
        // Equal angles mean a closed circle, so the end gets an extra 360°.
        if (Arc.sdaog == Arc.sdaoi) Arc.sdaoi += 360;
        if (EdgePoint.Y > StartCenter.Y)
            LabelAngle = Arc.sdaog;
        else
            LabelAngle = Arc.sdaoi;
        Arc.sdaoh = Arc.sdaog;
        Arc.sdaoj = Arc.sdaoi;
    }
    /// <summary>
    /// Fits the arc to the plot rectangle and sets its visibility.
    /// </summary>
    internal void FitToRectangle(RectangleRD plotRect)
    {
        // For idbtc, the far point is the one opposite (1,0) across the center; r = 0.25 gives
        // (0.5,0).
        FarPoint = Kind == eexgx.idbtc ? new PointFloat(-2 * (float)Arc.sdaok + 1, 0) : EdgePoint;
        // A plot with no area skips clipping, and only LabelAngle is recomputed.
        if (plotRect.Width > 0 && plotRect.Height > 0)
        {
            PointFloat center = Builder.Axis.m_View.nwlhc(Arc.sdaol);
            PointFloat far = Builder.Axis.m_View.nwlhc(FarPoint);
            // Abs keeps the pixel radius positive for mirrored rounds, whose radius is negative.
            double radius = Math.Abs(Builder.RoundDistMin * Arc.sdaok);
            // Restores the unclipped state so repeated fits do not compound.
            Arc.sdaog = Arc.sdaoh;
            Arc.sdaoi = Arc.sdaoj;
            StartPoint = BaseStartPoint;
            EndPoint = BaseEndPoint;
            PointFloat start = Builder.Axis.m_View.nwlhc(StartPoint);
            PointFloat end = Builder.Axis.m_View.nwlhc(EndPoint);
            if (!Builder.NormGridVisible)
            {
                // With the normalized grid hidden, idbtc arcs are cut at (1,0). The start moves
                // there when the center is above the axis, otherwise the end does, and 360° is
                // added or removed so the start stays before the end.
                if (Kind == eexgx.idbtc)
                {
                    PointFloat rightPoint = Builder.Axis.m_View.nwlhc(new PointFloat(1f, 0f));
                    if (Arc.sdaol.Y > 0)
                    {
                        start = rightPoint;
                        Arc.sdaog = 360 - center.AngleToPoint(start, true).RadToDeg();
                        if (Arc.sdaog > Arc.sdaoi) Arc.sdaog -= 360;
                    }
                    else
                    {
                        end = rightPoint;
                        Arc.sdaoi = 360 - center.AngleToPoint(end, true).RadToDeg();
                        if (Arc.sdaog > Arc.sdaoi) Arc.sdaoi += 360;
                    }
                }
                Builder.Axis.m_View.nwlgz(ref start);
                Builder.Axis.m_View.nwlgz(ref end);
                StartPoint = start;
                EndPoint = end;
            }
            bool startInside = plotRect.Contains(start.X, start.Y);
            bool endInside = plotRect.Contains(end.X, end.Y);
            bool farInside = plotRect.Contains(far.X, far.Y);
            IsVisible = true; //inside plot area.
            // Clipping runs only when the normalized grid is visible and some test point is
            // outside. With no crossings, the arc is hidden only if an end point is outside; if
            // only the far point is outside, it stays unchanged.
            if (Builder.NormGridVisible && (!startInside || !endInside || !farInside))
            {
                List<PointFloat> crossings = plotRect.xcxdr(center, radius, Arc.sdaog, Arc.sdaoi);
                if (!startInside || !endInside)
                {
                    if (crossings.Count <= 0)
                        IsVisible = false;
                    else if (crossings.Count == 1)
                    {
                        if (startInside)
                        {
                            end = crossings[0];
                            Arc.sdaoi = 360 - center.AngleToPoint(end, true).RadToDeg();
                        }
                        else
                        {
                            start = crossings[0];
                            Arc.sdaog = 360 - center.AngleToPoint(start, true).RadToDeg();
                        }
                    }
                    else if (crossings.Count == 2)
                    {
                        double firstAngle = 360 - center.AngleToPoint(crossings[0], true).RadToDeg();
                        double secondAngle = 360 - center.AngleToPoint(crossings[1], true).RadToDeg();
                        // With two crossings the smaller angle becomes the start, so the arc keeps
                        // the same direction as the unclipped one.
                        if (firstAngle < secondAngle)
                        {
                            start = crossings[0];
                            end = crossings[1];
                            Arc.sdaog = firstAngle;
                            Arc.sdaoi = secondAngle;
                        }
                        else
                        {
                            end = crossings[0];
                            start = crossings[1];
                            Arc.sdaoi = firstAngle;
                            Arc.sdaog = secondAngle;
                        }
                    }
                    Builder.Axis.m_View.nwlgz(ref start);
                    Builder.Axis.m_View.nwlgz(ref end);
                    StartPoint = start;
                    EndPoint = end;
                }
            }
        }
        // Recomputed from the possibly clipped angles, so the label follows the visible end.
        if (EdgePoint.Y > StartCenter.Y)
            LabelAngle = Arc.sdaog;
        else
            LabelAngle = Arc.sdaoi;
        IsFitted = true;
    }
    /// <summary>
    /// <para>Creates and returns opposite of this.</para>
    /// </summary>
    internal SmithGridRound CreateOpposite(double value, int order)
    {
        SmithGridRound opposite = new SmithGridRound(Builder, Kind.xcxeh(), this, value, order);
        AddChild(opposite);
        return opposite;
    }
    /// <summary>
    /// Rejects a child of the same kind. It reassigns the child's builder and parent and registers
    /// the child, so Layout will update and fit it.
    /// </summary>
    internal void AddChild(SmithGridRound child)
    {
        if (child.Kind == this.Kind)
            throw new ArgumentException(eexkz.snhnm(51867));
        child.Builder = this.Builder;
        child.Parent = this;
        this.Builder.Register(child);
        Children.Add(child);
    }
    /// <summary>
    /// Helper. Creates a mirrored copy of the given round and adds it as a child.
    /// </summary>
    internal SmithGridRound AddMirroredChild(SmithGridRound source)
    {
        SmithGridRound mirrored = CreateMirrored(source);
        AddChild(mirrored);
        return mirrored;
    }
    /// <summary>
    /// Uses Value.
    /// </summary>
    internal Arction.WinForms.Charting.PointFloat PointAt(double value)
    {
        Arction.WinForms.Charting.PointFloat coord;
        if (Kind == eexgx.idbtc)
        {
            using (PointSmith realPoint = new PointSmith(this.Value, value, true))
            {
                coord = Builder.Axis.ValueToCoord(realPoint);
            }
        }
        else
        {
            using (PointSmith imgPoint = new PointSmith(value, this.Value, true))
            {
                coord = Builder.Axis.ValueToCoord(imgPoint);
            }
        }
        return coord;
    }
    /// <summary>
    /// Depends on parameters set rarely.
    /// </summary>
    internal void Update()
    {
        if (m_geometryDirty)
        {
            ComputeGeometry();
            if (Arc == null) return;
            m_geometryDirty = false;
            m_pointsDirty = true;
        }
        if (m_pointsDirty)
        {
            ComputeEndPoints();
            ComputeAngles();
            m_pointsDirty = false;
        }
    }
}
