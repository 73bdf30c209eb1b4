using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.RenderingDefinitions;
using RGBA = Arction.RenderingDefinitions.ColorRD;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
	/// Base class for X- and Y-axes.
	/// </summary>
    [Serializable]
    [Description("Base class for X- and Y-axes.")]
    public class AxisBase : HighlightingItemBase, IDDContainer
	{
		#region EVENT METHOD DELEGATES

		/// <summary>
		/// The delegate to use for handlers that receive the RangeChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the RangeChanged event.")]
		public delegate void RangeChangedEventHandler(Object sender, RangeChangedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the FormatValueLabel event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the FormatValueLabel event.")]
		public delegate string FormatValueLabelEventHandler(Object sender, FormatValueLabelEventArgs e);

		#endregion

		#region CONSTANTS (private)

		/// <summary>
		/// Sample text that OnLabelsFontChanged measures with the chart's rdxnq for axes other than
		/// AxisY. The height of the measured rectangle becomes m_iLabelWidthEnd, the per-label
		/// pixel size that dcfet divides the chart length by.
		/// </summary>
		private const string csLabelsTestString = "paTu";

		#endregion

		#region READ-ONLY

		/// <summary>
		/// Smallest gap that SetRange, CoerceMinimum and CoerceMaximum keep between minimum and
		/// maximum. For most values, adding it does not change the double. SetRange(5, 5) adds it
		/// to the maximum, but 5 + 1E-300 still equals 5, so the equality check that follows hands
		/// the pair to dcfec instead.
		/// </summary>
		[Description("Minimum value range (maximum - minimum).")]
		protected const double cdMinRange = 1E-300;// minimum range permitted

		/// <summary>
		/// Runtime-only; OnDeserialized resets both rectangles to default(RectangleRD) rather than
		/// restoring them.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rdZoomBandVisible;
		[NonSerialized]
		internal RectangleRD m_rdDragIndicatorVisible;

		#endregion

		#region STATIC MINIMUM CONSTANTS (readonly)

		// Double variable inaccuracy tolerance. Consider this as zero.
		[Description("Double variable inaccuracy tolerance.")]
		protected const double m_cdDIT = 1E-301;
		/// <summary>
		/// The restore fields below are runtime-only; Dispose sets the two double arrays to null.
		/// </summary>
		[NonSerialized]
		internal double[] m_dArrayRestore;// store/restore for checking
		[NonSerialized]
		internal double[] m_dArrayLableRestore;// store/restore for checking
		[NonSerialized]
		internal string m_strArrayLableRestore;// store/restore for checking
		[NonSerialized]
		internal string m_strArrayLableTextFormatRestore;// store/restore for checking
		/// <summary>
		/// Set when a CustomAxisTick child reports a change through yspxn or when
		/// InvalidateCustomTicks runs. dcffa clears it once the sorted tick and grid lists have
		/// been rebuilt from the current collection.
		/// </summary>
		[NonSerialized]
        internal bool dirtyCustomTicks;
		#endregion

		#region ARGUMENTS (serializable)

		///// m_bCustomTicksEnabled

		[NonSerialized]
		int m_lastTicksCount = 0;

		/// <summary>
		/// Mirror of CustomTicksEnabled, written by its change callback. When AutoFormatLabels is
		/// off, it makes FormatAxisValue look up label text in the sorted custom ticks. While it is
		/// true, dcfet skips its too-many-divisions warning.
		/// </summary>
		internal bool m_bCustomTicksEnabled;
		///// End of m_bCustomTicksEnabled

		///// m_dMinimum

		internal double m_dMinimum = 0;

		///// End of m_dMinimum

		///// m_scaleType

		internal ScaleType m_scaleType = ScaleType.Linear;

		///// End of m_scaleType

		///// m_bEndPointLabelsVisible

		/// <summary>
		/// default 2D label/tick gap <seealso cref="m_dLabelTickGap"/>
		/// </summary>
		internal const double d_dLabelTicksGapDefault2D = 5D;

		/// <summary>
		/// Mirror field written by OnEndPointLabelsVisibleChanged, which also frees draw data and
		/// notifies.
		/// </summary>
		internal bool m_bEndPointLabelsVisible = false;

		///// End of m_bEndPointLabelsVisible

		///// m_bPreferEndPointLabelsOverNearbyMajorTick

		internal bool m_bPreferEndPointLabelsOverNearbyMajorTick;

		///// End of m_bPreferEndPointLabelsOverNearbyMajorTick

		///// m_majorTickStyle

		internal AxisTickStyle m_majorTickStyle;

		///// End of m_majorTickStyle

		///// m_minorTickStyle

		internal AxisTickStyle m_minorTickStyle;

		///// End of m_minorTickStyle

		///// m_majorGrid

		internal GridOptions m_majorGrid;

		///// End of m_majorGrid

		///// m_minorGrid

		internal GridOptions m_minorGrid;

		///// End of m_minorGrid

		///// m_dLabelsAngle

		internal double m_dLabelsAngle = 0;

		///// End of m_dLabelsAngle

		///// m_logLabelsType

		/// <summary>
		/// Variable which stores logarithmic axis special labels type
		/// </summary>
		internal LogLabelsType m_logLabelsType = LogLabelsType.Regular;

		///// End of m_logLabelsType

		///// m_axisColorUI

		internal Color m_axisColorUI;

		///// End of m_axisColorUI

		///// m_labelsFontColorUI

		internal Color m_labelsFontColorUI;

		///// End of m_labelsFontColorUI

		#endregion

		#region PUBLIC ARGUMENTS (serializable)
		
		#region Drawing optimisation (dirty flags)

		[NonSerialized]
		internal long m_lDateTimeOrigin = 0;
		/// <summary>
		/// Reset to 0 by the setters that change the range, label format, font, angle, grids, scale
		/// or date origin. It goes back to zero after any change that can alter label text or size.
		/// </summary>
		[NonSerialized]
		internal float m_fLabelNewSize = 0;
		/// <summary>
		/// Range last applied, written by SetRange, OnMinimumChanged, OnMaximumChanged and dcfeq.
		/// dcfeq also copies the range a RangeChanged handler leaves behind into both the stored
		/// and the checked fields.
		/// </summary>
		[NonSerialized]
		internal double m_dStoredMinimum = 0;
		[NonSerialized]
		internal double m_dStoredMaximum = 0;
		/// <summary>
		/// Written only in dcfeq, together with the stored range, after a RangeChanged handler has
		/// moved the minimum or maximum.
		/// </summary>
		[NonSerialized]
		internal double m_dCheckedMinimum = 0;
		[NonSerialized]
		internal double m_dCheckedMaximum = 0;
		/// <summary>
		/// Format string most recently used for a label, returned by GetLabelsFormat. It is set to
		/// an empty string whenever label text does not come from a format: a custom tick match, a
		/// logarithmic exponent label or a FormatValueLabel handler.
		/// </summary>
		[NonSerialized]
		internal string m_strLabelsNumberFormatOriginal;
		/// <summary>
		/// DateTime ticks per axis unit. A tick is 100 ns, so 10,000,000 ticks make one axis unit
		/// equal one second. DateTimeToAxisValue of the origin plus 90 seconds returns 90.0, and
		/// AxisValueToDateTime(90.0) adds 900,000,000 ticks back to the origin.
		/// </summary>
		[NonSerialized]
		const double m_dYearsConverter = 10000000;
		[NonSerialized]
		internal bool m_bUpdateFlag;

		#endregion

		#region ARGUMENTS

		/// <summary>
		/// Mirror of DivisionReduction. dcfet reads it when labels would not fit: true grows the
		/// division, false keeps MajorDiv.
		/// </summary>
		internal bool m_bDivisionReduction = true;
		/// <summary>
		/// Starts at the MaximumProperty default of 10, so field and property agree before any
		/// callback runs.
		/// </summary>
		internal double m_dMaximum = 10;

		/// <summary>
		/// Variable which is used to present zero in logarithmic axis
		/// </summary>
		internal double m_dZeroLogClamp = 1.0E-50;

		/// <summary>
		/// Mirror of LogBase. dcfeu takes logarithms in this base and dcfes steps tick values by
		/// multiplying or dividing by it. OnLogBaseChanged never stores a value below 1.0.
		/// </summary>
		internal double m_dLogBase = 10;

		/// <summary>
		/// When false, the rounding loop in dcfew is skipped and the division passed in is used
		/// unchanged as divisionOut.
		/// </summary>
		internal bool m_bAutoDivSpacing = true;
		internal double m_dAutoDivSpacePercent = 50;
		/// <summary>
		/// When false, dcfff reuses the stored last format instead of computing one, and
		/// FormatAxisValue may take label text from custom ticks.
		/// </summary>
		internal bool m_bAutoFormatLabels = true;
		internal double m_dAxisThickness = 3;
		/// <summary>
		/// Starts at the 2D default defined above; OnLabelTickGapChanged updates it and notifies
		/// with flag 2U.
		/// </summary>
		internal double m_dLabelTickGap = d_dLabelTicksGapDefault2D;
		internal bool m_bLabelsVisible = true;

		#endregion

		#region DIVISION OFFSET CALCULATION

		/// <summary>
		/// Pixel size of one label along the axis. dcfet divides the chart length by it to get how
		/// many labels fit, for example 300 px / 10 = 30. It starts at 10, returns to 10 after
		/// deserialization and is measured again when the labels font changes.
		/// </summary>
		[NonSerialized]
		internal int m_iLabelWidthEnd = 10;
		/// <summary>
		/// Cached dcfeu values of the maximum and minimum, so they are logarithms in m_dLogBase.
		/// Log-scale range, scale and base changes refresh them, and dcfes sizes its output array
		/// from their rounded difference.
		/// </summary>
		[NonSerialized]
		internal double m_dLog10Max = 10;
		[NonSerialized]
		internal double m_dLog10Min = 1;

		#endregion

		#region ARGUMENTS

		/// <summary>
		/// Mirror written by OnEndPointMajorTickThresholdChanged; -1 is its starting value.
		/// </summary>
		internal int m_iEndPointMajorTickThreshold = -1;
		/// <summary>
		/// Major division length. With m_bKeepDivCount it is recomputed as range / m_iGridDivCount
		/// on every range change, for example 0..10 with 5 divisions gives 2. Without it, the
		/// division count is recomputed from this length instead.
		/// </summary>
		internal double m_dMajorDivMagnitude = 1;
		/// <summary>
		/// Mirror of MajorDivCount. Coercion and the range callbacks keep it at least 1, so
		/// dividing the range by it stays finite.
		/// </summary>
		internal int m_iGridDivCount = 5;
		internal int m_iMinorDivCount = 5;
		internal AxisValueType m_valueType = AxisValueType.Number;
		/// <summary>
		/// dcffa rebuilds both lists from the restore snapshot. FormatAxisValue searches the tick
		/// list with a binary search that expects it ordered by value, either ascending or
		/// descending.
		/// </summary>
		internal CustomAxisTickCollection m_listSortedCustomTicks = new CustomAxisTickCollection();
		internal CustomAxisTickCollection m_listSortedCustomGrids = new CustomAxisTickCollection();
		/// <summary>
		/// Start equal to the LabelsNumberFormat and LabelsTimeFormat property defaults.
		/// </summary>
		internal string m_strLabelsNumberFormat = "0.0";
		internal string m_strLabelsTimeFormat = "HH:mm:ss";

		/// <summary>
		/// Date origin parts. UpdateDateTimeOrigin builds a DateTime from these three, so together
		/// they must form a valid calendar date. m_lDateTimeOrigin holds the resulting ticks.
		/// </summary>
		internal int m_iDateOriginDay = 1;
		internal int m_iDateOriginMonths = 1;
		internal int m_iDateOriginYears = 2010;

		/// <summary>
		/// Mirror of KeepDivCountOnRangeChange. On a range change, true keeps the division count
		/// and recomputes MajorDiv; false keeps MajorDiv and recomputes the count.
		/// </summary>
		internal bool m_bKeepDivCount = true;

		#endregion

		#region CUSTOM TICKS

		/// <summary>
		/// Snapshot of the custom tick collection, taken by dcffa through ChartTools.xjasx. yspxo
		/// compares its Count with the live collection to decide whether the sorted lists must be
		/// rebuilt.
		/// </summary>
		[NonSerialized]
		internal IList<CustomAxisTick> m_listCustomAxisTicks_Restore = new List<CustomAxisTick>();// store/restore for checking
		/// <summary>
		/// The collection currently assigned to CustomTicks, set by OnCustomTicksChanged; null when
		/// the property is null.
		/// </summary>
		internal CustomAxisTickCollection m_listCustomAxisTicks;

		#endregion

		#region PRIVATE COLOR MEMBERS

		/// <summary>
		/// Render-side axis color, derived from m_axisColorUI in SetAxisColorInternal. Construct
		/// reads this starting value to seed the UI color, so at construction the two are filled in
		/// the opposite order.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_cAxis = ColorRD.Black;
		/// <summary>
		/// Render-side labels color, kept in step with m_labelsFontColorUI by
		/// SetLabelsColorInternal.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_cLabels = ExtensionsClass.jdoza(DefaultColors.srgjk);

		#endregion

		#region ARGUMENTS

		/// <summary>
		/// dcfeq raises RangeChanged only while this is true. SetRange clears it while writing
		/// Minimum and Maximum, so the property callbacks that triggers do not raise the event. It
		/// sets the flag again before HandleRangeChanged raises the event once.
		/// </summary>
		[NonSerialized]
		internal bool m_bMaximumOrMinimumChanged_MustUpdateGraphicsInitContent = true;
		/// <summary>
		/// When true, dcfeu raises arguments below m_dZeroLogClamp to the clamp before taking the
		/// logarithm. OnDeserialized sets it back to true.
		/// </summary>
		[NonSerialized]
		internal bool m_bClampLogValues = true;

		#endregion

		#region GRAPHICS

		/// <summary>
		/// m_labelsFontRef is the WpfFont exposed by LabelsFont. m_labelsFont is obtained from it
		/// through ExtensionsClass.jdpdw whenever the font changes or the axis is deserialized, and
		/// it is the font passed to text measuring.
		/// </summary>
		internal SharedFont m_labelsFont;
		internal WpfFont m_labelsFontRef;

		#endregion

		#region PRIVATE

		/// <summary>
		/// Written by OnDateTimeRangeChanged with GetDateTimeRangeString, after the new range has
		/// been applied.
		/// </summary>
		private string m_strDateTimeRange = String.Empty;

		#endregion

		#endregion

        #region EVENTS

        /// <summary>
        /// Raised from dcfeq with the current range. Handlers may change the range, which dcfeq
        /// then records. They may also set CancelRendering, which changes the flags sent
        /// afterwards.
        /// </summary>
        [field: NonSerialized]
        [Description("Range has changed (Minimum and/or Maximum value).")]
        public event RangeChangedEventHandler RangeChanged;

        /// <summary>
        /// Invoked by dcffe; dcffh reports whether any handler is attached. With several handlers,
        /// the delegate returns the last handler's string.
        /// </summary>
        [field: NonSerialized]
        [Description("Event to format axis tick value to custom string.")]
        public event FormatValueLabelEventHandler FormatValueLabel;

        #endregion

        #region CONSTRUCT & INITIALIZE & DISPOSE

        internal AxisBase()
		{
		}

		protected AxisBase(IChartNode owner) : base(owner)
		{
		}

		/// <summary>
		/// Rebuilds the runtime-only state after deserialization. Flags and log caches go back to
		/// their starting values, and the origin ticks are recomputed from the serialized day,
		/// month and year. The working font and render colors are derived again from the serialized
		/// UI values, and the custom tick helper lists start empty.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_bMaximumOrMinimumChanged_MustUpdateGraphicsInitContent = true;
			m_bClampLogValues = true;
			m_iLabelWidthEnd = 10;
			m_rdZoomBandVisible = default(RectangleRD);
			m_rdDragIndicatorVisible = default(RectangleRD);
			m_dLog10Max = 10d;
			m_dLog10Min = 1d;
			// m_lDateTimeOrigin is not serialized, but DateTimeToAxisValue and AxisValueToDateTime
			// depend on it, so it must be rebuilt before any date conversion.
			m_lDateTimeOrigin = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks;
			m_labelsFont = ExtensionsClass.jdpdw( m_labelsFontRef );
			SetAxisColorInternal( m_axisColorUI );
			SetLabelsColorInternal( m_labelsFontColorUI );
			// With an empty snapshot, the next yspxo sees a count mismatch whenever custom ticks
			// exist and refills the sorted lists through dcffa.
			m_listCustomAxisTicks_Restore = new CustomAxisTickCollection();
			m_listSortedCustomTicks = new CustomAxisTickCollection();
			m_listSortedCustomGrids = new CustomAxisTickCollection();
		}


        #region VIRTUAL: CONSTRUCT

        /// <summary>
        /// Called when a new instance is created. Do not call this.
        /// </summary>
        protected virtual void Construct()
		{

			// create labels font

			CreateLabelsFont();

			// major ticks

			CreateMajorTickStyle();

			// minor ticks

			CreateMinorTickStyle();

			// major grid

			CreateMajorGrid();

			// minor grid

			CreateMinorGrid();

			// date time origin

			UpdateDateTimeOrigin();

			// axis color

			SetAxisColorInternal( ExtensionsClass.jdozb( m_cAxis ) );

			// labels color

			SetLabelsColorInternal( ExtensionsClass.jdozb( m_cLabels ) );

            // Assigning through the property runs OnCustomTicksChanged, which hooks the new
            // collection to this axis and sets m_listCustomAxisTicks.
            CustomTicks = new CustomAxisTickCollection();

			// date time range
			DateTime minDt = new DateTime( m_lDateTimeOrigin );
			// The minimum equals the origin, so it maps to axis value 0. The maximum is the origin
			// plus 10 seconds, which maps to 100,000,000 ticks / 10,000,000 = 10, matching the
			// numeric default range 0..10.
			SetCurrentValue(MinimumDateTimeProperty, minDt);
			SetCurrentValue(MaximumDateTimeProperty, new DateTime(m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay, 0, 0, 10));

            // The callbacks for these two properties compare against the fields just set and
            // return early, so these calls only publish the colors.
            SetCurrentValue(AxisColorProperty, m_axisColorUI);
            SetCurrentValue(LabelsColorProperty, m_labelsFontColorUI);
        }

        #endregion


		#region UI --> INTERNAL PROPERTIES

		/// <summary>
		/// Every path that changes the labels color goes through here, so the UI color and the
		/// render color stay matched.
		/// </summary>
		void SetLabelsColorInternal( Color color )
		{
			m_labelsFontColorUI = color;
			m_cLabels = ExtensionsClass.jdoza( m_labelsFontColorUI );
		}

		#endregion

		/// <summary>
		/// Called when IDisposable.Dispose() is called, or from destructor.
		/// </summary>
		/// <param name="disposing"><b>True</b> if called from IDisposable.Dispose().</param>
		protected override void Dispose( bool disposing )
		{
			// The owned objects (font reference, tick styles, grids) are disposed only when called
			// from Dispose. The references below are dropped in both cases, so later use finds
			// null rather than disposed objects.
			if( disposing )
			{
				// graphics
				if( m_labelsFontRef != null )
				{
					m_labelsFontRef.Dispose();
				}

				// arrays
				if( this.m_listCustomAxisTicks != null )
				{
					ExtensionsClass.jdpbe<CustomAxisTick>( this.m_listCustomAxisTicks );
				}
				// The snapshot and both sorted lists are cleared under the same check;
				// OnDeserialized recreates all three together.
				if( this.m_listCustomAxisTicks_Restore != null )
				{
					this.m_listCustomAxisTicks_Restore.Clear();
					this.m_listSortedCustomGrids.Clear();
					this.m_listSortedCustomTicks.Clear();
				}

				// members
				if( m_majorGrid != null )
				{
					m_majorGrid.Dispose();
				}
				if( m_majorTickStyle != null )
				{
					m_majorTickStyle.Dispose();
				}
				if( m_minorGrid != null )
				{
					m_minorGrid.Dispose();
				}
				if( m_minorTickStyle != null )
				{
					m_minorTickStyle.Dispose();
				}
			}

			// arrays
			m_dArrayRestore = null;
			m_dArrayLableRestore = null;

            // custom ticks
            this.m_listCustomAxisTicks = null;
			this.m_listCustomAxisTicks_Restore = null;
			this.m_listSortedCustomGrids = null;
			this.m_listSortedCustomTicks = null;

			// members
			m_majorGrid = null;
			m_majorTickStyle = null;
			m_minorGrid = null;
			m_minorTickStyle = null;

			// graphics
			m_labelsFontRef = null;
			m_labelsFont = null;

			// rest
			base.Dispose( disposing );
		}

		#endregion

		#region STATIC METHODS

		/// <summary>
		/// Increases this value as little as there is space in the double variable mantissa
		/// so that it would change internal double value and could be still used to determine 
		/// graphs' dimensions and drawing bands
		/// </summary>
		/// <param name="value">Value to adjust</param>
		/// <param name="otherValue">other value</param>
		/// <param name="adjustOther">Determines if <paramref name="otherValue"/> is adjusted above <paramref name="value"/>, otherwise <paramref name="value"/> is adjusted below <paramref name="otherValue"/></param>
		internal static void dcfec(ref double value, ref double otherValue, bool adjustOther)
		{
			// The step starts about twelve decimal places below the magnitude of value and grows
			// tenfold on each pass. For value 5, log10 is about 0.699, so the step is about 5e-12;
			// 5 + 5e-12 already differs from 5 and the loop never runs. For value 0 the step is 0,
			// so multiplying it never helps and the loop runs out.
			double lLog10x = Math.Log10( Math.Abs( value ) );

			// Basic double precicsion (Math.Pow( 10, -16 ) or something...)
			// Add additional folloing digits of mantissa until the double changes
			double _k = Math.Pow( 10, lLog10x - 12 );
			int k = 16;// increase 16 more times or so

			if( adjustOther )
			{
				// Increase maximum until it is different from minimum
				otherValue = value + _k;
				while( value == otherValue && 0 <= k )
				{
					_k *= 10;
					otherValue = value + _k;
					k--;
				}
			}
			else
			{
				// Decrease minimum until it is different from maximum
				value = otherValue - _k;
				while( value == otherValue && 0 <= k )
				{
					_k *= 10;
					value = otherValue - _k;
					k--;
				}
			}

			// When the passes are used up (k at 0 or below), the adjusted value is replaced by
			// Double.MaxValue when raising otherValue, or by Double.MinValue when lowering value.
			if( k <= 0 )
			{
				if( adjustOther )
				{
					otherValue = Double.MaxValue;
				}
				else
				{
					value = Double.MinValue;
				}
			}
		}

		#endregion

		#region VIRTUAL FUNCTIONS

		/// <summary>
		/// Create new label's font
		/// </summary>
		protected virtual void CreateLabelsFont()
		{
			m_labelsFont = ryeap.npvxz( ryeao.qspkk );
			m_labelsFontRef = ExtensionsClass.jdpdx( m_labelsFont, this );
            // Publishing the same reference makes OnLabelsFontChanged return at its reference
            // check, so the font just created is not disposed as if it were the previous one.
            SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
        }

		/// <summary>
		/// Creates and initializes major tick style options.
		/// </summary>
		protected virtual void CreateMajorTickStyle()
		{
			// The style's fields are set directly and then mirrored into its dependency properties
			// with SetCurrentValue, so field and property start out equal.
			m_majorTickStyle = new AxisTickStyle( this );
			m_majorTickStyle.m_iLineLength = 8;
            ChartTools.xjast( ref m_majorTickStyle.m_colorUI, DefaultColors.srgjq, ref m_majorTickStyle.xmhzk );
            m_majorTickStyle.m_enumAlignment = Alignment.Near;

            m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);

            // OnMajorDivTickStyleChanged finds m_majorTickStyle already equal to this object and
            // returns, so publishing neither attaches the style again nor notifies.
            SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
        }

		/// <summary>
		/// Creates and initializes minor tick style options.
		/// </summary>
		protected virtual void CreateMinorTickStyle()
		{
			m_minorTickStyle = new AxisTickStyle( this );
			m_minorTickStyle.m_iLineLength = 6;
			// The minor tick color keeps the major tick's RGB from xmhzk, with alpha halved by
			// integer division (255 becomes 127). CreateMajorTickStyle must therefore run before
			// this.
			Color c = ExtensionsClass.jdozb( new RGBA( (byte)(m_majorTickStyle.xmhzk.A / 2), m_majorTickStyle.xmhzk.R, m_majorTickStyle.xmhzk.G, m_majorTickStyle.xmhzk.B ) );
            ChartTools.xjast( ref m_minorTickStyle.m_colorUI, c, ref m_minorTickStyle.xmhzk );
            m_minorTickStyle.m_enumAlignment = Alignment.Near;

			m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);

            SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);
        }

		/// <summary>
		/// Creates and initializes major grid options
		/// </summary>
		protected virtual void CreateMajorGrid()
		{
			m_majorGrid = new GridOptions( this );
			// The new grid's own starting xmhzk supplies the RGB, with alpha divided by four (255
			// becomes 63).
			Color c = ExtensionsClass.jdozb( new RGBA( (byte)(m_majorGrid.xmhzk.A / 4), m_majorGrid.xmhzk.R, m_majorGrid.xmhzk.G, m_majorGrid.xmhzk.B ) );
            ChartTools.xjast( ref m_majorGrid.m_colorUI, c, ref m_majorGrid.xmhzk );
            m_majorGrid.m_enumPattern = LinePattern.Dot;
			m_majorGrid.m_iPatternScale = 2;
			// The major grid starts visible with a dotted pattern at scale 2; the minor grid below
			// starts hidden at scale 1.
			m_majorGrid.m_bVisible = true;

			m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, m_majorGrid.m_colorUI);
			m_majorGrid.SetCurrentValue(GridOptions.PatternProperty, m_majorGrid.m_enumPattern);
			m_majorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_majorGrid.m_iPatternScale);
			m_majorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_majorGrid.m_bVisible);

            // OnMajorGridChanged sees the same object already stored and returns, so this only
            // publishes the grid.
            SetCurrentValue(MajorGridProperty, m_majorGrid);
        }

		/// <summary>
		/// Creates and initializes minor grid options
		/// </summary>
		protected virtual void CreateMinorGrid()
		{
			m_minorGrid = new GridOptions( this );
			// Derived from the minor tick style's color with alpha divided by four (127 becomes
			// 31), so CreateMinorTickStyle must run first; Construct calls them in that order.
			Color c = ExtensionsClass.jdozb( new RGBA( (byte)(m_minorTickStyle.xmhzk.A / 4), m_minorTickStyle.xmhzk.R, m_minorTickStyle.xmhzk.G, m_minorTickStyle.xmhzk.B ) );
            ChartTools.xjast( ref m_minorGrid.m_colorUI, c, ref m_minorGrid.xmhzk );
            m_minorGrid.m_enumPattern = LinePattern.Dot;
			m_minorGrid.m_iPatternScale = 1;
			m_minorGrid.m_bVisible = false;

			m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, m_minorGrid.m_colorUI);
			m_minorGrid.SetCurrentValue(GridOptions.PatternProperty, m_minorGrid.m_enumPattern);
			m_minorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_minorGrid.m_iPatternScale);
			m_minorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_minorGrid.m_bVisible);

            SetCurrentValue(MinorGridProperty, m_minorGrid);
        }

        #endregion


        #region UI --> INTERNAL PROPERTIES

        void SetMajorTickStyleInternal(AxisTickStyle style)
		{
			// Stores the style and passes this axis to its yspxo, the same call the axis makes on
			// its children in its own yspxo. A null style is stored with no further work.
			m_majorTickStyle = style;
			if( m_majorTickStyle != null )
			{
				m_majorTickStyle.yspxo( this );
			}
		}

		void SetMinorTickStyleInternal(AxisTickStyle style)
		{
			m_minorTickStyle = style;
			if( m_minorTickStyle != null )
			{
				m_minorTickStyle.yspxo( this );
			}
		}

		void SetMajorGridInternal(GridOptions grid)
		{
			m_majorGrid = grid;

			// Unlike the tick style setters, replacing a grid also resets m_fLabelNewSize.
			m_fLabelNewSize = 0;

            if (m_majorGrid != null)
            {
                m_majorGrid.yspxo(this);
            }
		}

		void SetMinorGridInternal(GridOptions grid)
		{
			m_minorGrid = grid;

            m_fLabelNewSize = 0;

            if (m_minorGrid != null)
            {
                m_minorGrid.yspxo(this);
            }
		}

		void SetAxisColorInternal(Color color)
		{
			// Keeps m_cAxis derived from the UI color. OnAxisColorChanged, Construct and
			// OnDeserialized all set the axis color through here.
			m_axisColorUI = color;
			m_cAxis = ExtensionsClass.jdoza( m_axisColorUI );
		}

		#endregion

		#region PROCESS

		void NotifyRangeChanged(uint changes, bool scrolled = false)
		{
			// Updates graphs' views. Adds the axis type specific change flags.
			if( this is AxisX )
			{
				// X and Y axes add flag 128U and 3D axes add 2048U, then send the change with this
				// axis as sender and source. Axes of any other type send nothing. A scrolled X
				// axis also runs fpflb.
				changes |= 128U;
				yspxn( this, this, changes, "" );
				if(scrolled)
					((AxisX)this).fpflb();
			}
			else if( this is AxisY )
			{
				changes |= 128U;
				yspxn( this, this, changes, "" );
			}
			else if( this is Axis3DBase )
			{
				changes |= 2048U;
				yspxn( this, this, changes, "" );
			}
		}

		void HandleRangeChanged(bool scrolled = false)
		{
			// The first notice carries 131072U and 32768U. Then dcfeq runs the RangeChanged
			// handlers, and the renderer frame counts taken before and after show whether a
			// handler caused a frame. Counts of 12 and 12 mean none did, so a second notice goes
			// out with 131072U, plus 32768U only if a handler set CancelRendering. Counts of 12
			// and 13 send nothing more. Without a renderer both counts are 0 and no second notice
			// is sent.
			uint changes = 131072U;
			NotifyRangeChanged( changes | 32768U, scrolled );
			uint framesBefore = (uint)(xmhzi != null && xmhzi.m_rd != null ? (int)xmhzi.m_rd.FrameCount : 0);
			bool cancelRendering = false;
			dcfeq( ref cancelRendering );
			uint framesAfter = (uint)(xmhzi != null && xmhzi.m_rd != null ? (int)xmhzi.m_rd.FrameCount : 0);

			// Range changed handlers did not cause a new frame -> update again
			if( 0U < framesAfter && framesBefore == framesAfter )
			{
				if( cancelRendering )
				{
					changes |= 32768U;
				}
				NotifyRangeChanged( changes, scrolled );
			}
		}

        public void SetRange(double minimum, double maximum)
        {
            // The previous minimum is kept so that HandleRangeChanged can later be told whether
            // the window moved forward.
            m_fLabelNewSize = 0;
			double prevMin = m_dMinimum;

			double _minimum = minimum;
			double _maximum = maximum;

			// Reversed limits are accepted: SetRange(10, 2) is handled as 2..10.
			if( minimum > maximum )
			{
				_minimum = maximum;
				_maximum = minimum;
			}

			// An empty range is widened by cdMinRange. If that addition rounds away, dcfec lowers
			// the minimum until the two limits differ.
			if( _minimum == _maximum )
			{
				_maximum += cdMinRange;
			}

			if( _minimum == _maximum )
			{
				dcfec( ref _minimum, ref _maximum, false );
			}

			// Infinite limits become the finite extremes, so the range arithmetic below works on
			// finite numbers.
			if( Double.IsNegativeInfinity( _minimum ) )
			{
				_minimum = Double.MinValue;
			}
			else if( Double.IsPositiveInfinity( _minimum ) )
			{
				_minimum = Double.MaxValue;
			}

			if( Double.IsPositiveInfinity( _maximum ) )
			{
				_maximum = Double.MaxValue;
			}
			else if( Double.IsNegativeInfinity( _maximum ) )
			{
				_maximum = Double.MinValue;
			}

			// Inspite of previous Min and Max value checks the range could be still 
			// Double.PositiveInfinity so we also check the case
			if( Double.IsInfinity( _maximum - _minimum ) )
			{
				// Halving both limits removes the overflow. Double.MinValue..Double.MaxValue has
				// an infinite difference, but -MaxValue/2..MaxValue/2 differs by exactly
				// Double.MaxValue.
				_maximum /= 2;
				_minimum /= 2;
				// In case of negative infinity too
				if( _maximum < _minimum )
				{
					double swap = _minimum;
					_minimum = _maximum;
					_maximum = swap;
				}
			}

			if( _minimum == this.m_dMinimum
				&& _maximum == this.m_dMaximum )
			{
				// Same values -> quit, otherwise goes endless
				return;
			}

			// The width is taken before log clamping and scroll adjustment, and it is imposed
			// again on the final limits below.
			double rng = _maximum - _minimum;

			bool differentMinimum = (m_dMinimum != _minimum);
			double prevMin_ = m_dMinimum;
			m_dMinimum = _minimum;
			// On a logarithmic axis the minimum is raised to the zero clamp if it lies at or below
			// it, and the cached log minimum is refreshed.
			if( this.m_scaleType == ScaleType.Logarithmic )
			{
				if( m_dMinimum <= this.m_dZeroLogClamp )
				{
					m_dMinimum = this.m_dZeroLogClamp;
				}
				m_dLog10Min = dcfeu( this.m_dMinimum );
			}

			bool differentMaximum = (m_dMaximum != _maximum);
			double prevMax = m_dMaximum;

			// Cleared so the Minimum and Maximum callbacks triggered below do not raise
			// RangeChanged through dcfeq. It is set again once the limits are final.
			this.m_bMaximumOrMinimumChanged_MustUpdateGraphicsInitContent = false;

			// Scrolling X-axis: keep the scroll position inside the range
			AxisX axisX = this as AxisX;
			if( axisX != null && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
			{
				// The gap is a percentage of the width. Example: width 100, gap 10 percent, scroll
				// position 500 and a request for 0..100 give 410..510. The axis's series then drop
				// their draw data.
				double gap = axisX.m_dScrollingGapPercents / 100d * rng;
				if( _maximum < axisX.m_dScrollPos )
				{
					_maximum = axisX.m_dScrollPos + gap;
					_minimum = _maximum - rng;
					m_dMinimum = _minimum;
					foreach( SeriesBaseXY series in xmhzi.m_viewXY.GetSeriesOfAxisX( axisX ) )
					{
						series.FreeDrawData( false );
					}
				}
			}

			// m_dMaximum temporarily holds the new maximum, so CoerceMinimum clamps the minimum
			// against it rather than against the old maximum.
			double _tmpMax = this.m_dMaximum;// Workaround
			// HERE: note: this.SetCurrentValue(AxisBase.MaximumProperty, _maximum) may change the m_dMinimum too !!!!
			this.m_dMaximum = _maximum;// prefered max first
			this.SetMinimum(m_dMinimum);// secondary minimum
			bool diffMax = false;
			// The old maximum is put back before SetMaximum. That way OnMaximumChanged sees a real
			// change, and CoerceMaximum checks against the minimum just set.
			this.m_dMaximum = _tmpMax;
			SetMaximum( _maximum );
			// If coercion altered the maximum, the coerced property value wins and diffMax records
			// that.
			if( m_dMaximum != _maximum )
			{
				diffMax = true;
				m_dMaximum = Maximum;
			}

			// 2012-07-09 Another case: Hide minimum => Maximum changes which affect Minimum too. 
			// Equalize the range values.
			if( this.m_dMaximum - this.Minimum != rng )
			{
				// The width is restored by moving the minimum while the maximum stays put: maximum
				// 10 and width 8 give minimum 2.
				m_dMinimum = m_dMaximum - rng;
				this.SetCurrentValue(AxisBase.MinimumProperty, this.m_dMinimum);
			}

			// 2011-04-06: re-adjust values
			bool diffMin = (Minimum != m_dMinimum);
			// If coercion changed only one limit, that limit is taken from its property and the
			// other is moved to keep the width. If both or neither changed, the properties are
			// taken as they are just below.
			if( diffMin && !diffMax )
			{
				m_dMinimum = Minimum;
				m_dMaximum = m_dMinimum + rng;
				this.SetCurrentValue(AxisBase.MaximumProperty, this.m_dMaximum);
			}
			else if( !diffMin && diffMax )
			{
				m_dMaximum = Maximum;
				m_dMinimum = m_dMaximum - rng;
				this.SetCurrentValue(AxisBase.MinimumProperty, this.m_dMinimum);
			}
			// The fields end equal to the property values whatever coercion did. The change test
			// is made against the limits from before the call.
			m_dMinimum = Minimum;
			m_dMaximum = Maximum;
			// Cannot assume changes --> stays below
			differentMinimum = (m_dMinimum != prevMin_);
			differentMaximum = (m_dMaximum != prevMax);

            this.m_bMaximumOrMinimumChanged_MustUpdateGraphicsInitContent = true;

            if (!differentMinimum && !differentMaximum)
            {
                return;
            }

			m_dStoredMinimum = m_dMinimum;
			m_dStoredMaximum = m_dMaximum;

			// scrolled is true when the minimum moved forward, for example from 0..10 to 5..15.
			if( differentMinimum || differentMaximum )
				HandleRangeChanged( prevMin < m_dMinimum );
		}

		/// <summary>
		/// Sets max value without checks
		/// </summary>
		/// <param name="dMax"></param>
		protected void SetMaximum( double dMax )
		{
			// SetCurrentValue runs CoerceMaximum and OnMaximumChanged but, unlike SetValue, leaves
			// any binding on the property in place.
			this.SetCurrentValue(MaximumProperty, dMax);
		}

		/// <summary>
		/// Sets min value without checks
		/// </summary>
		/// <param name="dMin"></param>
		protected void SetMinimum( double dMin )
		{
			this.SetCurrentValue(MinimumProperty, dMin);
		}

		/// <summary>
		/// Starting point of the 'DateTime' axis. '10000000' larger than 
		/// 'DateTime' /1000000/. The value gives the time and date for axis value '0'.
		/// </summary>
		/// <param name="date">Date and time for axis value '0'</param>
		public void SetDateOrigin( DateTime date )
		{
			// Only the date part is used. The axis minimum and maximum keep their numbers, so the
			// dates they stand for move with the origin.
			m_iDateOriginDay = date.Day;
			m_iDateOriginMonths = date.Month;
			m_iDateOriginYears = date.Year;
			UpdateDateTimeOrigin();

			yspxn( this, this, 0, "" );
		}

		private void UpdateDateTimeOrigin()
		{
            // The time of day is dropped: the origin is always midnight of the stored date.
            m_fLabelNewSize = 0;
            m_lDateTimeOrigin = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks;
		}

		/// <summary>
		/// DateTime to axis value utility
		/// </summary>
		/// <param name="dateTime">DateTime to be converted to axis value</param>
		/// <returns>Axis value of 'DateTime' parameter</returns>
		public double DateTimeToAxisValue( DateTime dateTime )
		{
			// The result is seconds from the origin. Dates before the origin give negative values;
			// one day before gives -86400.
			return ( dateTime.Ticks - m_lDateTimeOrigin ) / m_dYearsConverter;
		}

		/// <summary>
		/// Axis value to DateTime utility
		/// </summary>
		/// <param name="axisValue">Axis value to be converted to DateTime</param>
		/// <returns>DateTime value of 'axisValue'</returns>
		public DateTime AxisValueToDateTime( double axisValue )
		{
			try
			{
				// Negative tick counts, and conversions that throw, fall through to the clamp
				// below.
				long ticks = (long)(axisValue * m_dYearsConverter) + (long)m_lDateTimeOrigin;
				if( ticks >= 0 )
				{
					return new DateTime( (long)(axisValue * m_dYearsConverter) + (long)m_lDateTimeOrigin );
				}
			}
			catch
			{
			}

            // DateTime.MinValue.Ticks is 0, so this fallback returns MinValue for negative axis
            // values and MaxValue for all others.
            if (axisValue < DateTime.MinValue.Ticks)
            {
                return DateTime.MinValue;
            }
            else
            {
                return DateTime.MaxValue;
            }
        }

		/// <summary>
		/// Converts 'TimeStamp' to a formatted string
		/// </summary>
		/// <param name="valueAtAxis">Value of axis</param>
		/// <param name="formatStringTime">Format string</param>
		/// <returns>Formatted time</returns>
		public string TimeString( double valueAtAxis, string formatStringTime )
		{
			// When the seconds delimiter appears after the start of the format, the part before it
			// formats whole seconds and the fraction is appended as digits. Otherwise the whole
			// format goes to DateTime.ToString.
			string res = "";

			// Format string for 100 sec(c) 691 millisec(f)
			int ixF = formatStringTime.IndexOf( Configuration.SecondsPartDelimiter );

			// Getting absolute value
			bool minusSign = (valueAtAxis < 0) ? true : false;
			// The sign is removed here and put back as a leading minus, so both branches format a
			// magnitude: -90 yields a minus followed by the text for 90.
			if( minusSign ) valueAtAxis = -valueAtAxis;

			// Prepare formatting
			if( 0 < ixF )
			{
				// countF is the number of characters after the delimiter up to the last 'f'.
				int countF = formatStringTime.LastIndexOf( 'f' ) - ixF;
				string sF = formatStringTime.Substring( 0, ixF );
				double mintuesLastSecond = 0;

				if( 1 < countF )
				{
					// Adding half a unit of the last digit shown lets the
					// whole-second part round up together with the fraction. Example: countF 3
					// adds 0.0005.
					mintuesLastSecond = (int)(valueAtAxis + 5.0 / Math.Pow( 10, countF + 1 ));
				}
				else
				{
					mintuesLastSecond = (int)valueAtAxis;
				}

				// GET TIMEDATE
				TimeSpan t = TimeSpan.FromSeconds( mintuesLastSecond );
				DateTime dt = new DateTime( t.Ticks );

				if( m_valueType == AxisValueType.DateTime )
				{
					// DateTime axes add the origin ticks. Time axes format the value as a duration
					// counted from DateTime's zero date.
					dt = dt + TimeSpan.FromTicks( new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks );
				}

				// FORMAT TIME
				res = dt.ToString( sF );

				// Example with three fraction digits: 12.3456 has fraction 0.3456, which formats
				// with "0.000" as "0.346"; the three digits after "0." are appended.
				double fraction = valueAtAxis % 1.0;
				string sFormatF = "0.";
				for( int i = 0; i < countF; i++ )
				{
					sFormatF += "0";
				}

				// ADD FRACTION OF A SECOND
				res += (fraction).ToString( sFormatF ).Substring( 2, countF );
			}
			else
			{
				// Those values would cause argument-error function
				if( TimeSpan.MinValue.TotalSeconds <= valueAtAxis && valueAtAxis <= TimeSpan.MaxValue.TotalSeconds )
				{
					TimeSpan t = TimeSpan.FromSeconds( valueAtAxis );
					// Values outside the TimeSpan range, or whose ticks (plain or shifted by the
					// origin) pass DateTime.MaxValue, are shown as plain numbers with two
					// decimals.
					if( t.Ticks <= DateTime.MaxValue.Ticks )
					{
						DateTime dt = new DateTime( t.Ticks );
						if( m_valueType == AxisValueType.DateTime )
						{
							long lTicks = (new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay )).Ticks + dt.Ticks;
							if( lTicks <= DateTime.MaxValue.Ticks )
							{
								dt = new DateTime( lTicks );
								res = dt.ToString( formatStringTime );
							}
							else
							{
								res = valueAtAxis.ToString( "0.00" );
							}
						}
						else
						{
							res = dt.ToString( formatStringTime );
						}
					}
					else
					{
						res = valueAtAxis.ToString( "0.00" );
					}
				}
				else
				{
					res = valueAtAxis.ToString( "0.00" );
				}
			}

			if( minusSign ) return "-" + res;
			return res;
		}

        #endregion

        #region INTERNAL PROPERTIES

        /// <summary>
        /// Empty in this class. It is virtual, so the calls made from setters and child
        /// notifications reach any override.
        /// </summary>
        internal virtual void FreeDrawData()
		{
		}

		#endregion

		#region implicit IDDContainer virtual implementation

		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		#endregion

		#region CHANGES

		internal override void yspxn(object sender, object source, uint changes, string propertyName)
		{
            // Handles changes reported by child objects. A tick style adds flag 2U and frees draw
            // data, a custom tick marks the sorted lists stale, and grid options free draw data.
            // The change then travels on with this axis as sender.
            if (sender is AxisTickStyle)
            {
                changes |= 2U;
                FreeDrawData();
            }
            if (sender is CustomAxisTick)
            {
                dirtyCustomTicks = true;
                FreeDrawData();
            }
            if (sender is GridOptions)
            {
                FreeDrawData();
            }

			base.yspxn(this, source, changes, propertyName);
		}

        #endregion

        #region EXTERNAL ACTIONS


        internal override bool yspxo(IChartNodeInt owner)
        {
            // Attaches the base node, the tick styles and the grids to this owner and ORs their
            // results. Custom ticks are attached again only when their count differs from the last
            // count seen. The sorted lists are rebuilt when any attach reported true or when the
            // live count differs from the snapshot, for example after a fourth tick is added to a
            // snapshot of three.
            var result = base.yspxo(owner);

            if (m_majorTickStyle != null)
            {
                result |= m_majorTickStyle.yspxo(this);
            }
            if (m_minorTickStyle != null)
            {
                result |= m_minorTickStyle.yspxo(this);
            }

            if (m_majorGrid != null)
            {
                result |= m_majorGrid.yspxo(this);
            }
            if (m_minorGrid != null)
            {
                result |= m_minorGrid.yspxo(this);
            }

			if( this.m_listCustomAxisTicks != null
				&& this.m_listCustomAxisTicks_Restore != null )
			{
				if( this.m_listCustomAxisTicks.Count != m_lastTicksCount )
				{
					foreach( CustomAxisTick t in this.m_listCustomAxisTicks )
					{
						if( t != null )
						{
                            result |= t.yspxo(this);
						}
					}
					m_lastTicksCount = this.m_listCustomAxisTicks.Count;
				}

				// Refresh sorted lists if needed
				if( result == true || this.m_listCustomAxisTicks.Count != this.m_listCustomAxisTicks_Restore.Count )
				{
					dcffa();

					// Labels need to be refreshed
					FreeDrawData();
				}
			}

            return result;
        }

        #endregion

        #region CUSTOM TICKS

        /// <summary>
        /// Forces a rebuild of the sorted lists and frees draw data even when the tick count is
        /// unchanged. dcffa clears dirtyCustomTicks again when a collection is assigned.
        /// </summary>
        public void InvalidateCustomTicks()
        {
            dirtyCustomTicks = true;
            FreeDrawData();
            dcffa();         
        }

        internal int dcfel(double value, IList<CustomAxisTick> ticks)
		{
			// Binary search over ascending ticks for the index of the last tick whose AxisValue is
			// not greater than value; values below the first tick give 0. Rounding the midpoint up
			// keeps the loop moving when ciL and ciR are adjacent. With values 1, 4, 9 and value
			// 5: midpoint 1 keeps ciL at 1, midpoint 2 moves ciR to 1, result 1. The list needs at
			// least one tick.
			int ciL = 0;
			int ciR = ticks.Count - 1;

			while( ciL != ciR )
			{
				int ciM = (int)System.Math.Ceiling( (ciL + ciR) / 2.0 );

				if( value < ticks[ciM].AxisValue )
				{
					ciR = ciM - 1;
				}
				else
				{
					ciL = ciM;
				}
			}

			return ciL;
		}

		#endregion

		#region FORMATTING VALUES AS STRING

		/// <summary>
		/// Get number format for axis tick label, depending on the axis type
		/// </summary>
		/// <returns></returns>
		internal string dcfem()
		{
			// Default format per value type. The time types use the current culture's short
			// patterns, so the result depends on the thread culture.
			switch( m_valueType )
			{
				case AxisValueType.DateTime:
					return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

				case AxisValueType.MapCoordsDegMinSecNESW:
					return "-DD MM ' SS\"";

				case AxisValueType.MapCoordsDegNESW:
					return "0.######";

				case AxisValueType.MapCoordsDegPadMinSecNESW:
					return "-DD MM ' SS.###\"";

				case AxisValueType.MapCoordsDegrees:
					return "0.######";

				case AxisValueType.Time:
					return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

				case AxisValueType.Number:
				default:
					return "0.00";
			}
		}

		internal bool dcfen()
		{
			// True for the two time-based types, whose labels FormatAxisValue formats through
			// TimeString.
			return m_valueType == AxisValueType.DateTime || m_valueType == AxisValueType.Time;
		}

		private string GetDateTimeRangeString()
		{
			// Builds "minimum;maximum" in the universal sortable "u" format. If the conversion
			// throws, both limits are written as invariant-culture numbers instead.
			string sMin = m_dMinimum.ToString( CultureInfo.InvariantCulture );

            sMin = sMin.Replace(',', '.');

            string sMax = m_dMaximum.ToString( CultureInfo.InvariantCulture ).Replace( ',', '.' );

            double dMin = Double.Parse(sMin, CultureInfo.InvariantCulture);
            double dMax = Double.Parse(sMax, CultureInfo.InvariantCulture);

            try
            {
                return AxisValueToDateTime( dMin ).ToString( "u" ) + ";" + AxisValueToDateTime( dMax ).ToString( "u" );
            }
            catch (Exception)
            {
                return dMin.ToString(CultureInfo.InvariantCulture) + ";" + dMax.ToString(CultureInfo.InvariantCulture);
            }
            
		}

		private void ParseDateTimeRange( string range )
		{
			// Text without a semicolon is ignored. Both parts are parsed with the current culture,
			// and any parse or range error is swallowed, leaving the range as it was.
			if( range.IndexOf( ';' ) < 0 ) return;

			try
			{
				string[] ss = range.Split( new char[] { ';' } );


                DateTime dtMin = DateTime.Parse(ss[0]); 
				DateTime dtMax = DateTime.Parse( ss[1] );


				DateTime dtXRange = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay );
				// A minimum before the origin moves the origin back to that minimum's date, so the
				// minimum maps to a small non-negative value.
				if( dtMin < dtXRange )
				{
					m_iDateOriginYears = dtMin.Year;
					m_iDateOriginMonths = dtMin.Month;
					m_iDateOriginDay = dtMin.Day;
					UpdateDateTimeOrigin();
				}

				double dMin = DateTimeToAxisValue( dtMin );
				double dMax = DateTimeToAxisValue( dtMax );
                
                SetRange(dMin, dMax);
            }
			catch { }
		}

		/// <summary>
		/// Sets DateTime axis range.
		/// </summary>
		/// <param name="minimum">Minimum value</param>
		/// <param name="maximum">Maximum value</param>
		public void SetDateTimeRange( System.DateTime minimum, System.DateTime maximum )
		{
			// The origin only ever moves earlier here. A minimum at noon on a date earlier than
			// the origin moves the origin to midnight of that date and maps the minimum to 43200.
			DateTime dtXRange = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay );
			if( minimum < dtXRange )
			{
				m_iDateOriginYears = minimum.Year;
				m_iDateOriginMonths = minimum.Month;
				m_iDateOriginDay = minimum.Day;
				UpdateDateTimeOrigin();
			}

			double dMin = DateTimeToAxisValue( minimum );
			double dMax = DateTimeToAxisValue( maximum );
			SetRange( dMin, dMax );
		}

		internal void dcfeq(ref bool cancelRendering)
		{
			// RangeChanged is raised only when ExtensionsClass.jdpbu accepts the chart, the range
			// flag is set and a handler is attached. CancelRendering passes in and out through the
			// ref parameter. If a handler moved either limit, the new limits are copied into the
			// stored and checked fields.
			if( ExtensionsClass.jdpbu( this.xmhzi, false ) && this.m_bMaximumOrMinimumChanged_MustUpdateGraphicsInitContent
				&& this.RangeChanged != null )
			{
				double prevMin = m_dMinimum;
				double prevMax = m_dMaximum;
                RangeChangedEventArgs args = new RangeChangedEventArgs();
                args.Axis = this;
				args.CancelRendering = cancelRendering;
				args.NewMax = m_dMaximum;
				args.NewMin = m_dMinimum;
				this.RangeChanged.Invoke( this, args );
				cancelRendering = args.CancelRendering;

				if( prevMin != m_dMinimum || prevMax != m_dMaximum )
				{
					// RangeChanged handler may set another range which should suppress endless circulation
					m_dCheckedMinimum = m_dStoredMinimum = m_dMinimum;
					m_dCheckedMaximum = m_dStoredMaximum = m_dMaximum;
				}
			}
		}

		internal double[] dcfer( double minimum, double maximum, float length )
		{
			// Builds linear tick positions. dcfet supplies the division and count, two extra slots
			// are reserved, and the first position is the first multiple of the division at or
			// above the minimum. With division 1, minimum 0.3 gives 1.0, and minimum -2.5 gives
			// -2.0 because -2.5 % 1 is -0.5.
			int ciNumberOfDivisions = 1;
			double dDiv = dcfet( minimum, maximum, length, out ciNumberOfDivisions );
			ciNumberOfDivisions += 2;
			// Reached only when dcfet returned a count below -1.
			if( ciNumberOfDivisions < 1 ) return null;

			double dMinOut = 0;
			if( 0 == minimum % dDiv )
			{
				dMinOut = minimum;
			}
			else if( 0 < minimum )
			{
				dMinOut = minimum + dDiv - minimum % dDiv;
			}
			else if( minimum < 0 )
			{
				dMinOut = minimum - minimum % dDiv;
			}

			double[] cArrReturn = null;
			try
			{
				cArrReturn = new double[ciNumberOfDivisions];

				int ciDivs = 0;
				for( int i = 0; i < ciNumberOfDivisions; i++ )
				{
					cArrReturn[i] = dMinOut + i * dDiv;
					// Positions ascend, so those not past the maximum are exactly the first ciDivs
					// entries, and the resize keeps just those.
					if( cArrReturn[i] <= maximum )
					{
						ciDivs++;
					}
				}

				// When one position or none falls inside the range, two positions are returned
				// anyway: the first multiple and the one after it.
				if( 1 >= ciDivs )
				{
					cArrReturn = new double[2];
					cArrReturn[0] = dMinOut;
					cArrReturn[1] = dMinOut + dDiv;
				}
				else if( ciNumberOfDivisions != ciDivs )
				{
					Array.Resize<double>( ref cArrReturn, ciDivs );
				}
			}
			catch
			{
			}

			// If an allocation throws, the array built so far, or null, is returned.
			return cArrReturn;
		}

		internal double[] dcfes()
		{
			// Builds logarithmic tick positions: the powers of m_dLogBase that lie in the range.
			// The array has the rounded log span plus two slots, and it is set to 1000 slots
			// whenever that count is negative or above 1000.
			int cArrayLength = (int)(System.Math.Round( m_dLog10Max ) - System.Math.Round( m_dLog10Min )) + 2;
			if( cArrayLength < 0 || 1000 < cArrayLength ) cArrayLength = 1000;
			double[] cReturnArr = new double[cArrayLength];
			double x10Value = 1.0;

			// Steps from the base to the first power at or above a minimum greater than 1, or at
			// or below a minimum less than 1. A minimum of exactly 1 starts at 1. If a step no
			// longer changes the value, the last value is kept.
			if( this.m_dMinimum > 1.0 )
			{
				x10Value = m_dLogBase;
				double prev = x10Value;
				while( x10Value < m_dMinimum )
				{
					x10Value *= m_dLogBase;

					if( x10Value == prev )
					{
						// Quit endless looping
						// Range too high -> quit
						x10Value = prev;
						break;
					}

					prev = x10Value;
				}
			}
			else if( m_dMinimum < 1.0 )
			{
				x10Value = m_dLogBase;
				double prev = x10Value;
				while( x10Value > m_dMinimum )
				{
					x10Value /= m_dLogBase;
					// Round-tripping through text keeps each value at its printed form, so
					// repeated division does not drift.
					double.TryParse( x10Value.ToString(), out x10Value );
					if( x10Value == prev )
					{
						// Quit endless looping
						// Range too high -> quit
						x10Value = prev;
						break;
					}

					prev = x10Value;
				}
			}

			int j = 0;
			double firstIfEmpty = x10Value;

			// Example with base 10 and range 3..2000: stepping starts at 10 and the spans round to
			// 3 and 0, giving five slots. The walk tests 10, 100, 1000, 10000 and 100000, and
			// keeps 10, 100 and 1000.
			for( int i = 0; i < cArrayLength; i++ )
			{
				double.TryParse( x10Value.ToString(), out x10Value );
				if( x10Value >= m_dMinimum && x10Value <= m_dMaximum )
				{
					cReturnArr[j++] = x10Value;
				}

				x10Value *= m_dLogBase;
			}

			// Trace with base 10 and range 20..80: no power fits and stepping stopped at 100, so
			// 100 and 1000 are returned.
			if( j == 0 )
			{
				// Single division between min and max
				cReturnArr = new double[2];

				if( m_dMinimum > 1 )
				{
					cReturnArr[0] = firstIfEmpty;
					cReturnArr[1] = firstIfEmpty * this.m_dLogBase;
				}
				else if( m_dMinimum < 1 )
				{
					cReturnArr[0] = firstIfEmpty / this.m_dLogBase;
					cReturnArr[1] = firstIfEmpty;
				}
			}
			else if( cArrayLength != j )
			{
				Array.Resize<double>( ref cReturnArr, j );
			}

			return cReturnArr;
		}

		/// <summary>
		/// Calculates division length.
		/// </summary>
		/// <param name="minimum">Start range</param>
		/// <param name="maximum">End range</param>
		/// <param name="length">Chart diagram length in pixels.</param>
		/// <param name="divisionCount">Returns: the number of divisions</param>
		/// <returns>Division length</returns>
		internal double dcfet( double minimum, double maximum, float length, out int divisionCount )
		{
			// maxDivCountInv is how many labels fit along the length; maxDivCount is how many
			// MajorDiv steps fit in the range. Example: 300 px at 10 px per label fits 30, while
			// range 0..1000 with MajorDiv 1 needs 1000. With DivisionReduction the division
			// becomes 1000 / 30 = 33.33, cut down to a multiple of 1 and raised one step to 34,
			// and the count is 30.
			int maxDivCountInv = (int)((float)length / this.m_iLabelWidthEnd);

			double dDiv = (maximum - minimum) / m_dMajorDivMagnitude;
			int maxDivCount = 0;
			// Counts beyond the int range are held at int.MaxValue instead of overflowing the
			// cast.
			if( dDiv > 2.147483647E+09 )
			{
				maxDivCount = int.MaxValue;
			}
			else
			{
				maxDivCount = (int)(dDiv);
			}
			double dDivOut = 1;

			// Room for fewer than two labels makes the whole range a single division.
			if( maxDivCountInv < 2 )
			{
				dDivOut = maximum - minimum;
			}
			else if( maxDivCountInv >= maxDivCount )
			{
				dDivOut = m_dMajorDivMagnitude;
			}
			else if( m_bDivisionReduction )
			{
				double dTemp = (maximum - minimum) / maxDivCountInv;
				dDivOut = dTemp - dTemp % m_dMajorDivMagnitude + m_dMajorDivMagnitude;
			}
			else
			{
				// Without reduction MajorDiv is kept, but never more than one division per pixel.
				// In the example above that gives 300 divisions of 3.33 instead of 1000 of 1, with
				// a warning unless custom ticks are enabled.
				dDivOut = m_dMajorDivMagnitude;
				maxDivCountInv = maxDivCount;
				if( length < maxDivCountInv )
				{
					maxDivCountInv = (int)length;
					dDivOut = (maximum - minimum) / length;
					if( xmhzi != null && !m_bCustomTicksEnabled )
					{
						xmhzi.cslvn( MessageSeverity.Warning, MessageType.InvalidPropertySetting, this,
							"Axis.MajorDiv results in too many divisions for the chart area. Set Axis.DivisionReduction=true, expand the chart or change the division magnitude.",
							null, false, null );
					}
				}
			}

			// The division is made positive and at least m_cdDIT, so callers can divide by it.
			dDivOut = Math.Max( Math.Abs( dDivOut ), m_cdDIT );
			divisionCount = Math.Min( maxDivCount, maxDivCountInv );

			// Count endpoint
			if( maximum % dDivOut < m_cdDIT )
			{
				// A maximum lying on a division (remainder within the tolerance) counts one more
				// division: range 0..10 with division 2 includes the tick at 10.
				divisionCount = divisionCount + 1;
			}

			return dDivOut;
		}

		/// <summary>
		/// Returns logarithm of the value in the axis log base
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal double dcfeu( double value )
		{
			// With the default clamp 1E-50 and base 10, a value of 0 or below gives -50 instead of
			// negative infinity or NaN.
			if( value < m_dZeroLogClamp && this.m_bClampLogValues )
				value = m_dZeroLogClamp;
			return System.Math.Log( value, this.m_dLogBase );
		}

		/// <summary>
		/// Calculates label values.
		/// </summary>
		/// <param name="division">Division length</param>
		/// <param name="minimum">Start range</param>
		/// <param name="maximum">End range</param>
		/// <param name="format">Number format string</param>
		/// <returns>Division[] positions</returns>
		internal double[] dcfev( double division, double minimum, double maximum, out string format )
		{
			// dcfew first turns the raw division into a rounded one and picks a format. Positions
			// then start at the first multiple of it at or above the minimum. Example: raw
			// division 0.7 on 0..5 rounds to 1, and seven slots are trimmed to six positions, 0
			// through 5.
			format = "0.00";
			double dDivOut = 1;

			// Auto format
			dcfew( division, ref format, ref dDivOut, Double.NaN );

			if( Double.IsNaN( dDivOut ) || Double.IsInfinity( dDivOut ) )
			{
				// A non-finite division becomes Double.MaxValue, so a finite range yields the
				// minimum of two positions.
				dDivOut = Double.MaxValue;
			}

			// Length / div
			int ciNumberOfDivisions = (int)((maximum - minimum) / dDivOut) + 2;
			// A negative range gives a count below 1, for example (int)(-5 / 1) + 2 = -3. The
			// single position returned is then the minimum made finite, or 0 for NaN.
			if( ciNumberOfDivisions < 1 )
			{
				// No divisions, just this one value
				format = "0";

				if( Double.IsNaN( minimum ) )
				{
					return new double[1];
				}
				else if( Double.IsNegativeInfinity( minimum ) )
				{
					return new double[1] { Double.MinValue };
				}
				else if( Double.IsPositiveInfinity( minimum ) )
				{
					return new double[1] { Double.MaxValue };
				}
				else
				{
					return new double[1] { minimum };
				}
			}

			double dMinOut = 0;

			if( 0 == minimum % dDivOut )
			{
				dMinOut = minimum;
			}
			else if( 0 < minimum )
			{
				dMinOut = minimum + dDivOut - minimum % dDivOut;
			}
			else if( minimum < 0 )
			{
				dMinOut = minimum - minimum % dDivOut;
			}

			// An infinite or NaN minimum makes the remainder NaN, so dMinOut is NaN here and the
			// same single-position result is used.
			if( Double.IsNaN( dMinOut ) )
			{
				// No divisions, just this one value
				format = "0";

				if( Double.IsNaN( minimum ) )
				{
					return new double[1];
				}
				else if( Double.IsNegativeInfinity( minimum ) )
				{
					return new double[1] { Double.MinValue };
				}
				else if( Double.IsPositiveInfinity( minimum ) )
				{
					return new double[1] { Double.MaxValue };
				}
				else
				{
					return new double[1] { minimum };
				}
			}
			else
			{
				// Drops trailing positions that would pass the maximum by more than the tolerance,
				// then keeps at least two.
				while( maximum + m_cdDIT < dMinOut + (ciNumberOfDivisions - 1) * dDivOut )
				{
					ciNumberOfDivisions--;
					if( ciNumberOfDivisions < 0 )
					{
						break;
					}
				}
				if( ciNumberOfDivisions < 2 )
				{
					ciNumberOfDivisions = 2;
				}
			}

			double[] cArrReturn = new double[ciNumberOfDivisions];
			for( int i = 0; i < ciNumberOfDivisions; i++ )
			{
				cArrReturn[i] = dMinOut + i * dDivOut;
			}

			return cArrReturn;
		}

		/// <summary>
		/// Calculates label format for numerical axis
		/// </summary>
		/// <param name="division"></param>
		/// <param name="format"></param>
		/// <param name="divisionOut"></param>
		/// <param name="valueAt"></param>
		internal void dcfew( double division
			, ref string format
			, ref double divisionOut
			, double valueAt = Double.NaN )
		{
			// Number and map types get a division rounded to 1, 2 or 5 times a power of ten, and a
			// decimal or scientific format. Time and DateTime get the division from dcfex and the
			// format from dcfez. Value types matching neither branch leave format and divisionOut
			// as the caller passed them.
			if( m_valueType == AxisValueType.Number
				|| m_valueType == AxisValueType.MapCoordsDegrees
				|| m_valueType == AxisValueType.MapCoordsDegNESW
				|| m_valueType == AxisValueType.MapCoordsDegMinSecNESW
				|| m_valueType == AxisValueType.MapCoordsDegPadMinSecNESW )
			{
                
				// A non-finite division comes from a non-finite range. Infinite limits become the
				// finite extremes and NaN limits become Double.Epsilon; changed limits are pushed
				// to their properties. The method then returns an Epsilon division with format
				// "0.00".
				if( Double.IsNegativeInfinity( division )
					|| Double.IsPositiveInfinity( division )
					|| Double.IsNaN( division ) )
				{
					double bakMin = this.m_dMinimum;
					double bakMax = this.m_dMaximum;

					if( Double.IsNegativeInfinity( this.m_dMinimum ) )
					{
						this.m_dMinimum = Double.MinValue;
					}
					else if( Double.IsPositiveInfinity( this.m_dMinimum ) )
					{
						this.m_dMinimum = Double.MaxValue;
					}
					else if( Double.IsNaN( this.m_dMinimum ) )
					{
						this.m_dMinimum = Double.Epsilon;
					}
					if( Double.IsNegativeInfinity( this.m_dMaximum ) )
					{
						this.m_dMaximum = Double.MinValue;
					}
					else if( Double.IsPositiveInfinity( this.m_dMaximum ) )
					{
						this.m_dMaximum = Double.MaxValue;
					}
					else if( Double.IsNaN( this.m_dMaximum ) )
					{
						this.m_dMaximum = Double.Epsilon;
					}

					if( bakMin != this.m_dMinimum )
					{
						this.SetCurrentValue(MinimumProperty, this.m_dMinimum);
					}
					if( bakMax != this.m_dMaximum )
					{
						this.SetCurrentValue(MaximumProperty, this.m_dMaximum);
					}

					division = Double.Epsilon;
					format = "0.00";
					divisionOut = Double.Epsilon;
					m_strLabelsNumberFormatOriginal = format;
					return;
				}

				// Calculate division length from area size
				// 1. how many digits before and after decimal point shortest width label maximally have (with defined number format)
				// 2. calculate scale range --> may be 10, 20 or 50 some times range in ten like 0.2, 2.0, 20 --> no need to present 0.34 -> 0.3344

				// Gets first digit position where number is 0.0..99.99
				int m_iFirstDivPos = (int)Math.Round( Math.Log10( division ) );
				double ten = Math.Pow( 10, m_iFirstDivPos - 1 );// Separation excluding range limits
				double tenOrig = ten;

				// LABEL ------------------------

				format = "0.";
				int zeroPow = 0;
				divisionOut = division;
				// Steps through powers of ten and takes the smallest of 0.1, 0.2, 0.5 or 1 times
				// that power that is not below the division. Examples: 0.7 becomes 1, 3 becomes 5,
				// 130 becomes 200.
				while( m_bAutoDivSpacing )
				{
					// X10-multiple division -->
					// Raise a multiplier 1 -> 1.00, 2 -> 10.00, 3 ,100.00...
					ten = Math.Pow( 10, zeroPow ) * tenOrig;
					// Avoid endlesness / minimum
					ten = double.Parse( ten.ToString() );

					// IF range THEN use bigger division for it
					if( division <= ten )
					{
						//  1..10
						if( division <= ten * 0.1 )
						{
							divisionOut = ten * 0.1;
							break;
						}

						//  1..5
						if( division <= ten * 0.2 )
						{
							divisionOut = ten * 0.2;
							break;
						}

						//  1..2
						if( division <= ten * 0.5 )
						{
							divisionOut = ten * 0.5;
							break;
						}

						// 1..1
						divisionOut = ten * 1.0;
						break;
					}
					zeroPow++;
				}

				// Minimum for log10 cases = 2.2250738585072E-308
				divisionOut = double.Parse( divisionOut.ToString() );

				// Finds the decimal position from the rounded division. An exact power of ten
				// gives its exponent and other values round up: 0.01 gives 2, 0.2 gives 1 and 5
				// gives 1.
				double ld = Math.Abs( Math.Log10( divisionOut ) );
				if( Math.Round( ld ) == ld )
				{
					m_iFirstDivPos = (int)ld;
				}
				else
				{
					m_iFirstDivPos = (int)Math.Round( ld + 0.5 );
				}

				double log0 = Math.Log10( Math.Abs( m_dMinimum ) );
				double log1 = Math.Log10( Math.Abs( m_dMaximum ) );

				// Check if scientific format is needed
				if( 6 <= m_iFirstDivPos
					|| 6 <= log0
					|| 6 <= log1 )
				{
					// Scientific format applies when the division reaches six decimal positions in
					// either direction (1e-6 or 1e6, for example), or when either limit has a
					// magnitude of 1e6 or more.
					format = "0.00e-0";

					// How many decimals the maximum division would need?
					if( double.IsNaN( valueAt ) )
					{
						// Next division point near minimum
						double dDivMinNear = m_dMinimum + divisionOut - (m_dMinimum + divisionOut) % divisionOut;
						int cDivCount = (int)((m_dMaximum - m_dMinimum) / divisionOut);
						double dDivMaxNear = dDivMinNear + cDivCount * divisionOut;

						string dMin = dDivMinNear.ToString( format );
						string dMin1 = (dDivMinNear + divisionOut).ToString( format );
						string dMax = dDivMaxNear.ToString( format );
						string dMax1 = (dDivMaxNear - divisionOut).ToString( format );
						// If the neighbouring division values at either end still print the same,
						// digits are added one at a time, up to twelve times, until they differ. A
						// minimum with magnitude below 1 gets one extra digit.
						if( dMin == dMin1 || dMax == dMax1 )
						{
							format = "0.00e-0";
							for( int i = 0; i < 12; i++ )
							{
								string sTestMin = format + "0";

								dMin = dDivMinNear.ToString( sTestMin );
								dMin1 = (dDivMinNear + divisionOut).ToString( sTestMin );
								dMax = dDivMaxNear.ToString( sTestMin );
								dMax1 = (dDivMaxNear - divisionOut).ToString( sTestMin );

								if( dMin != dMin1 && dMax != dMax1 )
								{
									if( log0 < 0 )
									{
										format = format + "0";
									}
									format = format + "0";
									return;
								}
								format = format + "0";
							}

							format = format + "0";
						}
					}
					else
					{
						// Check is next min and max division would be different
						double dMin = valueAt - divisionOut;
						double dMax = valueAt + divisionOut;
						string dMins = dMin.ToString( format );
						string dMaxs = dMax.ToString( format );
						string dMids = valueAt.ToString( format );
						// Same test around valueAt: both neighbours must print differently from
						// valueAt itself.
						if( dMins == dMids || dMaxs == dMids )
						{
							format = "0.00e-0";
							for( int i = 0; i < 12; i++ )
							{
								string sTestMin = format + "0";
								dMins = dMin.ToString( sTestMin );
								dMaxs = dMax.ToString( sTestMin );
								dMids = valueAt.ToString( sTestMin );
								if( dMins != dMids && dMaxs != dMids )
								{
									format = format + "0";
									return;
								}
								format = format + "0";
							}

							format = format + "0";
						}
					}

					this.m_strLabelsNumberFormatOriginal = format;
					return;
				}
				else
				{
					// Normal format may still needs some space

					if( division <= 1.0
						&& 0 < m_iFirstDivPos )
					{
						// For an input division of at most 1, the format gets two zeros plus one
						// more per decimal position; division 0.2 (position 1) yields "0.000".
						format = format + "00";
						for( int i = 0; i < m_iFirstDivPos; i++ )
						{
							format = format + "0";
						}
					}
					this.m_strLabelsNumberFormatOriginal = format;
					return;
				}
			}
			else if( m_valueType == AxisValueType.Time
				|| m_valueType == AxisValueType.DateTime )
			{
				format = "0.";// Just an optimized initialization value
				// For time values, divisionOut comes from dcfex and the format from dcfez of the
				// whole range. Only a sub-second divisionOut goes on to the refinement below.
				divisionOut = dcfex( division );// Retrieve division length constant value

				format = dcfez(m_dMaximum - m_dMinimum);

				m_strLabelsNumberFormatOriginal = format;
				if ( divisionOut < 1 )
				{
					// Width of the chart is the decider
					int m_iFirstDivPos = (int)Math.Round( Math.Log10( Math.Abs( divisionOut ) ) );

					// Try avoid problems optimizing for fast auto labels
					double ten = Math.Pow( 10, m_iFirstDivPos - 1 );// Separation excluding range limits

					bool minus = m_iFirstDivPos < 0;

					if( minus )
					{
						m_iFirstDivPos = -m_iFirstDivPos;
					}

					double tenOrig = ten;
					int zeroPow = 0;
					// Same 1-2-5 ladder as the numeric branch, but with strict comparisons.
					while( true )
					{
						ten = Math.Pow( 10, zeroPow ) * tenOrig;

						// IF range THEN use bigger division for it
						if( division < ten )
						{
							//  1..10
							if( division < ten * 0.1 )
							{
								divisionOut = ten * 0.1;
								break;
							}

							//  1..5
							if( division < ten * 0.2 )
							{
								divisionOut = ten * 0.2;
								break;
							}

							//  1..2
							if( division < ten * 0.5 )
							{
								divisionOut = ten * 0.5;
								break;
							}

							// 1..1
							if( division < ten * 1.0 )
							{
								divisionOut = ten * 1.0;
								break;
							}
						}
						zeroPow++;
					}

					// LABEL ------------------------
					NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
					format = "0." + numberFormat.NumberDecimalSeparator;

                    if (division < 1)
                    {
                        m_iFirstDivPos = m_iFirstDivPos + 1;
                    }

                    double log0 = Math.Log10(Math.Abs(m_dMinimum));
                    double log1 = Math.Log10(Math.Abs(m_dMaximum));
					
					// Check if scientific format is needed
					if( 6 <= m_iFirstDivPos || 6 <= log0 || 6 <= log1 )
					{
						format = format + "00";

						// Next division point near minimum
						double dDivMinNear = m_dMinimum + divisionOut - (m_dMinimum + divisionOut) % divisionOut;
						int cDivCount = (int)((m_dMaximum - m_dMinimum) / divisionOut);
						double dDivMaxNear = dDivMinNear + cDivCount * divisionOut;

						string dMin = AxisValueToDateTime( dDivMinNear ).ToString( format );
						string dMin1 = AxisValueToDateTime( dDivMinNear + divisionOut ).ToString( format );
						string dMax = AxisValueToDateTime( dDivMaxNear ).ToString( format );
						string dMax1 = AxisValueToDateTime( dDivMaxNear - divisionOut ).ToString( format );
						if( dMin == dMin1 || dMax == dMax1 )
						{
							// If neighbouring positions still print alike, a
							// seconds-and-milliseconds format is tried, adding characters up to
							// six times. A format error drops the last character and stops.
							format = "0." + numberFormat.NumberDecimalSeparator + "ss.fff";
							for( int i = 0; i < 6; i++ )
							{
								try
								{
									string sTestMin = AxisValueToDateTime( dDivMinNear ).ToString( format );

									dMin = AxisValueToDateTime( dDivMinNear + divisionOut ).ToString( format );
									dMax = AxisValueToDateTime( dDivMaxNear ).ToString( format );
									dMax1 = AxisValueToDateTime( dDivMaxNear - divisionOut ).ToString( format );

									if( sTestMin != dMin && dMax != dMax1 )
									{
										if( log0 < 0 )
										{
											format = format + "00";
										}

										break;
									}
								}
								catch // format string error
								{
									format = format.Substring( 0, format.Length - 1 );
									break;
								}

								format = format + "00";
							}
						}

						this.m_strLabelsNumberFormatOriginal = format;
						return;
					}
					else
					{
						// Below the scientific threshold, a negative exponent or a division under
						// 0.5 adds two characters per decimal position.
						if( minus || divisionOut < 0.5 )
						{
							// Decimal digits
							for( int i = 0; i < m_iFirstDivPos; i++ )
							{
								format = format + "00";
							}
						}
						this.m_strLabelsNumberFormatOriginal = format;
						return;
					}
				}
			}
		}

		internal double dcfex( double division )
		{
			double returnval = 1;

			// Returns the first step in this table that is strictly above the division: 45 s gives
			// 60 and 4000 s gives 18000 (five hours). A division of a 365-day year or more is
			// returned unchanged.
			if		( division < 1e-07 ) returnval = 1e-07;// Seconds
			else if ( division < 1e-06 ) returnval = 1e-06;// Seconds
			else if ( division < 1e-05 ) returnval = 1e-05;// Seconds
			else if ( division < 1e-04 ) returnval = 1e-04;// Seconds
			else if ( division < 1e-03 ) returnval = 1e-03;// Seconds
			else if ( division < 1e-02 ) returnval = 1e-02;// Seconds
			else if ( division < 1e-01 ) returnval = 1e-01;// Seconds
			else if ( division < 1 ) returnval = 1;// Seconds
			else if ( division < 5 ) returnval = 5;// Seconds
			else if ( division < 10 ) returnval = 10;// Seconds
			else if ( division < 30 ) returnval = 30;// Seconds
			else if ( division < 1 * 60 ) returnval = 60;// Minutes
			else if ( division < 5 * 60 ) returnval = 300;// Minutes
			else if ( division < 10 * 60 ) returnval = 600;// Minutes
			else if ( division < 30 * 60 ) returnval = 30*60;// Minutes
			else if ( division < 1 * 60* 60 ) returnval = 60*60;// Hours
			else if ( division < 5 * 60* 60 ) returnval = 5*60*60;// Hours
			else if ( division < 10 * 60* 60 ) returnval = 10*60*60;// Hours
			else if ( division < 24 * 60* 60 ) returnval = 24*60*60;// Hours
			else if ( division < 48 * 60* 60 ) returnval = 48*60*60;// Hours
			else if ( division < 96 * 60* 60 ) returnval = 96*60*60;// Hours
			else if ( division < 7 * 24 * 60* 60 ) returnval = 7*24*60*60;// Days
			else if ( division < 14 * 24 * 60* 60 ) returnval = 14*24*60*60;// Days
			else if ( division < 30 * 24 * 60* 60 ) returnval = 30*24*60*60;// Days
			else if ( division < 3 * 30 * 24 * 60* 60 ) returnval = 3*30*24*60*60;// Months
			else if ( division < 6 * 30 * 24 * 60* 60 ) returnval = 6*30*24*60*60;// Months
			else if ( division < 365 * 24 * 60* 60 ) returnval = 365*24*60*60;// Years
			else returnval = division;

			return returnval;
		}

		internal string dcfey()
		{
			// Format chosen from the current range for the time types; other value types get
			// "0.00".
			if( m_valueType == AxisValueType.Time
				|| m_valueType == AxisValueType.DateTime )
			{
				return dcfez(this.m_dMaximum - this.m_dMinimum);
			}
			else
			{
				return "0.00";
			}
		}
		#endregion

		#region RESET DRAWING VARIABLES

		internal static string dcfez(double range)
		{
			System.Globalization.DateTimeFormatInfo info = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;

			// The range is in seconds, since one axis unit is one second. Examples: 7200 gives the
			// short time pattern, 30 gives "mm:ss" and 0.05 gives seconds with three fraction
			// digits. Ranges above one day and above seven days get the same date-plus-time
			// string.
			if (range > (24 * 60 * 60 * 30 * 2))
			{
				return info.YearMonthPattern;
			}
			if (range > (24 * 60 * 60 * 30))
			{
				return info.ShortDatePattern;
			}
			if (range > (24 * 60 * 60 * 7))
			{
				// The date and time patterns are joined by a quoted literal, which DateTime
				// formatting copies into the output as written.
				return info.ShortDatePattern + "'\\n'" + info.ShortTimePattern;
			}
			if (range > (24 * 60 * 60))
			{
				return info.ShortDatePattern + "'\\n'" + info.ShortTimePattern;
			}
			if (range > (60 * 60))
			{
				return info.ShortTimePattern;
			}
			if (range > (60))
			{
				return info.LongTimePattern;
			}
			if (range > 1)
			{
				return "mm:ss";
			}
			if (range > (0.1))
			{
				return "ss\\.ff";
			}
			if (range > (0.01))
			{
				return "ss\\.fff";
			}
			if (range > (0.001))
			{
				return "ss\\.ffff";
			}
			return "ss\\.fffff";
		}

		#endregion

		#region STRING FORMAT CUSOM TICKS SORT

		internal void dcffa()
		{
			// With no collection assigned, nothing is rebuilt and dirtyCustomTicks keeps its
			// value. Otherwise the snapshot is refreshed first, and both sorted lists are derived
			// from the snapshot rather than from the live collection.
			if( this.m_listCustomAxisTicks != null )
			{
				// Update saved custom ticks
				ChartTools.xjasx( this.m_listCustomAxisTicks, ref this.m_listCustomAxisTicks_Restore );

				// Set sorted custom ticks
				m_listSortedCustomTicks = ChartTools.xjasy( this.m_listCustomAxisTicks_Restore );

				// Set sorted grids
				m_listSortedCustomGrids = ChartTools.xjasz( this.m_listCustomAxisTicks_Restore );

				dirtyCustomTicks = false;
			}
		}

		/// <summary>
		/// Orders ticks by m_dValue, smallest first; equal values compare as 0.
		/// </summary>
		private static int CompareTicksByValue(CustomAxisTick first, CustomAxisTick second)
		{
			if( first.m_dValue < second.m_dValue )
			{
				return -1;
			}
			else if( first.m_dValue == second.m_dValue )
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Converts a value depending of the value type and returns a converted double value as label string
		/// </summary>
		/// <param name="valueAtAxis">value for the label</param>
		/// <param name="formatStringTime">format string for time</param>
		/// <param name="formatStringValue">format string for number type</param>
		/// <param name="enableLog10TypeFormatting">allow special logarithmic label formatting</param>
		/// <returns></returns>
		public string FormatAxisValue( 
			double valueAtAxis
			, string formatStringTime
			, string formatStringValue
			, bool enableLog10TypeFormatting = true )
		{
			// Custom tick text is used only when custom ticks are enabled, AutoFormatLabels is off
			// and a collection is assigned. An empty sorted list is rebuilt once before searching.
			if( this.m_bCustomTicksEnabled == true && m_bAutoFormatLabels == false && m_listCustomAxisTicks != null )
			{
				CustomAxisTickCollection cust = m_listSortedCustomTicks;
				if( cust == null || cust.Count < 1 )
				{
					dcffa();
					cust = m_listSortedCustomTicks;
				}

				int ciOff = 0;

				// Use sorted custom ticks to show set string as label text
				int ciFirst = ciOff;
				int ciLast = cust.Count - 1;
				if( ciFirst <= ciLast )
				{
					// The direction is read from the first and last ticks, so the search works on
					// either order. A value matching no tick breaks out of the loop and is
					// formatted normally below.
					bool ascending = cust[ciFirst].AxisValue < cust[ciLast].AxisValue;
					while( true )
					{
						int m = (ciFirst + ciLast) / 2;
						CustomAxisTick n = cust[m];
						if( n.m_dValue < valueAtAxis )
						{
							if( ascending )
							{
								// The integer midpoint never reaches the upper end, so the end
								// tick is compared directly. With ticks 0, 5, 10: value 10 narrows
								// to ciFirst 1 equal to m and returns the text of the tick at 10,
								// while value 7 fails that check and breaks.
								if( ciFirst == m )
								{
									if( ciLast == ciFirst || cust[ciLast].m_dValue != valueAtAxis )
									{
										break;
									}

									return cust[ciLast].m_strText;
								}
								ciFirst = m;
							}
							else
							{
								if( ciLast == m )
								{
									if( ciLast == ciFirst || cust[ciFirst].m_dValue != valueAtAxis )
									{
										break;
									}

									return cust[ciFirst].m_strText;
								}
								ciLast = m;
							}
						}
						else if( valueAtAxis < n.m_dValue )
						{
							if( ascending )
							{
								if( ciLast == m )
								{
									if( ciLast == ciFirst || cust[ciFirst].m_dValue != valueAtAxis )
									{
										break;
									}

									return cust[ciFirst].m_strText;
								}
								ciLast = m;
							}
							else
							{
								if( ciFirst == m )
								{
									if( ciLast == ciFirst || cust[ciLast].m_dValue != valueAtAxis )
									{
										break;
									}

									return cust[ciLast].m_strText;
								}
								ciFirst = m;
							}
						}
						else
						{
							// Custom tick matches the value
							m_strLabelsNumberFormatOriginal = "";
							return n.m_strText;
						}
					}
				}
			}

			// Special log labels need both the base and the type to match. Base exactly 10 with
			// Log10Exponential turns 1000 into "10^3"; base e with LogE_MultiplesOfNeper gives an
			// integer followed by e. While clamping is on, values below the zero clamp use the
			// clamp's exponent: 0 becomes "10^-50" at the default clamp.
			if( m_scaleType == ScaleType.Logarithmic && enableLog10TypeFormatting )
			{
				if( m_dLogBase == 10d
					&& m_logLabelsType == LogLabelsType.Log10Exponential )
				{
					int ivalueAtAxis = MathRoutines.RoundToInt( dcfeu( valueAtAxis ) );
					m_strLabelsNumberFormatOriginal = "";
					return "10^" + ivalueAtAxis.ToString();
				}
				else if( m_dLogBase == Math.E
					&& m_logLabelsType == LogLabelsType.LogE_MultiplesOfNeper )
				{
					int ivalueAtAxis = MathRoutines.RoundToInt( dcfeu( valueAtAxis ) );
					m_strLabelsNumberFormatOriginal = "";
					return ivalueAtAxis.ToString() + "e";
				}
			}

			// FORMAT DIVISION LABELS TO STRINGS
			// 1.Axis type (Date-Time, Number, Map coordinate)
			// 2.Format string (0.0E00, yyyy-MM-dd)

			AxisDimension dimension = AxisDimension.X;
			// AxisY, AxisZ3D and AxisY3D count as the Y dimension and every other axis as X. dcffc
			// uses this to choose N/S or E/W.
			if (this is AxisY)
				dimension = AxisDimension.Y;
			else if (this is AxisZ3D)
				dimension = AxisDimension.Y;
			else if (this is AxisY3D)
				dimension = AxisDimension.Y;

			string sFormatted = "";

			// Time and DateTime both go through TimeString; a formatting exception yields an empty
			// label.
			if (m_valueType == AxisValueType.Time)
			{
				try
				{
					m_strLabelsNumberFormatOriginal = formatStringTime;
					sFormatted = TimeString(valueAtAxis, formatStringTime);
				}
				catch
				{
                    sFormatted = "";
                }
			}
			else if (m_valueType == AxisValueType.DateTime)
			{
				try
				{
					m_strLabelsNumberFormatOriginal = formatStringTime;
					sFormatted = TimeString(valueAtAxis, formatStringTime);
				}
				catch
				{
                    sFormatted = "";
                }

			}
			else if (m_valueType == AxisValueType.Number)
			{
				// Values within ±m_cdDIT are formatted as exactly 0.
				if (valueAtAxis < m_cdDIT && valueAtAxis > -m_cdDIT)
				{
					valueAtAxis = 0;
				}

				sFormatted = valueAtAxis.ToString(formatStringValue);

				m_strLabelsNumberFormatOriginal = formatStringValue;
			}
			else
			{
				AxisValueType valType = m_valueType;
				sFormatted = dcffc(valueAtAxis, formatStringValue, dimension, m_cdDIT, valType);

				// get numberformat width for axis labels
				if (valType == AxisValueType.MapCoordsDegPadMinSecNESW)
				{
					m_strLabelsNumberFormatOriginal = "DD MM ' SS\"";
				}
				else if (valType == AxisValueType.MapCoordsDegMinSecNESW)
				{
					m_strLabelsNumberFormatOriginal = "-DD MM ' SS\"";
				}
				else if (valType == AxisValueType.MapCoordsDegrees)
				{
					m_strLabelsNumberFormatOriginal = formatStringValue + "°";
				}
				else
				{
					m_strLabelsNumberFormatOriginal = formatStringValue;
				}
			}
			return sFormatted;
		}

		internal static string dcffc(double value, string format, AxisDimension dimension, double tolerance, AxisValueType valueType)
		{
			// Formats map coordinates. Degrees get a degree sign. The NESW types print the
			// magnitude with a hemisphere letter, N/S on Y and E/W on X, and no letter for 0.
			// Value types not handled here return an empty string.
			double num = value;
			string str = "";
			if (valueType == AxisValueType.MapCoordsDegrees)
			{
				// Values within the tolerance are shown as zero
				if (num < tolerance && num > -tolerance)
				{
					num = 0;
				}

				str = num.ToString(format) + "°";
			}
			else if (valueType == AxisValueType.MapCoordsDegNESW)
			{
				// Values within the tolerance are shown as zero
				if (num < tolerance && num > -tolerance)
				{
					num = 0;
				}

				string s = "";
				double m = 1;
				if (dimension == AxisDimension.Y)
				{
					if (num > 0)
					{
						s = "N";
					}
					else if (num < 0)
					{
						s = "S";
						m = -1;
					}
				}
				else if (dimension == AxisDimension.X)
				{
					if (num > 0)
					{
						s = "E";
					}
					else if (num < 0)
					{
						s = "W";
						m = -1;
					}
				}

				// Example: a Y value of -33.5 with format "0.0" prints "33.5S".
				str = (m * num).ToString(format) + s;
			}
			else if (valueType == AxisValueType.MapCoordsDegMinSecNESW || valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
			{
				string m = "";
				double s = 1;
				if (dimension == AxisDimension.X)
				{
					if (num > 0)
					{
						m = "E";
					}
					else if (num < 0)
					{
						m = "W";
						s = -1;
					}
				}
				else if (dimension == AxisDimension.Y)
				{
					if (num > 0)
					{
						m = "N";
					}
					else if (num < 0)
					{
						m = "S";
						s = -1;
					}

				}

				double num3 = num * s;

				// Degrees and minutes are truncated, seconds are rounded, and carries move upward.
				// 10.99999 gives 59.9994 minutes and 59.96 seconds; the seconds round to 60, which
				// carries to minute 60 and then to degree 11 with 0 minutes and 0 seconds.
				int iDegrees = (int)num3;
				double minuters = (num3 - iDegrees) * 60;
				int minutersInt = (int)minuters;
				int secondsInt = (int)(((minuters - minutersInt) * 60) + 0.5);

				if (secondsInt == 60)
				{
					minutersInt++;
					secondsInt = 0;
				}
				if (minutersInt == 60)
				{
					iDegrees++;
					minutersInt = 0;
				}

				// The padded and plain variants use different patterns, and the hemisphere letter
				// ends both.
				if (valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
				{
					str = string.Format("DD MM ' SS.### \"" + m, iDegrees, minutersInt, secondsInt);
				}
				else
				{
					str = string.Format("-DD MM ' SS\" " + m, iDegrees, minutersInt, secondsInt);
				}
			}

			return str;
		}

		internal void dcffd(double minimum, double maximum)
		{
			// On linear axes, infinite stored limits take the given values, and if exactly one
			// given limit differs from the stored one, both given limits go to the fields and
			// properties. Stored 0..10 with (0, 20) writes 0..20; (5, 20) changes nothing further.
			// Other scale types push the stored limits to the properties on every call.
			if (this.m_scaleType == Arction.Wpf.ChartingMVVM.ScaleType.Linear)
			{
				bool hasNoPrimaryChanged = (minimum == m_dMinimum && maximum != m_dMaximum) || (maximum == m_dMaximum && minimum != m_dMinimum);
				if (Double.IsInfinity(m_dMinimum))
				{
					m_dMinimum = minimum;
				}
				if (Double.IsInfinity(m_dMaximum))
				{
					m_dMaximum = maximum;
				}
				if (hasNoPrimaryChanged)
				{
					m_dMinimum = minimum;
					m_dMaximum = maximum;
					this.SetCurrentValue(MinimumProperty, m_dMinimum);
					this.SetCurrentValue(MaximumProperty, m_dMaximum);
				}
			}
			else
			{
				if (Double.IsInfinity(m_dMinimum))
				{
					m_dMinimum = minimum;
				}
				if (Double.IsInfinity(m_dMaximum))
				{
					m_dMaximum = maximum;
				}
				this.SetCurrentValue(MinimumProperty, m_dMinimum);
				this.SetCurrentValue(MaximumProperty, m_dMaximum);
			}
		}

        #endregion


        /// <summary>
        /// Calls external set FormatValueLabel event to set value for a label
        /// in double/axis-value to string
        /// </summary>
        /// <param name="value">Value as double</param>
        /// <returns>Formatted string</returns>
		internal string dcffe(double value)
		{
			// Returns an empty string when no handler is attached. Otherwise the stored format is
			// cleared, because the label text no longer comes from a format.
			if (this.FormatValueLabel != null)
			{
				FormatValueLabelEventArgs args = new FormatValueLabelEventArgs();
				args.Axis = this;
				args.Value = value;
				m_strLabelsNumberFormatOriginal = "";
				return FormatValueLabel.Invoke(this, args);
			}
			return "";
		}

		internal string dcfff(double value)
		{
			// Finds a format that tells neighbouring pixels apart. The value is turned into a
			// coordinate, the values at that pixel and the next are read back, and their
			// difference goes to dcfew as the division. For axes that are neither AxisX nor AxisY
			// both values stay 0. dcfew also records the format in
			// m_strLabelsNumberFormatOriginal.
			double[] a = new double[2];
			AxisX x = this as AxisX;
			if (x != null)
			{
				// Coordinate
				int iix = (int)x.fpfkv(value, false, null);

				int[] s1 = new int[] { iix, iix + 1 };
				x.CoordsToValues(s1, out a, false);
			}
			else
			{
				AxisY y = this as AxisY;
				if (y != null)
				{
					// Coordinate
					int iiy = (int)y.kwhvt(value);

					float[] s1 = new float[] { iiy, iiy + 1 };
					y.CoordsToValues(s1, out a, false);
				}
			}

			double dMinOut = (a[1] - a[0]);
			if (dMinOut < 0)
			{
				dMinOut = -dMinOut;
			}

			string format = "0.0##############";
			double division = 0;

			if (this.m_bAutoFormatLabels)
			{
				// Format to same as labels
				dcfew(dMinOut, ref format, ref division, Double.NaN);
			}
			else
			{
				// With AutoFormatLabels off, the last recorded format is reused, which can be an
				// empty string after a custom tick or event label.
				format = m_strLabelsNumberFormatOriginal;
			}
			
			return format;
		}

		#region TICK FORMATTERS

		/// <summary>
		/// Estimates the digit count of a label. Range 1000 with division 0.5 gives 3 digits plus 1
		/// decimal, so 4. Range 99 with division 10 gives 2, plus 1 because log10 99 lies within
		/// 0.02 below 2, so 3. Ranges of 0.1 or less start from 1.
		/// </summary>
		internal static int dcffg(double range, double division)
		{
			// Label width
			double digitsAfter = (range > 0.1 ? Math.Abs( Math.Log10( range ) ) : 1.0);
			int digitsMin = (int)Math.Ceiling( digitsAfter );
			int ixMinus = 0;

			if( 0 < digitsMin - digitsAfter && digitsMin - digitsAfter < 0.02 )
			{
				ixMinus++;
			}

			if( division <= 1.0 && division > 0.1 )
			{
				ixMinus += 1;
			}
			else if( division <= 0.1 && division > 0.01 )
			{
				ixMinus += 2;
			}
			else if( division <= 0.01 && division > 0.001 )
			{
				ixMinus += 3;
			}
			else if( division <= 0.001 && division > 0.0001 )
			{
				ixMinus += 4;
			}
			else if( division <= 0.0001 )
			{
				ixMinus += 5;
			}
			return Math.Max( 1, digitsMin + ixMinus );
		}

		internal bool dcffh()
		{
			// Reports whether dcffe would call a handler.
			return FormatValueLabel != null;
		}

		#endregion

		#region PUBLIC METHODS

		/// <summary>
		/// Calculates a user friendly scale division (multiple of 1, 2 or 5) for the range
		/// and suggests a number format for it.
		/// </summary>
		/// <param name="range">Range to divide</param>
		/// <param name="valueFormat">Suggested number format</param>
		/// <param name="condition">Which nearby division is preferred</param>
		/// <param name="flags">Allowed multiples</param>
		/// <returns>Division length</returns>
		public static double CalculateUserFriendlyScaleRange(double range, out string valueFormat, UserFriendlyScaleCalcCondition condition, ScaleMultipleFlags flags)
		{
			// Absolute range
			if (range < 0) range = -range;
			if (range < 0) range = -range;

			// Example: range 3.7 with 2 and 5 allowed. The loop reaches power 10 and picks 5 as
			// the nearest larger step, with 2 as the lesser one. Nearest compares the distances
			// 1.7 and 1.3 and returns 5; NearestSmaller returns 2. Steps of 0.1 and 1 times the
			// power are always allowed, while 0.2 and 0.5 need their flags.
			double dLog = Math.Log10(range);
			double dLogValue = dLog / 10;

			// Truncates toward zero: range 0.037 has log -1.43 and position -1, which becomes 1
			// with minus set.
			int m_iFirstDivPos = (int)dLog;
			double ten = Math.Pow(10, (m_iFirstDivPos - 1));// Separation excluding range limits
			bool minus = m_iFirstDivPos < 0;

			if (minus)
			{
				m_iFirstDivPos = -m_iFirstDivPos;
			}

			double tenOrig = ten;
			// LABEL ------------------------
			valueFormat = "0.";

			int zeroPow = 0;
			double lesser = 0.5;
			while (true)
			{
				ten = Math.Pow(10, zeroPow) * tenOrig;

				// IF dMin..dMin+div*10 range THEN use bigger division 
				if (range < ten)
				{
					//  1..10
					if (range < ten * 0.1)
					{
						dLogValue = ten * 0.1;
						lesser = 0.05;
						break;
					}

					//  1..5
					if (range < ten * 0.2 && (flags & ScaleMultipleFlags.Allow2) == ScaleMultipleFlags.Allow2)
					{
						dLogValue = ten * 0.2;
						lesser = 0.1;
						break;
					}

					//  1..2
					if (range < ten * 0.5 && (flags & ScaleMultipleFlags.Allow5) == ScaleMultipleFlags.Allow5)
					{
						dLogValue = ten * 0.5;
						lesser = 0.2;
						break;
					}

					// 1..1
					if (range < ten * 1.0)
					{
						dLogValue = ten * 1.0;
						lesser = 0.5;
						break;
					}
				}

				zeroPow++;
			}

			// Ranges below 1 get one more decimal position. For 0.037 it reaches 2, and with the
			// negative exponent the format becomes "0.000".
			if (range < 1)
			{
				m_iFirstDivPos++;
			}

			if (minus || range < 0.5)
			{
				if (m_iFirstDivPos < 6)
				{
					// Decimal digits
					valueFormat = valueFormat + "0";
					for (int i = 0; i < m_iFirstDivPos; i++)
					{
						valueFormat = valueFormat + "0";
					}
				}
				else
				{
					// Scientific formatting for large numbers
					valueFormat = "0.00e-0";
				}
			}
			else if (m_iFirstDivPos >= 6)
			{
				// Scientific formatting for large numbers
				valueFormat = "0.00e-0";
			}

			// NearestLarger returns the step found by the loop, before the lesser multiple is
			// checked against the flags.
			if (condition == UserFriendlyScaleCalcCondition.NearestLarger)
			{
				return dLogValue;
			}

			// Lesser multiple must be allowed by flags
			if (lesser == 0.5 && (flags & ScaleMultipleFlags.Allow5) != ScaleMultipleFlags.Allow5)
			{
				// If the lesser multiple's flag is missing, the next smaller multiple is used: 0.5
				// falls to 0.2, 0.2 to 0.1, 0.05 to 0.02 and 0.02 to 0.01.
				lesser = 0.2;
			}
			if (lesser == 0.2 && (flags & ScaleMultipleFlags.Allow2) != ScaleMultipleFlags.Allow2)
			{
				lesser = 0.1;
			}
			if (lesser == 0.05 && (flags & ScaleMultipleFlags.Allow5) != ScaleMultipleFlags.Allow5)
			{
				lesser = 0.02;
			}
			if (lesser == 0.02 && (flags & ScaleMultipleFlags.Allow2) != ScaleMultipleFlags.Allow2)
			{
				lesser = 0.01;
			}

			if (condition == UserFriendlyScaleCalcCondition.NearestSmaller)
			{
				// A half step at a power of at most 1 needs one more decimal (0.5 rather than 1),
				// so a digit is appended.
				if (lesser == 0.5 && ten <= 1)
				{
					if (valueFormat.Length == 1)
					{
						valueFormat = valueFormat + "0";
					}

					// Decimal digit added
					valueFormat = valueFormat + "0";
				}

				return lesser * ten;
			}

			if (condition == UserFriendlyScaleCalcCondition.Nearest)
			{
				double distanceToLesser = range - lesser * ten;
				double distanceToLarger = dLogValue - range;
				if (distanceToLesser < distanceToLarger)
				{
					if (lesser == 0.5 && ten <= 1)
					{
						if (valueFormat.Length == 1)
						{
							valueFormat = valueFormat + "0";
						}

						// Decimal digit added
						valueFormat = valueFormat + "0";
					}

					return lesser * ten;
				}
				return dLogValue;
			}

            return dLogValue;
		}

		/// <summary>
		/// Returns string that has been used as last argument to format numbers.
		/// </summary>
		/// <returns></returns>
		public string GetLabelsFormat()
		{
			return m_strLabelsNumberFormatOriginal;
		}


		internal int dcffi()
		{
			// Largest m_iLength among visible custom ticks whose value lies within the current
			// range; 0 when there are none or no collection is assigned.
			int max = 0;

			if (m_listCustomAxisTicks is ICollection<CustomAxisTick> col) foreach (CustomAxisTick t in col)
			{
				if (t.m_bVisible == true
					&& m_dMinimum <= t.m_dValue
					&& t.m_dValue <= m_dMaximum
					&& max < t.m_iLength)
				{
					max = t.m_iLength;
				}
			}

			return max;
		}

        #endregion

        #region GRAPHICS UTILITIES

        internal static SizeFloat dcffj( string text, SharedFont font, double angle, LightningChart.yvqdy measureText )
		{
			// Does not calculate accurately size for large angles, for example 359 -> it would need more width than 360 --> Use modulus 180
			RectangleRD returnval = RectangleRD.Empty;
			// Computes the bounding size of text rotated by angle; without a measure delegate the
			// empty rectangle gives a zero size. The measured Height is held in width and the
			// Width in height, and the quadrant cases swap them back where needed. At 0 degrees
			// the result is the measured Width by Height. At 45 degrees, text measured 100 by 20
			// gives about 85 by 85.
			if( measureText != null )
				returnval = measureText( text, font );
			float width = returnval.Height;
			float height = returnval.Width;

			// Angles are first brought into 0..360, so -30 becomes 330, which the last case maps
			// to 60 with the sides swapped.
			double dAngle = angle % 360;
			if( dAngle < 0 ) dAngle += 360;

			if( 90 < dAngle )
			{
				if( dAngle <= 180 )
				{
					float temp = width;
					width = height;
					height = temp;
					dAngle -= 90;
				}
				else if( dAngle <= 270 )
				{
					dAngle -= 180;
				}
				else
				{
					float temp = width;
					width = height;
					height = temp;
					dAngle -= 270;
				}
			}

			dAngle = MathRoutines.DegreesAsRadians( dAngle );

			double sinA = Math.Sin( dAngle );
			double cosA = Math.Cos( dAngle );
			SizeFloat sz = new SizeFloat( (float)Math.Ceiling( height * cosA + width * sinA ), (float)Math.Ceiling( height * sinA + width * cosA ) );

			return sz;
		}

		#endregion

		#region PROPERTIES

		#region CONSTS

		internal static double LogOfZero = -1.0E300;

		#endregion

		/// <summary>
		/// Gets or sets if divisions are 
		/// reduced, when Automatic division 
		/// spacing is not set, and divisions 
		/// get too close to each other. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets if divisions are reduced, when Automatic division spacing is not set, and divisions get too close to each other. This is a dependency property." )]
		public bool DivisionReduction
		{
			get
			{
				return (bool)this.GetValue( DivisionReductionProperty );
			}
			set
			{
				SetValue( DivisionReductionProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets custom axis ticks. Allows uneven major 
		/// division spacing and label text setting. This is a 
		/// dependency property.
		/// </summary>
		[Description( "Gets or sets custom axis ticks. Allows uneven major division spacing and label text setting. This is a dependency property." )]
		public CustomAxisTickCollection CustomTicks
		{
			get
			{
				return this.GetValue( CustomTicksProperty ) as CustomAxisTickCollection;
			}
			set
			{
				this.SetValue( CustomTicksProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets custom ticks on/off. Uses the ticks defined in CustomTicks property. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( false )]
		[Description( "Gets or sets custom ticks on/off. Uses the ticks defined in CustomTicks property. This is a dependency property." )]
		public bool CustomTicksEnabled
		{
			get
			{
				return (bool)this.GetValue( CustomTicksEnabledProperty );
			}
			set
			{
				this.SetValue( CustomTicksEnabledProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the string presentation of axis range. This property is affects 
		/// when ValueType is DateTime. 
		/// This is a dependency property.
		/// </summary>		
		[DefaultValue( typeof( string ), "2011-01-01T00:00:00.0000000-00:00;2011-01-01T00:00:10.0000000-00:00" )]
		[Description( "Gets or sets the string presentation of axis range. This property is affects when ValueType is DateTime. This is a dependency property." )]
		public string DateTimeRange
		{
			get
			{
				return (string)this.GetValue( DateTimeRangeProperty );
			}
			set
			{
				// Setting this text runs OnDateTimeRangeChanged, which parses it and applies the
				// range through SetRange.
				this.SetValue( DateTimeRangeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the minimum axis value. Use this property when axis' 
		/// ValueType is DateTime. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets the minimum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property." )]
		public DateTime MinimumDateTime
		{
			get
			{
				return (DateTime)this.GetValue( MinimumDateTimeProperty );
			}
			set
			{
				// May move the date origin earlier before the minimum is converted; see
				// OnMinimumDateTimeChanged.
				this.SetValue( MinimumDateTimeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets maximum axis value. Use this property when axis' 
		/// ValueType is DateTime. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets maximum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property." )]
		public DateTime MaximumDateTime
		{
			get
			{
				return (DateTime)this.GetValue( MaximumDateTimeProperty );
			}
			set
			{
				this.SetValue( MaximumDateTimeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets minimum axis value. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "0" )]
		[Description( "Gets or sets minimum axis value. This is a dependency property." )]
		public double Minimum
		{
			get
			{
				return (double)this.GetValue( MinimumProperty );
			}
			// Setting Minimum alone runs CoerceMinimum against the current maximum. On 0..10,
			// Minimum = 20 ends just below 10, at about 9.99999999999 as placed by dcfec. Use
			// SetRange to move both limits.
			set
			{
				this.SetValue( MinimumProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets maximum axis value. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "10" )]
		[Description( "Gets or sets maximum axis value. This is a dependency property." )]
		public double Maximum
		{
			get
			{
				return (double)this.GetValue( AxisBase.MaximumProperty );
			}
			set
			{
				// Setting Maximum alone is coerced against the current minimum in the same way,
				// landing just above it when set too low.
				this.SetValue( AxisBase.MaximumProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets zero clamp value. Values below this limit 
		/// will get this limit value when logarithmic presentation 
		/// is used. This is needed to handle 0 and values below 
		/// that. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "1E-50" )]
		[Description( "Gets or sets zero clamp value. Values below this limit will get this limit value when logarithmic presentation is used. This is needed to handle 0 and values below that. This is a dependency property." )]
		public double LogZeroClamp
		{
			get
			{
				return (double)this.GetValue( LogZeroClampProperty );
			}
			set
			{
				this.SetValue( LogZeroClampProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets axis scale type. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( ScaleType ), "Linear" )]
		[Description( "Gets or sets axis scale type. This is a dependency property." )]
		public ScaleType ScaleType
		{
			get
			{
				return (ScaleType)this.GetValue( AxisBase.ScaleTypeProperty );
			}
			set
			{
				this.SetValue( AxisBase.ScaleTypeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets logarithmic base. Applies only when ScaleType is set to 
		/// Logarithmic. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "10" )]
		[Description( "Gets or sets logarithmic base. Applies only when ScaleType is set to Logarithmic. This is a dependency property." )]
		public double LogBase
		{
			get
			{
				return (double)this.GetValue( LogBaseProperty );
			}
			set
			{
				this.SetValue( LogBaseProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets axis visibility. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets axis visibility. This is a dependency property." )]
		public bool Visible
		{
			get
			{
				return (bool)this.GetValue( VisibleProperty );
			}
			set
			{
				this.SetValue( VisibleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets automatic division spacing. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets automatic division spacing. This is a dependency property." )]
		public bool AutoDivSpacing
		{
			get
			{
				return (bool)this.GetValue( AutoDivSpacingProperty );
			}
			set
			{
				this.SetValue( AutoDivSpacingProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels gap in percents of their 
		/// height when AutoDivSpacing is enabled. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "50" )]
		[Description( "Gets or sets labels gap in percents of their height when AutoDivSpacing is enabled. This is a dependency property." )]
		public double AutoDivSeparationPercent
		{
			get
			{
				return (double)this.GetValue( AutoDivSeparationPercentProperty );
			}
			set
			{
				this.SetValue( AutoDivSeparationPercentProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets if automatically 
		/// determines number of decimals or 
		/// time format. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets if automatically determines number of decimals or time format. This is a dependency property." )]
		public bool AutoFormatLabels
		{
			get
			{
				return (bool)this.GetValue( AutoFormatLabelsProperty );
			}
			set
			{
				this.SetValue( AutoFormatLabelsProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets axis line color. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( Color ), "Black" )]
		[Description( "Gets or sets axis line color. This is a dependency property." )]
		public Color AxisColor
		{
			get
			{
				return (Color)this.GetValue( AxisBase.AxisColorProperty );
			}
			set
			{
				this.SetValue( AxisBase.AxisColorProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets thickness of the axis line. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "3" )]
		[Description( "Gets or sets thickness of the axis line. This is a dependency property." )]
		public double AxisThickness
		{
			get
			{
				return (double)this.GetValue( AxisThicknessProperty );
			}
			set
			{
				this.SetValue( AxisThicknessProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels visibility. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets labels visibility. This is a dependency property." )]
		public bool LabelsVisible
		{
			get
			{
				return (bool)this.GetValue( AxisBase.LabelsVisibleProperty );
			}
			set
			{
				this.SetValue( AxisBase.LabelsVisibleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets major division ticks style. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets major division ticks style. This is a dependency property." )]
		public AxisTickStyle MajorDivTickStyle
		{
			get
			{
				return this.GetValue( MajorDivTickStyleProperty ) as AxisTickStyle;
			}
			set
			{
				this.SetValue( MajorDivTickStyleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets minor division ticks style. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets minor division ticks style. This is a dependency property." )]
		public AxisTickStyle MinorDivTickStyle
		{
			get
			{
				return this.GetValue( MinorDivTickStyleProperty ) as AxisTickStyle;
			}
			set
			{
				this.SetValue( MinorDivTickStyleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets major tick interval (units / division). 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( double ), "1" )]
		[Description( "Gets or sets major tick interval (units / division). This is a dependency property." )]
		public double MajorDiv
		{
			get
			{
				return (double)this.GetValue( AxisBase.MajorDivProperty );
			}
			set
			{
				// With KeepDivCountOnRangeChange on, a new MajorDiv rescales both limits instead
				// of changing the division count.
				this.SetValue( AxisBase.MajorDivProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets major division count. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( 5 )]
		[Description( "Gets or sets major division count. This is a dependency property." )]
		public int MajorDivCount
		{
            get
            {
                var result = (int)this.GetValue(AxisBase.MajorDivCountProperty);

                return result;
            }
			set
			{
				// A new count recomputes MajorDiv from the current range.
				this.SetValue( AxisBase.MajorDivCountProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets minor division count. The count of divisions inside a major 
		/// division. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( 5 )]
		[Description( "Gets or sets minor division count. The count of divisions inside a major division. This is a dependency property." )]
		public int MinorDivCount
		{
			get
			{
				return (int)this.GetValue( AxisBase.MinorDivCountProperty );
			}
			set
			{
				this.SetValue( AxisBase.MinorDivCountProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets value type: time, numeric or coordinates. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( AxisValueType ), "Number" )]
		[Description( "Gets or sets value type: time, numeric or coordinates. This is a dependency property." )]
		public AxisValueType ValueType
		{
			get
			{
				return (AxisValueType)this.GetValue( AxisBase.ValueTypeProperty );
			}
			set
			{
				this.SetValue( AxisBase.ValueTypeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels number format, used when ValueType is 'Number'. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( string ), "0.0" )]
		[Description( "Gets or sets labels number format, used when ValueType is 'Number'. This is a dependency property." )]
		public string LabelsNumberFormat
		{
			get
			{
				return (string)this.GetValue( AxisBase.LabelsNumberFormatProperty );
			}
			set
			{
				this.SetValue( AxisBase.LabelsNumberFormatProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels number format, used when ValueType is 'Time'. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( string ), "HH:mm:ss" )]
		[Description( "Gets or sets labels number format, used when ValueType is 'Time'. This is a dependency property." )]
		public string LabelsTimeFormat
		{
			get
			{
				return (string)this.GetValue( AxisBase.LabelsTimeFormatProperty );
			}
			set
			{
				this.SetValue( AxisBase.LabelsTimeFormatProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets Date origin day. 
		/// Keep this as close as possible to your actual first date. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( 1 )]
		[Description( "Gets or sets Date origin day. Keep this as close as possible to your actual first date. This is a dependency property." )]
		public int DateOriginDay
		{
			get
			{
				return (int)this.GetValue( DateOriginDayProperty );
			}
			set
			{
				// Validated to 1..31, then clamped to the length of the stored origin month.
				this.SetValue( DateOriginDayProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets date origin month. 
		/// Keep this as close as possible to your actual first date. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( 1 )]
		[Description( "Gets or sets date origin month. Keep this as close as possible to your actual first date. This is a dependency property." )]
		public int DateOriginMonth
		{
			get
			{
				return (int)this.GetValue( DateOriginMonthProperty );
			}
			set
			{
				this.SetValue( DateOriginMonthProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets date origin year. 
		/// Keep this as close as possible to your actual first date. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( 2010 )]
		[Description( "Gets or sets date origin year. Keep this as close as possible to your actual first date. This is a dependency property." )]
		public int DateOriginYear
		{
			get
			{
				return (int)this.GetValue( DateOriginYearProperty );
			}
			set
			{
				this.SetValue( DateOriginYearProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets if division count 
		/// prefer magnitude. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Gets or sets if division count prefer magnitude. This is a dependency property." )]
		public bool KeepDivCountOnRangeChange
		{
			get
			{
				return (bool)this.GetValue( KeepDivCountOnRangeChangeProperty );
			}
			set
			{
				this.SetValue( KeepDivCountOnRangeChangeProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets grid at major divisions. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets grid at major divisions. This is a dependency property." )]
		public GridOptions MajorGrid
		{
			get
			{
				return (GridOptions)this.GetValue( MajorGridProperty );
			}
			set
			{
				this.SetValue( MajorGridProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets grid at minor divisions. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets grid at minor divisions. This is a dependency property." )]
		public GridOptions MinorGrid
		{
			get
			{
				return (GridOptions)this.GetValue( MinorGridProperty );
			}
			set
			{
				this.SetValue( MinorGridProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels font. 
		/// This is a dependency property.
		/// </summary>
		[Description( "Gets or sets labels font. This is a dependency property." )]
		public WpfFont LabelsFont
		{
			get
			{
				return (WpfFont)this.GetValue( AxisBase.LabelsFontProperty );
			}
			set
			{
				// The axis takes ownership: when a different font object is assigned, the previous
				// one is disposed.
				this.SetValue( AxisBase.LabelsFontProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels rotation angle, in degrees. 
		/// This is a dependency property.
		/// </summary>		
		[DefaultValue( typeof( double ), "0" )]
		[Description( "Gets or sets labels rotation angle, in degrees. This is a dependency property." )]
		public double LabelsAngle
		{
			get
			{
				return (double)this.GetValue( AxisBase.LabelsAngleProperty );
			}
			set
			{
				this.SetValue( AxisBase.LabelsAngleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets labels color. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( Color ), "White" )]
		[Description( "Gets or sets labels color. This is a dependency property." )]
		public Color LabelsColor
		{
			get
			{
				return (Color)this.GetValue( AxisBase.LabelsColorProperty );
			}
			set
			{
				this.SetValue( AxisBase.LabelsColorProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets logarithmic axis labels special formatting type. 
		/// This is a dependency property.
		/// </summary>
		[DefaultValue( typeof( LogLabelsType ), "Regular" )]
		[Description( "Gets or sets logarithmic axis labels special formatting type. This is a dependency property." )]
		public LogLabelsType LogLabelsType
		{
			get
			{
				return (LogLabelsType)this.GetValue( LogLabelsTypeProperty );
			}
			set
			{
				this.SetValue( LogLabelsTypeProperty, value );
			}
		}

		#region DEPENDENCY PROPERTIES

		#region DivisionReduction

		public static readonly DependencyProperty DivisionReductionProperty = DependencyProperty.Register(
			"DivisionReduction", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnDivisionReductionChanged ) );

		/// <summary>
		/// Like most callbacks below, this compares the new value with the mirror field and returns
		/// when they match, then stores it and notifies through ckvgs. Because of this check,
		/// SetCurrentValue calls made after a field has already been written only publish the
		/// value.
		/// </summary>
		internal static void OnDivisionReductionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bDivisionReduction != cv )
			{
				ins.m_bDivisionReduction = cv;
				ins.ckvgs( 0U, null );
			}
		}

		#endregion

		#region CustomTicks

		public static readonly DependencyProperty CustomTicksProperty = DependencyProperty.Register(
			"CustomTicks", typeof( CustomAxisTickCollection ), typeof( AxisBase ), new PropertyMetadata( null, OnCustomTicksChanged ) );

		/// <summary>
		/// Runs only for a different collection instance. The old collection is detached and the
		/// new one attached, and every tick in it is given this axis. Rebuilding the sorted lists
		/// is left to yspxo, InvalidateCustomTicks or FormatAxisValue.
		/// </summary>
		internal static void OnCustomTicksChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase axis = obj as AxisBase;
			CustomAxisTickCollection ins = e.NewValue as CustomAxisTickCollection;
			CustomAxisTickCollection oldValue = e.OldValue as CustomAxisTickCollection;

			if( ReferenceEquals( oldValue, ins ) == false )
			{
				axis.m_fLabelNewSize = 0;

				// Set axis
				axis.m_listCustomAxisTicks = ins;

				// Remove weak reference to axis in old collection
				if( oldValue != null )
				{
					oldValue.rqbmu.Target = null;
					oldValue.ufogd();
				}

				if( ins != null )
				{
					// Set weak reference to axis in collection
					ins.rqbmu.Target = axis;
					ins.ufogc();

					// Assign the axis to all ticks
					foreach( CustomAxisTick tick in ins )
					{
						tick.yspxo( axis );
					}
				}
                
                axis.ckvgs( 0U, null );
			}
		}

		#endregion

		#region CustomTicksEnabled

		public static readonly DependencyProperty CustomTicksEnabledProperty = DependencyProperty.Register(
			"CustomTicksEnabled", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( false, OnCustomTicksEnabledChanged ) );

		/// <summary>
		/// Switching custom ticks on or off changes both label lookup in FormatAxisValue and the
		/// warning in dcfet.
		/// </summary>
		internal static void OnCustomTicksEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bCustomTicksEnabled != cv )
			{
				ins.m_bCustomTicksEnabled = cv;
				ins.ckvgs( 0U, null );
			}
		}

		#endregion

		#region DateTimeRange

		public static readonly DependencyProperty DateTimeRangeProperty = DependencyProperty.Register(
			"DateTimeRange", typeof( String ), typeof( AxisBase ), new PropertyMetadata( String.Empty, OnDateTimeRangeChanged ) );

		/// <summary>
		/// Runs for every new text. The text is parsed and applied, the stored string is
		/// regenerated from the range actually in effect, and a notice is sent even if parsing
		/// failed.
		/// </summary>
		internal static void OnDateTimeRangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			((AxisBase)obj).ParseDateTimeRange( e.NewValue as String );
			((AxisBase)obj).m_strDateTimeRange = ((AxisBase)obj).GetDateTimeRangeString();
			((AxisBase)obj).ckvgs( 0U, null );
		}

		#endregion

		#region MinimumDateTime

		public static readonly DependencyProperty MinimumDateTimeProperty = DependencyProperty.Register(
			"MinimumDateTime", typeof( DateTime ), typeof( AxisBase ), new PropertyMetadata( new DateTime( 2010, 1, 1 ), OnMinimumDateTimeChanged ) );

		/// <summary>
		/// An earlier date moves the origin to midnight of that date and publishes the new origin
		/// parts, whose callbacks return early because the fields already match. m_dMinimum is
		/// written before SetCurrentValue, so OnMinimumChanged returns at its equality check unless
		/// coercion alters the value.
		/// </summary>
		internal static void OnMinimumDateTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			DateTime cSetTo = (DateTime)e.NewValue;
			ins.m_fLabelNewSize = 0;
			DateTime dtXRange = new DateTime( ins.m_iDateOriginYears, ins.m_iDateOriginMonths, ins.m_iDateOriginDay );
			if( cSetTo < dtXRange )
			{
				ins.m_iDateOriginYears = cSetTo.Year;
				ins.m_iDateOriginMonths = cSetTo.Month;
				ins.m_iDateOriginDay = cSetTo.Day;
				ins.SetCurrentValue(DateOriginYearProperty, ins.m_iDateOriginYears);
				ins.SetCurrentValue(DateOriginMonthProperty, ins.m_iDateOriginMonths);
				ins.SetCurrentValue(DateOriginDayProperty, ins.m_iDateOriginDay);
				ins.UpdateDateTimeOrigin();
			}

			double dMin = ins.DateTimeToAxisValue( cSetTo );
			if( ins.m_dMinimum == dMin )
				return;

			ins.m_dMinimum = dMin;
			ins.SetCurrentValue(MinimumProperty, ins.m_dMinimum);
		}

		#endregion

		#region MaximumDateTime

		public static readonly DependencyProperty MaximumDateTimeProperty = DependencyProperty.Register(
			"MaximumDateTime", typeof( DateTime ), typeof( AxisBase ), new PropertyMetadata( new DateTime( 2010, 1, 1, 0, 0, 10 ), OnMaximumDateTimeChanged ) );

		/// <summary>
		/// The maximum is converted with the current origin and never moves it. As with the
		/// minimum, the field is written before the property.
		/// </summary>
		internal static void OnMaximumDateTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			DateTime cSetTo = (DateTime)e.NewValue;
			double dMax = ins.DateTimeToAxisValue( cSetTo );
			if( ins.m_dMaximum == dMax )
				return;

			ins.m_fLabelNewSize = 0;
			ins.m_dMaximum = dMax;
			ins.SetCurrentValue(MaximumProperty, ins.m_dMaximum);
		}

		#endregion

		#region Minimum

		public static readonly DependencyProperty MinimumProperty = ChartNode.ckvgk<double, AxisBase>( 
			"Minimum", 0D, new PropertyChangedCallback( OnMinimumChanged ), CoerceMinimum, null );
				
		/// <summary>
		/// NaN becomes 0 and infinities become the finite extremes. Maximum is coerced again
		/// against the new minimum before the division settings are derived. With
		/// KeepDivCountOnRangeChange, range 0..10 over 5 divisions gives MajorDiv 2; without it,
		/// range 7 with MajorDiv 2 gives a count of 3.
		/// </summary>
		internal static void OnMinimumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double prop = (Double)e.NewValue;

			if( ins.m_dMinimum == prop )
				return;

			if( Double.IsNegativeInfinity( prop ) )
			{
				prop = Double.MinValue;
			}
			else if( Double.IsPositiveInfinity( prop ) )
			{
				prop = Double.MaxValue;
			}
			else if( Double.IsNaN( prop ) )
			{
				prop = 0;
			}

			ins.m_fLabelNewSize = 0;
			ins.m_dMinimum = prop;
			ins.CoerceValue( AxisBase.MaximumProperty );

			if( ins.m_scaleType == Arction.Wpf.ChartingMVVM.ScaleType.Logarithmic )
				ins.m_dLog10Min = ins.dcfeu( ins.m_dMinimum );

			bool cancelRendering;
			if( ins.m_bKeepDivCount == true )
			{
				ins.m_dMajorDivMagnitude = (ins.m_dMaximum - ins.m_dMinimum) / ins.m_iGridDivCount;
				ins.SetCurrentValue(MajorDivProperty, ins.m_dMajorDivMagnitude);
			}
			else
			{
				int divCount = (int)((ins.m_dMaximum - ins.m_dMinimum) / ins.m_dMajorDivMagnitude);
				if( divCount < 1 )
					divCount = 1;

				ins.m_iGridDivCount = divCount;
				ins.SetCurrentValue(MajorDivCountProperty, ins.m_iGridDivCount);
			}
			// RangeChanged is raised through dcfeq before the change flags are sent, so a
			// handler's CancelRendering adds 32768U.
			ins.m_dStoredMinimum = ins.m_dMinimum;
			cancelRendering = false;
			ins.dcfeq( ref cancelRendering );
			uint cSizeChanges = 0;
			if( cancelRendering )
				cSizeChanges |= 32768U;
			if( ins is AxisX )
			{
				cSizeChanges |= 128U;
				cSizeChanges |= 131072U;
				ins.ckvgs( cSizeChanges, null );
				// prop was stored as the minimum, so this holds only when coercing Maximum or a
				// RangeChanged handler has since lowered the minimum.
				if( prop > ins.m_dMinimum ) ((AxisX)ins).fpflb();
			}
			else if( ins is AxisY )
			{
				cSizeChanges |= 128U;
				cSizeChanges |= 131072U;
				ins.ckvgs( cSizeChanges, null );
			}
			else if( ins is Axis3DBase )
			{
				cSizeChanges |= 2048U;
				cSizeChanges |= 131072U;
				ins.ckvgs( cSizeChanges, null );
			}
		}

		/// <summary>
		/// Keeps the minimum below the maximum by cdMinRange and, on a log scale, at or above the
		/// zero clamp. If the result equals the maximum, dcfec lowers it by the smallest step that
		/// changes it. An infinite width halves both the result and the stored maximum field.
		/// </summary>
		internal static object CoerceMinimum(DependencyObject obj, object value)
		{
			AxisBase ins = (AxisBase)obj;
			double cdCoerceTo = (Double)value;

			if( Double.IsNegativeInfinity( cdCoerceTo ) )
			{
				value = Double.MinValue;
			}
			else if( Double.IsPositiveInfinity( cdCoerceTo ) )
			{
				value = Double.MaxValue;
			}

			if( cdCoerceTo > ins.m_dMaximum - AxisBase.cdMinRange ) cdCoerceTo = ins.m_dMaximum - AxisBase.cdMinRange;
			if( ins.m_scaleType == ScaleType.Logarithmic && cdCoerceTo < ins.m_dZeroLogClamp ) cdCoerceTo = ins.m_dZeroLogClamp;

			if( cdCoerceTo == ins.m_dMaximum )
			{
				dcfec( ref cdCoerceTo, ref ins.m_dMaximum, false );
			}
			if( Double.IsInfinity( ins.m_dMaximum - cdCoerceTo ) )
			{
				cdCoerceTo /= 2;
				ins.m_dMaximum /= 2;
			}

			return cdCoerceTo;
		}

		#endregion

		#region Maximum

		public static readonly DependencyProperty MaximumProperty = ChartNode.ckvgk<double, AxisBase>( 
			"Maximum", 10D, new PropertyChangedCallback( OnMaximumChanged ), CoerceMaximum, null );

		/// <summary>
		/// hasRealChanges is measured against the raw new value, before NaN and infinities are
		/// replaced. Division settings and RangeChanged are handled as for the minimum, but change
		/// flags are sent only for a real change.
		/// </summary>
		internal static void OnMaximumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double newMaximum = (Double)e.NewValue;

			bool hasRealChanges = (ins.m_dMaximum != newMaximum);
			if( Double.IsNegativeInfinity( newMaximum ) )
			{
				newMaximum = Double.MinValue;
			}
			else if( Double.IsPositiveInfinity( newMaximum ) )
			{
				newMaximum = Double.MaxValue;
			}
			else if( Double.IsNaN( newMaximum ) )
			{
				newMaximum = 0;
			}

			ins.m_fLabelNewSize = 0;
			ins.m_dMaximum = newMaximum;

			if( ins.m_scaleType == Arction.Wpf.ChartingMVVM.ScaleType.Logarithmic )
				ins.m_dLog10Max = ins.dcfeu( ins.m_dMaximum );

			bool cancelRendering;
			if( ins.m_bKeepDivCount == true )
			{
				ins.m_dMajorDivMagnitude = (ins.m_dMaximum - ins.m_dMinimum) / ins.m_iGridDivCount;
				ins.SetCurrentValue(MajorDivProperty, ins.m_dMajorDivMagnitude);
			}
			else
			{
				int divCount = (int)((ins.m_dMaximum - ins.m_dMinimum) / ins.m_dMajorDivMagnitude);
				if( divCount < 1 )
					divCount = 1;

				ins.m_iGridDivCount = divCount;
				ins.SetCurrentValue(MajorDivCountProperty, ins.m_iGridDivCount);
			}
			ins.m_dStoredMaximum = ins.m_dMaximum;
			cancelRendering = false;
			ins.dcfeq( ref cancelRendering );
			uint cSizeChanges = 0;
			if( cancelRendering )
				cSizeChanges |= 32768U;

			if( hasRealChanges )
			{
				if( ins is AxisX )
				{
					cSizeChanges |= 128U;
					cSizeChanges |= 131072U;
					ins.ckvgs( cSizeChanges, null );
					// Runs whenever the new maximum lies above the current minimum.
					if( newMaximum > ins.m_dMinimum ) ((AxisX)ins).fpflb();
				}
				else if( ins is AxisY )
				{
					cSizeChanges |= 128U;
					cSizeChanges |= 131072U;
					ins.ckvgs( cSizeChanges, null );
				}
				else if( ins is Axis3DBase )
				{
					cSizeChanges |= 2048U;
					cSizeChanges |= 131072U;
					ins.ckvgs( cSizeChanges, null );
				}
			}
		}

		/// <summary>
		/// Counterpart of CoerceMinimum. The maximum stays at least cdMinRange above the minimum,
		/// and on a log scale above the zero clamp plus cdMinRange. An equal value makes dcfec
		/// raise the maximum, and an infinite width halves both.
		/// </summary>
		internal static object CoerceMaximum(DependencyObject obj, object value)
		{
			AxisBase ins = (AxisBase)obj;
			double cdCoerceTo = (Double)value;

			if( Double.IsNegativeInfinity( cdCoerceTo ) )
			{
				value = Double.MinValue;
			}
			else if( Double.IsPositiveInfinity( cdCoerceTo ) )
			{
				value = Double.MaxValue;
			}

			if( cdCoerceTo < ins.m_dMinimum + AxisBase.cdMinRange ) cdCoerceTo = ins.m_dMinimum + AxisBase.cdMinRange;
			if( ins.m_scaleType == ScaleType.Logarithmic && cdCoerceTo < ins.m_dZeroLogClamp + AxisBase.cdMinRange ) cdCoerceTo = ins.m_dZeroLogClamp + AxisBase.cdMinRange;

			if( cdCoerceTo == ins.m_dMinimum )
			{
				dcfec( ref ins.m_dMinimum, ref cdCoerceTo, true );
			}
			if( Double.IsInfinity( cdCoerceTo - ins.m_dMinimum ) )
			{
				cdCoerceTo /= 2;
				ins.m_dMinimum /= 2;
			}

			return cdCoerceTo;
		}
		#endregion

		#region LogZeroClamp

		public static readonly DependencyProperty LogZeroClampProperty = ChartNode.ckvgk<double, AxisBase>( 
			"LogZeroClamp", 1E-50, new PropertyChangedCallback( OnLogZeroClampChanged ), null, new ValidateValueCallback( IsPositiveDouble ) );

		/// <summary>
		/// The validator rejects 0 and below, so only positive clamps reach this callback.
		/// </summary>
		internal static void OnLogZeroClampChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (Double)e.NewValue;
			if( ins.m_dZeroLogClamp == cSetTo )
				return;

			ins.m_dZeroLogClamp = cSetTo;
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region ScaleType

		public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
			"ScaleType", typeof( ScaleType ), typeof( AxisBase ), new PropertyMetadata( Arction.Wpf.ChartingMVVM.ScaleType.Linear, OnScaleTypeChanged ) );

		/// <summary>
		/// The AxisX checks may throw before m_scaleType is written. Switching to logarithmic turns
		/// the view's aspect ratio off, lifts a minimum at or below the zero clamp to the clamp and
		/// refreshes both log caches. 131200U is 131072U | 128U and 133120U is 131072U | 2048U, the
		/// same flags a range change sends for those axis kinds.
		/// </summary>
		internal static void OnScaleTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			ScaleType cSetTo = (ScaleType)e.NewValue;
			if( ins.m_scaleType == cSetTo )
				return;

			ins.m_fLabelNewSize = 0;
			if( ins is Arction.Wpf.ChartingMVVM.Axes.AxisX )
			{
				if( (ins as Arction.Wpf.ChartingMVVM.Axes.AxisX).m_enumScrollMode != XAxisScrollMode.None && ins.m_scaleType == ScaleType.Logarithmic )
				{
					throw new Exception( "Axis.ScaleType:=ScaleType.Logarithmic cannot be used with scrolling axes." );
				}
				if( cSetTo != ScaleType.Linear && (ins as Arction.Wpf.ChartingMVVM.Axes.AxisX).fpfkt() )
				{
					throw new Exception( "Axis.ScaleType:=ScaleType.Logarithmic cannot be used with custom XAxis data types." );
				}
			}
			ins.m_scaleType = cSetTo;

			// Adjust AspectRatio - disable when Log scale
			if( ins.m_scaleType == ScaleType.Logarithmic )
			{
				LightningChart chart = ins.xmhzi;
				if( chart != null && chart.m_viewXY != null
					&& chart.m_viewXY.m_zoomPanOptions != null
					&& chart.m_viewXY.m_zoomPanOptions.m_aspectRatio != null
					&& chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off )
				{
					chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
					chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewXY.AspectRatioOptions.AspectRatioProperty, ViewAspectRatio.Off);
				}

				if( ins.m_dMinimum <= ins.m_dZeroLogClamp )
				{
					ins.m_dMinimum = ins.m_dZeroLogClamp;
					ins.SetCurrentValue(MinimumProperty, ins.m_dMinimum);
				}
				ins.m_dLog10Min = ins.dcfeu( ins.m_dMinimum );
				ins.m_dLog10Max = ins.dcfeu( ins.m_dMaximum );
			}

			if( ins is AxisXYBase )
			{
				ins.ckvgs( 131200U, null );
			}
			else if( ins is Axis3DBase )
			{
				ins.ckvgs( 133120U, null );
			}
		}

		#endregion

		#region LogBase

		public static readonly DependencyProperty LogBaseProperty = ChartNode.ckvgk<double, AxisBase>( 
			"LogBase", 10D, new PropertyChangedCallback( OnLogBaseChanged ), CoerceLogBase, new ValidateValueCallback( IsDoubleAtLeastOne ) );

		/// <summary>
		/// Log caches are recomputed in the new base only on a logarithmic axis; a linear axis
		/// recomputes them when its scale is switched.
		/// </summary>
		internal static void OnLogBaseChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (Double)e.NewValue;
			if( ins.m_dLogBase == cSetTo )
				return;

			ins.m_fLabelNewSize = 0;
			if( 1.0 >= cSetTo )
			{
				cSetTo = 1.0;
			}
			ins.m_dLogBase = cSetTo;

			if( ins.m_scaleType == ScaleType.Logarithmic )
			{
				ins.m_dLog10Max = ins.dcfeu( ins.m_dMaximum );
				ins.m_dLog10Min = ins.dcfeu( ins.m_dMinimum );
			}

			if( ins is AxisXYBase )
			{
				ins.ckvgs( 131200U, null );
			}
			else if( ins is Axis3DBase )
			{
				ins.ckvgs( 133120U, null );
			}
		}

		#endregion

		#region Visible

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
			"Visible", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnVisibleChanged ) );

		/// <summary>
		/// Visibility changes notify with flag 2U, like thickness and major tick style changes.
		/// </summary>
		internal static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bVisible == cv )
				return;

			ins.m_bVisible = cv;
			ins.ckvgs( 2U, null );
		}

		#endregion

		#region AutoDivSpacing

		public static readonly DependencyProperty AutoDivSpacingProperty = DependencyProperty.Register(
			"AutoDivSpacing", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnAutoDivSpacingChanged ) );

		/// <summary>
		/// Spacing, separation and auto-format changes all free draw data before notifying, since
		/// labels computed earlier depend on them.
		/// </summary>
		internal static void OnAutoDivSpacingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cSetTo = (Boolean)e.NewValue;
			if( ins.m_bAutoDivSpacing == cSetTo )
				return;

			ins.m_fLabelNewSize = 0;
			ins.m_bAutoDivSpacing = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region AutoDivSeparationPercent

		public static readonly DependencyProperty AutoDivSeparationPercentProperty = DependencyProperty.Register(
			"AutoDivSeparationPercent", typeof( double ), typeof( AxisBase ), new PropertyMetadata( 50D, OnAutoDivSeparationPercentChanged ) );

		internal static void OnAutoDivSeparationPercentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (double)e.NewValue;
			if( ins.m_dAutoDivSpacePercent == cSetTo )
				return;

			ins.m_fLabelNewSize = 0;
			ins.m_dAutoDivSpacePercent = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region AutoFormatLabels

		public static readonly DependencyProperty AutoFormatLabelsProperty = DependencyProperty.Register(
			"AutoFormatLabels", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnAutoFormatLabelsChanged ) );

		internal static void OnAutoFormatLabelsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bAutoFormatLabels == cv )
				return;

			ins.m_fLabelNewSize = 0;
			ins.m_bAutoFormatLabels = cv;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region AxisColor

		public static readonly DependencyProperty AxisColorProperty = DependencyProperty.Register(
			"AxisColor", typeof( Color ), typeof( AxisBase ), new PropertyMetadata( Colors.Black, OnAxisColorChanged ) );

		/// <summary>
		/// The comparison with the stored UI color makes the publish from Construct a no-op here.
		/// </summary>
		internal static void OnAxisColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			Color cf = (Color)e.NewValue;
			if( ins.m_axisColorUI == cf ) return;

			ins.SetAxisColorInternal( cf );
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region AxisThickness

		public static readonly DependencyProperty AxisThicknessProperty = ChartNode.ckvgk<double, AxisBase>( 
			"AxisThickness", 3D, new PropertyChangedCallback( OnAxisThicknessChanged ), CoerceNonNegativeDouble, new ValidateValueCallback( IsNonNegativeDouble ) ); 

		internal static void OnAxisThicknessChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (double)e.NewValue;
			if( ins.m_dAxisThickness == cSetTo ) return;
			ins.m_dAxisThickness = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 2U, null );
		}

		#endregion

		#region LabelsGap

		/// <summary>
		/// Gap changes free draw data and notify with flag 2U, like axis thickness.
		/// </summary>
		internal static void OnLabelTickGapChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (double)e.NewValue;
			if( ins.m_dLabelTickGap == cSetTo ) return;
			ins.m_dLabelTickGap = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 2U, null );
		}

		#endregion

		#region LabelsVisible

		public static readonly DependencyProperty LabelsVisibleProperty = DependencyProperty.Register(
			"LabelsVisible", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnLabelsVisibleChanged ) );

		internal static void OnLabelsVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bLabelsVisible == cv ) return;
			ins.m_bLabelsVisible = cv;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region EndPointLabelsVisible

		/// <summary>
		/// The end-point label options free draw data and notify; none of them touches the range.
		/// </summary>
		internal static void OnEndPointLabelsVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool prop = (Boolean)e.NewValue;
			if( ins.m_bEndPointLabelsVisible == prop ) return;
			ins.m_bEndPointLabelsVisible = prop;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region PreferEndPointLabelsOverNearbyMajorTick

		internal static void OnPreferEndPointLabelsOverNearbyMajorTickChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool prop = (Boolean)e.NewValue;
			if( ins.m_bPreferEndPointLabelsOverNearbyMajorTick == prop ) return;
			ins.m_bPreferEndPointLabelsOverNearbyMajorTick = prop;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region EndPointMajorTickThreshold

		internal static void OnEndPointMajorTickThresholdChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			int prop = (int)e.NewValue;
			if( ins.m_iEndPointMajorTickThreshold == prop ) return;
			ins.m_iEndPointMajorTickThreshold = prop;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region MajorDivTickStyle

		public static readonly DependencyProperty MajorDivTickStyleProperty = DependencyProperty.Register(
			"MajorDivTickStyle", typeof( AxisTickStyle ), typeof( AxisBase ), new PropertyMetadata( null, OnMajorDivTickStyleChanged ) );

		/// <summary>
		/// A new major tick style is attached and sent with flag 2U; the minor tick style callback
		/// below sends 0U.
		/// </summary>
		internal static void OnMajorDivTickStyleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			AxisTickStyle cSetTo = (AxisTickStyle)e.NewValue;
			if( ins.m_majorTickStyle == cSetTo ) return;
			ins.SetMajorTickStyleInternal( cSetTo );
			ins.ckvgs( 2U, null );
		}

		#endregion

		#region MinorDivTickStyle

		public static readonly DependencyProperty MinorDivTickStyleProperty = DependencyProperty.Register(
			"MinorDivTickStyle", typeof( AxisTickStyle ), typeof( AxisBase ), new PropertyMetadata( null, OnMinorDivTickStyleChanged ) );

		internal static void OnMinorDivTickStyleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			AxisTickStyle cSetTo = (AxisTickStyle)e.NewValue;
			if( ins.m_minorTickStyle == cSetTo ) return;
			ins.SetMinorTickStyleInternal( cSetTo );
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region MajorDiv

		public static readonly DependencyProperty MajorDivProperty = ChartNode.ckvgk<double, AxisBase>( 
			"MajorDiv", 1.0, new PropertyChangedCallback( OnMajorDivChanged ), CoerceMajorDiv, null );
		
		/// <summary>
		/// With KeepDivCountOnRangeChange, both limits are scaled by new over old MajorDiv: 0..10
		/// with MajorDiv going from 2 to 4 becomes 0..20, keeping five divisions. Otherwise the
		/// count follows the new MajorDiv and stays at least 1.
		/// </summary>
		internal static void OnMajorDivChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (Double)e.NewValue;
			if( ins.m_dMajorDivMagnitude == cSetTo ) return;

			ins.m_fLabelNewSize = 0;
			double _clrOldValue = ins.m_dMajorDivMagnitude;
			ins.m_dMajorDivMagnitude = cSetTo;

			if( ins.m_bKeepDivCount == true )
			{
				ins.m_dMaximum = ins.m_dMajorDivMagnitude / _clrOldValue * ins.m_dMaximum;
				ins.SetCurrentValue(MaximumProperty, ins.m_dMaximum);
				ins.Minimum = ins.m_dMajorDivMagnitude / _clrOldValue * ins.m_dMinimum;
			}
			else
			{
				int divCount = (int)((ins.m_dMaximum - ins.m_dMinimum) / ins.m_dMajorDivMagnitude);
				if( divCount < 1 )
					divCount = 1;

				ins.m_iGridDivCount = divCount;
				ins.SetCurrentValue(MajorDivCountProperty, ins.m_iGridDivCount);

				ins.ckvgs( 0U, null );
			}

			ins.FreeDrawData();
		}

		#endregion

		#region MajorDivCount

		public static readonly DependencyProperty MajorDivCountProperty = ChartNode.ckvgk<int, AxisBase>( 
			"MajorDivCount", 5, new PropertyChangedCallback( OnMajorDivCountChanged ), CoerceMajorDivCount, new ValidateValueCallback( IsPositiveInt ) );

        /// <summary>
        /// MajorDiv follows the count: range 0..10 with 4 divisions gives 2.5. OnMajorDivChanged
        /// then finds its field already equal and returns.
        /// </summary>
        internal static void OnMajorDivCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisBase ins = (AxisBase)obj;
            int cSetTo = (int)e.NewValue;
            if (ins.m_iGridDivCount == cSetTo) return;

            ins.m_fLabelNewSize = 0;
            ins.m_iGridDivCount = cSetTo;
            ins.m_dMajorDivMagnitude = (ins.m_dMaximum - ins.m_dMinimum) / ins.m_iGridDivCount;
            ins.SetCurrentValue(MajorDivProperty, ins.m_dMajorDivMagnitude);

            ins.FreeDrawData();

			ins.ckvgs( 0U, null );
		}

		#endregion

		#region MinorDivCount

        public static readonly DependencyProperty MinorDivCountProperty = ChartNode.ckvgk<int, AxisBase>(
            "MinorDivCount", 5, new PropertyChangedCallback(OnMinorDivCountChanged), CoerceMinorDivCount, new ValidateValueCallback( IsPositiveInt ));

        internal static void OnMinorDivCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			int cSetTo = (int)e.NewValue;
			if( ins.m_iMinorDivCount == cSetTo ) return;
			ins.m_iMinorDivCount = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region ValueType

		public static readonly DependencyProperty ValueTypeProperty = DependencyProperty.Register(
			"ValueType", typeof( AxisValueType ), typeof( AxisBase ), new PropertyMetadata( AxisValueType.Number, OnValueTypeChanged ) );

		/// <summary>
		/// A value type change frees draw data, since every label format path depends on the type.
		/// </summary>
		internal static void OnValueTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			AxisValueType cSetTo = (AxisValueType)e.NewValue;
			if( ins.m_valueType == cSetTo ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_valueType = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region LabelsNumberFormat

		public static readonly DependencyProperty LabelsNumberFormatProperty = DependencyProperty.Register(
            "LabelsNumberFormat", typeof(String), typeof( AxisBase ), new PropertyMetadata( "0.0", OnLabelsNumberFormatChanged ) );

		/// <summary>
		/// A number format change frees draw data; the time format callback below only resets
		/// m_fLabelNewSize and notifies.
		/// </summary>
		internal static void OnLabelsNumberFormatChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			String cSetTo = (String)e.NewValue;
			if( ins.m_strLabelsNumberFormat == cSetTo ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_strLabelsNumberFormat = cSetTo;
			ins.FreeDrawData();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region LabelsTimeFormat

		public static readonly DependencyProperty LabelsTimeFormatProperty = DependencyProperty.Register(
            "LabelsTimeFormat", typeof(String), typeof( AxisBase ), new PropertyMetadata( "HH:mm:ss", OnLabelsTimeFormatChanged ) );

		internal static void OnLabelsTimeFormatChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			String cSetTo = (String)e.NewValue;
			if( ins.m_strLabelsTimeFormat == cSetTo ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_strLabelsTimeFormat = cSetTo;
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region DateOriginDay

		public static readonly DependencyProperty DateOriginDayProperty = ChartNode.ckvgk<int, AxisBase>( 
			"DateOriginDay", 1, new PropertyChangedCallback( OnDateOriginDayChanged ), CoerceDay, new ValidateValueCallback( IsValidDay ) );

		/// <summary>
		/// Each origin part recomputes m_lDateTimeOrigin from all three fields, so the three must
		/// form a valid date at every step. CoerceDay checks the day against the month already
		/// stored, so when both change, setting the month first keeps that check meaningful.
		/// </summary>
		internal static void OnDateOriginDayChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			int prop = (int)e.NewValue;
			if( ins.m_iDateOriginDay == prop ) 
				return;

			ins.m_iDateOriginDay = prop;
			ins.UpdateDateTimeOrigin();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region DateOriginMonth

		public static readonly DependencyProperty DateOriginMonthProperty = ChartNode.ckvgk<int, AxisBase>( 
			"DateOriginMonth", 1, new PropertyChangedCallback( OnDateOriginMonthChanged ), CoerceMonth, new ValidateValueCallback( IsValidMonth ) );

		internal static void OnDateOriginMonthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			int prop = (int)e.NewValue;
			if( ins.m_iDateOriginMonths == prop ) return;
			ins.m_iDateOriginMonths = prop;
			ins.UpdateDateTimeOrigin();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region DateOriginYear

		public static readonly DependencyProperty DateOriginYearProperty = ChartNode.ckvgk<int, AxisBase>( 
			"DateOriginYear", 2010, new PropertyChangedCallback( OnDateOriginYearChanged ), CoerceYear, new ValidateValueCallback( IsNonNegativeInt ) );

		internal static void OnDateOriginYearChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			int prop = (int)e.NewValue;
			if( ins.m_iDateOriginYears == prop ) return;
			ins.m_iDateOriginYears = prop;
			ins.UpdateDateTimeOrigin();
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region KeepDivCountOnRangeChange

		public static readonly DependencyProperty KeepDivCountOnRangeChangeProperty = DependencyProperty.Register(
			"KeepDivCountOnRangeChange", typeof( Boolean ), typeof( AxisBase ), new PropertyMetadata( true, OnKeepDivCountOnRangeChangeChanged ) );

		/// <summary>
		/// MajorDiv is coerced again. Turning the option on also switches off drag snapping to
		/// divisions on XY axes.
		/// </summary>
		internal static void OnKeepDivCountOnRangeChangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			bool cv = (Boolean)e.NewValue;
			if( ins.m_bKeepDivCount == cv ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_bKeepDivCount = cv;
			ins.CoerceValue( MajorDivProperty );
			if( ins.m_bKeepDivCount == true && ins is AxisXYBase )
			{
				(ins as AxisXYBase).m_bMouseDragSnapToDiv = false;
				(ins as AxisXYBase).SetCurrentValue(AxisXYBase.DragSnapToDivProperty, false);
			}
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region MajorGrid

		public static readonly DependencyProperty MajorGridProperty = DependencyProperty.Register(
			"MajorGrid", typeof( GridOptions ), typeof( AxisBase ), new PropertyMetadata( null, OnMajorGridChanged ) );

		internal static void OnMajorGridChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Grid replacement goes through SetMajorGridInternal, which attaches the new grid to
			// this axis.
			AxisBase ins = (AxisBase)obj;
			GridOptions cSetTo = (GridOptions)e.NewValue;
			if( ins.m_majorGrid == cSetTo ) return;
			ins.SetMajorGridInternal( cSetTo );
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region MinorGrid

		public static readonly DependencyProperty MinorGridProperty = DependencyProperty.Register(
			"MinorGrid", typeof( GridOptions ), typeof( AxisBase ), new PropertyMetadata( null, OnMinorGridChanged ) );

		internal static void OnMinorGridChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			GridOptions cSetTo = (GridOptions)e.NewValue;
			if( ins.m_minorGrid == cSetTo ) return;
			ins.SetMinorGridInternal( cSetTo );
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region LabelsFont

		public static readonly DependencyProperty LabelsFontProperty = DependencyProperty.Register(
			"LabelsFont", typeof( WpfFont ), typeof( AxisBase ), new PropertyMetadata( null, OnLabelsFontChanged ) );

		/// <summary>
		/// A non-null reference equal to the current one is ignored. Otherwise the previous WpfFont
		/// is disposed, so the axis owns any font assigned here, and the working font is derived
		/// again. When the chart and its measure delegate are available, m_iLabelWidthEnd is
		/// measured again: through kwhvk(true) for AxisY, and from the height of csLabelsTestString
		/// for other axes.
		/// </summary>
		internal static void OnLabelsFontChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			WpfFont cSetTo = (WpfFont)e.NewValue;
			if( ReferenceEquals( ins.m_labelsFontRef, cSetTo ) && cSetTo != null ) return;
			ins.m_fLabelNewSize = 0;
			if( ins.m_labelsFontRef != null )
			{
				ins.m_labelsFontRef.Dispose();
				ins.m_labelsFontRef = null;
			}
			ins.m_labelsFontRef = cSetTo;
			ins.m_labelsFont = ExtensionsClass.jdpdw( ins.m_labelsFontRef );

			if( ExtensionsClass.jdpbu( ins.xmhzi, false ) && ins.xmhzi.rdxnq != null && ins.m_labelsFontRef != null )
			{
				if( ins is AxisY )
				{
					ins.m_iLabelWidthEnd = (ins as AxisY).kwhvk( true );
				}
				else
				{
					ins.m_iLabelWidthEnd = (int)(ins.xmhzi.rdxnq( csLabelsTestString, ins.m_labelsFont ).Height);
				}
			}
			ins.ckvgs( 2U, null );
		}

		#endregion

		#region LabelsAngle

		public static readonly DependencyProperty LabelsAngleProperty = DependencyProperty.Register(
			"LabelsAngle", typeof( double ), typeof( AxisBase ), new PropertyMetadata( 0D, OnLabelsAngleChanged ) );

		internal static void OnLabelsAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			double cSetTo = (double)e.NewValue;
			if( ins.m_dLabelsAngle == cSetTo ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_dLabelsAngle = cSetTo;
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region LabelsColor

		public static readonly DependencyProperty LabelsColorProperty = DependencyProperty.Register(
			"LabelsColor", typeof( Color ), typeof( AxisBase ), new PropertyMetadata( DefaultColors.srgjk, OnLabelsColorChanged ) );

		/// <summary>
		/// Goes through SetLabelsColorInternal, so the render color follows the new UI color.
		/// </summary>
		internal static void OnLabelsColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			Color cf = (Color)e.NewValue;
			if( ins.m_labelsFontColorUI == cf ) return;
			ins.SetLabelsColorInternal( cf );
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region LogLabelsType

		public static readonly DependencyProperty LogLabelsTypeProperty = DependencyProperty.Register(
			"LogLabelsType", typeof( LogLabelsType ), typeof( AxisBase ), new PropertyMetadata( Arction.Wpf.ChartingMVVM.LogLabelsType.Regular, OnLogLabelsTypeChanged ) );

		internal static void OnLogLabelsTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			AxisBase ins = (AxisBase)obj;
			LogLabelsType cSetTo = (LogLabelsType)e.NewValue;
			if( ins.m_logLabelsType == cSetTo ) return;
			ins.m_fLabelNewSize = 0;
			ins.m_logLabelsType = cSetTo;
			ins.ckvgs( 0U, null );
		}

		#endregion

		#region INTERNAL METHODS

		/// <summary>
		/// The validators also return false for values of the wrong type. WPF throws an
		/// ArgumentException for a rejected value before any coercion or change callback runs.
		/// </summary>
		private static bool IsPositiveDouble( object value )
		{
			if( value is double )
			{
				double yert = ((double)value);
				return 0 < yert;
			}
			return false;
		}
		
		private static bool IsDoubleAtLeastOne( object value )
		{
			if( value is double )
			{
				double yert = ((double)value);
				return 1 <= yert;
			}
			return false;
		}
		
		private static bool IsNonNegativeDouble( object value )
		{
			if( value is double )
			{
				double yert = ((double)value);
				return 0 <= yert;
			}
			return false;
		}
		
		internal static bool ValidateNonNegativeDouble( object value )
		{
			if( value is double )
			{
				double yert = ((double)value);
				return 0 <= yert;
			}
			return false;
		}
		
		private static bool IsPositiveInt( object value )
		{
			if( value is int )
			{
				int yert = ((int)value);
				return 0 < yert;
			}
			return false;
		}
		
		/// <summary>
		/// Accepts 1..31 whatever the month; CoerceDay then narrows the value to the actual month
		/// length.
		/// </summary>
		private static bool IsValidDay( object value )
		{
			if( value is int )
			{
				int yert = ((int)value);
				return 1 <= yert && yert <= 31;
			}
			return false;
		}
		
		private static bool IsValidMonth( object value )
		{
			if( value is int )
			{
				int yert = ((int)value);
				return 1 <= yert && yert <= 12;
			}
			return false;
		}

		private static bool IsNonNegativeInt(object value)
		{
			if( value is int )
			{
				int yert = ((int)value);
				return 0 <= yert;
			}
			return false;
		}

		/// <summary>
		/// Bases of 1 or below become 1.1. The validator accepts 1, and this turns it into 1.1.
		/// </summary>
		internal static object CoerceLogBase( DependencyObject obj, object value )
		{
			double yert = ((double)value);
			if( 1.0 < yert )
			{
				return yert;
			}
			
			return 1.1;
		}

		/// <summary>
		/// A negative value becomes 0.
		/// </summary>
		internal static object CoerceNonNegativeDouble( DependencyObject obj, object value )
		{
			double yert = ((double)value);
			if( 0 <= yert )
			{
				return yert;
			}
			return 0D;
		}

		internal static object CoerceNonNegativeDoubleToZero(DependencyObject obj, object value)
		{
			double yert = ((double)value);
			if( 0 <= yert )
			{
				return yert;
			}
			return 0;
		}

		/// <summary>
		/// A MajorDiv of 0 or below becomes 0.0001, so dividing the range by it stays finite.
		/// </summary>
		internal static object CoerceMajorDiv( DependencyObject obj, object value )
		{
			double yert = ((double)value);
			if( yert <= 0 )
			{
				return 0.0001;
			}
			return yert;
		}

		/// <summary>
		/// Division counts are kept at least 1, so range / count stays finite.
		/// </summary>
		internal static object CoerceMajorDivCount( DependencyObject obj, object value )
		{
			int yert = ((int)value);
			if( yert < 1 )
			{
				return 1;
			}
			return yert;
		}

		internal static object CoerceMinorDivCount( DependencyObject obj, object value )
		{
			int yert = ((int)value);
			if( yert < 1 )
			{
				return 1;
			}
			return yert;
		}

		/// <summary>
		/// The date parts are clamped one at a time. The day is clamped to the days of the origin
		/// month.
		/// </summary>
		internal static object CoerceDay( DependencyObject obj, object value )
		{
			// With a non-leap February as the stored origin month, a day of 31 becomes 28.
			int yert = ((int)value);
			int days = DateTime.DaysInMonth( ((AxisBase)obj).m_iDateOriginYears, ((AxisBase)obj).m_iDateOriginMonths );
			if( yert < 1 )
			{
				return 1;
			}

			if( days < yert )
			{
				return days;
			}
			return yert;
		}

		internal static object CoerceMonth( DependencyObject obj, object value )
		{
			int yert = ((int)value);
			if( yert < 1 )
			{
				return 1;
			}

			if( 12 < yert )
			{
				return 12;
			}
			return yert;
		}

		/// <summary>
		/// Years below 1 become 1, the first year DateTime supports.
		/// </summary>
		internal static object CoerceYear( DependencyObject obj, object value )
		{
			int yert = ((int)value);
			if( yert < 1 )
			{
				return 1;
			}
			return yert;
		}

		/// <summary>
		/// Run Coerce on Maximum and Minimum Properties
		/// </summary>
		internal void dcfhr()
		{
			// Minimum is written first, so it is coerced against the stored maximum; the maximum
			// is then coerced against the possibly adjusted minimum.
			this.SetCurrentValue(MinimumProperty, m_dMinimum);
			this.SetCurrentValue(MaximumProperty, m_dMaximum);
		}

        #endregion

        #endregion

        #endregion
    }
}
