/*
 * Plain data holders for intensity-area values: a copy of an X, Y and value triple taken from
 * either point type, and containers that group such copies with a native FST pair, a width and
 * height, and an integer start and end pair.
 */
using Arction.Wpf.ChartingMVVM;

internal class IntensityAreasDataWithoutFST
{
    internal double valX;
    internal double valY;
    internal double valValue;

    internal IntensityAreasDataWithoutFST(double x, double y, double value)
    {
        this.valX = x;
        this.valY = y;
        this.valValue = value;
    }

    /// <summary>
    /// Copies the three numbers, so later changes to the source point do not reach this object.
    /// </summary>
    internal IntensityAreasDataWithoutFST(IntensityPoint area)
    {
        this.valX = area.X;
        this.valY = area.Y;
        this.valValue = area.Value;
    }

    internal IntensityAreasDataWithoutFST(Arction.RenderingDefinitions.IntensityRenderingPoint area)
    {
        this.valX = area.X;
        this.valY = area.Y;
        this.valValue = area.Value;
    }
}

internal class NativePartOfIntensityArea
{
    internal FST nativeFST;
    internal int nativeWidth;
    internal int nativeHeight;
    internal IntensityAreasDataWithoutFST RawMinMax;
    internal IntensityAreasDataWithoutFST FST;
    internal bool SetFST;        
}

internal class FST
{
    internal double One;
    internal double Two;
}

internal class IntensityAreaAxisPoints
{
    internal int Start;
    internal int End;
}
