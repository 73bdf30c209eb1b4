/*
 * Renders the polar view: series, sectors, event markers and annotations, each tied to a polar
 * axis through its qqffn field. The series and sector methods walk the view's axes in order and
 * draw only the items assigned to the current axis. For each item they blend highlight colours in
 * temporarily, set up stencil clipping where requested, and draw the item's prepared DrawData
 * through m_rd. Colours changed for highlighting are written back after drawing. Titles, marker
 * labels and annotations become BatchTextDrawItem lists drawn with DrawRotatedStringBatch, and
 * each item's qqfqg keeps the previous draw's highlight state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Extensions;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting
{
	#region LightningChart

	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable

	{
		#region DrawPolar methods
		/// <summary>
		/// The series list is fetched once and scanned again for every axis, so each visible series
		/// is drawn once, under the axis its qqffn references, in list order; a series whose qqffn
		/// matches no axis in m_listAxesPolar is not drawn.
		/// </summary>
		private void DrawPolarSeries()
		{
			if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
				return;

			List<SeriesBasePolar> listSeries = m_viewPolar.ebkep();

			// Non-null only when the view's highlighted object is a polar series; its only use is
			// to force the ukhll(0) call below for every series while such a series is
			// highlighted.
			SeriesBasePolar dummyHighlight = null;
			if (m_viewPolar.qqfiv.qftdl is SeriesBasePolar)
			{
				dummyHighlight = (SeriesBasePolar)m_viewPolar.qqfiv.qftdl;
			}

			for (int iaxis = 0; iaxis < m_viewPolar.m_listAxesPolar.Count; iaxis++)
			{
				AxisPolar axis = m_viewPolar.m_listAxesPolar[iaxis];

				for (int iseries = 0; iseries < listSeries.Count; iseries++)
				{
					SeriesBasePolar series = listSeries[iseries];

					if (!series.m_bVisible)
						continue;

					if (series.qqffn != axis)
						continue;

					if (series != null) series.ylogk(m_viewPolar);

					// highlightColor starts as a placeholder and, when highlighted, holds the
					// colour that is blended and later written back; isHighlightLastState records
					// IsHighlighted even when the highlight mode is None.
					bool isHighlightLastState = false;
					ColorRD highlightColor = ColorRD.Violet;
					bool currentHighlightState = series.IsHighlighted();
					ColorRD targetHighlightColor = highlightColor;
					if (currentHighlightState)
					{
						isHighlightLastState = true;
						highlightColor = series.m_lineStyle.qqfef;
						// Blink bumps the shared dsuyx counter once per blinking series drawn and
						// blends toward dsuyf; Simple blends toward the gradient's colour; any
						// other mode clears currentHighlightState, so palette blending and the
						// colour write-back at the end are skipped.
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							this.dsuyx++;
							series.qqfem = true;
							targetHighlightColor = this.dsuyf;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							series.qqfem = true;
							targetHighlightColor = DefaultColors.SimpleHighlightGradient.xcxbf();
						}
						else
						{//no change
							series.qqfem = false;
							targetHighlightColor = highlightColor;
							currentHighlightState = false;
						}

						// Area series save and blend qqgfi instead of the line colour, so the
						// write-back further down targets the same field; a weight of 50 blends
						// the stored colour halfway toward the target.
						if (series is AreaSeriesPolar)
						{
							highlightColor = (series as AreaSeriesPolar).qqgfi;
							if (series.IsHighlighted())
								(series as AreaSeriesPolar).qqgfi = highlightColor.CalculateGradient(targetHighlightColor, 50);
						}
						else
						{
							if (series.IsHighlighted())
								series.m_lineStyle.qqfef = highlightColor.CalculateGradient(targetHighlightColor, 50);
						}
					}
					else
					{
						series.qqfem = false;
					}

					// The non-short-circuit | gives the same result as ||: ukhll(0) runs when the
					// series was highlighted last draw, qqgfg is false, a polar series is
					// highlighted, or this series is highlighted now.
					if ((series.qqfqg || !series.qqgfg || dummyHighlight != null)
						| currentHighlightState)
					{
						series.ukhll(0);
					}

					bool bClipping = (series.ClipInsideGraph || series.CenterClipping == CenterClipping.InnerCircle);

					//Clipping circles
					if (bClipping)
					{
						// nwlhh is called before nwlhk builds the clip ranges; the stencil is
						// cleared first so a previous series' mask does not carry over.
						m_viewPolar.nwlhh();
						DrawData dataClippingRanges = this.ViewPolar.nwlhk(axis, series.ClipInsideGraph, (series.CenterClipping == CenterClipping.InnerCircle));
						m_rd.ClearStencil(this.dsvbm, 0);
						// ClipInsideGraph keeps only pixels inside the clip ranges; otherwise
						// (inner-circle clipping only) the stencil is filled with dsvfu and the
						// ranges are removed, so everything except them is drawn. The stencil is
						// disabled after this series.
						if (series.ClipInsideGraph)
						{
							m_rd.DrawDataAsStencil(dataClippingRanges);
						}
						else
						{
							m_rd.DrawDataAsStencil(dsvfu);
							m_rd.ClearDataFromStencil(dataClippingRanges);
						}
					}

					//Draw data
					m_rd.EnableAntiAlias(true);

					// qqgfc is drawn before any palette effect starts, so it always uses its own
					// vertex colours.
					if (series.qqgfc != null)
						m_rd.DrawWithDrawData(series.qqgfc);

					// A palette is used only when ColorStyle is not None, the palette exists and
					// it has at least one step.
					bool validPalette = series.ColorStyle != ColorStyle.None && series.m_palette != null && series.m_palette.Steps.Count > 0;
					if (validPalette)
					{
						m_rd.SetPrimitiveVerticesPalettedByValue(true);
						series.m_palette.xbpdv();
						// The effect is loaded sized to the step count; mode value 6 selects
						// gradient palettes and 7 any other type. Each step i gets its threshold
						// tpoints[i] and its colour, blended 50% toward the highlight target while
						// highlighted.
						var eLoaded = m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.PaletteBasedData, new int[] { series.m_palette.qqfgx.Count });
						m_rd.CurrentEffectSet(eLoaded);
						m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41576));
						m_rd.CurrentEffectSetValue(eexkz.snhnm(41575), series.m_palette.m_type == PaletteType.Gradient ? 6 : 7);
						float[] tpoints = this.GetPaletteTPoints(series.m_palette);
						m_rd.CurrentEffectSetValue(eexkz.snhnm(41363), series.m_palette.qqfgx.Count);
						for (int i = 0; i < series.m_palette.qqfgx.Count; i++)
						{
							m_rd.CurrentEffectSetValue(eexkz.snhnm(41395) + i.ToString() + eexkz.snhnm(41439), tpoints[i]);
							ColorRD tcolor = series.m_palette.qqfgx[i].qqfef;

							if (currentHighlightState)
								tcolor = tcolor.CalculateGradient(targetHighlightColor, 50);

							m_rd.CurrentEffectSetValue(eexkz.snhnm(41425) + i.ToString() + eexkz.snhnm(41439), tcolor.xcxgq());
						}

						// Changes are committed before Begin and BeginPass; the pass stays open
						// only around the qqgfd draw and is closed before qqgfe, so only qqgfd is
						// palette-coloured.
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
					}

					m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

					double minAmplitude, maxAmplitude;
					// Passing double.MinValue and double.MaxValue requests the amplitude extremes
					// over every angle.
					series.GetMinMaxFromAngleRange(out minAmplitude, out maxAmplitude, double.MinValue, double.MaxValue);
					double xVal, yVal;
					axis.regjs(out xVal, out yVal);

					// Inner-circle clipping skips strokes when the whole series lies past the
					// axis' near end: with a normal axis min amplitude 10, a series whose max is 8
					// is not drawn; a reversed axis compares the series min with the axis max.
					bool strokeDrawAllowed = !(series.CenterClipping == CenterClipping.InnerCircle
					&& !axis.m_bAmplitudeReversed
					&& maxAmplitude < axis.m_dMinAmplitude);
					bool strokeDrawAllowed1 = !(series.CenterClipping == CenterClipping.InnerCircle
												&& axis.m_bAmplitudeReversed
												&& minAmplitude > axis.m_dMaxAmplitude);
					// Center clipping uses a threshold offset from the far end: with qqgsh 20 and
					// yVal -5, 20 / 2 / 5 = 2 is added to m_dMaxAmplitude; reversed axes use the
					// mirrored test set just below.
					bool strokeDrawAllowed2 = !(series.CenterClipping == CenterClipping.Center
												&& !axis.m_bAmplitudeReversed
												&& maxAmplitude < axis.qqgsh / 2 / (-yVal) + axis.m_dMaxAmplitude);
					if (series.CenterClipping == CenterClipping.Center && axis.m_bAmplitudeReversed)
					{
						strokeDrawAllowed2 = !(minAmplitude > (axis.qqgsh / 2) / yVal + axis.m_dMinAmplitude);
					}

					// The combined flag gates qqgfd, qqgfe and the title, but not qqgfc.
					bool strokeDrawAllowed3 = strokeDrawAllowed && strokeDrawAllowed1 && strokeDrawAllowed2;

					if (series.qqgfd != null && strokeDrawAllowed3)
						m_rd.DrawWithDrawData(series.qqgfd);

					if (validPalette)
					{
						m_rd.SetPrimitiveVerticesPalettedByValue(false);
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();
					}

					if (series.qqgfe != null && strokeDrawAllowed3)
					{
						m_rd.DrawWithDrawData(series.qqgfe);
					}

					m_rd.EnableAntiAlias(false);

					//Title
					if (series.m_title.m_bVisible && strokeDrawAllowed3)
					{
						if (series.m_title != null) series.m_title.ylogk(series);
						this.khrtb(axis, series);
					}

					// Writing the saved colour back keeps the blended colour out of the series, so
					// the 50% blend does not compound on the next draw.
					if (currentHighlightState)
					{
						if (series is AreaSeriesPolar)
						{
							(series as AreaSeriesPolar).qqgfi = highlightColor;
						}
						else
						{
							series.m_lineStyle.qqfef = highlightColor;
						}
					}

					if (bClipping)
						m_rd.DisableStencil();

					// Saved for the next draw, where a series highlighted last time triggers
					// ukhll(0) once more after the highlight ends.
					series.qqfqg = isHighlightLastState;

				}
			}
		}

		/// <summary>
		/// Returns one threshold per palette step, each the step's m_dMaxValue in step order, e.g.
		/// steps ending at 0, 50 and 100 give [0, 50, 100]; a null palette gives an empty array.
		/// </summary>
		private float[] GetPaletteTPoints(ValueRangePalette palette)
		{
			if (palette == null)
				return new float[0];

			float[] tpoints = new float[palette.qqfgx.Count];
			for (int d = 0; d < palette.qqfgx.Count; d++)
			{
				tpoints[d] = (float)palette.qqfgx[d].m_dMaxValue;
			}
			return tpoints;
		}

		/// <summary>
		/// Draw polar sectors
		/// drawBehind = front or back sectors true = back/false = front
		/// </summary>
		/// <param name="drawBehind"></param>
		private void DrawPolarSectors(bool drawBehind)
		{
			// Called once for back sectors (true) and once for front sectors (false); a sector
			// draws only in the pass matching m_bIsBehind and only under its own axis.
			if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
				return;

			foreach (var axis in m_viewPolar.m_listAxesPolar)
			{
				if (m_viewPolar.m_listSectors != null)
				{
					foreach (var sector in m_viewPolar.m_listSectors)
					{
						if (sector != null) sector.ylogk(m_viewPolar);
						// A sector without an axis is bound lazily from m_iAssignPolarAxisIndex;
						// an out-of-range index leaves it unbound and it is skipped.
						if (sector.qqffn == null && 0 <= sector.m_iAssignPolarAxisIndex && sector.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count)
						{
							sector.qqffn = m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
						}
						if (sector.qqffn == null || sector.qqffn != axis || !sector.m_bVisible || sector.m_bIsBehind != drawBehind)
						{
							continue;
						}
						bool currentHighlightState = false;
						//Mouse highlight save states
						if (sector.ObjectSelectMode != ObjectSelectMode.None && m_viewPolar.qqfiv.qftdl == null)
						{
							m_viewPolar.qqfiv.qftdl = sector;
						}
						// The shared dsuyu fill receives the highlight colour: Blink blends the
						// fill 50% toward dsuyi, other modes 50% toward white.
						if (sector.IsHighlighted())
						{
							currentHighlightState = true;

							if (sector.m_mouseHighlight == Highlight.Blink)
							{
								sector.qqfem = true;
								this.dsuyu.qqfef = sector.Fill.qqfef.CalculateGradient(this.dsuyi, 50);
							}
							else
							{
								sector.qqfem = true;
								this.dsuyu.qqfef = sector.Fill.qqfef.CalculateGradient(ColorRD.White, 50);
							}
						}
						else
						{
							sector.qqfem = false;
						}

						// kcibk runs when the sector was highlighted last draw, qqfet is set, or
						// it is highlighted now.
						if ((sector.qqfqg || sector.qqfet) | currentHighlightState)
						{
							sector.kcibk();
						}

						//Draw fill.
						if (sector.qqgfq != null)
						{
							// Solid non-bitmap fills are recoloured in the vertex data and drawn
							// directly; recolouring on every draw also restores the normal colour
							// once the highlight ends.
							bool useFillColor = (sector.m_fill.m_enumStyle != RectFillStyle.Bitmap && sector.m_fill.m_enumGradientFillType == GradientFill.Solid);

							m_rd.EnableAntiAlias(true);

							if (useFillColor)
							{
								if (currentHighlightState)
								{
									m_rd.ChangeVerticeColors2D(sector.qqgfq, dsuyu.qqfef.Color);
								}
								else
								{
									m_rd.ChangeVerticeColors2D(sector.qqgfq, sector.m_fill.qqfef.Color);
								}

								m_rd.DrawWithDrawData(sector.qqgfq);
							}
							else
							{
								// Other fills mask the sector shape into the stencil and fill its
								// bounding rectangle qqgfj, truncated to whole pixels, through
								// that mask; a highlighted sector gets a second pass with dsuyu.
								m_rd.ClearStencil(dsvbm, 0);
								m_rd.DrawDataAsStencil(sector.qqgfq);

								var sectorBoundingRect = new RectangleRD(
									(int)sector.qqgfj.X,
									(int)sector.qqgfj.Y,
									(int)sector.qqgfj.Width,
									(int)sector.qqgfj.Height);
								this.khrvl(sector.qqgfj, sector.m_fill, false, sectorBoundingRect);
								if (sector.IsHighlighted())
									this.khrvl(sector.qqgfj, this.dsuyu, false, sectorBoundingRect);

								m_rd.DisableStencil();
							}
						}

						//Draw border.
						if (sector.qqgfr != null)
						{
							m_rd.EnableAntiAlias(sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal);

							bool clipping = sector.ClipInsideGraph;

							if (clipping)
							{
								//Set stencil buffer in "picture-in-stencil-buffer"
								m_viewPolar.nwlhh();
								// Border clipping uses the inside-graph clip ranges only.
								DrawData dataClippingRanges = this.ViewPolar.nwlhk(axis, true, false);
								m_rd.ClearStencil(dsvbm, 0);
								m_rd.DrawDataAsStencil(dataClippingRanges);
							}

							m_rd.DrawWithDrawData(sector.qqgfr);

							if (clipping)
							{
								m_rd.DisableStencil();
							}

							m_rd.EnableAntiAlias(false);
						}

						PolarSectorTitle title = sector.m_title;
						double xVal;
						double yVal;
						axis.regjs(out xVal, out yVal);
						float minX;
						float minY;
						float maxX;
						float maxY;
						// Title checks use the points at angle 0 on the sector's min and max
						// amplitude; the remaining terms repeat the series centre-clipping rules
						// with the sector's own amplitude range.
						axis.regjt(0, sector.m_dMinAmplitude, xVal, yVal, out minX, out minY, false);
						axis.regjt(0, sector.m_dMaxAmplitude, xVal, yVal, out maxX, out maxY, false);

						//Draw sector title if clipping takes place.
						if (title.m_bVisible && (!sector.ClipInsideGraph
							|| axis.m_bAmplitudeReversed
							|| !(axis.m_ViewBase.nwlha(new PointFloat(minX, minY), false).yqybi().SqSum() > 1))// own shape title check, clip
							&& (!sector.ClipInsideGraph
							|| !axis.m_bAmplitudeReversed
							|| !(axis.m_ViewBase.nwlha(new PointFloat(maxX, maxY), false).yqybi().SqSum() > 1))// own shape title check, clip
							&& !(sector.CenterClipping == CenterClipping.InnerCircle
							&& !axis.m_bAmplitudeReversed
							&& sector.m_dMaxAmplitude < axis.m_dMinAmplitude) // clip
							&& !(sector.CenterClipping == CenterClipping.InnerCircle
							&& axis.m_bAmplitudeReversed
							&& sector.m_dMinAmplitude > axis.m_dMaxAmplitude) // clip
							&& !(sector.CenterClipping == CenterClipping.Center
							&& !axis.m_bAmplitudeReversed
							&& sector.m_dMaxAmplitude < axis.qqgsh / 2 / (-yVal) + axis.m_dMaxAmplitude) // clip
							&& !(sector.CenterClipping == CenterClipping.Center
							&& axis.m_bAmplitudeReversed
							&& sector.m_dMinAmplitude > axis.qqgsh / 2 / yVal + axis.m_dMinAmplitude))// clip
						{
							var batchItems = m_viewPolar.qqfmu;

							var font = title.qqfeg;
							// The text size is measured once and cached in qqfth, which the batch
							// item receives by reference.
							if (title.qqfth == RectangleRD.Empty)
							{
								title.qqfth = dsvcm(title.m_strTitleText, font);
							}

							// When qqffk is set, the title position in qqgfk is recomputed from
							// the axis.
							if (title.qqffk)
							{
								sector.qqgfk = axis.regjz(title);
							}
							BatchTextDrawItem titleData = new BatchTextDrawItem(
								sector,
								title,
								title.m_strTitleText,
								sector.qqgfk,
								font,
								title.qqfef,
								Arction.RenderingDefinitions.Alignment.Center,
								Arction.RenderingDefinitions.Alignment.Center,
								title.m_dAngle,
								ref title.qqfth
							);

							if (m_viewPolar.qqfiv.qftdl == title && title.m_mouseHighlight != Highlight.None)
							{
								titleData.m_color = this.khrvq(title);
							}

							// Shadow items are added before the main text so the text is drawn
							// over them.
							batchItems.AddRange(title.m_shadow.aqajm(titleData));
							batchItems.Add(titleData);

							PointFloat position = this.khroz(titleData, dsvcm);
							// The title box is centred on the computed position; qqftn keeps a
							// whole-pixel copy of it.
							var titleRect = new RectangleRD(position.X - (title.qqfth.Width / 2),
															position.Y - (title.qqfth.Height / 2),
															title.qqfth.Width,
															title.qqfth.Height);
							title.qqftn = new RectangleRD((float)(int)titleRect.Left,
															(float)(int)titleRect.Top,
															(float)(int)titleRect.Width,
															(float)(int)titleRect.Height);

							this.khrvm(titleRect,
										new PointFloat(0.5f, 0.5f),
										title.m_fill,
										false, RectangleRD.Empty,
										title.m_dAngle,
										title.m_border.m_style,
										(float)title.m_border.m_dWidth,
										title.m_border.qqfdz,
										title.m_border.qqfea,
										false);

							m_rd.DrawRotatedStringBatch(batchItems, false);
						}

						sector.qqfqg = currentHighlightState;
					}
				}
			}
		}

		/// <summary>
		/// Draw all markers
		/// </summary>
		private void DrawPolarEventMarkers()
		{
			// Labels for all axes are collected into one list, drawn in a single batch only when
			// non-empty, and each item is disposed after drawing.
			if (m_viewPolar.m_listAxesPolar == null)
				return;

			List<BatchTextDrawItem> batchItems = new List<BatchTextDrawItem>();

			for (int iaxis = 0; iaxis < m_viewPolar.m_listAxesPolar.Count; iaxis++)
			{
				AxisPolar axis = m_viewPolar.m_listAxesPolar[iaxis];
				foreach (var marker in m_viewPolar.m_listEventMarkers)
				{
					if (marker != null) marker.ylogk(m_viewPolar);
					if (marker.qqffn != axis)
					{
						continue;
					}
					if (marker.m_bVisible)
					{
						List<BatchTextDrawItem> adhoc = new List<BatchTextDrawItem>();
						this.DrawPolarEventMarker(marker, adhoc);
						batchItems.AddRange(adhoc);
					}
				}
			}
			if (batchItems.Count > 0)
			{
				m_rd.DrawRotatedStringBatch(batchItems, false);
			}

			foreach (BatchTextDrawItem textDrawBatchOptions in batchItems)
			{
				textDrawBatchOptions.Dispose();
			}
		}

		/// <summary>
		/// Event marker draw method to list of batch text drawings.
		/// X,Y radar values are calculated in here.
		/// </summary>
		/// <param name="marker"></param>
		/// <param name="batchItems"></param>
		private void DrawPolarEventMarker(PolarEventMarker marker, List<BatchTextDrawItem> batchItems)
		{
			// Markers without an axis are skipped; rlugk is converted from radians to degrees
			// before being mapped with the axis' regjs values.
			AxisPolar axis = marker.qqffn;
			if (axis != null)
			{
				PointFloat location;
				double xVal;
				double yVal;
				axis.regjs(out xVal, out yVal);
				float locX;
				float locY;
				axis.regjt(marker.rlugk.RadToDeg(), marker.m_dAmplitude, xVal, yVal, out locX, out locY, false);
				location.X = locX;
				location.Y = locY;
				PointFloat offset = marker.m_offset.xcxei();
				// The marker's offset shifts the mapped point, and the clip tests use this shifted
				// point for the inside-graph check and the marker amplitude for the centre rules.
				PointFloat legendPositionRelative = location + offset;
				// Own shape title check, clip
				if ((!marker.ClipInsideGraph || !(axis.m_ViewBase.nwlha(legendPositionRelative, false).yqybi().SqSum() > 1))
					&& !(marker.m_CenterClipping == CenterClipping.InnerCircle
					&& !axis.m_bAmplitudeReversed
					&& marker.m_dAmplitude < axis.m_dMinAmplitude) // clip
					&& !(marker.m_CenterClipping == CenterClipping.InnerCircle
					&& axis.m_bAmplitudeReversed
					&& marker.m_dAmplitude > axis.m_dMaxAmplitude) // clip
					&& !(marker.m_CenterClipping == CenterClipping.Center
					&& !axis.m_bAmplitudeReversed
					&& marker.m_dAmplitude < axis.qqgsh / 2 / (-yVal) + axis.m_dMaxAmplitude) // clip
					&& !(marker.m_CenterClipping == CenterClipping.Center
					&& axis.m_bAmplitudeReversed
					&& marker.m_dAmplitude > axis.qqgsh / 2 / yVal + axis.m_dMinAmplitude)) // clip
				{
					this.khryl<PointShapeStyle>(
						legendPositionRelative.X,
						legendPositionRelative.Y,
						marker,
						0,
						ref batchItems,
						false, true, null);

					// The drawn marker's qqgmi position is stored truncated to whole pixels.
					marker.qqgmk = (int)marker.qqgmi.X;
					marker.qqgml = (int)marker.qqgmi.Y;
				}
			}
		}

		/// <summary>
		/// Draw all annotations.
		/// </summary>
		private void DrawPolarAnnotations()
		{
			// Annotations are not grouped by axis; any visible one with an assigned axis is added
			// to a single batch, which is drawn even when empty.
			if (m_viewPolar.m_listAnnotations == null)
				return;

			var batchItems = new List<BatchTextDrawItem>();
			foreach (var anno in m_viewPolar.m_listAnnotations)
			{
				if (anno != null) anno.ylogk(m_viewPolar);
				if (!anno.m_bVisible)
				{
					continue;
				}
				if (anno.qqffn == null)
					continue;

				this.khrtc(anno, ref batchItems);
			}

			m_rd.DrawRotatedStringBatch(batchItems, false);
		}

		#endregion
	}

	#endregion

}
