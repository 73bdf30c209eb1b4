using System;
using System.Windows;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Dashboards;
using Arction.Wpf.ChartingMVVM.AxisXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Shapes;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Declares bar view options.
    /// </summary>
    [ Serializable ]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Bar view options.")]
	public class BarViewOptions : ChartNode
	{
		/// <summary>
		/// The m_ fields mirror the dependency property values so layout code can read them without
		/// GetValue; each changed callback keeps them in step, so assign through the public
		/// properties, not these fields.
		/// </summary>
		internal BarsOrientation m_orientation = BarsOrientation.Vertical;
		/// <summary>
		/// Left at the enum's zero value, while GroupingProperty defaults to ByIndex. If those
		/// differ, the mirror disagrees with the property until Grouping is first set to something
		/// other than ByIndex.
		/// </summary>
		internal BarsGrouping m_enumGrouping;
		internal BarsStacking m_enumStacking;
		/// <summary>
		/// Must match the StackSumProperty default of 100.0. If they differ, the mirror is wrong
		/// until StackSum changes.
		/// </summary>
		internal double m_dStackSum = 100;
		internal int m_iBarSpacing;
		/// <summary>
		/// The mirrors of the margin and group distance fields start at 10, the same as their
		/// property defaults, so an instance that is never assigned still lays out with 10 pixels.
		/// </summary>
		internal int m_iIndexGroupFitSideMargins = 10;
		internal int m_iIndexGroupingFitGroupDistance = 10;
		internal bool m_bBaseLevelKeepAxisAtMinimum;

		/// <summary>
		/// Create a new instance of the class and specify initial properties of the chart.
		/// </summary>
		public BarViewOptions()
        {
        }

        /// <summary>
        /// Create a new instance of the class and specify initial properties of the chart.
        /// </summary>
        /// <param name="owner">Owner object reference.</param>
		public BarViewOptions(IChartNode owner)
            : base(owner)
        {
        }
		
        #region Destructor
		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
            // Owns no resources of its own; disposal is left to ChartNode.
            base.Dispose(disposing);
        }
        #endregion

        #region Method(s)
        /// <inheritdoc />
		public override string ToString()
		{
			// Returns an empty string, so property grids and debugger views show no summary text
			// for this node.
			return "";
		}
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.
        /// </summary>
        [Description("Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.")]
		[DefaultValue(BarsOrientation.Vertical)]
		public BarsOrientation Orientation
		{
			get { return (BarsOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets grouping of the bars. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grouping of the bars. This is a dependency property.")]
        [DefaultValue(BarsGrouping.ByIndex)]
		public BarsGrouping Grouping
		{
			get { return (BarsGrouping)GetValue(GroupingProperty); }
			set { SetValue(GroupingProperty, value); }
        }

        /// <summary>
        /// Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.")]
		[DefaultValue(BarsStacking.None)]
		public BarsStacking Stacking
		{
			get { return (BarsStacking)GetValue(StackingProperty); }
			set { SetValue(StackingProperty, value); }
        }

        /// <summary>
        /// Gets or sets stack sum. This is a dependency property.
        /// </summary>
        [Description("Gets or sets stack sum. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
		public double StackSum
		{
			get { return (double)GetValue(StackSumProperty); }
			set { SetValue(StackSumProperty, value); }
        }

        /// <summary>
        /// Gets or sets space between bars in same group, in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets space between bars in same group, in pixels. This is a dependency property.")]
        [DefaultValue(0)]
        public int BarSpacing
		{
			get { return (int)GetValue(BarSpacingProperty); }
			set { SetValue(BarSpacingProperty, value); }
        }

        /// <summary>
        /// Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.")]
        [DefaultValue(10)]
		public int IndexGroupingFitSideMargins
		{
			get { return (int)GetValue(IndexGroupingFitSideMarginsProperty); }
			set { SetValue(IndexGroupingFitSideMarginsProperty, value); }
        }

        /// <summary>
        /// Gets or sets distance from bar group to bar group in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets distance from bar group to bar group in pixels. This is a dependency property.")]
		[DefaultValue(10)]
		public int IndexGroupingFitGroupDistance
		{
			get { return (int)GetValue(IndexGroupingFitGroupDistanceProperty); }
			set { SetValue(IndexGroupingFitGroupDistanceProperty, value); }
        }

        /// <summary>
        /// Keep base level in axis minimum.
        /// </summary>
        [Description("Keep base level in axis minimum.")]
        [DefaultValue(false)]
		public bool KeepBaseLevelAtAxisMinimum
		{
			get { return (bool)GetValue(KeepBaseLevelAtAxisMinimumProperty); }
			set { SetValue(KeepBaseLevelAtAxisMinimumProperty, value); }
        }

        #endregion

        #region DependencyProperty(s)
        /// <summary>
        /// Property information for orientation.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation),
                typeof(BarsOrientation), typeof(BarViewOptions),
                new PropertyMetadata(BarsOrientation.Vertical,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					BarsOrientation barsOrientation = (BarsOrientation) e.NewValue;
					// Equal values return early, so setting the same orientation twice causes no
					// extra Update and redraw. The same guard appears in each callback below.
					if (barViewOptions.m_orientation == barsOrientation) return;
					barViewOptions.m_orientation = barsOrientation;
					// Update is called only after the mirror field is written, so a redraw caused
					// by it reads the new orientation.
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for grouping.
        /// </summary>
        public static readonly DependencyProperty GroupingProperty =
            DependencyProperty.Register(nameof(Grouping),
                typeof(BarsGrouping), typeof(BarViewOptions),
                new PropertyMetadata(BarsGrouping.ByIndex,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					BarsGrouping barsGrouping = (BarsGrouping) e.NewValue;
					// If m_enumGrouping's zero value is not ByIndex, setting Grouping to ByIndex
					// on a new instance does not fire this callback, since WPF sees no change from
					// the default. The mirror then keeps its zero value.
					if (barViewOptions.m_enumGrouping == barsGrouping) return;
					barViewOptions.m_enumGrouping = barsGrouping;
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for stacking.
        /// </summary>
        public static readonly DependencyProperty StackingProperty =
            DependencyProperty.Register(nameof(Stacking),
                typeof(BarsStacking), typeof(BarViewOptions),
                new PropertyMetadata(BarsStacking.None,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					BarsStacking barsStacking = (BarsStacking) e.NewValue;
					if (barViewOptions.m_enumStacking == barsStacking) return;
					barViewOptions.m_enumStacking = barsStacking;
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for StackSumProperty.
        /// </summary>
        public static readonly DependencyProperty StackSumProperty = CreateDependencyProperty<double, BarViewOptions>(
			nameof(StackSum),
			100.0,
			delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				BarViewOptions barViewOptions = (BarViewOptions)d;
				double num = (double)e.NewValue;
				// This compares exact doubles, so any tiny difference counts as a change. NaN
				// never equals itself, so setting NaN again still calls Update each time.
				if (barViewOptions.m_dStackSum == num) return;
				barViewOptions.m_dStackSum = num;
				barViewOptions.Update();
			},
			delegate(DependencyObject d, object baseValue)
			{
				// The coerce callback runs before the changed callback, so m_dStackSum never holds
				// a negative value. For example, -5 is stored as 0, while 250 is kept as it is.
				double num = (double)baseValue;
				if (num < 0.0)
				{
					num = 0.0;
				}
				return num;
			},
			null);

        /// <summary>
        /// Property information for BarSpacing.
        /// </summary>
        public static readonly DependencyProperty BarSpacingProperty = DependencyProperty.Register(
			nameof(BarSpacing),
			typeof(int),
			typeof(BarViewOptions),
			new PropertyMetadata(0,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					int num = (int)e.NewValue;
					// Bar spacing has no coerce callback, so a negative pixel value reaches the
					// mirror unchanged.
					if (barViewOptions.m_iBarSpacing == num) return;
					barViewOptions.m_iBarSpacing = num;
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for IndexGroupingFitSideMargins.
        /// </summary>
        public static readonly DependencyProperty IndexGroupingFitSideMarginsProperty = DependencyProperty.Register(
			nameof(IndexGroupingFitSideMargins),
			typeof(int),
			typeof(BarViewOptions),
			new PropertyMetadata(10,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					int num = (int)e.NewValue;
					// Side margin and group distance are not clamped either. Zero or negative
					// values pass straight through to layout.
					if (barViewOptions.m_iIndexGroupFitSideMargins == num) return;
					barViewOptions.m_iIndexGroupFitSideMargins = num;
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for IndexGroupingFitGroupDistance.
        /// </summary>
        public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register(
			nameof(IndexGroupingFitGroupDistance),
			typeof(int),
			typeof(BarViewOptions),
			new PropertyMetadata(10,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					int num = (int)e.NewValue;
					if (barViewOptions.m_iIndexGroupingFitGroupDistance == num) return;
					barViewOptions.m_iIndexGroupingFitGroupDistance = num;
					barViewOptions.Update();
				}));

        /// <summary>
        /// Property information for KeepBaseLevelAtAxisMinimum.
        /// </summary>
        public static readonly DependencyProperty KeepBaseLevelAtAxisMinimumProperty = DependencyProperty.Register(
			nameof(KeepBaseLevelAtAxisMinimum),
			typeof(bool),
			typeof(BarViewOptions),
			new PropertyMetadata(false,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					BarViewOptions barViewOptions = (BarViewOptions)d;
					bool flag = (bool)e.NewValue;
					if (barViewOptions.m_bBaseLevelKeepAxisAtMinimum == flag) return;
					barViewOptions.m_bBaseLevelKeepAxisAtMinimum = flag;
					barViewOptions.Update();
				}));

        #endregion

        #region CreateInstanceCore
        /// <inheritdoc />
		protected override Freezable CreateInstanceCore()
        {
            // Freezable clones call this to make the new instance. It uses the constructor without
            // an owner, so a clone starts with no owner.
            return new BarViewOptions();
        }
        #endregion

    }
}
