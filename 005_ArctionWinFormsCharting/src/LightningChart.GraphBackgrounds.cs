/*
 * Builds and draws the chart's decorations: Y-axis title text items, positions for titles tied to
 * data coordinates, margin-spanning line segments, the mini scale's bars and labels, filled and
 * bordered rectangles, the graph border, the graph and control backgrounds, and the legend boxes.
 * Text is not drawn here but appended as BatchTextDrawItem entries, each preceded by its shadow
 * items, to a caller-owned list, while bars, fills and borders go straight to the renderer in
 * dsvhe. Plot bounds come from the m_viewXY margins together with dsuza for horizontal extent and
 * dsuyz for vertical extent. Methods that change the clip save it first and set it back
 * afterwards, and khsbv and khsby also put back m_viewXY.qqfll.
 */
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Places a Y-axis title next to the axis at axisX and returns its text item, after adding
		/// its shadow items and then the item to textItems. The vertical alignment picks top, the
		/// midpoint or bottom, and any other value maps m_dAlignToValue through axis.egjfl. The
		/// anchor side and the text alignment are set so that the text extends away from that
		/// anchor.
		/// </summary>
		private Arction.RenderingDefinitions.BatchTextDrawItem khsbm(Arction.WinForms.Charting.Axes.AxisY axis, Arction.WinForms.Charting.Titles.AxisYTitle title, int axisX, float top, float bottom, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> textItems)
		{
			float y;
			int x;
			Alignment vertAlign;
			if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
			{
				y = top;
				vertAlign = Alignment.Far;
			}
			else
			{
				if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
				{
					// Example: top 40 and bottom 240 give y 140.
					y = (top + bottom) / 2.0f;
					vertAlign = Alignment.Center;
				}
				else
				{
					if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
					{
						y = bottom;
						vertAlign = Alignment.Near;
					}
					else
					{
						// Reached by any vertical alignment other than Top, Center or Bottom, so
						// the title follows a data value on this axis.
						y = axis.egjfl(title.m_dAlignToValue);
						vertAlign = Alignment.Center;
					}
				}
			}
			Alignment horizAlign;
			if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
			{
				x = axisX - title.m_iDistanceFromAxis;
				horizAlign = Alignment.Near;
			}
			else
			{
				if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
				{
					x = axisX;
					horizAlign = Alignment.Center;
				}
				else
				{
					// Every horizontal alignment other than Left and Center lands here, on the far
					// side of the axis.
					x = axisX + title.m_iDistanceFromAxis;
					horizAlign = Alignment.Far;
				}
			}
			// Y is rounded by adding 0.5 and truncating, so 140.6 becomes 141.
			PointFloat position = new PointFloat(x, (int)(y + 0.5f));
			// The measured size in qqfth must be refreshed before khsbn runs, because khsbn
			// centres the text using qqfth.Width. khsbn then replaces the position and both
			// alignments.
			if (title.qqffk)
			{
				title.qqfth = dsvcm(title.m_strTitleText, title.qqfeg);
				position = khsbn(title, ref vertAlign, ref horizAlign);
			}
			Arction.RenderingDefinitions.BatchTextDrawItem item = new Arction.RenderingDefinitions.BatchTextDrawItem(axis, title, title.m_strTitleText, position, title.qqfeg, title.qqfef, horizAlign, vertAlign, title.m_dAngle, ref title.qqfth);
			// The measured rectangle is stored on the item after construction; it is measured
			// again with the same text and font.
			item.m_rectFTextMeasured = dsvcm(title.m_strTitleText, title.qqfeg);

			// The shadow items returned by aqajm enter the list ahead of the title's own item.
			textItems.AddRange(title.m_shadow.aqajm(item));
			textItems.Add(item);
			return item;
		}
		/// <summary>
		/// Finds the screen position of a title that carries a data-space anchor in qqffj, starting
		/// from qqfey+qqffa and qqfez+qqffb. vertAlign is always set to Center. horizAlign is set
		/// on every path except the early returns, which give a zero point.
		/// </summary>
		private PointFloat khsbn(BorderedFilledTitle title, ref Alignment vertAlign, ref Alignment horizAlign)
		{
			vertAlign = Alignment.Center;
			PointFloat position = new PointFloat(title.qqfey + title.qqffa, title.qqfez + title.qqffb);
			// The data-space placement runs only when ChartTools.wxpmh returns false for the
			// anchor X. Otherwise the base position is kept and only the rotation and alignment
			// steps below apply.
			if (!ChartTools.wxpmh(title.qqffj.X))
			{
				// Default y is a fraction qqffg of the height down to the bottom margin. Example:
				// dsuyz 400, bottom margin 40, qqffg 0.5 give 180.
				float y = (dsuyz - m_viewXY.m_iMarginBottom) * title.qqffg;
				AxisX xAxis = null;
				if ((m_viewXY.m_listXAxes != null) && (m_viewXY.m_listXAxes.Count > 0))
				{
					xAxis = m_viewXY.m_listXAxes[0];
				}
				bool lockAutoPosition = false;
				// For titles owned by an XY series, the series' own X axis (qqffl) replaces the
				// first X axis, and its Y axis (qqffm) maps qqffj.Y. If either axis is missing,
				// the method returns a zero point.
				if (title.qqfec is SeriesBaseXY)
				{
					SeriesBaseXY series = title.qqfec as SeriesBaseXY;
					if (series.qqffl != null)
					{
						xAxis = series.qqffl;
					}
					if (xAxis == null) return new PointFloat();
					if (series.qqffm != null)
					{
						y = series.qqffm.egjfl(title.qqffj.Y);
					}
					else
					{
						return new PointFloat();
					}
					// Only SeriesTitle and PolygonSeriesTitle carry a lock flag; for other owners
					// it stays false.
					if (title is SeriesTitle)
					{
						lockAutoPosition = (title as SeriesTitle).m_bLockAutoPosition;
					}
					else if (title is PolygonSeriesTitle)
					{
						lockAutoPosition = (title as PolygonSeriesTitle).m_bLockAutoPosition;
					}
				}
				// When locked, the title is centred horizontally on the anchor's X pixel and keeps
				// the series-based y.
				if (lockAutoPosition)
				{
					position = new PointFloat(xAxis.mhwpr(title.qqffj.X) - (title.qqfth.Width / 2), y);
				}
				else
				{
					if (title.qqffd)
					{
						// Places the title inside the left margin at fraction qqffc. Example:
						// qqffc 0.5, left margin 60 and width 40 give x 10.
						position = new PointFloat(title.qqffc * m_viewXY.m_iMarginLeft - (title.qqfth.Width / 2), y);
					}
					else
					{
						if (title.qqffe)
						{
							// Places the title inside the right margin. Example: dsuza 800, right
							// margin 100, qqffc 0.5 and width 40 give 700+50-20 = 730.
							position = new PointFloat((dsuza - m_viewXY.m_iMarginRight) + (title.qqffc * m_viewXY.m_iMarginRight) - (title.qqfth.Width / 2), y);
						}
						else
						{
							// In this branch y is taken again from the first Y axis whenever one
							// exists, overriding any series-based value.
							if ((m_viewXY.m_listYAxes != null) && (m_viewXY.m_listYAxes.Count > 0))
							{
								y = m_viewXY.m_listYAxes[0].egjfl(title.qqffj.Y);
							}
							position = new PointFloat(xAxis.mhwpr(title.qqffj.X) - (title.qqfth.Width / 2), y);
						}
					}
				}
			}
			// For any angle that is not a multiple of 360, half the width is added back so the
			// point becomes the text centre. Example: x 80 with width 40 becomes 100, drawn
			// centred.
			if (title.m_dAngle % 360 != 0)
			{
				position.X += (float)(title.qqfth.Width / 2);
				horizAlign = Alignment.Center;
			}
			else
			{
				horizAlign = Alignment.Far;
			}
			// dsuyx is incremented once for each title positioned while it is being dragged.
			if (title.qqfer == UserInteractiveObject.InteractionState.Drag)
			{
				dsuyx++;
			}
			return position;
		}
		/// <summary>
		/// Turns each consecutive pair of points into a segment that spans the plot area between
		/// the margins. Vertical pairs keep their X values and run from the top margin to dsuyz
		/// minus the bottom margin. Horizontal pairs keep their Y values and run across the width.
		/// Null input, or fewer than two points, gives null.
		/// </summary>
		private PointFloat[] khsbo(PointFloat[] points, bool vertical)
		{
			if (points == null)
			{
				return null;
			}
			int count = points.Length;
			float start = 0;
			float end = 0;
			if (vertical)
			{
				start = m_viewXY.m_iMarginTop;
				end = dsuyz - m_viewXY.m_iMarginBottom;
			}
			else
			{
				start = m_viewXY.m_iMarginLeft;
				end = dsuza - m_viewXY.m_iMarginRight;
			}
			// Example: vertical, top margin 20, dsuyz 400 and bottom margin 30 turn points (50,a)
			// and (70,b) into (50,20) and (70,370).
			int pairCount = count / 2;
			PointFloat[] result = null;
			if (pairCount != 0)
			{
				result = new PointFloat[pairCount * 2];
				int index = 0;
				for (int i = 0; i < count; i += 2)
				{
					if (vertical)
					{
						result[index].X = points[i].X;
						result[index++].Y = start;
						result[index].X = points[i + 1].X;
						result[index++].Y = end;
					}
					else
					{
						result[index].X = start;
						result[index++].Y = points[i].Y;
						result[index].X = end;
						result[index++].Y = points[i + 1].Y;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Draws an axis' mini scale: a vertical bar for the Y axis value and a horizontal bar for
		/// the first X axis value, each with end caps and an optional label. Label text goes to
		/// textItems, while bars and label backgrounds are drawn immediately.
		/// </summary>
		private void khsbp(Arction.WinForms.Charting.Axes.AxisY axis, float top, float bottom, int offsetX, int offsetY, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> textItems)
		{
			AxisX xAxis = null;
			if ((m_viewXY.m_listXAxes != null))
			{
				xAxis = m_viewXY.m_listXAxes[0];
			}
			// The step values and format strings are cached on m_miniScale. They are recomputed
			// only while either format string is empty.
			if ((string.IsNullOrEmpty(axis.m_miniScale.qqfjy) || string.IsNullOrEmpty(axis.m_miniScale.qqfjz)))
			{
				// lfmyo is called with half the preferred width in pixels on the X axis and half
				// the preferred height on the Y axis. Its Y result is made positive, and both
				// results are then rounded to user-friendly values, which also yields the format
				// strings.
				axis.m_miniScale.qqfju = m_viewXY.lfmyo(xAxis, (int)axis.m_miniScale.m_preferredSize.m_dWidth / 2, 0, -1, -1);
				axis.m_miniScale.qqfjv = m_viewXY.lfmyo(axis, 0, (int)axis.m_miniScale.m_preferredSize.m_dHeight / 2, -1, -1);
				if (axis.m_miniScale.qqfjv < 0)
				{
					axis.m_miniScale.qqfjv = -axis.m_miniScale.qqfjv;
				}
				axis.m_miniScale.qqfjw = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.qqfju, out axis.m_miniScale.qqfjy, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags)3);
				axis.m_miniScale.qqfjx = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.qqfjv, out axis.m_miniScale.qqfjz, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags)3);
			}
			// The scale's pixel size is the distance between the pixels of 0 and the rounded
			// value, taken as an absolute value. Example: mhwpr(5)=300 and mhwpr(0)=250 give a
			// width of 50.
			int scaleWidth = (int)(xAxis.mhwpr(axis.m_miniScale.qqfjw) - xAxis.mhwpr(0));
			int scaleHeight = (int)(axis.egjfl(axis.m_miniScale.qqfjx) - axis.egjfl(0));
			if (scaleWidth < 0)
			{
				scaleWidth = -scaleWidth;
			}
			if (scaleHeight < 0)
			{
				scaleHeight = -scaleHeight;
			}
			int scaleX = 0;
			float scaleY = 0;
			// When qqfka passes ChartTools.wxpmh, X comes from the alignment within the margins
			// plus m_offset.X and offsetX. Otherwise qqfka is a data value mapped through the X
			// axis, and offsetX is not added.
			if (ChartTools.wxpmh(axis.m_miniScale.qqfka))
			{
				if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					scaleX = m_viewXY.m_iMarginLeft + axis.m_miniScale.m_offset.X;
				}
				else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					// Example: left margin 60, dsuza 800, right margin 40 and width 50 give
					// (60+760)/2 - 25 = 385.
					scaleX = ((m_viewXY.m_iMarginLeft + (dsuza - m_viewXY.m_iMarginRight)) / 2) + axis.m_miniScale.m_offset.X - (scaleWidth / 2);
				}
				else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					scaleX = dsuza - m_viewXY.m_iMarginRight + axis.m_miniScale.m_offset.X - scaleWidth;
				}
				scaleX += offsetX;
			}
			else
			{
				scaleX = (int)xAxis.mhwpr(axis.m_miniScale.qqfka);
			}
			// The vertical position follows the same rule as the horizontal one, using top and
			// bottom, m_offset.Y and offsetY, or the data value qqfkb.
			if (ChartTools.wxpmh(axis.m_miniScale.qqfkb))
			{
				if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					scaleY = top + axis.m_miniScale.m_offset.Y;
				}
				else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					scaleY = (top + bottom) / 2 + axis.m_miniScale.m_offset.Y - (scaleHeight / 2);
				}
				else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					scaleY = bottom + axis.m_miniScale.m_offset.Y - scaleHeight;
				}
				scaleY += offsetY;
			}
			else
			{
				scaleY = axis.egjfl(axis.m_miniScale.qqfkb);
			}
			int lineWidth = 1;
			int capMargin = 2;
			// Caps extend capMargin pixels past each side of the bar. Example: thickness 3 gives a
			// cap length of 7.
			int capLength = axis.m_miniScale.m_iThickness + (capMargin * 2);
			if (axis.m_miniScale.m_bShowY)
			{
				// On a logarithmic Y axis, khrnr reports an informational message and the vertical
				// part is skipped. The horizontal part below still runs.
				if (axis.m_scaleType == ScaleType.Logarithmic)
				{
					khrnr(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, eexkz.snhnm(54708), "", false);
				}
				else
				{
					// The bar leaves one pixel for the top cap, and one more when the direction is
					// Center.
					int barHeight = scaleHeight - lineWidth;
					if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						barHeight -= lineWidth;
					}
					//scale v
					dsvhe.oawkt((new RectangleRD(scaleX, scaleY + lineWidth, axis.m_miniScale.m_iThickness, barHeight)), axis.m_miniScale.qqfef);
					//scale h (top) (incl. axis thickness on plot
					dsvhe.oawkt((new RectangleRD(scaleX - (capLength / 2) + (axis.m_miniScale.m_iThickness / 2), scaleY, capLength, lineWidth)), axis.m_miniScale.qqfef);
					// The bottom cap stays short (capMargin) only when the X bar is also shown and
					// the direction is not Center. Otherwise it is full length.
					int bottomCapLength = capMargin;
					if (!axis.m_miniScale.m_bShowX || axis.m_miniScale.Direction == VerticalDirection.Center)
					{
						bottomCapLength = capLength;
					}
					//scale h (bottom) (incl. axis thickness on plot
					dsvhe.oawkt((new RectangleRD(scaleX - capLength / 2 + axis.m_miniScale.m_iThickness / 2, scaleY + scaleHeight - lineWidth, bottomCapLength, lineWidth)), axis.m_miniScale.qqfef);
					if (axis.m_miniScale.m_labelY.m_bVisible)
					{
						// The label is the rounded value in its cached format, a fixed separator
						// and the axis units text.
						string labelText = axis.m_miniScale.qqfjx.ToString(axis.m_miniScale.qqfjz) + eexkz.snhnm(54772) + axis.m_units.m_strTitleText;
						Alignment vertAlign = Alignment.Center;
						Alignment horizAlign = Alignment.Near;
						int labelX = scaleX - axis.m_miniScale.m_labelY.m_iDistance;
						float labelY = 0;
						// The label sits left of the bar by m_iDistance. Near anchors it at the
						// bar top with Far vertical alignment, Center at the middle, and Far at
						// the bottom with Near.
						if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							vertAlign = Alignment.Far;
							labelY = scaleY;
						}
						else if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
						{
							vertAlign = Alignment.Center;
							labelY = scaleY + scaleHeight / 2;
						}
						else if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
						{
							vertAlign = Alignment.Near;
							labelY = scaleY + scaleHeight;
						}
						Arction.RenderingDefinitions.SharedFont font = axis.m_miniScale.m_labelY.qqfeg;
						Arction.RenderingDefinitions.BatchTextDrawItem item = new Arction.RenderingDefinitions.BatchTextDrawItem(axis.m_miniScale.m_labelY, null, labelText, new PointFloat(labelX, labelY), font, axis.m_miniScale.m_labelY.qqfef, horizAlign, vertAlign, axis.m_miniScale.m_labelY.m_dAngle, ref axis.m_miniScale.m_labelY.qqfth);
						textItems.AddRange(axis.m_miniScale.m_labelY.m_shadow.aqajm(item));
						textItems.Add(item);
						// After the item is queued, the label is measured again. khroz finds its
						// centre, and a background of that size, centred there, is drawn through
						// khsbq with the label's fill, border and angle, without clipping.
						axis.m_miniScale.m_labelY.qqfth = dsvcm(labelText, axis.m_miniScale.m_labelY.qqfeg);
						PointFloat labelCenter = khroz(item, dsvcm);
						RectangleRD labelRect = new RectangleRD(labelCenter.X - (axis.m_miniScale.m_labelY.qqfth.Width / 2), labelCenter.Y - (axis.m_miniScale.m_labelY.qqfth.Height / 2), axis.m_miniScale.m_labelY.qqfth.Width, axis.m_miniScale.m_labelY.qqfth.Height);
						khsbq(labelRect, new PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelY.m_fill, false, Arction.RenderingDefinitions.RectangleRD.Empty, axis.m_miniScale.m_labelY.m_dAngle, axis.m_miniScale.m_labelY.m_border.m_style, (float)axis.m_miniScale.m_labelY.m_border.m_dWidth, axis.m_miniScale.m_labelY.m_border.qqfdz, axis.m_miniScale.m_labelY.m_border.qqfea);
					}
				}
			}
			if (axis.m_miniScale.m_bShowX)
			{
				// On a logarithmic X axis the method reports a message and returns, so the X bar,
				// its ends and its label are skipped.
				if (xAxis.m_scaleType == ScaleType.Logarithmic)
				{
					khrnr(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, eexkz.snhnm(54774), "", false);
					return;
				}
				//scale h (front)
				float barY = scaleY;
				// Bar placement: Center with Y shown puts it at mid-height and drops the left end;
				// Up puts it at the bottom edge; otherwise it lies at scaleY.
				bool drawLeftEnd = true;
				if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center && axis.m_miniScale.m_bShowY)
				{
					barY = scaleY + (scaleHeight / 2) - (axis.m_miniScale.m_iThickness / 2);
					drawLeftEnd = false;
				}
				else if (axis.m_miniScale.m_enumDirection == VerticalDirection.Up)
				{
					barY = scaleY + scaleHeight - axis.m_miniScale.m_iThickness;
				}
				// With the Y bar shown, the X bar starts after its thickness. Example: width 50
				// and thickness 3 give barX scaleX+3 and length 46. Without it, the bar starts at
				// scaleX+1 with length 48, and the left end becomes a full cap centred on the bar.
				int barLength = scaleWidth - axis.m_miniScale.m_iThickness - lineWidth;
				int barX = scaleX + axis.m_miniScale.m_iThickness;
				float leftEndY = scaleY + scaleHeight;
				int leftEndLength = capMargin;
				if (!axis.m_miniScale.m_bShowY)
				{
					barX = scaleX + lineWidth;
					barLength = scaleWidth - (lineWidth * 2);
					leftEndY = barY - (capLength / 2) + (axis.m_miniScale.m_iThickness / 2);
					leftEndLength = capLength;
				}
				//scale h (front)
				dsvhe.oawkt((new RectangleRD(barX, barY, barLength, axis.m_miniScale.m_iThickness)), axis.m_miniScale.qqfef);
				// left ending
				if (drawLeftEnd)
				{
					dsvhe.oawkt((new RectangleRD(scaleX, leftEndY, lineWidth, leftEndLength)), axis.m_miniScale.qqfef);
				}
				//right ending
				dsvhe.oawkt((new RectangleRD(scaleX + scaleWidth - lineWidth, barY - (capLength / 2) + (axis.m_miniScale.m_iThickness / 2), lineWidth, capLength)), axis.m_miniScale.qqfef);
				if (axis.m_miniScale.m_labelX.m_bVisible)
				{
					string labelText = axis.m_miniScale.qqfjw.ToString(axis.m_miniScale.qqfjy) + eexkz.snhnm(54772) + xAxis.m_units.m_strTitleText;
					// The X label's vertical alignment is taken straight from its own setting:
					// Near puts it above the bar by m_iDistance, Center on the bar's middle, and
					// Far below the bar.
					Alignment vertAlign = axis.m_miniScale.m_labelX.m_enumAlign;
					Alignment horizAlign = Alignment.Center;
					int labelX = scaleX + scaleWidth / 2;
					float labelY = 0;
					if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
					{
						labelY = barY - axis.m_miniScale.m_labelX.m_iDistance;
					}
					else if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
					{
						labelY = barY + axis.m_miniScale.m_iThickness / 2;
					}
					else if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
					{
						labelY = barY + axis.m_miniScale.m_iThickness + axis.m_miniScale.m_labelX.m_iDistance;
					}
					Arction.RenderingDefinitions.SharedFont font = axis.m_miniScale.m_labelX.qqfeg;
					Arction.RenderingDefinitions.BatchTextDrawItem item = new Arction.RenderingDefinitions.BatchTextDrawItem(axis.m_miniScale.m_labelX, null, labelText, new PointFloat(labelX, labelY), font, axis.m_miniScale.m_labelX.qqfef, horizAlign, vertAlign, axis.m_miniScale.m_labelX.m_dAngle, ref axis.m_miniScale.m_labelX.qqfth);
					textItems.AddRange(axis.m_miniScale.m_labelX.m_shadow.aqajm(item));
					textItems.Add(item);
					// Here the label size comes from dsvhe.oawle, while the Y label uses dsvcm;
					// khroz still receives dsvcm.
					axis.m_miniScale.m_labelX.qqfth = dsvhe.oawle(labelText, axis.m_miniScale.m_labelX.qqfeg);
					PointFloat labelCenter = khroz(item, dsvcm);
					RectangleRD labelRect = new RectangleRD(labelCenter.X - (axis.m_miniScale.m_labelX.qqfth.Width / 2), labelCenter.Y - (axis.m_miniScale.m_labelX.qqfth.Height / 2), axis.m_miniScale.m_labelX.qqfth.Width, axis.m_miniScale.m_labelX.qqfth.Height);
					khsbq(labelRect, new PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelX.m_fill, false, Arction.RenderingDefinitions.RectangleRD.Empty, axis.m_miniScale.m_labelX.m_dAngle, axis.m_miniScale.m_labelX.m_border.m_style, (float)axis.m_miniScale.m_labelX.m_border.m_dWidth, axis.m_miniScale.m_labelX.m_border.qqfdz, axis.m_miniScale.m_labelX.m_border.qqfea);
				}
			}
		}
		/// <summary>
		/// Draws a rectangle with its fill and border.
		/// </summary>
		/// <param name="rect">Rectangle to draw.</param>
		/// <param name="alignmentPoint">Position of the fill's alignment point in the rectangle.</param>
		/// <param name="fill">Fill properties.</param>
		/// <param name="useClip">Whether clipRect is applied while drawing.</param>
		/// <param name="clipRect">Clipping rectangle used when useClip is set.</param>
		/// <param name="angle">Rotation angle.</param>
		/// <param name="borderType">Border style.</param>
		/// <param name="borderWidth">Border's thickness.</param>
		/// <param name="borderColor">Border's first color.</param>
		/// <param name="borderColor2">Border's second color.</param>
		internal void khsbq(Arction.RenderingDefinitions.RectangleRD rect, Arction.RenderingDefinitions.PointFloat alignmentPoint, Fill fill, bool useClip, Arction.RenderingDefinitions.RectangleRD clipRect, double angle, BorderType borderType, float borderWidth, Arction.RenderingDefinitions.ColorRD borderColor, Arction.RenderingDefinitions.ColorRD borderColor2)
		{
			// Nothing is drawn without a renderer.
			if (dsvhe == null)
			{
				return;
			}
			// With no fill, the call ends early unless a border of positive width is requested.
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				if (borderType == BorderType.None || borderWidth <= 0) return;
			}
			// The current clip is saved and clipRect applied only when useClip is set. It is
			// restored once fill and border are done.
			Arction.RenderingDefinitions.RectangleRD oldClip = dsvhi;
			if (useClip)
			{
				oldClip = dsvhe.oawkr();
				dsvhe.oawks(clipRect);
			}
			if (fill.m_enumStyle != RectFillStyle.None)
			{
				// The fill is submitted before the border, so the border is issued after it.
				khsbx(rect, alignmentPoint, (int)angle, fill, true);
			}
			// For Inner borders, a bitmap's size is clamped to at least one pixel per side.
			// Example: 0.5×20 becomes 1×20.
			Arction.RenderingDefinitions.SizeFloat imageSize = new Arction.RenderingDefinitions.SizeFloat(rect.Width, rect.Height);
			if (borderType != BorderType.None && 0 < borderWidth)
			{
				dsvhe.oawku(rect, alignmentPoint, angle, borderType, borderWidth, borderColor, borderColor2);
				if (borderType == BorderType.Inner)
				{
					if (rect.Width < 1 && rect.Height < 1)
					{
						imageSize = new Arction.RenderingDefinitions.SizeFloat(1, 1);
					}
					else if (rect.Width < 1)
					{
						imageSize = new Arction.RenderingDefinitions.SizeFloat(1, rect.Height);
					}
					else if (rect.Height < 1)
					{
						imageSize = new Arction.RenderingDefinitions.SizeFloat(rect.Width, 1);
					}
				}
			}
			if (useClip)
			{
				dsvhe.oawks(oldClip);
			}
			// A bitmap fill is drawn last, after the border, with the clip set again if useClip is
			// set.
			if (fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				Arction.RenderingDefinitions.RectangleRD previousClip = Arction.RenderingDefinitions.RectangleRD.Empty;
				if (useClip)
				{
					previousClip = dsvhe.oawkr();
					dsvhe.oawks(clipRect);
				}
				// An Inner border shrinks the bitmap area by the border width.
				float borderInset = 0;
				if (borderType == BorderType.Inner)
				{
					borderInset = borderWidth;
				}
				// For layout eexgq.oexqs, the centre is moved by the alignment offset rotated by
				// angle, and the bitmap is drawn centred there. Example: alignment (0,0.5), width
				// 100 and angle 0 move the centre 50 right. Other layouts pass the rectangle
				// centre and the original alignment point.
				if (fill.m_bitmapFill.m_enumLayout == eexgq.oexqs)
				{
					Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
					PointFloat tmpVec = new PointFloat((0.5f - alignmentPoint.X) * rect.Width, (alignmentPoint.Y - 0.5f) * rect.Height);
					PointFloat rotVec = MathRoutines.Rotate(new PointFloat(tmpVec.X, tmpVec.Y), MathRoutines.DegreesAsRadians(angle));
					center.X += (int)rotVec.X;
					center.Y -= (int)rotVec.Y;
					dsvhe.oawlh(new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), center, imageSize, fill.m_bitmapFill, angle, borderInset);
				}
				else
				{
					Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
					dsvhe.oawlh(alignmentPoint, center, imageSize, fill.m_bitmapFill, angle, borderInset);
				}
				if (useClip)
				{
					dsvhe.oawks(previousClip);
				}
			}
		}
		private void khsbr(Arction.WinForms.Charting.Axes.AxisX axis)
		{
		}
		private void khsbs(Arction.WinForms.Charting.Axes.AxisX axis)
		{
		}
		/// <summary>
		/// Outlines m_viewXY.qqflk with four one-pixel solid lines, in the colour
		/// dsuxw.m_tbMarginBorder.qqfij and without anti-aliasing. Right-1 and Bottom-1 keep the
		/// lines inside the rectangle.
		/// </summary>
		private void khsbt()
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.qqfef = dsuxw.m_tbMarginBorder.qqfij;
			lineStyle.m_dWidth = 1;
			lineStyle.m_enumPattern = LinePattern.Solid;
			lineStyle.m_enumAntiAliasing = LineAntialias.None;
			lineStyle.qqfeq = eexeg.nyjwf;
			Arction.RenderingDefinitions.PointFloat[] points = new Arction.RenderingDefinitions.PointFloat[]
			{
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Right - 1, m_viewXY.qqflk.Top),
				
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Bottom - 1),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Right - 1, m_viewXY.qqflk.Bottom - 1),
				
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Bottom - 1),
				
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Right - 1, m_viewXY.qqflk.Top),
				new Arction.RenderingDefinitions.PointFloat(m_viewXY.qqflk.Right - 1, m_viewXY.qqflk.Bottom - 1),
			};
			// oawki turns the four point pairs (top, bottom, left, right) into a primitive, which
			// oawke then draws. The line style is disposed after submission.
			dsvhe.oawke(dsvhe.oawki(points, true, lineStyle, false), true);
			lineStyle.Dispose();
		}

		private void khsbu()
		{
			// Fills the graph area with m_fillGraph, clipped to m_viewXY.qqfll.
			this.khsbw((new Arction.RenderingDefinitions.RectangleRD(m_viewXY.qqflk.X, m_viewXY.qqflk.Y, m_viewXY.qqflk.Width, m_viewXY.qqflk.Height)), m_viewXY.m_fillGraph, true);
		}

		private void khsbv()
		{
			// The control background starts one pixel above and left of the origin. Example:
			// 800×600 gives (-1,-1,801,601).
			if (m_fillBackground != null)
			{

				RectangleRD backgroundRect = new RectangleRD(0, 0, dsuza, dsuyz);
				RectangleRD backgroundRectScreen = new RectangleRD(-1, -1, (int)(backgroundRect.Width + 1), (int)(backgroundRect.Height + 1));
				RectangleRD oldRect = new RectangleRD(m_viewXY.qqfll.X, m_viewXY.qqfll.Y, m_viewXY.qqfll.Width, m_viewXY.qqfll.Height);
				// In the eexem.ovuwk mode, the avlbe transform is reset so dsuzs is filled
				// untransformed, then the transform is restored. m_viewXY.qqfll is put back
				// afterwards in either mode.
				if (dsuyn == eexem.ovuwk)
				{
					System.Drawing.Drawing2D.Matrix oldMatrix = dsvhe.avlbe.Transform;
					dsvhe.avlbe.ResetTransform();
					this.khsbw(dsuzs, m_fillBackground, false);
					dsvhe.avlbe.Transform = oldMatrix;
				}
				else
				{
					this.khsbw(backgroundRectScreen, m_fillBackground, false);
				}

				m_viewXY.qqfll = oldRect;
			}

		}

		/// <summary>
		/// Fills rect with a centred alignment and no rotation. With clipToGraph set, it clips to
		/// m_viewXY.qqfll and then restores the previous clip. A null or None fill draws nothing.
		/// </summary>
		private void khsbw(Arction.RenderingDefinitions.RectangleRD rect, Fill fill, bool clipToGraph)
		{
			if (dsvhe == null || fill == null || fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			Arction.RenderingDefinitions.RectangleRD oldClip = dsvhi;
			if (clipToGraph)
			{
				oldClip = dsvhe.oawkr();
				dsvhe.oawks(m_viewXY.qqfll);
			}
			Arction.RenderingDefinitions.PointFloat alignmentPoint = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			khsbx(rect, alignmentPoint, 0, fill, true);

			if (clipToGraph)
			{
				dsvhe.oawks(oldClip);
			}
		}
		/// <summary>
		/// Builds one fill primitive and draws it. The centre is moved by the alignment offset
		/// rotated by angle, and rounding toward zero is applied to each moved component.
		/// </summary>
		private void khsbx(Arction.RenderingDefinitions.RectangleRD rect, Arction.RenderingDefinitions.PointFloat alignmentPoint, double angle, Fill fill, bool rotate)
		{
			Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
			float width = rect.Width;
			float height = rect.Height;

			Arction.RenderingDefinitions.PointFloat origin = alignmentPoint;
			Arction.RenderingDefinitions.PointFloat offset = new Arction.RenderingDefinitions.PointFloat((0.5f - alignmentPoint.X) * width, 
				(alignmentPoint.Y - 0.5f) * height);
			PointFloat rotVec = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y), -MathRoutines.DegreesAsRadians(-angle));
			center.X += (int)rotVec.X;
			center.Y -= (int)rotVec.Y;

			Arction.RenderingDefinitions.PointFloat newOriginPortion = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			eexkt primitive = null;
			// The gradient angle adds the rotation. Example: angle 30 and gradient 350 give
			// (30+350)%360 = 20.
			double gradientDir360 = fill.m_dGradientDirection % 360;
			double total = ((angle % 360) + gradientDir360) % 360;
			if (rotate)
			{
				// Multiples of 90° with a centred origin use the rectangle form; other angles use
				// the centre-and-size form. For gradient type eexhd.oexhk, both colours are qqfef,
				// so the fill is a single colour.
				if (angle % 90 == 0 && origin.X == 0.5 && origin.Y == 0.5)
				{
					primitive = dsvhe.oawko(rect, angle, fill.qqfef, (fill.m_enumGradientFillType == eexhd.oexhk) ? fill.qqfef : fill.qqfej, total);
				}
				else
				{
					primitive = dsvhe.oawkp(newOriginPortion, center, width, height, (float)angle, fill.qqfef, (fill.m_enumGradientFillType == eexhd.oexhk) ? fill.qqfef : fill.qqfej);
				}
			}
			else
			{
				// Without rotate, the rectangle is drawn unrotated, but the gradient angle still
				// includes angle.
				primitive = dsvhe.oawko(rect, 0, fill.qqfef, (fill.m_enumGradientFillType == eexhd.oexhk) ? fill.qqfef : fill.qqfej, total);
			}

			dsvhe.oawke(primitive, true);
		}

		private void khsby()
		{
			// Does nothing when there are no legend boxes, no renderer, or no visible box.
			if ((m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1) || dsvhe == null)
			{
				return;
			}

			bool hasVisibleLegendBox = false;
			if (m_viewXY.m_listLegendBoxes != null)
			{
				foreach (LegendBoxXY item in m_viewXY.m_listLegendBoxes)
				{
					if (item.m_bVisible)
					{
						hasVisibleLegendBox = true;
						break;
					}
				}
			}
			if (!hasVisibleLegendBox)
				return;

			// m_viewXY.qqfll is saved before khrjt. khsbz is then called for every box index,
			// visible or not, after which qqfll is restored and the clip reset to dsvhi.
			RectangleRD oldRect = new RectangleRD(m_viewXY.qqfll.X, m_viewXY.qqfll.Y, m_viewXY.qqfll.Width, m_viewXY.qqfll.Height);
			khrjt();
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				khsbz(i);
			}
			m_viewXY.qqfll = oldRect;
			dsvhe.oawks(dsvhi);
		}
	}
}
