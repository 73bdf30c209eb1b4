/*
 * Places a marker on a polar chart by angle and amplitude, and keeps its dependency properties,
 * its internal fields and its assigned polar axis in step. The public AngleValue is in degrees
 * (m_dAngleUI), while m_dAngle holds the same angle in radians. When a property changes, its
 * callback updates the fields and calls Dragging. Dragging posts a change to the view and then
 * calls EmitPositionChanged, which writes the fields back to the properties and raises
 * PositionChanged. Mouse drags enter through SetItemDragPosition, which can snap to a series and
 * then converts the screen point into an angle and an amplitude.
 */
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.RenderingDefinitions;
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
	/// <summary>
	/// Polar axis event marker class.
	/// </summary>
	[Serializable]
	[Description("Polar axis event marker class.")]
	public class PolarEventMarker : RoundEventMarkerBase
	{
		/// <summary>
		/// m_dAngle is not serialized; RestoreAngleAfterDeserialization rebuilds it from the
		/// serialized degree value m_dAngleUI.
		/// </summary>
		[NonSerialized]
		internal double m_dAngle;
		internal int m_iAssignPolarAxisIndex;
		double m_dAngleUI;
		internal double m_dAmplitude;
		[NonSerialized]
		PositionChangedEventHandler m_OnPositionChanged;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner">Owner of event marker</param>
		/// <param name="axis">Polar axis object</param>
		/// <param name="symbol">Symbol</param>
		/// <param name="angleValue">Angle value</param>
		/// <param name="amplitude">Amplitude</param>
		/// <param name="label">Label</param>
		/// <param name="offset">Offset</param>
		public PolarEventMarker(ViewPolar owner, AxisPolar axis, PointShapeStyle symbol, double angleValue, double amplitude, EventMarkerTitle label, PointInt offset)
			: base(owner)
		{
			m_axisPolar = axis;
			if (axis != null && owner != null)
			{
				// IndexOf returns -1 when the axis is not in the owner's list, and -1 is the value
				// the index property treats as "no axis".
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
				SetCurrentValue(PolarEventMarker.AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
			}
			// Runs before the label and symbol are created, so the visible flag and its property
			// are already set.
			Constructor();
			m_dAngle = MathRoutines.DegreesAsRadians(angleValue);
			m_dAmplitude = amplitude;
			CreateLabel(label);
			CreateSymbol(symbol);
			m_offset.m_iX = offset.X;
			m_offset.m_iY = offset.Y;
			//
			SetCurrentValue(PolarEventMarker.AngleValueProperty, angleValue);
			// m_dAmplitude already equals this value, so AmplitudePropertyChanged returns early
			// and calls Dragging only once, from the angle.
			SetCurrentValue(PolarEventMarker.AmplitudeProperty, m_dAmplitude);
			SetCurrentValue(EventMarkerCommonBase<PointShapeStyle>.LabelProperty, m_label);
			SetCurrentValue(PolarEventMarker.SymbolProperty, m_symbol);
			m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
			m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public PolarEventMarker()
			: base(null)
		{
			Constructor();
		}
		[OnDeserialized]
		private void RestoreAngleAfterDeserialization(StreamingContext context)
		{
			// m_dAngleUI is serialized but m_dAngle is not, so the radian angle must be recomputed
			// after loading or it stays 0.
			m_dAngle = MathRoutines.DegreesAsRadians(m_dAngleUI);
		}
		void Constructor()
		{
			m_bVisible = true;
			SetCurrentValue(EventMarkerCommonBase<PointShapeStyle>.VisibleProperty, m_bVisible);
		}


		/// <summary>
		/// Load 
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		override internal bool LoadFromString(IChartNodeInt node)
		{
			// The base loads the stored fields first; the stored axis index is then resolved to an
			// axis object of the chart's polar view.
			bool result = base.LoadFromString(node);
			//
			if (ExtensionsClass.EqV(m_chart, false) && 0 < m_chart.m_viewPolar.m_listAxesPolar.Count)
			{
				// An index past the end falls back to the first axis. For example, with 2 axes a
				// stored index of 5 becomes 0.
				if (m_chart.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
				{
					m_iAssignPolarAxisIndex = 0;
				}
				m_axisPolar = m_iAssignPolarAxisIndex == -1 ? null : m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
			}
			//
			return result;
		}

		/// <summary>
		/// Set marker position
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="FinalPosition"></param>
		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// Without an axis the screen point cannot be converted, so the drag is ignored.
			if (m_axisPolar == null)
				return;
			try
			{
				// The drag-fix offsets are added to the mouse point. When snapping, position is
				// replaced by the series lookup, which is given the raw x and y.
				PointFloat position = new PointFloat(x + m_xDragFix, y + m_yDragFix);
				double resultAngle, resultAmplitude;
				if (SnapToClosestPoint != MarkerSnapToType.None)
				{
					// Snapping to all series first finds the closest series and adopts its axis.
					// The lookup is then repeated through the new axis's view, so that position
					// matches that axis.
					if (SnapToClosestPoint == MarkerSnapToType.All)
					{
						//Get closest series
						m_axisPolar.m_ViewBase.SerieFound(new PointFloat(x, y), ref position);
						//
						this.m_iAssignPolarAxisIndex = m_axisPolar.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
						this.m_axisPolar = m_axisPolar.m_ViewBase.seriesFound.m_axisPolar;
						m_axisPolar.m_ViewBase.SerieFound(new PointFloat(x, y), ref position);
					}
					else
					{
						// Any snap mode other than None and All uses the weakly held snap series.
						// It is skipped if the series has been collected or does not allow
						// snapping.
						SeriesBaseRound series = SnapSeries;
						if (series != null && series.AllowMarkerSnapping)
						{
							this.m_iAssignPolarAxisIndex = series.m_iAssignPolarAxisIndex;
							this.m_axisPolar = series.m_axisPolar;
							double resultDist;
							position = m_axisPolar.m_ViewBase.SerieFound(new PointFloat(x, y), series, out resultDist);
						}
					}
				}
				// Converts the engine-space point to an angle in radians and an amplitude, passing
				// half of the axis inner radius.
				m_axisPolar.EngineSpace2Angle_Round(position.X, position.Y, m_axisPolar.InnerRadius / 2, out resultAngle, out resultAmplitude, false);
				//
				if ((m_dAngle != resultAngle) || (m_dAmplitude != resultAmplitude))
				{
					this.m_dAngle = resultAngle;
					this.m_dAngleUI = Extensions.Extensions.RadToDeg(m_dAngle);
					m_dAmplitude = resultAmplitude;
					Dragging(true);
				}
			}
			catch { }
		}

		/// <summary>
		/// toString method overload
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// The fields are written back to the properties first. Their change callbacks find equal
		/// values and return at once, so this does not call Dragging again. The returned
		/// CancelRendering decides whether Dragging adds an extra bit to the posted event mask.
		/// </summary>
		protected override bool EmitPositionChanged()
		{
			SetCurrentValue(PolarEventMarker.AmplitudeProperty, m_dAmplitude);
			SetCurrentValue(PolarEventMarker.AngleValueProperty, m_dAngleUI);
			//
			if (this.m_OnPositionChanged != null)
			{
				// NewPosition carries the angle in degrees, not the internal radians.
				var arguments = new PolarPositionChangedEventArgs() { CancelRendering = false, Marker = this, NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude, null) };
				m_OnPositionChanged(this, arguments);
				return arguments.CancelRendering;
			}
			return false;
		}


		/// <summary>
		/// Returns true only when the value changes, so the property callback requests a redraw
		/// only on a real change.
		/// </summary>
		internal bool SetCenterClipping(CenterClipping eNewValue)
		{
			if (m_CenterClipping != eNewValue)
			{
				m_CenterClipping = eNewValue;
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Occurs when the X-axis position of the event marker has changed.
		/// </summary>
		[Description("Occurs when the X-axis position of the event marker has changed.")]
		public event PositionChangedEventHandler PositionChanged
		{
			add { m_OnPositionChanged += value; }
			remove { m_OnPositionChanged -= value; }
		}
		/// <summary>
		/// Delegate for event OnPositionChanged.
		/// </summary>
		[Description("Delegate for event OnPositionChanged.")]
		public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);
		#region Dependency Properties

		/// <summary>
		/// Default 0 selects the first polar axis; -1 leaves the marker without an axis.
		/// </summary>
		public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register("AssignPolarAxisIndex", typeof(int), typeof(PolarEventMarker), new PropertyMetadata(0, AssignPolarAxisIndexPropertyChanged));
		/// <summary>
		/// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.
		/// </summary>
		/// 
		[Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(0)]
		public int AssignPolarAxisIndex
		{
			get { return (int)GetValue(AssignPolarAxisIndexProperty); }
			set { SetValue(AssignPolarAxisIndexProperty, value); }
		}

		public static readonly DependencyProperty AngleValueProperty = DependencyProperty.Register("AngleValue", typeof(double), typeof(PolarEventMarker), new PropertyMetadata(0.0, AngleValuePropertyChanged));
		/// <summary>
		/// Gets or sets angle value of event. This is a dependency property.
		/// </summary>
		///
		[Description("Gets or sets angle value of event. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(double), "0")]
		public double AngleValue
		{
			get { return (double)GetValue(AngleValueProperty); }
			set { SetValue(AngleValueProperty, value); }
		}

		public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register("Amplitude", typeof(double), typeof(PolarEventMarker), new PropertyMetadata(0.0, AmplitudePropertyChanged));
		/// <summary>
		/// Gets or sets amplitude of event. This is a dependency property.
		/// </summary>
		///
		[Description("Gets or sets amplitude of event. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(double), "0")]
		public double Amplitude
		{
			get { return (double)GetValue(AmplitudeProperty); }
			set { SetValue(AmplitudeProperty, value); }
		}

		/// <summary>
		/// Default clipping is CenterClipping.Center.
		/// </summary>
		public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register("CenterClipping", typeof(CenterClipping), typeof(PolarEventMarker), new PropertyMetadata(CenterClipping.Center, CenterClippingPropertyChanged));
		/// <summary>
		/// Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.
		/// </summary>
		///
		[Description("Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.")]
		public CenterClipping CenterClipping
		{
			get { return (CenterClipping)GetValue(CenterClippingProperty); }
			set { SetValue(CenterClippingProperty, value); }
		}
		#endregion
		static void CenterClippingPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as PolarEventMarker);
			if (inst.SetCenterClipping((CenterClipping)e.NewValue)) {
				inst.ChangeRequest(0);
			}
		}
		internal static void AssignPolarAxisIndexPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as PolarEventMarker);
			// Nothing happens until the marker has an owner view, and in that case
			// m_iAssignPolarAxisIndex is not updated either.
			int gotOwnerViewIndex = (int)e.NewValue;
			var gotOwnerView = (ViewPolar)inst.m_viewChart;
			if (gotOwnerView != null)
			{
				AxisPolar axOld = inst.m_axisPolar;
				if (gotOwnerViewIndex == -1)
				{
					inst.m_axisPolar = null;
				}
				else if (gotOwnerViewIndex >= 0 && gotOwnerViewIndex < gotOwnerView.m_listAxesPolar.Count)
				{
					inst.m_axisPolar = gotOwnerView.m_listAxesPolar[gotOwnerViewIndex];
				}
				else
				{
					// Any index other than -1 that lies outside the axis list throws, unlike
					// LoadFromString, which falls back to index 0.
					throw new Exception("Unknown axis index.");
				}
				inst.m_iAssignPolarAxisIndex = gotOwnerViewIndex;
				// A redraw is requested only when the axis object actually changes, not when the
				// same axis is assigned again.
				if (inst.m_axisPolar != axOld)
				{
					inst.ChangeRequest(96);
				}
			}
		}
		internal static void AngleValuePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as PolarEventMarker);

			double newValue = (double)e.NewValue;
			// This equality guard stops EmitPositionChanged from re-entering Dragging when it
			// pushes the current value back.
			if (inst.m_dAngleUI == newValue) { return; }
			inst.m_dAngleUI = newValue;
			// Degrees from the property become radians for the drawing code. For example, 180
			// becomes π.
			inst.m_dAngle = MathRoutines.DegreesAsRadians(newValue);
			inst.Dragging(true);
		}
		internal static void AmplitudePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var inst = (dependencyObject as PolarEventMarker);

			double newValue = (double)e.NewValue;
			// The same re-entry guard as the angle callback, comparing against the stored
			// amplitude.
			if (inst.m_dAmplitude == newValue) { return; }
			inst.m_dAmplitude = newValue;
			inst.Dragging(true);
		}


	}
}
