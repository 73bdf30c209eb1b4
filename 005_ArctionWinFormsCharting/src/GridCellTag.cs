/// <summary>
/// Row and column of the grid cell that a traced 3D contour point was mapped from.
/// </summary>
internal class GridCellTag
{
    internal int Row;
    internal int Column;
}
