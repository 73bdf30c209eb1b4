/*
 * Holds a chart border's two colors, style and width as WPF dependency properties and mirrors each
 * one into an internal field. Each changed callback returns early when the field already equals
 * the new value; otherwise it stores the value and calls ckvgs(0u, null). Colors are kept both as
 * WPF Color and as ColorRD converted by ExtensionsClass.jdoza. The ColorRD copies are not
 * serialized and are rebuilt from the Color fields after deserialization.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingDefinitions;
namespace Arction.Wpf.ChartingMVVM
{
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Border class.")]
	public class Border : ChartNode
	{

        /// <summary>
        /// Field defaults match the registered property defaults (Inner, 2.0, Gray, Black), so
        /// fields and properties agree before anything is set.
        /// </summary>
        internal BorderType m_style = BorderType.Inner;
        internal double m_dWidth = 2.0;

		/// <summary>
		/// Not serialized; InitializeValues rebuilds these from m_color1UI and m_color2UI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color1 = ColorRD.Gray;
		[NonSerialized]
		internal ColorRD m_color2 = ColorRD.Black;

        internal Color m_color1UI = Colors.Gray;
        internal Color m_color2UI = Colors.Black;

        public Border()
			: this((IChartNode)null)
		{
		}

		public Border(IChartNode owner)
			: base(owner)
		{
			InitializeValues();
		}

		void SetColor1(Color color)
		{
			m_color1UI = color;
            m_color1 = ExtensionsClass.jdoza(m_color1UI);
		}

		void SetColor2(Color color)
		{
			m_color2UI = color;
            m_color2 = ExtensionsClass.jdoza(m_color2UI);
		}

        /// <summary>
        /// Converts the UI colors to ColorRD first, then pushes them into the properties, where the
        /// callbacks see equal values and return without calling ckvgs. Style and width are not
        /// pushed.
        /// </summary>
        private void InitializeValues()
        {
            SetColor1(m_color1UI);
            SetColor2(m_color2UI);
			this.SetCurrentValue(Color1Property, m_color1UI);
            this.SetCurrentValue(Color2Property, m_color2UI);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		[OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            InitializeValues();
        }

		public override string ToString()
		{
			return "";
		}

		static internal void OnColor1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Border border = (Border)d;
			Color newValue = (Color)e.NewValue;
			if (border.m_color1UI == newValue)
				return;
			border.SetColor1(newValue);
			border.ckvgs(0u, null);
		}

		static internal void OnColor2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Border border = (Border)d;
			Color newValue = (Color)e.NewValue;
			if (border.m_color2UI == newValue)
				return;
			border.SetColor2(newValue);
			border.ckvgs(0u, null);
		}

		static internal void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Border border = (Border)d;
			BorderType newValue = (BorderType)e.NewValue;
			if (border.m_style == newValue)
				return;
			border.m_style = newValue;
			border.ckvgs(0u, null);
		}

		/// <summary>
		/// Receives the value after CoerceWidth has run, so newValue is never below zero.
		/// </summary>
		static internal void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Border border = (Border)d;
			double newValue = (double)e.NewValue;
			if (border.m_dWidth == newValue)
				return;
			border.m_dWidth = newValue;
			border.ckvgs(0u, null);
		}

		/// <summary>
		/// Clamps negative widths to zero: -3.0 becomes 0.0, while 1.5 is kept. NaN fails the &lt;
		/// 0.0 test and passes through unchanged.
		/// </summary>
		static internal object CoerceWidth(DependencyObject d, object baseValue)
		{
			double width = (double)baseValue;
			if (width < 0.0)
				width = 0.0;
			return width;
		}


		#region Public Properties

		public static readonly DependencyProperty Color1Property = DependencyProperty.Register(ryehn.relyo(16511),
			typeof(Color), typeof(Border), new PropertyMetadata((Color)System.Windows.Media.Colors.Gray, OnColor1Changed));

		[Description("Gets or sets primary color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "Gray")]
		public Color Color1
		{
			get { return (Color)GetValue(Color1Property); }
			set { SetValue(Color1Property, value); }
		}

		public static readonly DependencyProperty Color2Property = DependencyProperty.Register(ryehn.relyo(16504),
			typeof(Color), typeof(Border), new PropertyMetadata((Color)System.Windows.Media.Colors.Black, OnColor2Changed));

		[Description("Gets or sets secondary color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color Color2
		{
			get { return (Color)GetValue(Color2Property); }
			set { SetValue(Color2Property, value); }
		}

		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(ryehn.relyo(16449),
			typeof(BorderType), typeof(Border), new PropertyMetadata(BorderType.Inner, OnStyleChanged));

		[Description("Gets or sets border style. This is a dependency property.")]
		[DefaultValue(BorderType.Inner)]
		public BorderType Style
		{
			get { return (BorderType)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}

		/// <summary>
		/// Registered through ckvgk with the 2.0 default, the change callback and CoerceWidth, so
		/// WPF coerces every width before OnWidthChanged sees it.
		/// </summary>
		public static readonly DependencyProperty WidthProperty = ckvgk<double,Border>(ryehn.relyo(16459),
			2.0,OnWidthChanged,CoerceWidth,null);

		[Description("Gets or sets border width. This is a dependency property.")]
		[DefaultValue(typeof(double), "2")]
		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		#endregion

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new Border();
		}
	}
}
