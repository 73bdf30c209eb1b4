/*
 * Runs one full XY-view pass of the chart control through the render context it is given. khrze
 * checks that the view and its axes exist, fixes margins and graph bounds, and prepares the shared
 * dsvhe wrapper. It then handles the map, grids and marker flags, and calls khrzf for each X axis
 * twice: first for full content, then for annotations only. khrzf splits a sweeping axis into one
 * or two rectangles and hands each rectangle's segment list to khrzh or khrzg, which call khrzi or
 * draw annotations per segment. Margins in dsvge/dsvgg and m_viewXY are overwritten per segment
 * and restored after each loop, so these helpers depend on that save-and-restore order.
 */
using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Arction.LicenseModule;
using Arction.RenderingDefinitions;
using System.Linq;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.Versioning;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, Arction.RenderingEngine.Internal.IChartNode, IChartNodeInt
	{
		/// <summary>
		/// The early returns before the try block skip the khrzk call in finally; every return
		/// inside the try still reaches it.
		/// </summary>
		private void khrze(eexks renderContext)
		{
			if (m_viewXY == null)
			{
				return;
			}

			m_viewXY.ylogk(this);

			// Both axis lists need at least one entry, because later steps index m_listXAxes[0]
			// and loop over both lists.
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
			{
				return;
			}

			ChartUpdateTypes _renderUpdateType;
			khrmc(out _renderUpdateType);

			if (m_renderOptions != null)
			{
				m_renderOptions.UpdateType = _renderUpdateType;
			}


			khriu();


			// The mode in effect before this pass is kept so that finally can hand it back to
			// khrzk whatever path ends the pass.
			eexem _updateModeOld = dsuyn;
			try
			{
				// dsvhe wraps the caller's render context together with this chart, and every
				// helper below goes through this field, so it must be set before any of them run.
				dsvhe = new eexkw(renderContext, this);

				khriq(dsvhe);

				dsuyn = renderContext.fvyjy;

				if (m_viewXY.m_autoLabelLocator != null)
				{
					m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
				}

				dsvhe.avlbo = false;

				dsvhi = RectangleRD.Empty;


				khrzn();


				if (m_title != null && m_title.m_bVisible && !m_title.qqffk && m_title.qqfto < 0)
				{
					m_title.qqfto = Arction.WinForms.Charting.Axes.AxisBase.mdksy(m_title.m_strTitleText, m_title.qqfeg, m_title.m_dAngle, dsvcm).Height;
				}

				// Each margin is copied into a local and into the view's working field;
				// per-segment drawing later overwrites the working fields, and these locals feed
				// the layout call khrtt.
				int _iMarginLeft = m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
				int _iMarginRight = m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
				int _iMarginTop = m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
				int _iMarginBottom = m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;

				// Both calls get the width between the current margins, e.g. dsuza 800, dsvge 50
				// and dsvgg 30 give 720.
				m_viewXY.lfmzn((dsuza - dsvge) - dsvgg, dsvcm);
				m_viewXY.lfmzo((dsuza - dsvge) - dsvgg, dsvcm);

				dsvec.fqrfs(m_viewXY, dsvcm, dsuza, dsuyz, 5, dsvbr);

				m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();


				// lfmzk returns an index; any value of zero or more aborts the pass with
				// InvalidSegmentForYAxis and that index added to the message, while a negative
				// value lets the pass go on.
				int _iYAxisIndex = m_viewXY.lfmzk();

				if (_iYAxisIndex >= 0)
				{
					throw new ChartException(this, MessageType.InvalidSegmentForYAxis, eexkz.snhnm(44225) + _iYAxisIndex, false);
				}

				// Layered is kept whenever no axis layout object exists.
				YAxesLayout _yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					_yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}

				m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();

				khrtt((dsvgq), (dsvgw), _iMarginLeft, _iMarginRight, _iMarginTop, _iMarginBottom, _yAxesLayout);

				dsuye = true;
				// In ovuwk mode both graphics objects are shifted by dsuzs (avlbf gets both
				// offsets truncated to int, avlbe only Y). In any other mode, dsvhi (empty at this
				// point) goes to oawks, the device is cleared with m_iColorRenderDeviceClear and
				// both transforms are reset.
				if (dsuyn == eexem.ovuwk)
				{
					if (dsvhe.avlbe != null)
					{
						dsvhe.avlbe.TranslateTransform(dsuzs.X, (float)(int)dsuzs.Y);
					}
					if (dsvhe.avlbf != null)
					{
						dsvhe.avlbf.upjhv((float)(int)dsuzs.X, (float)(int)dsuzs.Y);
					}
				}
				else
				{
					dsvhe.oawks(dsvhi);
					dsvhe.oawkm(m_iColorRenderDeviceClear);
					if (dsvhe.avlbe != null)
					{
						dsvhe.avlbe.ResetTransform();
					}

					if (dsvhe.avlbf != null)
					{
						dsvhe.avlbf.upjhr();
					}
				}

				if (m_viewXY.m_listYAxes != null)
				{
					// Per-pass Y axis state is reset, and the qqgvo tick data is dropped only when
					// custom ticks are off, so custom ticks survive between passes.
					foreach (Arction.WinForms.Charting.Axes.AxisY _axisY in m_viewXY.m_listYAxes ?? eexec<Arction.WinForms.Charting.Axes.AxisY>.nrgys)
					{
						_axisY.qqgvl = false;
						_axisY.qqgql = -1;
						if (!_axisY.m_bCustomTicksEnabled)
						{
							_axisY.qqgvo = null;
						}
					}
				}

				m_viewXY.lfmzo((dsuza - dsvge) - dsvgg, dsvcm);
				m_viewXY.lfmzm();

				m_viewXY.qqflk = m_viewXY.pjlfd();


				// The previous dsvhg and dsvhh are disposed before they are replaced, so at most
				// one of each is held; dsvhg is built from the graph bounds, dsvhh from the whole
				// control size dsuza by dsuyz.
				if (dsvhg != null)
				{
					dsvhg.Dispose();
					dsvhg = null;
				}
				dsvhg = dsvhe.oawko(m_viewXY.qqflk, 0.0, ColorRD.White, ColorRD.White, 0.0);

				if (dsvhh != null)
				{
					dsvhh.Dispose();
					dsvhh = null;
				}
				dsvhh = dsvhe.oawko(new RectangleRD(0f, 0f, (float)dsuza, (float)dsuyz), 0.0, ColorRD.White, ColorRD.White, 0.0);

				// A graph area with no width or height ends the pass here. An information message
				// is raised only when margins are not auto-adjusted and the control is larger than
				// 1 by 1 pixel.
				if (m_viewXY.qqflk.Width <= 0 || m_viewXY.qqflk.Height <= 0)
				{
					if (_featureNumbers[1] > 0)
					{
						khsby();
					}

					m_viewXY.qqflk = m_viewXY.pjlfd();
					if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < dsuza && 1 < dsuyz)
					{
						khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, eexkz.snhnm(44272), "", false, null);
					}


					khrts();
					return;
				}
				else
				{
					//get segment bounds
					m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();
					// The axis counts of this round are stored, with zero for a missing list.
					m_viewXY.m_iPreviousTimerRoundYAxisCount = ((m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count);
					m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count;

					m_viewXY.qqfll.X = m_viewXY.qqflk.X;
					m_viewXY.qqfll.Y = m_viewXY.qqflk.Y;
					m_viewXY.qqfll.Width = m_viewXY.qqflk.Width;
					m_viewXY.qqfll.Height = m_viewXY.qqflk.Height;
				}


				// The local holds the array reference as it is before khsbv runs, and the later
				// feature checks read it.
				byte[] _arrFeatureCounts = _featureNumbers;


				khsbv();


				// When neither feature count is positive, khrzk runs with true here, and the
				// finally block then runs it again with false.
				if (_arrFeatureCounts[1] <= 0 && _arrFeatureCounts[2] <= 0)
				{
					khrzk(_updateModeOld, true);
					khrts();
					return;
				}

				khsbu();

				// The untouched bounds are kept so that ovuwk mode can restore them after drawing.
				RectangleRD _rectFGraphBounds = m_viewXY.qqflk;

				if (dsuxw.m_tbMarginBorder.qtbme())
				{
					khsbt();
				}

				// qqfll is inset by one pixel on every side, while qqflk only moves its origin,
				// e.g. qqflk (50,20,700,400) becomes qqfll (51,21,698,398) and qqflk
				// (51,21,699,399).
				m_viewXY.qqfll.X = m_viewXY.qqflk.X + 1;
				m_viewXY.qqfll.Y = m_viewXY.qqflk.Y + 1;
				m_viewXY.qqfll.Width = m_viewXY.qqflk.Width - 2;
				m_viewXY.qqfll.Height = m_viewXY.qqflk.Height - 2;

				m_viewXY.qqflk.X = m_viewXY.qqflk.X + 1;
				m_viewXY.qqflk.Y = m_viewXY.qqflk.Y + 1;
				m_viewXY.qqflk.Width = m_viewXY.qqflk.Width - 1;
				m_viewXY.qqflk.Height = m_viewXY.qqflk.Height - 1;

				dsvhe.oawks(m_viewXY.qqfll);


				// The transform of whichever backend dsvhd.fvyjy selects is saved, because the map
				// block below may change it; it is put back right after that block.
				Matrix _transformMatrix = null;
				if (dsvhd.fvyjy == eexem.ovuwo)
				{
					_transformMatrix = dsvhe.avlbf.ogjpa;
				}
				else
				{
					_transformMatrix = dsvhe.avlbe.Transform;
				}

				if (khrui())
				{
					khrts();
					return;
				}


				bool _bHasAnyValues = false;

				// mhwqh gets the control size and all four margins for each X axis, and the pass
				// goes on only if at least one axis has a non-empty qqgto.olkpl list.
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (Arction.WinForms.Charting.Axes.AxisX _axisX in m_viewXY.m_listXAxes ?? eexec<Arction.WinForms.Charting.Axes.AxisX>.nrgys)
					{
						_axisX.mhwqh(dsuza, dsuyz, dsvge, dsvgf, dsvgg, dsvgh);

						if (_axisX.qqgto.olkpl != null && 0 < _axisX.qqgto.olkpl.Count)
						{
							_bHasAnyValues = true;
						}
					}
				}

				if (!_bHasAnyValues)
				{
					khrts();
					return;
				}


				// This flag turns false only when the map gives an intensity-series layer index of
				// zero or more; khrzw then replaces khrzq, and khrzu runs per axis in the loop
				// below instead of inside khrzi.
				bool _bRenderBackgroundFull = true;

				if (m_viewXY.m_map != null && _featureNumbers[2] > 0)
				{
					khruq();
					dsvfk = true;

					khrur();

					khrzo(false);


					if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
					{
						khrzq();
					}
					else
					{
						_bRenderBackgroundFull = false;
						khrzw(true);
					}


					khrzo(true);

					khrzp();

					dsvfk = true;
				}


				if (dsvhd.fvyjy == eexem.ovuwo)
				{
					dsvhe.avlbf.ogjpa = _transformMatrix;
				}
				else
				{
					dsvhe.avlbe.Transform = _transformMatrix;
				}


				dsvhe.oawks(m_viewXY.qqfll);


				if (m_viewXY.m_listXAxes != null)
				{
					// For triggering axes with a visible static major grid, the minor grid (if
					// visible) and the major grid are drawn here only when marked behind; the ones
					// in front are drawn after each axis's content in the loop further down.
					foreach (Arction.WinForms.Charting.Axes.AxisX _axis in m_viewXY.m_listXAxes ?? eexec<Arction.WinForms.Charting.Axes.AxisX>.nrgys)
					{
						if (_axis.m_enumScrollMode == XAxisScrollMode.Triggering)
						{
							if (_axis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
							{
								if (_axis.m_triggering.m_staticXGridMinorOptions.m_bVisible && _axis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
								{
									khsbs(_axis);
								}
								if (_axis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
								{
									khsbr(_axis);
								}
							}
						}

						if (!_bRenderBackgroundFull && _featureNumbers[2] > 0)
						{
							khrzu(_axis);
						}
					}
				}

				// A single sweeping X axis is enough to make this false, which skips khrzj in the
				// behind-series grid step and makes khrzi call khsbb.
				bool _bNoSweeping = true;

				int iXAxesCount = m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count;

				for (int k = 0; k < iXAxesCount; k++)
				{
					if (m_viewXY.m_listXAxes[k].m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						_bNoSweeping = false;
						break;
					}
				}

				// Grid order decides whether khrzj and khsbl run before the per-axis content or
				// after it; in front-of-series mode khrzj runs even when an axis is sweeping.
				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
				{
					if (_bNoSweeping)
					{
						khrzj(iXAxesCount);
					}

					khsbl(false, true);
				}


				if (m_viewXY.m_listBands != null)
				{
					foreach (Arction.WinForms.Charting.SeriesXY.Band band in m_viewXY.m_listBands ?? eexec<Arction.WinForms.Charting.SeriesXY.Band>.nrgys)
					{
						band.qqftz = true;
					}
				}

				if (m_viewXY.m_listConstantLineSeries != null)
				{
					foreach (Arction.WinForms.Charting.SeriesXY.ConstantLine cl in m_viewXY.m_listConstantLineSeries ?? eexec<Arction.WinForms.Charting.SeriesXY.ConstantLine>.nrgys)
					{
						cl.qqftz = true;
					}
				}

				khrpr();


				// Height, width and both margins of this pass are recorded in dsuzb through dsuze.
				dsuzb = dsuyz;
				dsuzc = dsuza;
				dsuzd = dsvge;
				dsuze = dsvgg;

				// First pass over the X axes draws full content for each; the second pass further
				// down calls khrzf again with annotationsOnly true after overlays and margin
				// borders.
				for (int i = 0; i < iXAxesCount; i++)
				{
					Arction.WinForms.Charting.Axes.AxisX _axisX = m_viewXY.m_listXAxes[i];

					if (_axisX != null)
					{
						_axisX.ylogk(m_viewXY);
					}

					bool _bSweeping = _axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;

					khrzf(_bRenderBackgroundFull, _bNoSweeping, i, _axisX, _bSweeping);

					//Render triggered grids infront of series
					if (_axisX.m_triggering != null && _axisX.m_triggering.m_staticXGridMajorOptions != null && _axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
					{
						if (_axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !_axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
						{
							khsbs(_axisX);
						}

						if (!_axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
						{
							khsbr(_axisX);
						}
					}
				}

				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
				{
					khrzj(iXAxesCount);
					khsbl(false, true);
				}

				khsaa();

				khsbl(true, false);


				// dsvgy is a one-shot flag: it is cleared and egjfy is called on the first dsvgw
				// entries of dsvgu.
				if (dsvgy)
				{
					dsvgy = false;
					for (int l = 0; l < dsvgw; l++)
					{
						dsvgu[l].egjfy();
					}
				}

				dsvhe.oawkr();


				if (dsuyn == eexem.ovuwk)
				{
					m_viewXY.qqflk = _rectFGraphBounds;

					if (dsuxw.m_tbMarginBorder.qtbme())
					{
						khsbt();
					}
				}

				// dsvhi goes to oawks again before the content drawn outside the graph rectangle.
				dsvhe.oawks(dsvhi);

				if (_arrFeatureCounts[1] > 0)
				{
					khrzz();
					khrzx();
				}


				for (int m = 0; m < iXAxesCount; m++)
				{
					Arction.WinForms.Charting.Axes.AxisX _axis = m_viewXY.m_listXAxes[m];

					khrzf(_bRenderBackgroundFull, _bNoSweeping, m, _axis, _axis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
				}


				// FreeDrawData(false) is called on every polygon series once its drawing is done.
				if (m_viewXY.m_listPolygonSeries != null)
				{
					foreach (Arction.WinForms.Charting.SeriesXY.PolygonSeries _p in m_viewXY.m_listPolygonSeries ?? eexec<Arction.WinForms.Charting.SeriesXY.PolygonSeries>.nrgys)
					{
						_p.FreeDrawData(false);
					}
				}

				if (_arrFeatureCounts[1] > 0)
				{
					// fqrfs is called with the same arguments as before layout, after the axes
					// have been drawn.
					dsvec.fqrfs(m_viewXY, dsvcm, dsuza, dsuyz, 5, dsvbr);
					khsby();
					khrzy(m_viewXY);
				}


				// An expired trial ends the pass through khrls when dsvck is set, or through khrlq
				// for an academic license; a disabled license calls khrlo and the pass ends
				// normally.
				LicenseStatus _ls = dsvdg.Status;
				if (_ls == LicenseStatus.ExpiredTrial)
				{
					if (dsvck)
					{
						khrls();
						return;
					}
					if (dsvdg.IsAcademic)
					{
						khrlq();
						return;
					}
				}
				else if (_ls == LicenseStatus.Disabled)
				{
					khrlo();
				}
			}
			finally
			{
				khrzk(_updateModeOld, false);
			}
		}

		/// <summary>
		/// With sweeping false the axis gets one rectangle from khrub and its olkpl segments. With
		/// sweeping true it gets one rectangle (mode 1) or two (mode 2): qqgtj for olkpl as part 0
		/// and qqgtk for olkpm as part 1.
		/// </summary>
		private void khrzf(bool renderBackgroundFull, bool noSweeping, int axisIndex, Arction.WinForms.Charting.Axes.AxisX axis, bool sweeping, bool annotationsOnly = false)
		{
			int _mode = 1;
			if (sweeping)
			{
				double _dBestRange = axis.m_dMaximum - axis.m_dMinimum;
				// The gap is a percentage of the axis range, e.g. minimum 0, maximum 10 and 20
				// percent give a gap of 2, so mode 2 starts once the scroll position passes 8.
				double _dGap = (axis.m_dSweepingGapPercents * _dBestRange) / 100;

				if (axis.m_dScrollPos > axis.m_dMaximum - _dGap)
				{
					_mode = 2;
				}

				if (_mode == 1)
				{
					// Mode 1 uses the whole inset graph rectangle, grown by one pixel on each side
					// when vafbx is true.
					axis.qqgtj = m_viewXY.qqfll;

					if (m_viewXY.m_tbMarginBorder.vafbx())
					{
						axis.qqgtj.X -= 1;
						axis.qqgtj.Y -= 1;
						axis.qqgtj.Width += 2;
						axis.qqgtj.Height += 2;
					}

					int _iSegmentIndex = axis.m_iGridSegmentIndex;
					// A valid grid segment index narrows the rectangle to that segment's top and
					// bottom while keeping qqgtj's left and width; otherwise qqgtj is used as is.
					// The same choice is repeated for every rectangle below.
					if (_iSegmentIndex >= 0 && _iSegmentIndex < m_viewXY.qqflh.SegmentCount)
					{
						RectangleRD _r = new RectangleRD(axis.qqgtj.Left, m_viewXY.qqflh.SegmentTops[_iSegmentIndex], axis.qqgtj.Width, m_viewXY.qqflh.SegmentBottoms[_iSegmentIndex] - m_viewXY.qqflh.SegmentTops[_iSegmentIndex]);
						dsvhe.oawks(_r);
					}
					else
					{
						dsvhe.oawks(axis.qqgtj);
					}

					if (annotationsOnly)
					{
						khrzg(axis, 0, 1, axis.qqgto.olkpl, false, false);
					}
					else
					{
						khrzh(0, 1, renderBackgroundFull, noSweeping, axisIndex, axis, axis.qqgto.olkpl);
					}
					return;
				}

				// Mode 2 puts qqgtj's left edge at the pixel of scroll position minus range plus
				// gap, e.g. scroll 12, range 10 and gap 2 give value 4, and qqgtj reaches one
				// pixel short of the right margin.
				double _dScrollPosValue = axis.m_dScrollPos - _dBestRange + _dGap;
				axis.qqgtj.X = (float)(MathRoutines.RoundToInt(axis.ValueToCoord(_dScrollPosValue, false)));
				axis.qqgtj.Y = m_viewXY.qqfll.Y;
				axis.qqgtj.Height = m_viewXY.qqfll.Height;
				axis.qqgtj.Width = (float)(dsuza - m_viewXY.m_iMarginRight - axis.qqgtj.X - 1);


				// On a reversed axis qqgtj starts at the graph's left and ends one pixel before
				// the same coordinate.
				if (axis.m_bReversed)
				{
					int _iTempX = (int)(m_viewXY.qqfll.X);
					axis.qqgtj.X = (float)_iTempX;
					axis.qqgtj.Width = (float)(MathRoutines.RoundToInt(axis.ValueToCoord(_dScrollPosValue, false)) - _iTempX - 1);
				}



				axis.qqgtj.Y = m_viewXY.qqfll.Y;
				axis.qqgtj.Height = m_viewXY.qqfll.Height;

				if (m_viewXY.m_tbMarginBorder.vafbx())
				{
					axis.qqgtj.Y -= 1;
					axis.qqgtj.Height += 2;
					axis.qqgtj.Width += 1;
				}

				RectangleRD _rectF = m_viewXY.qqfll;

				// Gap in pixels across the plot width, e.g. (800 - 50 - 30) times 20 percent gives
				// 144.
				int _iSweepGap = MathRoutines.RoundToInt((((dsuza - m_viewXY.m_iMarginLeft) - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents) / 100.0);

				if (axis.m_bReversed)
				{
					// Reversed: qqgtk starts at the pixel of scroll position minus range and runs
					// to the graph's right edge, or gets the graph width minus the gap when that
					// pixel minus the gap falls left of the graph.
					int i = MathRoutines.RoundToInt(axis.mhwpr(axis.m_dScrollPos - _dBestRange, false, null));
					axis.qqgtk.X = (float)i;
					if ((i - _iSweepGap) < _rectF.Left)
					{
						axis.qqgtk.Width = (_rectF.Right - _rectF.Left) - _iSweepGap;
					}
					else
					{
						axis.qqgtk.Width = _rectF.Right - i;
					}
				}
				else
				{
					// Not reversed: qqgtk starts at the graph's left and ends at that pixel; its
					// start moves right by however far pixel plus gap passes the right margin.
					int i = MathRoutines.RoundToInt(axis.mhwpr(axis.m_dScrollPos - _dBestRange, false, null));
					axis.qqgtk.X = _rectF.X;
					if ((i + _iSweepGap) > (dsuza - m_viewXY.m_iMarginRight))
					{
						axis.qqgtk.X = axis.qqgtk.X + ((i + _iSweepGap) - (dsuza - m_viewXY.m_iMarginRight));
					}
					axis.qqgtk.Width = i - axis.qqgtk.X;
				}


				axis.qqgtk.Y = _rectF.Y;
				axis.qqgtk.Height = _rectF.Height;

				if (m_viewXY.m_tbMarginBorder.vafbx())
				{
					axis.qqgtk.X -= 1;
					axis.qqgtk.Y -= 1;
					axis.qqgtk.Height += 2;
					axis.qqgtk.Width += 1;
				}


				int _iSegmentIndex2 = axis.m_iGridSegmentIndex;
				if (_iSegmentIndex2 >= 0 && _iSegmentIndex2 < m_viewXY.qqflh.SegmentCount)
				{
					RectangleRD _r = new RectangleRD(axis.qqgtj.Left, m_viewXY.qqflh.SegmentTops[_iSegmentIndex2], axis.qqgtj.Width, m_viewXY.qqflh.SegmentBottoms[_iSegmentIndex2] - m_viewXY.qqflh.SegmentTops[_iSegmentIndex2]);
					dsvhe.oawks(_r);
				}
				else
				{
					dsvhe.oawks(axis.qqgtj);
				}

				// qqgtl is reset before part 0; the segment loops below set it, and qqgtm for part
				// 1, to the current segment index.
				axis.qqgtl = 0;
				// A zero or negative width sends part 0 to annotation drawing with behindAxes
				// true, while annotationsOnly passes false.
				if (annotationsOnly || axis.qqgtj.Width <= 0)
				{
					khrzg(axis, 0, 2, axis.qqgto.olkpl, false, !annotationsOnly);
				}
				else
				{
					khrzh(0, 2, renderBackgroundFull, noSweeping, axisIndex, axis, axis.qqgto.olkpl);
				}

				// After part 0, qqgtj is stretched to the full control height and oawks gets an
				// empty rectangle.
				axis.qqgtj.Y = 0;
				axis.qqgtj.Height = (float)dsuyz;

				dsvhe.oawks(RectangleRD.Empty);


				// Part 1 is drawn only when qqgtk has positive width, so the width test inside
				// only matters together with annotationsOnly.
				if (axis.qqgtk.Width > 0)
				{
					int _iSegmentIndex3 = axis.m_iGridSegmentIndex;
					if (_iSegmentIndex3 >= 0 && _iSegmentIndex3 < m_viewXY.qqflh.SegmentCount)
					{
						RectangleRD _r = new RectangleRD(axis.qqgtk.Left, m_viewXY.qqflh.SegmentTops[_iSegmentIndex3], axis.qqgtk.Width, m_viewXY.qqflh.SegmentBottoms[_iSegmentIndex3] - m_viewXY.qqflh.SegmentTops[_iSegmentIndex3]);
						dsvhe.oawks(_r);
					}
					else
					{
						dsvhe.oawks(axis.qqgtk);
					}

					if (annotationsOnly || axis.qqgtk.Width <= 0)
					{
						khrzg(axis, 1, 2, axis.qqgto.olkpm, false, !annotationsOnly);
					}
					else
					{
						khrzh(1, 2, renderBackgroundFull, noSweeping, axisIndex, axis, axis.qqgto.olkpm);
					}

					axis.qqgtk.Height = (float)dsuyz;
					dsvhe.oawks(RectangleRD.Empty);
				}
			}
			else
			{
				axis.qqgtj = khrub(axis);

				int _iSegmentIndex3 = axis.m_iGridSegmentIndex;
				if (_iSegmentIndex3 >= 0 && _iSegmentIndex3 < m_viewXY.qqflh.SegmentCount)
				{
					RectangleRD _r = new RectangleRD(axis.qqgtj.Left, m_viewXY.qqflh.SegmentTops[_iSegmentIndex3], axis.qqgtj.Width, m_viewXY.qqflh.SegmentBottoms[_iSegmentIndex3] - m_viewXY.qqflh.SegmentTops[_iSegmentIndex3]);
					dsvhe.oawks(_r);
				}
				else
				{
					dsvhe.oawks(axis.qqgtj);
				}


				// Both margin pairs are saved because khrla, khrkz and the segment loops rewrite
				// them; they are restored once this axis is done.
				if (axis.qqgto.olkpl != null && 0 < axis.qqgto.olkpl.Count)
				{
					int oldLeft = dsvge;
					int oldRight = dsvgg;
					int oldMarginLeft = m_viewXY.m_iMarginLeft;
					int oldMarginRight = m_viewXY.m_iMarginRight;

					khrla();
					khrkz();

					if (annotationsOnly)
					{
						khrzg(axis, 0, 1, axis.qqgto.olkpl, false, false);
					}
					else
					{
						khrzh(0, 1, renderBackgroundFull, noSweeping, axisIndex, axis, axis.qqgto.olkpl);
					}



					dsvge = oldLeft;
					dsvgg = oldRight;
					m_viewXY.m_iMarginLeft = oldMarginLeft;
					m_viewXY.m_iMarginRight = oldMarginRight;
				}
			}
		}

		/// <summary>
		/// For each segment the margins are set from its acfol bounds, e.g. dsuza 800 and acfol
		/// from 100 to 400 give left 100 and right 400. Visible annotations whose behind flags
		/// match are drawn against a rectangle built per segment. Margins and the bounds taken from
		/// oawkr are restored at the end.
		/// </summary>
		private void khrzg(Arction.WinForms.Charting.Axes.AxisX axis, int segmentPart, int segmentPartCount, List<eexgc> segments, bool behind, bool behindAxes)
		{
			if (segments != null && 0 < segments.Count)
			{
				int _iMarginLeft = dsvge;
				int _iMarginRight = dsvgg;
				int _iViewMarginLeft = m_viewXY.m_iMarginLeft;
				int _iViewMarginRight = m_viewXY.m_iMarginRight;

				RectangleRD _rectFGraphBounds = dsvhe.oawkr();

				// mhwpo decides whether the rectangle takes the segment's own X and width with
				// qqgtj's Y and height truncated to int, or the whole part rectangle.
				bool _bHorizontalAnnotation = axis.mhwpo(segmentPart);

				for (int i = 0; i < segments.Count; i++)
				{
					eexgc s = segments[i];
					dsvge = m_viewXY.m_iMarginLeft = (int)s.acfol.Left;
					dsvgg = m_viewXY.m_iMarginRight = (int)(dsuza - s.acfol.Right);

					RectangleRD _rectF;

					if (segmentPart == 0)
					{
						axis.qqgtl = i;

						if (_bHorizontalAnnotation)
						{
							_rectF = new RectangleRD((float)(int)s.acfol.X, (float)(int)axis.qqgtj.Y, (float)(int)s.acfol.Width, (float)(int)axis.qqgtj.Height);
						}
						else
						{
							_rectF = axis.qqgtj;
						}
					}
					else
					{
						axis.qqgtm = i;

						if (_bHorizontalAnnotation)
						{
							_rectF = new RectangleRD((float)(int)s.acfol.X, (float)(int)axis.qqgtj.Y, (float)(int)s.acfol.Width, (float)(int)axis.qqgtj.Height);
						}
						else
						{
							_rectF = axis.qqgtk;
						}
					}

					// The segment's own style object is replaced by khrtw's result before the
					// annotations use it.
					s = khrtw(segmentPart, axis, i);

					System.Collections.Generic.IList<Arction.WinForms.Charting.Annotations.AnnotationXY> l = m_viewXY.m_listAnnotations;
					if (l != null)
					{
						foreach (Arction.WinForms.Charting.Annotations.AnnotationXY _ann in l ?? eexec<Arction.WinForms.Charting.Annotations.AnnotationXY>.nrgys)
						{
							if (_ann.m_bVisible)
							{
								if (_ann.m_bBehind == behind && _ann.m_bRenderBehindAxes == behindAxes)
								{
									if (_ann.qqffl != null)
									{
										// An annotation tied to an axis is drawn only on that axis
										// with its range; one tied to none uses the first X axis
										// range and a null style, and is visited again for every
										// axis and segment.
										if (_ann.qqffl == axis)
										{
											khsav(_ann.qqffl.m_dMinimum, _ann.qqffl.m_dMaximum, segmentPart, segmentPartCount, _rectF, _ann, s);
										}
									}
									else
									{
										khsav(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, segmentPart, segmentPartCount, _rectF, _ann, null);
									}
								}
							}
						}
					}
				}

				dsvge = _iMarginLeft;
				dsvgg = _iMarginRight;
				m_viewXY.m_iMarginLeft = _iViewMarginLeft;
				m_viewXY.m_iMarginRight = _iViewMarginRight;

				dsvhe.oawks(_rectFGraphBounds);
			}
		}

		/// <summary>
		/// Mirrors khrzg's margin handling per segment, but calls khrzi with acfog as both minimum
		/// and origin and acfoh as maximum; khrkz, khrla and lfmzm run once before the loop.
		/// </summary>
		private void khrzh(int segmentPart, int segmentPartCount, bool renderBackgroundFull, bool noSweeping, int axisIndex, Arction.WinForms.Charting.Axes.AxisX axis, List<eexgc> segments)
		{
			if (segments != null && 0 < segments.Count)
			{
				int _iMarginLeft = dsvge;
				int _iMarginRight = dsvgg;

				int _iViewMarginLeft = m_viewXY.m_iMarginLeft;
				int _iViewMarginRight = m_viewXY.m_iMarginRight;

				bool _bHorizontalAnnotation = axis.mhwpo(segmentPart);

				khrkz();
				khrla();

				
				m_viewXY.lfmzm();

				for (int i = 0; i < segments.Count; i++)
				{
					eexgc s = segments[i];
					dsvge = m_viewXY.m_iMarginLeft = (int)s.acfol.Left;
					dsvgg = m_viewXY.m_iMarginRight = (int)(dsuza - s.acfol.Right);

					RectangleRD _rectF;

					if (segmentPart == 0)
					{
						axis.qqgtl = i;

						if (_bHorizontalAnnotation)
						{
							_rectF = new RectangleRD((float)(int)s.acfol.X, (float)(int)axis.qqgtj.Y, (float)(int)s.acfol.Width, (float)(int)axis.qqgtj.Height);
						}
						else
						{
							_rectF = axis.qqgtj;
						}
					}
					else
					{
						axis.qqgtm = i;

						if (_bHorizontalAnnotation)
						{
							_rectF = new RectangleRD((float)(int)s.acfol.X, (float)(int)axis.qqgtj.Y, (float)(int)s.acfol.Width, (float)(int)axis.qqgtj.Height);
						}
						else
						{
							_rectF = axis.qqgtk;
						}
					}
					khrzi(segmentPart, segmentPartCount, renderBackgroundFull, noSweeping, axisIndex, s.acfog, s.acfoh, s.acfog, _rectF, axis, i);
				}

				dsvge = _iMarginLeft;
				dsvgg = _iMarginRight;
				m_viewXY.m_iMarginLeft = _iViewMarginLeft;
				m_viewXY.m_iMarginRight = _iViewMarginRight;
			}
		}
		private void khrzi(int segmentPart, int segmentPartCount, bool renderBackgroundFull, bool noSweeping, int axisIndex, double minimum, double maximum, double origin, RectangleRD clipRect, Arction.WinForms.Charting.Axes.AxisX axis, int segmentIndex)
		{
			// Width and margins are saved at entry and written back on both exits, so the view
			// margins match dsvge and dsvgg afterwards.
			int _iGraphWidth = dsuza;

			int _iMarginLeft = dsvge;
			int _iMarginRight = dsvgg;

			bool _bHorizontalAnnotation = axis.mhwpo(segmentPart);


			eexgc _axisAnnotationStyle = khrtw(segmentPart, axis, segmentIndex);

			// Sweep-specific drawing runs only when some X axis sweeps, and oawks gets clipRect
			// again after it.
			if (!noSweeping)
			{
				khsbb(axis, segmentPart, segmentPartCount, minimum, maximum, axisIndex, _axisAnnotationStyle);
				
				dsvhe.oawks(clipRect);
			}

			khrzm(axis, minimum, maximum, segmentPart, segmentPartCount, clipRect, true, true, _axisAnnotationStyle);//Render behind axes = true, Annotation = true

			// A rectangle narrower than one pixel stops after the behind-axes annotations,
			// restoring state as the normal exit does.
			if (clipRect.Width < 1f)
			{
				dsuza = _iGraphWidth;

				dsvge = _iMarginLeft;
				dsvgg = _iMarginRight;

				m_viewXY.m_iMarginLeft = dsvge;
				m_viewXY.m_iMarginRight = dsvgg;
				return;
			}

			khrzm(axis, minimum, maximum, segmentPart, segmentPartCount, clipRect, false, true, _axisAnnotationStyle);//Render behind axes = false, Annotation = true


			if (_featureNumbers[1] > 0)
			{
				dsvhe.oawks(clipRect);

				khsab(axis, minimum, maximum, true, segmentPart);
				
				dsvhe.oawks(clipRect);

				khsbf(axis, eexei.tillm, minimum, maximum, segmentPart, clipRect);

				khrxw(false, axis, eexei.tillm, minimum, maximum, segmentPart, clipRect, segmentIndex);

				khsat(axis, eexei.tillm, segmentPart, clipRect); //render grid lines infront of series but behind axes


				khsbi(axis, minimum, maximum, segmentPart, clipRect, true, _bHorizontalAnnotation);

				// True only when the part is not 1 and the count is not 2, so with counts of 1 or
				// 2 only an unsplit rectangle (part 0 of 1) reaches khsap; the same test guards
				// oawks under renderBackgroundFull.
				if (segmentPart != 1 && segmentPartCount != 2)
				{
					khsap(axis, clipRect, _axisAnnotationStyle);
				}
			}

			dsvhe.oawks(clipRect);

			if (renderBackgroundFull)
			{
				//render tracer behind axes (at least when ellipse axis is used)
				if (_featureNumbers[1] > 0)
				{
					khscx(axis, minimum, maximum, segmentPart, origin, segmentPartCount, _bHorizontalAnnotation);
				}

				if (_featureNumbers[2] > 0)
				{
					khrzu(axis);
				}

				if (segmentPart != 1 && segmentPartCount != 2)
				{
					dsvhe.oawks(clipRect);
				}
			}

			// Everything that depends on the first feature count is layered in order: khsak, khsaf
			// with true, khsag, khsah for three series lists, khrtz, khsaf with false, then grids,
			// text items and front-most annotations.
			if (_featureNumbers[1] > 0)
			{
				khsak(axis, minimum, maximum, segmentPart, origin, segmentPartCount, false);
				khsaf(axis, minimum, maximum, segmentPart, origin, segmentPartCount, true);
				
				khsag(axis, minimum, maximum, segmentPart, origin, segmentPartCount);
				
				khsah(ExtensionsClass.xcxgs(m_viewXY.m_listSampleDataBlockSeries), axis, minimum, maximum, segmentPart, segmentPartCount);
				khsah(ExtensionsClass.xcxgt(m_viewXY.m_listLiteLineSeries), axis, minimum, maximum, segmentPart, segmentPartCount);
				khsah(ExtensionsClass.xcxgu(m_viewXY.m_listLiteFreeformLineSeries), axis, minimum, maximum, segmentPart, segmentPartCount);

				khrtz(axis, minimum, maximum, segmentPart, segmentPartCount, true);


				khsaf(axis, minimum, maximum, segmentPart, origin, segmentPartCount, false);

				khsbi(axis, minimum, maximum, segmentPart, clipRect, false, _bHorizontalAnnotation);

				khsat(axis, eexei.tilln, segmentPart, clipRect); //render grid lines in front of axes and series

				// rd1 keeps clipRect's horizontal span but covers the full control height, and is
				// passed to oawks for khsac and the final khsab call.
				RectangleRD rd1 = new RectangleRD(clipRect.X, 0, clipRect.Width, dsuyz);
				dsvhe.oawks(clipRect);
				khrxw(false, axis, eexei.tilln, minimum, maximum, segmentPart, clipRect, segmentIndex);

				khsbf(axis, eexei.tilln, minimum, maximum, segmentPart, clipRect);

				// Each batched text item in the view's qqfla list goes to khsbh with clipRect.
				foreach (BatchTextDrawItem _batchTextDrawItem in m_viewXY.qqfla)
				{
					khsbh(clipRect, _batchTextDrawItem);
				}

				dsvhe.oawks(rd1);

				khsac(axis, minimum, maximum, segmentPart);

				dsvhe.oawks(rd1);

				khsab(axis, minimum, maximum, false, segmentPart);


				// Annotations not behind axes are drawn last, on top of series and grids.
				khrzm(axis, minimum, maximum, segmentPart, segmentPartCount, clipRect, true, false, _axisAnnotationStyle);
			}

			dsvhe.oawks(RectangleRD.Empty);

			dsuza = _iGraphWidth;

			dsvge = _iMarginLeft;
			dsvgg = _iMarginRight;

			m_viewXY.m_iMarginLeft = dsvge;
			m_viewXY.m_iMarginRight = dsvgg;
		}
	}
}
