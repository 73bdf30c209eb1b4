/// <summary>
/// Traces contour lines through a grid of scalar values at a requested level plus a fixed offset.
/// TraceSegments splits each cell into four triangles meeting at the cell center, picks each
/// triangle's piece from a sign table, and stores at most two segments per cell. ConnectSegments
/// then chains segments from neighbouring cells into polylines with TryJoin, matching endpoints
/// through PointsEqual. TraceContourLines3D maps each traced grid position onto the 3D coordinates
/// given to the second constructor by barycentric interpolation inside the two triangles of the
/// containing cell.
/// </summary>
internal class ContourTracer
{
    /// <summary>
    /// Nodes indexed [row][column]; TraceSegments takes node X as the row and node Y as the column
    /// of traced points, and uses the length of row 0 for every row.
    /// </summary>
    private GridValuePoint[][] m_grid;
    /// <summary>
    /// Used by PointsEqual. A crossing on an edge shared by two triangles or two cells is computed
    /// from the same node values with the interpolation arguments at most swapped, which only
    /// negates numerator and denominator, so matching endpoints come out equal and a near-zero
    /// tolerance is enough.
    /// </summary>
    private double m_tolerance = 1e-15;
    //grid - jagged array; make sure all the rows have same number of columns
    //levelOffset - offset added to the level at which tracing is done
    internal ContourTracer(GridValuePoint[][] grid, double levelOffset)
    {
        // Grid-only form: the three coordinate arrays stay null, and TraceContourLines3D reads
        // them.
        this.m_grid = grid;
        this.m_levelOffset = levelOffset;
    }
    private double m_levelOffset;
    private double[,] m_xCoords; //x coordinates (used for giving trace results)
    private double[,] m_yCoords; //y coordinates (used for giving trace results)
    private double[,] m_zCoords; //z coordinates (used for giving trace results)

    /// <summary>
    /// Node [x][y] gets row x, column y and values[x][y]; its position is split into three parallel
    /// coordinate arrays used by the 3D mapping.
    /// </summary>
    internal ContourTracer(SharpDX.Vector3[][] coordinates, double[][] values, double levelOffset)
    {
        this.m_levelOffset = levelOffset;
        int a, b;
        a = coordinates.Length;
        // The column count comes from row 0 alone, so every coordinate row and every values row
        // must hold at least that many entries; an empty coordinates array throws here.
        b = coordinates[0].Length;
        m_xCoords = new double[a, b];
        m_yCoords = new double[a, b];
        m_zCoords = new double[a, b];
        m_grid = new GridValuePoint[a][];
        for (int x = 0; x < a; x++)
        {
            m_grid[x] = new GridValuePoint[b];
            for (int y = 0; y < b; y++)
            {
                // Node X and Y are the array indices themselves, so traced Row and Column values
                // are fractional indices, which TraceContourLines3D relies on when it looks for
                // the containing cell.
                m_grid[x][y] = new GridValuePoint(x, y, values[x][y]);
                m_xCoords[x, y] = coordinates[x][y].X;
                m_yCoords[x, y] = coordinates[x][y].Y;
                m_zCoords[x, y] = coordinates[x][y].Z;
            }
        }
    }

    /// <summary>
    /// Returns null, not an empty list, when no cell crosses the level, because ConnectSegments
    /// does so.
    /// </summary>
    internal System.Collections.Generic.List<ContourPoint[]> TraceContourLines(double level)
    {
        level += m_levelOffset;
        return TraceSegments(m_grid, level);
    }

    /// <summary>
    /// Traces contour lines at the given level and maps them to 3D coordinates.
    /// </summary>
    internal System.Collections.Generic.List<Arction.WinForms.Charting.SeriesPoint3D[]> TraceContourLines3D(double level)
    {
        // A null result becomes an empty list below; each traced line turns into one array of 3D
        // points of the same length and order.
        System.Collections.Generic.List<ContourPoint[]> gridLines = TraceContourLines(level);
        System.Collections.Generic.List<Arction.WinForms.Charting.SeriesPoint3D[]> lines = new System.Collections.Generic.List<Arction.WinForms.Charting.SeriesPoint3D[]>(10);
        if (gridLines != null)
        {
            int nx, ny;
            // Number of node rows and node columns, so the cells run from 0 to nx - 2 and from 0
            // to ny - 2.
            nx = m_grid.Length;
            ny = m_grid[0].Length;
            int x, y, xx;
            double rowIndex, colIndex;
            double x0, x1, y0, y1;
            double x2, y2, z2;
            double px, py;
            // A weight down to -1e-6 still counts as inside, so a point lying on a triangle edge
            // is not lost to rounding.
            double eps = -0.000001;
            for (x = 0; x < gridLines.Count; x++)
            {
                ContourPoint[] line = gridLines[x];
                Arction.WinForms.Charting.SeriesPoint3D[] points = new Arction.WinForms.Charting.SeriesPoint3D[line.Length];
                for (y = 0; y < line.Length; y++)
                {
                    rowIndex = line[y].Row;
                    colIndex = line[y].Column;
                    // Clamping pulls points that rounding pushed just past the border back onto
                    // the outermost cells.
                    if (rowIndex < 0)
                        rowIndex = 0;
                    if (rowIndex > nx - 1)
                        rowIndex = nx - 1;
                    if (colIndex < 0)
                        colIndex = 0;
                    if (colIndex > ny - 1)
                        colIndex = ny - 1;
                    // Every cell whose closed range holds the point is visited and each one writes
                    // the point again, so a point on a shared cell border keeps the result of the
                    // last matching cell: rowIndex 2.0 fits cells 1 and 2, and cell 2 wins.
                    for (xx = 0; xx < nx - 1; xx++)
                    {
                        x0 = xx;
                        x1 = xx + 1;
                        if (rowIndex >= x0 && rowIndex <= x1)
                        {
                            for (int yy = 0; yy < ny - 1; yy++)
                            {
                                y0 = yy;
                                y1 = yy + 1;
                                if (colIndex >= y0 && colIndex <= y1)
                                {
                                    px = rowIndex;
                                    py = colIndex;
                                    double ax, ay, bx, by, cx, cy;
                                    double areaPABC, areaPBCA, areaPCAB;
                                    double a1, a2, a3;
                                    // Lower triangle of the cell split along its (x0,y0)-(x1,y1)
                                    // diagonal: A = (x0,y0), B = (x1,y1), C = (x1,y0).
                                    ax = x0;
                                    ay = y0;
                                    bx = x1;
                                    by = y1;
                                    cx = x1;
                                    cy = y0;
                                    // The three expressions are signed doubled areas; dividing by
                                    // the whole triangle gives barycentric weights a1, a2, a3 for
                                    // A, B, C. For cell (0,0) and point (0.5, 0.25): areaPABC =
                                    // -1, areaPBCA = -0.5, areaPCAB = -0.25, so a1 = 0.5, a2 =
                                    // 0.25, a3 = 0.25, and 0.5*A + 0.25*B + 0.25*C gives back
                                    // (0.5, 0.25).
                                    areaPABC = (by - cy) * (ax - cx) + (cx - bx) * (ay - cy);
                                    areaPBCA = (by - cy) * (px - cx) + (cx - bx) * (py - cy);
                                    areaPCAB = (cy - ay) * (px - cx) + (ax - cx) * (py - cy);
                                    a1 = areaPBCA / areaPABC;
                                    a2 = areaPCAB / areaPABC;
                                    a3 = 1 - a1 - a2;
                                    x2 = 0;
                                    y2 = 0;
                                    z2 = 0;
                                    // All three weights in range means the point lies in this
                                    // triangle, so its 3D position is the same blend of the
                                    // coordinates at nodes [xx,yy], [xx+1,yy+1] and [xx+1,yy].
                                    if (a1 > eps && a1 <= 1 && a2 > eps && a2 <= 1 && a3 > eps && a3 <= 1)
                                    {
                                        x2 = a1 * m_xCoords[xx, yy] + a2 * m_xCoords[xx + 1, yy + 1] + a3 * m_xCoords[xx + 1, yy];
                                        y2 = a1 * m_yCoords[xx, yy] + a2 * m_yCoords[xx + 1, yy + 1] + a3 * m_yCoords[xx + 1, yy];
                                        z2 = a1 * m_zCoords[xx, yy] + a2 * m_zCoords[xx + 1, yy + 1] + a3 * m_zCoords[xx + 1, yy];
                                    }
                                    else
                                    {
                                        //Use the upper triangle
                                        cx = x0;
                                        // The upper triangle keeps A and B and moves C to (x0,y1),
                                        // node [xx,yy+1]; the weights are recomputed the same way.
                                        cy = y1;
                                        areaPABC = (by - cy) * (ax - cx) + (cx - bx) * (ay - cy);
                                        areaPBCA = (by - cy) * (px - cx) + (cx - bx) * (py - cy);
                                        areaPCAB = (cy - ay) * (px - cx) + (ax - cx) * (py - cy);
                                        a1 = areaPBCA / areaPABC;
                                        a2 = areaPCAB / areaPABC;
                                        a3 = 1 - a1 - a2;
                                        if (a1 > eps && a1 <= 1 && a2 > eps && a2 <= 1 && a3 > eps && a3 <= 1)
                                        {
                                            x2 = a1 * m_xCoords[xx, yy] + a2 * m_xCoords[xx + 1, yy + 1] + a3 * m_xCoords[xx, yy + 1];
                                            y2 = a1 * m_yCoords[xx, yy] + a2 * m_yCoords[xx + 1, yy + 1] + a3 * m_yCoords[xx, yy + 1];
                                            z2 = a1 * m_zCoords[xx, yy] + a2 * m_zCoords[xx + 1, yy + 1] + a3 * m_zCoords[xx, yy + 1];
                                        }
                                    }
                                    points[y].X = x2;
                                    points[y].Y = y2;
                                    points[y].Z = z2;
                                    // The tag records the cell that produced this point, by node
                                    // row and column of its first corner.
                                    GridCellTag tag = new GridCellTag();
                                    tag.Row = xx;
                                    tag.Column = yy;
                                    points[y].Tag = tag;
                                }
                            }
                        }
                    }
                }
                lines.Add(points);
            }
        }
        return lines;
    }

    //returns a collection of an array of points (i.e. line trace - each array has the points for a single line)
    private System.Collections.Generic.List<ContourPoint[]> TraceSegments(GridValuePoint[][] grid, double level)
    {
        //Marching squares: every grid cell is split into four triangles around its center point,
        //and the contour segments crossing the cell are computed from the signs of the node values.

        ContourTracer.CellValues cell = new ContourTracer.CellValues(); //auxiliary declarations

        // Parallel to segments: entry i holds {row, column} of the cell that produced segments[i],
        // which ConnectSegments uses to find neighbours.
        System.Collections.Generic.List<int[]> segmentCells = new System.Collections.Generic.List<int[]>(200);
        //segmentCells contains the row and column index of the grid cell that holds each segment in segments.
        System.Collections.Generic.List<ContourPoint[]> segments = new System.Collections.Generic.List<ContourPoint[]>(200);

        //Contains the calculated contour segments: every segment is stored as ContourPoint[2]. segments.Count gives the number of line segments.
        int mc = 0; //number of segments found
        double y1 = 0;
        double z1 = 0;
        double y2 = 0;
        double z2 = 0;
        // Allocated once and refilled for every cell, so CellValues and the delegates bound to it
        // always see the cell being processed.
        cell.Values = new double[5]; //[0-4]            //Node values relative to level (0 - center)

        int[] signs = new int[5]; //[0-4]            //Node signs

        cell.Columns = new double[5]; //[0-4]            //Nodes' column coordinate
        cell.Rows = new double[5]; //[0-4]            //Nodes' row coordinate

        // Cells count one fewer than nodes in each direction; a grid with a single row or column
        // of nodes has no cells.
        int nx = grid.Length - 1;                   //number of cell rows
        int ny = grid[0].Length - 1;                //number of cell columns
        // Corners 1 to 4 sit at offsets (0,0), (1,0), (1,1), (0,1), walking round the cell, so
        // corner j and corner j+1 always share a side and form one triangle with the center.
        int[] cornerRowOffset = new int[] { 0, 1, 1, 0 };   //node row offsets
        int[] cornerColOffset = new int[] { 0, 0, 1, 1 };   //node column offsets
        //segment type by the signs of a corner, the center and the next corner
        int[,,] result = new int[,,]
        {
            { { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } },
            { { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } },
            { { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } }
        };


        // Bound once to the shared cell object; they read whatever node values it holds at call
        // time.
        System.Func<int, int, double> getCrossingColumn = cell.InterpolateColumn; //local functions
        System.Func<int, int, double> getCrossingRow = cell.InterpolateRow;

        //per cell: {0 - no segments, 1 - one segment, 2 - two segments; index of first segment; index of second segment}
        int[,][] cellSegments = new int[nx, ny][];
        // Every cell starts as {0, -1, -1}: no segments and no segment indices.
        for (int xx = 0; xx < nx; xx++)
        {
            for (int yy = 0; yy < ny; yy++)
                cellSegments[xx, yy] = new int[] { 0, -1, -1 };
        }

        // Cells are visited column by column from the last column down, rows ascending; this order
        // sets segment indices, and ConnectSegments starts each new line from the lowest unused
        // index.
        for (int yw = ny - 1; yw >= 0; yw--)
        {
            for (int yl = 0; yl <= nx - 1; yl++)
            {
                // Despite the names these are simply the four corners of cell (yl, yw); only their
                // minimum and maximum are used.
                double valCenter = grid[yl][yw].Value;
                double valNodeX = grid[yl][yw + 1].Value;
                double valNodeY = grid[yl + 1][yw].Value;
                double valNodeZ = grid[yl + 1][yw + 1].Value;
                double valMin = valCenter;
                if (valNodeX < valMin)
                    valMin = valNodeX;
                if (valNodeY < valMin)
                    valMin = valNodeY;
                if (valNodeZ < valMin)
                    valMin = valNodeZ;
                double valMax = valCenter;
                if (valNodeX > valMax)
                    valMax = valNodeX;
                if (valNodeY > valMax)
                    valMax = valNodeY;
                if (valNodeZ > valMax)
                    valMax = valNodeZ;
                // Cells whose corners all lie strictly above or all strictly below the level are
                // skipped; a corner exactly at the level keeps the cell because both bounds are
                // inclusive.
                if (valMax >= level && valMin <= level)         //test min and max at the beginning
                {
                    #region node values and signs
                    // Runs downward so corners 4 to 1 are filled before the center at index 0
                    // averages them.
                    for (int jj = 4; jj >= 0; jj--)
                    {
                        if (jj > 0)
                        {
                            GridValuePoint pt = grid[yl + cornerRowOffset[jj - 1]][yw + cornerColOffset[jj - 1]];
                            // Storing value minus level moves the contour to zero, so the signs
                            // and the interpolation both work against zero.
                            cell.Values[jj] = pt.Value - level;               //Function value difference
                            cell.Columns[jj] = pt.Y;
                            cell.Rows[jj] = pt.X;
                        }
                        else
                        {
                            // The center is the mean of the corners in value and in position;
                            // corner differences -1, 1, 1, 1 give a center of 0.5 at the cell
                            // midpoint.
                            cell.Values[0] = 0.25 * (cell.Values[1] + cell.Values[2] + cell.Values[3] + cell.Values[4]);
                            cell.Columns[0] = 0.25 * (cell.Columns[1] + cell.Columns[2] + cell.Columns[3] + cell.Columns[4]);
                            cell.Rows[0] = 0.25 * (cell.Rows[1] + cell.Rows[2] + cell.Rows[3] + cell.Rows[4]);
                        }
                        
                        // An exact zero gets its own sign, which lets the table place pieces along
                        // edges and through nodes lying on the level.
                        if (cell.Values[jj] > 0)                //sign
                            signs[jj] = 1;
                        else if (cell.Values[jj] < 0)
                            signs[jj] = -1;
                        else
                            signs[jj] = 0;
                    }
                    #endregion

                    #region segments in the triangles of the cell
                    System.Collections.Generic.List<ContourPoint> segment;
                    System.Collections.Generic.List<ContourPoint> segment2;
                    segment = new System.Collections.Generic.List<ContourPoint>(2);
                    segment2 = new System.Collections.Generic.List<ContourPoint>(2);
                    int n;
                    n = 0;
                    // Triangle j is corner j, the center and the next corner; j = 4 wraps to
                    // corner 1 to close the ring.
                    for (int j = 1; j <= 4; j++)
                    {
                        int index1;
                        index1 = j;
                        int index0;
                        index0 = 0;
                        int jp;
                        if (j != 4)
                            jp = j + 1;
                        else
                            jp = 1;
                        int t;
                        // Each sign is shifted from -1..1 to 0..2 to index the table as [corner j,
                        // center, next corner]. Signs -1, +1, +1 give result[0,2,2] = 9: a piece
                        // between the crossings on the next-corner-to-corner-j edge and on the
                        // corner-j-to-center edge.
                        t = result[signs[index1] + 1, signs[index0] + 1, signs[jp] + 1]; //segment type
                        // 0: no piece. 1 to 3: the piece runs along an edge whose two nodes lie on
                        // the level. 4 to 6: one node lies on the level and the piece runs from it
                        // to the crossing on the opposite edge. 7 to 9: one node is alone on its
                        // side of the level and the piece joins the crossings on its two edges.
                        switch (t)
                        {
                            case 0:
                                continue;
                            case 1:
                                y2 = cell.Columns[index1];
                                z2 = cell.Rows[index1];
                                y1 = cell.Columns[index0];
                                z1 = cell.Rows[index0];
                                break;
                            case 2:
                                y2 = cell.Columns[index0];
                                z2 = cell.Rows[index0];
                                y1 = cell.Columns[jp];
                                z1 = cell.Rows[jp];
                                break;
                            case 3:
                                y2 = cell.Columns[jp];
                                z2 = cell.Rows[jp];
                                y1 = cell.Columns[index1];
                                z1 = cell.Rows[index1];
                                break;
                            case 4:
                                y2 = cell.Columns[index1];
                                z2 = cell.Rows[index1];
                                y1 = getCrossingColumn(index0, jp);
                                z1 = getCrossingRow(index0, jp);
                                break;
                            case 5:
                                y2 = cell.Columns[index0];
                                z2 = cell.Rows[index0];
                                y1 = getCrossingColumn(jp, index1);
                                z1 = getCrossingRow(jp, index1);
                                break;
                            case 6:
                                y2 = cell.Columns[jp];
                                z2 = cell.Rows[jp];
                                y1 = getCrossingColumn(index1, index0);
                                z1 = getCrossingRow(index1, index0);
                                break;
                            case 7:
                                y2 = getCrossingColumn(index1, index0);
                                z2 = getCrossingRow(index1, index0);
                                y1 = getCrossingColumn(index0, jp);
                                z1 = getCrossingRow(index0, jp);
                                break;
                            case 8:
                                y2 = getCrossingColumn(index0, jp);
                                z2 = getCrossingRow(index0, jp);
                                y1 = getCrossingColumn(jp, index1);
                                z1 = getCrossingRow(jp, index1);
                                break;
                            case 9:
                                y2 = getCrossingColumn(jp, index1);
                                z2 = getCrossingRow(jp, index1);
                                y1 = getCrossingColumn(index1, index0);
                                z1 = getCrossingRow(index1, index0);
                                break;
                        }
                        // Columns go in y and rows in z; the point marked 2 is stored first, then
                        // the point marked 1.
                        n += 1;
                        ContourPoint segEnd = new ContourPoint();
                        segEnd.Row = z2;
                        segEnd.Column = y2;
                        ContourPoint segStart = new ContourPoint();
                        segStart.Row = z1;
                        segStart.Column = y1;
                        // The first two pieces fill segment and segment2; any later piece is
                        // joined onto them below.
                        if (n == 1)
                        {
                            segment.Add(segEnd);
                            segment.Add(segStart);
                        }
                        else if (n == 2)
                        {
                            segment2.Add(segEnd);
                            segment2.Add(segStart);
                        }
                        else //more than two pieces: join them to the existing segments
                        {
                            System.Collections.Generic.List<ContourPoint> segment3 = new System.Collections.Generic.List<ContourPoint>(2);
                            segment3.Add(segEnd);
                            segment3.Add(segStart);
                            // A third or later piece is joined onto segment, else onto segment2;
                            // failing both, if segment and segment2 join each other, the piece
                            // takes segment2's place. A cell whose four corners all equal the
                            // level yields four side pieces that end as segment [c2,c1,c4,c3,c2],
                            // a closed ring.
                            if (!TryJoin(ref segment, segment3))
                                if (!TryJoin(ref segment2, segment3))
                                    if (TryJoin(ref segment, segment2))
                                        segment2 = segment3;
                        }
                    }
                    // A cell with pieces is marked as holding one segment for now.
                    if (n > 0)
                    {
                        cellSegments[yl, yw][0] = 1;                //grid cell contains segments
                        int[] lywid = new int[] { yl, yw }; //cell row, col;
                        // If the two pieces share no endpoint, segment2 is stored first as its own
                        // segment, so in a two-segment cell slot 2 holds the smaller index; if
                        // they do join, segment now holds both.
                        if (n > 1 && !TryJoin(ref segment, segment2))
                        {
                            mc += 1;
                            segments.Add(segment2.ToArray());
                            segmentCells.Add(lywid);
                            cellSegments[yl, yw][2] = mc - 1;
                            cellSegments[yl, yw][0] = 2;
                        }
                        // segment is stored whenever the cell has pieces and its index goes in
                        // slot 1; mc tracks segments.Count, so mc - 1 is the index just added.
                        mc += 1;
                        segments.Add(segment.ToArray());
                        segmentCells.Add(lywid);
                        cellSegments[yl, yw][1] = mc - 1;
                    }
                    #endregion
                }
            }
        }
        return ConnectSegments(segments, cellSegments, segmentCells);
    }

    /// <summary>
    /// Attaches part to whichever end of line it touches, keeping the shared point once and
    /// reversing part in place where needed. Line [A,B] with part [C,B]: B matches part's end, part
    /// becomes [B,C] and line becomes [A,B,C]. Returns false and leaves line unchanged when no ends
    /// match; both lists must be non-empty.
    /// </summary>
    private bool TryJoin(ref System.Collections.Generic.List<ContourPoint> line, System.Collections.Generic.List<ContourPoint> part)
    {
        int l1 = line.Count;
        int l2 = part.Count;
        if (PointsEqual(line[l1 - 1], part[0]))
        {
            // Starting part at index 1 drops the point already at line's end.
            line.AddRange(part.GetRange(1, l2 - 1));
            return true;
        }
        if (PointsEqual(line[l1 - 1], part[l2 - 1]))
        {
            part.Reverse();
            line.AddRange(part.GetRange(1, l2 - 1));
            return true;
        }
        if (PointsEqual(line[0], part[0]))
        {
            part.Reverse();
            // Prepending the reversed part without its last element keeps the shared point once:
            // line [B,A] with part [B,C] becomes [C,B,A].
            line.InsertRange(0, part.GetRange(0, l2 - 1));
            return true;
        }
        if (PointsEqual(line[0], part[l2 - 1]))
        {
            line.InsertRange(0, part.GetRange(0, l2 - 1));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Manhattan distance in row and column space, compared with m_tolerance.
    /// </summary>
    private bool PointsEqual(ContourPoint p1, ContourPoint p2)
    {
        if (System.Math.Abs(p1.Row - p2.Row) + System.Math.Abs(p1.Column - p2.Column) < m_tolerance)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Builds one line at a time: start from the lowest unused segment, then keep joining a segment
    /// from a neighbouring cell until none fits, the line closes or every segment is used.
    /// </summary>
    private System.Collections.Generic.List<ContourPoint[]> ConnectSegments(System.Collections.Generic.List<ContourPoint[]> segments, int[,][] cellSegments, System.Collections.Generic.List<int[]> segmentCells)
    {
        //input params: list of segments, segment indices per grid cell and the cell of each segment;
        //the contour segments are grouped in separate lines

        int numSegs = segments.Count;
        // No cell crossed the level; callers receive null here.
        if (numSegs == 0)
            return null;
        int rowIndexMax = cellSegments.GetUpperBound(0);
        int colIndexMax = cellSegments.GetUpperBound(1);
        System.Collections.Generic.List<ContourPoint[]> contourArray = new System.Collections.Generic.List<ContourPoint[]>(10);    //the returned value - collection of line traces
        System.Collections.Generic.List<ContourPoint> coutourPart = new System.Collections.Generic.List<ContourPoint>(100);
        // passed[i] guards segments[i] from joining two lines, and numPassed counts the true
        // entries.
        bool[] passed = new bool[numSegs];    //flags if this segment is already added to a line
        int numPassed = 0; //number of included line segments

        // Each pass marks at least its starting segment, so the loop ends after at most numSegs
        // passes.
        while (numPassed < numSegs)
        {
            //start a new line from the first segment not yet included
            int ind;
            ind = 0;
            while (passed[ind])
                ind++;
            // Set once the search has been restarted from the starting segment's cell, so the line
            // is extended from that side at most once.
            bool travelling0 = false;
            int indOriginal = ind;
            ContourPoint[] curSegment = segments[ind];
            coutourPart.AddRange(curSegment);
            passed[ind] = true;
            numPassed += 1;
            
            while (true)
            {
                // The search centre is the cell of the segment joined most recently, held in ind.
                int rowIndex = segmentCells[ind][0]; //row
                int colIndex = segmentCells[ind][1]; //col
            
                //the neighbouring cells are searched for a segment that continues the line: first the sides, then the diagonals.
                //If none is found and the line ends at the grid border, the search is repeated once from the first segment of the line.
                int rowIndxPlusOne = rowIndex + 1;
                // Each neighbour block works the same way: the neighbour's first segment is tried
                // if unused, its second one if it exists and the first could not be used. A
                // successful join marks the segment, finishes the line if every segment is used or
                // its ends meet, and otherwise restarts the search from that segment's cell.
                if (rowIndxPlusOne <= rowIndexMax && cellSegments[rowIndxPlusOne, colIndex][0] > 0)
                {
                    // Entered when the first segment is unused or a second one exists that may
                    // still be unused.
                    if (!passed[cellSegments[rowIndxPlusOne, colIndex][1]] || cellSegments[rowIndxPlusOne, colIndex][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndxPlusOne, colIndex][1];
                        seg2.AddRange(segments[ind]);
                        // TryJoin succeeds only when the segment shares an endpoint with either
                        // end of the line, so an unrelated segment in a neighbouring cell stays
                        // for a later line.
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            // A closed ring is detected by its first and last points coinciding;
                            // the line is emitted and cleared at once.
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndxPlusOne, colIndex][0] == 2 && !passed[cellSegments[rowIndxPlusOne, colIndex][2]])
                        {
                            // Second segment of a two-segment neighbour; its passed flag was
                            // already checked in the condition.
                            seg2.Clear();
                            ind = cellSegments[rowIndxPlusOne, colIndex][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Same test for the neighbour at column + 1.
                int colIndexPlusOne = colIndex + 1;
                if (colIndexPlusOne <= colIndexMax && cellSegments[rowIndex, colIndexPlusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndex, colIndexPlusOne][1]] || cellSegments[rowIndex, colIndexPlusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndex, colIndexPlusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndex, colIndexPlusOne][0] == 2 && !passed[cellSegments[rowIndex, colIndexPlusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndex, colIndexPlusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Same test for the neighbour at row - 1.
                int rowIndexMinusOne = rowIndex - 1;
                if (rowIndexMinusOne >= 0 && cellSegments[rowIndexMinusOne, colIndex][0] > 0)
                {
                    if (!passed[cellSegments[rowIndexMinusOne, colIndex][1]] || cellSegments[rowIndexMinusOne, colIndex][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndexMinusOne, colIndex][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndexMinusOne, colIndex][0] == 2 && !passed[cellSegments[rowIndexMinusOne, colIndex][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndexMinusOne, colIndex][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Same test for the neighbour at column - 1.
                int colIndexMinusOne = colIndex - 1;
                if (colIndexMinusOne >= 0 && cellSegments[rowIndex, colIndexMinusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndex, colIndexMinusOne][1]] || cellSegments[rowIndex, colIndexMinusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndex, colIndexMinusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndex, colIndexMinusOne][0] == 2 && !passed[cellSegments[rowIndex, colIndexMinusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndex, colIndexMinusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Diagonal neighbours are tried only after all four side neighbours, starting with
                // (row + 1, column + 1).
                rowIndxPlusOne = rowIndex + 1;
                colIndexPlusOne = colIndex + 1;
                if (rowIndxPlusOne <= rowIndexMax && colIndexPlusOne <= colIndexMax && cellSegments[rowIndxPlusOne, colIndexPlusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndxPlusOne, colIndexPlusOne][1]] || cellSegments[rowIndxPlusOne, colIndexPlusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndxPlusOne, colIndexPlusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndxPlusOne, colIndexPlusOne][0] == 2 && !passed[cellSegments[rowIndxPlusOne, colIndexPlusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndxPlusOne, colIndexPlusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Diagonal neighbour at (row - 1, column + 1).
                rowIndexMinusOne = rowIndex - 1;
                colIndexPlusOne = colIndex + 1;
                if (rowIndexMinusOne >= 0 && colIndexPlusOne <= colIndexMax && cellSegments[rowIndexMinusOne, colIndexPlusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndexMinusOne, colIndexPlusOne][1]] || cellSegments[rowIndexMinusOne, colIndexPlusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndexMinusOne, colIndexPlusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndexMinusOne, colIndexPlusOne][0] == 2 && !passed[cellSegments[rowIndexMinusOne, colIndexPlusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndexMinusOne, colIndexPlusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Diagonal neighbour at (row - 1, column - 1).
                rowIndexMinusOne = rowIndex - 1;
                colIndexMinusOne = colIndex - 1;
                if (rowIndexMinusOne >= 0 && colIndexMinusOne >= 0 && cellSegments[rowIndexMinusOne, colIndexMinusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndexMinusOne, colIndexMinusOne][1]] || cellSegments[rowIndexMinusOne, colIndexMinusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndexMinusOne, colIndexMinusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndexMinusOne, colIndexMinusOne][0] == 2 && !passed[cellSegments[rowIndexMinusOne, colIndexMinusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndexMinusOne, colIndexMinusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // Diagonal neighbour at (row + 1, column - 1).
                rowIndxPlusOne = rowIndex + 1;
                colIndexMinusOne = colIndex - 1;
                if (rowIndxPlusOne <= rowIndexMax && colIndexMinusOne >= 0 && cellSegments[rowIndxPlusOne, colIndexMinusOne][0] > 0)
                {
                    if (!passed[cellSegments[rowIndxPlusOne, colIndexMinusOne][1]] || cellSegments[rowIndxPlusOne, colIndexMinusOne][0] == 2)
                    {
                        System.Collections.Generic.List<ContourPoint> seg2 = new System.Collections.Generic.List<ContourPoint>(3);
                        ind = cellSegments[rowIndxPlusOne, colIndexMinusOne][1];
                        seg2.AddRange(segments[ind]);
                        if (!passed[ind] && TryJoin(ref coutourPart, seg2))
                        {
                            passed[ind] = true;
                            numPassed += 1;
                            if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                            {
                                contourArray.Add(coutourPart.ToArray());
                                coutourPart.Clear();
                                break;
                            }
                            else
                                continue;
                        }
                        else if (cellSegments[rowIndxPlusOne, colIndexMinusOne][0] == 2 && !passed[cellSegments[rowIndxPlusOne, colIndexMinusOne][2]])
                        {
                            seg2.Clear();
                            ind = cellSegments[rowIndxPlusOne, colIndexMinusOne][2];
                            seg2.AddRange(segments[ind]);
                            if (TryJoin(ref coutourPart, seg2))
                            {
                                passed[ind] = true;
                                numPassed += 1;
                                if (numPassed == numSegs || PointsEqual(coutourPart[0], coutourPart[coutourPart.Count - 1]))
                                {
                                    contourArray.Add(coutourPart.ToArray());
                                    coutourPart.Clear();
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                    }
                }
                // No neighbour fitted. A dead end in an interior cell, or any dead end on the
                // second pass, ends the line; a first dead end on the grid border restarts the
                // search from the starting segment's cell so the line can grow from its other end,
                // which TryJoin handles by prepending.
                if ((rowIndex != rowIndexMax && colIndex != colIndexMax && rowIndex != 0 && colIndex != 0) || travelling0)
                    break;
                else
                {
                    ind = indOriginal;
                    travelling0 = true;
                }
            }
            // Lines ended by a dead end are still in coutourPart; closed or final lines were
            // already added and cleared.
            if (coutourPart.Count > 0)
            {
                contourArray.Add(coutourPart.ToArray());
                coutourPart.Clear();
            }
        }
        return contourArray;
    }

    /// <summary>
    /// Node values and coordinates of the cell being processed
    /// </summary>
    private sealed class CellValues
    {
        /// <summary>
        /// Index 0 is the cell center and 1 to 4 are the corners; Values hold node value minus
        /// level.
        /// </summary>
        public double[] Values;
        public double[] Columns;
        public double[] Rows;

        /// <summary>
        /// Linear interpolation to the zero of Values along the edge between nodes from and to.
        /// Values -1 at column 0 and 3 at column 1 give (3*0 - (-1)*1) / (3 - (-1)) = 0.25.
        /// TraceSegments calls it only for edges whose ends have strictly opposite signs, so the
        /// denominator is never zero, and swapping from and to gives the same result.
        /// </summary>
        internal double InterpolateColumn(int from, int to)
        {
            return (Values[to] * Columns[from] - Values[from] * Columns[to]) / (Values[to] - Values[from]); //column where value == 0
        }

        /// <summary>
        /// Same interpolation applied to the row coordinate, so both calls together give one
        /// crossing point.
        /// </summary>
        internal double InterpolateRow(int from, int to)
        {
            return (Values[to] * Rows[from] - Values[from] * Rows[to]) / (Values[to] - Values[from]); //row where value == 0
        }
    }
}
