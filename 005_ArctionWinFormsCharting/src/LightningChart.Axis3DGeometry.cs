/*
 * Computes the 3D vertex positions a chart needs to draw an axis and hit-test it.
 * CalculateAxis3DGeometry takes the axis endpoints, the plane the axis lies in, and its thickness,
 * offset and tick settings. It returns the inner and outer edge lines, the corners of a drag nib
 * at each end, the perpendicular span of major and minor ticks, and a box for mouse-wheel
 * interaction. The two tick-offset helpers turn tick alignment and line length into signed offsets
 * on their own. They read only the axis's tick styles and thickness, and no other state.
 */
using SharpDX;
using System;
using System.Windows.Forms;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.View3D;
namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Works by picking one of six plane and axis-dimension pairs: XZ with X or Z, XY with X or
		/// Y, and YZ with Y or Z. In each branch the axis-dimension coordinate runs along the axis,
		/// and one other coordinate carries offset, thickness and tick span. Any other pair returns
		/// with every output still zero. The axis fields and m_view3D must be non-null; only the
		/// tick styles are null-checked.
		/// </summary>
		private void CalculateAxis3DGeometry(Axis3DBase axis, Vector3 start, Vector3 end, Plane3D plane, float thickness, float offset, float majorTickLength, float majorTickPosition, float minorTickLength, float minorTickPosition, out Vector3 axisStart, out Vector3 axisEnd, out Vector3 axisStartOuter, out Vector3 axisEndOuter, out Vector3 startNib1, out Vector3 startNib2, out Vector3 startNib3, out Vector3 startNib4, out Vector3 endNib1, out Vector3 endNib2, out Vector3 endNib3, out Vector3 endNib4, out Vector3 majorTickStart, out Vector3 majorTickEnd, out Vector3 minorTickStart, out Vector3 minorTickEnd, out Vector3 wheelAreaStart, out Vector3 wheelAreaEnd)
		{
			// Out parameters must be assigned before return, so all outputs start at zero. Each
			// branch sets only the coordinates it needs. The tick vectors get a single component,
			// and wheelAreaEnd keeps zeros in two coordinates when the axis is not of the expected
			// location-bearing subtype.
			axisStart = default(Vector3);
			axisEnd = default(Vector3);
			axisStartOuter = default(Vector3);
			axisEndOuter = default(Vector3);
			startNib1 = default(Vector3);
			startNib2 = default(Vector3);
			startNib3 = default(Vector3);
			startNib4 = default(Vector3);
			endNib1 = default(Vector3);
			endNib2 = default(Vector3);
			endNib3 = default(Vector3);
			endNib4 = default(Vector3);
			majorTickStart = default(Vector3);
			majorTickEnd = default(Vector3);
			minorTickStart = default(Vector3);
			minorTickEnd = default(Vector3);
			wheelAreaStart = default(Vector3);
			wheelAreaEnd = default(Vector3);
			// The axis offset is added to the tick positions up front, so ticks move with the axis
			// line when it is shifted off its base position.
			majorTickPosition += offset;
			minorTickPosition += offset;
			// Places major ticks relative to the axis's thickness: Near (or any other value) gives
			// 0, Center gives half the thickness, Far gives the full thickness. With thickness 4
			// and Center, majorOffset is 2. A null style leaves it at 0.
			float majorOffset = 0f;
			if (axis.m_majorTickStyle != null)
			{
				if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
				{
					majorOffset = thickness / 2f;
				}
				else
				{
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
					{
						majorOffset = thickness;
					}
				}
			}
			// Same rule for minor ticks, taken from the minor tick style independently of the
			// major one.
			float minorOffset = 0f;
			if (axis.m_minorTickStyle != null)
			{
				if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
				{
					minorOffset = thickness / 2f;
				}
				else
				{
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
					{
						minorOffset = thickness;
					}
				}
			}
			// With mouse scaling off the margin is zero and the axis line spans start to end. With
			// it on, the line is shortened by the nib width at both ends to leave room for the
			// nibs. The nib quad sizes below are read either way.
			float nibMargin = (float)(axis.m_bAllowMouseScaling ? axis.m_axisDragNib.m_size.Width : 0d);
			float nibWidth = (float)axis.m_axisDragNib.m_size.m_dWidth;
			float nibHeight = (float)axis.m_axisDragNib.m_size.m_dHeight;
			// XZ plane: the axis lies along X or Z, and the drag nibs sit in the XZ plane at the
			// axis's Y.
			if (plane == Plane3D.XZ)
			{
				// X axis in XZ: the line runs along X, while offset and thickness push it along Z.
				if (axis.m_dimension == AxisDimension3D.X)
				{
					axisStart.X = start.X + nibMargin;
					axisStart.Y = start.Y;
					axisStart.Z = start.Z + offset;
					axisEnd.X = end.X - nibMargin;
					axisEnd.Y = end.Y;
					axisEnd.Z = end.Z + offset;
					axisStartOuter.X = start.X + nibMargin;
					axisStartOuter.Y = start.Y;
					axisStartOuter.Z = start.Z + offset + thickness;
					axisEndOuter.X = end.X - nibMargin;
					axisEndOuter.Y = end.Y;
					axisEndOuter.Z = end.Z + offset + thickness;
					// Subtracting the margin puts the start nib's X back at start.X. The quad
					// spans nibWidth along +X and nibHeight along -Z from the outer edge. With
					// offset 0, thickness 2 and nibHeight 10, it covers Z from start.Z+2 down to
					// start.Z-8.
					startNib1.X = axisStart.X - nibMargin;
					startNib1.Y = axisStart.Y;
					startNib1.Z = axisStart.Z + thickness;
					startNib2.X = startNib1.X + nibWidth;
					startNib2.Y = startNib1.Y;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibWidth;
					startNib3.Y = startNib1.Y;
					startNib3.Z = startNib1.Z - nibHeight;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z - nibHeight;
					// The end nib begins at the shortened end and runs nibWidth in +X. When
					// nibWidth equals the margin, its far side lands on end.X.
					endNib1.X = axisEnd.X;
					endNib1.Y = axisEnd.Y;
					endNib1.Z = axisEnd.Z + thickness;
					endNib2.X = endNib1.X + nibWidth;
					endNib2.Y = endNib1.Y;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibWidth;
					endNib3.Y = endNib1.Y;
					endNib3.Z = endNib1.Z - nibHeight;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z - nibHeight;
					AxisX3D axisX3D = axis as AxisX3D;
					if (axisX3D != null)
					{
						// For back locations both quads move by nibHeight - thickness so they grow
						// outward from the inner edge instead. In the example above, Z then spans
						// start.Z+10 down to start.Z+0.
						if (axisX3D.m_location == AxisXLocation3D.BottomBack || axisX3D.m_location == AxisXLocation3D.TopBack)
						{
							startNib1.Z += nibHeight - thickness;
							startNib2.Z += nibHeight - thickness;
							startNib3.Z += nibHeight - thickness;
							startNib4.Z += nibHeight - thickness;
							endNib1.Z += nibHeight - thickness;
							endNib2.Z += nibHeight - thickness;
							endNib3.Z += nibHeight - thickness;
							endNib4.Z += nibHeight - thickness;
							// The wheel box reaches one wheel-area thickness outward in Z: forward
							// for back locations, backward for the others. Y goes up for top
							// locations and down for bottom ones.
							wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX3D.m_location == AxisXLocation3D.TopBack)
							{
								wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX3D.m_location == AxisXLocation3D.BottomFront)
							{
								wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}
					// The wheel box starts at the raw start and ends at the raw end.X, so it
					// covers the full axis length including the nib margins.
					wheelAreaStart.X = start.X;
					wheelAreaStart.Y = start.Y;
					wheelAreaStart.Z = start.Z;
					wheelAreaEnd.X = end.X;
					// Ticks here stick out along Z; the caller receives only the Z component, and
					// X and Y stay zero.
					majorTickStart.Z = majorTickPosition + majorOffset;
					majorTickEnd.Z = majorTickPosition + majorTickLength + majorOffset;
					minorTickStart.Z = minorTickPosition + minorOffset;
					minorTickEnd.Z = minorTickPosition + minorTickLength + minorOffset;
					return;
				}
				// Z axis in XZ: the line runs along Z, while offset and thickness push it along X.
				if (axis.m_dimension == AxisDimension3D.Z)
				{
					axisStart.X = start.X + offset;
					axisStart.Y = start.Y;
					axisStart.Z = start.Z + nibMargin;
					axisEnd.X = end.X + offset;
					axisEnd.Y = end.Y;
					axisEnd.Z = end.Z - nibMargin;
					axisStartOuter.X = start.X + offset + thickness;
					axisStartOuter.Y = start.Y;
					axisStartOuter.Z = start.Z + nibMargin;
					axisEndOuter.X = end.X + offset + thickness;
					axisEndOuter.Y = end.Y;
					axisEndOuter.Z = end.Z - nibMargin;
					// The start nib's Z returns to start.Z. The quad spans nibWidth in +Z and
					// nibHeight in +X from the inner edge.
					startNib1.X = axisStart.X;
					startNib1.Y = axisStart.Y;
					startNib1.Z = axisStart.Z - nibMargin;
					startNib2.X = startNib1.X + nibHeight;
					startNib2.Y = startNib1.Y;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibHeight;
					startNib3.Y = startNib1.Y;
					startNib3.Z = startNib1.Z + nibWidth;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z + nibWidth;
					// The end nib starts at the shortened end without a margin step and extends
					// nibWidth in +Z.
					endNib1.X = axisEnd.X;
					endNib1.Y = axisEnd.Y;
					endNib1.Z = axisEnd.Z;
					endNib2.X = endNib1.X + nibHeight;
					endNib2.Y = endNib1.Y;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibHeight;
					endNib3.Y = endNib1.Y;
					endNib3.Z = endNib1.Z + nibWidth;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z + nibWidth;
					AxisZ3D axisZ3D = axis as AxisZ3D;
					if (axisZ3D != null)
					{
						// Left locations move both quads by -(nibHeight - thickness) so they end
						// at the outer edge on the left side. With offset 0, thickness 2 and
						// nibHeight 10, X spans start.X-8 to start.X+2 instead of start.X to
						// start.X+10.
						if (axisZ3D.m_location == AxisZLocation3D.TopLeft || axisZ3D.m_location == AxisZLocation3D.BottomLeft)
						{
							startNib1.X -= nibHeight - thickness;
							startNib2.X -= nibHeight - thickness;
							startNib3.X -= nibHeight - thickness;
							startNib4.X -= nibHeight - thickness;
							endNib1.X -= nibHeight - thickness;
							endNib2.X -= nibHeight - thickness;
							endNib3.X -= nibHeight - thickness;
							endNib4.X -= nibHeight - thickness;
							// Left locations extend the wheel box toward -X and right ones toward
							// +X. Top adds to Y and bottom subtracts.
							wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ3D.m_location == AxisZLocation3D.TopLeft)
							{
								wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ3D.m_location == AxisZLocation3D.BottomRight)
							{
								wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}
					wheelAreaStart.X = start.X;
					wheelAreaStart.Y = start.Y;
					wheelAreaStart.Z = start.Z;
					wheelAreaEnd.Z = end.Z;
					// Ticks for a Z axis in this plane stick out along X only.
					majorTickStart.X = majorTickPosition + majorOffset;
					majorTickEnd.X = majorTickPosition + majorTickLength + majorOffset;
					minorTickStart.X = minorTickPosition + minorOffset;
					minorTickEnd.X = minorTickPosition + minorTickLength + minorOffset;
					return;
				}
			}
			else
			{
				// XY plane: the axis lies along X or Y, and the nibs are drawn at the axis's Z.
				if (plane == Plane3D.XY)
				{
					// X axis in XY: the line runs along X, while offset and thickness push it
					// along Y.
					if (axis.m_dimension == AxisDimension3D.X)
					{
						axisStart.X = start.X + nibMargin;
						axisStart.Y = start.Y + offset;
						axisStart.Z = start.Z;
						axisEnd.X = end.X - nibMargin;
						axisEnd.Y = end.Y + offset;
						axisEnd.Z = end.Z;
						axisStartOuter.X = start.X + nibMargin;
						axisStartOuter.Y = start.Y + offset + thickness;
						axisStartOuter.Z = start.Z;
						axisEndOuter.X = end.X - nibMargin;
						axisEndOuter.Y = end.Y + offset + thickness;
						axisEndOuter.Z = end.Z;
						// The quads mirror the XZ case with Y in place of Z: nibWidth along +X and
						// nibHeight down from the outer edge in Y.
						startNib1.X = axisStart.X - nibMargin;
						startNib1.Y = axisStart.Y + thickness;
						startNib1.Z = axisStart.Z;
						startNib2.X = startNib1.X + nibWidth;
						startNib2.Y = startNib1.Y;
						startNib2.Z = startNib1.Z;
						startNib3.X = startNib1.X + nibWidth;
						startNib3.Y = startNib1.Y - nibHeight;
						startNib3.Z = startNib1.Z;
						startNib4.X = startNib1.X;
						startNib4.Y = startNib1.Y - nibHeight;
						startNib4.Z = startNib1.Z;
						endNib1.X = axisEnd.X;
						endNib1.Y = axisEnd.Y + thickness;
						endNib1.Z = axisEnd.Z;
						endNib2.X = endNib1.X + nibWidth;
						endNib2.Y = endNib1.Y;
						endNib2.Z = endNib1.Z;
						endNib3.X = endNib1.X + nibWidth;
						endNib3.Y = endNib1.Y - nibHeight;
						endNib3.Z = endNib1.Z;
						endNib4.X = endNib1.X;
						endNib4.Y = endNib1.Y - nibHeight;
						endNib4.Z = endNib1.Z;
						AxisX3D axisX3D2 = axis as AxisX3D;
						if (axisX3D2 != null)
						{
							// Top locations lift both quads by nibHeight - thickness so they grow
							// upward from the inner edge.
							if (axisX3D2.m_location == AxisXLocation3D.TopFront || axisX3D2.m_location == AxisXLocation3D.TopBack)
							{
								startNib1.Y += nibHeight - thickness;
								startNib2.Y += nibHeight - thickness;
								startNib3.Y += nibHeight - thickness;
								startNib4.Y += nibHeight - thickness;
								endNib1.Y += nibHeight - thickness;
								endNib2.Y += nibHeight - thickness;
								endNib3.Y += nibHeight - thickness;
								endNib4.Y += nibHeight - thickness;
								// Top locations extend the wheel box up in Y and bottom ones down.
								// Back adds to Z and front subtracts.
								wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								if (axisX3D2.m_location == AxisXLocation3D.TopBack)
								{
									wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
								else
								{
									wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
							}
							else
							{
								wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								if (axisX3D2.m_location == AxisXLocation3D.BottomBack)
								{
									wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
								else
								{
									wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
							}
						}
						wheelAreaStart.X = start.X;
						wheelAreaStart.Y = start.Y;
						wheelAreaStart.Z = start.Z;
						wheelAreaEnd.X = end.X;
						// Ticks here stick out along Y only.
						majorTickStart.Y = majorTickPosition + majorOffset;
						majorTickEnd.Y = majorTickPosition + majorTickLength + majorOffset;
						minorTickStart.Y = minorTickPosition + minorOffset;
						minorTickEnd.Y = minorTickPosition + minorTickLength + minorOffset;
						return;
					}
					// Y axis in XY: the line runs along Y, while offset and thickness push it
					// along X.
					if (axis.m_dimension == AxisDimension3D.Y)
					{
						axisStart.X = start.X + offset;
						axisStart.Y = start.Y + nibMargin;
						axisStart.Z = start.Z;
						axisEnd.X = end.X + offset;
						axisEnd.Y = end.Y - nibMargin;
						axisEnd.Z = end.Z;
						axisStartOuter.X = start.X + offset + thickness;
						axisStartOuter.Y = start.Y + nibMargin;
						axisStartOuter.Z = start.Z;
						axisEndOuter.X = end.X + offset + thickness;
						axisEndOuter.Y = end.Y - nibMargin;
						axisEndOuter.Z = end.Z;
						// The start quad spans X from outer edge minus nibHeight up to the outer
						// edge. It runs nibWidth down in Y from the shortened start, so it reaches
						// start.Y when nibWidth equals the margin.
						startNib1.X = axisStart.X - nibHeight + thickness;
						startNib1.Y = axisStart.Y;
						startNib1.Z = axisStart.Z;
						startNib2.X = startNib1.X;
						startNib2.Y = startNib1.Y - nibWidth;
						startNib2.Z = startNib1.Z;
						startNib3.X = startNib1.X + nibHeight;
						startNib3.Y = startNib1.Y - nibWidth;
						startNib3.Z = startNib1.Z;
						startNib4.X = startNib1.X + nibHeight;
						startNib4.Y = startNib1.Y;
						startNib4.Z = startNib1.Z;
						// The end quad starts nibWidth above the shortened end and runs back down
						// to it, so it fills the end margin.
						endNib1.X = axisEnd.X + thickness - nibHeight;
						endNib1.Y = axisEnd.Y + nibWidth;
						endNib1.Z = axisEnd.Z;
						endNib2.X = endNib1.X;
						endNib2.Y = endNib1.Y - nibWidth;
						endNib2.Z = endNib1.Z;
						endNib3.X = endNib1.X + nibHeight;
						endNib3.Y = endNib1.Y - nibWidth;
						endNib3.Z = endNib1.Z;
						endNib4.X = endNib1.X + nibHeight;
						endNib4.Y = endNib1.Y;
						endNib4.Z = endNib1.Z;
						AxisY3D axisY3D = axis as AxisY3D;
						if (axisY3D != null)
						{
							// Right locations move both quads by +(nibHeight - thickness) so they
							// grow rightward from the inner edge.
							if (axisY3D.m_location == AxisYLocation3D.BackRight || axisY3D.m_location == AxisYLocation3D.FrontRight)
							{
								startNib1.X += nibHeight - thickness;
								startNib2.X += nibHeight - thickness;
								startNib3.X += nibHeight - thickness;
								startNib4.X += nibHeight - thickness;
								endNib1.X += nibHeight - thickness;
								endNib2.X += nibHeight - thickness;
								endNib3.X += nibHeight - thickness;
								endNib4.X += nibHeight - thickness;
								// Right locations extend the wheel box to +X and left ones to -X.
								// Back adds to Z and front subtracts.
								wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								if (axisY3D.m_location == AxisYLocation3D.BackRight)
								{
									wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
								else
								{
									wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
							}
							else
							{
								wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								if (axisY3D.m_location == AxisYLocation3D.BackLeft)
								{
									wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
								else
								{
									wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
								}
							}
						}
						// Ticks for a Y axis in this plane stick out along X only.
						majorTickStart.X = majorTickPosition + majorOffset;
						majorTickEnd.X = majorTickPosition + majorTickLength + majorOffset;
						minorTickStart.X = minorTickPosition + minorOffset;
						minorTickEnd.X = minorTickPosition + minorTickLength + minorOffset;
						wheelAreaStart.X = start.X;
						wheelAreaStart.Y = start.Y;
						wheelAreaStart.Z = start.Z;
						wheelAreaEnd.Y = end.Y;
						return;
					}
				}
				else
				{
					// YZ plane: the axis lies along Y or Z, and the nibs are drawn at the axis's
					// X.
					if (plane == Plane3D.YZ)
					{
						// Y axis in YZ: the line runs along Y, while offset and thickness push it
						// along Z.
						if (axis.m_dimension == AxisDimension3D.Y)
						{
							axisStart.X = start.X;
							axisStart.Y = start.Y + nibMargin;
							axisStart.Z = start.Z + offset;
							axisEnd.X = end.X;
							axisEnd.Y = end.Y - nibMargin;
							axisEnd.Z = end.Z + offset;
							axisStartOuter.X = start.X;
							axisStartOuter.Y = start.Y + nibMargin;
							axisStartOuter.Z = start.Z + offset + thickness;
							axisEndOuter.X = end.X;
							axisEndOuter.Y = end.Y - nibMargin;
							axisEndOuter.Z = end.Z + offset + thickness;
							startNib1.X = axisStart.X;
							startNib1.Y = axisStart.Y;
							// The start quad spans Z from outer edge minus nibHeight to the outer
							// edge, and Y down nibWidth from the shortened start. The end quad
							// spans the end margin the same way.
							startNib1.Z = axisStart.Z - nibHeight + thickness;
							startNib2.X = startNib1.X;
							startNib2.Y = startNib1.Y - nibWidth;
							startNib2.Z = startNib1.Z;
							startNib3.X = startNib1.X;
							startNib3.Y = startNib1.Y - nibWidth;
							startNib3.Z = startNib1.Z + nibHeight;
							startNib4.X = startNib1.X;
							startNib4.Y = startNib1.Y;
							startNib4.Z = startNib1.Z + nibHeight;
							endNib1.X = axisEnd.X;
							endNib1.Y = axisEnd.Y + nibWidth;
							endNib1.Z = axisEnd.Z - nibHeight + thickness;
							endNib2.X = endNib1.X;
							endNib2.Y = endNib1.Y - nibWidth;
							endNib2.Z = endNib1.Z;
							endNib3.X = endNib1.X;
							endNib3.Y = endNib1.Y - nibWidth;
							endNib3.Z = endNib1.Z + nibHeight;
							endNib4.X = endNib1.X;
							endNib4.Y = endNib1.Y;
							endNib4.Z = endNib1.Z + nibHeight;
							AxisY3D axisY3D2 = axis as AxisY3D;
							if (axisY3D2 != null)
							{
								// Back locations move both quads by +(nibHeight - thickness) so
								// they grow toward +Z from the inner edge.
								if (axisY3D2.m_location == AxisYLocation3D.BackLeft || axisY3D2.m_location == AxisYLocation3D.BackRight)
								{
									startNib1.Z += nibHeight - thickness;
									startNib2.Z += nibHeight - thickness;
									startNib3.Z += nibHeight - thickness;
									startNib4.Z += nibHeight - thickness;
									endNib1.Z += nibHeight - thickness;
									endNib2.Z += nibHeight - thickness;
									endNib3.Z += nibHeight - thickness;
									endNib4.Z += nibHeight - thickness;
									// Back locations extend the wheel box to +Z and front ones to
									// -Z. Left subtracts from X and right adds.
									wheelAreaEnd.Z = (float)(end.Z + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									if (axisY3D2.m_location == AxisYLocation3D.BackLeft)
									{
										wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
									else
									{
										wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
								}
								else
								{
									wheelAreaEnd.Z = (float)(end.Z - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									if (axisY3D2.m_location == AxisYLocation3D.FrontLeft)
									{
										wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
									else
									{
										wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
								}
							}
							// Ticks for this case stick out along Z only.
							majorTickStart.Z = majorTickPosition + majorOffset;
							majorTickEnd.Z = majorTickPosition + majorTickLength + majorOffset;
							minorTickStart.Z = minorTickPosition + minorOffset;
							minorTickEnd.Z = minorTickPosition + minorTickLength + minorOffset;
							wheelAreaStart.X = start.X;
							wheelAreaStart.Y = start.Y;
							wheelAreaStart.Z = start.Z;
							wheelAreaEnd.Y = end.Y;
							return;
						}
						// Z axis in YZ: the line runs along Z, while offset and thickness push it
						// along Y.
						if (axis.m_dimension == AxisDimension3D.Z)
						{
							axisStart.X = start.X;
							axisStart.Y = start.Y + offset;
							axisStart.Z = start.Z + nibMargin;
							axisEnd.X = end.X;
							axisEnd.Y = end.Y + offset;
							axisEnd.Z = end.Z - nibMargin;
							axisStartOuter.X = start.X;
							axisStartOuter.Y = start.Y + offset + thickness;
							axisStartOuter.Z = start.Z + nibMargin;
							axisEndOuter.X = end.X;
							axisEndOuter.Y = end.Y + offset + thickness;
							axisEndOuter.Z = end.Z - nibMargin;
							startNib1.X = axisStart.X;
							// The start quad runs from nibWidth before the shortened start up to
							// it in Z. In Y it spans from outer edge minus nibHeight to the outer
							// edge.
							startNib1.Y = axisStart.Y + thickness - nibHeight;
							startNib1.Z = axisStart.Z - nibWidth;
							startNib2.X = startNib1.X;
							startNib2.Y = startNib1.Y + nibHeight;
							startNib2.Z = startNib1.Z;
							startNib3.X = startNib1.X;
							startNib3.Y = startNib1.Y + nibHeight;
							startNib3.Z = startNib1.Z + nibWidth;
							startNib4.X = startNib1.X;
							startNib4.Y = startNib1.Y;
							startNib4.Z = startNib1.Z + nibWidth;
							endNib1.X = axisEnd.X;
							endNib1.Y = axisEnd.Y + thickness - nibHeight;
							endNib1.Z = axisEnd.Z;
							endNib2.X = endNib1.X;
							endNib2.Y = endNib1.Y + nibHeight;
							endNib2.Z = endNib1.Z;
							endNib3.X = endNib1.X;
							endNib3.Y = endNib1.Y + nibHeight;
							endNib3.Z = endNib1.Z + nibWidth;
							endNib4.X = endNib1.X;
							endNib4.Y = endNib1.Y;
							endNib4.Z = endNib1.Z + nibWidth;
							AxisZ3D axisZ3D = axis as AxisZ3D;
							if (axisZ3D != null)
							{
								// Top locations lift both quads by nibHeight - thickness so they
								// grow upward from the inner edge.
								if (axisZ3D.m_location == AxisZLocation3D.TopLeft || axisZ3D.m_location == AxisZLocation3D.TopRight)
								{
									startNib1.Y += nibHeight - thickness;
									startNib2.Y += nibHeight - thickness;
									startNib3.Y += nibHeight - thickness;
									startNib4.Y += nibHeight - thickness;
									endNib1.Y += nibHeight - thickness;
									endNib2.Y += nibHeight - thickness;
									endNib3.Y += nibHeight - thickness;
									endNib4.Y += nibHeight - thickness;
									// Top locations extend the wheel box up in Y and bottom ones
									// down. Left subtracts from X and right adds.
									wheelAreaEnd.Y = (float)(end.Y + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									if (axisZ3D.m_location == AxisZLocation3D.TopLeft)
									{
										wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
									else
									{
										wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
								}
								else
								{
									wheelAreaEnd.Y = (float)(end.Y - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									if (axisZ3D.m_location == AxisZLocation3D.BottomLeft)
									{
										wheelAreaEnd.X = (float)(end.X - this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
									else
									{
										wheelAreaEnd.X = (float)(end.X + this.m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
									}
								}
							}
							// Ticks stick out along Y only. This is the last branch, so control
							// reaches the method's end without a return.
							majorTickStart.Y = majorTickPosition + majorOffset;
							majorTickEnd.Y = majorTickPosition + majorTickLength + majorOffset;
							minorTickStart.Y = minorTickPosition + minorOffset;
							minorTickEnd.Y = minorTickPosition + minorTickLength + minorOffset;
							wheelAreaStart.X = start.X;
							wheelAreaStart.Y = start.Y;
							wheelAreaStart.Z = start.Z;
							wheelAreaEnd.Z = end.Z;
						}
					}
				}
			}
		}
		/// <summary>
		/// Turns tick alignment into a signed start offset so a tick of the given line length lands
		/// on the chosen side. A null style gives 0. Inside: Near gives -length, Center gives
		/// -length/2, Far gives 0. Any other alignment swaps the roles of Near and Far.
		/// </summary>
		private void GetTickOffsets(Axis3DBase axis, out float majorOffset, out float minorOffset, AxisAlignment3D alignment)
		{
			float majorLength = 0f;
			float minorLength = 0f;
			majorOffset = 0f;
			minorOffset = 0f;
			// Example for Inside: an 8-unit Near tick gives -8, a Center tick gives -4, and a Far
			// tick gives 0.
			if (alignment == AxisAlignment3D.Inside)
			{
				if (axis.m_majorTickStyle != null)
				{
					// The integer line length is cast to float so the halving for Center keeps
					// fractions; length 5 gives -2.5.
					majorLength = (float)axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						majorOffset = -majorLength;
					}
					else
					{
						if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
						{
							majorOffset = -majorLength / 2f;
						}
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					minorLength = (float)axis.m_minorTickStyle.m_iLineLength;
					// These returns only skip the end of the method; no outputs remain to set by
					// then.
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorOffset = -minorLength;
						return;
					}
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorOffset = -minorLength / 2f;
						return;
					}
				}
			}
			else
			{
				// Here Far takes the full negative length, so an 8-unit Far tick gives -8 while
				// Near stays at 0.
				if (axis.m_majorTickStyle != null)
				{
					majorLength = (float)axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
					{
						majorOffset = -majorLength;
					}
					else
					{
						if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
						{
							majorOffset = -majorLength / 2f;
						}
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					minorLength = (float)axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
					{
						minorOffset = -minorLength;
						return;
					}
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorOffset = -minorLength / 2f;
					}
				}
			}
		}
		/// <summary>
		/// Like GetTickOffsets, but it also accounts for the axis thickness. Both offsets start at
		/// minus the thickness, and an Outside alignment keeps them there. Otherwise Near gives
		/// thickness - length, Center gives -length/2, and Far keeps -thickness.
		/// </summary>
		private void GetTickOffsetsWithAxisThickness(Axis3DBase axis, out float majorOffset, out float minorOffset, AxisAlignment3D alignment)
		{
			float axisThickness = (float)axis.m_dAxisThickness;
			majorOffset = -axisThickness;
			minorOffset = -axisThickness;
			// Any alignment value other than Outside, not just Inside, goes through the style
			// checks below.
			if (alignment != AxisAlignment3D.Outside)
			{
				if (axis.m_majorTickStyle != null)
				{
					float majorLength = (float)axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						// With thickness 3 and line length 10, a Near major tick gets offset -7.
						majorOffset = axisThickness - majorLength;
					}
					else
					{
						if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
						{
							// Center ignores thickness and just centers the tick: length 10 gives
							// -5 whatever the thickness.
							majorOffset = -majorLength / 2f;
						}
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					float minorLength = (float)axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorOffset = axisThickness - minorLength;
						// This early return only skips the Center check; the minor offset is
						// already final.
						return;
					}
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorOffset = -minorLength / 2f;
					}
				}
			}
		}
	}
}
