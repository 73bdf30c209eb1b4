/*
 * Builds and draws one 3D chart axis (line, drag-nib borders, major and minor ticks, tick labels,
 * title and units) and caches the generated geometry and text on the axis object. draw rebuilds
 * that cache only when the axis is flagged dirty, has no axis lines yet, its title needs
 * recalculation, or it blinks during user interaction; otherwise it reuses what an earlier call
 * stored. A rebuild takes two corners of the clipping box, chosen by dimension, location and
 * orientation plane, and derives tick, border and tick-line points through getAxisCoordinates. It
 * then produces axis values by auto, custom, logarithmic or linear spacing and projects them to
 * screen to place labels, title and units. Drawing sets blend states and draws the lines with view
 * rotation off. It then draws title and units background boxes, restores transforms and depth
 * state, and hands the text items back through the out parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

using Arction.RenderingEngine;
using Arction.RenderingEngine9;
using Arction.RenderingEngine11;
using Arction.RenderingDefinitions;
using SharpDX;
using TimeoutException = Arction.RenderingDefinitions.TimeoutException;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Axes.LogarithmicAxes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.SeriesPie;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.SeriesSmith;
using Arction.Wpf.ChartingMVVM.SeriesTernary;
using Arction.Wpf.ChartingMVVM.SeriesVolume;

using PointFloat = Arction.RenderingDefinitions.PointFloat;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Drawing

		#region draw ( Axis )
		/// <summary>
		/// Returns the cached lists and items themselves through the out parameters, not copies, so
		/// a later rebuild that clears m_listAxisLabels also empties the list an earlier caller
		/// received.
		/// </summary>
		private void draw(Axes.Axis3DBase axis3D, out List<BatchTextDrawItem> axisLabels, out BatchTextDrawItem unitsBatchTextDrawItem, 
			out List<BatchTextDrawItem> unitsShadowBatchTextItems, out BatchTextDrawItem titleBatchTextDrawItem, out List<BatchTextDrawItem> titleShadowBatchTextItems)
		{
			// Every output starts as null so each early return leaves them defined; only the final
			// block and the fullOptimization null path fill them.
			axisLabels = null;
			unitsBatchTextDrawItem = null;
			unitsShadowBatchTextItems = null;
			titleBatchTextDrawItem = null;
			titleShadowBatchTextItems = null;


			// Without a 3D view no point can be placed, so the method reports at Debug severity
			// and returns with all outputs null.
			if (m_view3D == null)
			{
				showException(MessageSeverity.Debug, MessageType.NullReference, m_view3D, "m_viewXY.m_surface == null", null, false, null);
				return;
			}

			// Update axis visibility for being able to check axis view port overlapping.
			if (axis3D != null) axis3D.UpdateVisible(m_view3D);

			// With fullOptimization null no clipping box or camera exists to build from, so the
			// title and units items from the last rebuild are handed back unchanged and axisLabels
			// stays null. This path reads axis3D fields directly, so it needs a non-null axis.
			if (fullOptimization == null)
			{
				axisLabels = null;
				unitsBatchTextDrawItem = axis3D.m_generatedUnitsText; 
				unitsShadowBatchTextItems = axis3D.m_generatedUnitsTextShadows; 
				titleBatchTextDrawItem = axis3D.m_generatedTitleText; 
				titleShadowBatchTextItems = axis3D.m_generatedTitleTextShadows;
				return;
			}

			// Rebuild triggers: explicit flag, no generated axis lines yet, a title needing
			// recalculation, or a blinking highlight during user interaction. The last one forces
			// a rebuild on every call, so blink colors are re-applied each time.
			if (axis3D.m_bRebuildNeeded == true || axis3D.m_generatedAxisLines == null || 
				(axis3D.m_title != null && axis3D.m_title.m_recalcNeeded == true) ||
				(axis3D.m_bUserInteraction == true && axis3D.m_mouseHighlight == Highlight.Blink))
			{
				// Every axis end point chosen below is one of these clipping-box corners.
				ClippingCorners3D clippingBox = fullOptimization.GetClippingCorners();

				// Title and units items are cleared here and recreated only if they are visible,
				// so a hidden title or units leaves null after the rebuild.
				unitsBatchTextDrawItem = null;
				titleBatchTextDrawItem = null;
				unitsShadowBatchTextItems = null;
				titleShadowBatchTextItems = null;
				axis3D.m_generatedTitleText = null;
				axis3D.m_generatedTitleTextShadows = null;
				axis3D.m_generatedUnitsText = null;
				axis3D.m_generatedUnitsTextShadows = null;

				DrawData axisLinesDrawData, border1DrawData, border2DrawData;

				// The label list object is reused; clearing it here empties the list returned by
				// earlier calls.
				axis3D.m_listAxisLabels.Clear();

				// Initialize draw data
                Int32 axisLineArgb = axis3D.m_axisColorRD.ToArgb();
                // Both drag-nib borders start in the nib color; only the highlight branch below
                // can change one of them.
                Int32 border1Argb = axis3D.m_axisDragNib.m_colorRD.ToArgb();
                Int32 border2Argb = axis3D.m_axisDragNib.m_colorRD.ToArgb();
				// Fixed line width handed to Initialize3DAxisDrawData for the axis and border draw
				// data.
				Int32 tickLineWidth = 6;

				// If mouse blinking, change selected axis colors.
				if (axis3D.m_mouseHighlight != Highlight.None)
				{
                    // filter1, filter2 and filter3 mark an axis on the back, front or left side,
                    // by either its relative direction or its wall side. The checks below pick
                    // which of border1, border2 or the axis line gets the highlight color.
                    bool filter1 = axis3D.m_axis1Orientation == Axis3DBase.RelativeDirection.Back || axis3D.m_axis2Orientation == Axis3DBase.WallSide.XZbackAxis;
                    bool filter2 = axis3D.m_axis1Orientation == Axis3DBase.RelativeDirection.Front || axis3D.m_axis2Orientation == Axis3DBase.WallSide.XZfrontAxis;
                    bool filter3 = axis3D.m_axis1Orientation == Axis3DBase.RelativeDirection.Left || axis3D.m_axis2Orientation == Axis3DBase.WallSide.YZleftAxis;

                    // Blink uses the mouse blink highlight color and counts calls in
                    // m_blinkCounter; any other highlight uses the default outline color. In both
                    // cases border1 wins over border2 through the else-if, and a YZleftAxis wall
                    // side never recolors either border.
                    if (axis3D.m_mouseHighlight == Highlight.Blink)
					{
						m_blinkCounter++;

						if (filter1 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.YZleftAxis)
						{
							border1Argb = m_axisMouseBlinkHighlightColorRD.ToArgb();
						}
						else if (filter2 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.YZleftAxis)
						{
							border2Argb = m_axisMouseBlinkHighlightColorRD.ToArgb();
						}

						// The axis line itself is recolored for left-side axes unless the wall
						// side is the XZ front or XZ back axis.
						if (filter3 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.XZfrontAxis && axis3D.m_axis2Orientation != Axis3DBase.WallSide.XZbackAxis)
						{
							axisLineArgb = m_axisMouseBlinkHighlightColorRD.ToArgb();
						}
					}
					else
					{
						if (filter1 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.YZleftAxis)
						{
							border1Argb = ExtensionsClass.ToArgbInt(DefaultColors.DefaultAxisOutlineColor);
						}
						else if (filter2 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.YZleftAxis)
						{
							border2Argb = ExtensionsClass.ToArgbInt(DefaultColors.DefaultAxisOutlineColor);
						}

						if (filter3 && axis3D.m_axis2Orientation != Axis3DBase.WallSide.XZfrontAxis && axis3D.m_axis2Orientation != Axis3DBase.WallSide.XZbackAxis)
						{
							axisLineArgb = ExtensionsClass.ToArgbInt(DefaultColors.DefaultAxisOutlineColor);
						}
					}
				}

				// Length of the axis.
				Double axisLen = 0;

				// Initialize arrays for the lines.
				m_rd.Initialize3DAxisDrawData(axisLineArgb, border1Argb, border2Argb, tickLineWidth, axis3D.m_bReversed, out axisLinesDrawData, out border1DrawData, out border2DrawData);

                // Write cursor passed by ref to the vertex updates; it is reset to zero before
                // each DrawData is filled so each starts at its first vertex.
                Int32 axisLinesIndex = 0;
				// axis1Beginning and axis1End come from the location branches; the title and units
				// points are filled only in their own blocks near the end of the rebuild.
				Vector3
					axis1Beginning = new Vector3(),
					axis1End = new Vector3(),
					titleOffset = new Vector3(),
					title1Beginning = new Vector3(),
					title1End = new Vector3(),
					units1Beginning = new Vector3(),
					units1End = new Vector3(),
					unitsOffset = new Vector3();

				// Passed to every vertex update below, so all axis geometry is transformed as
				// left-handed.
				Boolean isLeftHanded = true;

				// axis1Pos, axis2Pos and axis3Pos are the X, Y and Z offsets added to tick base
				// points. A location branch fixes the two that belong to the other dimensions from
				// the chosen edge, and the tick loops fill the one along the axis per value.
				float
					alignmentOffset = 0.0f, gap = 0.0f, majorTickLength = 0, labelTickGap = 0.0f, minoraxisLength = 0,
					axis1Pos = 0.0f, axis2Pos = 0.0f, axis3Pos = 0.0f;

				// Axis thickness in world units. alignmentOffset becomes -axisOffset or
				// -axisOffset / 2 depending on alignment, so a thickness of 8 gives -8 or -4, and
				// 0 for any other alignment.
				float axisOffset = (float)axis3D.m_dAxisThickness;
				// When true, the title or units offset takes the sign each branch uses for outside
				// placement; false uses the opposite sign.
				Boolean titleEstimateRequired = false;
				Boolean unitsEstimateRequired = false;
				float titleDistance = 0.0f, unitsDistance = 0.0f;


				// Units alignment and distance are read only inside this block, so without a title
				// unitsEstimateRequired stays false and unitsDistance stays 0, which makes
				// unitsOffset a zero vector and places units on the axis line itself.
				if (axis3D.m_title != null)
				{
					if (axis3D.m_title != null)
					{
						// Any of the three Outside alignments counts; the Inside alignments and
						// any other value keep the opposite offset sign.
						titleEstimateRequired = axis3D.m_title.Alignment== AxisTitleAlignment3D.OutsideBeginning || 
							axis3D.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter ||
							axis3D.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd;

						titleDistance = (float)axis3D.m_title.m_dDistanceToAxis;
					}
					if (axis3D.m_units != null)
					{
						unitsEstimateRequired = axis3D.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning || 
							axis3D.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter ||
							axis3D.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd;
						
						unitsDistance = (float)axis3D.m_units.m_dDistanceToAxis;
					}
				}

				// Tick lengths stay 0 when no style is set; these values feed getAxisCoordinates
				// and the custom tick length shifts.
				if (axis3D.m_majorTickStyle != null)
				{
					majorTickLength = (float)axis3D.m_majorTickStyle.m_iLineLength;
				}

				if (axis3D.m_minorTickStyle != null)
				{
					 minoraxisLength = (float)axis3D.m_minorTickStyle.m_iLineLength;
				}


				// Default when no location branch matches; each branch overwrites it with the
				// plane that holds the ticks and labels.
				Plane3D targetPlane= Plane3D.XY;

				//********************
				// Axis = X dimension
				//*******************

				if (axis3D.m_dimension == AxisDimension3D.X)
				{
					// The cast follows m_dimension, so an axis whose dimension disagrees with its
					// runtime type throws here.
					AxisX3D axisX = (AxisX3D)axis3D;
					// Along X the axis length is the view width; GetTickPositionInPlotArea3D maps
					// values into it.
					axisLen = fullOptimization.m_dimensions.m_dWidth;

					// Each location branch takes the two clipping corners of its edge as start and
					// end and fixes the two non-axis tick offsets. Then, per orientation plane, it
					// sets the alignment offset, gets gap and labelTickGap from findRangeInside or
					// findRangeOutside, and picks the signs of the title and units offsets.
					if (axisX.m_location == AxisXLocation3D.TopFront)
					{
						axis1Beginning = clippingBox.Point_FrontTopLeft;
						axis1End = clippingBox.Point_FrontTopRight;

						axis2Pos = clippingBox.Point_FrontTopLeft.Y;
						axis3Pos = clippingBox.Point_FrontTopLeft.Z;

						// Top front edge in the XY plane: Inside alignment shifts by the full
						// thickness and the inside range is used; an outside title with distance
						// 20 gets offset (0, 20, 0), an inside one (0, -20, 0).
						if (axisX.m_orientationPlane == PlaneXAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, titleDistance, 0);
							else
								titleOffset = new Vector3(0, -titleDistance, 0);	


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, -unitsDistance, 0);
						}
						else
						{
							// Same edge in the XZ plane switches to Outside alignment, the outside
							// range and Z offsets: an outside title with distance 20 gets (0, 0,
							// -20).
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);


							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, -titleDistance);	
							else
								titleOffset = new Vector3(0, 0, titleDistance);
							

							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, -unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, unitsDistance);
						}
					}

					else if (axisX.m_location == AxisXLocation3D.TopBack)
					{
						// Top back edge: both planes test Inside alignment and use
						// findRangeInside; in the XZ plane the title and units Z signs are the
						// reverse of the top front XZ case.
						axis1Beginning = clippingBox.Point_BackTopLeft;
						axis1End = clippingBox.Point_BackTopRight;

						axis2Pos = clippingBox.Point_BackTopLeft.Y;
						axis3Pos = clippingBox.Point_BackTopLeft.Z;

						if (axisX.m_orientationPlane == PlaneXAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, titleDistance, 0);
							else
								titleOffset = new Vector3(0, -titleDistance, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, -unitsDistance, 0);
						}
						else
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, titleDistance);
							else
								titleOffset = new Vector3(0, 0, -titleDistance);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, -unitsDistance);
						}
					}

					else if (axisX.m_location == AxisXLocation3D.BottomFront)
					{
						// Bottom front edge: both planes use Outside alignment and
						// findRangeOutside; outside titles and units go to minus their distance
						// along Y (XY plane) or Z (XZ plane).
						axis1Beginning = clippingBox.Point_FrontBottomLeft;
						axis1End = clippingBox.Point_FrontBottomRight;

						axis2Pos = clippingBox.Point_FrontBottomLeft.Y;
						axis3Pos = clippingBox.Point_FrontBottomLeft.Z;

						if (axisX.m_orientationPlane == PlaneXAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, -titleDistance, 0);
							else
								titleOffset = new Vector3(0, titleDistance, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, -unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, unitsDistance, 0);
						}
						else
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset; 
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, -titleDistance);
							else
								titleOffset = new Vector3(0, 0, titleDistance);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, -unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, unitsDistance);
						}
					}
					else if (axisX.m_location == AxisXLocation3D.BottomBack)
					{
						// Bottom back edge: the XY plane matches the bottom front XY case, while
						// the XZ plane uses Inside alignment, findRangeInside and plus the
						// distance along Z for outside titles.
						axis1Beginning = clippingBox.Point_BackBottomLeft;
						axis1End = clippingBox.Point_BackBottomRight;

						axis2Pos = clippingBox.Point_BackBottomLeft.Y;
						axis3Pos = clippingBox.Point_BackBottomLeft.Z;

						if (axisX.m_orientationPlane == PlaneXAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, -titleDistance, 0);
							else
								titleOffset = new Vector3(0, titleDistance, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, -unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, unitsDistance, 0);
						}
						else
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, titleDistance);
							else
								titleOffset = new Vector3(0, 0, -titleDistance);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, -unitsDistance);
						}
					}
				}

				//********************
				// Axis = Y dimension
				//*******************

				else if (axis3D.m_dimension == AxisDimension3D.Y)
				{
					// Y axes run from the bottom to the top corner of a vertical edge, with length
					// taken from the view height; axis1Pos and axis3Pos are fixed from that edge
					// and axis2Pos is set per tick.
					AxisY3D axisY = (AxisY3D)axis3D;
					axisLen = fullOptimization.m_dimensions.m_dHeight;

					// Front left edge: both planes use Outside alignment and findRangeOutside;
					// outside titles move by minus their distance along X in the XY plane and
					// along Z in the YZ plane.
					if (axisY.m_location == AxisYLocation3D.FrontLeft)
					{
						axis1Beginning = clippingBox.Point_FrontBottomLeft;
						axis1End = clippingBox.Point_FrontTopLeft;

						axis1Pos = clippingBox.Point_FrontTopLeft.X;
						axis3Pos = clippingBox.Point_FrontTopLeft.Z;

						if (axisY.m_orientationPlane == PlaneYAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(-titleDistance, 0, 0);
							else
								titleOffset = new Vector3(titleDistance, 0, 0);
							
							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, -titleDistance);
							else
								titleOffset = new Vector3(0, 0, titleDistance);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, -unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, unitsDistance);
						}
					}

					else if (axisY.m_location == AxisYLocation3D.FrontRight)
					{
						// Front right edge: the XY plane uses Inside alignment, findRangeInside
						// and plus the distance along X for outside titles; the YZ plane matches
						// the front left YZ case.
						axis1Beginning = clippingBox.Point_FrontBottomRight;
						axis1End = clippingBox.Point_FrontTopRight;

						axis1Pos = clippingBox.Point_FrontTopRight.X;
						axis3Pos = clippingBox.Point_FrontTopRight.Z;

						if (axisY.m_orientationPlane == PlaneYAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

						
							if (titleEstimateRequired)
								titleOffset = new Vector3(titleDistance, 0, 0);
							else
								titleOffset = new Vector3(-titleDistance, 0, 0);

							
							// Set offset for units
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
						}

						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, -titleDistance);
							else
								titleOffset = new Vector3(0, 0, titleDistance);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, -unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, unitsDistance);
						}
					}
					else if (axisY.m_location == AxisYLocation3D.BackLeft)
					{
						// Back left edge: the XY plane matches the front left XY case; the YZ
						// plane uses Inside alignment, findRangeInside and plus the distance along
						// Z.
						axis1Beginning = clippingBox.Point_BackBottomLeft;
						axis1End = clippingBox.Point_BackTopLeft;

						axis1Pos = clippingBox.Point_BackTopLeft.X;
						axis3Pos = clippingBox.Point_BackTopLeft.Z;

						if (axisY.m_orientationPlane == PlaneYAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(-titleDistance, 0, 0);
							else
								titleOffset = new Vector3(titleDistance, 0, 0);

						
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, titleDistance);
							else
								titleOffset = new Vector3(0, 0, -titleDistance);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, -unitsDistance);
						}

					}
					else if (axisY.m_location == AxisYLocation3D.BackRight)
					{
						// Back right edge: both planes use Inside alignment and findRangeInside,
						// and outside titles move by plus their distance along X (XY plane) or Z
						// (YZ plane).
						axis1Beginning = clippingBox.Point_BackBottomRight;
						axis1End = clippingBox.Point_BackTopRight;

						axis1Pos = clippingBox.Point_BackTopRight.X;
						axis3Pos = clippingBox.Point_BackTopRight.Z;

						if (axisY.m_orientationPlane == PlaneYAxis3D.XY)
						{
							targetPlane = Plane3D.XY;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(titleDistance, 0, 0);
							else
								titleOffset = new Vector3(-titleDistance, 0, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, 0, titleDistance);
							else
								titleOffset = new Vector3(0, 0, -titleDistance);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, 0, unitsDistance);
							else
								unitsOffset = new Vector3(0, 0, -unitsDistance);
						}
					}
				}

				//********************
				// Axis = Z dimension
				//*******************
				else if (axis3D.m_dimension == AxisDimension3D.Z)
				{
					// Z axes run from the front to the back corner, with length taken from the
					// view depth; axis1Pos and axis2Pos are fixed and axis3Pos is set per tick.
					// The four location tests are separate ifs, and since m_location holds one
					// value only one of them runs.
					AxisZ3D axisZ = (AxisZ3D)axis3D;
					axisLen = fullOptimization.m_dimensions.m_dDepth;

					// Top left edge: the XZ plane uses Outside alignment, findRangeOutside and
					// minus the distance along X; the YZ plane uses Inside alignment,
					// findRangeInside and plus the distance along Y.
					if (axisZ.m_location == AxisZLocation3D.TopLeft)
					{
						axis1Beginning = clippingBox.Point_FrontTopLeft;
						axis1End = clippingBox.Point_BackTopLeft;

						axis1Pos = clippingBox.Point_FrontTopLeft.X;
						axis2Pos = clippingBox.Point_FrontTopLeft.Y;

						if (axisZ.m_orientationPlane == PlaneZAxis3D.XZ)
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(-titleDistance, 0, 0);
							else
								titleOffset = new Vector3(titleDistance, 0, 0);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, titleDistance, 0);
							else
								titleOffset = new Vector3(0, -titleDistance, 0);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, -unitsDistance, 0);
						}
					}

					// Top right edge: both planes use Inside alignment and findRangeInside;
					// outside titles move by plus their distance along X (XZ plane) or Y (YZ
					// plane).
					if (axisZ.m_location == AxisZLocation3D.TopRight)
					{
						axis1Beginning = clippingBox.Point_FrontTopRight;
						axis1End = clippingBox.Point_BackTopRight;

						axis1Pos = clippingBox.Point_FrontTopRight.X;
						axis2Pos = clippingBox.Point_FrontTopRight.Y;

						if (axisZ.m_orientationPlane == PlaneZAxis3D.XZ)
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(titleDistance, 0, 0);
							else
								titleOffset = new Vector3(-titleDistance, 0, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, titleDistance, 0);
							else
								titleOffset = new Vector3(0, -titleDistance, 0);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, -unitsDistance, 0);
						}
					}
					// Bottom left edge: both planes use Outside alignment and findRangeOutside;
					// outside titles move by minus their distance along X (XZ plane) or Y (YZ
					// plane).
					if (axisZ.m_location == AxisZLocation3D.BottomLeft)
					{
						axis1Beginning = clippingBox.Point_FrontBottomLeft;
						axis1End = clippingBox.Point_BackBottomLeft;

						axis1Pos = clippingBox.Point_FrontBottomLeft.X;
						axis2Pos = clippingBox.Point_FrontBottomLeft.Y;

						if (axisZ.m_orientationPlane == PlaneZAxis3D.XZ)
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(-titleDistance, 0, 0);
							else
								titleOffset = new Vector3(titleDistance, 0, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, -titleDistance, 0);
							else
								titleOffset = new Vector3(0, titleDistance, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, -unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, unitsDistance, 0);
						}
					}
					// Bottom right edge: the XZ plane uses Inside alignment, findRangeInside and
					// plus the distance along X; the YZ plane uses Outside alignment,
					// findRangeOutside and minus the distance along Y.
					if ((axisZ).m_location == AxisZLocation3D.BottomRight)
					{
						axis1Beginning = clippingBox.Point_FrontBottomRight;
						axis1End = clippingBox.Point_BackBottomRight;

						axis1Pos = clippingBox.Point_FrontBottomRight.X;
						axis2Pos = clippingBox.Point_FrontBottomRight.Y;

						if (axisZ.m_orientationPlane == PlaneZAxis3D.XZ)
						{
							targetPlane = Plane3D.XZ;

							if (axis3D.m_alignment == AxisAlignment3D.Inside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeInside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Inside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(titleDistance, 0, 0);
							else
								titleOffset = new Vector3(-titleDistance, 0, 0);

							
							if (unitsEstimateRequired)
								unitsOffset = new Vector3(unitsDistance, 0, 0);
							else
								unitsOffset = new Vector3(-unitsDistance, 0, 0);
						}
						else
						{
							targetPlane = Plane3D.YZ;

							if (axis3D.m_alignment == AxisAlignment3D.Outside)
							{
								alignmentOffset = -axisOffset;
							}
							// If axis located at corner.
							else if (axis3D.m_alignment == AxisAlignment3D.AtCorner)
							{
								alignmentOffset = -axisOffset / 2;
							}

							findRangeOutside(axis3D, out gap, out labelTickGap, AxisAlignment3D.Outside);

							if (titleEstimateRequired)
								titleOffset = new Vector3(0, -titleDistance, 0);
							else
								titleOffset = new Vector3(0, titleDistance, 0);


							if (unitsEstimateRequired)
								unitsOffset = new Vector3(0, -unitsDistance, 0);
							else
								unitsOffset = new Vector3(0, unitsDistance, 0);
						}
					}
				}


				// Adjust location of coordinate origin.
				axis1Beginning = fullOptimization.movePointRTtoLT(axis1Beginning, 0.25f);
				// The end gets the same adjustment as the beginning; tick points later pass 0.5
				// instead of 0.25. The adjusted axis1Beginning is also the reference for the label
				// side decision and the title and units lines.
				axis1End = fullOptimization.movePointRTtoLT(axis1End, 0.25f);

				// Turns the adjusted edge, plane, thickness, alignment offset, tick lengths and
				// gaps into all derived points. The Tmp ends replace the edge ends for the drawn
				// line and for screen projection, while axis1Beginning and axis1End stay in use
				// for titles and the label side.
				getAxisCoordinates(axis3D, axis1Beginning, axis1End, targetPlane,
					axisOffset, alignmentOffset, majorTickLength, gap, minoraxisLength, labelTickGap,
					out Vector3 axis1BeginningTmp, out Vector3 axis1EndTmp, out Vector3 axis2Beginning, out Vector3 axis2End,
					out Vector3 borderWall1Beginning, out Vector3 borderWall1Middle, out Vector3 borderWall1End, out Vector3 borderWall1V4,
					out Vector3 borderWall2Beginning, out Vector3 borderWall2Middle, out Vector3 borderWall2End, out Vector3 borderWall2V4,
					out Vector3 majorTickBaseStart, out Vector3 majorTickBaseEnd, out Vector3 minorTickBaseStart, out Vector3 minorTickBaseEnd,
					out Vector3 ticksLineBeginning, out Vector3 ticksLineEnd);


				//******************************************************************
				//*****  Update drawData vertices according view3D camera matrix. *****
				//******************************************************************
				axisLinesIndex = 0;
				// Fills the axis line vertices from cursor 0, transformed by the camera
				// view-projection matrix held by fullOptimization.
				m_rd.Update3DAxisPosition(ref axisLinesDrawData, ref axisLinesIndex, ref axis1BeginningTmp, ref axis1EndTmp, ref axis2Beginning, ref axis2End, ref fullOptimization.m_camera.m_viewProjMatrix, isLeftHanded);

				// Stored on the axis: a box from the drawn line start to axis2End, and a box
				// spanning the tick line.
				axis3D.m_generatedUnclippedAxisLines = new SharpDX.BoundingBox(axis1BeginningTmp, axis2End);
				axis3D.m_ticksLineBoundingBox = new SharpDX.BoundingBox(ticksLineBeginning, ticksLineEnd);

                // Border nibs get vertices and bounding boxes only when mouse scaling is allowed,
                // and they are drawn only under the same condition further down.
                if (axis3D.m_bAllowMouseScaling == true)
				{
					axisLinesIndex = 0;
					m_rd.Update3DAxisNibPosition(ref border1DrawData, ref axisLinesIndex, ref borderWall1Beginning, ref borderWall1Middle, ref borderWall1End,
						ref borderWall1V4, ref fullOptimization.m_camera.m_viewProjMatrix, isLeftHanded);
					// A reversed axis swaps the two bounding boxes, so m_border1BoundingBox then
					// covers wall 2 geometry; the nib vertices below are not swapped.
					if (axis3D.m_bReversed)
					{
						axis3D.m_border1BoundingBox = new SharpDX.BoundingBox(borderWall2Beginning, borderWall2End);
						axis3D.m_border2BoundingBox = new SharpDX.BoundingBox(borderWall1Beginning, borderWall1End);
					}
					else
					{
						axis3D.m_border1BoundingBox = new SharpDX.BoundingBox(borderWall1Beginning, borderWall1End);
						axis3D.m_border2BoundingBox = new SharpDX.BoundingBox(borderWall2Beginning, borderWall2End);
					}


					// Cursor reset so border 2 fills its own DrawData from the first vertex.
					axisLinesIndex = 0;
					m_rd.Update3DAxisNibPosition(ref border2DrawData, ref axisLinesIndex, ref borderWall2Beginning, ref borderWall2Middle, ref borderWall2End,
						ref borderWall2V4, ref fullOptimization.m_camera.m_viewProjMatrix, isLeftHanded);
					
				}

				//===========================
				//CALCULATE AXIS TICK LABELS
				//===========================
				Vector3 halfDimensions = new Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2), (float)(m_view3D.m_dimensions.m_dHeight / 2), (float)(m_view3D.m_dimensions.m_dDepth / 2));
				// planeNormal and planeDirection define the plane stored on the axis; the
				// direction gives, per component, which side of the box the edge lies on.
				Vector3 planeNormal = new Vector3();
				Vector3 planeDirection = new Vector3();

				if (axis3D is AxisX3D)
				{
					AxisX3D planeAxisX = axis3D as AxisX3D;
					// X axes: the XY plane has normal +Z and the XZ plane +Y; the direction has no
					// X part because the edge runs along X.
					planeNormal = planeAxisX.m_orientationPlane == PlaneXAxis3D.XY ? new Vector3(0, 0, 1) : new Vector3(0, 1, 0);
					switch (planeAxisX.m_location)
					{
						case AxisXLocation3D.BottomBack:
							planeDirection = new Vector3(0, -1, 1);
							break;
						case AxisXLocation3D.BottomFront:
							planeDirection = new Vector3(0, -1, -1);
							break;
						case AxisXLocation3D.TopBack:
							planeDirection = new Vector3(0, 1, 1);
							break;
						case AxisXLocation3D.TopFront:
							planeDirection = new Vector3(0, 1, -1);
							break;
					}
				}
				else if (axis3D is AxisY3D)
				{
					AxisY3D planeAxisY = axis3D as AxisY3D;
					// Y axes: the XY plane has normal +Z and the YZ plane +X; the direction has no
					// Y part because the edge runs along Y.
					planeNormal = planeAxisY.m_orientationPlane == PlaneYAxis3D.XY ? new Vector3(0, 0, 1) : new Vector3(1, 0, 0);
					switch (planeAxisY.m_location)
					{
						case AxisYLocation3D.FrontLeft:
							planeDirection = new Vector3(-1, 0, -1);
							break;
						case AxisYLocation3D.BackLeft:
							planeDirection = new Vector3(-1, 0, 1);
							break;
						case AxisYLocation3D.FrontRight:
							planeDirection = new Vector3(1, 0, -1);
							break;
						case AxisYLocation3D.BackRight:
							planeDirection = new Vector3(1, 0, 1);
							break;
					}
				}
				else if (axis3D is AxisZ3D)
				{
					AxisZ3D planeAxisZ = axis3D as AxisZ3D;
					// Z axes: the XZ plane has normal +Y and the YZ plane +X; the direction has no
					// Z part because the edge runs along Z.
					planeNormal = planeAxisZ.m_orientationPlane == PlaneZAxis3D.XZ ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0);
					switch (planeAxisZ.m_location)
					{
						case AxisZLocation3D.BottomRight:
							planeDirection = new Vector3(1, -1, 0);
							break;
						case AxisZLocation3D.BottomLeft:
							planeDirection = new Vector3(-1, -1, 0);
							break;
						case AxisZLocation3D.TopLeft:
							planeDirection = new Vector3(-1, 1, 0);
							break;
						case AxisZLocation3D.TopRight:
							planeDirection = new Vector3(1, 1, 0);
							break;
					}
				}

				// The plane passes through planeDirection * halfDimensions, multiplied per
				// component. For a 100 by 50 by 80 view, an X axis at BottomFront gives the point
				// (0, -25, -40), with normal (0, 0, 1) in the XY plane. An unmatched location
				// leaves the direction at zero, so the plane passes through the origin.
				axis3D.m_internalPlane = new SharpDX.Plane(planeDirection * halfDimensions, planeNormal);

				
				//get text data
				string dataLabelStr = CONSTSTR_EMPTY;
				string numberFormat = axis3D.m_strLabelsNumberFormat;
				// Screen positions of the drawn axis ends; their difference gives the on-screen
				// direction and pixel length used for spacing and label sizing.
				SharpDX.Vector2 pnViewportPositionMin = fullOptimization.WorldPositionTo2DPosition(axis1BeginningTmp, false);
				SharpDX.Vector2 pnViewportPositionMax = fullOptimization.WorldPositionTo2DPosition(axis1EndTmp, false);
				string timeFormat = axis3D.m_strLabelsTimeFormat;

				// Logarithmic scales and custom ticks bypass the label-simulating auto spacing.
				Boolean logScale = axis3D.m_scaleType == ScaleType.Logarithmic;
				SharedFont labelTextStyle = axis3D.m_labelsFont;

				double[] customMajorTickLenghts = null;
				int[] labelColorArgb = null;
				Double[] labelsPointPositions = null;

				Boolean usingLogAxis = false;
				SharpDX.Vector3[] tickCoordinates = null;
				int valueCount = 0;
				int labelValueCount = 0;

				// Auto spacing simulates the labels on screen and returns a format string. With
				// auto formatting on, it replaces the time format for Time and DateTime axes and
				// the number format otherwise.
				if (axis3D.m_bAutoDivSpacing == true && !logScale && !axis3D.m_bCustomTicksEnabled)
				{
					axis3D.m_generatedAxisValues = axis3D.autoSpaceAxisWithLabelSim(pnViewportPositionMin, pnViewportPositionMax, out dataLabelStr);

					if (axis3D.m_bAutoFormatLabels == true)
					{
						if (axis3D.m_valueType == AxisValueType.Time || axis3D.m_valueType == AxisValueType.DateTime)
						{
							timeFormat = dataLabelStr;
						}
						else
						{
							numberFormat = dataLabelStr;
						}
					}
				}
				else
				{
					// m_tickMaxLabelSize is the extent of the widest label along the on-screen
					// axis direction at the label angle, rounded by adding 0.5 before the int
					// cast, so 37.6 becomes 38.
					string maxAxisLabel = axis3D.partLabel();
					RectangleRD textSizeAlongAxis = MeasureString(maxAxisLabel, labelTextStyle);
					SharpDX.Vector2 tmp = pnViewportPositionMin - pnViewportPositionMax;
					axis3D.m_tickMaxLabelSize = (int)(RenderingMathRoutines.GetTextLengthAlongDirection(textSizeAlongAxis, axis3D.m_dLabelsAngle, tmp) + 0.5);

					//Custom scale ==============================================================
					if (axis3D.m_bCustomTicksEnabled == true)
					{
						// Sorting only when the list changed keeps m_listSortedCustomTicks in step
						// with the custom tick list.
						if (axis3D.m_bCustomTicksChanged == true)
						{
							axis3D.SortCustomTicks();
						}

						// Visible custom ticks inside [m_dMinimum, m_dMaximum] are packed in
						// sorted order into the value, length and color arrays, with tickIndex
						// counting them. tickCoordinates gets two slots per tick of the full list.
						IList<CustomAxisTick> ticks = axis3D.m_listSortedCustomTicks;
						Int32 ticksCount = ticks.Count;

						labelValueCount = ticksCount;

						labelsPointPositions = new double[ticksCount];

						double tickValue;
						int tickIndex = 0;

						customMajorTickLenghts = new double[ticksCount];

						labelColorArgb = new int[ticksCount];
						tickCoordinates = new SharpDX.Vector3[ticksCount * 2];

						for (int tick = 0; tick < ticksCount; tick++)
						{
							if (ticks[tick].m_bVisible == true)
							{
								customMajorTickLenghts[tickIndex] = ticks[tick].m_iLength;

								tickValue = ticks[tick].m_dValue;
								if (axis3D.m_dMinimum <= tickValue && tickValue <= axis3D.m_dMaximum)
								{
									labelColorArgb[tickIndex] = ticks[tick].m_colorRD.ToArgb();
									labelsPointPositions[tickIndex++] = tickValue;
								}
							}
						}
						// The arrays shrink to the kept count, so 5 ticks with 2 hidden or out of
						// range leave arrays of length 3.
						if (tickIndex != ticksCount)
						{
							Array.Resize<double>(ref labelsPointPositions, tickIndex);
							Array.Resize<double>(ref customMajorTickLenghts, tickIndex);
							Array.Resize<int>(ref labelColorArgb, tickIndex);
						}
						axis3D.m_generatedAxisValues = labelsPointPositions;
						labelsPointPositions = null;
						// Records that the custom values were collected from the sorted list into
						// m_generatedAxisValues.
						usingLogAxis = true;
					}
					//Logaritmic scale =========================================================
					else if (logScale)
					{

						// Logarithmic values come from autoSpaceAxisLog; labels keep the format
						// strings read from the axis.
						axis3D.m_generatedAxisValues = axis3D.autoSpaceAxisLog();
					}
					//Linear scale =============================================================
					else
					{
						// Linear spacing gets the axis range and the on-screen axis length in
						// whole pixels.
						axis3D.m_generatedAxisValues = axis3D.autoSpaceAxisLin(axis3D.m_dMinimum, axis3D.m_dMaximum, (int)tmp.Length());

						valueCount = axis3D.m_generatedAxisValues.Length;

						if (axis3D.m_bAutoFormatLabels == true)
						{
							// The count is kept at 2 or more so the step divides by at least 1. A
							// range of 0 to 100 with 11 values gives a step of 100 / 10 = 10, and
							// with 0 or 1 values the step is the whole range.
							int preferredValueCount = 2;
							
							if (axis3D.m_generatedAxisValues != null)
							{
								preferredValueCount = axis3D.m_generatedAxisValues.Length;
							}

							if (preferredValueCount < 2)
							{
								preferredValueCount = 2;
							}

							double decimalCount = 0;
							axis3D.autoSpaceLinLabelNumberFormat((axis3D.m_dMaximum - axis3D.m_dMinimum) / (preferredValueCount - 1), ref dataLabelStr, ref decimalCount, double.NaN);

							if (axis3D.m_valueType == AxisValueType.Time
								|| axis3D.m_valueType == AxisValueType.DateTime)
							{
								timeFormat = dataLabelStr;
							}
							else
							{
								numberFormat = dataLabelStr;
							}
						}

					}
				}

				// When no values were generated, valueCount keeps its earlier value: 0, or the
				// linear count.
				if (axis3D.m_generatedAxisValues != null)
				{
					valueCount = axis3D.m_generatedAxisValues.Length;
				}

				int labelsCount = 0;
				// Two vertices per major tick, one for each end.
				labelsCount = valueCount * 2;

				//draw data/prepare data for drawing labels
				m_rd.Initialize3DVertices(labelsCount, DrawDataType3D.LinesWorldspace, ref axis3D.m_majorTicksDrawData);
				// Write cursor into m_majorTicksDrawData, advanced by each Update3DDrawDataPoint
				// call.
				int majorTickIndex = 0;

				// Passed by ref to every label item created below.
				RectangleRD maxLabelSize = RectangleRD.Empty;
				int tickColor = 0;
				
				// Custom ticks carry their own colors, so the style color is used only otherwise;
				// without a major style, tickColor stays 0.
				if (!axis3D.m_bCustomTicksEnabled && axis3D.m_majorTickStyle != null)
				{
					tickColor = axis3D.m_majorTickStyle.m_colorRD.ToArgb();
				}

				Vector3 labelLocationV3 = new Vector3();
				Vector2 labelLocationV2 = new Vector2();
				float valuePos = 0.0f;
				Vector3 majorTickStartV3 = new Vector3();
				Vector3 majorTickEndV3 = new Vector3();
				// viewAlignedLabels is decided on the first drawn label and reused for all others;
				// isViewAligned records that the decision was made.
				Boolean viewAlignedLabels = true;
				Boolean isViewAligned = false;
				Vector3 labelOffsetV3 = new Vector3();
				int labelIndex = 0;

				if (!usingLogAxis && axis3D.m_bCustomTicksEnabled)
				{
					IList<CustomAxisTick> ticks = axis3D.m_listCustomTicks;
					labelsPointPositions = new double[ticks.Count];
					for (int tick = 0; tick < ticks.Count; tick++)
					{
						if (ticks[tick].m_bVisible == true)
						{
							if (ticks[tick].m_style == CustomTickStyle.TickGridLabel || ticks[tick].m_style == CustomTickStyle.Tick)
							{
								double tickValue = ticks[tick].m_dValue;
								if (axis3D.m_dMinimum <= tickValue && tickValue <= axis3D.m_dMaximum)
								{
									labelsPointPositions[labelIndex++] = tickValue;
								}
							}
						}
					}
					if (labelIndex != labelValueCount)
					{
						Array.Resize<Double>(ref labelsPointPositions, labelIndex);
					}
					axis3D.m_generatedAxisValues = labelsPointPositions;
					labelIndex = 0;
				}
				// Count from the final value array, which drives the label loop and the minor
				// value generation.
				labelValueCount = axis3D.m_generatedAxisValues.Length;

				float angleRadians;

				// Label angle converted from degrees to radians, so 45 gives about 0.785.
				angleRadians = (float)(axis3D.m_dLabelsAngle / 180 * Math.PI);

				if (labelValueCount > 0)
				{
					// Viewport and camera matrices are pushed to m_rd only when at least one value
					// exists; the same three calls run again after the loop.
					m_rd.SetViewPort(m_view3D.m_viewPort);
					m_view3D.updateCameraVariables();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjectionMatrix);
				}

				for (int valueIndex = 0; valueIndex < labelValueCount; valueIndex++)
				{
					Double axisValueFromList = axis3D.m_generatedAxisValues[valueIndex];
					// Values outside the axis range are skipped, but valueIndex still counts them.
					// The custom branch below picks the visible, in-range custom tick at this index.
					if (!(axis3D.m_dMinimum <= axisValueFromList && axisValueFromList <= axis3D.m_dMaximum))
					{
						continue;
					}

					// Maps the value to a world offset along the axis. Only the coordinate of the
					// axis's own dimension changes; the other two keep the edge values from the
					// location branch.
					valuePos = axis3D.GetTickPositionInPlotArea3D(axisValueFromList, axisLen);

					if (axis3D.m_dimension == AxisDimension3D.X)
						axis1Pos = valuePos;
					else if (axis3D.m_dimension == AxisDimension3D.Y)
						axis2Pos = valuePos;
					else if (axis3D.m_dimension == AxisDimension3D.Z)
						axis3Pos = valuePos;


					if (axis3D.m_bCustomTicksEnabled == true)
					{
						// An empty sorted list triggers a re-sort when the ticks changed, before
						// searching it.
						IList<CustomAxisTick> ticks = axis3D.m_listSortedCustomTicks;
						Int32 ticksCount = ticks.Count;

						// Check that custom axis ticks list length.
						if (ticks == null || ticksCount < 1)
						{
							// Call autosort again.
							if (axis3D.m_bCustomTicksChanged == true)
							{
								axis3D.SortCustomTicks();
							}
							ticks = axis3D.m_listSortedCustomTicks;
							ticksCount = ticks.Count;
						}

						CustomAxisTick customTick = null;
						// kept counts visible in-range ticks in sorted order; the tick whose count
						// equals valueIndex is the one behind this value, matching the order the
						// custom values were collected in.
						for (int tick = 0, kept = 0; tick < ticksCount; tick++)
						{
							CustomAxisTick candidate = ticks[tick];
							if (candidate.m_bVisible && axis3D.m_dMinimum <= candidate.m_dValue && candidate.m_dValue <= axis3D.m_dMaximum && kept++ == valueIndex)
							{
								customTick = candidate;
								break;
							}
						}

						// Grid-style ticks also get tick vertices here, together with Tick and
						// TickGridLabel styles.
						if (customTick != null
							&& (customTick.m_style == CustomTickStyle.TickGridLabel
								|| customTick.m_style == CustomTickStyle.Tick
								|| customTick.m_style == CustomTickStyle.Grid))
						{
							// A custom length moves one end by majorTickLength - m_iLength: along
							// Y for X axes and along X for Y axes. For Z axes the end moves by
							// m_iLength - majorTickLength along X. A major length of 8 with a
							// custom length of 5 gives a shift of 3.
							if (axis3D.m_dimension == AxisDimension3D.X)
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos,
										majorTickBaseStart.Y + axis2Pos + majorTickLength - customTick.m_iLength,
										majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos,
										majorTickBaseEnd.Y + axis2Pos,
										majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}
							else if (axis3D.m_dimension == AxisDimension3D.Y)
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos + majorTickLength - customTick.m_iLength, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}
							else
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos - majorTickLength + customTick.m_iLength, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}

							// Each end is also kept in tickCoordinates at the draw-data cursor
							// value, for the line rebuild after the loop.
							tickCoordinates[majorTickIndex] = majorTickStartV3;
							m_rd.Update3DDrawDataPoint(ref axis3D.m_majorTicksDrawData, ref majorTickIndex, ref majorTickStartV3, customTick.m_colorRD.ToArgb());
							tickCoordinates[majorTickIndex] = majorTickEndV3;
							m_rd.Update3DDrawDataPoint(ref axis3D.m_majorTicksDrawData, ref majorTickIndex, ref majorTickEndV3, customTick.m_colorRD.ToArgb());
						}
						else
						{
							// Other custom styles add no vertices; these points are computed only
							// to place the label.
							if (axis3D.m_dimension == AxisDimension3D.X)
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}
							else if (axis3D.m_dimension == AxisDimension3D.Y)
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}
							else
							{
								majorTickStartV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseStart.X + axis1Pos, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
								majorTickEndV3 = fullOptimization.movePointRTtoLT(
									new Vector3(majorTickBaseEnd.X + axis1Pos, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);
							}
						}
					}
					else
					{
						// Regular ticks write both ends with the shared style color.
						majorTickStartV3 = fullOptimization.movePointRTtoLT(
							new Vector3(majorTickBaseStart.X + axis1Pos, majorTickBaseStart.Y + axis2Pos, majorTickBaseStart.Z + axis3Pos), 0.5f);
						majorTickEndV3 = fullOptimization.movePointRTtoLT(
							new Vector3(majorTickBaseEnd.X + axis1Pos, majorTickBaseEnd.Y + axis2Pos, majorTickBaseEnd.Z + axis3Pos), 0.5f);

						m_rd.Update3DDrawDataPoint(ref axis3D.m_majorTicksDrawData, ref majorTickIndex, ref majorTickStartV3, tickColor);
						m_rd.Update3DDrawDataPoint(ref axis3D.m_majorTicksDrawData, ref majorTickIndex, ref majorTickEndV3, tickColor);
					}

                    if (axis3D.m_bLabelsVisible == true)
					{
						PointFloat tickOtherEnd;

						if (isViewAligned == false)
						{
							// The tick end farther from the adjusted axis start gets the label.
							// The offset points outward from that end with length m_dLabelTickGap,
							// so a gap of 4 along unit direction (0, -1, 0) gives (0, -4, 0).
							viewAlignedLabels = SharpDX.Vector3.DistanceSquared(axis1Beginning, majorTickStartV3) >
								SharpDX.Vector3.DistanceSquared(axis1Beginning, majorTickEndV3);
							isViewAligned = true;

							SharpDX.Vector3 tmp3;
							if (viewAlignedLabels == true)
							{
								tmp3 = majorTickStartV3 - majorTickEndV3;
							}
							else
							{
								tmp3 = majorTickEndV3 - majorTickStartV3;
							}
							tmp3.Normalize();
							labelOffsetV3 = (float)axis3D.m_dLabelTickGap * tmp3;
						}

						// Calculate locations of the labels.
						ExtensionsClass.ToPointFloat(fullOptimization.WorldPositionTo2DPosition(majorTickStartV3, false));

						if (viewAlignedLabels == true)
						{
							labelLocationV3 = majorTickStartV3 + labelOffsetV3;
							// tickOtherEnd is the screen position of the tick end opposite the
							// label; calculateLabelPosition uses it with the label size and the
							// angle.
							tickOtherEnd = ExtensionsClass.ToPointFloat(fullOptimization.WorldPositionTo2DPosition(majorTickEndV3, false));
						}
						else
						{
							labelLocationV3 = majorTickEndV3 + labelOffsetV3;
							tickOtherEnd = ExtensionsClass.ToPointFloat(fullOptimization.WorldPositionTo2DPosition(majorTickStartV3, false));	
						}
						
						labelLocationV2 = fullOptimization.WorldPositionTo2DPosition(labelLocationV3, false);

						// Take label from user formatting event if defined and use default formatting otherwise.
						string labelText = axis3D.formatValueByUserEvent(axisValueFromList);
						if (labelText == null || labelText.Length == 0)
						{
							labelText = axis3D.FormatAxisValue(axisValueFromList, timeFormat, numberFormat, true);
						}

						// Create text to axis data label.
						PointFloat labelLocationPFloat = new PointFloat(labelLocationV2.X, labelLocationV2.Y);
						RectangleRD labelSize = MeasureString(labelText, labelTextStyle);
						PointFloat labelPosition = calculateLabelPosition(labelLocationPFloat, tickOtherEnd, labelSize, angleRadians);
						// Each label is centered both ways at the computed position and rotated by
						// the axis label angle.
						BatchTextDrawItem textDataLabel = new BatchTextDrawItem
						(
							axis3D,
							null,
							labelText,
							labelPosition,
							labelTextStyle,
							axis3D.m_labelsColorRD,
							Alignment.Center,
							Alignment.Center,
							axis3D.m_dLabelsAngle,
							ref maxLabelSize
							);
						// Add text draw data to collection.
						axis3D.m_listAxisLabels.Add(textDataLabel);
					}
				}

				if (labelValueCount > 0)
				{
					m_rd.SetViewPort(m_view3D.m_viewPort);
					m_view3D.updateCameraVariables();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjectionMatrix);
				}

				// With custom ticks, and when GetDirectX returns FeatureNumberViewPie3D, the
				// per-point tick data is replaced by line draw data from tickCoordinates. Each
				// tick color is used for both ends, so colors A and B become A, A, B, B. The old
				// data is disposed before the swap.
				if (axis3D.m_bCustomTicksEnabled && m_rd.GetDirectX() == FeatureNumberViewPie3D)
				{
					ColorRD[] tickColors = new ColorRD[tickCoordinates.Length];
					DrawData customTicksDrawData;
					for (int colorIndex = 0; colorIndex < labelColorArgb.Length; colorIndex++)
					{
						tickColors[colorIndex * 2] = (ColorRD)labelColorArgb[colorIndex];
						tickColors[colorIndex * 2 + 1] = (ColorRD)labelColorArgb[colorIndex];
					}
					customTicksDrawData = m_rd.MakeLineDrawData3D(tickCoordinates, true, 1f, LineOptimization.None, LinePattern.Solid, 1, LineAntialias.Normal, tickColors, LineJointMitering.Always);
					ExtensionsClass.DisposeDrawData(axis3D.m_majorTicksDrawData);
					axis3D.m_majorTicksDrawData = customTicksDrawData;
				}

                //minor 
                if (axis3D.m_minorTickStyle != null && axis3D.m_minorTickStyle.m_bVisible == true && axis3D.m_bCustomTicksEnabled == false)
                {
                    // Minor values derive from the major values, so they follow whichever spacing
                    // produced them; custom ticks never get minor ticks.
                    axis3D.m_spacedAxisMinorValues = populateMinorValues(axis3D.m_generatedAxisValues, axis3D);
                    int minorValueCount = axis3D.m_spacedAxisMinorValues.Length;

                    // Two vertices per minor value; out-of-range values are skipped and add none.
                    m_rd.Initialize3DVertices(minorValueCount * 2, DrawDataType3D.LinesWorldspace, ref axis3D.m_minorTicksDrawData);

                    Double axisValue;
                    int minorTickIndex = 0;
                    int minorTickColor = axis3D.m_minorTickStyle.m_colorRD.ToArgb();
                    for (int minorIndex = 0; minorIndex < minorValueCount; minorIndex++)
                    {
                        axisValue = axis3D.m_spacedAxisMinorValues[minorIndex];
                        if (!(axis3D.m_dMinimum <= axisValue && axisValue <= axis3D.m_dMaximum))
                        {
                            continue;
                        }

                        valuePos = axis3D.GetTickPositionInPlotArea3D(axisValue, axisLen);

                        if (axis3D.m_dimension == AxisDimension3D.X)
                            axis1Pos = valuePos;
                        else if (axis3D.m_dimension == AxisDimension3D.Y)
                            axis2Pos = valuePos;
                        else if (axis3D.m_dimension == AxisDimension3D.Z)
                            axis3Pos = valuePos;

                        // The major tick variables are reused for minor endpoints, built from the
                        // minor base points with the same 0.5 adjustment.
                        majorTickStartV3 = fullOptimization.movePointRTtoLT(
                            new Vector3(minorTickBaseStart.X + axis1Pos, minorTickBaseStart.Y + axis2Pos, minorTickBaseStart.Z + axis3Pos), 0.5f);
                        majorTickEndV3 = fullOptimization.movePointRTtoLT(
                            new Vector3(minorTickBaseEnd.X + axis1Pos, minorTickBaseEnd.Y + axis2Pos, minorTickBaseEnd.Z + axis3Pos), 0.5f);

                        m_rd.Update3DDrawDataPoint(ref axis3D.m_minorTicksDrawData, ref minorTickIndex, ref majorTickStartV3, minorTickColor);
                        m_rd.Update3DDrawDataPoint(ref axis3D.m_minorTicksDrawData, ref minorTickIndex, ref majorTickEndV3, minorTickColor);
                    }
                }


                //create axis title
                if (axis3D.m_title != null && axis3D.m_title.m_bVisible == true)
				{
					// The title line runs parallel to the axis edge, shifted by the titleOffset
					// chosen in the location branch.
					title1Beginning = axis1Beginning + titleOffset;
					title1End = axis1End + titleOffset;

					SharpDX.Vector2 t1b = fullOptimization.WorldPositionTo2DPosition(title1Beginning, false);
					SharpDX.Vector2 t1e = fullOptimization.WorldPositionTo2DPosition(title1End, false);

					// Screen angle of the title line converted from radians to degrees and
					// negated, plus the title's own angle.
					double titleAngle = -180 * MathRoutines.CalculateAngle(new PointFloat(t1b.X, t1b.Y), new PointFloat(t1e.X, t1e.Y)) / Math.PI + axis3D.m_title.m_dAngle;

					// Without upside-down text the angle is kept upright: -100 becomes 260 and
					// then 80, and 120 becomes -60. Exactly 90 and 270 are left as they are.
					if (axis3D.m_title.m_bAllowUpsideDown == false)
					{
						if (titleAngle < 0)
						{
							titleAngle += 360;
						}

						if (titleAngle > 90 && titleAngle < 270)
						{
							titleAngle = titleAngle - 180;
						}
					}


                    Vector3 titleLocation3DV = new Vector3();

					// Beginning alignments anchor at the line start, end alignments at its end,
					// and all others at the midpoint.
					if (axis3D.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || 
						axis3D.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
					{
						titleLocation3DV = title1Beginning;
					}
					else if (axis3D.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || 
						axis3D.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
					{
						titleLocation3DV = title1End;
					}
					else
					{
						titleLocation3DV = (title1Beginning + title1End) / 2;
					}
					

					// The title is measured only while the cached size is empty; the cached size
					// also sizes the background box drawn later.
					if (axis3D.m_title.m_recentTitleSize == RectangleRD.Empty)
					{
						axis3D.m_title.m_recentTitleSize = MeasureString(axis3D.m_title.m_strTitleText, axis3D.m_title.m_titleFont);
					}

                    // Create text draw data item for axis title.
                    SharpDX.Vector2 tmp = fullOptimization.WorldPositionTo2DPosition(titleLocation3DV, false);
                    PointFloat pTmp = new PointFloat(tmp.X, tmp.Y);
					axis3D.m_generatedTitleText = new BatchTextDrawItem
					(
						axis3D.m_title,
						axis3D.m_title,
						axis3D.m_title.m_strTitleText,
						pTmp,
						axis3D.m_title.m_titleFont,
						axis3D.m_title.m_colorRD,
						Alignment.Center,
						Alignment.Center,
						titleAngle,
						ref axis3D.m_title.m_recentTitleSize
						);

					axis3D.m_title.m_recentAngle = titleAngle;

					// Integer top-left and size of the centered title box, so a center x of 200.7
					// with width 61 gives x 170.
					axis3D.m_title.m_generatedTextLocationToDraw.X = (float)((int)(pTmp.X - axis3D.m_title.m_recentTitleSize.Width / 2));
					axis3D.m_title.m_generatedTextLocationToDraw.Y = (float)((int)(pTmp.Y - axis3D.m_title.m_recentTitleSize.Height / 2));
					axis3D.m_title.m_generatedTextLocationToDraw.Width = (float)((int)(axis3D.m_title.m_recentTitleSize.Width));
					axis3D.m_title.m_generatedTextLocationToDraw.Height = (float)((int)(axis3D.m_title.m_recentTitleSize.Height));

					// Title shadow
					axis3D.m_generatedTitleTextShadows = new List<BatchTextDrawItem>();
					// Shadow items are generated from the finished title item.
					axis3D.m_generatedTitleTextShadows.AddRange(axis3D.m_title.m_shadow.GenerateTextDrawShadows(axis3D.m_generatedTitleText));

				}//create title


				//create axis units 
				if (axis3D.m_units != null && axis3D.m_units.m_bVisible == true)
				{
					units1Beginning = axis1Beginning + unitsOffset;
					units1End = axis1End + unitsOffset;


					SharpDX.Vector2 t1b = fullOptimization.WorldPositionTo2DPosition(units1Beginning, false);
					SharpDX.Vector2 t1e = fullOptimization.WorldPositionTo2DPosition(units1End, false);

					// Units use the same angle formula but are always kept upright, with no
					// upside-down setting checked: -100 becomes 80.
					double unitsAngle = -180 * (MathRoutines.CalculateAngle(new PointFloat(t1b.X, t1b.Y), new PointFloat(t1e.X, t1e.Y))) / Math.PI + axis3D.m_units.m_dAngle;
					if (unitsAngle < 0)
					{
						unitsAngle += 360;
					}

					if (unitsAngle > 90 && unitsAngle < 270)
					{
						unitsAngle = unitsAngle - 180;
					}


					Vector3 unitLocation3DV = new Vector3();

					if (axis3D.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || 
						axis3D.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
					{
						unitLocation3DV = units1Beginning;
					}
					else if (axis3D.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd ||
						axis3D.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
					{
						unitLocation3DV = units1End;
					}
					else
					{
						unitLocation3DV = (units1Beginning + units1End) / 2;
					}

                    
                    // Units are measured only while their cached size is empty.
                    if (axis3D.m_units.m_recentTitleSize == RectangleRD.Empty)
					{
						axis3D.m_units.m_recentTitleSize = MeasureString(axis3D.m_units.m_strTitleText, axis3D.m_units.m_titleFont);
					}

                    // Create text draw data item for axis units.
                    SharpDX.Vector2 tmp = fullOptimization.WorldPositionTo2DPosition(unitLocation3DV, false);
                    PointFloat pTmp = new PointFloat(tmp.X, tmp.Y);
					axis3D.m_generatedUnitsText = new BatchTextDrawItem
					(
						axis3D.m_units,
						axis3D.m_units,
						axis3D.m_units.m_strTitleText,
						pTmp,
						axis3D.m_units.m_titleFont,
						axis3D.m_units.m_colorRD,
						Alignment.Center,
						Alignment.Center,
						unitsAngle,
						ref axis3D.m_units.m_recentTitleSize
						);

					// Units shadow
					axis3D.m_generatedUnitsTextShadows = new List<BatchTextDrawItem>();
					// Shadow items are generated from the finished units item.
					axis3D.m_generatedUnitsTextShadows.AddRange(axis3D.m_units.m_shadow.GenerateTextDrawShadows(axis3D.m_generatedUnitsText));
				}

				// Set drawing flag to false.
				axis3D.m_bRebuildNeeded = false;

				// Old draw data is released only after the new geometry is complete, then replaced
				// by the new lines.
				DrawData.Dispose(axis3D.m_generatedAxisLines);
				DrawData.Dispose(axis3D.m_generatedBorder1Lines);
				DrawData.Dispose(axis3D.m_generatedBorder2Lines);
				axis3D.m_generatedAxisLines = axisLinesDrawData;
				axis3D.m_generatedBorder1Lines = border1DrawData;
				axis3D.m_generatedBorder2Lines = border2DrawData;

                // Cleared so an unchanged title no longer forces a rebuild.
                if (axis3D.m_title != null)
					axis3D.m_title.m_recalcNeeded = false;		
            }


			// Runs on every call, rebuilt or not, so hovering over the title changes its color
			// without a rebuild.
			if (axis3D != null && axis3D.m_title != null && axis3D.m_generatedTitleText != null)
			{
				if (axis3D.m_title.m_mouseHighlight != Highlight.None && m_view3D.m_rdMouseAction.m_mouseHoveringObject == axis3D.m_title)
                    axis3D.m_generatedTitleText.m_color = getAxisMouseHighlightColorRD(axis3D.m_title);
				else
                    axis3D.m_generatedTitleText.m_color = axis3D.m_title.m_colorRD;
			}

			// Alpha blending, source alpha over inverse source alpha, for the axis lines and
			// ticks.
			m_rd.EnableAntiAlias(true); 

			m_rd.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
			m_rd.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
			m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.SourceAlpha);
			m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.SourceAlpha);

			// View rotation stays off for all axis drawing and is turned back on before returning;
			// new drawing belongs between these two calls.
			enableViewRotation(false);

			//draw axis and selected axis border (ruler)
			m_rd.DrawWith3DDrawData(axis3D.m_generatedAxisLines);

			// Nibs are drawn only when mouse scaling is allowed, the same condition under which
			// they were built.
			if (axis3D.m_bAllowMouseScaling == true)
			{
				m_rd.DrawWith3DDrawData(axis3D.m_generatedBorder1Lines);
				m_rd.DrawWith3DDrawData(axis3D.m_generatedBorder2Lines);
			}

			// Draw axis ticks
			if (axis3D.m_minorTickStyle != null && axis3D.m_minorTickStyle.m_bVisible == true)
			{
				// Minor ticks are drawn only without custom ticks, matching when they were built.
				if (axis3D.m_bCustomTicksEnabled == false)
				{
					m_rd.DrawWith3DDrawData(axis3D.m_minorTicksDrawData);
				}
			}
			
			// Major ticks are drawn when the style is visible, from either the per-point or the
			// rebuilt line data.
			if(axis3D.m_majorTickStyle != null && axis3D.m_majorTickStyle.m_bVisible == true)
			{
				m_rd.DrawWith3DDrawData(axis3D.m_majorTicksDrawData);
			}

			// Blending switches to source One and destination Zero, so the title and units boxes
			// overwrite whatever lies beneath them.
			m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.Zero);
			m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.One);
			m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);

			Boolean drawTitleAsBolx = false;
			if (axis3D.m_generatedTitleText != null && axis3D.m_title!=null)
			{
				// InitializeXYDraw runs at most once, before the first box.
				m_rd.InitializeXYDraw();
				drawTitleAsBolx = true;

				// The box is centered on the text location, sized from the cached measurement and
				// rotated by the item's angle.
				RectangleRD rect = new RectangleRD(
					axis3D.m_generatedTitleText.m_pnLocation.X - axis3D.m_title.m_recentTitleSize.Width / 2, 
					axis3D.m_generatedTitleText.m_pnLocation.Y - axis3D.m_title.m_recentTitleSize.Height / 2,
				axis3D.m_title.m_recentTitleSize.Width, axis3D.m_title.m_recentTitleSize.Height);

				DrawRectangleScreenSpaceArea(rect, new PointFloat(0.5f, 0.5f), axis3D.m_title.m_fill, false, RectangleRD.Empty, axis3D.m_generatedTitleText.m_dAngle, 
					axis3D.m_title.m_border.m_style, (float)axis3D.m_title.m_border.m_dWidth, axis3D.m_title.m_border.m_color, axis3D.m_title.m_border.m_topCol, false);
			}
			if (axis3D.m_generatedUnitsText != null && axis3D.m_units != null)
			{
				// Units alone still initialize XY drawing once.
				if (!drawTitleAsBolx)
					m_rd.InitializeXYDraw();
				drawTitleAsBolx = true;

				RectangleRD rect = new RectangleRD(
					axis3D.m_generatedUnitsText.m_pnLocation.X - axis3D.m_units.m_recentTitleSize.Width / 2,
					axis3D.m_generatedUnitsText.m_pnLocation.Y - axis3D.m_units.m_recentTitleSize.Height / 2,
				axis3D.m_units.m_recentTitleSize.Width, axis3D.m_units.m_recentTitleSize.Height);

				DrawRectangleScreenSpaceArea(rect, new PointFloat(0.5f, 0.5f),
					axis3D.m_units.m_fill, false, RectangleRD.Empty, axis3D.m_generatedUnitsText.m_dAngle, 
					axis3D.m_units.m_border.m_style, (float)axis3D.m_units.m_border.m_dWidth, axis3D.m_units.m_border.m_color, axis3D.m_units.m_border.m_topCol, false);
			}

			//draw text box if it was drawn
			if (drawTitleAsBolx)
			{
				//set values back
				m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_matrixView);
				// After any box, the view and projection transforms, the z-buffer and the
				// WM_GETTEXT render state are set back for the 3D drawing that follows.
				m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_matrixProj);
				m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
				m_rd.SetRenderState((RenderState)WM_GETTEXT, true);
			}

			// Rotation is re-enabled to close the pair opened before drawing.
			enableViewRotation(true);

			// *** Store made changes ***
			axisLabels = axis3D.m_listAxisLabels;
			// The outputs reference the cached items, including those reused on calls without a
			// rebuild.
			titleBatchTextDrawItem = axis3D.m_generatedTitleText;
			unitsBatchTextDrawItem = axis3D.m_generatedUnitsText;
			titleShadowBatchTextItems = axis3D.m_generatedTitleTextShadows;
			unitsShadowBatchTextItems = axis3D.m_generatedUnitsTextShadows;
		}
		#endregion

		#endregion //Drawing
	}
}
