/// <summary>
/// Serves as a ryeep backed by one System.Drawing.Graphics, which the constructor stores and which
/// is the only state the object holds. Every method and property passes its arguments unchanged to
/// the Graphics member of the same shape and returns that member's result, with no checks, caching
/// or conversion. Transform, clip, page unit, quality modes, saved states and containers all live
/// in the wrapped Graphics. As a result, calls made through this object and direct calls on the
/// same Graphics read and change the same settings. The usual GDI+ call order applies: transforms
/// and clips set earlier affect every later draw, and Save/Restore and BeginContainer/EndContainer
/// must be paired. Nothing here disposes the Graphics, so the object works only while the caller
/// keeps it alive.
/// </summary>
internal class ryeeq : ryeep
{
	/// <summary>
	/// This is the surface every member draws to or queries. It is set once by the constructor and
	/// never replaced or disposed here, so the caller owns the Graphics and its lifetime.
	/// </summary>
	private System.Drawing.Graphics graphics;

	/// <summary>
	/// The reference is stored as given, without a null check. If null is passed, each later call
	/// throws NullReferenceException rather than this constructor failing.
	/// </summary>
	public ryeeq(System.Drawing.Graphics ircff)
	{
		graphics = ircff;
	}

	/// <summary>
	/// Asks GDI+ to start executing pending operations and returns without waiting for them to
	/// finish.
	/// </summary>
	public void qeidf()
	{
		graphics.Flush();
	}

	/// <summary>
	/// FlushIntention.Sync blocks until pending operations complete. FlushIntention.Flush behaves
	/// like the parameterless overload.
	/// </summary>
	public void qeidf(System.Drawing.Drawing2D.FlushIntention ircff)
	{
		graphics.Flush(ircff);
	}

	/// <summary>
	/// Resets the world transform to identity. This undoes every earlier translate, scale, rotate
	/// and multiply, whether made through this object or directly on the Graphics.
	/// </summary>
	public void qeidg()
	{
		graphics.ResetTransform();
	}

	/// <summary>
	/// Without an order argument the matrix is prepended, so it acts on coordinates before the
	/// existing transform. For example, prepending a scale of 2 to an existing translate of (10,0)
	/// maps x=5 to 5*2+10 = 20.
	/// </summary>
	public void qeidi(System.Drawing.Drawing2D.Matrix ircff)
	{
		graphics.MultiplyTransform(ircff);
	}

	/// <summary>
	/// MatrixOrder.Append applies the matrix after the existing transform instead. With the same
	/// scale of 2 and translate of (10,0), x=5 becomes (5+10)*2 = 30.
	/// </summary>
	public void qeidi(System.Drawing.Drawing2D.Matrix ircff, System.Drawing.Drawing2D.MatrixOrder ircfg)
	{
		graphics.MultiplyTransform(ircff, ircfg);
	}

	/// <summary>
	/// Prepended by default like the other transform calls, so the offset is measured in the
	/// coordinate system the current transform already sets up.
	/// </summary>
	public void qeidk(float ircff, float ircfg)
	{
		graphics.TranslateTransform(ircff, ircfg);
	}

	public void qeidk(float ircff, float ircfg, System.Drawing.Drawing2D.MatrixOrder ircfh)
	{
		graphics.TranslateTransform(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// The factors multiply x and y respectively, and a negative factor mirrors that axis.
	/// </summary>
	public void qeidm(float ircff, float ircfg)
	{
		graphics.ScaleTransform(ircff, ircfg);
	}

	public void qeidm(float ircff, float ircfg, System.Drawing.Drawing2D.MatrixOrder ircfh)
	{
		graphics.ScaleTransform(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// The angle is in degrees. In the default y-down device space, a positive angle turns
	/// clockwise on screen.
	/// </summary>
	public void qeido(float ircff)
	{
		graphics.RotateTransform(ircff);
	}

	public void qeido(float ircff, System.Drawing.Drawing2D.MatrixOrder ircfg)
	{
		graphics.RotateTransform(ircff, ircfg);
	}

	/// <summary>
	/// The first argument is the destination space and the second the source. The array is
	/// overwritten with the converted coordinates, so pass a copy if the original values are still
	/// needed.
	/// </summary>
	public void qeidq(System.Drawing.Drawing2D.CoordinateSpace ircff, System.Drawing.Drawing2D.CoordinateSpace ircfg, System.Drawing.PointF[] ircfh)
	{
		graphics.TransformPoints(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Same in-place conversion for integer points; results are written back as whole numbers.
	/// </summary>
	public void qeidq(System.Drawing.Drawing2D.CoordinateSpace ircff, System.Drawing.Drawing2D.CoordinateSpace ircfg, System.Drawing.Point[] ircfh)
	{
		graphics.TransformPoints(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Returns the colour the device can actually show that is closest to the requested one.
	/// </summary>
	public System.Drawing.Color qeidr(System.Drawing.Color ircff)
	{
		return graphics.GetNearestColor(ircff);
	}

	/// <summary>
	/// The float and integer overloads below draw the same line. The end points go through the
	/// world transform, and the pen's width, dash style and caps decide how the line looks.
	/// </summary>
	public void qeidv(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.DrawLine(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeidv(System.Drawing.Pen ircff, System.Drawing.PointF ircfg, System.Drawing.PointF ircfh)
	{
		graphics.DrawLine(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Joins consecutive points, so n points give n-1 segments meeting with the pen's line join.
	/// Separate DrawLine calls would not join them.
	/// </summary>
	public void qeidx(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawLines(ircff, ircfg);
	}

	public void qeidv(System.Drawing.Pen ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.DrawLine(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeidv(System.Drawing.Pen ircff, System.Drawing.Point ircfg, System.Drawing.Point ircfh)
	{
		graphics.DrawLine(ircff, ircfg, ircfh);
	}

	public void qeidx(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawLines(ircff, ircfg);
	}

	/// <summary>
	/// Draws part of the ellipse inscribed in the box x, y, width, height. Start and sweep are in
	/// degrees, measured clockwise from the x axis, and a sweep of 360 gives the whole ellipse.
	/// </summary>
	public void qeieb(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj, float ircfk, float ircfl)
	{
		graphics.DrawArc(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeieb(System.Drawing.Pen ircff, System.Drawing.RectangleF ircfg, float ircfh, float ircfi)
	{
		graphics.DrawArc(ircff, ircfg, ircfh, ircfi);
	}

	public void qeieb(System.Drawing.Pen ircff, int ircfg, int ircfh, int ircfi, int ircfj, int ircfk, int ircfl)
	{
		graphics.DrawArc(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeieb(System.Drawing.Pen ircff, System.Drawing.Rectangle ircfg, float ircfh, float ircfi)
	{
		graphics.DrawArc(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Draws a cubic Bezier from the first point to the fourth. The middle two points are control
	/// points the curve does not pass through. The eight floats are four x, y pairs in that order.
	/// </summary>
	public void qeiee(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj, float ircfk, float ircfl, float ircfm, float ircfn)
	{
		graphics.DrawBezier(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl, ircfm, ircfn);
	}

	public void qeiee(System.Drawing.Pen ircff, System.Drawing.PointF ircfg, System.Drawing.PointF ircfh, System.Drawing.PointF ircfi, System.Drawing.PointF ircfj)
	{
		graphics.DrawBezier(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// The array must hold 3n+1 points. The first curve uses four points, and each further curve
	/// reuses the previous end point plus three more, so 4, 7 or 10 points draw 1, 2 or 3 curves.
	/// </summary>
	public void qeieg(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawBeziers(ircff, ircfg);
	}

	public void qeiee(System.Drawing.Pen ircff, System.Drawing.Point ircfg, System.Drawing.Point ircfh, System.Drawing.Point ircfi, System.Drawing.Point ircfj)
	{
		graphics.DrawBezier(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeieg(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawBeziers(ircff, ircfg);
	}

	/// <summary>
	/// The pen is centred on the edges, so a one-pixel pen outlining a 10 by 10 rectangle covers 11
	/// by 11 pixels.
	/// </summary>
	public void qeiej(System.Drawing.Pen ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawRectangle(ircff, ircfg);
	}

	public void qeiej(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.DrawRectangle(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Outlines each rectangle in the array with the same pen in one call.
	/// </summary>
	public void qeiel(System.Drawing.Pen ircff, System.Drawing.RectangleF[] ircfg)
	{
		graphics.DrawRectangles(ircff, ircfg);
	}

	public void qeiej(System.Drawing.Pen ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.DrawRectangle(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeiel(System.Drawing.Pen ircff, System.Drawing.Rectangle[] ircfg)
	{
		graphics.DrawRectangles(ircff, ircfg);
	}

	/// <summary>
	/// Outlines the ellipse inscribed in the bounding box; equal width and height give a circle.
	/// </summary>
	public void qeiep(System.Drawing.Pen ircff, System.Drawing.RectangleF ircfg)
	{
		graphics.DrawEllipse(ircff, ircfg);
	}

	public void qeiep(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.DrawEllipse(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeiep(System.Drawing.Pen ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawEllipse(ircff, ircfg);
	}

	public void qeiep(System.Drawing.Pen ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.DrawEllipse(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Works like the arc overloads, plus two straight edges joining the arc ends to the centre of
	/// the bounding box.
	/// </summary>
	public void qeiet(System.Drawing.Pen ircff, System.Drawing.RectangleF ircfg, float ircfh, float ircfi)
	{
		graphics.DrawPie(ircff, ircfg, ircfh, ircfi);
	}

	public void qeiet(System.Drawing.Pen ircff, float ircfg, float ircfh, float ircfi, float ircfj, float ircfk, float ircfl)
	{
		graphics.DrawPie(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeiet(System.Drawing.Pen ircff, System.Drawing.Rectangle ircfg, float ircfh, float ircfi)
	{
		graphics.DrawPie(ircff, ircfg, ircfh, ircfi);
	}

	public void qeiet(System.Drawing.Pen ircff, int ircfg, int ircfh, int ircfi, int ircfj, int ircfk, int ircfl)
	{
		graphics.DrawPie(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	/// <summary>
	/// Closes the shape by joining the last point back to the first, which the DrawLines overloads
	/// do not do.
	/// </summary>
	public void qeiev(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawPolygon(ircff, ircfg);
	}

	public void qeiev(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawPolygon(ircff, ircfg);
	}

	/// <summary>
	/// Outlines every figure in the path, with the path's coordinates passed through the world
	/// transform.
	/// </summary>
	public void qeiew(System.Drawing.Pen ircff, System.Drawing.Drawing2D.GraphicsPath ircfg)
	{
		graphics.DrawPath(ircff, ircfg);
	}

	/// <summary>
	/// Draws a cardinal spline that passes through every point, using the default tension of 0.5.
	/// </summary>
	public void qeifd(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawCurve(ircff, ircfg);
	}

	/// <summary>
	/// A tension of 0 gives straight segments between the points; larger values bend the curve
	/// more.
	/// </summary>
	public void qeifd(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg, float ircfh)
	{
		graphics.DrawCurve(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// The first int is the index of the starting point and the second is the number of segments.
	/// For example, offset 1 with 3 segments draws the curve through points 1 to 4.
	/// </summary>
	public void qeifd(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg, int ircfh, int ircfi)
	{
		graphics.DrawCurve(ircff, ircfg, ircfh, ircfi);
	}

	public void qeifd(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg, int ircfh, int ircfi, float ircfj)
	{
		graphics.DrawCurve(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeifd(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawCurve(ircff, ircfg);
	}

	public void qeifd(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg, float ircfh)
	{
		graphics.DrawCurve(ircff, ircfg, ircfh);
	}

	public void qeifd(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg, int ircfh, int ircfi, float ircfj)
	{
		graphics.DrawCurve(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Draws a closed cardinal spline that also curves from the last point back to the first, with
	/// tension 0.5.
	/// </summary>
	public void qeifh(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawClosedCurve(ircff, ircfg);
	}

	/// <summary>
	/// Tension comes before fill mode here, the reverse of the FillClosedCurve overloads that take
	/// both.
	/// </summary>
	public void qeifh(System.Drawing.Pen ircff, System.Drawing.PointF[] ircfg, float ircfh, System.Drawing.Drawing2D.FillMode ircfi)
	{
		graphics.DrawClosedCurve(ircff, ircfg, ircfh, ircfi);
	}

	public void qeifh(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawClosedCurve(ircff, ircfg);
	}

	public void qeifh(System.Drawing.Pen ircff, System.Drawing.Point[] ircfg, float ircfh, System.Drawing.Drawing2D.FillMode ircfi)
	{
		graphics.DrawClosedCurve(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Overwrites every pixel with the colour, alpha included, instead of blending it over the
	/// existing content.
	/// </summary>
	public void qeifi(System.Drawing.Color ircff)
	{
		graphics.Clear(ircff);
	}

	/// <summary>
	/// Fills the interior only, so a fill of width w covers w pixels where the outlined version
	/// covers w+1.
	/// </summary>
	public void qeifm(System.Drawing.Brush ircff, System.Drawing.RectangleF ircfg)
	{
		graphics.FillRectangle(ircff, ircfg);
	}

	public void qeifm(System.Drawing.Brush ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.FillRectangle(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeifo(System.Drawing.Brush ircff, System.Drawing.RectangleF[] ircfg)
	{
		graphics.FillRectangles(ircff, ircfg);
	}

	public void qeifm(System.Drawing.Brush ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.FillRectangle(ircff, ircfg);
	}

	public void qeifm(System.Drawing.Brush ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.FillRectangle(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeifo(System.Drawing.Brush ircff, System.Drawing.Rectangle[] ircfg)
	{
		graphics.FillRectangles(ircff, ircfg);
	}

	/// <summary>
	/// The default fill mode is Alternate. In a self-crossing shape such as a five-point star, the
	/// centre is left empty.
	/// </summary>
	public void qeifs(System.Drawing.Brush ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.FillPolygon(ircff, ircfg);
	}

	/// <summary>
	/// FillMode.Winding fills every enclosed area, so the centre of the same star is filled as
	/// well.
	/// </summary>
	public void qeifs(System.Drawing.Brush ircff, System.Drawing.PointF[] ircfg, System.Drawing.Drawing2D.FillMode ircfh)
	{
		graphics.FillPolygon(ircff, ircfg, ircfh);
	}

	public void qeifs(System.Drawing.Brush ircff, System.Drawing.Point[] ircfg)
	{
		graphics.FillPolygon(ircff, ircfg);
	}

	public void qeifs(System.Drawing.Brush ircff, System.Drawing.Point[] ircfg, System.Drawing.Drawing2D.FillMode ircfh)
	{
		graphics.FillPolygon(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Fills the ellipse inscribed in the bounding box with the brush.
	/// </summary>
	public void qeifw(System.Drawing.Brush ircff, System.Drawing.RectangleF ircfg)
	{
		graphics.FillEllipse(ircff, ircfg);
	}

	public void qeifw(System.Drawing.Brush ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.FillEllipse(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeifw(System.Drawing.Brush ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.FillEllipse(ircff, ircfg);
	}

	public void qeifw(System.Drawing.Brush ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.FillEllipse(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Start and sweep are in degrees, clockwise from the x axis. The fill covers the wedge between
	/// the arc and the centre of the box.
	/// </summary>
	public void qeifz(System.Drawing.Brush ircff, System.Drawing.Rectangle ircfg, float ircfh, float ircfi)
	{
		graphics.FillPie(ircff, ircfg, ircfh, ircfi);
	}

	public void qeifz(System.Drawing.Brush ircff, float ircfg, float ircfh, float ircfi, float ircfj, float ircfk, float ircfl)
	{
		graphics.FillPie(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeifz(System.Drawing.Brush ircff, int ircfg, int ircfh, int ircfi, int ircfj, int ircfk, int ircfl)
	{
		graphics.FillPie(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	/// <summary>
	/// Fills every figure in the path, using the path's own fill mode to decide which areas are
	/// inside.
	/// </summary>
	public void qeiga(System.Drawing.Brush ircff, System.Drawing.Drawing2D.GraphicsPath ircfg)
	{
		graphics.FillPath(ircff, ircfg);
	}

	/// <summary>
	/// Uses the defaults of Alternate fill mode and tension 0.5.
	/// </summary>
	public void qeigg(System.Drawing.Brush ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.FillClosedCurve(ircff, ircfg);
	}

	public void qeigg(System.Drawing.Brush ircff, System.Drawing.PointF[] ircfg, System.Drawing.Drawing2D.FillMode ircfh)
	{
		graphics.FillClosedCurve(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// The argument order here is fill mode, then tension.
	/// </summary>
	public void qeigg(System.Drawing.Brush ircff, System.Drawing.PointF[] ircfg, System.Drawing.Drawing2D.FillMode ircfh, float ircfi)
	{
		graphics.FillClosedCurve(ircff, ircfg, ircfh, ircfi);
	}

	public void qeigg(System.Drawing.Brush ircff, System.Drawing.Point[] ircfg)
	{
		graphics.FillClosedCurve(ircff, ircfg);
	}

	public void qeigg(System.Drawing.Brush ircff, System.Drawing.Point[] ircfg, System.Drawing.Drawing2D.FillMode ircfh)
	{
		graphics.FillClosedCurve(ircff, ircfg, ircfh);
	}

	public void qeigg(System.Drawing.Brush ircff, System.Drawing.Point[] ircfg, System.Drawing.Drawing2D.FillMode ircfh, float ircfi)
	{
		graphics.FillClosedCurve(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Fills the region, with its coordinates passed through the world transform.
	/// </summary>
	public void qeigh(System.Drawing.Brush ircff, System.Drawing.Region ircfg)
	{
		graphics.FillRegion(ircff, ircfg);
	}

	/// <summary>
	/// Places the text's top-left corner at x, y with no wrapping; only explicit line breaks start
	/// new lines.
	/// </summary>
	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, float ircfi, float ircfj)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, System.Drawing.PointF ircfi)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// The StringFormat sets alignment relative to the point; for example, centre alignment centres
	/// the text on x.
	/// </summary>
	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, float ircfi, float ircfj, System.Drawing.StringFormat ircfk)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi, ircfj, ircfk);
	}

	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, System.Drawing.PointF ircfi, System.Drawing.StringFormat ircfj)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Wraps words to the rectangle's width. Text that falls outside the rectangle is clipped
	/// unless the StringFormat sets NoClip.
	/// </summary>
	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, System.Drawing.RectangleF ircfi)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi);
	}

	public void qeign(string ircff, System.Drawing.Font ircfg, System.Drawing.Brush ircfh, System.Drawing.RectangleF ircfi, System.Drawing.StringFormat ircfj)
	{
		graphics.DrawString(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Lays the text out in an area of the given size and returns the size used. The two out
	/// parameters report how many characters fit and how many lines were filled; the locals pass
	/// those counts on unchanged.
	/// </summary>
	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, System.Drawing.SizeF ircfh, System.Drawing.StringFormat ircfi, out int ircfj, out int ircfk)
	{
		int charactersFitted, linesFilled;
		System.Drawing.SizeF size = graphics.MeasureString(ircff, ircfg, ircfh, ircfi, out charactersFitted, out linesFilled);
		ircfj = charactersFitted;
		ircfk = linesFilled;
		return size;
	}

	/// <summary>
	/// Measures from a point origin, with no width to wrap against.
	/// </summary>
	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, System.Drawing.PointF ircfh, System.Drawing.StringFormat ircfi)
	{
		return graphics.MeasureString(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// The text wraps at the given width, so the returned height grows with the number of wrapped
	/// lines.
	/// </summary>
	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, System.Drawing.SizeF ircfh)
	{
		return graphics.MeasureString(ircff, ircfg, ircfh);
	}

	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, System.Drawing.SizeF ircfh, System.Drawing.StringFormat ircfi)
	{
		return graphics.MeasureString(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Measures with no width limit. The result includes GDI+ padding around the glyphs, so it is
	/// wider than the visible ink; StringFormat.GenericTypographic reduces this padding.
	/// </summary>
	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg)
	{
		return graphics.MeasureString(ircff, ircfg);
	}

	/// <summary>
	/// The int is the maximum layout width; longer text wraps onto further lines.
	/// </summary>
	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, int ircfh)
	{
		return graphics.MeasureString(ircff, ircfg, ircfh);
	}

	public System.Drawing.SizeF qeigu(string ircff, System.Drawing.Font ircfg, int ircfh, System.Drawing.StringFormat ircfi)
	{
		return graphics.MeasureString(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Returns one region per character range set on the StringFormat through
	/// SetMeasurableCharacterRanges, in the same order. If no ranges are set, the array is empty.
	/// </summary>
	public System.Drawing.Region[] qeigv(string ircff, System.Drawing.Font ircfg, System.Drawing.RectangleF ircfh, System.Drawing.StringFormat ircfi)
	{
		return graphics.MeasureCharacterRanges(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// Draws the icon at its own size, with its top-left corner at x, y.
	/// </summary>
	public void qeigx(System.Drawing.Icon ircff, int ircfg, int ircfh)
	{
		graphics.DrawIcon(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Scales the icon to fill the rectangle.
	/// </summary>
	public void qeigx(System.Drawing.Icon ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawIcon(ircff, ircfg);
	}

	/// <summary>
	/// Draws the icon at its own size without scaling, clipped to the rectangle when the rectangle
	/// is smaller.
	/// </summary>
	public void qeigy(System.Drawing.Icon ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawIconUnstretched(ircff, ircfg);
	}

	/// <summary>
	/// The drawn size follows the image's resolution. A 100-pixel-wide image stored at 192 DPI
	/// comes out about 50 pixels wide on a 96 DPI surface.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.PointF ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	public void qeihv(System.Drawing.Image ircff, float ircfg, float ircfh)
	{
		graphics.DrawImage(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Stretches the whole image to fill the rectangle, ignoring the image's aspect ratio.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.RectangleF ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	public void qeihv(System.Drawing.Image ircff, float ircfg, float ircfh, float ircfi, float ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Point ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	public void qeihv(System.Drawing.Image ircff, int ircfg, int ircfh)
	{
		graphics.DrawImage(ircff, ircfg, ircfh);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	public void qeihv(System.Drawing.Image ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeihz(System.Drawing.Image ircff, System.Drawing.Point ircfg)
	{
		graphics.DrawImageUnscaled(ircff, ircfg);
	}

	public void qeihz(System.Drawing.Image ircff, int ircfg, int ircfh)
	{
		graphics.DrawImageUnscaled(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Only the rectangle's location is used; its width and height neither resize nor clip the
	/// image.
	/// </summary>
	public void qeihz(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg)
	{
		graphics.DrawImageUnscaled(ircff, ircfg);
	}

	/// <summary>
	/// As with the rectangle overload, the width and height arguments do not resize the image.
	/// </summary>
	public void qeihz(System.Drawing.Image ircff, int ircfg, int ircfh, int ircfi, int ircfj)
	{
		graphics.DrawImageUnscaled(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// The three points give the destination's upper-left, upper-right and lower-left corners, and
	/// the fourth corner is implied. Points that are not axis-aligned shear or rotate the image.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.PointF[] ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Point[] ircfg)
	{
		graphics.DrawImage(ircff, ircfg);
	}

	/// <summary>
	/// Draws only the source-rectangle part of the image at x, y; the unit says how that source
	/// rectangle is measured.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, float ircfg, float ircfh, System.Drawing.RectangleF ircfi, System.Drawing.GraphicsUnit ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	public void qeihv(System.Drawing.Image ircff, int ircfg, int ircfh, System.Drawing.Rectangle ircfi, System.Drawing.GraphicsUnit ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// Maps the source rectangle (third argument) onto the destination rectangle (second);
	/// differing sizes stretch the image.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.RectangleF ircfg, System.Drawing.RectangleF ircfh, System.Drawing.GraphicsUnit ircfi)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg, System.Drawing.Rectangle ircfh, System.Drawing.GraphicsUnit ircfi)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.PointF[] ircfg, System.Drawing.RectangleF ircfh, System.Drawing.GraphicsUnit ircfi)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi);
	}

	/// <summary>
	/// ImageAttributes apply colour matrices, gamma or a colour key to the image as it is drawn.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.PointF[] ircfg, System.Drawing.RectangleF ircfh, System.Drawing.GraphicsUnit ircfi, System.Drawing.Imaging.ImageAttributes ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// GDI+ calls the callback while drawing, and drawing stops early if it returns true.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.PointF[] ircfg, System.Drawing.RectangleF ircfh, System.Drawing.GraphicsUnit ircfi, System.Drawing.Imaging.ImageAttributes ircfj, System.Drawing.Graphics.DrawImageAbort ircfk)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj, ircfk);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Point[] ircfg, System.Drawing.Rectangle ircfh, System.Drawing.GraphicsUnit ircfi)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Point[] ircfg, System.Drawing.Rectangle ircfh, System.Drawing.GraphicsUnit ircfi, System.Drawing.Imaging.ImageAttributes ircfj)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj);
	}

	/// <summary>
	/// After the destination rectangle, the source is given as x, y, width and height, in the
	/// stated unit.
	/// </summary>
	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg, float ircfh, float ircfi, float ircfj, float ircfk, System.Drawing.GraphicsUnit ircfl)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg, float ircfh, float ircfi, float ircfj, float ircfk, System.Drawing.GraphicsUnit ircfl, System.Drawing.Imaging.ImageAttributes ircfm)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl, ircfm);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg, int ircfh, int ircfi, int ircfj, int ircfk, System.Drawing.GraphicsUnit ircfl)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl);
	}

	public void qeihv(System.Drawing.Image ircff, System.Drawing.Rectangle ircfg, int ircfh, int ircfi, int ircfj, int ircfk, System.Drawing.GraphicsUnit ircfl, System.Drawing.Imaging.ImageAttributes ircfm)
	{
		graphics.DrawImage(ircff, ircfg, ircfh, ircfi, ircfj, ircfk, ircfl, ircfm);
	}

	/// <summary>
	/// Replaces the current clip with a copy of the other Graphics object's clip.
	/// </summary>
	public void qeiii(System.Drawing.Graphics ircff)
	{
		graphics.SetClip(ircff);
	}

	/// <summary>
	/// CombineMode sets how the new shape joins the current clip. Intersect keeps only the overlap,
	/// while Replace discards the old clip.
	/// </summary>
	public void qeiii(System.Drawing.Graphics ircff, System.Drawing.Drawing2D.CombineMode ircfg)
	{
		graphics.SetClip(ircff, ircfg);
	}

	public void qeiii(System.Drawing.Rectangle ircff)
	{
		graphics.SetClip(ircff);
	}

	public void qeiii(System.Drawing.Rectangle ircff, System.Drawing.Drawing2D.CombineMode ircfg)
	{
		graphics.SetClip(ircff, ircfg);
	}

	public void qeiii(System.Drawing.RectangleF ircff)
	{
		graphics.SetClip(ircff);
	}

	public void qeiii(System.Drawing.RectangleF ircff, System.Drawing.Drawing2D.CombineMode ircfg)
	{
		graphics.SetClip(ircff, ircfg);
	}

	public void qeiii(System.Drawing.Drawing2D.GraphicsPath ircff)
	{
		graphics.SetClip(ircff);
	}

	public void qeiii(System.Drawing.Drawing2D.GraphicsPath ircff, System.Drawing.Drawing2D.CombineMode ircfg)
	{
		graphics.SetClip(ircff, ircfg);
	}

	/// <summary>
	/// This region overload takes a combine mode only; there is no region-only version here.
	/// </summary>
	public void qeiii(System.Drawing.Region ircff, System.Drawing.Drawing2D.CombineMode ircfg)
	{
		graphics.SetClip(ircff, ircfg);
	}

	/// <summary>
	/// Narrows the clip to its overlap with the argument, so repeated calls can only shrink it.
	/// </summary>
	public void qeiil(System.Drawing.Rectangle ircff)
	{
		graphics.IntersectClip(ircff);
	}

	public void qeiil(System.Drawing.RectangleF ircff)
	{
		graphics.IntersectClip(ircff);
	}

	public void qeiil(System.Drawing.Region ircff)
	{
		graphics.IntersectClip(ircff);
	}

	/// <summary>
	/// Removes the area from the clip, so later draws skip it.
	/// </summary>
	public void qeiin(System.Drawing.Rectangle ircff)
	{
		graphics.ExcludeClip(ircff);
	}

	public void qeiin(System.Drawing.Region ircff)
	{
		graphics.ExcludeClip(ircff);
	}

	/// <summary>
	/// Returns to an unlimited clip, so drawing reaches the whole surface again.
	/// </summary>
	public void qeiio()
	{
		graphics.ResetClip();
	}

	/// <summary>
	/// Shifts the clip region by the offsets without changing its shape.
	/// </summary>
	public void qeiiq(float ircff, float ircfg)
	{
		graphics.TranslateClip(ircff, ircfg);
	}

	public void qeiiq(int ircff, int ircfg)
	{
		graphics.TranslateClip(ircff, ircfg);
	}

	/// <summary>
	/// Returns true when the point lies inside the visible clip region, tested in world
	/// coordinates.
	/// </summary>
	public bool qeiiy(int ircff, int ircfg)
	{
		return graphics.IsVisible(ircff, ircfg);
	}

	public bool qeiiy(System.Drawing.Point ircff)
	{
		return graphics.IsVisible(ircff);
	}

	public bool qeiiy(float ircff, float ircfg)
	{
		return graphics.IsVisible(ircff, ircfg);
	}

	public bool qeiiy(System.Drawing.PointF ircff)
	{
		return graphics.IsVisible(ircff);
	}

	/// <summary>
	/// The rectangle overloads return true when any part of the rectangle is visible. Callers can
	/// use this to skip items lying wholly outside the clip.
	/// </summary>
	public bool qeiiy(int ircff, int ircfg, int ircfh, int ircfi)
	{
		return graphics.IsVisible(ircff, ircfg, ircfh, ircfi);
	}

	public bool qeiiy(System.Drawing.Rectangle ircff)
	{
		return graphics.IsVisible(ircff);
	}

	public bool qeiiy(float ircff, float ircfg, float ircfh, float ircfi)
	{
		return graphics.IsVisible(ircff, ircfg, ircfh, ircfi);
	}

	public bool qeiiy(System.Drawing.RectangleF ircff)
	{
		return graphics.IsVisible(ircff);
	}

	/// <summary>
	/// Captures the transform, clip and quality settings. Restoring a state also discards every
	/// state saved after it, so pair calls in reverse order.
	/// </summary>
	public System.Drawing.Drawing2D.GraphicsState qeiiz()
	{
		return graphics.Save();
	}

	public void qeija(System.Drawing.Drawing2D.GraphicsState ircff)
	{
		graphics.Restore(ircff);
	}

	/// <summary>
	/// The first rectangle is the destination and the second the source, so drawing inside the
	/// container is mapped from source to destination. Transform and clip changes made inside are
	/// undone by the matching EndContainer.
	/// </summary>
	public System.Drawing.Drawing2D.GraphicsContainer qeijd(System.Drawing.RectangleF ircff, System.Drawing.RectangleF ircfg, System.Drawing.GraphicsUnit ircfh)
	{
		return graphics.BeginContainer(ircff, ircfg, ircfh);
	}

	public System.Drawing.Drawing2D.GraphicsContainer qeijd()
	{
		return graphics.BeginContainer();
	}

	/// <summary>
	/// Restores the state from before the matching BeginContainer, closing any containers nested
	/// inside it.
	/// </summary>
	public void qeije(System.Drawing.Drawing2D.GraphicsContainer ircff)
	{
		graphics.EndContainer(ircff);
	}

	public System.Drawing.Drawing2D.GraphicsContainer qeijd(System.Drawing.Rectangle ircff, System.Drawing.Rectangle ircfg, System.Drawing.GraphicsUnit ircfh)
	{
		return graphics.BeginContainer(ircff, ircfg, ircfh);
	}

	/// <summary>
	/// Adds the bytes as a comment record; this only has an effect when the Graphics is drawing
	/// into a metafile.
	/// </summary>
	public void qeijf(byte[] ircff)
	{
		graphics.AddMetafileComment(ircff);
	}

	/// <summary>
	/// SourceCopy overwrites destination pixels, while SourceOver blends by alpha. The value stays
	/// in force for all later draws.
	/// </summary>
	public System.Drawing.Drawing2D.CompositingMode srbgq
	{
		get
		{
			return graphics.CompositingMode;
		}
		set
		{
			graphics.CompositingMode = value;
		}
	}

	/// <summary>
	/// Sets the origin for dither and hatch brush patterns; moving it shifts those patterns.
	/// </summary>
	public System.Drawing.Point srbgr
	{
		get
		{
			return graphics.RenderingOrigin;
		}
		set
		{
			graphics.RenderingOrigin = value;
		}
	}

	public System.Drawing.Drawing2D.CompositingQuality srbgs
	{
		get
		{
			return graphics.CompositingQuality;
		}
		set
		{
			graphics.CompositingQuality = value;
		}
	}

	public System.Drawing.Text.TextRenderingHint srbgt
	{
		get
		{
			return graphics.TextRenderingHint;
		}
		set
		{
			graphics.TextRenderingHint = value;
		}
	}

	/// <summary>
	/// Sets gamma correction for antialiased text. Values from 0 to 12 are accepted.
	/// </summary>
	public int srbgu
	{
		get
		{
			return graphics.TextContrast;
		}
		set
		{
			graphics.TextContrast = value;
		}
	}

	public System.Drawing.Drawing2D.SmoothingMode srbgv
	{
		get
		{
			return graphics.SmoothingMode;
		}
		set
		{
			graphics.SmoothingMode = value;
		}
	}

	/// <summary>
	/// The Half setting moves pixel centres by half a pixel, which changes where antialiased edges
	/// land.
	/// </summary>
	public System.Drawing.Drawing2D.PixelOffsetMode srbgw
	{
		get
		{
			return graphics.PixelOffsetMode;
		}
		set
		{
			graphics.PixelOffsetMode = value;
		}
	}

	public System.Drawing.Drawing2D.InterpolationMode srbgx
	{
		get
		{
			return graphics.InterpolationMode;
		}
		set
		{
			graphics.InterpolationMode = value;
		}
	}

	/// <summary>
	/// The getter returns a copy of the matrix. Changing that copy has no effect until it is
	/// assigned back through the setter.
	/// </summary>
	public System.Drawing.Drawing2D.Matrix srbgy
	{
		get
		{
			return graphics.Transform;
		}
		set
		{
			graphics.Transform = value;
		}
	}

	public System.Drawing.GraphicsUnit srbgz
	{
		get
		{
			return graphics.PageUnit;
		}
		set
		{
			graphics.PageUnit = value;
		}
	}

	/// <summary>
	/// Works together with the page unit: with PageUnit Millimeter and PageScale 2, one drawing
	/// unit spans 2 mm.
	/// </summary>
	public float srbha
	{
		get
		{
			return graphics.PageScale;
		}
		set
		{
			graphics.PageScale = value;
		}
	}

	/// <summary>
	/// Read-only device resolution. Together with the page unit and scale, it decides how many
	/// pixels a unit covers.
	/// </summary>
	public float srbhb
	{
		get
		{
			return graphics.DpiX;
		}
	}

	public float srbhc
	{
		get
		{
			return graphics.DpiY;
		}
	}

	public System.Drawing.Region srbhd
	{
		get
		{
			return graphics.Clip;
		}
		set
		{
			graphics.Clip = value;
		}
	}

	/// <summary>
	/// Gives the clip's bounds in world coordinates. With no clip set, this is a very large
	/// rectangle.
	/// </summary>
	public System.Drawing.RectangleF srbhe
	{
		get
		{
			return graphics.ClipBounds;
		}
	}

	public bool srbhf
	{
		get
		{
			return graphics.IsClipEmpty;
		}
	}

	/// <summary>
	/// Gives the clip intersected with the window's visible area, so the result stays finite even
	/// with no clip set.
	/// </summary>
	public System.Drawing.RectangleF srbhg
	{
		get
		{
			return graphics.VisibleClipBounds;
		}
	}

	/// <summary>
	/// Returns true when the visible clip is empty, meaning nothing drawn would show.
	/// </summary>
	public bool srbhh
	{
		get
		{
			return graphics.IsVisibleClipEmpty;
		}
	}
}
