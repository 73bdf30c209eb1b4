/*
 * Holds the appearance of plotted points: size, shape, colors, shadow, gradient fill, alpha and
 * spread scale. The ColorRD fields are excluded from serialization, and each is mirrored by a
 * System.Drawing.Color field ending in Serialized. The default constructor fills three of these
 * mirrors from the ColorRD values. After deserialization, OnDeserializedMethod rebuilds all five
 * ColorRD fields from their mirrors.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
	internal class PointDrawSettings
	{
		internal Color m_pointColorSerialized;

		internal Color m_pointBorderColorSerialized;

		internal Color m_shadowColorSerialized;

		internal double m_shadowDepth;

		internal double m_gradientFillSpread;

		internal Color m_gradientFillOriginColorSerialized;

		internal Shape m_shape;

		/// <summary>
		/// m_customShape is excluded from serialization. A custom bitmap shape is not saved with
		/// the settings.
		/// </summary>
		[NonSerialized]
		internal IBitmapData m_customShape;

		internal Color m_signalColorSerialized;

		internal int m_auxValue1;

		internal int m_auxValue2;

		/// <summary>
		/// The ColorRD fields are not serialized, so they are restored here from their Color
		/// mirrors through xcxbf, one call per color.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserializedMethod(StreamingContext context)
		{
			m_pointColor = m_pointColorSerialized.xcxbf();
			m_pointBorderColor = m_pointBorderColorSerialized.xcxbf();
			m_shadowColor = m_shadowColorSerialized.xcxbf();
			m_signalColor = m_signalColorSerialized.xcxbf();
			m_gradientFillOriginColor = m_gradientFillOriginColorSerialized.xcxbf();
		}

		/// <summary>
		/// The default point size is 5 by 5.
		/// </summary>
		internal double m_sizeX = 5.0;

		internal double m_sizeY = 5.0;

		[NonSerialized]
		internal ColorRD m_pointColor = ColorRD.White;

		[NonSerialized]
		internal ColorRD m_pointBorderColor = ColorRD.Gray;

		[NonSerialized]
		internal ColorRD m_shadowColor = ColorRD.Black;

		internal Direction m_shadowDirection = Direction.Down;

		internal GradientFillPoint m_gradientFillPoint = GradientFillPoint.Edge;

		/// <summary>
		/// The default gradient origin is black at alpha 128.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_gradientFillOriginColor = ColorRD.FromArgb(128, ColorRD.Black);

		/// <summary>
		/// 255 is the default alpha blending value.
		/// </summary>
		internal int m_alphaBlending = 255;

		[NonSerialized]
		internal ColorRD m_signalColor = ColorRD.White;

		internal bool m_useGradientFill = true;

		internal bool m_useShadow = true;

		internal double m_spreadScale = 1.0;

		/// <summary>
		/// Field initializers run first, so the three mirrors copy the default point (white),
		/// border (gray) and shadow (black) colors.
		/// </summary>
		public PointDrawSettings()
		{
			m_pointColorSerialized = m_pointColor.xcxbi();
			m_pointBorderColorSerialized = m_pointBorderColor.xcxbi();
			m_shadowColorSerialized = m_shadowColor.xcxbi();
		}

		/// <summary>
		/// Assigns every drawing setting from its argument. m_auxValue1 and m_auxValue2 keep their
		/// default of 0.
		/// </summary>
		public PointDrawSettings(double sizeX, double sizeY, ColorRD pointColor, ColorRD pointBorderColor, ColorRD shadowColor, double shadowDepth, Direction shadowDirection, GradientFillPoint gradientFillPoint, double gradientFillSpread, ColorRD gradientFillOriginColor, Shape shape, IBitmapData customShape, int alphaBlending, ColorRD signalColor, bool useGradientFill, bool useShadow, double spreadScale)
		{
			m_sizeX = sizeX;
			m_sizeY = sizeY;
			m_pointColor = pointColor;
			m_pointBorderColor = pointBorderColor;
			m_shadowColor = shadowColor;
			m_shadowDepth = shadowDepth;
			m_shadowDirection = shadowDirection;
			m_gradientFillPoint = gradientFillPoint;
			m_gradientFillSpread = gradientFillSpread;
			m_gradientFillOriginColor = gradientFillOriginColor;
			m_shape = shape;
			m_customShape = customShape;
			m_alphaBlending = alphaBlending;
			m_signalColor = signalColor;
			m_useGradientFill = useGradientFill;
			m_useShadow = useShadow;
			m_spreadScale = spreadScale;
		}

		/// <summary>
		/// Sets only color, gradient point, shape and size. Every other setting keeps its field
		/// initializer value, for example shadow on, gradient fill on and alpha 255.
		/// </summary>
		public PointDrawSettings(ColorRD color, GradientFillPoint gradientFillPoint, Shape shape, double sizeX, double sizeY)
		{
			m_pointColor = color;
			m_gradientFillPoint = gradientFillPoint;
			m_shape = shape;
			m_sizeX = sizeX;
			m_sizeY = sizeY;
		}
	}
}
