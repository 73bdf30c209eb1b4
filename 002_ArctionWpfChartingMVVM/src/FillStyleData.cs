/*
 * Holds the parameters of a fill: size, three gradient colors with WPF Color counterparts,
 * direction, gradient fill point, angle, shadow, shape and bitmap settings. It has no behavior
 * beyond its constructors, which differ in how much they set. Any field a constructor does not set
 * keeps its declared initial value.
 */
namespace Arction.Wpf.ChartingMVVM
{
    ///<exclude/>
    class FillStyleData
    {
        ///<exclude/>
        public FillStyleData()
        {
            // Field initializers run before this body, so the White, Gray and Black defaults are
            // already in place. Here they are converted to WPF colors.
            m_startStyle = Arction.Wpf.ChartingMVVM.ExtensionsClass.as_translateColorToMedia(m_startColor);
            m_midStyle = Arction.Wpf.ChartingMVVM.ExtensionsClass.as_translateColorToMedia(m_midColor);
            m_endStyle = Arction.Wpf.ChartingMVVM.ExtensionsClass.as_translateColorToMedia(m_endColor);
        }

        ///<exclude/>
        public FillStyleData(double width, double height, Arction.RenderingDefinitions.ColorRD startColor,
            Arction.RenderingDefinitions.ColorRD midColor, Arction.RenderingDefinitions.ColorRD endColor, 
            double val, Direction direction, GradientFillPoint gradientFillPoint,
            double angle, Arction.RenderingDefinitions.ColorRD shadowColor, Shape shape, Arction.RenderingDefinitions.IBitmapData bitmap,
            int bitmapWrapMode, Arction.RenderingDefinitions.ColorRD bitmapTintColor,
            bool thicknessHigher, bool shadowArea, double shadowThickness)
        {
            // Copies each argument into its field. The WPF color fields are not derived here and
            // stay at default(Color).
            m_width = width;
            m_height = height;
            m_startColor = startColor;
            m_midColor = midColor;
            m_endColor = endColor;
            m_val = val;
            m_direction = direction;
            m_gradientFillPoint = gradientFillPoint;
            m_angle = angle;
            m_shadowColor = shadowColor;
            m_shape = shape;
            m_bitmap = bitmap;
            m_bitmapWrapMode = bitmapWrapMode;
            m_bitmapTintColor = bitmapTintColor;
            m_thicknessHigher = thicknessHigher;
            m_shadowArea = shadowArea;
            m_shadowThickness = shadowThickness;
        }

        ///<exclude/>
        public FillStyleData(Arction.RenderingDefinitions.ColorRD startColor, GradientFillPoint gradientFillPoint, Shape shape, double width, double height)
        {
            // Sets only start color, fill point, shape and size. Mid and end colors,
            // Direction.Down and the remaining fields keep their initial values.
            m_startColor = startColor;
            m_gradientFillPoint = gradientFillPoint;
            m_shape = shape;
            m_width = width;
            m_height = height;
        }

        // Interface properties
        internal double m_width = 5;
        internal double m_height = 5;

        // Native core properties
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_startColor = Arction.RenderingDefinitions.ColorRD.White;
        /// <summary>
        /// The ColorRD fields are marked NonSerialized, while the matching WPF Color fields are
        /// not.
        /// </summary>
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_midColor = Arction.RenderingDefinitions.ColorRD.Gray;
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_endColor = Arction.RenderingDefinitions.ColorRD.Black;
        // WPF incarnation of the colors
        internal System.Windows.Media.Color m_startStyle;
        internal System.Windows.Media.Color m_midStyle;
        internal System.Windows.Media.Color m_endStyle;

        internal double m_val;

        internal Direction m_direction = Direction.Down;

        internal GradientFillPoint m_gradientFillPoint = GradientFillPoint.Edge;

        /// <summary>
        /// The default shadow is black with alpha 128 of 255, roughly half opaque.
        /// </summary>
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_shadowColor = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.Black);
        internal System.Windows.Media.Color m_shadowStyle;

        internal double m_angle;

        internal Shape m_shape;

        [System.NonSerialized]
        internal Arction.RenderingDefinitions.IBitmapData m_bitmap;

        internal System.Windows.Media.Color m_styleBitmap;

        internal int m_bitmapWrapMode = 255;

        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_bitmapTintColor = Arction.RenderingDefinitions.ColorRD.White;

        internal bool m_thicknessHigher = true;

        internal bool m_shadowArea = true;
        internal double m_shadowThickness = 1;

        internal int m_intParam1;
        internal int m_intParam2;
    }
}
