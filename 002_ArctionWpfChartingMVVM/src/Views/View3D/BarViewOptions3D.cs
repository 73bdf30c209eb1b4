/*
 * Stores the user-settable layout options for 3D bar views, plus a set of layout counters. Each
 * option is a WPF dependency property whose change callback copies the new value into an internal
 * m_ field. Only when the value differs from what the field held does the callback call
 * ZInvalidateReferredOverrideAttributes. StackSum is coerced to be non-negative before its
 * callback runs. ClonePrivates copies the counters to a cloned instance.
 */
#pragma warning disable 168

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    using System;
    using System.ComponentModel;
    using System.Windows;
	using Arction.RenderingDefinitions;

    using Arction.Wpf.ChartingMVVM.TypeConverters;
	using Arction.Wpf.ChartingMVVM.Titles;
	using Arction.Wpf.ChartingMVVM.Layouts;

	[Serializable]
	[Description("3D Bar view options.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class BarViewOptions3D : ChartNode
	{
		#region Dependency property fields

		/// <summary>
		/// Mirrors of the dependency properties below, read as plain fields; each initial value
		/// equals the registered default, so a mirror matches GetValue before any property is set.
		/// </summary>
		internal BarViewGrouping3D m_enumViewGrouping = BarViewGrouping3D.Manhattan;			// A dependency property
		internal double m_dStackSum = 100;														// A dependency property
		internal double m_dBarSpacing = 0;														// A dependency property
		internal double m_dIndexGroupingFitGroupDistance = 5;									// A dependency property
		internal double m_dIndexGroupingFitGroupSideMargins = 10;                                // A dependency property

		#region Internal variables

		/// <summary>
		/// Not written by this class except in ClonePrivates, which copies them into clones.
		/// </summary>
		internal double m_dBarSeriesTotalWidth = 0;

		internal double m_dBarSeriesTotalBarCount = 0;
		internal double m_dBarSeriesTotalBarGapCount = 0;

		internal int m_iBarSeriesVisibleCount = 0;
		internal int m_iBarSeriesMaxValueCount = 0;

		#endregion

		#endregion

		#region Construction and destruction.

		public BarViewOptions3D() : base()
		{
		}

		public BarViewOptions3D(IChartNode owner) : base(owner)
		{
		}

		protected override void Dispose(bool disposing)
		{
			// No resources of its own; disposal is left to ChartNode.
			base.Dispose(disposing); 
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			string content = "";

			return content;
		}

		#endregion

		#region Properties

		#region ViewGrouping

		#region ViewGroupingProperty

		/// <summary>
		/// The callback registered here keeps m_enumViewGrouping in step with the property value.
		/// </summary>
		public static readonly DependencyProperty ViewGroupingProperty = DependencyProperty.Register(
			StringTable.Get(15261),
			typeof(BarViewGrouping3D),
			typeof(BarViewOptions3D),
			new PropertyMetadata(BarViewGrouping3D.Manhattan, new PropertyChangedCallback(OnViewGroupingPropertyChanged)));

		internal static void OnViewGroupingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions3D target = (BarViewOptions3D)d;

			BarViewGrouping3D newValue = (BarViewGrouping3D)e.NewValue;

			// WPF fires this callback only on an actual change, but the mirror check also stops
			// the invalidation when the field already holds the value.
			if (target.m_enumViewGrouping == newValue)
				return;

			target.m_enumViewGrouping = newValue;

			// Passes the change on through ZInvalidateReferredOverrideAttributes with level 0 and
			// no attribute name.
			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		/// <summary>
		/// CLR wrapper over GetValue and SetValue; bindings and styles can set the property without
		/// passing through this setter, so any reaction to a change belongs in the callback.
		/// </summary>
		[Description("Gets or sets grouping series to view. This is a dependency property.")]
		[DefaultValue(BarViewGrouping3D.Manhattan)]
		public BarViewGrouping3D ViewGrouping
		{
			get { return (BarViewGrouping3D)GetValue(ViewGroupingProperty); }
			set { SetValue(ViewGroupingProperty, value); }
		}

		#endregion

        #region StackSum

		#region StackSumProperty

		/// <summary>
		/// Registered through ChartNode.RegisterProperty with a coerce handler, so
		/// OnStackSumPropertyChanged only receives a coerced, non-negative value.
		/// </summary>
		public static readonly DependencyProperty StackSumProperty = ChartNode.RegisterProperty<double, BarViewOptions3D>(
			StringTable.Get(14432),
			100d,
			new PropertyChangedCallback(OnStackSumPropertyChanged),
			new ChartNode.CoerceValueHandler(CoerceStackSumProperty),
			null);

		internal static void OnStackSumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions3D target = (BarViewOptions3D)d;

			double newValue = (double)e.NewValue;

			if (target.m_dStackSum == newValue)
				return;

			target.m_dStackSum = newValue;

			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		[Description("Gets or sets stack sum. This is a dependency property.")]
		[DefaultValue(typeof(double), "100")]
		public double StackSum
		{
			get { return (double)GetValue(StackSumProperty); }
			set { SetValue(StackSumProperty, value); }
		}

		#region StackSumProperty

		/// <summary>
		/// Clamps negative sums to zero and passes everything else through: -5 becomes 0, while 0
		/// and 150 stay as they are.
		/// </summary>
		internal static object CoerceStackSumProperty(DependencyObject d, object value)
		{
			double dValue = (double)value;

			if (dValue < 0)
				dValue = 0;

			return dValue;
		}

		#endregion

		#endregion

		#region BarSpacing

		#region BarSpacingProperty

		public static readonly DependencyProperty BarSpacingProperty = DependencyProperty.Register(
			StringTable.Get(14455),
			typeof(double),
			typeof(BarViewOptions3D),
			new PropertyMetadata(0d, new PropertyChangedCallback(OnBarSpacingPropertyChanged)));

		/// <summary>
		/// Same mirror-then-invalidate pattern as the other callbacks; there is no coercion, so a
		/// negative spacing is stored as given.
		/// </summary>
		internal static void OnBarSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions3D target = (BarViewOptions3D)d;

			double newValue = (double)e.NewValue;

			if (target.m_dBarSpacing == newValue)
				return;

			target.m_dBarSpacing = newValue;

			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		[Description("Gets or sets space between bars in same group as world values. This is a dependency property.")]
		[DefaultValue(typeof(double), "0")]
		public double BarSpacing
		{
			get { return (double)GetValue(BarSpacingProperty); }
			set { SetValue(BarSpacingProperty, value); }
		}

		#endregion

        #region IndexGroupingFitGroupDistance

		#region IndexGroupingFitGroupDistanceProperty

		public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register(
			StringTable.Get(14460),
			typeof(double),
			typeof(BarViewOptions3D),
			new PropertyMetadata(5d, new PropertyChangedCallback(OnIndexGroupingFitGroupDistancePropertyChanged)));

		/// <summary>
		/// No range check here either; any double, negative included, reaches
		/// m_dIndexGroupingFitGroupDistance.
		/// </summary>
		internal static void OnIndexGroupingFitGroupDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions3D target = (BarViewOptions3D)d;

			double newValue = (double)e.NewValue;

			if (target.m_dIndexGroupingFitGroupDistance == newValue)
				return;

			target.m_dIndexGroupingFitGroupDistance = newValue;

			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion
		
		[Description("Gets or sets space between bar groups as world values, when grouping is fitted. This is a dependency property.")]
		[DefaultValue(typeof(double), "5")]
		public double IndexGroupingFitGroupDistance
		{
			get { return (double)GetValue(IndexGroupingFitGroupDistanceProperty); }
			set { SetValue(IndexGroupingFitGroupDistanceProperty, value); }
		}

		#endregion

        #region IndexGroupingFitGroupSideMargins

		#region IndexGroupingFitGroupSideMarginsProperty

		public static readonly DependencyProperty IndexGroupingFitGroupSideMarginsProperty = DependencyProperty.Register(
			StringTable.Get(14430),
			typeof(double),
			typeof(BarViewOptions3D),
			new PropertyMetadata(10d, new PropertyChangedCallback(OnIndexGroupingFitGroupSideMarginsPropertyChanged)));

		internal static void OnIndexGroupingFitGroupSideMarginsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions3D target = (BarViewOptions3D)d;

			double newValue = (double)e.NewValue;

			if (target.m_dIndexGroupingFitGroupSideMargins == newValue)
				return;

			target.m_dIndexGroupingFitGroupSideMargins = newValue;

			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		[Description("Gets or sets space between edge and nearest groups as world values, when grouping is fitted. This is a dependency property.")]
		[DefaultValue(typeof(double), "10")]
		public double IndexGroupingFitGroupSideMargins
		{
			get { return (double)GetValue(IndexGroupingFitGroupSideMarginsProperty); }
			set { SetValue(IndexGroupingFitGroupSideMarginsProperty, value); }
		}

		#endregion

		#endregion

		#region Freezable methods

		/// <summary>
		/// Freezable cloning starts from this instance, built with the parameterless constructor
		/// and therefore without an owner.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BarViewOptions3D();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			// Requires the source to be a BarViewOptions3D; the as cast yields null otherwise, and
			// the copies below would then throw NullReferenceException.
			BarViewOptions3D castedSource = sourceFreezable as BarViewOptions3D;

			// Internal variables
			m_iBarSeriesVisibleCount = castedSource.m_iBarSeriesVisibleCount;
			m_iBarSeriesMaxValueCount = castedSource.m_iBarSeriesMaxValueCount;

			m_dBarSeriesTotalWidth = castedSource.m_dBarSeriesTotalWidth;

			m_dBarSeriesTotalBarCount = castedSource.m_dBarSeriesTotalBarCount;
			m_dBarSeriesTotalBarGapCount = castedSource.m_dBarSeriesTotalBarGapCount;
		}

		#endregion
	}
}
