/*
 * Places and emits text for chart annotations and band titles, and passes X-axis grid tick work on
 * to khsbc. DrawAnnotationText works out a centre point for a multi-row text block from a rounded
 * anchor and the measured text rectangle. It then walks the rows top to bottom, once for shadows
 * and once for the text. Each item is either queued on the annotation or drawn at once through
 * dsvhe.oawky. DrawBandTitle picks a point and alignments from a band rectangle, draws the title
 * box, and submits shadow and text items under a temporarily replaced dsvhe rectangle, then
 * restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Draw one annotation.
		/// 
		/// MarginVert param defines the source of the annotation margin.
		/// Tick coordinate actual margin values are defined by TickMarginsY .
		/// Axis actual margin values are defined by the axis output FromEffective and ToEffective .
		/// TickMarginsY - fFirstTickMarginPx, fLastTickMarginPx 
		/// AxisY output FFrom and FTo - fFirstMarginPx, fLastMarginPx
		/// </summary>
		/// <param name="annotation"></param> 
		private void DrawAnnotationText(AnnotationXY annotation, PointFloat vert, PointFloat horz)
		{
			//Round AnchorPoint
			PointFloat pnt_anchorRounded = new PointFloat(
				(int)vert.X,
				(int)vert.Y);

			//get text style
			BatchTextDrawItem txt;
			// Every row and shadow below shares this one font.
			SharedFont tstyle = annotation.m_textStyle.qqfeg;

			annotation.lnjuo(true);

			PointFloat textAnchor;

			// Measured size of the whole text block; its width and height drive all placement
			// below.
			RectangleRD rectFText = annotation.qqfth;

			//Calculate location to snap the annotation to
			PointFloat pl_dImgPos = new PointFloat(
				(float)(((float)rectFText.Width) * (0.5f - horz.X)),
				(float)(((float)rectFText.Height) * (0.5f - horz.Y)));

			//Must round in into int's - Otherwise the textRendering - sometimes, would have padding errors.
			float xIntPosLeft = pnt_anchorRounded.X + MathRoutines.RoundToInt(pl_dImgPos.X);
			// horz is the fraction of the block that sits left of and above the anchor, so this
			// gives the block centre. With width 100: horz.X 0 gives +50 (anchor at left edge),
			// 0.5 gives 0, and 1 gives -50 (anchor at right edge).
			float yIntPosTop = pnt_anchorRounded.Y + MathRoutines.RoundToInt(pl_dImgPos.Y);

			float frac = rectFText.Width / 2.0f;
			// Block edges lie half the width either side of the centre, e.g. centre 200 and width
			// 100 give 150 and 250; left and right aligned rows are placed against these.
			float xLeft = xIntPosLeft - frac;
			float xRight = xIntPosLeft + frac;

			//Calculate the final measure AnchorPoint
			PointFloat textMeasureAnchor = new PointFloat(
				0.5f,
				0.5f);

			//Make a local copy of angle converted in radians because its not sure if the angle is converted elsewhere in object scope (TextStyle)
			float fAngleRadian = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);

			//Set the measure rect size to 0.
			RectangleRD measure_rect;
			// Only Width and Height are set below; the location stays at its default.
			measure_rect = new RectangleRD();

			//
			//build row by row, normal and for/then shadow
			//
			float kohta_left_top = yIntPosTop - (rectFText.Height / 2.0f);

			// With zero rows nothing is drawn, not even shadows.
			if (annotation.m_iRowCount > 0)
			{
				//Set row height for all lines. The size of all 'rows' 
				measure_rect.Height = annotation.m_fRowHeight;

				// The shadow pass runs first, so shadow items are queued or drawn before the text
				// they sit under.
				if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off)
				{
					for (int r = 0; r < annotation.m_iRowCount; r++)
					{
						string rowstr = annotation.m_sRowStrings[r];

						//Get row-width from its specific place
						measure_rect.Width = annotation.m_fRowWidths[r];

						//LEFT align first once to 'mark' starting point
						if (r == 0)
						{
							// The vertical cursor starts at the block top and first moves half a
							// row to reach row 0's centre; later rows step one full row. Top 100
							// with row height 20 gives centres 110, 130, 150.
							kohta_left_top += measure_rect.Height / 2.0f;
						}

						//Align rows correctly as left, center (default) or right.
						float textAnchorPointRowX;
						// Row centre X for left alignment is xLeft plus half the row width, e.g.
						// 150 + 60/2 = 180; right alignment mirrors this from xRight.
						if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
							textAnchorPointRowX = xLeft + (measure_rect.Width / 2);
						else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
							textAnchorPointRowX = xRight - (measure_rect.Width / 2);
						else //center
							textAnchorPointRowX = xIntPosLeft;

						textAnchor = new PointFloat(textAnchorPointRowX, kohta_left_top);
						// The cursor moves after the anchor is taken, so the next row is one row
						// height lower.
						kohta_left_top += (measure_rect.Height);

						//rotate the anchor point
						if (annotation.m_dAngle % 360.0 != 0.0)
						{
							// Skipped when the angle is a whole multiple of 360, e.g. 720, where
							// 720 % 360 is 0.
							AxisRoundBase.ibktp(pnt_anchorRounded, ref textAnchor, fAngleRadian);
						}

						TextShadow shadow = annotation.m_textStyle.m_shadow;

						// A drop shadow is a single copy shifted by the shadow offset, truncated
						// to whole pixels, in colour qqfef.
						if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
						{
							//Calculate the shadow draw AnchorPoint
							PointFloat txtshadowpos = new PointFloat(
								textAnchor.X + (int)shadow.m_offset.m_iX,
								textAnchor.Y + (int)shadow.m_offset.m_iY);

							// A fresh copy is passed by ref so that anything the callee writes
							// does not reach measure_rect, which the later rows still use.
							RectangleRD sml_rect = new RectangleRD(measure_rect.Location, measure_rect.Size);

							// With layer grouping, items are collected in annotation.qqgyo with a
							// centre measure anchor (0.5, 0.5) instead of being drawn here.
							if (annotation.m_bLayerGrouping)
							{
								txt = new BatchTextDrawItem(annotation, null,
															rowstr,
															txtshadowpos,
															tstyle,
															annotation.m_textStyle.m_shadow.qqfef,
															Alignment.Center, Alignment.Center,
															annotation.m_dAngle,
															ref sml_rect);
								txt.m_pnAnchor = textMeasureAnchor;
								annotation.qqgyo.Add(txt);
							}
							else
							{
								dsvhe.oawky(rowstr, txtshadowpos, textMeasureAnchor, tstyle, annotation.m_textStyle.m_shadow.qqfef, annotation.m_dAngle, ref sml_rect);
							}
						}
						else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
						{
							// High contrast draws eight copies in colour qqfgr, one at each of the
							// eight neighbouring pixels, e.g. (1,-1), (1,0), (1,1), forming a
							// one-pixel ring around the text.
							int[] offx = { 1, 1, 1, 0, -1, -1, -1, 0 };
							int[] offy = { -1, 0, 1, 1, 1, 0, -1, -1 };

							for (int i = 0; i < 8; i++)
							{
								RectangleRD sml_rect = new RectangleRD(measure_rect.Location, measure_rect.Size);

								//Calculate the shadow draw AnchorPoint
								PointFloat txtshadowpos = new PointFloat(
									textAnchor.X + offx[i],
									textAnchor.Y + offy[i]);

								if (annotation.m_bLayerGrouping)
								{
									txt = new BatchTextDrawItem(annotation, null,
																rowstr,
																txtshadowpos,
																tstyle,
																annotation.m_textStyle.m_shadow.qqfgr,
																Alignment.Center, Alignment.Center,
																annotation.m_dAngle,
																ref sml_rect);
									txt.m_pnAnchor = textMeasureAnchor;
									annotation.qqgyo.Add(txt);
								}
								else
								{
									dsvhe.oawky(rowstr, txtshadowpos, textMeasureAnchor, tstyle, annotation.m_textStyle.m_shadow.qqfgr, annotation.m_dAngle, ref sml_rect);
								}
							}
						}
					}
					// Resets the cursor so the text pass starts at the same top as the shadow
					// pass; without this the text rows would land below their shadows.
					kohta_left_top = yIntPosTop - (rectFText.Height / 2.0f);
				}

				for (int r = 0; r < annotation.m_iRowCount; r++)
				{
					string rowstr = annotation.m_sRowStrings[r];

					//Get row-width from its specific place
					measure_rect.Width = annotation.m_fRowWidths[r];

					//LEFT align first once to 'mark' starting point
					if (r == 0)
						kohta_left_top += measure_rect.Height / 2.0f;

					//Align rows correctly as left, center (default) or right.
					float textAnchorPointRowX;
					if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
						textAnchorPointRowX = xLeft + (measure_rect.Width / 2);
					else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
						textAnchorPointRowX = xRight - (measure_rect.Width / 2);
					else //center
						textAnchorPointRowX = xIntPosLeft;

					textAnchor = new PointFloat(textAnchorPointRowX, kohta_left_top);
					kohta_left_top += measure_rect.Height;


					// Whitespace-only rows are not drawn, but the cursor has already moved, so
					// blank lines still take up their height.
					if (!String.IsNullOrWhiteSpace(rowstr))
					{
						//rotate the anchor point
						if (annotation.m_dAngle % 360.0 != 0.0)
						{
							AxisRoundBase.ibktp(pnt_anchorRounded, ref textAnchor, fAngleRadian);
						}

						//Final draw
						if (annotation.m_bLayerGrouping)
						{
							txt = new BatchTextDrawItem(annotation, null,
														rowstr,
														textAnchor,
														tstyle,
														annotation.m_textStyle.qqfef,
														Alignment.Center, Alignment.Center,
														annotation.m_dAngle,
														ref measure_rect);
							txt.m_pnAnchor = textMeasureAnchor;
							annotation.qqgyo.Add(txt);
						}
						else
						{
							// Here measure_rect itself is passed by ref, unlike the copies used
							// for shadows.
							dsvhe.oawky(rowstr, textAnchor, textMeasureAnchor, tstyle, annotation.m_textStyle.qqfef, annotation.m_dAngle, ref measure_rect);
						}
					}
				}
			}
		}
		/// <summary>
		/// Draw band.
		/// </summary>
		/// <param name="pBand"></param>
		private void DrawBandTitle(Band pBand, RectangleRD rcChartArea)
		{
			int txtpx, typx;
			Alignment enTA, enVA;

			// For Y-axis bands the widest rectangle wins, starting from dsvhi. Widths 300 (dsvhi),
			// 200 and 400 pick 400; an empty qqftr keeps dsvhi.
			if (pBand.m_enumBinding == AxisBinding.YAxis)
			{
				RectangleRD rc = dsvhi;
				//find most wide section
				foreach (var yax in pBand.qqftr)
				{
					if (rc.Width < yax.Width) rc = yax;
				}
				if (pBand.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					// Left placement sits inside the border plus one pixel, e.g. X 10 and border 2
					// give 13, and is paired with Far alignment; Right pairs with Near.
					txtpx = (int)Math.Round(rc.X + pBand.m_dBorderWidth) + 1;
					enTA = Alignment.Far;
				}
				else if (pBand.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					txtpx = (int)Math.Round(rc.X + rc.Width / 2.0f);
					enTA = Alignment.Center;
				}
				else //AlignmentHorizontal.Right
				{
					// Right edge less border less one pixel, e.g. X 10, width 300 and border 2
					// give 307.
					txtpx = (int)Math.Round(rc.X + rc.Width - pBand.m_dBorderWidth) - 1;
					enTA = Alignment.Near;
				}

				if (pBand.m_title.m_enumVertAlign == AlignmentVertical.Top)
				{
					typx = (int)Math.Round(rc.Y + pBand.m_dBorderWidth) + 1;
					enVA = Alignment.Far;
				}
				else if (pBand.m_title.m_enumVertAlign == AlignmentVertical.Center)
				{
					typx = (int)Math.Round(rc.Y + rc.Height / 2.0f);
					enVA = Alignment.Center;
				}
				else //AlignmentVertical.Bottom
				{
					typx = (int)Math.Round(rc.Y + rc.Height - pBand.m_dBorderWidth) - 1;
					enVA = Alignment.Near;
				}
			}
			else
			{
				if (pBand.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					txtpx = (int)Math.Round(dsvhi.X + pBand.m_dBorderWidth) + 1;
					enTA = Alignment.Far;
				}
				else if (pBand.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					txtpx = (int)Math.Round(dsvhi.X + dsvhi.Width / 2.0f);
					enTA = Alignment.Center;
				}
				else //AlignmentHorizontal.Right
				{
					txtpx = (int)Math.Round(dsvhi.X + dsvhi.Width - pBand.m_dBorderWidth) - 1;
					enTA = Alignment.Near;
				}

				if (pBand.m_title.m_enumVertAlign == AlignmentVertical.Top)
				{
					typx = (int)Math.Round(dsvhi.Y + pBand.m_dBorderWidth) + 1;
					enVA = Alignment.Far;
				}
				else if (pBand.m_title.m_enumVertAlign == AlignmentVertical.Center)
				{
					typx = (int)Math.Round(dsvhi.Y + dsvhi.Height / 2.0f);
					enVA = Alignment.Center;
				}
				else //AlignmentVertical.Bottom
				{
					typx = (int)Math.Round(dsvhi.Y + dsvhi.Height - pBand.m_dBorderWidth) - 1;
					enVA = Alignment.Near;
				}
			}
			// Offsets are added after rounding, so they shift the title by whole pixels.
			txtpx += pBand.m_title.m_offset.m_iX;
			typx += pBand.m_title.m_offset.m_iY;
			PointFloat txtpos = new PointFloat(txtpx, typx);
			// When set, khsbn replaces the whole position, offsets included, and may change both
			// alignments through ref.
			if (pBand.m_title.qqffk)
			{
				txtpos = khsbn(pBand.m_title, ref enVA, ref enTA);
			}
			// The title is drawn at 90% of its font size.
			SharedFont txtft = new SharedFont(pBand.m_title.qqfeg, pBand.m_title.qqfeg.Size * 0.9f);
			List<BatchTextDrawItem> ttt = new List<BatchTextDrawItem>();
			// qqfth is swapped for the measurement in the smaller font while the item is built by
			// ref, and put back at the end so the stored value is unchanged after the call.
			RectangleRD oldrr = pBand.m_title.qqfth;
			pBand.m_title.qqfth = dsvcm(pBand.m_title.m_strTitleText, txtft);
			BatchTextDrawItem t1 = new BatchTextDrawItem(pBand.m_title, pBand.m_title, pBand.m_title.m_strTitleText, txtpos, txtft, pBand.m_title.qqfef, enTA, enVA, pBand.m_title.m_dAngle, ref pBand.m_title.qqfth);
			t1.m_rectFTextMeasured = dsvcm(pBand.m_title.m_strTitleText, txtft);

			// Shadow items go first in the batch so the main text follows them.
			ttt.AddRange(pBand.m_title.m_shadow.aqajm(t1));
			ttt.Add(t1);

			PointFloat a = khroz(t1, dsvcm);
			// Box of the measured size centred on point a, handed to khsbq with fill and border
			// before the text batch is submitted.
			RectangleRD te = new RectangleRD(a.X - (pBand.m_title.qqfth.Width / 2.0f), a.Y - (pBand.m_title.qqfth.Height / 2.0f), pBand.m_title.qqfth.Width, pBand.m_title.qqfth.Height);

			khsbq(te, new PointFloat(0.5f, 0.5f), pBand.m_title.m_fill, pBand.m_title.m_bLimitInsideGraphMargins, m_viewXY.qqfll, pBand.m_title.m_dAngle, pBand.m_title.m_border.m_style, (float)pBand.m_title.m_border.m_dWidth, pBand.m_title.m_border.qqfdz, pBand.m_title.m_border.qqfea);
			// Saves dsvhe's current rectangle so it can be set back once the batch is submitted.
			RectangleRD re = dsvhe.oawkr();

			// Four cases: limited with Y binding uses qqflk; limited with X binding uses the chart
			// area's horizontal span with qqflk's vertical span; unlimited with Y binding uses the
			// chart area's span from 0 with height dsuyz; unlimited with X binding uses dsvhi.
			if (pBand.m_title.m_bLimitInsideGraphMargins)
			{
				RectangleRD rclmt = m_viewXY.qqflk;
				if (pBand.m_enumBinding == AxisBinding.YAxis)
				{
					dsvhe.oawks(rclmt);
				}
				else
				{
					dsvhe.oawks(new RectangleRD(rcChartArea.X, rclmt.Y, rcChartArea.Width, rclmt.Height));
				}
			}
			else
			{
				if (pBand.m_enumBinding == AxisBinding.YAxis)
				{
					dsvhe.oawks(new RectangleRD(rcChartArea.X, 0, rcChartArea.Width, dsuyz));
				}
				else
				{
					dsvhe.oawks(dsvhi);
				}
			}


			pBand.m_title.qqfth = oldrr;
			dsvhe.oawkq(ttt);
			dsvhe.oawks(re);
		}

		/// <summary>
		/// Calculates the gridline coordinates.
		/// </summary>
		/// <param name="axis">AxisX.</param>
		/// <param name="LeftMarg">int.</param>
		/// <param name="RightMarg">int.</param>
		/// <param name="firstTickMargin">double.</param>
		/// <param name="lastTickMargin">double.</param>
		/// <param name="iCount">int.</param>
		/// <param name="e2">eexgc.</param>
		private void DrawAxisXGridTicks(AxisX axis, int LeftMarg, int RightMarg, double firstTickMargin, double lastTickMargin, int iCount, eexgc e2)
		{
			// No work is done when there is no major grid or it is hidden.
			if (axis.m_majorGrid == null || !axis.m_majorGrid.m_bVisible)
				return;

			// Fresh empty lists are made on every call and passed by ref to khsbc.
			List<BatchTextDrawItem> glb = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> glt = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> gla = new List<BatchTextDrawItem>();

			// The vertical span passed is the top margin of m_viewXY with the height of qqflk.
			khsbc(axis, LeftMarg, RightMarg, m_viewXY.m_iMarginTop, m_viewXY.qqflk.Height, 0,
						firstTickMargin, lastTickMargin,
						false, false, false,
						true, false, ref glb, ref glt, ref gla, e2);
		}
	}
}
