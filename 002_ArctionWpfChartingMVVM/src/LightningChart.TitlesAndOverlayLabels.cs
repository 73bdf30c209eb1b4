/*
 * Draws the chart title and overlay labels of this chart through the render device m_rd, and
 * reruns the automatic series-title placement of the XY view. csmdl measures the title and gets
 * its placement from csmdp, keeping the result in rdxld. It draws the frame through csmdi and
 * sends the text, its shadow items and an optional highlight colour from csmdm as one batch. In an
 * XY view it also stores an axis-space anchor in xmiao. csmdo draws a single overlay label, and
 * csmdn recalculates label locations under a temporary rdxjp value. Every method that changes
 * m_rd's clip rectangle reads the old one first and sets it back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Drawing;
using Font_ = System.Drawing.Font;
using Arction.RenderingEngine;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;
using Arction.RenderingDefinitions;
using System.Resources;
using Arction.DirectX;

namespace Arction.Wpf.ChartingMVVM
{
	#region LightningChart
	/// <summary>
	/// Use LightningChart control to add graphs into your WPF applications.
	/// </summary>
	[System.ComponentModel.Description( "Chart control." )]
	[System.ComponentModel.DefaultProperty( "ChartBackground" )]
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region WPF specific

		/// <summary>
		/// Draws the chart title of the given view, with its frame and shadow, and stores the title bounds.
		/// </summary>
		/// <param name="view">View whose title is drawn.</param>
		private void csmdl( Views.ViewBase view )
		{
			// Nothing is drawn unless there is a view, a render device and a title whose
			// m_bVisible is set.
			if ( view != null && m_rd != null && m_title != null && m_title.m_bVisible )
			{
				if ( m_title != null ) m_title.yspxo( this );
				// The clip rectangle is cleared so the title can also be drawn in the margins
				// around the graph; the saved value is set back after the batch has been drawn.
				var oldClipRect = m_rd.GetClipRect();
				m_rd.SetClipRect( RectangleRD.Empty );

				m_title.xmioo = RectangleRD.Empty;     // NOT only for mouse highlight, but because we recalc every frame

				// hvgey creates view.xmidx when it is missing, because the next condition and the
				// highlight check below dereference view.xmidx.hqqbf.
				if ( view.xmidx == null )
					view.hvgey();

				// The placement is kept in rdxld and recomputed only on the first draw, or
				// whenever the title is the object held in view.xmidx.hqqbf, which is the same
				// condition that selects the highlight colour below.
				if ( rdxld == null || ( view != null && m_title == view.xmidx.hqqbf ) )
					rdxld = csmdp( view, rdxnq );

				List<BatchTextDrawItem> arrTextDrawItems = new List<BatchTextDrawItem>();
				// Do hardware rendering
				{
					SharedFont font = m_title.xmhzl;
					// The text size is measured only while xmioi is still Empty; the cached
					// rectangle is then passed by ref into the batch item.
					if ( m_title.xmioi == RectangleRD.Empty )
						m_title.xmioi = rdxnq( m_title.m_strTitleText, font );

					BatchTextDrawItem item = new BatchTextDrawItem(
						m_title, m_title, m_title.m_strTitleText, rdxld.ahewh, font, m_title.xmhzk, rdxld.ahewg, rdxld.ahewf, m_title.m_dAngle, ref m_title.xmioi );

					// cslws returns the centre of the text, so the bounds are centred on it: a
					// centre of (400, 20) with a 120x24 text gives bounds (340, 8, 120, 24).
					PointFloat pos = cslws( item, rdxnq );
					var bounds = new RectangleRD( pos.X - m_title.xmioi.Width / 2, pos.Y - m_title.xmioi.Height / 2, m_title.xmioi.Width, m_title.xmioi.Height );
					// xmioo keeps the same rectangle with every coordinate truncated to whole
					// pixels.
					m_title.xmioo = new RectangleRD( (int)bounds.Location.X, (int)bounds.Location.Y, (int)bounds.Size.Width, (int)bounds.Size.Height );
					m_title.hvljx();

					// Draw the title rectangle
					csmdi( bounds, new PointFloat( 0.5f, 0.5f ), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle,
						m_title.m_border.m_style, ( float )m_title.m_border.m_dWidth, m_title.m_border.xmhze, m_title.m_border.xmhzf, false );

					// Draw the title text shadow.
					arrTextDrawItems.AddRange( m_title.m_shadow.iasig( item ) );
					// Mouse highlight color
					if ( view != null && m_title == view.xmidx.hqqbf )
					{
						// The highlight colour replaces the item colour only when a highlight mode
						// other than None is set.
						if ( m_title.m_mouseHighlight != Highlight.None )
						{
							item.m_color = csmdm( m_title );
						}
					}

					// In an XY view the title uses its own axes xmiaq and xmiar, or else the first
					// axis of each list; if either axis is still null, xmiao keeps its previous
					// value.
					if ( view != null && view is Views.ViewXY.ViewXY )
					{
						Views.ViewXY.ViewXY xy = view as Views.ViewXY.ViewXY;
						Double x, y;
						Axes.AxisX xAxis = m_title.xmiaq;
						Axes.AxisY yAxis = m_title.xmiar;
						if ( xAxis == null && xy.m_listXAxes != null && xy.m_listXAxes.Count > 0 )
							xAxis = xy.m_listXAxes[ 0 ];
						if ( yAxis == null && xy.m_listYAxes != null && xy.m_listYAxes.Count > 0 )
							yAxis = xy.m_listYAxes[ 0 ];
						if ( xAxis != null && yAxis != null )
						{
							// The point passed on is the placement position shifted by half of the
							// title's width and height; fpfky and kwhvm turn it into x and y,
							// which are stored together as xmiao.
							xAxis.fpfky( (int)( rdxld.ahewh.X + m_title.xmioo.Width / 2 ), out x, false );
							yAxis.kwhvm( rdxld.ahewh.Y + m_title.xmioo.Height / 2, out y );
							m_title.xmiao = new PointDouble2D( x, y );
						}

					}

					// The main text item is appended after the shadow items returned by iasig, so
					// it comes last in the batch list.
					arrTextDrawItems.Add( item );
					m_rd.SetClipRect( RectangleRD.Empty );
					m_rd.DrawRotatedStringBatch( arrTextDrawItems, false );
					// The batch items are disposed only after DrawRotatedStringBatch has used
					// them, and then the saved clip rectangle is set back.
					foreach ( BatchTextDrawItem i in arrTextDrawItems )
						i.Dispose();
					m_rd.SetClipRect( oldClipRect );
				}
			}
		}


		/// <summary>
		/// Returns the text colour used while a title is highlighted. In Blink mode it increments
		/// rdxjz and returns the gradient at 50 between the text colour and rdxjh. Otherwise it
		/// returns the RGB inverse of the text colour, keeping alpha: (200, 50, 0) becomes (55,
		/// 205, 255).
		/// </summary>
		internal ColorRD csmdm( Titles.BorderedFilledTitle title )
		{
			//calc inversion
			int r = title.xmhzk.R;
			int g = title.xmhzk.G;
			int b = title.xmhzk.B;

			if ( title.m_mouseHighlight == Highlight.Blink )
			{
				rdxjz++;
				return title.xmhzk.CalculateGradient( rdxjh, 50 );
			}

			// Inverting a colour near mid grey gives almost the same colour, so white is used
			// instead. For example, (130, 128, 127) would invert to (125, 127, 128).
			if ( Math.Abs( r - g ) < 5 && Math.Abs( r - b ) < 5 && Math.Abs( r - 128 ) < 10 )
			{
				return ColorRD.White;
			}
			else
			{
				return ColorRD.FromArgb( title.xmhzk.A, 255 - r, 255 - g, 255 - b );
			}
		}

		/// <summary>
		/// Runs only when series-title auto placement is enabled and xmied holds at least one
		/// entry.
		/// </summary>
		private void csmdn( bool xAxisScrolling )
		{

			if ( m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement
			  && 0 < m_viewXY.m_autoLabelLocator.xmied.Count )
			{
				// rdxjp is switched to yfydl only for CalculateLocations and set back before gwrvs
				// runs with the clip limited to m_viewXY.xmigm.
				ryeba originalScaling = rdxjp;
				rdxjp = ryeba.yfydl;
				m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = xAxisScrolling;
				m_viewXY.m_autoLabelLocator.CalculateLocations();
				rdxjp = originalScaling;
				RectangleRD oldClipRect = m_rd.GetClipRect();
				m_rd.SetClipRect( m_viewXY.xmigm );
				m_viewXY.m_autoLabelLocator.gwrvs();
				m_rd.SetClipRect( oldClipRect );
			}
		}

		/// <summary>
		/// Draws one overlay label in this order: background shadow, filled and bordered box, then
		/// text with its optional text shadow. Each step is optionally clipped to the graph area.
		/// </summary>
		private void csmdo( OverlayElements.OverlayLabel label )
		{
			if ( label.m_bVisible )
			{
				RectangleRD textSize;
				// An empty text takes its size from the fill bitmap (xmhyz by xmhza) instead of
				// measuring text.
				if ( label.m_strText != "" )
					textSize = rdxnq( label.m_strText, label.m_textStyle.xmhzl );
				else
					textSize = new RectangleRD( 0, 0, label.m_fill.Bitmap.xmhyz, label.m_fill.Bitmap.xmhza );
				// The measured size is written back to label.m_size, and the float copies are used
				// for all later geometry.
				label.m_size.Width = textSize.Width;
				float widthF = (float)label.m_size.Width;
				label.m_size.Height = textSize.Height;
				float heightF = (float)label.m_size.Height;

				RectangleRD oldClipRect = RectangleRD.Empty;

				// By default the clip limit covers the whole chart, rdxkc wide by rdxkb high; with
				// an XY view it is m_viewXY.xmigl instead.
				RectangleRD limitClipRect = new RectangleRD( 0, 0, rdxkc, rdxkb );
				if ( m_viewXY != null )
					limitClipRect = m_viewXY.xmigl;
				if ( label.m_bLimitInsideGraphMargins )
				{
					oldClipRect = m_rd.GetClipRect();
					m_rd.SetClipRect( limitClipRect );
				}

				// relative size for dimension drawing
				PointFloat relSize = new PointFloat( ( float )label.m_pnAnchor.m_dX, ( float )label.m_pnAnchor.m_dY );

				// Draw shadow
				if ( label.m_shadow.m_bVisible )
				{

					// The box shadow is a temporary solid Fill in the shadow colour, drawn at the
					// label rectangle moved by the shadow offset and disposed right after use.
					Fill shadowFill = new Fill( null );
					shadowFill.xmhzk = label.m_shadow.xmhzk;
					shadowFill.m_enumGradientFillType = GradientFill.Solid;

					var location = new RectangleRD(
						( float )( label.m_pnLocation.X - widthF / 2 + label.m_shadow.m_offset.m_iX ),
						( float )( label.m_pnLocation.Y - heightF / 2 + label.m_shadow.m_offset.m_iY ),
						widthF, heightF );

					cslrc( location, relSize, label.m_dAngle, shadowFill, true, true );
					shadowFill.Dispose();
				}

				// rdxlt is the label rectangle centred on m_pnLocation: a location of (200, 100)
				// with a size of 80x20 gives (160, 90, 80, 20).
				rdxlt = new RectangleRD(
					( float )( label.m_pnLocation.m_dX - widthF / 2 ),
					( float )( label.m_pnLocation.m_dY - heightF / 2 ),
					widthF, heightF );

				csmdi( rdxlt, relSize, label.m_fill, label.m_bLimitInsideGraphMargins, limitClipRect, label.m_dAngle,
					label.m_border.m_style, ( float )label.m_border.m_dWidth, label.m_border.xmhze, label.m_border.xmhzf, false );

				//Create object position.
				PointFloat objLocation = new PointFloat(), pos2 = new PointFloat();
				// jdyls uses the size, location, anchor, alignments, angle and distance to produce
				// objLocation, the text start point, and pos2, which is passed to every
				// DrawRotatedString call as its offset argument.
				ryedb.jdyls( new SizeFloat( ( float )label.m_size.m_dWidth, ( float )label.m_size.m_dHeight ),
					new PointFloat( ( float )label.m_pnLocation.m_dX, ( float )label.m_pnLocation.m_dY ), relSize, label.m_textStyle.m_enumHorizAlign,
					label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out objLocation, out pos2 );

				PointFloat offset = new PointFloat( pos2.X, pos2.Y );
				// bDirectionReversal is true when CutOnEdges is set and the label angle is a
				// multiple of 90 degrees, such as 0, 90 or -180; only then is the text clipped to
				// the label's rotated bounds.
				bool bDirectionReversal = ( label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0 );

				//Draw string
				if ( label.m_textStyle.m_bVisible )
				{
					if ( bDirectionReversal )
					{
						RectangleRD clipRectangle = m_rd.CalcRotatedRectBoundsRect(
							new SizeFloat( widthF, heightF ),
							label.m_dAngle, new PointFloat( relSize.X, relSize.Y ),
							new PointFloat( ( float )label.m_pnLocation.m_dX, ( float )label.m_pnLocation.m_dY ) );
						// When margins also limit the label, the text clip is the intersection of
						// both rectangles, so neither limit is lost.
						if ( label.m_bLimitInsideGraphMargins )
							m_rd.SetClipRect( RectangleRD.Intersect( m_rd.GetClipRect(), clipRectangle ) );
						else
							m_rd.SetClipRect( clipRectangle );
					}
					RectangleRD bounds = RectangleRD.Empty;
					SharedFont font = label.m_textStyle.xmhzl;
					// A drop shadow is one copy of the text moved by both the text offset and the
					// shadow offset. Every text copy is rotated by the text angle plus the label
					// angle.
					if ( label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow )
					{
						PointFloat shadowOffset = new PointFloat( objLocation.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX, objLocation.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY );
						m_rd.DrawRotatedString( label.m_strText, shadowOffset, offset, font,
							label.m_textStyle.m_shadow.xmhzk, label.m_textStyle.m_dAngle + label.m_dAngle, ref bounds );
					}
					else if ( label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast )
					{
						// The paired dx/dY entries give all eight one-pixel neighbours, for
						// example (1, -1), (1, 0) and (1, 1). This draws an outline in xmibw
						// around the text before the main text is drawn.
						int[] dx = new int[] {1,1,1,0,-1,-1,-1,0 };
						int[] dY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
						for ( int shadowIndex = 0; shadowIndex < 8; shadowIndex ++)
						{
							PointFloat shadowOffset = new PointFloat( objLocation.X + label.m_textStyle.m_offset.m_iX + dx[shadowIndex], objLocation.Y + label.m_textStyle.m_offset.m_iY + dY[shadowIndex] );
							m_rd.DrawRotatedString( label.m_strText, shadowOffset, offset, font,
								label.m_textStyle.m_shadow.xmibw, label.m_textStyle.m_dAngle + label.m_dAngle, ref bounds );
						}
					}
					// The main text is drawn after any shadow copies, at objLocation plus the text
					// offset.
					m_rd.DrawRotatedString( label.m_strText, new PointFloat( objLocation.X + label.m_textStyle.m_offset.m_iX, objLocation.Y + label.m_textStyle.m_offset.m_iY ),
						offset, font, label.m_textStyle.xmhzk, label.m_textStyle.m_dAngle + label.m_dAngle, ref bounds );
				}

				//Restore clip rectangles.
				if ( label.m_bLimitInsideGraphMargins || bDirectionReversal )
					m_rd.SetClipRect( oldClipRect );
			}
		}

		/// <summary>
		/// Computes the title placement as an ryecc: ahewh is the anchor point, ahewg the
		/// horizontal alignment, and ahewf is always Center. Without a view or a title, a default
		/// ryecc is returned.
		/// </summary>
		private ryecc csmdp( Views.ViewBase view, yvqdy measureText )
		{
			// Calculate placement on the graph
			ryecc tp = new ryecc();
			// Reference for caclculation
			if ( view == null || m_title == null )
			{
				return tp;
			}

			tp.ahewf = Alignment.Center;
			// Scale dependency
			float top = 0, bottom = 0, left = 0, right = 0;
			bool bReferToMargins = false;
			// Margins are read only from XY or polar views, and only those set bReferToMargins;
			// the XY top margin is also reduced by rdxrx.
			if ( view is Views.ViewXY.ViewXY )
			{
				Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
				bReferToMargins = true;
				top = viewXY.m_iMarginTop;
				bottom = viewXY.m_iMarginBottom;
				left = viewXY.m_iMarginLeft;
				right = viewXY.m_iMarginRight;
				top -= rdxrx;
			}
			if ( view is Views.ViewPolar.ViewPolarBase )
			{
				Views.ViewPolar.ViewPolarBase viewPolar = view as Views.ViewPolar.ViewPolarBase;
				bReferToMargins = true;
				top = viewPolar.m_iMarginTop;
				bottom = viewPolar.m_iMarginBottom;
				left = viewPolar.m_iMarginLeft;
				right = viewPolar.m_iMarginRight;
			}
			float offset = 0;
			int vertSize = 0;
			int counter = 0;
			float heightTitle = 0;

			SharedFont font = m_title.xmhzl;
			// The title is re-measured if its cached size is Empty or has zero height. heightTitle
			// is half of the truncated height, so a height of 25.7 gives 12.5.
			if ( m_title.xmioi == RectangleRD.Empty || m_title.xmioi.Height == 0 )
				m_title.xmioi = measureText( m_title.m_strTitleText, font );
			heightTitle = ( int )m_title.xmioi.Height / 2f;

			// Location of top
			if ( ( int )m_title.m_enumAlign >= ( int )ChartTitleAlignment.TopLeft &&
				( int )m_title.m_enumAlign <= ( int )ChartTitleAlignment.TopRight )
			{
				// The range test relies on the top alignments lying between TopLeft and TopRight
				// in the enum. With margins, the title is centred in the top margin and raised by
				// the extent of the first visible X axis at 0 percent.
				if ( bReferToMargins )
				{
					if ( view is Views.ViewXY.ViewXY )
					{
						Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
						if ( viewXY.m_listXAxes != null )
						{
							foreach ( Arction.Wpf.ChartingMVVM.Axes.AxisX axis in viewXY.m_listXAxes ?? new System.Collections.Generic.List<Axes.AxisX>() )
							{
								// vertSize adds the axis thickness, the tick length for Near or
								// Center ticks, and the gap plus font height for Near labels. For
								// example, 2 + 5 + 3 + 14 = 24 with a 60 pixel margin gives an
								// offset of 30 - 24 = 6.
								if ( axis.m_bVisible && axis.m_dPositionInPercents == 0 )
								{
									//top axis, above view
									RectangleRD objSize = measureText( ryehn.relyo( 31304 ), axis.m_labelsFont );
									int fontheight = ( int )objSize.Height;
									// Axis thickness is centered out of bounds.
									vertSize += ( int )axis.m_dAxisThickness;
									//Add tick height.
									if ( axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible )
									{
										if ( axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Near )
										{
											vertSize += axis.m_majorTickStyle.m_iLineLength;
										}
										else if ( axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center )
										{
											vertSize += axis.m_majorTickStyle.m_iLineLength;
										}
									}
									counter = vertSize;

									// adorned out of bounds
									if ( axis.m_enumLabelsPos == Alignment.Near )
									{
										vertSize += ( int )axis.m_dLabelTickGap + fontheight;
									}
									// labels on the axis
									else if ( axis.m_enumLabelsPos == Alignment.Center )
									{
										// counter holds the extent before labels; centred labels
										// only add the part of half the font height that goes past
										// it.
										if ( axis.xmjln / 2 > counter )
											vertSize += fontheight / 2 - counter;
									}
									break;
								}
							}
						}
						if ( viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count )
						{
							bool flag = false;
							// legendbox
							if ( viewXY.m_listLegendBoxes != null )
							{
								foreach ( Views.ViewXY.LegendBoxXY legendBox in viewXY.m_listLegendBoxes ?? new System.Collections.Generic.List<Views.ViewXY.LegendBoxXY>() )
								{
									// A visible legend box whose position value is 0 to 2 sets the
									// offset to half of xmiop instead of the margin-based value.
									if ( legendBox.m_bVisible && ( int )legendBox.m_position >= 0 && ( int )legendBox.m_position <= 2 )
									{
										offset = m_title.xmiop / 2f;
										flag = true;
										break;
									}
								}
							}
							// simple legend box not used
							if ( !flag )
							{
								offset = top / 2 - vertSize;
							}
						}
						else
						{
							offset = top / 2 - vertSize;
						}
					}
					else
					{
						offset = top / 2 - vertSize;
					}
				}
				else
				{
					// Without margins the title's centre sits half its height below the top edge.
					offset = m_title.xmioi.Height / 2;
				}
			}
			// BOTTOM
			else if ( ( int )m_title.m_enumAlign >= ( int )ChartTitleAlignment.BottomLeft &&
				( int )m_title.m_enumAlign <= ( int )ChartTitleAlignment.BottomRight )
			{
				// The bottom case mirrors the top one: it uses the first visible X axis at 100
				// percent, Far ticks and labels, legend positions 5 to 7, and measures from the
				// chart height rdxkb.
				if ( bReferToMargins )
				{
					if ( view is Views.ViewXY.ViewXY )
					{
						Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
						if ( viewXY.m_listXAxes != null )
						{
							foreach ( Arction.Wpf.ChartingMVVM.Axes.AxisX axis in viewXY.m_listXAxes ?? new System.Collections.Generic.List<Axes.AxisX>() )
							{
								if ( axis.m_bVisible && axis.m_dPositionInPercents == 100 )
								{
									//bottom axis, below view
									RectangleRD objSize = measureText( ryehn.relyo( 31304 ), axis.m_labelsFont );
									int fontheight = ( int )objSize.Height;
									// Axis thickness is centered out of bounds.
									vertSize += ( int )axis.m_dAxisThickness;
									//Add tick height.
									if ( axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible )
									{
										if ( axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Far )
										{
											vertSize += axis.m_majorTickStyle.m_iLineLength;
										}
										else if ( axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center )
										{
											vertSize += axis.m_majorTickStyle.m_iLineLength;
										}
									}
									counter = vertSize;

									// adorned out of bounds
									if ( axis.m_enumLabelsPos == Alignment.Far )
									{
										vertSize += ( int )axis.m_dLabelTickGap + fontheight;
									}
									// labels on the axis
									else if ( axis.m_enumLabelsPos == Alignment.Center )
									{
										if ( axis.xmjln / 2 > counter )
											vertSize += fontheight / 2 - counter;
									}
									break;
								}
							}
						}
						if ( viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count )
						{
							bool flag = false;
							// legendbox
							if ( viewXY.m_listLegendBoxes != null )
							{
								foreach ( Views.ViewXY.LegendBoxXY legendBox in viewXY.m_listLegendBoxes ?? new System.Collections.Generic.List<Views.ViewXY.LegendBoxXY>() )
								{
									if ( legendBox.m_bVisible && ( int )legendBox.m_position >= 5 && ( int )legendBox.m_position <= 7 )
									{
										offset = rdxkb - m_title.xmiop / 2f;
										flag = true;
										break;
									}
								}
							}
							// simple legend box not used
							if ( !flag )
							{
								offset = rdxkb - bottom / 2 + vertSize;
							}
						}
						else
						{
							offset = rdxkb - bottom / 2 + vertSize;
						}
					}
					else
					{
						offset = rdxkb - bottom / 2 + vertSize;
					}
				}
				else
				{
					offset = rdxkb - m_title.xmioi.Height / 2;
				}
			}
			else
			{
				//CENTER
				offset = rdxkb / 2f;
			}

			// FINAL ALIGNMENT
			float x = 0, y = 0;
			// With any border, y holds the border width; an Outer border adds it once more, moving
			// the title inward from the edge it is aligned to.
			BorderType borderType = m_title.m_border.m_style;
			if ( borderType != BorderType.None )
			{
				y = ( float )m_title.m_border.m_dWidth;
			}
			// Left alignments get ahewg Far, centred ones Center, and right ones Near. Top cases
			// add the border width to the vertical offset, while bottom cases subtract it for an
			// Outer border.
			switch ( m_title.m_enumAlign )
			{
				case ChartTitleAlignment.TopLeft: // Top left
					x = m_title.m_offset.m_iX + ( borderType == BorderType.Outer ? y : 0 );
					offset += y + m_title.m_offset.m_iY + ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeft: // Bottom left
					x = m_title.m_offset.m_iX + ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY - ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Far;
					break;
				case ChartTitleAlignment.TopLeftMargin: // Top left margin
					x = left + m_title.m_offset.m_iX + ( borderType == BorderType.Outer ? y : 0 );
					offset += y + m_title.m_offset.m_iY + ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeftMargin: // Bottom left margin
					x = left + m_title.m_offset.m_iX + ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY - ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Far;
					break;
				case ChartTitleAlignment.TopCenter: // Top center
					x = rdxkc / 2f + m_title.m_offset.m_iX;
					offset += y + m_title.m_offset.m_iY + ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Center;
					break;
				case ChartTitleAlignment.BottomCenter: // Bottom center
					x = rdxkc / 2f + m_title.m_offset.m_iX;
					offset += m_title.m_offset.m_iY - ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Center;
					break;
				case ChartTitleAlignment.TopRightMargin: // Top right margin
					x = rdxkc - right + m_title.m_offset.m_iX - ( borderType == BorderType.Outer ? y : 0 );
					offset += y + m_title.m_offset.m_iY + ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRightMargin: // Bottom right margin
					x = rdxkc - right + m_title.m_offset.m_iX - ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY - ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Near;
					break;
				case ChartTitleAlignment.TopRight: // Top right
					x = rdxkc + m_title.m_offset.m_iX - ( borderType == BorderType.Outer ? y : 0 );
					offset += y + m_title.m_offset.m_iY + ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRight: // Bottom right
					x = rdxkc + m_title.m_offset.m_iX - ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY - ( borderType == BorderType.Outer ? y : 0 );
					tp.ahewg = Alignment.Near;
					break;
				case ChartTitleAlignment.LeftCenter: // Left center
					x = m_title.m_offset.m_iX + ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY;
					tp.ahewg = Alignment.Far;
					break;
				case ChartTitleAlignment.RightCenter: // Right center
					x = rdxkc + m_title.m_offset.m_iX - ( borderType == BorderType.Outer ? y : 0 );
					offset += m_title.m_offset.m_iY;
					tp.ahewg = Alignment.Near;
					break;
			}
			// if scale has hit the top
			if ( offset < heightTitle )
			{
				offset = heightTitle;
			}
			//if scale has hit the bottom
			if ( rdxkb - heightTitle < offset )
			{
				offset = rdxkb - heightTitle;
			}
			// The computed position is truncated to whole pixels.
			tp.ahewh.X = ( int )x;
			tp.ahewh.Y = ( int )offset;

			// Apply dynamic positioning
			if ( m_title.xmiap )
			{
				PointFloat tmpLocation = csmeh( m_title, ref tp.ahewf, ref tp.ahewg );
				tp.ahewh.X = tmpLocation.X;
				tp.ahewh.Y = tmpLocation.Y;
			}

			return tp;
		}

		/// <summary>
		/// Maps a pair of alignments to anchor fractions: Near gives 1, Far gives 0, and any other
		/// value gives 0.5, so (Near, Center) becomes (1, 0.5).
		/// </summary>
		private PointFloat csmdq( Alignment horizontal, Alignment vertical )
		{
			PointFloat rep;
			rep = new PointFloat();
			if ( horizontal == Alignment.Near )
			{
				rep.X = 1.0f;
			}
			else if ( horizontal == Alignment.Far )
			{
				rep.X = 0;
			}
			else
			{
				rep.X = 0.5f;
			}
			if ( vertical == Alignment.Near )
			{
				rep.Y = 1.0f;
			}
			else if ( vertical == Alignment.Far )
			{
				rep.Y = 0;
			}
			else
			{
				rep.Y = 0.5f;
			}
			return rep;
		}

		#endregion
	}
	#endregion //LightningChart
}
