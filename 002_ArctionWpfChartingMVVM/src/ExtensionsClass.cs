/*
 * Translates values between the chart's public types, the rendering layer's RD types,
 * System.Drawing (WinForms) types, WPF types and SharpDX vectors, mostly by copying fields one to
 * one and narrowing double to float or int where the target needs it. A second group computes
 * small pieces of geometry: rectangle corners, padding, centring, squared distances and the
 * nearest point in a list, as well as per-channel colour blends. A third group disposes the
 * contents of lists, arrays and collections and then clears them, and another turns WPF mouse and
 * keyboard input into the chart's device-independent event arguments, converting positions from
 * DIPs to pixels on the way. The methods keep no static state; the only things changed besides
 * their return values are the chart counter, a texture id passed by ref and the collections being
 * disposed.
 */
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using PlatB8G8R8A8 = System.Drawing.Bitmap;
using WpfColor = System.Windows.Media.Color;
using PlatColor = System.Drawing.Color;
using RectangleF2 = System.Drawing.RectangleF;
using Point2 = System.Windows.Point;
using RD = Arction.RenderingDefinitions;

using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Extensions;

namespace Arction.Wpf.ChartingMVVM
{
  /// <summary>
  /// Holds every helper as a static extension method, so callers write conversions fluently on the
  /// source value, for example color.ToWpfColor() or rect.GetCenterPointRD().
  /// </summary>
  public static class ExtensionsClass
  {    
    /// <summary>
    /// Produces a descriptive sentence for each of the eight renderer choices; any value outside
    /// those cases returns "Unknown" instead of throwing, so the method can be used for display
    /// without validation.
    /// </summary>
    public static string ToLongString(this RendererDeviceType rdi)
    {
      switch (rdi)
      {
        case RendererDeviceType.None:          return @"None";
        case RendererDeviceType.Auto:          return @"Allow all algorithms to be tried automatically.";

        case RendererDeviceType.AutoPreferD11: return @"Prefer to use Direct3D 11 hardware renderer(GPU HW)";
        case RendererDeviceType.AutoPreferD9:  return @"Prefer to use Direct3D 9 hardware renderer(GPU HW)";

        case RendererDeviceType.HardwareOnlyD11:  return @"Force use of hardware renderer in Direct3D 11.1(GPU HW)";
        case RendererDeviceType.HardwareOnlyD9:   return @"Force use of hardware renderer in Direct3D 9(GPU HW)";

        case RendererDeviceType.SoftwareOnlyD11: return @"Force use of software renderer in Direct3D 11.1(CPU)";
        case RendererDeviceType.SoftwareOnlyD9:  return @"Force use of software renderer in Direct3D 9(CPU)";
        default:
          return @"Unknown";
      }
    }

    /// <summary>
    /// Compact counterpart of ToLongString with the same case set, so a member added to
    /// RendererDeviceType needs a label in both switches or it shows as "Unknown".
    /// </summary>
    public static string ToShortString(this RendererDeviceType rdi)
    {
      switch (rdi)
      {
        case RendererDeviceType.None:           return @"None";
        case RendererDeviceType.Auto:           return @"Hardware & Software";

        case RendererDeviceType.AutoPreferD11: return @"Prefer D3D11 HW";
        case RendererDeviceType.AutoPreferD9:  return @"Prefer D3D9 HW";

        case RendererDeviceType.HardwareOnlyD11:  return @"D3D11 HW only";
        case RendererDeviceType.HardwareOnlyD9:   return @"D3D9 HW only";        
        
        case RendererDeviceType.SoftwareOnlyD11: return @"D3D11 SW";
        case RendererDeviceType.SoftwareOnlyD9:  return @"D3D9 SW";

        default:
          return @"Unknown";
      }
    }


    /// <summary>
    /// The explicit cast to Bitmap throws InvalidCastException when the image is another Image
    /// subclass such as a Metafile, so only raster bitmaps can be wrapped this way.
    /// </summary>
    internal static RD.IBitmapData ToIBitmapData(this System.Drawing.Image image)
    {
      return new Arction.RenderingEngine.BitmapDataWinForms((PlatB8G8R8A8)image);
    }

    /// <summary>
    /// Linearly blends each ARGB channel on a 0 to 100 scale, not 0 to 1; each step truncates
    /// toward zero, so from R=200 to R=0 at 33 percent gives 200 + (int)(-66.0) = 134, and from R=0
    /// to R=200 at 25 percent gives 50.
    /// </summary>
    public static WpfColor CalculateGradient2(this PlatColor colorFrom, PlatColor colorTo, double positionPercents)
    {
      // Positions at or below 0 and at or above 100 return the end colours directly, which also
      // keeps every interpolated channel inside 0..255 before the byte casts.
      if (positionPercents <= 0.0)
        return colorFrom.ToCurrentPlat();
      if (positionPercents >= 100.0)
        return colorTo.ToCurrentPlat();
      return WpfColor.FromArgb(
        (byte)((int)colorFrom.A + (int)(positionPercents * (double)((int)colorTo.A - (int)colorFrom.A) / 100.0)),
        (byte)((int)colorFrom.R + (int)(positionPercents * (double)((int)colorTo.R - (int)colorFrom.R) / 100.0)),
        (byte)((int)colorFrom.G + (int)(positionPercents * (double)((int)colorTo.G - (int)colorFrom.G) / 100.0)),
        (byte)((int)colorFrom.B + (int)(positionPercents * (double)((int)colorTo.B - (int)colorFrom.B) / 100.0)));
    }

    /// <summary>
    /// Packed-integer version of the same per-channel blend: both colours are split into four
    /// bytes, blended with the formula used by CalculateGradient2, and packed again; the position
    /// is used as given, with no clamping step.
    /// </summary>
    internal static int CalculateGradient(this int colorFrom, int colorTo, double positionPercents)
    {
      int[] numArray1 = colorFrom.ArgbIntToArgbIntArray();
      int[] numArray2 = colorTo.ArgbIntToArgbIntArray();
      // Each slot of numArray2 is read once and then overwritten with the blended value, so the
      // second array doubles as the result buffer.
      for (int index = 0; index < 4; ++index)
        numArray2[index] = numArray1[index] + (int)(positionPercents * (double)(numArray2[index] - numArray1[index]) / 100.0);
      return numArray2.ArgbIntArrayToArgbInt();
    }

    /// <summary>
    /// Splits a packed 32-bit colour into its four bytes, lowest byte first; for a value packed as
    /// 0xAARRGGBB (the layout of Color.ToArgb) that yields B, G, R, A, for example 0x80FF4020 gives
    /// [32, 64, 255, 128].
    /// </summary>
    internal static int[] ArgbIntToArgbIntArray(this int colorArgb)
    {
      return new int[4]
      {
        (int) (byte) colorArgb,
        (int) (byte) (colorArgb >> 8),
        (int) (byte) (colorArgb >> 16),
        (int) (byte) (colorArgb >> 24)
      };
    }

    /// <summary>
    /// Inverse of ArgbIntToArgbIntArray; entries are ORed into place without masking, so each is
    /// expected to be in 0..255, and a last entry of 128 or more produces a negative int, as [32,
    /// 64, 255, 128] gives 0x80FF4020.
    /// </summary>
    internal static int ArgbIntArrayToArgbInt(this int[] colorArgbArray)
    {
      // Any length other than four is rejected before indexing, so an empty array fails with
      // ArgumentException rather than IndexOutOfRangeException.
      if (colorArgbArray.Length != 4)
        throw new ArgumentException(@"Color array must have 4 items");
      return colorArgbArray[0] | colorArgbArray[1] << 8 | colorArgbArray[2] << 16 | colorArgbArray[3] << 24;
    }
    
    /// <summary>
    /// Size here is System.Windows.Size; the integer width and height widen to double with no loss.
    /// </summary>
    public static Size ToPlatSize(this SizeInt size)        { return new Size(size.Width, size.Height); }

    public static Size ToWpfSize(this System.Drawing.Size size)     { return new Size(size.Width, size.Height); }
    public static Size ToWpfSize(this SizeInt size)          { return new Size(size.Width, size.Height); }
    /// <summary>
    /// The double width and height are truncated toward zero, so a size of 10.9 by 4.2 becomes 10
    /// by 4.
    /// </summary>
    public static System.Drawing.Size ToWinFormsSize(this Size size) { return new System.Drawing.Size((int)size.Width, (int)size.Height); }

    /// <summary>
    /// Same truncation as ToWinFormsSize, but producing the chart's SizeInt.
    /// </summary>
    public static SizeInt ToSizeInt(this System.Windows.Size size)      { return new SizeInt((int)size.Width, (int)size.Height); }

    /// <summary>
    /// Copies the four channels unchanged, so alpha and colour bytes are identical in the WPF
    /// result.
    /// </summary>
    public static WpfColor ToWpfColor(this PlatColor color)
    {
      return WpfColor.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// The two ToCurrentPlat overloads let code ask for a WPF colour from either colour type; the
    /// WPF overload returns its argument untouched, and CalculateGradient2 uses the System.Drawing
    /// overload for its end colours.
    /// </summary>
    public static WpfColor ToCurrentPlat (this WpfColor  color) { return color; }
    public static WpfColor ToCurrentPlat(this PlatColor color) { return color.ToWpfColor(); }

    /// <summary>
    /// Straight channel copy into the rendering layer's colour type, alpha first as in the
    /// constructor order.
    /// </summary>
    internal static RD.ColorRD ToColorRD(this PlatColor color)
    {
      return new RD.ColorRD(color.A, color.R, color.G, color.B);

    }
    /// <summary>
    /// Each component is truncated separately, so X 1.7 with width 2.7 becomes X 1 with width 2;
    /// the right edge moves from 4.4 to 3 rather than to a rounded 4.
    /// </summary>
    internal static System.Drawing.Rectangle ToRectangle(this RD.RectangleRD rectangle)
    {
      return new System.Drawing.Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height);
    }

    /// <summary>
    /// Copies the float rectangle fields one to one into the rendering rectangle.
    /// </summary>
    internal static RD.RectangleRD ToRectangleRD(this RectangleF2 rectangle)
    {
      return new RD.RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// These one-line colour conversions copy A, R, G and B unchanged between the WPF,
    /// System.Drawing and RD colour types.
    /// </summary>
    public static PlatColor ToWinFormsColor(this WpfColor color) { return PlatColor.FromArgb(color.A, color.R, color.G, color.B); }
    public static PlatColor ToWinFormsColor(this RD.ColorRD color) { return PlatColor.FromArgb(color.A, color.R, color.G, color.B); }
    internal static RD.ColorRD ToColorRD(this WpfColor color) { return RD.ColorRD.FromArgb(color.A, color.R, color.G, color.B); }
    internal static WpfColor ToPublicColor(this RD.ColorRD color) { return WpfColor.FromArgb(color.A, color.R, color.G, color.B); }

    /// <summary>
    /// Identity overload so code holding a System.Drawing colour can call ToWinFormsColor without
    /// checking its type first.
    /// </summary>
    public static PlatColor ToWinFormsColor(this PlatColor color) { return color; }
    public static WpfColor ToPublicColor(this PlatColor color) { return WpfColor.FromArgb(color.A, color.R, color.G, color.B); }
    /// <summary>
    /// Packs through System.Drawing's ToArgb, so the int has alpha in the top byte and blue in the
    /// lowest, matching what ArgbIntToArgbIntArray expects.
    /// </summary>
    internal static int ToPublicColorArgb(this System.Windows.Media.Color color) { return color.ToWinFormsColor().ToArgb(); }

    /// <summary>
    /// Narrows the double coordinates to float, which keeps only about seven significant digits.
    /// </summary>
    internal static RD.PointFloat ToPointRD(this CoordXY coord) { return new RD.PointFloat((float)coord.X, (float)coord.Y); }

    /// <summary>
    /// Identity overload so callers can request ToColorRD on a value that is already an RD colour.
    /// </summary>
    internal static RD.ColorRD ToColorRD(this RD.ColorRD colorRD)
    {
      return colorRD;
    }

    #region Array Extensions

    /// <summary>
    /// Gets the number of values contained in an <see cref="System.Array"/> <br/>
    /// as an <see cref="Int32"/>.
    /// </summary>
    public static int GetItemCount(this Array array)
    {
      // Returns the total element count of the array (all dimensions); calling it on a null
      // reference throws NullReferenceException.
      return array.Length;
    }

    /// <summary>
    /// Copies a number of elements from the source <see cref="Array"/> to the destination <see cref="Array"/>.
    /// </summary>
    /// <param name="array">The source of the copy.</param>
    /// <param name="destination">The destination of the copy.</param>
    /// <param name="length">The number of elements to copy.</param>
    public static void CopyItems(this Array array, Array destination, int length)
    {
      // Array.Copy copies the first length elements from index 0 of the source to index 0 of the
      // destination, and throws ArgumentException when either array has fewer than length
      // elements.
      Array.Copy(array, destination, length);
    }

    #endregion Array Extensions

    /// <summary>
    /// Narrows both double coordinates to float.
    /// </summary>
    internal static PointFloat ToPointFloat(this PointDouble coordXY)
    {
      return new PointFloat((float)coordXY.X, (float)coordXY.Y);
    }

    /// <summary>
    /// Copies the rendering point into the public float point without conversion.
    /// </summary>
    internal static PointFloat ToPointFloat(this RD.PointFloat pointRD)
    {
      return new PointFloat(pointRD.X, pointRD.Y);
    }

    /// <summary>
    /// Copies the public float point into the rendering point without conversion.
    /// </summary>
    internal static RD.PointFloat ToPointRD(this PointFloat pointFloat)
    {
      return new RD.PointFloat(pointFloat.X, pointFloat.Y);
    }

    /// <summary>
    /// Converts each axis separately through the shared DPI helper, passing true for X and false
    /// for Y so each axis goes through its own branch of that helper.
    /// </summary>
    internal static RD.PointFloat PxToDip(this RD.PointFloat pointRD)
    {
      return new RD.PointFloat(
                         Extensions.Extensions.PxToDip(pointRD.X, true),
                         Extensions.Extensions.PxToDip(pointRD.Y, false)
                        );
    }

    /// <summary>
    /// Inverse of PxToDip with the same per-axis flags, turning DIPs back into pixels.
    /// </summary>
    internal static RD.PointFloat DipToPx(this RD.PointFloat pointRD)
    {
      return new RD.PointFloat(
                         Extensions.Extensions.DipToPx(pointRD.X, true),
                         Extensions.Extensions.DipToPx(pointRD.Y, false)
                        );
    }

    /// <summary>
    /// Copies width and height unchanged into the public size type.
    /// </summary>
    internal static SizeFloat ToSizeFloat(this RD.SizeFloat size)
    {
      return new SizeFloat(size.Width, size.Height);
    }

    /// <summary>
    /// Encodes modifier keys as mouse button flags: Alt sets Middle, Control sets Right, Shift sets
    /// Left and Windows sets XButton2; flags combine, so Ctrl+Shift gives Right|Left, and no
    /// modifiers gives None.
    /// </summary>
    internal static MouseButtons ToMouseButtons(this ModifierKeys modifierKeys)
    {
      MouseButtons winFormMouseButton = MouseButtons.None;

      if (modifierKeys.HasFlag(ModifierKeys.Alt))
        winFormMouseButton |= MouseButtons.Middle;

      if (modifierKeys.HasFlag(ModifierKeys.Control))
        winFormMouseButton |= MouseButtons.Right;

      if (modifierKeys.HasFlag(ModifierKeys.Shift))
        winFormMouseButton |= MouseButtons.Left;

      if (modifierKeys.HasFlag(ModifierKeys.Windows))
        winFormMouseButton |= MouseButtons.XButton2;

      return winFormMouseButton;
    }

    /// <summary>
    /// Translates only the listed WPF keys into WinForms Keys; every other key returns Keys.None,
    /// so an unsupported key and no key look the same to the caller.
    /// </summary>
    internal static Keys ToKeys(this Key modifierKeys)
    {
      switch (modifierKeys)
      {
        case Key.G: return Keys.G;
        case Key.X: return Keys.X;
        case Key.Y: return Keys.Y;
        case Key.Left: return Keys.Left;
        case Key.Right: return Keys.Right;
        case Key.Next: return Keys.Next;
        case Key.Prior: return Keys.Prior;
        case Key.Up: return Keys.Up;
        case Key.Down: return Keys.Down;

        // Left and right Alt, Ctrl and Shift collapse to the same WinForms modifier value, so the
        // side of the key is lost.
        case Key.LeftAlt: return Keys.Alt;
        case Key.LeftCtrl: return Keys.Control;
        case Key.LeftShift: return Keys.Shift;

        case Key.RightAlt: return Keys.Alt;
        case Key.RightCtrl: return Keys.Control;
        case Key.RightShift: return Keys.Shift;

        case Key.F1: return Keys.F1;
        case Key.F2: return Keys.F2;
        case Key.F3: return Keys.F3;
        case Key.F4: return Keys.F4;
        case Key.F5: return Keys.F5;
        case Key.F6: return Keys.F6;
        case Key.F7: return Keys.F7;
        case Key.F8: return Keys.F8;
        case Key.F9: return Keys.F9;
        case Key.F10: return Keys.F10;
        case Key.F11: return Keys.F11;
        case Key.F12: return Keys.F12;
        // WPF reports Key.System for keys pressed while Alt is held or for F10; it is mapped to
        // Keys.Menu, the WinForms code for the Alt key.
        case Key.System: return Keys.Menu;
      }

      return Keys.None;
    }

    /// <summary>
    /// Lists the corners in the order left-top, right-top, right-bottom, left-bottom, which in
    /// screen coordinates with Y growing down runs clockwise; with bCloseGap the array has five
    /// entries so the closing edge is drawn as its own segment.
    /// </summary>
    internal static RD.PointFloat[] ToPointRDArray(this RD.RectangleRD rectangleRDD, bool bCloseGap = false)
    {
      var pointsRD = new RD.PointFloat[bCloseGap ? 5 : 4];

      pointsRD[0] = new RD.PointFloat(rectangleRDD.Left, rectangleRDD.Top);
      pointsRD[1] = new RD.PointFloat(rectangleRDD.Right, rectangleRDD.Top);
      pointsRD[2] = new RD.PointFloat(rectangleRDD.Right, rectangleRDD.Bottom);
      pointsRD[3] = new RD.PointFloat(rectangleRDD.Left, rectangleRDD.Bottom);

      if (bCloseGap) // We prepare segments lines for drawing lines with gaps. Otherwise Sharp.Dx gap is created between point[3] to point[0]
        pointsRD[4] = pointsRD[0];

      return pointsRD;
    }

    /// <summary>Get the PointRD of the Left/Top of the rectangle</summary>
    internal static RD.PointFloat ToPointRD_LT(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.X, rectangleRDD.Y);
    }

    /// <summary>Get the PointRD of the Right/Top of the rectangle</summary>
    internal static RD.PointFloat ToPointRD_RT(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.Right, rectangleRDD.Top);
    }

    /// <summary>Get the PointRD of the Right/Bottom of the rectangle</summary>
    internal static RD.PointFloat ToPointRD_RB(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.Right, rectangleRDD.Bottom);
    }

    /// <summary>Get the PointRD of the Left/Bottom of the rectangle</summary>
    internal static RD.PointFloat ToPointRD_LB(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.X, rectangleRDD.Bottom);
    }

    /// <summary>
    /// Returns the rectangle's X and Y as its left-top corner.
    /// </summary>
    internal static RD.PointFloat ToPointRD_LT(this RectangleXYF rectangleXYF)
    {
      return new RD.PointFloat(rectangleXYF.X, rectangleXYF.Y);
    }

    /// <summary>
    /// Computes the far corner from origin plus size, so a rectangle at (2, 3) sized 4 by 5 gives
    /// (6, 8).
    /// </summary>
    internal static RD.PointFloat ToPointRD_RB(this RectangleXYF rectangleXYF)
    {
      return new RD.PointFloat(rectangleXYF.X + rectangleXYF.Width, rectangleXYF.Y + rectangleXYF.Height);
    }

    /// <summary>
    /// MathRoutines.AbsRectangleBoundaries adjusts the parameter through ref, and the adjusted
    /// value is what gets returned.
    /// </summary>
    internal static RD.RectangleRD AbsRectangleRD(this RD.RectangleRD rectangleRDD)
    {
      MathRoutines.AbsRectangleBoundaries(ref rectangleRDD);
      return rectangleRDD;
    }

    /// <summary>
    /// Packs width and height into a point type rather than a size type, so the result can join
    /// point arithmetic directly.
    /// </summary>
    internal static RD.PointFloat GetSizeRD(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.Width, rectangleRDD.Height);
    }

    internal static RD.PointFloat GetSizeRD(this RectangleXYF rectangleXYF)
    {
      return new RD.PointFloat(rectangleXYF.Width, rectangleXYF.Height);
    }

    /// <summary>
    /// Float division, so odd sizes keep their fraction: a 7 by 3 rectangle gives (3.5, 1.5).
    /// </summary>
    internal static RD.PointFloat GetHalfSizeRD(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat(rectangleRDD.Width / 2, rectangleRDD.Height / 2);
    }

    /// <summary>
    /// Centre is origin plus half the size: Left 10, Top 20, width 40, height 10 gives (30, 25).
    /// </summary>
    internal static RD.PointFloat GetCenterPointRD(this RD.RectangleRD rectangleRDD)
    {
      return new RD.PointFloat((rectangleRDD.Width / 2) + rectangleRDD.Left, (rectangleRDD.Height / 2) + rectangleRDD.Top);
    }

    /// <summary>
    /// Squared Euclidean distance without the square root, which orders points the same way as true
    /// distance at lower cost; from (1, 2) to (4, 6) gives 9 + 16 = 25.
    /// </summary>
    public static double DistanceSquareTo(this PointFloat from, PointFloat dest)
    {
      return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
    }

    /// <summary>
    /// Same formula with a rendering point as the target, so mixed public and RD points can be
    /// compared without converting first.
    /// </summary>
    public static double DistanceSquareTo(this PointFloat from, RD.PointFloat dest)
    {
      return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
    }

    /// <summary>
    /// Multiplies in float before widening to double, so for large coordinates the result can
    /// differ slightly from the Math.Pow overloads, which square in double.
    /// </summary>
    internal static double DistanceSquareTo(this RD.PointFloat from, RD.PointFloat dest)
    {
      return (dest.X - from.X) * (dest.X - from.X) + (dest.Y - from.Y) * (dest.Y - from.Y);
    }

    /// <summary>
    /// Insets every side by padding: a rectangle at (0, 0) sized 100 by 50 with padding 5 becomes
    /// (5, 5) sized 90 by 40. For a non-negative width, padding minus half the width never exceeds
    /// padding, so Max picks padding; padding above half the size yields a negative size, as 8 by 8
    /// with padding 5 becomes -2 by -2.
    /// </summary>
    internal static RD.RectangleRD GetPaddedRectangleRD(this RD.RectangleRD rectangle, double padding)
    {
      var paddedWidth  = (float)Math.Max(padding, padding - (rectangle.Width  / 2f));
      var paddedHeight = (float)Math.Max(padding, padding - (rectangle.Height / 2f));

      return new RD.RectangleRD(rectangle.X + paddedWidth, rectangle.Y + paddedHeight, rectangle.Width - 2 * paddedWidth, rectangle.Height - 2 * paddedHeight);
    }

    /// <summary>
    /// Per-axis variant: padding.X is removed from the left and the right, padding.Y from the top
    /// and the bottom, with the same Max rule as the scalar overload.
    /// </summary>
    internal static RD.RectangleRD GetPaddedRectangleRD(this RD.RectangleRD rectangle, RD.PointFloat padding)
    {
      var paddedWidth = (float)Math.Max(padding.X, padding.X - (rectangle.Width / 2));
      var paddedHeight = (float)Math.Max(padding.Y, padding.Y - (rectangle.Height / 2));

      return new RD.RectangleRD(rectangle.X + paddedWidth, rectangle.Y + paddedHeight, rectangle.Width - 2 * paddedWidth, rectangle.Height - 2 * paddedHeight);
    }

    /// <summary>
    /// Moves the rectangle so its centre falls on v while keeping its size: a 10 by 4 rectangle
    /// centred on (50, 20) gets X 45 and Y 18.
    /// </summary>
    internal static RD.RectangleRD CentralizeVertexToExactCenterBy(this RD.RectangleRD rect, RD.PointFloat v)
    {
      RD.PointFloat rectHalfSize = rect.GetHalfSizeRD();
      RD.PointFloat newLocation = v - rectHalfSize;

      rect.X = newLocation.X;
      rect.Y = newLocation.Y;

      return rect;
    }

    /// <summary>
    /// ToPointF and ToPointFloatRD copy coordinates between the public and rendering float points;
    /// ToPublicPoint and ToRenderingPoint below are named aliases that forward to them.
    /// </summary>
    internal static PointFloat ToPointF(this RD.PointFloat point)
    {
      return new PointFloat(point.X, point.Y);
    }

    internal static RD.PointFloat ToPointFloatRD(this PointFloat point)
    {
      return new RD.PointFloat(point.X, point.Y);
    }

    internal static RD.PointFloat ToPointRD(this PointDouble point)
    {
      return new RD.PointFloat((float)point.X, (float)point.Y);
    }

    internal static PointFloat ToPublicPoint(this RD.PointFloat point)
    {
      return point.ToPointF();
    }

    internal static RD.PointFloat ToRenderingPoint(this PointFloat point)
    {
      return point.ToPointFloatRD();
    }

    /// <summary>
    /// Builds a new array of the same length, so an empty input gives an empty result and a null
    /// input throws NullReferenceException.
    /// </summary>
    internal static RD.PointFloat[] ToPointsRD(this PointFloat[] points)
    {
      var pointsRD = new RD.PointFloat[points.Length];
      for (int i = 0; i < points.Length; i++)
        pointsRD[i] = points[i].ToRenderingPoint();
      return pointsRD;
    }

    /// <summary>
    /// Non-generic variant: each element is read with GetValue and cast to PointFloat, which throws
    /// InvalidCastException for any other element type, and GetValue(int) throws ArgumentException
    /// on a multi-dimensional array.
    /// </summary>
    internal static RD.PointFloat[] ToPointsRD(this Array points)
    {
      var pointsRD = new RD.PointFloat[points.Length];
      for (var i = 0; i < points.Length; i++)
        pointsRD[i] = ((PointFloat)(points.GetValue(i))).ToRenderingPoint();
      return pointsRD;
    }

    /// <summary>
    /// The RectangleRDD and PointDouble2D helpers from here on mirror the float ones above in
    /// double precision, with no narrowing casts.
    /// </summary>
    internal static RD.PointDouble2D ToPointDouble2D(this RD.RectangleRDD rectangleRDD)
    {
      return new RD.PointDouble2D(rectangleRDD.X, rectangleRDD.Y);
    }

    /// <summary>
    /// Far corner read from the rectangle's Right and Bottom properties.
    /// </summary>
    internal static RD.PointDouble2D ToPointRD_RB(this RD.RectangleRDD rectangleRDD)
    {
      return new RD.PointDouble2D(rectangleRDD.Right, rectangleRDD.Bottom);
    }

    internal static RD.PointDouble2D ToPointDouble2D(this RectangleXYF rectangleXYF)
    {
      return new RD.PointDouble2D(rectangleXYF.X, rectangleXYF.Y);
    }

    /// <summary>
    /// Far corner computed as origin plus size, as in the float ToPointRD_RB for RectangleXYF, but
    /// returned as a double point.
    /// </summary>
    internal static RD.PointDouble2D ToPointRDD_RB(this RectangleXYF rectangleXYF)
    {
      return new RD.PointDouble2D(rectangleXYF.X + rectangleXYF.Width, rectangleXYF.Y + rectangleXYF.Height);
    }

    internal static RD.PointDouble2D GetSizeRDD(this RD.RectangleRDD rectangleRDD)
    {
      return new RD.PointDouble2D(rectangleRDD.Width, rectangleRDD.Height);
    }

    internal static RD.PointDouble2D GetSizeRDD(this RectangleXYF rectangleXYF)
    {
      return new RD.PointDouble2D(rectangleXYF.Width, rectangleXYF.Height);
    }

    /// <summary>
    /// Double division, so a 7 by 3 rectangle gives (3.5, 1.5) exactly.
    /// </summary>
    internal static RD.PointDouble2D GetHalfSizeRDD(this RD.RectangleRDD rectangleRDD)
    {
      return new RD.PointDouble2D(rectangleRDD.Width / 2, rectangleRDD.Height / 2);
    }

    /// <summary>
    /// Centre is origin plus half the size, the same arithmetic as GetCenterPointRD but in double.
    /// </summary>
    internal static RD.PointDouble2D GetCenterPointRDD(this RD.RectangleRDD rectangleRDD)
    {
      return new RD.PointDouble2D((rectangleRDD.Width / 2) + rectangleRDD.Left, (rectangleRDD.Height / 2) + rectangleRDD.Top);
    }

    /// <summary>
    /// Squared distance between two public double points; from (0, 0) to (3, 4) gives 25.
    /// </summary>
    public static double DistanceSquareTo(this PointDouble2D from, PointDouble2D dest)
    {
      return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
    }

    public static double DistanceSquareTo(this PointDouble2D from, RD.PointDouble2D dest)
    {
      return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
    }

    /// <summary>
    /// Squares by multiplication; the result matches the Math.Pow overloads apart from rounding.
    /// </summary>
    internal static double DistanceSquareTo(this RD.PointDouble2D from, RD.PointDouble2D dest)
    {
      return (dest.X - from.X) * (dest.X - from.X) + (dest.Y - from.Y) * (dest.Y - from.Y);
    }

    /// <summary>
    /// Double version of the inset: a rectangle at (0, 0) sized 100 by 50 with padding 5 becomes
    /// (5, 5) sized 90 by 40, and padding above half the size yields a negative size.
    /// </summary>
    internal static RD.RectangleRDD GetPaddedRectangleRD(this RD.RectangleRDD rectangle, double padding)
    {
      var paddedWidth =  Math.Max(padding, padding - (rectangle.Width / 2));
      var paddedHeight = Math.Max(padding, padding - (rectangle.Height / 2));

      return new RD.RectangleRDD(rectangle.X + paddedWidth, rectangle.Y + paddedHeight, rectangle.Width - 2 * paddedWidth, rectangle.Height - 2 * paddedHeight);
    }

    /// <summary>
    /// Per-axis double inset, X padding for the left and right sides and Y padding for the top and
    /// bottom.
    /// </summary>
    internal static RD.RectangleRDD GetPaddedRectangleRD(this RD.RectangleRDD rectangle, RD.PointDouble2D padding)
    {
      var paddedWidth =  Math.Max(padding.X, padding.X - (rectangle.Width / 2));
      var paddedHeight = Math.Max(padding.Y, padding.Y - (rectangle.Height / 2));

      return new RD.RectangleRDD(rectangle.X + paddedWidth, rectangle.Y + paddedHeight, rectangle.Width - 2 * paddedWidth, rectangle.Height - 2 * paddedHeight);
    }
    
    /// <summary>
    /// Double version of the centring: the new origin is v minus half the size, so a 10 by 4
    /// rectangle centred on (50, 20) starts at (45, 18).
    /// </summary>
    internal static RD.RectangleRDD CentralizeVertexToExactCenterBy(this RD.RectangleRDD rect, RD.PointDouble2D v)
    {
      RD.PointDouble2D rectHalfSize = rect.GetHalfSizeRDD();
      RD.PointDouble2D newLocation = v - rectHalfSize;
      rect.X = newLocation.X;
      rect.Y = newLocation.Y;
      return rect;
    }


    /// <summary>
    /// ToPointDouble2D and ToPointRDD copy coordinates between the public and rendering double
    /// points; ToPublicPoint and ToRenderingPoint forward to them.
    /// </summary>
    internal static PointDouble2D ToPointDouble2D(this RD.PointDouble2D point)
    {
      return new PointDouble2D(point.X, point.Y);
    }

    internal static RD.PointDouble2D ToPointRDD(this PointDouble2D point)
    {
      return new RD.PointDouble2D(point.X, point.Y);
    }

    internal static PointDouble2D ToPublicPoint(this RD.PointDouble2D point)
    {
      return point.ToPointDouble2D();
    }

    internal static RD.PointDouble2D ToRenderingPoint(this PointDouble2D point)
    {
      return point.ToPointRDD();
    }


    /// <summary>
    /// Element-by-element conversion into a new array of the same length; null input throws
    /// NullReferenceException.
    /// </summary>
    internal static RD.PointDouble2D[] ToPointsRDD(this PointDouble2D[] points)
    {
      var pointsRDD = new RD.PointDouble2D[points.Length];
      for (int i = 0; i < points.Length; i++)
        pointsRDD[i] = points[i].ToRenderingPoint();
      return pointsRDD;
    }

    /// <summary>
    /// Copies integer coordinates from the rendering point type to the public one.
    /// </summary>
    internal static PointInt ToPointInt(this RD.PointInt pointInt)
    {
      return new PointInt(pointInt.X, pointInt.Y);
    }

    /// <summary>
    /// Copies integer width and height from the rendering size type to the public one.
    /// </summary>
    internal static SizeInt ToSizeInt(this RD.SizeInt sizeInt)
    {
      return new SizeInt(sizeInt.Width, sizeInt.Height);
    }

    /// <summary>
    /// Disposes every IDisposable element and, for elements that are object arrays, the IDisposable
    /// entries inside them, looking one level deep only; null entries and other objects are
    /// skipped, and a null list is ignored.
    /// </summary>
    internal static void DisposeAllObjects(this List<object> objects)
    {
      if (objects == null)
        return;

      for (int i = 0; i < objects.Count; i++)
      {
        var o = objects[i];
        if (o is IDisposable)
        {
          (o as IDisposable).Dispose();
        }
        else if (o is object[])
        {
          foreach (var o2 in o as object[])
          {
            if (o2 is IDisposable)
            {
              (o2 as IDisposable).Dispose();
            }
          }
        }
      }

      // The list is emptied after disposal so it holds no references to disposed objects and a
      // second call finds nothing to dispose again.
      objects.Clear();
    }

    /// <summary>
    /// T is only required to be Freezable, which does not implement IDisposable, so every element
    /// must implement it at run time or the cast throws InvalidCastException; an empty collection
    /// returns early without calling Clear.
    /// </summary>
    internal static void DisposeAllObjects<T>(this ChildObjectCollection<T> objects) where T : Freezable
    {
      if (objects == null || objects.Count == 0)
        return;

      foreach (var o in objects)
      {
        ((IDisposable)o).Dispose();
      }

      objects.Clear();
    }

    /// <summary>
    /// Because T is IDisposable, the as-cast yields null only for null entries, which are skipped;
    /// the list is cleared afterwards.
    /// </summary>
    internal static void DisposeAllObjects<T>(this List<T> objects) where T : IDisposable
    {
      if (objects == null)
        return;

      foreach (var i in objects)
      {
        var o = i as IDisposable;
        if (o != null)
        {
          o.Dispose();
        }
      }

      objects.Clear();
    }

    /// <summary>
    /// Disposal runs over an array copy taken first, which binds to the IEnumerable overload, so a
    /// Dispose that changes the list does not disturb the enumeration; the list is cleared once all
    /// items are disposed.
    /// </summary>
    internal static void DisposeAllObjectsAndClear<T>(this List<T> objects) where T : IDisposable
    {
      if (objects == null)
        return;

      var v = objects.ToArray();
      DisposeAllObjects(v);
      objects.Clear();
    }

    /// <summary>
    /// Disposes each non-null element but leaves the sequence untouched, since IEnumerable offers
    /// no way to remove items.
    /// </summary>
    internal static void DisposeAllObjects<T>(this IEnumerable<T> objects) where T : IDisposable
    {
      if (objects == null)
        return;

      foreach (var i in objects)
      {
        var o = i as IDisposable;
        if (o != null)
        {
          o.Dispose();
        }
      }
    }

    /// <summary>
    /// Builds a square of side size centred on the point: (10, 10) with size 4 gives a rectangle at
    /// (8, 8) sized 4 by 4.
    /// </summary>
    internal static RD.RectangleRD CreateFromPoint(this RD.PointFloat point, float size)
    {
      var halfSize = size / 2;
      return new RD.RectangleRD(point.X - halfSize, point.Y - halfSize, size, size);
    }

    /// <summary>
    /// The three GetCirclePerimeterPointList overloads forward to MathRoutines with the receiver
    /// rectangle moved to another parameter position, so the argument order differs from the
    /// extension call.
    /// </summary>
    internal static List<RD.PointFloat> GetCirclePerimeterPointList(this RD.RectangleRD rectangle, RD.PointFloat centralPoint, double angleStep)
    {
      return MathRoutines.GetCirclePerimeterPointList(centralPoint, angleStep, rectangle);
    }

    internal static List<RD.PointFloat> GetCirclePerimeterPointList(this RD.RectangleRD rectangle, RD.PointFloat centralPoint, double angleStep, double angleStart, double angleEnd)
    {
      return MathRoutines.GetCirclePerimeterPointList(centralPoint, angleStep, rectangle, angleStart, angleEnd);
    }

    internal static List<RD.PointFloat> GetCirclePerimeterPointList(this RD.RectangleRD rectangle, RD.PointFloat centralPoint, RD.PointFloat pointOnCircle)
    {
      return MathRoutines.GetCirclePerimeterPointList(rectangle, centralPoint, pointOnCircle);
    }

    /// <summary>
    /// Linear scan that keeps the first point with the smallest DistanceCbSquareTo value; the
    /// strict comparison means ties keep the earlier point, and an empty list returns the query
    /// point itself.
    /// </summary>
    internal static RD.PointFloat PointInPointListWithShortestDistance(this List<RD.PointFloat> points, RD.PointFloat point)
    {
      var count = points.Count;
      var closestPoint = point;
      if (count > 0)
      {
        closestPoint = points[0];
        var closestDist = point.DistanceCbSquareTo(closestPoint);

        for (var ix = 1; ix < count; ix++)
        {
          var dist = point.DistanceCbSquareTo(points[ix]);
          if (dist < closestDist)
          {
            closestDist = dist;
            closestPoint = points[ix];
          }
        }
      }
      return closestPoint;
    }

    /// <summary>
    /// SharpDX vectors are structs, so the parameter is a copy: the method normalizes that copy and
    /// returns it, leaving the caller's vector as it was.
    /// </summary>
    internal static Vector3 Normalize(this Vector3 v)
    {
      v.Normalize();
      return v;
    }    

    internal static Vector4 Normalize(this Vector4 v)
    {
      v.Normalize();
      return v;
    }

    /// <summary>
    /// The explicit cast keeps X, Y and Z and drops W, then the result is normalized, so callers
    /// receive a direction rather than the raw coordinates: (3, 0, 4, 1) becomes (0.6, 0, 0.8).
    /// </summary>
    internal static Vector3 ToVector3(this Vector4 v)
    {
      Vector3 v3 = (Vector3)v;
      v3.Normalize();
      return v3;
    }

    /// <summary>
    /// Treats the MathRoutines.GetAngle result as radians and converts it to degrees.
    /// </summary>
    internal static double GetAngleDegrees(this Vector3 v1, Vector3 v2)
    {
      return Extensions.Extensions.RadToDeg(MathRoutines.GetAngle(v1, v2));
    }       

    /// <summary>
    /// The angle and direction helpers that follow forward unchanged to MathRoutines, adding only
    /// extension-call syntax.
    /// </summary>
    internal static double GetAngle(this Vector3 v1, Vector3 v2)
    {
      return MathRoutines.GetAngle(v1, v2);
    }      

    internal static bool EqualsDirection(this Vector3 v1, Vector3 v2)
    {
      return MathRoutines.EqualsDirection(v1, v2);
    }    

    internal static Vector3 Reverse(this Vector3 v, Vector3 n)
    {      
      return MathRoutines.Reverse(v, n);
    }    

    /// <summary>
    /// Reports whether the chart reference is non-null.
    /// </summary>
    internal static bool IsValidForGraphics(this LightningChart chart, bool bIncludePlatChartNo = false)
    {
      return chart != null;
    }

    /// <summary>
    /// Null-tolerant dispose: extension methods can be called on a null reference, so a null object
    /// is simply ignored.
    /// </summary>
    internal static void DisposeAndNull(this IDisposable obj)
    {
      if (obj != null)
      {
        obj.Dispose();
      }
    }

    /// <summary>
    /// Both LinePattern conversions cast by underlying numeric value, so the public and rendering
    /// enums must keep identical values for each member.
    /// </summary>
    internal static RD.LinePattern ToRenderingLinePattern(this LinePattern linePattern)
    {
      return (RD.LinePattern)linePattern;
    }
    
    internal static LinePattern ToLinePattern(this RD.LinePattern linePattern)
    {
      return (LinePattern)linePattern;
    }

    /// <summary>
    /// Returns 0 for A2 and 1 for every other value.
    /// </summary>
    internal static int ToInt(this Enum_PixelConnectingAlgorithm algorithm)
    {
      return (algorithm != Enum_PixelConnectingAlgorithm.A2) ? 1 : 0;
    }
    
    /// <summary>
    /// Returns 0 for A1 and 1 for every other value.
    /// </summary>
    internal static int ToIndex(this Enum_PixelConnectingAlgorithm algorithm)
    {
      return (algorithm != Enum_PixelConnectingAlgorithm.A1) ? 1 : 0;
    }
    
    /// <summary>
    /// Returns A1 for A2 and A2 for every other value.
    /// </summary>
    internal static Enum_PixelConnectingAlgorithm other(this Enum_PixelConnectingAlgorithm algorithm)
    {
      return algorithm != Enum_PixelConnectingAlgorithm.A2 ? Enum_PixelConnectingAlgorithm.A2 : Enum_PixelConnectingAlgorithm.A1;
    }   
   
    /// <summary>
    /// Integer coordinates convert implicitly to float, which is exact for magnitudes up to 2 to
    /// the 24th.
    /// </summary>
    internal static RD.PointFloat ToPointRD(this PointIntXY coordXY)
    {
      return new RD.PointFloat(coordXY.X, coordXY.Y);
    }    

    /// <summary>
    /// Raises the chart's m_iChartNo by one; a null chart is ignored.
    /// </summary>
    internal static void IncreaseChartNo(this LightningChart chart)
    {
      if (chart != null)
        chart.m_iChartNo++;
    }

    /// <summary>
    /// Lowers the chart's m_iChartNo by one; a null chart is ignored.
    /// </summary>
    internal static void DecreaseChartNo(this LightningChart chart)
    {
      if (chart != null)
        chart.m_iChartNo--;
    }

    /// <summary>
    /// Linear search using itemCompare.Equals rather than CompareTo; null entries in items do not
    /// match, and a null itemCompare of a reference type throws NullReferenceException.
    /// </summary>
    internal static bool ContainsItem<T>(this T[] items, T itemCompare) where T : IComparable
    {
      foreach (var item in items)
      {
        if (itemCompare.Equals(item))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Releases the texture through the chart's renderer only when the id is non-negative and both
    /// the chart and m_rd exist; the id is set to -1 in every case, so -1 marks no texture and a
    /// repeated call does nothing.
    /// </summary>
    internal static void DisposeTextureAndInvalidateId(this LightningChart chart, ref int hTextureID)
    {
      if (0 <= hTextureID && chart != null && chart.m_rd != null)
      {
        chart.m_rd.DisposeTexture(hTextureID);
      }
      hTextureID = -1;
    }

    /// <summary>
    /// Compares every pair once with Equals, so five items take ten comparisons; empty and
    /// single-item lists return false, and a null element in any position but the last throws
    /// NullReferenceException.
    /// </summary>
    internal static bool IsAnyRepeated<T>(this List<T> arr)
    {
      for (var x = 0; x < arr.Count - 1; x++)
      {
        for (var y = x + 1; y < arr.Count; y++)
        {
          if (arr[x].Equals(arr[y]))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Member-by-member mapping in which DotsPaletted becomes DotsPalettedByValue; any unlisted
    /// value falls back to None.
    /// </summary>
    internal static SurfaceWireframeType3D ToSurfaceWireframeType3D(this SurfaceWireframeType type)
    {
      switch (type)
      {
        case SurfaceWireframeType.Dots: return SurfaceWireframeType3D.Dots;
        case SurfaceWireframeType.DotsPaletted: return SurfaceWireframeType3D.DotsPalettedByValue;
        case SurfaceWireframeType.DotsSourcePointColored: return SurfaceWireframeType3D.DotsSourcePointColored;
        case SurfaceWireframeType.None: return SurfaceWireframeType3D.None;
        case SurfaceWireframeType.Wireframe: return SurfaceWireframeType3D.Wireframe;
        case SurfaceWireframeType.WireframePalettedByValue: return SurfaceWireframeType3D.WireframePalettedByValue;
        case SurfaceWireframeType.WireframeSourcePointColored: return SurfaceWireframeType3D.WireframeSourcePointColored;
      }
      return SurfaceWireframeType3D.None;
    }

    /// <summary>
    /// Copies the SharpDX vector components into a rendering point.
    /// </summary>
    internal static RD.PointFloat ToPointRD(this Vector2 v)
    {
      return new RD.PointFloat(v.X,v.Y);
    }

    /// <summary>
    /// Near gives 1, Center gives 0.5, and anything else, such as Far, gives 0.
    /// </summary>
    internal static double GetNumerical(this Alignment alignment)
    {
      return alignment == Alignment.Center ? 0.5 : ((alignment == Alignment.Near) ? 1 : 0);
    }    

    /// <summary>
    /// Goes through a numeric cast to Alignment, so this depends on the Y-axis title enum sharing
    /// Alignment's values.
    /// </summary>
    internal static double GetNumerical(this YAxisTitleAlignmentHorizontal alignment)
    {
      return alignment.ToAlignment().GetNumerical();
    }

    /// <summary>
    /// Left maps to Near and so to 1, Center to 0.5, and Right to Far and so to 0.
    /// </summary>
    internal static double GetNumerical(this AlignmentHorizontal alignment)
    {
      return alignment.ToAlignment().GetNumerical();
    }

    /// <summary>
    /// Numeric cast; the two enums must keep matching underlying values.
    /// </summary>
    internal static Alignment ToAlignment(this YAxisTitleAlignmentHorizontal alignment)
    {
      return (Alignment)alignment;
    }

    /// <summary>
    /// Left becomes Near, Center stays Center and Right becomes Far; an unlisted value stops in an
    /// attached debugger and then falls back to a raw numeric cast.
    /// </summary>
    internal static Alignment ToAlignment(this AlignmentHorizontal alignment)
    {
      switch (alignment)
      {
        case AlignmentHorizontal.Left:   return Alignment.Near;
        case AlignmentHorizontal.Center: return Alignment.Center;
        case AlignmentHorizontal.Right:  return Alignment.Far;
      }

      Debugger.Break();
      return (Alignment)alignment;
    }

    /// <summary>
    /// Top becomes Far and Bottom becomes Near, so through GetNumerical the top maps to 0 and the
    /// bottom to 1; unlisted values break into the debugger and are cast numerically.
    /// </summary>
    internal static Alignment ToAlignment(this AlignmentVertical alignment)
    {
      switch (alignment)
      {
        case AlignmentVertical.Top:    return Alignment.Far;
        case AlignmentVertical.Center: return Alignment.Center;
        case AlignmentVertical.Bottom: return Alignment.Near;
      }

      Debugger.Break();
      return (Alignment)alignment;
    }

    /// <summary>
    /// Numeric cast back to the Y-axis title alignment, the inverse of ToAlignment for that enum.
    /// </summary>
    internal static YAxisTitleAlignmentHorizontal ToAlignmentYAxis(this Alignment alignment)
    {
      return (YAxisTitleAlignmentHorizontal)alignment;
    }

    /// <summary>
    /// Divides by 2π, so π gives 0.5 and 2π gives 1.
    /// </summary>
    internal static double ToRotated(this double value)
    {
      return value / (2 * Math.PI);
    }
    
    /// <summary>
    /// Disposes the IDisposable entries of the array, skipping nulls and other objects; a null
    /// array is ignored and the entries stay in place.
    /// </summary>
    internal static void DisposeIDisposable(this object[] objectArray)
    {
      if (objectArray == null)
        return;

      for (int i = 0; i < objectArray.Length; i++)
      {
        var o = objectArray[i];
        if (o is IDisposable)
        {
          (o as IDisposable).Dispose();
        }
      }
    }

    /// <summary>
    /// Calls FreeDrawData on each item in list order; a null list is ignored, while a null item
    /// throws NullReferenceException.
    /// </summary>
    internal static void FreeAllDrawData<T>(this IList<T> data) where T : IDDContainer
    {
      if (data == null)
        return;
      foreach (var item in data)
      {
        item.FreeDrawData();
      }
    }

    /// <summary>
    /// Exact comparison with no tolerance, so values computed by different paths, such as 0.1 + 0.2
    /// and 0.3, are unequal, and a NaN coordinate never matches.
    /// </summary>
    internal static bool IsEqualTo(this SeriesPoint point, SeriesPoint anotherPoint)
    {
      return (point.X == anotherPoint.X) && (point.Y == anotherPoint.Y);
    }

    /// <summary>
    /// Same exact test for public double points.
    /// </summary>
    internal static bool IsEqualTo(this PointDouble2D point, PointDouble2D anotherPoint)
    {
      return (point.X == anotherPoint.X) && (point.Y == anotherPoint.Y);
    }

    /// <summary>
    /// Squared distance between series points; from (0, 0) to (3, 4) gives 25.
    /// </summary>
    internal static double DistanceSquareTo(this SeriesPoint point, SeriesPoint anotherPoint)
    {
      return Math.Pow(point.X - anotherPoint.X, 2) + Math.Pow(point.Y - anotherPoint.Y, 2);
    }

    /// <summary>
    /// Identical formula under another name, for public double points.
    /// </summary>
    internal static double SquaredDistanceTo(this PointDouble2D point, PointDouble2D anotherPoint)
    {
      return Math.Pow(point.X - anotherPoint.X, 2) + Math.Pow(point.Y - anotherPoint.Y, 2);
    }

    /// <summary>
    /// Returns an empty array for null input; otherwise each element goes through a dynamic cast,
    /// which applies numeric conversions at run time, so a boxed int can become a double where a
    /// plain unboxing cast would throw.
    /// </summary>
    internal static T[] ConvertValuesTo<T>(this IList array)
    {
      if (array == null)
      {
        return new T[] { };
      }

      var count = array.Count;
      var convertedArray = new T[count];

      // Above 1,000,000 items the work is spread with Parallel.For under ParallelSettings.Options;
      // each iteration writes only its own slot, and a failing conversion surfaces wrapped in an
      // AggregateException instead of a RuntimeBinderException.
      if (count > 1000000)
      {
        Parallel.For(0, count, ParallelSettings.Options, (int i) => convertedArray[i] = (T)(dynamic)array[i]);
      }
      else
      {
        for (int i = 0; i < count; i++)
        {
          convertedArray[i] = (T)(dynamic)array[i];
        }
      }
      return convertedArray;
    }

    /// <summary>
    /// The three Auto settings accept any deviceType except None, while None and the four fixed
    /// settings require an exact match: AutoPreferD11 with SoftwareOnlyD9 gives true,
    /// HardwareOnlyD11 with HardwareOnlyD9 gives false.
    /// </summary>
    internal static bool IsEngineRendererDeviceTypeWork(this RendererDeviceType hwDeviceType, RendererDeviceType deviceType)
    {
      switch (hwDeviceType)
      {
        case RendererDeviceType.Auto:
        case RendererDeviceType.AutoPreferD11:
        case RendererDeviceType.AutoPreferD9: return deviceType != RendererDeviceType.None;

        case RendererDeviceType.None:
        case RendererDeviceType.SoftwareOnlyD9:
        case RendererDeviceType.SoftwareOnlyD11:
        case RendererDeviceType.HardwareOnlyD9:
        case RendererDeviceType.HardwareOnlyD11: return deviceType == hwDeviceType;
      }

      // Reached only for values outside the listed cases, which are reported as an error rather
      // than treated as a mismatch.
      throw new ArgumentException(@"Wrong type");
    }

    /// <summary>
    /// Null input gives an empty array; each rendering warning is converted with an explicit cast
    /// into a new array of the same length.
    /// </summary>
    internal static EngineWarning[] ToPublicEngineWarnings(this List<RD.EngineWarning> warnings)
    {
      if (warnings == null)
        return new EngineWarning[] { };
      var count = warnings.Count;
      var warningsRD = new EngineWarning[count];
      for (int i = 0; i < count; i++)
      {
        warningsRD[i] = (EngineWarning)warnings[i];
      }
      return warningsRD;
    }
   
    /// <summary>
    /// Copies the render options field by field into a new engine settings object, casting the
    /// anti-alias level to uint.
    /// </summary>
    internal static RD.EngineInitSettings ToEngineRenderOption(this Views.RenderOptionsCommon renderOptions)
    {
      return new RD.EngineInitSettings
      {
        antiAliasFactor = (uint)renderOptions.AntiAliasLevel,
        D2DEnabled = renderOptions.m_bD2DEnabled,
        fontQuality = renderOptions.m_fontsQuality,
        forceDeviceCreateOnResize = renderOptions.m_bForceDeviceCreateOnResize,
        gpuPreference = renderOptions.m_gpuPreference,
        HeadlessMode = renderOptions.HeadlessMode,
        waitForVSync = renderOptions.m_bVSync
      };
    }

    /// <summary>
    /// Checks the index before touching the list and throws IndexOutOfRangeException when it is
    /// invalid; the item is removed before Dispose runs, so it has already left the list even if
    /// Dispose throws.
    /// </summary>
    public static void RemoveAndDispose<T>(this IList<T> list, int i) where T : IDisposable
    {
      if (i >= list.Count || i < 0)
        throw new IndexOutOfRangeException(@"Index out of range");
      var itemToRemove = list[i];
      list.RemoveAt(i);
      itemToRemove.Dispose();
    }

    /// <summary>
    /// Non-generic version: removal works the same way, but Dispose is called only when the removed
    /// item implements IDisposable.
    /// </summary>
    public static void RemoveAndDispose(this IList list, int i)
    {
      if (i >= list.Count || i < 0)
        throw new IndexOutOfRangeException(@"Index out of range");
      var itemToRemove = list[i];
      list.RemoveAt(i);
      if (itemToRemove is IDisposable)
      {
        (itemToRemove as IDisposable).Dispose();
      }
    }

    /// <summary>
    /// Allocates a new data object and fills it through the ref overload.
    /// </summary>
    internal static PointShapeStyleData ToShapeData(this PointShapeStyle pointShapeStyle)
    {
      var pointShapeData = new PointShapeStyleData();
      pointShapeStyle.ToShapeData(ref pointShapeData);
      return pointShapeData;
    }

    /// <summary>
    /// Callers may pass null and receive a new instance, or pass an existing one to have it
    /// overwritten; colours are copied in both their plain and UI forms, while texture and shape
    /// choices for rendering are added later by ToPointShapeData(shapeData, shape, textureId).
    /// </summary>
    internal static void ToShapeData(this PointShapeStyle pointShapeStyle, ref PointShapeStyleData pointShapeData)
    {
      if (pointShapeData == null)
        pointShapeData = new PointShapeStyleData();

      pointShapeData.antialiasing      = pointShapeStyle.m_bAntialiasing;
      pointShapeData.bitmapImage       = pointShapeStyle.m_bitmapImage;
      pointShapeData.bitmapAlphaLevel  = pointShapeStyle.m_iBitmapAlphaLevel;
      pointShapeData.useImageSize      = pointShapeStyle.m_bUseImageSize;

      pointShapeData.color1            = pointShapeStyle.m_color1;
      pointShapeData.color1UI          = pointShapeStyle.m_color1UI;
      pointShapeData.color2            = pointShapeStyle.m_color2;
      pointShapeData.color2UI          = pointShapeStyle.m_color2UI;
      pointShapeData.color3            = pointShapeStyle.m_color3;
      pointShapeData.color3UI          = pointShapeStyle.m_color3UI;
      pointShapeData.colorBitmapTint   = pointShapeStyle.m_colorBitmapImageTint;
      pointShapeData.colorBitmapTintUI = pointShapeStyle.m_colorBitmapImageTintUI;
      pointShapeData.colorBorder       = pointShapeStyle.m_colorBorder;
      pointShapeData.colorBorderUI     = pointShapeStyle.m_colorBorderUI;
      pointShapeData.gradientFill      = pointShapeStyle.m_enumGradientFill;
      pointShapeData.gradientDirection = pointShapeStyle.m_enumLinearGradientDirection;
      pointShapeData.shape             = pointShapeStyle.m_enumShape;
      pointShapeData.angle             = pointShapeStyle.m_dAngle;
      pointShapeData.bodyThickness     = pointShapeStyle.m_dBodyThickness;
      pointShapeData.borderWidth       = pointShapeStyle.m_dBorderWidth;
      pointShapeData.height            = pointShapeStyle.m_dHeight;
      pointShapeData.width             = pointShapeStyle.m_dWidth;
      pointShapeData.bitmapWidth       = pointShapeStyle.m_bitmapWidth;
      pointShapeData.bitmapHeight      = pointShapeStyle.m_bitmapHeight;
    }

    /// <summary>
    /// Truncates each component separately, so a Rect at X 1.7 with width 2.7 becomes X 1 with
    /// width 2.
    /// </summary>
    internal static System.Drawing.Rectangle ToRectangle(this Rect rect)
    {
      return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }

    /// <summary>
    /// Returns a new list in collection order, so later changes to the collection do not alter the
    /// result.
    /// </summary>
    internal static List<T> FindAllNodes<T>(this ChildObjectCollection<T> collection, Predicate<T> match) where T : ChartNode
    {
      var list = new List<T>(collection.ToList());
      return list.FindAll(match);
    }

    /// <summary>
    /// Copies the float components directly into a SharpDX vector.
    /// </summary>
    internal static Vector3 ToVector3(this PointFloatXYZ point)
    {
      return new Vector3(point.m_fX, point.m_fY, point.m_fZ);
    }

    /// <summary>
    /// Narrows each double component to float.
    /// </summary>
    internal static Vector3 ToVector3(this PointDoubleXYZ point)
    {
      return new Vector3((float)point.m_dX, (float)point.m_dY, (float)point.m_dZ);
    }

    /// <summary>
    /// Integer coordinates convert to float components.
    /// </summary>
    internal static Vector2 ToVector2(this PointInt point)
    {
      return new Vector2(point.X, point.Y);
    }

    /// <summary>
    /// Integer coordinates widen to double without loss.
    /// </summary>
    internal static RD.Double2 ToDouble2(this PointInt point)
    {
      return new RD.Double2(point.X, point.Y);
    }

    /// <summary>
    /// Truncate rounds toward zero, so (2.7, -2.7) gives (2, -2); Round uses Math.Round's default
    /// to-even rule, so 2.5 gives 2 and 3.5 gives 4; any other mode throws NotImplementedException.
    /// </summary>
    internal static PointInt ToPointInt(this RD.Double2 value, PointRounding rounding)
    {
      if (rounding == PointRounding.Truncate)
        return new PointInt((int)value.X, (int)value.Y);
      if (rounding == PointRounding.Round)
        return new PointInt((int)Math.Round(value.X), (int)Math.Round(value.Y));

      throw new NotImplementedException(@"Rounding mode not supported");
    }

    /// <summary>
    /// Narrows both double components to float.
    /// </summary>
    internal static Vector2 ToVector2(this RD.Double2 value)
    {
      return new Vector2((float)value.X, (float)value.Y);
    }

    /// <summary>
    /// Packs the style's colours to ARGB ints with ToArgb and narrows sizes and angles to float,
    /// carrying the style's texture id along.
    /// </summary>
    internal static RD.PointShapeData ToPointShapeData(this PointShapeStyle pointShapeStyle)
    {
      var data = new RD.PointShapeData
      {
        angle             = (float)pointShapeStyle.m_dAngle,
        antialiasing      = pointShapeStyle.m_bAntialiasing,
        bodyThickness     = (float)pointShapeStyle.m_dBodyThickness,
        borderWidth       = (float)pointShapeStyle.m_dBorderWidth,
        color1            = pointShapeStyle.m_color1.ToArgb(),
        color2            = pointShapeStyle.m_color2.ToArgb(),
        color3            = pointShapeStyle.m_color3.ToArgb(),
        colorBitmapTint   = pointShapeStyle.m_colorBitmapImageTint.ToArgb(),
        colorBorder       = pointShapeStyle.m_colorBorder.ToArgb(),
        gradientDirection = pointShapeStyle.m_enumLinearGradientDirection,
        gradientFillPoint = pointShapeStyle.m_enumGradientFill,
        height            = (float)pointShapeStyle.m_dHeight,
        shape             = pointShapeStyle.m_enumShape,
        textureID         = pointShapeStyle.m_iTextureId,
        width             = (float)pointShapeStyle.m_dWidth
      };

      // When image size is requested and a texture exists (id 0 or above, since -1 marks none
      // after DisposeTextureAndInvalidateId), the bitmap's pixel size replaces the configured
      // width and height.
      if (pointShapeStyle.m_bUseImageSize && 0 <= data.textureID)
      {
        data.width  = pointShapeStyle.m_bitmapWidth;
        data.height = pointShapeStyle.m_bitmapHeight;
      }

      return data;
    }

    /// <summary>
    /// Starts from the 2D shape data when m_shape2D is set, otherwise from defaults, then
    /// overwrites the 3D fields; Size3D stays at its default when m_size is null, while m_rotation
    /// is read unconditionally and must be non-null.
    /// </summary>
    internal static RD.PointShapeData ToPointShapeData3D(this Views.View3D.PointStyle3D pointStyle)
    {
      var data = new RD.PointShapeData();

      if (pointStyle.m_shape2D != null)
        data = pointStyle.m_shape2D.ToPointShapeData();

      data.DetailLevel = pointStyle.m_iDetailLevel;                  //  [int]

      data.Shape3D = pointStyle.m_shape;                             //  [PointShape]
      data.ShapeType = pointStyle.m_shapeType;                             //  [ShapeType3D]
      if (pointStyle.m_size != null)
        data.Size3D = new RD.SizeFloat3D((float)pointStyle.m_size.m_dWidth, (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);

      data.RotateX = pointStyle.m_rotation.m_dX;
      data.RotateY = pointStyle.m_rotation.m_dY;
      data.RotateZ = pointStyle.m_rotation.m_dZ;

      return data;
    }

    /// <summary>
    /// No 2D part here: ShapeType is fixed to Shape3D, and the size and rotation follow the same
    /// rules as the PointStyle3D overload.
    /// </summary>
    internal static RD.PointShapeData ToPointShapeData3D(this Views.View3D.PointStyleBasic3D pointStyle)
    {
      var data = new RD.PointShapeData();

      data.DetailLevel = pointStyle.m_iDetailLevel;                  //  [int]

      data.Shape3D = pointStyle.m_shape;                             //  [PointShape]
      data.ShapeType = RD.ShapeType.Shape3D;
      if (pointStyle.m_size != null)
        data.Size3D = new RD.SizeFloat3D((float)pointStyle.m_size.m_dWidth, (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);

      data.RotateX = pointStyle.m_rotation.m_dX;
      data.RotateY = pointStyle.m_rotation.m_dY;
      data.RotateZ = pointStyle.m_rotation.m_dZ;

      return data;
    }

    /// <summary>
    /// The shape and texture id come from the arguments instead of shapeData, and unlike the
    /// PointShapeStyle overload there is no image-size override of width and height.
    /// </summary>
    internal static RD.PointShapeData ToPointShapeData(this PointShapeStyleData shapeData, RD.Shape shape, int textureId)
    {
      return new RD.PointShapeData
      {
        angle             = (float)shapeData.angle,
        antialiasing      = shapeData.antialiasing,
        bodyThickness     = (float)shapeData.bodyThickness,
        borderWidth       = (float)shapeData.borderWidth,
        color1            = shapeData.color1.ToArgb(),
        color2            = shapeData.color2.ToArgb(),
        color3            = shapeData.color3.ToArgb(),
        colorBitmapTint   = shapeData.colorBitmapTint.ToArgb(),
        colorBorder       = shapeData.colorBorder.ToArgb(),
        gradientDirection = shapeData.gradientDirection,
        gradientFillPoint = shapeData.gradientFill,
        height            = (float)shapeData.height,
        shape             = shape,
        textureID         = textureId,
        width             = (float)shapeData.width,
      };
    }

    /// <summary>
    /// Not an extension method; it tests all four sides for exact zero.
    /// </summary>
    internal static bool ThicknessEmpty(System.Windows.Thickness thickness)
    {
      return thickness.Left == 0 && thickness.Right == 0 && thickness.Top == 0 && thickness.Bottom == 0;
    }

    internal static Vector3 ToVector3(this PointFloat3D point)
    {
      return new Vector3(point.X, point.Y, point.Z);
    }

    /// <summary>
    /// Sums opposite sides: Thickness with Left 5, Top 10, Right 5 and Bottom 10 gives (10, 20).
    /// </summary>
    internal static RD.PointFloat GetPaddingSum(this System.Windows.Thickness padding) // Wpf component
    {
      return new RD.PointFloat((float)padding.Left + (float)padding.Right, (float)padding.Top + (float)padding.Bottom);
    }
    
    /// <summary>
    /// Float division, so a zero height gives Infinity, or NaN when the width is also zero, rather
    /// than an exception.
    /// </summary>
    internal static float Ratio(this RD.RectangleRD rectangle)
    {
      return rectangle.Width / rectangle.Height;
    }

    /// <summary>
    /// Graph-relative positions map to the Segment variants and the rest keep their names; an
    /// unlisted value falls back to Manual.
    /// </summary>
    internal static LegendBoxPositionXY Convert(this LegendBoxPosition v)
    {
      switch (v)
      {
        case LegendBoxPosition.BottomCenter:       return LegendBoxPositionXY.BottomCenter;       
        case LegendBoxPosition.BottomLeft:         return LegendBoxPositionXY.BottomLeft;         
        case LegendBoxPosition.BottomRight:        return LegendBoxPositionXY.BottomRight;        
        case LegendBoxPosition.GraphBottomCenter:  return LegendBoxPositionXY.SegmentBottomCenter;
        case LegendBoxPosition.GraphBottomLeft:    return LegendBoxPositionXY.SegmentBottomLeft;  
        case LegendBoxPosition.GraphBottomRight:   return LegendBoxPositionXY.SegmentBottomRight; 
        case LegendBoxPosition.GraphLeftMarginCenter:   return LegendBoxPositionXY.SegmentLeftMarginCenter; 
        case LegendBoxPosition.GraphRightMarginCenter: return LegendBoxPositionXY.SegmentRightMarginCenter;
        case LegendBoxPosition.GraphTopCenter:     return LegendBoxPositionXY.SegmentTopCenter;   
        case LegendBoxPosition.GraphTopLeft:       return LegendBoxPositionXY.SegmentTopLeft;     
        case LegendBoxPosition.GraphTopRight:      return LegendBoxPositionXY.SegmentTopRight;    
        case LegendBoxPosition.LeftCenter:         return LegendBoxPositionXY.LeftCenter;         
        case LegendBoxPosition.Manual:             return LegendBoxPositionXY.Manual;             
        case LegendBoxPosition.RightCenter:        return LegendBoxPositionXY.RightCenter;        
        case LegendBoxPosition.TopCenter:          return LegendBoxPositionXY.TopCenter;          
        case LegendBoxPosition.TopLeft:            return LegendBoxPositionXY.TopLeft;            
        case LegendBoxPosition.TopRight:           return LegendBoxPositionXY.TopRight;           
      }

      return LegendBoxPositionXY.Manual;
    }

    /// <summary>
    /// A null chart returns null without calling ChartTools.
    /// </summary>
    public static string GatherApplicationInformation(this LightningChart chart, ChartTools.GatherDataOptions options, string path = null, string fileName = null)
    {
      if (chart != null)
      {
        return ChartTools.GatherApplicationInformation(options, chart, path, fileName);
      }
      return null;
    }

    /// <summary>
    /// Delegates to BitmapDataWinForms.GetImage to build a System.Drawing bitmap from the bitmap
    /// data.
    /// </summary>
    internal static System.Drawing.Bitmap ToImage(this RD.IBitmapData bitmapData)
    {
      return Arction.RenderingEngine.BitmapDataWinForms.GetImage(bitmapData);
    }

    /// <summary>
    /// The size is scaled by 72/96, so 12 becomes 9; the font's Height is passed unchanged, and a
    /// null font returns null.
    /// </summary>
    internal static RD.SharedFont ToSharedFont(this System.Drawing.Font font)
    {
      if (font == null)
        return null;

      return new RD.SharedFont(font.FontFamily.Name, font.Size * 72.0f / 96.0f, font.Italic ? RD.SharedFontStyle.Italic : RD.SharedFontStyle.Normal, font.Bold ? RD.SharedFontWeight.Bold : RD.SharedFontWeight.Normal, font.Height);
    }

    /// <summary>
    /// Same 72/96 scaling as the System.Drawing overload, plus the scaled and unscaled WPF sizes
    /// passed separately; a null font returns null.
    /// </summary>
    internal static RD.SharedFont ToSharedFont(this WpfFont font)
    {
      if (font == null)
        return null;

      return new RD.SharedFont(font.Family.Source, (float)font.Size * 72.0f / 96.0f, font.Italic ? RD.SharedFontStyle.Italic : RD.SharedFontStyle.Normal, font.Bold ? RD.SharedFontWeight.Bold : RD.SharedFontWeight.Normal, (float)font.FontSizeScaled, (float)font.Size);
    }

    /// <summary>
    /// Dividing by 0.75 undoes the 72/96 scaling, so a SharedFont of size 9 becomes a WpfFont of
    /// size 12; SetLineNumberBehind runs only when a node is given.
    /// </summary>
    internal static WpfFont ToWpfFont(this RD.SharedFont font, IChartNodeInt node = null)
    {
      if (font == null)
        return null;

      var wpfFont = new WpfFont(font.Family, font.Size / 0.75f, font.Weight == RD.SharedFontWeight.Bold, font.Style == RD.SharedFontStyle.Italic);
      if (node != null)
      {
        wpfFont.SetLineNumberBehind(node);
      }
      return wpfFont;
    }

    /// <summary>
    /// The size is passed without the 72/96 factor, and Normal maps to Regular while any other
    /// style maps to Italic.
    /// </summary>
    internal static System.Drawing.Font ToWinFormsFont(this RD.SharedFont font)
    {
      if (font == null)
        return null;

      return new System.Drawing.Font(font.Family, (float)font.Size, font.Style == RD.SharedFontStyle.Normal ? System.Drawing.FontStyle.Regular : System.Drawing.FontStyle.Italic);
    }

    /// <summary>
    /// Raster formats map directly; Emf breaks into an attached debugger and returns EMF, Svg
    /// breaks and returns PNG, Wmf returns EMF without a break, and any other value returns BMP.
    /// </summary>
    internal static RD.BitmapSaveFormat ToBitmapSaveFormat(this Views.TargetImageFormat imageFormat)
    {
      switch (imageFormat)
      {
        case Views.TargetImageFormat.Bmp: return RD.BitmapSaveFormat.BMP;
        case Views.TargetImageFormat.Gif: return RD.BitmapSaveFormat.GIF;
        case Views.TargetImageFormat.Jpg: return RD.BitmapSaveFormat.JPG;
        case Views.TargetImageFormat.Png: return RD.BitmapSaveFormat.PNG;
        case Views.TargetImageFormat.Tif: return RD.BitmapSaveFormat.TIFF;
        case Views.TargetImageFormat.Emf:     
          Debugger.Break();
          return RD.BitmapSaveFormat.EMF;
        case Views.TargetImageFormat.Svg:
          Debugger.Break();
          return RD.BitmapSaveFormat.PNG;
        case Views.TargetImageFormat.Wmf:
          return RD.BitmapSaveFormat.EMF;
      }

      return RD.BitmapSaveFormat.BMP;
    }

    /// <summary>
    /// Builds a separate SharedFont from the same family, size, style, weight, height and point
    /// size, then copies Strikeout and Underline onto it.
    /// </summary>
    internal static RD.SharedFont CloneNoFontAttributes(this RD.SharedFont font)
    {
      return new RD.SharedFont(font.Family, font.Size, font.Style, font.Weight, font.Height, font.SizeInPoints) { Strikeout = font.Strikeout, Underline = font.Underline };
    }

    /// <summary>
    /// Two nulls are equal and one null is not; otherwise every field must match exactly, with the
    /// family compared by ordinal, case-sensitive string equality, so "Arial" and "arial" differ.
    /// </summary>
    internal static bool EqualsTo(this RD.SharedFont font, RD.SharedFont font2)
    {
      if (font == null && font2 == null)
        return true;
      if (font == null && font2 != null)
        return false;
      if (font != null && font2 == null)
        return false;

      return string.Equals(font.Family, font2.Family)      &&
             font.Height == font2.Height                    &&
             font.Size == font2.Size                        &&
             font.SizeInPoints == font2.SizeInPoints        &&
             font.Strikeout == font2.Strikeout              &&
             font2.Style == font.Style                      &&
             font.Underline == font2.Underline              &&
             font.Weight == font2.Weight                     
             ;
    }

    /// <summary>
    /// Truncates toward zero, so (2.9, -2.9) gives (2, -2).
    /// </summary>
    internal static PointIntXY ToPointIntXY(this PointFloatXY value)
    {
      return new PointIntXY((int)value.X, (int)value.Y);
    }

    /// <summary>
    /// Same truncation for a CoordXY.
    /// </summary>
    internal static PointIntXY ToPointInt(this CoordXY point)
    {
      return new PointIntXY((int)point.X, (int)point.Y);
    }

    /// <summary>
    /// Left is Primary, Right is Secondary, Middle is Tertiary and the X buttons are Other1 and
    /// Other2; anything else gives None.
    /// </summary>
    internal static UserInteractiveDeviceButton ToUserInteractiveDeviceButton(this MouseButton button)
    {
      switch (button)
      {
        case MouseButton.Left:    return UserInteractiveDeviceButton.Primary;
        case MouseButton.Middle:  return UserInteractiveDeviceButton.Tertiary;
        case MouseButton.Right:   return UserInteractiveDeviceButton.Secondary;
        case MouseButton.XButton1: return UserInteractiveDeviceButton.Other1;
        case MouseButton.XButton2: return UserInteractiveDeviceButton.Other2;
        default:                  return UserInteractiveDeviceButton.None;
      }
    }

    internal static CoordXY Convert(this Point2 point, bool convertToPx = false)
    {
      // point is in DIP (device independent pixel)
      if (convertToPx)
        return new CoordXY(DpiHelper.DipToPx(point.X, true), DpiHelper.DipToPx(point.Y, false));
      // Without the flag the DIP values pass through unchanged, so the result stays in DIPs.
      return new CoordXY(point.X, point.Y);
    }

    /// <summary>
    /// Builds a flag set of buttons from the live button states: for down, move, click,
    /// double-click and wheel events it collects the buttons currently pressed, while for ButtonUp
    /// it collects every button currently released, so releasing Left while Right is held gives
    /// Primary, Tertiary, Other1 and Other2.
    /// </summary>
    internal static UserInteractiveDeviceEventArgs ToUserInteractiveDeviceEventArgs(this MouseEventArgs mouseEventArgs, IInputElement eventInputElement, UserInteractiveDeviceEventType eventType)
    {
      var state = new ButtonState();
      // This initial state remains for event types not listed in the switch, which then carry
      // Pressed with no button flags set.
      state.State = UserInteractiveDeviceButtonState.Pressed;

      switch (eventType)
      {
        case UserInteractiveDeviceEventType.ButtonDown:
        case UserInteractiveDeviceEventType.Moved:
        case UserInteractiveDeviceEventType.ButtonClicked:
        case UserInteractiveDeviceEventType.ButtonDoubleClicked:
        case UserInteractiveDeviceEventType.WheelScrolled:
          state.State = UserInteractiveDeviceButtonState.Pressed;
          if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
          {
            state.Button |= UserInteractiveDeviceButton.Primary;
          }
          if (mouseEventArgs.RightButton == MouseButtonState.Pressed)
          {
            state.Button |= UserInteractiveDeviceButton.Secondary;
          }
          if (mouseEventArgs.MiddleButton == MouseButtonState.Pressed)
          {
            state.Button |= UserInteractiveDeviceButton.Tertiary;
          }
          if (mouseEventArgs.XButton1 == MouseButtonState.Pressed)
          {
            state.Button |= UserInteractiveDeviceButton.Other1;
          }
          if (mouseEventArgs.XButton2 == MouseButtonState.Pressed)
          {
            state.Button |= UserInteractiveDeviceButton.Other2;
          }
          break;
        case UserInteractiveDeviceEventType.ButtonUp:
          state.State = UserInteractiveDeviceButtonState.Released;
          if (mouseEventArgs.LeftButton == MouseButtonState.Released)
          {
            state.Button |= UserInteractiveDeviceButton.Primary;
          }
          if (mouseEventArgs.RightButton == MouseButtonState.Released)
          {
            state.Button |= UserInteractiveDeviceButton.Secondary;
          }
          if (mouseEventArgs.MiddleButton == MouseButtonState.Released)
          {
            state.Button |= UserInteractiveDeviceButton.Tertiary;
          }
          if (mouseEventArgs.XButton1 == MouseButtonState.Released)
          {
            state.Button |= UserInteractiveDeviceButton.Other1;
          }
          if (mouseEventArgs.XButton2 == MouseButtonState.Released)
          {
            state.Button |= UserInteractiveDeviceButton.Other2;
          }
          break;
      }

      // WPF reports wheel movement in Delta, typically 120 per notch; non-wheel events report 0.
      double delta = mouseEventArgs is MouseWheelEventArgs ? (mouseEventArgs as MouseWheelEventArgs).Delta : 0;
      // The position is taken relative to eventInputElement and converted from DIPs to pixels
      // before it goes into the event arguments.
      var pressCoord = mouseEventArgs.GetPosition(eventInputElement).Convert(true);

      return new UserInteractiveDeviceEventArgs(
                                                state,
                                                pressCoord,
                                                delta,
                                                eventType,
                                                0,
                                                mouseEventArgs.Handled
                                               ) { XNativeEventArgs = mouseEventArgs };
    }

    /// <summary>
    /// Uses only ChangedButton, so exactly one button is reported, and the state is Released for
    /// ButtonUp and Pressed for every other event type; the position is converted to pixels as in
    /// the MouseEventArgs overload.
    /// </summary>
    internal static UserInteractiveDeviceEventArgs ToUserInteractiveDeviceEventArgs(this MouseButtonEventArgs mouseButtonEventArgs, IInputElement eventInputElement, UserInteractiveDeviceEventType eventType)
    {
      var state = new ButtonState(mouseButtonEventArgs.ChangedButton.ToUserInteractiveDeviceButton(), eventType == UserInteractiveDeviceEventType.ButtonUp ? UserInteractiveDeviceButtonState.Released : UserInteractiveDeviceButtonState.Pressed);
      var pressCoord = mouseButtonEventArgs.GetPosition(eventInputElement).Convert(true);

      return new UserInteractiveDeviceEventArgs(
                                                state,
                                                pressCoord,
                                                0.0,
                                                eventType,
                                                0,
                                                mouseButtonEventArgs.Handled
                                               ) { XNativeEventArgs = mouseButtonEventArgs };
    }

    /// <summary>
    /// One-to-one mapping onto the WinForms button sets; any unlisted value falls back to OK.
    /// </summary>
    internal static System.Windows.Forms.MessageBoxButtons Convert(this MessageBoxButtons t)
    {
      switch (t)
      {
        case MessageBoxButtons.AbortRetryIgnore: return System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore;
        case MessageBoxButtons.OK: return System.Windows.Forms.MessageBoxButtons.OK;
        case MessageBoxButtons.OKCancel: return System.Windows.Forms.MessageBoxButtons.OKCancel;
        case MessageBoxButtons.RetryCancel: return System.Windows.Forms.MessageBoxButtons.RetryCancel;
        case MessageBoxButtons.YesNo: return System.Windows.Forms.MessageBoxButtons.YesNo;
        case MessageBoxButtons.YesNoCancel: return System.Windows.Forms.MessageBoxButtons.YesNoCancel;
      }

      return System.Windows.Forms.MessageBoxButtons.OK;
    }

    /// <summary>
    /// Information, Error and Warning map to the WinForms aliases Asterisk, Hand and Exclamation,
    /// which share their values; any unlisted value gives None.
    /// </summary>
    internal static System.Windows.Forms.MessageBoxIcon Convert(this MessageBoxIcon t)
    {
      switch (t)
      {
        case MessageBoxIcon.Information: return System.Windows.Forms.MessageBoxIcon.Asterisk;
        case MessageBoxIcon.Error: return System.Windows.Forms.MessageBoxIcon.Hand;
        case MessageBoxIcon.Warning: return System.Windows.Forms.MessageBoxIcon.Exclamation;
        case MessageBoxIcon.None: return System.Windows.Forms.MessageBoxIcon.None;
        case MessageBoxIcon.Question: return System.Windows.Forms.MessageBoxIcon.Question;
      }

      return System.Windows.Forms.MessageBoxIcon.None;
    }

    /// <summary>
    /// One-to-one mapping of WinForms dialog results; any unlisted value gives None.
    /// </summary>
    internal static MessageResult Convert(this System.Windows.Forms.DialogResult t)
    {
      switch (t)
      {
        case System.Windows.Forms.DialogResult.Abort: return MessageResult.Abort;
        case System.Windows.Forms.DialogResult.Cancel: return MessageResult.Cancel;
        case System.Windows.Forms.DialogResult.Ignore: return MessageResult.Ignore;
        case System.Windows.Forms.DialogResult.No: return MessageResult.No;
        case System.Windows.Forms.DialogResult.None: return MessageResult.None;
        case System.Windows.Forms.DialogResult.OK: return MessageResult.OK;
        case System.Windows.Forms.DialogResult.Retry: return MessageResult.Retry;
        case System.Windows.Forms.DialogResult.Yes: return MessageResult.Yes;
      }

      return MessageResult.None;
    }

    /// <summary>
    /// Scales each byte to 0..1 and reorders to R, G, B, A, so 255 becomes 1.0 and 128 about 0.502.
    /// </summary>
    internal static RawColor4 ToRawColor4(this RD.ColorRD color)
    {
      return new RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
    }

    /// <summary>
    /// Flat and Gouraud map directly; any other value falls back to Gouraud.
    /// </summary>
    internal static RD.ShadeMode ToShadeMode(this ShadeMode shademode)
    {
      switch (shademode)
      {
        case ShadeMode.Flat:    return RD.ShadeMode.Flat;
        case ShadeMode.Gouraud: return RD.ShadeMode.Gouraud;
      }
      return RD.ShadeMode.Gouraud;
    }

    /// <summary>
    /// Copies the collection into a new list sized to its count, typed as BlockSeriesBase; the four
    /// ToListSeries overloads differ only in the collection type they accept.
    /// </summary>
    internal static List<BlockSeriesBase> ToListSeries(this SampleDataBlockSeriesCollection collection)
    {
      var seriesList = new List<BlockSeriesBase>(collection.Count);
      foreach (var serie in collection)
      {
        seriesList.Add(serie);
      }
      return seriesList;
    }

    internal static List<BlockSeriesBase> ToListSeries(this LiteLineSeriesCollection collection)
    {
      var seriesList = new List<BlockSeriesBase>(collection.Count);
      foreach (var serie in collection)
      {
        seriesList.Add(serie);
      }
      return seriesList;
    }

    internal static List<BlockSeriesBase> ToListSeries(this LiteFreeformLineSeriesCollection collection)
    {
      var seriesList = new List<BlockSeriesBase>(collection.Count);
      foreach (var serie in collection)
      {
        seriesList.Add(serie);
      }
      return seriesList;
    }

    internal static List<BlockSeriesBase> ToListSeries(this DigitalLineSeriesCollection collection)
    {
      var seriesList = new List<BlockSeriesBase>(collection.Count);
      foreach (var serie in collection)
      {
        seriesList.Add(serie);
      }
      return seriesList;
    }

        /// <summary>
        /// Copies X, Y and Z and drops the index.
        /// </summary>
        internal static RD.PointFloat3D ToPointRD(this RD.PointFloat3DWithIndex v)
    {
            return new RD.PointFloat3D(v.X, v.Y, v.Z);
    }

        /// <summary>
        /// Copies the SharpDX vector components into a rendering 3D point.
        /// </summary>
        internal static RD.PointFloat3D ToPointRD(this Vector3 v)
    {
            return new RD.PointFloat3D(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Narrows each double component to float.
        /// </summary>
        internal static RD.PointFloat3D ToPointRD(this PointDouble3D value)
    {
      return new RD.PointFloat3D((float)value.X, (float)value.Y, (float)value.Z);
    }

        /// <summary>
        /// Copies the three coordinates of the CoordXYZ into a rendering 3D point.
        /// </summary>
        internal static RD.PointFloat3D ToPointRD(this CoordXYZ coordXYZ)
    {
            return new RD.PointFloat3D(coordXYZ.X, coordXYZ.Y, coordXYZ.Z);
        }

        /// <summary>
        /// Copies the rendering point components into a SharpDX vector.
        /// </summary>
        internal static Vector3 ToVector3(this RD.PointFloat3D v)
    {
            return new Vector3(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Copies X and Y into a SharpDX two-component vector.
        /// </summary>
        internal static Vector2 ToVector2(this RD.PointFloat v)
    {
            return new Vector2(v.X, v.Y);
        }
    }
}
