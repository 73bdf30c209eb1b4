/*
 * Builds the grid-line geometry for a wall lying in the XY plane of a 3D view, and exposes the
 * properties that choose its source axes, strip mode and strip colors. CalculateGridStrips takes a
 * primary or secondary X and Y axis from the owning View3D and places the wall at front or back
 * depth. For each axis it emits two vertices per in-range line, plus custom-tick indices. The Y
 * axis results travel in the Z-named out parameters and m_gridTickCountZ, the second slot of the
 * signature shared with the other walls. Each property setter only raises
 * m_bCalculateGridsOnNextUpdate and calls OnChartChanged, so the geometry itself is rebuilt later,
 * not in the setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;

using SharpDX;

namespace Arction.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// XY plane wall.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]	//Expand sub-properties (children) in PropertyGrid.
	[Description("XY plane wall.")]
	public class WallXY : WallBase
	{

		/// <summary>
		/// Picks which X axis of the owning View3D supplies the vertical grid lines; read only by
		/// CalculateGridStrips.
		/// </summary>
		internal GridAxis m_xGridAxis = GridAxis.Primary;
		/// <summary>
		/// Picks which Y axis supplies the horizontal grid lines; its results are returned through
		/// the Z-named outputs.
		/// </summary>
		internal GridAxis m_yGridAxis = GridAxis.Primary;

		/// <summary>
		/// Hands owner and wall type to WallBase, where the grid code later reads them back as
		/// m_owner and m_wallType.
		/// </summary>
		public WallXY(IChartNode owner, WallType type)
			: base(owner, type)
		{
			Construct();
		}

		/// <summary>
		/// Leaves owner and wall type to WallBase's parameterless constructor, then runs the same
		/// Construct() step as the other form.
		/// </summary>
		public WallXY()
		{
			Construct();
		}

		#region --- Resources ---

		/// <summary>
		/// Adds no cleanup of its own; all disposal work is left to WallBase.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Creates grid lines for grid strips.
		/// </summary>
		internal override void CalculateGridStrips(
			out int[] gridStripTickIndicesX,
			out int[] gridStripTickIndicesZ,
			out Vector3[] gridStripVertices,
			out Vector3[] gridStripAxisXMajorVertices,
			out Vector3[] gridStripAxisZVertices,
			out Vector3[] gridStripAxisZMajorVertices)
		{
			// The index outputs stay null when their axis is skipped below; the vertex outputs are
			// assigned together at the end.
			gridStripTickIndicesX = null;
			gridStripTickIndicesZ = null;


			// The second axis is an AxisY3D kept under the Z name, matching the Z-named outputs it
			// fills.
			AxisX3D axisX = null;
			AxisY3D axisZ = null;


			//Resolve source axies.
			View3D view = this.m_owner as View3D;
			// A GridAxis value other than Primary or Secondary leaves the axis null, so that
			// dimension produces no lines.
			if (m_xGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisX = view.m_XAxisPrimary3D;
			else if (m_xGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisX = view.m_XAxisSecondary3D;

			if (m_yGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisZ = view.m_YAxisPrimary3D;
			else if (m_yGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisZ = view.m_YAxisSecondary3D;

			// These stay null for a skipped axis, and the major arrays also stay null when the
			// axis has no major elements; the caller then receives null.
			Vector3[] gridStripVerticesX = null;
			Vector3[] gridStripVerticesMajorX = null;
			Vector3[] gridStripVerticesZ = null;
			Vector3[] gridStripVerticesMajorZ = null;

			//We will need this for z component of vertices.
			float z = 0;

			// With a depth of 100 the front wall sits at z = -50 and the back wall at z = 50; any
			// other wall type keeps z = 0.
			if (m_wallType == WallType.Front)
				z = (float)(-view.m_dimensions.m_dDepth / 2);
			else if (m_wallType == WallType.Back)
				z = (float)(view.m_dimensions.m_dDepth / 2);

			//Skip axes that are not initialized.
			if (axisX != null && axisX.m_axisLayout.m_axisRangeMinimum != null)
			{
				double[] gridLinePositions = new double[0];
				// When custom ticks are enabled, they replace the axis's own major divisions as
				// line positions.
				if (axisX.m_bCustomTicksEnabled)
					gridLinePositions = GetMajorDivisionPositions(axisX.m_listCustomAxisTicks);
				else
					gridLinePositions = GetMajorDivisionPositions(axisX);

				int tickCount = gridLinePositions.Length;
				// GetMajorTickCount is told this is the Dim1 strip dimension, and its result is
				// kept in m_gridTickCountX.
				m_gridTickCountX = this.GetMajorTickCount(axisX, tickCount, WallGridStrip.Dim1);


				//Storage for strip vertices.
				gridStripVerticesX = new Vector3[tickCount * 2];
				// One slot per candidate tick, but only custom ticks fill it; without them it is
				// trimmed to length zero below.
				gridStripTickIndicesX = new int[tickCount];


				int index = 0;
				float xPos = 0;

				// Each X line spans the full height, so a height of 80 runs each line from y = 40
				// down to y = -40.
				float max_y = (float)(view.m_dimensions.m_dHeight / 2);
				float min_y = -max_y;


				int customTickCount = 0;

				// Ticks outside m_dMinimum..m_dMaximum are dropped, so each kept tick adds exactly
				// two vertices.
				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisX.m_dMinimum && pos <= axisX.m_dMaximum)
					{
						// The X axis is mapped across the view width.
						xPos = axisX.PositionToPoint(pos, (float)view.m_dimensions.m_dWidth);

						gridStripVerticesX[index++] = new Vector3(xPos, max_y, z);
						gridStripVerticesX[index++] = new Vector3(xPos, min_y, z);

						if (axisX.m_bCustomTicksEnabled)
						{
							// customTickCount is passed by ref, and its final value sets the
							// length of the index array.
							this.UpdateCustomTickIndex(gridStripTickIndicesX, ref customTickCount, pos, axisX.m_listCustomAxisTicks);
						}
					}
				}

				// Trims to the vertices written: 5 ticks with 3 in range allocate 10 slots and
				// keep 6.
				if (gridStripVerticesX.Length >= index)
				{
					Array.Resize(ref gridStripVerticesX, index);
				}

				// Without custom ticks customTickCount stays 0, so the index array ends up empty
				// rather than null.
				if (gridStripTickIndicesX.Length != customTickCount)
				{
					Array.Resize(ref gridStripTickIndicesX, customTickCount);
				}

				// Major lines come from m_majorElements, apart from custom ticks, and pass the
				// same range filter; a null list leaves the major output null.
				if (axisX.m_majorElements != null)
				{
					//Create MAJOR grid strips.
					int tickCountMajor = axisX.m_majorElements.Length;

					//Storage for strip vertices.
					gridStripVerticesMajorX = new Vector3[tickCountMajor * 2];
					// Reset so the major array is filled from slot 0.
					index = 0;


					for (int i = 0; i < tickCountMajor; i++)
					{
						double pos = axisX.m_majorElements[i];

						if (pos >= axisX.m_dMinimum && pos <= axisX.m_dMaximum)
						{
							xPos = axisX.PositionToPoint(pos, (float)view.m_dimensions.m_dWidth);

							gridStripVerticesMajorX[index++] = new Vector3(xPos, max_y, z);
							gridStripVerticesMajorX[index++] = new Vector3(xPos, min_y, z);
						}
					}

					// Same trim, keeping two vertices per in-range major element.
					if (gridStripVerticesMajorX.Length >= index)
					{
						Array.Resize(ref gridStripVerticesMajorX, index);
					}
				}
			}


			//Skip axes that are not initialized.
			if (axisZ != null && axisZ.m_axisLayout.m_axisRangeMinimum != null)
			{
				double[] gridLinePositions = new double[0];
				if (axisZ.m_bCustomTicksEnabled)
					gridLinePositions = GetMajorDivisionPositions(axisZ.m_listCustomAxisTicks);
				else
					gridLinePositions = GetMajorDivisionPositions(axisZ);

				int tickCount = gridLinePositions.Length;
				// The Y axis counts as the Dim2 strip dimension, and its count is stored in
				// m_gridTickCountZ.
				m_gridTickCountZ = this.GetMajorTickCount(axisZ, tickCount, WallGridStrip.Dim2);


				//Storage for strip vertices.
				gridStripVerticesZ = new Vector3[tickCount * 2];
				gridStripTickIndicesZ = new int[tickCount];


				int index = 0;
				float zPos = 0;

				// Each Y line spans the full width, so a width of 120 runs from x = -60 to x = 60.
				float max_x = (float)(view.m_dimensions.m_dWidth / 2);
				float min_x = -max_x;


				int customTickCount = 0;

				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisZ.m_dMinimum && pos <= axisZ.m_dMaximum)
					{
						// The Y axis is mapped across the view height.
						zPos = axisZ.PositionToPoint(pos, (float)view.m_dimensions.m_dHeight);

						// Each pair runs from the left edge to the right edge at the tick's
						// height.
						gridStripVerticesZ[index++] = new Vector3(min_x, zPos, z);
						gridStripVerticesZ[index++] = new Vector3(max_x, zPos, z);

						if (axisZ.m_bCustomTicksEnabled)
						{
							this.UpdateCustomTickIndex(gridStripTickIndicesZ, ref customTickCount, pos, axisZ.m_listCustomAxisTicks);
						}
					}
				}

				if (gridStripVerticesZ.Length >= index)
				{
					Array.Resize(ref gridStripVerticesZ, index);
				}

				// As for X, this is empty unless custom ticks are enabled.
				if (gridStripTickIndicesZ.Length != customTickCount)
				{
					Array.Resize(ref gridStripTickIndicesZ, customTickCount);
				}

				// Major Y lines follow the same pattern, with the range filter and a null list
				// giving a null output.
				if (axisZ.m_majorElements != null)
				{
					//Create MAJOR grid strips.
					int tickCountMajor = axisZ.m_majorElements.Length;

					//Storage for strip vertices.
					gridStripVerticesMajorZ = new Vector3[tickCountMajor * 2];
					index = 0;


					for (int i = 0; i < tickCountMajor; i++)
					{
						double pos = axisZ.m_majorElements[i];

						if (pos >= axisZ.m_dMinimum && pos <= axisZ.m_dMaximum)
						{
							zPos = axisZ.PositionToPoint(pos, (float)view.m_dimensions.m_dHeight);

							gridStripVerticesMajorZ[index++] = new Vector3(min_x, zPos, z);
							gridStripVerticesMajorZ[index++] = new Vector3(max_x, zPos, z);
						}
					}

					if (gridStripVerticesMajorZ.Length >= index)
					{
						Array.Resize(ref gridStripVerticesMajorZ, index);
					}
				}
			}


			// The X results fill the first vertex slots and the Y results the Z-named slots.
			gridStripVertices = gridStripVerticesX;
			gridStripAxisXMajorVertices = gridStripVerticesMajorX;
			gridStripAxisZVertices = gridStripVerticesZ;
			gridStripAxisZMajorVertices = gridStripVerticesMajorZ;
		}

		/// <summary>
		/// Every instance returns the empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region --- Properties ---

		[Description("Source axis for X grid.")]
		[DefaultValue(Arction.WinForms.Charting.GridAxis.Primary)]
		public GridAxis XGridAxis
		{
			get { return m_xGridAxis; }
			set
			{
				// The new axis is used only when the grids are next calculated.
				m_xGridAxis = value;

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Source axis for Y grid.")]
		[DefaultValue(Arction.WinForms.Charting.GridAxis.Primary)]
		public GridAxis YGridAxis
		{
			get { return m_yGridAxis; }
			set
			{
				m_yGridAxis = value;

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid color strips.")]
		[DefaultValue(WallGridStripXY.Both)]
		public WallGridStripXY GridStrips
		{
			// Both accessors cast between WallGridStripXY and the shared WallGridStrip by
			// underlying value, so matching members must share numbers.
			get { return (WallGridStripXY)m_wallGridStrips; }
			set
			{
				m_wallGridStrips = (WallGridStrip)value;

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid strip color for X dimension.")]
		public Color GridStripColorX
		{
			get { return this.m_colorWallGridDim1UI; }
			set
			{
				this.m_colorWallGridDim1UI = value;
				// Keeps the Color for the getter and a Vector4 copy in m_colorWallGridDim1, the
				// first-dimension color.
				m_colorWallGridDim1 = value.ToVector4();

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid strip color for Y dimension.")]
		public Color GridStripColorY
		{
			get { return this.m_colorWallGridDim2UI; }
			set
			{
				this.m_colorWallGridDim2UI = value;
				// Same pattern for the second dimension, stored in m_colorWallGridDim2.
				m_colorWallGridDim2 = value.ToVector4();

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}
		#endregion

	}
}
