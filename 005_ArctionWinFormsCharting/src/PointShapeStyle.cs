/*
 * Ties the shape style to the Shape enumeration and makes Rectangle the default shape for the
 * constructors that take no shape argument.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	/// <summary> Shape style.
	///  
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Shape style.")]
	public class PointShapeStyle : PointShapeStyleBase<Shape>
	{
		#region public PointShapeStyle(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
		/// <summary> Constructor.
		/// 
		///  
		/// </summary>
		public PointShapeStyle(IChartNode owner, Shape shape, Color color1, Color color2, Color color3, Color borderColor,
			double width, double height, double borderWidth, double angle,
			double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection,
			System.Drawing.Image bitmapImage)
			: base(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
		{
		}
		#endregion

		#region public PointShapeStyle
		/// <summary> Constructor
		/// 
		///  
		/// </summary>
		public PointShapeStyle()
			: this(null)
		{
			// The chained constructor has already set the shape, so this repeats the same
			// assignment.
			SetDefaultType();
		}

		/// <summary> Constructor.
		/// 
		///  
		/// </summary>
		public PointShapeStyle(IChartNode parent)
			: base(parent)
		{
			SetDefaultType();
		}

		#endregion

		void SetDefaultType()
		{
			// The full constructor does not call this and keeps the shape passed to it, with no
			// fallback to Rectangle.
			m_enumShape = Arction.WinForms.Charting.Shape.Rectangle;
		}
	}
}
