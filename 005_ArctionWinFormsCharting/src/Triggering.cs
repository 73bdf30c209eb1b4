using System;
using System.ComponentModel;
using System.Drawing.Design;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;


namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Oscilloscope triggering options.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Triggered oscilloscope view options.")]
	public class Triggering : ChartNode
	{
		#region Internals

		[NonSerialized] internal AxisX m_axisX;
		[NonSerialized] internal DrawData m_drawDataMajor;
		[NonSerialized] internal DrawData m_drawDataMinor;
		[NonSerialized] internal ILevelTriggable m_selectedSampleDataSeries;
		internal bool m_bTriggeringActive = false;
		internal TriggeringEdge m_enumEdge = TriggeringEdge.Raising;
		internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
		internal int m_iTriggerLineSeriesIndex = -1;
		internal double m_dTrigXPos = 30;
		internal double m_dTrigLevel = 10;
		
		// Coordinate system related graphical properties
		internal StaticXGrid m_staticXGridMajorOptions;
		internal StaticXGrid m_staticXGridMinorOptions;

		#endregion

		#region Public events

		/// <summary>
		/// Delegate for event OnTrigPosChanged.
		/// </summary>
		/// <param name="trigPosFound">Is trigged position found.</param>
		/// <param name="trigLevel">Trigged level.</param>
		/// <param name="triggeredXPosition">Triggered X position measured in X axis units.</param>
		/// <param name="triggerSeries">Series that is triggered.</param>
		/// <param name="chart">Chart that this axis belongs to.</param>
		[Description("Delegate for event OnTrigPosChanged.")]
		public delegate void TrigPositionChangedHandler(bool trigPosFound, double trigLevel, double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart);
		/// <summary>
		/// The triggering position has been changed.
		/// </summary>
		[Category("Events")]
		[Description("The triggering position has been changed.")]
		public event TrigPositionChangedHandler TriggeringPositionChanged;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of Triggering.
		/// </summary>
		public Triggering()
		{
			InitializeOptions();
		}

		/// <summary>
		/// Creates a new instance of Triggering.
		/// </summary>
		public Triggering(AxisX axisX)
			: base(axisX)
		{
			m_axisX = axisX;
			InitializeOptions();
		}

		#endregion
		#region Destructor

		/// <summary>
		/// Releases allocated resources.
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
			this.m_drawDataMajor = null;
			this.m_drawDataMinor = null;
			this.m_selectedSampleDataSeries = null;
			this.m_axisX = null;
			this.m_staticXGridMajorOptions = null;
			this.m_staticXGridMinorOptions = null;
			this.m_selectedSampleDataSeries = null;
			base.Dispose(disposing);

		}

		#endregion
		#region Internals
		
		internal void DisposeDrawData()
		{
			if (m_drawDataMajor != null)
				m_drawDataMajor.Dispose();
			m_drawDataMajor = null;

			if (m_drawDataMinor != null)
				m_drawDataMinor.Dispose();
			m_drawDataMinor = null;
			
		}

		/// <summary>
		/// Initializes the secondary option classes of the triggering object
		/// </summary>
		void InitializeOptions()
		{
			InitializeMajorGridOptions();
			InitializeMinorGridOptions();
		}

		/// <summary>
		/// Initializes X major grid options object.
		/// </summary>
		void InitializeMajorGridOptions()
		{	
			this.m_staticXGridMajorOptions = new StaticXGrid(this);
			m_staticXGridMajorOptions.m_bBehind = false;

			//subdiv count
			m_staticXGridMajorOptions.m_uiDivCount = 10;

			//style
			m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
            m_staticXGridMajorOptions.m_iPatternScale = 2;

			//visibility
			m_staticXGridMajorOptions.m_bVisible = false;
			
			ChartTools.CalculateGradientFill(ref m_staticXGridMajorOptions.m_colorRD, ColorRD.FromArgb(160,ColorRD.Orange), ref m_staticXGridMajorOptions.m_colorUI);
						
		}

		/// <summary>
		/// Initializes X minor grid options object.
		/// </summary>
		void InitializeMinorGridOptions()
		{				
			
			this.m_staticXGridMinorOptions = new StaticXGrid(this);
			m_staticXGridMinorOptions.m_bBehind = false;
			
			//subdiv count
			m_staticXGridMinorOptions.m_uiDivCount = 3;

			//style
			m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
            m_staticXGridMinorOptions.m_iPatternScale = 1;

			//visibility
			m_staticXGridMinorOptions.m_bVisible = false;

			ChartTools.CalculateGradientFill(ref m_staticXGridMinorOptions.m_colorRD, ColorRD.FromArgb(50, ColorRD.Orange), ref m_staticXGridMinorOptions.m_colorUI);
		
		}

		void SetStaticMajorXGridOptions(StaticXGrid options)
		{
			this.m_staticXGridMajorOptions = options;
			if (m_staticXGridMajorOptions != null)
				m_staticXGridMajorOptions.Initialize(this);
			else
				InitializeMajorGridOptions();
		}

		void SetStaticMinorXGridOptions(StaticXGrid options)
		{
			this.m_staticXGridMinorOptions = options;
			if (m_staticXGridMinorOptions != null)
				m_staticXGridMinorOptions.Initialize(this);
			else
				InitializeMinorGridOptions();
		}
		#endregion
		#region Set option

		/// <summary>
		/// Triggering series type.
		/// </summary>
		[Description("Triggering series type.")]
		[DefaultValue(TriggeringSeriesType.SampleDataSeries)]
		public TriggeringSeriesType TriggerSeriesType
		{
			get
			{
				return m_enumTriggerSeriesType;
			}
			set
			{
				this.m_enumTriggerSeriesType = value;
				// Assigning the property to itself re-resolves the index against the list for the
				// new series type. The selected series is in no other type's list, so a type change
				// clears the selection.
				TriggerLineSeriesIndex = TriggerLineSeriesIndex;//force update
			}
		}

		/// <summary>
		/// Index of series used for triggering.
		/// Give -1 when you don't want to assign it.
		/// </summary>
		[Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		[DefaultValue(-1)]
		public int TriggerLineSeriesIndex
		{
			get
			{
				// With an owner and a resolved series, the index is read live from the view's
				// list, so it follows removals and reordering; an index of -1 means that series is
				// no longer in the list.
				if (m_axisX != null)
				{
					if (m_axisX.m_owner != null)
					{
						if (m_selectedSampleDataSeries != null)
						{
							Views.ViewXY.ViewXY view = (Views.ViewXY.ViewXY)m_axisX.m_owner;
							switch (m_enumTriggerSeriesType)
							{
								case TriggeringSeriesType.PointLineSeries:
									return view.m_listPointLineSeries.IndexOf(m_selectedSampleDataSeries as PointLineSeries);
								case TriggeringSeriesType.SampleDataSeries:
									return view.m_listSampleDataSeries.IndexOf(m_selectedSampleDataSeries as SampleDataSeries);
								case TriggeringSeriesType.SampleDataBlockSeries:
									return view.m_listSampleDataBlockSeries.IndexOf(m_selectedSampleDataSeries as SampleDataBlockSeries);
								case TriggeringSeriesType.LiteLineSeries:
									return view.m_listLiteLineSeries.IndexOf(m_selectedSampleDataSeries as LiteLineSeries);
								case TriggeringSeriesType.DigitalLineSeries:
									return view.m_listDigitalLineSeries.IndexOf(m_selectedSampleDataSeries as DigitalLineSeries);
								default:
									break;
							}
						}
					}
				}

				// Without an axis, an owner or a resolved series, the last assigned index is
				// returned as stored.
				return m_iTriggerLineSeriesIndex;
			}
			set
			{
				SetTriggerLineSeriesIndex(value);
			}
		}

		/// <summary>
		/// Resolves an index into a series reference for the current series type. -1 clears the
		/// selection and counts as valid; any other index outside the list throws. With no axis or
		/// owner only the index is stored, and it is resolved later through the property.
		/// </summary>
		void SetTriggerLineSeriesIndex(int index)
		{
			if (m_axisX != null && m_axisX.m_owner != null)
			{
				Views.ViewXY.ViewXY view = (Views.ViewXY.ViewXY)m_axisX.m_owner;
				ILevelTriggable cachedSampleDataSeries = m_selectedSampleDataSeries;

				bool seriesFound = false;
				if (index == -1)
				{
					m_selectedSampleDataSeries = null;
					seriesFound = true;//this means that "no-selection" is valid selection
		
				}
				else
				{
					switch (m_enumTriggerSeriesType)
					{
						case TriggeringSeriesType.PointLineSeries:
							if (index >= 0 && index < view.m_listPointLineSeries.Count)
							{
								m_selectedSampleDataSeries = view.m_listPointLineSeries[index];
								seriesFound = true;
							}
							break;
						case TriggeringSeriesType.SampleDataSeries:
							if (view.m_listSampleDataSeries != null &&
								index >= 0 && index < view.m_listSampleDataSeries.Count)
							{
								m_selectedSampleDataSeries = view.m_listSampleDataSeries[index];
								seriesFound = true;
							}
							break;
						case TriggeringSeriesType.SampleDataBlockSeries:
							if (view.m_listSampleDataBlockSeries != null &&
								index >= 0 && index < view.m_listSampleDataBlockSeries.Count)
							{
								m_selectedSampleDataSeries = view.m_listSampleDataBlockSeries[index];
								seriesFound = true;
							}
							break;
						case TriggeringSeriesType.LiteLineSeries:
							if (view.m_listLiteLineSeries != null &&
								index >= 0 && index < view.m_listLiteLineSeries.Count)
							{
								m_selectedSampleDataSeries = view.m_listLiteLineSeries[index];
								seriesFound = true;
							}
							break;
						case TriggeringSeriesType.DigitalLineSeries:
							if (view.m_listDigitalLineSeries != null &&
								index >= 0 && index < view.m_listDigitalLineSeries.Count)
							{
								m_selectedSampleDataSeries = view.m_listDigitalLineSeries[index];
								seriesFound = true;
							}
							break;
						default:
							break;
					}
				}

				if (!seriesFound)
				{
					throw new Exception("No series found with given parameters.");
				}
				else
				{
					// A change notification is raised only when the resolved series differs, so
					// setting the same index again redraws nothing.
					if (m_selectedSampleDataSeries != cachedSampleDataSeries)
					{
						NodeChanged(this, this, 0u, "");
						
					}

				}
			}

			// The index is stored even when no view is attached yet, so a value given before the
			// axis is owned is kept.
			this.m_iTriggerLineSeriesIndex = index;

			TriggerIfNeeded();
		}

		/// <summary>
		/// Major X axis grid options.
		/// </summary>
		[Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions
		{
			get
			{
				return this.m_staticXGridMajorOptions;
				
			}
			set
			{
				this.SetStaticMajorXGridOptions(value);
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Minor X axis grid options.
		/// </summary>
		[Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions
		{
			get
			{
				return this.m_staticXGridMinorOptions;
				
			}
			set
			{
				this.SetStaticMinorXGridOptions(value);
				NodeChanged(this, this, 0u, "");
			}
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
				return this.m_bTriggeringActive;
			}
			set
			{
				this.m_bTriggeringActive = value;
				TriggerIfNeeded();
				NodeChanged(this, this, 0u, "");
			}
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
				return this.m_enumEdge;
			}
			set
			{
				this.m_enumEdge = value;
				TriggerIfNeeded();
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// This percentual X axis position is seek for finding the triggering level.
		/// Level measured in Y axis units. 
		/// Position is measured in percents.
		/// Common user cases:
		/// 30% (default)
		/// see 30% before trigged pos
		/// see 70% after trigged pos
		/// TriggeringXPosition=30
		/// TriggerLevel=0
		/// 0% most left (trigged pos at most left)
		/// 100% most right (trigged pos at most right)
		/// This means that how earlier the trigging will happen for the end user.
		/// </summary>
		[Description("Percents of graph width where the triggered position is drawn.")]
		[DefaultValue(typeof(double), "30")]
		public double TriggeringXPosition
		{
			get
			{
				return this.m_dTrigXPos;
			}
			set
			{
				// The value is clamped to 0..100 because it is a percentage of the axis width; 150
				// becomes 100.
				if (value < 0)
					value = 0;
				if (value > 100)
					value = 100;
				this.m_dTrigXPos = value;
				TriggerIfNeeded();
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Trigger level in units of Y axis of triggering line series.
		/// </summary>
		[Description("Trigger level in units of Y axis of triggering line series.")]
		[DefaultValue(typeof(double), "10")]
		public double TriggerLevel
		{
			get
			{
				return this.m_dTrigLevel;
			}
			set
			{
				this.m_dTrigLevel = value;
				TriggerIfNeeded();
				NodeChanged(this, this, 0u, "");
			}
		}
		#endregion

		#region Seek of the triggering  

		/// <summary>
		/// Seek for triggering position.
		/// Relies on m_bTriggeringActive to be true.
		/// </summary>
		/// <param name="triggeredXPosition">Triggered X position measured in X axis units.</param>
		/// <returns>true if the triggering position was found</returns>
		public bool SeekToTrigger(out double triggeredXPosition)
		{
			// Written before any early return so the out parameter is always assigned; it stays 0
			// when no crossing is found.
			triggeredXPosition = 0;
			//is method usable
			if (!m_bTriggeringActive)
				return false;

			//is sample data series used for trigger reference
			SeriesBaseXY sdseries = m_selectedSampleDataSeries as SeriesBaseXY;
			// Only series deriving from SeriesBaseXY and attached to a view can be searched; any
			// other ILevelTriggable returns false without raising the event.
			if (sdseries == null || sdseries.m_viewXY == null)
				return false;

			//difference between min and max
			double minMaxDiff = m_axisX.m_dMaximum - m_axisX.m_dMinimum;

			//trigging level
			double trigLev = m_dTrigLevel;

			//find
			double minPos = m_axisX.m_dScrollPos - 2 * minMaxDiff + m_dTrigXPos / 100 * minMaxDiff;
			// The search window ends at the scroll position and starts two view widths earlier,
			// shifted by the trigger percentage. Example: range 0..10 (width 10), scroll position
			// 100, trigger at 30 gives a start of 100 - 20 + 3 = 83.
			double foundPos;

			if (m_selectedSampleDataSeries.SeekTriggerPos(out foundPos, trigLev, minPos, m_axisX.m_dScrollPos, m_enumEdge))
			{
				//triggered at foundPos!
				triggeredXPosition = foundPos;
				// The crossing is placed at the trigger percentage of the width. Example: found at
				// 90, width 10, trigger at 30 gives minimum 87 and maximum 97.
				double maxPos = triggeredXPosition + (100 - m_dTrigXPos) / 100 * minMaxDiff;

				//update axis
				m_axisX.m_dMinimum = triggeredXPosition - m_dTrigXPos / 100 * minMaxDiff;
				m_axisX.m_chart.RaiseEvent(TriggeringPositionChanged, new object[] {true, m_dTrigLevel, triggeredXPosition, m_selectedSampleDataSeries, m_axisX.m_chart});
				this.m_axisX.Maximum = maxPos;

				return true;
			}
			else
			{
				// The event also fires on failure with false and an X of 0, so listeners can tell
				// a lost trigger apart from no event.
				m_axisX.m_chart.RaiseEvent(TriggeringPositionChanged, new object[] {false, m_dTrigLevel, triggeredXPosition, m_selectedSampleDataSeries, m_axisX.m_chart});
				return false;
			}
		}

		/// <summary>
		/// Seeks again after any setting change, but only while triggering is active; the result is
		/// used through the axis update and the event.
		/// </summary>
		void TriggerIfNeeded()
		{
			if (m_bTriggeringActive)
			{
				//Do triggering
				double triggeredXPosition;
				SeekToTrigger(out triggeredXPosition);
			}
		}
		#endregion
		#region --- BaseOptionsClasses ---
		internal override void NodeChanged(object sender, object node, uint flags, string scenario)
		{
			// A change to the major grid drops both cached draw data objects, while a minor grid
			// change drops only the minor one.
			if (node == m_staticXGridMajorOptions)
			{
				DisposeDrawData();
			}

			else if (node == m_staticXGridMinorOptions)
			{
				// The minor draw data is disposed and its reference cleared.
				if (m_drawDataMinor != null)
					m_drawDataMinor.Dispose();
				m_drawDataMinor = null;
			}

			//recurse upwards
			if (m_axisX != null)
				m_axisX.NodeChanged(this, node, flags, scenario);
		}

		internal override bool Initialize(IChartNodeInt owner)
		{
			bool changed = base.Initialize(owner);
			// The owner is adopted as the axis only on first initialization; later calls keep the
			// existing axis.
			if (!ReferenceEquals(owner, this))
			{
				if (m_axisX == null)
				{
					m_axisX = (AxisX)owner;
					changed = true;
				}
			}

			//pass owner of chart to current instance
			if (m_staticXGridMajorOptions != null)
			{
				changed |= m_staticXGridMajorOptions.Initialize(this);
			}
			if (m_staticXGridMinorOptions != null)
			{
				changed |= m_staticXGridMinorOptions.Initialize(this);
			}

			return changed;
		}
		#endregion

		#region --- ToString ---
		/// <summary>
		/// Prevent long filters.
		/// </summary>
		public override string ToString()
		{
			// An empty string keeps the property grid from showing a long summary text.
			return "";
		}
		#endregion

	}

}
