/// <summary>
/// Holds a contour point with side and index numbers, its start and end grid nodes, and a done
/// flag.
/// </summary>
internal class ContourSegment
{
    internal ContourPoint Point;
    internal int Side;
    internal int Index;
    internal GridValuePoint StartNode;
    internal GridValuePoint EndNode;
    internal bool Done;
}
