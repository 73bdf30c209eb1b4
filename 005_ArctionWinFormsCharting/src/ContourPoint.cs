/// <summary>
/// A position in grid index space: the fractional row and column of a traced contour point.
/// </summary>
internal class ContourPoint
{
    internal double Row;
    internal double Column;
}
