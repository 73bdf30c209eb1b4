using System;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using System.Diagnostics;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Information of the chart.
	/// </summary>
	public struct ChartInfo
	{
		private int m_createdCount;

		private int m_aliveCount;

		private int m_disposedCount;

		private int m_undisposedCount;

		/// <summary>
		/// Gets the number of charts created since last program start.
		/// </summary>
		public int CreatedCount => m_createdCount;

		/// <summary>
		/// Gets the number of active charts (<see cref="LightningChart.Dispose()"/> is not called yet).
		/// </summary>
		public int AliveCount => m_aliveCount;

		/// <summary>
		/// Gets the number of charts disposed since last program start.
		/// </summary>
		public int DisposedCount => m_disposedCount;

		/// <summary>
		/// Gets the number of charts that have called but not finished dispose.
		/// </summary>
		public int UndisposedCount => m_createdCount - m_aliveCount - m_disposedCount;

		private bool m_isPixelAlignmentOn;

		private bool m_isPixelAlignmentOK;

		private bool m_pixelAlignmentOffsetIsFinal;

		private int m_id;

		private int m_licenseStatus;

		private double m_chartWidth;

		private double m_chartHeight;

		private string m_version;

		private string m_nagText;

		private bool m_lastErrorHandled;

		private bool m_throwChartErrorsEnabled;

		private bool m_deploymentKeyChanged;

		private bool m_isDpiAware;

		private bool m_debuggerAttached;

		private PointDouble m_chartScreenPosition;

		private PointFloat m_pixelAlignmentOffset;

		private RenderOptionsCommon m_renderOptions;

		private RenderDeviceInfo m_renderDevice;

		private List<EngineInitResult> m_engineInitResults;
		 
		private ActiveView m_activeView;

		/// <summary>
		/// Gets the id associated with the chart object.
		/// </summary>
		public int Id => m_id;

		/// <summary>
		/// Gets the license status of the chart object (1 = licensed to use, other values != licensed to use).
		/// </summary>
		public int LicenseStatus => m_licenseStatus;

		/// <summary>
		/// Gets the version of the chart control.
		/// </summary>
		public string Version => m_version;

		/// <summary>
		/// Gets the nag text of the chart control.
		/// </summary>
		public string NagText => m_nagText;

		/// <summary>
		/// Gets whether the Last Chart Error has been exposed or is it still undisposed.
		/// </summary>
		public bool LastErrorHandled => m_lastErrorHandled;

		/// <summary>
		/// Gets information whether the chart throws chart exceptions (Errors).
		/// </summary>
		public bool ThrowChartErrorsEnabled => m_throwChartErrorsEnabled;

		/// <summary>
		/// Gets whether the deployment key is changed at least once.
		/// </summary>
		public bool DeploymentKeyChanged => m_deploymentKeyChanged;

		/// <summary>
		/// Gets whether the debugger is attached.
		/// </summary>
		public bool DebuggerAttached => m_debuggerAttached;

		/// <summary>
		/// Gets whether the application is manifested as DPI-aware.
		/// </summary>
		/// <remarks>Whether running Windows in 100% or other DPI scaling factor, this property tells whether DPI awareness has been properly set for the application.</remarks>
		public bool IsDPIAware => m_isDpiAware;

		/// <summary>
		/// Gets the information of the chart rendering options.
		/// </summary>
		public RenderOptionsCommon RenderOptions => m_renderOptions;

		/// <summary>
		/// Get the information of the rendering device.
		/// </summary>
		public RenderDeviceInfo RenderDevice => m_renderDevice;

		/// <summary>
		/// Gets the information of last rendering engine initialization in descending order.
		/// </summary>
		public List<EngineInitResult> EngineInitResults => m_engineInitResults;

		/// <summary>
		/// Gets whether the pixel alignment offset is final (application has set it manually).
		/// </summary>
		public bool PixelAlignmentOffsetIsFinal => m_pixelAlignmentOffsetIsFinal;

		/// <summary>
		/// Gets the pixel alignment offset.
		/// </summary>
		public PointFloat PixelAlignmentOffset => m_pixelAlignmentOffset;

		/// <summary>
		/// Gets whether the pixel alignment is on.
		/// </summary>
		public bool IsPixelAlignmentOn => m_isPixelAlignmentOn;

		/// <summary>
		/// Gets whether the pixel alignment is OK (on and calculated).
		/// </summary>
		public bool IsPixelAlignmentOK => m_isPixelAlignmentOK;

		/// <summary>
		/// Gets the chart screen position.
		/// </summary>
		public PointDouble ChartScreenPosition => m_chartScreenPosition;

		/// <summary>
		/// Gets the chart control width.
		/// </summary>
		public double ChartWidth => m_chartWidth;

		/// <summary>
		/// Gets the chart control height.
		/// </summary>
		public double ChartHeight => m_chartHeight;

		/// <summary>
		/// Gets the last modified view of the chart.
		/// </summary>
		public ActiveView ActiveView => m_activeView;

		/// <summary>
		/// Gathers the information from a <see cref="LightningChart"/> instance.
		/// </summary>
		public void GatherChartInfo(LightningChart chart)
		{
			// These counts are process-wide statics and are read even when chart is null.
			m_createdCount = LightningChart.khrhj();
			m_aliveCount = LightningChart.GetTotalChartCount();
			m_disposedCount = LightningChart.khrhi();
			// This matches the UndisposedCount property, which computes the same value without
			// reading this field.
			m_undisposedCount = CreatedCount - AliveCount - DisposedCount;
			m_debuggerAttached = Debugger.IsAttached;
			m_isDpiAware = DpiHelper.wfjhc();
			m_deploymentKeyChanged = LightningChart.khrpw();
			// With a null chart, every per-chart field stays at its default: zero, false or null.
			if (chart != null)
			{
				m_id = chart.dsvdm;
				// The second version output is discarded.
				chart.GetVersion(out m_version, out var text);
				m_licenseStatus = chart.khrpx();
				m_nagText = chart.khrpy();
				// A failure here is recorded as a device info with Created = false instead of
				// stopping the gathering.
				try
				{
					m_renderDevice = chart.GetRenderDeviceInfo();
				}
				catch
				{
					m_renderDevice = new RenderDeviceInfo
					{
						Created = false
					};
				}
				m_engineInitResults = chart.GetLastEngineInitResults();
				m_renderOptions = chart.m_renderOptions;
				m_lastErrorHandled = chart.khrnq();
				m_throwChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
				m_activeView = chart.m_chartType;
				m_chartWidth = chart.Width;
				m_chartHeight = chart.Height;
				// Converts the chart's local origin (0,0) to screen coordinates.
				PointFloatXY pointFloat = chart.khrmq(new PointFloatXY(0f, 0f));
				m_chartScreenPosition = new PointDouble(pointFloat.X, pointFloat.Y);
			}
		}

		/// <summary>
		/// Gets the string representation of the <see cref="ChartInfo"/>. 
		/// </summary>
		public override string ToString()
		{
			return ChartTools.wxpmp(Environment.NewLine + eexkz.snhnm(56505), this);
		}
	}
}
