using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Managed;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Runtime.Serialization;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// This class specifies orientation arrow options.
	/// </summary>
	[Description("3D Orientation Arrows options.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable]
	public class OrientationArrowsOptions3D : ChartNode
	{
		#region declarations

		/// <summary>
		/// The UI Color fields are what gets serialized; the ColorRD fields below are rebuilt from
		/// them in OnDeserialized.
		/// </summary>
		internal Color m_colorArrowXUI;
		internal Color m_colorArrowYUI;
		internal Color m_colorArrowZUI;
		internal double m_dArrowLength = 100.0;
		internal double m_dArrowWidth = 2.0;
		internal bool m_bArrowVisible = false;

		/// <summary>
		/// Engine-side colours are not serialized and are rebuilt from the UI colours after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorArrowX = ColorRD.Red;
		[NonSerialized]
		internal ColorRD m_colorArrowY = ColorRD.Green;
		[NonSerialized]
		internal ColorRD m_colorArrowZ = ColorRD.Blue;

		#endregion

		/// <summary>
		/// Chains to the owner constructor with a null owner, so the colour setup below always
		/// runs.
		/// </summary>
		public OrientationArrowsOptions3D()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public OrientationArrowsOptions3D(IChartNode owner)
			: base(owner)
		{
			// Converts the engine default colours to WPF colours before they are pushed into the
			// dependency properties.
			m_colorArrowXUI = m_colorArrowX.FromPublicToPresentationColor();
			m_colorArrowYUI = m_colorArrowY.FromPublicToPresentationColor();
			m_colorArrowZUI = m_colorArrowZ.FromPublicToPresentationColor();

			// Set current values for Xaml visible dependency properties,
			// since events do not get trigerred when initially created
			SetCurrentValue(ColorArrowXProperty, m_colorArrowXUI);
			// SetCurrentValue changes the value without replacing any binding or local value, and
			// it fires the change handler. The handler returns early because the cached field
			// already equals the new value.
			SetCurrentValue(ColorArrowYProperty, m_colorArrowYUI);
			SetCurrentValue(ColorArrowZProperty, m_colorArrowZUI);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// This method will be called in the end of object's deserialization
		/// by automatic deserialization.
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Converts the deserialized UI colours back into the engine colour fields so both
			// sides match again.
			this.m_colorArrowX = this.m_colorArrowXUI.FromPresentationToPublicColor();
			this.m_colorArrowY = this.m_colorArrowYUI.FromPresentationToPublicColor();
			this.m_colorArrowZ = this.m_colorArrowZUI.FromPresentationToPublicColor();
		}

		#region methods

		#region debug

		public override string ToString()
		{
			string sRet = "";

			return sRet;
		}
		#endregion

		#endregion


		#region protected methods
		#endregion

		#region dependency properties

		public static readonly DependencyProperty ColorArrowXProperty =
			DependencyProperty.Register("ColorArrowX",
			typeof(Color),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(Colors.Red, OnPropertyChanged_ColorArrowX));

		/// <summary>
		/// Returns early when the colour has not changed, so the parent gets no extra change
		/// notice. ChangePropertyColor updates the UI field and the engine colour together.
		/// </summary>
		internal static void OnPropertyChanged_ColorArrowX(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (Color)e.NewValue;

			if(owner.m_colorArrowXUI == newValue) return;
			ChartTools.ChangePropertyColor(ref owner.m_colorArrowXUI, newValue, ref owner.m_colorArrowX);
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty ColorArrowYProperty =
			DependencyProperty.Register("ColorArrowY",
			typeof(Color),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(Colors.Green, OnPropertyChanged_ColorArrowY));

		internal static void OnPropertyChanged_ColorArrowY(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (Color)e.NewValue;

			if(owner.m_colorArrowYUI == newValue) return;
			ChartTools.ChangePropertyColor(ref owner.m_colorArrowYUI, newValue, ref owner.m_colorArrowY);
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty ColorArrowZProperty =
			DependencyProperty.Register("ColorArrowZ",
			typeof(Color),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(Colors.Blue, OnPropertyChanged_ColorArrowZ));

		internal static void OnPropertyChanged_ColorArrowZ(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (Color)e.NewValue;

			if(owner.m_colorArrowZUI == newValue) return;
			ChartTools.ChangePropertyColor(ref owner.m_colorArrowZUI, newValue, ref owner.m_colorArrowZ);
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty ArrowLengthProperty =
			DependencyProperty.Register("ArrowLength",
			typeof(Double),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(100.0, OnPropertyChanged_ArrowLength));

		internal static void OnPropertyChanged_ArrowLength(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (double)e.NewValue;
			// Exact double comparison: only a different value stores the field and notifies the
			// parent.
			if(owner.m_dArrowLength == newValue) return;
			owner.m_dArrowLength = newValue;
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty ArrowWidthProperty =
			DependencyProperty.Register("ArrowWidth",
			typeof(Double),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(2.0, OnPropertyChanged_ArrowWidth));

		internal static void OnPropertyChanged_ArrowWidth(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (double)e.NewValue;
			if(owner.m_dArrowWidth == newValue) return;
			owner.m_dArrowWidth = newValue;
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible",
			typeof(Boolean),
			typeof(OrientationArrowsOptions3D),
			new PropertyMetadata(false, OnPropertyChanged_Visible));

		internal static void OnPropertyChanged_Visible(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (OrientationArrowsOptions3D)sender;
			var newValue = (bool)e.NewValue;
			if(owner.m_bArrowVisible == newValue) return;
			owner.m_bArrowVisible = newValue;
			owner.InvokeParentChanged(0, null);
		}

		#region property accessors

		/// <summary>
		/// Gets or sets x-axis orientation arrow color.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets x-axis orientation arrow color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "Red")]
		public Color ColorArrowX
		{
			get
			{
				return (Color)GetValue(ColorArrowXProperty);
			}
			set
			{
				SetValue(ColorArrowXProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets y-axis orientation arrow color.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets y-axis orientation arrow color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "Green")]
		public Color ColorArrowY
		{
			get
			{
				return (Color)GetValue(ColorArrowYProperty);
			}
			set
			{
				SetValue(ColorArrowYProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets z-axis orientation arrow color.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets z-axis orientation arrow color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "Blue")]
		public Color ColorArrowZ
		{
			get
			{
				return (Color)GetValue(ColorArrowZProperty);
			}
			set
			{
				SetValue(ColorArrowZProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets orientation arrow's length [px].
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets orientation arrow's length [px]. This is a dependency property.")]
		[DefaultValue(typeof(Double), "100")]
		public Double ArrowLength
		{
			get
			{
				return (Double)GetValue(ArrowLengthProperty);
			}
			set
			{
				SetValue(ArrowLengthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets orientation arrow's width [px].
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets orientation arrow's width [px]. This is a dependency property.")]
		[DefaultValue(typeof(Double), "2")]
		public Double ArrowWidth
		{
			get
			{
				return (Double)GetValue(ArrowWidthProperty);
			}
			set
			{
				SetValue(ArrowWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if orientation arrows visible or not.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets if orientation arrows visible or not. This is a dependency property.")]
		[DefaultValue(false)]
		public Boolean Visible
		{
			get
			{
				return (Boolean)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		#endregion

		#endregion

		protected override Freezable CreateInstanceCore()
		{
			return new OrientationArrowsOptions3D();
		}

		/// <summary>
		/// Copies cached fields that are not dependency properties into a Freezable clone.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			var curSource = sourceFreezable as OrientationArrowsOptions3D;
			this.m_colorArrowX = curSource.m_colorArrowX;
			this.m_colorArrowY = curSource.m_colorArrowY;
			this.m_colorArrowZ = curSource.m_colorArrowZ;
			this.m_dArrowLength = curSource.m_dArrowLength;
			this.m_dArrowWidth = curSource.m_dArrowWidth;
			this.m_bArrowVisible = curSource.m_bArrowVisible;

			// The base ClonePrivates runs a second time here, after the fields have been copied.
			base.ClonePrivates(sourceFreezable);
		}
	}
}
