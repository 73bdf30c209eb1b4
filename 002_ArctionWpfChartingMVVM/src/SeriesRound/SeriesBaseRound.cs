/*
 * Provides the shared base for series drawn in round chart views. It keeps line, point, title,
 * palette and visibility settings as WPF dependency properties and mirrors each into an internal
 * field that hit testing and the rest of the chart code read. A property set runs a static change
 * callback that returns early if the mirror field already matches; otherwise it updates the field,
 * and the Set* helpers fall back to a freshly built default object when given null, before the
 * callback calls InvalidateDependentObjects with a mask. Construct builds the default child
 * objects and the legend box object. FreeDrawData releases cached draw data, and Dispose releases
 * the child objects.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.RenderingEngine;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;

using DrawData = Arction.RenderingEngine.DrawData;

namespace Arction.Wpf.ChartingMVVM.SeriesRound
{
	/// <summary>
	/// PolarSeries base class. 
	/// </summary>
	[Serializable]
	[Description("PolarSeries base class.")]
	public abstract class SeriesBaseRound : DraggableObject, IDisposable, IDDContainer, ILegendBoxObjectContainer
	{
		#region Dependency properties

		/// <summary> Identifies the <see cref="LineVisible"/> dependency property. </summary>
		public static readonly DependencyProperty LineVisibleProperty = DependencyProperty.Register(nameof(LineVisible),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnLineVisiblePropertyChanged));

		/// <summary> Identifies the <see cref="LineStyle"/> dependency property. </summary>
		public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(nameof(LineStyle),
			typeof(LineStyle), typeof(SeriesBaseRound), new PropertyMetadata(null, OnLineStylePropertyChanged));

		/// <summary> Identifies the <see cref="ColorStyle"/> dependency property. </summary>
		public static readonly DependencyProperty ColorStyleProperty = DependencyProperty.Register(nameof(ColorStyle),
			typeof(PolarColorStyle), typeof(SeriesBaseRound), new PropertyMetadata(PolarColorStyle.LineStyle, OnColorStylePropertyChanged));

		/// <summary> Identifies the <see cref="ValueRangePalette"/> dependency property. </summary>
		public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(nameof(ValueRangePalette),
			typeof(ValueRangePalette), typeof(SeriesBaseRound), new PropertyMetadata(null, OnPalettePropertyChanged));

		/// <summary> Identifies the <see cref="PointsVisible"/> dependency property. </summary>
		public static readonly DependencyProperty PointsVisibleProperty = DependencyProperty.Register(nameof(PointsVisible),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(false, OnPointsVisiblePropertyChanged));

		/// <summary> Identifies the <see cref="PointStyle"/> dependency property. </summary>
		public static readonly DependencyProperty PointStyleProperty = DependencyProperty.Register(nameof(PointStyle),
			typeof(PointShapeStyle), typeof(SeriesBaseRound), new PropertyMetadata(null, OnPointStylePropertyChanged));

		/// <summary> Identifies the <see cref="CursorTrackEnabled"/> dependency property. </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty = DependencyProperty.Register(nameof(CursorTrackEnabled),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnCursorTrackEnabledPropertyChanged));

		/// <summary> Identifies the <see cref="Title"/> dependency property. </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title),
			typeof(RoundSeriesTitle), typeof(SeriesBaseRound), new PropertyMetadata(null, OnTitlePropertyChanged));

		/// <summary> Identifies the <see cref="OwnerView"/> dependency property. </summary>
		private static readonly DependencyPropertyKey OwnerViewProperty = DependencyProperty.RegisterReadOnly(nameof(OwnerView),
			typeof(ViewRoundBase), typeof(SeriesBaseRound), new PropertyMetadata(null, OnOwnerViewPropertyChanged));

		/// <summary> Identifies the <see cref="Visible"/> dependency property. </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnVisiblePropertyChanged));

		/// <summary> Identifies the <see cref="ShowInLegendBox"/> dependency property. </summary>
		public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register(nameof(ShowInLegendBox),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnShowInLegendBoxPropertyChanged));

		/// <summary> Identifies the <see cref="ClipInsideGraph"/> dependency property. </summary>
		public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register(nameof(ClipInsideGraph),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnClipInsideGraphPropertyChanged));

		/// <summary> Identifies the <see cref="IncludeInAutoFit"/> dependency property. </summary>
		public static readonly DependencyProperty IncludeInAutoFitProperty = DependencyProperty.Register(nameof(IncludeInAutoFit),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnIncludeInAutoFitPropertyChanged));

		/// <summary> Identifies the <see cref="AllowMarkerSnapping"/> dependency property. </summary>
		public static readonly DependencyProperty AllowMarkerSnappingProperty = DependencyProperty.Register(nameof(AllowMarkerSnapping),
			typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, OnAllowMarkerSnappingPropertyChanged));

		#endregion Dependency properties


		#region Non-dependency properties


		/// <summary>
		/// Gets or sets is line visible or not.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets is line visible or not. This is a dependency property.")]
		[DefaultValue(true)]
		public bool LineVisible
		{
			// Reads the dependency property, while hit testing reads the m_bLineVisible mirror,
			// which only OnLineVisiblePropertyChanged updates.
			get => (bool)GetValue(LineVisibleProperty);
			set => SetValue(LineVisibleProperty, value);
		}

		/// <summary>
		/// Gets or sets line style.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets line style. This is a dependency property.")]
		public LineStyle LineStyle
		{
			// Setting null does not leave the series without a style: SetLineStyle replaces null
			// with a new default style.
			get => (LineStyle)GetValue(LineStyleProperty);
			set => SetValue(LineStyleProperty, value);
		}

		/// <summary>
		/// Turn on coloring by Value
		/// </summary>
		[Description("Turn on coloring by Value.")]
		public PolarColorStyle ColorStyle
		{
			// Mirrored into m_ColorStyle through SetColorStyle when the value changes.
			get => (PolarColorStyle)GetValue(ColorStyleProperty);
			set => SetValue(ColorStyleProperty, value);
		}

		/// <summary>
		/// Palette for color by Value
		/// </summary>
		[Description("Palette for color by Value.")]
		public ValueRangePalette ValueRangePalette
		{
			// Unlike LineStyle, PointStyle and Title, a null palette is stored as null and not
			// replaced by a default.
			get => (ValueRangePalette)GetValue(PaletteProperty);
			set => SetValue(PaletteProperty, value);
		}

		/// <summary>
		/// Gets or sets if points are visible or not.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if points are visible or not. This is a dependency property.")]
		[DefaultValue(false)]
		public bool PointsVisible
		{
			get => (bool)GetValue(PointsVisibleProperty);
			set => SetValue(PointsVisibleProperty, value);
		}

		/// <summary>
		/// Gets or sets point style.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets point style. This is a dependency property.")]
		public PointShapeStyle PointStyle
		{
			// Setting null makes SetPointStyle build the default style, a red-to-black circle of
			// 10 by 10.
			get => (PointShapeStyle)GetValue(PointStyleProperty);
			set => SetValue(PointStyleProperty, value);
		}

		/// <summary>
		/// Gets or sets if enlists the series title text in Legend box of the chart.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get => (bool)GetValue(ShowInLegendBoxProperty);
			set => SetValue(ShowInLegendBoxProperty, value);
		}

		/// <summary>
		/// Gets or sets series title.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public RoundSeriesTitle Title
		{
			// Setting null makes SetTitle build a hidden default title, so m_title is non-null
			// after any assignment.
			get => (RoundSeriesTitle)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Gets owner view.")]
		public ViewRoundBase OwnerView => mFatherNode as ViewRoundBase;

		/// <summary>
		/// Gets or sets if the series is visible.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if the series is visible. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get => (bool)GetValue(VisibleProperty);
			set => SetValue(VisibleProperty, value);
		}

		/// <summary>
		/// Defines if the series is drawn outside the main chart circle.
		/// </summary>
		[Description("Defines if the series is drawn outside the main chart circle.")]
		[DefaultValue(true)]
		public bool ClipInsideGraph
		{
			// The getter inverts m_bDrawOutside instead of calling GetValue, so it reports the
			// last value OnClipInsideGraphPropertyChanged applied. For example, setting false
			// stores m_bDrawOutside = true, and the getter then returns false.
			get => !m_bDrawOutside;
			set => SetValue(ClipInsideGraphProperty, value);
		}

		/// <summary>
		/// Defines if the series affects ZoomToFit operations.
		/// </summary>
		[Description("Defines if the series affects ZoomToFit operations.")]
		[DefaultValue(true)]
		public bool IncludeInAutoFit
		{
			// Returns the backing field that SetIncludeInAutoFit keeps in step with the dependency
			// property.
			get => m_bIncludeInAutoFit;
			set => SetValue(IncludeInAutoFitProperty, value);
		}

		/// <summary>
		/// Defines if the series can be snapped to by markers.
		/// </summary>
		[Description("Defines if the series can be snapped to by markers. ")]
		public bool AllowMarkerSnapping
		{
			// Returns the backing field; the setter only reaches it through
			// OnAllowMarkerSnappingPropertyChanged.
			get => m_bAllowMarkerSnapping;
			set => SetValue(AllowMarkerSnappingProperty, value);
		}

		/// <summary>
		/// Gets or sets if cursor tracking is enabled.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			// Mirrored into m_bEnableCursorTracking by its change callback.
			get => (bool)GetValue(CursorTrackEnabledProperty);
			set => SetValue(CursorTrackEnabledProperty, value);
		}
		#endregion Non-dependency properties

		#region Private
		#region Cached fields not needed for serialization
		/// <summary>
		/// Render-engine draw data for the area fill. IsPositionOver hit-tests it for
		/// AreaSeriesPolar, and FreeDrawData disposes it.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawArea;
		[NonSerialized]
		internal DrawData m_drawLine;
		[NonSerialized]
		internal DrawData m_drawPoints;
		[NonSerialized]
		internal DrawData m_drawAreaBackGradient;
		[NonSerialized]
		internal DrawData m_drawAreaFrontGradient;
		[NonSerialized]
		internal DrawData m_drawLabels;

		/// <summary>
		/// Holds the inverse of ClipInsideGraph, so true means drawing may extend outside the chart
		/// circle; it is serialized, unlike the cached draw data around it.
		/// </summary>
		private bool m_bDrawOutside;

		/// <summary>
		/// Not serialized, so OnDeserialized rebuilds it; Construct creates it for newly built
		/// series.
		/// </summary>
		[NonSerialized]
		internal LegendBoxObject m_legendBoxObject;

		/// <summary>
		/// Cleared by InvalidateValidData to mark the series data as needing revalidation.
		/// </summary>
		[NonSerialized]
		internal bool m_bValidData;

		/// <summary>
		/// Set whenever draw data is freed, clipping changes or OnPropertyChanged reports a change,
		/// so the fill gradients get rebuilt.
		/// </summary>
		[NonSerialized]
		internal bool m_bDirtyFillGradient = true;

		#endregion Cached fields not needed for serialization

		#region Implementation of interface IDDContainer

		/// <summary>
		/// The interface call runs the virtual FreeDrawData with bFull left false.
		/// </summary>
		void IDDContainer.FreeDrawData() =>
			FreeDrawData();

		#endregion Implementation of interface IDDContainer
		#endregion Private

		#region From VisualObject
		/// <summary>
		/// Hit-tests in render-device pixels, checking points first, then the line, then the area
		/// fill of AreaSeriesPolar. It only checks layers that are currently shown.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Without an engine or render device there is no draw data to test against, so nothing
			// counts as a hit.
			if (m_engine == null || m_engine.m_rd == null)
				return false;

			// Converts DIP coordinates to device pixels in place, so the later checks work in one
			// coordinate space.
			if (useDIP)
				ConvertPointFromDIP(ref x, ref y);

			// With inner-circle clipping, positions inside the clipped centre are never hits. On a
			// normal axis that is an amplitude below the minimum; on a reversed axis it is an
			// amplitude above the maximum, because the reversed axis puts the maximum at the
			// centre.
			if (this is SeriesBasePolar && (this as SeriesBasePolar).CenterClipping == CenterClipping.InnerCircle)
			{
				if ((!m_polarAxis.m_bAmplitudeReversed && m_polarAxis.CoordToValue(new PointFloat(x, y), true).Amplitude < m_polarAxis.m_dMinAmplitude) ||
					(m_polarAxis.m_bAmplitudeReversed && m_polarAxis.CoordToValue(new PointFloat(x, y), true).Amplitude > m_polarAxis.m_dMaxAmplitude))
				{
					return false;
				}
			}

			// Points are only tested while shown, using the mirror field m_bPointsVisible rather
			// than the dependency property.
			if (m_bPointsVisible && m_engine.m_rd.IsMouseOverDrawData(m_drawPoints, x, y))
				return true;

			if (m_bLineVisible && m_engine.m_rd.IsMouseOverDrawData(m_drawLine, x, y))
				return true;

			// Only area series have a filled region worth testing; the area draw data is ignored
			// for other series types.
			if (this is AreaSeriesPolar)
			{
				if (m_engine.m_rd.IsMouseOverDrawData(m_drawArea, x, y))
					return true;
			}
			return false;
		}

		#endregion From VisualObject

		#region IChartNodeInt

		/// <summary>
		/// Widens the invalidation flags according to which child object caused the change, then
		/// forwards them with this series as the new source.
		/// </summary>
		internal override void InvalidateDependentObjects(object source, object sourceOfSource, uint flags, string strProperty)
		{
			// With no parent node the flags pass through unchanged.
			if (mFatherNode != null)
			{
				if (sourceOfSource is PointShapeStyle)
				{
					// A point, line, colour-style or palette change alters the geometry or
					// colours, so both a redraw and a rebuild of the draw data are requested.
					flags |= (uint)EChartDependencyMask.Redraw;
					flags |= (uint)EChartDependencyMask.RebuildDrawData;
				}
				else if (sourceOfSource is LineStyle)
				{
					flags |= (uint)EChartDependencyMask.Redraw;
					flags |= (uint)EChartDependencyMask.RebuildDrawData;
				}
				else if (sourceOfSource is PolarColorStyle)
				{
					flags |= (uint)EChartDependencyMask.Redraw;
					flags |= (uint)EChartDependencyMask.RebuildDrawData;
				}
				else if (sourceOfSource is ValueRangePalette)
				{
					flags |= (uint)EChartDependencyMask.Redraw;
					flags |= (uint)EChartDependencyMask.RebuildDrawData;
				}
				else if (sourceOfSource is RoundAxisTitle)
				{
					// An axis title change only asks for a Refresh and leaves the draw data alone.
					flags |= (uint)EChartDependencyMask.Refresh;
				}
			}

			base.InvalidateDependentObjects(this, sourceOfSource, flags, strProperty);
		}

		#endregion IChartNodeInt

		#region OnPropertyChanged

		/// <summary>
		/// Propagates the owner change to the line style, point style and title, and ORs their
		/// results into the base result.
		/// </summary>
		internal override bool OnPropertyChanged(IChartNodeInt owner)
		{
			bool bChanged = base.OnPropertyChanged(owner);

			if (m_lineStyle != null)
				bChanged |= m_lineStyle.OnPropertyChanged(this);

			if (m_pointStyle != null)
				bChanged |= m_pointStyle.OnPropertyChanged(this);

			if (m_title != null)
				bChanged |= m_title.OnPropertyChanged(this);

			// Any reported change also marks the fill gradients dirty, so they are rebuilt on the
			// next draw.
			m_bDirtyFillGradient |= bChanged;

			return bChanged;
		}

		#endregion OnPropertyChanged

		/// <summary>
		/// Need to override from DraggableObject
		/// </summary>
		internal override bool IsObjectMoveable(UserInteractiveDeviceEventArgs device, UserInteractiveDeviceEventType deviceType, EInternalChartAreas ca, bool bClipInsideGraph, bool bCenterClipping, bool bOverObject)
		{
			// Without user interaction or a render device, the series goes idle and is not
			// moveable.
			if (!m_bUserInteraction || m_engine == null || m_engine.m_rd == null)
			{
				m_desiredIteraction = InteractionState.Idle;
				return false;
			}
			// A series clipped inside the graph cannot be grabbed while the pointer is in the
			// clipped centre area.
			if (ClipInsideGraph && bCenterClipping)
			{
				m_desiredIteraction = InteractionState.Idle;
				return false;
			}

			// The base call decides m_desiredIteraction; the code below only adjusts the result.
			base.IsObjectMoveable(device, deviceType, ca, bClipInsideGraph, bCenterClipping, bOverObject);
			//if moveable, allow moving even if over some other object.
			if (m_desiredIteraction == InteractionState.Drag && !m_bDisableMoving)
			{
				// A click, double click or button release during a drag ends it: the state returns
				// to Idle, but m_bIsDragged is kept true so callers can tell a drag happened.
				if (deviceType == UserInteractiveDeviceEventType.ButtonClicked ||
					deviceType == UserInteractiveDeviceEventType.ButtonDoubleClicked ||
					deviceType == UserInteractiveDeviceEventType.ButtonUp)
				{
					m_desiredIteraction = InteractionState.Idle;
					m_bIsDragged = true;

					return true;
				}
			}

			// m_bIsDragged stays set once any drag state is seen and is never cleared here.
			m_bIsDragged |= m_desiredIteraction == InteractionState.Drag;

			// Reports true when the interaction state would change, and on every call while
			// dragging, so the drag keeps being processed.
			return m_desiredIteraction != m_currentInteraction || m_desiredIteraction == InteractionState.Drag;
		}

		/// <summary>
		/// Clears the valid-data flag first, so the redraw this triggers works from revalidated
		/// data.
		/// </summary>
		public virtual void InvalidateData()
		{
			InvalidateValidData();

			InvalidateDependentObjects(this, this, (uint)EChartDependencyMask.Redraw, "");
		}

		internal void InvalidateValidData()
		{
			m_bValidData = false;
		}

		/// <summary>
		/// Gets the minimum and maximum values within the given X range.
		/// </summary>
		public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);

		internal abstract void ApplyValue(double value);

		/// <summary>
		/// Turns each comma into a dot and parses with the invariant culture, so "1,5" gives 1.5.
		/// Any failure, including null input or "1,234.5" (which becomes "1.234.5"), returns NaN
		/// and does not throw.
		/// </summary>
		protected double ParseDouble(string value)
		{
			double result = double.NaN;
			try
			{
				value = value.Replace(',', '.');
				result = double.Parse(value, CultureInfo.InvariantCulture);
			}
			catch
			{
			}
			return result;
		}

		#region Interface IDDContainer

		/// <summary>
		/// Disposes and nulls the area, line and points draw data, marks the gradients dirty, and
		/// then releases the non-serialized caches.
		/// </summary>
		internal virtual void FreeDrawData(bool bFull = false)
		{
			m_bDirtyFillGradient = true;
			DrawData.DisposeAndNull(ref m_drawArea);
			DrawData.DisposeAndNull(ref m_drawLine);
			DrawData.DisposeAndNull(ref m_drawPoints);

			FreeDrawDataNonSerialized();
		}

		#endregion Interface IDDContainer

		#region Private

		/// <summary>
		/// Releases the gradient and label draw data and empties the legend item rectangles. This
		/// forces the legend layout to be recomputed, while the legend box object itself is kept.
		/// </summary>
		internal virtual void FreeDrawDataNonSerialized()
		{
			ExtensionsClass.SafeDispose(m_drawAreaBackGradient);
			ExtensionsClass.SafeDispose(m_drawAreaFrontGradient);
			ExtensionsClass.SafeDispose(m_drawLabels);

			m_drawAreaBackGradient = null;
			m_drawAreaFrontGradient = null;
			m_drawLabels = null;

			if (m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rectItemSymbol = RectangleRD.Empty;
				m_legendBoxObject.m_rectItemText = RectangleRD.Empty;
			}
		}

		#endregion Private

		/// <summary>
		/// Each change callback compares the new value against its mirror field and returns early
		/// when they match. This also stops re-entry when a Set* helper writes the property back
		/// through SetCurrentValue.
		/// </summary>
		internal static void OnLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			bool bValue = (bool)e.NewValue;
			if (s.m_bLineVisible == bValue)
				return;

			s.m_bLineVisible = bValue;
			// SubItemsOnly with Redraw goes through the flag-based overload; the object-based
			// override above only adds flags when it is reached with a style as the source.
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		/// <summary>
		/// A null value takes a re-entrant path. SetLineStyle sets m_lineStyle to null, builds a
		/// default style, and calls SetCurrentValue with it. That nested callback finds m_lineStyle
		/// equal to its new value and returns, and then this outer call invalidates.
		/// </summary>
		internal static void OnLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			LineStyle value = (LineStyle)e.NewValue;
			if (s.m_lineStyle == value)
				return;

			s.SetLineStyle(value);
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		internal static void OnColorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			PolarColorStyle value = (PolarColorStyle)e.NewValue;
			if (s.m_ColorStyle == value)
				return;

			s.SetColorStyle(value);
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		internal static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			ValueRangePalette value = (ValueRangePalette)e.NewValue;
			if (s.m_palette == value)
				return;

			s.SetPalette(value);
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		internal static void OnShowInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			bool bValue = (bool)e.NewValue;
			if (s.m_bShowInLegendBox == bValue)
				return;

			s.m_bShowInLegendBox = bValue;
			// Legend visibility affects only sub-items, so no Redraw flag is added here.
			s.InvalidateDependentObjects((uint)EChartDependencyMask.SubItemsOnly, null);
		}

		internal static void OnPointsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			bool bValue = (bool)e.NewValue;
			if (s.m_bPointsVisible == bValue)
				return;

			s.m_bPointsVisible = bValue;
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		internal static void OnPointStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			PointShapeStyle value = (PointShapeStyle)e.NewValue;
			if (s.m_pointStyle == value)
				return;

			s.SetPointStyle(value);
			s.InvalidateDependentObjects((uint)(EChartDependencyMask.SubItemsOnly | EChartDependencyMask.Redraw), null);
		}

		internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			RoundSeriesTitle value = (RoundSeriesTitle)e.NewValue;
			if (s.m_title == value)
				return;

			s.SetTitle(value);

			// A title change passes no extra flags; what gets updated depends on the flag-based
			// overload.
			s.InvalidateDependentObjects((uint)EChartDependencyMask.None, null);
		}

		internal static void OnOwnerViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			ViewRoundBase value = (ViewRoundBase)e.NewValue;
			// Re-attaching to the same non-null parent only re-runs OnPropertyChanged so child
			// objects resync; any other change invalidates with no extra flags.
			if (s.mFatherNode == value && value != null)
			{
				s.OnPropertyChanged(value);
				return;
			}

			s.InvalidateDependentObjects((uint)EChartDependencyMask.None, null);
		}

		internal static void OnCursorTrackEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			var value = (bool)e.NewValue;
			if (s.m_bEnableCursorTracking == value)
				return;

			s.m_bEnableCursorTracking = value;

			s.InvalidateDependentObjects((uint)EChartDependencyMask.None, null);
		}

		internal static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;
			bool bValue = (bool)e.NewValue;
			if (s.m_bVisible == bValue)
				return;

			s.m_bVisible = bValue;

			s.InvalidateDependentObjects((uint)EChartDependencyMask.None, null);
		}

		private static void OnClipInsideGraphPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var series = d as SeriesBaseRound;
			var bValue = (bool)e.NewValue;
			// SetDrawOutside receives the inverse of ClipInsideGraph, and invalidation happens
			// only when the stored flag actually flipped.
			if (series.SetDrawOutside(!bValue))
				series.InvalidateDependentObjects((uint)EChartDependencyMask.None, null);
		}

		/// <summary>
		/// The result of SetIncludeInAutoFit is not needed, because the method invalidates on its
		/// own when the value changes.
		/// </summary>
		private static void OnIncludeInAutoFitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
			(d as SeriesBaseRound).SetIncludeInAutoFit((bool)e.NewValue);

		/// <summary>
		/// Only stores the flag; no invalidation follows a marker-snapping change.
		/// </summary>
		private static void OnAllowMarkerSnappingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
			(d as SeriesBaseRound).SetAllowMarkerSnapping((bool)e.NewValue);


		#region Constants

		protected const int ciPointInitialSize = 0;

		#endregion Constants

		#region Protected

		/// <summary>
		/// The view passed to the owner constructor. It is not serialized, and the parameterless
		/// constructor leaves it null.
		/// </summary>
		[NonSerialized]
		protected ViewRoundBase m_View;

		internal LineStyle m_lineStyle;
		internal bool m_bPointsVisible = false;
		internal PointShapeStyle m_pointStyle;

		/// <summary>
		/// Last legend box index. 
		/// </summary>
		[NonSerialized]
		internal int m_iEffectiveLegendBoxIndex;

		/// <summary>
		/// Index of the polar axis this series is assigned to; it is serialized with the series.
		/// </summary>
		internal int m_iAssignPolarAxisIndex;

		internal RoundSeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal PolarColorStyle m_ColorStyle;

		internal string m_strUnitsText;

		[NonSerialized]
		internal PointFloat m_pointLast;

		private bool m_bAllowMarkerSnapping = true;
		private bool m_bIncludeInAutoFit = true;
		internal bool m_bShowInLegendBox = true;
		internal bool m_bLineVisible = true;
		/// <summary>
		/// Format for values shown in the legend box, initialised from the resource string.
		/// </summary>
		internal string m_strLegendBoxValuesFormat = Res.SeriesFormat2;

		/// <summary>
		/// Lock object for data point access. It is not serialized, so both the owner constructor
		/// and OnDeserialized create a new one.
		/// </summary>
		[NonSerialized]
		protected object m_lockDataPoints = new object();
		#endregion Protected

		#region Constructors, initialization and disposing

		/// <summary>
		/// Leaves all child objects null; neither constructor calls Construct.
		/// </summary>
		protected SeriesBaseRound() { }

		/// <summary>
		/// Reassigns the defaults explicitly and records the owning view in m_View.
		/// </summary>
		protected SeriesBaseRound(ViewRoundBase owner) : base(owner)
		{
			m_bAllowMarkerSnapping = true;
			m_bIncludeInAutoFit = true;
			m_bShowInLegendBox = true;
			m_bDirtyFillGradient = true;
			m_bLineVisible = true;
			m_strLegendBoxValuesFormat = Res.SeriesFormat2;
			m_lockDataPoints = new object();
			m_View = owner;
		}

		/// <summary>
		/// Frees resources as managed object that can be freed in code are disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on the managed path, but their references are nulled
			// in both cases.
			if (disposing)
			{
				if(m_pointStyle != null)
					m_pointStyle.Dispose();
				if (m_legendBoxObject != null)
					m_legendBoxObject.Dispose();

				if (m_lineStyle != null)
					m_lineStyle.Dispose();

				if (m_title != null)
					m_title.Dispose();


				if (m_palette != null)
					m_palette.Dispose();

			}

			m_legendBoxObject = null;

			m_lineStyle = null;

			m_title = null;

			m_pointStyle = null;

			m_palette = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Recreates the non-serialized lock and legend box object after deserialization, and marks
		/// gradients dirty so they are rebuilt from the restored settings.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_lockDataPoints = new object();
			m_legendBoxObject = new LegendBoxObject(this);
			m_bDirtyFillGradient = true;
		}

		/// <summary>
		/// Builds the default line style, point style, palette and title, then the legend box
		/// object that wraps this series.
		/// </summary>
		protected virtual void Construct()
		{
			InitializeLineStyleToDefault();
			InitializePointStyleToDefault();
			InitializePaletteToDefault();
			InitializeTitleToDefault();

			m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Fills the backing fields before each SetCurrentValue. That way the line style's own
		/// mirrors already hold the values, and this series' callback sees m_lineStyle equal to the
		/// new value and returns early. SetCurrentValue also leaves any binding on the property in
		/// place.
		/// </summary>
		void InitializeLineStyleToDefault()
		{
			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
			m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
			SetCurrentValue(LineStyleProperty, m_lineStyle);
		}

		void InitializePointStyleToDefault()
		{
			m_pointStyle = new PointShapeStyle(this);
			// CalcColor fills both the render colour and the UI colour of each point colour, so
			// the two stay consistent.
			ChartTools.CalcColor(ref m_pointStyle.m_iColor1, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.CalcColor(ref m_pointStyle.m_iColor2, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10.0;
			m_pointStyle.m_dWidth = 10.0;

			m_pointStyle.SetCurrentValue(PointShapeStyle.Color1Property, m_pointStyle.m_iColor1.ToColor());
			m_pointStyle.SetCurrentValue(PointShapeStyle.Color2Property, m_pointStyle.m_iColor2.ToColor());
			m_pointStyle.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_pointStyle.m_enumLinearGradientDirection);
			m_pointStyle.SetCurrentValue(PointShapeStyle.ShapeProperty, m_pointStyle.m_enumShape);
			m_pointStyle.SetCurrentValue(PointShapeStyle.HeightProperty, m_pointStyle.m_dHeight);
			m_pointStyle.SetCurrentValue(PointShapeStyle.WidthProperty, m_pointStyle.m_dWidth);
			SetCurrentValue(PointStyleProperty, m_pointStyle);
		}

		void InitializePaletteToDefault()
		{
			m_palette = new ValueRangePalette();
			SetCurrentValue(PaletteProperty, m_palette);
		}

		void InitializeTitleToDefault()
		{
			// The title is placed outside the circle and starts hidden, at angle 0, in red.
			m_title = new RoundSeriesTitle(this, AxisLabelsPosition.Outside);

			m_title.m_bVisible = false;
			m_title.m_strTitleText = "SampleSeriesTitle";

			m_title.m_dAngle = 0;
			ChartTools.CalcColor(ref m_title.m_colorUI, Colors.Red, ref m_title.m_color);
			// Drop shadow in black at alpha 200, offset by 1 pixel on each axis.
			ChartTools.CalcColor(ref m_title.m_shadow.m_iColor, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);

			// The title is assigned last, after every nested property is set, so its callback
			// returns early on the matching m_title.
			SetCurrentValue(TitleProperty, m_title);
		}

		private void SetLineStyle(LineStyle value)
		{
			// The new style is stored before OnPropertyChanged runs, so the style sees this series
			// as its owner.
			m_lineStyle = value;
			if (m_lineStyle != null)
				m_lineStyle.OnPropertyChanged(this);
			else
				InitializeLineStyleToDefault();
		}

		private void SetColorStyle(PolarColorStyle value)
		{
			m_ColorStyle = value;
		}

		/// <summary>
		/// Stores the palette as given; unlike the other setters there is no default when it is
		/// null.
		/// </summary>
		private void SetPalette(ValueRangePalette value)
		{
			m_palette = value;
			if(m_palette != null)
			{
				m_palette = value;
			}
		}

		private void SetPointStyle(PointShapeStyle value)
		{
			m_pointStyle = value;
			if (m_pointStyle != null)
				m_pointStyle.OnPropertyChanged(this);
			else
				InitializePointStyleToDefault();
		}

		private void SetTitle(RoundSeriesTitle value)
		{
			m_title = value;

			if (m_title != null)
				m_title.OnPropertyChanged(this);
			else
				InitializeTitleToDefault();
		}

		private bool SetAllowMarkerSnapping(bool value)
		{
			if (m_bAllowMarkerSnapping == value)
				return false;

			m_bAllowMarkerSnapping = value;

			return true;
		}

		/// <summary>
		/// Also marks the gradients dirty, because the clipping region changes the filled shape. It
		/// returns whether the value changed, so the caller can decide whether to invalidate.
		/// </summary>
		private bool SetDrawOutside(bool value)
		{
			if (m_bDrawOutside != value)
			{
				m_bDrawOutside = value;
				m_bDirtyFillGradient = true;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Requests a redraw on change and returns whether the stored value changed.
		/// </summary>
		private bool SetIncludeInAutoFit(bool value)
		{
			if (m_bIncludeInAutoFit != value)
			{
				m_bIncludeInAutoFit = value;
				InvalidateDependentObjects(this, this, (uint)EChartDependencyMask.Redraw, "");
				return true;
			}
			return false;
		}
		#endregion Constructors, initialization and disposing

		#region Implementation of ILegendBoxObjectContainer

		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject() =>
			m_legendBoxObject;

		/// <summary>
		/// Lets a series be used wherever a LegendBoxObject is expected by returning its legend box
		/// object. The series must not be null, and the result is null until Construct or
		/// deserialization has created the object.
		/// </summary>
		public static implicit operator LegendBoxObject(SeriesBaseRound s) =>
			s.m_legendBoxObject;

		#endregion Implementation of ILegendBoxObjectContainer
	}
}
