using System;
using System.Collections;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Extensions;
using System.Windows.Forms;
using Arction.WinForms.Charting.SeriesXY;
using Arction.PublicRestricted;

using System.Drawing;

namespace Arction.WinForms.Charting
{
	public static class ExtensionsClass
	{
	
		public static string ToLongString(this RendererDeviceType rdi)
		{
			switch (rdi)
			{
				case RendererDeviceType.None: return eexkz.snhnm(54464);
				case RendererDeviceType.Auto: return eexkz.snhnm(54297);
				case RendererDeviceType.AutoPreferD11: return eexkz.snhnm(54292);
				case RendererDeviceType.AutoPreferD9: return eexkz.snhnm(54334);
				case RendererDeviceType.HardwareOnlyD11: return eexkz.snhnm(54311);
				case RendererDeviceType.HardwareOnlyD9: return eexkz.snhnm(54357);
				case RendererDeviceType.SoftwareOnlyD11: return eexkz.snhnm(54338);
				case RendererDeviceType.SoftwareOnlyD9: return eexkz.snhnm(54391);
				default: return eexkz.snhnm(56208);
			}
		}
		public static string ToShortString(this RendererDeviceType rdi)
		{
			switch (rdi)
			{
				case RendererDeviceType.None: return eexkz.snhnm(56196);
				case RendererDeviceType.Auto: return eexkz.snhnm(56249);
				case RendererDeviceType.AutoPreferD11: return eexkz.snhnm(56254);
				case RendererDeviceType.AutoPreferD9: return eexkz.snhnm(56239);
				case RendererDeviceType.HardwareOnlyD11: return eexkz.snhnm(56287);
				case RendererDeviceType.HardwareOnlyD9: return eexkz.snhnm(56279);
				case RendererDeviceType.SoftwareOnlyD11: return eexkz.snhnm(56270);
				case RendererDeviceType.SoftwareOnlyD9: return eexkz.snhnm(56262);
				default: return eexkz.snhnm(56317);
			}
		}
		/// <summary>
		/// Converts from <see cref="Image"/> class to  <see cref="IBitmapData"/> interface. Does not copies the data, but references to working .net image.
		/// </summary>
		/// <param name="img">Original image</param>
		/// <returns>Class implementing <see cref="IBitmapData"/> interface.</returns>
		internal static IBitmapData ToBitmapData(this Image img)
		{
			// The image must actually be a Bitmap, or the cast throws InvalidCastException.
			return new Arction.RenderingEngine.BitmapDataWinForms((Bitmap)img);
		}
		/// <summary>
		/// Calculates gradient between 2 colors with a specified position.
		/// </summary>
		/// <param name="colorFrom">First color.</param>
		/// <param name="colorTo">Second color.</param>
		/// <param name="positionPercents">Position of second color in percents.</param>
		/// <returns>Calculated color.</returns>
		public static Color CalculateGradient(this Color colorFrom, Color colorTo, double positionPercents)
		{
			// Positions at or outside 0..100 return an endpoint, so channels never leave the two
			// colours' range.
			if (positionPercents <= 0) return colorFrom;
			if (positionPercents >= 100) return colorTo;

			// Each channel moves linearly and the step is truncated toward zero. Example: R 100 to
			// 200 at 30 % gives 100 + (int)30.0 = 130. R 200 to 100 at 33.3 % gives 200 +
			// (int)-33.3 = 167.
			return Color.FromArgb(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100),
				colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100),
				colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100),
				colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100));
		}
		/// <summary>
		/// Calculate gradient between 2 colors with specified position.
		/// </summary>
		/// <param name="colorFrom">First color.</param>
		/// <param name="colorTo">Second color.</param>
		/// <param name="positionPercents">Position of second color in percents.</param>
		/// <returns>Calculated color.</returns>
		internal static int CalculateColorIntGradient(this int colorFrom, int colorTo, double positionPercents)
		{
			int[] colorIntegers = colorFrom.SplitToBytes();
			int[] toIntegers = colorTo.SplitToBytes();
			// Unlike CalculateGradient, the position is not limited to 0..100. Example: channel 0
			// to 200 at 25 % gives 50.
			for (int i = 0; i < 4; i++)
				toIntegers[i] = colorIntegers[i] + (int)(positionPercents * (toIntegers[i] - colorIntegers[i]) / 100);
			return toIntegers.MergeBytes();
		}
		/// <summary>
		/// Splits a <see langword="int"/> to an array of <see langword="ints"/> with 4 indexes.
		/// </summary>
		/// <param name="color">Source of data.</param>
		/// <returns>Splitted data as array.</returns>
		internal static int[] SplitToBytes(this int color)
		{
			// Index 0 holds the lowest byte. Example: 0x80FF0010 splits to {0x10, 0x00, 0xFF,
			// 0x80}. In the usual ARGB int this is B, G, R, A.
			return new int[4] {
				(byte) color,
				(byte) (color >> 8),
				(byte) (color >> 16),
				(byte) (color >> 24)
			};
		}
		/// <summary>
		/// Merges an array of <see langword="ints"/> with 4 indexes to a single <see langword="int"/> containing the data.
		/// </summary>
		/// <param name="values">Source of data.</param>
		/// <returns>Colorint.</returns>
		internal static int MergeBytes(this int[] values)
		{
			// Exactly four entries are required; any other count throws.
			if (values.Length != 4) throw new ArgumentException(eexkz.snhnm(56289));
			// This reverses SplitToBytes. Each entry is expected in 0..255, since a larger value
			// would spill into the next byte.
			return (values[0] | (values[1] << 8) | (values[2] << 16) | (values[3] << 24));
		}
		public static  Size ToPlatSize(this SizeInt size)
		{
			return new Size(size.Width, size.Height);
		}
		public static Size ToWinFormsSize(this SizeInt size)
		{
			return new Size(size.Width, size.Height);
		}
		public static SizeInt ToSizeInt(this Size size)
		{
			return new SizeInt(size.Width, size.Height);
		}
		
		/// <summary>
		/// Converts from WinForms color to platform dependend color.
		/// </summary>
		/// <param name="color">WinForms color.</param>
		/// <returns>Platform dependend color.</returns>
		public static Color ToCurrentPlat(this Color color)
		{
			return color;
		}
		/// <summary>
		/// Converts from <see cref="Color"/> to <see cref="ColorRD"/>.
		/// </summary>
		/// <param name="color">Original <see cref="Color"/> value.</param>
		/// <returns>Converted <see cref="ColorRD"/> value.</returns>
		internal static ColorRD ToColorRD(this Color color)
		{
			return new ColorRD(color.A, color.R, color.G, color.B);
		}
		/// <summary>
		/// Converts from <see cref="RectangleRD"/> to <see cref="Rectangle"/>
		/// </summary>
		/// <param name="rect">Original <see cref="RectangleRD"/> value</param>
		/// <returns>Converted <see cref="Rectangle"/> value</returns>
		internal static Rectangle ToRectangle(this RectangleRD rect)
		{
			// Each field is truncated toward zero, so 1.9 becomes 1.
			return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
		}
		/// <summary>
		/// Converts from <see cref="RectangleF"/> to <see cref="RectangleRD"/>
		/// </summary>
		/// <param name="rect">Original <see cref="RectangleF"/> value</param>
		/// <returns>Converted <see cref="RectangleRD"/> value</returns>
		internal static RectangleRD ToRectangleRD(this RectangleF rect)
		{
			return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
		}
		/// <summary>
		/// Converts from <see cref="ColorRD"/> to <see cref="Color"/>.
		/// </summary>
		/// <param name="color">Original <see cref="ColorRD"/> value.</param>
		/// <returns>Converted <see cref="Color"/> value.</returns>
		internal static Color ToDrawingColor(this ColorRD color)
		{
			ColorConverter c = new ColorConverter();
			// The conversion round-trips through text, so it depends on ColorRD.ToString producing
			// a form that ColorConverter can parse.
			return (Color)c.ConvertFrom(color.ToString());
		}
		/// <summary>
		/// Converts from ArctionColorRD to platform dependent color.
		/// </summary>
		/// <param name="color">Color.</param>
		/// <returns>Platform dependent color.</returns>
		public static Color ToWinFormsColor(this ColorRD color)
		{
			return color.ToDrawingColor();
		}
		
		/// <summary>
		/// Convert to WinForms color.
		/// </summary>
		/// <param name="color">Arction.WinForms.Charting color</param>
		/// <returns>WinForms color</returns>
		public static Color ToPublicColor(this Color color)
		{
			return color;
		}
		/// <summary>
		/// Converts from <see cref="RectangleRD"/> to System.Drawing.<see cref="RectangleF"/>
		/// </summary>
		/// <param name="rect">Original <see cref="RectangleRD"/> value</param>
		/// <returns>Converted <see cref="RectangleF"/> value</returns>
		internal static RectangleF ToRectangleF(this RectangleRD rect)
		{
			return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
		}
		/// <summary>
		/// Converts from <see cref="Rectangle"/> to <see cref="RectangleRD"/>
		/// </summary>
		/// <param name="rect">Original <see cref="Rectangle"/> value</param>
		/// <returns>Converted <see cref="RectangleRD"/> value</returns>
		internal static RectangleRD ToRectangleRD(this Rectangle rect)
		{
			return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
		}
		/// <summary>
		/// Converts from CoordXY to new <see cref="Arction.RenderingDefinitions.PointFloat"/>
		/// </summary>
		/// <param name="coord">Original <see cref="CoordXY"/> value</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> value</returns>
		internal static Arction.RenderingDefinitions.PointFloat ToRenderingPointFloat(this CoordXY coord)
		{
			return new Arction.RenderingDefinitions.PointFloat((float)coord.X, (float)coord.Y);
		}
		/// <summary>
		/// Converts from <see cref="ColorRD"/> to platform dependend color.
		/// </summary>
		/// <param name="color">Original <see cref="ColorRD"/> value.</param>
		/// <returns>Converted <see cref="ColorRD"/> value.</returns>
		internal static ColorRD ToCurrentPlatform(this ColorRD color)
		{
			return color;
		}
		
		
		/// <summary>
		/// Get array length by using .NET function
		/// </summary>
		/// <param name="array">Array</param>
		/// <returns>Array length</returns>
		public static int GetItemCount(this Array array)
		{
			return array.Length;
		}
		/// <summary>
		/// Copy array items to another array
		/// </summary>
		/// <param name="array">Source array</param>
		/// <param name="destination">Destination array</param>
		/// <param name="length">Amount of items to copy</param>
		public static void CopyItems(this Array array, Array destination, int length)
		{
			Array.Copy(array, destination, length);
		}
		internal static PointFloat ToPointFloat(this PointDouble pointDouble)
		{
			return new PointFloat((float)pointDouble.X, (float)pointDouble.Y);
		}
		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.PointFloat"/> to <see cref="PointFloat"/>.
		/// </summary>
		/// <param name="renderingPointFloat"><see cref="Arction.RenderingDefinitions.PointFloat"/> value.</param>
		/// <returns>Converted <see cref="PointFloat"/> value.</returns>
		internal static PointFloat ToPointFloat(this Arction.RenderingDefinitions.PointFloat renderingPointFloat)
		{
			return new PointFloat(renderingPointFloat.X, renderingPointFloat.Y);
		}
		/// <summary>
		/// Converts from <see cref="PointFloat"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="pointFloat"><see cref="PointFloat"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat ToRenderingPointFloat(this PointFloat pointFloat)
		{
			return new Arction.RenderingDefinitions.PointFloat(pointFloat.X, pointFloat.Y);
		}

		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.PointFloat"/> to <see cref="RenderingDefinitions.PointFloat"/>.
		/// Converts from Arction pixels to device independent pixels.
		/// </summary>
		/// <param name="renderingPointFloat"><see cref="RenderingDefinitions.PointFloat"/> value.</param>
		/// <returns>Converted <see cref="RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat PointPxToDip(this Arction.RenderingDefinitions.PointFloat renderingPointFloat)
		{

			// Converts X and Y each with its own axis flag, so horizontal and vertical scaling can
			// differ.
			return new Arction.RenderingDefinitions.PointFloat(renderingPointFloat.X.PxToDip(true), renderingPointFloat.Y.PxToDip(false));
		}
		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.PointFloat"/> to <see cref="RenderingDefinitions.PointFloat"/>.
		/// Converts to Arction pixels from device independent pixels.
		/// </summary>
		/// <param name="renderingPointFloat"><see cref="PointFloat"/> value.</param>
		/// <returns>Converted <see cref="PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat PointDipToPx(this Arction.RenderingDefinitions.PointFloat renderingPointFloat)
		{
			// Converts X and Y each with its own axis flag, so horizontal and vertical scaling can
			// differ.
			return new Arction.RenderingDefinitions.PointFloat(renderingPointFloat.X.DipToPx(true), renderingPointFloat.Y.DipToPx(false));
		}
		/// <summary>
		///  Converts from <see cref="RenderingDefinitions.SizeFloat"/> to <see cref="SizeFloat"/>.
		/// </summary>
		internal static SizeFloat ToSizeFloat(this Arction.RenderingDefinitions.SizeFloat renderingSizeF)
		{
			return new SizeFloat(renderingSizeF.Width, renderingSizeF.Height);
		}
		/// <summary>
		/// Converts from <see cref="Keys"/> to <see cref="ModifierKeys"/>.
		/// </summary>
		/// <param name="keys"><see cref="Keys"/> value.</param>
		/// <returns>Converted <see cref="ModifierKeys"/> value.</returns>
		internal static ModifierKeys ToModifierKeys(this Keys keys)
		{
			// Returns early for no keys. Each modifier is added on its own, so combinations such
			// as Ctrl+Shift keep both.
			if (keys == Keys.None)
				return ModifierKeys.None;

			ModifierKeys mk = ModifierKeys.None;

			if (keys.HasFlag(Keys.Alt))
				mk |= ModifierKeys.Alt;
			if (keys.HasFlag(Keys.Control))
				mk |= ModifierKeys.Control;
			if (keys.HasFlag(Keys.Shift))
				mk |= ModifierKeys.Shift;
			// Either Windows key sets the same Win flag.
			if (keys.HasFlag(Keys.LWin) || keys.HasFlag(Keys.RWin))
				mk |= ModifierKeys.Win;

			return mk;
		}
		/// <summary>
		/// Converts from <see cref="Keys"/> to <see cref="ChartKeys"/>.
		/// </summary>
		/// <param name="keys"><see cref="Keys"/> value.</param>
		/// <returns>Converted <see cref="ChartKeys"/> value.</returns>
		internal static ChartKeys ToChartKeys(this Keys keys)
		{
			switch (keys)
			{
				case Keys.G:
					return (ChartKeys.kumiu);
				case Keys.X:
					return (ChartKeys.kumiv);
				case Keys.Y:
					return (ChartKeys.kumiw);
				case Keys.Left:
					return (ChartKeys.kumix);
				case Keys.Right:
					return (ChartKeys.kumiy);
				case Keys.Next:
					return (ChartKeys.kumjb);
				case Keys.Prior:
					return (ChartKeys.kumjc);
				case Keys.Up:
					return (ChartKeys.kumiz);
				case Keys.Down:
					return (ChartKeys.kumja);
				case Keys.Tab:
					return (ChartKeys.kumjd);
				case Keys.F1:
					return (ChartKeys.kumjo);
				case Keys.F2:
					return (ChartKeys.kumjp);
				case Keys.F3:
					return (ChartKeys.kumjq);
				case Keys.F4:
					return (ChartKeys.kumjr);
				case Keys.F5:
					return (ChartKeys.kumjs);
				case Keys.F6:
					return (ChartKeys.kumjt);
				case Keys.F7:
					return (ChartKeys.kumju);
				case Keys.F8:
					return (ChartKeys.kumjv);
				case Keys.F9:
					return (ChartKeys.kumjw);
				case Keys.F10:
					return (ChartKeys.kumjx);
				case Keys.F11:
					return (ChartKeys.kumjy);
				case Keys.F12:
					return (ChartKeys.kumjz);
				case Keys.Oemplus:
					return (ChartKeys.kumka);
				// Shift as a modifier flag and ShiftKey as a key code produce the same chart key.
				case Keys.Shift:
					return (ChartKeys.kumjh);
				case Keys.ShiftKey:
					return (ChartKeys.kumjh);
				// Any key not listed maps to the default chart key.
				default:
					return (ChartKeys.kumit);
			}
		}
		/// <summary>
		/// Converts from a <see cref="RectangleRD"/> to an array of <see cref="Arction.RenderingDefinitions.PointFloat"/>s.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> value.</param>
		/// <param name="closedLines"><see cref="bool"/> for indicating if last end <see cref="Arction.RenderingDefinitions.PointFloat"/> should be separated into a new instance.</param>
		/// <returns>Array of <see cref="Arction.RenderingDefinitions.PointFloat"/>s.</returns>
		internal static Arction.RenderingDefinitions.PointFloat[] ToCornerPoints(this RectangleRD r, bool closedLines = false)
		{
			// Corners run top-left, top-right, bottom-right, bottom-left. With closedLines a fifth
			// point repeats the first, so the outline can be drawn as a closed line strip.
			Arction.RenderingDefinitions.PointFloat[] result = new Arction.RenderingDefinitions.PointFloat[(closedLines) ? 5 : 4];
			result[0] = new Arction.RenderingDefinitions.PointFloat(r.Left, r.Top);
			result[1] = new Arction.RenderingDefinitions.PointFloat(r.Right, r.Top);
			result[2] = new Arction.RenderingDefinitions.PointFloat(r.Right, r.Bottom);
			result[3] = new Arction.RenderingDefinitions.PointFloat(r.Left, r.Bottom);
			if (closedLines)
				result[4] = result[0];

			return result;
		}
		/// <summary>
		/// Converts value from  <see cref="RectangleRD"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>. Uses new RectangleRD X and y coordinates which defines top left position as new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/></param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> object</returns>
		internal static Arction.RenderingDefinitions.PointFloat TopLeft(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.X, r.Y);
		}
		/// <summary>
		/// Converts from <see cref="RectangleRD"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>. Top righ position will be used as new instance of  <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which is propery converted from <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat TopRight(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.Right, r.Top);
		}
		/// <summary>
		/// Converts bottom right inner corner from <see cref="RectangleRD"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which is propery converted from <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat BottomRight(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.Right, r.Bottom);
		}
		/// <summary>
		/// Converts bottom left inner corner from <see cref="RectangleRD"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which is propery converted from <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat BottomLeft(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.X, r.Bottom);
		}
		/// <summary>
		/// Converts value from  <see cref="RectangleXYF"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>. Uses X and y coordinates which define top left position as new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/></param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> object</returns>
		internal static Arction.RenderingDefinitions.PointFloat TopLeft(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.X, r.Y);
		}
		/// <summary>
		/// Converts bottom right inner corner from <see cref="RectangleXYF"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which is propery converted from <see cref="RectangleXYF"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat BottomRight(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.X + r.Width, r.Y + r.Height);
		}
		/// <summary>
		/// Converts passed <see cref="RectangleRD"/> value to normal (no negative width or height) value.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> value to convert</param>
		/// <returns><see cref="RectangleRD"/> value which has no 0 or negative width or height value</returns>
		internal static RectangleRD Normalized(this RectangleRD r)
		{
			MathRoutines.sdays(ref r);
			return r;
		}
		/// <summary>
		/// Converts Size part of <see cref="RectangleRD"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which contains Size part of <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat SizeAsPoint(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.Width, r.Height);
		}
		/// <summary>
		/// Converts Size part of <see cref="RectangleXYF"/> to new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which contains Size part of <see cref="RectangleXYF"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat SizeAsPoint(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.Width, r.Height);
		}
		/// <summary>
		/// Converts half of the size of <see cref="RectangleRD"/> to a new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which contains half of the size of <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat HalfSize(this RectangleRD r)
		{
			return new Arction.RenderingDefinitions.PointFloat(r.Width / 2, r.Height / 2);
		}
		/// <summary>
		/// Converts Center part of <see cref="RectangleRD"/> to a new <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointFloat"/> object, which contains Center part of <see cref="RectangleRD"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat Center(this RectangleRD r)
		{
			// Example: (10,20,30,40) gives the centre (25,40).
			return new Arction.RenderingDefinitions.PointFloat(r.Width / 2 + r.Left, r.Height / 2 + r.Top);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="PointFloat"/> to the destination <see cref="PointFloat"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		public static Double DistanceSquareTo(this PointFloat from, PointFloat dest)
		{
			// Squared distance avoids a square root when only comparing distances. Example: (0,0)
			// to (3,4) gives 25.
			return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="PointFloat"/> to the destination <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		public static Double DistanceSquareTo(this PointFloat from, Arction.RenderingDefinitions.PointFloat dest)
		{
			return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="Arction.RenderingDefinitions.PointFloat"/> to the destination <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		internal static double DistanceSquared(this Arction.RenderingDefinitions.PointFloat from, Arction.RenderingDefinitions.PointFloat dest)
		{
			return (dest.X - from.X) * (dest.X - from.X) + (dest.Y - from.Y) * (dest.Y - from.Y);
		}
		/// <summary>
		/// Reduce Center <see cref="RectangleRD"/> bounds by small amount X.
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> value to change</param>
		/// <param name="technicalDiameter">Reduce factor in pixels</param>
		/// <returns>Changed <see cref="RectangleRD"/> value</returns>
		internal static RectangleRD Shrink(this RectangleRD r, double technicalDiameter)
		{
			// The shrink per side is never less than technicalDiameter. The second argument only
			// wins when technicalDiameter - Width/2 exceeds it, which needs a negative width.
			// Example: Width 10 and diameter 2 give x = max(2, -3) = 2, so the result is 4 pixels
			// narrower and moved 2 to the right. A width under 2 * diameter yields a negative
			// width.
			float x = (float)Math.Max(technicalDiameter, technicalDiameter - r.Width / 2);
			float y = (float)Math.Max(technicalDiameter, technicalDiameter - r.Height / 2);
			return new RectangleRD(r.X + x, r.Y + y, r.Width - 2 * x, r.Height - 2 * y);
		}
		/// <summary>
		/// Reduce Left and Top edges of <see cref="RectangleRD"/> by X and Y
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> value</param>
		/// <param name="minWidthHeight"><see cref="Arction.RenderingDefinitions.PointFloat"/> values to adjust by</param>
		/// <returns>Adjusted <see cref="RectangleRD"/> value</returns>
		internal static RectangleRD Shrink(this RectangleRD r, Arction.RenderingDefinitions.PointFloat minWidthHeight)
		{
			// Same rule as the scalar overload, per axis. Example: Width 20, Height 6 and
			// minWidthHeight (3, 4) give a result 14 wide and -2 high.
			float x = (float)Math.Max(minWidthHeight.X, minWidthHeight.X - r.Width / 2);
			float y = (float)Math.Max(minWidthHeight.Y, minWidthHeight.Y - r.Height / 2);
			return new RectangleRD(r.X + x, r.Y + y, r.Width - 2 * x, r.Height - 2 * y);
		}
		/// <summary>
		/// Moves <see cref="RectangleRD"/> center position to P <see cref="Arction.RenderingDefinitions.PointFloat"/> location
		/// </summary>
		/// <param name="r"><see cref="RectangleRD"/> value</param>
		/// <param name="p">Position as a <see cref="Arction.RenderingDefinitions.PointFloat"/></param>
		/// <returns>Moved <see cref="RectangleRD"/> value</returns>
		internal static RectangleRD CenterTo(this RectangleRD r, Arction.RenderingDefinitions.PointFloat p)
		{
			// Only the location changes; width and height are kept. Example: r (0,0,10,4) centred
			// to (5,5) gives X 0, Y 3.
			Arction.RenderingDefinitions.PointFloat loc = p - r.SizeAsPoint() / 2;
			r.X = loc.X;
			r.Y = loc.Y;
			return r;
		}
		internal static PointFloat NewPointFloat(this Arction.RenderingDefinitions.PointFloat point)
		{

			return new PointFloat(point.X, point.Y);
		}
		/// <summary>
		/// Converts a old <see cref="PointFloat"/> to <see cref="RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="point"><see cref="PointFloat"/> value.</param>
		/// <returns>Converted <see cref="RenderingDefinitions.PointFloat"/> value.</returns>
		internal static RenderingDefinitions.PointFloat NewRenderingPointFloat(this PointFloat point)
		{
			return new RenderingDefinitions.PointFloat(point.X, point.Y);
		}
		/// <summary>
		/// Converts from <see cref="PointDouble"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="pointDouble"><see cref="PointDouble"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat ToRenderingPointFloat(this PointDouble pointDouble)
		{
			return new Arction.RenderingDefinitions.PointFloat((float)pointDouble.X, (float)pointDouble.Y);

		}
		/// <summary>
		/// Convert to <see cref="PointFloat"/>.
		/// </summary>
		/// <param name="alcl"><see cref="RenderingDefinitions.PointFloat"/></param>
		/// <returns>ArctionPointFloat.</returns>
		internal static PointFloat ConvertToPointFloat(this Arction.RenderingDefinitions.PointFloat alcl)
		{
			return alcl.NewPointFloat();
		}

		/// <summary>
		/// Convert to new <see cref="RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="alcl"><see cref="PointFloat"/>.</param>
		/// <returns><see cref="RenderingDefinitions.PointFloat"/></returns>
		internal static Arction.RenderingDefinitions.PointFloat ConvertToRenderingPointFloat(this PointFloat alcl)
		{
			return alcl.NewRenderingPointFloat();
		}
		/// <summary>
		/// Converts given <see cref="PointFloat"/> array to <see cref="RenderingDefinitions.PointFloat"/> array.
		/// </summary>
		/// <param name="pointsFloat"><see cref="PointFloat"/> array.</param>
		/// <returns>Converted <see cref="RenderingDefinitions.PointFloat"/> array.</returns>
		internal static Arction.RenderingDefinitions.PointFloat[] ToRenderingPointFloats(this PointFloat[] pointsFloat)
		{
			var pointsFloatArction = new Arction.RenderingDefinitions.PointFloat[pointsFloat.Length];

			for (int i = 0; i < pointsFloat.Length; i++)
			{
				pointsFloatArction[i] = pointsFloat[i].ConvertToRenderingPointFloat();
			}

			return pointsFloatArction;
		}
		/// <summary>
		/// Converts <see cref="Array"/> to new <see cref="RenderingDefinitions.PointFloat"/>s.
		/// </summary>
		/// <param name="arrayF"><see cref="Array"/> value.</param>
		/// <returns>Converted <see cref="RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat[] ArrayToRenderingPointFloats(this Array arrayF)
		{
			var pointsFloatArction = new Arction.RenderingDefinitions.PointFloat[arrayF.Length];

			for (int i = 0; i < arrayF.Length; i++)
			{
				pointsFloatArction[i] = ((PointFloat)arrayF.GetValue(i)).ConvertToRenderingPointFloat();
			}

			return pointsFloatArction;
		}
		/// <summary>
		/// Converts from <see cref="RectangleRDD"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> object.</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which is converted from <see cref="RectangleRDD"/>.</returns>
		internal static Arction.RenderingDefinitions.PointDouble2D TopLeft(this RectangleRDD r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.X, r.Y);
		}
		/// <summary>
		/// Converts from <see cref="RectangleRDD"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which is converted from <see cref="RectangleRDD"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D BottomRight(this RectangleRDD r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.Right, r.Bottom);
		}
		/// <summary>
		/// Converts from <see cref="RectangleXYF"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which is converted from <see cref="RectangleXYF"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D TopLeftDouble(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.X, r.Y);
		}
		/// <summary>
		/// Converts from <see cref="RectangleXYF"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which is converted from <see cref="RectangleXYF"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D BottomRightDouble(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.X + r.Width, r.Y + r.Height);
		}
		/// <summary>
		/// Converts Size part of <see cref="RectangleRDD"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which contains Size part of <see cref="RectangleRDD"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D SizeAsPoint(this RectangleRDD r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.Width, r.Height);
		}
		/// <summary>
		/// Converts Size part of <see cref="RectangleXYF"/> to new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleXYF"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which contains Size part of <see cref="RectangleXYF"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D SizeAsPointDouble(this RectangleXYF r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.Width, r.Height);
		}
		/// <summary>
		/// Converts half of the size of <see cref="RectangleRDD"/> to a new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which contains half of the size of <see cref="RectangleRDD"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D HalfSize(this RectangleRDD r)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(r.Width / 2, r.Height / 2);
		}
		/// <summary>
		/// Converts Center part of <see cref="RectangleRDD"/> to a new <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> object</param>
		/// <returns>New <see cref="Arction.RenderingDefinitions.PointDouble2D"/> object, which contains Center part of <see cref="RectangleRDD"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D Center(this RectangleRDD r)
		{
			// Example: (10,20,30,40) gives the centre (25,40).
			return new Arction.RenderingDefinitions.PointDouble2D(r.Width / 2 + r.Left, r.Height / 2 + r.Top);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="PointDouble2D"/> to the destination <see cref="PointDouble2D"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		public static double DistanceSquareTo(this PointDouble2D from, PointDouble2D dest)
		{
			return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="PointDouble2D"/> to the destination <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		public static double DistanceSquareTo(this PointDouble2D from, Arction.RenderingDefinitions.PointDouble2D dest)
		{
			return Math.Pow(dest.X - from.X, 2) + Math.Pow(dest.Y - from.Y, 2);
		}
		/// <summary>
		/// Calculates distance squared from the source <see cref="Arction.RenderingDefinitions.PointDouble2D"/> to the destination <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="from">Source</param>
		/// <param name="dest">Destination.</param>
		internal static double DistanceSquared(this Arction.RenderingDefinitions.PointDouble2D from, Arction.RenderingDefinitions.PointDouble2D dest)
		{
			return (dest.X - from.X) * (dest.X - from.X) + (dest.Y - from.Y) * (dest.Y - from.Y);
		}
		/// <summary>
		/// Reduce Center <see cref="RectangleRDD"/> bounds by small amount X.
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> value to change</param>
		/// <param name="technicalDiameter">Reduce factor in pixels</param>
		/// <returns>Changed <see cref="RectangleRDD"/> value</returns>
		internal static RectangleRDD Shrink(this RectangleRDD r, double technicalDiameter)
		{
			// Double version of the RectangleRD Shrink: the offset per side is at least
			// technicalDiameter, and the size shrinks by twice that.
			double x = Math.Max(technicalDiameter, technicalDiameter - r.Width / 2);
			double y = Math.Max(technicalDiameter, technicalDiameter - r.Height / 2);
			return new RectangleRDD(r.X + x, r.Y + y, r.Width - 2 * x, r.Height - 2 * y);
		}
		/// <summary>
		/// Reduce Left and Top edges of <see cref="RectangleRDD"/> by X and Y
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> value</param>
		/// <param name="minWidthHeight"><see cref="Arction.RenderingDefinitions.PointDouble2D"/> values to adjust by</param>
		/// <returns>Adjusted <see cref="RectangleRDD"/> value</returns>
		internal static RectangleRDD Shrink(this RectangleRDD r, Arction.RenderingDefinitions.PointDouble2D minWidthHeight)
		{
			// Same per-axis rule as the PointDouble2D-free overload; results can come out negative
			// when the rectangle is smaller than twice the offset.
			double x = Math.Max(minWidthHeight.X, minWidthHeight.X - r.Width / 2);
			double y = Math.Max(minWidthHeight.Y, minWidthHeight.Y - r.Height / 2);
			return new RectangleRDD(r.X + x, r.Y + y, r.Width - 2 * x, r.Height - 2 * y);
		}
		/// <summary>
		/// Moves <see cref="RectangleRDD"/> center position to P <see cref="Arction.RenderingDefinitions.PointDouble2D"/> location
		/// </summary>
		/// <param name="r"><see cref="RectangleRDD"/> value</param>
		/// <param name="p">Position as a <see cref="Arction.RenderingDefinitions.PointDouble2D"/></param>
		/// <returns>Moved <see cref="RectangleRDD"/> value</returns>
		internal static RectangleRDD CenterTo(this RectangleRDD r, Arction.RenderingDefinitions.PointDouble2D p)
		{
			// Only the location changes; width and height are kept. Example: r (0,0,10,4) centred
			// to (5,5) gives X 0, Y 3.
			Arction.RenderingDefinitions.PointDouble2D loc = p - r.SizeAsPoint() / 2;
			r.X = loc.X;
			r.Y = loc.Y;
			return r;
		}
		internal static PointDouble2D NewPointDouble2D(this Arction.RenderingDefinitions.PointDouble2D point)
		{

			return new PointDouble2D(point.X, point.Y);
		}
		/// <summary>
		/// Converts a old <see cref="PointDouble2D"/> to <see cref="Arction.RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="point"><see cref="PointDouble2D"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointDouble2D"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointDouble2D NewRenderingPointDouble2D(this PointDouble2D point)
		{
			return new Arction.RenderingDefinitions.PointDouble2D(point.X, point.Y);
		}
		/// <summary>
		/// Convert to <see cref="PointDouble2D"/>.
		/// </summary>
		/// <param name="alcl"><see cref="RenderingDefinitions.PointDouble2D"/></param>
		/// <returns>ArctionPointDouble2D.</returns>
		internal static PointDouble2D ConvertToPointDouble2D(this Arction.RenderingDefinitions.PointDouble2D alcl)
		{
			return alcl.NewPointDouble2D();
		}

		/// <summary>
		/// Convert to new <see cref="RenderingDefinitions.PointDouble2D"/>.
		/// </summary>
		/// <param name="alcl"><see cref="PointDouble2D"/>.</param>
		/// <returns><see cref="RenderingDefinitions.PointDouble2D"/></returns>
		internal static Arction.RenderingDefinitions.PointDouble2D ConvertToRenderingPointDouble2D(this PointDouble2D alcl)
		{
			return alcl.NewRenderingPointDouble2D();
		}
		/// <summary>
		/// Converts given <see cref="PointDouble2D"/> array to <see cref="Arction.RenderingDefinitions.PointDouble2D"/> array.
		/// </summary>
		/// <param name="pointsDouble"><see cref="PointDouble2D"/> array.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointDouble2D"/> array.</returns>
		internal static Arction.RenderingDefinitions.PointDouble2D[] ToRenderingPointDouble2Ds(this PointDouble2D[] pointsDouble)
		{
			var pointsDoubleArction = new Arction.RenderingDefinitions.PointDouble2D[pointsDouble.Length];
			for (int i = 0; i < pointsDouble.Length; i++)
			{
				pointsDoubleArction[i] = pointsDouble[i].ConvertToRenderingPointDouble2D();
			}

			return pointsDoubleArction;
		}
		/// <summary>
		/// Convert to new <see cref="PointInt"/>.
		/// </summary>
		/// <param name="alcl"><see cref="Arction.RenderingDefinitions.PointInt"/>.</param>
		/// <returns><see cref="PointInt"/></returns>
		internal static PointInt ToPointInt(this RenderingDefinitions.PointInt alcl)
		{
			return new PointInt(alcl.X, alcl.Y);
		}
		

		/// <summary>
		/// Convert to new <see cref="SizeInt"/>.
		/// </summary>
		/// <param name="alcl"><see cref="Arction.RenderingDefinitions.SizeInt"/>.</param>
		/// <returns><see cref="SizeInt"/></returns>
		internal static SizeInt ToSizeInt(this Arction.RenderingDefinitions.SizeInt alcl)
		{
			return new SizeInt(alcl.Width, alcl.Height);
		}
		/// <summary>
		/// Clear all interfaces derived by <see cref="IDisposable"/> from a <see cref="List{object}"/>,
		/// which may be contained by a <see cref="IList"/> as <see cref="IList"/> items.
		/// </summary>
		/// <param name="list">Items which implement the interface <see cref="IDisposable"/>.</param>
		internal static void DisposeAndClear(this List<object> list)
		{
			// Items are disposed when they are IDisposable. Elements of object[] items are also
			// disposed, but only one level deep. Nulls are skipped.
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				object obj = list[i];

				if (obj is IDisposable)
					(obj as IDisposable).Dispose();
				else if (obj is object[])
				{
					foreach (object o in (obj as object[]))
					{
						if (o is IDisposable)
							(o as IDisposable).Dispose();
					}
				}
			}
			list.Clear();
		}
		/// <summary>
		/// Clear all items of type interface <see cref="IDisposable"/> from a <see cref="List{T}"/>.
		/// </summary>
		/// <param name="list"></param>
		internal static void DisposeItemsAndClear<T>(this List<T> list) where T : IDisposable
		{
			if (list == null)
				return;

			// Enumerates the live list. If a Dispose call changes the list, List<T> throws
			// InvalidOperationException; use DisposeCopyAndClear when that can happen.
			foreach (T o in list)
			{
				IDisposable disposable = o as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			list.Clear();
		}
		/// <summary>
		/// Clear all items of type interface <see cref="IDisposable"/> from a <see cref="List{T}"/>.
		/// </summary>
		/// <param name="list"></param>
		internal static void DisposeCopyAndClear<T>(this List<T> list) where T : IDisposable
		{
			if (list == null)
				return;

			// Disposes a snapshot taken with ToArray, so a Dispose that adds to or removes from
			// this list cannot break the enumeration. The list is cleared only after every item
			// has been disposed.
			DisposeAll(list.ToArray());
			list.Clear();
		}
		/// <summary>
		/// Dispose IDisposable objects from an IEnumerable.
		/// </summary>
		/// <typeparam name="T">Must be IDisposable.</typeparam>
		/// <param name="array">The array to be processed.</param>
		internal static void DisposeAll<T>(this IEnumerable<T> array) where T : IDisposable
		{
			if (array == null)
				return;

			foreach (T o in array)
			{
				IDisposable disposable = o as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}
		/// <summary>
		/// Converts from pixel based position and size to <see cref="RectangleRD"/>, just enough to contain the point that has defined pixel size.
		/// Nicknamed 'Pix'.
		/// </summary>
		/// <param name="p">Pixel based position.</param>
		/// <param name="technicalDiameter">Technical diameter of the pin, pixels.</param>
		/// <returns>Outer rectangle for the point, size from technical size.</returns>
		internal static RectangleRD ToPixelRectangle(this RenderingDefinitions.PointFloat p, float technicalDiameter)
		{
			// The point sits at the centre. Example: p (10,10) with diameter 4 gives the rectangle
			// (8,8,4,4).
			float x = technicalDiameter / 2f;
			return new RectangleRD(p.X - x, p.Y - x, technicalDiameter, technicalDiameter);
		}
		/// <summary>
		/// Returns a list of <see cref="Arction.RenderingDefinitions.PointFloat"/>s. The first <see cref="Arction.RenderingDefinitions.PointFloat"/>
		/// is located in the center of the given <see cref="RectangleRD"/>.
		/// </summary>
		/// <param name="r">Defining <see cref="RectangleRD"/>.</param>
		/// <param name="center">Center of the <see cref="RectangleRD"/>.</param>
		/// <param name="angle">Angle of the <see cref="Arction.RenderingDefinitions.PointFloat"/>s.</param>
		/// <returns>A list of <see cref="Arction.RenderingDefinitions.PointFloat"/>s.</returns>
		internal static List<Arction.RenderingDefinitions.PointFloat> GetPoints(this RectangleRD r, Arction.RenderingDefinitions.PointFloat center, double angle)
		{
			return MathRoutines.sdaxr(center, angle, r);
		}
		/// <summary>
		/// Returns a list of <see cref="Arction.RenderingDefinitions.PointFloat"/>s. The first <see cref="Arction.RenderingDefinitions.PointFloat"/>
		/// is located in the center of the given <see cref="RectangleRD"/>.
		/// </summary>
		internal static List<Arction.RenderingDefinitions.PointFloat> GetPoints(this RectangleRD r, Arction.RenderingDefinitions.PointFloat center, double angle, double width, double height)
		{
			return MathRoutines.sdaxq(center, angle, r, width, height);
		}
		/// <summary>
		/// Returns a list of <see cref="Arction.RenderingDefinitions.PointFloat"/>s. The first <see cref="Arction.RenderingDefinitions.PointFloat"/>
		/// is located in the center of the given <see cref="RectangleRD"/>.
		/// </summary>
		internal static List<Arction.RenderingDefinitions.PointFloat> GetPoints(this RectangleRD r, Arction.RenderingDefinitions.PointFloat center, Arction.RenderingDefinitions.PointFloat position)
		{
			return MathRoutines.sdaxp(r, center, position);
		}
		/// <summary>
		/// Returns the closest <see cref="Arction.RenderingDefinitions.PointFloat"/> to the given <see cref="Arction.RenderingDefinitions.PointFloat"/> value.
		/// </summary>
		/// <param name="list">List containing values to measure.</param>
		/// <param name="target"><see cref="Arction.RenderingDefinitions.PointFloat"/> value.</param>
		/// <returns>The closest <see cref="Arction.RenderingDefinitions.PointFloat"/> from the list to the target.</returns>
		internal static Arction.RenderingDefinitions.PointFloat Closest(this List<Arction.RenderingDefinitions.PointFloat> list, Arction.RenderingDefinitions.PointFloat target)
		{
			int n = list.Count;
			Arction.RenderingDefinitions.PointFloat bestPoint = target;
			// An empty list returns the target itself rather than throwing.
			if (n > 0)
			{
				bestPoint = list[0];
				// Ties keep the earlier element, because only a strictly smaller score replaces
				// the best point.
				double bestScore = target.DistanceCbSquareTo(bestPoint);
				for (int i = 1; i < n; i++)
				{
					double score = target.DistanceCbSquareTo(list[i]);
					if (score < bestScore)
					{
						bestScore = score;
						bestPoint = list[i];
					}
				}
			}
			return bestPoint;
		}
		/// <summary>
		/// Normalizes the given <see cref="SharpDX.Vector3"/> value.
		/// </summary>
		/// <param name="normalize"><see cref="SharpDX.Vector3"/> value to normalize.</param>
		internal static SharpDX.Vector3 ToNormalized(this SharpDX.Vector3 normalize)
		{
			// The parameter is a copy, so the caller's vector is not changed.
			normalize.Normalize();
			return normalize;
		}
		/// <summary>
		/// Normalizes the given <see cref="SharpDX.Vector4"/> value.
		/// </summary>
		/// <param name="normalize"><see cref="SharpDX.Vector4"/> value to normalize.</param>
		internal static SharpDX.Vector4 ToNormalized(this SharpDX.Vector4 normalize)
		{
			normalize.Normalize();
			return normalize;
		}
		/// <summary>
		/// Converts a <see cref="SharpDX.Vector4"/> to a normalized <see cref="SharpDX.Vector3"/>.
		/// </summary>
		/// <param name="convert"><see cref="SharpDX.Vector4"/> value to convert.</param>
		/// <returns>The converted <see cref="SharpDX.Vector3"/> value.</returns>
		internal static SharpDX.Vector3 ToNormalizedVector3(this SharpDX.Vector4 convert)
		{
			// The cast drops W before normalizing. Example: (3,4,0,9) becomes (0.6,0.8,0).
			SharpDX.Vector3 vector = (SharpDX.Vector3)convert;
			vector.Normalize();
			return vector;
		}
		/// <summary>
		/// Get angle in degrees between two vectors.
		/// </summary>
		/// <param name="v1">First vector</param>
		/// <param name="v2">Second vector</param>
		/// <returns>Angle in degrees</returns>
		internal static double AngleDegrees(this SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			return MathRoutines.sdazb(v1, v2).RadToDeg();
		}

		/// <summary>
		/// Gets angle in radians between two vectors.
		/// </summary>
		/// <param name="v1">First vector</param>
		/// <param name="v2">Second vector</param>
		/// <returns>Angle in radians</returns>
		internal static double AngleRadians(this SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			return MathRoutines.sdazb(v1, v2);
		}

		/// <summary>
		/// Determine whether angle between two vectors is not acute
		/// </summary>
		/// <param name="v1">First vector</param>
		/// <param name="v2">Second vector</param>
		/// <returns>True, if it is not acute</returns>
		internal static bool IsNotAcute(this SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			return MathRoutines.sdazc(v1, v2);
		}

		/// <summary>
		/// Get Cross product of two vectors
		/// </summary>
		/// <param name="v1">First vector</param>
		/// <param name="v2">Second vector</param>
		/// <returns>Vector3</returns>
		internal static SharpDX.Vector3 CrossProduct(this SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			return MathRoutines.sdayw(v1, v2);
		}
		/// <summary>
		/// Determines whether the given value exists.
		/// </summary>
		/// <param name="chart">A reference to <seealso cref="LightningChart"/>.</param>
		/// <param name="autoRedraw">Indicates if the AutoRedraw value should be checked.</param>
		/// <returns><see langword="true"/> if exists, <see langword="false"/> otherwise.</returns>
		internal static bool Exists(this LightningChart chart, bool autoRedraw = false)
		{
			return chart != null;
		}
		/// <summary>
		/// Disposes an <see cref="IDisposable"/> 
		/// </summary>
		/// <param name="d"></param>
		internal static void SafeDispose(this IDisposable d)
		{
			// A null reference is ignored.
			if (d != null)
				d.Dispose();
		}
		internal static Arction.RenderingDefinitions.LinePattern ToRenderingLinePattern(this LinePattern linePattern)
		{
			return linePattern;
		}
		internal static LinePattern ToLinePattern(this Arction.RenderingDefinitions.LinePattern linePattern)
		{
			return linePattern;
		}
		internal static int ToIndex(this eexgx position) { return position == (eexgx.idbtc) ? 0 : 1; }
		internal static int ToAlternateIndex(this eexgx position) { return position == (eexgx.idbta) ? 0 : 1; }
		internal static eexgx Flip(this eexgx position) { return position == (eexgx.idbtc) ? (eexgx.idbtb) : (eexgx.idbtc); }
		/// <summary>
		/// Converts from <see cref="PointIntXY"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="pointIntXY"><see cref="PointIntXY"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat ToRenderingPointFloat(this PointIntXY pointIntXY)
		{
			return new Arction.RenderingDefinitions.PointFloat((float)pointIntXY.X, (float)pointIntXY.Y);
		}
		/// <summary>
		/// Advanced RenderToBitmap increments this value, so all AutoRedraws are handled as wanted.
		/// (If the value isnt incremented, all AutoRedraws are going to be handled,
		/// but for example when a B series is cleared.)
		/// When the value of this is something rather than 0, AutoRedraw methods should not be working.
		/// </summary>
		internal static void BeginSuppressAutoRedraw(this LightningChart chart)
		{
			// This is a counter, not a flag, so nested Begin/End pairs work: redraw stays
			// suppressed until every Begin has had its End. Each Begin must be matched by exactly
			// one End, or the count never returns to 0.
			if (chart != null)
				chart.dsvco++;

		}
		/// <summary>
		/// Advanced RenderToBitmap increments, then decrements this value, which means
		/// that AutoRedraws should now be handled as normal.
		/// </summary>
		internal static void EndSuppressAutoRedraw(this LightningChart chart)
		{
			// Must pair with exactly one earlier BeginSuppressAutoRedraw; an extra call drives the
			// counter below zero.
			if (chart != null)
				chart.dsvco--;

		}
		/// <summary>
		/// Determines if an array contains a certain item.
		/// </summary>
		internal static bool ContainsItem<T>(this T[] array, T item) where T : IComparable
		{
			foreach (T element in array)
			{
				// Compares with item.Equals, not CompareTo.
				if (item.Equals(element))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Disposes the <see cref="IRenderer"/>s texture with the texture id value of the given value and changes texture id to <see langword="-1"/> no matter the value.
		/// </summary>
		/// <param name="chart">A reference to <seealso cref="LightningChart"/>.</param>
		/// <param name="texture">Reference to the texture in case there might be more than 1 texture.</param>
		internal static void DisposeChartTexture(this LightningChart chart, ref int texture)
		{
			// Only non-negative ids are passed on, and only when the chart and its renderer exist.
			if (-1 < texture && (chart as LightningChart) != null && chart.m_rd != null)
				chart.m_rd.DisposeTexture(texture);

			// The id is reset to -1 even when nothing was disposed, so a second call with the same
			// variable never disposes the same texture twice.
			texture = -1;
		}
		/// <summary>
		/// Determines if a list contains 2 or more same items.
		/// </summary>
		internal static bool HasDuplicates<T>(this List<T> list)
		{
			// Every pair is compared once with Equals, so the cost is quadratic. Lists with zero
			// or one item return false.
			for (int i = 0; i < list.Count - 1; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					if (list[i].Equals(list[j]))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Converts <see cref="SurfaceWireframeType"/> to <see cref="SurfaceWireframeType3D"/>.
		/// </summary>
		/// <param name="wireframeType"><see cref="SurfaceWireframeType"/> value.</param>
		/// <returns>New <see cref="SurfaceWireframeType3D"/> value.</returns>
		internal static SurfaceWireframeType3D ToWireframeType3D(this SurfaceWireframeType wireframeType)
		{

			// Unlisted values map to None.
			switch (wireframeType)
			{
				case SurfaceWireframeType.Dots: return SurfaceWireframeType3D.Dots;
				case SurfaceWireframeType.DotsPaletted: return SurfaceWireframeType3D.DotsPalettedByValue;
				case SurfaceWireframeType.DotsSourcePointColored: return SurfaceWireframeType3D.DotsSourcePointColored;
				case SurfaceWireframeType.None: return SurfaceWireframeType3D.None;
				case SurfaceWireframeType.Wireframe: return SurfaceWireframeType3D.Wireframe;
				case SurfaceWireframeType.WireframePalettedByValue: return SurfaceWireframeType3D.WireframePalettedByValue;
				case SurfaceWireframeType.WireframeSourcePointColored: return SurfaceWireframeType3D.WireframeSourcePointColored;
				default: return SurfaceWireframeType3D.None;
			}
		}
		/// <summary>
		/// Converts from <see cref="SharpDX.Vector2"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/>.
		/// </summary>
		/// <param name="size"><see cref="SharpDX.Vector2"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.PointFloat"/> value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat ToRenderingPointFloat(this SharpDX.Vector2 size)
		{
			return new RenderingDefinitions.PointFloat(size.X, size.Y);

		}
		/// <summary>
		/// Converts from <see cref="Alignment"/> to a double value representing a pixel movement value.
		/// </summary>
		/// <param name="alignment"><see cref="Alignment"/> value.</param>
		/// <returns>Converted pixel movement value.</returns>
		internal static double ToMovementFactor(this Alignment alignment)
		{
			switch (alignment)
			{
				// Center gives 0.5, Near gives 1, and Far or any unlisted value gives 0.
				case Alignment.Center: return 0.5;
				case Alignment.Far: break;
				case Alignment.Near: return 1;

			}
			return 0;
		}
		/// <summary>
		/// Converts from <see cref="YAxisTitleAlignmentHorizontal"/> to a double value representing a pixel movement value.
		/// </summary>
		/// <param name="alignment"><see cref="YAxisTitleAlignmentHorizontal"/> value.</param>
		/// <returns>Converted pixel movement value.</returns>
		internal static double ToMovementFactor(this YAxisTitleAlignmentHorizontal alignment)
		{
			return ToAlignment(alignment).ToMovementFactor();
		}
		/// <summary>
		/// Converts from <see cref="AlignmentHorizontal"/> to a double value representing a pixel movement value.
		/// </summary>
		/// <param name="alignment"><see cref="AlignmentHorizontal"/> value.</param>
		/// <returns>Converted pixel movement value.</returns>
		internal static double ToMovementFactor(this AlignmentHorizontal alignment)
		{
			return ToAlignment(alignment).ToMovementFactor();
		}
		/// <summary>
		/// Converts from <see cref="YAxisTitleAlignmentHorizontal"/> to <see cref="Alignment"/>.
		/// </summary>
		/// <param name="horizontal"><see cref="YAxisTitleAlignmentHorizontal"/> value.</param>
		/// <returns>Converted <see cref="Alignment"/> value.</returns>
		internal static Alignment ToAlignment(this YAxisTitleAlignmentHorizontal horizontal)
		{
			// Direct cast; this relies on the two enums sharing numeric values.
			return (Alignment)horizontal;
		}
		/// <summary>
		/// Converts from <see cref="AlignmentHorizontal"/> to <see cref="Alignment"/>.
		/// </summary>
		/// <param name="horizontal"><see cref="AlignmentHorizontal"/> value.</param>
		/// <returns>Converted <see cref="Alignment"/> value.</returns>
		internal static Alignment ToAlignment(this AlignmentHorizontal horizontal)
		{
			switch (horizontal)
			{
				case AlignmentHorizontal.Left: return Alignment.Near;
				case AlignmentHorizontal.Center: return Alignment.Center;
				case AlignmentHorizontal.Right: return Alignment.Far;

			}

			// Reached only for values outside the three named members. It breaks into an attached
			// debugger and then returns the raw numeric value cast across.
			System.Diagnostics.Debugger.Break();
			return (Alignment)horizontal;
		}
		/// <summary>
		/// Converts from <see cref="AlignmentVertical"/> to <see cref="Alignment"/>.
		/// </summary>
		/// <param name="vertical"><see cref="AlignmentVertical"/> value.</param>
		/// <returns>Converted <see cref="Alignment"/> value.</returns>
		internal static Alignment ToAlignment(this AlignmentVertical vertical)
		{
			switch (vertical)
			{
				// Top is Far and Bottom is Near, the reverse of the horizontal mapping where Left
				// is Near.
				case AlignmentVertical.Top: return Alignment.Far;
				case AlignmentVertical.Center: return Alignment.Center;
				case AlignmentVertical.Bottom: return Alignment.Near;

			}

			// Reached only for values outside the three named members. It breaks into an attached
			// debugger and then returns the raw numeric value cast across. Top maps to Far and
			// Bottom maps to Near.
			System.Diagnostics.Debugger.Break();
			return (Alignment)vertical;
		}
		/// <summary>
		/// Converts from <see cref="Alignment"/> to <see cref="YAxisTitleAlignmentHorizontal"/>.
		/// </summary>
		/// <param name="horizontal"><see cref="Alignment"/> value.</param>
		/// <returns>Converted <see cref="YAxisTitleAlignmentHorizontal"/> value.</returns>
		internal static YAxisTitleAlignmentHorizontal ToYAxisTitleAlignment(this Alignment horizontal)
		{
			// Direct cast; this relies on the two enums sharing numeric values.
			return (YAxisTitleAlignmentHorizontal)horizontal;
		}

		/// <summary>
		/// Nicknamed "2 Tau", which means "full circle". For example (tau * 0.5) means half circle (180 degrees).
		/// </summary>
		internal static double ToTurns(this double num)
		{
			// Converts radians to fractions of a full circle. Example: PI gives 0.5 and 2*PI gives
			// 1.
			return (num / (Math.PI * 2));
		}
		/// <summary>
		/// Clear all interfaces derived by <see cref="IDisposable"/> 
		/// which may be contained by an array as items.
		/// </summary>
		/// <param name="list">Items which implement the interface <see cref="IDisposable"/>.</param>
		internal static void DisposeItems(this object[] list)
		{
			// Nulls and items that are not IDisposable are skipped. The array itself is not
			// cleared.
			if (list == null)
				return;
			for (int i = 0; i < list.Length; i++)
			{
				object obj = list[i];
				if (obj is IDisposable)
					(obj as IDisposable).Dispose();
			}
		}
		/// <summary>
		/// Frees the draw data of all <see cref="IDDContainer"/>s.
		/// </summary>
		/// <param name="list"></param>
		internal static void FreeDrawDataAll<T>(this IList<T> list) where T : IDDContainer
		{
			if (list == null)
				return;

			// Calls FreeDrawData on every container; a null list does nothing.
			foreach (T container in list)
			{
				container.FreeDrawData();
			}
		}
		/// <summary>
		/// Determines whether two <see cref="SeriesPoint"/> values have the same X and Y.
		/// </summary>
		internal static bool EqualsXY(this SeriesPoint point, SeriesPoint other)
		{

			// Exact equality of the coordinates, with no tolerance.
			return point.X == other.X && point.Y == other.Y;

		}
		/// <summary>
		/// Determines whether two <see cref="PointDouble2D"/> values have the same X and Y.
		/// </summary>
		internal static bool EqualsXY(this PointDouble2D point, PointDouble2D other)
		{

			return point.X == other.X && point.Y == other.Y;

		}
		/// <summary>
		/// Calculates squared distance between two <see cref="SeriesPoint"/> values.
		/// </summary>
		internal static double DistanceSquared(this SeriesPoint point, SeriesPoint other)
		{
			return Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2);
		}
		/// <summary>
		/// Calculates squared distance between two <see cref="PointDouble2D"/> values.
		/// </summary>
		internal static double DistanceSquared(this PointDouble2D point, PointDouble2D other)
		{
			return Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2);
		}

		/// <summary>
		/// Safely convert an <see cref="IList"/> to an array of type <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		internal static T[] ToTypedArray<T>(this IList list)
		{
			if (list == null)
				return new T[0];
			int count = list.Count;
			T[] result = new T[count];
			if (count > (1000 * 1000))
			{
				// Above one million items the copy runs in parallel. Each index is written by
				// exactly one iteration, so the workers never share a slot. The cast goes through
				// dynamic, so conversions that a plain unboxing cast would reject (for example a
				// boxed int into a double array) are resolved at run time instead.
				System.Threading.Tasks.Parallel.For(0, count, eexgo.kdxmq, i => { result[i] = (T)(dynamic)list[i]; });
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					result[i] = (T)(dynamic)list[i];
				}
			}
			return result;
		}
		/// <summary>
		/// Determines whether the actual device type satisfies the requested device type.
		/// </summary>
		/// <param name="requested">Requested device type.</param>
		/// <param name="actual">Actual device type.</param>
		/// <returns><see langword="true"/> if the actual device type satisfies the request.</returns>
		internal static bool IsCompatibleWith(this RendererDeviceType requested, RendererDeviceType actual)
		{
			switch (requested)
			{
				case RendererDeviceType.None:
				case RendererDeviceType.Auto:
				case RendererDeviceType.AutoPreferD11:
				case RendererDeviceType.AutoPreferD9:
					return actual != RendererDeviceType.None;

				case RendererDeviceType.HardwareOnlyD11:
				case RendererDeviceType.HardwareOnlyD9:
				case RendererDeviceType.SoftwareOnlyD11:
				case RendererDeviceType.SoftwareOnlyD9:
					return actual == requested;

				default:
					throw new ArgumentException(eexkz.snhnm(56067));
			}
		}
		/// <summary>
		/// Converts from a list of <see cref="Arction.RenderingDefinitions.EngineWarning"/> to a .NET array.
		/// </summary>
		/// <param name="list">List of engine warnings.</param>
		/// <returns>Converted .NET array.</returns>
		internal static EngineWarning[] ToEngineWarnings(this List<Arction.RenderingDefinitions.EngineWarning> list)
		{
			if (list == null)
				return new EngineWarning[0];

			var count = list.Count;
			var rapsWarnings = new EngineWarning[count];
			for (int i = 0; i < count; i++)
			{
				rapsWarnings[i] = (EngineWarning)list[i];
			}
			return rapsWarnings;
		}
		/// <summary>
		/// Converts from <see cref="RenderOptionsCommon"/> to <see cref="EngineInitSettings"/>.
		/// </summary>
		/// <param name="renderOptions"><see cref="RenderOptionsCommon"/> value.</param>
		/// <returns>Converted <see cref="EngineInitSettings"/> value.</returns>
		internal static EngineInitSettings ToEngineInitSettings(this Arction.WinForms.Charting.Views.RenderOptionsCommon renderOptions)
		{
			var engineFlags = new EngineInitSettings
			{
				antiAliasFactor = renderOptions.AntiAliasLevel,
				D2DEnabled = renderOptions.m_bD2DEnabled,
				fontQuality = renderOptions.m_fontsQuality,
				forceDeviceCreateOnResize = renderOptions.m_bForceDeviceCreateOnResize,
				gpuPreference = renderOptions.m_gpuPreference,
				HeadlessMode = renderOptions.HeadlessMode,
				waitForVSync = renderOptions.m_bVSync
			};
			return engineFlags;
		}
		/// <summary>
		/// Removes and deletes an item from a <see cref="IList{T}"/> at the given index.
		/// </summary>
		/// <typeparam name="T">The specified data type of list.</typeparam>
		/// <param name="list">The list that the item will be deleted from.</param>
		/// <param name="i">The index of the item to delete.</param>
		public static void RemoveAndDispose<T>(this IList<T> list, int i) where T : IDisposable
		{
			// The range check runs before anything is read or removed, so an out-of-range index
			// leaves the list untouched.
			if (i >= list.Count || i < 0)
				throw new IndexOutOfRangeException(eexkz.snhnm(56100));

			T obj = list[i];

			// The item is removed before it is disposed, so the list never holds an item that is
			// already disposed, even if Dispose throws.
			list.RemoveAt(i);
			obj.Dispose();
		}
		/// <summary>
		/// Removes and deletes an item from a <see cref="IList"/> at the given index.
		/// </summary>
		/// <param name="list">The list that the item will be deleted from.</param>
		/// <param name="i">The index of the item to delete.</param>
		public static void RemoveAndDispose(this IList list, int i)
		{
			// The range check runs before anything is read or removed, so an out-of-range index
			// leaves the list untouched.
			if (i >= list.Count || i < 0)
				throw new IndexOutOfRangeException(eexkz.snhnm(56184));

			object obj = list[i];

			list.RemoveAt(i);

			// Items that do not implement IDisposable are still removed, only without disposing.
			if (obj is IDisposable)
				(obj as IDisposable).Dispose();
		}

		/// <summary>
		/// Returns the given <see cref="Rectangle"/> value unchanged.
		/// </summary>
		/// <param name="rectangle"><see cref="Rectangle"/> value.</param>
		/// <returns>The same <see cref="Rectangle"/> value.</returns>
		internal static System.Drawing.Rectangle ToDrawingRectangle(this Rectangle rectangle)
		{
			return rectangle;
		}
		/// <summary>
		/// Converts from <see cref="PointShapeStyle"/> class to a new <see cref="PointShapeStyleRendering"/> value.
		/// </summary>
		/// <param name="shape"><see cref="PointShapeStyle"/>.</param>
		/// <returns>New <see cref="PointShapeStyleRendering"/>.</returns>
		internal static PointShapeStyleRendering ToRenderingStyle(this PointShapeStyle shape)
		{
			var val = new PointShapeStyleRendering();
			shape.CopyToRenderingStyle(ref val);
			return val;
		}
		/// <summary>
		/// Converts from <see cref="PointShapeStyle"/> class to <see cref="PointShapeStyleRendering"/> value.
		/// </summary>
		/// <param name="shape"><see cref="PointShapeStyle"/>.</param>
		/// <param name="val">New <see cref="PointShapeStyleRendering"/> values will be assigned here.</param>
		internal static void CopyToRenderingStyle(this PointShapeStyle shape, ref PointShapeStyleRendering val)
		{
			// A null target is replaced by a new instance, which the caller receives through the
			// ref parameter.
			if (val == null)
				val = new PointShapeStyleRendering();

			val.m_bAntialiasing = shape.m_bAntialiasing;
			val.m_bIsBitmapShape = shape.qqfdy;
			val.m_iBitmapAlphaLevel = shape.m_iBitmapAlphaLevel;
			val.m_bUseImageSize = shape.m_bUseImageSize;
			val.m_color1 = shape.qqfdz;
			val.m_color1UI = shape.m_color1UI;
			val.m_color2 = shape.qqfea;
			val.m_color2UI = shape.m_color2UI;
			val.m_color3 = shape.qqffr;
			val.m_color3UI = shape.m_color3UI;
			val.m_colorBitmapImageTint = shape.qqffs;
			val.m_colorBitmapImageTintUI = shape.m_colorBitmapImageTintUI;
			val.m_colorBorder = shape.qqffq;
			val.m_colorBorderUI = shape.m_colorBorderUI;
			val.m_enumGradientFill = shape.m_enumGradientFill;
			val.m_enumLinearGradientDirection = shape.m_enumLinearGradientDirection;
			val.m_enumShape = shape.m_enumShape;
			val.m_dAngle = shape.m_dAngle;
			val.m_dBodyThickness = shape.m_dBodyThickness;
			val.m_dBorderWidth = shape.m_dBorderWidth;
			val.m_dHeight = shape.m_dHeight;
			val.m_dWidth = shape.m_dWidth;
			val.m_textureWidth = shape.qqfft;
			val.m_textureHeight = shape.qqffu;
		}
		/// <summary>
		/// Converts from <see cref="PointFloatXYZ"/> to <see cref="SharpDX.Vector3"/>.
		/// </summary>
		/// <param name="point"><see cref="PointFloatXYZ"/> value.</param>
		/// <returns>Converted <see cref="SharpDX.Vector3"/> value.</returns>
		internal static SharpDX.Vector3 ToVector3(this PointFloatXYZ point)
		{
			return new SharpDX.Vector3(point.m_fX, point.m_fY, point.m_fZ);

		}
		/// <summary>
		/// Converts from <see cref="PointDoubleXYZ"/> to <see cref="SharpDX.Vector3"/> .
		/// </summary>
		/// <param name="point"><see cref="PointDoubleXYZ"/> value.</param>
		/// <returns>Converted <see cref="SharpDX.Vector3"/> value.</returns>
		internal static SharpDX.Vector3 ToVector3(this PointDoubleXYZ point)
		{
			return new SharpDX.Vector3((float)point.m_dX, (float)point.m_dY, (float)point.m_dZ);

		}
		/// <summary>
		/// Converts from <see cref="PointInt"/> to <see cref="SharpDX.Vector2"/> .
		/// </summary>
		/// <param name="point"><see cref="PointInt"/> value.</param>
		/// <returns>Converted <see cref="SharpDX.Vector2"/> value.</returns>
		internal static SharpDX.Vector2 ToVector2(this PointInt point)
		{
			return new SharpDX.Vector2(point.X, point.Y);
		}
		/// <summary>
		/// Converts from <see cref="PointInt"/> to <see cref="Arction.RenderingDefinitions.Double2"/> .
		/// </summary>
		/// <param name="point"><see cref="PointInt"/> value.</param>
		/// <returns>Converted <see cref="Arction.RenderingDefinitions.Double2"/> value.</returns>
		internal static Arction.RenderingDefinitions.Double2 ToDouble2(this PointInt point)
		{
			return new Arction.RenderingDefinitions.Double2(point.X, point.Y);
		}

		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.Double2"/> to <see cref="PointInt"/>.
		/// </summary>
		/// <param name="from">Converted value</param>
		/// <param name="rounding">Rounding mode.</param>
		/// <returns>Converted value</returns>
		internal static PointInt ToPointInt(this Arction.RenderingDefinitions.Double2 from, eexen rounding)
		{
			// Truncation toward zero: -1.7 becomes -1.
			if (rounding == eexen.hdtcu)
				return new PointInt((int)from.X, (int)from.Y);
			// Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
			if (rounding == (eexen.hdtcw))
				return new PointInt((int)Math.Round(from.X), (int)Math.Round(from.Y));

			// Any other rounding mode throws.
			throw new NotImplementedException(eexkz.snhnm(55964));
		}
		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.Double2"/> to <see cref="SharpDX.Vector2"/> .
		/// </summary>
		/// <param name="point"><see cref="Arction.RenderingDefinitions.Double2"/> value.</param>
		/// <returns>Converted <see cref="SharpDX.Vector2"/> value.</returns>
		internal static SharpDX.Vector2 ToVector2(this Arction.RenderingDefinitions.Double2 point)
		{
			return new SharpDX.Vector2((float)point.X, (float)point.Y);
		}
		/// <summary>
		/// Converts from <see cref="PointShapeStyle"/> to <see cref="Arction.RenderingDefinitions.PointShapeData"/>.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointShapeData ToPointShapeData(this PointShapeStyle renderingShapeStyle)
		{
			Arction.RenderingDefinitions.PointShapeData shapeData = new Arction.RenderingDefinitions.PointShapeData
			{
				angle = (float)renderingShapeStyle.m_dAngle,
				antialiasing = renderingShapeStyle.m_bAntialiasing,
				bodyThickness = (float)renderingShapeStyle.m_dBodyThickness,
				borderWidth = (float)renderingShapeStyle.m_dBorderWidth,
				color1 = renderingShapeStyle.qqfdz.ToArgb(),
				color2 = renderingShapeStyle.qqfea.ToArgb(),
				color3 = renderingShapeStyle.qqffr.ToArgb(),
				colorBitmapTint = renderingShapeStyle.qqffs.ToArgb(),
				colorBorder = renderingShapeStyle.qqffq.ToArgb(),
				gradientDirection = (Arction.RenderingDefinitions.LinearGradientDirection)renderingShapeStyle.m_enumLinearGradientDirection,
				gradientFillPoint = (Arction.RenderingDefinitions.GradientFillPoint)renderingShapeStyle.m_enumGradientFill,
				height = (float)renderingShapeStyle.m_dHeight,
				shape = (Arction.RenderingDefinitions.Shape)renderingShapeStyle.m_enumShape,
				textureID = renderingShapeStyle.qqfdx,
				width = (float)renderingShapeStyle.m_dWidth
			};
			// The image's own size replaces width and height only when UseImageSize is set and a
			// texture id is non-negative; otherwise the style's width and height stay.
			if (renderingShapeStyle.m_bUseImageSize && 0 <= (int)shapeData.textureID)
			{
				shapeData.width = renderingShapeStyle.qqfft;
				shapeData.height = renderingShapeStyle.qqffu;
			}
			return shapeData;
		}
		/// <summary>
		/// Converts from <see cref="Arction.WinForms.Charting.Views.View3D.PointStyle3D"/> to <see cref="Arction.RenderingDefinitions.PointShapeData"/>.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointShapeData ToPointShapeData(this Arction.WinForms.Charting.Views.View3D.PointStyle3D renderingShapeStyle)
		{
			Arction.RenderingDefinitions.PointShapeData shapeData = new Arction.RenderingDefinitions.PointShapeData();
			// The 2D style fields are copied first. The 3D fields set after it are always written,
			// so they take precedence over anything the 2D conversion filled in.
			if (renderingShapeStyle.m_shape2D != null)
				shapeData = renderingShapeStyle.m_shape2D.ToPointShapeData();
			shapeData.DetailLevel = renderingShapeStyle.m_iDetailLevel;
			shapeData.Shape3D = renderingShapeStyle.m_shape;
			shapeData.ShapeType = renderingShapeStyle.m_shapeType;
			if (renderingShapeStyle.m_size != null)
				shapeData.Size3D = new Arction.RenderingDefinitions.SizeFloat3D((float)renderingShapeStyle.m_size.m_dWidth
					, (float)renderingShapeStyle.m_size.m_dHeight, (float)renderingShapeStyle.m_size.m_dDepth);
			shapeData.RotateX = renderingShapeStyle.m_rotation.m_dX;
			shapeData.RotateY = renderingShapeStyle.m_rotation.m_dY;
			shapeData.RotateZ = renderingShapeStyle.m_rotation.m_dZ;
			return shapeData;
		}
		internal static Arction.RenderingDefinitions.PointShapeData ToPointShapeData(this Arction.WinForms.Charting.Views.View3D.PointStyleBasic3D pointStyle)
		{
			Arction.RenderingDefinitions.PointShapeData shapeData = new Arction.RenderingDefinitions.PointShapeData();
			shapeData.DetailLevel = pointStyle.m_iDetailLevel;
			shapeData.Shape3D = pointStyle.m_shape;
			// The shape type is fixed here and not taken from the style.
			shapeData.ShapeType = Arction.RenderingDefinitions.ShapeType.Double2DTexture;
			if (pointStyle.m_size != null)
				shapeData.Size3D = new Arction.RenderingDefinitions.SizeFloat3D((float)pointStyle.m_size.m_dWidth
					, (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);
			shapeData.RotateX = pointStyle.m_rotation.m_dX;
			shapeData.RotateY = pointStyle.m_rotation.m_dY;
			shapeData.RotateZ = pointStyle.m_rotation.m_dZ;
			return shapeData;
		}
		/// <summary>
		/// Converts from <see cref="PointShapeStyleRendering"/> to <see cref="Arction.RenderingDefinitions.PointShapeData"/>.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointShapeData ToPointShapeData(this PointShapeStyleRendering renderingShapeStyle, Arction.RenderingDefinitions.Shape shape, int textureID)
		{
			Arction.RenderingDefinitions.PointShapeData shapeData = new Arction.RenderingDefinitions.PointShapeData
			{
				angle = (float)renderingShapeStyle.m_dAngle,
				antialiasing = renderingShapeStyle.m_bAntialiasing,
				bodyThickness = (float)renderingShapeStyle.m_dBodyThickness,
				borderWidth = (float)renderingShapeStyle.m_dBorderWidth,
				color1 = renderingShapeStyle.m_color1.ToArgb(),
				color2 = renderingShapeStyle.m_color2.ToArgb(),
				color3 = renderingShapeStyle.m_color3.ToArgb(),
				colorBitmapTint = renderingShapeStyle.m_colorBitmapImageTint.ToArgb(),
				colorBorder = renderingShapeStyle.m_colorBorder.ToArgb(),
				gradientDirection = renderingShapeStyle.m_enumLinearGradientDirection,
				gradientFillPoint = renderingShapeStyle.m_enumGradientFill,
				height = (float)renderingShapeStyle.m_dHeight,
				shape = shape,
				textureID = textureID,
				width = (float)renderingShapeStyle.m_dWidth
			};
			return shapeData;
		}
		/// <summary>
		/// Determines whether a given <see cref="Padding"/> instance is zeroed.
		/// </summary>
		internal static bool IsZero(Padding padding)
		{
			// True only when all four sides are 0.
			return padding.Left == 0 && padding.Right == 0 && padding.Top == 0 && padding.Bottom == 0;
		}

		internal static SharpDX.Vector3 ToVector3(this PointFloat3D point)
		{
			return new SharpDX.Vector3(point.X, point.Y, point.Z);
		}
		/// <summary>
		/// Converts from <see cref="Padding"/> to <see cref="Arction.RenderingDefinitions.PointFloat"/> holding the total horizontal and vertical padding.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointFloat ToTotalSize(this Padding padding)
		{
			// Example: Left 2, Right 3, Top 4, Bottom 1 gives (5, 5).
			return new Arction.RenderingDefinitions.PointFloat(padding.Left + padding.Right, padding.Top + padding.Bottom);

		}
		/// <summary>
		/// Returns width / height ratio.
		/// </summary>
		internal static float AspectRatio(this RectangleRD rect)
		{
			// A zero height gives infinity or NaN, following float division.
			return rect.Width / rect.Height;
		}
		internal static LegendBoxPositionXY ToLegendBoxPositionXY(this LegendBoxPosition position)
		{
			// Graph positions map to the Segment positions. Any unlisted value falls back to
			// Manual.
			switch (position)
			{
				case LegendBoxPosition.BottomCenter:
					return LegendBoxPositionXY.BottomCenter;
				case LegendBoxPosition.BottomLeft:
					return LegendBoxPositionXY.BottomLeft;
				case LegendBoxPosition.BottomRight:
					return LegendBoxPositionXY.BottomRight;
				case LegendBoxPosition.GraphBottomCenter:
					return LegendBoxPositionXY.SegmentBottomCenter;
				case LegendBoxPosition.GraphBottomLeft:
					return LegendBoxPositionXY.SegmentBottomLeft;
				case LegendBoxPosition.GraphBottomRight:
					return LegendBoxPositionXY.SegmentBottomRight;
				case LegendBoxPosition.GraphLeftMarginCenter:
					return LegendBoxPositionXY.SegmentLeftMarginCenter;
				case LegendBoxPosition.GraphRightMarginCenter:
					return LegendBoxPositionXY.SegmentRightMarginCenter;
				case LegendBoxPosition.GraphTopCenter:
					return LegendBoxPositionXY.SegmentTopCenter;
				case LegendBoxPosition.GraphTopLeft:
					return LegendBoxPositionXY.SegmentTopLeft;
				case LegendBoxPosition.GraphTopRight:
					return LegendBoxPositionXY.SegmentTopRight;
				case LegendBoxPosition.LeftCenter:
					return LegendBoxPositionXY.LeftCenter;
				case LegendBoxPosition.Manual:
					return LegendBoxPositionXY.Manual;
				case LegendBoxPosition.RightCenter:
					return LegendBoxPositionXY.RightCenter;
				case LegendBoxPosition.TopCenter:
					return LegendBoxPositionXY.TopCenter;
				case LegendBoxPosition.TopLeft:
					return LegendBoxPositionXY.TopLeft;
				case LegendBoxPosition.TopRight:
					return LegendBoxPositionXY.TopRight;
			}
			return LegendBoxPositionXY.Manual;
		}
		/// <summary>
		/// Gather chart's data and save it to file.
		/// </summary>
		/// <param name="chart"><see cref="LightningChart"/> chart object.</param>
		/// <param name="options"><see cref="GatherDataOptions"/> enum, 1 or multiple value. Controls which data will be gathered from the chart.</param>
		/// <param name="path">Path to save gathered data file.</param>
		/// <param name="fileName">Name of the file to be saved.</param>
		/// <returns>Return the Path + Name of the file where all the data was saved.</returns>
		public static string GatherApplicationInformation(this LightningChart chart, ChartTools.GatherDataOptions options,string path = null, string fileName = null)
		{
			// A null chart returns null instead of gathering anything.
			return chart == null ? null : ChartTools.GatherApplicationInformation(options, chart, path, fileName);
		}
		internal static Bitmap ToBitmap(this IBitmapData image)
		{
			return Arction.RenderingEngine.BitmapDataWinForms.GetImage(image);
		}
		internal static Arction.RenderingDefinitions.SharedFont ToSharedFont(this Font font)
		{


			if (font == null)
				return null;

			// Only the family, size, italic, bold and height are carried over; underline and
			// strikeout are not set here.
			var sharedFont = new Arction.RenderingDefinitions.SharedFont(font.FontFamily.Name,
				font.Size,
				font.Italic ? SharedFontStyle.Italic : SharedFontStyle.Regular,
				font.Bold ? SharedFontWeight.Bold : SharedFontWeight.Normal,
				font.Height
			);
			return sharedFont;
		}
		internal static FontStyle ToFontStyle(this Arction.RenderingDefinitions.SharedFont sharedFont)
		{
			FontStyle font;
			// UnderlinedItalic yields Italic only. Underline is added separately from the
			// Underline flag below.
			switch ((Arction.RenderingDefinitions.SharedFontStyle)sharedFont.Style)
			{
				case Arction.RenderingDefinitions.SharedFontStyle.Italic:
					font = FontStyle.Italic;
					break;
				case Arction.RenderingDefinitions.SharedFontStyle.Regular:
					font = FontStyle.Regular;
					break;
				case Arction.RenderingDefinitions.SharedFontStyle.UnderlinedItalic:
					font = FontStyle.Italic;
					break;
				default:
					font = FontStyle.Regular;
					break;

			}

			if (sharedFont.Strikeout)
				font |= FontStyle.Strikeout;
			if (sharedFont.Underline)
				font |= FontStyle.Underline;
			// SemiBold and DemiBold also map to Bold, because FontStyle has no intermediate
			// weight.
			if ((Arction.RenderingDefinitions.SharedFontWeight)sharedFont.Weight == SharedFontWeight.Bold)
				font |= FontStyle.Bold;
			else if ((Arction.RenderingDefinitions.SharedFontWeight)sharedFont.Weight == SharedFontWeight.SemiBold) font |= FontStyle.Bold;
			else if ((Arction.RenderingDefinitions.SharedFontWeight)sharedFont.Weight == SharedFontWeight.DemiBold)
				font |= FontStyle.Bold;

			return font;
		}
		/// <summary>
		/// Converts a <see cref="Arction.RenderingDefinitions.SharedFont"/> to a system <see cref="Font"/>.
		/// </summary>
		/// <param name="param">Converted param.</param>
		/// <param name="chart">Chart parent uses for DPI scaling for font size.</param>
		/// <returns>Converted value as a <see cref="Font"/>.</returns>
		internal static Font ToFont(this Arction.RenderingDefinitions.SharedFont param, IChartNodeInt chart = null)
		{
			if (param == null)
				return null;

			// The size is always read as points.
			return new Font(param.Family, param.Size, param.ToFontStyle(), GraphicsUnit.Point);
		}
		/// <summary>
		/// Converts a <see cref="Arction.RenderingDefinitions.SharedFont"/> to a system <see cref="Font"/>.
		/// </summary>
		/// <param name="param">Converted param.</param>
		/// <returns>Converted value as a <see cref="Font"/>.</returns>
		internal static Font ToSystemFont(this Arction.RenderingDefinitions.SharedFont param)
		{
			if (param == null)
				return null;

			return new Font(param.Family, param.Size, param.ToFontStyle(), GraphicsUnit.Point);
		}
		/// <summary>
		/// Get image format.
		/// </summary>
		internal static Arction.RenderingDefinitions.BitmapSaveFormat ToBitmapSaveFormat(this TargetImageFormat format)
		{
			switch (format)
			{
				// Tif maps to Tiff, Wmf to Emf, and Svg falls back to Png. Emf and Svg break into
				// an attached debugger first. Any unlisted value returns Bmp.
				case TargetImageFormat.Bmp:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Bmp;
				case TargetImageFormat.Gif:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Gif;
				case TargetImageFormat.Jpg:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Jpg;
				case TargetImageFormat.Png:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Png;
				case TargetImageFormat.Tif:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Tiff;
				case TargetImageFormat.Emf:
					System.Diagnostics.Debugger.Break(); // renderingengine does not support EMF
					return Arction.RenderingDefinitions.BitmapSaveFormat.Emf;
				case TargetImageFormat.Svg:
					System.Diagnostics.Debugger.Break(); // renderingengine does not support SVG
					return Arction.RenderingDefinitions.BitmapSaveFormat.Png;
				case TargetImageFormat.Wmf:
					return Arction.RenderingDefinitions.BitmapSaveFormat.Emf;
			}

			//default, BMP saving fastest anyway
			return Arction.RenderingDefinitions.BitmapSaveFormat.Bmp;
		}
		internal static Arction.RenderingDefinitions.SharedFont CloneFont(this Arction.RenderingDefinitions.SharedFont font)
		{
			// The copy also carries Strikeout and Underline, which the constructor does not take.
			return new Arction.RenderingDefinitions.SharedFont(font.Family, font.Size, font.Style,
				font.Weight, font.Height, font.SizeInPoints) { Strikeout = font.Strikeout, Underline = font.Underline };

		}
		internal static bool EqualsFont(this Arction.RenderingDefinitions.SharedFont font, Arction.RenderingDefinitions.SharedFont other)
		{
			if (font == null && other == null)
				return true;
			if (font == null && other != null)
				return false;
			if (font != null && other == null)
				return false;

			return
				string.Equals(font.Family, other.Family) &&
				font.Height == other.Height &&
				font.Size == other.Size &&
				font.SizeInPoints == other.SizeInPoints &&
				font.Strikeout == other.Strikeout &&
				other.Style == font.Style &&
				font.Underline == other.Underline &&
				font.Weight == other.Weight
				;
		}
		internal static PointIntXY ToPointIntXY(this PointFloatXY point)
		{
			// Each field is truncated toward zero.
			return new PointIntXY((int)point.X, (int)point.Y);
		}
		internal static PointIntXY ToPointIntXY(this CoordXY point)
		{
			return new PointIntXY((int)point.X, (int)point.Y);
		}
		/// <summary>
		/// Converts from <see cref="MouseButtons"/> to <see cref="UserInteractiveDeviceButton"/>.
		/// </summary>
		/// <param name="buttons"><see cref="MouseButtons"/> value.</param>
		/// <returns></returns>
		internal static UserInteractiveDeviceButton ToDeviceButton(this MouseButtons buttons)
		{
			var none = buttons == MouseButtons.None;
			// Each button is tested separately, so several held buttons combine into one flags
			// value.
			var left = (buttons & MouseButtons.Left) == MouseButtons.Left;
			var right = (buttons & MouseButtons.Right) == MouseButtons.Right;
			var middle = (buttons & MouseButtons.Middle) == MouseButtons.Middle;
			var x1 = (buttons & MouseButtons.XButton1) == MouseButtons.XButton1;
			var x2 = (buttons & MouseButtons.XButton2) == MouseButtons.XButton2;

			return (UserInteractiveDeviceButton)(0
				| (none ? 0 : (int)UserInteractiveDeviceButton.None)
				| (left ? (int)UserInteractiveDeviceButton.Left : 0)
				| (right ? (int)UserInteractiveDeviceButton.Right : 0)
				| (middle ? (int)UserInteractiveDeviceButton.Middle : 0)
				| (x1 ? (int)UserInteractiveDeviceButton.X1 : 0)
				| (x2 ? (int)UserInteractiveDeviceButton.X2 : 0)
				);
		}

		/// <summary>
		/// Converts from <see cref="Point"/> to <see cref="CoordXY"/>.
		/// </summary>
		/// <param name="point"><see cref="Point"/> value.</param>
		/// <returns>Converted <see cref="CoordXY"/> value.</returns>
		internal static CoordXY ToCoordXY(this System.Drawing.Point point)
		{
			return new CoordXY(point.X, point.Y);
		}
		/// <summary>
		/// Converts from <see cref="MouseEventArgs"/> to platform dependent <see cref="UserInteractiveDeviceEventArgs"/>.
		/// </summary>
		/// <param name="e"><see cref="MouseEventArgs"/> value.</param>
		/// <param name="control">Source control.</param>
		/// <param name="eventType">Event type.</param>
		/// <returns>Converted platform dependent <see cref="UserInteractiveDeviceEventArgs"/> value.</returns>
		internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseEventArgs e, Control control, UserInteractiveDeviceEventType eventType)
		{
			// The button state is Up only for ButtonUp events; every other event type reports
			// Down. The original WinForms arguments are kept on the result.
			var argument = new UserInteractiveDeviceEventArgs(
				new ButtonState(
					e.Button.ToDeviceButton(),
					eventType == UserInteractiveDeviceEventType.ButtonUp ?
					UserInteractiveDeviceButtonState.Up : UserInteractiveDeviceButtonState.Down
				),
				e.Location.ToCoordXY(),
				e.Delta,
				eventType,
				0u,
				false
				)
			{
				lsvkz = e
			};
			return argument;
		}
		/// <summary>
		/// Converts from <see cref="UimMessageBoxButtons"/> to <see cref="MessageBoxButtons"/> if needed on this platform.
		/// </summary>
		/// <param name="uimMessageBoxButtons"><see cref="UimMessageBoxButtons"/> value.</param>
		/// <returns>Corresponding <see cref="MessageBoxButtons"/> value.</returns>
		internal static MessageBoxButtons ToMessageBoxButtons(this eexet uimMessageBoxButtons)
		{
			// Unlisted values fall back to OK.
			switch (uimMessageBoxButtons)
			{
				case eexet.bcjlj:
					return MessageBoxButtons.AbortRetryIgnore;
				case eexet.bcjlh:
					return MessageBoxButtons.OK;
				case eexet.bcjli:
					return MessageBoxButtons.OKCancel;
				case eexet.bcjlm:
					return MessageBoxButtons.RetryCancel;
				case eexet.bcjll:
					return MessageBoxButtons.YesNo;
				case eexet.bcjlk:
					return MessageBoxButtons.YesNoCancel;
			}

			return MessageBoxButtons.OK;
		}
		/// <summary>
		/// Converts from <see cref="UimMessageBoxIcon"/> to <see cref="MessageBoxIcon"/> if needed on this platform.
		/// </summary>
		/// <param name="uimMessageBoxIcon"><see cref="UimMessageBoxIcon"/> value.</param>
		/// <returns>Corresponding <see cref="MessageBoxIcon"/> value.</returns>
		internal static MessageBoxIcon ToMessageBoxIcon(this eexeu uimMessageBoxIcon)
		{
			// Unlisted values fall back to None.
			switch (uimMessageBoxIcon)
			{
				case eexeu.kncsn:
					return MessageBoxIcon.Information;
				case eexeu.kncsh:
					return MessageBoxIcon.Stop;
				case eexeu.kncsl:
					return MessageBoxIcon.Warning;
				case eexeu.kncsg:
					return MessageBoxIcon.None;
				case eexeu.kncsk:
					return MessageBoxIcon.Question;
			}

			return MessageBoxIcon.None;
		}
		/// <summary>
		/// Converts from <see cref="DialogResult"/> to <see cref="UimMessageBoxResult"/> if needed on this platform.
		/// </summary>
		/// <param name="result"><see cref="DialogResult"/> value.</param>
		/// <returns>Corresponding <see cref="UimMessageBoxResult"/> value.</returns>
		internal static eexev ToMessageBoxResult(this DialogResult result)
		{
			// Unlisted results map to the same value as DialogResult.None.
			switch (result)
			{
				case DialogResult.Abort:
					return eexev.xoeds;
				case DialogResult.Cancel:
					return eexev.xoedr;
				case DialogResult.Ignore:
					return eexev.xoedu;
				case DialogResult.No:
					return eexev.xoedw;
				case DialogResult.None:
					return eexev.xoedp;
				case DialogResult.OK:
					return eexev.xoedq;
				case DialogResult.Retry:
					return eexev.xoedt;
				case DialogResult.Yes:
					return eexev.xoedv;
			}
			return eexev.xoedp;
		}

		internal static SharpDX.Mathematics.Interop.RawColor4 ToRawColor4(this ColorRD color)
		{
			// Channels are scaled from 0..255 to 0..1. Example: 255 gives 1.0 and 128 gives about
			// 0.502. Note the argument order R, G, B, A.
			return new SharpDX.Mathematics.Interop.RawColor4((float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255);
		}

		internal static Arction.RenderingDefinitions.ShadeMode ToRenderingShadeMode(this ShadeMode shadeMode)
		{
			switch (shadeMode)
			{
				case ShadeMode.Flat:
					return Arction.RenderingDefinitions.ShadeMode.Flat;
				// Gouraud and any other value both map to Gouraud.
				case ShadeMode.Gouraud:
				default:
					return Arction.RenderingDefinitions.ShadeMode.Gouraud;
			}
		}
		/// <summary>
		/// Converts the list to a list of <see cref="BlockSeriesBase"/>.
		/// </summary>
		/// <param name="original"></param>
		/// <returns></returns>
		internal static List<BlockSeriesBase> ToBlockSeriesList(this List<SampleDataBlockSeries> original)
		{
			var list = new List<BlockSeriesBase>(original.Count);
			foreach (var val in original)
			{
				list.Add(val);
			}
			return list;
		}
		/// <summary>
		/// Converts the list to a list of <see cref="BlockSeriesBase"/>.
		/// </summary>
		/// <param name="original"></param>
		/// <returns></returns>
		internal static List<BlockSeriesBase> ToBlockSeriesList(this List<LiteLineSeries> original)
		{
			var list = new List<BlockSeriesBase>(original.Count);
			foreach (var val in original)
			{
				list.Add(val);
			}
			return list;
		}
		/// <summary>
		/// Converts the list to a list of <see cref="BlockSeriesBase"/>.
		/// </summary>
		/// <param name="original"></param>
		/// <returns></returns>
		internal static List<BlockSeriesBase> ToBlockSeriesList(this List<LiteFreeformLineSeries> original)
		{
			var list = new List<BlockSeriesBase>(original.Count);
			foreach (var val in original)
			{
				list.Add(val);
			}
			return list;
		}
		/// <summary>
		/// Converts the list to a list of <see cref="BlockSeriesBase"/>.
		/// </summary>
		/// <param name="original"></param>
		/// <returns></returns>
		internal static List<BlockSeriesBase> ToBlockSeriesList(this List<DigitalLineSeries> original)
		{
			var list = new List<BlockSeriesBase>(original.Count);
			foreach (var val in original)
			{
				list.Add(val);
			}
			return list;
		}
		/// <summary>
		/// Converts from <see cref="PointFloat3DWithIndex"/> to <see cref="PointFloat3D"/>.
		/// </summary>
		/// <param name="from">Converted value.</param>
		/// <returns>Converted value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat3D ToPointFloat3D(this Arction.RenderingDefinitions.PointFloat3DWithIndex from)
		{
			return new Arction.RenderingDefinitions.PointFloat3D(from.X, from.Y, from.Z);
		}
		/// <summary>
		/// Converts from SharpDX.Vector3 to PointFloat3D.
		/// </summary>
		/// <param name="from">Converted value</param>
		/// <returns>Converted value</returns>
		internal static Arction.RenderingDefinitions.PointFloat3D ToPointFloat3D(this SharpDX.Vector3 from)
		{
			return new Arction.RenderingDefinitions.PointFloat3D(from.X, from.Y, from.Z);
		}
		/// <summary>
		/// Converts from <see cref="PointDouble3D"/> to <see cref="PointFloat3D"/>.
		/// </summary>
		/// <param name="from">Converted value.</param>
		/// <returns>Converted value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat3D ToPointFloat3D(this PointDouble3D from)
		{
			return new Arction.RenderingDefinitions.PointFloat3D((float)from.X, (float)from.Y, (float)from.Z);
		}
		/// <summary>
		/// Converts from <see cref="CoordXYZ"/> to <see cref="PointFloat3D"/>.
		/// </summary>
		/// <param name="from">Converted value.</param>
		/// <returns>Converted value.</returns>
		internal static Arction.RenderingDefinitions.PointFloat3D ToPointFloat3D(this CoordXYZ from)
		{
			return new Arction.RenderingDefinitions.PointFloat3D(from.X, from.Y, from.Z);
		}
		/// <summary>
		/// Converts from PointFloat3D to SharpDX.Vector3.
		/// </summary>
		/// <param name="from">Converted value</param>
		/// <returns>Converted value</returns>
		internal static SharpDX.Vector3 ToVector3(this Arction.RenderingDefinitions.PointFloat3D from)
		{
			return new SharpDX.Vector3(from.X, from.Y, from.Z);
		}
		/// <summary>
		/// Converts from <see cref="Arction.RenderingDefinitions.PointFloat"/> to <see cref="SharpDX.Vector2"/> .
		/// </summary>
		/// <param name="point"><see cref="Arction.RenderingDefinitions.PointFloat"/> value.</param>
		/// <returns>Converted <see cref="SharpDX.Vector2"/> value.</returns>
		internal static SharpDX.Vector2 ToVector2(this Arction.RenderingDefinitions.PointFloat point)
		{
			return new SharpDX.Vector2(point.X, point.Y);
		}
	}
}
