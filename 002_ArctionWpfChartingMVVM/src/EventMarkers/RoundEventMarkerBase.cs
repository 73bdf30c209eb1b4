/*
 * Provides the shared behaviour of event markers on round chart views. It builds a default symbol,
 * tells the renderer about the marker's shape, flag and fill colour, and holds the snap mode and a
 * weakly referenced snap series. Dragging posts a change to the view with an event mask and lets a
 * derived class raise its own position event through EmitPositionChanged. The snap mode is kept in
 * a field, and the SnapToClosestPoint getter reads that field, not the dependency property.
 */
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.RenderingEngine;
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesRound;


namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
	/// <summary>
	/// Polar event marker base class.
	/// </summary>
	[Serializable]
	[Description("Polar event marker base class.")]
	public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
	{
		/// <summary>
		/// Kept in step by SnapToClosestPointPropertyChanged; the SnapToClosestPoint getter returns
		/// this field.
		/// </summary>
		MarkerSnapToType m_snapMode;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner"></param>
		public RoundEventMarkerBase(ViewRoundBase owner) : base(owner)
		{
			Constructor();
		}
		void Constructor()
		{
		}


		/// <summary>
		/// Create symbol to be drawn.
		/// </summary>
		protected override void CreateSymbol()
		{
			base.CreateSymbol();
			// The previous symbol is disposed before it is replaced.
			if (m_symbol != null) { m_symbol.Dispose(); }
			m_symbol = new PointShapeStyle(this);
			// SetValueRGBA fills both the UI colour field and the colour field used for drawing.
			// The default symbol is a 10 by 10 rectangle coloured red, black and yellow with a
			// right-pointing gradient.
			ChartTools.SetValueRGBA(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1VC);
			ChartTools.SetValueRGBA(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2VC);
			ChartTools.SetValueRGBA(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3VC);
			m_symbol.m_enumLinearGradientDirection = Direction.Right;
			m_symbol.m_enumShape = Shape.Rectangle;
			m_symbol.m_dHeight = 10;
			m_symbol.m_dWidth = 10;
			//
			m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
			m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
			m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
			m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
			m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
			m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
			m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);
			SetCurrentValue(RoundEventMarkerBase.SymbolProperty, m_symbol);
		}

		internal const float cfFlagStickThickness = 1f;

		internal override Shape GetEventMarkerSymbol()
		{
			if (m_symbol != null)
			{
				// When there is no symbol, the marker falls back to a rectangle.
				return m_symbol.m_enumShape;
			}
			else
			{
				return Shape.Rectangle;
			}
		}
		internal override bool IsFlagStyle()
		{
			// True only for the Flag and FlagLightning shapes.
			return m_symbol.m_enumShape == Shape.Flag || m_symbol.m_enumShape == Shape.FlagLightning;
		}

		internal override float GetFlagStick()
		{
			// For flag shapes, the symbol's width gives the stick size and its height gives the
			// head size.
			return (float)m_symbol.m_dWidth;
		}

		internal override float GetFlagHead()
		{
			return (float)m_symbol.m_dHeight;
		}

		internal override ColorRGBA GetFlagAreaColor1Param
		{
			get
			{
				// One ColorRGBA is created once and reused, then refilled from the symbol on every
				// read.
				if (m_color1VC == null)
				{
					m_color1VC = new ColorRGBA();
				}
				ExtensionsClass.GetValRGBA(m_symbol, ref m_color1VC);
				return m_color1VC;
			}
		}
		internal override int GetFlagAreaLinearGradientType
		{
			get
			{
				if (m_symbol != null)
				{
					return m_symbol.m_pnUiGradientType;
				}
				// Returns -1 when there is no symbol; writes are ignored in that case.
				return -1;
			}

			set
			{
				if (m_symbol != null)
				{
					m_symbol.m_pnUiGradientType = value;
				}
			}
		}


		internal override bool LoadFromString(IChartNodeInt node)
		{
			return base.LoadFromString(node);
		}

		internal void SetMarkerSnapToType(MarkerSnapToType snapType)
		{
			m_snapMode = snapType;
		}

		/// <summary>
		/// The weak reference lets a removed series be collected while this marker still exists.
		/// SnapSeries then returns null.
		/// </summary>
		System.WeakReference m_snapeSeries = new WeakReference(null);
		/// <summary>
		/// Set series to be targeted when marker is snapped
		/// </summary>
		/// <param name="snapSeries">Series</param>
		public void SetSnapSeries(SeriesBaseRound snapSeries)
		{
			// This method does not check the owner view, unlike the protected SnapSeries setter.
			m_snapeSeries.Target = snapSeries;
		}
		/// <summary>
		/// Get snap serie
		/// </summary>
		/// <returns>Snap serie</returns>
		public SeriesBaseRound GetSnapSeries()
		{
			return SnapSeries;
		}
		protected SeriesBaseRound SnapSeries
		{
			get
			{
				if (m_snapeSeries.IsAlive)
				{
					return m_snapeSeries.Target as SeriesBaseRound;
				}
				return null;
			}
			set
			{
				// The setter only accepts a series whose owner view is this marker's view; other
				// series are ignored.
				if (value.OwnerView == this.m_viewChart)
				{
					m_snapeSeries.Target = value;
				}
			}
		}

		/// <summary>
		/// The base class raises no event and never asks for the extra mask bit.
		/// </summary>
		protected virtual bool EmitPositionChanged() { return false; }

		internal void Dragging(bool emit = true)
		{
			//Callback to owner chart
			uint eventMask = 32u;
			if (m_chart != null && emit)
			{
				if (EmitPositionChanged())
				{
					eventMask |= 32768u;
				}
			}
			//Post event
			ViewPostChange(this, this, eventMask, "");
		}

		internal override bool EventInput(UserInteractiveDeviceEventArgs objEvent, UserInteractiveDeviceEventType msUi, viewChartManageDraggingProperty enumDraggingProperty, bool pbUpdateChart, bool ModXminXmax, bool bShiftIsPressed)
		{
			return base.EventInput(objEvent, msUi, enumDraggingProperty, pbUpdateChart, ModXminXmax, bShiftIsPressed);
		}

		/// <summary>
		/// toString method overload
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{

			return "";
		}


		#region Dependency Properties

		/// <summary>
		/// Marker snap to type
		/// </summary>
		public enum MarkerSnapToType : int
		{
			/// <summary>
			/// Not snapped
			/// </summary>
			None,
			/// <summary>
			/// Use series selected in designer
			/// </summary>
			Selected,
			/// <summary>
			/// Use closest point on every series
			/// </summary>
			All
		}
		/// <summary>
		/// Default None means the marker follows the mouse without snapping.
		/// </summary>
		public static readonly DependencyProperty SnapToClosestPointProperty = DependencyProperty.Register("SnapToClosestPoint", typeof(RoundEventMarkerBase.MarkerSnapToType), typeof(RoundEventMarkerBase), new PropertyMetadata(RoundEventMarkerBase.MarkerSnapToType.None, SnapToClosestPointPropertyChanged));
		/// <summary>
		/// Gets or sets marker snap type. This is a dependency property.
		/// </summary>
		///
		[Description("Gets or sets marker snap type. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(double), "0")]
		public RoundEventMarkerBase.MarkerSnapToType SnapToClosestPoint
		{
			get { return (RoundEventMarkerBase.MarkerSnapToType)m_snapMode; }
			set { SetValue(SnapToClosestPointProperty, value); }
		}

		public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register("Symbol", typeof(PointShapeStyle), typeof(RoundEventMarkerBase), new PropertyMetadata(null, SymbolPropertyChanged));
		/// <summary>
		/// Gets or sets marker symbol. This is a dependency property.
		/// </summary>
		///
		[Description("Gets or sets marker symbol. This is a dependency property.")]
		public PointShapeStyle Symbol
		{
			get { return (PointShapeStyle)GetValue(SymbolProperty); }
			set { SetValue(SymbolProperty, value); }
		}
		#endregion


		internal static void SnapToClosestPointPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as RoundEventMarkerBase);
			RoundEventMarkerBase.MarkerSnapToType newValue = (RoundEventMarkerBase.MarkerSnapToType)e.NewValue;
			// Setting the same mode is a no-op. A new mode updates the field and requests a
			// redraw.
			if (inst.m_snapMode == newValue) { return; }
			inst.SetMarkerSnapToType(newValue);
			inst.ChangeRequest(0);
		}
		internal static void SymbolPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as RoundEventMarkerBase);
			PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
			// Assigning the current symbol instance again does nothing; otherwise the symbol is
			// rebuilt from the new value and a redraw is requested.
			if (inst.m_symbol == newValue) { return; }
			inst.CreateSymbol(newValue);
			inst.ChangeRequest(0);
		}
	}
}
