/*
 * Positions and draws a band's title on the XY view, and picks the bar renderer by orientation.
 * RenderBandTitle finds a bounding rectangle for the title, turns the horizontal and vertical
 * alignment into an anchor point, and adds the title's offset. It measures the text once and
 * caches the size in qqfth. It then either hands the title to the view's auto label locator or
 * draws the fill, shadow and text under a temporary clip rectangle, restoring the previous clip
 * afterwards. Two static comparers order eexfl items by kdlbh, and RenderBars forwards to khryi or
 * khryh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;
namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		///<summary>
		///Update band title. Positions the title according to its horizontal and vertical alignment
		///and offset, and draws it.
		/// </summary>
		/// <param name="band">Band owning the title.</param>
		/// <param name="titleIndex">Index identifying the title.<br/>0 = first.<br/>1 = second.</param>
		/// <param name="graphBounds">Chart's graph margins to be considered.</param>
		private void RenderBandTitle(Band band, int titleIndex, RectangleRD graphBounds)
		{
			SeriesTitle titleBand = band.m_title;
			// Auto placement needs both the title's own flag and the view-wide locator flag to be
			// set.
			bool autoPlacement = titleBand.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
			int titleX = 0;
			int titleY = 0;
			// These defaults stay in place only if the alignment enums hold a value that no case
			// of the switches below handles.
			Alignment horizontalAlignment = ExtensionsClass.xcxeu(AlignmentHorizontal.Right);
			Alignment verticalAlignment = ExtensionsClass.xcxev(AlignmentVertical.Top);
			PointFloat position;
			RectangleRD bounds = RectangleRD.Empty;
			AxisY axisY = band.qqffm;
			float segmentTop = 0;
			// -1 is a sentinel for "segment height not yet resolved", tested again in the Y-axis
			// branch.
			float segmentHeight = -1;
			// The title's border width counts only for an Outer border. Example: band border 1
			// plus outer title border 2 gives 3 pixels of inset.
			double borderWidth = band.m_dBorderWidth + (titleBand.m_border.m_style == BorderType.Outer ? titleBand.m_border.m_dWidth : 0f);
			//1. resolve rect for which to find bounds for the title
			if (band.m_bLimitYToStackSegment)
			{
				// A band without qqffm falls back to the Y axis at m_iAssignYAxisIndex, but only
				// when that index is within the axis list.
				if (axisY == null)
				{
					int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

					if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < yAxisCount)
					{
						axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
					}
				}
				if (axisY != null)
				{
					axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				}
				else
				{
					segmentTop = m_viewXY.m_iMarginTop;
					// Without an axis the segment spans the space between the margins. Example:
					// dsuyz 400, top margin 30, bottom margin 50 gives top 30 and height 320.
					segmentHeight = dsuyz - segmentTop - m_viewXY.m_iMarginBottom;
				}
			}
			if (band.m_enumBinding == AxisBinding.XAxis)
			{
				// Title 0 uses the qqftr segments and title 1 uses the qqfts segments. Because the
				// test is a strict <, the first of equally wide segments wins. If there are no
				// segments, bounds stays Empty.
				if (titleIndex == 0)
				{
					// find widest segment and use as title bounds for first title
					foreach (RectangleRD segment in band.qqftr)
					{
						if (bounds.Width < segment.Width)
						{
							bounds = segment;
						}
					}
				}
				else
				{
					// find widest segment and use as title bounds for second title
					foreach (RectangleRD segment in band.qqfts)
					{
						if (bounds.Width < segment.Width)
						{
							bounds = segment;
						}
					}
				}
			}
			else
			{
				bounds = band.qqftt; // use whole band's segmentRect as title bounds
				if (band.m_title.m_bLimitInsideGraphMargins)
				{
					// Clips to a full-width strip running from dsvgf down to dsuyz - dsvgh.
					bounds.Intersect(new RectangleRD(0f, (float)dsvgf, (float)dsuza, (float)(dsuyz - dsvgh - dsvgf)));
				}
				if (band.m_bLimitYToStackSegment)
				{
					// Only queries the axis again if no height was obtained earlier.
					if (segmentHeight == -1 && axisY != null)
					{
						axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
					}
					bounds.Intersect(new RectangleRD((float)0, (float)segmentTop, (float)dsuza, (float)segmentHeight));
				}
			}
			//2. resolve title text alignment
			switch (titleBand.m_enumHorizAlign)
			{
				case AlignmentHorizontal.Left:
					// If the title is limited to the margins or the band is Y-bound, the left edge
					// of bounds is used. Otherwise the X-axis pixel of the band's lower value is
					// used (the higher value if the axis is reversed), so the title follows the
					// band edge itself.
					if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
					{
						titleX = MathRoutines.RoundToInt(bounds.X + borderWidth);
					}
					else if (band.qqffl.m_bReversed)
					{
						titleX = MathRoutines.RoundToInt(band.qqffl.mhwpr(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.qqffl.mhwpp(), null) + borderWidth);
					}
					else
					{
						titleX = MathRoutines.RoundToInt(band.qqffl.mhwpr(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.qqffl.mhwpp(), null) + borderWidth);
					}
					// One pixel of inset past the border on the left side.
					++titleX;
					horizontalAlignment = Alignment.Far;
					break;
				case AlignmentHorizontal.Center:
					titleX = MathRoutines.RoundToInt(bounds.X + bounds.Width / 2);
					horizontalAlignment = Alignment.Center;
					break;
				case AlignmentHorizontal.Right:
					if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
					{
						// Mirrors the Left case: right edge minus the border, minus one pixel of
						// inset.
						titleX = MathRoutines.RoundToInt(bounds.X + bounds.Width - borderWidth) - 1;
					}
					else if (band.qqffl.m_bReversed)
					{
						// A reversed axis puts the band's lower value on the right. The 0.5 is
						// added before rounding to the nearest pixel.
						titleX = MathRoutines.RoundToInt(band.qqffl.mhwpr(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.qqffl.mhwpp(), null) + 0.5f - borderWidth);
					}
					else
					{
						titleX = MathRoutines.RoundToInt(band.qqffl.mhwpr(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.qqffl.mhwpp(), null) + 0.5f - borderWidth);
					}
					horizontalAlignment = Alignment.Near;
					break;
			}
			switch (titleBand.m_enumVertAlign)
			{
				case AlignmentVertical.Top:
					verticalAlignment = Alignment.Far;
					// topY is the highest position allowed; a stack-segment title is clamped so it
					// never sits above it.
					int topY = MathRoutines.RoundToInt(bounds.Y + borderWidth);
					if (band.m_bLimitYToStackSegment)
					{
						titleY = MathRoutines.RoundToInt(segmentTop + borderWidth);
						if (titleY < topY)
						{
							titleY = topY;
						}
					}
					else if (band.m_enumBinding == AxisBinding.YAxis)
					{
						// For a Y-bound band, the top is the pixel of the larger value (the
						// smaller one if the axis is reversed), pushed down by the border width.
						if (band.qqffm.m_bReversed)
						{
							titleY = MathRoutines.RoundToInt(band.qqffm.egjfl(Math.Min(band.m_dValueBegin, band.m_dValueEnd)) + 0.5f + borderWidth);
						}
						else
						{
							titleY = MathRoutines.RoundToInt(band.qqffm.egjfl(Math.Max(band.m_dValueBegin, band.m_dValueEnd)) + 0.5f + borderWidth);
						}
						// Clamps titleY to lie between dsvgf + border and dsuyz - dsvgh - border.
						if (band.m_title.m_bLimitInsideGraphMargins)
						{
							if (titleY < dsvgf + borderWidth)
							{
								titleY = MathRoutines.RoundToInt(dsvgf + borderWidth);
							}
							if (dsuyz - dsvgh - borderWidth < titleY)
							{
								titleY = MathRoutines.RoundToInt(dsuyz - dsvgh - borderWidth);
							}
						}
					}
					else
					{
						titleY = topY;
					}
					// One pixel of inset below the top edge.
					++titleY;
					break;
				case AlignmentVertical.Center:
					verticalAlignment = Alignment.Center;
					if (band.m_bLimitYToStackSegment)
					{
						// Truncates rather than rounds. Example: top 30 and height 321 give 190.5,
						// which becomes 190.
						titleY = (int)(segmentTop + segmentHeight / 2);
					}
					else
					{
						titleY = MathRoutines.RoundToInt(bounds.Y + bounds.Height / 2);
					}
					break;
				case AlignmentVertical.Bottom:
					verticalAlignment = Alignment.Near;
					int bottomY = MathRoutines.RoundToInt(bounds.Y + bounds.Height - borderWidth);
					if (band.m_bLimitYToStackSegment)
					{
						titleY = MathRoutines.RoundToInt(segmentTop + segmentHeight - borderWidth);
						if (bottomY < titleY)
						{
							titleY = bottomY;
						}
					}
					else if (band.m_enumBinding == AxisBinding.YAxis)
					{
						if (band.qqffm.m_bReversed)
						{
							titleY = MathRoutines.RoundToInt(band.qqffm.egjfl(Math.Max(band.m_dValueBegin, band.m_dValueEnd)) + 0.5f - borderWidth);
						}
						else
						{
							titleY = MathRoutines.RoundToInt(band.qqffm.egjfl(Math.Min(band.m_dValueBegin, band.m_dValueEnd)) + 0.5f - borderWidth);
						}
						// Unlike the Top case, this clamp ignores the border width.
						if (band.m_title.m_bLimitInsideGraphMargins)
						{
							if (titleY < dsvgf)
							{
								titleY = dsvgf;
							}
							if (dsuyz - dsvgh < titleY)
							{
								titleY = dsuyz - dsvgh;
							}
						}
						
					}
					else
					{
						titleY = bottomY;
					}
					// One pixel of inset above the bottom edge.
					--titleY;
					break;
			}
			// The user offset is applied after alignment, but a layout position from khrwl below
			// replaces the whole result.
			titleX += titleBand.m_offset.m_iX;
			titleY += titleBand.m_offset.m_iY;
			position = new PointFloat((float)titleX, (float)titleY);
			//3. find text bounds
			Arction.RenderingDefinitions.SharedFont font = titleBand.qqfeg;
			// The text is measured only while the cached size is Empty. The cache is passed by ref
			// into the draw item, which shares it.
			if (titleBand.qqfth == RectangleRD.Empty)
			{
				titleBand.qqfth = dsvcm(titleBand.m_strTitleText, font);
			}
			//4. Layout title within corrected position
			if (titleBand.qqffk)
			{
				// khrwl supplies the position and may change both alignments through ref.
				var layoutPosition = khrwl(titleBand, ref verticalAlignment, ref horizontalAlignment);
				position.X = layoutPosition.X;
				position.Y = layoutPosition.Y;
			}
			List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
			BatchTextDrawItem textItem = new BatchTextDrawItem(band, titleBand, titleBand.m_strTitleText, position, font, titleBand.qqfef, horizontalAlignment, verticalAlignment, titleBand.m_dAngle, ref titleBand.qqfth);
			// The highlight color applies only to the title that the view's qqfiv.qftdl points to,
			// and only when its highlight is not None.
			if (titleBand == m_viewXY.qqfiv.qftdl && titleBand.m_mouseHighlight != MouseHighlight.None)
			{
				textItem.m_color = khrvq(titleBand); // override color with highlight color
			}
			PointFloat center = khroz(textItem, dsvcm);
			// The rectangle is centred on the point khroz returns and sized from the cached text
			// size. qqftn and qqftq get copies with truncated integer coordinates.
			RectangleRD titleRect = new RectangleRD((float)(center.X - titleBand.qqfth.Width / 2), (float)(center.Y - titleBand.qqfth.Height / 2), (float)(titleBand.qqfth.Width), (float)(titleBand.qqfth.Height));
			titleBand.qqftn = new RectangleRD((int)(titleRect.Location.X), (int)(titleRect.Location.Y), (int)(titleRect.Size.Width), (int)(titleRect.Size.Height));
			titleBand.qqftq = titleBand.qqftn;
			//5. Draw bg fill+shadow
			if (autoPlacement && !titleBand.qqffk)
			{
				m_viewXY.m_autoLabelLocator.sqpvb(new eexhe(textItem));
			}
			else
			{
				m_viewXY.m_autoLabelLocator.sqpwv(titleBand);

				// Shadow items are added before the text item so the batch draws them underneath
				// it.
				textItems.AddRange(titleBand.m_shadow.aqajm(textItem));
				textItems.Add(textItem);
				khrvm(titleRect, new PointFloat(0.5f, 0.5f), titleBand.m_fill, titleBand.m_bLimitInsideGraphMargins, m_viewXY.qqfll, titleBand.m_dAngle, titleBand.m_border.m_style, (float)titleBand.m_border.m_dWidth, titleBand.m_border.qqfdz, titleBand.m_border.qqfea, false);
				//6. Execute batched text drawing
				var oldClip = m_rd.GetClipRect();
				if (titleBand.m_bLimitInsideGraphMargins)
				{
					var graphRect = m_viewXY.qqflk;
					if (band.m_enumBinding == AxisBinding.YAxis)
					{
						m_rd.SetClipRect(graphRect);
					}
					else
					{
						// X-bound titles may span the supplied graphBounds width but keep the
						// graph's vertical extent.
						m_rd.SetClipRect(new RectangleRD(graphBounds.X, graphRect.Y, graphBounds.Width, graphRect.Height));
					}
				}
				else if (band.m_enumBinding == AxisBinding.XAxis)
				{
					// An X-bound title outside the margins is clipped horizontally to graphBounds
					// and vertically from 0 to dsuyz.
					m_rd.SetClipRect(new RectangleRD((graphBounds.X), (0f), (graphBounds.Width), ((float)dsuyz)));
				}
				else
				{
					m_rd.SetClipRect(RectangleRD.Empty);
				}
				m_rd.DrawRotatedStringBatch(textItems, false);
				// Drawn items are added to qqfld before the list is passed to xcxdm.
				m_viewXY.qqfld.AddRange(textItems);
				m_rd.SetClipRect(oldClip);
				ExtensionsClass.xcxdm(textItems);
			}
		}

		/// <summary>
		/// Comparer for sorting eexfl items by kdlbh, smallest first, returning -1, 0 or 1.
		/// </summary>
		private static int CompareAscending(eexfl first, eexfl second)
		{
			if (first.kdlbh < second.kdlbh)
			{
				return -1;
			}
			if (first.kdlbh == second.kdlbh)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Same as CompareAscending with the order reversed, so the largest kdlbh comes first.
		/// </summary>
		private static int CompareDescending(eexfl first, eexfl second)
		{
			if (first.kdlbh > second.kdlbh)
			{
				return -1;
			}
			if (first.kdlbh == second.kdlbh)
			{
				return 0;
			}
			return 1;
		}

		private void RenderBars(AxisX axisX, RectangleRD graphBounds, bool renderFlag, eexgc context = null)
		{
			// Nothing is drawn when the bar series list is null or empty.
			if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
			{
				return;
			}
			if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
			{
				khryi(axisX, graphBounds, renderFlag, context);
				return;
			}
			// Any orientation other than Horizontal or Vertical renders no bars.
			if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
			{
				khryh(axisX, graphBounds, renderFlag, context);
			}
		}
	}
}
