using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		// smallest length of the scroll bar thumb in pixels
		private const int MinimumThumbSize = 10;

		/// <summary>
		/// With disposeEngines false nothing is disposed here; only the references at the end are
		/// dropped, so every resource is rebuilt on next use. With true, both the current and the
		/// original engine are freed, unsubscribed and disposed.
		/// </summary>
		private void DisposeRenderingEngine(bool disposeEngines = true)
		{
			//v3.9.3 make sure that rendering is not interrupted by any level of stop signaling
			dsvbl = LightningChart.onyan.uoduc;

			if (disposeEngines)
			{
				//2.8.3
				var oldEngine = m_rd;
				var defaultEngine = m_OrgEngine;
				if (m_OrgEngine != null)
				{
					// Per-view resources are freed with the current engine first; m_rd is then
					// pointed back at the original engine so the full free below runs against it.
					FreeDrawResources(false);
					khrlb(eexep.mpmeg);
					m_rd = m_OrgEngine;
				}

				//2.8.3 changed to use a separate code path
				khrlb(eexep.mpmeg);
				FreeDrawResources(true);

				DrawData.DisposeAndNull(ref dsvft);
				DrawData.DisposeAndNull(ref dsvfu);
				DrawData.DisposeAndNull(ref dsuyl);
				DrawData.DisposeAndNull(ref dsvfe);

				dsvcm = null;

				m_rd = m_OrgEngine = null;

				if (m_reGDI != null)
				{
					// Cleanup GDI resources
					m_reGDI.Dispose();
				}

				//2.8.3
				if (oldEngine != null)
				{
					// Removing the handler keeps the engine from holding a reference to this
					// control through its event.
					oldEngine.EngineMessage -= khrid;
					((IDisposable)oldEngine).Dispose();
				}
				if (defaultEngine != null)
				{
					defaultEngine.EngineMessage -= khrid;
					((IDisposable)defaultEngine).Dispose();
				}
			}

			// Runs on both paths; nulling these forces every resource to be recreated on next
			// render.
			dsvch = -1;

			//force resources to be reloaded
			dsvcm = null;
			m_OrgEngine = null;
			m_reGDI = null;
			m_rd = null;
			dsvft = null;
			dsvfu = null;
			dsuyl = null;
			dsvfe = null;
			dsvcl = null;
		}

		/// <summary>
		/// Releases object's drawdata.
		/// </summary>
		/// <param name="dispose"></param>
		internal void ReleaseTextDrawData(bool dispose)
		{
			if (dispose)
			{
				/// Manage also resource clean up
				if (dsvfl != null) //3.7.0 synchronized
				{
					foreach (var textItem in dsvfl)
					{
						if (textItem != null)
						{
							textItem.Dispose();
							textItem.m_font = null;
							textItem.m_objectRelated = null;
							textItem.m_titleRelated = null;
						}
					}
					dsvfl.Clear();
				}

				if (dsvfo != null)
				{
					// free unmanaged resources on text shadows
					foreach (var item in dsvfo)
					{
						item.Dispose();
					}
				}

				if (dsvfo != null) //3.9.3 race condition
				{
					dsvfo.Clear();
				}

				// rippled axis
				DrawData.Dispose(dsvfq);

				// free unmanaged resources on map titles
				if (dsvfr != null)
				{
					foreach (var item in dsvfr)
					{
						item.Dispose();
					}
				}

				if (dsvfr != null) //3.9.3 race condition
				{
					dsvfr.Clear();
				}
			}

			dsvfl = null;
			dsvfo = null;
			dsvfq = null;
			dsvfr = null;
		}

		/// <summary>
		/// Disposes and releases resources allocated by the LightningChart .NET control.
		/// You can dispose the chart by calling Dispose when you are done using it, 
		/// generally this means disposing the container of this control (e.g. Form, Window)
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Set before anything else so the resize timer tick and ResetDeviceSize bail out while
			// disposal is under way.
			m_bDisposing = true; // lock at render code

			if (disposing)
			{
				//3.7.2 because this is not a parent just c# reference
				this.MouseEnter -= khrmw;
				this.MouseLeave -= khrmu;

				//2.8.3.
				if (this.Parent != dsvet)
				{
					if (dsvet != null)
					{
						dsvet.PerformLayout(); // 1.4.1 changed BuggedForm() to PerformLayout()
					}

					dsvet = null;
				}

				// Clearing Parent raises OnParentChanged, which lays out any parent still held in
				// dsvet and then clears it.
				this.Parent = null;

				dsvct++;
			}

			dsvet = null; //#GC

			//2.6.1
			dsvhj = null;
			dsvam = RectangleRD.Empty;

			khrna(disposing);

			// dispose designer components
			if (disposing && components != null)
			{
				components.Dispose();
			}

			dsuxp = 0;

			// The guard keeps a repeated Dispose from decrementing dsvcv twice; m_bDisposed is set
			// only after base.Dispose.
			if (!m_bDisposed)
			{
				khrhk(--dsvcv, disposing);
			}

			base.Dispose(disposing);
			m_bDisposed = true;
		}

		/// <summary>
		/// This is similar to Control.OnControlAdded or Control.OnControlRemoved.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			//2.8.3. check for visibility change and perform layout so whole window gets rendered
			var c = this.Parent;
			if (c != dsvet)
			{
				if (dsvet != null)
				{
					dsvet.PerformLayout(); // 1.4.1 changed BuggedForm() to PerformLayout()
				}

				dsvet = c;
			}
		}

		#region OnResize related

		protected override void OnResize(EventArgs eventArgs)
		{
			dsvam = new RectangleRD(0, 0, ClientSize.Width, ClientSize.Height); //#MOUSE; 2.8.4

			// Immediate mode. With update-on-resize off, the deferred branch restarts the timer
			// instead.
			if (m_renderOptions == null || m_renderOptions.m_bUpdateOnResize)
			{
				if (dsuzy != null)
				{
					//this is a must: prevents changing image size in GUI thread while engine is rendering 
					dsuzy.Stop();
				}
				// Invoke needs a created handle, so without one, or in the designer, the resize
				// runs directly.
				if (!DesignMode && m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates && Created)
				{
					Invoke(dsuzo);
				}
				else
				{
					var clSize = ClientSize;
					ResizeChart(clSize.Width, clSize.Height, true);
				}
			}
			else if (m_renderOptions != null)
			{
				// Wait until the user stops changing the control size.
				lock (dsvbf)
				{
					if (dsvbe != LightningChart.onyam.poogs)
					{
						dsvbe = LightningChart.onyam.poogt;
					}
				}

				// Set new timer inteval.
				dsuzy.Stop();
				// A Windows Forms Timer rejects an interval below 1, so a configured 0 becomes 1
				// ms.
				dsuzy.Interval = m_renderOptions.m_iUpdateOnResizeTimeInterval == 0 ? 1 : m_renderOptions.m_iUpdateOnResizeTimeInterval;
				// Restarting on every resize event means the tick fires only once the size has
				// stayed unchanged for the whole interval.
				dsuzy.Start();
			}

			base.OnResize(eventArgs);
		}

		//on resize timer elapsed
		private void OnResizeTimerTick(object sender, EventArgs e)
		{
			if (m_bDisposing)//#4441
			{
				return;
			}

			dsuzy.Stop();

			//v3.7.6
			FreeDrawResources(false);

			//2.8.2 if requested to be stopped, stop it
			lock (dsvbf)
			{
				// Both pending states collapse to poogr; the chart is resized below only when the
				// state's numeric value is 0.
				if (dsvbe == LightningChart.onyam.poogt || dsvbe == LightningChart.onyam.poogs)
				{
					dsvbe = LightningChart.onyam.poogr;
				}
			}

			if ((int)dsvbe == 0)
			{
				ResizeChart(ClientSize.Width, ClientSize.Height, true);

				//#4750 if UI repaint is stopped, do it here
				if (dsuyz <= ClientSize.Height && dsuza <= ClientSize.Width) //#5102
				{
					FullRepaint();
				}
			}
			dsvam = RectangleRD.Empty; //#MOUSE; 2.8.4
		}

		internal void ResizeToClientSize()
		{
			//2.8.6. 02.09.2016 fix for Compact Framework 3.5 error: "Compiler error (please report): SSA verification failed: use of undefined variable"
			var clSize = ClientSize;
			ResizeChart(clSize.Width, clSize.Height, true);
		}

		/// <summary>
		/// Returns true when the size is unchanged or a deferred shrink was scheduled; otherwise
		/// whether the resize was handled. Throws once disposed.
		/// </summary>
		internal bool ResizeChart(double width, double height, bool scaleToPixels = true)
		{
			if (m_bDisposed)
			{
				throw new ChartException(this, MessageType.DisposedObjectAction, Strings.message4, true);
			}
			if (UpdateProposedSize(width, height, scaleToPixels))
			{
				return true;
			}
			khrjn();

			// 2.1.0
			if (scaleToPixels)
			{
				width = DpiHelper.DipToPx(width, false);
				height = DpiHelper.DipToPx(height, true);
			}
			dsuya = (int)width;
			dsuyb = (int)height;

			bool handled = false;
			// Compares the current device size with the new target in pixels.
			bool shrinking = dsuyz > dsuyb || dsuza > dsuya;

			if (!dsvbj || dsuxx || dsvbt)
			{
				if (shrinking || dsuxx)
				{
					if (dsuxx)
					{
						if (m_renderOptions.m_bThreadSafeUpdates && Created)
						{
							Invoke(dsuym);
						}
						else if (Created)
						{
							khrjg();
						}
					}
					else
					{
						khriz();
					}
					handled = true;
				}

				if (dsvbt && !handled)
				{
					khriz();
					handled = true;
				}
			}

			if (!handled && shrinking)
			{
				// The timer is created and subscribed once, so repeated shrinks never add a second
				// handler.
				if (dsuxs == null)
				{
					dsuxs = new System.Windows.Forms.Timer();
					dsuxs.Tick += khrjd;
				}
				if (!khrol())
				{
					// Disabling before setting the interval restarts the 1 ms countdown even if a
					// tick was pending.
					dsuxs.Enabled = false;
					dsuxs.Interval = 1;
					dsuxs.Start();
					return true;
				}
			}

			return handled;
		}

		/// <summary>
		/// Stores the proposed control size. Returns true if the size did not change.
		/// </summary>
		private bool UpdateProposedSize(double width, double height, bool scaleToPixels)
		{
			// An int equals a double only for whole values, e.g. stored 800 against 800.0 returns
			// true; a fractional size always counts as changed.
			double pxWidth = scaleToPixels ? DpiHelper.DipToPx(width, false) : width;
			double pxHeight = scaleToPixels ? DpiHelper.DipToPx(height, true) : height;
			if (dsuya == pxWidth && dsuyb == pxHeight)
			{
				return true;
			}
			dsuyc = width;
			dsuyd = height;
			dsuxz = true;
			khrjn();

			if (scaleToPixels)
			{
				width = DpiHelper.DipToPx(width, false);
				height = DpiHelper.DipToPx(height, true);
			}
			dsuya = (int)width;
			dsuyb = (int)height;
			return false;
		}

		/// <summary>
		/// The previous size is kept in dsuzf/dsuzg and the new one recorded even when disposing. A
		/// zero width or height skips the device reset. Returns true only without failure and while
		/// dsvbl is uodud.
		/// </summary>
		internal bool ResetDeviceSize(int width, int height)
		{
			dsvdk = 0;
			dsuxy = true;
			FreeDrawResources(false);

			dsuzf = dsuza;
			dsuzg = dsuyz;
			dsuza = width;
			dsuyz = height;

			if (m_bDisposing || dsvbo)
			{
				return false;
			}

			bool failed = false;

			if (width != 0 && height != 0)
			{
				khrxn();
				DrawData.DisposeAndNull(ref dsvfu);
				DrawData.DisposeAndNull(ref dsvft);
				ExtensionsClass.xcxem(this, ref dsuzw);

				if (m_rd != null)
				{
					khrlb(eexep.mpmem);
					try
					{
						// When the engine reports it cannot reset, it is disposed and dsvbk is
						// set.
						if (!m_rd.ResetDevice(width, height, dsvbn))
						{
							DisposeRenderingEngine(true);
							dsvbk = true;
						}
					}
					catch (SharpDX.SharpDXException e)
					{
						// Only out-of-memory is reported; any other failure just disposes the
						// engine.
						if (e.ResultCode == SharpDX.Result.OutOfMemory)
						{
							khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, e.Source, e.Message, e.StackTrace, false, e);
						}

						//	v3.8.1: dispose engine inside an exception catch
						DisposeRenderingEngine(true);
						khrlc();
						failed = true;
					}
					catch
					{
						//recover from rare cases where above fails
						//	v3.8.1: dispose engine inside an exception catch
						DisposeRenderingEngine(true);
						khrlc();
						failed = true;
					}
				}

				if (m_reGDI != null)
				{
					m_reGDI.ResetDevice(width, height, dsvbn);
				}
				if (m_viewXY != null)
				{
					//2.2.6 
					dsuye = true;
					m_viewXY.pjlfg();
				}

				NotifyLayoutViewResize();
			}

			// dsuxz stays set after a failed reset.
			dsuxz = failed;
			return !failed && dsvbl == LightningChart.onyan.uodud;
		}

		//call onresize handler of the view used for automatic layout
		private void NotifyLayoutViewResize()
		{
			if (dsuxw != null)
			{
				dsuxw.okttz(dsuza, dsuyz);
			}
		}

		private void ClearBackground(int width, int height)
		{
			// clear surface
			RectangleRD clearRect = new RectangleRD(0, 0, width, height);

			if (m_rd != null)
			{
				if (dsvbl == LightningChart.onyan.uodud || dsvbl == LightningChart.onyan.uodue)
				{
					m_rd.MakeRectangle(clearRect, 0, ColorRD.White, ColorRD.White, ref dsvft); //2.3.0.
				}
			}
		}

		#endregion

		#region UpdateDevice related

		/// <summary>
		/// Frees the drawing resources of the views, titles and helper objects.
		/// </summary>
		/// <param name="freeAll"></param>
		internal void FreeDrawResources(bool freeAll = false)
		{
			if (dsvae != null)
			{
				((IDDContainer)dsvae).FreeDrawData();
			}
			if (dsvac != null)
			{
				((IDDContainer)dsvac).FreeDrawData();
			}
			if (dsvab != null)
			{
				((IDDContainer)dsvab).FreeDrawData();
			}
			if (dsvad != null)
			{
				((IDDContainer)dsvad).FreeDrawData();
			}
			if (dsvan != null)
			{
				((IDDContainer)dsvan).FreeDrawData();
			}

			if (m_view3D != null)
			{
				// freeAll maps to value 1, otherwise 4.
				m_view3D.jlukv((eexep)(freeAll ? 1 : 4));
			}

			if (m_viewXY != null)
			{
				m_viewXY.lfmyr((eexep)(freeAll ? 1 : 4));
				m_viewXY.lfmyp();
				m_viewXY.okttw();
				m_viewXY.okttx();
				m_viewXY.okttt();
				m_viewXY.pjlfh();

				//2.8.1
				if (m_viewXY.m_map != null)
				{
					m_viewXY.m_map.viwlq(true);
				}

				dsvfk = true; //2.2.6

				//2.8.8
				if (m_viewXY.qqfln != null)
				{
					foreach (var item in m_viewXY.qqfln)
					{
						item.vjtut(); // Free persistent drawdata
					}
				}
			}
			if (m_viewPolar != null)
			{
				m_viewPolar.nwlgl((eexep)(freeAll ? 1 : 4));
				m_viewPolar.okttw();
				m_viewPolar.okttx();
			}
			if (m_viewSmith != null)
			{
				m_viewSmith.nwlgl((eexep)(freeAll ? 1 : 4));
				m_viewSmith.okttw();
				m_viewSmith.okttx();
			}
			if (m_viewPie3D != null)
			{
				m_viewPie3D.faxvw((eexep)(freeAll ? 1 : 4));
				m_viewPie3D.okttw();
				m_viewPie3D.okttx();
			}

			khrla();

			khrnv();
			khrnw();

			khriu(); // 2.8.4

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			// The index is released only when it is non-negative.
			if (0 <= dsuzw)
			{
				ExtensionsClass.xcxem(this, ref dsuzw);
			}

			// On a partial free these surface draw data objects are kept and reused.
			if (freeAll)
			{
				DrawData.DisposeAndNull(ref dsvfu);
				DrawData.DisposeAndNull(ref dsvft);
				DrawData.DisposeAndNull(ref dsuyl);
			}

			DrawData.Dispose(dsvfq);
			if (dsvab != null && dsvab.rpfon != null && dsvab.rpfon.m_fill != null)
				dsvab.rpfon.m_fill.laajj();

			//v3.9.3 annotation for order lines
			if (dsvgd != null)
			{
				// Here the partial case passes 0, not 4.
				dsvgd.FreeDrawData((eexep)(freeAll ? 1 : 0));
			}
			//2.8.6. DirectX 11 memory leak when resources are released via some ways, now removing at least the batch text elements 
			if (m_rd != null && m_rd.GetDirectX() == 11)
			{
				(m_rd as Arction.RenderingEngine11.RenderingEngine11).ClearAllTextBuffers();
			}
		}

		/// <summary>
		/// Updates the LightningChart control by clearing existing accumulated DrawData's and calling methods that cause the chart control to 
		/// be rendered again.
		/// In general case this should not be called directly by programmer unless advised to do so. 
		/// </summary>
		public void FullRepaint()
		{
			var clSize = ClientSize;
			double width = clSize.Width, height = clSize.Height;
			//2.8.8 store nearest after real size has been determined
			khrjm(width, height);

			//2.5.8. Upon interactive dragging there is improper rendering upon control resize.
			if (m_viewXY != null) m_viewXY.lfmyy();

			// Everything is freed before the surface is drawn again, so no stale draw data is
			// reused.
			FreeDrawResources(true);
			khriu();
			khriz(); //draw surface
		}

		private void DrawHorizontalScrollBar(HorizontalScrollBar scrollBar)
		{
			if (!scrollBar.m_bVisible)
			{
				return;
			}
			if (scrollBar != null)
			{
				scrollBar.ylogk(this);
			}

			//position
			int newX = scrollBar.m_offset.m_iX;
			int sbWidth = (int)scrollBar.m_size.m_dWidth;
			int newY = scrollBar.m_offset.m_iY;
			//calculate position relative to current graph if alignment not set
			if (m_chartType == ActiveView.ViewXY)
			{
				// The alignments override the width to span the graph between margins, e.g. width
				// 800, margins 60 and 20 give 720, and newX gains the left margin on top of the
				// offset.
				switch (scrollBar.m_alignment)
				{
					case HorizontalScrollBarAlignment.AboveGraph:
						newX += m_viewXY.m_iMarginLeft;
						sbWidth = dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						newY += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
						break;
					case HorizontalScrollBarAlignment.BelowGraph:
						newX += m_viewXY.m_iMarginLeft;
						sbWidth = dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						newY += dsuyz - m_viewXY.m_iMarginBottom;
						break;
					case HorizontalScrollBarAlignment.GraphCenter:
						newX += m_viewXY.m_iMarginLeft;
						sbWidth = dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						newY += (m_viewXY.m_iMarginTop + (dsuyz - m_viewXY.m_iMarginBottom)) / 2 - ((int)scrollBar.m_size.m_dHeight) / 2;
						break;
				}
			}

			bool bRoundingEnabled = true;

			int thumbPosition = 0;

			int thumbX = 0;
			int thumbY = 0;

			int thumbWidth = 0;
			int thumbLength = 0;
			int thumbWholeHeight = 0;

			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			// The button is centred vertically; with auto size it becomes a square of the bar
			// height.
			int buttonY = newY + (((int)scrollBar.m_size.m_dHeight - buttonHeight) / 2);
			if (scrollBar.m_buttonOptions.m_bAutoSize)
			{
				buttonWidth = (int)scrollBar.m_size.m_dHeight;
				buttonHeight = buttonWidth;
				buttonY = newY;
			}
			// The shape size excludes the border on both sides.
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - (2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth);
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - (2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth);

			// Track length between the two buttons, e.g. 720 - 2 * 20 = 680.
			int scrollSpace = sbWidth - (buttonWidth * 2);

			//thumb
			if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
			{
				//nothing to scroll. dont draw elements.
				bRoundingEnabled = false;
			}
			else
			{
				// Proportional size rounded to nearest, e.g. 680 * 10 / 300 + 0.5 = 23.17, giving
				// 23.
				thumbWidth = (int)((scrollSpace * scrollBar.m_dLargeChange) / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if (thumbWidth < 1)
				{
					thumbWidth = 1;
				}
				thumbLength = thumbWidth;
				// Only the drawn length is raised to the minimum; clamping the position below uses
				// this length too.
				if (thumbLength < MinimumThumbSize)
				{
					//if scroll button is small, thumb border will be seen otherwise.
					thumbLength = MinimumThumbSize;
				}
				int thumbBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;

				// E.g. value 295 of 0..300 on 680 gives 668, clamped to 680 - 23 = 657 so the
				// thumb ends inside the track.
				thumbPosition = (int)(((scrollBar.m_dValue - scrollBar.m_dMinimum) * scrollSpace) / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				if (thumbPosition > scrollSpace - thumbLength)
				{
					thumbPosition = scrollSpace - thumbLength;
				}

				thumbX = newX + buttonWidth + thumbPosition;

				thumbWholeHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
				{
					thumbWholeHeight = (int)scrollBar.m_size.m_dHeight;
				}
				//thumb must always be relative to scrollbar
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbLength - (2 * thumbBorder);
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbWholeHeight - (2 * thumbBorder);
				thumbY = newY + ((int)scrollBar.m_size.m_dHeight - thumbWholeHeight) / 2;
			}//end if

			var fullClipRect = m_rd.GetClipRect();
			// Clips to the whole device while the bar is drawn; the previous clip is restored at
			// the end.
			m_rd.SetClipRect(new RectangleRD(0, 0, dsuza, dsuyz)); // Hard clipping

			//2.5.1 store into own field so GetClipRect is not needed...
			scrollBar.qqfgg = new RectangleRD(newX, newY, sbWidth, (int)scrollBar.m_size.m_dHeight);

			//2.5.1 Make borders and other rendering items skip to recreate if not necessary every time, only when scrollbar has really moved or its size and appearance changed
			if (scrollBar.qqffx && scrollBar.qqfgf == null)
			{
				//2.8.8
				float half = (float)(scrollBar.m_lineStyle.m_dWidth / 2);
				// The rectangle grows by half the line width so the line is centred on the edge,
				// and by the border width for an outer border.
				float borderOffset = 0;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					//draw inside main border rectangle if requested
					half += (float)(scrollBar.m_border.m_dWidth);
					borderOffset = (float)(scrollBar.m_border.m_dWidth);
				}
				DrawData.Dispose(scrollBar.qqfgf);
				scrollBar.qqfgf = m_rd.MakeBorderRectDrawData(new RectangleRD(newX - half, newY - half,
					(float)(sbWidth + 2 * borderOffset + scrollBar.m_lineStyle.m_dWidth), (float)((int)scrollBar.m_size.m_dHeight + 2 * borderOffset + scrollBar.m_lineStyle.m_dWidth)), true, (float)scrollBar.m_lineStyle.m_dWidth,
					scrollBar.m_lineStyle.m_enumPattern, (int)scrollBar.m_lineStyle.m_iPatternScale, scrollBar.m_lineStyle.m_enumAntiAliasing,
					scrollBar.m_lineStyle.qqfef.ToArgb(), scrollBar.m_lineStyle.qqfeq);
			}

			//ARROW BUTTONS
			{
				//create shape button rendering data 
				if (scrollBar.qqfga == null || scrollBar.qqfgb == null) //#scrollbar #4789
				{
					// The swapped colours are baked into the cached draw data and restored right
					// after it is built.
					ColorRD orgNormalFillColor = scrollBar.m_buttonOptions.m_buttonShape.qqfdz;
					ColorRD orgPressedFillColor = scrollBar.m_buttonOptions.m_buttonShape.qqfea;

					//first button
					if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlio && scrollBar.qqffy == ScrollBarBase.rutsu.dabtt)
					{
						scrollBar.m_buttonOptions.m_buttonShape.qqfdz = orgPressedFillColor;
						scrollBar.m_buttonOptions.m_buttonShape.qqfea = orgNormalFillColor;
					}

					m_rd.MakeShapeListDrawData(ref scrollBar.qqfga, new PointFloat[] { new PointFloat(newX + buttonWidth / 2.0f, buttonY + buttonHeight / 2.0f) },
						ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_buttonShape), false /* Individual offset per point */, false /* Individual rotation per point */, null /* Individual coloring per point */,
						0);

					//2.8.8. restore modified values
					scrollBar.m_buttonOptions.m_buttonShape.qqfdz = orgNormalFillColor;
					scrollBar.m_buttonOptions.m_buttonShape.qqfea = orgPressedFillColor;

					//second button
					if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlip && scrollBar.qqffy == ScrollBarBase.rutsu.dabtu)
					{
						scrollBar.m_buttonOptions.m_buttonShape.qqfdz = orgPressedFillColor;
						scrollBar.m_buttonOptions.m_buttonShape.qqfea = orgNormalFillColor;
					}

					m_rd.MakeShapeListDrawData(ref scrollBar.qqfgb, new PointFloat[] { new PointFloat((float)newX + (float)sbWidth - buttonWidth / 2.0f, buttonY + buttonHeight / 2.0f) },
						ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_buttonShape), false /* Individual offset per point */, false /* Individual rotation per point */, null /* Individual coloring per point */,
						0);

					//2.8.8. restore modified values
					scrollBar.m_buttonOptions.m_buttonShape.qqfdz = orgNormalFillColor;
					scrollBar.m_buttonOptions.m_buttonShape.qqfea = orgPressedFillColor;
				}

				//create symbol button rendering data
				if (scrollBar.qqfgc == null || scrollBar.qqfgd == null)
				{
					//the symbol of the first button is turned by 180 degrees.
					float existangle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
					// The first button's symbol is turned 180 degrees and the angle is restored
					// after its draw data is made.
					scrollBar.m_buttonOptions.m_symbol.m_dAngle = scrollBar.m_buttonOptions.m_symbol.m_dAngle + 180;

					int leftshortenplus = 0;
					int topshortenplus = 0;
					// When qqffz is hwlio, the first symbol is offset one pixel right and down.
					if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlio)
					{
						leftshortenplus = 1;
						topshortenplus = 1;
					}

					if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
					{
						//create bitmap texture if it does not exist or has been deleted
						if (scrollBar.m_buttonOptions.m_symbol.qqfdx < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.qqfdx))
						{
							scrollBar.m_buttonOptions.m_symbol.qqfdx =
								m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.qqfdy,
								scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
						}
					}
					m_rd.MakeShapeListDrawData(ref scrollBar.qqfgc, new PointFloat[] { new PointFloat(newX + buttonWidth / 2.0f + leftshortenplus, buttonY + buttonHeight / 2.0f + topshortenplus) },
						ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_symbol), false /* Individual offset per point */, false /* Individual rotation per point */, null /* Individual coloring per point */,
						0);
					scrollBar.m_buttonOptions.m_symbol.m_dAngle = existangle;

					//second button
					leftshortenplus = 0;
					topshortenplus = 0;
					if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlip)
					{
						leftshortenplus = 1;
						topshortenplus = 1;
					}

					m_rd.MakeShapeListDrawData(ref scrollBar.qqfgd, new PointFloat[] { new PointFloat((float)newX + (float)sbWidth - buttonWidth / 2.0f + leftshortenplus, buttonY + buttonHeight / 2.0f + topshortenplus) },
						ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_symbol), false /* Individual offset per point */, false /* Individual rotation per point */, null /* Individual coloring per point */,
						0);
				}

				//THUMB button
				if (scrollBar.qqfge == null)
				{
					ColorRD orgNormalFillColor = scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz;
					ColorRD orgPressedFillColor = scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea;

					// && binds tighter than ||, so the selecting state only counts together with
					// dabtv.
					bool drawthumbpress = scrollBar.qqffz == ScrollBarBase.rutsv.hwliq ||
						scrollBar.qqfer == UserInteractiveObject.InteractionState.Selecting && scrollBar.qqffy == ScrollBarBase.rutsu.dabtv;

					if (drawthumbpress) //do the swapping for the colors to draw states faster
					{
						scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = orgPressedFillColor;
						scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = orgNormalFillColor;
					}
					m_rd.MakeShapeListDrawData(ref scrollBar.qqfge, new PointFloat[] {
						new PointFloat((float)(thumbX + thumbLength / 2), (float)(thumbY + thumbWholeHeight / 2))
					}, ExtensionsClass.xcxfr(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, 0);

					//2.8.8. restore modified values
					if (drawthumbpress)
					{
						scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = orgNormalFillColor;
						scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = orgPressedFillColor;
					}
				}
			}

			//draw elements
			if (scrollBar.qqffx)
			{
				m_rd.DrawWithDrawData(scrollBar.qqfgf);
			}

			//main background rectangle                           overlaying to middle of border line
			PointFloat rectCenterPoint = new PointFloat(0.5f, 0.5f);
			RectangleRD rct = new RectangleRD(newX, newY, sbWidth, (int)scrollBar.m_size.m_dHeight);
			khrvm(rct, rectCenterPoint, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0, scrollBar.m_border.m_style,
				(float)scrollBar.m_border.m_dWidth, scrollBar.m_border.qqfdz, scrollBar.m_border.qqfea, false);

			//the button elements
			bool oval = false; //only if having ellipse style button
			// Oval buttons get anti-aliased shapes; otherwise only the symbols are anti-aliased,
			// and it is always off again before the thumb.
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				oval = true;
			}

			if (oval == true) m_rd.EnableAntiAlias(true);

			//shape button
			m_rd.DrawWithDrawData(scrollBar.qqfga);
			m_rd.DrawWithDrawData(scrollBar.qqfgb);

			if (oval == false) m_rd.EnableAntiAlias(true);

			//symbol button
			m_rd.DrawWithDrawData(scrollBar.qqfgc);
			m_rd.DrawWithDrawData(scrollBar.qqfgd);

			m_rd.EnableAntiAlias(false);

			if (bRoundingEnabled)
			{
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) m_rd.EnableAntiAlias(true);

				m_rd.DrawWithDrawData(scrollBar.qqfge);

				//antialias off
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) m_rd.EnableAntiAlias(false);
			}
			m_rd.SetClipRect(fullClipRect);
		}

		#endregion
	}
}
