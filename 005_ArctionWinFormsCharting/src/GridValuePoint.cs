/// <summary>
/// A grid node: an X and Y position plus a scalar Value; the contour tracer compares Value with the
/// level and reads X as the row and Y as the column.
/// </summary>
internal class GridValuePoint
{
    internal double X;
    internal double Y;
    internal double Value;

    internal GridValuePoint(double x, double y, double value)
    {
        this.X = x;
        this.Y = y;
        this.Value = value;
    }

    internal GridValuePoint(Arction.WinForms.Charting.IntensityPoint p) {
        X = p.X;
        Y = p.Y;
        Value = p.Value;
            }

    internal GridValuePoint(Arction.RenderingDefinitions.IntensityRenderingPoint p) {
        X = p.X;
        Y = p.Y;
        Value = p.Value;
    }
}
