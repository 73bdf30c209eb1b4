/*
 * Lays out and emits text for XY chart items: multi-row annotation text with optional shadows,
 * band titles, and a pass-through for an X axis's major grid. Each piece of text becomes a
 * BatchTextDrawItem that is either queued (on the annotation's xmjto list, or in a local list for
 * band titles) or drawn at once through rdxsi.tdbqt. Annotation rows are placed from the
 * annotation's measured bounds, anchor and multi-line alignment, then rotated about the truncated
 * position. Band titles swap in a temporary xmioi and a temporary rdxsi region, restoring both
 * after drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM._gjers;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Fills;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewCircular;
using Arction.Wpf.ChartingMVVM.Views.ViewPie;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewTernary;
using Arction.Wpf.ChartingMVVM.Views.ViewXYZ;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		private void csmiv(Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY annotation, PointFloat position, PointFloat anchor)
		{
			// Casting truncates rather than rounds (10.7 becomes 10); this integer point is the
			// pivot for every row rotation below.
			PointFloat point1f6 = new PointFloat((int) position.X, (int) position.Y);
			SharedFont sf = annotation.m_textStyle.xmhzl;
			annotation.edmnj(true);
			PointFloat pf;
			BatchTextDrawItem bf;
			PointFloat point2f6 = new PointFloat(0.5f, 0.5f);
			RectangleRD bounds = annotation.xmioi;
			// Shifts the text centre so that the anchor lands on the position: with width 100 and
			// anchor X 0, the centre moves +50, making the position the left edge; anchor 0.5
			// leaves it unchanged.
			PointFloat point1f7 = new PointFloat(bounds.Width * (0.5f - anchor.X), bounds.Height * (0.5f - anchor.Y));
			float num5 = point1f6.X + Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt(point1f7.X);
			float num6 = point1f6.Y + Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt(point1f7.Y);
			float width6 = (float) bounds.Width / 2f;
			// num7 and num8 are the left and right edges of the whole text block, used to align
			// shorter rows.
			float num7 = num5 - width6;
			float num8 = num5 + width6;
			float f6 = SharpDX.MathUtil.DegreesToRadians((float) annotation.m_dAngle);
			RectangleRD a;
			a = new RectangleRD();
			// num9 starts at the block's top edge; the first row adds half a row height so each
			// row's y is its vertical centre.
			float num9 = num6 - bounds.Height / 2f;
			if (0 < annotation.m_iRowCount)
			{
				a.Height = annotation.m_fRowHeight;
				if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off)
				{
					// Shadows are emitted in a full pass before the main text so that the text is
					// queued or drawn after them and lands on top.
					for (int j = 0; j < annotation.m_iRowCount; j++)
					{
						string s3 = annotation.m_sRowStrings[j];
						a.Width = annotation.m_fRowWidths[j];
						if (j == 0)
							num9 += a.Height / 2f;
						float num10;
						// Example: centre 200, block width 100 (num7 150, num8 250), row width 40:
						// Left gives 170, Right gives 230, otherwise 200.
						if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
							num10 = num7 + a.Width / 2f;
						else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
							num10 = num8 - a.Width / 2f;
						else
							num10 = num5;

						pf = new PointFloat(num10, num9);
						num9 += a.Height;
						// Rotation is skipped for exact multiples of 360 degrees, including 0.
						if (annotation.m_dAngle % 360.0 != 0.0)
							AxisRoundBase.qfnsd(point1f6, ref pf, f6);

						TextShadow ts2 = annotation.m_textStyle.m_shadow;
						if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
						{
							PointFloat point1f9 = new PointFloat(pf.X + ts2.m_offset.m_iX, pf.Y + ts2.m_offset.m_iY);
							// A fresh copy is passed by ref, so changes made by the callee cannot
							// alter the shared row rectangle a.
							RectangleRD rect13 = new RectangleRD(a.Location, a.Size);
							if (annotation.m_bLayerGrouping)
							{
								bf = new BatchTextDrawItem(annotation, null, s3, point1f9, sf, annotation.m_textStyle.m_shadow.xmhzk, Alignment.Center, Alignment.Center,
									annotation.m_dAngle, ref rect13);
								// Anchor (0.5, 0.5) makes the point the centre of the text,
								// matching the centre computed above.
								bf.m_pnAnchor = point2f6;
								annotation.xmjto.Add(bf);
							}
							else
								rdxsi.tdbqt(s3, point1f9, point2f6, sf, annotation.m_textStyle.m_shadow.xmhzk, annotation.m_dAngle, ref rect13);
						}
						else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
						{
							// The two tables pair up into the eight one-pixel neighbours around
							// the row, drawn in the xmibw colour to outline the text.
							int[] iXOffsets = {1, 1, 1, 0, -1, -1, -1, 0};
							int[] iYOffsets = {-1, 0, 1, 1, 1, 0, -1, -1};
							for (int i = 0; i < 8; i++)
							{
								RectangleRD rect11 = new RectangleRD(a.Location, a.Size);
								PointFloat point1f3 = new PointFloat(pf.X + iXOffsets[i], pf.Y + iYOffsets[i]);
								if (annotation.m_bLayerGrouping)
								{
									bf = new BatchTextDrawItem(annotation, null, s3, point1f3, sf, annotation.m_textStyle.m_shadow.xmibw,
										Alignment.Center, Alignment.Center, annotation.m_dAngle, ref rect11);
									bf.m_pnAnchor = point2f6;
									annotation.xmjto.Add(bf);
								}
								else
									rdxsi.tdbqt(s3, point1f3, point2f6, sf, annotation.m_textStyle.m_shadow.xmibw, annotation.m_dAngle,
										ref rect11);
							}
						}
					}

					// Resets the row cursor so the main pass starts at the same top row as the
					// shadow pass.
					num9 = num6 - bounds.Height / 2f;
				}

				for (int k = 0; k < annotation.m_iRowCount; k++)
				{
					string s4 = annotation.m_sRowStrings[k];
					a.Width = annotation.m_fRowWidths[k];
					if (k == 0)
						num9 += a.Height / 2f;
					float num11;
					if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
						num11 = num7 + a.Width / 2f;
					else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
						num11 = num8 - a.Width / 2f;
					else
						num11 = num5;

					pf = new PointFloat(num11, num9);
					num9 += a.Height;
					// Blank or whitespace rows still advance num9 but emit nothing in this pass;
					// the shadow pass has no such check.
					if (!string.IsNullOrWhiteSpace(s4))
					{
						if (annotation.m_dAngle % 360.0 != 0.0)
							AxisRoundBase.qfnsd(point1f6, ref pf, f6);

						if (annotation.m_bLayerGrouping)
						{
							bf = new BatchTextDrawItem(annotation, null, s4, pf, sf, annotation.m_textStyle.xmhzk, Alignment.Center, Alignment.Center,
								annotation.m_dAngle, ref a);
							bf.m_pnAnchor = point2f6;
							annotation.xmjto.Add(bf);
						}
						else
							rdxsi.tdbqt(s4, pf, point2f6, sf, annotation.m_textStyle.xmhzk, annotation.m_dAngle, ref a);
					}
				}
			}
		}

		private void csmiw(Arction.Wpf.ChartingMVVM.SeriesXY.Band band, RectangleRD bounds)
		{
			int num1 = 0;
			int num2 = 0;
			Alignment arEnd1;
			Alignment arEnd2;
			// For an X-axis band the title uses the widest of the xmiot rectangles, or rdxsm if
			// none is wider; otherwise it uses xmiov.
			RectangleRD rect3 = this.rdxsm;
			if (band.m_enumBinding == AxisBinding.XAxis)
			{
				foreach (RectangleRD rectangleRd in band.xmiot)
				{
					if (rect3.Width < rectangleRd.Width)
						rect3 = rectangleRd;
				}
			}
			else
				rect3 = band.xmiov;

			// Edge placements sit inside the border plus one pixel. Example: X 10, width 100,
			// border 2 gives Left 13, Center 60, Right 107.
			if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
			{
				num1 = MathRoutines.RoundToInt(rect3.X + band.m_dBorderWidth) + 1;
				arEnd1 = Alignment.Far;
			}
			else if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
			{
				num1 = MathRoutines.RoundToInt(rect3.X + rect3.Width / 2f);
				arEnd1 = Alignment.Center;
			}
			else
			{
				num1 = MathRoutines.RoundToInt(rect3.X + rect3.Width - band.m_dBorderWidth) - 1;
				arEnd1 = Alignment.Near;
			}

			if (band.m_title.m_enumVertAlign == AlignmentVertical.Top)
			{
				num2 = MathRoutines.RoundToInt(rect3.Y + band.m_dBorderWidth) + 1;
				arEnd2 = Alignment.Far;
			}
			else if (band.m_title.m_enumVertAlign == AlignmentVertical.Center)
			{
				num2 = MathRoutines.RoundToInt(rect3.Y + rect3.Height / 2f);
				arEnd2 = Alignment.Center;
			}
			else
			{
				num2 = MathRoutines.RoundToInt(rect3.Y + rect3.Height - band.m_dBorderWidth) - 1;
				arEnd2 = Alignment.Near;
			}

			// Offsets are added after rounding, so they move the title in whole pixels.
			num1 += band.m_title.m_offset.m_iX;
			num2 += band.m_title.m_offset.m_iY;
			PointFloat point1f2 = new PointFloat(num1, num2);
			// When xmiap is set, csmjj supplies the point and may rewrite both alignments; note
			// that the vertical one is passed first.
			if (band.m_title.xmiap)
				point1f2 = this.csmjj(band.m_title, ref arEnd2, ref arEnd1);
			// The title is drawn at 90% of its font size, e.g. 10 becomes 9.
			SharedFont sharedFont = new SharedFont(band.m_title.xmhzl, band.m_title.xmhzl.Size * 0.9f);
			List<BatchTextDrawItem> list = new List<BatchTextDrawItem>();
			RectangleRD rectangleRD1 = band.m_title.xmioi;
			// xmioi is temporarily replaced by the size measured with the reduced font; the item
			// below takes it by ref, and the saved value is put back before drawing.
			band.m_title.xmioi = this.rdxnq(band.m_title.m_strTitleText, sharedFont);
			BatchTextDrawItem item = new BatchTextDrawItem(band.m_title, band.m_title, band.m_title.m_strTitleText, point1f2, sharedFont,
				band.m_title.xmhzk, arEnd1, arEnd2, band.m_title.m_dAngle, ref band.m_title.xmioi);

			item.m_rectFTextMeasured = rdxnq(band.m_title.m_strTitleText, sharedFont);

			// Shadow items from iasig go into the list ahead of the title item, so they are drawn
			// first.
			list.AddRange(band.m_title.m_shadow.iasig(item));
			list.Add(item);

			PointFloat point1f3 = this.cslws(item, rdxnq);

			// The fill and border rectangle is centred on the point from cslws and sized from the
			// measured title.
			RectangleRD destRect = new RectangleRD(point1f3.X - band.m_title.xmioi.Width / 2f, point1f3.Y - band.m_title.xmioi.Height / 2f,
				band.m_title.xmioi.Width, band.m_title.xmioi.Height);
			this.csmjm(destRect, new PointFloat(0.5f, 0.5f), band.m_title.m_fill, band.m_title.m_bLimitInsideGraphMargins,
				this.m_viewXY.xmigm, band.m_title.m_dAngle, band.m_title.m_border.m_style, (float) band.m_title.m_border.m_dWidth,
				band.m_title.m_border.xmhze, band.m_title.m_border.xmhzf);

			// The value from tdbqm is kept and handed back to tdbqn after drawing, so the region
			// set here does not carry over to later text.
			RectangleRD rect5 = this.rdxsi.tdbqm();
			if (band.m_title.m_bLimitInsideGraphMargins)
			{
				RectangleRD plotBounds = this.m_viewXY.xmigl;
				// Y-axis bands use the full xmigl rectangle; X-axis bands keep its vertical extent
				// but take the band's horizontal extent.
				if (band.m_enumBinding == AxisBinding.YAxis)
					this.rdxsi.tdbqn(plotBounds);
				else
					this.rdxsi.tdbqn(new RectangleRD(bounds.X, plotBounds.Y, bounds.Width, plotBounds.Height));
			}
			else if (band.m_enumBinding == AxisBinding.XAxis)
				this.rdxsi.tdbqn(new RectangleRD(bounds.X, 0.0f, bounds.Width, this.rdxkb));
			else
				this.rdxsi.tdbqn(this.rdxsm);

			band.m_title.xmioi = rectangleRD1;
			// All shadow and title items go to the renderer in one call.
			this.rdxsi.tdbql((IEnumerable<BatchTextDrawItem>) list);
			this.rdxsi.tdbqn(rect5);
		}

		private void csmix(Arction.Wpf.ChartingMVVM.Axes.AxisX axis, int position, int length, double minimum, double maximum, int offset,
			ryecr context)
		{
			// Nothing is built when the axis has no major grid or the grid is hidden.
			if (axis.m_majorGrid == null || !axis.m_majorGrid.m_bVisible)
				return;
			List<BatchTextDrawItem> batchTextDrawItemList1 = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> batchTextDrawItemList2 = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> batchTextDrawItemList3 = new List<BatchTextDrawItem>();
			// Three empty lists are passed by ref along with the top margin and the xmigl height;
			// the results are not used further here.
			this.csmiy(axis, position, length, this.m_viewXY.m_iMarginTop, this.m_viewXY.xmigl.Height, 0, minimum, maximum, false, false, false, true,
				false, ref batchTextDrawItemList1, ref batchTextDrawItemList2, ref batchTextDrawItemList3, context);
		}
	}
}
