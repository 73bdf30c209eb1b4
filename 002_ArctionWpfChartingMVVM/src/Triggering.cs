// .NET
using System;
using System.ComponentModel;
using System.Windows;

// Arction components
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Texts;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Fills;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;


namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Triggered oscilloscope view options.")]
	public class Triggering : ChartNode
	{
		/// <summary>
		/// Delegate for event OnTrigPosChanged.
		/// </summary>
		[Description("Delegate for event OnTrigPosChanged.")]
		public delegate void TrigPositionChangedHandler(bool trigPosFound, double trigLevel, double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart);

		#region Variables

		/// <summary>
		/// The X axis whose Minimum and Maximum are moved when a trigger is found. It is set by the
		/// constructor that takes an axis, or later by Triggering_Add, and is kept out of
		/// serialization like the other runtime references.
		/// </summary>
		[NonSerialized]
		internal AxisX m_axisX;

		/// <summary>
		/// Cached drawing data for the minor static grid. Triggering_OnEvent disposes and clears it
		/// when either grid's options report a change, and DisposeDrawData does the same.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawDataMinor;
		/// <summary>
		/// Cached drawing data for the major static grid. Triggering_OnEvent discards it only when
		/// the caller is the major grid options.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawDataMajor;
		[NonSerialized]
		private object m_syncObject = new object();

		/// <summary>
		/// The series that is scanned for the level crossing. SetTriggerSeriesIndex resolves it
		/// from the index and m_enumTriggerSeriesType, and sets it to null for index -1.
		/// </summary>
		[NonSerialized]
		internal ILevelTriggable m_triggerSeries;

		/// <summary>
		/// These fields mirror the dependency properties. Each change callback copies the new value
		/// here, and most callbacks compare against the field first so that a repeated value does
		/// nothing. SeekToTrigger reads the fields, not GetValue.
		/// </summary>
		internal bool m_bTriggeringActive;
		internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
		internal TriggeringEdge m_enumEdge;
		internal StaticXGrid m_staticXGridMajorOptions;
		internal StaticXGrid m_staticXGridMinorOptions;

		/// <summary>
		/// -1 means no trigger series is assigned.
		/// </summary>
		internal int m_iTriggerLineSeriesIndex = -1;
		/// <summary>
		/// Percent of the X range, from 0 to 100 after coercion, at which the trigger point is
		/// placed. The default 30 puts it 30% of the width from the left edge.
		/// </summary>
		internal double m_dTrigXPos = 30.0;
		internal double m_dTrigLevel = 10.0;

		#endregion

		#region Dependency properties

		/// <summary>
		/// A change re-resolves the trigger series against the new type's list, in
		/// OnTriggerSeriesTypeChanged.
		/// </summary>
		public static readonly DependencyProperty TriggerSeriesTypeProperty = DependencyProperty.Register
		(
			nameof(TriggerSeriesType),
			typeof(TriggeringSeriesType),
			typeof(Triggering),
			new PropertyMetadata(TriggeringSeriesType.SampleDataSeries, new PropertyChangedCallback(OnTriggerSeriesTypeChanged))
		);

		/// <summary>
		/// Every change runs SetTriggerSeriesIndex. That method resolves the series and throws if
		/// the index cannot be resolved.
		/// </summary>
		public static readonly DependencyProperty TriggerLineSeriesIndexProperty = DependencyProperty.Register
		(
			nameof(TriggerLineSeriesIndex),
			typeof(int),
			typeof(Triggering),
			new PropertyMetadata(-1, new PropertyChangedCallback(OnTriggerLineSeriesIndexChanged))
		);

		public static readonly DependencyProperty TriggeringActiveProperty = DependencyProperty.Register
		(
			nameof(TriggeringActive),
			typeof(bool),
			typeof(Triggering),
			new PropertyMetadata(false, new PropertyChangedCallback(OnTriggeringActiveChanged))
		);

		public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register
		(
			nameof(Edge),
			typeof(TriggeringEdge),
			typeof(Triggering),
			new PropertyMetadata(TriggeringEdge.Raising, new PropertyChangedCallback(OnEdgeChanged))
		);

		/// <summary>
		/// This property is registered through ChartNode.RegisterProperty with
		/// CoerceTriggeringXPosition. Values outside 0..100 are clamped before the change callback
		/// sees them.
		/// </summary>
		public static readonly DependencyProperty TriggeringXPositionProperty = ChartNode.RegisterProperty<double, Triggering>
		(
			nameof(TriggeringXPosition),
			30.0,
			new PropertyChangedCallback(OnTriggeringXPositionChanged),
			new ChartNode.CoerceValueHandler(CoerceTriggeringXPosition),
			null
		);

		public static readonly DependencyProperty TriggerLevelProperty = DependencyProperty.Register
		(
			nameof(TriggerLevel),
			typeof(double),
			typeof(Triggering),
			new PropertyMetadata(10.0, new PropertyChangedCallback(OnTriggerLevelChanged))
		);

		/// <summary>
		/// The default is null here, but both constructors replace it with a default grid through
		/// SetCurrentValue. Assigning null later also recreates a default grid.
		/// </summary>
		public static readonly DependencyProperty StaticMajorXGridOptionsProperty = DependencyProperty.Register
		(
			nameof(StaticMajorXGridOptions),
			typeof(StaticXGrid),
			typeof(Triggering),
			new PropertyMetadata(null, new PropertyChangedCallback(OnStaticMajorXGridOptionsChanged))
		);

		public static readonly DependencyProperty StaticMinorXGridOptionsProperty = DependencyProperty.Register
		(
			nameof(StaticMinorXGridOptions),
			typeof(StaticXGrid),
			typeof(Triggering),
			new PropertyMetadata(null, new PropertyChangedCallback(OnStaticMinorXGridOptionsChanged))
		);

		#endregion

		#region Construction

		/// <summary>
		/// m_axisX stays null here until Triggering_Add supplies a parent axis. CreateInstanceCore
		/// uses this constructor.
		/// </summary>
		public Triggering()
			: base()
		{
			CreateDefaultGrids();
		}

		public Triggering(AxisX axisX)
			: base(axisX)
		{
			m_axisX = axisX;
			CreateDefaultGrids();
		}

		/// <summary>
		/// The grid options and draw data are disposed only when disposing is true. The references
		/// are cleared in every case, so the axis and series are no longer held.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_drawDataMajor != null)
				{
					m_drawDataMajor.Dispose();
				}

				if (m_drawDataMinor != null)
				{
					m_drawDataMinor.Dispose();
				}

				if (m_staticXGridMajorOptions != null)
				{
					m_staticXGridMajorOptions.Dispose();
				}

				if (m_staticXGridMinorOptions != null)
				{
					m_staticXGridMinorOptions.Dispose();
				}
			}

			m_drawDataMajor = null;
			m_drawDataMinor = null;
			m_triggerSeries = null;
			m_axisX = null;

			m_staticXGridMajorOptions = null;
			m_staticXGridMinorOptions = null;

			m_triggerSeries = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Disposes both cached grid draw data objects and clears both fields. A field that is
		/// already null is skipped.
		/// </summary>
		internal void DisposeDrawData()
		{
			if (m_drawDataMajor != null)
			{
				m_drawDataMajor.Dispose();
			}

			m_drawDataMajor = null;

			if (m_drawDataMinor != null)
			{
				m_drawDataMinor.Dispose();
			}

			m_drawDataMinor = null;
		}
		#endregion

		#region Grid lines options

		/// <summary>
		/// Each call replaces its grid field and then pushes the new object into the matching
		/// dependency property.
		/// </summary>
		private void CreateDefaultGrids()
		{
			CreateDefaultMajorGrid();
			CreateDefaultMinorGrid();
		}

		/// <summary>
		/// Create default static major X grid options.
		/// </summary>
		private void CreateDefaultMajorGrid()
		{
			// Major defaults: 10 divisions, a dotted line with pattern scale 2, hidden, orange at
			// alpha 160. The minor grid below uses 3 divisions, scale 1 and alpha 50.
			m_staticXGridMajorOptions = new StaticXGrid(this);
			m_staticXGridMajorOptions.m_bBehind = false;
			m_staticXGridMajorOptions.m_uiDivCount = 10;
			m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMajorOptions.m_iPatternScale = 2;
			m_staticXGridMajorOptions.m_bVisible = false;

			// SetArgb writes the colour through both ref arguments, the ARGB field and the UI
			// colour field.
			ChartTools.SetArgb
			(
				ref m_staticXGridMajorOptions.m_colorARGB,
				ColorRD.FromArgb(160, ColorRD.Orange),
				ref m_staticXGridMajorOptions.m_colorUI
			);

			// The fields above were assigned directly. These SetCurrentValue calls make the grid's
			// dependency properties report the same values as those fields.
			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.BehindProperty,
				m_staticXGridMajorOptions.m_bBehind
			);

			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.DivCountProperty,
				m_staticXGridMajorOptions.m_uiDivCount
			);

			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.PatternProperty,
				m_staticXGridMajorOptions.m_enumPattern
			);

			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.PatternScaleProperty,
				m_staticXGridMajorOptions.m_iPatternScale
			);

			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.VisibleProperty,
				m_staticXGridMajorOptions.m_bVisible
			);

			m_staticXGridMajorOptions.SetCurrentValue
			(
				StaticXGrid.ColorProperty,
				ExtensionsClass.ToColor(m_staticXGridMajorOptions.m_colorARGB)
			);

			// The field was assigned before this call. So OnStaticMajorXGridOptionsChanged finds
			// the field equal to the new value and returns early, and SetMajorGrid is not
			// re-entered.
			SetCurrentValue
			(
				Triggering.StaticMajorXGridOptionsProperty,
				m_staticXGridMajorOptions
			);
		}

		/// <summary>
		/// Create default static minor X grids options.
		/// </summary>
		private void CreateDefaultMinorGrid()
		{
			m_staticXGridMinorOptions = new StaticXGrid(this);

			m_staticXGridMinorOptions.m_bBehind = false;
			m_staticXGridMinorOptions.m_uiDivCount = 3;
			m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
			m_staticXGridMinorOptions.m_iPatternScale = 1;
			m_staticXGridMinorOptions.m_bVisible = false;

			ChartTools.SetArgb
			(
				ref m_staticXGridMinorOptions.m_colorARGB,
				ColorRD.FromArgb(50, ColorRD.Orange),
				ref m_staticXGridMinorOptions.m_colorUI
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.BehindProperty,
				m_staticXGridMinorOptions.m_bBehind
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.DivCountProperty,
				m_staticXGridMinorOptions.m_uiDivCount
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.PatternProperty,
				m_staticXGridMinorOptions.m_enumPattern
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.PatternScaleProperty,
				m_staticXGridMinorOptions.m_iPatternScale
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.VisibleProperty,
				m_staticXGridMinorOptions.m_bVisible
			);

			m_staticXGridMinorOptions.SetCurrentValue
			(
				StaticXGrid.ColorProperty,
				ExtensionsClass.ToColor(m_staticXGridMinorOptions.m_colorARGB)
			);

			// As with the major grid, m_staticXGridMinorOptions already holds this object. The
			// change callback therefore returns without calling SetMinorGrid again.
			SetCurrentValue
			(
				Triggering.StaticMinorXGridOptionsProperty,
				m_staticXGridMinorOptions
			);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The index is resolved only when the axis belongs to a view; otherwise it is just stored.
		/// The list searched follows m_enumTriggerSeriesType. An out-of-range index, a null list or
		/// an unhandled type throws before m_iTriggerLineSeriesIndex changes. For example, index 2
		/// with two sample data series throws.
		/// </summary>
		private void SetTriggerSeriesIndex(int iNewIndex)
		{
			if (m_axisX != null && m_axisX.OwnerView != null)
			{
				// The cast assumes the owner view is a ViewXY.
				ViewXY axview = (ViewXY)m_axisX.OwnerView;

				// The previous series is kept so that the change event is raised only when the
				// resolved series actually differs.
				ILevelTriggable trigPrev = m_triggerSeries;

				bool trigFound = false;
				if (iNewIndex == -1)
				{
					m_triggerSeries = null;
					trigFound = true;
				}
				else
				{
					switch (m_enumTriggerSeriesType)
					{
						case TriggeringSeriesType.PointLineSeries:
							if (iNewIndex >= 0 && iNewIndex < axview.m_listPointLineSeries.Count)
							{
								m_triggerSeries = axview.m_listPointLineSeries[iNewIndex];
								trigFound = true;
							}

							break;

						case TriggeringSeriesType.SampleDataSeries:

							if (axview.m_listSampleDataSeries != null)
							{
								if (iNewIndex >= 0 && iNewIndex < axview.m_listSampleDataSeries.Count)
								{
									m_triggerSeries = axview.m_listSampleDataSeries[iNewIndex];
									trigFound = true;
								}
							}

							break;

						case TriggeringSeriesType.SampleDataBlockSeries:

							if (axview.m_listSampleDataBlockSeries != null)
							{
								if (iNewIndex >= 0 && iNewIndex < axview.m_listSampleDataBlockSeries.Count)
								{
									m_triggerSeries = axview.m_listSampleDataBlockSeries[iNewIndex];
									trigFound = true;
								}
							}

							break;

						case TriggeringSeriesType.LiteLineSeries:

							if (axview.m_listLiteLineSeries != null)
							{
								if (iNewIndex >= 0 && iNewIndex < axview.m_listLiteLineSeries.Count)
								{
									m_triggerSeries = axview.m_listLiteLineSeries[iNewIndex];
									trigFound = true;
								}
							}

							break;

						case TriggeringSeriesType.DigitalLineSeries:

							if (axview.m_listDigitalLineSeries != null)
							{
								if (iNewIndex >= 0 && iNewIndex < axview.m_listDigitalLineSeries.Count)
								{
									m_triggerSeries = axview.m_listDigitalLineSeries[iNewIndex];
									trigFound = true;
								}
							}

							break;
						default:
							break;
					}
				}

				if (!trigFound)
				{
					throw new Exception("Internal error: Trigger series not found");
				}

				if (m_triggerSeries != trigPrev)
				{
					// The caller passed here is this object, which matches neither grid. So the
					// cached draw data survives, and the event is only forwarded to the axis.
					Triggering_OnEvent(this, this, 0, "");
				}
			}

			// The index is stored after a successful lookup, or without any lookup when there is
			// no view. Then, if triggering is active, the search runs.
			m_iTriggerLineSeriesIndex = iNewIndex;
			UpdateTrigger();
		}

		/// <summary>
		/// A non-null grid is adopted and registered with this object as parent. Null is replaced
		/// by a new default grid, which CreateDefaultMajorGrid also writes back into the property.
		/// </summary>
		private void SetMajorGrid(StaticXGrid agridNew)
		{
			m_staticXGridMajorOptions = agridNew;

			if (m_staticXGridMajorOptions != null)
			{
				m_staticXGridMajorOptions.Triggering_Add(this);
			}
			else
			{
				CreateDefaultMajorGrid();
			}
		}

		private void SetMinorGrid(StaticXGrid agridNew)
		{
			m_staticXGridMinorOptions = agridNew;

			if (m_staticXGridMinorOptions != null)
			{
				m_staticXGridMinorOptions.Triggering_Add(this);
			}
			else
			{
				CreateDefaultMinorGrid();
			}
		}
		#endregion

		#region Public --> Methods

		/// <summary>
		/// The search window ends at the axis scroll position. It starts two X ranges back, plus
		/// the trigger offset. Example: Minimum 0, Maximum 100, scroll 100 and position 30 give a
		/// window from -70 to 100. A crossing found at 50 moves the axis to Minimum 20 and Maximum
		/// 120.
		/// </summary>
		public bool SeekToTrigger(out double triggeredXPosition)
		{
			// The output stays 0 whenever no trigger is found.
			triggeredXPosition = 0;

			if (!m_bTriggeringActive)
			{
				return false;
			}

			SeriesBaseXY xyserB = m_triggerSeries as SeriesBaseXY;
			// A trigger series that is null or not a SeriesBaseXY, or that has no view, returns
			// false without raising the event.
			if (xyserB == null || xyserB.OwnerView == null)
			{
				return false;
			}

			double dXRng = m_axisX.m_dMaximum - m_axisX.m_dMinimum;

			double dTrigLevel = m_dTrigLevel;
			double dLimitMin = m_axisX.m_dScrollPos - 2.0 * dXRng + (m_dTrigXPos / 100.0) * dXRng;
			double dLimitMax = m_axisX.m_dScrollPos;

			double dTrigPos;
			if (m_triggerSeries.SeekTriggerPos(out dTrigPos, dTrigLevel, dLimitMin, dLimitMax, m_enumEdge))
			{
				triggeredXPosition = dTrigPos;

				// The part of the range right of the trigger is (100 - position)%. Together with
				// the left part, this keeps the width dXRng unchanged.
				double dMaxPos = triggeredXPosition + ((100.0 - m_dTrigXPos) / 100.0) * dXRng;

				m_axisX.m_dMinimum = triggeredXPosition - (m_dTrigXPos / 100.0) * dXRng;
				// While Minimum is set, m_dMaximum already holds the new maximum, so code run by
				// that update sees the new range. The old value is then restored, and the later
				// Maximum assignment starts from it.
				double dMaxPosPrev = m_axisX.m_dMaximum;
				m_axisX.m_dMaximum = dMaxPos;
				m_axisX.SetCurrentValue(AxisX.MinimumProperty, m_axisX.m_dMinimum);
				m_axisX.m_dMaximum = dMaxPosPrev;

				// Handlers are called after Minimum is updated but before Maximum is assigned
				// through its property.
				m_axisX.OwnerChart.InvokeEventHandler(TriggeringPositionChanged, new object[] { true, m_dTrigLevel, triggeredXPosition, m_triggerSeries, m_axisX.OwnerChart });

				m_axisX.Maximum = dMaxPos;

				return true;
			}
			else
			{
				// A failed search also raises the event, with false and position 0.
				m_axisX.OwnerChart.InvokeEventHandler(TriggeringPositionChanged, new object[] { false, m_dTrigLevel, triggeredXPosition, m_triggerSeries, m_axisX.OwnerChart });

				return false;
			}
		}

		/// <summary>
		/// SeekToTrigger moves the axis itself, so the output position is not needed here.
		/// </summary>
		private void UpdateTrigger()
		{
			if (m_bTriggeringActive)
			{
				double dTrigPos;
				SeekToTrigger(out dTrigPos);
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// The triggering position has been changed.
		/// </summary>
		[Category("Events")]
		[Description("The triggering position has been changed.")]
		public event TrigPositionChangedHandler TriggeringPositionChanged;
		#endregion

		#region Public --> Options

		/// <summary>
		/// Triggering series type.
		/// </summary>
		[Description("Triggering series type.")]
		[DefaultValue(TriggeringSeriesType.SampleDataSeries)]
		public TriggeringSeriesType TriggerSeriesType
		{
			get
			{
				return (TriggeringSeriesType)GetValue(TriggerSeriesTypeProperty);
			}
			set
			{
				SetValue(TriggerSeriesTypeProperty, value);
			}
		}

		/// <summary>
		/// The new type is stored first. FindTriggerSeriesIndex then looks up the current series in
		/// the new type's list, and assigning that index re-resolves the series. Example: a
		/// SampleDataSeries trigger series with the type changed to PointLineSeries gives -1, so
		/// the trigger series is cleared.
		/// </summary>
		internal static void OnTriggerSeriesTypeChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			TriggeringSeriesType enumNew = (TriggeringSeriesType)dpcea.NewValue;
			if (obj.m_enumTriggerSeriesType == enumNew)
			{
				return;
			}
			obj.m_enumTriggerSeriesType = enumNew;

			// Update trigger series index to new series type.
			obj.TriggerLineSeriesIndex = obj.FindTriggerSeriesIndex();

			obj.UpdateTriggerSeriesIndex();
		}

		/// <summary>
		/// Index of series used for triggering.<br/>
		/// Give -1 when you don't want to assign it.
		/// </summary>
		[Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		[DefaultValue(-1)]
		public int TriggerLineSeriesIndex
		{
			get
			{
				return (int)GetValue(TriggerLineSeriesIndexProperty);
			}
			set
			{
				SetValue(TriggerLineSeriesIndexProperty, value);
			}
		}

		/// <summary>
		/// WPF invokes this callback only when the value differs, so re-assigning the same index
		/// does not re-resolve the series.
		/// </summary>
		internal static void OnTriggerLineSeriesIndexChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			((Triggering)dO).SetTriggerSeriesIndex((int)dpcea.NewValue);
		}

		/// <summary>
		/// Is triggering active.
		/// </summary>
		[Description("Is triggering active.")]
		[DefaultValue(false)]
		public bool TriggeringActive
		{
			get
			{
				return (bool)GetValue(TriggeringActiveProperty);
			}
			set
			{
				SetValue(TriggeringActiveProperty, value);
			}
		}

		/// <summary>
		/// Turning triggering on only stores the flag and notifies; no search runs until the
		/// position, level or index changes.
		/// </summary>
		internal static void OnTriggeringActiveChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			bool bNew = (bool)dpcea.NewValue;
			if (obj.m_bTriggeringActive == bNew)
			{
				return;
			}

			obj.m_bTriggeringActive = bNew;

			obj.NotifyChanged(0, null);
		}

		/// <summary>
		/// Triggering edge.
		/// </summary>
		[Description("Triggering edge.")]
		[DefaultValue(TriggeringEdge.Raising)]
		public TriggeringEdge Edge
		{
			get
			{
				return (TriggeringEdge)GetValue(EdgeProperty);
			}
			set
			{
				SetValue(EdgeProperty, value);
			}
		}

		internal static void OnEdgeChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			TriggeringEdge enumNew = (TriggeringEdge)dpcea.NewValue;
			if (obj.m_enumEdge == enumNew)
			{
				return;
			}

			obj.m_enumEdge = enumNew;

			obj.NotifyChanged(0, null);
		}

		/// <summary>
		/// Percents of graph width where the triggered position is drawn.
		/// </summary>
		[Description("Percents of graph width where the triggered position is drawn.")]
		[DefaultValue((double)30)]
		public double TriggeringXPosition
		{
			get
			{
				return (double)GetValue(TriggeringXPositionProperty);
			}
			set
			{
				SetValue(TriggeringXPositionProperty, value);
			}
		}

		/// <summary>
		/// A new position re-runs the search at once while active, moving the axis before listeners
		/// are notified.
		/// </summary>
		internal static void OnTriggeringXPositionChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			double dNew = (double)dpcea.NewValue;
			if (obj.m_dTrigXPos == dNew)
			{
				return;
			}

			obj.m_dTrigXPos = dNew;
			obj.UpdateTrigger();

			obj.NotifyChanged(0, null);
		}

		/// <summary>
		/// Clamps the position: -5 becomes 0 and 140 becomes 100. Values in range are unchanged.
		/// NaN passes through, because both comparisons are false.
		/// </summary>
		internal static object CoerceTriggeringXPosition(DependencyObject dO, object baseValue)
		{
			double dSet = (double)baseValue;
			if (dSet < 0.0)
			{
				dSet = 0.0;
			}
			else if (dSet > 100.0)
			{
				dSet = 100.0;
			}

			return dSet;
		}

		/// <summary>
		/// Trigger level in units of Y axis of triggering line series.
		/// </summary>
		[Description("Trigger level in units of Y axis of triggering line series.")]
		[DefaultValue((double)10)]
		public double TriggerLevel
		{
			get
			{
				return (double)GetValue(TriggerLevelProperty);
			}
			set
			{
				SetValue(TriggerLevelProperty, value);
			}
		}

		/// <summary>
		/// A level change re-runs the search while active, in the same way as a position change.
		/// </summary>
		internal static void OnTriggerLevelChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			double dNew = (double)dpcea.NewValue;
			if (obj.m_dTrigLevel == dNew)
			{
				return;
			}

			obj.m_dTrigLevel = dNew;
			obj.UpdateTrigger();

			obj.NotifyChanged(0, null);
		}

		/// <summary>
		/// Major grid options for static X major grid.
		/// </summary>
		[Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMajorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMajorXGridOptionsProperty, value);
			}
		}

		/// <summary>
		/// The equality check makes this callback a no-op when CreateDefaultMajorGrid pushes the
		/// grid it has just stored in the field.
		/// </summary>
		internal static void OnStaticMajorXGridOptionsChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			StaticXGrid gridNew = (StaticXGrid)dpcea.NewValue;

			if (obj.m_staticXGridMajorOptions == gridNew)
			{
				return;
			}

			obj.SetMajorGrid(gridNew);

			obj.NotifyChanged(0, null);
		}

		/// <summary>
		/// Major grid options for static X minor grid.
		/// </summary>
		[Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMinorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMinorXGridOptionsProperty, value);
			}
		}

		internal static void OnStaticMinorXGridOptionsChanged(DependencyObject dO, DependencyPropertyChangedEventArgs dpcea)
		{
			Triggering obj = (Triggering)dO;
			StaticXGrid gridNew = (StaticXGrid)dpcea.NewValue;

			if (obj.m_staticXGridMinorOptions == gridNew)
			{
				return;
			}

			// The same equality check applies here when CreateDefaultMinorGrid pushes its new
			// grid.
			obj.SetMinorGrid((StaticXGrid)dpcea.NewValue);

			obj.NotifyChanged(0, null);
		}

		#endregion

		#region Private --> Utilities

		/// <summary>
		/// PointLineSeries searches its own list. Every other type searches the sample data series
		/// list. A trigger series of another type gives -1.
		/// </summary>
		internal int FindTriggerSeriesIndex()
		{
			// The result is -1 unless the axis has a view and a trigger series is assigned.
			if (m_axisX != null && m_axisX.OwnerView != null && m_triggerSeries != null)
			{
				switch (m_enumTriggerSeriesType)
				{
					case TriggeringSeriesType.PointLineSeries:
						return ((ViewXY)m_axisX.OwnerView).m_listPointLineSeries.IndexOf(m_triggerSeries as PointLineSeries);

					default:
						// This branch covers every type other than PointLineSeries.
						ViewXY axview = m_axisX.OwnerView as ViewXY;
						if (axview.m_listSampleDataSeries == null)
						{
							return -1;
						}
						return axview.m_listSampleDataSeries.IndexOf(m_triggerSeries as SampleDataSeries);
				}
			}

			return -1;
		}

		/// <summary>
		/// SetCurrentValue runs OnTriggerLineSeriesIndexChanged only when the found index differs
		/// from the current value.
		/// </summary>
		internal void UpdateTriggerSeriesIndex()
		{
			SetCurrentValue(TriggerLineSeriesIndexProperty, FindTriggerSeriesIndex());
		}


		#endregion

		#region Utilities

		/// <summary>
		/// A major grid change discards both cached draw data objects, and a minor grid change
		/// discards only the minor one. Every event, whatever its caller, is then forwarded to the
		/// axis.
		/// </summary>
		internal override void Triggering_OnEvent(object sender, object sCaller, uint iCode, string sInfo)
		{
			if (sCaller == m_staticXGridMajorOptions)
			{
				if (m_drawDataMajor != null)
				{
					m_drawDataMajor.Dispose();
				}

				m_drawDataMajor = null;

				if (m_drawDataMinor != null)
				{
					m_drawDataMinor.Dispose();
				}

				m_drawDataMinor = null;
			}
			else
			if (sCaller == m_staticXGridMinorOptions)
			{
				if (m_drawDataMinor != null)
				{
					m_drawDataMinor.Dispose();
				}

				m_drawDataMinor = null;
			}

			if (m_axisX != null)
			{
				m_axisX.Triggering_OnEvent(this, sCaller, iCode, sInfo);
			}
		}

		internal override bool Triggering_Add(IChartNodeInt newParent)
		{
			bool bInitialized = base.Triggering_Add(newParent);

			// The first parent other than this object that arrives while m_axisX is null becomes
			// the axis. The cast throws if that parent is not an AxisX.
			if (newParent != this && m_axisX == null)
			{
				m_axisX = (AxisX) newParent;
				bInitialized = true;
			}

			if (m_staticXGridMajorOptions != null)
			{
				// Both grids are registered with this object as parent. The result is true if any
				// step reported initialization.
				bInitialized |= m_staticXGridMajorOptions.Triggering_Add(this);
			}

			if (m_staticXGridMinorOptions != null)
			{
				bInitialized |= m_staticXGridMinorOptions.Triggering_Add(this);
			}

			return bInitialized;
		}

		public override string ToString()
		{
			return "";
		}

		#endregion

		#region Freezable
		/// <summary>
		/// The new instance has default grids and no axis; ClonePrivates fills in the references
		/// afterwards.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new Triggering();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			Triggering obj = sourceFreezable as Triggering;
			// Only references are assigned, so the clone shares the trigger series and the axis
			// with its source.
			m_triggerSeries = obj.m_triggerSeries;
			m_axisX = obj.m_axisX;
		}
		#endregion
	}
}
