using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using System.Windows.Input;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Main chart frame - view styles: XY, BarChart, PieChart, PolarChart, Gauge, SmithChart, TernaryChart and Map.
	/// Implements LightningChart using WPF .NET technology.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Init

		/// <summary>
		/// Contains all the recently checked rendering engines depending on user preferences.
		/// </summary>
		/// <param name="preferredType"></param>
		/// <returns></returns>
		private static List<yvqee> CreateEngineInitSequence(RendererDeviceType preferredType)
		{
			// When cslxj returns true, no wnstq true (DT_HAL) entry is added, so the hardware-only
			// types yield an empty list and the auto types keep only their DT_REF entries.
			bool bUnderVMOrTS = cslxj();
			List<yvqee> list = new List<yvqee>();
			switch (preferredType)
			{
				// Entries are tried in list order and the first engine that initializes wins, so
				// later entries are never tried. Both auto modes fall back to DT_REF lblse before
				// DT_REF lblsf; they differ only in which DT_HAL engine comes first.
				case RendererDeviceType.AutoPreferD9:
					if (false == bUnderVMOrTS)
					{
						list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = true });
						list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = true });
					}
					list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = false });
					list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = false });
					break;
				case RendererDeviceType.Auto:
				case RendererDeviceType.AutoPreferD11:
					if (false == bUnderVMOrTS)
					{
						list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = true });
						list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = true });
					}
					list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = false });
					list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = false });
					break;
				// Can return an empty list; Initialize then tries nothing and reports
				// RenderDeviceCreateFailed.
				case RendererDeviceType.HardwareOnlyD11:
					if (false == bUnderVMOrTS)
						list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = true });
					break;
				case RendererDeviceType.HardwareOnlyD9:
					if (false == bUnderVMOrTS)
						list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = true });
					break;
				case RendererDeviceType.SoftwareOnlyD9:
					list.Add(new yvqee() { wnstp = yvqeb.lblsf, wnstq = false });
					break;
				case RendererDeviceType.SoftwareOnlyD11:
					list.Add(new yvqee() { wnstp = yvqeb.lblse, wnstq = false });
					break;
				// Also empty, but Initialize does not report a failure for None.
				case RendererDeviceType.None:
					break;
				default:
					// Any value outside the listed members throws; in Initialize this lands in the
					// outer catch.
					throw new ArgumentException(ryehn.relyo(27623));
			}
			return list;
		}

		/// <summary>
		/// Gets the id of the current managed thread.
		/// </summary>
		private int GetCurrentThreadId()
		{
			return System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Initialises LightningChart drawing engine and sets up all charting options including axes and chart properties.
		/// If an engine is already initialized (i.e. chart has been rendered at least once) the chart is cleared.
		/// Engine initializtion is done with the requested rendering technology; if it's unavailable, choices according to
		/// the current render device setting (AutoPreferD11/9 etc) of <see cref="ViewXY.RenderOptions"/> is tried.
		/// </summary>
		internal void Initialize()
		{
			if (null == m_renderOptions) return;
			if (null != rdxla)
				rdxla.Stop();

			rdxoo = 0;

			try
			{
				if (null != m_fillBackground && null != m_fillBackground.m_bitmapFill)
					m_fillBackground.m_bitmapFill.alrea();

				csluw(true);
				// Returning here or at the screen saver check skips the final rdxmo update and
				// leaves rdxis unchanged.
				lock (rdxmj)
				{
					// cannot initialize engine if background rendering by other thread
					if (rdxmi == yvqec.xfqow)
					{
						cslsn();
						return;
					}
				}

				// Recreated on each call, so it holds only the results of the latest attempt.
				rdxoj = new List<EngineInitResult>();

				// map to ordinary enum type
				RendererDeviceType preferredType = m_renderOptions.m_deviceType;
				// Captured before the loop so the notification below can detect a change of engine
				// type.
				RendererDeviceType oldType = rdxnm;

				// initialization sequence for engine, so that more than one engine might be initialized.
				List<yvqee> initSequence = CreateEngineInitSequence(preferredType);

				rdxnk = true;

				cslqy();
				csluc();

				// first check that the recent rendering wasn't unsuccessful because of screen saver was running.
				int pvParam = 0;
				// Only a nonzero return from cslon together with a nonzero pvParam stops here; no
				// engine is created and rdxis is not incremented.
				if (0 != cslon(SPI_GETSCREENSAVERRUNNING, 0, ref pvParam, 0))
				{
					if (0 != pvParam) //screen saver was running
					{
						cslvn(MessageSeverity.Warning, MessageType.RenderDeviceIsLost, null, ryehn.relyo(27584), "", false, null);
						cslsn();
						return;
					}
				}

				bool bSuccessfulInit = false;
				foreach (var r in initSequence)
				{
					// Created outside the inner try, so a throwing constructor or an unknown wnstp
					// skips the rest of the sequence and goes to the outer catch.
					Arction.RenderingEngine.IRenderingEngine engine = CreateRenderingEngine(r.wnstp);
					List<Exception> exceptions = new List<Exception>();
					List<EngineWarning> warnings = new List<EngineWarning>();
					try
					{
						var s = cslxm();
						// wnstq true requests DT_HAL, false requests DT_REF.
						s.deviceType = (r.wnstq == true) ? Arction.RenderingDefinitions.DeviceType.DT_HAL : Arction.RenderingDefinitions.DeviceType.DT_REF;

						bSuccessfulInit = engine.Initialize(this, s);

						// anti-alias factor is valid only after the engine has been initialized
						m_renderOptions.piabx(engine.AntiAliasFactor());

						// piabx above runs even when Initialize returned false; the QLAA and
						// D3DImage settings below apply only to an engine that initialized.
						if (bSuccessfulInit)
						{
							if (engine.IsQLAASupported)
							{
								// line anti-aliasing for lines
								engine.QLAA = rdxiy is View2D ? m_renderOptions.m_LineAAType2D == LineAntiAliasingType.QLAA : m_renderOptions.m_LineAAType3D == LineAntiAliasingType.QLAA;
							}

							if (engine is Arction.RenderingDefinitions.IDebugRE && m_chartOptions != null)
							{
								(engine as Arction.RenderingDefinitions.IDebugRE).UseD3DImage = !m_chartOptions.m_bFallbackWpfImagePresentation;
							}
						}
					}
					catch (Exception exc)
					{
						exceptions.Add(exc);
						bSuccessfulInit = false;
					}

					// The engine's own exceptions and warnings are added even after a successful
					// init, so a success can carry exceptions in its EngineInitResult.
					if (null != engine)
					{
						exceptions.AddRange(engine.GetInitException().ToList());
						warnings.AddRange(engine.GetInitWarnings().jdpcz());
					}

					// One result per attempted entry, in sequence order, recorded before the
					// break, so after a success rdxoj ends with that engine's entry.
					rdxoj.Add(new EngineInitResult(r.dxswg(), bSuccessfulInit, exceptions, warnings));

					if (bSuccessfulInit == true)
					{
						rdxnm = r.dxswg();
						rdxnl = r.yagiu;
						rdxmp = yvqed.wsfcw;

						// determine max anti-aliasing level
						rdxnp = engine.MaxAntiAliasLevel();

						// candidate for rendering - discard all others
						m_rd = engine;
						// Later entries stay untried; this is the only engine of the loop that is
						// not disposed.
						break;
					}

					// Clean up all resources but one left for candidate for rendering
					if (null != engine)
						engine.Dispose();
					// A failed engine is disposed before the next entry creates its own.
					engine = null;
				}

				initSequence.Clear();
				initSequence = null;

				// display initialization error message.
				bool bNoMemoryError = false;
				// None yields an empty sequence, and this check keeps it from being reported as a
				// failure.
				if (null == m_rd && preferredType != RendererDeviceType.None)
				{
					bool bNoAvailDeviceButOnlyMemError = false;
					// bNoAvailDeviceButOnlyMemError ends true only if every exception of every
					// attempt has, somewhere in its InnerException chain, an EngineException with
					// DirectX_FeatureLevelNotSupported or a SharpDXException with OutOfMemory. The
					// first exception without either ends both loops with false. Attempts that
					// logged no exceptions leave the flag as it is, and with no exceptions at all
					// it stays false. Example: two attempts fail with a wrapped OutOfMemory and a
					// feature-level error, giving true; a third failing with any other exception
					// turns it false.
					foreach (var ppp in rdxoj)
					{
						foreach (var exc in ppp.Exceptions)
						{
							Exception exc2 = exc;
							bNoAvailDeviceButOnlyMemError = false;
							// Walks from the outer exception inward and stops at the first match
							// or when InnerException is null, so a match at any depth counts.
							while (true)
							{
								if (exc2 is Arction.RenderingEngine.EngineException && (exc2 as Arction.RenderingEngine.EngineException).MessageType == Arction.RenderingDefinitions.EngineMessageType.DirectX_FeatureLevelNotSupported
									|| exc2 is SharpDX.SharpDXException && (exc2 as SharpDX.SharpDXException).ResultCode == SharpDX.Result.OutOfMemory)
								{
									bNoAvailDeviceButOnlyMemError = true;
									break;
								}

								if (exc2.InnerException == null)
								{
									break;
								}

								exc2 = exc2.InnerException;
							}
							if (false == bNoAvailDeviceButOnlyMemError)
							{
								break;
							}
						}

						if (false == bNoAvailDeviceButOnlyMemError)
						{
							break;
						}
					}

					// The generic failure message is always raised here; the memory message is
					// added only when the scan found every exception to be one of those two kinds.
					cslvn(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, null, ryehn.relyo(27577), "", false, null);
					if (bNoAvailDeviceButOnlyMemError)
					{
						cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, null, ryehn.relyo(26644), "", false, null);
					}

					rdxnl = -1;
					rdxis++;   //increase count of reinitializations
					// Set on every failed initialization here, not only memory errors; it makes
					// the method return below before rdxis is reset, so rdxis keeps counting
					// consecutive failures.
					bNoMemoryError = true;
				}

				cslpz(null);

				if (null != m_rd)
				{
					csmly();

					if (null != m_renderOptions)
						m_rd.SetFontsQuality(m_renderOptions.m_fontsQuality);

					// The handler is attached before ReEmitInitTimeWarnings so warnings collected
					// during initialization reach cslpm.
					m_rd.EngineMessage += new Arction.RenderingEngine.RenderingEngineBase.EngineMessageHandler(cslpm);

					// The initialization might have had warnings that'll be emitted 
					// at this time.
					m_rd.ReEmitInitTimeWarnings();

					rdxmp = yvqed.wsfcw;
				}
				else
				{
					// restore state
					rdxnl = 0;
					// With no engine, rdxnl ends at 0 and rdxnm at None, which GetRenderDeviceInfo
					// then reports.
					rdxnm = RendererDeviceType.None;
				}

				// if init was successful or the engine type changed, notify and update visuals
				if (null != m_rd || rdxnm != oldType)
				{
					// Runs after a success, and also after a failure that changed the type, e.g. a
					// previous engine type followed by a failed attempt ends at None and still
					// notifies.
					if (rdxom != null)
					{
						RenderDeviceInfo rendererDeviceInfo = GetRenderDeviceInfo();
						rdxom(rdxnm, rendererDeviceInfo, this, DateTime.Now);
					}

					// update visuals
					cslsv();
				}

				if (rdxiy is View2D)
					(rdxiy as View2D).m_bLastRenderGDI = false;

				// rendering must be fully reRendered
				if (bNoMemoryError)
				{
					cslsn();
					return;
				}
				// Reached on success, and also when preferredType is None.
				rdxis = 0; // reset count of reinitializations, since no error occured during last initialization

			}
			catch (Exception exc)
			{
				// Any exception from the body ends here, including an unknown device type or a
				// throwing engine constructor; rdxis still counts the attempt.
				csluw(true);

				// engine init failed
				cslvn(MessageSeverity.RecoverableError,
								  MessageType.RenderDeviceCreateFailed,
								  this,
								  ryehn.relyo(27577),
								  "",
								  false, exc);

				GetLastEngineInitResults();

				rdxis++;   //increase count of reinitializations

				// rendering must be fully reRendered
				cslsn();
			}


			// Set after both the success and catch paths; true whenever no engine was kept.
			rdxmo = m_rd == null;

		}

		/// <summary>Initializes the intended engine based on the provided type.</summary>
		/// <param name="engineType">Engine type.</param>
		/// <returns></returns>
		private Arction.RenderingEngine.IRenderingEngine CreateRenderingEngine(yvqeb engineType)
		{
			if (engineType == yvqeb.lblsf)
				return new Arction.RenderingEngine9.RenderingEngine9();

			if (engineType == yvqeb.lblse)
			{
				// The font check runs only before a RenderingEngine11 is created.
				HighqualityFontConflictCheck();
				return new Arction.RenderingEngine11.RenderingEngine11();
			}

			throw new NotImplementedException(ryehn.relyo(27076));
		}

		#endregion

		#region Properties metadata to external API

		/// <summary>
		/// Gets various information from the current rendering engine.
		/// </summary>
		/// <returns>Rendering engine information.</returns>
		public RenderDeviceInfo GetRenderDeviceInfo()
		{
			// if engine has not been initialized yet
			if (null == m_rd)
				Initialize();

			// Initialize has run by here if there was no engine, so this call can start one; m_rd
			// may still be null if that failed.
			RenderDeviceInfo rendererDeviceInfo;

			rendererDeviceInfo = default(RenderDeviceInfo);
			// Engine-reported fields are filled only in states wsfcw or wsfcx; otherwise they keep
			// default values, while the fields below are always set.
			if (null != m_rd && (rdxmp == yvqed.wsfcw || rdxmp == yvqed.wsfcx))
			{
				rendererDeviceInfo = MapRenderDeviceInfo();
			}

			rendererDeviceInfo.MaxAntiAliasLevel = rdxnp;

			// and the rest
			rendererDeviceInfo.RendererDeviceType = rdxnm;
			rendererDeviceInfo.EngineName = rdxnm.ToLongString();
			rendererDeviceInfo.EngineNameShort = rdxnm.ToShortString();

			rendererDeviceInfo.DpiAware = rdxmu;
			rendererDeviceInfo.DpiXFactor = DpiHelper.DpiXFactor;
			rendererDeviceInfo.DpiYFactor = DpiHelper.DpiYFactor;
			// DPI values are truncated to int, e.g. 143.9 becomes 143.
			rendererDeviceInfo.DpiX = (int)DpiHelper.vuvhu.X;
			rendererDeviceInfo.DpiY = (int)DpiHelper.vuvhu.Y;
			return rendererDeviceInfo;

		}

		private RenderDeviceInfo MapRenderDeviceInfo()
		{
			var rawInfo = m_rd.GetRenderDeviceInfo();
			return new RenderDeviceInfo
			{
				AntiAliasingSupported = rawInfo.AntiAliasingSupported,
				Created = rawInfo.Created,
				Description = rawInfo.Description,
				FastVertexFormat = rawInfo.FastVertexFormat,
				HardwareVertexProcessing = rawInfo.HardwareVertexProcessing,
				IndexBufferMaxSize = rawInfo.IndexBufferMaxSize,
				IndexBuffers32Bit = rawInfo.IndexBuffers32Bit,
				PureDevice = rawInfo.PureDevice,
				ShaderModel3 = rawInfo.ShaderModel3,
				TextureMaxHeight = rawInfo.TextureMaxHeight,
				TextureMaxWidth = rawInfo.TextureMaxWidth,
				TexturesSizesNonPowerOf2 = rawInfo.TexturesSizesNonPowerOf2,
				VendorID = rawInfo.VendorID,
				RenderDeviceFeatureLevel = rawInfo.RenderDeviceFeatureLevel,
				D2Dv11Supported = rawInfo.D2Dv11Supported,
				D3DImageUsed = rawInfo.D3DImageUsed,
				Memory = rawInfo.Memory,
				AllGPUs = rawInfo.AllGPUs,
				ActiveObjects = rawInfo.ActiveObjects
			};
		}

		private void CheckAutoYFitTimer()
		{
			if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
			{
				bool isEnabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
				bool isTimerRunning = ChartTools.xjatc(m_viewXY.m_zoomPanOptions.m_autoYFit.xmieg);

				// if we still need to stop the timer. this occurs only when m_autoYFit.Enabled is set to false
				// or m_viewXY.ZoomPanOptions is set to null
				if (!isEnabled && isTimerRunning)
					// stop timer
					m_viewXY.m_zoomPanOptions.m_autoYFit.xmieg.Stop();
				else if (!isTimerRunning && isEnabled)
					// trigger the timer again. start with updatecounting of the timer
					m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
			}
		}

		#endregion

		#region Triggering of errors and warnings

		/// <summary>
		/// Checks if there is an error waiting to be displayed or not. If an error is found, the error
		/// is thrown for display.
		/// </summary>
		/// <param name="sender">Object that triggers the error event.</param>
		/// <param name="e">Event arguments.</param>
		private void ErrorTimerTick(object sender, System.EventArgs e)
		{
			if (m_bDisposing)
				return;

			// A pending error is reported once and cleared; the next tick finds null and stops
			// rdxlc, so the timer runs only while something is pending.
			if (null == rdxkp)
			{
				rdxlc.Stop();
				return;
			}
			cslvn(MessageSeverity.Warning, MessageType.Unknown, rdxkp, rdxkx, "", m_bThrowTimeredError, null);
			rdxkp = null;
			rdxkx = "";
		}

		#endregion

		#region Updates a chart control

		/// <summary>
		/// Resizes to fit ActualWidth by ActualHeight. Event based on the resizing of the chart window.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void ChartResized(object sender, System.EventArgs e)
		{
			// Handles the resize at once instead of waiting for the timer; ResizeTimerTick does
			// not read sender or e.
			ResizeTimerTick(null, null);
		}

		/// <summary>
		/// Repaints the chart fully after resizing, if the engine state requires it.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void ResizeTimerTick(object sender, System.EventArgs e)
		{
			if (m_bDisposing)
				return;

			try
			{
				// Only states wsfcz and wsfda repaint; in any other state a resize does nothing
				// here.
				if (rdxmp == yvqed.wsfcz || rdxmp == yvqed.wsfda)
				{
					// A zero-size control returns without changing the state, so a later resize
					// still triggers the repaint.
					if (ActualWidth <= 0 || ActualHeight <= 0) return;

					rdxla.Stop();
					rdxmo = true;
					FullRepaint();
				}
			}
			// prevent crash caused by not having D3D context
			catch
			{
				// Any failure moves rdxmp to wsfdb, outside the two states above, so later ticks
				// stop repainting.
				csluw(true);
				rdxmp = yvqed.wsfdb;
			}
		}

		#endregion

		#region Utils



		///<summary>Gets the current keyboard status</summary>
		internal ryeay GetKeyboardModifiers()
		{
			// converts the WPF modifier keys to the codes used by the rest of the chart
			System.Windows.Input.ModifierKeys wpfModifierKeys = Keyboard.Modifiers;

			return wpfModifierKeys.jdozl();
		}

		/// <summary>
		/// Standard check if anyone would want to use a method, that requires a rendering engine,
		/// even if the chart would have no rendering engine.
		/// </summary>
		private bool CheckRenderingEngine()
		{
			// Checks run in this order so the warning names the first missing piece; each logs a
			// Warning with the caller's stack trace and returns false rather than throwing.
			if (null == m_renderOptions)
			{
				cslvn(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, ryehn.relyo(27050), new StackTrace().ToString(), false, null);
				return false;
			}

			if (m_renderOptions.m_deviceType == RendererDeviceType.None)
			{
				cslvn(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, ryehn.relyo(28209), new StackTrace().ToString(), false, null);
				return false;
			}

			if (null == m_rd)
			{
				cslvn(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, ryehn.relyo(28449), new StackTrace().ToString(), false, null);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks whether the render timer is running.
		/// </summary>
		private bool IsRenderTimerRunning()
		{
			return ChartTools.xjatc(rdxiv);
		}

		private ChartUpdateTypes GetUpdateType()
		{
			// Without render options the update type defaults to Sync.
			if (null == m_renderOptions)
				return ChartUpdateTypes.Sync;
			return m_renderOptions.UpdateType;
		}


		/// <summary>
		/// Opens PrintPreview-window and continues this Chart in it.
		/// </summary>
		public void PrintPreview()
		{
			if (false == CheckRenderingEngine())
				return;

			ryefx wpfPrintPreview = new ryefx(this, null, null, false, GetUpdateType(), IsRenderTimerRunning());
			// The handler is attached only while the modal dialog is open; ShowDialog blocks until
			// it closes.
			yfoch += wpfPrintPreview.xxtht;
			wpfPrintPreview.ShowDialog();
			yfoch -= wpfPrintPreview.xxtht;
			wpfPrintPreview.Dispose();
		}


		/// <summary>
		/// Opens PrintPreview-window and continues this Chart in it with given header and footer.
		/// </summary>
		/// <param name="header">String to print at the top of the page.</param>
		/// <param name="footer">String to print at the bottom of the page.</param>
		/// <param name="autoCloseAfterPrint">Automatically close window after printing.</param>
		public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
		{
			if (false == CheckRenderingEngine())
				return;

			ryefx wpfPrintPreview = new ryefx(this, header, footer, autoCloseAfterPrint, GetUpdateType(), IsRenderTimerRunning());
			yfoch += wpfPrintPreview.xxtht;
			wpfPrintPreview.ShowDialog();
			yfoch -= wpfPrintPreview.xxtht;
			wpfPrintPreview.Dispose();
		}

		/// <summary>
		/// Prints the chart as is to the default printer.
		/// </summary>
		public void Print()
		{
			// Margins of -1 on every side keep the page settings' own margins; see the margin
			// checks in the overload.
			this.Print(ImageType.Raster, false, false, false, null, null, true, new Thickness(-1));
		}


		/// <summary>
		/// Opens PageSetup-dialog for this Chart
		/// </summary>
		/// <param name="reset">Resets pagesettings to default.</param>
		/// <param name="print">Continue directly to print.</param>
		public void PrintWithPageSetup(bool reset, bool print)
		{
			if (false == CheckRenderingEngine())
				return;

			System.Windows.Forms.PageSetupDialog dlg = new System.Windows.Forms.PageSetupDialog();

			if (reset)
			{
				dlg.Reset();
			}

			// default doc
			System.Drawing.Printing.PrintDocument defDoc = new System.Drawing.Printing.PrintDocument();

			// last set printer settings
			dlg.PrinterSettings = (rdxjt != null) ? rdxjt : (System.Drawing.Printing.PrinterSettings)defDoc.PrinterSettings.Clone();

			// must have something in PageSettings:
			if (reset || rdxjr == null)
				dlg.PageSettings = new System.Drawing.Printing.PageSettings();
			else
				dlg.PageSettings = (System.Drawing.Printing.PageSettings)rdxjr.Clone();

			dlg.AllowPrinter = true;
			dlg.EnableMetric = true;
			dlg.ShowNetwork = true;

			if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
			{
				// store settings
				rdxjr = (System.Drawing.Printing.PageSettings)dlg.PageSettings.Clone();

				// Only the page settings are stored; a printer chosen in this dialog is not kept
				// in rdxjt.
				if (print)
				{
					Print();
				}
			}
		}


		/// <summary>
		/// Opens Printer-dialog for this Chart to select target printer.
		/// </summary>
		public void PrintWithPrinterSelection()
		{
			if (false == CheckRenderingEngine())
				return;

			System.Windows.Forms.PrintDialog dlg = new System.Windows.Forms.PrintDialog();

			// set settings:
			dlg.Document = new System.Drawing.Printing.PrintDocument();
			// Without stored settings a new PrinterSettings is used, which targets the default
			// printer.
			dlg.PrinterSettings = (rdxjt != null) ? rdxjt : new System.Drawing.Printing.PrinterSettings();

			dlg.UseEXDialog = true;
			dlg.AllowCurrentPage = true;
			dlg.AllowPrintToFile = true;
			dlg.AllowSelection = true;
			dlg.AllowSomePages = true;
			dlg.ShowHelp = true;
			dlg.ShowNetwork = true;

			if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
			{
				// store settings
				rdxjt = (System.Drawing.Printing.PrinterSettings)dlg.PrinterSettings.Clone();

				// print
				Print();
			}
		}

		/// <summary>
		/// Resets Page settings to default.
		/// </summary>
		public void ResetPageSettings()
		{
			// The next Print then starts from new PageSettings.
			rdxjr = null;
		}

		/// <summary>
		/// Prints the current Chart onto the preset printer using the rendering engine.
		/// </summary>
		/// <param name="printerSettings">PrinterSettings for printing.</param>
		/// <param name="header">A header for the printed output.</param>
		private void PrintUsingEngine(ryeba printerSettings, string header)
		{
			if (false == CheckRenderingEngine())
				return;

			// rdxmi, rdxns and the print fields are changed and restored under rdxmj, the lock
			// Initialize takes to read rdxmi.
			lock (rdxmj)
			{
				// engine mode must be set to static rendering while printing;
				// the current engine mode is stored and restored afterwards
				yvqec oldEngineMode = rdxmi;
				int oldCrScale = rdxns;

				rdxmi = yvqec.xfqot;
				rdxns = 0; // forcibly to static mode
				rdxmm = true;
				rdxjp = printerSettings;
				rdxkw = header;
				m_bTriggerGDIRender = true;
				cslvp(this, this, 1024u, "");

				rdxmm = false;
				rdxmi = oldEngineMode;
				rdxns = oldCrScale;
			}
		}


		/// <summary>
		/// Measures the size of a text string using given WPF font. The measurement is done using a rendering engine and graphics device.
		/// </summary>
		/// <param name="text">Text to measure.</param>
		/// <param name="font">WPF font to use.</param>
		/// <returns>Width and height of the text in PIXELS.</returns>
		public PointFloat MeasureTextPX(string text, WpfFont font)
		{
			// These checks come first, so with no engine the result is (0, 0) without the warning
			// CheckRenderingEngine would log.
			if (null == m_rd || null == rdxnq)
				return new PointFloat(0.0F, 0.0F);

			if (false == CheckRenderingEngine())
				return new PointFloat(0.0F, 0.0F);

			Arction.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, font.jdpdw());

			return new PointFloat(rect.Width, rect.Height);

		}

		/// <summary>
		/// Measures the size of a text string using given WPF font. The measurement is done using a rendering engine and graphics device. Width and height are converted from pixels to floating point numbers using this LightningChart's graphics unit conversions.
		/// </summary>
		/// <param name="text">Text to measure.</param>
		/// <param name="font">WPF font to use.</param>
		/// <returns>Width and height of the text in LightningChart's graphics units.</returns>
		public PointInt MeasureText(string text, WpfFont font)
		{
			if (null == m_rd || null == rdxnq)
				return new PointInt(0, 0);

			if (false == CheckRenderingEngine())
				return new PointInt(0, 0);

			Arction.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, font.jdpdw());

			// Pixel sizes are divided by rdxmv and rdxmw and truncated toward zero: a width of
			// 45.6 with rdxmv 1.5 gives 30.4, returned as 30.
			return new PointInt((int)(rect.Width / rdxmv), (int)(rect.Height / rdxmw));
		}

		/// <summary>
		/// Measures the size of a text string using given native font. The measurement is done using a rendering engine and graphics device.
		/// </summary>
		/// <param name="text">Text to measure.</param>
		/// <param name="font">Native font.</param>
		/// <returns>Measured width and height.</returns>
		internal PointInt MeasureTextNative(string text, Arction.RenderingDefinitions.SharedFont font)
		{
			// Skips CheckRenderingEngine; only rdxnq is required, and sizes are truncated to int.
			if (null == rdxnq)
				return new PointInt(0, 0);

			var rect = rdxnq(text, font);
			return new PointInt((int)rect.Width, (int)rect.Height);
		}

		/// <summary>Current context is not the UI thread or is the designer</summary>
		internal bool IsNotUIThreadOrDesignMode()
		{
			return (false == Dispatcher.CheckAccess() ||
				DesignerProperties.GetIsInDesignMode(this));
		}

		#endregion

		#region JPEG, PNG, BMP, SVG Printing



		/// <summary>
		/// Prints the chart as is to the default printer.
		/// </summary>
		/// <param name="type">Print type: raster or vector.</param>
		/// <param name="backgroundFill">Fill chart background on paper.</param>
		/// <param name="graphFill">Fill graph background on paper.</param>
		/// <param name="doubleRasterResolution">Printing a raster image at double resolution. Good for thin lines and text.</param>
		/// <param name="header">A header for the printed output.</param>
		/// <param name="footer">A footer string.</param>
		/// <param name="keepAspectRatio">Keep aspect ratio when printing.</param>
		/// <param name="margins">Print margins.</param>
		public void Print(ImageType type, bool backgroundFill, bool graphFill, bool doubleRasterResolution, string header, string footer, bool keepAspectRatio, Thickness margins)
		{
			if (false == CheckRenderingEngine())
				return;

			// ensure page settings
			System.Drawing.Printing.PageSettings pageSettings = null;
			// A stored rdxjr is cloned so the margin changes below do not alter it.
			if (rdxjr != null)
			{
				// clone instance to change Page Margins
				pageSettings = (System.Drawing.Printing.PageSettings)rdxjr.Clone();
			}
			else
			{
				// create new
				pageSettings = new System.Drawing.Printing.PageSettings();
			}

			// print
			ryefy printer = new ryefy(null, null, this, pageSettings, new System.Drawing.Printing.PrintDocument(), header, footer, GetUpdateType(), IsRenderTimerRunning());
			yfoch += printer.hgbju;

			// A negative side keeps the existing margin; others are truncated to int, in the
			// hundredths of an inch System.Drawing uses. Example: Thickness(50.7, -1, 50, -1) sets
			// Left and Right to 50 and keeps Top and Bottom.
			if (0 <= margins.Bottom)
				pageSettings.Margins.Bottom = (int)margins.Bottom;
			if (0 <= margins.Left)
				pageSettings.Margins.Left = (int)margins.Left;
			if (0 <= margins.Right)
				pageSettings.Margins.Right = (int)margins.Right;
			if (0 <= margins.Top)
				pageSettings.Margins.Top = (int)margins.Top;

			// call real print subroutine
			printer.hgbjs(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, pageSettings);

			yfoch -= printer.hgbju;

		}


		/// <summary>
		/// Returns Engine/chart name
		/// </summary>
		public override string ToString()
		{
			return LC_NAME;
		}

		#endregion

		public ThemeBasics CustomDynamicTheme
		{
			get { return m_CustomDynamicTheme; }
			// The setter only stores the theme; nothing changes on screen until UpdateCustomTheme
			// applies it.
			set { m_CustomDynamicTheme = value; }
		}

		public void UpdateCustomTheme()
		{
			BeginUpdate();
			cslwm(Arction.Wpf.ChartingMVVM.ColorTheme.CustomDynamicTheme);
			EndUpdate();
		}

		public ThemeBasics GetThemeMagma()
		{
			// Each getter returns a fresh copy, so assigning its properties leaves the source
			// theme unchanged.
			return CopyTheme(RedMagmaTheme);
		}
		public ThemeBasics GetThemeTurquoiseHexagon()
		{
			return CopyTheme(TurquoiseHexagon);
		}
		public ThemeBasics GetThemeAuroras()
		{
			return CopyTheme(Auroras);
		}
		public ThemeBasics GetThemePaper()
		{
			return CopyTheme(Paper);
		}
		public ThemeBasics GetThemeRedCarbon()
		{
			return CopyTheme(RedCarbon);
		}
		public ThemeBasics GetThemeBrushedMetal()
		{
			return CopyTheme(BrushedMetal);
		}
		public ThemeBasics GetThemeWorldCyberSpace()
		{
			return CopyTheme(WorldCyberSpace);
		}
		/// <summary>
		/// Create a copy of a given theme.
		/// </summary>
		/// <param name="theme"></param>
		/// <returns></returns>
		internal ThemeBasics CopyTheme(ThemeBasics theme)
		{
			// theme, its CustomPalette and its View3DWallsColoring must be non-null; palette and
			// wall colours get their own copies, all other members are assigned directly.
			return new ThemeBasics
			{
				AnnotationBorderColor = theme.AnnotationBorderColor,
				AnnotationTextColor = theme.AnnotationTextColor,
				AlphaLevel = theme.AlphaLevel,
				AxisLabelColor = theme.AxisLabelColor,
				AxisColor = theme.AxisColor,
				GridColor = theme.GridColor,
				BorderColor = theme.BorderColor,
				AxisTitleColor = theme.AxisTitleColor,
				BackgroundColor = theme.BackgroundColor,
				BackgroundGradientColor = theme.BackgroundGradientColor,
				ChartTitleColor = theme.ChartTitleColor,
				ColorSaturation = theme.ColorSaturation,
				ColorStrength = theme.ColorStrength,
				DataCursorResultTableTextColor = theme.DataCursorResultTableTextColor,
				ColorToGradient = theme.ColorToGradient,
				CustomDynamicBackgroundImage = theme.CustomDynamicBackgroundImage,
				CustomPalette = CopyPalette(theme.CustomPalette),
				DynamicBackgroundFillStyle = theme.DynamicBackgroundFillStyle,
				DynamicBackgroundImage = theme.DynamicBackgroundImage,
				DynamicBackgroundLayout = theme.DynamicBackgroundLayout,
				ForceLabelsWhite = theme.ForceLabelsWhite,
				GradientStrength = theme.GradientStrength,
				LegendFillColor = theme.LegendFillColor,
				LegendFillGradientColor = theme.LegendFillGradientColor,
				LegendTextColor = theme.LegendTextColor,
				MarkerSingleColor = theme.MarkerSingleColor,
				MasterHueDeg = theme.MasterHueDeg,
				MultiColorAxis = theme.MultiColorAxis,
				MultiColorSeries = theme.MultiColorSeries,
				ScrollBarBackgroundFillColor = theme.ScrollBarBackgroundFillColor,
				ScrollBarFrontFillColor = theme.ScrollBarFrontFillColor,
				SectorSingleColor = theme.SectorSingleColor,
				SliceHueStep = theme.SliceHueStep,
				ZoomRectcolor = theme.ZoomRectcolor,
				View3DWallsColoring = CopyWallColors(theme.View3DWallsColoring),
			}
			;
		}

		/// <summary>
		/// Create a copy of a given walls theme.
		/// </summary>
		/// <param name="wallColors"></param>
		/// <returns></returns>
		internal Wall3DColors CopyWallColors(Wall3DColors wallColors)
		{
			return new Wall3DColors
			{
				Ambient = wallColors.Ambient,
				Diffuse = wallColors.Diffuse,
				Emissive = wallColors.Emissive,
				GridStrip1 = wallColors.GridStrip1,
				GridStrip2 = wallColors.GridStrip2,
				Specular = wallColors.Specular,
				SpecularPower = wallColors.SpecularPower
			};
		}

		/// <summary>
		/// A method to create a copy of a existing palette.
		/// </summary>
		/// <param name="palette"></param>
		/// <returns></returns>
		internal ValueRangePalette CopyPalette(ValueRangePalette palette)
		{
			ValueRangePalette p = new ValueRangePalette();
			// The new palette's default steps are removed so the copy holds exactly the source's
			// steps in the same order; only m_dMinValue and the steps come from the source.
			p.m_listSteps.Clear();
			p.m_dMinValue = palette.m_dMinValue;
			for (int i = 0; i < palette.m_listSteps.Count; i++)
				p.m_listSteps.Add(cslwp(palette.m_listSteps[i]));
			return p;
		}
	}
}
