namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Runtime.Serialization;
	using System.ComponentModel;
	
	using Arction.RenderingDefinitions;
	using Arction.Wpf.ChartingMVVM;
	using Arction.Wpf.ChartingMVVM.TypeConverters;
	using Arction.Wpf.ChartingMVVM.Views.ViewXY;
	using Arction.Wpf.ChartingMVVM.Views.ViewRound;
	
	/// <summary>
	/// LegendBox
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxPolar : LegendBoxRound
	{
		#region Properties

		#region Dependency Properties

		#region Categorization

		/// <summary>
		/// Categorization Dependency Property
		/// </summary>
		public static readonly DependencyProperty CategorizationProperty =
			DependencyProperty.Register(
				"Categorization",
				typeof(PolarLegendBoxCategorization),
				typeof(LegendBoxPolar),
				new PropertyMetadata(
					PolarLegendBoxCategorization.None,
					new PropertyChangedCallback(OnCategorizationChanged)
					)
				);

		/// <summary>
		/// Gets or sets categorization. This is a dependency property.
		/// </summary>
		[Description("Gets or sets categorization. This is a dependency property.")]
		[DefaultValue(PolarLegendBoxCategorization.None)]
		public PolarLegendBoxCategorization Categorization
		{
			get { return (PolarLegendBoxCategorization)GetValue(CategorizationProperty); }
			set { SetValue(CategorizationProperty, value); }
		}

		/// <summary>
		/// Returns true if categorization is enabled.
		/// </summary>
		internal override bool IsCategorizationEnabled()
		{
			// Any nonzero enum value counts as enabled.
			return m_enumCategorization != 0;
		}

		/// <summary>
		/// Called when categorization property is changed
		/// </summary>
		internal static void OnCategorizationChanged(DependencyObject depobj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxPolar obj = (LegendBoxPolar)depobj;

			PolarLegendBoxCategorization newVal;
			newVal = (PolarLegendBoxCategorization)e.NewValue;
			// The enum is mirrored in m_enumCategorization so that IsCategorizationEnabled can
			// read it without GetValue. An unchanged value skips the redraw request.
			if (obj.m_enumCategorization == newVal)
			{
				return;
			}
			obj.m_enumCategorization = newVal;

			//Request redrawing of chart.
			obj.ChangeOccured(ModifiedPropertyFlags.LegendBox_CategorizationChange, null);
		}
		#endregion Categorization
		#region CategoryFont

		/// <summary>
		/// CategoryFont Dependency Property
		/// </summary>
		public static readonly DependencyProperty CategoryFontProperty =
			DependencyProperty.Register(
				"CategoryFont",
				typeof(WpfFont),
				typeof(LegendBoxPolar),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnCategoryFontChanged)
					)
				);
		/// <summary>
		/// Gets or sets category font. This is a dependency property.
		/// </summary>
		[Description("Gets or sets category font. This is a dependency property.")]
		public WpfFont CategoryFont
		{
			get { return (WpfFont)GetValue(CategoryFontProperty); }
			set { SetValue(CategoryFontProperty, value); }
		}

		/// <summary>
		/// Called when CategoryFont property is changed.
		/// </summary>
		internal static void OnCategoryFontChanged(DependencyObject depobj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxPolar obj = (LegendBoxPolar)depobj;

			WpfFont newVal = (WpfFont)e.NewValue;
			// Returning only when the same non-null font comes back means a null value always
			// continues. It then rebuilds the shared font from null and requests a redraw.
			if (obj.m_fontCategoryRef == newVal && newVal != null)
				return;

			// The previous WpfFont is disposed before it is replaced, so a font object passed in
			// earlier must not be reused after a new one is assigned.
			if (obj.m_fontCategoryRef != null) obj.m_fontCategoryRef.Dispose();
			obj.m_fontCategoryRef = newVal;
			// The native shared font is always derived from the WpfFont reference. Only the
			// reference is serialized, which is why OnDeserialized rebuilds this field.
			obj.m_fontCategory = ExtensionsClass.ToSharedFont(obj.m_fontCategoryRef);

			//Request redrawing of chart.
			obj.ChangeOccured(ModifiedPropertyFlags.LegendBox_CategorizationChange, null);
		}
		#endregion CategoryFont
		#region CategoryColor

		/// <summary>
		/// CategoryColor Dependency Property
		/// </summary>
		public static readonly DependencyProperty CategoryColorProperty =
			DependencyProperty.Register(
				"CategoryColor",
				typeof(Color),
				typeof(LegendBoxPolar),
				new PropertyMetadata(
					Colors.White,
					new PropertyChangedCallback(OnCategoryColorChanged)
					)
				);
		/// <summary>
		/// Gets or sets category title color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets category title color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "White")]
		public Color CategoryColor
		{
			get { return (Color)GetValue(CategoryColorProperty); }
			set { SetValue(CategoryColorProperty, value); }
		}

		/// <summary>
		/// Called when CategoryColor property is changed.
		/// </summary>
		internal static void OnCategoryColorChanged(DependencyObject depobj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxPolar obj = (LegendBoxPolar)depobj;

			Color newVal = (Color)e.NewValue;
			// An identical color returns early, so setting the same color requests no redraw.
			if (obj.m_colorCategoryUI == newVal) return;

			// SetColor updates both the UI color and the separate rendering color kept in
			// m_colorCategory.
			ChartTools.SetColor(ref obj.m_colorCategoryUI, newVal, ref obj.m_colorCategory);

			//Request redrawing of chart.
			obj.ChangeOccured(ModifiedPropertyFlags.NoNeedToChangeAnything, null);
		}
		#endregion CategoryColor
		#region Scale

		/// <summary>
		/// Scale Dependency Property
		/// </summary>
		public static readonly DependencyProperty ScaleProperty =
			DependencyProperty.Register(
				"Scale",
				typeof(LegendBoxSurfaces),
				typeof(LegendBoxPolar),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(OnScaleChanged)
					)
				);
		/// <summary>
		/// Gets or sets scale. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale. This is a dependency property.")]
		public LegendBoxSurfaces Scale
		{
			get { return (LegendBoxSurfaces)GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		/// <summary>
		/// Called when Scale property is changed.
		/// </summary>
		internal static void OnScaleChanged(DependencyObject depobj, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxPolar obj = (LegendBoxPolar)depobj;

			LegendBoxSurfaces newVal = (LegendBoxSurfaces)e.NewValue;
			// Comparing against the cached field instead of e.OldValue skips work when the value
			// was pushed from InitializeDefaultProperties.
			if (obj.m_scale == newVal)
			{
				return;
			}
			// The old scale is disposed here. Assigning null does not leave the property empty: a
			// fresh default LegendBoxSurfaces is created and written back into ScaleProperty.
			obj.SetupNewScale((LegendBoxSurfaces)e.NewValue);

			//Request redrawing of chart.
			obj.ChangeOccured(ModifiedPropertyFlags.NoNeedToChangeAnything, null);
		}

		#endregion Scale

		#region Freezable

		/// <summary>
		/// Creates freezable instance.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning calls this to obtain an empty instance, which then goes through
			// the same Constructor initialization as new.
			return new LegendBoxPolar();
		}

		#endregion Freezable

		#endregion Dependency Properties

		#region Fields (internal)

		internal LegendBoxSurfaces m_scale;
		/// <summary>
		/// The native font is not serialized. It is recreated from m_fontCategoryRef after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		internal SharedFont m_fontCategory;
		internal WpfFont m_fontCategoryRef;
		#endregion Fields (internal)

		#region Fields (private)

		/// <summary>
		/// The error strings are excluded from serialization, so they are null after deserializing
		/// until OnDeserialized assigns them again.
		/// </summary>
		[NonSerialized]
		internal string m_sError = "Error";
		[NonSerialized]
		internal string m_sErrorAsync = "ErrorAsync";
		[NonSerialized]
		internal string m_sLibraryError = "LibraryError";

		#endregion Fields (private)

		#endregion Properties

		#region Constructors (public)

		/// <summary>
		/// Construcor.
		/// </summary>
		public LegendBoxPolar(IChartNode owner)
			: base(owner)
		{
			//Freezable object initialization.
			//When instance of freezable object has been constructed with new instead of 
			//obtained via CreateInstance-method, FreezableCollection members 
			//have to be manually initialized either with constructor or explicitly in code.
			Constructor();
		}

		/// <summary>
		/// This method is called after deserializing object.
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			//Recreate native font.
			m_fontCategory = ExtensionsClass.ToSharedFont(m_fontCategoryRef);

			//Reset error strings.
			m_sError = "Error";
			// These must match the values set in the parameterless constructor, because
			// deserialization does not run that constructor.
			m_sErrorAsync = "ErrorAsync";
			m_sLibraryError = "LibraryError";
		}

		/// <summary>
		/// Construcor.
		/// </summary>
		public LegendBoxPolar()
		{
			m_sError = "Error";
			m_sErrorAsync = "ErrorAsync";
			m_sLibraryError = "LibraryError";

			//Freezable object initialization.
			//When instance of freezable object has been constructed with new instead of 
			//obtained via CreateInstance-method, FreezableCollection members 
			//have to be manually initialized either with constructor or explicitly in code.
			Constructor();
		}

		#endregion Constructors (public)

		#region Methods (private)

		/// <summary>
		/// Construcor.
		/// </summary>
		private void Constructor()
		{
			InitializeFont();
			InitializeDefaultProperties();
		}

		/// <summary>
		/// Creates the default category font.
		/// </summary>
		private void InitializeFont()
		{
			m_fontCategory = SharedFontFactory.CreateFont(DefaultFontKind.Default);
			m_fontCategoryRef = ExtensionsClass.ToWpfFont(m_fontCategory, this);
			// SetCurrentValue re-enters OnCategoryFontChanged. Because m_fontCategoryRef already
			// holds this same non-null font, the callback returns early and does not dispose the
			// font just created.
			SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
		}

		/// <summary>
		/// Sets default properties.
		/// </summary>
		private void InitializeDefaultProperties()
		{
			//Scale.
			m_scale = new LegendBoxSurfaces(this);
			// m_scale is assigned before SetCurrentValue, so the re-entrant OnScaleChanged sees an
			// equal value and returns. If the order were reversed, SetupNewScale would run again
			// for the same scale.
			SetCurrentValue(ScaleProperty, m_scale);
		}

		#endregion Methods (private)

		#region Methods (internal)

		/// <summary>
		/// Dispose resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only on an explicit Dispose. On the finalizer path they
			// are merely dropped.
			if (disposing)
			{
				if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
				if (m_scale != null) m_scale.Dispose();
			}
			// The fields are cleared in both paths so later callbacks see null instead of disposed
			// objects.
			m_fontCategoryRef = null;
			m_fontCategory = null;
			m_scale = null;

			// The base class is disposed last because the fields cleared above belong to this
			// class.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Setup new scale.
		/// </summary>
		private void SetupNewScale(LegendBoxSurfaces newVal)
		{
			//Dispose old scale and setup parent.
			if (m_scale != newVal && m_scale != null)
				m_scale.Dispose();

			// The new scale is re-parented to this legend box so that its changes reach this
			// owner.
			m_scale = newVal;
			if (m_scale != null)
				m_scale.SetOwner(this);
			else
				InitializeDefaultProperties();
		}

		#endregion Methods (internal)

		#region Methods

		public override string ToString()
		{
			return "";
		}

		#endregion Methods
	}

	public class PolarEventMarkerCollection : ChildObjectCollection<Arction.Wpf.ChartingMVVM.EventMarkers.PolarEventMarker>
	{
		public PolarEventMarkerCollection()
        {

        }
	}

	public class SectorCollection : ChildObjectCollection<Arction.Wpf.ChartingMVVM.SeriesPolar.Sector>
    {
		public SectorCollection()
        {

        }
	}
}
