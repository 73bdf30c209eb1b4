/*
 * A point shape style for series markers whose Shape property takes SeriesMarkerPointShape values
 * and defaults to Rectangle. Each constructor lets the base set the fields and then pushes
 * m_enumShape into ShapeProperty, so the dependency property and the field agree.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Shape style for series markers.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shape style.")]
    public class SeriesMarkerPointShapeStyle : PointShapeStyleBase<SeriesMarkerPointShape>
    {
        static SeriesMarkerPointShapeStyle()
        {
            // For this type, only the default changes to Rectangle; the callback stays the base
            // OnShapeChanged.
            PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty.OverrideMetadata(typeof(SeriesMarkerPointShapeStyle),
                new PropertyMetadata(SeriesMarkerPointShape.Rectangle, new PropertyChangedCallback(PointShapeStyleBase<SeriesMarkerPointShape>.OnShapeChanged)));
        }

        /// <summary>
        /// SeriesMarkerPointShapeStyle constructor.
        /// </summary>
        public SeriesMarkerPointShapeStyle()
            : this((IChartNode)null)
        {
        }

        /// <summary>
        /// SeriesMarkerPointShapeStyle constructor.
        /// </summary>
        /// <param name="owner">owner of this object</param>
        public SeriesMarkerPointShapeStyle(IChartNode owner)
            : base(owner)
        {
            // The field is set first, so ApplyShape pushes Rectangle.
            m_enumShape = SeriesMarkerPointShape.Rectangle;
            ApplyShape();
        }

        /// <summary>
        /// SeriesMarkerPointShapeStyle constructor.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner, SeriesMarkerPointShape shape, Color color1, Color color2, Color color3, Color borderColor,
            float width, float height, float borderWidth, float angle, float bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
            : base(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness,
                  gradientFill, linearGradientDirection, bitmapImage)
        {
            // Pushes m_enumShape as the base constructor left it.
            ApplyShape();
        }

        private void ApplyShape()
        {
            // SetCurrentValue changes the effective value without replacing the property's value
            // source, so existing bindings stay in place.
            SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty, m_enumShape);
        }
    }
}
