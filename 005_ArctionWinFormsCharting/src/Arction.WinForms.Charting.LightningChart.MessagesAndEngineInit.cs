/*
 * Lays out and draws a vertical scroll bar, reports chart messages, routes change notifications
 * from child objects into refresh work, and picks and starts a rendering engine. Scroll bar
 * drawing computes the bar, button and thumb geometry, builds any cached draw data that is still
 * null, and then draws under a temporary clip. Messages go through khrnr, which passes them to
 * khrns when a handler is attached and otherwise stores the last one in fields; either path can
 * end in a ChartException. Engine start-up in khrnz takes an ordered candidate list from khrnx and
 * creates each engine with khroa until one initializes, recording every attempt in dsvdf.
 * GetRenderDeviceInfo calls khrnz itself when no engine exists yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;

using System.Threading;
using Arction.WinForms.Charting.Axes;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
#pragma warning disable 1711

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Draw data fields (qqfga to qqfgf) are rebuilt only when null, so new geometry only
		/// affects a part whose field is null when this runs. The layout numbers are always
		/// recomputed because the border, background and clip use them directly.
		/// </summary>
		private void khrno(VerticalScrollBar scrollBar)
		{
			if (!scrollBar.m_bVisible)
			{
				return;
			}
			scrollBar?.ylogk(this);
			int barX = scrollBar.m_offset.m_iX;
			int barY = scrollBar.m_offset.m_iY;
			int barWidth = (int)scrollBar.m_size.m_dWidth;
			int barHeight = (int)scrollBar.m_size.m_dHeight;
			// Only ViewXY applies alignment: the bar height becomes the graph height between the
			// top and bottom margins, and the offset is shifted. For example, dsuyz 600 with
			// margins 40 and 60 gives barHeight 500, and RightToGraph with dsuza 800 and right
			// margin 50 adds 750 to barX. Other views, and alignments not listed, keep m_offset
			// and m_size as given.
			if (m_chartType == ActiveView.ViewXY)
			{
				switch (scrollBar.m_alignment)
				{
					case VerticalScrollBarAlignment.RightToGraph:
						barHeight = (dsuyz- m_viewXY.m_iMarginTop) - m_viewXY.m_iMarginBottom;
						barX += dsuza - m_viewXY.m_iMarginRight;
						barY += m_viewXY.m_iMarginTop;
						break;
					case VerticalScrollBarAlignment.LeftToGraph:
						barHeight = (dsuyz - m_viewXY.m_iMarginTop) - m_viewXY.m_iMarginBottom;
						barX += m_viewXY.m_iMarginLeft - barWidth;
						barY += m_viewXY.m_iMarginTop;
						break;
					case VerticalScrollBarAlignment.GraphCenter:
						barHeight = (dsuyz - m_viewXY.m_iMarginTop) - m_viewXY.m_iMarginBottom;
						barX += (dsuza / 2) - (barWidth / 2);
						barY += m_viewXY.m_iMarginTop;
						break;
				}
			}
			bool showThumb = true;
			int thumbY = 0;
			int thumbX = 0;
			int thumbHeight = 0;
			int thumbWidth = 0;
			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			// The upper button sits at the top of the bar and the lower button ends exactly at its
			// bottom edge.
			int lowerButtonY = barY + barHeight - buttonHeight;
			int upperButtonY = barY;
			// Auto-sized buttons become squares as wide as the bar, so lowerButtonY must be
			// recomputed from the new height.
			if (scrollBar.m_buttonOptions.m_bAutoSize)
			{
				buttonWidth = barWidth;
				buttonHeight = buttonWidth;
				lowerButtonY = barY + barHeight - buttonHeight;
			}
			// The shape is inset by its border on both sides. A 17 px button with border 1 gives a
			// 15 px shape.
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			// When one page (large change) is bigger than the whole range, there is nothing to
			// scroll and the thumb is hidden. This also covers a zero-width range with a positive
			// large change.
			if (scrollBar.m_dLargeChange > (scrollBar.m_dMaximum - scrollBar.m_dMinimum))
			{
				showThumb = false;
			}
			else
			{
				// The track is the bar minus both buttons, and the thumb length is proportional to
				// large change over range, rounded by adding 0.5. Track 466, large change 10 and
				// range 100 give 46.6 + 0.5, so 47; any result under 10 is drawn as 10 px.
				int trackLength = barHeight - buttonHeight * 2;
				int thumbSize = (int)(((double)((long)trackLength * scrollBar.m_dLargeChange) / (double)(scrollBar.m_dMaximum - scrollBar.m_dMinimum)) + 0.5);
				if (thumbSize < 1)
				{
					thumbSize = 1;
				}
				if (thumbSize < 10)
				{
					thumbHeight = 10;
				}
				else
				{
					thumbHeight = thumbSize;
				}
				// The thumb offset is proportional to the value's position in the range,
				// truncated, and clamped so the thumb stops at the lower button. Value 95 of
				// 0..100 on a 466 track gives 442, which is clamped to 466 - 47 = 419.
				int thumbOffset = ((int)((((scrollBar.m_dValue - scrollBar.m_dMinimum) * ((long)trackLength) / (scrollBar.m_dMaximum - scrollBar.m_dMinimum)))));
				if (thumbOffset > (trackLength - thumbHeight))
				{
					thumbOffset = trackLength - thumbHeight;
				}
				// buttonHeight is added so that offset 0 starts just below the upper button.
				thumbY = barY + thumbOffset + buttonHeight;
				// Without auto size, the thumb width comes from the thumb options' m_dHeight
				// field.
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
				{
					thumbWidth = barWidth;
				}
				else
				{
					thumbWidth = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				}
				int thumbBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * thumbBorder;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * thumbBorder;
				thumbX = barX;
			}

			// The caller's clip is saved here and restored at the end; while drawing, the clip
			// spans 0,0 to dsuza,dsuyz. qqfgg keeps the bar rectangle computed in this pass.
			var oldClip = m_rd.GetClipRect();
			m_rd.SetClipRect(new Arction.RenderingDefinitions.RectangleRD(0, 0, dsuza, dsuyz));
			scrollBar.qqfgg = new Arction.RenderingDefinitions.RectangleRD(barX, barY, barWidth, barHeight);

			// The border rectangle is built only when qqffx is set and none exists yet. It grows
			// by half the line width, plus the border width for Outer borders, on each side. Line
			// width 2 and outer border 3 give an offset of 4 and a width of barWidth + 8.
			if (scrollBar.qqffx && scrollBar.qqfgf == null)
			{
				float borderOffset = (float)scrollBar.m_lineStyle.m_dWidth / 2;
				float outerBorder = 0;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					borderOffset += (float)scrollBar.m_border.m_dWidth;
					outerBorder = (float)scrollBar.m_border.m_dWidth;
				}
				Arction.RenderingEngine.DrawData.Dispose(scrollBar.qqfgf);
				scrollBar.qqfgf = m_rd.MakeBorderRectDrawData(new Arction.RenderingDefinitions.RectangleRD((float)barX - borderOffset, (float)barY - borderOffset, (float)(barWidth + 2 * outerBorder + scrollBar.m_lineStyle.m_dWidth), (float)(barHeight + 2 * outerBorder + scrollBar.m_lineStyle.m_dWidth)), true, (float)scrollBar.m_lineStyle.m_dWidth, scrollBar.m_lineStyle.m_enumPattern, scrollBar.m_lineStyle.m_iPatternScale, scrollBar.m_lineStyle.m_enumAntiAliasing, scrollBar.m_lineStyle.qqfef.ToArgb(), scrollBar.m_lineStyle.qqfeq);
			}

			// Both button shapes are rebuilt when either one is missing. The shape's two colors
			// are swapped for the upper button while qqffz is hwlio and qqffy is dabtt, and for
			// the lower button under hwlip and dabtu. They are put back after each build because
			// the same shape object serves both buttons and later passes.
			if (scrollBar.qqfga == null || scrollBar.qqfgb == null)
			{
				Arction.RenderingDefinitions.ColorRD color1 = scrollBar.m_buttonOptions.m_buttonShape.qqfdz;
				Arction.RenderingDefinitions.ColorRD color2 = scrollBar.m_buttonOptions.m_buttonShape.qqfea;
				if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlio)
				{
					if (scrollBar.qqffy == ScrollBarBase.rutsu.dabtt)
					{
						scrollBar.m_buttonOptions.m_buttonShape.qqfdz = color2;
						scrollBar.m_buttonOptions.m_buttonShape.qqfea = color1;
					}
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.qqfga, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat((float)barX + barWidth / 2f, (float)upperButtonY + buttonHeight / 2f) }, ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_buttonShape), false, false);
				scrollBar.m_buttonOptions.m_buttonShape.qqfdz = color1;
				scrollBar.m_buttonOptions.m_buttonShape.qqfea = color2;
				if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlip)
				{
					if (scrollBar.qqffy == ScrollBarBase.rutsu.dabtu)
					{
						scrollBar.m_buttonOptions.m_buttonShape.qqfdz = color2;
						scrollBar.m_buttonOptions.m_buttonShape.qqfea = color1;
					}
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.qqfgb, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat((float)barX + barWidth / 2f, (float)lowerButtonY + buttonHeight / 2f) }, ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_buttonShape), false, false);
				scrollBar.m_buttonOptions.m_buttonShape.qqfdz = color1;
				scrollBar.m_buttonOptions.m_buttonShape.qqfea = color2;
			}

			// The upper symbol is built with its angle turned by 180 degrees and then restored, so
			// the two buttons show opposite orientations. Each symbol moves 1 px right and down
			// under the same qqffz values that swap the button colors.
			if (scrollBar.qqfgc == null || scrollBar.qqfgd == null)
			{
				float symbolAngle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
				int shiftX = 0;
				int shiftY = 0;
				if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlio)
				{
					shiftX = 1;
					shiftY = 1;
				}
				// Bitmap symbols need a texture: one is created when the handle is negative or the
				// engine reports it as disposed.
				if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Arction.WinForms.Charting.Shape.Bitmap)
				{
					if (scrollBar.m_buttonOptions.m_symbol.qqfdx < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.qqfdx))
					{
						scrollBar.m_buttonOptions.m_symbol.qqfdx = m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.qqfdy, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
					}
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.qqfgc, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat((float)barX + barWidth / 2f + shiftX, (float)upperButtonY + buttonHeight / 2f + shiftY) }, ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_symbol), false, false);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = symbolAngle;
				shiftX = 0;
				shiftY = 0;
				if (scrollBar.qqffz == ScrollBarBase.rutsv.hwlip)
				{
					shiftX = 1;
					shiftY = 1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.qqfgd, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat((float)barX + barWidth / 2f + shiftX, (float)lowerButtonY + buttonHeight / 2f + shiftY) }, ExtensionsClass.xcxfr(scrollBar.m_buttonOptions.m_symbol), false, false);
			}
			// && binds tighter than ||, so the thumb counts as pressed when qqffz is hwliq, or
			// when the bar is Selecting with qqffy at dabtv. The swapped colors are restored after
			// the build. The thumb's draw data is built even when showThumb is false, but it is
			// drawn only when showThumb is true.
			if (scrollBar.qqfge == null)
			{
				Arction.RenderingDefinitions.ColorRD thumbColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz;
				Arction.RenderingDefinitions.ColorRD thumbColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea;
				bool pressed = scrollBar.qqffz == ScrollBarBase.rutsv.hwliq || scrollBar.qqfer == UserInteractiveObject.InteractionState.Selecting && scrollBar.qqffy == ScrollBarBase.rutsu.dabtv;
				if (pressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = thumbColor2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = thumbColor1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.qqfge, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat(thumbX + barWidth / 2f, thumbY + thumbHeight / 2) }, ExtensionsClass.xcxfr(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false);
				if (pressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = thumbColor1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = thumbColor2;
				}
			}
			// Drawing order is border, background fill, button shapes, symbols, then thumb, so
			// each later part paints over the earlier ones.
			if (scrollBar.qqffx)
			{
				m_rd.DrawWithDrawData(scrollBar.qqfgf);
			}
			var gradientCenter = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			var barRect = new Arction.RenderingDefinitions.RectangleRD(barX, barY, barWidth, barHeight);
			khrvm(barRect, gradientCenter, scrollBar.m_backgroundFill, false, Arction.RenderingDefinitions.RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.qqfdz, scrollBar.m_border.qqfea, false);
			bool ovalButtons = false;
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				ovalButtons = true;
			}

			// Button shapes are anti-aliased only for the Oval style. Symbols are always
			// anti-aliased, and anti-aliasing is switched off again before the thumb, which
			// enables it only for an oval thumb.
			if (ovalButtons)
			{
				m_rd.EnableAntiAlias(true);
			}
			m_rd.DrawWithDrawData(scrollBar.qqfga);
			m_rd.DrawWithDrawData(scrollBar.qqfgb);
			if (!ovalButtons)
			{
				m_rd.EnableAntiAlias(true);
			}
			m_rd.DrawWithDrawData(scrollBar.qqfgc);
			m_rd.DrawWithDrawData(scrollBar.qqfgd);
			m_rd.EnableAntiAlias(false);
			if (showThumb)
			{
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.EnableAntiAlias(true);
				}
				m_rd.DrawWithDrawData(scrollBar.qqfge);
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.EnableAntiAlias(false);
				}
			}

			// Restoring the saved clip keeps the wider clip set above from leaking into later
			// drawing.
			m_rd.SetClipRect(oldClip);
		}

		#region Events

		/// <summary>
		/// Notifications that arrive while the chart is disposing or already disposed are dropped;
		/// otherwise khriz runs.
		/// </summary>
		internal void khrnp(object source)
		{
			if (m_bDisposing || m_bDisposed)
			{
				return;
			}

			khriz();
		}

		/// <summary>
		/// Returns dsvce, which khrns sets after a message reaches the handler and khrnr clears
		/// when no handler is attached.
		/// </summary>
		internal bool khrnq()
		{
			return dsvce;
		}

		/// <summary>
		/// Central message entry. With a handler (dsvdh), the message is delivered through khrns.
		/// Without one, the message is stored in the dsvby..dsvcd fields, and any severity of Error
		/// or above forces a throw. A ChartException then follows for Critical severity, for
		/// throw0, or when ThrowOnError is set and the severity is above Warning, even if a handler
		/// has already received the message.
		/// </summary>
		internal void khrnr(MessageSeverity severityCode, MessageType messageType, object source, string details, string stackTrace, bool throw0, System.Exception internalErr = null)
		{
			string title = String.Format(eexkz.snhnm(46635), messageType, severityCode, details, (source != null ? source.GetType().Name : eexkz.snhnm(46472)), stackTrace);
			if (dsvdh != null)
			{
				khrns(severityCode, messageType, SharedExtensions.ToString(messageType), details, stackTrace, this, source, DateTime.Now, internalErr);
			}
			else
			{
				dsvby = severityCode;
				dsvbz = messageType;
				dsvca = source;
				dsvcb = details;
				dsvcc = stackTrace;
				dsvcd = DateTime.Now;
				dsvce = false;
				if (severityCode >= MessageSeverity.Error)
				{
					throw0 = true;
				}
			}
			if ((m_chartOptions != null && m_chartOptions.m_bThrowOnError && severityCode > MessageSeverity.Warning) || throw0 || severityCode == MessageSeverity.Critical)
			{
				ChartMessageInfo messageInfo = new ChartMessageInfo();
				messageInfo.MessageSeverity = severityCode;
				messageInfo.MessageType = messageType;
				messageInfo.Description = SharedExtensions.ToString(messageType);
				messageInfo.Details = details;
				messageInfo.Chart = this;
				messageInfo.Source = source;
				messageInfo.TimeStamp = DateTime.Now;
				messageInfo.StackTrace = stackTrace;
				messageInfo.InternalError = internalErr;
				throw new ChartException(this, messageInfo, true);
			}
		}

		/// <summary>
		/// Returns silently without a handler or chart options. A None severity is raised to
		/// Warning with extra text added to the details. Messages below the configured minimum
		/// level are dropped, except Critical ones. dsvce is set only after the handler returns
		/// normally.
		/// </summary>
		private void khrns(MessageSeverity severity, MessageType messageType, string description, string details, string stackTrace, LightningChart chart, object source, DateTime timeStamp, System.Exception internalError = null)
		{
			if (dsvdh == null || m_chartOptions == null)
			{
				return;
			}
			if (severity == MessageSeverity.None)
			{
				severity = MessageSeverity.Warning;
				details += eexkz.snhnm(46477);
			}

			if (severity < m_chartOptions.m_eChartMessageMinimumLevel && severity != MessageSeverity.Critical)
			{
				return;
			}

			ChartMessageInfo messageInfo = new ChartMessageInfo();
			messageInfo.MessageSeverity = severity;
			messageInfo.MessageType = messageType;
			messageInfo.Description = description;
			messageInfo.Details = details;
			messageInfo.Chart = chart;
			messageInfo.Source = source;
			messageInfo.StackTrace = stackTrace;
			messageInfo.TimeStamp = timeStamp;
			messageInfo.InternalError = internalError;

			dsvdh(messageInfo);

			dsvce = true;
		}

		#endregion

		#region Automatic updating

		/// <summary>
		/// Forwards to the interface implementation so that internal callers and child nodes share
		/// one dispatch path.
		/// </summary>
		private void khrnt(object source, object info, uint updateType, string memberName)
		{
			((IChartNodeInt)this).xvryd(source, info, updateType, memberName);
		}

		/// <summary>
		/// At most one kind-specific branch runs, chosen by source or info. The updateType bits are
		/// then checked independently: 1 runs khrla, 1024 runs khrnm(false), 512 refreshes every
		/// scroll bar, and 32768 suppresses the final refresh. For example, 513 sent from a
		/// HorizontalScrollBar calls idjgi on that bar, then khrla, then idjgi on all bars, then
		/// khrnp if the condition allows.
		/// </summary>
		void IChartNodeInt.xvryd(object source, object info, uint updateType, string memberName)
		{
			// This is true when dsuyx is 0, or when ChartTools.wxpnm reports true for
			// m_effectControllerTimer.
			bool bHasEffectController = (dsuyx == 0 || (dsuyx != 0 && ChartTools.wxpnm(m_effectControllerTimer)));

			if (source is Arction.WinForms.Charting.Titles.ChartTitle)
			{
				khriu();
				if (m_chartType == ActiveView.ViewXY)
				{
					khrkz();
				}
			}
			else
			{
				// A background fill change copies its color into the device clear color and the
				// control's BackColor before the font check runs.
				if (info == m_fillBackground)
				{
					m_iColorRenderDeviceClear = m_fillBackground.qqfef.ToArgb();
					base.BackColor = ExtensionsClass.ToWinFormsColor(m_fillBackground.qqfef);
					HighqualityFontConflictCheck();
				}
				else
				{
					if (info is Arction.WinForms.Charting.Axes.AxisX)
					{
						// For an X axis, only bit 2 triggers khriu.
						if ((updateType & 2u) == 2u)
						{
							khriu();
						}
					}
					else
					{
						if (source is HorizontalScrollBar)
						{
							if ((updateType & 512u) == 512u)
							{
								((HorizontalScrollBar)source).idjgi();
							}
						}
						else
						{
							if (source is VerticalScrollBar && (updateType & 512u) == 512u)
							{
								((VerticalScrollBar)source).idjgi();
							}
						}
					}
				}
			}
			if ((updateType & 1u) == 1u)
			{
				khrla();
			}
			if ((updateType & 1024u) == 1024u)
			{
				khrnm(false);
			}
			if ((updateType & 512u) == 512u)
			{
				khrnv();
			}
			if (info is AutoLabelLocator)
			{
				((Arction.WinForms.Charting.Views.ViewXY.ViewXY)m_viewXY).m_autoLabelLocator.sqpux();
			}
			// Bit 32768 skips khrnp; otherwise khrnp needs the effect-controller condition or
			// dsvbj.
			if ((updateType & 32768u) != 32768u)
			{
				if (bHasEffectController || dsvbj)
				{
					khrnp(source);
				}
			}
		}

		/// <summary>
		/// The chart is the root of the node chain: Chart and Parent both return the chart itself,
		/// and ylogk always returns false.
		/// </summary>
		bool IChartNodeInt.ylogk(IChartNodeInt node)
		{
			return false;
		}

		LightningChart IChartNodeInt.Chart
		{
			get { return this; }
		}

		IChartNodeInt IChartNodeInt.Parent
		{
			get { return this; }
		}

		/// <summary>
		/// This serialization hook does nothing.
		/// </summary>
		[OnSerializing]
		private void OnSerializingChart(System.Runtime.Serialization.StreamingContext context)
		{
		}

		#endregion

		/// <summary>
		/// Calls idjgi on every horizontal bar and then on every vertical bar; a null list is
		/// skipped.
		/// </summary>
		private void khrnv()
		{
			if (m_listHorizontalScrollBars != null)
			{
				foreach (var bar in m_listHorizontalScrollBars)
				{
					bar.idjgi();
				}
			}
			if (m_listVerticalScrollBars != null)
			{
				foreach (var bar in m_listVerticalScrollBars)
				{
					bar.idjgi();
				}
			}
		}

		/// <summary>
		/// Calls laajj on the background fill and on dsuyt, dsuyu and dsuyv, skipping any that are
		/// null.
		/// </summary>
		private void khrnw()
		{
			if (m_fillBackground != null)
			{
				m_fillBackground.laajj();
			}
			if (dsuyt != null)
			{
				dsuyt.laajj();
			}
			if (dsuyu != null)
			{
				dsuyu.laajj();
			}
			if (dsuyv != null)
			{
				dsuyv.laajj();
			}
		}

		/// <summary>
		/// Builds the ordered engine attempts for khrnz. jtygb selects the engine kind (kmquv
		/// creates RenderingEngine9 and kmquu creates RenderingEngine11 in khroa), and jtygc
		/// chooses a hardware or software device. When khrpn returns true, hardware entries are
		/// left out. AutoPreferD9 gives 9 hardware, 11 hardware, 11 software, 9 software. Auto and
		/// AutoPreferD11 give 11 hardware, 9 hardware, 11 software, 9 software.
		/// </summary>
		private static List<onyao> khrnx(RendererDeviceType deviceType)
		{
			bool hardwareUnavailable = khrpn();
			var candidates = new List<onyao>();
			switch (deviceType)
			{
				case RendererDeviceType.AutoPreferD9:
					{
						if (!hardwareUnavailable)
						{
							candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = true });
							candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = true });
						}
						candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = false });
						candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = false });
					}
					break;
				case RendererDeviceType.Auto:
				case RendererDeviceType.AutoPreferD11:
					{
						if (!hardwareUnavailable)
						{
							candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = true });
							candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = true });
						}
						candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = false });
						candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = false });
					}
					break;
				// Hardware-only types give one entry, or an empty list when khrpn returns true;
				// khrnz then creates no engine and reports failure.
				case RendererDeviceType.HardwareOnlyD11:
					{
						if (!hardwareUnavailable)
						{
							candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = true });
						}
					}
					break;
				case RendererDeviceType.HardwareOnlyD9:
					{
						if (!hardwareUnavailable)
						{
							candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = true });
						}
					}
					break;
				case RendererDeviceType.SoftwareOnlyD9:
					{
						candidates.Add(new onyao() { jtygb = onyal.kmquv, jtygc = false });
					}
					break;
				case RendererDeviceType.SoftwareOnlyD11:
					{
						candidates.Add(new onyao() { jtygb = onyal.kmquu, jtygc = false });
					}
					break;
				// None gives an empty list; any value not listed throws ArgumentException.
				case RendererDeviceType.None:
					break;
				default:
					{
						throw new ArgumentException(eexkz.snhnm(46397));
					}
			}
			return candidates;
		}

		/// <summary>
		/// Returns the managed thread id of the calling thread.
		/// </summary>
		private int khrny()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		#region Rendering engine

		/// <summary>
		/// Does nothing without render options. Otherwise it stops timer dsuzx, resets dsvdk and
		/// sets dsuxy before any engine work.
		/// </summary>
		internal void khrnz()
		{
			if (m_renderOptions == null)
			{
				return;
			}

			if (dsuzx != null)
			{
				dsuzx.Stop();
			}

			dsvdk = 0;

			dsuxy = true;

			try
			{
				if (m_fillBackground != null && m_fillBackground.m_bitmapFill != null)
				{
					m_fillBackground.m_bitmapFill.skukk();
				}

				khrnd(true);

				// Under lock dsvbf, state poogu ends the call through khrlc without creating an
				// engine.
				lock (dsvbf)
				{
					if (dsvbe == onyam.poogu)
					{
						khrlc();
						return;
					}
				}
				// dsvdf is replaced for every attempt round and collects one EngineInitResult per
				// candidate tried. previousDeviceType lets the end of the method detect a change
				// of device type.
				dsvdf = new List<EngineInitResult>();

				RendererDeviceType deviceType = m_renderOptions.m_deviceType;
				RendererDeviceType previousDeviceType = dsvci;
				List<onyao> candidates = khrnx(deviceType);

				dsvcg = false;

				khrjn();
				khrmo();

				// When the screen-saver query succeeds and reports a screen saver running, a
				// warning is raised and the call ends through khrlc without trying any candidate.
				int screenSaverRunning = 0;
				if (khrhe(SPI_GETSCREENSAVERRUNNING, 0, ref screenSaverRunning, 0) != 0 && screenSaverRunning != 0)
				{
					khrnr(MessageSeverity.Warning, MessageType.RenderDeviceIsLost, null, eexkz.snhnm(46420), "", false);
					khrlc();
					return;
				}

				var initialized = false;


				// Candidates are tried in list order. The first to initialize becomes m_rd and its
				// type and the value of cdrhs are stored. A failed engine is disposed. Each result
				// keeps both the thrown exceptions and the ones the engine reports itself, plus
				// its warnings.
				foreach (var candidate in candidates)
				{
					var engine = khroa(candidate.jtygb);

					List<Exception> exceptions = new List<Exception>();
					List<EngineWarning> warnings = new List<EngineWarning>();
					try
					{
						Arction.RenderingDefinitions.EngineInitSettings settings = khrpq();
						settings.deviceType = candidate.jtygc ? Arction.RenderingDefinitions.DeviceType.Hardware : Arction.RenderingDefinitions.DeviceType.SoftWare;
						initialized = engine.Initialize(this, settings);
						m_renderOptions.juowm(engine.AntiAliasFactor());
						// QLAA is enabled only when the engine supports it and the line
						// anti-aliasing type for the current view (2D or 3D) is QLAA.
						if (initialized && engine.IsQLAASupported)
						{
							engine.QLAA = (dsuxw is Arction.WinForms.Charting.Views.View2D ? m_renderOptions.m_LineAAType2D : m_renderOptions.m_LineAAType3D) == LineAntiAliasingType.QLAA;
						}
					}
					catch (Exception eu)
					{
						exceptions.Add(eu);
						initialized = false;
					}

					if (engine != null)
					{
						exceptions.AddRange(engine.GetInitException());
						warnings.AddRange(ExtensionsClass.xcxfg(engine.GetInitWarnings()));
					}

					dsvdf.Add(new EngineInitResult(candidate.oeyoi(), initialized, exceptions, warnings));

					if (initialized)
					{
						dsvci = candidate.oeyoi();
						dsvch = candidate.cdrhs;

						dsvbl = onyan.uodud;
						dsvcl = engine.MaxAntiAliasLevel();
						m_rd = engine;
						break;
					}
					else
					{
						if (engine != null)
						{
							engine.Dispose();
						}
						engine = null;
					}

				}

				candidates.Clear();
				candidates = null;

				var failed = false;

				// Every candidate failed even though a device was requested. The scan follows each
				// exception's inner chain. hasOtherError stays false only when every chain holds
				// an EngineException with the FeatureNumberNoDebugOrDesignerLimitation type or a
				// SharpDXException with the listed result code. The first chain with neither ends
				// the scan as true, and with no exceptions at all it also stays true.
				if (m_rd == null && deviceType != RendererDeviceType.None)
				{
					var hasOtherError = true;
					foreach (var result in dsvdf)
					{
						foreach (var exceptionItem in result.Exceptions)
						{
							var inner = exceptionItem;
							hasOtherError = false;
							while (true)
							{
								if (inner is Arction.RenderingEngine.EngineException && (((Arction.RenderingEngine.EngineException)inner).MessageType == (Arction.RenderingDefinitions.EngineMessageType)FeatureNumberNoDebugOrDesignerLimitation) || (inner is SharpDX.SharpDXException && ((SharpDX.SharpDXException)inner).ResultCode == (SharpDX.Result)2147942414))
								{
									hasOtherError = false;
									break;
								}
								else if (inner.InnerException != null)
								{
									inner = inner.InnerException;
									continue;
								}
								else
								{
									hasOtherError = true;
									break;
								}
							}
							if (hasOtherError)
							{
								break;
							}
						}
						if (hasOtherError)
						{
							break;
						}
					}
					// Creation failure is always reported; MemoryAllocationError is added only
					// when every recorded exception matched. khrnr can throw here, and the catch
					// below receives that exception. dsuxp counts consecutive failures and is
					// reset to 0 after a full success.
					khrnr(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, null, eexkz.snhnm(46235), "", false);
					if (!hasOtherError)
					{
						khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, null, eexkz.snhnm(46080), "", false);
					}
					dsvch = -1;
					++dsuxp;
					failed = true;
				}

				khriq(null);

				// The handler is attached before ReEmitInitTimeWarnings, so the warnings collected
				// during initialization reach khrid.
				if (m_rd != null)
				{
					m_rd.EngineMessage += new Arction.RenderingEngine.RenderingEngineBase.EngineMessageHandler(khrid);

					m_rd.ReEmitInitTimeWarnings();

					dsvbl = onyan.uodud;
				}
				else
				{
					dsvch = 0;
					dsvci = RendererDeviceType.None;
				}
				// The device-changed event (dsvdi) fires with the current info, followed by khrlk,
				// when an engine exists or the device type differs from before this call.
				if (m_rd != null || dsvci != previousDeviceType)
				{
					if (dsvdi != null)
					{
						var rdi = GetRenderDeviceInfo();
						dsvdi(dsvci, rdi, this, DateTime.Now);
					}
					khrlk();
				}

				if (dsuxw is Arction.WinForms.Charting.Views.View2D)
				{
					((Arction.WinForms.Charting.Views.View2D)dsuxw).m_bLastRenderGDI = false;
				}


				if (failed)
				{
					khrlc();
					return;
				}

				// Unless dsvbr is 1, khrng runs while dsvco, guarded by dsvbf, is raised by one.
				if (dsvbr != 1)
				{
					lock (dsvbf)
					{
						++dsvco;
					}
					khrng();
					lock (dsvbf)
					{
						--dsvco;
					}
				}
				dsuxp = 0;
			}
			catch (Exception ex)
			{
				khrnd(true);
				khrnr(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, eexkz.snhnm(46235), "", false, ex);
				GetLastEngineInitResults();
				++dsuxp;
				khrlc();
			}
			// dsvbk records whether the chart has no engine after this attempt.
			dsvbk = m_rd == null;
		}

		/// <summary>
		/// Only creates the engine object; Initialize is called by khrnz. The font check runs
		/// before a RenderingEngine11 is created, and an unknown kind throws
		/// NotImplementedException.
		/// </summary>
		private Arction.RenderingEngine.IRenderingEngine khroa(onyal engineKind)
		{
			if (engineKind == onyal.kmquv)
			{
				return new Arction.RenderingEngine9.RenderingEngine9();
			}
			if (engineKind == onyal.kmquu)
			{
				HighqualityFontConflictCheck();

				return new Arction.RenderingEngine11.RenderingEngine11();
			}
			throw new NotImplementedException(eexkz.snhnm(47952));
		}

		/// <summary>
		/// Calling this can start the engine, because khrnz runs whenever m_rd is null. Device
		/// fields are copied only when dsvbl is uodud or uodue; the chart-level type, anti-alias
		/// level and DPI fields are always filled.
		/// </summary>
		public RenderDeviceInfo GetRenderDeviceInfo()
		{
			if (m_rd == null)
			{
				khrnz();
			}
			var info = new RenderDeviceInfo();
			if (m_rd != null)
			{
				if (dsvbl == onyan.uodud || dsvbl == onyan.uodue)
				{
					info = khrob();
				}
			}
			info.MaxAntiAliasLevel = dsvcl;
			info.RendererDeviceType = dsvci;
			info.EngineName = ExtensionsClass.ToLongString(dsvci);
			info.EngineNameShort = ExtensionsClass.ToShortString(dsvci);
			info.DpiAware = dsvbq;
			info.DpiXFactor = DpiHelper.DpiXFactor;
			info.DpiYFactor = DpiHelper.DpiYFactor;
			info.DpiX = (int)DpiHelper.jxibi.X;
			info.DpiY = (int)DpiHelper.jxibi.Y;
			return info;
		}

		/// <summary>
		/// Copies the engine's device info field by field into the public RenderDeviceInfo type;
		/// m_rd must be non-null.
		/// </summary>
		private RenderDeviceInfo khrob()
		{
			var info = m_rd.GetRenderDeviceInfo();
			return new RenderDeviceInfo()
			{
				AntiAliasingSupported = info.AntiAliasingSupported,
				Created = info.Created,
				Description = info.Description,
				FastVertexFormat = info.FastVertexFormat,
				HardwareVertexProcessing = info.HardwareVertexProcessing,
				IndexBufferMaxSize = info.IndexBufferMaxSize,
				IndexBuffers32Bit = info.IndexBuffers32Bit,
				PureDevice = info.PureDevice,
				ShaderModel3 = info.ShaderModel3,
				TextureMaxHeight = info.TextureMaxHeight,
				TextureMaxWidth = info.TextureMaxWidth,
				TexturesSizesNonPowerOf2 = info.TexturesSizesNonPowerOf2,
				VendorID = info.VendorID,
				RenderDeviceFeatureLevel = info.RenderDeviceFeatureLevel,
				D2Dv11Supported = info.D2Dv11Supported,
				D3DImageUsed = info.D3DImageUsed,
				Memory = info.Memory,
				AllGPUs = info.AllGPUs,
				ActiveObjects = info.ActiveObjects
			};
		}

		#endregion

		/// <summary>
		/// khrod runs once deserialization has completed.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedChart(System.Runtime.Serialization.StreamingContext context)
		{
			khrod();
		}
	}
}
