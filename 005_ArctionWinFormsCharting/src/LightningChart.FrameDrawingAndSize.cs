/*
 * Draws one chart frame. khrjg takes the dsvbg lock without waiting and checks the disposal, busy
 * and state flags. It then evaluates the licensing timers and may take a GDI rendering path.
 * Otherwise it throttles by the rendering time limit and draws through m_rd between
 * StartDrawingFrame and EndDrawingFrame. The end-of-frame result or a caught exception moves the
 * device state dsvbl and may call khrlc. Afterwards it runs queued operations from dsuzm, raises
 * the after-rendering and capture events and releases the lock once. The helpers provide
 * wrap-tolerant tick arithmetic, an error label shown after repeated engine-init failures, and
 * DPI-scaled size bookkeeping.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Produces a frame. Every early exit inside the do/while(false) block uses break, so the
		/// trailer after the loop always clears m_bWaitingForFrame, resets an in-progress dsvbe and
		/// releases the lock if that has not already happened.
		/// </summary>
		private void khrjg()
		{
			// dsvbj stays true unless the frame reaches the final step of the loop, so any break
			// or exception leaves it set.
			this.dsvbj = true;
			this.dsuyy = false;
			// If the lock is already held, no frame is drawn. Only when dsvbl is not uodud is the
			// lock exited, and for uodug the device is also handed to khrlc.
			if (this.dsvbg.IsHeld)
			{
				if (this.dsvbl != onyan.uodud)
				{
					this.dsvbg.Exit();
					if (this.dsvbl == onyan.uodug)
					{
						this.khrlc();
					}
				}
				return;
			}
			try
			{
				bool lockTaken = false;
				// TryEnter without a timeout returns immediately. If the lock is not taken, or the
				// call throws, the frame is skipped rather than waited for.
				this.dsvbg.TryEnter(ref lockTaken);
				if (!lockTaken)
				{
					return;
				}
			}
			catch
			{
				return;
			}
			// Records that the lock was exited inside the loop, so the trailer and the capture
			// branch do not exit it a second time.
			bool lockReleased = false;
			do
			{
				if (this.m_bDisposed || this.m_bDisposing)
				{
					this.khrnr(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "LightningChart.doDrawOnImage called after object disposed. Internal error.", new StackTrace().ToString(), false, null);
					break;
				}
				this.khrit();
				// dsvco is raised around the BeforeRendering handler, so a nonzero value means
				// this call came from inside that handler and must not start a nested frame.
				if (this.dsvbo || 0 < this.dsvco)
				{
					break;
				}
				if (this.dsvbh && !this.dsvbi)
				{
					break;
				}
				// poogu is set just before drawing starts, so finding it here means a frame is
				// already in progress.
				if (this.dsvbe == onyam.poogu)
				{
					break;
				}
				if (this.dsvbk || this.dsvbl == onyan.uodug)
				{
					this.khrnz();
				}
				if (this.dsvbu)
				{
					this.khrmo();
				}
				bool hasGdiRenderingOption = false;
				if (this.m_renderOptions != null && this.m_renderOptions.m_renderOptionsViewXY != null)
				{
					hasGdiRenderingOption = this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
				}
				int errorCode;
				// On a failing check the first failure tick is kept in dsval. Failures are
				// tolerated for up to 4000 ticks and only then reported. Example: first failure at
				// tick 10000, then tick 14001 gives khrji = 4001, which raises the warning; before
				// that, licensingState is set to 1 and errorCode to 0.
				if (this.khriw(out errorCode))
				{
					this.dsvaj = false;
				}
				else if (!this.dsvaj)
				{
					this.dsvaj = true;
					this.dsval = this.khrjh();
				}
				int licensingState = this.dsvdg != null ? this.dsvdg.Status : 0;
				if (this.dsvaj)
				{
					if (4000 < khrji(this.khrjh(), this.dsval))
					{
						lock (this.dsvah)
						{
							errorCode = WM_PAINT;
							this.khrnr(MessageSeverity.Warning, MessageType.LicensingError, "Licensing error", $"License verification failed with error {this.dsvag}.", "", false, null);
						}
					}
					else
					{
						licensingState = 1;
						errorCode = 0;
					}
				}
				if (!this.dsvai && errorCode == 0 && this.dsvag != 0)
				{
					lock (this.dsvah)
					{
						errorCode = WM_PAINT;
						this.khrnr(MessageSeverity.RecoverableError, MessageType.LicensingError, "Licensing error", $"License verification apparently failed with error {this.dsvag}.", "", false, null);
					}
				}
				if (this.dsvai)
				{
					if (khrji(this.khrjh(), this.dsvak) > 4000)
					{
						lock (this.dsvah)
						{
							errorCode = WM_PAINT;
							this.khrnr(MessageSeverity.Warning, MessageType.LicensingError, "Licensing error", $"License verification failed with error {this.dsvag}.", "", false, null);
						}
					}
					if (errorCode == FeatureNumberTraderPro && khrji(this.khrjh(), this.dsvak) < 4000)
					{
						errorCode = 0;
					}
				}
				// The GDI render option overrides the configured device type with ovuwj.
				eexem enumRenderDeviceType = this.dsuyn;
				if (hasGdiRenderingOption)
				{
					enumRenderDeviceType = eexem.ovuwj;
				}
				this.m_iColorRenderDeviceClear = Arction.RenderingDefinitions.ColorRD.Black.ToArgb();
				if (this.m_fillBackground != null)
				{
					this.m_iColorRenderDeviceClear = this.m_fillBackground.qqfef.ToArgb();
				}
				this.dsvbx = false;
				if (hasGdiRenderingOption || this.m_bTriggerGDIRender)
				{
					if (this.dsvdg.Status > 0 && errorCode <= 2 && this.dsuxw != null)
					{
						if (this.dsuxw.qqfed == null)
						{
							this.dsuxw.ylogk(this);
						}
						// When dsuxz is set and khrnj rejects the previously drawn size in
						// dsuya/dsuyb, the frame is dropped before the stored size is updated.
						if (this.dsuxz && !this.khrnj(this.dsuya, this.dsuyb))
						{
							break;
						}
						this.dsuya = this.dsuza;
						this.dsuyb = this.dsuyz;
						this.khrnm(true);
						if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null)
						{
							// An XY view without at least one X and one Y axis cannot be drawn.
							// The GDI request is cancelled, the state returns to poogr, and the
							// dsvdj callback still runs when dsuxx is set.
							if (this.m_viewXY.m_listXAxes == null || this.m_viewXY.m_listXAxes.Count < 1 || this.m_viewXY.m_listYAxes == null || this.m_viewXY.m_listYAxes.Count < 1)
							{
								this.m_bTriggerGDIRender = false;
								lock (this.dsvbf)
								{
									this.dsvbe = onyam.poogr;
								}
								this.dsuyx = 0;
								if (this.dsuxx && this.dsvdj != null)
								{
									this.dsvdj();
								}
								break;
							}
							// For ovuwk, khrjp saves the current size and margin rectangle before
							// khrjo replaces the size with dsuzs. khrjq in the finally block runs
							// after the render.
							if (enumRenderDeviceType == eexem.ovuwk)
							{
								this.khrjp();
								this.khrjo();
							}
							// The eexks renderer is rebuilt only when the device type or the
							// target dsuzu differs from the cached one.
							if (this.dsvhd == null || this.dsvhd.fvyjy != enumRenderDeviceType || this.dsvhd.fvyka != this.dsuzu)
							{
								this.dsvhd = new eexks(this, enumRenderDeviceType, this.dsuzu);
							}
							try
							{
								this.khrze(this.dsvhd);
							}
							catch (System.Exception ex) when (ex is ChartException)
							{
								if ((ex as ChartException).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
								{
									this.khrnt(this, this, 0u, "");
									ChartTools.wxpml(this.dsuzu);
									lock (this.dsvbf)
									{
										this.dsvbe = onyam.poogr;
									}
									this.dsuyx = 0;
									break;
								}
								// The rethrow leaves the method without passing the trailer, so
								// the lock is exited first.
								if (this.dsvbg.IsHeld)
								{
									this.dsvbg.Exit();
								}
								throw;
							}
							finally
							{
								if (enumRenderDeviceType == eexem.ovuwk)
								{
									this.khrjq();
								}
								this.m_bTriggerGDIRender = false;
								if (this.dsuxx && this.dsvdj != null)
								{
									this.dsvdj();
								}
								this.khrnm(true);
							}
							// An XY GDI render ends the frame here; the DirectX drawing below is
							// not reached.
							this.dsuyx = 0;
							break;
						}
						if (this.dsuxw is ViewRoundBase)
						{
							if (enumRenderDeviceType == eexem.ovuwk)
							{
								this.khrjp();
								this.khrjo();
							}
							// The GDI engine is created once and reused, with only its file name
							// and device type updated on later frames.
							if (this.m_reGDI == null)
							{
								this.m_reGDI = new Arction.RenderingEngineGDI.RenderingEngineGDI(this, enumRenderDeviceType, this.dsuzu);
								EngineInitSettings settings = this.khrpq();
								this.m_reGDI.Initialize(this, settings);
								// Within this branch dsuxw is always a ViewRoundBase, so clip
								// optimization is always turned off.
								this.m_reGDI.AllowClipOptimization = !(this.dsuxw is ViewRoundBase);
							}
							else
							{
								this.m_reGDI.fileName = this.dsuzu;
								this.m_reGDI.qafyw = enumRenderDeviceType;
							}
							this.m_reGDI.qafyx = this.m_iColorRenderDeviceClear;
							this.m_reGDI.qafyy = new PointFloat(this.dsuzs.X, this.dsuzs.Y);
							if (this.m_bTriggerGDIRender)
							{
								this.m_reGDI.wnkrq();
							}
							// The lock is exited before throwing, because the exception bypasses
							// the trailer.
							if (!this.m_reGDI.Usable)
							{
								if (this.dsvbg.IsHeld)
								{
									this.dsvbg.Exit();
								}
								throw new ChartException(this, MessageType.RenderDeviceCreateFailed, "GDI rendering failed", true);
							}
							this.dsvbx = true;
						}
						this.khrnm(true);
					}
				}
				this.khrip();
				int now = this.khrjh();
				bool closeboxProtected = false;
				// dsvbf serializes changes to dsvbe and dsvbl. A break inside this lock statement
				// still releases it.
				lock (this.dsvbf)
				{
					// A device in uodue is probed after wxpmj. A nonzero state code drops the
					// frame, and zero returns dsvbl to uodud.
					if (this.dsvbl == onyan.uodue)
					{
						ChartTools.wxpmj(WM_ENABLE);
						if (this.m_rd != null)
						{
							if (this.m_rd.GetDeviceState().Code != 0)
							{
								break;
							}
							this.dsvbl = onyan.uodud;
						}
					}
					// For uodug, a 500 ms repeating timer calling khroi is created once and
					// started if idle, and khrjk may show the failure label.
					if (this.dsvbl == onyan.uodug)
					{
						if (this.dsuzx == null)
						{
							this.khrhn(ref this.dsuzx, new eexey(this.khroi), 500, true);
						}
						if (!ChartTools.wxpnm(this.dsuzx))
						{
							this.dsuzx.Start();
						}
						this.dsuyx = 0;
						this.khrjk();
						break;
					}
					// Throttling: the limit comes from the render options unless the licensing
					// condition below replaces both the mode and the limit with dsvcr/dsvcq.
					int _renderingTimeLimit = 0;
					eexee _mode = this.dsvcp;
					if (this.m_renderOptions != null)
					{
						_renderingTimeLimit = this.m_renderOptions.nkmhm;
					}
					if (licensingState == 1 && errorCode == 2 && !this.dsvdg.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
					{
						_mode = this.dsvcr;
						_renderingTimeLimit = this.dsvcq;
						closeboxProtected = true;
					}
					// m_iLastError accumulates how late the previous frame was against its
					// intended tick, clamped to ±500 so one long stall cannot skew later waits.
					this.m_iLastError += ((this.m_iIndendedNextTick == 0) ? 0 : khrji(now, this.m_iIndendedNextTick));
					this.m_iLastError = System.Math.Min(this.m_iLastError, 500);
					this.m_iLastError = System.Math.Max(this.m_iLastError, -500);
					this.m_iIndendedNextTick = this.dsvcs + _renderingTimeLimit;
					// Example: limit 20, previous frame start dsvcs = 1000, now = 1010, error 0
					// gives an intended tick of 1020 and a wait of 10. A wait of 0 or less, or a
					// limit of 0, draws immediately.
					int _requiredWaitInMilliSeconds = khrji(this.m_iIndendedNextTick, now) - this.m_iLastError;
					this.m_iLastFrameTime = 0;
					bool _bImmediateAvailable = _renderingTimeLimit <= 0 || !(0 < _requiredWaitInMilliSeconds);
					if (!_bImmediateAvailable && !this.dsvbi)
					{
						if (_requiredWaitInMilliSeconds < 0)
						{
							_requiredWaitInMilliSeconds = _renderingTimeLimit;
						}
						// A wait above the limit can occur when the error is negative, for example
						// -30, which gives 10 + 30 = 40 > 20. In that case the frame is drawn at
						// once instead of being delayed.
						if (_requiredWaitInMilliSeconds <= _renderingTimeLimit)
						{
							if (_mode == eexee.ewvsn)
							{
								this.dsvbh = true;
								this.khrhn(ref this.dsuxs, new eexey(this.khrjd), _requiredWaitInMilliSeconds, false);
								this.dsuxs.Start();
								this.khrjk();
								break;
							}
							if (_mode != eexee.ewvso)
							{
								throw new System.NotImplementedException("Invalid system.");
							}
							if (!_bImmediateAvailable)
							{
								ChartTools.wxpmj(_requiredWaitInMilliSeconds);
							}
						}
					}
					// Any listed state, the lack of render options, a None device, a disposing
					// device or a handler in progress cancels the frame and resets the effect
					// counter.
					if (this.dsvbe == onyam.poogs || this.dsvbe == onyam.poogu || this.dsvbe == onyam.poogt || this.dsvbl == onyan.uodui || this.dsvbl == onyan.uoduf || this.m_renderOptions == null || this.m_renderOptions.m_deviceType == RendererDeviceType.None || (this.m_rd != null && this.m_rd.IsDisposing) || 0 < this.dsvco)
					{
						this.dsuyx = 0;
						this.khrjk();
						break;
					}
					this.khrjl();
					this.dsvbe = onyam.poogu;
				}
				// This is false only between StartDrawingFrame and the EndDrawingFrame call, so
				// the catch block knows whether an open frame must still be closed.
				bool hasCalledEndDrawFrame = true;
				// This is cleared only when the map did not update while dsvbi is set. It later
				// makes the capture report a failure.
				bool allowGeometryOptimization = true;
				try
				{
					if (this.m_rd == null || !this.m_rd.IsValidDevice())
					{
						this.khrlc();
						lock (this.dsvbf)
						{
							this.dsvbe = onyam.poogr;
							this.dsuyx = 0;
						}
						if (this.dsuxx && this.dsvdj != null)
						{
							this.dsvdj();
						}
						break;
					}
					if (ChartTools.wxpnm(this.dsuzx))
					{
						this.dsuzx.Stop();
					}
					if (this.dsuxz && !this.khrnj(this.dsuya, this.dsuyb))
					{
						lock (this.dsvbf)
						{
							this.dsvbe = onyam.poogr;
						}
						break;
					}
					// A size of 1 or less is recomputed from the client size with DPI scaling. If
					// it is still that small, as with a zero-sized control, the frame is skipped.
					if (this.dsuza <= 1 || this.dsuyz <= 1)
					{
						this.khrjm(base.ClientSize.Width, base.ClientSize.Height);
					}
					if (this.dsuza <= 1 || this.dsuyz <= 1)
					{
						this.dsuyx = 0;
						lock (this.dsvbf)
						{
							this.dsvbe = onyam.poogr;
						}
						break;
					}
					// This becomes the previous size that khrnj compares against on the next
					// frame.
					this.dsuya = this.dsuza;
					this.dsuyb = this.dsuyz;
					// The map update runs only when _featureNumbers[2] is positive and the map
					// type is None. If the map is still loading during dsvbi, the frame is
					// abandoned.
					if (this.m_chartType == ActiveView.ViewXY && this.m_viewXY != null && this.m_viewXY.m_map != null && this._featureNumbers != null && this._featureNumbers[2] > 0 && this.m_viewXY.m_map.m_mapType == XYMapType.None)
					{
						this.khruq();
						this.khrur();
						this.m_viewXY.m_map.qqgis |= this.khrui();
						bool mapUpdated = this.m_viewXY.m_map.viwlw(this.dsuza, this.dsuyz);
						if (this.m_viewXY.m_map.jdqjx && this.dsvbi)
						{
							break;
						}
						if (!mapUpdated && this.dsvbi)
						{
							allowGeometryOptimization = false;
						}
					}
					this.dsvcs = now;
					if (this.dsvfu == null)
					{
						this.m_rd.MakeRectangle(new Arction.RenderingDefinitions.RectangleRD(0f, 0f, this.dsuza, this.dsuyz), 0.0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, ref this.dsvfu);
					}
					this.khrnl(this.dsuza, this.dsuyz);
					if (this.dsvev != null)
					{
						BeforeRenderingEventArgs e2 = new BeforeRenderingEventArgs
						{
							Chart = this
						};
						this.dsvco++;
						try
						{
							e2.Height = base.Height;
							e2.Width = base.Width;
							this.dsvev(this, e2);
						}
						catch
						{
						}
						this.dsvco--;
					}
					if (!this.m_rd.IsFpuPrecisionPreserved())
					{
						eexew.aagof(eexew.bcuhg.rfeaf);
					}
					this.dsuzj = this.dsuza;
					this.dsuzi = this.dsuyz;
					if (!this.m_rd.IsValidDevice())
					{
						this.khrlc();
						break;
					}
					this.dsvbb = false;
					this.m_rd.DisableStencil();
					this.m_rd.SetRenderState(Arction.RenderingDefinitions.RenderState.ZEnable, false);
					this.dsveb = true;
					this.m_rd.StartDrawingFrame(true);
					hasCalledEndDrawFrame = false;
					if (this.m_fillBackground != null)
					{
						this.m_rd.Clear(this.m_fillBackground.qqfef, 1f, 0);
					}
					else
					{
						this.m_rd.Clear(Arction.RenderingDefinitions.ColorRD.White, 1f, 0);
					}
					this.dsuyx = 0;
					string errorPattern = null;
					bool licensingElementsRestricted = false;
					// View drawing such as khrqb, khrtp, khrsl, khrtd and khrsg happens only
					// inside this block. Marker strings gathered in errorPattern are passed on to
					// khrjf.
					if (licensingState > 0 && this._featureNumbers != null && this.dsvdg != null && (errorCode == 0 || closeboxProtected || this.dsvdg.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense))
					{
						licensingElementsRestricted = true;
						byte[] numbers = this._featureNumbers;
						// m_view3D is read for every chart type, not just View3D.
						bool has3DSeries = this.m_view3D.GetAll3DSeries().Count > 0 || this.m_view3D.jlujs().Count > 0;
						bool hasVolumeModelSeries = this.m_view3D.m_listVolumeModels.Count > 0;
						if (this.m_chartType == ActiveView.View3D && (numbers[3] > 0 || numbers[16] > 0))
						{
							this.dsuxv = this.m_view3D;
							this.khrqb();
							this.m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(Arction.RenderingDefinitions.RenderState.ShadeMode, ExtensionsClass.xcxgr(ShadeMode.Gouraud));
							if (numbers[3] < 1)
							{
								if (has3DSeries)
								{
									errorPattern = "{WATERMARK}";
								}
							}
							else if (numbers[16] < 1 && hasVolumeModelSeries)
							{
								errorPattern = "#VOLUME#";
							}
						}
						else if (this.m_chartType == ActiveView.View3D && (numbers[3] < 1 || numbers[16] < 1) && has3DSeries && hasVolumeModelSeries)
						{
							errorPattern = "{WATERMARK#VOLUME#}";
						}
						else if (this.m_chartType == ActiveView.View3D && (numbers[3] < 1 || numbers[16] < 1))
						{
							if (has3DSeries)
							{
								errorPattern = "{WATERMARK}";
							}
							else if (hasVolumeModelSeries)
							{
								errorPattern = "#VOLUME#";
							}
						}
						else if (this.m_chartType == ActiveView.ViewXY)
						{
							bool has2DXYSeries = this.m_viewXY.GetAll2DSeries().Count > 0;
							bool xyHasMap = this.m_viewXY.m_map.m_mapType != XYMapType.None || this.m_viewXY.m_map.m_listTileLayers.Count > 0;
							if (this.m_viewXY.m_map.m_bChartHasFaultySize)
							{
								this.m_viewXY.ZoomToFit();
							}
							if (numbers[1] > 0 || numbers[2] > 0)
							{
								this.khrtp();
								this.m_viewXY.qqfit = eexeo.vhjlo;
								if (numbers[1] < 1)
								{
									if (has2DXYSeries)
									{
										// errorPattern may still be null here. String
										// concatenation treats null as empty, so the result is
										// just "{XY}" or "{MAP}".
										errorPattern += "{XY}";
									}
								}
								else if (numbers[2] < 1 && xyHasMap)
								{
									errorPattern += "{MAP}";
								}
							}
							else if (has2DXYSeries && xyHasMap)
							{
								errorPattern = "{XY+MAP}";
							}
							else if (has2DXYSeries || xyHasMap)
							{
								if (has2DXYSeries)
								{
									errorPattern = "{XY}";
								}
								else if (xyHasMap)
								{
									errorPattern = "{MAP}";
								}
							}
						}
						else if (this.m_chartType == ActiveView.ViewPolar)
						{
							if (numbers[6] > 0)
							{
								this.khrsl();
							}
							else
							{
								errorPattern = "{POLAR}";
							}
						}
						else if (this.m_chartType == ActiveView.ViewSmith)
						{
							if (numbers[5] > 0)
							{
								this.khrtd();
							}
							else
							{
								errorPattern = "{SMITH}";
							}
						}
						else if (this.m_chartType == ActiveView.ViewPie3D)
						{
							if (numbers[4] > 0)
							{
								this.dsuxv = this.m_viewPie3D;
								this.khrsg();
							}
							else
							{
								errorPattern = "{PICHART}";
							}
						}
						this.m_rd.EnableAntiAlias(false);
					}
					bool zoomRectWasEnabledBeforeMethodCall = this.m_rd.ZoomRectEnabled;
					if (!this.dsuyy || this.m_chartType != ActiveView.View3D)
					{
						this.m_rd.InitializeXYDraw();
						this.khrjf(licensingElementsRestricted, licensingState, errorCode, errorPattern, closeboxProtected);
					}
					if (this.dsuyx == 0)
					{
						this.m_effectControllerTimer.Stop();
					}
					else
					{
						this.m_effectControllerTimer.Start();
					}
					hasCalledEndDrawFrame = true;
					// Presenting is suppressed when a second pass follows or presents are
					// disabled.
					EnumEndDrawingFrameResult enumEndDrawingFrameState2 = this.m_rd.EndDrawingFrame(this.dsuyy || this.m_bTweakPresentsDisabled, false);
					if (this.dsuyy && this.m_chartType == ActiveView.View3D && enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.Success)
					{
						this.m_rd.StartDrawingFrame(true);
						this.m_rd.EnableAntiAlias(1u < this.m_renderOptions.m_uiAntiAliasLevel);
						// The second pass blends with order-independent transparency inside the
						// frame rectangle inset by the dsvge, dsvgf, dsvgg and dsvgh margins.
						this.m_rd.RenderWithBlendOIT(new Arction.RenderingDefinitions.RectangleRD(this.dsvge, this.dsvgf, this.dsuza - this.dsvge - this.dsvgg, this.dsuyz - this.dsvgf - this.dsvgh));
						this.m_rd.EnableAntiAlias(false);
						this.khrqa();
						this.khrjf(licensingElementsRestricted, licensingState, errorCode, errorPattern, closeboxProtected);
						enumEndDrawingFrameState2 = this.m_rd.EndDrawingFrame(this.m_bTweakPresentsDisabled, false);
						this.dsuyy = false;
					}
					this.m_rd.ZoomRectEnabled = zoomRectWasEnabledBeforeMethodCall;
					if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.BlockError)
					{
						this.dsvbl = onyan.uoduf;
						this.khrlc();
					}
					else if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.NoGraphicsCardError)
					{
						this.khrlc();
					}
					else if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.VertexIndexBufferTooSmall)
					{
						this.khrlc();
					}
					else if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.FpuPrecisionLost)
					{
						this.dsvbl = onyan.uoduc;
						this.khrlc();
					}
					else if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.FailedOutsideView)
					{
						this.dsvbl = onyan.uodue;
					}
					else if (enumEndDrawingFrameState2 == EnumEndDrawingFrameResult.ResetDeviceNeeded)
					{
						if (this.m_rd == null)
						{
							this.dsvbl = onyan.uoduc;
						}
						else
						{
							this.dsvbl = onyan.uoduf;
						}
						this.khrlc();
					}
					else if (enumEndDrawingFrameState2 != EnumEndDrawingFrameResult.Success)
					{
						throw new System.Exception("This error should not happen.");
					}
				}
				catch (System.Exception ex2)
				{
					// Closes a frame that was left open so the device is not stuck mid-frame.
					if (this.m_rd != null && !hasCalledEndDrawFrame)
					{
						this.m_rd.EndDrawingFrame(true, true);
					}
					if (ex2 is System.NullReferenceException)
					{
						// A NullReferenceException on an invalid device is treated as device loss
						// rather than reported.
						if (this.m_rd != null && !this.m_rd.IsValidDevice())
						{
							this.khrlc();
						}
						else
						{
							this.khrnr(MessageSeverity.RecoverableError, MessageType.NullReference, ex2.Source, ex2.Message, ex2.StackTrace, false, ex2);
						}
					}
					else if (ex2 is SharpDX.SharpDXException)
					{
						SharpDX.SharpDXException dxEx = ex2 as SharpDX.SharpDXException;
						SharpDX.CompilationException dxShaderEx = ex2 as SharpDX.CompilationException;
						if (dxShaderEx != null)
						{
							this.khrnr(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, dxShaderEx.Source, dxShaderEx.Message, ex2.StackTrace, false, ex2);
						}
						else if (dxEx != null && dxEx.ResultCode == SharpDX.Result.OutOfMemory)
						{
							this.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, dxEx.Source, dxEx.Message, ex2.StackTrace, false, dxEx);
						}
						else
						{
							this.khrnr(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex2.Source, "DirectX operation threw an exception, attempting to reinitialize rendering engine: " + ex2.Message, ex2.StackTrace, false, ex2);
						}
						// Every SharpDX exception, including shader compilation and out-of-memory,
						// leads to khrlc after it is reported.
						this.khrlc();
					}
					else if (ex2 is RenderEngineException)
					{
						this.khrnr(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex2.Source, "DirectX operation threw an exception, attempting to reinitialize rendering engine: " + ex2.Message, ex2.StackTrace, false, ex2);
						this.khrlc();
					}
					else
					{
						this.khrnr(MessageSeverity.RecoverableError, MessageType.Unknown, ex2.Source, ex2.Message, ex2.StackTrace, false, ex2);
					}
				}
				if (this.dsuzm != null)
				{
					bool hadEvents = this.dsuzm.Count != 0;
					int count = 0;
					if (hadEvents)
					{
						// Each queued operation is dequeued under the queue's lock and invoked on
						// the control's thread through Invoke. A LineSeriesCursor position change
						// is then applied with ipugr if the cursor value still differs.
						while (this.dsuzm.Count != 0)
						{
							eexff opn;
							lock (this.dsuzm)
							{
								opn = this.dsuzm.Dequeue();
							}
							count++;
							if (opn.ursep != null)
							{
								this.Invoke(opn.ursep, opn.urseq);
								if (opn.urseq[0] is LineSeriesCursor)
								{
									PositionChangedEventArgs arg = opn.urseq[1] as PositionChangedEventArgs;
									if (arg.Cursor.m_dXValue != arg.NewValue)
									{
										arg.Cursor.ipugr(arg.NewValue);
									}
								}
							}
							else
							{
								this.khrnr(MessageSeverity.Warning, MessageType.EventSystemError, this, "LightningChart was unable to call an internal event handler method.", "", false, null);
							}
						}
					}
				}
				if (this.m_bTimeredErrorPending)
				{
					this.m_bTimeredErrorPending = false;
					// A pending timed error is reported through a one-shot 1000 ms timer calling
					// khrog.
					this.khrhn(ref this.dsuzz, new eexey(this.khrog), 1000, false);
					this.dsuzz.Start();
				}
				lock (this.dsvbf)
				{
					if (this.dsvbe == onyam.poogu)
					{
						this.dsvbe = onyam.poogr;
					}
				}
				if (this.m_streamOutput != null)
				{
					this.khrpm();
				}
				if (this.dsvbg.IsHeld)
				{
					this.dsvbg.Exit();
				}
				lockReleased = true;
				this.khrld(this.dsveu, new object[2]
				{
					this,
					new AfterRenderingEventArgs
					{
						Chart = this
					}
				});
				this.m_bTriggerGDIRender = false;
				if (this.dsuxx && this.dsvdj != null)
				{
					this.dsvdj();
				}
				// A capture request saves to file when rgpcy is set, restores the map draw
				// optimization and the settings passed to khrlz, and reports success only if
				// geometry optimization stayed allowed and the file exists. It then returns
				// without reaching the trailer.
				if (this.dsvep != null)
				{
					if (!lockReleased && this.dsvbg.IsHeld)
					{
						this.dsvbg.Exit();
					}
					this.m_bWaitingForFrame = false;
					if (this.dsvbe == onyam.poogu)
					{
						this.dsvbe = onyam.poogr;
					}
					bool bSavedToFile = true;
					if (this.dsvep.rgpcy)
					{
						if (!this.dsvep.rgpcz)
						{
							this.dsvek = this.SaveToFile(this.dsvep.rgpda, this.dsvep.rgpdb);
						}
						else if (this.dsuyn == eexem.ovuwn)
						{
							this.khrmk(this.dsvep.rgpda);
						}
						bSavedToFile = File.Exists(this.dsvep.rgpda);
					}
					if (this.m_viewXY != null && this.m_viewXY.m_map != null)
					{
						this.m_viewXY.m_map.m_drawOptimization = this.dsvep.rgpcs;
					}
					string _fileName = this.dsvep.rgpda;
					this.khrlz(this.dsvep.rgpct, this.dsvep.rgpcu, this.dsvep.rgpcv, this.dsvep.rgpcw, this.dsvep.rgpcx);
					this.dsvew?.Invoke(this, new CaptureEventArgs(allowGeometryOptimization & bSavedToFile, _fileName, allowGeometryOptimization ? null : "Render is getting too complex to optimize capture rendering"));
					return;
				}
				// Without a capture request, a lost geometry optimization still raises a failed
				// capture event and then calls khrnm(false) and khsdo.
				if (!allowGeometryOptimization)
				{
					EventHandler<CaptureEventArgs> eventCaptureCompleted = this.dsvew;
					if (eventCaptureCompleted != null)
					{
						eventCaptureCompleted(this, new CaptureEventArgs(false, null, "Geometry optimization required"));
					}
					this.khrnm(false);
					this.khsdo();
					return;
				}
				this.khrip();
				if (!this.dsvce && this.dsvdh != null)
				{
					this.khrns(this.dsvby, this.dsvbz, this.dsvbz.ToString(), this.dsvcb, this.dsvcc, this, this.dsvca, this.dsvcd, null);
				}
				this.dsveb = false;
				// A one-time dsuxy request invalidates the control once more, but only on the
				// first frame (dsvdk == 0) with SoftwareOnlyD11 and dsvcg false.
				if (this.dsuxy)
				{
					this.dsuxy = false;
					if (!this.dsvcg && this.dsvci == RendererDeviceType.SoftwareOnlyD11 && this.dsvdk == 0)
					{
						base.Invalidate();
					}
				}
				this.HighqualityFontConflictCheck();
				this.m_iLastFrameTime = khrji(this.khrjh(), now);
				this.dsvdk++;
				this.dsvbj = false;
			}
			while (false);
			// The trailer runs after every break and after normal completion.
			this.m_bWaitingForFrame = false;
			if (this.dsvbe == onyam.poogu)
			{
				this.dsvbe = onyam.poogr;
			}
			if (!lockReleased && this.dsvbg.IsHeld)
			{
				this.dsvbg.Exit();
			}
			if (this.m_chartType == ActiveView.ViewXY)
			{
				this.khroe();
			}
		}

		/// <summary>
		/// Environment.TickCount counts milliseconds and wraps to negative values after about 24.9
		/// days.
		/// </summary>
		private int khrjh()
		{
			return System.Environment.TickCount;
		}

		/// <summary>
		/// Gives elapsed ticks across the sign wrap. Example: now = -2147483643 and then =
		/// 2147483643 give 5 + 4 = 9. When both are non-negative, or both are negative, it is a
		/// plain subtraction.
		/// </summary>
		private int khrji(int now, int then)
		{
			if (0 <= now && 0 <= then)
			{
				return now - then;
			}
			if ((now > 0 || then > 0) && now < 0)
			{
				return now - -2147483648 + (2147483647 - then);
			}
			return now - then;
		}

		private void khrjj(int errorCode, int licensingState, ref bool closeboxProtected, ref int renderingTimeLimit, ref eexee mode)
		{
			if (this.m_renderOptions != null)
			{
				renderingTimeLimit = this.m_renderOptions.nkmhm;
			}
			if (licensingState == 1 && errorCode == 2)
			{
				mode = this.dsvcr;
				if (renderingTimeLimit < this.dsvcq)
				{
					renderingTimeLimit = this.dsvcq;
				}
				closeboxProtected = true;
			}
		}

		/// <summary>
		/// While the failure count dsuxp is within m_iEngineInitFailCountLimit, any label is
		/// removed. Above the limit, a docked Label with text dsuxq is created once and attached to
		/// the chart.
		/// </summary>
		private void khrjk()
		{
			if (!(this.dsuxp > this.m_iEngineInitFailCountLimit))
			{
				this.khrjl();
				return;
			}
			if (this.dsuxt == null)
			{
				this.dsuxt = new System.Windows.Forms.Label();
				this.dsuxt.Text = this.dsuxq;
				this.dsuxt.Dock = DockStyle.Fill;
				this.dsuxt.Left = WM_ENABLE;
				this.dsuxt.Top = WM_ENABLE;
			}
			if (this.dsuxt.Parent != this)
			{
				this.dsuxt.Parent = this;
				this.dsuxt.Visible = true;
			}
		}

		/// <summary>
		/// Hides, detaches and disposes the label so a later khrjk call creates a fresh one.
		/// </summary>
		private void khrjl()
		{
			if (this.dsuxt != null)
			{
				this.dsuxt.Visible = false;
				this.dsuxt.Parent = null;
				this.dsuxt.Dispose();
				this.dsuxt = null;
			}
		}

		public void HighqualityFontConflictCheck()
		{
			// The warning is raised once while the condition holds. dsvdl re-arms it as soon as
			// any part of the condition stops holding.
			if (this.m_renderOptions != null && this.m_renderOptions.m_fontsQuality == FontsRenderingQuality.High && this.m_fillBackground != null && this.m_fillBackground.qqfef.A == 0 && this.dsvch == 11)
			{
				if (!this.dsvdl)
				{
					this.khrnr(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Transparent Chart BackColor (LightningChart.ChartBackground.Color) cannot be used with high quality fonts in Direct3D 11 rendering. This will cause unexpected colors for fonts' background. Set the background color semi-transparent (e.g. Transparent.FromArgb(0xfe, 0, 0xff, 0)) to avoid this problem. Note that full RGB value of 1 with zero alpha will be enough to avoid this problem since it is invisible.", "", false, null);
					this.dsvdl = true;
				}
			}
			else
			{
				this.dsvdl = false;
			}
		}

		/// <summary>
		/// Refreshes the DPI factors, then scales and truncates the size. Example: 800×600 at
		/// factors 1.25 gives 1000×750.
		/// </summary>
		internal void khrjm(double width, double height)
		{
			this.khrjn();
			this.dsuza = (int)(width * this.dsvbr);
			this.dsuyz = (int)(height * this.dsvbs);
		}

		internal void khrjn()
		{
			// The factors are pushed to the render device when one exists, so its drawing matches
			// the stored size.
			DpiHelper.DpiAware = this.dsvbq;
			this.dsvbr = DpiHelper.DpiXFactor;
			this.dsvbs = DpiHelper.DpiYFactor;
			if (this.m_rd != null)
			{
				this.m_rd.SetDpiFactor(this.dsvbr, this.dsvbs, this.dsvbq);
			}
		}

		private void khrjo()
		{
			this.dsuza = (int)this.dsuzs.Width;
			this.dsuyz = (int)this.dsuzs.Height;
			this.dsuya = this.dsuza;
			this.dsuyb = this.dsuyz;
			this.khrnk();
		}

		private void khrjp()
		{
			this.dsuzl = this.dsuza;
			this.dsuzk = this.dsuyz;
			// The graph rectangle is the frame minus the XY margins. Example: width 800 with left
			// margin 50 and right margin 20 gives a width of 730 starting at x = 50.
			this.dsuyw = new Arction.RenderingDefinitions.RectangleRD((float)this.m_viewXY.m_iMarginLeft, (float)this.m_viewXY.m_iMarginTop, (float)(this.dsuza - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), (float)(this.dsuyz - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom));
		}
	}
}
