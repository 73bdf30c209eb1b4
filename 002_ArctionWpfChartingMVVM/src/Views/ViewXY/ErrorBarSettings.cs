/*
 * Holds error-bar display settings as WPF dependency properties and mirrors each one into an
 * internal field for the chart's own code to read. Every change callback compares the incoming
 * value with its mirror field. If they are equal it returns; otherwise it stores the value and
 * calls Update. Each color is kept in two forms: a serializable WPF Color and a NonSerialized
 * ColorRD copy, which is rebuilt after deserialization. Thickness and end length are coerced to at
 * least 1 before any callback sees them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.AxisXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Error bar settings.
	/// </summary>
	[ Serializable ]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[ Description("Error bar settings.") ]
	public class ErrorBarSettings : ChartNode
    {
        #region Fields
        /// <summary>
        /// Mirror fields for the dependency properties, kept in step by the change callbacks below;
        /// their initial values match the registered defaults.
        /// </summary>
        internal bool m_bShowXError;
		internal bool m_bShowYError;
		internal Color m_colorXUI;
		internal Color m_colorYUI;
		internal int m_iXThickness = 2;
		internal int m_iYThickness = 2;
		internal int m_iEndLength = 10;

		/// <summary>
		/// Rendering copies of the colors; being NonSerialized, they are rebuilt in OnDeserialized
		/// from the serialized UI colors.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorX = ExtensionsClass.ToColorRD(DefaultColors.ErrorBar);
		[NonSerialized]
		internal ColorRD m_colorY = ExtensionsClass.ToColorRD(DefaultColors.ErrorBar);
        #endregion

		#region Constructor(s)
		/// <summary>
		/// Create a new instance of the class and specify initial properties of the chart.
		/// </summary>
		public ErrorBarSettings() : this(null)
        {
        }

		/// <summary>
		/// Create a new instance of the class and specify initial properties of the chart.
		/// </summary>
		/// <param name="owner">Owner object reference.</param>
		public ErrorBarSettings(IChartNode owner) : base( owner )
        {
			// Derives the UI colors from the rendering defaults so both forms agree before the
			// dependency properties are touched.
			m_colorXUI = ExtensionsClass.ToColor(m_colorX);
			m_colorYUI = ExtensionsClass.ToColor(m_colorY);
			// SetCurrentValue sets the effective value without replacing a local value or binding;
			// because the mirror already holds this color, the change callback returns before
			// calling Update.
			SetCurrentValue(XColorProperty, m_colorXUI);
			SetCurrentValue(YColorProperty, m_colorYUI);
        }
		#endregion

		#region Destructor
		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Method(s)
		[OnDeserialized]
		private void OnDeserialized(StreamingContext ctx)
		{
			// Serialization does not restore the NonSerialized ColorRD fields, so they are
			// recomputed from the UI colors that were restored.
			m_colorX = ExtensionsClass.ToColorRD(m_colorXUI);
			m_colorY = ExtensionsClass.ToColorRD(m_colorYUI);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			// Returns an empty string instead of the default type name.
			return "";
		}
		#endregion

		#region Properties
		/// <summary>
		/// Show X error.
		/// </summary>
		[Description("Show X error.")]
		[ DefaultValue(false) ]
		public bool ShowXError
		{
			// Reads through the dependency property, so the getter returns the coerced or bound
			// value rather than the mirror field.
			get { return (bool)GetValue(ShowXErrorProperty); }
			set { SetValue(ShowXErrorProperty, value); }
		}

		/// <summary>
		/// Show Y error.
		/// </summary>
		[Description("Show Y error.")]
		[DefaultValue(false)]
		public bool ShowYError
		{
			get { return (bool)GetValue(ShowYErrorProperty); }
			set { SetValue(ShowYErrorProperty, value); }
		}

		/// <summary>
		/// X color
		/// </summary>
		[Description("X color")]
		[DefaultValue(typeof(Color), "Silver")]
		public Color XColor
		{
			get { return (Color)GetValue(XColorProperty); }
			set { SetValue(XColorProperty, value); }
		}

		/// <summary>
		/// Y color
		/// </summary>
		[Description("Y color")]
		[DefaultValue(typeof(Color), "Silver")]
		public Color YColor
		{
			get { return (Color)GetValue(YColorProperty); }
			set { SetValue(YColorProperty, value); }
		}

		/// <summary>
		/// X thickness
		/// </summary>
		[Description("X thickness")]
		[DefaultValue(2)]
		public int XThickness
		{
			get { return (int)GetValue(XThicknessProperty); }
			set { SetValue(XThicknessProperty, value); }
		}

		/// <summary>
		/// Y thickness
		/// </summary>
		[Description("Y thickness")]
		[DefaultValue(2)]
		public int YThickness
		{
			get { return (int)GetValue(YThicknessProperty); }
			set { SetValue(YThicknessProperty, value); }
		}

		/// <summary>
		/// End length
		/// </summary>
		[Description("End length")]
		[DefaultValue(10)]
		public int EndLength
		{
			get { return (int)GetValue(EndLengthProperty); }
			set { SetValue(EndLengthProperty, value); }
		}
		#endregion

		#region DependencyProperty(s)
		/// <summary>
		/// Property information for ShowXError.
		/// </summary>
		public static readonly DependencyProperty ShowXErrorProperty = DependencyProperty.Register(
			nameof(ShowXError),
			typeof(bool),
			typeof(ErrorBarSettings),
			new PropertyMetadata(false,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					ErrorBarSettings obj = (ErrorBarSettings)d;
					bool flag = (bool)e.NewValue;
					// The equality check skips Update when a value is set to what the mirror
					// already holds.
					if (obj.m_bShowXError == flag) return;
					obj.m_bShowXError = flag;
					obj.Update();
				}));

		/// <summary>
		/// Property information for ShowYError.
		/// </summary>
		public static readonly DependencyProperty ShowYErrorProperty = DependencyProperty.Register(
			nameof(ShowYError),
			typeof(bool),
			typeof(ErrorBarSettings),
			new PropertyMetadata(false,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					ErrorBarSettings obj = (ErrorBarSettings)d;
					bool flag = (bool)e.NewValue;
					if (obj.m_bShowYError == flag) return;
					obj.m_bShowYError = flag;
					obj.Update();
				}));

		/// <summary>
		/// Property information for XColor.
		/// </summary>
		public static readonly DependencyProperty XColorProperty = DependencyProperty.Register(
			nameof(XColor),
			typeof(Color),
			typeof(ErrorBarSettings),
			new PropertyMetadata(DefaultColors.ErrorBar,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					ErrorBarSettings obj = (ErrorBarSettings)d;
					Color color = (Color)e.NewValue;
					// Compared against the UI color, not the rendering copy, since that is the
					// form the property carries.
					if (obj.m_colorXUI == color) return;
					// Both the UI field and its rendering copy are passed by reference to
					// ChartTools.SetColor, so it can update the pair together.
					ChartTools.SetColor(ref obj.m_colorXUI, color, ref obj.m_colorX);
					obj.Update();
				}));

		/// <summary>
		/// Property information for YColor.
		/// </summary>
		public static readonly DependencyProperty YColorProperty = DependencyProperty.Register(
			nameof(YColor),
			typeof(Color),
			typeof(ErrorBarSettings),
			new PropertyMetadata(DefaultColors.ErrorBar,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					ErrorBarSettings obj = (ErrorBarSettings)d;
					Color color = (Color)e.NewValue;
					if (obj.m_colorYUI == color) return;
					// Passes the Y pair by reference, just as the X callback does, so the Y
					// color's two forms change together.
					ChartTools.SetColor(ref obj.m_colorYUI, color, ref obj.m_colorY);
					obj.Update();
				}));

		/// <summary>
		/// Property information for XThickness.
		/// </summary>
		public static readonly DependencyProperty XThicknessProperty = CreateDependencyProperty<int, ErrorBarSettings>(
			nameof(XThickness),
			2,
			delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				ErrorBarSettings obj = (ErrorBarSettings)d;
				int num = (int)e.NewValue;
				// The value here has already been coerced, so it is never below 1.
				if (obj.m_iXThickness == num) return;
				obj.m_iXThickness = num;
				obj.Update();
			},
			(d, baseValue) =>
			{
				// Coercion runs before the change callback; for example, setting XThickness to 0
				// or -5 yields 1, and 1 is what reaches m_iXThickness.
				int num = (int)baseValue;
				if (num < 1)
				{
					num = 1;
				}
				return num;
			},
			null
			);

		/// <summary>
		/// Property information for YThickness.
		/// </summary>
		public static readonly DependencyProperty YThicknessProperty = CreateDependencyProperty<int, ErrorBarSettings>(
			nameof(YThickness),
			2,
			delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				ErrorBarSettings obj = (ErrorBarSettings)d;
				int num = (int)e.NewValue;
				if (obj.m_iYThickness == num) return;
				obj.m_iYThickness = num;
				obj.Update();
			},
			delegate(DependencyObject d, object baseValue)
			{
				// Same lower bound of 1 as XThickness; a request of -3 becomes 1.
				int num = (int)baseValue;
				if (num < 1)
				{
					num = 1;
				}
				return num;
			},
			null);

		/// <summary>
		/// Property information for EndLength.
		/// </summary>
		public static readonly DependencyProperty EndLengthProperty = CreateDependencyProperty<int, ErrorBarSettings>(
			nameof(EndLength),
			10,
			delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				ErrorBarSettings obj = (ErrorBarSettings)d;
				int num = (int)e.NewValue;
				if (obj.m_iEndLength == num) return;
				obj.m_iEndLength = num;
				obj.Update();
			},
			(d, baseValue) =>
			{
				// Clamps EndLength to at least 1, so an end length of 0 is stored as 1.
				int num = (int)baseValue;
				if (num < 1)
				{
					num = 1;
				}
				return num;
			},
			null);
        #endregion

		#region CreateInstanceCore
		/// <inheritdoc />
		protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a blank instance. It goes through the
            // parameterless constructor, so the new object starts with a null owner and default
            // colors before values are copied in.
            return new ErrorBarSettings();
        }
        #endregion
    }
}
