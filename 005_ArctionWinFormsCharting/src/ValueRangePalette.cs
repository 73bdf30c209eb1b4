/*
 * Maps a numeric value to a color through a list of palette steps, each holding an upper bound and
 * a color. The user-editable source list feeds two derived lists. The painting-order list holds
 * the same step objects, sorted by bound, with those below MinValue dropped. The copied list holds
 * new steps whose bounds may be mapped into a 3D surface's coordinates. Setters, Initialize and
 * step notifications rebuild these lists, and GetColorByValue reads the copied list to pick a
 * discrete or blended color.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Series3D;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Value range palette.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Value range palette.")]
	public class ValueRangePalette : ChartNode
	{
		/// <summary>
		/// Delegate for FormatStepValueText event.
		/// </summary>
		/// <param name="sender">Sender must be cast to LightningChart type in order to get LightningChart instance.</param>
		/// <param name="step">Step value to format.</param>
		[Description("Delegate for FormatStepValueText event.")]
		public delegate string FormatStepValueTextHandler(object sender, double step);

		/// <summary>
		/// Format PaletteStep Value text event.
		/// </summary>
		[Category("Chart")]
		[Description("Format PaletteStep Value text event.")]
		[field: NonSerialized]
		public event FormatStepValueTextHandler FormatStepValueText;

		/// <summary>
		/// Returns null when no handler is attached. With several handlers attached, the delegate
		/// call returns only the last handler's string.
		/// </summary>
		internal string FormatStepValue(double step)
		{
			if (this.FormatStepValueText != null)
			{
				return this.FormatStepValueText(this, step);
			}
			return null;
		}

		#region Variables

		internal PaletteType m_type = PaletteType.Gradient;
		/// <summary>
		/// Written only by Initialize, which stores the current source step count here.
		/// </summary>
		internal int m_iListStepLastCount = 0;
		/// <summary>
		/// Lower cutoff. CreateSortedSteps drops painting-order steps whose bound is below it, and
		/// a reversed surface palette uses it as the bound of one extra copied step.
		/// </summary>
		internal double m_dMinValue = 0;

		
		internal bool m_bShowMinValueLegendLabel = true;

		/// <summary>
		/// Copies rebuilt by UpdateSortedSteps and read by GetColorByValue. The list is not
		/// serialized, so OnDeserialized recreates it empty.
		/// </summary>
		[NonSerialized]
		internal List<PaletteStep> m_listStepsSorted = new List<PaletteStep>();
		/// <summary>
		/// Holds the same objects as m_listSteps, sorted ascending by bound with steps under
		/// MinValue removed; rebuilt by CreateSortedSteps.
		/// </summary>
		[NonSerialized]
		internal List<PaletteStep> m_listStepsPaintingOrderSorted = new List<PaletteStep>();

		/// <summary>
		/// The source steps. Dispose, InitSteps and the Steps setter dispose the steps they
		/// replace.
		/// </summary>
		internal List<PaletteStep> m_listSteps;

		#endregion
		#region Destructor

		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_listSteps != null)
					DisposeSteps();
				if (m_listStepsPaintingOrderSorted != null)
					m_listStepsPaintingOrderSorted.DisposeItems();
				if (m_listStepsSorted != null)
					m_listStepsSorted.DisposeItems();
			}
			base.Dispose(disposing);
		}


		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of ValueRangePalette.
		/// </summary>
		public ValueRangePalette()
		{
			// No copied list is built here. Initialize or GetColorByValue builds it later, because
			// its count of zero then differs from the four default steps.
			InitValues();
		}

		/// <summary>
		/// Creates a new instance of ValueRangePalette.
		/// </summary>
		public ValueRangePalette(IChartNode ownerSeries)
			: base(ownerSeries)
		{
			InitValues();
			UpdateSortedSteps();
		}

		#endregion

		#region Initialization
		private void InitValues()
		{
			InitSteps();
			this.m_type = PaletteType.Gradient;
			m_dMinValue = 0;
		}

		void InitSteps()
		{
			// Existing source steps are disposed before new defaults are added, and the same list
			// instance is reused.
			DisposeSteps();
			m_listSteps = new List<PaletteStep>();
			//default values
			m_listSteps.Add(new PaletteStep(this, ColorRD.Red.ToColorUI(), 25));
			// The default bounds are 25, 50, 75 and 100, colored red, blue, lime and white, the
			// same as CreateDefaultSteps.
			m_listSteps.Add(new PaletteStep(this, ColorRD.Blue.ToColorUI(), 50));
			m_listSteps.Add(new PaletteStep(this, ColorRD.Lime.ToColorUI(), 75));
			m_listSteps.Add(new PaletteStep(this, ColorRD.White.ToColorUI(), 100));
		}

		internal void DisposeSteps()
		{
			if (m_listSteps != null)
			{
				foreach (PaletteStep ps in m_listSteps)
				{
					ps.Dispose();
				}
				m_listSteps.Clear();
			}
		}

		internal void UpdateSortedSteps()
		{
			if (m_listSteps != null)
			{
				// The painting-order list is refreshed first. The rest of the method rebuilds the
				// copied list from scratch, disposing the previous copies.
				CreateSortedSteps();
				if (m_listStepsSorted == null)
				{
					m_listStepsSorted = new List<PaletteStep>();
				}
				else
				{
					foreach (var item in m_listStepsSorted)
					{
						item.Dispose();
					}
					m_listStepsSorted.Clear();
				}

				List<PaletteStep> allSteps = new List<PaletteStep>();

				PointDouble3D pd;
				double maxY3d = 0;
				foreach (PaletteStep s in m_listSteps)
				{
					if (s != null)
						s.Initialize(this);

					//compensate steps to real-3d matrix in a surface3d series - otherwise, the
					//resulting palette painting may look incorrect depending on the mode of a mask.

					//Regular or Enhanced with uncontinus mask
					pd = new PointDouble3D(0, s.m_dMaxValue, 0);

					// For a surface series inside a 3D view, each bound is passed through
					// Calc3DTo2DV2Point and only the Y of the result is kept. Otherwise the bound
					// is copied unchanged.
					if ((m_owner is SurfaceSeries3DBase))
					{
						SurfaceSeries3DBase baseSeries = m_owner as SurfaceSeries3DBase;
						if (baseSeries.m_owner != null)
						{
							maxY3d = (baseSeries.m_owner as Views.View3D.View3D).Calc3DTo2DV2Point(pd.X, pd.Y, pd.Z, baseSeries).Y;
						}
					}
					else
					{
						maxY3d = s.m_dMaxValue;
					}

					PaletteStep newPs = new PaletteStep(this);
					newPs.m_dMaxValue = maxY3d;
					newPs.SetColor(s.m_colorUI);
					allSteps.Add(newPs);

				}

				//sort! simple sort.
				Comparison<PaletteStep> comp = new Comparison<PaletteStep>(CompareSteps);
				// List.Sort is not stable, so among steps with equal bounds, which copy survives
				// the pass below does not follow list order.
				allSteps.Sort(comp);


				//tune values when the palette is reversed , e.g setting the minValue value
				//A working example could be a surface 3d plot with a yAxis reverseAxis=true.
				if (m_owner is Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase)
				{
					Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase sfBase = m_owner as Arction.WinForms.Charting.Series3D.SurfaceSeries3DBase;
					// A reversed surface palette gets one extra step whose bound is MinValue,
					// passed through the same view call when the surface has a view.
					if (sfBase.m_paletteOptions != null && sfBase.m_paletteOptions.m_bReversed == true)
					{
						pd = new PointDouble3D(0, m_dMinValue, 0);
						maxY3d = sfBase.m_owner != null ? (sfBase.m_owner as Views.View3D.View3D).Calc3DTo2DV2Point(pd.X, pd.Y, pd.Z, sfBase).Y : m_dMinValue;

						PaletteStep newPs = new PaletteStep(this);
						newPs.m_dMaxValue = maxY3d;
						int count = allSteps.Count;
						if (m_type == PaletteType.Gradient)
						{
							// In gradient mode the extra step takes the color of the highest
							// sorted step.
							if (count > 0)
								newPs.SetColor(allSteps[count - 1].m_colorUI);

							allSteps.Add(newPs);

						}
						else
						{
							allSteps.Add(newPs);
							count = allSteps.Count;
						
							// In discrete mode the colors shift up by one step. Colors A, B, C
							// plus the extra step become A, A, B, C.
							for(int i=count-1;i>0;i--)
							{
								allSteps[i].SetColor(allSteps[i-1].m_colorUI);
							}					
						}

					}
				}
				// The extra step is appended after sorting, so this pass keeps it only if its
				// bound exceeds the bound before it. A step is kept when it comes first or its
				// bound is strictly above the previous item's. Bounds 25, 50, 50, 75 keep 25, 50,
				// 75, and the dropped copy is disposed.
				double prevVal = double.MinValue;
				int n2 = 0;
				foreach (PaletteStep item in allSteps)
				{
					bool addThis = false;
					if (n2 == 0)
					{
						addThis = true;
					}
					else
					{
						addThis = (item.m_dMaxValue > prevVal);
					}
					n2 += 1;
					prevVal = item.m_dMaxValue;

					//is overlap. Remove it.
					if (addThis)
					{
						m_listStepsSorted.Add(item);
					}
					else
					{
						item.Dispose();
					}
				}
			}
		}

		void CreateSortedSteps()
		{
			if (m_listSteps != null)
			{
				if (m_listStepsPaintingOrderSorted == null)
				{
					m_listStepsPaintingOrderSorted = new List<PaletteStep>();
				}
				else
					m_listStepsPaintingOrderSorted.Clear();
				m_listStepsPaintingOrderSorted.AddRange(m_listSteps);

				//sort! simple sort.
				Comparison<PaletteStep> comp = new Comparison<PaletteStep>(CompareSteps);
				// Only leading items need checking, because the list is sorted. With the default
				// bounds and MinValue 30, the 25 step is removed and 50, 75 and 100 remain.
				m_listStepsPaintingOrderSorted.Sort(comp);

				//remove steps in which values are _ BELOW _ the minimum value that is set.
				while (0 < m_listStepsPaintingOrderSorted.Count && m_listStepsPaintingOrderSorted[0].m_dMaxValue < m_dMinValue)
				{
					m_listStepsPaintingOrderSorted.RemoveAt(0);
				}
			}
		}

		static int CompareSteps(PaletteStep step1, PaletteStep step2)
		{
			if (step1.m_dMaxValue < step2.m_dMaxValue)
				return -1;
			else if (step1.m_dMaxValue == step2.m_dMaxValue)
				return 0;
			else
				return 1;
		}

		#endregion

		#region Set Options

		/// <summary>
		/// Palette steps.
		/// </summary>
		[Description("Palette steps.")]
		public List<PaletteStep> Steps
		{
			get
			{
				return this.m_listSteps;
			}
			set
			{
				//Dispose existing, if exists
				if (m_listSteps != null && !ReferenceEquals(m_listSteps, value))
				{
					foreach (PaletteStep ps in m_listSteps)
					{
						// Old steps that also appear in the new list are kept; the rest are
						// disposed. The old list is then cleared, which empties it for anyone
						// still holding it.
						if (value == null || !value.Contains(ps))
							ps.Dispose();
					}
					m_listSteps.Clear();
				}

				this.m_listSteps = value;
				// Assigned steps are bound to this palette, and a null assignment falls back to
				// the four default steps.
				if (m_listSteps != null)
				{
					foreach (PaletteStep step in m_listSteps)
					{
						if (step != null)
							step.Initialize(this);
					}
				}
				else
					InitSteps();

				UpdateSortedSteps();
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Step minimum value.
		/// </summary>
		[Description("Step minimum value.")]
		[DefaultValue(typeof(double), "0")]
		public double MinValue
		{
			get
			{
				return m_dMinValue;
			}
			set
			{
				m_dMinValue = value;
				// Only the painting-order list is rebuilt here. The copied list, including a
				// reversed surface's MinValue step, changes on the next UpdateSortedSteps.
				CreateSortedSteps();
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Palette coloring type.
		/// </summary>
		[Description("Palette coloring type.")]
		[DefaultValue(PaletteType.Gradient)]
		public PaletteType Type
		{
			get
			{
				return this.m_type;
			}
			set
			{
				// No list is rebuilt here. The type is read during color lookup, and for a
				// reversed surface during the next UpdateSortedSteps.
				this.m_type = value;
				NodeChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Show palette step minimum label.
		/// </summary>
		[Description("Show palette step minimum label.")]
		[DefaultValue(true)]
		public bool ShowMinValueLegendLabel
		{
			get
			{
				return m_bShowMinValueLegendLabel;
			}
			set
			{
				m_bShowMinValueLegendLabel = value;
				NodeChanged(this, this, 0u, "");
			}
		}

		#endregion
		#region GetColor
		/// <summary>
		/// Getting color by value. 
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="color">Color</param>
		/// <returns>true if color was found</returns>
		public bool GetColorByValue(double value, out System.Drawing.Color color)
		{
			color = ColorRD.Transparent.ToColorUI();
			// The copied list is rebuilt whenever its count differs from the source step count.
			if (m_listStepsSorted.Count != (m_listSteps != null ? m_listSteps.Count : 0))
				UpdateSortedSteps();

			int count = m_listStepsSorted.Count;
			if (count == 0)
				return false;

			if (count == 1)
			{
				color = m_listStepsSorted[0].m_colorUI;
				return true;
			}
			if (m_owner is SurfaceSeries3DBase)
			{
				SurfaceSeries3DBase sbase = (SurfaceSeries3DBase)m_owner;
				// The value is mapped the same way as the bounds, so both are compared in one
				// space.
				value = (sbase.m_owner as Views.View3D.View3D).Calc3DTo2DV2Point(0, value, 0, sbase).Y;
			}

			if (m_type == PaletteType.Gradient)
			{
				for (int n = 0; n < count; ++n)
				{
					if (value <= m_listStepsSorted[n].m_dMaxValue)
					{
						if (n > 0)
						{
							// The ratio is the value's position between the neighbouring bounds,
							// in percent. With red at 25 and blue at 50, value 37.5 gives 12.5 /
							// 25 * 100 = 50, a color halfway from red to blue.
							double ratio = (value - m_listStepsSorted[n - 1].m_dMaxValue) / (m_listStepsSorted[n].m_dMaxValue - m_listStepsSorted[n - 1].m_dMaxValue) * 100;
							color = m_listStepsSorted[n - 1].m_colorRD.CalculateGradient(m_listStepsSorted[n].m_colorRD, ratio).ToColorUI();

							return true;
						}
						else
						{
							color = m_listStepsSorted[n].m_colorUI;
							return true;
						}
					}
				}
				// Values above the highest bound get its color, but the method returns false.
				color = m_listStepsSorted[count - 1].m_colorUI;
			}
			else if (m_type == PaletteType.Discrete)
			{
				for (int n = 0; n < count; ++n)
				{
					if (value <= m_listStepsSorted[n].m_dMaxValue)
					{

						// Discrete mode uses the first bound at or above the value. With the
						// default steps, 60 gives lime.
						color = m_listStepsSorted[n].m_colorUI;
						return true;

					}
				}
				color = m_listStepsSorted[count - 1].m_colorUI;
			}
			// Any other palette type leaves the color transparent.
			return false;
		}
		#endregion
		#region Initialize
		internal override bool Initialize(IChartNodeInt owner)
		{
			bool changed = base.Initialize(owner);
			if (m_listSteps != null)
			{
				foreach (PaletteStep item in m_listSteps)
				{
					if (item != null)
						changed |= item.Initialize(this);
				}
			}

			int currentCount = m_listSteps != null ? m_listSteps.Count : 0;
			if (m_listStepsSorted != null)
			{
				// A source count that differs from the copies' count marks the palette as changed,
				// which triggers the rebuild below.
				changed |= currentCount != m_listStepsSorted.Count;
			}

			m_iListStepLastCount = currentCount;

			if (changed)
			{
				UpdateSortedSteps();
			}

			return changed;
		}
		#endregion
		#region Notifications

		/// <summary>
		/// A change from any step rebuilds the derived lists before the notification goes upward
		/// with this palette as sender.
		/// </summary>
		internal override void NodeChanged(object sender, object node, uint flags, string scenario)
		{
			//live list of steps must be updated
			if (node is PaletteStep)
				UpdateSortedSteps();

			base.NodeChanged(this, node, flags, scenario);
		}
		#endregion
		#region ToString

		/// <summary>
		/// Prevent long filters.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion
		#region Interfaces
		

		/// <summary>
		/// Serialization (.NET) : OnDeserialized.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The lists are recreated in OnDeserialized method:
			m_listStepsPaintingOrderSorted = new List<PaletteStep>();
			// The non-serialized lists come back null after deserialization. Empty lists let
			// Initialize and GetColorByValue rebuild them.
			m_listStepsSorted = new List<PaletteStep>();
		}

		#endregion

		/// <summary>
		/// Returns default steps in an array used by LightningChart.
		/// </summary>
		public static List<PaletteStep> CreateDefaultSteps()
		{
			//add new instances.
			return new List<PaletteStep>(4)
						{
							new PaletteStep()
							{
								// Each call returns new, ownerless steps. The Steps setter
								// initializes them with the palette they are assigned to.
								Color = ColorRD.Red.ToColorUI(),
								MaxValue = 25
							},
							new PaletteStep()
							{
								Color= ColorRD.Blue.ToColorUI(),
								MaxValue = 50
							},
							new PaletteStep()
							{
								Color = ColorRD.Lime.ToColorUI(),
								MaxValue = 75
							},
							new PaletteStep()
							{
								Color= ColorRD.White.ToColorUI(),
								MaxValue = 100
							}
			};
		}
	}
}
