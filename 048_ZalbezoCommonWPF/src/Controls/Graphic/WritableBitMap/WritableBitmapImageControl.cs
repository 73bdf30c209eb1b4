/*
 * Renders a two-dimensional array of doubles as a grid of colored cells, with rows going down and
 * columns across. Setting ArrayImage runs OnNewImage. It reallocates the cell rectangles and
 * colors when the array shape changes, lays them out, maps every value to a color through ColorMap
 * with the current Min and Max, and flags a redraw. Redraw then fills each cell on a later render
 * frame. Changes to Min, Max and ColorMapType do not recompute the colors, so they show at the
 * next ArrayImage change.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zalbezo.Common.WPF.ColorHelpers;

namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;

public class WritableBitmapImageControl : WritabeBitmapControl
{
    public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
        nameof(Min),
        typeof(double),
        typeof(WritableBitmapImageControl));

    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
        nameof(Max),
        typeof(double),
        typeof(WritableBitmapImageControl));

    public static readonly DependencyProperty ArrayImageProperty = DependencyProperty.Register(
        nameof(ArrayImage),
        typeof(double[,]),
        typeof(WritableBitmapImageControl),
        new FrameworkPropertyMetadata(null, ArrayImageChangedCallback));

    public static readonly DependencyProperty ColorMapTypeProperty = DependencyProperty.Register(
        nameof(ColorMapType),
        typeof(ColorMapType),
        typeof(WritableBitmapImageControl),
        new FrameworkPropertyMetadata(ColorMapType.BlueRedYellow, ColorMapTypeChangedCallback));

    /// <summary>
    /// Replaced whenever ColorMapType changes; the constructor builds it from the default type.
    /// </summary>
    private ColorMap ColorMap { get; set; }

    /// <summary>
    /// Both arrays share the shape of the last array image, or are 1x1 before the first one
    /// arrives.
    /// </summary>
    private Rectangle[,] _rectangles;
    private Color[,] _colors;

    public double Min 
    {
        get => (double)GetValue(MinProperty);
        set => SetValue(MinProperty, value);
    }
    public double Max 
    {
        get => (double)GetValue(MaxProperty);
        set => SetValue(MaxProperty, value);
    }

    public double[,] ArrayImage 
    {
        get => (double[,])GetValue(ArrayImageProperty);
        set => SetValue(ArrayImageProperty, value);
    }
    static void ArrayImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as WritableBitmapImageControl)?.OnNewImage();
    }

    public ColorMapType ColorMapType
    {
        get => (ColorMapType)GetValue(ColorMapTypeProperty);
        set => SetValue(ColorMapTypeProperty, value);
    }
    static void ColorMapTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as WritableBitmapImageControl).ColorMap = new ColorMap((d as WritableBitmapImageControl).ColorMapType);
    }

    /// <summary>
    /// Requires ArrayImage to be non-null and shaped like _colors; OnNewImage calls it after its
    /// shape check.
    /// </summary>
    private void _updateColors()
    {
        var iDim = _colors.GetLength(0);
        var jDim = _colors.GetLength(1);

        for (int i = 0; i < iDim; i++)
        {
            for (int j = 0; j < jDim; j++)
            {
                _colors[i, j] = ColorMap.Map2Color(ArrayImage[i, j], Min, Max);
            }
        }
    }

    public WritableBitmapImageControl()
    {
        // A 1x1 placeholder, so that OnSizeChanged, triggered by the first grid resize, has cells
        // to lay out before any data arrives.
        _rectangles = new [,] { { new Rectangle() } };
        _colors = new Color[,] { { Colors.Yellow } };
        ColorMap = new ColorMap(ColorMapType);
    }

    public void OnNewImage()
    {
        var arrayImage = ArrayImage;
        if (ArrayImage == null) return;
        var iDim = arrayImage.GetLength(0);
        var jDim = arrayImage.GetLength(1);

        // Rectangles are rebuilt only on a shape change; same-shape updates refresh only the
        // colors and keep the existing layout.
        if (_colors.GetLength(0) != iDim || _colors.GetLength(1) != jDim)
        {
            _rectangles = new Rectangle[iDim, jDim];
            for (var i = 0; i < iDim; i++)
            {
                for (var j = 0; j < jDim; j++)
                {
                    _rectangles[i, j] = new Rectangle();
                }
            }
            _colors = new Color[iDim, jDim];
            OnSizeChanged();
        }

        _updateColors();

        InvalidateControl();
    }

    protected override void Redraw()
    {
        // All drawing happens inside one bitmap context, which is released when the using block
        // ends, including on the early return.
        using (WriteableBmp.GetBitmapContext())
        {
            // The yellow background is the whole image when ArrayImage is null.
            WriteableBmp.Clear(Colors.Yellow);
            if (ArrayImage == null) return;
            for (var i = 0; i < _colors.GetLength(0); i++)
            {
                for (var j = 0; j < _colors.GetLength(1); j++)
                {
                    WriteableBmp.FillRectangle(_rectangles[i, j].X1, _rectangles[i, j].Y1, _rectangles[i, j].X2,
                        _rectangles[i, j].Y2, _colors[i, j]);

                    WriteableBmp.DrawRectangle(_rectangles[i, j].X1, _rectangles[i, j].Y1, _rectangles[i, j].X2,
                        _rectangles[i, j].Y2, _colors[i, j]);
                }

            }
        }
    }

    protected override void OnSizeChanged()
    {
        var iDim = _colors.GetLength(0);
        var jDim = _colors.GetLength(1);
        for (var i = 0; i < iDim; i++)
        {
            for (var j = 0; j < jDim; j++)
            {
                // With WidthP 100 and 3 columns the cells span 0-32, 33-65 and 66-99, covering
                // every pixel with widths that differ by at most one; multiplying before dividing
                // keeps rounding errors from accumulating.
                _rectangles[i, j].X1 = (j * WidthP / jDim);
                _rectangles[i, j].X2 = ((j + 1) * WidthP / jDim) - 1;
                _rectangles[i, j].Y1 = (i * HeightP / iDim);
                _rectangles[i, j].Y2 = ((i + 1) * HeightP / iDim) - 1;
            }
        }
    }
}
