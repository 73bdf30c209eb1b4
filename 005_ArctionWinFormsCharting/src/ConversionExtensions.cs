/*
 * Copies points, point arrays and sizes from the RenderingDefinitions types into the same-named
 * chart types field by field, plus one conversion in the other direction for a single float point.
 * BorderType passes through unchanged, and a packed integer becomes a System.Drawing color. Each
 * extension method stands alone, with no shared state.
 */
using System;


namespace Arction.WinForms.Charting
{
    internal static class ConversionExtensions
    {

        // PointFloat
        internal static PointFloat TOLightningChart(this RenderingDefinitions.PointFloat point)
        {
            return new PointFloat(point.X, point.Y);
        }
        internal static RenderingDefinitions.PointFloat TOInternal(this PointFloat point)
        {
            return new RenderingDefinitions.PointFloat(point.X, point.Y);
        }

        // PointInt
        internal static PointInt TOLightningChart(this RenderingDefinitions.PointInt point)
        {
            return new PointInt(point.X, point.Y);
        }

        // Size
        internal static SizeInt TOLightningChart(this RenderingDefinitions.SizeInt size)
        {
            return new SizeInt(size.Width, size.Height);
        }

        // BorderType
        internal static BorderType TOLightningChart(this RenderingDefinitions.BorderType borderType)
        {
            return borderType;
        }

        // PointFloat[]
        internal static PointFloat[] TOLightningChart(this RenderingDefinitions.PointFloat[] points)
        {
            // The result array matches the input length, so an empty array gives an empty one, and
            // a null array throws when its Length is read.
            PointFloat[] retPoints = new PointFloat[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                retPoints[i] = new PointFloat(points[i].X, points[i].Y);
            }
            return retPoints;
        }

        // Color
        internal static System.Drawing.Color TOColor(this Int32 color)
        {
            // FromArgb reads the integer as packed ARGB with alpha in the high byte, so 0xFF0000FF
            // gives opaque blue.
            return System.Drawing.Color.FromArgb(color);
        }

    }
}
