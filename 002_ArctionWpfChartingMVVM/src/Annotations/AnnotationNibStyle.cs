/*
 * Holds the color, alpha and size factor of an annotation nib, both as dependency properties and
 * as private fields. The changed callbacks compare each new value with its field and return early
 * when they match. This stops the Color and Alpha callbacks from calling each other without end
 * when they push values back through SetCurrentValue. Each accepted change ends with ckvgs(0,
 * null). m_colorRD is not serialized; the OnDeserialized hook rebuilds it from m_colorUI.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation nib style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
	[Description(@"Annotation nib style.")]
    public class AnnotationNibStyle : ChartNode
    {
        #region Style properties
        #region Color
        /// <summary>
        /// Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(@"xxrmp", typeof(Color), typeof(AnnotationNibStyle), new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnColorChanged)));
        #endregion
        #region Alpha
        /// <summary>
        /// Alpha dependency property.
        /// </summary>
        public static readonly DependencyProperty AlphaProperty =
            DependencyProperty.Register(@"xxrmq", typeof(int), typeof(AnnotationNibStyle), new PropertyMetadata(200, new PropertyChangedCallback(OnAlphaChanged)));
        #endregion
        #region SizeFactor
        /// <summary>
        /// SizeFactor dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeFactorProperty =
            DependencyProperty.Register(@"xxrmr", typeof(double), typeof(AnnotationNibStyle), new PropertyMetadata(1.0, new PropertyChangedCallback(OnSizeFactorChanged)));
        #endregion
        #endregion

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public AnnotationNibStyle()
            : base()
        {
            Init();
        }
        /// <summary>
        /// Constructor with owner reference.
        /// </summary>
        /// <param name="owner">Owner of Nib style instance.</param>
        public AnnotationNibStyle(IChartNode owner)
            : base(owner)
        {
            Init();
        }
        /// <summary>
        /// Init.
        /// </summary>
        private void Init()
        {
            // Field initializers have already run, so m_colorRD starts at white with alpha 200.
            // m_colorUI is derived from it through jdozb and SetColor, and both properties are
            // then seeded from the fields. If m_colorUI already equals the value written here,
            // OnColorChanged returns at its equality check.
            SetColor(ref m_colorUI, ExtensionsClass.jdozb(m_colorRD), ref m_colorRD);
            m_iAlpha = m_colorRD.A;
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(AlphaProperty, m_iAlpha);
        }
        /// <summary>
        /// Handle object deserialization, recreate internal ColorRD.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // m_colorRD is marked NonSerialized and so is not restored by deserialization. It is
            // rebuilt from the serialized m_colorUI so that OnAlphaChanged still reads the right
            // RGB.
            m_colorRD = ExtensionsClass.jdoza(m_colorUI);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Properties
        /// <summary>
        /// Gets or sets nib color. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets nib color. This is a dependency property.")]
        public Color Color
        {
            get
            {
                return (Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets nib color alpha. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets nib color alpha. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(200)]
        public int Alpha
        {
            get
            {
                return (int)GetValue(AlphaProperty);
            }
            set
            {
                SetValue(AlphaProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets size factor. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets size factor. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), @"1")]
        public double SizeFactor
        {
            get
            {
                return (double)GetValue(SizeFactorProperty);
            }
            set
            {
                SetValue(SizeFactorProperty, value);
            }
        }
        #endregion

        #region Handlers
        /// <summary>
        /// xjast receives both colors by reference and may update them. m_iAlpha is then taken from
        /// the resulting ColorRD, so the alpha field follows whatever color was stored.
        /// </summary>
        private void SetColor(ref Color colorUI, Color colorNew, ref ColorRD colorRD)
        {
            ChartTools.xjast(ref colorUI, colorNew, ref colorRD);
            m_iAlpha = colorRD.A;
        }
        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle pAnnotationNibStyle = (AnnotationNibStyle)d;

            Color colorNew = (Color)e.NewValue;
            // This guard ends the loop with OnAlphaChanged, which writes ColorProperty back.
            if (pAnnotationNibStyle.m_colorUI == colorNew) return;
            pAnnotationNibStyle.SetColor(ref pAnnotationNibStyle.m_colorUI, colorNew, ref pAnnotationNibStyle.m_colorRD);
            // Pushes the alpha carried by the new color into AlphaProperty. OnAlphaChanged then
            // finds m_iAlpha already equal and returns.
            pAnnotationNibStyle.SetCurrentValue(AlphaProperty, pAnnotationNibStyle.m_iAlpha);
            pAnnotationNibStyle.ckvgs(0, null);
        }
        internal static void OnAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle pAnnotationNibStyle = (AnnotationNibStyle)d;
            int iAlphaNew = (int)e.NewValue;
            // Returns when the value came from OnColorChanged, where m_iAlpha was already updated.
            if (pAnnotationNibStyle.m_iAlpha == iAlphaNew) return;
            pAnnotationNibStyle.m_iAlpha = iAlphaNew;
            // The RGB comes from m_colorRD and only the alpha byte is replaced. For example, Alpha
            // set to 128 on the default white gives ARGB (128, 255, 255, 255), which is written to
            // ColorProperty. That runs OnColorChanged, so ckvgs is called from both handlers.
            Color colorUI = pAnnotationNibStyle.m_colorRD.jdozb();
            colorUI = Color.FromArgb((byte)pAnnotationNibStyle.m_iAlpha, colorUI.R, colorUI.G, colorUI.B);
            pAnnotationNibStyle.SetCurrentValue(ColorProperty, colorUI);
            pAnnotationNibStyle.ckvgs(0, null);
        }
        internal static void OnSizeFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle pAnnotationNibStyle = (AnnotationNibStyle)d;
            double dSizeFactorNew = (double)e.NewValue;
            // Uses exact double equality, so only an identical value is skipped.
            if (pAnnotationNibStyle.m_dSizeFactor == dSizeFactorNew) return;
            pAnnotationNibStyle.m_dSizeFactor = dSizeFactorNew;
            pAnnotationNibStyle.ckvgs(0, null);
        }
        #endregion

        /// <summary>
        /// m_colorUI is the only color field that is serialized. m_colorRD is derived from it.
        /// </summary>
        private Color m_colorUI;
        internal int m_iAlpha = 200;
        internal double m_dSizeFactor = 1.0;
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.FromArgb(200, ColorRD.White);
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Freezable cloning creates the copy through this method. The parameterless constructor
        /// also runs Init on the new instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)new AnnotationNibStyle();
        }
    }
}
