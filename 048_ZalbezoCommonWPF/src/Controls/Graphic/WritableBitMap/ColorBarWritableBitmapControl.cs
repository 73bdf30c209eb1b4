/*
 * Draws a color bar into a writeable bitmap, with one rectangle per entry of BarColors and
 * optional narrower first and last bars sized by LeftPart and RightPart. A change to BarColors or
 * FillBar runs OnNewImage. It resizes the rectangle array to match the colors, grows the bitmap
 * when there are more colors than pixels, recomputes the layout and flags a redraw. The base class
 * later calls Redraw under ChildResourcesLock, which paints each rectangle and raises BarDrawn.
 * OnNewImage and every property accessor take that same lock.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Linq;

namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;

public class ColorBarWritableBitmapControl : WritabeBitmapControl
{
    /// <summary>
    /// One entry per bar color, kept in step with BarColors by OnNewImage; it starts with a single
    /// placeholder so layout code never sees null.
    /// </summary>
    private Rectangle[] _rectangles;

    /// <summary>
    /// Width of the first bar as a multiple of a regular bar width, used only when above zero; it
    /// has no change callback, so it takes effect at the next layout.
    /// </summary>
    public static readonly DependencyProperty LeftPartProperty = DependencyProperty.Register(
        nameof(LeftPart),
        typeof(double),
        typeof(ColorBarWritableBitmapControl));

    public static readonly DependencyProperty RightPartProperty = DependencyProperty.Register(
        nameof(RightPart),
        typeof(double),
        typeof(ColorBarWritableBitmapControl));

    /// <summary>
    /// Default true: bars are filled with their color; when false they are filled transparent and
    /// only the outline carries the color.
    /// </summary>
    public static readonly DependencyProperty FillBarProperty = DependencyProperty.Register(
        nameof(FillBar),
        typeof(bool),
        typeof(ColorBarWritableBitmapControl),
        new FrameworkPropertyMetadata(true, BarColorsChangedCallback));

    public static readonly DependencyProperty BarColorsProperty = DependencyProperty.Register(
        nameof(BarColors),
        typeof(Color[]),
        typeof(ColorBarWritableBitmapControl),
        new FrameworkPropertyMetadata(null, BarColorsChangedCallback));

    public event EventHandler BarDrawn;

    public ColorBarWritableBitmapControl()
    {
        _rectangles = new []{new Rectangle() };
    }

    public double LeftPart
    {
        get
        {
            lock (ChildResourcesLock)
            {
                return (double)GetValue(LeftPartProperty);
            }
        }
        set
        {
            lock (ChildResourcesLock)
            {
                SetValue(LeftPartProperty, value);
            }
        }
    }

    public double RightPart
    {
        get
        {
            lock (ChildResourcesLock)
            {
                return (double)GetValue(RightPartProperty);
            }
        }
        set
        {
            lock (ChildResourcesLock)
            {
                SetValue(RightPartProperty, value);
            }
        }
    }

    public bool FillBar
    {
        get
        {
            lock (ChildResourcesLock)
            {
                return (bool)GetValue(FillBarProperty);
            }
        }
        set
        {
            lock (ChildResourcesLock)
            {
                SetValue(FillBarProperty, value);
            }
        }
    }

    public Color[] BarColors
    {
        get
        {
            lock (ChildResourcesLock)
            {
                return (Color[])GetValue(BarColorsProperty);
            }
        }
        set
        {
            lock (ChildResourcesLock)
            {
                SetValue(BarColorsProperty, value);
            }
        }
    }
    static void BarColorsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ColorBarWritableBitmapControl)d)?.OnNewImage();
    }

    /// <summary>
    /// When BarColors is null the layout is left untouched but a redraw is still flagged, which
    /// then clears the bitmap to white.
    /// </summary>
    public void OnNewImage()
    {
        lock (ChildResourcesLock)
        {
            var barColors = BarColors;
            if (barColors != null)
            {
                var n = barColors.Length;
                // Keeping one rectangle per color lets Redraw read BarColors with the same index.
                if (_rectangles.Length != n)
                {
                    _rectangles = new Rectangle[n];
                    for (var i = 0; i < n; i++)
                    {
                        _rectangles[i] = new Rectangle();
                    }
                }

                // With more colors than pixel columns, the overridden GetWidthAndHeight widens the
                // bitmap so every bar gets at least one column.
                if (n > WidthP)
                {
                    WidthP = 
                    GetWidthAndHeight(MainGrid.ActualWidth, out HeightP);
                    WriteableBmp = BitmapFactory.New(WidthP, HeightP);
                    PlotImage.Source = WriteableBmp;
                }

                OnSizeChanged();
            }
        }

        InvalidateControl();
    }

    /// <summary>
    /// Widens the base pixel size to at least one column per bar and scales height by the same
    /// ratio, so a base of 40x20 with 100 bars gives 100x50; a non-positive base width is returned
    /// unchanged.
    /// </summary>
    protected override int GetWidthAndHeight(double width, out int Height)
    {
        var n = _rectangles.Count();
        var width_p = base.GetWidthAndHeight(width, out var height);
        if (width_p <= 0)
        {
            Height = height;
            return width_p;
        }
        var width2 = Math.Max(width_p, n);
        var ratio = (1.0 * width2) / (1.0 * width_p);
        Height = (int)(ratio * height);
        return width2;
    }

    protected override void OnSizeChanged()
    {
        var n = _rectangles.Count();
        if (n == 0) return;
        var left_part = LeftPart;
        var right_part = RightPart;
        var start = 0;
        var end = n;
        // parts is the total width counted in regular bars: 5 bars with LeftPart and RightPart of
        // 0.5 give 4, so with WidthP 100 each regular bar is 25 pixels.
        double parts = n;
        if (left_part > 0)
        {
            parts = parts - 1 + left_part;
            start = Math.Min(1, n);
        }

        if (right_part > 0)
        {
            parts = parts - 1 + right_part;
            end = Math.Max(0, n - 1);
        }

        var width_part = WidthP / parts;

        if (left_part > 0)
        {
            _rectangles[0].X1 = 0;
            // In that example the first bar spans 0 to 11; Math.Max keeps its right edge at 1 or
            // more.
            _rectangles[0].X2 = Math.Max((int) (left_part * width_part) - 1, 1);
            _rectangles[0].Y1 = 0;
            _rectangles[0].Y2 = HeightP - 1;
        }

        // Regular bars start just after the first bar, here 12-36, 37-61 and 62-86; truncating
        // multiples of width_part from a fixed origin leaves no gaps or overlaps between them.
        var ux0 = start == 0 ? 0 : _rectangles[start - 1].X2 + 1;
        for (var i = start; i < end; i++)
        {
            _rectangles[i].X1 = ux0 + (int)((i - start) * width_part);
            _rectangles[i].X2 = ux0 + (int)((i + 1 - start) * width_part) - 1;
            _rectangles[i].Y1 = 0;
            _rectangles[i].Y2 = HeightP - 1;
        }

        if (right_part > 0)
        {
            // The last bar starts after the previous one, here 87 to 98, and is at least two
            // pixels wide.
            var ux1 = end == 0 ? 0 : _rectangles[end - 1].X2 + 1;
            _rectangles[end].X1 = ux1;
            _rectangles[end].X2 = Math.Max(ux1 + (int) (right_part * width_part) - 1, ux1 + 1);
            _rectangles[end].Y1 = 0;
            _rectangles[end].Y2 = HeightP - 1;
        }
    }

    protected override void Redraw()
    {
        if (WriteableBmp == null) return;

        WriteableBmp.Clear(Colors.White);
        if (BarColors == null || !BarColors.Any()) return;

        var transparent = Colors.Transparent;
        for (var i = 0; i < _rectangles.Count(); i++)
        {
            var r = _rectangles[i];
            var color = BarColors[i];
            try
            {
                if (FillBar)
                    WriteableBmp.FillRectangle(r.X1, r.Y1, r.X2, r.Y2, color);
                else
                    WriteableBmp.FillRectangle(r.X1, r.Y1, r.X2, r.Y2, transparent);

                WriteableBmp.DrawRectangle(r.X1, r.Y1, r.X2, r.Y2, color);
            }
            catch (AccessViolationException) { throw; }
        }

        // Raised only after a full pass; a null or empty BarColors returns earlier without raising
        // it.
        BarDrawn?.Invoke(this, new EventArgs());

    }
}
