namespace Arction.Wpf.ChartingMVVM
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using Arction.Licensing;
	using Arction.RenderingDefinitions;
	using Arction.Wpf.ChartingMVVM.Annotations;
	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.SeriesXY;

	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Chart events

		/// <summary>
		/// Occurs when the total count of charts changes.
		/// </summary>
		public static event TotalChartCountChangedEventHandler TotalChartCountChanged;

		/// <summary>
		/// Occurs right after the chart has been rendered.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs right after the chart has been rendered.")]
		public event AfterRenderingEventHandler AfterRendering
		{
			add { AddHandler(ref rdxpx, value); }
			remove { RemoveHandler(ref rdxpx, value); }
		}

		/// <summary>
		/// Occurs just before the chart is going to get rendered. This is the place where you can create custom
		/// graphics objects etc.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
		public event BeforeRenderingEventHandler BeforeRendering
		{
			add { AddHandler(ref rdxpy, value); }
			remove { RemoveHandler(ref rdxpy, value); }
		}

		/// <summary>
		/// Occurs when mouse released.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when mouse released.")]
		public event System.Windows.Input.MouseButtonEventHandler MouseClick
		{
			add { AddHandler(ref rdxpz, value); }
			remove { RemoveHandler(ref rdxpz, value); }
		}

		/// <summary>
		/// Occurs right after the chart has been captured.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs right after the chart has been captured.")]
		public event CaptureEventHandler Captured
		{
			add { AddHandler(ref rdxqa, value); }
			remove { RemoveHandler(ref rdxqa, value); }
		}

		/// <summary>
		/// Lock-free subscribe: Delegate.Combine builds a new invocation list, and the swap is
		/// retried until no other thread has replaced the field since it was read, so concurrent
		/// subscriptions are never lost.
		/// </summary>
		private static void AddHandler<T>(ref T handlerField, T handler) where T : class
		{
			T current = handlerField;
			T previous;
			do
			{
				previous = current;
				T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)handler);
				// CompareExchange returns the value it found, and that equals previous only when
				// this thread's write landed.
				current = Interlocked.CompareExchange(ref handlerField, combined, previous);
			}
			while (current != previous);
		}

		private static void RemoveHandler<T>(ref T handlerField, T handler) where T : class
		{
			T current = handlerField;
			T previous;
			do
			{
				previous = current;
				// Removing a handler that is not subscribed leaves the list unchanged, and
				// removing the last one leaves the field null.
				T remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)handler);
				current = Interlocked.CompareExchange(ref handlerField, remaining, previous);
			}
			while (current != previous);
		}
		#endregion

		#region Hardware rendering

		/// <summary>
		/// Checks whether hardware accelerated rendering is available.
		/// </summary>
		public static bool IsHardwareRenderingSupported(out bool isHardwareEnabledByRegistryFlag, out bool isSufficientLevelHardwareAvailableByTierTest, out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
		{
			isHardwareEnabledByRegistryFlag = !cslxj();
			// WPF keeps the rendering tier in the high word of RenderCapability.Tier, so shifting
			// by 16 gives 0, 1 or 2, and only tier 2 counts as sufficient.
			isSufficientLevelHardwareAvailableByTierTest = (System.Windows.Media.RenderCapability.Tier >> 16) >= 2;
			isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
			if (Arction.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(true))
			{
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
			}
			if (Arction.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(true))
			{
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
			}
			// All three checks must pass, but every out value is filled in either way so callers
			// can tell which check failed.
			return isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None
				&& isSufficientLevelHardwareAvailableByTierTest
				&& isHardwareEnabledByRegistryFlag;
		}

		/// <summary>
		/// Checks whether hardware accelerated rendering is available.
		/// </summary>
		public static bool IsHardwareRenderingSupported()
		{
			bool enabledByRegistry, sufficientTier;
			DeviceTypeFlags adapterInfo;
			return IsHardwareRenderingSupported(out enabledByRegistry, out sufficientTier, out adapterInfo);
		}
		#endregion

		#region Engine

		private void SetOutputStream(Stream stream)
		{
			// The comparison is by reference, so passing the same stream again does not call
			// cslxi.
			if (m_streamOutput != stream)
			{
				m_streamOutput = stream;
				cslxi();
			}
		}

		internal static void TraceStep(int level = 1, bool enabled = true)
		{
		}

		/// <summary>
		/// Returns the results of the last rendering engine initialization.
		/// </summary>
		public List<EngineInitResult> GetLastEngineInitResults()
		{
			// Returns a copy, so callers cannot change the stored results.
			return new List<EngineInitResult>(rdxoj);
		}

		/// <summary>
		/// Combines the given engine initialization results to one string.
		/// </summary>
		public static string EngineInitResultsToString(List<EngineInitResult> results)
		{
			StringBuilder builder = new StringBuilder();
			// Results are joined without a separator. An empty list gives an empty string, and a
			// null list throws.
			foreach (EngineInitResult result in results)
			{
				builder.Append(result.ToString());
			}
			return builder.ToString();
		}

		private EngineInitSettings CreateEngineInitSettings()
		{
			// Render options are required before jdpda can build the settings.
			if (m_renderOptions == null)
			{
				throw new ArgumentException();
			}

			EngineInitSettings settings = ExtensionsClass.jdpda(m_renderOptions);
			settings.DpiAware = rdxmu;
			settings.wpfControl = rdxnk;
			settings.sizeDPIFactor = new SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
			settings.designMode = cslwi();
			return settings;
		}
		#endregion

		#region Annotations

		private void CollectVisibleAnnotations()
		{
			// All three lists are rebuilt on every call, so nothing carries over from the previous
			// frame.
			rdxqw.Clear();
			rdxrb.Clear();
			rdxrd.Clear();

			if (m_viewXY.m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
				{
					// Axis references are resolved from the assigned indexes before the visibility
					// test, because IsAnnotationVisible reads xmiaq.
					if (annotation.xmiaq == null)
					{
						annotation.vpngw(annotation.m_iAssignXAxisIndex);
					}
					if (annotation.xmiar == null)
					{
						annotation.vpngv(annotation.m_iAssignYAxisIndex);
					}
					if (annotation.m_bVisible)
					{
						// Both flags are required, so an annotation marked behind but not behind
						// axes goes to the rdxrd group.
						if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
						{
							rdxrb.Add(annotation);
						}
						else
						{
							rdxrd.Add(annotation);
						}
					}
				}
			}

			// Behind-axes annotations enter rdxqw first, and each group keeps the order of
			// m_listAnnotations.
			foreach (AnnotationXY annotation in rdxrb)
			{
				if (IsAnnotationVisible(annotation))
				{
					rdxqw.Add(annotation);
				}
			}
			foreach (AnnotationXY annotation in rdxrd)
			{
				if (IsAnnotationVisible(annotation))
				{
					rdxqw.Add(annotation);
				}
			}
		}

		private bool IsAnnotationVisible(AnnotationXY annotation)
		{
			AxisX xAxis = annotation.xmiaq;
			if (xAxis != null && xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				// Worked example: minimum 0, maximum 10 and 20 sweeping-gap percent give a gap of
				// 2, so a scroll position above 8 spans two pages.
				double range = xAxis.m_dMaximum - xAxis.m_dMinimum;
				double gap = xAxis.m_dSweepingGapPercents * range / 100d;
				int pageCount = 1;
				if (xAxis.m_dScrollPos > xAxis.m_dMaximum - gap)
				{
					pageCount = 2;
				}

				for (int i = 0; i < xAxis.xmjoo.ywtpk.Count; i++)
				{
					ryecr segment = xAxis.xmjoo.ywtpk[i];
					if (annotation.vpnhb(0, pageCount, segment))
					{
						return true;
					}
				}
				// Segments of the second page are tested only when the sweep spans two pages.
				if (pageCount > 1)
				{
					for (int i = 0; i < xAxis.xmjoo.ywtpl.Count; i++)
					{
						ryecr segment = xAxis.xmjoo.ywtpl[i];
						if (annotation.vpnhb(1, pageCount, segment))
						{
							return true;
						}
					}
				}
			}
			else if (annotation.vpnhb(-1, -1, null))
			{
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Set Arction deployment key.
		/// <para>
		/// This is needed in servers etc where applications can run under different accounts.<br/>
		/// If not set, then key in config file or registry is used.
		/// </para>
		/// <para>
		/// WARNING! The limitations by the deployment key are that the application
		/// using ChartControl is not able to open a new window without specifying
		/// a new key using function SetDeploymentKey. This is due to the reason that
		/// the setting is global and will affect all chart instances. If you need to show
		/// multiple windows open and have parent and child windows, then please specify
		/// the deployment key for the child windows too before opening them! If
		/// multiple windows are opened simultaneously or one after another,
		/// then it is not possible to know which child window was just created.
		/// But if you have only one window open and specify the correct key for that one,
		/// then all new instances will use the key that was set before opening the
		/// window. The limitation is due to the settings that are global and will affect ALL
		/// together. It is not possible to open multiple windows with different keys if the same application
		/// already has open windows with another key.
		/// </para>
		/// <para>
		/// If no parameter was given then revert back to license that is in
		/// config file (or to registry license).
		/// </para>
		/// </summary>
		/// <param name="deploymentKey">Deployment key or empty.</param>
		public static void SetDeploymentKey(string deploymentKey)
		{
			// A null or empty key skips validation, which reverts to the key from the config file
			// or registry.
			if(!string.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey))
			{
				throw new ArgumentException("Given deploymentKey was not Deployment Key!");
			}

			lock(DeploymentKeyLock)
			{
				if(DeploymentKey != deploymentKey)
				{
					// Interlocked is used even inside the lock because IsDeploymentKeyChanged
					// reads the counter without taking it. The counter grows only on a real key
					// change, but HasDeploymentKeyChanged is set even when the same key is passed
					// again.
					Interlocked.Increment(ref rdxoa);
				}
				DeploymentKey = deploymentKey;
				HasDeploymentKeyChanged = true;
			}
		}
		internal static bool IsDeploymentKeyChanged()
		{
			// Becomes true after the first call to SetDeploymentKey that actually changes the key.
			return rdxoa > 0;
		}

		internal int GetDeployLicenseStatus()
		{
			if(rdxok == null)
				return 0;

			return rdxok.Status;
		}

		internal string GetOverlayTexts()
		{
			// Missing overlays add nothing, and texts are joined without a separator.
			return ""
				+ (rdxle != null ? rdxle.cstjg.m_strText.ToString() : "")
				+ (rdxlf != null ? rdxlf.cstjg.m_strText.ToString() : "")
				+ (rdxlg != null ? rdxlg.cstjg.m_strText.ToString() : "")
				+ (rdxlh != null ? rdxlh.cstjg.m_strText.ToString() : "")
				+ (rdxlq != null ? rdxlq.cstjg.m_strText.ToString() : "");
		}

		private void UpdateOverlay()
		{
		}

		#region Render

		private void Render3DOverlay()
		{
			m_view3D.hvgef();
			m_view3D.krkfa();
			// The clip rect applies only to the rotated string batches and is reset to Empty
			// before cslyn, so later drawing is not clipped.
			m_rd.SetClipRect(rdxqc);
			if (rdxqe != null)
			{
				m_rd.DrawRotatedStringBatch(rdxqe, false);
			}
			m_rd.DrawRotatedStringBatch(rdxqf, false);
			ExtensionsClass.jdpbf(rdxqe);
			m_view3D.krkfa();
			m_rd.SetClipRect(RectangleRD.Empty);
			cslyn(rdxqd);
			m_view3D.krkfa();
			if (_featureNumbers[10] > 0)
			{
				cslyt(rdxqg);
			}
			// The data cursor is positioned last, after the other overlay drawing, and auto clamps
			// the cursor offsets first.
			if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && rdxpv)
			{
				PointFloat cursorPos = new PointFloat((float)rdxmb.X, (float)rdxmb.Y);
				UpdateDataCursorPosOnDraw(m_view3D.m_dataCursor, cursorPos, true);
			}
		}

		internal float NetY
		{
			get
			{
				// Worked example: 600 less 40 and 30 gives 530.
				return rdxkc - rdxri - rdxrk;
			}
		}

		internal float NetX
		{
			get
			{
				return rdxkb - rdxrj - rdxrl;
			}
		}
		#endregion // Render

		#region Axes grids

		/// <summary>
		/// Builds vertex pairs. Points 0 and 1 are the axis line at xBase from top to bottom, then
		/// there is one pair per major position and one per minor strip pair. intColor holds a
		/// single shared color, or one color per vertex when custom ticks are on.
		/// </summary>
		private PointFloat[] MajorGridsAndTicksArrayX(ryecu lineStyle, AxisY axis, int xBase, out float yTop, out float height, out int[] intColor)
		{
			axis.GetGraphSegmentTopAndHeight(out yTop, out height);

			int intColorRet = lineStyle.xqgbl.ToArgb();
			intColor = null;

			//Get major positions

			//If custom ticks - must create a definitions for ticks...
			double[] dPositions = null;
			bool[] customMarks = null;
			double[] customColorScales = null;
			int[] customColors = null;
			double dInterval = 0;
			if (axis.m_bCustomTicksEnabled == true)
			{
				//This will create positions from custom ticks...
				dPositions = axis.GenerateMajorPositions(ref customMarks, ref customColorScales, ref customColors, false, true, ref dInterval);
			}
			else
			{
                string sLabelPrecision = "", sLabelTextDividor = "", sLabelNumberDividor = "";
                dPositions = axis.GenerateMajorPositionsAndLabels(height, ref sLabelPrecision, ref sLabelTextDividor, ref sLabelNumberDividor, rdxnq);
			}

			//Calculate the amount of positions to be created
			bool leftMinorsEnabled = (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible == true) || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible == true);
			// Minor lines come only from HorizontalGridStripLinesPositions and are never produced
			// when custom ticks are enabled.
			bool minorPositionsRequired = leftMinorsEnabled && axis.m_bCustomTicksEnabled == false
				 && axis.HorizontalGridStripLinesPositions != null;

			PointFloat[] ret = null;

			bool noElements = true;
			int index = 0;
			if (dPositions != null && dPositions.Length > 0)
			{
				// Worked example: 5 major positions and 6 strip positions need 5*2 + 2 + 6 = 18
				// points.
				ret = new PointFloat[dPositions.Length * 2 + 2 + (axis.HorizontalGridStripLinesPositions == null ? 0 : axis.HorizontalGridStripLinesPositions.Length)];
                // The half length is clamped to 1, so a line length of 0 or 1 still gives a tick 2
                // px wide.
                int lineLengthHalf = axis.m_majorTickStyle.m_iLineLength / 2;
				if (lineLengthHalf < 1)
				{
					lineLengthHalf = 1;
				}

				//Assign colors
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor = new int[ret.Length];
				}
				else
				{
					intColor = new int[1] { intColorRet };
				}
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor[index] = intColorRet;
				}
				//Top
				ret[index].X = xBase;
				ret[index++].Y = yTop;
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor[index] = intColorRet;
				}
				//Bottom
				ret[index].X = xBase;
                ret[index++].Y = yTop + height;

				noElements = false;
				for (int i = 0; i < dPositions.Length; i++)
				{
					//Left
					ret[index].X = xBase - lineLengthHalf;
					//Axis
					ret[index].Y = MathRoutines.RoundToInt(axis.PointValueToPixelPosition(dPositions[i], yTop, height));
					index++;

					ret[index].X = xBase + lineLengthHalf;
					//Copy from before
					ret[index].Y = ret[index - 1].Y;
					index++;

					//Copy colors if custom and we have enough color storage for this operation...
					if (axis.m_bCustomTicksEnabled == true
						&& customColors != null && dPositions.Length * 2 == customColors.Length)
					{
						intColor[2 + i * 2] = customColors[i * 2];
						intColor[2 + i * 2 + 1] = customColors[i * 2 + 1];
					}
				}
			}
			else
			{
				ret = new PointFloat[2 + (axis.HorizontalGridStripLinesPositions == null ? 0 : axis.HorizontalGridStripLinesPositions.Length)];
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor = new int[ret.Length];
				}
				else
				{
					intColor = new int[1] { intColorRet };
				}
			}

			if (minorPositionsRequired == true)
			{
				//We need them always...
				if (noElements)
				{
					if (axis.m_bCustomTicksEnabled == true)
					{
						intColor[index] = intColorRet;
					}
					//Top
					ret[index].X = xBase;
					ret[index++].Y = yTop;
					if (axis.m_bCustomTicksEnabled == true)
					{
						intColor[index] = intColorRet;
					}
					//Bottom
					ret[index].X = xBase;
                    ret[index++].Y = yTop + height;
					noElements = false;
				}

				//Horizontal lines
                int centerLeft = xBase - axis.m_minorTickStyle.m_iLineLength / 2;
				int centerRight = xBase + axis.m_minorTickStyle.m_iLineLength / 2;


				// Strip positions are taken in pairs, so an odd last element is ignored.
				for (int minorsIndex = 0; minorsIndex < axis.HorizontalGridStripLinesPositions.Length / 2; minorsIndex++)
				{
					//Start pixel
					ret[index].X = centerLeft;
					ret[index].Y = axis.HorizontalGridStripLinesPositions[minorsIndex * 2].Y;
					if (axis.m_bCustomTicksEnabled == true)
					{
						intColor[2 + index] = intColorRet;
					}
					index++;
					//End pixel
					ret[index].X = centerRight;
					ret[index].Y = axis.HorizontalGridStripLinesPositions[minorsIndex * 2 + 1].Y;
					if (axis.m_bCustomTicksEnabled == true)
					{
						intColor[2 + index] = intColorRet;
					}
					index++;
				}
			}


			// Makes sure the axis line exists when neither major nor minor lines were written.
			if (noElements)
			{
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor[index] = intColorRet;
				}
				//Top
				ret[index].X = xBase;
				ret[index++].Y = yTop;
				if (axis.m_bCustomTicksEnabled == true)
				{
					intColor[index] = intColorRet;
				}
				//Bottom
				ret[index].X = xBase;
                ret[index++].Y = yTop + height;
				noElements = false;
			}



			return ret;
		}
		#endregion // Axes grids

		#region Utilities

		internal static void GetSeriesScreenLayout(SeriesBaseXY series, double _currentCoordMin, double _currentCoordMax,
            int sideBlackPixels, 
            ref int horzPixelLength, ref float initFirstPixelCoordinate, ref float initLastPixelCoordinate, out AxisX xAxis,
            ref double _postZoomMin, ref double _postZoomMax, out double xAxisInterval)
		{
			xAxis = series.xmiaq;
			//Get pixel length
			if (xAxis.m_scaleType == ScaleType.Logarithmic)
			{
				_postZoomMin = xAxis.AxisValueLogScale(_currentCoordMin);
				_postZoomMax = xAxis.AxisValueLogScale(_currentCoordMax);
			}

			ryecq layout;
			if (sideBlackPixels == 0)
			{
				layout = xAxis.xmjoo.ywtpm;
			}
			else
			{
				layout = xAxis.xmjoo.ywtpn;
			}
			// Without an assigned Y axis, the pixel length and both pixel coordinates are left as
			// the caller passed them.
			if (xAxis.AssignedYAxis != null)
			{
				initFirstPixelCoordinate = (int)xAxis.AssignedYAxis.Full.Left;
				// Worked example: a last pixel of 800 against Full.Right 640.2 is capped to 640.7
				// and truncated to 640.
				initLastPixelCoordinate = (int)(initLastPixelCoordinate < xAxis.AssignedYAxis.Full.Right ? initLastPixelCoordinate : (xAxis.AssignedYAxis.Full.Right + 0.5f));
				horzPixelLength = (int)(initLastPixelCoordinate - initFirstPixelCoordinate);
			}
			xAxisInterval = layout.uelrp;
		}

		#endregion // Utilities
		private void UpdateDataCursorPosOnDraw(DataCursor.DataCursor dataCursor, PointFloat pos, bool auto = false)
		{
			// The offsets are clamped before the null check below, so the clamp applies even when
			// there is no active data cursor. Offsets are only raised to their minimum, never
			// lowered.
			if (auto)
			{
				//Correcting autoDataCursorOffPoint if user hasn't moved the mouse on the chart and chart is re - sized etc.
				if (m_viewXY.AutoDataCursorOffsetX < m_viewXY.AutoDataCursorMinOffsetX)
				{
					m_viewXY.AutoDataCursorOffsetX = m_viewXY.AutoDataCursorMinOffsetX;
				}

				if (m_viewXY.AutoDataCursorOffsetY < m_viewXY.AutoDataCursorMinOffsetY)
				{
					m_viewXY.AutoDataCursorOffsetY = m_viewXY.AutoDataCursorMinOffsetY;
				}
			}

			if (dataCursor == null || dataCursor.mwtkj() == false)
			{
				return;
			}

			dataCursor.yspxo(dataCursor.m_rectLastDrawAreaConvergingSeries);
			dataCursor.xcnvv(m_rd, pos);
			dataCursor.xcnvz(m_rd);
		}

		/// <summary>
		/// Returns current rendered size of the chart.
		/// </summary>
		/// <returns>Size</returns>
		public Size GetLastOutputStreamSize()
		{
			return m_lastOutputStreamSize.ToPlatSize();
		}

		/// <summary>
		/// Returns current rendered pixel format of the chart.
		/// </summary>
		/// <returns>PixelFormat</returns>
		public PixelFormat GetLastOutputStreamFormat()
		{
			return m_lastOutputStreamFormat;
		}

		#region IChartNode Members

		/// <summary>
		/// Version information as given in original assembly
		/// </summary>
		/// <param name="version">Product version string</param>
		/// <param name="revision">Revision information</param>
		public void GetVersion(out string version, out string revision)
		{
			string subProduct;
			ChartTools.TryParseShortVersionFromAssembly(this, out subProduct, out version);
			// Revision is always empty here.
			revision = "";
		}

		#endregion
	}
}
