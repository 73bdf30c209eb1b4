/*
 * Geometry helpers for 2D chart layout and hit-testing, all static and stateless. Text placement
 * turns an alignment and anchor into a pixel offset, rotates it about the text location and rounds
 * it to whole pixels. Hit tests work on triangles. A marker's rotated rectangle is split into two
 * eexfd triangles and searched with FindTriangleContainingPoint, while PointInTriangle and its
 * buffered wrapper test a single triangle by edge signs. The other methods convert point types or
 * expand polylines and index lists into separate segment pairs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Titles;

/// <summary>
/// Static tools for 2D handling.
/// </summary>
[Description("Static tools for 2D handling.")]
class CommonProcedures2D
{
    internal const float HalfPiF = (float)(Math.PI / 2);
    internal const double HalfPi = Math.PI / 2;

    /// <summary>
    /// Computes where text of textSize is drawn so that its anchor lands at location after
    /// rotation, and reports the alignment fractions used. The offset is built in unrotated text
    /// space: Left/Top give -anchor*size + margin, Center gives -anchor*size + size/2, and any
    /// other value gives (1-anchor)*size - margin. Example: width 100, anchor.X 0.5, Left, margin 2
    /// gives zero.X = -48 and alignment.X = 0.
    /// </summary>
    internal static void GetAlignedTextLocation(Arction.RenderingDefinitions.SizeFloat textSize,
        Arction.RenderingDefinitions.PointFloat location,
        Arction.RenderingDefinitions.PointFloat anchor, Arction.WinForms.Charting.AlignmentHorizontal horizontalAlign,
        Arction.WinForms.Charting.AlignmentVertical verticalAlign, double angle, int margin,
        out Arction.RenderingDefinitions.PointFloat result, out Arction.RenderingDefinitions.PointFloat alignment)
    {
        float width = textSize.Width;
        float height = textSize.Height;
        // The angle arrives in degrees and is negated, so a positive angle turns the opposite way
        // from IsPointOnMarker, which rotates by +angle.
        float ext = (float)(Math.PI / 180 * -angle);
        SharpDX.Vector2 pnlocation = new SharpDX.Vector2(location.X, location.Y);
        SharpDX.Vector2 zero;
        zero = SharpDX.Vector2.Zero;
        if (horizontalAlign == Arction.WinForms.Charting.AlignmentHorizontal.Left)
        {
            alignment.X = 0;
            zero.X = -anchor.X * width + margin;
        }
        else if (horizontalAlign == Arction.WinForms.Charting.AlignmentHorizontal.Center)
        {
            alignment.X = .5f;
            zero.X = -anchor.X * width + width / 2;
        }
        else
        {
            alignment.X = 1;
            zero.X = (1 - anchor.X) * width - margin;
        }
        if (verticalAlign == Arction.WinForms.Charting.AlignmentVertical.Top)
        {
            alignment.Y = 0;
            zero.Y = -anchor.Y * height + margin;
        }
        else if (verticalAlign == Arction.WinForms.Charting.AlignmentVertical.Center)
        {
            alignment.Y = .5f;
            zero.Y = -anchor.Y * height + height / 2;
        }
        else
        {
            alignment.Y = 1f;
            zero.Y = (1 - anchor.Y) * height - margin;
        }
        // With SharpDX row-vector order the offset is rotated about the origin first and then
        // moved to location, so the text turns around the location point.
        SharpDX.Matrix matrixRotateZ = SharpDX.Matrix.RotationZ(ext) * SharpDX.Matrix.Translation(pnlocation.X, pnlocation.Y, 0);
        zero = SharpDX.Vector2.TransformCoordinate(zero, matrixRotateZ);
        // Adding 0.5 and casting truncates toward zero, which rounds non-negative coordinates to
        // the nearest pixel, e.g. 12.6 to 13 and 12.4 to 12.
        result = new Arction.RenderingDefinitions.PointFloat((int)(zero.X + 0.5f), (int)(zero.Y + 0.5f));
    }
    /// <summary>
    /// Returns the scalar t for which t*onto is the projection of vector onto onto. For (3,4) onto
    /// (2,0) that is 6/4 = 1.5. A zero-length onto gives 0/0, which is NaN.
    /// </summary>
    internal static float ProjectionFactor(SharpDX.Vector2 vector, SharpDX.Vector2 onto)
    {
        return SharpDX.Vector2.Dot(vector, onto) / SharpDX.Vector2.Dot(onto, onto);
    }

    /// <summary>
    /// Copies X and Y into a new array of the same length; null yields null and an empty input an
    /// empty array.
    /// </summary>
    internal static Arction.RenderingDefinitions.PointFloat[] ToPointFloatArray(SharpDX.Vector2[] vectors)
    {
        if (vectors == null) return null;
        int count = vectors.Length;
        Arction.RenderingDefinitions.PointFloat[] array = new Arction.RenderingDefinitions.PointFloat[count];
        for (int i = 0; i < count; i++)
        {
            array[i].X = vectors[i].X;
            array[i].Y = vectors[i].Y;
        }
        return array;
    }
    /// <summary>
    /// Check, is P inside or outside of triangle defined by a, b and c.
    /// </summary>
    /// <param name="a">Triangle vertex a.</param>
    /// <param name="b">Triangle vertex b.</param>
    /// <param name="c">Triangle vertex c.</param>
    /// <param name="p">Target point p.</param>
    /// <returns>True, if inside. False, if outside.</returns>
    internal static bool PointInTriangle(SharpDX.Vector3 a, SharpDX.Vector3 b, SharpDX.Vector3 c, SharpDX.Vector3 p)
    {
        float x = p.X;
        float y = p.Y;
        // Each side value is a 2D cross product telling which side of one edge the point is on,
        // and Z is ignored. Requiring all three signs to agree accepts either vertex winding. A
        // point exactly on an edge, or any degenerate triangle, gives a zero product and returns
        // false.
        float side1 = (x - a.X) * (b.Y - a.Y) - (y - a.Y) * (b.X - a.X);
        float side2 = (x - b.X) * (c.Y - b.Y) - (y - b.Y) * (c.X - b.X);
        float side3 = (x - c.X) * (a.Y - c.Y) - (y - c.Y) * (a.X - c.X);
        return side1 * side2 > 0f && side1 * side3 > 0f;
    }
    /// <summary>
    /// Wrapper for the point-in-triangle check. Accepts buffer zone size.
    /// </summary>
    /// <param name="a">Triangle vertex a.</param>
    /// <param name="b">Triangle vertex b.</param>
    /// <param name="c">Triangle vertex c.</param>
    /// <param name="p">Target point p.</param>
    /// <param name="buffer">Buffer zone width</param>
    /// <returns>True, if inside. False if outside.</returns>
    internal static bool PointInTriangleWithBuffer(SharpDX.Vector3 a, SharpDX.Vector3 b, SharpDX.Vector3 c, SharpDX.Vector3 p, float buffer)
    {
        // Moves every coordinate of every vertex by buffer away from the centroid, axis by axis. A
        // coordinate equal to the centroid's moves positive, and a negative buffer pulls toward
        // the centroid. Example: (0,0),(3,0),(0,3) has centroid (1,1), and buffer 1 gives
        // (-1,-1),(4,-1),(-1,4). A zero buffer tests the triangle as given.
        if (buffer != 0)
        {
            SharpDX.Vector3 center;
            center.X = (a.X + b.X + c.X) / 3;
            center.Y = (a.Y + b.Y + c.Y) / 3;
            center.Z = (a.Z + b.Z + c.Z) / 3;
            if (a.X < center.X)
                a.X -= buffer;
            else
                a.X += buffer;
            if (a.Y < center.Y)
                a.Y -= buffer;
            else
                a.Y += buffer;
            if (a.Z < center.Z)
                a.Z -= buffer;
            else
                a.Z += buffer;
            if (b.X < center.X)
                b.X -= buffer;
            else
                b.X += buffer;
            if (b.Y < center.Y)
                b.Y -= buffer;
            else
                b.Y += buffer;
            if (b.Z < center.Z)
                b.Z -= buffer;
            else
                b.Z += buffer;
            if (c.X < center.X)
                c.X -= buffer;
            else
                c.X += buffer;
            if (c.Y < center.Y)
                c.Y -= buffer;
            else
                c.Y += buffer;
            if (c.Z < center.Z)
                c.Z -= buffer;
            else
                c.Z += buffer;
        }
        return PointInTriangle(a, b, c, p);
    }
    /// <summary>
    /// Tells, if the point is inside any of the target triangles.
    /// </summary>
    /// <param name="triangles">Array of triangles. Each triangle contains 3 vertices (x,y).</param>
    /// <param name="point">Point which is checked to determine, if it's inside any of the triangles.</param>
    /// <returns>Index of the triangle, if it's inside at least one of them. -1, if not.</returns>
    /// <remarks>This function does not support overlapping triangles (any triangle found to target point, will cause the function to report
    /// the index of the first triangle).</remarks>
    internal static int FindTriangleContainingPoint(eexfd[] triangles, SharpDX.Vector3 point)
    {
        if (triangles == null)
            return -1;
        float x = point.X;
        float y = point.Y;
        if (float.IsNaN(x))
            return -1;
        int count = triangles.Length;
        // Linear scan that returns the first index whose oepar(x, y) is true. With overlapping
        // triangles the lowest index wins, and an empty array returns -1.
        for (int i = 0; i < count; i++)
        {
            if (triangles[i].oepar(x, y))
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Tells, if the marker is in target point.
    /// </summary>
    /// <param name="point">Target point.</param>
    /// <param name="location">Marker location.</param>
    /// <param name="alignment">Target alignment for the marker.</param>
    /// <param name="size">Size of the marker.</param>
    /// <param name="angle">Rotation of the marker.</param>
    /// <returns>True, if the point is on the marker.</returns>
    internal static bool IsPointOnMarker(Arction.WinForms.Charting.PointFloat point, Arction.WinForms.Charting.PointFloat location, Arction.WinForms.Charting.PointFloat alignment, Arction.WinForms.Charting.SizeFloat size, double angle)
    {
        // Builds the rectangle relative to location, with alignment as the fraction of size lying
        // left of and above it. Alignment (0.5,0.5) on size 10x6 gives left -5, right 5, top -3,
        // bottom 3. Alignment (0,0) makes location the top-left corner.
        float left = -size.Width * alignment.X;
        float right = left + size.Width;
        float top = -size.Height * alignment.Y;
        float bottom = top + size.Height;
        SharpDX.Vector3 vertex;
        vertex.X = left;
        vertex.Y = top;
        vertex.Z = 0;
        SharpDX.Vector3 vertex2;
        vertex2.X = right;
        vertex2.Y = top;
        vertex2.Z = 0;
        SharpDX.Vector3 vertex3;
        vertex3.X = left;
        vertex3.Y = bottom;
        vertex3.Z = 0;
        SharpDX.Vector3 vertex4;
        vertex4.X = right;
        vertex4.Y = bottom;
        vertex4.Z = 0;
        SharpDX.Matrix matrix;
        if (angle == 0)
        {
            matrix = SharpDX.Matrix.Translation(location.X, location.Y, 0);
        }
        else
        {
            matrix = SharpDX.Matrix.RotationZ((float)MathRoutines.DegreesAsRadians(angle)) * SharpDX.Matrix.Translation(location.X, location.Y, 0);
        }
        SharpDX.Vector3.TransformCoordinate(ref vertex, ref matrix, out vertex);
        SharpDX.Vector3.TransformCoordinate(ref vertex2, ref matrix, out vertex2);
        SharpDX.Vector3.TransformCoordinate(ref vertex3, ref matrix, out vertex3);
        SharpDX.Vector3.TransformCoordinate(ref vertex4, ref matrix, out vertex4);
        // Splits the transformed rectangle along the top-right to bottom-left diagonal into two
        // triangles, stored as x,y pairs in ebude..ebudj: (top-left, top-right, bottom-left) and
        // (bottom-left, top-right, bottom-right).
        eexfd[] array = new eexfd[2];
        array[0].ebude = vertex.X;
        array[0].ebudf = vertex.Y;
        array[0].ebudg = vertex2.X;
        array[0].ebudh = vertex2.Y;
        array[0].ebudi = vertex3.X;
        array[0].ebudj = vertex3.Y;
        array[1].ebude = vertex3.X;
        array[1].ebudf = vertex3.Y;
        array[1].ebudg = vertex2.X;
        array[1].ebudh = vertex2.Y;
        array[1].ebudi = vertex4.X;
        array[1].ebudj = vertex4.Y;
        // A NaN X in point makes FindTriangleContainingPoint return -1, so such a point is never
        // on the marker.
        return FindTriangleContainingPoint(array, new SharpDX.Vector3(point.X, point.Y, 0)) >= 0;
    }
    /// <summary>
    /// Expands a polyline into independent segment pairs by duplicating interior points: [A,B,C]
    /// becomes [A,B,B,C], so n points give 2(n-1). A single point is returned alone, not as a pair.
    /// </summary>
    internal static Arction.RenderingDefinitions.PointFloat[] ToLineSegmentPoints(Arction.RenderingDefinitions.PointFloat[] points)
    {
        if (points == null) return null;
        int count = points.Length;
        if (count == 0) return new Arction.RenderingDefinitions.PointFloat[0];
        if (count == 1) return new Arction.RenderingDefinitions.PointFloat[1] { points[0] };

        int segmentCount = count - 1;
        Arction.RenderingDefinitions.PointFloat[] array = new Arction.RenderingDefinitions.PointFloat[segmentCount * 2];
        for (int i = 0; i < segmentCount; i++)
        {
            array[i * 2] = points[i];
            array[i * 2 + 1] = points[i + 1];
        }
        return array;
    }
    /// <summary>
    /// Takes nhdch as the first and nhdci as the second PointDouble2D constructor argument; null
    /// yields null.
    /// </summary>
    internal static PointDouble2D[] ToPointDouble2DArray(eexdx[] points)
    {
        if (points == null) return null;
        int count = points.Length;
        PointDouble2D[] array = new PointDouble2D[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = new PointDouble2D(points[i].nhdch, points[i].nhdci);
        }
        return array;
    }
    /// <summary>
    /// Same pairing as ToLineSegmentPoints applied to indices: [0,1,2] becomes [0,1,1,2]. Empty
    /// stays empty, and a single index is returned alone.
    /// </summary>
    internal static int[] ToLineSegmentIndices(int[] indices)
    {
        if (indices == null) return null;
        int count = indices.Length;
        if (count == 0) return new int[0];
        if (count == 1) return new int[1] { indices[0] };

        int segmentCount = count - 1;
        int[] array = new int[segmentCount * 2];
        for (int i = 0; i < segmentCount; i++)
        {
            array[i * 2] = indices[i];
            array[i * 2 + 1] = indices[i + 1];
        }
        return array;
    }
}
