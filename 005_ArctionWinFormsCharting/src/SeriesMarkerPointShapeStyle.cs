/*
 * Specializes the generic point shape style for series markers, with SeriesMarkerPointShape as its
 * shape type. The owner constructor sets the shape to Rectangle after the base constructor runs.
 * The parameterless constructor forwards a null owner to it, and the full constructor passes every
 * appearance value straight to the base.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Shape style.")]
    public class SeriesMarkerPointShapeStyle : PointShapeStyleBase<SeriesMarkerPointShape>
    {
        /// <summary>
        /// Chains to the owner constructor, so it also defaults to a Rectangle shape.
        /// </summary>
        public SeriesMarkerPointShapeStyle()
            : this(null)
        {
        }

        public SeriesMarkerPointShapeStyle(IChartNode owner)
            : base(owner)
        {
            // Set after the base constructor has run, so this value is the one in effect.
            m_enumShape = SeriesMarkerPointShape.Rectangle;

            PostInit();
        }

        /// <summary>
        /// Empty; it is called only from the owner constructor.
        /// </summary>
        private void PostInit()
        {
        }

        /// <summary>
        /// Does not apply the Rectangle default; the shape argument goes to the base as given.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner, SeriesMarkerPointShape shape,
            Color color1, Color color2, Color color3, Color borderColor,
            float width, float height, float borderWidth, float angle, float bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection,
            Image bitmapImage)
            : base(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
        {
        }
    }
}
