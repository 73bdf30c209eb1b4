/*
 * Declares a drawing surface whose members match the signatures of System.Drawing.Graphics, so
 * rendering code can draw through the interface without naming the concrete surface. The sysdrw
 * and sysdrw2d aliases shorten System.Drawing and System.Drawing.Drawing2D types. Callers set
 * state first, such as transform, clip, quality and page properties, and then draw, fill or
 * measure. That state affects every later call until it is reset, or until Restore or EndContainer
 * brings back an earlier snapshot.
 */
using sysdrw = System.Drawing;
using sysdrw2d = System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SharpDX;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// The interface is internal, so only this assembly can implement or use it; the parameter
    /// meanings noted below follow Graphics.
    /// </summary>
    internal interface IGraphicsSurface
    {
		#region Methods.
		void Flush();
		/// <summary>
		/// As in Graphics, FlushIntention.Flush returns at once, while Sync waits until queued
		/// drawing has finished.
		/// </summary>
		void Flush(sysdrw2d.FlushIntention intention);
		void ResetTransform();
		/// <summary>
		/// Without a MatrixOrder the Graphics default, Prepend, applies: the new matrix acts on
		/// points before the existing transform does.
		/// </summary>
		void MultiplyTransform(sysdrw2d.Matrix matrix);
		void MultiplyTransform(sysdrw2d.Matrix matrix, sysdrw2d.MatrixOrder order);
		/// <summary>
		/// Translate, Scale and Rotate compose with the current transform, so their order matters:
		/// with Prepend, TranslateTransform(10, 0) followed by RotateTransform(90) first maps point
		/// (1, 0) to (0, 1), then to (10, 1).
		/// </summary>
		void TranslateTransform(float dx, float dy);
		void TranslateTransform(float dx, float dy, sysdrw2d.MatrixOrder order);
		void ScaleTransform(float sx, float sy);
		void ScaleTransform(float sx, float sy, sysdrw2d.MatrixOrder order);
		/// <summary>
		/// The angle is in degrees, and because y points down a positive angle turns clockwise on
		/// screen.
		/// </summary>
		void RotateTransform(float angle);
		void RotateTransform(float angle, sysdrw2d.MatrixOrder order);
		/// <summary>
		/// Converts the points between World, Page and Device space in place; nothing is returned,
		/// and the caller's array is changed.
		/// </summary>
		void TransformPoints(sysdrw2d.CoordinateSpace destSpace, sysdrw2d.CoordinateSpace srcSpace, sysdrw.PointF[] points);
		void TransformPoints(sysdrw2d.CoordinateSpace destSpace, sysdrw2d.CoordinateSpace srcSpace, sysdrw.Point[] points);
		sysdrw.Color GetNearestColor(sysdrw.Color color);
		void DrawLine(sysdrw.Pen pen, float x1, float y1, float x2, float y2);
		void DrawLine(sysdrw.Pen pen, sysdrw.PointF pt1, sysdrw.PointF pt2);
		/// <summary>
		/// DrawLines joins consecutive points without closing the shape, so three points draw two
		/// segments.
		/// </summary>
		void DrawLines(sysdrw.Pen pen, sysdrw.PointF[] points);
		void DrawLine(sysdrw.Pen pen, int x1, int y1, int x2, int y2);
		void DrawLine(sysdrw.Pen pen, sysdrw.Point pt1, sysdrw.Point pt2);
		void DrawLines(sysdrw.Pen pen, sysdrw.Point[] points);
		/// <summary>
		/// Arcs trace the ellipse bounded by the rectangle, with angles in degrees clockwise from
		/// the x axis, so a start of 0 with a sweep of 90 runs from the rightmost point to the
		/// bottom.
		/// </summary>
		void DrawArc(sysdrw.Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle);
		void DrawArc(sysdrw.Pen pen, sysdrw.RectangleF rect, float startAngle, float sweepAngle);
		void DrawArc(sysdrw.Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle);
		void DrawArc(sysdrw.Pen pen, sysdrw.Rectangle rect, float startAngle, float sweepAngle);
		/// <summary>
		/// A single Bezier takes a start point, two control points and an end point.
		/// </summary>
		void DrawBezier(sysdrw.Pen pen, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4);
		void DrawBezier(sysdrw.Pen pen, sysdrw.PointF pt1, sysdrw.PointF pt2, sysdrw.PointF pt3, sysdrw.PointF pt4);
		/// <summary>
		/// DrawBeziers takes 3n + 1 points, with each curve's end starting the next: four points
		/// draw one curve and seven draw two.
		/// </summary>
		void DrawBeziers(sysdrw.Pen pen, sysdrw.PointF[] points);
		void DrawBezier(sysdrw.Pen pen, sysdrw.Point pt1, sysdrw.Point pt2, sysdrw.Point pt3, sysdrw.Point pt4);
		void DrawBeziers(sysdrw.Pen pen, sysdrw.Point[] points);
		/// <summary>
		/// Rectangles are given as x, y, width and height, not as two corners: (10, 10, 20, 5)
		/// spans x from 10 to 30 and y from 10 to 15.
		/// </summary>
		void DrawRectangle(sysdrw.Pen pen, sysdrw.Rectangle rect);
		void DrawRectangle(sysdrw.Pen pen, float x, float y, float width, float height);
		void DrawRectangles(sysdrw.Pen pen, sysdrw.RectangleF[] rects);
		void DrawRectangle(sysdrw.Pen pen, int x, int y, int width, int height);
		void DrawRectangles(sysdrw.Pen pen, sysdrw.Rectangle[] rects);
		void DrawEllipse(sysdrw.Pen pen, sysdrw.RectangleF rect);
		void DrawEllipse(sysdrw.Pen pen, float x, float y, float width, float height);
		void DrawEllipse(sysdrw.Pen pen, sysdrw.Rectangle rect);
		void DrawEllipse(sysdrw.Pen pen, int x, int y, int width, int height);
		/// <summary>
		/// Pies draw the arc plus the two radii back to the centre, using the same angle rules as
		/// DrawArc.
		/// </summary>
		void DrawPie(sysdrw.Pen pen, sysdrw.RectangleF rect, float startAngle, float sweepAngle);
		void DrawPie(sysdrw.Pen pen, float x, float y, float width, float height, float startAngle, float sweepAngle);
		void DrawPie(sysdrw.Pen pen, sysdrw.Rectangle rect, float startAngle, float sweepAngle);
		void DrawPie(sysdrw.Pen pen, int x, int y, int width, int height, int startAngle, int sweepAngle);
		/// <summary>
		/// DrawPolygon joins the last point back to the first, unlike DrawLines.
		/// </summary>
		void DrawPolygon(sysdrw.Pen pen, sysdrw.PointF[] points);
		void DrawPolygon(sysdrw.Pen pen, sysdrw.Point[] points);
		void DrawPath(sysdrw.Pen pen, sysdrw2d.GraphicsPath path);
		/// <summary>
		/// Curves are cardinal splines through every point; a tension of 0 gives straight segments,
		/// and the overloads without tension use 0.5.
		/// </summary>
		void DrawCurve(sysdrw.Pen pen, sysdrw.PointF[] points);
		void DrawCurve(sysdrw.Pen pen, sysdrw.PointF[] points, float tension);
		/// <summary>
		/// offset and numberOfSegments draw a sub-range: on five points, offset 1 with 2 segments
		/// draws from point 1 to point 3, while points 0 and 4 still shape its ends.
		/// </summary>
		void DrawCurve(sysdrw.Pen pen, sysdrw.PointF[] points, int offset, int numberOfSegments);
		void DrawCurve(sysdrw.Pen pen, sysdrw.PointF[] points, int offset, int numberOfSegments, float tension);
		void DrawCurve(sysdrw.Pen pen, sysdrw.Point[] points);
		void DrawCurve(sysdrw.Pen pen, sysdrw.Point[] points, float tension);
		void DrawCurve(sysdrw.Pen pen, sysdrw.Point[] points, int offset, int numberOfSegments, float tension);
		void DrawClosedCurve(sysdrw.Pen pen, sysdrw.PointF[] points);
		void DrawClosedCurve(sysdrw.Pen pen, sysdrw.PointF[] points, float tension, sysdrw2d.FillMode fillMode);
		void DrawClosedCurve(sysdrw.Pen pen, sysdrw.Point[] points);
		void DrawClosedCurve(sysdrw.Pen pen, sysdrw.Point[] points, float tension, sysdrw2d.FillMode fillMode);
		void Clear(sysdrw.Color color);
		void FillRectangle(sysdrw.Brush brush, sysdrw.RectangleF rect);
		void FillRectangle(sysdrw.Brush brush, float x, float y, float width, float height);
		void FillRectangles(sysdrw.Brush brush, sysdrw.RectangleF[] rects);
		void FillRectangle(sysdrw.Brush brush, sysdrw.Rectangle rect);
		void FillRectangle(sysdrw.Brush brush, int x, int y, int width, int height);
		void FillRectangles(sysdrw.Brush brush, sysdrw.Rectangle[] rects);
		/// <summary>
		/// FillMode decides how self-intersecting shapes fill: for a five-point star drawn in one
		/// stroke, Alternate leaves the centre pentagon empty while Winding fills it.
		/// </summary>
		void FillPolygon(sysdrw.Brush brush, sysdrw.PointF[] points);
		void FillPolygon(sysdrw.Brush brush, sysdrw.PointF[] points, sysdrw2d.FillMode fillMode);
		void FillPolygon(sysdrw.Brush brush, sysdrw.Point[] points);
		void FillPolygon(sysdrw.Brush brush, sysdrw.Point[] points, sysdrw2d.FillMode fillMode);
		void FillEllipse(sysdrw.Brush brush, sysdrw.RectangleF rect);
		void FillEllipse(sysdrw.Brush brush, float x, float y, float width, float height);
		void FillEllipse(sysdrw.Brush brush, sysdrw.Rectangle rect);
		void FillEllipse(sysdrw.Brush brush, int x, int y, int width, int height);
		void FillPie(sysdrw.Brush brush, sysdrw.Rectangle rect, float startAngle, float sweepAngle);
		void FillPie(sysdrw.Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle);
		void FillPie(sysdrw.Brush brush, int x, int y, int width, int height, int startAngle, int sweepAngle);
		void FillPath(sysdrw.Brush brush, sysdrw2d.GraphicsPath path);
		/// <summary>
		/// FillClosedCurve takes fillMode before tension, the reverse of the tension-then-fillMode
		/// order in DrawClosedCurve, so positional arguments don't carry over between them.
		/// </summary>
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.PointF[] points);
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.PointF[] points, sysdrw2d.FillMode fillMode);
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.PointF[] points, sysdrw2d.FillMode fillMode, float tension);
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.Point[] points);
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.Point[] points, sysdrw2d.FillMode fillMode);
		void FillClosedCurve(sysdrw.Brush brush, sysdrw.Point[] points, sysdrw2d.FillMode fillMode, float tension);
		void FillRegion(sysdrw.Brush brush, sysdrw.Region region);
		/// <summary>
		/// Point overloads anchor the text's top-left corner at the point, while rectangle
		/// overloads wrap the text to the rectangle's width.
		/// </summary>
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, float x, float y);
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, sysdrw.PointF point);
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, float x, float y, sysdrw.StringFormat format);
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, sysdrw.PointF point, sysdrw.StringFormat format);
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, sysdrw.RectangleF layoutRectangle);
		void DrawString(string text, sysdrw.Font font, sysdrw.Brush brush, sysdrw.RectangleF layoutRectangle, sysdrw.StringFormat format);
		/// <summary>
		/// charactersFitted and linesFilled report how much of the text fits in layoutArea, so a
		/// caller can truncate or paginate.
		/// </summary>
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, sysdrw.SizeF layoutArea, sysdrw.StringFormat format, out int charactersFitted, out int linesFilled);
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, sysdrw.PointF origin, sysdrw.StringFormat format);
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, sysdrw.SizeF layoutArea);
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, sysdrw.SizeF layoutArea, sysdrw.StringFormat format);
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font);
		/// <summary>
		/// The width overloads wrap at that width, so a long string comes back taller rather than
		/// wider.
		/// </summary>
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, int width);
		sysdrw.SizeF MeasureString(string text, sysdrw.Font font, int width, sysdrw.StringFormat format);
		/// <summary>
		/// Returns one Region for each character range set on the format, in layoutRect
		/// coordinates; when no ranges are set, the array is empty.
		/// </summary>
		sysdrw.Region[] MeasureCharacterRanges(string text, sysdrw.Font font, sysdrw.RectangleF layoutRect, sysdrw.StringFormat format);
		/// <summary>
		/// DrawIcon scales the icon to the target rectangle, while DrawIconUnstretched keeps the
		/// icon's own size.
		/// </summary>
		void DrawIcon(sysdrw.Icon icon, int x, int y);
		void DrawIcon(sysdrw.Icon icon, sysdrw.Rectangle targetRect);
		void DrawIconUnstretched(sysdrw.Icon icon, sysdrw.Rectangle targetRect);
		/// <summary>
		/// Point overloads draw the image at its physical size, adjusted for its resolution;
		/// rectangle overloads scale it to fill the rectangle.
		/// </summary>
		void DrawImage(sysdrw.Image image, sysdrw.PointF point);
		void DrawImage(sysdrw.Image image, float x, float y);
		void DrawImage(sysdrw.Image image, sysdrw.RectangleF rect);
		void DrawImage(sysdrw.Image image, float x, float y, float width, float height);
		void DrawImage(sysdrw.Image image, sysdrw.Point point);
		void DrawImage(sysdrw.Image image, int x, int y);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle rect);
		void DrawImage(sysdrw.Image image, int x, int y, int width, int height);
		/// <summary>
		/// DrawImageUnscaled keeps the image's size and takes only the position from its arguments.
		/// </summary>
		void DrawImageUnscaled(sysdrw.Image image, sysdrw.Point point);
		void DrawImageUnscaled(sysdrw.Image image, int x, int y);
		void DrawImageUnscaled(sysdrw.Image image, sysdrw.Rectangle rect);
		void DrawImageUnscaled(sysdrw.Image image, int x, int y, int width, int height);
		/// <summary>
		/// Three destination points set the upper-left, upper-right and lower-left corners, and the
		/// fourth follows from them, giving a parallelogram that can skew or rotate the image.
		/// </summary>
		void DrawImage(sysdrw.Image image, sysdrw.PointF[] destPoints);
		void DrawImage(sysdrw.Image image, sysdrw.Point[] destPoints);
		/// <summary>
		/// srcRect picks part of the image, measured in srcUnit; imageAttributes can recolour it,
		/// and the callback lets a long draw be abandoned.
		/// </summary>
		void DrawImage(sysdrw.Image image, float x, float y, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, int x, int y, sysdrw.Rectangle srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.RectangleF destRect, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle destRect, sysdrw.Rectangle srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.PointF[] destPoints, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.PointF[] destPoints, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit srcUnit, sysdrw.Imaging.ImageAttributes imageAttributes);
		void DrawImage(sysdrw.Image image, sysdrw.PointF[] destPoints, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit srcUnit, sysdrw.Imaging.ImageAttributes imageAttributes, sysdrw.Graphics.DrawImageAbort callback);
		void DrawImage(sysdrw.Image image, sysdrw.Point[] destPoints, sysdrw.Rectangle srcRect, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.Point[] destPoints, sysdrw.Rectangle srcRect, sysdrw.GraphicsUnit srcUnit, sysdrw.Imaging.ImageAttributes imageAttributes);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle destRect, float srcX, float srcY, float srcWidth, float srcHeight, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle destRect, float srcX, float srcY, float srcWidth, float srcHeight, sysdrw.GraphicsUnit srcUnit, sysdrw.Imaging.ImageAttributes imageAttributes);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, sysdrw.GraphicsUnit srcUnit);
		void DrawImage(sysdrw.Image image, sysdrw.Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, sysdrw.GraphicsUnit srcUnit, sysdrw.Imaging.ImageAttributes imageAttributes);
		/// <summary>
		/// SetClip overloads without a CombineMode replace the clip; with one, they Replace,
		/// Intersect, Union, Xor, Exclude or Complement the current clip.
		/// </summary>
		void SetClip(sysdrw.Graphics graphics);
		void SetClip(sysdrw.Graphics graphics, sysdrw2d.CombineMode combineMode);
		void SetClip(sysdrw.Rectangle rect);
		void SetClip(sysdrw.Rectangle rect, sysdrw2d.CombineMode combineMode);
		void SetClip(sysdrw.RectangleF rect);
		void SetClip(sysdrw.RectangleF rect, sysdrw2d.CombineMode combineMode);
		void SetClip(sysdrw2d.GraphicsPath path);
		void SetClip(sysdrw2d.GraphicsPath path, sysdrw2d.CombineMode combineMode);
		void SetClip(sysdrw.Region region, sysdrw2d.CombineMode combineMode);
		/// <summary>
		/// IntersectClip and ExcludeClip only narrow the existing clip, either keeping what lies
		/// inside the shape or removing it.
		/// </summary>
		void IntersectClip(sysdrw.Rectangle rect);
		void IntersectClip(sysdrw.RectangleF rect);
		void IntersectClip(sysdrw.Region region);
		void ExcludeClip(sysdrw.Rectangle rect);
		void ExcludeClip(sysdrw.Region region);
		void ResetClip();
		void TranslateClip(float dx, float dy);
		void TranslateClip(int dx, int dy);
		/// <summary>
		/// IsVisible tests against the visible clip; the rectangle overloads report true when any
		/// part of the rectangle falls inside.
		/// </summary>
		bool IsVisible(int x, int y);
		bool IsVisible(sysdrw.Point point);
		bool IsVisible(float x, float y);
		bool IsVisible(sysdrw.PointF point);
		bool IsVisible(int x, int y, int width, int height);
		bool IsVisible(sysdrw.Rectangle rect);
		bool IsVisible(float x, float y, float width, float height);
		bool IsVisible(sysdrw.RectangleF rect);
		/// <summary>
		/// Save returns a snapshot of transform, clip and quality settings; Restore brings that
		/// snapshot back and also drops any snapshots saved after it.
		/// </summary>
		sysdrw2d.GraphicsState Save();
		void Restore(sysdrw2d.GraphicsState state);
		/// <summary>
		/// Containers nest: state set inside one lasts until the matching EndContainer, and the
		/// rectangle overloads map srcRect onto destRect in the given unit.
		/// </summary>
		sysdrw2d.GraphicsContainer BeginContainer(sysdrw.RectangleF destRect, sysdrw.RectangleF srcRect, sysdrw.GraphicsUnit unit);
		sysdrw2d.GraphicsContainer BeginContainer();
		void EndContainer(sysdrw2d.GraphicsContainer container);
		sysdrw2d.GraphicsContainer BeginContainer(sysdrw.Rectangle destRect, sysdrw.Rectangle srcRect, sysdrw.GraphicsUnit unit);
		void AddMetafileComment(byte[] data);
        #endregion

        #region Properties.
        /// <summary>
        /// SourceOver blends by alpha, while SourceCopy overwrites destination pixels, alpha
        /// included.
        /// </summary>
        sysdrw2d.CompositingMode CompositingMode { get; set; }
		sysdrw.Point RenderingOrigin { get; set; }
		sysdrw2d.CompositingQuality CompositingQuality { get; set; }
		sysdrw.Text.TextRenderingHint TextRenderingHint { get; set; }
		/// <summary>
		/// Sets gamma correction for antialiased text, from 0 to 12 in Graphics terms, with 4 as
		/// the usual default.
		/// </summary>
		int TextContrast { get; set; }
		/// <summary>
		/// Smoothing, pixel offset and interpolation trade output quality against drawing speed;
		/// interpolation affects only scaled images.
		/// </summary>
		sysdrw2d.SmoothingMode SmoothingMode { get; set; }
		sysdrw2d.PixelOffsetMode PixelOffsetMode { get; set; }
		sysdrw2d.InterpolationMode InterpolationMode { get; set; }
		sysdrw2d.Matrix Transform { get; set; }
		/// <summary>
		/// The page transform scales world units into device units: PageUnit Millimeter with
		/// PageScale 2 makes one unit two millimetres.
		/// </summary>
		sysdrw.GraphicsUnit PageUnit { get; set; }
		float PageScale { get; set; }
		float DpiX { get; }
		float DpiY { get; }
		sysdrw.Region Clip { get; set; }
		/// <summary>
		/// ClipBounds gives the clip's bounding box in world units; VisibleClipBounds also cuts it
		/// to the visible area of the surface.
		/// </summary>
		sysdrw.RectangleF ClipBounds { get; }
		bool IsClipEmpty { get; }
		sysdrw.RectangleF VisibleClipBounds { get; }
		bool IsVisibleClipEmpty { get; }
        #endregion
    }
}
