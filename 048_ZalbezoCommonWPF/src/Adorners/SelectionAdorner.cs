/*
 * Drag-selection adorner that draws a dashed rubber band over an element and passes the finished
 * selection to a utilizer. In rectangular mode, mouse moves with the left button pressed update
 * endPoint, clamped to the adorner's render size. A left-button release then passes
 * Rect(startPoint, endPoint) to the utilizer. In free-form mode, each left-button release inside
 * the bounds adds a vertex. A release near the first vertex passes the polygon instead. Finishing
 * a selection, or a right-button release, releases mouse capture, clears the override cursor and
 * removes the adorner from the element's adorner layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Zalbezo.Common.WPF.Adorners
{
    /// <summary>
    /// Utility adorner for enabling drag-selection
    /// </summary>
    public class SelectionAdorner<TUtilizer> : Adorner
        where TUtilizer : IUtilizeSelectionAdorner
    {
        #region Fields

        /// <summary>
        /// Only affects drawing: the band becomes a horizontal line, but the selection passed on is
        /// still the full Rect.
        /// </summary>
        private readonly bool isLineDrawnForRectangularSelection;
        private readonly bool isFreeFormSelection;

        /// <summary>
        /// Fixed at construction. endPoint starts equal to it, so a release without any move passes
        /// a zero-size Rect.
        /// </summary>
        private Point startPoint;
        private Point endPoint;
        private readonly Pen rubberbandPen;
        /// <summary>
        /// Free-form vertices in _uiElement coordinates. They are only added on left-button
        /// release, and the list is replaced with an empty one on right-button release.
        /// </summary>
        private List<Point> polygon;

        /// <summary>
        /// Supplies the coordinate space for GetPosition and the adorner layer this adorner removes
        /// itself from.
        /// </summary>
        private readonly UIElement _uiElement;
        private readonly TUtilizer _utilizer;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="element">UIElement to adorn</param>
        /// <param name="utilizer">Receiver of the finished selection</param>
        /// <param name="dragStartPoint">Point on the screen where drag started</param>
        /// <param name="options">Options of selection adorner</param>
        public SelectionAdorner(UIElement element, TUtilizer utilizer, Point dragStartPoint, SelectionAdornerOptions options)
            : base(element)
        {
            polygon = new List<Point>();

            _uiElement = element;
            _utilizer = utilizer;
            startPoint = dragStartPoint;
            endPoint = dragStartPoint;
            isFreeFormSelection = options.IsFreeFormSelection;
            isLineDrawnForRectangularSelection = options.IsLineDrawnForRectangularSelection;
            // A null PenBrush falls back to LightSlateGray.
            rubberbandPen = new Pen(options.PenBrush ?? Brushes.LightSlateGray, 1.0);
            // WPF scales dash lengths by pen thickness, so with thickness 1 this gives dashes and
            // gaps two units long.
            rubberbandPen.DashStyle = new DashStyle(new double[] { 2 }, 1);
        }

        /// <summary>
        /// Cancels the selection: the utilizer is not called and the adorner removes itself.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            polygon = new List<Point>();
            InvalidateVisual();

            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            Mouse.OverrideCursor = null;
            var layer = AdornerLayer.GetAdornerLayer(_uiElement);
            layer?.Remove(this);
        }


        // Handler for mouse movement. 
        // Left button still down = update the rubberband
        protected override void OnMouseMove(MouseEventArgs e)
        {
            switch (isFreeFormSelection)
            {
                case false:
                    Mouse.OverrideCursor = Cursors.Cross;
                    break;
                case true:
                    Mouse.OverrideCursor = Cursors.Pen;
                    break;
            }
            // Capture is taken on the first move, so later mouse events come here even when the
            // pointer leaves the element.
            if (!IsMouseCaptured)
            {
                // Start capturing mouse events
                CaptureMouse();
            }

            // Free-form mode never updates geometry on move. Clamp example: RenderSize 200x100
            // with the pointer at (-10,150) gives endPoint (0,100).
            if (!isFreeFormSelection && e.LeftButton == MouseButtonState.Pressed)
            {
                endPoint = e.GetPosition(_uiElement);

                // Constrain the point to inside the bounds of the canvas
                if (endPoint.X < 0)
                {
                    endPoint.X = 0;
                }
                if (endPoint.X > RenderSize.Width)
                {
                    endPoint.X = RenderSize.Width;
                }
                if (endPoint.Y < 0)
                {
                    endPoint.Y = 0;
                }
                if (endPoint.Y > RenderSize.Height)
                {
                    endPoint.Y = RenderSize.Height;
                }

                InvalidateVisual();
            }

            e.Handled = true;
        }

        // Mouse button released: select the items in the rubberband
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!isFreeFormSelection)
            {
                // Rect(Point, Point) normalizes the corners, so start (50,50) and end (10,20) give
                // a Rect at (10,20) of size 40x30.
                _utilizer.Select(new Rect(startPoint, endPoint));
                Mouse.OverrideCursor = null;

                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }

                var layer = AdornerLayer.GetAdornerLayer(_uiElement);
                layer?.Remove(this);
            }
            else
            {
                // A release outside the bounds is ignored entirely and adds no vertex.
                var p = e.GetPosition(_uiElement);
                if (p.X < 0) // constrain to bounds
                {
                    e.Handled = true;
                    return;
                }

                if (p.X > RenderSize.Width) // constrain to bounds
                {
                    e.Handled = true;
                    return;
                }

                if (p.Y < 0) // constrain to bounds
                {
                    e.Handled = true;
                    return;
                }

                if (p.Y > RenderSize.Height) // constrain to bounds
                {
                    e.Handled = true;
                    return;
                }

                // check if cursor is near first point
                if (polygon.Any() && p.X < polygon[0].X + 5 &&
                    p.X > polygon[0].X - 5 &&
                    p.Y < polygon[0].Y + 5 &&
                    p.Y > polygon[0].Y - 5)
                {
                    // Closing needs both axes strictly within 5 units of the first vertex. With a
                    // first vertex at (100,100), a release at (104,96) closes the polygon, but
                    // (105,100) does not. The closing click is not added. A second click near the
                    // first therefore passes a one-vertex polygon.
                    _utilizer.Select(polygon);
                    Mouse.OverrideCursor = null;

                    if (IsMouseCaptured)
                    {
                        ReleaseMouseCapture();
                    }

                    var layer = AdornerLayer.GetAdornerLayer(_uiElement);
                    layer?.Remove(this);
                    e.Handled = true;
                    return;


                }

                // Not closing, so the click becomes the next vertex.
                polygon.Add(p);
                InvalidateVisual();

            }

            e.Handled = true;
        }

        // Draw the rectangle
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // without a background the OnMouseMove event would not be fired!
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));


            // Draws a 6x6 marker on each vertex and a segment between each pair of consecutive
            // vertices. No segment joins the last vertex back to the first or follows the pointer.
            if (isFreeFormSelection)
            {
                int c = polygon.Count;
                for (int i = 0; i < c; i++)
                {
                    var p = polygon[i];
                    dc.DrawRectangle(Brushes.AliceBlue, rubberbandPen,
                        new Rect(p.X - 3, p.Y - 3, 6, 6));
                    if (i != c - 1)
                    {
                        dc.DrawLine(rubberbandPen, p, polygon[i + 1]);
                    }
                }
                return;
            }

            if (isLineDrawnForRectangularSelection)
            {
                dc.DrawLine(rubberbandPen, startPoint, new Point(endPoint.X, startPoint.Y));
            }
            else
            {
                dc.DrawRectangle(Brushes.Transparent, rubberbandPen, new Rect(startPoint, endPoint));
            }
        }
    }
}
