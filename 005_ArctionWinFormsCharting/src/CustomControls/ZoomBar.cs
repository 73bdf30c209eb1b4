/*
 * Embeds a second LightningChart as an overview of a reference chart, so the user can pick the
 * reference chart's visible X range from it. UpdateChart builds that inner chart. It copies the
 * reference's series, axes and markers through the Add* methods, then adds a translucent band, a
 * rectangle annotation and two draggable range markers. Band changes reach ZoomBar_ValuesChanged,
 * which writes the range into the reference X axis. Reference X range changes flow back through
 * SetZoomRange, with the opposite handler detached during each write so the two charts do not feed
 * each other. Option change events restyle the copied series, and the public AddDataTo* methods
 * mirror new data into the inner chart.
 */
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesXY;
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Arction.WinForms.Charting.Views;
using System.ComponentModel;
using System.Drawing;

namespace Arction.WinForms.Charting.CustomControls
{
	/// <summary>
	/// The rest of the class assumes fixed indexes in the inner chart: band 0 is the selected
	/// range, annotation 0 is the red rectangle, and event markers 0 and 1 are the begin and end
	/// handles. Any copied reference markers follow from index 2. Changing the order in which
	/// UpdateChart adds these objects breaks every handler below.
	/// </summary>
	public class ZoomBar : UserControl
	{
		/// <summary>
		/// The chart being navigated. Its X axis 0 receives the band range, and its series, axes
		/// and ranges are the source for everything copied into the inner chart.
		/// </summary>
		private LightningChart m_chartReference;
		/// <summary>
		/// The inner overview chart. UpdateChart creates it and docks it inside this control.
		/// UpdateReference and Dispose dispose it and set it to null.
		/// </summary>
		private LightningChart m_chartMain;
		/// <summary>
		/// Holds which series kinds to copy and how to show them, plus flags for auto fit and Y
		/// range display. Its events are hooked by AttachOptionsEvents and must be unhooked with
		/// DetachOptionsEvents before it is replaced.
		/// </summary>
		private ZoomBarOptions m_optionsZooming;
		private IContainer components = null;
		/// <summary>
		/// One-shot flag for InvalidateAutoScale. While true, the next call copies the reference
		/// axis ranges into the inner chart and then clears the flag. DoAutoScale and
		/// UpdateReference set it again.
		/// </summary>
		private bool m_bDoAutoScaleInNextInvalidate = true;

		/// <summary>
		/// Builds with default options. The reference and options must be set before UpdateChart,
		/// because UpdateChart reads both. SetZoomRange runs last because it needs the band and
		/// markers UpdateChart creates. The start is the middle third of the reference X range:
		/// with Minimum 0 and Maximum 300 the band covers 100 to 200. The reference X axis
		/// RangeChanged is not hooked here. It is first hooked by ZoomBar_ValuesChanged or by the
		/// ZoomBarOptions setter.
		/// </summary>
		public ZoomBar(ref LightningChart chart)
		{
			m_chartReference = chart;
			m_optionsZooming = new ZoomBarOptions();

			UpdateChart();
			AttachOptionsEvents();
			InitializeComponent();
			this.CreateControl();

			SetZoomRange(m_chartReference.ViewXY.XAxes[0].Minimum + (m_chartReference.ViewXY.XAxes[0].Maximum - m_chartReference.ViewXY.XAxes[0].Minimum) / 3, m_chartReference.ViewXY.XAxes[0].Maximum - (m_chartReference.ViewXY.XAxes[0].Maximum - m_chartReference.ViewXY.XAxes[0].Minimum) / 3);
		}

		/// <summary>
		/// Same sequence as the default constructor, with a caller-supplied options object.
		/// UpdateChart reads that object and AttachOptionsEvents subscribes to it.
		/// </summary>
		public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
		{
			m_optionsZooming = zoom;

			m_chartReference = chart;
			UpdateChart();


			AttachOptionsEvents();
			InitializeComponent();
			this.CreateControl();
			SetZoomRange(m_chartReference.ViewXY.XAxes[0].Minimum + (m_chartReference.ViewXY.XAxes[0].Maximum - m_chartReference.ViewXY.XAxes[0].Minimum) / 3, m_chartReference.ViewXY.XAxes[0].Maximum - (m_chartReference.ViewXY.XAxes[0].Maximum - m_chartReference.ViewXY.XAxes[0].Minimum) / 3);
		}

		/// <summary>
		/// Designer pattern. It disposes only the components container. The inner chart and the
		/// event subscriptions are released by the public parameterless Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Font-based autoscaling with AutoSize. The inner chart itself fills the control through
		/// its DockStyle.Fill, set in UpdateChart.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Name = nameof(ZoomBar);
			this.ResumeLayout(false);
		}

		#region Events and Properties

		/// <summary>
		/// Unsubscribes everything the class hooks: the four series option events, the options
		/// event, and the band, wheel and two marker handlers on the inner chart. It also unhooks
		/// both reference axis RangeChanged handlers. Removing a handler that was never added does
		/// nothing, so this can run whatever was subscribed. It needs m_chartMain and
		/// m_chartReference still pointing at the old charts, which is why callers run it before
		/// replacing them.
		/// </summary>
		private void DetachOptionsEvents()
		{
			if (m_optionsZooming != null)
			{
				m_optionsZooming.SeriesToUse.PointlineSeries.PropertyChanged -= PointlineSeries_PropertyChanged;

				m_optionsZooming.SeriesToUse.FreeformPointlineSeries.PropertyChanged -= FreeformPointlineSeries_PropertyChanged;
				m_optionsZooming.SeriesToUse.AreaSeries.PropertyChanged -= AreaSeries_PropertyChanged;
				m_optionsZooming.SeriesToUse.HighlowSeries.PropertyChanged -= HighLowSeries_PropertyChanged;

				m_optionsZooming.PropertyChanged -= m_optionsZooming_PropertyChanged;
			}

			if (m_chartMain != null)
			{
				// Reaches band 0 and markers 0 and 1 by index, so the inner chart must still hold
				// them. UpdateChart guarantees this whenever m_chartMain is not null.
				m_chartMain.ViewXY.Bands[0].ValuesChanged -= ZoomBar_ValuesChanged;
				m_chartMain.MouseWheel -= ZoomBar_MouseWheel;
				this.m_chartMain.ViewXY.ChartEventMarkers[0].DraggedByUser -= Common_MouseDraggedByUser;
				this.m_chartMain.ViewXY.ChartEventMarkers[1].DraggedByUser -= Common_MouseDraggedByUser;
			}

			if (m_chartReference != null)
			{
				// ViewXY is checked because this can run while the reference chart is being
				// replaced or disposed.
				if (m_chartReference.ViewXY != null) m_chartReference.ViewXY.YAxes[0].RangeChanged -= m_chartReference_YAxes_RangeChanged;
				if (m_chartReference.ViewXY != null) m_chartReference.ViewXY.XAxes[0].RangeChanged -= zoombar_chartReference_XAxes_RangeChanged;
			}
		}

		/// <summary>
		/// The setter swaps the options object. It then hooks back the inner chart handlers that
		/// DetachOptionsEvents removed together with the option handlers. Without that second
		/// block, the band, wheel and markers would stop working after any assignment.
		/// </summary>
		public ZoomBarOptions ZoomBarOptions
		{
			get
			{
				return this.m_optionsZooming;
			}
			set
			{
				DetachOptionsEvents();
				this.m_optionsZooming = value;
				AttachOptionsEvents();
				// Subscribes the reference X axis, so outside zooms and pans move the band. The Y
				// axis is hooked only while the annotation is visible, because only the rectangle
				// uses the reference Y range.
				if (m_chartMain != null)
				{
					m_chartMain.ViewXY.Bands[0].ValuesChanged += ZoomBar_ValuesChanged;
					m_chartMain.MouseWheel += ZoomBar_MouseWheel;
					this.m_chartMain.ViewXY.ChartEventMarkers[0].DraggedByUser += Common_MouseDraggedByUser;
					this.m_chartMain.ViewXY.ChartEventMarkers[1].DraggedByUser += Common_MouseDraggedByUser;
					if (m_chartReference != null && m_chartReference.ViewXY != null)
					{
						m_chartReference.ViewXY.XAxes[0].RangeChanged += zoombar_chartReference_XAxes_RangeChanged;
						if (m_chartMain.ViewXY.Annotations[0].Visible)
							m_chartReference.ViewXY.YAxes[0].RangeChanged += m_chartReference_YAxes_RangeChanged;
					}
				}
			}
		}

		/// <summary>
		/// Handles whole-option changes. ShowYAxisRange toggles rectangle visibility. AutoFit
		/// re-runs InvalidateAutoScale so the new AutoFitForAllData value takes effect at once. The
		/// BeginUpdate/EndUpdate pair redraws once for both.
		/// </summary>
		void m_optionsZooming_PropertyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
		{
			m_chartMain.BeginUpdate();
			if (e.m_enumPropertyChanged == PropertyToChange.ShowYAxisRange)
			{
				m_chartMain.ViewXY.Annotations[0].Visible = m_optionsZooming.ShowYAxisRange;
			}

			if (e.m_enumPropertyChanged == PropertyToChange.AutoFit)
			{
				InvalidateAutoScale();
			}
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Subscribes to the four style-bearing series option groups and to the options object
		/// itself. Other series kinds are only on/off flags read by UpdateChart, so they need no
		/// live handler.
		/// </summary>
		private void AttachOptionsEvents()
		{
			if (m_optionsZooming != null)
			{
				m_optionsZooming.SeriesToUse.PointlineSeries.PropertyChanged += PointlineSeries_PropertyChanged;
				m_optionsZooming.SeriesToUse.FreeformPointlineSeries.PropertyChanged += FreeformPointlineSeries_PropertyChanged;
				m_optionsZooming.SeriesToUse.AreaSeries.PropertyChanged += AreaSeries_PropertyChanged;
				m_optionsZooming.SeriesToUse.HighlowSeries.PropertyChanged += HighLowSeries_PropertyChanged;

				m_optionsZooming.PropertyChanged += m_optionsZooming_PropertyChanged;
			}
		}

		/// <summary>
		/// Re-applies one high-low option to every copied high-low series. If the series counts
		/// differ, AddHighLowSeries rebuilds first, so index p is valid in both charts. Each event
		/// carries only the property that changed, so just one of the three branches runs.
		/// </summary>
		private void HighLowSeries_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			m_chartMain.BeginUpdate();
			if (m_chartMain.ViewXY.HighLowSeries.Count != m_chartReference.ViewXY.HighLowSeries.Count)
				AddHighLowSeries();
			for (int p = 0; p < m_chartReference.ViewXY.HighLowSeries.Count; p++)
			{
				if (e.m_enumPropertyChanged == PropertyToChange.Line)
				{
					m_chartMain.ViewXY.HighLowSeries[p].LineVisibleHigh = m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible;
					m_chartMain.ViewXY.HighLowSeries[p].LineVisibleLow = m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Points)
				{
					m_chartMain.ViewXY.HighLowSeries[p].PointsVisibleHigh = m_optionsZooming.SeriesToUse.HighlowSeries.PointsVisible;
					m_chartMain.ViewXY.HighLowSeries[p].PointsVisibleLow = m_optionsZooming.SeriesToUse.HighlowSeries.PointsVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Fill)
				{
					// Fill visibility is expressed as colour. When fill is shown, the reference
					// series' colours are copied. When hidden, all four fill colours become
					// Transparent, so nothing shows while the fill objects stay in place.
					m_chartMain.ViewXY.HighLowSeries[p].Fill.GradientColor =
						m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[p].Fill.GradientColor : Color.Transparent;
					m_chartMain.ViewXY.HighLowSeries[p].Fill.Color =
						m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[p].Fill.Color : Color.Transparent;
					m_chartMain.ViewXY.HighLowSeries[p].ReverseFill.GradientColor =
						m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[p].ReverseFill.GradientColor : Color.Transparent;
					m_chartMain.ViewXY.HighLowSeries[p].ReverseFill.Color =
						m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[p].ReverseFill.Color : Color.Transparent;
				}
			}
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Same scheme as the high-low handler for area series: rebuild on a count mismatch, then
		/// apply the single changed property to each series.
		/// </summary>
		private void AreaSeries_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			m_chartMain.BeginUpdate();
			if (m_chartMain.ViewXY.AreaSeries.Count != m_chartReference.ViewXY.AreaSeries.Count)
				AddAreaSeries();
			for (int p = 0; p < m_chartReference.ViewXY.AreaSeries.Count; p++)
			{

				if (e.m_enumPropertyChanged == PropertyToChange.Line)
				{
					m_chartMain.ViewXY.AreaSeries[p].LineVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Points)
				{
					m_chartMain.ViewXY.AreaSeries[p].PointsVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Fill)
				{
					// Hiding the fill sets both colours to Transparent. Showing it copies them
					// back from the reference area series at the same index.
					m_chartMain.ViewXY.AreaSeries[p].Fill.GradientColor = m_optionsZooming.SeriesToUse.AreaSeries.FillVisible ? m_chartReference.ViewXY.AreaSeries[p].Fill.GradientColor : Color.Transparent;
					m_chartMain.ViewXY.AreaSeries[p].Fill.Color = m_optionsZooming.SeriesToUse.AreaSeries.FillVisible ? m_chartReference.ViewXY.AreaSeries[p].Fill.Color : Color.Transparent;
				}
			}
			m_chartMain.EndUpdate();
		}
		#endregion

		/// <summary>
		/// Freeform point-line options carry only line and point visibility, so a Fill event does
		/// nothing here beyond a possible rebuild.
		/// </summary>
		private void FreeformPointlineSeries_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			m_chartMain.BeginUpdate();
			if (m_chartMain.ViewXY.FreeformPointLineSeries.Count != m_chartReference.ViewXY.FreeformPointLineSeries.Count)
				AddFreeformPointLineSeries();
			for (int p = 0; p < m_chartReference.ViewXY.FreeformPointLineSeries.Count; p++)
			{
				if (e.m_enumPropertyChanged == PropertyToChange.Line)
				{
					m_chartMain.ViewXY.FreeformPointLineSeries[p].LineVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Points)
				{
					m_chartMain.ViewXY.FreeformPointLineSeries[p].PointsVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
				}
			}
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Same line and point visibility handling for point-line series, rebuilding first when the
		/// counts differ.
		/// </summary>
		private void PointlineSeries_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			m_chartMain.BeginUpdate();
			if (m_chartMain.ViewXY.PointLineSeries.Count != m_chartReference.ViewXY.PointLineSeries.Count)
				AddPointLineSeries();
			for (int p = 0; p < m_chartReference.ViewXY.PointLineSeries.Count; p++)
			{
				if (e.m_enumPropertyChanged == PropertyToChange.Line)
				{
					m_chartMain.ViewXY.PointLineSeries[p].LineVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
				}
				else if (e.m_enumPropertyChanged == PropertyToChange.Points)
				{
					m_chartMain.ViewXY.PointLineSeries[p].PointsVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
				}
			}
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// This replaces the options with defaults. The previous overview chart and its handlers
		/// are released, and UpdateChart builds a new overview chart. The band is then set to the
		/// reference chart's full current X range rather than the middle third.
		/// </summary>
		public void UpdateReference(ref LightningChart chart)
		{
			// The detach must come before m_chartReference is reassigned, because it unhooks
			// handlers from the old reference chart's axes. Disposing and nulling the old inner
			// chart lets UpdateChart create a fresh one.
			if (m_chartMain != null)
			{
				DetachOptionsEvents();
				m_chartMain.Dispose();
				m_chartMain = null;
			}
			this.m_chartReference = chart;
			m_optionsZooming = new ZoomBarOptions();
			// Setting the flag makes the InvalidateAutoScale call inside UpdateChart copy the new
			// reference's axis ranges into the new inner chart.
			m_bDoAutoScaleInNextInvalidate = true;

			AttachOptionsEvents();

			UpdateChart();
			SetZoomRange(m_chartReference.ViewXY.XAxes[0].Minimum, m_chartReference.ViewXY.XAxes[0].Maximum);
		}

		/// <summary>
		/// Same rebuild as the other overload, keeping the supplied options. The band again starts
		/// at the reference's full current X range.
		/// </summary>
		public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
		{
			if (m_chartMain != null)
			{
				DetachOptionsEvents();
				m_chartMain.Dispose();
				m_chartMain = null;
			}
			this.m_chartReference = chart;
			m_optionsZooming = options;
			m_bDoAutoScaleInNextInvalidate = true;

			AttachOptionsEvents();

			UpdateChart();
			SetZoomRange(m_chartReference.ViewXY.XAxes[0].Minimum, m_chartReference.ViewXY.XAxes[0].Maximum);
		}

		/// <summary>
		/// Releases the control first, then unhooks events and disposes the inner chart. Events are
		/// detached only when options are set, and the reference chart is only released, never
		/// disposed, since this control does not own it.
		/// </summary>
		public void Dispose()
		{
			base.Dispose();
			if (m_optionsZooming != null)
			{
				DetachOptionsEvents();
				m_optionsZooming = null;
			}
			if (this.m_chartMain != null)
			{
				this.m_chartMain.Dispose();
				this.m_chartMain = null;
			}
			if (this.m_chartReference != null)
			{
				this.m_chartReference = null;
			}
		}

		/// <summary>
		/// Creates and configures the inner chart from the reference and the current options. The
		/// order matters. InvalidateYAxis makes the Y axes and segments that series constructors
		/// index by AssignYAxisIndex. Band 0 and annotation 0 are added before markers and before
		/// SetZoomRange or any handler reads them. Autoscale runs after the series exist, so
		/// ZoomToFit sees their data.
		/// </summary>
		private void UpdateChart()
		{
			LightningChart ch = new LightningChart();
			ch.Name = "Zoombar_chart";
			// Assigned before any other step, because InvalidateYAxis and every Add* method work
			// on m_chartMain rather than the local variable.
			m_chartMain = ch;

			ch.BeginUpdate();
			//Background.

			ch.Background.GradientFill = GradientFill.Solid;
			ch.Background.Color = Color.Black;
			ch.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
			ch.ViewXY.GraphBackground.Color = Color.Black;


			ch.ViewXY.XAxes[0].MajorGrid.Visible = false;
			ch.ViewXY.XAxes[0].MinorGrid.Visible = false;

			ch.ViewXY.YAxes[0].MajorGrid.Visible = false;
			ch.ViewXY.YAxes[0].MinorGrid.Visible = false;

			ch.ViewXY.Margins = new Padding(80, 10, 30, 26);
			ch.ViewXY.ZoomPanOptions.AltEnabled = false;
			// Mouse buttons and zoom/pan are switched off on both axes. This leaves dragging the
			// range markers and the wheel handler as the only ways to move the band.
			ch.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
			ch.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
			ch.ViewXY.YAxes[0].ZoomingEnabled = false;
			ch.ViewXY.XAxes[0].ZoomingEnabled = false;
			// The X value type matches the reference, so marker labels can choose between numeric
			// formatting and date/time conversion the same way both charts do.
			ch.ViewXY.XAxes[0].ValueType = m_chartReference.ViewXY.XAxes[0].ValueType;

			ch.ViewXY.YAxes[0].PanningEnabled = false;
			ch.ViewXY.XAxes[0].PanningEnabled = false;
			ch.Title.Align = ChartTitleAlignment.TopLeftMargin;
			ch.Title.Text = "Zoom-Bar";

			// At this point the chart has no annotation yet, so InvalidateYAxis only builds axes
			// and segments here. The annotation visibility is decided further down.
			InvalidateYAxis();

			//Range band.
			Arction.WinForms.Charting.SeriesXY.Band band1XAxis = new Band();
			// The band fill uses alpha 50 of 255, so series drawn under the selected range stay
			// visible.
			band1XAxis.Fill.Color = System.Drawing.Color.FromArgb(50, 199, 121, 8);
			band1XAxis.Fill.GradientColor = System.Drawing.Color.FromArgb(50, 199, 121, 8);

			ch.MouseWheel += ZoomBar_MouseWheel;
			// ValuesChanged on band 0 drives the reference X axis through ZoomBar_ValuesChanged.
			// Because this band is the first one added, it sits at index 0, where every other
			// method looks for it.
			band1XAxis.ValuesChanged += ZoomBar_ValuesChanged;
			ch.ViewXY.Bands.Add(band1XAxis);

			//Annotation
			AnnotationXY Annotation1 = new Arction.WinForms.Charting.Annotations.AnnotationXY(this.m_chartMain.ViewXY, this.m_chartMain.ViewXY.XAxes[0], this.m_chartMain.ViewXY.YAxes[0]);
			{
				Annotation1.AllowUserInteraction = false;
				Annotation1.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
				Annotation1.Fill.Color = System.Drawing.Color.FromArgb(30, 199, 121, 8);
				Annotation1.BorderLineStyle.Color = Color.Red;
				Annotation1.BorderLineStyle.Width = 1;
				Annotation1.BorderLineStyle.AntiAliasing = LineAntialias.None;
				Annotation1.BorderVisible = true;
				Annotation1.Style = AnnotationStyle.Rectangle;
				Annotation1.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
				Annotation1.Shadow.Visible = false;

				Annotation1.Fill.Style = RectFillStyle.ColorOnly;
				Annotation1.Fill.GradientFill = GradientFill.Solid;
				Annotation1.TextStyle.Visible = false;
				Annotation1.Behind = true;
				ch.ViewXY.Annotations.Add(Annotation1);
				// The rectangle follows the reference Y range only when the inner chart has a
				// single Y axis and ShowYAxisRange is on. With several axes it stays hidden,
				// because one box cannot match several ranges.
				if (this.m_chartMain.ViewXY.YAxes.Count == 1 && m_optionsZooming.ShowYAxisRange)
				{
					this.m_chartMain.ViewXY.Annotations[0].Visible = true;
					m_chartReference.ViewXY.YAxes[0].RangeChanged += m_chartReference_YAxes_RangeChanged;
				}
				else
				{
					this.m_chartMain.ViewXY.Annotations[0].Visible = false;
				}
			}
			// Each style-bearing series kind is copied only if at least one of its display options
			// is on. Otherwise there would be nothing to draw. The remaining kinds use plain
			// on/off flags.
			if (this.m_optionsZooming.SeriesToUse.PointlineSeries.PointsVisible || this.m_optionsZooming.SeriesToUse.PointlineSeries.LineVisible)
			{
				AddPointLineSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.FreeformPointlineSeries.PointsVisible || this.m_optionsZooming.SeriesToUse.FreeformPointlineSeries.LineVisible)
			{
				AddFreeformPointLineSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.AreaSeries.LineVisible || this.m_optionsZooming.SeriesToUse.AreaSeries.PointsVisible
				|| this.m_optionsZooming.SeriesToUse.AreaSeries.FillVisible)
			{
				AddAreaSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible || this.m_optionsZooming.SeriesToUse.HighlowSeries.PointsVisible
				|| this.m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible)
			{
				AddHighLowSeries();
			}
			// AddEventMarkers builds the two range markers itself before copying the reference
			// markers. This is why the check below only creates them when that step did not run.
			if (this.m_optionsZooming.SeriesToUse.ChartEventMarkers)
			{
				AddEventMarkers();
			}
			if (this.m_optionsZooming.SeriesToUse.LineCollections)
			{
				AddLineCollections();
			}
			if (this.m_optionsZooming.SeriesToUse.SampleDataBlockSeries)
			{
				AddSamplesDataBlockSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.DigitalLineSeries)
			{
				AddDigitalLineSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.SampleDataSeries)
			{
				AddSampleDataSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.StockSeries)
			{
				AddStockSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.BarSeries)
			{
				AddBarSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.IntensityGridSeries)
			{
				AddIntensityGridSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.IntensityMeshSeries)
			{
				AddIntensityMeshSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.PolygonSeries)
			{
				AddPolygonSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.LiteFreeFormLineSeries)
			{
				AddLiteFreeFormLineSeries();
			}
			if (this.m_optionsZooming.SeriesToUse.LiteLineSeries)
			{
				AddLiteLineSeries();
			}

			// Runs after all copies, so ZoomToFit, or the reference range copy when the one-shot
			// flag is set, covers the copied data.
			InvalidateAutoScale();
			// The range markers are created here unless AddEventMarkers has already put them at
			// index 0 and 1, in front of the copied reference markers.
			if (this.m_chartMain.ViewXY.ChartEventMarkers.Count == 0)
				UpdateEventMarkers();

			this.m_chartMain.ViewXY.LegendBoxes[0].Visible = false;
			// Parenting and docking make the inner chart fill this control. It is the only visible
			// content.
			this.m_chartMain.Parent = this;
			this.m_chartMain.Dock = DockStyle.Fill;
			this.m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Appends the begin and end handles to the inner chart's marker list. Callers run this
		/// only on an empty list, so the handles land at indexes 0 and 1. Both start at band 0's
		/// current values and share Common_MouseDraggedByUser, which tells them apart by index.
		/// </summary>
		private void UpdateEventMarkers()
		{
			this.m_chartMain.BeginUpdate();

			// The symbol is 11 by 15 pixels. Half the width, 11/2 = 5 in integer division, offsets
			// each symbol so the begin handle sits left of its X value and the end handle to the
			// right.
			int eventMarkerSymbolWidth = 11;
			int eventMarkerSymbolHeight = 15;
			ChartEventMarker eventMarker = new Arction.WinForms.Charting.EventMarkers.ChartEventMarker();
			eventMarker.VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter;
			{
				using (MemoryStream memstream = new MemoryStream())
				{
					eventMarker.Symbol.BitmapImage = LoadImageFromResource();
				}
				eventMarker.Symbol.BitmapAlphaLevel = 200;
				eventMarker.Symbol.BitmapImageTintColor = Color.FromArgb(0xFF, 0xC7, 0x79, 0x08);
				eventMarker.Highlight = Highlight.Simple;
				eventMarker.Symbol.Shape = Shape.Bitmap;
				eventMarker.Symbol.Width = eventMarkerSymbolWidth;
				eventMarker.Symbol.Height = eventMarkerSymbolHeight;
				eventMarker.Offset.X = -eventMarkerSymbolWidth / 2;
				eventMarker.Label.Shadow.Style = TextShadowStyle.DropShadow;
				eventMarker.Label.HorizontalAlign = AlignmentHorizontal.Center;
				eventMarker.DraggedByUser += new MouseEventHandler(Common_MouseDraggedByUser);
				//Start begin initial range from Xaxis.
				eventMarker.XValue = this.m_chartMain.ViewXY.Bands[0].ValueBegin;

				// Added first, so this is marker 0, the begin handle.
				this.m_chartMain.ViewXY.ChartEventMarkers.Add(eventMarker);
			}
			//range from end
			ChartEventMarker eventMarker2 = new Arction.WinForms.Charting.EventMarkers.ChartEventMarker();
			eventMarker2.VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter;
			{
				using (MemoryStream memstream = new MemoryStream())
				{
					eventMarker2.Symbol.BitmapImage = LoadImageFromResource();
				}
				eventMarker2.Symbol.BitmapAlphaLevel = 200;
				eventMarker2.Symbol.BitmapImageTintColor = Color.FromArgb(0xFF, 0xC7, 0x79, 0x08);
				eventMarker2.Highlight = Highlight.Simple;
				eventMarker2.Symbol.Shape = Shape.Bitmap;
				// Rotating the same bitmap by 180 degrees makes the end handle a mirror of the
				// begin handle.
				eventMarker2.Symbol.Angle = 180;
				eventMarker2.Symbol.Width = eventMarkerSymbolWidth;
				eventMarker2.Symbol.Height = eventMarkerSymbolHeight;
				eventMarker2.Offset.X = eventMarkerSymbolWidth / 2;
				eventMarker2.Label.Shadow.Style = TextShadowStyle.DropShadow;
				eventMarker2.DraggedByUser += new MouseEventHandler(Common_MouseDraggedByUser);
				eventMarker2.Label.HorizontalAlign = AlignmentHorizontal.Center;
				//End begin from last point.
				eventMarker2.XValue = this.m_chartMain.ViewXY.Bands[0].ValueEnd;

				// Added second, so this is marker 1, the end handle.
				this.m_chartMain.ViewXY.ChartEventMarkers.Add(eventMarker2);
			}

			// Labels are formatted as in SetZoomRange. For numeric axes the value uses the
			// reference X axis label format. For DateTime and Time axes it is converted with
			// AxisValueToDateTime and shown in the default DateTime text.
			if (this.m_chartMain.ViewXY.ChartEventMarkers.Count > 0)
			{
				this.m_chartMain.ViewXY.ChartEventMarkers[0].XValue = this.m_chartMain.ViewXY.Bands[0].ValueBegin;
				this.m_chartMain.ViewXY.ChartEventMarkers[1].XValue = this.m_chartMain.ViewXY.Bands[0].ValueEnd;
				if (this.m_chartMain.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && this.m_chartMain.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
				{
					this.m_chartMain.ViewXY.ChartEventMarkers[0].Label.Text = this.m_chartMain.ViewXY.Bands[0].ValueBegin.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
					this.m_chartMain.ViewXY.ChartEventMarkers[1].Label.Text = this.m_chartMain.ViewXY.Bands[0].ValueEnd.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
				}
				else
				{
					this.m_chartMain.ViewXY.ChartEventMarkers[0].Label.Text = this.m_chartMain.ViewXY.XAxes[0].AxisValueToDateTime(this.m_chartMain.ViewXY.Bands[0].ValueBegin).ToString();
					this.m_chartMain.ViewXY.ChartEventMarkers[1].Label.Text = this.m_chartMain.ViewXY.XAxes[0].AxisValueToDateTime(this.m_chartMain.ViewXY.Bands[0].ValueEnd).ToString();
				}
			}
			this.m_chartMain.EndUpdate();
		}

		//Public method for outside calling
		public void InvalidateYAxis()
		{
			// Public so callers can re-sync after adding axes or segments to the reference chart.
			// Both loops start at the inner chart's current count, so repeated calls add only what
			// is missing. Titles and interaction are turned off because the overview is only a
			// navigator.
			m_chartMain.ViewXY.XAxes[0].Title.Visible = false;
			m_chartMain.ViewXY.XAxes[0].AllowUserInteraction = false;

			m_chartMain.ViewXY.YAxes[0].Title.Visible = false;
			m_chartMain.ViewXY.YAxes[0].AllowUserInteraction = false;
			m_chartMain.ViewXY.YAxes[0].AutoDivSeparationPercent = 5;


			// Mirrors the reference's segment layout when it has more than one segment. With 1
			// segment in the inner chart and 3 in the reference, new segments are made for indexes
			// 1 and 2 with the reference heights, then the height of segment 0 is copied.
			if (m_chartReference.ViewXY.AxisLayout.Segments.Count > 1)
			{
				for (int i = m_chartMain.ViewXY.AxisLayout.Segments.Count; i < m_chartReference.ViewXY.AxisLayout.Segments.Count; i++)
				{
					Arction.WinForms.Charting.Views.ViewXY.YAxisSegment segment = new Arction.WinForms.Charting.Views.ViewXY.YAxisSegment();
					segment.Height = m_chartReference.ViewXY.AxisLayout.Segments[i].Height;
					m_chartMain.ViewXY.AxisLayout.Segments.Add(segment);
				}
				m_chartMain.ViewXY.AxisLayout.SegmentsGap = m_chartReference.ViewXY.AxisLayout.SegmentsGap;
				m_chartMain.ViewXY.AxisLayout.Segments[0].Height = m_chartReference.ViewXY.AxisLayout.Segments[0].Height;

			}

			// Makes one hidden-label, non-interactive Y axis per extra reference axis, in the same
			// segment. Series copies pick their axis by the reference AssignYAxisIndex, so the
			// counts must match. The segment gap is then forced to 1, overriding the gap copied in
			// the segment block.
			if (m_chartReference.ViewXY.YAxes.Count > 1)
			{
				for (int i = m_chartMain.ViewXY.YAxes.Count; i < m_chartReference.ViewXY.YAxes.Count; i++)
				{

					Arction.WinForms.Charting.Axes.AxisY axis1YAxis = new Axes.AxisY();
					axis1YAxis.Title = new Arction.WinForms.Charting.Titles.AxisYTitle() { Visible = false };
					axis1YAxis.AllowUserInteraction = false;
					axis1YAxis.SegmentIndex = m_chartReference.ViewXY.YAxes[i].SegmentIndex;
					axis1YAxis.PanningEnabled = false;
					axis1YAxis.ZoomingEnabled = false;
					axis1YAxis.LabelsVisible = false;
					axis1YAxis.MajorGrid = new GridOptions() { Visible = false };
					axis1YAxis.MinorGrid = new GridOptions() { Visible = false };


					m_chartMain.ViewXY.YAxes.Add(axis1YAxis);
				}
				m_chartMain.ViewXY.YAxes[0].SegmentIndex = m_chartReference.ViewXY.YAxes[0].SegmentIndex;
				m_chartMain.ViewXY.YAxes[0].LabelsVisible = false;
				m_chartMain.ViewXY.AxisLayout.YAxesLayout = m_chartReference.ViewXY.AxisLayout.YAxesLayout;
				m_chartMain.ViewXY.AxisLayout.SegmentsGap = 1;
				m_chartMain.ViewXY.AxisLayout.YAxisAutoPlacement = m_chartReference.ViewXY.AxisLayout.YAxisAutoPlacement;
			}

			// Show and hook the Y range only in the single-axis case. The handler is removed
			// before it is added, so repeated calls keep exactly one subscription. In every other
			// case the rectangle is hidden and the handler removed.
			if (m_chartMain.ViewXY.Annotations.Count == 1 && m_chartReference.ViewXY.YAxes.Count == 1 && m_optionsZooming.ShowYAxisRange)
			{
				m_chartMain.ViewXY.Annotations[0].Visible = true;
				m_chartReference.ViewXY.YAxes[0].RangeChanged -= m_chartReference_YAxes_RangeChanged;
				m_chartReference.ViewXY.YAxes[0].RangeChanged += m_chartReference_YAxes_RangeChanged;

			}
			else if (m_chartMain.ViewXY.Annotations.Count == 1)
			{
				m_chartMain.ViewXY.Annotations[0].Visible = false;
				m_chartReference.ViewXY.YAxes[0].RangeChanged -= m_chartReference_YAxes_RangeChanged;
			}
		}

		/// <summary>
		/// Keeps the rectangle's vertical extent equal to the reference chart's current Y axis 0
		/// range. The X extent is set separately by the band handlers.
		/// </summary>
		private void m_chartReference_YAxes_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			m_chartMain.BeginUpdate();
			m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = e.NewMin;
			m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = e.NewMax;
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Chooses the inner chart's axis ranges. With AutoFitForAllData it fits the data and pads
		/// every Y axis. Otherwise, once per set flag, it copies the reference ranges. When neither
		/// applies, the ranges stay as they are, so repeated calls from data-adding methods do not
		/// keep resetting them.
		/// </summary>
		private void InvalidateAutoScale()
		{
			if (m_optionsZooming.AutoFitForAllData)
			{
				this.m_chartMain.ViewXY.ZoomToFit();
				// Padding is 10% of Y axis 0's fitted maximum, applied to every axis. For a
				// maximum of 50 the padding is 5, so each Y axis gets 5 added to its maximum and 5
				// taken from its minimum.
				double padding = this.m_chartMain.ViewXY.YAxes[0].Maximum * 0.1;
				for (int p = 0; p < this.m_chartMain.ViewXY.YAxes.Count; p++)
				{
					this.m_chartMain.ViewXY.YAxes[p].Maximum += padding;
					this.m_chartMain.ViewXY.YAxes[p].Minimum -= padding;
				}
			}
			else if (m_bDoAutoScaleInNextInvalidate)
			{
				// Copies the reference ranges index by index. The Y loop reads reference YAxes[p]
				// for each inner axis, which holds because InvalidateYAxis creates exactly one
				// inner axis per reference axis.
				this.m_chartMain.ViewXY.XAxes[0].Minimum = m_chartReference.ViewXY.XAxes[0].Minimum;
				this.m_chartMain.ViewXY.XAxes[0].Maximum = m_chartReference.ViewXY.XAxes[0].Maximum;

				for (int p = 0; p < this.m_chartMain.ViewXY.YAxes.Count; p++)
				{
					this.m_chartMain.ViewXY.YAxes[p].Maximum = this.m_chartReference.ViewXY.YAxes[p].Maximum;
					this.m_chartMain.ViewXY.YAxes[p].Minimum = this.m_chartReference.ViewXY.YAxes[p].Minimum;
				}
				// Cleared so later calls, such as those after each data append, leave the ranges
				// alone until DoAutoScale or UpdateReference sets the flag again.
				m_bDoAutoScaleInNextInvalidate = false;
			}
		}

		/// <summary>
		/// Forces one reference range copy even if the flag was already used up. With
		/// AutoFitForAllData on, the fit branch runs instead.
		/// </summary>
		public void DoAutoScale()
		{
			this.m_bDoAutoScaleInNextInvalidate = true;
			InvalidateAutoScale();
		}

		/// <summary>
		/// Replaces all copied line collections. Each segment's endpoints are copied field by field
		/// into a new array, so the copy does not share an array with the reference.
		/// </summary>
		private void AddLineCollections()
		{
			if (m_chartMain.ViewXY.LineCollections.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.LineCollections);
			}

			for (int s = 0; s < m_chartReference.ViewXY.LineCollections.Count; s++)
			{
				LineCollection line = new LineCollection(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[0]);
				line.AllowUserInteraction = false;
				line.AssignYAxisIndex = m_chartReference.ViewXY.LineCollections[s].AssignYAxisIndex;
				line.LineStyle = CopyLineStyle(m_chartReference.ViewXY.LineCollections[s].LineStyle);
				// The new array is sized to the reference collection, and each of its entries is
				// filled from the reference segment at the same index.
				SegmentLine[] lines = new SegmentLine[m_chartReference.ViewXY.LineCollections[s].Lines.Length];
				for (int l = 0; l < m_chartReference.ViewXY.LineCollections[s].Lines.Length; l++)
				{
					lines[l].AX = m_chartReference.ViewXY.LineCollections[s].Lines[l].AX;
					lines[l].AY = m_chartReference.ViewXY.LineCollections[s].Lines[l].AY;
					lines[l].BX = m_chartReference.ViewXY.LineCollections[s].Lines[l].BX;
					lines[l].BY = m_chartReference.ViewXY.LineCollections[s].Lines[l].BY;
				}
				line.Lines = lines;
				line.SetClipAreas(m_chartReference.ViewXY.LineCollections[s].GetClipAreas());
				m_chartMain.ViewXY.LineCollections.Add(line);
			}
		}

		/// <summary>
		/// Keeps the inner marker list as two range handles followed by copies of reference
		/// markers. A count mismatch rebuilds the handles: their drag handler is detached, the list
		/// cleared, and UpdateEventMarkers runs. The loop then appends copies for the remaining
		/// reference indexes.
		/// </summary>
		private void AddEventMarkers()
		{
			if (m_chartReference.ViewXY.ChartEventMarkers.Count != m_chartMain.ViewXY.ChartEventMarkers.Count)
			{
				// Only detaches when both handles exist, because the list may hold fewer than two
				// items before the first rebuild.
				if (this.m_chartMain.ViewXY.ChartEventMarkers.Count > 1)
				{
					this.m_chartMain.ViewXY.ChartEventMarkers[0].DraggedByUser -= Common_MouseDraggedByUser;
					this.m_chartMain.ViewXY.ChartEventMarkers[1].DraggedByUser -= Common_MouseDraggedByUser;
				}
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.ChartEventMarkers);
				UpdateEventMarkers();
			}

			// After a rebuild, copying starts at reference index 2, so the first two reference
			// markers are skipped. This lines up one to one only when the reference chart also
			// keeps two leading markers. Markers already copied are not added again.
			for (int m = m_chartMain.ViewXY.ChartEventMarkers.Count; m < m_chartReference.ViewXY.ChartEventMarkers.Count; m++)
			{
				// Copies take the symbol style, vertical position, X binding, X value and offset
				// from the reference marker. They bind to the inner X axis, have a hidden title
				// and have user interaction switched off, so only the two handles can be dragged.
				ChartEventMarker Eventmarker = new ChartEventMarker(m_chartReference.ViewXY,
				  CopyPointShapeStyle(m_chartReference.ViewXY.ChartEventMarkers[m].m_symbol),
				  m_chartReference.ViewXY.ChartEventMarkers[m].m_enumVertPosition,
				  m_chartReference.ViewXY.ChartEventMarkers[m].m_bBindToXAxis,
				  m_chartMain.ViewXY.XAxes[0],
				  m_chartReference.ViewXY.ChartEventMarkers[m].m_dXValue, new Arction.WinForms.Charting.Titles.EventMarkerTitle() { Visible = false },
				  new PointInt { X = m_chartReference.ViewXY.ChartEventMarkers[m].m_offset.X, Y = m_chartReference.ViewXY.ChartEventMarkers[m].m_offset.Y });
				Eventmarker.AllowUserInteraction = false;
				m_chartMain.ViewXY.ChartEventMarkers.Add(Eventmarker);
			}
		}
		/// <summary>
		/// Rebuilds every copied high-low series from the reference. Colours, limits, axis index,
		/// point and line styles come from the reference. Line, point and fill visibility come from
		/// the options, which the high-low property handler later updates in place.
		/// </summary>
		private void AddHighLowSeries()
		{
			if (m_chartMain.ViewXY.HighLowSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.HighLowSeries);
			}

			for (int f = 0; f < m_chartReference.ViewXY.HighLowSeries.Count; f++)
			{
				HighLowSeries HighSeries = new HighLowSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[0]);
				HighSeries.AllowUserInteraction = false;
				HighSeries.ExceedColor = m_chartReference.ViewXY.HighLowSeries[f].ExceedColor;
				HighSeries.DeceedColor = m_chartReference.ViewXY.HighLowSeries[f].DeceedColor;
				HighSeries.ExceedLimit = m_chartReference.ViewXY.HighLowSeries[f].ExceedLimit;
				HighSeries.DeceedLimit = m_chartReference.ViewXY.HighLowSeries[f].DeceedLimit;
				HighSeries.LineVisible = this.m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible;
				HighSeries.LineVisibleHigh = this.m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible;
				HighSeries.LineVisibleLow = this.m_optionsZooming.SeriesToUse.HighlowSeries.LineVisible;
				HighSeries.AssignYAxisIndex = m_chartReference.ViewXY.HighLowSeries[f].AssignYAxisIndex;
				HighSeries.PointsVisibleHigh = this.m_optionsZooming.SeriesToUse.HighlowSeries.PointsVisible;
				HighSeries.PointsVisibleLow = this.m_optionsZooming.SeriesToUse.HighlowSeries.PointsVisible;
				HighSeries.PointStyleHigh = CopyPointShapeStyle(m_chartReference.ViewXY.HighLowSeries[f].PointStyleHigh);
				HighSeries.PointStyleLow = CopyPointShapeStyle(m_chartReference.ViewXY.HighLowSeries[f].PointStyleLow);
				// The fill GradientFill mode is always copied. Only the colours switch to
				// Transparent when fill is turned off, so turning it back on needs just the
				// colours.
				HighSeries.Fill = new Fill()
				{
					GradientColor = m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[f].Fill.GradientColor : Color.Transparent,
					GradientFill = m_chartReference.ViewXY.HighLowSeries[f].Fill.GradientFill,
					Color = m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[f].Fill.Color : Color.Transparent
				};
				HighSeries.ReverseFill = new Fill()
				{
					GradientColor = m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[f].ReverseFill.GradientColor : Color.Transparent,
					GradientFill = m_chartReference.ViewXY.HighLowSeries[f].ReverseFill.GradientFill,
					Color = m_optionsZooming.SeriesToUse.HighlowSeries.FillVisible ? m_chartReference.ViewXY.HighLowSeries[f].ReverseFill.Color : Color.Transparent
				};
				HighSeries.LineStyleHigh = CopyLineStyle(m_chartReference.ViewXY.HighLowSeries[f].LineStyleHigh);
				HighSeries.LineStyleLow = CopyLineStyle(m_chartReference.ViewXY.HighLowSeries[f].LineStyleLow);
				
				// Each point copies only X, YHigh and YLow into a new array, which is added to the
				// new series in one AddValues call.
				HighLowSeriesPoint[] points = new HighLowSeriesPoint[m_chartReference.ViewXY.HighLowSeries[f].PointCount];
				for (int g = 0; g < m_chartReference.ViewXY.HighLowSeries[f].PointCount; g++)
				{
					points[g].X = m_chartReference.ViewXY.HighLowSeries[f].Points[g].X;
					points[g].YHigh = m_chartReference.ViewXY.HighLowSeries[f].Points[g].YHigh;
					points[g].YLow = m_chartReference.ViewXY.HighLowSeries[f].Points[g].YLow;
				}
				HighSeries.AddValues(points);
				HighSeries.SetClipAreas(m_chartReference.ViewXY.HighLowSeries[f].GetClipAreas());
				m_chartMain.ViewXY.HighLowSeries.Add(HighSeries);
			}
		}

		/// <summary>
		/// Rebuilds copied area series with the same scheme as high-low series: reference styles
		/// and points, option-driven visibility, and colour-based fill hiding.
		/// </summary>
		private void AddAreaSeries()
		{
			if (m_chartMain.ViewXY.AreaSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.AreaSeries);
			}

			for (int e = 0; e < m_chartReference.ViewXY.AreaSeries.Count; e++)
			{
				AreaSeries AreaSeries = new AreaSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[0]);
				AreaSeries.AllowUserInteraction = false;
				AreaSeries.LineVisible = this.m_optionsZooming.SeriesToUse.AreaSeries.LineVisible;
				AreaSeries.PointsVisible = this.m_optionsZooming.SeriesToUse.AreaSeries.PointsVisible;
				AreaSeries.AssignYAxisIndex = m_chartReference.ViewXY.AreaSeries[e].AssignYAxisIndex;
				AreaSeries.Fill = new Fill()
				{
					GradientColor = m_optionsZooming.SeriesToUse.AreaSeries.FillVisible ? m_chartReference.ViewXY.AreaSeries[e].Fill.GradientColor : Color.Transparent,
					Color = m_optionsZooming.SeriesToUse.AreaSeries.FillVisible ? m_chartReference.ViewXY.AreaSeries[e].Fill.Color : Color.Transparent,
					GradientFill = m_chartReference.ViewXY.AreaSeries[e].Fill.GradientFill
				};
				AreaSeries.LineStyle = CopyLineStyle(m_chartReference.ViewXY.AreaSeries[e].LineStyle);
				AreaSeries.PointStyle = CopyPointShapeStyle(m_chartReference.ViewXY.AreaSeries[e].PointStyle);
				AreaSeriesPoint[] points = new AreaSeriesPoint[m_chartReference.ViewXY.AreaSeries[e].PointCount];
				for (int d = 0; d < m_chartReference.ViewXY.AreaSeries[e].PointCount; d++)
				{
					points[d].X = m_chartReference.ViewXY.AreaSeries[e].Points[d].X;
					points[d].Y = m_chartReference.ViewXY.AreaSeries[e].Points[d].Y;
				}
				AreaSeries.AddValues(points);
				AreaSeries.SetClipAreas(m_chartReference.ViewXY.AreaSeries[e].GetClipAreas());
				m_chartMain.ViewXY.AreaSeries.Add(AreaSeries);
			}
		}

		/// <summary>
		/// Rebuilds copied freeform point-line series: reference styles and X/Y points, with line
		/// and point visibility taken from the options.
		/// </summary>
		private void AddFreeformPointLineSeries()
		{
			if (m_chartMain.ViewXY.FreeformPointLineSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.FreeformPointLineSeries);
			}

			for (int c = 0; c < m_chartReference.ViewXY.FreeformPointLineSeries.Count; c++)
			{
				FreeformPointLineSeries FreeformPointLineSeries = new FreeformPointLineSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[0]);
				FreeformPointLineSeries.AllowUserInteraction = false;
				FreeformPointLineSeries.LineVisible = this.m_optionsZooming.SeriesToUse.FreeformPointlineSeries.LineVisible;
				FreeformPointLineSeries.PointsVisible = this.m_optionsZooming.SeriesToUse.FreeformPointlineSeries.PointsVisible;
				FreeformPointLineSeries.AssignYAxisIndex = m_chartReference.ViewXY.FreeformPointLineSeries[c].AssignYAxisIndex;
				FreeformPointLineSeries.LineStyle = CopyLineStyle(m_chartReference.ViewXY.FreeformPointLineSeries[c].LineStyle);
				FreeformPointLineSeries.PointStyle = CopyPointShapeStyle(m_chartReference.ViewXY.FreeformPointLineSeries[c].PointStyle);
				SeriesPoint[] points = new SeriesPoint[m_chartReference.ViewXY.FreeformPointLineSeries[c].PointCount];
				for (int d = 0; d < m_chartReference.ViewXY.FreeformPointLineSeries[c].PointCount; d++)
				{
					points[d].X = m_chartReference.ViewXY.FreeformPointLineSeries[c].Points[d].X;
					points[d].Y = m_chartReference.ViewXY.FreeformPointLineSeries[c].Points[d].Y;
				}
				FreeformPointLineSeries.Points = points;
				FreeformPointLineSeries.SetClipAreas(m_chartReference.ViewXY.FreeformPointLineSeries[c].GetClipAreas());
				m_chartMain.ViewXY.FreeformPointLineSeries.Add(FreeformPointLineSeries);
			}
		}

		/// <summary>
		/// Builds a separate PointShapeStyle from the source's field values. The copy is a new
		/// object, so changes made on the inner chart do not alter the reference series' style.
		/// </summary>
		private Arction.WinForms.Charting.SeriesXY.PointShapeStyle CopyPointShapeStyle(Arction.WinForms.Charting.SeriesXY.PointShapeStyle pointShapeStyle)
		{
			Arction.WinForms.Charting.SeriesXY.PointShapeStyle result = new Arction.WinForms.Charting.SeriesXY.PointShapeStyle()
			{
				Shape = pointShapeStyle.m_enumShape,
				Width = pointShapeStyle.m_dWidth,
				Height = pointShapeStyle.m_dHeight,

				Color1 = pointShapeStyle.m_color1UI,
				Color2 = pointShapeStyle.m_color2UI,
				Color3 = pointShapeStyle.m_color3UI,

				GradientFill = pointShapeStyle.m_enumGradientFill,
				LinearGradientDirection = pointShapeStyle.m_enumLinearGradientDirection,

				Angle = pointShapeStyle.m_dAngle,
				Antialiasing = pointShapeStyle.m_bAntialiasing,
				BodyThickness = pointShapeStyle.m_dBodyThickness,

				BorderColor = pointShapeStyle.m_colorBorderUI,
				BorderWidth = pointShapeStyle.m_dBorderWidth

			};
			return result;
		}

		/// <summary>
		/// Same approach as CopyPointShapeStyle for line styles: a new object holding colour,
		/// antialiasing, pattern, pattern scale and width.
		/// </summary>
		private Arction.WinForms.Charting.SeriesXY.LineStyle CopyLineStyle(Arction.WinForms.Charting.SeriesXY.LineStyle lineStyle)
		{
			LineStyle result = new LineStyle()
			{
				Color = lineStyle.m_colorUI,
				AntiAliasing = lineStyle.m_enumAntiAliasing,
				Pattern = lineStyle.m_enumPattern,
				PatternScale = lineStyle.m_iPatternScale,
				Width = lineStyle.m_dWidth
			};
			return result;
		}

		/// <summary>
		/// Rebuilds copied point-line series. The reference's points are copied into a new
		/// SeriesPoint array and assigned in one step.
		/// </summary>
		private void AddPointLineSeries()
		{
			if (m_chartMain.ViewXY.PointLineSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.PointLineSeries);
			}

			for (int b1 = 0; b1 < m_chartReference.ViewXY.PointLineSeries.Count; b1++)
			{

				PointLineSeries ptLine = new PointLineSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[0]);
				ptLine.AllowUserInteraction = false;
				ptLine.LineVisible = this.m_optionsZooming.SeriesToUse.PointlineSeries.LineVisible;
				ptLine.PointsVisible = this.m_optionsZooming.SeriesToUse.PointlineSeries.PointsVisible;
				ptLine.AssignYAxisIndex = m_chartReference.ViewXY.PointLineSeries[b1].AssignYAxisIndex;
				ptLine.PointStyle = CopyPointShapeStyle(m_chartReference.ViewXY.PointLineSeries[b1].PointStyle);
				ptLine.LineStyle = CopyLineStyle(m_chartReference.ViewXY.PointLineSeries[b1].LineStyle);
				SeriesPoint[] points = new SeriesPoint[m_chartReference.ViewXY.PointLineSeries[b1].PointCount];
				for (int disc = 0; disc < m_chartReference.ViewXY.PointLineSeries[b1].PointCount; disc++)
				{
					points[disc].X = m_chartReference.ViewXY.PointLineSeries[b1].Points[disc].X;
					points[disc].Y = m_chartReference.ViewXY.PointLineSeries[b1].Points[disc].Y;
				}
				ptLine.Points = points;

				ptLine.SetClipAreas(m_chartReference.ViewXY.PointLineSeries[b1].GetClipAreas());
				m_chartMain.ViewXY.PointLineSeries.Add(ptLine);
			}
		}

		/// <summary>
		/// Rebuilds sample data block series. Each is created on the Y axis given by the
		/// reference's assigned index, so InvalidateYAxis must already have made that many axes.
		/// Samples are read one by one up to ActualPointCount and added in one call.
		/// </summary>
		private void AddSamplesDataBlockSeries()
		{
			if (m_chartMain.ViewXY.SampleDataBlockSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.SampleDataBlockSeries);
			}

			for (int a = 0; a < m_chartReference.ViewXY.SampleDataBlockSeries.Count; a++)
			{
				SampleDataBlockSeries series = new SampleDataBlockSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0],
					m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.SampleDataBlockSeries[a].m_iAssignYAxisIndex]);

				series.AllowUserInteraction = false;
				series.AssignYAxisIndex = m_chartReference.ViewXY.SampleDataBlockSeries[a].AssignYAxisIndex;
				series.SamplingFrequency = m_chartReference.ViewXY.SampleDataBlockSeries[a].SamplingFrequency;
				series.Color = m_chartReference.ViewXY.SampleDataBlockSeries[a].Color;
				series.Width = m_chartReference.ViewXY.SampleDataBlockSeries[a].Width;

				int num = m_chartReference.ViewXY.SampleDataBlockSeries[a].ActualPointCount();
				float[] data = new float[num];
				for (int l = 0; l < num; l++)
				{
					data[l] = m_chartReference.ViewXY.SampleDataBlockSeries[a].GetSampleAtIndex(l);
				}
				series.AddSamples(data, false);
				series.SetClipAreas(m_chartReference.ViewXY.SampleDataBlockSeries[a].GetClipAreas());
				m_chartMain.ViewXY.SampleDataBlockSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds digital line series by reading each reference bit and packing the bits 32 per
		/// word for AddBits.
		/// </summary>
		private void AddDigitalLineSeries()
		{
			if (m_chartMain.ViewXY.DigitalLineSeries.Count > 0)
			{
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.DigitalLineSeries);
			}

			for (int a11 = 0; a11 < m_chartReference.ViewXY.DigitalLineSeries.Count; a11++)
			{
				DigitalLineSeries digital = new DigitalLineSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0],
					m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.DigitalLineSeries[a11].m_iAssignYAxisIndex]);

				digital.AllowUserInteraction = false;
				digital.AssignYAxisIndex = m_chartReference.ViewXY.DigitalLineSeries[a11].AssignYAxisIndex;
				digital.SamplingFrequency = m_chartReference.ViewXY.DigitalLineSeries[a11].SamplingFrequency;
				digital.Color = m_chartReference.ViewXY.DigitalLineSeries[a11].Color;
				digital.Width = m_chartReference.ViewXY.DigitalLineSeries[a11].Width;

				long num = m_chartReference.ViewXY.DigitalLineSeries[a11].TotalLengthSampleMemory;
				// Bit l goes to bit position l mod 32 of word l/32. For a sample memory of 64
				// bits, the array holds 2 words: bits 0–31 fill word 0 and bits 32–63 fill word 1.
				// A word is stored each time p reaches 32.
				uint[] data = new uint[num / 32];
				int p = 0;
				uint valUInt = 0;
				int q = 0;
				for (long l = 0; l < num; l++)
				{
					if (m_chartReference.ViewXY.DigitalLineSeries[a11].GetSampleAtIndex(l))
					{
						valUInt |= (uint)(1 << p);
					}
					if (++p == 32)
					{
						p = 0;
						data[q++] = valUInt;
						valUInt = 0;
					}
				}
				digital.AddBits(data, false);
				digital.SetClipAreas(m_chartReference.ViewXY.DigitalLineSeries[a11].GetClipAreas());
				m_chartMain.ViewXY.DigitalLineSeries.Add(digital);
			}
		}

		/// <summary>
		/// Appends samples to one copied series. If the reference and inner series counts differ,
		/// that kind is rebuilt first through Invalidate, which also runs InvalidateAutoScale. An
		/// index at or past the inner count adds nothing. The other AddDataTo* methods follow the
		/// same pattern.
		/// </summary>
		public void AddDataToSampleDataBlockSeries(int index, float[] data)
		{
			if (m_chartReference.ViewXY.SampleDataBlockSeries.Count != m_chartMain.ViewXY.SampleDataBlockSeries.Count)
				Invalidate(InvalidateSeries.SampleDataBlockSeries);

			if (m_chartMain.ViewXY.SampleDataBlockSeries.Count > index)
			{
				m_chartMain.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends points to copied point-line series index, after a rebuild when the counts
		/// differ. Nothing is added for an out-of-range index.
		/// </summary>
		public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
		{
			if (m_chartReference.ViewXY.PointLineSeries.Count != m_chartMain.ViewXY.PointLineSeries.Count)
				Invalidate(InvalidateSeries.PointlineSeries);

			if (m_chartMain.ViewXY.PointLineSeries.Count > index)
			{
				m_chartMain.ViewXY.PointLineSeries[index].AddPoints(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends parallel X and Y arrays to copied freeform series index. Pairing the two arrays
		/// is left to the series' AddPoints.
		/// </summary>
		public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY)
		{
			if (m_chartReference.ViewXY.FreeformPointLineSeries.Count != m_chartMain.ViewXY.FreeformPointLineSeries.Count)
				Invalidate(InvalidateSeries.FreeformPointlineSeries);

			if (m_chartMain.ViewXY.FreeformPointLineSeries.Count > index)
			{
				m_chartMain.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends area points to copied series index, with the shared count check and optional
		/// autoscale.
		/// </summary>
		public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
		{
			if (m_chartReference.ViewXY.AreaSeries.Count != m_chartMain.ViewXY.AreaSeries.Count)
				Invalidate(InvalidateSeries.AreaSeries);

			if (m_chartMain.ViewXY.AreaSeries.Count > index)
			{
				m_chartMain.ViewXY.AreaSeries[index].AddValues(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends high-low points to copied series index, with the shared count check and optional
		/// autoscale.
		/// </summary>
		public void AddDataToHighLowSeries(int index, Arction.WinForms.Charting.SeriesXY.HighLowSeriesPoint[] data)
		{
			if (m_chartReference.ViewXY.HighLowSeries.Count != m_chartMain.ViewXY.HighLowSeries.Count)
				Invalidate(InvalidateSeries.HighlowSeries);

			if (m_chartMain.ViewXY.HighLowSeries.Count > index)
			{
				m_chartMain.ViewXY.HighLowSeries[index].AddValues(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Adds the given marker object itself to the inner chart, after the list index. There is
		/// no index parameter, so the marker always goes to the end of the list, after the handles
		/// and copied markers.
		/// </summary>
		public void AddDataToChartEventMarkers(ChartEventMarker data)
		{
			if (m_chartReference.ViewXY.ChartEventMarkers.Count != m_chartMain.ViewXY.ChartEventMarkers.Count)
				Invalidate(InvalidateSeries.ChartEventMarker);

			m_chartMain.ViewXY.ChartEventMarkers.Add(data);
			if (this.m_optionsZooming.AutoScaleForDataAdding)
				InvalidateAutoScale();
		}

		/// <summary>
		/// Appends segments to copied line collection index by building a longer array. The
		/// collection's existing segments come first, then the new ones. With 3 existing segments
		/// and 2 new ones, the result holds 5, and the new ones are at indexes 3 and 4.
		/// </summary>
		public void AddDataToLineCollections(int index, SegmentLine[] data)
		{
			if (m_chartReference.ViewXY.LineCollections.Count != m_chartMain.ViewXY.LineCollections.Count)
				Invalidate(InvalidateSeries.LineCollections);

			// Lines of collection index is read here, before the count check below, so index must
			// refer to an existing inner collection.
			int ptCount = m_chartMain.ViewXY.LineCollections[index].Lines.Length;

			SegmentLine[] points = new SegmentLine[ptCount + data.Length];
			//fill first values
			for (int r = 0; r < ptCount; r++)
			{
				points[r] = m_chartMain.ViewXY.LineCollections[index].Lines[r];
			}
			//fill second values
			for (int r = 0; r < data.Length; r++)
			{
				points[ptCount + r] = data[r];
			}

			if (m_chartMain.ViewXY.LineCollections.Count > index)
			{
				m_chartMain.ViewXY.LineCollections[index].Lines = points;
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		#region SampleDataSeries methods

		/// <summary>
		/// Appends float samples to copied sample data series index, with the shared count check
		/// and optional autoscale.
		/// </summary>
		public void AddDataToSampleDataSeries(int index, float[] data)
		{
			if (m_chartReference.ViewXY.SampleDataSeries.Count != m_chartMain.ViewXY.SampleDataSeries.Count)
				Invalidate(InvalidateSeries.SampleDataSeries);

			if (m_chartMain.ViewXY.SampleDataSeries.Count > index)
			{
				m_chartMain.ViewXY.SampleDataSeries[index].AddSamples(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Overwrites samples in place instead of appending. With FirstIndex 10 and 3 values,
		/// samples 10, 11 and 12 of the series' SamplesSingle array are replaced. FirstIndex plus
		/// data.Length must stay within that array.
		/// </summary>
		public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
		{
			if (m_chartReference.ViewXY.SampleDataSeries.Count != m_chartMain.ViewXY.SampleDataSeries.Count)
				Invalidate(InvalidateSeries.SampleDataSeries);

			if (m_chartMain.ViewXY.SampleDataSeries.Count > index)
			{
				for (int l = 0; l < data.Length; l++)
				{
					m_chartMain.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + l] = data[l];
				}
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Double overload of the in-place update. It writes to the SamplesDouble array over the
		/// same range, FirstIndex up to FirstIndex plus data.Length.
		/// </summary>
		public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
		{
			if (m_chartReference.ViewXY.SampleDataSeries.Count != m_chartMain.ViewXY.SampleDataSeries.Count)
				Invalidate(InvalidateSeries.SampleDataSeries);

			if (m_chartMain.ViewXY.SampleDataSeries.Count > index)
			{
				for (int l = 0; l < data.Length; l++)
				{
					m_chartMain.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + l] = data[l];

				}
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Double overload of the sample append, with the same count check, index check and
		/// optional autoscale.
		/// </summary>
		public void AddDataToSampleDataSeries(int index, double[] data)
		{
			if (m_chartReference.ViewXY.SampleDataSeries.Count != m_chartMain.ViewXY.SampleDataSeries.Count)
				Invalidate(InvalidateSeries.SampleDataSeries);

			if (m_chartMain.ViewXY.SampleDataSeries.Count > index)
			{
				m_chartMain.ViewXY.SampleDataSeries[index].AddSamples(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}
		#endregion

		/// <summary>
		/// Appends rows of the n×2 array, X in column 0 and Y in column 1, to copied lite line
		/// series index.
		/// </summary>
		public void AddDataToLiteLineSeries(int index, double[,] data)
		{
			if (m_chartReference.ViewXY.LiteLineSeries.Count != m_chartMain.ViewXY.LiteLineSeries.Count)
				Invalidate(InvalidateSeries.LiteLineSeries);

			if (m_chartMain.ViewXY.LiteLineSeries.Count > index)
			{
				m_chartMain.ViewXY.LiteLineSeries[index].AddPoints(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends points in the same n×2 layout to copied lite freeform series index.
		/// </summary>
		public void AddDataToLiteFreeFormLineSeries(int index, double[,] data)
		{
			if (m_chartReference.ViewXY.LiteFreeformLineSeries.Count != m_chartMain.ViewXY.LiteFreeformLineSeries.Count)
				Invalidate(InvalidateSeries.LiteFreeFormLineSeries);

			if (m_chartMain.ViewXY.LiteFreeformLineSeries.Count > index)
			{
				m_chartMain.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends stock data items to copied stock series index, with the shared count check and
		/// optional autoscale.
		/// </summary>
		public void AddDataToStockSeries(int index, Arction.WinForms.Charting.SeriesXY.StockSeriesData[] data)
		{
			if (m_chartReference.ViewXY.StockSeries.Count != m_chartMain.ViewXY.StockSeries.Count)
				Invalidate(InvalidateSeries.StockSeries);

			if (m_chartMain.ViewXY.StockSeries.Count > index)
			{
				m_chartMain.ViewXY.StockSeries[index].AddPoints(data, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Adds one bar value with its text to copied bar series index, with the shared count check
		/// and optional autoscale.
		/// </summary>
		public void AddDataToBarSeries(int index, double xval, double yval, string text)
		{
			if (m_chartReference.ViewXY.BarSeries.Count != m_chartMain.ViewXY.BarSeries.Count)
				Invalidate(InvalidateSeries.BarSeries);

			if (m_chartMain.ViewXY.BarSeries.Count > index)
			{
				m_chartMain.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
				if (this.m_optionsZooming.AutoScaleForDataAdding)
					InvalidateAutoScale();
			}
		}

		/// <summary>
		/// Appends packed bit words to copied digital series index.
		/// </summary>
		public void AddDataToDigitalLineSeries(int index, uint[] data)
		{
			if (m_chartReference.ViewXY.DigitalLineSeries.Count != m_chartMain.ViewXY.DigitalLineSeries.Count)
				Invalidate(InvalidateSeries.DigitallineSeries);

			if (m_chartMain.ViewXY.DigitalLineSeries.Count > index)
			{
				m_chartMain.ViewXY.DigitalLineSeries[index].AddBits(data, false);
			}
			// Unlike the other append methods, autoscale here runs even when index is out of range
			// and nothing was added.
			if (this.m_optionsZooming.AutoScaleForDataAdding)
				InvalidateAutoScale();
		}

		/// <summary>
		/// Wheel-up narrows the band by one step on each side, and wheel-down widens it. The step
		/// is the inner X axis span divided by Zoomlevel. With an axis from 0 to 100 and Zoomlevel
		/// 10, the step is 10, so a band from 20 to 80 becomes 30 to 70 on wheel-up.
		/// </summary>
		private void ZoomBar_MouseWheel(object sender, MouseEventArgs e)
		{
			m_chartMain.BeginUpdate();
			// Narrowing only happens if the band would still have positive width after the step.
			// For a band from 40 to 55 with step 10, the test 50 < 45 fails and the band stays
			// unchanged.
			if (e.Delta > 0 && m_chartMain.ViewXY.Bands[0].m_dValueBegin + (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel
				< m_chartMain.ViewXY.Bands[0].m_dValueEnd - (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel)
			{
				m_chartMain.ViewXY.Bands[0].ValueBegin += (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel;
				m_chartMain.ViewXY.Bands[0].ValueEnd -= (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel;
			}
			else if (e.Delta < 0)
			{
				// Widening has no limit check, so the band can extend past the inner X axis range.
				m_chartMain.ViewXY.Bands[0].ValueBegin -= (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel;
				m_chartMain.ViewXY.Bands[0].ValueEnd += (m_chartMain.ViewXY.XAxes[0].Maximum - m_chartMain.ViewXY.XAxes[0].Minimum) / m_optionsZooming.Zoomlevel;
			}
			m_chartMain.EndUpdate();
		}

		#region Graphics helper methods
		/// <summary>
		/// Finds the marker bitmap among the executing assembly's embedded resources by a substring
		/// of the resource name. The first match is used.
		/// </summary>
		System.Drawing.Image LoadImageFromResource()
		{
			System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
			string resName = "";
			//Find first possible image file
			foreach (string r in a.GetManifestResourceNames())
			{
				if (r.Contains("zoombar_eventMarkerSymbol.png"))
				{
					resName = r;
					break;
				}
			}

			System.Drawing.Image retImage;
			using (System.IO.Stream str = a.GetManifestResourceStream(resName))
			{
				// GDI+ keeps a Bitmap built from a stream tied to that stream. Copying it into a
				// second Bitmap lets the stream and source be disposed while the returned image
				// stays usable.
				using (System.Drawing.Bitmap source = new System.Drawing.Bitmap(str))
				{
					retImage = new System.Drawing.Bitmap(source);
				}
			}
			return retImage;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Pass-through to the inner chart, so callers can batch several AddDataTo* calls into one
		/// redraw. Each BeginUpdate must be paired with EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			this.m_chartMain.BeginUpdate();
		}

		public void EndUpdate()
		{
			this.m_chartMain.EndUpdate();
		}

		#endregion

		#region Zoombar methods
		/// <summary>
		/// Moves band 0, both handles and the rectangle to a range, and refreshes the handle
		/// labels. The rectangle's Y extent is taken from the reference Y axis 0 at the time of the
		/// call. It needs markers 0 and 1 and annotation 0 whenever a band exists, which
		/// UpdateChart provides.
		/// </summary>
		private void SetZoomRange(double start, double end)
		{
			LightningChart ch = m_chartMain;
			if (ch != null && ch.ViewXY.Bands.Count > 0)
			{
				ch.BeginUpdate();
				ch.ViewXY.Bands[0].ValueBegin = start;
				ch.ViewXY.Bands[0].ValueEnd = end;
				// Markers are indexed directly. The guard above only checks the band, so it relies
				// on UpdateChart always creating both handles along with it.
				ch.ViewXY.ChartEventMarkers[0].XValue = start;
				ch.ViewXY.ChartEventMarkers[1].XValue = end;
				if (ch.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && ch.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
				{
					ch.ViewXY.ChartEventMarkers[0].Label.Text = start.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
					ch.ViewXY.ChartEventMarkers[1].Label.Text = end.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
				}
				else
				{
					ch.ViewXY.ChartEventMarkers[0].Label.Text = ch.ViewXY.XAxes[0].AxisValueToDateTime(start).ToString();
					ch.ViewXY.ChartEventMarkers[1].Label.Text = ch.ViewXY.XAxes[0].AxisValueToDateTime(end).ToString();
				}
				ch.ViewXY.Annotations[0].AxisValuesBoundaries.XMin = start;
				ch.ViewXY.Annotations[0].AxisValuesBoundaries.XMax = end;
				ch.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = this.m_chartReference.ViewXY.YAxes[0].m_dMinimum;
				ch.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = this.m_chartReference.ViewXY.YAxes[0].m_dMaximum;
				ch.EndUpdate();
			}
		}

		/// <summary>
		/// Copies a dragged handle's X value into the matching band edge: marker 0 sets the begin
		/// and marker 1 sets the end. ResetLocation then puts the marker back onto its position,
		/// and the band change is then passed to the reference chart as ZoomBar_ValuesChanged does
		/// for any band edit.
		/// </summary>
		private void Common_MouseDraggedByUser(object sender, MouseEventArgs e)
		{
			LightningChart ch = m_chartMain;
			if (ch != null && ch.ViewXY.Bands.Count > 0)
			{
				ch.BeginUpdate();
				if (sender == this.m_chartMain.ViewXY.ChartEventMarkers[0])
				{
					ch.ViewXY.Bands[0].ValueBegin = ((ChartEventMarker)sender).XValue;
				}
				else if (sender == this.m_chartMain.ViewXY.ChartEventMarkers[1])
				{
					ch.ViewXY.Bands[0].ValueEnd = ((ChartEventMarker)sender).XValue;
				}
				((ChartEventMarker)sender).ResetLocation();
				ch.EndUpdate();

			}
		}

		/// <summary>
		/// Applies a new band range to the reference X axis and to the rectangle, and moves the
		/// handles and their labels. Min and Max order the values when the handles cross. A begin
		/// of 70 with an end of 30 gives a reference axis from 30 to 70, while marker 0 stays at 70
		/// and marker 1 at 30.
		/// </summary>
		private void ZoomBar_ValuesChanged(object sender, Arction.WinForms.Charting.SeriesXY.ValuesChangedEventArgs e)
		{
			double begin = e.NewBeginValue;
			double end = e.NewEndValue;
			if (m_chartReference != null)
			{
				m_chartReference.BeginUpdate();
				m_chartMain.BeginUpdate();
				// Unhooked while the reference axis is written, so
				// zoombar_chartReference_XAxes_RangeChanged cannot echo this range back into the
				// band. It is re-added after both EndUpdate calls. Remove-then-add also means the
				// axis is watched after the first band change, even if it was not hooked before.
				m_chartReference.ViewXY.XAxes[0].RangeChanged -= zoombar_chartReference_XAxes_RangeChanged;
				m_chartReference.ViewXY.XAxes[0].Minimum = Math.Min(begin, end);
				m_chartReference.ViewXY.XAxes[0].Maximum = Math.Max(begin, end);
				m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.XMin = Math.Min(begin, end);
				m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.XMax = Math.Max(begin, end);

				// The vertical extent of the rectangle is refreshed from the reference Y axis
				// here, because the X axis change may have been made while the Y range handler was
				// not subscribed.
				m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = this.m_chartReference.ViewXY.YAxes[0].m_dMinimum;
				m_chartMain.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = this.m_chartReference.ViewXY.YAxes[0].m_dMaximum;

				if (m_chartMain.ViewXY.ChartEventMarkers.Count > 0)
				{
					m_chartMain.ViewXY.ChartEventMarkers[0].XValue = begin;
					m_chartMain.ViewXY.ChartEventMarkers[1].XValue = end;
					if (m_chartMain.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && m_chartMain.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
					{
						m_chartMain.ViewXY.ChartEventMarkers[0].Label.Text = begin.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
						m_chartMain.ViewXY.ChartEventMarkers[1].Label.Text = end.ToString(m_chartReference.ViewXY.XAxes[0].GetLabelsFormat());
					}
					else
					{
						m_chartMain.ViewXY.ChartEventMarkers[0].Label.Text = m_chartMain.ViewXY.XAxes[0].AxisValueToDateTime(begin).ToString();
						m_chartMain.ViewXY.ChartEventMarkers[1].Label.Text = m_chartMain.ViewXY.XAxes[0].AxisValueToDateTime(end).ToString();
					}
				}
				m_chartMain.EndUpdate();
				m_chartReference.EndUpdate();
				//Restart scroll
				m_chartReference.ViewXY.XAxes[0].RangeChanged += zoombar_chartReference_XAxes_RangeChanged;
			}
		}

		/// <summary>
		/// Returns the inner Chart of ZoomBar control.
		/// </summary>
		/// <returns>LightningChart</returns>
		public LightningChart GetInnerChart()
		{
			return this.m_chartMain;
		}

		/// <summary>
		/// Follows zooms and pans made on the reference chart. The band's ValuesChanged handler is
		/// detached around SetZoomRange, so moving the band here does not write the same range back
		/// to the reference axis.
		/// </summary>
		private void zoombar_chartReference_XAxes_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			if (m_chartMain != null && m_chartMain.ViewXY.Bands.Count > 0)
			{
				m_chartMain.ViewXY.Bands[0].ValuesChanged -= ZoomBar_ValuesChanged;
				SetZoomRange(e.NewMin, e.NewMax);
				m_chartMain.ViewXY.Bands[0].ValuesChanged += ZoomBar_ValuesChanged;
			}
		}
		#endregion

		/// <summary>
		/// Public re-sync entry point: rebuilds the copies of one series kind, or of all kinds for
		/// AllSeries, from the reference chart. Autoscale then runs, and everything happens inside
		/// one update so the chart redraws once.
		/// </summary>
		public void Invalidate(InvalidateSeries IS)
		{
			m_chartMain.BeginUpdate();
			switch (IS)
			{
				case InvalidateSeries.PointlineSeries:
					AddPointLineSeries();
					break;
				case InvalidateSeries.AreaSeries:
					AddAreaSeries();
					break;
				case InvalidateSeries.HighlowSeries:
					AddHighLowSeries();
					break;
				case InvalidateSeries.FreeformPointlineSeries:
					AddFreeformPointLineSeries();
					break;
				case InvalidateSeries.ChartEventMarker:
					AddEventMarkers();
					break;
				case InvalidateSeries.LineCollections:
					AddLineCollections();
					break;
				case InvalidateSeries.SampleDataBlockSeries:
					AddSamplesDataBlockSeries();
					break;
				case InvalidateSeries.SampleDataSeries:
					AddSampleDataSeries();
					break;
				case InvalidateSeries.StockSeries:
					AddStockSeries();
					break;
				case InvalidateSeries.DigitallineSeries:
					AddDigitalLineSeries();
					break;
				case InvalidateSeries.BarSeries:
					AddBarSeries();
					break;
				case InvalidateSeries.IntensityGridSeries:
					AddIntensityGridSeries();
					break;
				case InvalidateSeries.IntensityMeshSeries:
					AddIntensityMeshSeries();
					break;
				case InvalidateSeries.PolygonSeries:
					AddPolygonSeries();
					break;
				case InvalidateSeries.LiteFreeFormLineSeries:
					AddLiteFreeFormLineSeries();
					break;
				case InvalidateSeries.LiteLineSeries:
					AddLiteLineSeries();
					break;
				// AllSeries runs every rebuild in turn. This includes AddEventMarkers, which
				// replaces the range handles only when the marker counts differ.
				case InvalidateSeries.AllSeries:
					AddPointLineSeries();
					AddAreaSeries();
					AddHighLowSeries();
					AddFreeformPointLineSeries();
					AddEventMarkers();
					AddLineCollections();
					AddSamplesDataBlockSeries();
					AddSampleDataSeries();
					AddStockSeries();
					AddDigitalLineSeries();
					AddBarSeries();
					AddIntensityGridSeries();
					AddIntensityMeshSeries();
					AddPolygonSeries();
					AddLiteFreeFormLineSeries();
					AddLiteLineSeries();
					break;
			}
			// Runs for every kind, which is why the AddDataTo* methods get an autoscale pass
			// whenever a count mismatch forced a rebuild.
			InvalidateAutoScale();
			m_chartMain.EndUpdate();
		}

		/// <summary>
		/// Rebuilds copied lite line series on the Y axis given by each reference AssignYAxisIndex.
		/// The inner collection is cleared only when the reference has at least one such series.
		/// Colour, width, visibility and Y offset are copied.
		/// </summary>
		private void AddLiteLineSeries()
		{
			if (m_chartReference.ViewXY.LiteLineSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.LiteLineSeries);
			for (int i = 0; i < m_chartReference.ViewXY.LiteLineSeries.Count; i++)
			{
				LiteLineSeries lines = new LiteLineSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.LiteLineSeries[i].AssignYAxisIndex]);
				lines.Color = m_chartReference.ViewXY.LiteLineSeries[i].Color;
				lines.Width = m_chartReference.ViewXY.LiteLineSeries[i].Width;
				lines.Visible = m_chartReference.ViewXY.LiteLineSeries[i].Visible;
				lines.OffsetY = m_chartReference.ViewXY.LiteLineSeries[i].OffsetY;
				lines.AllowUserInteraction = false;
				//Copy points
				double[,] m_Points = new double[m_chartReference.ViewXY.LiteLineSeries[i].PointCount, 2]; //double
				// Points are read one by one with GetPointAtIndex into an n×2 array: column 0
				// holds X and column 1 holds Y. That is the layout AddPoints takes.
				for (int j = 0; j < m_chartReference.ViewXY.LiteLineSeries[i].PointCount; j++)
				{
					Arction.WinForms.Charting.PointDouble2D tempPoints = m_chartReference.ViewXY.LiteLineSeries[i].GetPointAtIndex(j);
					m_Points[j, 1] = tempPoints.Y;
					m_Points[j, 0] = tempPoints.X;
				}
				lines.AddPoints(m_Points, false);
				m_chartMain.ViewXY.LiteLineSeries.Add(lines);
			}
		}

		/// <summary>
		/// Rebuilds copied lite freeform series with the same clear rule and point copy as lite
		/// line series.
		/// </summary>
		private void AddLiteFreeFormLineSeries()
		{
			if (m_chartReference.ViewXY.LiteFreeformLineSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.LiteFreeformLineSeries);
			for (int i = 0; i < m_chartReference.ViewXY.LiteFreeformLineSeries.Count; i++)
			{
				LiteFreeformLineSeries lines = new LiteFreeformLineSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex]);
				lines.Color = m_chartReference.ViewXY.LiteFreeformLineSeries[i].Color;
				lines.Width = m_chartReference.ViewXY.LiteFreeformLineSeries[i].Width;
				lines.Visible = m_chartReference.ViewXY.LiteFreeformLineSeries[i].Visible;
				lines.OffsetY = m_chartReference.ViewXY.LiteFreeformLineSeries[i].OffsetY;
				// The point count limit and its enable flag are copied too, so the copy keeps the
				// same limit on its stored points as the reference.
				lines.PointCountLimit = m_chartReference.ViewXY.LiteFreeformLineSeries[i].PointCountLimit;
				lines.PointCountLimitEnabled = m_chartReference.ViewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled;
				lines.AllowUserInteraction = false;
				//Copy points
				double[,] m_Points = new double[m_chartReference.ViewXY.LiteFreeformLineSeries[i].PointCount, 2]; //double
				for (int j = 0; j < m_chartReference.ViewXY.LiteFreeformLineSeries[i].PointCount; j++)
				{
					Arction.WinForms.Charting.PointDouble2D tempPoints = m_chartReference.ViewXY.LiteFreeformLineSeries[i].GetPointAtIndex(j);
					m_Points[j, 1] = tempPoints.Y;
					m_Points[j, 0] = tempPoints.X;
				}
				lines.AddPoints(m_Points, false);
				m_chartMain.ViewXY.LiteFreeformLineSeries.Add(lines);
			}
		}

		/// <summary>
		/// Rebuilds polygon series. Clearing happens only when the reference has polygons. The
		/// border and fill are rebuilt from the reference's field values, and every copy uses X
		/// axis 0 of the inner chart.
		/// </summary>
		private void AddPolygonSeries()
		{
			if (m_chartReference.ViewXY.PolygonSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.PolygonSeries);
			for (int i = 0; i < m_chartReference.ViewXY.PolygonSeries.Count; i++)
			{
				// Created without an owner view, then added to the inner chart's collection below.
				// The axis indexes are set by property instead of by constructor.
				PolygonSeries series = new PolygonSeries();
				series.AllowUserInteraction = false;
				series.Points = m_chartReference.ViewXY.PolygonSeries[i].Points;
				series.Visible = m_chartReference.ViewXY.PolygonSeries[i].Visible;
				series.Antialias = m_chartReference.ViewXY.PolygonSeries[i].Antialias;
				series.AssignXAxisIndex = 0;
				series.AssignYAxisIndex = m_chartReference.ViewXY.PolygonSeries[i].m_iAssignYAxisIndex;
				series.Behind = m_chartReference.ViewXY.PolygonSeries[i].Behind;
				series.Border = new Arction.WinForms.Charting.SeriesXY.LineStyle()
				{
					AntiAliasing = m_chartReference.ViewXY.PolygonSeries[i].Border.AntiAliasing,
					Color = m_chartReference.ViewXY.PolygonSeries[i].Border.Color,
					Pattern = m_chartReference.ViewXY.PolygonSeries[i].Border.m_enumPattern,
					PatternScale = m_chartReference.ViewXY.PolygonSeries[i].Border.m_iPatternScale,
					Width = m_chartReference.ViewXY.PolygonSeries[i].Border.Width
				};
				series.Fill = new Fill()
				{
					Color = m_chartReference.ViewXY.PolygonSeries[i].Fill.m_colorUI,
					GradientColor = m_chartReference.ViewXY.PolygonSeries[i].Fill.m_colorGradientUI,
					GradientDirection = m_chartReference.ViewXY.PolygonSeries[i].Fill.m_dGradientDirection,
					Style = m_chartReference.ViewXY.PolygonSeries[i].Fill.m_enumStyle,
					GradientFill = m_chartReference.ViewXY.PolygonSeries[i].Fill.m_enumGradientFillType
				};
				series.IntersectionsAllowed = m_chartReference.ViewXY.PolygonSeries[i].IntersectionsAllowed;

				m_chartMain.ViewXY.PolygonSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds intensity mesh series from the reference with display reduced for the overview.
		/// Wireframe, contour lines and nodes are off. The fill, interpolation, size, optimisation,
		/// data and a copied palette come from the reference.
		/// </summary>
		private void AddIntensityMeshSeries()
		{
			if (m_chartReference.ViewXY.IntensityMeshSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.IntensityMeshSeries);
			for (int i = 0; i < m_chartReference.ViewXY.IntensityMeshSeries.Count; i++)
			{
				IntensityMeshSeries series = new IntensityMeshSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex]);
				series.AllowUserInteraction = false;
				series.WireframeType = SurfaceWireframeType.None;
				series.ContourLineType = ContourLineTypeXY.None;

				series.Fill = m_chartReference.ViewXY.IntensityMeshSeries[i].Fill;

				series.FullInterpolation = m_chartReference.ViewXY.IntensityMeshSeries[i].FullInterpolation;
				series.ShowNodes = false;

				series.AssignYAxisIndex = m_chartReference.ViewXY.IntensityMeshSeries[i].AssignYAxisIndex;
				series.SizeX = m_chartReference.ViewXY.IntensityMeshSeries[i].SizeX;
				series.SizeY = m_chartReference.ViewXY.IntensityMeshSeries[i].SizeY;
				series.Optimization = m_chartReference.ViewXY.IntensityMeshSeries[i].Optimization;

				// A new palette is cleared and filled with one step per reference step, copying
				// colour and MaxValue, so the copy gets its own palette object.
				ValueRangePalette pal = new ValueRangePalette();
				ExtensionsClass.ObservableCollection_Clear(pal.Steps);
				pal.MinValue = m_chartReference.ViewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < m_chartReference.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					pal.Steps.Add(new Arction.WinForms.Charting.PaletteStep
					{
						Color = m_chartReference.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = m_chartReference.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].MaxValue,
					}
					);
				}
				series.ValueRangePalette = pal;

				Arction.WinForms.Charting.SeriesXY.IntensityPoint[,] data = m_chartReference.ViewXY.IntensityMeshSeries[i].Data;

				// The data is assigned and InvalidateData is called so the series takes the
				// assigned values into account.
				series.Data = data;
				series.InvalidateData();
				series.SetClipAreas(m_chartReference.ViewXY.IntensityMeshSeries[i].GetClipAreas());
				m_chartMain.ViewXY.IntensityMeshSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds intensity grid series. Unlike the mesh copy, it keeps the reference wireframe
		/// type and node display, and it copies the X and Y ranges and pixel rendering. Contour
		/// lines are off.
		/// </summary>
		private void AddIntensityGridSeries()
		{
			if (m_chartReference.ViewXY.IntensityGridSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.IntensityGridSeries);
			for (int i = 0; i < m_chartReference.ViewXY.IntensityGridSeries.Count; i++)
			{
				IntensityGridSeries series = new IntensityGridSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex]);
				series.AllowUserInteraction = false;
				// Only contour lines are forced off. The wireframe follows the reference.
				series.WireframeType = m_chartReference.ViewXY.IntensityGridSeries[i].WireframeType;
				series.ContourLineType = ContourLineTypeXY.None;

				series.Fill = m_chartReference.ViewXY.IntensityGridSeries[i].Fill;

				series.FullInterpolation = m_chartReference.ViewXY.IntensityGridSeries[i].FullInterpolation;
				series.ShowNodes = m_chartReference.ViewXY.IntensityGridSeries[i].ShowNodes;

				series.AssignYAxisIndex = m_chartReference.ViewXY.IntensityGridSeries[i].AssignYAxisIndex;
				series.RangeMaxX = m_chartReference.ViewXY.IntensityGridSeries[i].RangeMaxX;
				series.RangeMaxY = m_chartReference.ViewXY.IntensityGridSeries[i].RangeMaxY;
				series.RangeMinX = m_chartReference.ViewXY.IntensityGridSeries[i].RangeMinX;
				series.RangeMinY = m_chartReference.ViewXY.IntensityGridSeries[i].RangeMinY;
				series.SizeX = m_chartReference.ViewXY.IntensityGridSeries[i].SizeX;
				series.SizeY = m_chartReference.ViewXY.IntensityGridSeries[i].SizeY;

				series.PixelRendering = m_chartReference.ViewXY.IntensityGridSeries[i].m_bPixelRendering;

				ValueRangePalette pal = new ValueRangePalette();
				ExtensionsClass.ObservableCollection_Clear(pal.Steps);
				pal.MinValue = m_chartReference.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < m_chartReference.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					pal.Steps.Add(new Arction.WinForms.Charting.PaletteStep
					{
						Color = m_chartReference.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = m_chartReference.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].MaxValue
					});
				}
				series.ValueRangePalette = pal;

				Arction.WinForms.Charting.SeriesXY.IntensityPoint[,] data = m_chartReference.ViewXY.IntensityGridSeries[i].m_data;

				series.Data = data;
				series.InvalidateData();
				series.SetClipAreas(m_chartReference.ViewXY.IntensityGridSeries[i].GetClipAreas());
				m_chartMain.ViewXY.IntensityGridSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds bar series with the reference base level, thickness and values. The chart-wide
		/// bar view options are copied inside the loop, so they match the reference whenever at
		/// least one bar series exists.
		/// </summary>
		private void AddBarSeries()
		{
			if (m_chartReference.ViewXY.BarSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.BarSeries);
			for (int i = 0; i < m_chartReference.ViewXY.BarSeries.Count; i++)
			{
				BarSeries series = new BarSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.BarSeries[i].m_iAssignYAxisIndex]);
				series.AllowUserInteraction = false;
				series.BaseLevel = m_chartReference.ViewXY.BarSeries[i].BaseLevel;
				series.BarThickness = m_chartReference.ViewXY.BarSeries[i].BarThickness;

				// These settings belong to the inner chart's whole view, not to one series.
				// Repeating them on each loop pass writes the same values again.
				m_chartMain.ViewXY.BarViewOptions.BarSpacing = m_chartReference.ViewXY.BarViewOptions.BarSpacing;
				m_chartMain.ViewXY.BarViewOptions.Grouping = m_chartReference.ViewXY.BarViewOptions.Grouping;
				m_chartMain.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = m_chartReference.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
				m_chartMain.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = m_chartReference.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
				m_chartMain.ViewXY.BarViewOptions.Orientation = m_chartReference.ViewXY.BarViewOptions.Orientation;
				m_chartMain.ViewXY.BarViewOptions.Stacking = m_chartReference.ViewXY.BarViewOptions.Stacking;
				m_chartMain.ViewXY.BarViewOptions.StackSum = m_chartReference.ViewXY.BarViewOptions.StackSum;

				Arction.WinForms.Charting.SeriesXY.BarSeriesValue[] data = m_chartReference.ViewXY.BarSeries[i].Values;

				series.Values = data;
				series.InvalidateData();
				series.SetClipAreas(m_chartReference.ViewXY.BarSeries[i].GetClipAreas());
				m_chartMain.ViewXY.BarSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds stock series by appending the reference's DataPoints to a new series on the
		/// matching Y axis.
		/// </summary>
		private void AddStockSeries()
		{
			if (m_chartReference.ViewXY.StockSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.StockSeries);

			for (int i = 0; i < m_chartReference.ViewXY.StockSeries.Count; i++)
			{
				StockSeries series = new StockSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0], m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.StockSeries[i].m_iAssignYAxisIndex]);
				series.AllowUserInteraction = false;
				series.AssignYAxisIndex = m_chartReference.ViewXY.StockSeries[i].AssignYAxisIndex;

				series.AddPoints(m_chartReference.ViewXY.StockSeries[i].DataPoints, false);
				series.SetClipAreas(m_chartReference.ViewXY.StockSeries[i].GetClipAreas());

				m_chartMain.ViewXY.StockSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds sample data series with the reference sampling frequency, line style, sample
		/// format and first timestamp, so copied samples line up on X with the originals.
		/// </summary>
		private void AddSampleDataSeries()
		{
			if (m_chartReference.ViewXY.SampleDataSeries.Count > 0)
				ExtensionsClass.ObservableCollection_Clear(m_chartMain.ViewXY.SampleDataSeries);

			for (int i = 0; i < m_chartReference.ViewXY.SampleDataSeries.Count; i++)
			{
				SampleDataSeries dataSeries = new SampleDataSeries(m_chartMain.ViewXY, m_chartMain.ViewXY.XAxes[0],
					m_chartMain.ViewXY.YAxes[m_chartReference.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex]);
				dataSeries.AllowUserInteraction = false;
				dataSeries.AssignYAxisIndex = m_chartReference.ViewXY.SampleDataSeries[i].AssignYAxisIndex;
				dataSeries.SamplingFrequency = m_chartReference.ViewXY.SampleDataSeries[i].SamplingFrequency;
				dataSeries.LineStyle = CopyLineStyle(m_chartReference.ViewXY.SampleDataSeries[i].LineStyle);
				dataSeries.SampleFormat = m_chartReference.ViewXY.SampleDataSeries[i].SampleFormat;
				dataSeries.FirstSampleTimeStamp = m_chartReference.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp;
				int num = m_chartReference.ViewXY.SampleDataSeries[i].PointCount;
				// Samples are copied from the array that matches the reference's SampleFormat,
				// either single or double floats. The AddSamples overload of the same type is
				// used, for PointCount samples.
				if (m_chartReference.ViewXY.SampleDataSeries[i].SampleFormat == Arction.WinForms.Charting.SampleFormat.SingleFloat)
				{
					float[] data = new float[num];
					for (int j = 0; j < num; j++)
					{
						data[j] = m_chartReference.ViewXY.SampleDataSeries[i].m_aSamplesSingle[j];
					}
					dataSeries.AddSamples(data, false);
				}
				else
				{
					double[] data = new double[num];
					for (int j = 0; j < num; j++)
					{
						data[j] = m_chartReference.ViewXY.SampleDataSeries[i].m_aSamplesDouble[j];
					}
					dataSeries.AddSamples(data, false);
				}
				dataSeries.SetClipAreas(m_chartReference.ViewXY.SampleDataSeries[i].GetClipAreas());
				m_chartMain.ViewXY.SampleDataSeries.Add(dataSeries);
			}
		}

	}
}
