/*
 * Describes one user-placed tick on an axis: its value, label text, line length, visibility,
 * colour and style, each a WPF dependency property. Each property has a mirror field. Its change
 * callback compares the new value with that field, updates it and invalidates the view, so an
 * unchanged value causes no redraw. Colour is held twice, as a WPF Color and as a ColorRD, and
 * SetColor keeps the pair in step. Constructors fill the fields first and then push them into the
 * properties with SetCurrentValue, so the callbacks that follow find equal mirrors and return
 * early.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;

using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar3D;
using Arction.Wpf.ChartingMVVM.XYZGraphs;

namespace Arction.Wpf.ChartingMVVM.Axes
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Custom axis tick")]
	public class CustomAxisTick : ChartNode
	{
		#region public fields

		public static readonly DependencyProperty AxisValueProperty = DependencyProperty.Register("AxisValue", typeof(double), typeof(CustomAxisTick), new PropertyMetadata(0.0, OnAxisValueChanged));

		public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(CustomAxisTick), new PropertyMetadata("- - -", new PropertyChangedCallback(OnLabelTextChanged)));

		/// <summary>
		/// The first delegate clamps any int into 0..20, so -3 becomes 0 and 25 becomes 20; the
		/// second accepts only values in 0..20.
		/// </summary>
		public static readonly DependencyProperty LineLengthProperty = ChartNode.Register<int, CustomAxisTick>("LineLength", 5, new PropertyChangedCallback(OnLineLengthChanged), delegate(DependencyObject d, object value)
		{
			var num = (int)value;
			if (num < 0)
			{
				num = 0;

			}
			else if (num > 20)
			{
				num = 20;
			}
			return num;
		}, (object value) => 0 <= (int)value && (int)value <= 20);

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(CustomAxisTick), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(CustomAxisTick), new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnColorChanged)));

		public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(CustomTickStyle), typeof(CustomAxisTick), new PropertyMetadata(CustomTickStyle.TickAndGrid, OnTypeChanged));
		#endregion

		#region private fields

		internal double m_dValue;
		internal string m_strText = "- - -";
		internal bool m_bVisible = true;
		/// <summary>
		/// This field starts at 5, matching the property default. The two-argument constructors
		/// never set the property, so the field relies on this initialiser to match LineLength.
		/// </summary>
		internal int m_iLength = 5;
		internal CustomTickStyle m_style;
		private Color m_colorUI;

		/// <summary>
		/// Excluded from serialization; OnDeserialized rebuilds it from m_colorUI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;

		#endregion

		#region constructors
		/// <summary>
		/// With no owner, value 0 and label "- - -", the chained constructors match the property
		/// defaults.
		/// </summary>
		public CustomAxisTick() : this(null)
		{
		}

		public CustomAxisTick(AxisBase owner) : this(owner, 0, "- - -")
		{
		}

		public CustomAxisTick(AxisBase owner, double axisValue, string labelText) : base(owner)
		{
			m_strText = labelText;
			m_dValue = axisValue;
			// m_color starts as ColorRD.White, so this converts it to a WPF colour and stores both
			// forms before the properties are set.
			SetColor(ExtensionsClass.ToWpfColor(m_color));
			// The fields already hold these values, so the callbacks raised here return at their
			// equality checks. SetCurrentValue changes the effective value without replacing
			// bindings or the value source.
			SetCurrentValue(LabelTextProperty, m_strText);
			SetCurrentValue(AxisValueProperty, m_dValue);
			SetCurrentValue(ColorProperty, m_colorUI);
		}

		/// <summary>
		/// Also pushes length, visibility and style; the three-argument form leaves those
		/// properties at their registered defaults.
		/// </summary>
		public CustomAxisTick(AxisBase owner, double axisValue, string labelText, int tickLength, bool visible, Color color, CustomTickStyle style) : base(owner)
		{
			m_dValue = axisValue;
			m_strText = labelText;
			m_iLength = tickLength;
			m_bVisible = visible;
			// SetColor fills m_colorUI, which the later SetCurrentValue for Color reads.
			SetColor(color);
			m_style = style;
			SetCurrentValue(LabelTextProperty, m_strText);
			SetCurrentValue(AxisValueProperty, m_dValue);
			SetCurrentValue(ColorProperty, m_colorUI);
			SetCurrentValue(LineLengthProperty, m_iLength);
			SetCurrentValue(VisibleProperty, m_bVisible);
			SetCurrentValue(StyleProperty, m_style);
		}
		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Because m_color is not serialized, SetColor recreates it here from the stored m_colorUI.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			SetColor(m_colorUI);
		}
		#endregion

		#region public properties

		[Description("Gets or sets value at axis. This is a dependency property.")]
		[DefaultValue(typeof(double), "0")]
		public double AxisValue
		{
			get
			{
				return (double)GetValue(AxisValueProperty);
			}
			set
			{
				SetValue(AxisValueProperty, value);
			}
		}

		[Description("Gets or sets label text. This is a dependency property.")]
		[DefaultValue("- - -")]
		public string LabelText
		{
			get
			{
				return (string)GetValue(LabelTextProperty);
			}
			set
			{
				SetValue(LabelTextProperty, value);
			}
		}

		[Description("Gets or sets the line length. This is a dependency property.")]
		[DefaultValue(5)]
		public int LineLength
		{
			get
			{
				return (int)GetValue(LineLengthProperty);
			}
			set
			{
				SetValue(LineLengthProperty, value);
			}
		}

		[Description("Gets or sets the visibility. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}

		[Description("Gets or sets the color. This is a dependency property.")]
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

		[Description("Gets or sets the color. This is a dependency property.")]
		[DefaultValue(CustomTickStyle.TickAndGrid)]
		public CustomTickStyle Style
		{
			get
			{
				return (CustomTickStyle)GetValue(StyleProperty);
			}
			set
			{
				SetValue(StyleProperty, value);
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Stores the WPF colour and its ColorRD conversion together, so the two fields describe
		/// the same colour whenever they are set through this method.
		/// </summary>
		private void SetColor(Color c)
		{
			m_colorUI = c;
			m_color = ExtensionsClass.ToArctionColor(m_colorUI);
		}
		#endregion

		#region public virtual methods

		/// <summary>
		/// Returns an empty string, not the label or the value.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}

		#endregion

		#region DependencyProperty OnCallback methods

		/// <summary>
		/// Handles the Style property despite its name; a style equal to m_style returns without
		/// invalidating.
		/// </summary>
		private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;

			var style = (CustomTickStyle)e.NewValue;
			if (tick.m_style == style)
				return;

			tick.m_style = style;
			tick.InvalidateArea(UpdateArea.View);
		}

		internal static void OnLineLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;
			// Length arrives already limited to 0..20 by the delegates given at registration.
			var len = (int)e.NewValue;
			if (tick.m_iLength == len)
				return;

			tick.m_iLength = len;

			tick.InvalidateArea(UpdateArea.View);
		}

		internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;
			var visible = (bool)e.NewValue;
			if (tick.m_bVisible == visible)
				return;

			tick.m_bVisible = visible;
			tick.InvalidateArea(UpdateArea.View);
		}

		internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;

			var color = (Color)e.NewValue;
			// Compared with m_colorUI, the WPF form the property holds; SetColor then updates both
			// colour fields.
			if (tick.m_colorUI == color)
				return;

			tick.SetColor(color);
			tick.InvalidateArea(UpdateArea.View);
		}

		internal static void OnAxisValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;

			var value = (double)e.NewValue;
			// The comparison is exact, so a change as small as 1e-12 still updates the field and
			// redraws.
			if (tick.m_dValue == value)
				return;

			tick.m_dValue = value;
			tick.InvalidateArea(UpdateArea.View);
		}

		internal static void OnLabelTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tick = (CustomAxisTick)d;

			var text = (string)e.NewValue;
			if (tick.m_strText == text)
				return;

			tick.m_strText = text;
			tick.InvalidateArea(UpdateArea.View);
		}




		#endregion

		#region Freezable

		/// <summary>
		/// Freezable cloning uses this blank instance, built by the parameterless constructor with
		/// no owner.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new CustomAxisTick();
		}
		#endregion
	}
}
