/*
 * Builds the drawing work for the XY graph's decorations: axis and series titles, full-width grid
 * lines, the per-axis mini scale, filled and bordered rectangles, the plot-area border, the graph
 * and chart backgrounds, and legend boxes. Text is not drawn here; each text element becomes a
 * BatchTextDrawItem appended to a caller-owned list, with its shadow items added before it. Bars,
 * ticks, fills and borders go straight to rdxsi. Rectangle fills pass through FillRectangle or
 * DrawFilledRectangle into DrawFill, which picks the brush. Several methods change the clip on
 * rdxsi and restore it, and some save and restore m_viewXY.xmigm around calls that may change it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Works out the anchor point and text alignments for a Y-axis title, adds the title's
		/// shadow items and then the title item to items, and returns the title item so the caller
		/// can use it afterwards.
		/// </summary>
		private BatchTextDrawItem CreateAxisYTitleItem(Axes.AxisY axis, Titles.AxisYTitle title, int axisPosition, float top, float bottom, ref List<BatchTextDrawItem> items)
		{
			float y;
			int x;
			Alignment vertAlign;
			// Top pairs the top edge with Alignment.Far, and Bottom pairs the bottom edge with
			// Alignment.Near, so the alignment given to the text is the reverse of the edge name.
			if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
			{
				y = top;
				vertAlign = Alignment.Far;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
			{
				// Midpoint of the span, e.g. top 40 and bottom 240 give y = 140.
				y = (top + bottom) / 2f;
				vertAlign = Alignment.Center;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
			{
				y = bottom;
				vertAlign = Alignment.Near;
			}
			else
			{
				// Any other vertical setting pins the title to the data value m_dAlignToValue,
				// mapped through axis.kwhvt.
				y = axis.kwhvt(title.m_dAlignToValue);
				vertAlign = Alignment.Center;
			}
			Alignment horizAlign;
			// Left puts the title m_iDistanceFromAxis pixels before axisPosition (axis at 60,
			// distance 10 gives x = 50). Any value other than Left or Center falls through to the
			// far side.
			if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
			{
				x = axisPosition - title.m_iDistanceFromAxis;
				horizAlign = Alignment.Near;
			}
			else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
			{
				x = axisPosition;
				horizAlign = Alignment.Center;
			}
			else
			{
				x = axisPosition + title.m_iDistanceFromAxis;
				horizAlign = Alignment.Far;
			}
			// Adding 0.5 and truncating rounds y to a whole pixel, e.g. 140.6 becomes 141.
			Arction.RenderingDefinitions.PointFloat position = new Arction.RenderingDefinitions.PointFloat((float)x, (float)(int)(y + 0.5f));
			// The measured size is stored in xmioi before GetAutoTitlePosition runs, because that
			// method subtracts half of xmioi.Width. It also overwrites both alignments through
			// ref.
			if (title.xmiap)
			{
				title.xmioi = rdxnq(title.m_strTitleText, title.xmhzl);
				position = GetAutoTitlePosition(title, ref vertAlign, ref horizAlign);
			}
			BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(axis, title, title.m_strTitleText, position, title.xmhzl, title.xmhzk, horizAlign, vertAlign, title.m_dAngle, ref title.xmioi);
			batchTextDrawItem.m_rectFTextMeasured = rdxnq(title.m_strTitleText, title.xmhzl);
			// Shadow items from m_shadow.iasig are added before the title item, so they come
			// earlier in the list than the text they belong to.
			items.AddRange((IEnumerable<BatchTextDrawItem>)title.m_shadow.iasig(batchTextDrawItem));
			items.Add(batchTextDrawItem);
			return batchTextDrawItem;
		}

		/// <summary>
		/// Returns the anchor for a title with automatic placement and sets vertAlign to Center;
		/// horizAlign ends as Center or Far depending on the angle. It starts from the sum of the
		/// xmiad/xmiaf and xmiae/xmiag pairs. When ChartTools.xjary is false for xmiao.X, the point
		/// is recomputed from xmiao against the axes and margins. For a series title with no usable
		/// X axis, or whose series has no xmiar, it returns (0,0).
		/// </summary>
		private Arction.RenderingDefinitions.PointFloat GetAutoTitlePosition(Titles.BorderedFilledTitle title, ref Alignment vertAlign, ref Alignment horizAlign)
		{
			vertAlign = Alignment.Center;
			Arction.RenderingDefinitions.PointFloat result = new Arction.RenderingDefinitions.PointFloat((float)(title.xmiad + title.xmiaf), (float)(title.xmiae + title.xmiag));
			if (!ChartTools.xjary(title.xmiao.X))
			{
				// Initial y is the fraction xmial of rdxkb minus the bottom margin, e.g. rdxkb
				// 500, margin 50 and xmial 0.5 give 225.
				float y = (float)(rdxkb - m_viewXY.m_iMarginBottom) * title.xmial;
				Axes.AxisX axisX = null;
				if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
				{
					axisX = m_viewXY.m_listXAxes[0];
				}
				bool lockAutoPosition = false;
				// For a series-owned title, the series' own xmiaq replaces the first X axis, and y
				// comes from the series' xmiar.
				if (title.xmhzh is SeriesXY.SeriesBaseXY)
				{
					SeriesXY.SeriesBaseXY seriesBaseXY = title.xmhzh as SeriesXY.SeriesBaseXY;
					if (seriesBaseXY.xmiaq != null)
					{
						axisX = seriesBaseXY.xmiaq;
					}
					if (axisX == null)
					{
						return default(Arction.RenderingDefinitions.PointFloat);
					}
					if (seriesBaseXY.xmiar != null)
					{
						y = seriesBaseXY.xmiar.kwhvt(title.xmiao.Y);
					}
					else
					{
						return default(Arction.RenderingDefinitions.PointFloat);
					}
					if (title is Titles.SeriesTitle)
					{
						lockAutoPosition = (title as Titles.SeriesTitle).m_bLockAutoPosition;
					}
					else if (title is Titles.PolygonSeriesTitle)
					{
						lockAutoPosition = (title as Titles.PolygonSeriesTitle).m_bLockAutoPosition;
					}
				}
				// Branch order matters: a locked title follows the data X even when xmiai or xmiaj
				// is set. Every branch subtracts half of xmioi.Width from X.
				if (lockAutoPosition)
				{
					result = new Arction.RenderingDefinitions.PointFloat(axisX.fpfkv(title.xmiao.X, false, null) - title.xmioi.Width / 2f, y);
				}
				else if (title.xmiai)
				{
					// Places the title inside the left margin at fraction xmiah, e.g. xmiah 0.5,
					// margin 80 and width 40 give x = 20.
					result = new Arction.RenderingDefinitions.PointFloat((float)(title.xmiah * m_viewXY.m_iMarginLeft) - title.xmioi.Width / 2f, y);
				}
				else if (title.xmiaj)
				{
					// Same idea for the right margin, measured from where it starts (rdxkc minus
					// the right margin).
					result = new Arction.RenderingDefinitions.PointFloat((float)(rdxkc - m_viewXY.m_iMarginRight) + (float)(title.xmiah * m_viewXY.m_iMarginRight) - title.xmioi.Width / 2f, y);
				}
				else
				{
					// In this default branch, y is taken from the first Y axis when one exists.
					// This replaces any y computed earlier from the series.
					if (m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
					{
						y = m_viewXY.m_listYAxes[0].kwhvt(title.xmiao.Y);
					}
					result = new Arction.RenderingDefinitions.PointFloat(axisX.fpfkv(title.xmiao.X, false, null) - title.xmioi.Width / 2f, y);
				}
			}
			// Any angle that is not a multiple of 360 (90 or -90, say) adds half of xmioi.Width to
			// X and centres the text there. Angles such as 0 or 720 use Far instead.
			if (title.m_dAngle % 360.0 != 0.0)
			{
				result.X += (float)(title.xmioi.Width / 2f);
				horizAlign = Alignment.Center;
			}
			else
			{
				horizAlign = Alignment.Far;
			}
			// rdxjz is increased once for each call made while the title is being dragged.
			if (title.xmhzw == UserInteractiveObject.InteractionState.Drag)
			{
				rdxjz++;
			}
			return result;
		}

		/// <summary>
		/// Turns each pair of points into a line across the whole plot area. Vertical lines keep
		/// each point's X and run from the top margin to rdxkb minus the bottom margin. Horizontal
		/// lines keep each point's Y and run from the left margin to rdxkc minus the right margin.
		/// A null array, or one with fewer than two points, returns null.
		/// </summary>
		private Arction.RenderingDefinitions.PointFloat[] StretchLinesToGraph(Arction.RenderingDefinitions.PointFloat[] points, bool vertical)
		{
			int count = (points == null) ? 0 : points.Length;
			float start = 0f;
			float end = 0f;
			if (vertical)
			{
				start = m_viewXY.m_iMarginTop;
				end = (float)(rdxkb - m_viewXY.m_iMarginBottom);
			}
			else
			{
				start = (float)m_viewXY.m_iMarginLeft;
				end = (float)(rdxkc - m_viewXY.m_iMarginRight);
			}
			// Worked case: vertical, top margin 20, rdxkb 400, bottom margin 30; the pair
			// (100,50)-(100,60) becomes (100,20)-(100,370).
			int lineCount = count / 2;
			Arction.RenderingDefinitions.PointFloat[] array = null;
			if (lineCount != 0)
			{
				array = new Arction.RenderingDefinitions.PointFloat[lineCount * 2];
				int index = 0;
				for (int i = 0; i < count; i += 2)
				{
					if (vertical)
					{
						array[index].X = points[i].X;
						array[index++].Y = start;
						array[index].X = points[i + 1].X;
						array[index++].Y = end;
					}
					else
					{
						array[index].X = start;
						array[index++].Y = points[i].Y;
						array[index].X = end;
						array[index++].Y = points[i + 1].Y;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Draws the mini scale for axisY. It first finds rounded X and Y step values and their
		/// pixel lengths, then places the scale. The vertical bar, its ticks and its label come
		/// next, followed by the horizontal bar, its ticks and its label. Bars and ticks are filled
		/// rectangles drawn at once; labels are queued in items, and their backgrounds are drawn
		/// through DrawFilledRectangle.
		/// </summary>
		private void DrawMiniScale(Axes.AxisY axisY, float top, float bottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> items)
		{
			Axes.AxisX axisX = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
			// The steps are recalculated only when either stored format string is null or empty;
			// otherwise the stored xmiex and xmiey are reused. The raw spans come from bkiyv using
			// half the preferred width and height, and a negative height span is made positive.
			if (string.IsNullOrEmpty(axisY.m_miniScale.xmiez) || string.IsNullOrEmpty(axisY.m_miniScale.xmifa))
			{
				axisY.m_miniScale.xmiev = m_viewXY.bkiyv(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth / 2, 0, -1, -1.0);
				axisY.m_miniScale.xmiew = m_viewXY.bkiyv(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight / 2, -1, -1.0);
				if (axisY.m_miniScale.xmiew < 0.0)
				{
					axisY.m_miniScale.xmiew = 0.0 - axisY.m_miniScale.xmiew;
				}
				// CalculateUserFriendlyScaleRange rounds the raw span to the nearest friendly
				// value and writes the matching format string through out.
				axisY.m_miniScale.xmiex = Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.xmiev, out axisY.m_miniScale.xmiez, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.three);
				axisY.m_miniScale.xmiey = Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.xmiew, out axisY.m_miniScale.xmifa, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.three);
			}
			// Pixel lengths are the distance between the step value and zero on each axis, made
			// positive, e.g. fpfkv(10) = 250 and fpfkv(0) = 200 give a width of 50.
			int scaleWidth = (int)(axisX.fpfkv(axisY.m_miniScale.xmiex, false, null) - axisX.fpfkv(0.0, false, null));
			int scaleHeight = (int)(axisY.kwhvt(axisY.m_miniScale.xmiey) - axisY.kwhvt(0.0));
			if (scaleWidth < 0)
			{
				scaleWidth = -scaleWidth;
			}
			if (scaleHeight < 0)
			{
				scaleHeight = -scaleHeight;
			}
			int x = 0;
			float y = 0f;
			// When ChartTools.xjary holds for xmifb, x comes from the alignment plus m_offset.X
			// and offsetX; otherwise x is the X-axis position of xmifb. Centre example: left
			// margin 50, rdxkc 650, right margin 50, width 40 gives (50 + 600) / 2 - 20 = 305.
			if (ChartTools.xjary(axisY.m_miniScale.xmifb))
			{
				if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					x = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.X;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					x = (m_viewXY.m_iMarginLeft + rdxkc - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.X - scaleWidth / 2;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					x = rdxkc - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.X - scaleWidth;
				}
				x += offsetX;
			}
			else
			{
				x = (int)axisX.fpfkv(axisY.m_miniScale.xmifb, false, null);
			}
			// Vertical placement follows the same pattern; offsetY is added only on the alignment
			// path.
			if (ChartTools.xjary(axisY.m_miniScale.xmifc))
			{
				if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					y = top + axisY.m_miniScale.m_offset.Y;
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					y = (top + bottom) / 2f + (float)axisY.m_miniScale.m_offset.Y - (float)(scaleHeight / 2);
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					y = bottom + (float)axisY.m_miniScale.m_offset.Y - (float)scaleHeight;
				}
				y += (float)offsetY;
			}
			else
			{
				y = axisY.kwhvt(axisY.m_miniScale.xmifc);
			}
			// Ticks are 1 pixel thick and reach tickLength past each side of the bar, so tickWidth
			// is the thickness plus 4. With thickness 4 the tick is 8 wide and starts at x - 2,
			// which centres it on the bar.
			int lineWidth = 1;
			int tickLength = 2;
			int tickWidth = axisY.m_miniScale.m_iThickness + 2 * tickLength;
			if (axisY.m_miniScale.m_bShowY)
			{
				// A logarithmic Y axis only posts an information message and skips the vertical
				// part; the horizontal part still runs.
				if (axisY.m_scaleType == ScaleType.Logarithmic)
				{
					cslvn(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, ryehn.relyo(2872), "", false, null);
				}
				else
				{
					// The bar starts one line below the top tick and is one line shorter, and for
					// Center direction one line shorter again. A scale height of 50 gives 49, or
					// 48 when centred.
					int barHeight = scaleHeight - lineWidth;
					if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						barHeight -= lineWidth;
					}
					rdxsi.tdbqo(new RectangleRD((float)x, y + (float)lineWidth, (float)axisY.m_miniScale.m_iThickness, (float)barHeight), axisY.m_miniScale.xmhzk);
					rdxsi.tdbqo(new RectangleRD((float)(x - tickWidth / 2 + axisY.m_miniScale.m_iThickness / 2), y, (float)tickWidth, (float)lineWidth), axisY.m_miniScale.xmhzk);
					// The bottom tick is short only when the X bar is shown and the direction is
					// not Center; otherwise it is full tickWidth.
					int bottomTickWidth = tickLength;
					if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
					{
						bottomTickWidth = tickWidth;
					}
					rdxsi.tdbqo(new RectangleRD((float)(x - tickWidth / 2 + axisY.m_miniScale.m_iThickness / 2), y + (float)scaleHeight - (float)lineWidth, (float)bottomTickWidth, (float)lineWidth), axisY.m_miniScale.xmhzk);
					if (axisY.m_miniScale.m_labelY.m_bVisible)
					{
						// Label text is the rounded step in its stored format, then the string
						// from ryehn.relyo(3064), then the axis units text.
						string strText = axisY.m_miniScale.xmiey.ToString(axisY.m_miniScale.xmifa) + ryehn.relyo(3064) + axisY.m_units.m_strTitleText;
						Alignment vertAlign = Alignment.Center;
						Alignment horizAlign = Alignment.Near;
						int labelX = x - axisY.m_miniScale.m_labelY.m_iDistance;
						float labelY = 0f;
						// Near anchors the label at the top of the bar with Far vertical
						// alignment, Center at the middle, and Far at the bottom with Near. The
						// label is always Near horizontally and sits m_iDistance to the left of x.
						if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							vertAlign = Alignment.Far;
							labelY = y;
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
						{
							vertAlign = Alignment.Center;
							labelY = y + (float)(scaleHeight / 2);
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
						{
							vertAlign = Alignment.Near;
							labelY = y + (float)scaleHeight;
						}
						SharedFont font = axisY.m_miniScale.m_labelY.xmhzl;
						BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, strText, new Arction.RenderingDefinitions.PointFloat(labelX, labelY), font, axisY.m_miniScale.m_labelY.xmhzk, horizAlign, vertAlign, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.xmioi);
						items.AddRange((IEnumerable<BatchTextDrawItem>)axisY.m_miniScale.m_labelY.m_shadow.iasig(batchTextDrawItem));
						items.Add(batchTextDrawItem);
						// The measured size is written to xmioi after the item is built. A
						// rectangle of that size, centred on the point from cslws, is then filled
						// and bordered with the label's own fill and border settings.
						axisY.m_miniScale.m_labelY.xmioi = rdxnq(strText, axisY.m_miniScale.m_labelY.xmhzl);
						Arction.RenderingDefinitions.PointFloat labelCenter = cslws(batchTextDrawItem, rdxnq);
						RectangleRD textBounds = new RectangleRD(labelCenter.X - (float)(axisY.m_miniScale.m_labelY.xmioi.Width / 2), labelCenter.Y - (float)(axisY.m_miniScale.m_labelY.xmioi.Height / 2), axisY.m_miniScale.m_labelY.xmioi.Width, axisY.m_miniScale.m_labelY.xmioi.Height);
						DrawFilledRectangle(textBounds, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.xmhze, axisY.m_miniScale.m_labelY.m_border.xmhzf);
					}
				}
			}
			if (axisY.m_miniScale.m_bShowX)
			{
				// A logarithmic X axis posts a message and returns, so no horizontal bar or label
				// is drawn.
				if (axisX.m_scaleType == ScaleType.Logarithmic)
				{
					cslvn(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, ryehn.relyo(3014), "", false, null);
					return;
				}
				// The X bar sits at the top by default. With Center direction and Y shown, it
				// moves to the middle of the Y bar and the start tick is dropped, e.g. height 50
				// and thickness 4 give y + 23. Down puts it at the bottom.
				float barY = y;
				bool drawStartTick = true;
				if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
				{
					barY = y + (float)(scaleHeight / 2) - (float)(axisY.m_miniScale.m_iThickness / 2);
					drawStartTick = false;
				}
				else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Down)
				{
					barY = y + (float)scaleHeight - (float)axisY.m_miniScale.m_iThickness;
				}
				// When the Y bar is shown, the X bar starts after its thickness. Without it, the X
				// bar spans between two end ticks, and the start tick becomes a full tick centred
				// on the bar.
				int barWidth = scaleWidth - axisY.m_miniScale.m_iThickness - lineWidth;
				int barX = x + axisY.m_miniScale.m_iThickness;
				float startTickY = y + (float)scaleHeight;
				int startTickHeight = tickLength;
				if (!axisY.m_miniScale.m_bShowY)
				{
					barX = x + lineWidth;
					barWidth = scaleWidth - 2 * lineWidth;
					startTickY = barY - (float)(tickWidth / 2) + (float)(axisY.m_miniScale.m_iThickness / 2);
					startTickHeight = tickWidth;
				}
				rdxsi.tdbqo(new RectangleRD((float)barX, barY, (float)barWidth, (float)axisY.m_miniScale.m_iThickness), axisY.m_miniScale.xmhzk);
				if (drawStartTick)
				{
					rdxsi.tdbqo(new RectangleRD((float)x, startTickY, (float)lineWidth, (float)startTickHeight), axisY.m_miniScale.xmhzk);
				}
				// The end tick at the right edge is always full tickWidth, centred on the bar.
				rdxsi.tdbqo(new RectangleRD((float)(x + scaleWidth - lineWidth), barY - (float)(tickWidth / 2) + (float)(axisY.m_miniScale.m_iThickness / 2), (float)lineWidth, (float)tickWidth), axisY.m_miniScale.xmhzk);
				if (axisY.m_miniScale.m_labelX.m_bVisible)
				{
					string strText2 = axisY.m_miniScale.xmiex.ToString(axisY.m_miniScale.xmiez) + ryehn.relyo(3064) + axisX.m_units.m_strTitleText;
					// The label's vertical alignment is m_enumAlign itself. Near places it
					// m_iDistance above the bar, and Far places it m_iDistance below the bar's far
					// edge.
					Alignment vertAlign = axisY.m_miniScale.m_labelX.m_enumAlign;
					Alignment horizAlign = Alignment.Center;
					int labelX = x + scaleWidth / 2;
					float labelY = 0f;
					if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
					{
						labelY = barY - (float)axisY.m_miniScale.m_labelX.m_iDistance;
					}
					else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
					{
						labelY = barY + (float)(axisY.m_miniScale.m_iThickness / 2);
					}
					else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
					{
						labelY = barY + (float)axisY.m_miniScale.m_iThickness + (float)axisY.m_miniScale.m_labelX.m_iDistance;
					}
					SharedFont font = axisY.m_miniScale.m_labelX.xmhzl;
					BatchTextDrawItem batchTextDrawItem2 = new BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, strText2, new Arction.RenderingDefinitions.PointFloat(labelX, labelY), font, axisY.m_miniScale.m_labelX.xmhzk, horizAlign, vertAlign, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.xmioi);
					items.AddRange((IEnumerable<BatchTextDrawItem>)axisY.m_miniScale.m_labelX.m_shadow.iasig(batchTextDrawItem2));
					items.Add(batchTextDrawItem2);
					// Unlike the Y label, this size is measured with rdxsi.tdbqz.
					axisY.m_miniScale.m_labelX.xmioi = rdxsi.tdbqz(strText2, axisY.m_miniScale.m_labelX.xmhzl);
					Arction.RenderingDefinitions.PointFloat labelCenter2 = cslws(batchTextDrawItem2, rdxnq);
					RectangleRD textBounds2 = new RectangleRD(labelCenter2.X - (float)(axisY.m_miniScale.m_labelX.xmioi.Width / 2), labelCenter2.Y - (float)(axisY.m_miniScale.m_labelX.xmioi.Height / 2), axisY.m_miniScale.m_labelX.xmioi.Width, axisY.m_miniScale.m_labelX.xmioi.Height);
					DrawFilledRectangle(textBounds2, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.xmhze, axisY.m_miniScale.m_labelX.m_border.xmhzf);
				}
			}
		}

		/// <summary>
		/// Draws a fill and then a border for rect, rotated by angle about rotationCenter,
		/// optionally inside clipRect. It returns early with no renderer, or with no fill and no
		/// visible border. A bitmap fill is drawn last, after the clip has been restored and set
		/// again, so it lands over the border.
		/// </summary>
		internal void DrawFilledRectangle(RectangleRD rect, Arction.RenderingDefinitions.PointFloat rotationCenter, Fill fill, bool clip, RectangleRD clipRect, double angle, BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD borderColor2)
		{
			if (rdxsi == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				if (borderType == BorderType.None || borderWidth <= 0f)
				{
					return;
				}
			}
			// Without clipping, previousClip keeps rdxsm; with clipping it holds the clip read
			// from rdxsi.tdbqm and is put back after the border.
			RectangleRD previousClip = rdxsm;
			if (clip)
			{
				previousClip = rdxsi.tdbqm();
				rdxsi.tdbqn(clipRect);
			}
			if (fill.m_enumStyle != RectFillStyle.None)
			{
				// The fill angle is truncated, e.g. 45.7 becomes 45, while the border and bitmap
				// use the full value.
				DrawFill(rect, rotationCenter, (int)angle, fill, true);
			}
			SizeFloat size = new SizeFloat(rect.Width, rect.Height);
			if (borderType != BorderType.None && borderWidth > 0f)
			{
				rdxsi.tdbqp(rect, rotationCenter, angle, borderType, borderWidth, borderColor, borderColor2);
				if (borderType == BorderType.Inner)
				{
					// For inner borders, a dimension under one pixel is raised to one. This size
					// is used only by the bitmap call below.
					if (rect.Width < 1f && rect.Height < 1f)
					{
						size = new SizeFloat(1f, 1f);
					}
					else if (rect.Width < 1f)
					{
						size = new SizeFloat(1f, rect.Height);
					}
					else if (rect.Height < 1f)
					{
						size = new SizeFloat(rect.Width, 1f);
					}
				}
			}
			if (clip)
			{
				rdxsi.tdbqn(previousClip);
			}
			if (fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				RectangleRD currentClip = RectangleRD.Empty;
				if (clip)
				{
					currentClip = rdxsi.tdbqm();
					rdxsi.tdbqn(clipRect);
				}
				float bitmapBorderWidth = 0f;
				// The border width is passed to the bitmap only for inner borders, and is 0
				// otherwise.
				if (borderType == BorderType.Inner)
				{
					bitmapBorderWidth = borderWidth;
				}
				if (fill.m_bitmapFill.m_enumLayout == BitmapLayout.Stretch)
				{
					// Stretch moves the centre by the rotated offset of rotationCenter from the
					// middle, then draws about (0.5,0.5). Example: centre (0,0.5), width 100,
					// angle 0 gives an offset of (50,0), so center.X increases by 50. Other
					// layouts pass rotationCenter directly.
					Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					PointFloat offset = new PointFloat((0.5f - rotationCenter.X) * rect.Width, (rotationCenter.Y - 0.5f) * rect.Height);
					PointFloat rotated = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y), MathRoutines.DegreesAsRadians(angle));
					center.X += (int)rotated.X;
					center.Y -= (int)rotated.Y;
					rdxsi.tdbrc(new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), center, size, fill.m_bitmapFill, angle, bitmapBorderWidth);
				}
				else
				{
					Arction.RenderingDefinitions.PointFloat center2 = new Arction.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					rdxsi.tdbrc(rotationCenter, center2, size, fill.m_bitmapFill, angle, bitmapBorderWidth);
				}
				if (clip)
				{
					rdxsi.tdbqn(currentClip);
				}
			}
		}

		/// <summary>
		/// Has no body; calling it has no effect.
		/// </summary>
		private void OnAxisXLayout(Axes.AxisX axis)
		{
		}

		private void OnAxisXRender(Axes.AxisX axis)
		{
		}

		/// <summary>
		/// Draws a one-pixel, solid, non-antialiased frame around xmigl in the margin-border
		/// colour. The points form four segments in this order: top, bottom, left, right. Right and
		/// bottom use -1 so the lines fall on the last pixel column and row inside the rectangle.
		/// The LineStyle is disposed once the brush call returns.
		/// </summary>
		private void DrawGraphBorder()
		{
			LineStyle lineStyle = new LineStyle((IChartNode)null);
			lineStyle.xmhzk = rdxiy.m_tbMarginBorder.xmidl;
			lineStyle.m_dWidth = 1.0;
			lineStyle.m_enumPattern = LinePattern.Solid;
			lineStyle.m_enumAntiAliasing = LineAntialias.None;
			lineStyle.xmhzv = ryeau.dpcxi;
			Arction.RenderingDefinitions.PointFloat[] points = new Arction.RenderingDefinitions.PointFloat[8]
			{
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Right - 1f, m_viewXY.xmigl.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Bottom - 1f),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Right - 1f, m_viewXY.xmigl.Bottom - 1f),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Left, m_viewXY.xmigl.Bottom - 1f),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Right - 1f, m_viewXY.xmigl.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.xmigl.Right - 1f, m_viewXY.xmigl.Bottom - 1f)
			};
			rdxsi.tdbpz(rdxsi.tdbqd(points, true, lineStyle, false), true);
			lineStyle.Dispose();
		}

		private void DrawGraphBackground()
		{
			// Passing true clips the graph fill to m_viewXY.xmigm.
			FillRectangle(new RectangleRD(m_viewXY.xmigl.X, m_viewXY.xmigl.Y, m_viewXY.xmigl.Width, m_viewXY.xmigl.Height), m_viewXY.m_fillGraph, true);
		}

		/// <summary>
		/// Fills the whole chart, from one pixel before the origin to rdxkc by rdxkb, e.g. 800x600
		/// gives (-1,-1,801,601). When rdxjp equals ryeba.yfydm, rdxku is filled with the transform
		/// on xegxa reset, and the transform is restored afterwards. xmigm is saved and put back
		/// after the fill.
		/// </summary>
		private void DrawChartBackground()
		{
			if (m_fillBackground != null)
			{
				RectangleRD rectangleRD = new RectangleRD(0f, 0f, (float)rdxkc, (float)rdxkb);
				RectangleRD backgroundRect = new RectangleRD(-1f, -1f, (int)(rectangleRD.Width + 1f), (int)(rectangleRD.Height + 1f));
				RectangleRD savedClip = new RectangleRD(m_viewXY.xmigm.X, m_viewXY.xmigm.Y, m_viewXY.xmigm.Width, m_viewXY.xmigm.Height);
				if (rdxjp == ryeba.yfydm)
				{
					System.Drawing.Drawing2D.Matrix transform = rdxsi.xegxa.Transform;
					rdxsi.xegxa.ResetTransform();
					FillRectangle(rdxku, m_fillBackground, false);
					rdxsi.xegxa.Transform = transform;
				}
				else
				{
					FillRectangle(backgroundRect, m_fillBackground, false);
				}
				m_viewXY.xmigm = savedClip;
			}
		}

		/// <summary>
		/// Returns without drawing for a missing renderer, a null fill or style None. It always
		/// fills unrotated about the centre, optionally clipped to xmigm, and restores the previous
		/// clip afterwards.
		/// </summary>
		private void FillRectangle(RectangleRD rect, Fill fill, bool clipToGraph)
		{
			if (rdxsi == null || fill == null || fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			RectangleRD previousClip = rdxsm;
			if (clipToGraph)
			{
				previousClip = rdxsi.tdbqm();
				rdxsi.tdbqn(m_viewXY.xmigm);
			}
			Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			DrawFill(rect, center, 0.0, fill, true);
			if (clipToGraph)
			{
				rdxsi.tdbqn(previousClip);
			}
		}

		/// <summary>
		/// Builds a brush for fill over rect and draws it. The centre is moved by the offset of
		/// rotationCenter from the middle, rotated through angle and truncated to whole pixels.
		/// </summary>
		private void DrawFill(RectangleRD rect, Arction.RenderingDefinitions.PointFloat rotationCenter, double angle, Fill fill, bool rotate)
		{
			Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
			float width = rect.Width;
			float height = rect.Height;
			Arction.RenderingDefinitions.PointFloat anchor = rotationCenter;
			Arction.RenderingDefinitions.PointFloat offset = new Arction.RenderingDefinitions.PointFloat((0.5f - rotationCenter.X) * width, (rotationCenter.Y - 0.5f) * height);
			PointFloat rotated = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y), -MathRoutines.DegreesAsRadians(-angle));
			center.X += (int)rotated.X;
			center.Y -= (int)rotated.Y;
			Arction.RenderingDefinitions.PointFloat brushCenter = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			ryehh brush = null;
			// The C# % operator keeps the sign, so -90 stays -90. Example: angle 450 and direction
			// 30 give (90 + 30) % 360 = 120.
			double gradientDirection = fill.m_dGradientDirection % 360.0;
			double gradientAngle = (angle % 360.0 + gradientDirection) % 360.0;
			if (rotate)
			{
				// With rotation, a right-angle multiple about the exact centre uses the
				// axis-aligned brush from tdbqj; any other angle or anchor uses tdbqk with the
				// shifted centre and size. Without rotation, tdbqj is used with angle 0. A Direct
				// gradient passes xmhzk as both colours.
				if (angle % 90.0 == 0.0 && (double)anchor.X == 0.5 && (double)anchor.Y == 0.5)
				{
					brush = rdxsi.tdbqj(rect, angle, fill.xmhzk, (fill.m_enumGradientFillType == FillGradientType.Direct) ? fill.xmhzk : fill.xmhzo, gradientAngle);
				}
				else
				{
					brush = rdxsi.tdbqk(brushCenter, center, width, height, (float)angle, fill.xmhzk, (fill.m_enumGradientFillType == FillGradientType.Direct) ? fill.xmhzk : fill.xmhzo);
				}
			}
			else
			{
				brush = rdxsi.tdbqj(rect, 0.0, fill.xmhzk, (fill.m_enumGradientFillType == FillGradientType.Direct) ? fill.xmhzk : fill.xmhzo, gradientAngle);
			}
			rdxsi.tdbpz(brush, true);
		}

		/// <summary>
		/// Returns when there are no legend boxes or no renderer, and draws nothing unless at least
		/// one box is visible. Otherwise it calls cslre once, then csmjv for every index, visible
		/// or not. Finally it restores xmigm and sets the clip to rdxsm.
		/// </summary>
		private void DrawLegendBoxes()
		{
			if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || rdxsi == null)
			{
				return;
			}
			bool anyVisible = false;
			if (m_viewXY.m_listLegendBoxes != null)
			{
				foreach (Views.ViewXY.LegendBoxXY item in m_viewXY.m_listLegendBoxes)
				{
					if (item.m_bVisible)
					{
						anyVisible = true;
						break;
					}
				}
			}
			if (anyVisible)
			{
				RectangleRD savedClip = new RectangleRD(m_viewXY.xmigm.X, m_viewXY.xmigm.Y, m_viewXY.xmigm.Width, m_viewXY.xmigm.Height);
				cslre();
				for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
				{
					csmjv(i);
				}
				m_viewXY.xmigm = savedClip;
				rdxsi.tdbqn(rdxsm);
			}
		}
	}
}
