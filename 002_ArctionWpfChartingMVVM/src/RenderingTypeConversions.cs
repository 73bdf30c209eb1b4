/*
 * Extension methods that copy the Arction.RenderingDefinitions point, size and border types into
 * the same-named chart types of this namespace, and back for single points, field by field, and
 * turn a packed ARGB integer into a WPF color.
 */
using Arction.Wpf.ChartingMVVM;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
  internal static class RenderingTypeConversions
  {
    internal static PointFloat ToChartPoint(this Arction.RenderingDefinitions.PointFloat point)
    {
      return new PointFloat(point.X, point.Y);
    }
    internal static Arction.RenderingDefinitions.PointFloat ToRenderingPoint(this PointFloat point)
    {
      return new Arction.RenderingDefinitions.PointFloat(point.X, point.Y);
    }
    internal static PointInt ToChartPointInt(this Arction.RenderingDefinitions.PointInt point)
    {
      return new PointInt(point.X, point.Y);
    }
    internal static SizeInt ToChartSize(this Arction.RenderingDefinitions.SizeInt size)
    {
      return new SizeInt(size.Width, size.Height);
    }
    internal static BorderType ToChartBorderType(this Arction.RenderingDefinitions.BorderType borderType)
    {
      // The cast maps by numeric value, so members match only where both enums give them the same
      // number.
      return (BorderType)borderType;
    }
    internal static PointFloat[] ToChartPoints(this Arction.RenderingDefinitions.PointFloat[] points)
    {
      // An empty input gives an empty array; a null one throws on Length.
      PointFloat[] a = new PointFloat[points.Length];
      for (int i = 0; i < points.Length; i++)
      {
        a[i] = new PointFloat(points[i].X, points[i].Y);
      }
      return a;
    }

    internal static Color ArgbToWpfColor(this int argb)
    {
      // The conversion goes through System.Drawing.Color, which reads the top byte as alpha, then
      // red, green and blue.
      Color color = ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(argb));

      return color;
    }
  }
}
