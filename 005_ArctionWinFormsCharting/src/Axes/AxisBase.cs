/*
 * Holds the scale state that X, Y and 3D axes share: the value range, a linear or logarithmic
 * mapping, division spacing, label formatting, the date origin, custom ticks, grids and tick
 * styles. Property setters clamp their input, keep Minimum below Maximum and recompute derived
 * values such as the division step or the log bounds. They then send change flags up through
 * xvryd, and range setters also raise RangeChanged. Drawing code takes tick positions from
 * GenerateDivisions, GenerateLogDivisions or GetTickValues, a format from GetLengthStringAndStep,
 * and the label text from FormatAxisValue, which tries custom ticks first, then log notation, then
 * the value type. Time values are seconds counted from a date origin, so the origin fields and
 * m_lDateOriginTicks must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views.View2D;
using System.ComponentModel;
using System.Drawing;
using Arction.Drawing2D;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using ArctionExceptions;
using System.Globalization;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Axes
{
	/// <summary>
	/// Base class for X- and Y-axes.
	/// </summary>
	[Serializable]
	[Description( "Base class for X- and Y-axes." )]
	public class AxisBase : HighlightingItemBase, IDDContainer
	{
		/// <summary>
		/// Minimum value range (maximum - minimum).
		/// </summary>
		[Description( "Minimum value range (maximum - minimum)." )]
		protected const double cdMinRange = 1E-300;
		/// <summary>
		/// Sample text that the LabelsFont setter measures to get m_iLabelHeight for axes other
		/// than AxisY.
		/// </summary>
		const string csLabelsTestString = "paTu";

		/// <summary>
		/// Double variable inaccuracy tolerance.
		/// </summary>
		[Description( "Double variable inaccuracy tolerance." )]
		protected const double m_cdDIT = 1E-301;

		internal const double d_dLabelTicksGapDefault2D = 5.0;

		/// <summary>
		/// A DateTime tick is 100 nanoseconds, so 1E+07 ticks make one second; time axis values are
		/// seconds counted from the date origin.
		/// </summary>
		private const double m_dTicksPerSecondScaler = 1E+07;

		#region Methods

		/// <summary>
		/// Called when deserialized.
		/// </summary>
		/// <param name="context"></param>
		[OnDeserialized]
		protected void OnDeserialized( StreamingContext context )
		{
			// Fields marked NonSerialized come back with type defaults and without their
			// initializers, so each one that matters is set again here. The log bounds get fixed
			// placeholder values and are not taken from the restored range. The origin ticks, the
			// shared font and both runtime colors are rebuilt from the serialized origin fields,
			// m_labelsFontRef and the UI colors, which are already restored when this callback
			// runs.
			m_bRaiseRangeChanged = true;
			m_bClampLogZero = true;
			m_iLabelHeight = 10;
			m_lengthStringCoords1 = new RectangleRD();
			m_lengthStringCoords2 = new RectangleRD();
			m_dLogMaximum = 1.0 * 10.0;
			m_dLogMinimum = 1.0 * 1.0;
			m_lDateOriginTicks = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks;
			m_labelsFont = m_labelsFontRef.xcxgb();
			//update UI colors
			SetAxisColorInternal(m_axisColorUI);
			SetLabelsColorInternal(m_labelsFontColorUI);
			m_customTicksSorted = new List< CustomAxisTick >();
			m_customTicksForLabels = new List< CustomAxisTick >();
			m_customTicksForGrid = new List< CustomAxisTick >();
		}

		[NonSerialized]
		internal double[] m_majorDivValues;
		[NonSerialized]
		internal double[] m_minorDivValues;
	
		[NonSerialized]
		internal int m_iLabelHeight = 10;
		[NonSerialized]
		internal string m_strLengthString;
		[NonSerialized]
		internal string m_strMinorLengthString;
	
		/// <summary>
		/// Logarithms of Minimum and Maximum in m_dLogBase; the Minimum, Maximum, ScaleType and
		/// LogBase setters and SetRange keep them current while the scale is logarithmic.
		/// </summary>
		[NonSerialized]
		internal double m_dLogMaximum = 1.0 * 10.0;
		[NonSerialized]
		internal double m_dLogMinimum = 1.0 * 1.0;
		/// <summary>
		/// Tick count seen by the last ylogk pass; when the count of CustomTicks differs from it,
		/// ylogk attaches every tick to this axis again.
		/// </summary>
		[NonSerialized]
		private int m_iCustomTicksCountPrev;
		/// <summary>
		/// Set when a custom tick reports a change or InvalidateCustomTicks runs; SortCustomTicks
		/// clears it after rebuilding the sorted lists.
		/// </summary>
		[NonSerialized]
		internal bool m_bCustomTicksDirty;
		/// <summary>
		/// Lists derived from m_customTicksSorted by SortCustomTicks; FormatAxisValue searches
		/// m_customTicksForLabels when custom ticks replace the automatic labels.
		/// </summary>
		[NonSerialized]
		internal List< CustomAxisTick > m_customTicksForLabels = new List< CustomAxisTick >();
		[NonSerialized]
		internal List< CustomAxisTick > m_customTicksForGrid = new List< CustomAxisTick >();
		[NonSerialized]
		internal IList< CustomAxisTick > m_customTicksSorted = new List< CustomAxisTick >();
		[NonSerialized]
		internal RectangleRD m_lengthStringCoords1;
		[NonSerialized]
		internal RectangleRD m_lengthStringCoords2;

		/// <summary>
		/// Fields without NonSerialized, here and below, are the saved state of the axis; the
		/// NonSerialized ones are rebuilt in OnDeserialized or by the setters.
		/// </summary>
		internal bool m_bCustomTicksEnabled;
		internal double m_dMinimum;
		internal ScaleType m_scaleType;
		internal bool m_bEndPointLabelsVisible;
		internal bool m_bPreferEndPointLabelsOverNearbyMajorTick;
		internal AxisTickStyle m_majorTickStyle;
		internal AxisTickStyle m_minorTickStyle;
		internal GridOptions m_majorGrid;
		internal GridOptions m_minorGrid;
		internal double m_dLabelsAngle;
		internal LogLabelsType m_logLabelsType;
		internal Color m_axisColorUI;
		internal Color m_labelsFontColorUI;

		/// <summary>
		/// Ticks of the origin date, the zero point for DateTimeToAxisValue and
		/// AxisValueToDateTime; UpdateDateOrigin recomputes it whenever the origin day, month or
		/// year changes.
		/// </summary>
		[NonSerialized]
		internal long m_lDateOriginTicks;
		/// <summary>
		/// Set to 0 by every setter here that can change label text, spacing or range.
		/// </summary>
		[NonSerialized]
		internal float m_fLabelsSizeCache;
		/// <summary>
		/// The Minimum and Maximum setters record the applied bound in the Last fields;
		/// RaiseRangeChanged copies the range into both the Last and Prev pairs when a handler
		/// moved it.
		/// </summary>
		[NonSerialized]
		internal double m_dLastMinimum;
		[NonSerialized]
		internal double m_dLastMaximum;
		[NonSerialized]
		internal double m_dPrevMinimum;
		[NonSerialized]
		internal double m_dPrevMaximum;
		/// <summary>
		/// Format chosen most recently for labels; GetLengthStringAndStep, FormatAxisValue and
		/// FormatValueLabelByEvent overwrite it, and GetLabelsFormat returns it.
		/// </summary>
		[NonSerialized]
		internal string m_strLabelsFormat;
		[NonSerialized]
		internal bool m_bLabelsSizeUpdated;
		[NonSerialized]
		private RangeChangedEventHandler m_rangeChangedHandler;
		[NonSerialized]
		private FormatValueLabelEventHandler m_formatValueLabelHandler;

		/// <summary>
		/// Unsorted list exposed through CustomTicks; ylogk and InvalidateCustomTicks rebuild the
		/// sorted lists from it.
		/// </summary>
		internal List< CustomAxisTick > m_listCustomAxisTicks;
		[NonSerialized]
		internal SharedFont m_labelsFont;
		/// <summary>
		/// Only this Font is serialized; m_labelsFont is derived from it in OnDeserialized and in
		/// the LabelsFont setter.
		/// </summary>
		internal Font m_labelsFontRef;

		internal bool m_bDivisionReduction = true;
		internal double m_dMaximum = 10.0;
		/// <summary>
		/// Smallest value the log scale accepts; Minimum, ScaleType and SetRange raise Minimum to
		/// it, and ToLogValue raises smaller inputs to it while m_bClampLogZero is set.
		/// </summary>
		internal double m_dZeroLogClamp = 1E-50;
		internal double m_dLogBase = 10.0;
		internal bool m_bAutoDivSpacing = true;
		internal double m_dAutoDivSpacePercent = 50.0;
		internal bool m_bAutoFormatLabels = true;
		internal double m_dAxisThickness = 3.0;
		internal double m_dLabelTickGap = 5.0;
		internal bool m_bLabelsVisible = true;
		internal int m_iEndPointMajorTickThreshold = -1;
		internal double m_dMajorDivMagnitude = 1.0;
		internal int m_iGridDivCount = 5;
		internal int m_iMinorDivCount = 5;
		internal AxisValueType m_valueType = AxisValueType.Number;
		internal string m_strLabelsNumberFormat = "0.0";
		internal string m_strLabelsTimeFormat = "HH:mm:ss";
		/// <summary>
		/// The three origin parts must form a valid date, because UpdateDateOrigin and several
		/// other methods build a DateTime from them.
		/// </summary>
		internal int m_iDateOriginDay = 1;
		internal int m_iDateOriginMonths = 1;
		internal int m_iDateOriginYears = 2010;
		internal bool m_bKeepDivCount = true;
		[NonSerialized]
		internal ColorRD m_axisColor = ColorRD.Black;
		[NonSerialized]
		internal ColorRD m_labelsColor = ExtensionsClass.xcxbf( DefaultColors.AxisLabels );
		/// <summary>
		/// SetRange clears this while it applies Maximum, so that RaiseRangeChanged stays silent
		/// until the single notification at the end.
		/// </summary>
		[NonSerialized]
		internal bool m_bRaiseRangeChanged = true;
		[NonSerialized]
		internal bool m_bClampLogZero = true;

		/// <summary>
		/// Runs no setup; fonts, tick styles, grids and the custom tick list stay null until
		/// Construct runs or deserialization supplies them.
		/// </summary>
		internal AxisBase()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Parent node.</param>
		protected AxisBase( IChartNode owner ) : base( owner )
		{
		}

		/// <summary>
		/// Creates default fonts, tick styles, grids and colors.
		/// </summary>
		protected virtual void Construct()
		{
			// Order matters here: CreateMinorTickStyle reads the color of the major tick style,
			// and CreateMinorGrid reads the color of the minor tick style. With a major tick alpha
			// of 255, for example, the minor tick gets 255 / 2 = 127 and the minor grid 127 / 4 =
			// 31.
			CreateLabelsFont();
			CreateMajorTickStyle();
			CreateMinorTickStyle();
			CreateMajorGrid();
			CreateMinorGrid();
			UpdateDateOrigin();
			// The runtime colors pass through the Internal setters so that the serialized UI color
			// and the unserialized rendering color of each pair agree.
			SetAxisColorInternal( ExtensionsClass.xcxbi( m_axisColor ) );
			SetLabelsColorInternal( ExtensionsClass.xcxbi( m_labelsColor ) );
			m_listCustomAxisTicks = new List< CustomAxisTick >();
		}

		/// <summary>
		/// Keeps the serialized UI color and the runtime ColorRD in step; OnDeserialized depends on
		/// this to rebuild m_labelsColor from m_labelsFontColorUI.
		/// </summary>
		private void SetLabelsColorInternal( Color color )
		{
			m_labelsFontColorUI = color;
			m_labelsColor = ExtensionsClass.xcxbf( m_labelsFontColorUI );
		}

		/// <summary>
		/// Releases resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// The font, the tick styles and the grids are released only on explicit disposal, but
			// the references are dropped in both cases, so a disposed axis holds none of them.
			if ( disposing )
			{
				if ( m_labelsFontRef != null )
					m_labelsFontRef.Dispose();
				if ( m_listCustomAxisTicks != null )
					ExtensionsClass.xcxdm< CustomAxisTick >( m_listCustomAxisTicks );
				if ( m_customTicksSorted != null )
				{
					// The label and grid lists are cleared under the check for
					// m_customTicksSorted; the field initializers, OnDeserialized and Dispose
					// handle all three lists together.
					m_customTicksSorted.Clear();
					m_customTicksForGrid.Clear();
					m_customTicksForLabels.Clear();
				}
				if ( m_majorGrid != null )
					m_majorGrid.Dispose();
				if ( m_majorTickStyle != null )
					m_majorTickStyle.Dispose();
				if ( m_minorGrid != null )
					m_minorGrid.Dispose();
				if ( m_minorTickStyle != null )
					m_minorTickStyle.Dispose();
			}

			m_majorDivValues = null;
			m_minorDivValues = null;
			m_listCustomAxisTicks = null;
			m_customTicksSorted = null;
			m_customTicksForGrid = null;
			m_customTicksForLabels = null;
			m_majorGrid = null;
			m_majorTickStyle = null;
			m_minorGrid = null;
			m_minorTickStyle = null;
			m_labelsFontRef = null;
			m_labelsFont = null;

			base.Dispose( disposing );
		}

		/// <summary>
		/// Widens a zero-length range by moving either the maximum up or the minimum down.
		/// </summary>
		internal static void ExpandZeroRange( ref double minimum, ref double maximum, bool expandMaximum )
		{
			// The step starts twelve decades below the magnitude of minimum: small enough to
			// barely move the bound, large enough to show up in a double. Minimum 10 gives
			// exponent 1 and step 1E-11, so with expandMaximum false the range becomes 10 - 1E-11
			// to 10. While the moved bound still equals the other one, the step grows tenfold
			// until the counter runs out.
			double exponent = Math.Log10( Math.Abs( minimum ) );
			double step = Math.Pow( 10, exponent - 12 );
			int attempts = 16;

			if ( expandMaximum )
			{
				maximum = minimum + step;
				while ( minimum == maximum && 0 <= attempts )
				{
					step *= 10;
					maximum = minimum + step;
					attempts--;
				}
			}
			else
			{
				minimum = maximum - step;
				while ( minimum == maximum && 0 <= attempts )
				{
					step *= 10;
					minimum = maximum - step;
					attempts--;
				}
			}

			// When the counter is spent, the moving bound jumps to the extreme double value. A
			// minimum of 0 ends here: Log10(0) is negative infinity, the step is 0, and
			// multiplying it never helps.
			if ( attempts <= 0 )
			{
				if ( expandMaximum )
					maximum = double.MaxValue;
				else
					minimum = double.MinValue;
			}
		}

		/// <summary>
		/// Creates the default labels font.
		/// </summary>
		protected virtual void CreateLabelsFont()
		{
			// Builds the shared default font and derives m_labelsFontRef from it through xcxgd
			// with this axis; the LabelsFont setter and Dispose work on m_labelsFontRef, so both
			// fields are set together.
			m_labelsFont = eexeb.gknja( eexea.rdajs );
			m_labelsFontRef = ExtensionsClass.xcxgd( m_labelsFont, this );
		}

		/// <summary>
		/// Creates the default major tick style.
		/// </summary>
		protected virtual void CreateMajorTickStyle()
		{
			// Major ticks are 8 long and minor ticks 6; wxpnd receives both the UI color field and
			// the runtime color field of the style, so the two start from the same color.
			m_majorTickStyle = new AxisTickStyle( (IChartNode)this );
			m_majorTickStyle.m_iLineLength = 8;
			ChartTools.wxpnd( ref m_majorTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_majorTickStyle.qqfef );
			m_majorTickStyle.m_enumAlignment = Alignment.Near;
		}

		/// <summary>
		/// Creates the default minor tick style.
		/// </summary>
		protected virtual void CreateMinorTickStyle()
		{
			m_minorTickStyle = new AxisTickStyle( (IChartNode)this );
			m_minorTickStyle.m_iLineLength = 6;
			// The minor tick color is the major tick color with its alpha halved, so
			// CreateMajorTickStyle must already have run.
			Color color = ExtensionsClass.xcxbi( new ColorRD( (byte)( m_majorTickStyle.qqfef.A / 2 ), m_majorTickStyle.qqfef.R, m_majorTickStyle.qqfef.G, m_majorTickStyle.qqfef.B ) );
			ChartTools.wxpnd( ref m_minorTickStyle.m_colorUI, color, ref m_minorTickStyle.qqfef );
			m_minorTickStyle.m_enumAlignment = Alignment.Near;
		}

		/// <summary>
		/// Creates the default major grid.
		/// </summary>
		protected virtual void CreateMajorGrid()
		{
			m_majorGrid = new GridOptions( (IChartNode)this );
			// The major grid color is its own default color with the alpha quartered; an alpha of
			// 255 becomes 63.
			Color color = ExtensionsClass.xcxbi( new ColorRD( (byte)( m_majorGrid.qqfef.A / 4 ), m_majorGrid.qqfef.R, m_majorGrid.qqfef.G, m_majorGrid.qqfef.B ) );
			ChartTools.wxpnd( ref m_majorGrid.m_colorUI, color, ref m_majorGrid.qqfef );
			m_majorGrid.m_enumPattern = LinePattern.Dot;
			m_majorGrid.m_iPatternScale = 2;
			m_majorGrid.m_bVisible = true;
		}

		/// <summary>
		/// Creates the default minor grid.
		/// </summary>
		protected virtual void CreateMinorGrid()
		{
			// The minor grid copies the minor tick color with alpha quartered and starts hidden,
			// while the major grid starts visible.
			m_minorGrid = new GridOptions( (IChartNode)this );
			Color color = ExtensionsClass.xcxbi( new ColorRD( (byte)( m_minorTickStyle.qqfef.A / 4 ), m_minorTickStyle.qqfef.R, m_minorTickStyle.qqfef.G, m_minorTickStyle.qqfef.B ) );
			ChartTools.wxpnd( ref m_minorGrid.m_colorUI, color, ref m_minorGrid.qqfef );
			m_minorGrid.m_enumPattern = LinePattern.Dot;
			m_minorGrid.m_iPatternScale = 1;
			m_minorGrid.m_bVisible = false;
		}

		/// <summary>
		/// The new style is given to ylogk with this axis, as ylogk does for each child; a null
		/// style is stored without further work.
		/// </summary>
		private void SetMajorTickStyleInternal( AxisTickStyle style )
		{
			m_majorTickStyle = style;
			if ( m_majorTickStyle != null )
				m_majorTickStyle.ylogk( this );
		}

		private void SetMinorTickStyleInternal( AxisTickStyle style )
		{
			m_minorTickStyle = style;
			if ( m_minorTickStyle != null )
				m_minorTickStyle.ylogk( this );
		}

		/// <summary>
		/// Swapping a grid also resets m_fLabelsSizeCache, which swapping a tick style does not.
		/// </summary>
		private void SetMajorGridInternal( GridOptions grid )
		{
			m_majorGrid = grid;
			m_fLabelsSizeCache = 0;
			if ( m_majorGrid != null )
				m_majorGrid.ylogk( this );
		}

		private void SetMinorGridInternal( GridOptions grid )
		{
			m_minorGrid = grid;
			m_fLabelsSizeCache = 0;
			if ( m_minorGrid != null )
				m_minorGrid.ylogk( this );
		}

		private void SetAxisColorInternal( Color color )
		{
			m_axisColorUI = color;
			m_axisColor = ExtensionsClass.xcxbf( m_axisColorUI );
		}

		/// <summary>
		/// Adds the flag bit for the kind of axis, 128 for AxisX and AxisY and 2048 for Axis3DBase,
		/// and sends it through xvryd; any other type sends nothing. For AxisX, bMinimumIncreased
		/// also triggers mhwpx after the notification.
		/// </summary>
		private void NotifyRangeChange( uint flags, bool bMinimumIncreased = false )
		{
			if ( this is AxisX )
			{
				flags |= 128;
				xvryd( this, this, flags, "" );
				if ( bMinimumIncreased )
					( (AxisX)this ).mhwpx();
			}
			else if ( this is AxisY )
			{
				flags |= 128;
				xvryd( this, this, flags, "" );
			}
			else if ( this is Axis3DBase )
			{
				flags |= 2048;
				xvryd( this, this, flags, "" );
			}
		}

		private void OnRangeChanged( bool bMinimumIncreased = false )
		{
			// Sends one notification carrying both 131072 and 32768, then raises RangeChanged. The
			// render frame count is read before and after the event. If a frame exists and the
			// handler produced none, a second notification follows with 131072, plus 32768 only
			// when a handler set CancelRendering.
			uint flags = 131072;
			NotifyRangeChange( flags | 32768, bMinimumIncreased );

			uint frameBefore = ( qqfed != null && qqfed.m_rd != null ) ? (uint)qqfed.m_rd.FrameCount : 0;
			bool bCancelRendering = false;
			RaiseRangeChanged( ref bCancelRendering );
			uint frameAfter = ( qqfed != null && qqfed.m_rd != null ) ? (uint)qqfed.m_rd.FrameCount : 0;

			if ( 0 < frameAfter && frameBefore == frameAfter )
			{
				if ( bCancelRendering )
					flags |= 32768;
				NotifyRangeChange( flags, bMinimumIncreased );
			}
		}

		#region Properties

		/// <summary>
		/// Division reduction. Reduce divisions when Automatic division spacing is not set, and divisions get too close to each other.
		/// </summary>
		[Description( "Division reduction. Reduce divisions when Automatic division spacing is not set, and divisions get too close to each other." )]
		[DefaultValue( true )]
		public bool DivisionReduction
		{
			get
			{
				return m_bDivisionReduction;
			}
			set
			{
				m_bDivisionReduction = value;
				// Flags of 0 pass the change up without the extra bits that the range, visibility,
				// thickness and font setters add.
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Custom axis ticks.
		/// </summary>
		[Description( "Custom axis ticks." )]
		public List< CustomAxisTick > CustomTicks
		{
			get
			{
				return m_listCustomAxisTicks;
			}
			set
			{
				// The list is stored by reference and not copied; each non-null tick gets ylogk
				// with this axis, and a null list is accepted. The sorted lists are rebuilt later
				// by ylogk or InvalidateCustomTicks.
				m_listCustomAxisTicks = value;
				m_fLabelsSizeCache = 0;
				if ( m_listCustomAxisTicks != null )
					foreach ( CustomAxisTick ticks in m_listCustomAxisTicks )
					{
						if ( ticks != null )
							ticks.ylogk( this );
					}
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Custom ticks on/off. Uses the ticks defined in CustomTicks property.
		/// </summary>
		[Description( "Custom ticks on/off. Uses the ticks defined in CustomTicks property." )]
		[DefaultValue( false )]
		public bool CustomTicksEnabled
		{
			get
			{
				return m_bCustomTicksEnabled;
			}
			set
			{
				m_bCustomTicksEnabled = value;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Range in string format.
		/// </summary>
		[Description( "Range in string format." )]
		[DefaultValue( "2011-01-01T00:00:00.0000000-00:00;2011-01-01T00:00:10.0000000-00:00" )]
		public string DateTimeRange
		{
			get
			{
				return GetDateTimeRangeString();
			}
			set
			{
				SetDateTimeRangeString( value );
			}
		}

		/// <summary>
		/// Minimum axis value.
		/// </summary>
		[Description( "Minimum axis value." )]
		[DefaultValue( typeof( DateTime ), "2011-01-01T00:00:00.0000000" )]
		public DateTime MinimumDateTime
		{
			get
			{
				return AxisValueToDateTime( m_dMinimum );
			}
			set
			{
				// A date earlier than the origin moves the origin to that date's calendar day,
				// dropping the time of day, so the new Minimum is not negative. A value at 18:00
				// on the day before the origin moves the origin back one day and gives Minimum
				// 64800 seconds.
				DateTime dateMinimum = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay );
				if ( value < dateMinimum )
				{
					m_iDateOriginYears = value.Year;
					m_iDateOriginMonths = value.Month;
					m_iDateOriginDay = value.Day;
					UpdateDateOrigin();
				}
				SetMinimum( DateTimeToAxisValue( value ) );
			}
		}

		/// <summary>
		/// Maximum axis value.
		/// </summary>
		[Description( "Maximum axis value." )]
		[DefaultValue( typeof( DateTime ), "2011-01-01T00:00:10.0000000" )]
		public DateTime MaximumDateTime
		{
			get
			{
				return AxisValueToDateTime( m_dMaximum );
			}
			set
			{
				// Unlike the minimum setter, this one never moves the origin, so a date before the
				// origin yields a negative value, which the Maximum setter then keeps above
				// Minimum.
				SetMaximum( DateTimeToAxisValue( value ) );
			}
		}

		/// <summary>
		/// Minimum axis value.
		/// </summary>
		[Description("Minimum axis value.")]
		[DefaultValue(typeof(double), "0")]
		public double Minimum
		{
			get
			{
				return m_dMinimum;
			}
			set
			{
				// Non-finite input is replaced first: negative infinity by double.MinValue,
				// positive infinity by double.MaxValue, and NaN by 0.
				m_fLabelsSizeCache = 0;

				if ( double.IsNegativeInfinity( value ) )
					value = double.MinValue;
				else if ( double.IsPositiveInfinity( value ) )
					value = double.MaxValue;
				else if ( double.IsNaN( value ) )
					value = 0;

				double oldMinimum = m_dMinimum;

				// Keeps Minimum at least cdMinRange below Maximum. At ordinary magnitudes that
				// offset is lost in double arithmetic: Maximum 10 and value 12 give 10 - 1E-300 ==
				// 10. The equality check further down then widens the range with ExpandZeroRange
				// to 10 - 1E-11 up to 10.
				if( value <= m_dMaximum - cdMinRange )
					m_dMinimum = value;
				else
					m_dMinimum = m_dMaximum - cdMinRange;

				if ( double.IsNegativeInfinity( m_dMinimum ) )
					m_dMinimum = double.MinValue;
				if ( double.IsPositiveInfinity( m_dMinimum ) )
					m_dMinimum = double.MaxValue;
				// If Maximum - Minimum overflows, as it does for double.MinValue to
				// double.MaxValue, both bounds are halved so that the span fits in a double.
				if ( double.IsInfinity( m_dMaximum - m_dMinimum ) )
				{
					m_dMinimum /= 2;
					m_dMaximum /= 2;
				}
				
				// On a log scale Minimum cannot go below m_dZeroLogClamp, and the cached log
				// minimum is refreshed after any widening.
				if  (m_scaleType == ScaleType.Logarithmic )
				{
					if ( m_dMinimum <= m_dZeroLogClamp )
					{
						m_dMinimum = m_dZeroLogClamp;
					}
					if ( m_dMinimum == m_dMaximum )
					{
						ExpandZeroRange( ref m_dMinimum, ref m_dMaximum, false );
					}
					m_dLogMinimum = ToLogValue( m_dMinimum );
				}
				else
				{
					if ( m_dMinimum == m_dMaximum )
					{
						ExpandZeroRange( ref m_dMinimum, ref m_dMaximum, false );
					}
				}
				
				// With KeepDivCount the number of divisions stays and their size follows the
				// range; otherwise the size stays and the count follows. Range 0 to 10 with 5
				// divisions gives MajorDiv 2; with KeepDivCount off, MajorDiv 2 over 0 to 7 gives
				// (int)3.5 = 3 divisions.
				if ( m_bKeepDivCount )
				{
					m_dMajorDivMagnitude = ( m_dMaximum - m_dMinimum ) / m_iGridDivCount;
				}
				else
				{
					m_iGridDivCount = (int)( ( m_dMaximum - m_dMinimum ) / m_dMajorDivMagnitude );
				}

				m_dLastMinimum = m_dMinimum;
				
				// The minimum-increased flag compares the old Minimum with the requested value,
				// not with the clamped result.
				OnRangeChanged( oldMinimum < value );
			}
		}
		
		/// <summary>
		/// Maximum axis value.
		/// </summary>
		[Description("Maximum axis value.")]
		[DefaultValue(typeof(double), "10")]
		public double Maximum
		{
			get
			{
				return m_dMaximum;
			}
			set
			{
				m_fLabelsSizeCache = 0;

				// Compared against the raw argument before any sanitizing; only this flag decides
				// at the end whether a notification is sent.
				bool maxChanged = m_dMaximum != value;

				if ( double.IsNegativeInfinity( value ) )
					value = double.MinValue;
				else if ( double.IsPositiveInfinity( value ) )
					value = double.MaxValue;
				else if ( double.IsNaN( value ) )
					value = 0;
				
				// Mirrors the Minimum setter: Maximum stays at least cdMinRange above Minimum, and
				// when that offset vanishes in rounding, ExpandZeroRange raises Maximum instead.
				if( value >= m_dMinimum + cdMinRange )
					m_dMaximum = value;
				else
					m_dMaximum = m_dMinimum + cdMinRange;

				if ( double.IsNegativeInfinity( m_dMaximum ) )
					m_dMaximum = double.MinValue;
				if ( double.IsPositiveInfinity( m_dMaximum ) )
					m_dMaximum = double.MaxValue;
				if ( double.IsInfinity( m_dMaximum - m_dMinimum ) )
				{
					m_dMinimum /= 2;
					m_dMaximum /= 2;
				}
				

				if ( m_scaleType == ScaleType.Logarithmic )
				{
					// Maximum must stay above the clamp on a log scale, so anything below
					// m_dZeroLogClamp + cdMinRange is raised to that value.
					if  (m_dMaximum < m_dZeroLogClamp + cdMinRange )
					{
						m_dMaximum = m_dZeroLogClamp + cdMinRange;
					}
					if ( m_dMinimum == m_dMaximum )
					{
						ExpandZeroRange( ref m_dMinimum, ref m_dMaximum, true );
					}
					m_dLogMaximum = ToLogValue( m_dMaximum );
				}
				else
				{
					if ( m_dMinimum == m_dMaximum )
					{
						ExpandZeroRange( ref m_dMinimum, ref m_dMaximum, true );
					}
				}
				
				if ( m_bKeepDivCount )
				{
					m_dMajorDivMagnitude = ( m_dMaximum - m_dMinimum ) / m_iGridDivCount;
				}
				else
				{
					m_iGridDivCount = (int)( ( m_dMaximum - m_dMinimum ) / m_dMajorDivMagnitude );
				}

				m_dLastMaximum = m_dMaximum;

				// Unlike the Minimum setter, this setter raises RangeChanged itself, and only when
				// xcxeb(qqfed, false) holds. SetRange clears m_bRaiseRangeChanged around its call
				// so that this raise stays silent there. A handler that sets CancelRendering adds
				// 32768 to the flags.
				bool bClearZoomPanHistory = false;
				if ( ExtensionsClass.xcxeb( qqfed, false ) )
					RaiseRangeChanged( ref bClearZoomPanHistory );

				uint flags = 0;
				if ( bClearZoomPanHistory )
					flags |= 32768;
				// The flag bits follow the axis kind as in NotifyRangeChange, and 131072 is added
				// for every kind. AxisX also calls mhwpx when the requested value lies above
				// Minimum.
				if ( maxChanged )
				{
					if ( this is AxisX )
					{
						flags |= 128;
						flags |= 131072;
						xvryd( this, this, flags, "" );

						if ( value > m_dMinimum )
							( (AxisX)this ).mhwpx();
					}
					else if ( this is AxisY )
					{
						flags |= 128;
						flags |= 131072;
						xvryd( this, this, flags, "" );
					}
					else if ( this is Axis3DBase )
					{
						flags |= 2048;
						flags |= 131072;
						xvryd( this, this, flags, "" );
					}

				}
			}
		}

		/// <summary>
		/// Values below this limit will get this limit value when logarithmic presentation is used. This is needed to handle 0 and values below that.
		/// </summary>
		[Description("Values below this limit will get this limit value when logarithmic presentation is used. This is needed to handle 0 and values below that.")]
		[DefaultValue(typeof(double), "1E-50")]
		public double LogZeroClamp
		{
			get
			{
				return m_dZeroLogClamp;
			}
			set
			{
				// Zero and negative clamps are refused because the logarithm is undefined there;
				// the old value stays, and an information message is posted when xcxeb(qqfed,
				// false) holds. A new clamp does not move Minimum until a range or ScaleType
				// setter runs.
				if (value <= 0)
				{
					if (ExtensionsClass.xcxeb(qqfed, false))
						qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "m_dZeroLogClamp value must be greater than 0!", "");
				}
				else
				{
					m_dZeroLogClamp = value;
				}
			}
		}

		/// <summary>
		/// Axis scale type.
		/// </summary>
		[Description("Axis scale type.")]
		[DefaultValue(typeof(ScaleType), "Linear")]
		public ScaleType ScaleType
		{
			get
			{
				return m_scaleType;
			}
			set
			{
				m_fLabelsSizeCache = 0;

				// AxisX refuses a logarithmic scale while scrolling, and any non-linear scale when
				// mhwpp reports true; the exception is thrown before anything changes.
				if (this is AxisX)
				{
					if (((AxisX)this).m_enumScrollMode != XAxisScrollMode.None &&
						value == ScaleType.Logarithmic)
					{
						throw new Exception("Logarithmic X-axis is not supported when ScrollMode is not no-scrolling!");
					}
					if (value != ScaleType.Linear)
					{
						if (((AxisX)this).mhwpp())
						{
							throw new Exception("Logarithmic scale cannot be applied to X-axis if some series in XY has one point close to X=0!");
						}

					}
				}
				
				m_scaleType = value;

				// Switching to log turns off the aspect ratio of the XY view's zoom, raises
				// Minimum to the clamp and computes both log bounds. Switching back to linear
				// keeps the raised Minimum.
				if ( m_scaleType == ScaleType.Logarithmic )
				{
					//disable zooming aspectratio
					if ( qqfed != null && qqfed.m_viewXY != null
						&& qqfed.m_viewXY.m_zoomPanOptions != null
						&& qqfed.m_viewXY.m_zoomPanOptions.m_aspectRatio != null )
						qqfed.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;

					if ( m_dMinimum <= m_dZeroLogClamp )
					{
						m_dMinimum = m_dZeroLogClamp;
					}

					m_dLogMinimum = ToLogValue( m_dMinimum );
					m_dLogMaximum = ToLogValue( m_dMaximum );
				}

				if ( this is AxisX )
				{
					xvryd( this, this, 131072 | 128, "" );
				}
				else if ( this is AxisY )
				{
					xvryd( this, this, 131072 | 128, "" );
				}
				else if ( this is Axis3DBase )
				{
					xvryd( this, this, 131072 | 2048, "" );
				}
			}
		}

		/// <summary>
		/// Logarithmic base. Applies only when ScaleType is set to Logarithmic.
		/// </summary>
		[Description("Logarithmic base. Applies only when ScaleType is set to Logarithmic.")]
		[DefaultValue(typeof(double), "10")]
		public double LogBase
		{
			get
			{
				return m_dLogBase;
			}

			set
			{
				// Bases at or below 1 become 1.1: a logarithm with base 1 is undefined, and bases
				// below 1 would turn the scale around.
				if ( value <= 1 )
				{
					value = 1.1;
				}

				m_dLogBase = value;
				m_fLabelsSizeCache = 0;

				if ( m_scaleType == ScaleType.Logarithmic )
				{ 
					m_dLogMaximum = ToLogValue( m_dMaximum );
					m_dLogMinimum = ToLogValue( m_dMinimum );
				}

				if ( this is AxisX )
				{
					xvryd( this, this, 131072 | 128, "" );
				}
				else if ( this is AxisY )
				{
					xvryd( this, this, 131072 | 128, "" );
				}
				else if ( this is Axis3DBase )
				{
					xvryd( this, this, 131072 | 2048, "" );
				}
			}
		}

		/// <summary>
		/// Defines if axis is visible or not.
		/// </summary>
		[Description("Defines if axis is visible or not.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				xvryd( this, this, 2, "" );
			}
		}

		/// <summary>
		/// Automatic division spacing.
		/// </summary>
		[Description("Automatic division spacing.")]
		[DefaultValue(true)]
		public bool AutoDivSpacing
		{
			get
			{
				return m_bAutoDivSpacing;
			}
			set
			{
				m_bAutoDivSpacing = value;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Labels gap in percents of their height when AutoDivSpacing is enabled.
		/// </summary>
		[Description("Labels gap in percents of their height when AutoDivSpacing is enabled.")]
		[DefaultValue(typeof(double), "50")]
		public double AutoDivSeparationPercent
		{
			get
			{
				return m_dAutoDivSpacePercent;
			}
			set
			{
				m_dAutoDivSpacePercent = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Automatically determines number of decimals or time format.
		/// </summary>
		[Description("Automatically determines number of decimals or time format.")]
		[DefaultValue(true)]
		public bool AutoFormatLabels
		{
			get
			{
				return m_bAutoFormatLabels;
			}
			set
			{
				m_bAutoFormatLabels = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Axis line color.
		/// </summary>
		[Description("Axis line color.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color AxisColor
		{
			get
			{
				return m_axisColorUI;
			}
			set
			{
				SetAxisColorInternal( value );
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Thickness of the axis line.
		/// </summary>
		[Description("Thickness of the axis line.")]
		[DefaultValue(typeof(double), "3")]
		public double AxisThickness
		{
			get
			{
				return m_dAxisThickness;
			}
			set
			{
				// Negative thickness is raised to 0; flag bit 2 is sent as for the Visible setter.
				if ( value < 0 )
					value = 0;

				m_dAxisThickness = value;
				xvryd( this, this, 2, "" );
			}
		}

		/// <summary>
		/// Defines if labels are visible or not.
		/// </summary>
		[Description("Defines if labels are visible or not.")]
		[DefaultValue(true)]
		public bool LabelsVisible
		{
			get
			{
				return m_bLabelsVisible;
			}
			set
			{
				m_bLabelsVisible = value;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Major division ticks style.
		/// </summary>
		[Description("Major division ticks style.")]
		public AxisTickStyle MajorDivTickStyle
		{
			get
			{
				return m_majorTickStyle;
			}
			set
			{
				SetMajorTickStyleInternal( value );
				xvryd( this, this, 2, "" );
			}
		}

		/// <summary>
		/// Minor division ticks style.
		/// </summary>
		[Description("Minor division ticks style.")]
		public AxisTickStyle MinorDivTickStyle
		{
			get
			{
				return m_minorTickStyle;
			}
			set
			{
				SetMinorTickStyleInternal( value );
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Major tick interval (units / division).
		/// </summary>
		[Description("Major tick interval (units / division).")]
		[DefaultValue(typeof(double), "1")]
		public double MajorDiv
		{
			get
			{
				return m_dMajorDivMagnitude;
			}
			set
			{
				// Steps of 0 or less become 0.0001. With KeepDivCount the range is scaled by the
				// ratio of the new step to the old one, so the count stays the same: step 2 to 4
				// turns 0 to 10 into 0 to 20.
				if ( value <= 0 )
					value = 0.0001;

				double previousMajorDivMagnitude = m_dMajorDivMagnitude;
				m_dMajorDivMagnitude = value;

				m_fLabelsSizeCache = 0;

				if ( m_bKeepDivCount )
				{
					//scale range
					m_dMaximum = ( m_dMajorDivMagnitude / previousMajorDivMagnitude ) * m_dMaximum;
					// Maximum is written directly and Minimum through SetMinimum, whose setter
					// recomputes the step as 20 / 5 = 4 and sends the notification.
					SetMinimum( ( m_dMajorDivMagnitude / previousMajorDivMagnitude ) * m_dMinimum );
					//no need to call xvryd, because setting range calls reset aleady
				}
				else
				{
					// Here the count follows the step: range 10 with step 3 gives (int)3.33 = 3
					// divisions.
					m_iGridDivCount = (int)( ( m_dMaximum - m_dMinimum ) / m_dMajorDivMagnitude );
					xvryd( this, this, 0, "" );
				}
			}
		}

		/// <summary>
		/// Major division count.
		/// </summary>
		[Description("Major division count.")]
		[DefaultValue(5)]
		public int MajorDivCount
		{
			get
			{
				return m_iGridDivCount;
			}
			set
			{
				// Counts of 0 or less are ignored; otherwise the step comes from the current
				// range, so 0 to 10 with count 4 gives a MajorDiv of 2.5.
				if ( value > 0 )
				{
					m_fLabelsSizeCache = 0;

					m_iGridDivCount = value;

					double nOfTicks = m_iGridDivCount;
					m_dMajorDivMagnitude = ( m_dMaximum - m_dMinimum ) / nOfTicks;

					xvryd( this, this, 0, "" );
				}
			}
		}

		/// <summary>
		/// Minor division count.
		/// </summary>
		[Description("Minor division count.")]
		[DefaultValue(5)]
		public int MinorDivCount
		{
			get
			{
				return m_iMinorDivCount;
			}
			set
			{
				if ( value > 0 )
				{
					m_iMinorDivCount = value;
					xvryd( this, this, 0, "" );
				}
			}
		}

		/// <summary>
		/// Value type: time, numeric or coordinates.
		/// </summary>
		[Description("Value type: time, numeric or coordinates.")]
		[DefaultValue(typeof(AxisValueType), "Number")]
		public AxisValueType ValueType
		{
			get
			{
				return m_valueType;
			}
			set
			{
				m_valueType = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Labels number format when ValueType is Number.
		/// </summary>
		[Description("Labels number format when ValueType is Number.")]
		[DefaultValue(typeof(string), "0.0")]
		public string LabelsNumberFormat
		{
			get
			{
				return m_strLabelsNumberFormat;
			}
			set
			{
				m_strLabelsNumberFormat = value;
				m_fLabelsSizeCache = 0; 
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Labels number format when ValueType is Time.
		/// </summary>
		[Description("Labels number format when ValueType is Time.")]
		[DefaultValue(typeof(string), "HH:mm:ss")]
		public string LabelsTimeFormat
		{
			get
			{
				return m_strLabelsTimeFormat;
			}
			set
			{
				m_strLabelsTimeFormat = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Date origin day. Keep this as close as possible to your actual first date.
		/// </summary>
		[Description("Date origin day. Keep this as close as possible to your actual first date.")]
		[DefaultValue(1)]
		public int DateOriginDay
		{
			get
			{
				return m_iDateOriginDay;
			}
			set
			{
				// The day is clamped to the days of the origin month and the month to 1..12 before
				// the origin ticks are worked out again.
				if ( value < 1 )
					value = 1;
				else if ( value > DateTime.DaysInMonth( m_iDateOriginYears, m_iDateOriginMonths ) )
					value = DateTime.DaysInMonth( m_iDateOriginYears, m_iDateOriginMonths );
				
				m_iDateOriginDay = value;
				UpdateDateOrigin();
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Date origin month. Keep this as close as possible to your actual first date.
		/// </summary>
		[Description("Date origin month. Keep this as close as possible to your actual first date.")]
		[DefaultValue(1)]
		public int DateOriginMonth
		{
			get
			{
				return m_iDateOriginMonths;
			}
			set
			{
				// The month is held to 1 to 12 before UpdateDateOrigin builds the origin date from
				// day, month and year.
				if ( value < 1 )
					value = 1;
				else if ( value > 12 )
					value = 12;

				m_iDateOriginMonths = value;
				UpdateDateOrigin();
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Date origin year. Keep this as close as possible to your actual first date.
		/// </summary>
		[Description("Date origin year. Keep this as close as possible to your actual first date.")]
		[DefaultValue(2010)]
		public int DateOriginYear
		{
			get
			{
				return m_iDateOriginYears;
			}
			set
			{
				// Years below 1 are raised to 1 before the origin is rebuilt.
				if ( value < 1 )
					value = 1;
			
				m_iDateOriginYears = value;
				UpdateDateOrigin();
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Keeps division count instead of division magnitude, when axis min or max is changed.
		/// </summary>
		[Description("Keeps division count instead of division magnitude, when axis min or max is changed.")]
		[DefaultValue(true)]
		public bool KeepDivCountOnRangeChange
		{
			get
			{
				return m_bKeepDivCount;
			}
			set
			{
				// The label cache is reset only when the flag actually changes; turning
				// KeepDivCount on for an XY axis also switches off m_bMouseDragSnapToDiv.
				if ( m_bKeepDivCount != value )
				{
					m_fLabelsSizeCache = 0;
				}

				m_bKeepDivCount = value;
				if ( m_bKeepDivCount && this is AxisXYBase)
				{
					( (AxisXYBase)this ).m_bMouseDragSnapToDiv = false;	
				}
				xvryd( this, this, 0, "" );
			}
		}
		
		/// <summary>
		/// Grid at major divisions.
		/// </summary>
		[Description("Grid at major divisions.")]
		public GridOptions MajorGrid
		{
			get
			{
				return m_majorGrid;
			}
			set
			{
				SetMajorGridInternal( value );
				xvryd( this, this, 0, "" );
			}
		}
		
		/// <summary>
		/// Grid at minor divisions.
		/// </summary>
		[Description("Grid at minor divisions.")]
		public GridOptions MinorGrid
		{
			get
			{
				return m_minorGrid;
			}
			set
			{
				SetMinorGridInternal( value );
				xvryd( this, this, 0, "" );
			}
		}

        /// <summary>
        /// Labels font.
        /// </summary>
        [Description("Labels font.")]
        public Font LabelsFont
        {
            get
            {
                return m_labelsFontRef;
            }
            set
            {
                // The old Font is disposed when a different object replaces it, so a font handed
                // to this axis earlier must not be used again. The shared font is rebuilt from the
                // new Font.
                if( m_labelsFontRef != null && m_labelsFontRef != value )
                    m_labelsFontRef.Dispose();

                m_labelsFontRef = value;
                m_labelsFont = m_labelsFontRef.xcxgb();
                m_fLabelsSizeCache = 0;

                // The label height is measured again only when xcxeb(qqfed, false) holds and
                // qqfed.dsvcm is set: AxisY asks egjfc, and other axes measure csLabelsTestString.
                // A missing shared font is recreated first.
                if ( ExtensionsClass.xcxeb( qqfed, false ) && qqfed.dsvcm != null )
                {
                    if ( m_labelsFont == null )
                        CreateLabelsFont();
                    if ( this is AxisY )
                        m_iLabelHeight = ( this as AxisY ).egjfc(true);
                    else
                        m_iLabelHeight = (int)qqfed.dsvcm( csLabelsTestString, m_labelsFont ).Height;
                }

                xvryd( this, this, 2, "" );
            }
        }

		/// <summary>
		/// Labels rotation angle, in degrees.
		/// </summary>
		[Description("Labels rotation angle, in degrees.")]
		[DefaultValue(typeof(double), "0")]
		public double LabelsAngle
		{
			get
			{
				return m_dLabelsAngle;
			}
			set
			{
				m_dLabelsAngle = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Labels color.
		/// </summary>
		[Description("Labels color.")]
		[DefaultValue(typeof(Color), "White")]
		public Color LabelsColor
		{
			get
			{
				return m_labelsFontColorUI;
			}
			set
			{
				SetLabelsColorInternal( value );
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Logarithmic axis labels special formatting type.
		/// </summary>
		[Description("Logarithmic axis labels special formatting type.")]
		[DefaultValue(typeof(LogLabelsType), "Regular")]
		public LogLabelsType LogLabelsType
		{
			get
			{
				return m_logLabelsType;
			}
			set
			{
				m_logLabelsType = value;
				m_fLabelsSizeCache = 0;
				xvryd( this, this, 0, "" );
			}
		}

		#endregion
		internal static double LogOfZero = -1.0E+300;

		/// <summary>
		/// The delegate to use for handlers that receive the FormatValueLabel event.
		/// </summary>
		[Description( "The delegate to use for handlers that receive the FormatValueLabel event." )]
		public delegate string FormatValueLabelEventHandler( object sender, FormatValueLabelEventArgs e );

		/// <summary>
		/// The delegate to use for handlers that receive the RangeChanged event.
		/// </summary>
		[Description( "The delegate to use for handlers that receive the RangeChanged event." )]
		public delegate void RangeChangedEventHandler( object sender, RangeChangedEventArgs e );

		#region Methods

		/// <summary>
		/// Event to format axis tick value to custom string.
		/// </summary>
		[Description( "Event to format axis tick value to custom string." )]
		public event FormatValueLabelEventHandler FormatValueLabel
		{
			add
			{
				// Lock-free subscription: the current delegate is read, combined with the new
				// handler, and stored with CompareExchange only if the field still holds what was
				// read; otherwise the loop retries with the newer value.
				FormatValueLabelEventHandler formatValueLabelEventHandler = m_formatValueLabelHandler;
				FormatValueLabelEventHandler formatValueLabelEventHandler1;
				do
				{
					formatValueLabelEventHandler1 = formatValueLabelEventHandler;
					FormatValueLabelEventHandler handler1 = (FormatValueLabelEventHandler)Delegate.Combine( formatValueLabelEventHandler1, value );
					formatValueLabelEventHandler = System.Threading.Interlocked.CompareExchange<FormatValueLabelEventHandler>( ref m_formatValueLabelHandler, handler1, formatValueLabelEventHandler1 );
				} while ( (object)formatValueLabelEventHandler != (object)formatValueLabelEventHandler1 );
			}
			remove
			{
				// Removal uses the same compare-and-retry loop with Delegate.Remove, so concurrent
				// add and remove calls do not lose each other's changes.
				FormatValueLabelEventHandler formatValueLabelEventHandler = m_formatValueLabelHandler;
				FormatValueLabelEventHandler formatValueLabelEventHandler1;
				do
				{
					formatValueLabelEventHandler1 = formatValueLabelEventHandler;
					FormatValueLabelEventHandler handler2 = (FormatValueLabelEventHandler)Delegate.Remove( formatValueLabelEventHandler1, value );
					formatValueLabelEventHandler = System.Threading.Interlocked.CompareExchange<FormatValueLabelEventHandler>( ref m_formatValueLabelHandler, handler2, formatValueLabelEventHandler1 );
				} while ( (object)formatValueLabelEventHandler != (object)formatValueLabelEventHandler1 );
			}
		}

		/// <summary>
		/// Range has changed (Minimum and/or Maximum value).
		/// </summary>
		[Description( "Range has changed (Minimum and/or Maximum value)." )]
		public event RangeChangedEventHandler RangeChanged
		{
			add
			{
				RangeChangedEventHandler rangeChangedEventHandler = m_rangeChangedHandler;
				RangeChangedEventHandler rangeChangedEventHandler1;
				do
				{
					rangeChangedEventHandler1 = rangeChangedEventHandler;
					RangeChangedEventHandler handler1 = (RangeChangedEventHandler)Delegate.Combine( rangeChangedEventHandler1, value );
					rangeChangedEventHandler = System.Threading.Interlocked.CompareExchange<RangeChangedEventHandler>( ref m_rangeChangedHandler, handler1, rangeChangedEventHandler1 );
				} while ( (object)rangeChangedEventHandler != (object)rangeChangedEventHandler1 );
			}
			remove
			{
				RangeChangedEventHandler rangeChangedEventHandler = m_rangeChangedHandler;
				RangeChangedEventHandler rangeChangedEventHandler1;
				do
				{
					rangeChangedEventHandler1 = rangeChangedEventHandler;
					RangeChangedEventHandler handler2 = (RangeChangedEventHandler)Delegate.Remove( rangeChangedEventHandler1, value );
					rangeChangedEventHandler = System.Threading.Interlocked.CompareExchange<RangeChangedEventHandler>( ref m_rangeChangedHandler, handler2, rangeChangedEventHandler1 );
				} while ( (object)rangeChangedEventHandler != (object)rangeChangedEventHandler1 );
			}
		}

		internal virtual void FreeDrawData()
		{
		}

		/// <summary>
		/// Explicit interface forwarding, so that callers holding an IDDContainer reach the
		/// overridable internal FreeDrawData.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// Changes from children are handled before they are passed on: a tick style adds flag bit
		/// 2, a custom tick marks the sorted lists dirty, and all three child kinds free draw data.
		/// The call then goes up with this axis as the source, so the parent sees the axis rather
		/// than the child.
		/// </summary>
		internal override void xvryd( object source, object sender, uint flags, string propertyName )
		{
			if ( source is AxisTickStyle )
			{
				flags |= 2;
				FreeDrawData();
			}
			if ( source is CustomAxisTick )
			{
				m_bCustomTicksDirty = true;
				FreeDrawData();
			}
			if ( source is GridOptions )
			{
				FreeDrawData();
			}

			base.xvryd( this, sender, flags, propertyName );
		}

		/// <summary>
		/// Attaches this axis as owner to its styles and grids, and to the custom ticks only when
		/// their count has changed since the last pass. Adding a fourth tick to three, for example,
		/// makes all four get ylogk. If any child reports true, or the sorted list size no longer
		/// matches, the lists are sorted again and draw data is freed.
		/// </summary>
		internal override bool ylogk( IChartNodeInt owner )
		{
			bool ret = base.ylogk( owner );

			if ( m_majorTickStyle != null )
				ret |= m_majorTickStyle.ylogk( this );
			if ( m_minorTickStyle != null )
				ret |= m_minorTickStyle.ylogk( this );
			if ( m_majorGrid != null )
				ret |= m_majorGrid.ylogk( this );
			if ( m_minorGrid != null )
				ret |= m_minorGrid.ylogk( this );

			if ( m_listCustomAxisTicks != null && m_customTicksSorted != null )
			{
				if ( m_listCustomAxisTicks.Count != m_iCustomTicksCountPrev )
				{
					foreach ( CustomAxisTick tick in m_listCustomAxisTicks )
					{
						if ( tick != null )
							ret |= tick.ylogk( this );
					}
					m_iCustomTicksCountPrev = m_listCustomAxisTicks.Count;
				}

				if ( ret || m_listCustomAxisTicks.Count != m_customTicksSorted.Count )
				{
					SortCustomTicks();
					FreeDrawData();
				}
			}

			return ret;
		}

		/// <summary>
		/// Invalidates custom tick sorted list. Call this after custom axis ticks adding/removing has finished when "CustomTicksEnabled" property is true.
		/// </summary>
		public void InvalidateCustomTicks()
		{
			// Needed after ticks are added or removed in place: the list reference does not
			// change, so the CustomTicks setter never runs.
			m_bCustomTicksDirty = true;
			FreeDrawData();
			SortCustomTicks();
		}

		internal int FindCustomTickIndex( double value, IList< CustomAxisTick > ticks )
		{
			// Binary search for the last tick whose AxisValue is not above value; the rounded-up
			// midpoint keeps the range shrinking. With values 1, 3, 5 and 7 and value 4: mid 2
			// holds 5, so v2 becomes 1; mid 1 holds 3, so v1 becomes 1, and index 1 is returned. A
			// value below all ticks gives 0. The list must hold at least one tick.
			int v1 = 0;
			int v2 = ticks.Count - 1;
			while ( v1 != v2 )
			{
				int v0 = (int)Math.Ceiling( ( v1 + v2 ) / 2.0 );
				if ( value < ticks[ v0 ].AxisValue )
				{
					v2 = v0 - 1;
				}
				else
				{
					v1 = v0;
				}
			}
			return v1;
		}

		internal string GetDefaultFormatString()
		{
			// The map coordinate cases return the same tokens that FormatAxisValue stores in
			// m_strLabelsFormat for those types; time types take their patterns from the current
			// culture.
			switch ( m_valueType )
			{
				case AxisValueType.DateTime:
					return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
				case AxisValueType.MapCoordsDegMinSecNESW:
					return "gmsc";
				case AxisValueType.MapCoordsDegNESW:
					return "gc";
				case AxisValueType.MapCoordsDegPadMinSecNESW:
					return "gmsc";
				case AxisValueType.MapCoordsDegrees:
					return "gc";
				case AxisValueType.Time:
					return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
				case AxisValueType.Number:
				default:
					return "g";
			}
		}

		internal bool IsTimeValueType()
		{
			if ( ( m_valueType == AxisValueType.DateTime ) || ( m_valueType == AxisValueType.Time ) )
				return true;
			return false;
		}

		private string GetDateTimeRangeString()
		{
			// Each bound is printed in the invariant culture and parsed back before conversion.
			// The result is two round-trip ("o") date strings joined by ';', or, when conversion
			// or formatting throws, the two plain numbers joined the same way.
			string minimumString = m_dMinimum.ToString( CultureInfo.InvariantCulture );
			minimumString = minimumString.Replace( ',', '.' );
			string maximumString = m_dMaximum.ToString( CultureInfo.InvariantCulture ).Replace( ',', '.' );

			double min = double.Parse( minimumString, CultureInfo.InvariantCulture );
			double max = double.Parse( maximumString, CultureInfo.InvariantCulture );

			try
			{
				DateTime minDate = AxisValueToDateTime( min );
				DateTime maxDate = AxisValueToDateTime( max );
				return minDate.ToString( "o" ) + ";" + maxDate.ToString( "o" );
			}
			catch ( Exception )
			{
				return min.ToString( CultureInfo.InvariantCulture ) + ";" + max.ToString( CultureInfo.InvariantCulture );
			}
		}

		private void SetDateTimeRangeString( string range )
		{
			// Text without ';' is ignored. Parse errors, including a missing second part, are
			// swallowed and leave the range as it was. Parts are parsed in the current culture,
			// and an earlier minimum moves the origin as in SetDateTimeRange.
			if ( range.IndexOf( ';' ) < 0 )
				return;

			try
			{
				string[] dates = range.Split( new char[] { ';' } );
				DateTime min = DateTime.Parse( dates[0] );
				DateTime max = DateTime.Parse( dates[1] );

				DateTime dateMinimum = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay );
				if ( min < dateMinimum )
				{
					m_iDateOriginYears = min.Year;
					m_iDateOriginMonths = min.Month;
					m_iDateOriginDay = min.Day;
					UpdateDateOrigin();
				}

				double dMin = DateTimeToAxisValue( min );
				double dMax = DateTimeToAxisValue( max );

				SetRange( dMin, dMax );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Assign date/time minimum and maximum at once.
		/// </summary>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		public void SetDateTimeRange( DateTime minimum, DateTime maximum )
		{
			// The origin moves first so that the converted minimum is 0 or above; both dates are
			// then converted against the same origin, and SetRange orders and applies them.
			DateTime dateMinimum = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay );
			if ( minimum < dateMinimum )
			{
				m_iDateOriginYears = minimum.Year;
				m_iDateOriginMonths = minimum.Month;
				m_iDateOriginDay = minimum.Day;
				UpdateDateOrigin();
			}

			double dMin = DateTimeToAxisValue( minimum );
			double dMax = DateTimeToAxisValue( maximum );

			SetRange( dMin, dMax );
		}

		internal void RaiseRangeChanged( ref bool cancelRendering )
		{
			// The handler gets the current bounds and the incoming CancelRendering value, and the
			// flag is copied back to the caller. If the handler moved the range, the new bounds
			// become both the last and the previous values.
			if ( ExtensionsClass.xcxeb( qqfed, false ) && m_bRaiseRangeChanged && m_rangeChangedHandler != null )
			{
				double oldMinimum = m_dMinimum;
				double oldMaximum = m_dMaximum;

				RangeChangedEventArgs args = new RangeChangedEventArgs();
				args.Axis = this;
				args.CancelRendering = cancelRendering;
				args.NewMax = m_dMaximum;
				args.NewMin = m_dMinimum;
				m_rangeChangedHandler( this, args );
				cancelRendering = args.CancelRendering;

				if ( oldMinimum != m_dMinimum || oldMaximum != m_dMaximum )
				{
					m_dPrevMinimum = m_dLastMinimum = m_dMinimum;
					m_dPrevMaximum = m_dLastMaximum = m_dMaximum;
				}
			}
		}

		#region Range

		/// <summary>
		/// Assign Minimum and Maximum at once.
		/// </summary>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		public void SetRange( double minimum, double maximum )
		{
			// Arguments given in descending order are swapped. Equal values first get cdMinRange
			// added; when that addition is lost in rounding, ExpandZeroRange lowers the minimum
			// instead. SetRange(5, 5), for example, becomes about 5 - 5E-12 to 5.
			m_fLabelsSizeCache = 0;

			double oldMinimum = m_dMinimum;

			//order
			double min = minimum, max = maximum;
			if ( minimum > maximum )
			{
				min = maximum;
				max = minimum;
			}

			//range
			if ( min == max )
				max = min + cdMinRange;
			if ( min == max )
				ExpandZeroRange( ref min, ref max, false );

			//finalize range
			if ( double.IsNegativeInfinity( min ) )
				min = double.MinValue;
			else if ( double.IsPositiveInfinity( min ) )
				min = double.MaxValue;
			if ( double.IsPositiveInfinity( max ) )
				max = double.MaxValue;
			else if ( double.IsNegativeInfinity( max ) )
				max = double.MinValue;
			// An overflowing span is halved as in the setters, and the bounds are swapped again if
			// halving left them out of order.
			if ( double.IsInfinity( max - min ) )
			{
				max /= 2;
				min /= 2;
				//in case still happens
				if ( max < min )
				{
					double tmp = min;
					min = max;
					max = tmp;
				}
			}

			//anything to do?
			if ( min == m_dMinimum && max == m_dMaximum )
				return;

			//update
			double dRange = max - min;
			// A range equal to the current one returned above without any notification. Minimum is
			// written straight to the field, bypassing its setter and its event, and gets the log
			// clamp here.
			bool bMinimumChanged = m_dMinimum != min;
			m_dMinimum = min;
			if ( m_scaleType == ScaleType.Logarithmic )
			{
				if ( m_dMinimum <= m_dZeroLogClamp )
					m_dMinimum = m_dZeroLogClamp;
				m_dLogMinimum = ToLogValue( m_dMinimum );
			}
			bool bMaximumChanged = m_dMaximum != max;


			// m_bRaiseRangeChanged stays false until Maximum is applied, so the Maximum setter
			// cannot raise RangeChanged; the single raise happens in OnRangeChanged at the end.
			m_bRaiseRangeChanged = false;
			if ( this is AxisX )
			{
				AxisX thisX = this as AxisX;
				if ( thisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
				{
					//keep gap
					double gapSize = thisX.m_dScrollingGapPercents / 100.0 * dRange;
					// In scrolling mode a window that ends before the scroll position is shifted
					// so that it ends one gap past it and keeps its width. Width 10, a gap of 10
					// percent and scroll position 50 give 41 to 51. The series on this axis then
					// drop their draw data.
					if ( max < thisX.m_dScrollPos )
					{
						max = thisX.m_dScrollPos + gapSize;
						min = max - dRange;
						m_dMinimum = min;

						foreach ( SeriesBaseXY series in qqfed.m_viewXY.GetSeriesOfAxisX( thisX ) )
						{
							series.FreeDrawData( false );
						}
					}
				}
			}

			m_dLastMinimum = min;
			m_bRaiseRangeChanged = false;
			// Maximum goes through its setter, so it is clamped against the new Minimum and the
			// division step is recomputed.
			SetMaximum( max );
			m_bRaiseRangeChanged = true;

			if ( !bMinimumChanged && !bMaximumChanged )
				return;

			m_dLastMinimum = m_dMinimum;
			m_dLastMaximum = m_dMaximum;

			// RangeChanged is raised once here; the minimum-increased flag compares the old
			// Minimum with the final one.
			if ( bMinimumChanged | bMaximumChanged )
				OnRangeChanged( oldMinimum < m_dMinimum );
		}

		#endregion

		#region Helpers for setting data

		/// <summary>
		/// Sets maximum.
		/// </summary>
		/// <param name="dMax"></param>
		protected void SetMaximum( double dMax )
		{
			// Routing through the public setter applies all of its clamping, division and
			// notification rules.
			Maximum = dMax;
		}

		/// <summary>
		/// Sets minimum.
		/// </summary>
		/// <param name="dMin"></param>
		protected void SetMinimum( double dMin ) 
		{
			Minimum = dMin;
		}

		#endregion

		#region Dates

		/// <summary>
		/// Set axis origin time when ValueType = DateTime
		/// </summary>
		/// <param name="date"></param>
		public void SetDateOrigin( DateTime date )
		{
			// Only the calendar date is kept, not the time of day. Stored axis values are not
			// converted, so the same Minimum and Maximum now stand for other dates.
			m_iDateOriginDay = date.Day;
			m_iDateOriginMonths = date.Month;
			m_iDateOriginYears = date.Year;

			UpdateDateOrigin();

			xvryd( this, this, 0, "" );
		}

		private void UpdateDateOrigin()
		{
			m_fLabelsSizeCache = 0;
			// This is the only place in this class where m_lDateOriginTicks is recomputed outside
			// OnDeserialized, so every origin change must pass through it.
			m_lDateOriginTicks = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks;
		}

		/// <summary>
		/// Converts datetime to axis value.
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		public double DateTimeToAxisValue( DateTime dateTime )
		{
			// Seconds from the origin: a moment 1 minute 30 seconds after origin midnight is
			// 900000000 ticks later, and 900000000 / 1E+07 = 90.
			return ( dateTime.Ticks - m_lDateOriginTicks ) / m_dTicksPerSecondScaler;
		}

		/// <summary>
		/// Converts axis value to datetime.
		/// </summary>
		/// <param name="axisValue"></param>
		/// <returns></returns>
		public DateTime AxisValueToDateTime( double axisValue )
		{
			try
			{
				// Seconds are scaled back to ticks and the origin ticks added; a value that would
				// give negative ticks, or that makes the DateTime constructor throw, reaches the
				// fallback.
				long dd = (long)( axisValue * m_dTicksPerSecondScaler ) + m_lDateOriginTicks;
				if ( dd <= long.MaxValue && dd > -1 )
				{
					return new DateTime( (long)( (double)axisValue * m_dTicksPerSecondScaler ) + m_lDateOriginTicks );
				}
			}
			catch
			{
			}

			// The fallback returns DateTime.MinValue or DateTime.MaxValue instead of throwing, so
			// callers always get a date.
			double minVal = axisValue;
			if ( minVal < DateTime.MinValue.Ticks )
				return DateTime.MinValue;
			else
				return DateTime.MaxValue;
		}

		/// <summary>
		/// Calculates date/time string, with format and custom axis origin.
		/// </summary>
		/// <param name="valueAtAxis"></param>
		/// <param name="formatStringTime"></param>
		/// <returns></returns>
		public string TimeString( double valueAtAxis, string formatStringTime )
		{
			// Negative values are formatted by their magnitude and get a '-' prefix at the end. A
			// format with '.' after position 0 is split in two: the part before the dot formats
			// whole seconds as a date, and the fraction digits are built by hand.
			string timeString = "";
			//separator for s.##
			int index = formatStringTime.IndexOf( '.' );

			bool negative = valueAtAxis < 0;
			if ( negative )
			{
				valueAtAxis = -valueAtAxis;
			}
			if ( index > 0 )
			{
				//caclculate microsecond etc after seconds maunally
				string subSecondTimeFormat;
				// The digit count is the distance from the dot to the last 'f': in "HH:mm:ss.fff"
				// the dot is at 8 and the last 'f' at 11, which gives 3.
				string mainTimeFormat;
				//count the fractional time format count (after dot separator)
				int fractalDigitsCount = formatStringTime.LastIndexOf( 'f' ) - index;

				//cut the string before dot after seconds to use .NET functions for it, for example "HH:mm:ss" from "HH:mm:ss.##"
				mainTimeFormat = formatStringTime.Substring( 0, index );
				double seconds = 0;
				// With more than one digit, half a unit of the next digit is added before
				// truncating: 3661.9996 with 3 digits becomes 3662 whole seconds, matching the
				// fraction that then rounds to 000.
				if ( 1 < fractalDigitsCount )
					seconds = (int)( valueAtAxis + 5 / Math.Pow( 10, fractalDigitsCount + 1 ) );
				else
					seconds = (int)valueAtAxis;

				//lets use seconds only from valueAtAxis to not get TimeSpan.FromTicks() exception with too big values
				System.TimeSpan ts = TimeSpan.FromSeconds( seconds );

				// For DateTime axes the origin ticks are added, so the clock part reads as a date;
				// Time axes count from DateTime's zero.
				DateTime dt = new DateTime( ts.Ticks );
				if ( m_valueType == AxisValueType.DateTime )
					dt += TimeSpan.FromTicks( new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks );

				timeString = dt.ToString( mainTimeFormat );

				//then just substract seconds so that can calculate fractional part
				double valueAtAxisUpdated = ( valueAtAxis % 1 );

				// The fraction is formatted as "0." followed by one zero per digit, and the digits
				// after "0." are taken: 0.25 with 3 digits gives "0.250", then "250".
				subSecondTimeFormat = "0.";
				for ( int i = 0; i < fractalDigitsCount; i++ )
				{
					subSecondTimeFormat += "0";
				}

				//use substring from 0. = "2", combine to 0.5
				timeString += valueAtAxisUpdated.ToString( subSecondTimeFormat ).Substring( 2, fractalDigitsCount );
			}
			else
			{
				TimeSpan minValue = TimeSpan.MinValue;
				// Without a fraction the whole value becomes a TimeSpan. Values beyond the
				// TimeSpan or DateTime limits, including DateTime values past the maximum once the
				// origin is added, are printed as plain numbers with "G".
				if ( minValue.TotalSeconds <= valueAtAxis && valueAtAxis <= TimeSpan.MaxValue.TotalSeconds )
				{
					TimeSpan tmpTs = TimeSpan.FromSeconds( valueAtAxis );
					long ticks = tmpTs.Ticks;

					if ( ticks <= DateTime.MaxValue.Ticks )
					{

						DateTime dtToUse = new DateTime( tmpTs.Ticks );

						//datetime specified drawing would absolutely required this to be used
						if ( m_valueType == AxisValueType.DateTime )
						{
							ticks = new DateTime( m_iDateOriginYears, m_iDateOriginMonths, m_iDateOriginDay ).Ticks + dtToUse.Ticks;

							if ( ticks <= DateTime.MaxValue.Ticks )
							{
								dtToUse = new DateTime( ticks );
								timeString = dtToUse.ToString( formatStringTime );
							}
							else
							{
								timeString = ( valueAtAxis ).ToString( "G" );
							}
						}
						else
						{
							timeString = dtToUse.ToString( formatStringTime );
						}
					}
					else
					{
						timeString = ( valueAtAxis ).ToString( "G" );
					}
				}
				else
				{
					timeString = ( valueAtAxis ).ToString( "G" );
				}
			}


			if ( negative )
			{
				return "-" + timeString;
			}



			return timeString;
		}
		#endregion

		/// <summary>
		/// Generates integer divisions within a given range.
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="axisLength"></param>
		internal double[] GenerateDivisions( double minValue, double maxValue, float axisLength )
		{
			int length = 1;

			// Step and count come from CalculateDivisionStep; the two extra slots cover the first
			// and the last grid line.
			double step = CalculateDivisionStep( minValue, maxValue, axisLength, out length );
			length += 2;
			//plus for first and last grid line


			//too small amount of divisions
			if ( length < 1 )
				return null;

			// The first division is the first multiple of step not below minValue: 0.5 with step 2
			// gives 2, and -3 with step 2 gives -3 - (-1) = -2.
			double min = 0;
			//first div value
			if ( minValue % step == 0 )
				min = minValue;
			else if ( minValue > 0 )
				min = minValue + step - ( minValue % step );
			else if ( minValue < 0 )
				min = minValue - ( minValue % step );

			double[] ret = null;
			try
			{
				ret = new double[ length ];

				// Values past maxValue are counted out and the array is cut to those inside the
				// range; fewer than two inside fall back to min and min + step, so there is still
				// a pair to draw.
				int countInMinMaxRange = 0;
				for ( int i = 0; i < length; i++ )
				{
					ret[ i ] = min + i * step;
					//calc ticks inside range
					if ( ret[ i ] <= maxValue )
						countInMinMaxRange++;
				}

				//no ticks inside range
				if ( countInMinMaxRange < 2 )
				{
					ret = new double[ 2 ];
					ret[ 0 ] = min;
					ret[ 1 ] = min + step;
				}
				else if ( length != countInMinMaxRange )
				{
					//resize array
					Array.Resize( ref ret, countInMinMaxRange );
				}
			}
			catch
			{
			}

			return ret;
		}



		/// <summary>
		/// Generate logarithmically spaced divisions. Applicable for logarithmic axes only.
		/// </summary>
		/// <returns></returns>
		internal double[] GenerateLogDivisions()
		{
			//max 1000 tickts
			int iTickCount = (int)( Math.Round( m_dLogMaximum ) - Math.Round( m_dLogMinimum ) ) + 2;
			// One slot per decade of the rounded log bounds plus two, capped at 1000: base 10 with
			// range 3 to 2000 gives 3 - 0 + 2 = 5 slots.
			if ( iTickCount < 0 || iTickCount > 1000 )
				iTickCount = 1000;

			double[] ticks = new double[ iTickCount ];

			double minExp = 1;
			//step1 - find smallest exp
			if ( m_dMinimum > 1 )
			{
				// Walks up from the base to the first power not below Minimum, so 3 gives 10; the
				// loop stops early if multiplying no longer changes the value.
				minExp = m_dLogBase;
				double temp = minExp;
				while ( minExp < m_dMinimum )
				{
					minExp *= m_dLogBase;
					if ( minExp == temp )
					{
						minExp = temp;
						break;
					}

					temp = minExp;
				}
			}
			else if ( m_dMinimum < 1 )
			{
				// Walks down from the base to the first power not above Minimum, so 0.003 gives
				// 0.001; a Minimum of exactly 1 keeps the start value 1.
				minExp = m_dLogBase;
				double temp = minExp;
				while ( minExp > m_dMinimum )
				{
					minExp /= m_dLogBase;
					double.TryParse( minExp.ToString(), out minExp );

					if ( minExp == temp )
					{
						minExp = temp;
						break;
					}
					temp = minExp;
				}
			}
			//step2 - generate divisions
			int iTickCountActual = 0;

			//first at least 1 tick
			double minTickValue = minExp;

			// Each power is kept only if it lies inside the range: for 3 to 2000 the powers 10,
			// 100 and 1000 survive, and the array is cut to those 3. minExp is rebuilt from its
			// default string form before each check.
			for ( int i = 0; i < iTickCount; i++ )
			{
				double.TryParse( minExp.ToString(), out minExp );
				if ( minExp >= m_dMinimum && minExp <= m_dMaximum )
				{
					ticks[ iTickCountActual++ ] = minExp;
				}
				minExp *= m_dLogBase;
			}

			//one or no ticks whitin range, return min and max
			if ( iTickCountActual == 0 )
			{
				// With no power inside the range, the two powers around Minimum are returned, so a
				// log axis still gets two divisions to draw.
				ticks = new double[ 2 ];
				if ( m_dMinimum > 1 )
				{
					ticks[ 0 ] = minTickValue;
					ticks[ 1 ] = minTickValue * m_dLogBase;
				}
				else if ( m_dMinimum < 1 )
				{
					ticks[ 0 ] = minTickValue / m_dLogBase;
					ticks[ 1 ] = minTickValue;
				}
			}
			else if ( iTickCount != iTickCountActual )
			{
				//re-adjust to actual count
				System.Array.Resize( ref ticks, iTickCountActual );
			}

			return ticks;
		}
		/// <summary>
		/// Calculates integer division that fits inside values given as parameters.
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="height"></param>
		/// <param name="tickCount"></param>
		/// <returns></returns>
		internal double CalculateDivisionStep( double minValue, double maxValue, float height, out int tickCount )
		{
			// ticksMaxCount is how many labels fit along the axis, maximumTicks how many steps of
			// MajorDiv fit in the range. Height 200 and label height 10 give 20; range 0 to 100
			// with MajorDiv 1 gives 100.
			int ticksMaxCount = (int)( (double)height / m_iLabelHeight );
			int maximumTicks;
			double actualTickCount;
			double divStep = ( maxValue - minValue ) / m_dMajorDivMagnitude;
			if ( divStep > int.MaxValue )
			{
				maximumTicks = int.MaxValue;
			}
			else
			{
				maximumTicks = (int)divStep;
			}
			//too small amount of divisions
			if ( ticksMaxCount < 2 )
			{
				// When fewer than two labels fit, the whole range becomes a single step.
				actualTickCount = maxValue - minValue;
			}
			else if ( ticksMaxCount >= maximumTicks )
			{
				actualTickCount = m_dMajorDivMagnitude;
			}
			else
			{
				if ( m_bDivisionReduction )
				{
					//determine division based on how many labels can fit within max range
					double initialTick = ( maxValue - minValue ) / ticksMaxCount;
					// Division reduction rounds the even share up to the next multiple of
					// MajorDiv: 100 / 20 = 5, and 5 - 0 + 1 = 6, so the step is 6.
					actualTickCount = initialTick - initialTick % m_dMajorDivMagnitude + m_dMajorDivMagnitude;
				}
				else
				{
					// Without reduction the user's step stays, unless there are more steps than
					// pixels; then each pixel gets one step of range / height, and a warning is
					// posted when custom ticks are off.
					actualTickCount = m_dMajorDivMagnitude;
					ticksMaxCount = maximumTicks;
					if ( height < ticksMaxCount )
					{
						ticksMaxCount = (int)height;
						actualTickCount = ( maxValue - minValue ) / height;

						//If DivisionReduction is set to false and the values of axis must be reduced in order to fit into axis length, this warning is generated.
						if ( qqfed != null && m_bCustomTicksEnabled == false )
							qqfed.khrnr( MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "DivisionReduction is set to false and some data values do not fit within the axis range. To correct the problem, consider the following properties: DivisionReduction, AutoDivSpacing, LabelsAngle, AxisThickness.", null );
					}
				}
			}

			// The step is made positive and at least m_cdDIT, so callers never divide by 0.
			actualTickCount = Math.Max( Math.Abs( actualTickCount ), m_cdDIT );

			tickCount = Math.Min( maximumTicks, ticksMaxCount );

			// The count is the smaller of the two limits, plus one when maxValue lands on a step
			// multiple within tolerance; 100 % 6 = 4, so the count stays 20.
			if ( maxValue % actualTickCount < m_cdDIT )
				tickCount++;

			return actualTickCount;
		}

		internal double ToLogValue( double value )
		{
			// With clamping on, values below the clamp, 0 and negatives included, are raised to it
			// before Math.Log; 0 in base 10 with the default clamp gives -50.
			if ( value < this.m_dZeroLogClamp && m_bClampLogZero )
				value = this.m_dZeroLogClamp;
			return Math.Log( value, this.m_dLogBase );
		}

		internal double[] GetTickValues( double range, double minValue, double maxValue, out string lengthString )
		{
			// The step and the format come from GetLengthStringAndStep for the given range;
			// non-finite steps become double.MaxValue so the count stays finite.
			double tickInterval = 1;
			lengthString = "2";

			GetLengthStringAndStep( range, ref lengthString, ref tickInterval );

			if ( double.IsNaN( tickInterval ) || double.IsInfinity( tickInterval ) )
				tickInterval = double.MaxValue;
			// Count is the span divided by the step plus two: step 5 over 1 to 12 gives (int)2.2 +
			// 2 = 4.
			int tickCount = (int)( ( maxValue - minValue ) / tickInterval ) + 2;
			if ( tickCount < 1 )
			{
				lengthString = "3";
				if ( double.IsNaN( minValue ) )
					return new double[ 1 ];
				else if ( double.IsNegativeInfinity( minValue ) )
					return new double[] { double.MinValue };
				else if ( double.IsPositiveInfinity( minValue ) )
					return new double[] { double.MaxValue };
				else
					return new double[] { minValue };
			}

			// The first tick is the first step multiple not below minValue: 1 with step 5 gives 5.
			double firstTick = 0;
			if ( minValue % tickInterval == 0 )
			{
				firstTick = minValue;
			}
			else if ( minValue > 0 )
			{
				firstTick = minValue + tickInterval - ( minValue % tickInterval );
			}
			else if ( minValue < 0 )
			{
				firstTick = minValue - ( minValue % tickInterval );
			}

			// A NaN first tick, as for a NaN minValue, gives a single value, as does a count below
			// 1 above.
			if ( double.IsNaN( firstTick ) )
			{
				lengthString = "3";
				if ( double.IsNaN( minValue ) )
					return new double[ 1 ];
				else if ( double.IsNegativeInfinity( minValue ) )
					return new double[] { double.MinValue };
				else if ( double.IsPositiveInfinity( minValue ) )
					return new double[] { double.MaxValue };
				else
					return new double[] { minValue };
			}
			else
			{
				// Trailing ticks past maxValue plus tolerance are dropped: 20 and 15 exceed 12, so
				// 5 and 10 remain. At least two ticks are returned.
				while ( firstTick + ( tickCount - 1 ) * tickInterval > maxValue + ( m_cdDIT ) && tickCount >= 0 )
				{
					tickCount--;
				}

				if ( tickCount < 2 )
					tickCount = 2;

				double[] ticks = new double[ tickCount ];

				for ( int i = 0; i < tickCount; i++ )
				{
					ticks[ i ] = firstTick + i * tickInterval;
				}

				return ticks;
			}
		}


		/// <summary>
		/// Gets length string, and one tick int string format.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="lengthString"></param>
		/// <param name="tickStep"></param>
		/// <param name="tickValue"></param>
		/// <returns></returns>
		internal void GetLengthStringAndStep( double range, ref string lengthString, ref double tickStep, double tickValue = double.NaN )
		{
			//length string
			if ( m_valueType == AxisValueType.Number || m_valueType == AxisValueType.MapCoordsDegrees
				|| m_valueType == AxisValueType.MapCoordsDegNESW || m_valueType == AxisValueType.MapCoordsDegMinSecNESW
				|| m_valueType == AxisValueType.MapCoordsDegPadMinSecNESW )
			{
				#region Label sizing

				// A non-finite range repairs any infinite or NaN bound on the axis itself, then
				// settles on the smallest positive step and a fixed format.
				if ( double.IsNegativeInfinity( range ) || double.IsPositiveInfinity( range ) || double.IsNaN( range ) )
				{
					//reset range
					if ( double.IsNegativeInfinity( m_dMinimum ) )
						m_dMinimum = double.MinValue;
					else if ( double.IsPositiveInfinity( m_dMinimum ) )
						m_dMinimum = double.MaxValue;
					else if ( double.IsNaN( m_dMinimum ) )
						m_dMinimum = double.Epsilon;
					if ( double.IsNegativeInfinity( m_dMaximum ) )
						m_dMaximum = double.MinValue;
					else if ( double.IsPositiveInfinity( m_dMaximum ) )
						m_dMaximum = double.MaxValue;
					else if ( double.IsNaN( m_dMaximum ) )
						m_dMaximum = double.Epsilon;
					range = double.Epsilon;
					lengthString = "##0.0";
					tickStep = double.Epsilon;

					m_strLabelsFormat = lengthString;

					return;
				}

				//tick step - tick min-max range height
				int maxExponent = (int)Math.Round( Math.Log10( range ) );

				// The ladder starts one decade below the rounded decade of the range and walks up
				// until a decade covers it, then picks 0.1, 0.2, 0.5 or 1 of that decade. Range 3
				// starts at 0.1, reaches 10, and 3 <= 5 gives step 5. Range 0.3 reaches 1 and
				// gives 0.5.
				double multiplier = Math.Pow( 10, maxExponent - 1 );
				double baseForDivider = multiplier;

				//select optimal tick step
				//take those steps according to max range and right amount of divisions fit inside range
				lengthString = "###,##0.0";
				int multiplierValueIncrease = 0;

				tickStep = range;
				// With AutoDivSpacing off the loop is skipped and the step is the range itself.
				while ( m_bAutoDivSpacing )
				{
					multiplier = Math.Pow( 10, multiplierValueIncrease ) * baseForDivider;
					multiplier = double.Parse( multiplier.ToString() );
					if ( range <= multiplier )
					{
						if ( range <= multiplier * 0.1 )
						{
							tickStep = multiplier * 0.1;
							break;
						}
						else if ( range <= multiplier * 0.2 )
						{
							tickStep = multiplier * 0.2;
							break;
						}
						else if ( range <= multiplier * 0.5 )
						{
							tickStep = multiplier * 0.5;
							break;
						}
						else
						{
							tickStep = multiplier * 1;
							break;
						}
					}
					multiplierValueIncrease++;
				}

				//fix 2012, 2013 trailing inaccurate ticks for dates
				tickStep = double.Parse( tickStep.ToString() );

				// maxExponent is reused as a decimal count from the decade of the step: 5 gives
				// |log10 5| = 0.7, rounded up to 1, while 0.01 gives exactly 2.
				double number = Math.Abs( Math.Log10( tickStep ) );
				if ( Math.Round( number ) == number )
					maxExponent = (int)number;
				else
					maxExponent = (int)Math.Round( number + 0.5 );

				//for auto format, check range ending values. If > 12..100 presicion values, do not use them, little hack
				double logMin = Math.Log10( Math.Abs( m_dMinimum ) );
				// Scientific notation is used when that count reaches 6 or when either bound has a
				// magnitude of 1E+06 or more.
				double logMax = Math.Log10( Math.Abs( m_dMaximum ) );

				//use 4 decimals or more
				if ( 6 <= maxExponent || 6 <= logMin || 6 <= logMax )
				{
					lengthString = "#.E+0";

					// The first and last visible ticks are formatted together with their
					// neighbours; if a pair prints alike, precision grows by one xcxbj per pass,
					// at most 12 times, until both pairs differ.
					if ( double.IsNaN( tickValue ) )
					{
						//all logLables presented by equation
						double firstTick = m_dMinimum + tickStep - ( m_dMinimum + tickStep ) % tickStep;
						int tickCount = (int)( ( m_dMaximum - m_dMinimum ) / tickStep );
						double lastTick = firstTick + tickCount * tickStep;
						string minTickValue = firstTick.ToString( lengthString );
						string minNextTickValue = ( firstTick + tickStep ).ToString( lengthString );
						string maxVal = ( lastTick ).ToString( lengthString );
						string prevMaxVal = ( lastTick - tickStep ).ToString( lengthString );

						// When both pairs already differ, "#.E+0" is kept as it is.
						if ( minTickValue == minNextTickValue || maxVal == prevMaxVal )
						{
							lengthString = "#.E+0";
							for ( int i = 0; i < 12; i++ )
							{
								string tmpFormat = lengthString + eexec.xcxbk;
								minTickValue = firstTick.ToString( tmpFormat );
								minNextTickValue = ( firstTick + tickStep ).ToString( tmpFormat );
								maxVal = ( lastTick ).ToString( tmpFormat );
								prevMaxVal = ( lastTick - tickStep ).ToString( tmpFormat );
								if ( minTickValue != minNextTickValue && maxVal != prevMaxVal )
								{
									if ( logMin < 0 )
									{
										lengthString += eexec.xcxbj;
									}
									lengthString += eexec.xcxbk;
									return;
								}
								else
									lengthString += eexec.xcxbj;
							}
							lengthString += eexec.xcxbk;
						}
					}
					else
					{
						//Current axis tick value has been set - so only checking closest 2 axis ticks has been done.
						double prevVal = tickValue - tickStep;
						// With a tick value given, only that value and its two neighbours are
						// compared, using the same growing format.
						double nextVal = tickValue + tickStep;
						string prevValue = prevVal.ToString( lengthString );
						string nextValue = nextVal.ToString( lengthString );

						string value = tickValue.ToString( lengthString );

						if ( prevValue == value || nextValue == value )
						{
							lengthString = "#.E+0";
							for ( int i = 0; i < 12; i++ )
							{
								string tmpFormat = lengthString + eexec.xcxbk;
								prevValue = prevVal.ToString( tmpFormat );
								nextValue = nextVal.ToString( tmpFormat );
								value = tickValue.ToString( tmpFormat );

								if ( prevValue != value && nextValue != value )
								{
									lengthString += eexec.xcxbk;
									return;
								}
								else
									lengthString += eexec.xcxbj;
							}
							lengthString += eexec.xcxbk;
						}
					}
					m_strLabelsFormat = lengthString;
					return;
				}

				// Non-scientific formats for ranges up to 1 get xcxbd and one xcxbj per counted
				// decimal; range 0.3 with step 0.5 adds one.
				if ( range <= 1 && 0 < maxExponent )
				{
					lengthString += eexec.xcxbd;
					for ( int i = 0; i < maxExponent; i++ )
					{
						lengthString += eexec.xcxbj;
					}
				}
				#endregion

				m_strLabelsFormat = lengthString;
				return;
			}
			else if ( ( m_valueType == AxisValueType.Time ) || ( m_valueType == AxisValueType.DateTime ) )
			{
				// For time types the step comes from GetTimeTickValue of the range argument, but
				// the format comes from DetermineTimeFormat over the whole axis range.
				lengthString = "ss";

				tickStep = GetTimeTickValue( range );

				lengthString = DetermineTimeFormat( m_dMaximum - m_dMinimum );
				m_strLabelsFormat = lengthString;

				// Steps below one second are reworked with the same 1, 2, 5 ladder, using strict
				// comparisons, and the format becomes seconds followed by the culture's decimal
				// separator.
				if ( tickStep < 1 )
				{
					int maxExp = (int)Math.Round( Math.Log10( Math.Abs( tickStep ) ) );
					double multiplier = Math.Pow( 10, maxExp - 1 );
					bool bNegativeValues = maxExp < 0;
					if ( bNegativeValues )
						maxExp = -maxExp;

					//select optimal tick step
					//take those steps according to max range and right amount of divisions fit inside range

					double baseForDivider = multiplier;
					int multiplierValueIncrease = 0;
					while ( true )
					{
						multiplier = Math.Pow( 10, multiplierValueIncrease ) * baseForDivider;
						if ( range < multiplier )
						{
							if ( range < multiplier * 0.1 )
							{
								tickStep = multiplier * 0.1;
								break;
							}
							else if ( range < multiplier * 0.2 )
							{
								tickStep = multiplier * 0.2;
								break;
							}
							else if ( range < multiplier * 0.5 )
							{
								tickStep = multiplier * 0.5;
								break;
							}
							else if ( range < multiplier * 1 )
							{
								tickStep = multiplier * 1;
								break;
							}
						}
						multiplierValueIncrease++;
					}

					System.Globalization.NumberFormatInfo nfi = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
					lengthString = "ss" + nfi.NumberDecimalSeparator;

					// Ranges below one second count one more decimal.
					if ( range < 1 )
						maxExp++;

					double logMin = Math.Log10( Math.Abs( m_dMinimum ) );
					double logMax = Math.Log10( Math.Abs( m_dMaximum ) );

					//use 4 decimals or more
					if ( 6 <= maxExp || 6 <= logMin || 6 <= logMax )
					{
						// For large counts or bounds, dates built from neighbouring ticks are
						// compared, and precision is added up to 6 times until they print
						// differently; a formatting exception drops the last character and keeps
						// that format.
						lengthString = lengthString + "0E+0";

						//all logLables presented by equation
						double firstTick = m_dMinimum + tickStep - ( m_dMinimum + tickStep ) % tickStep;
						int tickCount = (int)( ( m_dMaximum - m_dMinimum ) / tickStep );
						double lastTick = firstTick + tickCount * tickStep;
						string minTickValue = AxisValueToDateTime( firstTick ).ToString( lengthString );
						string minNextTickValue = AxisValueToDateTime( firstTick + tickStep ).ToString( lengthString );
						string maxVal = AxisValueToDateTime( lastTick ).ToString( lengthString );
						string prevMaxVal = AxisValueToDateTime( lastTick - tickStep ).ToString( lengthString );

						if ( minTickValue == minNextTickValue || maxVal == prevMaxVal )
						{
							lengthString = "ss" + nfi.NumberDecimalSeparator + "0E+0";
							for ( int i = 0; i < 6; i++ )
							{
								try
								{
									string tmpFormat = lengthString;

									minTickValue = AxisValueToDateTime( firstTick ).ToString( tmpFormat );
									minNextTickValue = AxisValueToDateTime( firstTick + tickStep ).ToString( tmpFormat );
									maxVal = AxisValueToDateTime( lastTick ).ToString( tmpFormat );
									prevMaxVal = AxisValueToDateTime( lastTick - tickStep ).ToString( tmpFormat );

									if ( minTickValue != minNextTickValue && maxVal != prevMaxVal )
									{
										if ( logMin < 0 )
										{
											lengthString += eexec.xcxbj;
										}

										m_strLabelsFormat = lengthString;
										return;
									}
									else
									{
										lengthString += eexec.xcxbj;
									}
								}
								catch
								{
									//exception, return this way to get something (ex += 0E+0)
									lengthString = lengthString.Substring( 0, lengthString.Length - 1 );
									m_strLabelsFormat = lengthString;
									return;
								}
							}
						}
						m_strLabelsFormat = lengthString;
						return;
					}

					// Small or sub-decade steps append one xcxbj per counted decimal.
					if ( bNegativeValues || tickStep < 0.5 )
					{
						for ( int i = 0; i < maxExp; i++ )
						{
							lengthString += eexec.xcxbj;
						}
					}
				}
				m_strLabelsFormat = lengthString;
				return;
			}
		}

		/// <summary>
		/// Gets tick value for axes.
		/// </summary>
		/// <returns></returns>
		internal double GetTimeTickValue( double range )
		{
			// Picks the first bucket above the range, in seconds: 0.5 gives 1, 45 gives 60, and
			// 4000 gives 18000. Ranges from 31536000 up are returned unchanged.
			double tickValue;
			if ( range < 1E-07 )
			{
				tickValue = 1E-07;
			}
			else if ( range < 1E-06 )
			{
				tickValue = 1E-06;
			}
			else if ( range < 1E-05 )
			{
				tickValue = 1E-05;
			}
			else if ( range < 0.0001 )
			{
				tickValue = 0.0001;
			}
			else if ( range < 0.001 )
			{
				tickValue = 0.001;
			}
			else if ( range < 0.01 )
			{
				tickValue = 0.01;
			}
			else if ( range < 0.1 )
			{
				tickValue = 0.1;
			}
			else if ( range < 1 )
			{
				tickValue = 1;
			}
			else if ( range < 5 )
			{
				tickValue = 5;
			}
			else if ( range < 10 )
			{
				tickValue = 10;
			}
			else if ( range < 30 )
			{
				tickValue = 30;
			}
			else if ( range < 60 )
			{
				tickValue = 60;
			}
			else if ( range < 300 )
			{
				tickValue = 300;
			}
			else if ( range < 600 )
			{
				tickValue = 600;
			}
			else if ( range < 1800 )
			{
				tickValue = 1800;
			}
			else if ( range < 3600 )
			{
				tickValue = 3600;
			}
			else if ( range < 18000 )
			{
				tickValue = 18000;
			}
			else if ( range < 36000 )
			{
				tickValue = 36000;
			}
			else if ( range < 86400 )
			{
				tickValue = 86400;
			}
			else if ( range < 172800 )
			{
				tickValue = 172800;
			}
			else if ( range < 345600 )
			{
				tickValue = 345600;
			}
			else if ( range < 604800 )
			{
				tickValue = 604800;
			}
			else if ( range < 1209600 )
			{
				tickValue = 1209600;
			}
			else if ( range < 2592000 )
			{
				tickValue = 2592000;
			}
			else if ( range < 7776000 )
			{
				tickValue = 7776000;
			}
			else if ( range < 15552000 )
			{
				tickValue = 15552000;
			}
			else if ( range < 31536000 )
			{
				tickValue = 31536000;
			}
			else
			{
				tickValue = range;
			}
			return tickValue;
		}

		internal string GetTimeFormat()
		{
			// Only time types derive a pattern from the axis range; every other type gets a
			// seconds pattern.
			switch ( m_valueType )
			{
				case AxisValueType.Time:
				case AxisValueType.DateTime:
					{
						return DetermineTimeFormat( m_dMaximum - m_dMinimum );
					}
				default:
					{
						return "ss";
					}
			}
		}

		#endregion

		#region Automatic label format string

		/// <summary>
		/// Determines time string format according to range.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		internal static string DetermineTimeFormat( double range )
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			DateTimeFormatInfo dti = ci.DateTimeFormat;

			// Thresholds are in seconds, from 60 days down to a millisecond, and the current
			// culture supplies the longer patterns. 7200 seconds gives ShortTimePattern, 30
			// seconds "mm:ss", and 0.05 seconds "ss.00 \s".
			if ( range > 60 * 60 * 24 * 60 )
			{
				return dti.YearMonthPattern;
			}
			else if ( range > 60 * 60 * 24 * 30 )
			{
				return dti.ShortDatePattern;
			}
			else if ( range > 60 * 60 * 24 * 7 )
			{
				return string.Format( "{0} {1}", dti.ShortTimePattern, dti.ShortDatePattern );
			}
			else if ( range > 60 * 60 * 24 )
			{
				return string.Format( "{0} {1}", dti.ShortTimePattern, dti.ShortDatePattern );
			}
			else if ( range > 60 * 60 )
			{
				return dti.ShortTimePattern;
			}
			else if ( range > 60 )
			{
				return dti.LongTimePattern;
			}
			else if ( range > 1 )
			{
				return "mm:ss";
			}
			else if ( range > 0.1 )
			{
				return "ss.0 \\s";
			}
			else if ( range > 0.01 )
			{
				return "ss.00 \\s";
			}
			else if ( range > 0.001 )
			{
				return "ss.000 \\s";
			}
			else
			{
				return "ss.####\\s";
			}
		}

		/// <summary>
		/// Sorts custom ticks to list. Ticks must be ordered by value.
		/// </summary>
		internal void SortCustomTicks()
		{
			if ( m_listCustomAxisTicks != null )
			{
				// The sorted list is rebuilt from m_listCustomAxisTicks, the label and grid lists
				// are derived from it, and the dirty flag is cleared; a null source list leaves
				// everything as it was.
				ChartTools.wxpnh( m_listCustomAxisTicks, ref m_customTicksSorted );
				m_customTicksForLabels = ChartTools.wxpni( m_customTicksSorted );
				m_customTicksForGrid = ChartTools.wxpnj( m_customTicksSorted );
				m_bCustomTicksDirty = false;
			}
		}
		/// <summary>
		/// Orders ticks by m_dValue ascending, returning -1, 0 or 1.
		/// </summary>
		private static int CompareCustomTicks( CustomAxisTick tick1, CustomAxisTick tick2 )
		{
			if ( tick1.m_dValue < tick2.m_dValue )
				return -1;
			else if ( tick1.m_dValue == tick2.m_dValue )
				return 0;

			return 1;
		}

		#endregion

		#region Formatted axis value

		/// <summary>
		/// Formats axis value to string, based on that axis settings.
		/// </summary>
		/// <param name="valueAtAxis">Axis value that needs formatting.</param>
		/// <param name="formatStringTime">Axis time formatting pattern.</param>
		/// <param name="formatStringValue">Axis numeric value formatting pattern.</param>
		/// <param name="enableLog10TypeFormatting">Controls if string values are formatted as log scale value representation or as the real scale axis value.</param>
		/// <returns></returns>
		public string FormatAxisValue( double valueAtAxis, string formatStringTime, string formatStringValue, bool enableLog10TypeFormatting = true )
		{
			//check and use custom axis ticks formatting
			if ( this.m_bCustomTicksEnabled && !this.m_bAutoFormatLabels && m_listCustomAxisTicks != null )
			{
				// Custom labels apply only with custom ticks enabled and automatic formatting off;
				// an empty label list is sorted again once before the search.
				IList< CustomAxisTick > ticksSorted = m_customTicksForLabels;
				if ( ticksSorted == null || ticksSorted.Count < 1 )
				{
					SortCustomTicks();
					ticksSorted = m_customTicksForLabels;
				}

				int searchIndexMin = 0;
				int searchIndexMax = ticksSorted != null ? ticksSorted.Count - 1 : -1;
				if ( 0 <= searchIndexMax )
				{
					//check ascending or descending
					bool ascSorted = ticksSorted[ searchIndexMin ].AxisValue < ticksSorted[ searchIndexMax ].AxisValue;

					// Bisection over the label list; the direction is taken from its first and
					// last values. With ascending values 1, 2 and 3 and value 3, the midpoint 2
					// moves the lower index to 1, and the next pass finds 3 at the upper index and
					// returns its text. Value 2.5 ends without a match and falls through to normal
					// formatting.
					while ( true )
					{
						int searchIndex = ( searchIndexMin + searchIndexMax ) / 2;

						CustomAxisTick ticksFound = ticksSorted[ searchIndex ];
						if ( ticksFound.m_dValue < valueAtAxis )
						{
							if ( ascSorted )
							{
								if ( searchIndexMin == searchIndex )
								{
									if ( searchIndexMax != searchIndexMin )
									{
										//check if searchIndexMax has same value
										if ( ticksSorted[ searchIndexMax ].m_dValue == valueAtAxis )
											return ticksSorted[ searchIndexMax ].m_strText;
									}
									break;
								}
								else
									searchIndexMin = searchIndex;
							}
							else
							{
								if ( searchIndexMax == searchIndex )
								{
									if ( searchIndexMax != searchIndexMin )
									{
										//check if searchIndexMin has same value
										if ( ticksSorted[ searchIndexMin ].m_dValue == valueAtAxis )
											return ticksSorted[ searchIndexMin ].m_strText;
									}
									break;
								}
								else
									searchIndexMax = searchIndex;
							}
						}
						else if ( ticksFound.m_dValue > valueAtAxis )
						{
							if ( ascSorted )
							{
								if ( searchIndexMax == searchIndex )
								{
									if ( searchIndexMax != searchIndexMin )
									{
										//check if searchIndexMin has same value
										if ( ticksSorted[ searchIndexMin ].m_dValue == valueAtAxis )
											return ticksSorted[ searchIndexMin ].m_strText;
									}
									break;
								}
								else
									searchIndexMax = searchIndex;
							}
							else
							{
								if ( searchIndexMin == searchIndex )
								{
									if ( searchIndexMax != searchIndexMin )
									{
										//check if searchIndexMax has same value
										if ( ticksSorted[ searchIndexMax ].m_dValue == valueAtAxis )
											return ticksSorted[ searchIndexMax ].m_strText;
									}
									break;
								}
								else
									searchIndexMin = searchIndex;
							}
						}
						else
						{
							//only there itself is a same axis value
							m_strLabelsFormat = "";
							// An exact hit also clears m_strLabelsFormat, so GetLabelsFormat
							// reports no format for custom text.
							return ticksFound.m_strText;
						}
					}
				}
			}

			//check and use logaritmic axis' log10 type formatting
			if ( this.ScaleType == ScaleType.Logarithmic && enableLog10TypeFormatting == true )
			{
				// Special log notation applies only to base 10 with Log10Exponential, or base e
				// with LogE_MultiplesOfNeper: 1000 prints "10^3" and e squared prints "2NP". Other
				// log setups fall through to the value type.
				if ( this.m_dLogBase == 10 && this.m_logLabelsType == LogLabelsType.Log10Exponential )
				{
					int expo = MathRoutines.RoundToInt( ToLogValue( valueAtAxis ) );
					m_strLabelsFormat = "log10";
					return "10^" + expo.ToString();
				}
				else if ( this.m_dLogBase == Math.E && this.m_logLabelsType == LogLabelsType.LogE_MultiplesOfNeper )
				{
					int mult = MathRoutines.RoundToInt( ToLogValue( valueAtAxis ) );
					m_strLabelsFormat = "logn";
					return mult.ToString() + "NP";
				}
			}

			//default number value formatting
			AxisDimension axdim = AxisDimension.X;

			// Y, AxisZ3D and AxisY3D axes take north and south suffixes; all others take east and
			// west.
			if ( this is AxisY )
				axdim = AxisDimension.Y;
			else if ( this is AxisZ3D )
				axdim = AxisDimension.Y;
			else if ( this is AxisY3D )
				axdim = AxisDimension.Y;

			string labelValue = "";
			// Both time types go through TimeString; a formatting exception produces an empty
			// label instead of escaping.
			if ( m_valueType == AxisValueType.Time )
			{
				try
				{
					m_strLabelsFormat = formatStringTime;
					labelValue = TimeString( valueAtAxis, formatStringTime );
				}
				catch
				{
					labelValue = "";
				}
			}
			else if ( m_valueType == AxisValueType.DateTime )
			{
				try
				{
					m_strLabelsFormat = formatStringTime;
					labelValue = TimeString( valueAtAxis, formatStringTime );
				}
				catch
				{
					labelValue = "";
				}
			}
			else if ( m_valueType == AxisValueType.Number )
			{
				// Values within the tolerance of zero are printed as exactly 0.
				if ( valueAtAxis < m_cdDIT && valueAtAxis > -m_cdDIT )
				{
					valueAtAxis = 0;
				}
				labelValue = valueAtAxis.ToString( formatStringValue );
				m_strLabelsFormat = formatStringValue;
			}
			else
			{
				//MapCoordsDegMinNESW
				//MapCoordsDegNESW
				//MapCoordsDegrees
				AxisValueType valueType = m_valueType;

				// The stored format mirrors GetDefaultFormatString for the degree-minute-second
				// types and adds the degree token for plain degrees.
				labelValue = FormatMapCoordinate( valueAtAxis, formatStringValue, axdim, m_cdDIT, valueType );

				if ( valueType == AxisValueType.MapCoordsDegPadMinSecNESW )
					m_strLabelsFormat = "gmsc";
				else if ( valueType == AxisValueType.MapCoordsDegMinSecNESW )
					m_strLabelsFormat = "gmsc";
				else if ( valueType == AxisValueType.MapCoordsDegrees )
					m_strLabelsFormat = formatStringValue + "gc";
				else
					m_strLabelsFormat = formatStringValue;
			}

			return labelValue;
		}

		internal static string FormatMapCoordinate( double valueAtAxis, string formatStringValue, AxisDimension axisDimension, double ittInaccuracyTolerance, AxisValueType valueType )
		{
			double valueAtAxisTMP = valueAtAxis;
			string labelValue = "";
			// Plain degrees snap near-zero values to 0 and append the degree sign, with no
			// direction letter.
			if ( valueType == AxisValueType.MapCoordsDegrees )
			{
				if ( valueAtAxisTMP < ittInaccuracyTolerance && valueAtAxisTMP > -ittInaccuracyTolerance )
				{
					valueAtAxisTMP = 0;
				}
				labelValue = valueAtAxisTMP.ToString( formatStringValue ) + "°";
			}
			else if ( valueType == AxisValueType.MapCoordsDegNESW )
			{
				if ( valueAtAxisTMP < ittInaccuracyTolerance && valueAtAxisTMP > -ittInaccuracyTolerance )
				{
					valueAtAxisTMP = 0;
				}

				string suffix = "";
				double calculateCoordsFormat = 1;
				// The sign moves into the suffix: -12.5 on a Y axis prints 12.5 with "S", and 0
				// gets no suffix.
				if ( axisDimension == AxisDimension.Y )
				{
					if ( valueAtAxisTMP > 0 )
					{
						suffix = "N";
					}
					else if ( valueAtAxisTMP < 0 )
					{
						suffix = "S";
						calculateCoordsFormat = -1;
					}
				}
				else if ( axisDimension == AxisDimension.X )
				{
					if ( valueAtAxisTMP > 0 )
					{
						suffix = "E";
					}
					else if ( valueAtAxisTMP < 0 )
					{
						suffix = "W";
						calculateCoordsFormat = -1;
					}
				}

				labelValue = ( calculateCoordsFormat * valueAtAxisTMP ).ToString( formatStringValue ) + suffix;
			}
			else if ( valueType == AxisValueType.MapCoordsDegMinSecNESW || valueType == AxisValueType.MapCoordsDegPadMinSecNESW )
			{
				string suffix = "";
				double calculateCoordsFormat = 1;
				if ( axisDimension == AxisDimension.X )
				{
					if ( valueAtAxisTMP > 0 )
					{
						suffix = "E";
					}
					else if ( valueAtAxisTMP < 0 )
					{
						suffix = "W";
						calculateCoordsFormat = -1;
					}
				}
				else if ( axisDimension == AxisDimension.Y )
				{
					if ( valueAtAxisTMP > 0 )
					{
						suffix = "N";
					}
					else if ( valueAtAxisTMP < 0 )
					{
						suffix = "S";
						calculateCoordsFormat = -1;
					}
				}

				// Degree-minute-second output works on the unsigned value and applies no zero
				// snap.
				double valueAtAxisUpdated = valueAtAxisTMP;
				valueAtAxisUpdated *= calculateCoordsFormat;

				int degrees = (int)( valueAtAxisUpdated );
				double minutes_0 = ( valueAtAxisUpdated - degrees ) * 60.0;
				int minutes_1 = (int)( minutes_0 );
				// Seconds are rounded to the nearest whole: -12.5125 on Y gives 12 degrees, 0.5125
				// * 60 = 30.75 minutes, and 0.75 * 60 + 0.5 = 45.5, so 45 seconds, with suffix S.
				// A rounded 60 seconds carries into minutes, and 60 minutes into degrees.
				int seconds = (int)( ( minutes_0 - minutes_1 ) * 60.0 + 0.5 );
				if ( seconds == 60 )
				{
					minutes_1++;
					seconds = 0;
				}
				if ( minutes_1 == 60 )
				{
					degrees++;
					minutes_1 = 0;
				}

				// The padded variant prints degrees with at least two digits; both forms pad
				// minutes and seconds to two.
				if ( valueType == AxisValueType.MapCoordsDegPadMinSecNESW )
					labelValue = String.Format( "{0:00}°{1:00}'{2:00}\" " + suffix, degrees, minutes_1, seconds );
				else
					labelValue = String.Format( "{0}°{1:00}'{2:00}\" " + suffix, degrees, minutes_1, seconds );
			}

			return labelValue;
		}

		internal void FinalizeRange( double minimum, double maximum )
		{
			// A linear axis takes both given bounds when exactly one of them matches the current
			// range: current 0 to 10 and a call with 0 to 20 sets 0 to 20. A call with 5 to 20
			// only replaces infinite bounds.
			if ( m_scaleType == ScaleType.Linear )
			{
				bool bChanged = ( minimum == m_dMinimum && maximum != m_dMaximum ) || ( maximum == m_dMaximum && minimum != m_dMinimum );

				//finalize
				if ( double.IsInfinity( m_dMinimum ) )
					m_dMinimum = minimum;
				if ( double.IsInfinity( m_dMaximum ) )
					m_dMaximum = maximum;

				if ( bChanged )
				{
					m_dMinimum = minimum;
					m_dMaximum = maximum;
				}
			}
			else
			{
				//finalize
				if ( double.IsInfinity( m_dMinimum ) )
					m_dMinimum = minimum;
				if ( double.IsInfinity( m_dMaximum ) )
					m_dMaximum = maximum;
			}
		}

		#endregion

		internal string FormatValueLabelByEvent( double value )
		{
			// With several handlers subscribed, the delegate invocation returns the result of the
			// last one. m_strLabelsFormat is cleared because the text comes from the handler.
			if ( m_formatValueLabelHandler != null )
			{
				FormatValueLabelEventArgs args = new FormatValueLabelEventArgs();
				args.Axis = this;
				args.Value = value;

				m_strLabelsFormat = "";

				return m_formatValueLabelHandler.Invoke( this, args );
			}
			else
				return "";
		}
		
#endregion

		internal string GetLabelsFormatAt(double value)
		{
			// Both entries stay 0 for axes that are neither AxisX nor AxisY, which gives a zero
			// difference below.
			double[] values = new double[] { 0, 0};
			//horizontal x
			if (this is AxisX)
			{
				// The value is turned into a coordinate, and that coordinate and the next one are
				// turned back into values, so the difference is the value change across one
				// coordinate step.
				int iValues = (int)( (AxisX)this).mhwpr( value, false, null );
				int[] itmp = new int[] { iValues, iValues + 1 };

				( (AxisX)this ).CoordsToValues( itmp, out values, false );
			}
			//horizontal y
			else if (this is AxisY)
			{
				int iValue1 = (int)( (AxisY)this ).egjfl( value );
				
				float[] itmp = new float[] { iValue1, iValue1 + 1 };
				( (AxisY)this ).CoordsToValues( itmp, out values, false );
			}
			
			// The value per step feeds GetLengthStringAndStep as its range: 0 to 75 over 500 steps
			// gives 0.15, a step of 0.2 and one added decimal.
			double xtmp = values[ 1 ] - values[ 0 ];
			if ( xtmp < 0 )
				xtmp = -xtmp;

			//set decimals in length string
			string lengthString = "";
			double tickStep = 0;
			if ( m_bAutoFormatLabels )
			{
                GetLengthStringAndStep(xtmp, ref lengthString, ref tickStep);
			}
			else
			{
				// With automatic formatting off, the last stored format is returned instead.
				lengthString = m_strLabelsFormat;
			}

			return lengthString;
		}

		internal static int GetDecimalCount( double range, double step )
		{
			// Ranges above 0.1 count their decades and anything smaller counts as 1; the step then
			// adds 1 to 5 decimals. Range 250 and step 0.5 give ceil(2.4) = 3 plus 1, so 4. Range
			// 0.05 and step 0.01 give 1 plus 3, so 4. At least 1 is returned.
			double num = 0;
			if ( range > 0.1 )
			{
				num = Math.Abs( Math.Log10( range ) );
			}
			else
			{
				num = 1;
			}
			int roundedExpo = (int)Math.Ceiling( num );
			int plus = 0;
			// A decade count just under a whole number, within 0.02, adds one more decimal.
			if ( roundedExpo - num < 0.02 && roundedExpo - num > 0 )
			{
				plus++;
			}
			if ( step <= 1 && step > 0.1 )
			{
				plus++;
			}
			else if ( step <= 0.1 && step > 0.01 )
			{
				plus += 2;
			}
			else if ( step <= 0.01 && step > 0.001 )
			{
				plus += 3;
			}
			else if ( step <= 0.001 && step > 0.0001 )
			{
				plus += 4;
			}
			else if ( step <= 0.0001 )
			{
				plus += 5;
			}
			return Math.Max( 1, roundedExpo + plus );
		}

		internal bool HasFormatValueLabelHandler()
		{
			return m_formatValueLabelHandler != null;
		}

		#region Calculate user friendly scale value

		/// <summary>
		/// Calculates graphically more pleasing axis scale value.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="valueFormat">Out, returns the value formatting pattern of number of decimals amount and possible scientific formatting.</param>
		/// <param name="condition"></param>
		/// <param name="flags"></param>
		/// <returns></returns>
		public static double CalculateUserFriendlyScaleRange( double range, out string valueFormat, UserFriendlyScaleCalcCondition condition, ScaleMultipleFlags flags )
		{
			//range can be negative
			if ( range < 0 )
			{
				range = -range;
			}

			//handle zero values
			if ( range < 0 )
			{
				range = -range;
			}

			// The ladder starts one decade below the integer decade of the range, and each pass
			// multiplies the base by 10 raised to the pass count. Range 0.7 starts at 0.1, passes
			// 1 reaches 1, and 0.7 exceeds 0.1, 0.2 and 0.5 of it, so the larger step is 1 with
			// the smaller multiple 0.5.
			double nonSci = Math.Log10( range );
			double dividorStep = nonSci / 10;
			int maxExponent = (int)( nonSci );

			//keep track of multiplication
			double baseForDivider = Math.Pow( 10, maxExponent - 1 );

			bool bNegativeValues = maxExponent < 0;
			if ( bNegativeValues )
				maxExponent = -maxExponent;

			//select optimal scaling format
			valueFormat = "#";

			int multiplierValueIncrease = 0;

			//take those steps according to max range and right amount of divisions fit inside range
			double dMultipleTested = 0.5;
			while ( true )
			{
				baseForDivider = Math.Pow( 10, multiplierValueIncrease ) * baseForDivider;
				if ( range < baseForDivider )
				{
					double bfdMulti_2 = baseForDivider * 0.1;
					if ( range < bfdMulti_2 )
					{
						dividorStep = bfdMulti_2;
						dMultipleTested = 0.05;
						break;
					}

					bfdMulti_2 = baseForDivider * 0.2;
					// A 2 or 5 multiple is chosen only when flags allow it; without Allow2 and
					// Allow5 the ladder jumps from 0.1 of the decade to the whole decade.
					if ( range < bfdMulti_2 && ( flags & ScaleMultipleFlags.Allow2 ) == ScaleMultipleFlags.Allow2 )
					{
						dividorStep = bfdMulti_2;
						dMultipleTested = 0.1;
						break;
					}

					bfdMulti_2 = baseForDivider * 0.5;
					if ( range < bfdMulti_2 && ( flags & ScaleMultipleFlags.Allow5 ) == ScaleMultipleFlags.Allow5 )
					{
						dividorStep = bfdMulti_2;
						dMultipleTested = 0.2;
						break;
					}

					dividorStep = baseForDivider * 1;
					dMultipleTested = 0.5;
					break;
				}
				multiplierValueIncrease++;
			}

			// Ranges below one gain a decade in the decimal count; decimals are appended only for
			// small ranges and counts below 6, otherwise the format stays "#".
			if ( range < 1 )
				maxExponent++;

			//use 4 decimals or more
			if ( bNegativeValues || range < 0.5 )
			{
				if ( maxExponent < 6 )
				{
					valueFormat = valueFormat + eexec.xcxaz;
					for ( int i = 0; i < maxExponent; i++ )
					{
						valueFormat = valueFormat + eexec.xcxbd;
					}
				}
				else
					valueFormat = "#";
			}
			else if ( 6 <= maxExponent )
			{
				valueFormat = "#";
			}

			// LargestBigger returns the step at or above the range. Disallowed multiples then fall
			// back one notch: 0.5 to 0.2 without Allow5, 0.2 to 0.1 without Allow2, and so on.
			if ( condition == UserFriendlyScaleCalcCondition.LargestBigger )
				return dividorStep;
			else
			{
				if ( dMultipleTested == 0.5 && ( flags & ScaleMultipleFlags.Allow5 ) != ScaleMultipleFlags.Allow5 )
					dMultipleTested = 0.2;
				if ( dMultipleTested == 0.2 && ( flags & ScaleMultipleFlags.Allow2 ) != ScaleMultipleFlags.Allow2 )
					dMultipleTested = 0.1;
				if ( dMultipleTested == 0.05 && ( flags & ScaleMultipleFlags.Allow5 ) != ScaleMultipleFlags.Allow5 )
					dMultipleTested = 0.02;
				if ( dMultipleTested == 0.02 && ( flags & ScaleMultipleFlags.Allow2 ) != ScaleMultipleFlags.Allow2 )
					dMultipleTested = 0.01;

				if ( condition == UserFriendlyScaleCalcCondition.NearestSmaller )
				{
					// NearestSmaller returns the smaller multiple: 0.5 for range 0.7. A half-unit
					// result at or below one gets extra format characters so the single decimal is
					// kept.
					if ( dMultipleTested == 0.5 && baseForDivider <= 1 )
					{
						//must have at least 2 chars for singlechar, otherwise "0.#" would be used as format, example, 0.5 range => 0.0
						if ( valueFormat.Length == 1 )
							valueFormat = valueFormat + eexec.xcxay;
						valueFormat = valueFormat + eexec.xcxbd;
					}
					return dMultipleTested * baseForDivider;
				}
				else if ( condition == UserFriendlyScaleCalcCondition.Nearest )
				{
					//value that fits inside axis closest to max (range)
					double lowerDistance = range - dMultipleTested * baseForDivider;
					// Nearest picks the closer of the two: for 0.7 the lower distance 0.2 beats
					// the upper 0.3, so 0.5 is returned with the widened format.
					double higherDistance = dividorStep - range;
					if ( lowerDistance < higherDistance )
					{
						if ( dMultipleTested == 0.5 && baseForDivider <= 1 )
						{
							//must have at least 2 chars for singlechar, otherwise "0.#" would be used as format, example, 0.5 range => 0.0
							if ( valueFormat.Length == 1 )
								valueFormat = valueFormat + eexec.xcxay;
							valueFormat = valueFormat + eexec.xcxbd;
						}
						return dMultipleTested * baseForDivider;
					}
					else
						return dividorStep;
				}
				else
					return dividorStep;
			}
		}

		#endregion

		#region Axis label format

		/// <summary>
		/// Returns the label format string that is used to display the numbers of axis labels.
		/// </summary>
		/// <returns></returns>
		public string GetLabelsFormat()
		{
			return m_strLabelsFormat;
		}
		#endregion

		#region Helpers

		internal int GetCustomTicksMaxLength()
		{
			// Longest m_iLength among visible ticks whose value lies inside the current range; 0
			// when none qualifies or the list is null.
			int lengthMax = 0;
			if ( m_listCustomAxisTicks != null )
			{
				IList< CustomAxisTick > ticksInAxis = m_listCustomAxisTicks;
				foreach ( CustomAxisTick tick in ticksInAxis ?? Enumerable.Empty<CustomAxisTick>() )
				{
					if ( tick.m_bVisible )
					{
						if ( m_dMinimum <= tick.m_dValue && tick.m_dValue <= m_dMaximum )
						{
							if ( lengthMax < tick.m_iLength )
							{
								lengthMax = tick.m_iLength;
							}
						}
					}
				}
			}
			return lengthMax;
		}

		internal static SizeFloat MeasureRotatedText( string text, SharedFont font, double angle, LightningChart.onyai measureText )
		{
			//call to get lines
            RectangleRD bounds = RectangleRD.Empty;
            // A null measuring delegate leaves empty bounds, so the result is 0 by 0.
            if (measureText != null)
                bounds = measureText(text, font);

			float lenTmp1 = bounds.Height;
			float lenTmp2 = bounds.Width;

			//use analytical solutions
			double anglein = angle % 360;
			// The angle is folded into 0 to 90 degrees, swapping width and height for the second
			// and fourth quarters, so one pair of formulas covers every angle.
			if ( anglein < 0 )
			{
				anglein += 360;
			}
			if ( anglein > 90 )
			{
				if ( anglein <= 180 )
				{
					float tmpLen = lenTmp1;
					lenTmp1 = lenTmp2;
					lenTmp2 = tmpLen;
					anglein -= 90;
				}
				else if ( anglein <= 270 )
				{
					anglein -= 180;
				}
				else
				{
					float tmpLen = lenTmp1;
					lenTmp1 = lenTmp2;
					lenTmp2 = tmpLen;
					anglein -= 270;
				}
			}

			anglein = MathRoutines.DegreesAsRadians( anglein );
			double sinAngle = Math.Sin( anglein );
			double cosAngle = Math.Cos( anglein );

			// Bounding box of the rotated rectangle, rounded up: 40 by 10 at 30 degrees gives 40 *
			// 0.866 + 10 * 0.5 = 39.6, so 40 wide, and 40 * 0.5 + 10 * 0.866 = 28.7, so 29 high.
			// At 120 degrees the sides swap and the result is 29 by 40.
			return new SizeFloat(
				(float)Math.Ceiling( lenTmp2 * cosAngle + lenTmp1 * sinAngle ),
				(float)Math.Ceiling( lenTmp2 * sinAngle + lenTmp1 * cosAngle ) );
		}
		#endregion
	}
}
