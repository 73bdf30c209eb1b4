/*
 * Builds the grid-line geometry for a wall lying in the YZ plane of a 3D view, and exposes the
 * properties that choose its source axes, strip mode and strip colors. CalculateGridStrips takes a
 * primary or secondary Y and Z axis from the owning View3D and places the wall at left or right
 * width. It then emits two vertices per in-range line for each axis, plus custom-tick indices. The
 * Y axis results travel in the X-named out parameters and m_gridTickCountX, the first slot of the
 * signature shared with the other walls. Each property setter raises m_bCalculateGridsOnNextUpdate
 * and calls OnChartChanged rather than rebuilding geometry itself.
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
	/// YZ plane wall.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]	//Expand sub-properties (children) in PropertyGrid.
	[Description("YZ plane wall.")]
	public class WallYZ : WallBase
	{
		/// <summary>
		/// Picks which Y axis of the owning View3D supplies the grid lines that run along the
		/// depth; its results go out through the X-named slots.
		/// </summary>
		internal GridAxis m_yGridAxis = GridAxis.Primary;
		/// <summary>
		/// Picks which Z axis supplies the vertical grid lines.
		/// </summary>
		internal GridAxis m_zGridAxis = GridAxis.Primary;

		/// <summary>
		/// Hands owner and wall type to WallBase, where the grid code reads them back as m_owner
		/// and m_wallType.
		/// </summary>
		public WallYZ(IChartNode owner, WallType type)
			: base(owner, type)
		{
			Construct();
		}

		/// <summary>
		/// Leaves owner and wall type to WallBase's parameterless constructor before running
		/// Construct().
		/// </summary>
		public WallYZ()
		{
			Construct();
		}

		#region --- Resources ---

		/// <summary>
		/// No cleanup of its own; disposal is left to WallBase.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion
		/// <summary>
		/// Creates grid lines for grid strips.
		/// </summary>
		[Description("Calculate wall grids.")]
		internal override void CalculateGridStrips(
			out int[] gridStripTickIndicesX,
			out int[] gridStripTickIndicesZ,
			out Vector3[] gridStripVertices,
			out Vector3[] gridStripAxisXMajorVertices,
			out Vector3[] gridStripAxisZVertices,
			out Vector3[] gridStripAxisZMajorVertices)
		{
			// gridStripTickIndicesX will carry the Y axis indices; both stay null if their axis is
			// skipped.
			gridStripTickIndicesX = null;
			gridStripTickIndicesZ = null;


			AxisY3D axisY = null;
			AxisZ3D axisZ = null;


			//Resolve source axies.
			View3D view = this.m_owner as View3D;
			// A GridAxis value other than Primary or Secondary leaves the axis null, so that
			// dimension produces no lines.
			if (m_yGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisY = view.m_YAxisPrimary3D;
			else if (m_yGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisY = view.m_YAxisSecondary3D;

			if (m_zGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisZ = view.m_ZAxisPrimary3D;
			else if (m_zGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisZ = view.m_ZAxisSecondary3D;


			// These stay null for a skipped axis or, for the major arrays, when the axis has no
			// major elements.
			Vector3[] gridStripVerticesY = null;
			Vector3[] gridStripVerticesMajorY = null;
			Vector3[] gridStripVerticesZ = null;
			Vector3[] gridStripVerticesMajorZ = null;


			//We will need this for x component of vertices.
			float x = 0;

			// With a width of 120 the left wall sits at x = -60 and the right wall at x = 60; any
			// other wall type keeps x = 0.
			if (m_wallType == WallType.Left)
				x = (float)(-view.m_dimensions.m_dWidth / 2);
			else if (m_wallType == WallType.Right)
				x = (float)(view.m_dimensions.m_dWidth / 2);


			//Skip axes that are not initialized.
			if (axisY != null && axisY.m_axisLayout.m_axisRangeMinimum != null)
			{
				// Custom ticks, when enabled, replace the axis's own major divisions as line
				// positions.
				double[] gridLinePositions = axisY.m_bCustomTicksEnabled ? GetMajorDivisionPositions(axisY.m_listCustomAxisTicks) : GetMajorDivisionPositions(axisY);

				int tickCount = gridLinePositions.Length;
				// The Y axis is the Dim1 strip dimension, so its count is stored in
				// m_gridTickCountX.
				m_gridTickCountX = this.GetMajorTickCount(axisY, tickCount, WallGridStrip.Dim1);


				//Storage for strip vertices.
				gridStripVerticesY = new Vector3[tickCount * 2];
				// Only custom ticks fill this; without them it is trimmed to length zero below.
				gridStripTickIndicesX = new int[tickCount];

				int index = 0;
				float yPos = 0;

				// Y lines cross the full depth, so a depth of 100 runs from z = -50 to z = 50.
				float max_z = (float)(view.m_dimensions.m_dDepth / 2);
				float min_z = -max_z;


				int customTickCount = 0;

				// Ticks outside m_dMinimum..m_dMaximum are dropped, and each kept tick adds two
				// vertices.
				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisY.m_dMinimum && pos <= axisY.m_dMaximum)
					{
						// The Y axis is mapped across the view height.
						yPos = axisY.PositionToPoint(pos, (float)view.m_dimensions.m_dHeight);

						gridStripVerticesY[index++] = new Vector3(x, yPos, min_z);
						gridStripVerticesY[index++] = new Vector3(x, yPos, max_z);

						if (axisY.m_bCustomTicksEnabled)
						{
							// customTickCount is passed by ref and later sets the index array's
							// length.
							this.UpdateCustomTickIndex(gridStripTickIndicesX, ref customTickCount, pos, axisY.m_listCustomAxisTicks);
						}
					}
				}

				// Trims to the vertices written, for example 6 ticks with 4 in range keep 8 of 12
				// slots.
				if (gridStripVerticesY.Length >= index)
				{
					Array.Resize(ref gridStripVerticesY, index);
				}

				// With custom ticks off this ends up empty, not null.
				if (gridStripTickIndicesX.Length != customTickCount)
				{
					Array.Resize(ref gridStripTickIndicesX, customTickCount);
				}

				// Major Y lines use m_majorElements with the same range filter; a null list leaves
				// the major output null.
				if (axisY.m_majorElements != null)
				{
					//Create MAJOR grid strips.
					int tickCountMajor = axisY.m_majorElements.Length;

					//Storage for strip vertices.
					gridStripVerticesMajorY = new Vector3[tickCountMajor * 2];
					// Reset so the major array fills from slot 0.
					index = 0;


					for (int i = 0; i < tickCountMajor; i++)
					{
						double pos = axisY.m_majorElements[i];

						if (pos >= axisY.m_dMinimum && pos <= axisY.m_dMaximum)
						{
							yPos = axisY.PositionToPoint(pos, (float)view.m_dimensions.m_dHeight);

							gridStripVerticesMajorY[index++] = new Vector3(x, yPos, min_z);
							gridStripVerticesMajorY[index++] = new Vector3(x, yPos, max_z);
						}
					}

					if (gridStripVerticesMajorY.Length >= index)
					{
						Array.Resize(ref gridStripVerticesMajorY, index);
					}
				}
			}


			//Skip axes that are not initialized.
			if (axisZ != null && axisZ.m_axisLayout.m_axisRangeMinimum != null)
			{
				double[] gridLinePositions = axisZ.m_bCustomTicksEnabled ? GetMajorDivisionPositions(axisZ.m_listCustomAxisTicks) : GetMajorDivisionPositions(axisZ);

				int tickCount = gridLinePositions.Length;
				// The Z axis is the Dim2 strip dimension, and its count goes to m_gridTickCountZ.
				m_gridTickCountZ = this.GetMajorTickCount(axisZ, tickCount, WallGridStrip.Dim2);


				//Storage for strip vertices.
				gridStripVerticesZ = new Vector3[tickCount * 2];
				gridStripTickIndicesZ = new int[tickCount];


				int index = 0;
				float zPos = 0;

				// Z lines span the full height, so a height of 80 runs from y = 40 down to y =
				// -40.
				float max_y = (float)(view.m_dimensions.m_dHeight / 2);
				float min_y = -max_y;


				int customTickCount = 0;

				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisZ.m_dMinimum && pos <= axisZ.m_dMaximum)
					{
						// The Z axis is mapped across the view depth.
						zPos = axisZ.PositionToPoint(pos, (float)view.m_dimensions.m_dDepth);

						// Each pair runs top to bottom at the tick's depth, on the wall's fixed x.
						gridStripVerticesZ[index++] = new Vector3(x, max_y, zPos);
						gridStripVerticesZ[index++] = new Vector3(x, min_y, zPos);

						if (axisZ.m_bCustomTicksEnabled)
						{
							this.UpdateCustomTickIndex(gridStripTickIndicesZ, ref customTickCount, pos, axisZ.m_listCustomAxisTicks);
						}
					}
				}

				// Trims to two vertices per in-range tick.
				if (gridStripVerticesZ.Length >= index)
				{
					System.Array.Resize(ref gridStripVerticesZ, index);
				}

				if (gridStripTickIndicesZ.Length != customTickCount)
				{
					Array.Resize(ref gridStripTickIndicesZ, customTickCount);
				}

				// Major Z lines repeat the pattern, with the same filter and null handling.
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
							zPos = axisZ.PositionToPoint(pos, (float)view.m_dimensions.m_dDepth);


							gridStripVerticesMajorZ[index++] = new Vector3(x, max_y, zPos);
							gridStripVerticesMajorZ[index++] = new Vector3(x, min_y, zPos);
						}
					}

					if (gridStripVerticesMajorZ.Length >= index)
					{
						Array.Resize(ref gridStripVerticesMajorZ, index);
					}
				}
			}

			// The Y results fill the X-named slots and the Z results the Z-named slots.
			gridStripVertices = gridStripVerticesY;
			gridStripAxisXMajorVertices = gridStripVerticesMajorY;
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

		[Description("Source axis for Y grid.")]
		[DefaultValue(Arction.WinForms.Charting.GridAxis.Primary)]
		public GridAxis YGridAxis
		{
			get { return m_yGridAxis; }
			set
			{
				// The new axis is used only when the grids are next calculated.
				m_yGridAxis = value;
				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Source axis for Z grid.")]
		[DefaultValue(Arction.WinForms.Charting.GridAxis.Primary)]
		public GridAxis ZGridAxis
		{
			get { return m_zGridAxis; }
			set
			{
				m_zGridAxis = value;

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid color strips.")]
		[DefaultValue(WallGridStripYZ.Both)]
		public WallGridStripYZ GridStrips
		{
			// Converts between WallGridStripYZ and WallGridStrip by underlying value, so matching
			// members must share numbers.
			get { return (WallGridStripYZ)m_wallGridStrips; }
			set
			{
				m_wallGridStrips = (WallGridStrip)value;

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid strip color for Y dimension.")]
		public Color GridStripColorY
		{
			get { return this.m_colorWallGridDim1UI; }
			set
			{
				// The Y color is the first-dimension color: the Color is kept for the getter and a
				// Vector4 copy in m_colorWallGridDim1.
				this.m_colorWallGridDim1UI = value;
				m_colorWallGridDim1 = value.ToVector4();

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}

		[Description("Grid strip color for Z dimension.")]
		public Color GridStripColorZ
		{
			get { return this.m_colorWallGridDim2UI; }
			set
			{
				// The Z color is the second-dimension color, stored the same way in
				// m_colorWallGridDim2.
				this.m_colorWallGridDim2UI = value;
				m_colorWallGridDim2 = value.ToVector4();

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}
		#endregion

	}
}
