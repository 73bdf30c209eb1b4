/*
 * Builds the grid-line geometry for a wall lying in the XZ plane of a 3D view, and exposes the
 * properties that choose its source axes, strip mode and strip colors. CalculateGridStrips takes a
 * primary or secondary X and Z axis from the owning View3D and places the wall at top or bottom
 * height. It then emits two vertices per in-range line for each axis, plus custom-tick indices. X
 * results fill the first out slots and Z results the Z-named slots. Each property setter raises
 * m_bCalculateGridsOnNextUpdate and calls OnChartChanged instead of rebuilding geometry itself.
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
	/// XZ plane wall.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]	//Expand sub-properties (children) in PropertyGrid.
	[Description("XZ plane wall.")]
	public class WallXZ : WallBase
	{
		/// <summary>
		/// Picks which X axis of the owning View3D supplies the grid lines that run along the
		/// depth.
		/// </summary>
		internal GridAxis m_xGridAxis = GridAxis.Primary;
		/// <summary>
		/// Picks which Z axis supplies the grid lines that run along the width.
		/// </summary>
		internal GridAxis m_zGridAxis = GridAxis.Primary;

		/// <summary>
		/// Hands owner and wall type to WallBase, where CalculateGridStrips reads them back as
		/// m_owner and m_wallType.
		/// </summary>
		public WallXZ(IChartNode owner, WallType type)
			: base(owner, type)
		{
			Construct();
		}

		/// <summary>
		/// Leaves owner and wall type to WallBase's parameterless constructor before running
		/// Construct().
		/// </summary>
		public WallXZ()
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
		internal override void CalculateGridStrips(
			out int[] gridStripTickIndicesX,
			out int[] gridStripTickIndicesZ,
			out Vector3[] gridStripVertices,
			out Vector3[] gridStripAxisXMajorVertices,
			out Vector3[] gridStripAxisZVertices,
			out Vector3[] gridStripAxisZMajorVertices)
		{
			// These stay null if their axis is skipped.
			gridStripTickIndicesX = null;
			gridStripTickIndicesZ = null;


			AxisX3D axisX = null;
			AxisZ3D axisZ = null;


			//Resolve source axies.
			View3D view = this.m_owner as View3D;
			// A GridAxis value other than Primary or Secondary leaves the axis null and skips that
			// dimension.
			if (m_xGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisX = view.m_XAxisPrimary3D;
			else if (m_xGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisX = view.m_XAxisSecondary3D;

			if (m_zGridAxis == Arction.WinForms.Charting.GridAxis.Primary)
				axisZ = view.m_ZAxisPrimary3D;
			else if (m_zGridAxis == Arction.WinForms.Charting.GridAxis.Secondary)
				axisZ = view.m_ZAxisSecondary3D;

			// These stay null for a skipped axis or, for the major arrays, when the axis has no
			// major elements.
			Vector3[] gridStripVerticesX = null;
			Vector3[] gridStripVerticesMajorX = null;
			Vector3[] gridStripVerticesZ = null;
			Vector3[] gridStripVerticesMajorZ = null;

			//We will need this for y component of vertices.
			float y = 0;

			// With a height of 80 the top wall lies at y = 40 and the bottom wall at y = -40; any
			// other wall type keeps y = 0.
			if (m_wallType == WallType.Top)
				y = (float)(view.m_dimensions.m_dHeight / 2);
			else if (m_wallType == WallType.Bottom)
				y = (float)(-view.m_dimensions.m_dHeight / 2);

			//Skip axes that are not initialized.
			if (axisX != null && axisX.m_axisLayout.m_axisRangeMinimum != null)
			{
				// Custom ticks, when enabled, replace the axis's own major divisions as line
				// positions.
				double[] gridLinePositions = axisX.m_bCustomTicksEnabled ? GetMajorDivisionPositions(axisX.m_listCustomAxisTicks) : GetMajorDivisionPositions(axisX);

				int tickCount = gridLinePositions.Length;
				// The X axis is the Dim1 strip dimension, and its count goes to m_gridTickCountX.
				m_gridTickCountX = this.GetMajorTickCount(axisX, tickCount, WallGridStrip.Dim1);


				//Storage for strip vertices.
				gridStripVerticesX = new Vector3[tickCount * 2];
				// Only custom ticks fill this; without them it is trimmed to length zero below.
				gridStripTickIndicesX = new int[tickCount];


				int index = 0;
				float xPos = 0;

				// X lines cross the full depth, so a depth of 100 runs from z = -50 to z = 50.
				float max_z = (float)(view.m_dimensions.m_dDepth / 2);
				float min_z = -max_z;


				int customTickCount = 0;


				// Positions outside m_dMinimum..m_dMaximum are dropped, and each kept one adds two
				// vertices.
				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisX.m_dMinimum && pos <= axisX.m_dMaximum)
					{
						// The X axis is mapped across the view width.
						xPos = axisX.PositionToPoint(pos, (float)view.m_dimensions.m_dWidth);

						gridStripVerticesX[index++] = new Vector3(xPos, y, min_z);
						gridStripVerticesX[index++] = new Vector3(xPos, y, max_z);

						if (axisX.m_bCustomTicksEnabled)
						{
							// customTickCount is passed by ref and later fixes the index array's
							// length.
							this.UpdateCustomTickIndex(gridStripTickIndicesX, ref customTickCount, pos, axisX.m_listCustomAxisTicks);
						}
					}
				}

				// Shrinks to the vertices written, for example 8 ticks with 5 in range go from 16
				// slots to 10.
				if (gridStripVerticesX.Length > index)
				{
					Array.Resize(ref gridStripVerticesX, index);
				}

				// With custom ticks off customTickCount is 0, giving an empty array, not null.
				if (gridStripTickIndicesX.Length != customTickCount)
				{
					Array.Resize(ref gridStripTickIndicesX, customTickCount);
				}

				// Major lines use m_majorElements under the same range filter; a null list leaves
				// the major output null.
				if (axisX.m_majorElements != null)
				{
					//Create MAJOR grid strips.
					int tickCountMajor = axisX.m_majorElements.Length;

					//Storage for strip vertices.
					gridStripVerticesMajorX = new Vector3[tickCountMajor * 2];
					// Reset so major vertices start at slot 0.
					index = 0;


					for (int i = 0; i < tickCountMajor; i++)
					{
						double pos = axisX.m_majorElements[i];

						if (pos >= axisX.m_dMinimum && pos <= axisX.m_dMaximum)
						{
							xPos = axisX.PositionToPoint(pos, (float)view.m_dimensions.m_dWidth);

							gridStripVerticesMajorX[index++] = new Vector3(xPos, y, min_z);
							gridStripVerticesMajorX[index++] = new Vector3(xPos, y, max_z);
						}
					}

					if (gridStripVerticesMajorX.Length > index)
					{
						Array.Resize(ref gridStripVerticesMajorX, index);
					}
				}
			}


			//Skip axes that are not initialized.
			if (axisZ != null && axisZ.m_axisLayout.m_axisRangeMinimum != null)
			{
				// The Z axis reads its positions the same way as X.
				double[] gridLinePositions = axisZ.m_bCustomTicksEnabled ? GetMajorDivisionPositions(axisZ.m_listCustomAxisTicks) : GetMajorDivisionPositions(axisZ);

				int tickCount = gridLinePositions.Length;
				// The Z axis is the Dim2 strip dimension, and its count goes to m_gridTickCountZ.
				m_gridTickCountZ = this.GetMajorTickCount(axisZ, tickCount, WallGridStrip.Dim2);


				//Storage for strip vertices.
				gridStripVerticesZ = new Vector3[tickCount * 2];
				gridStripTickIndicesZ = new int[tickCount];


				int index = 0;
				float zPos = 0;

				// Z lines cross the full width, so a width of 120 runs from x = -60 to x = 60.
				float max_x = (float)(view.m_dimensions.m_dWidth / 2);
				float min_x = -max_x;


				int customTickCount = 0;

				for (int i = 0; i < tickCount; i++)
				{
					double pos = gridLinePositions[i];

					if (pos >= axisZ.m_dMinimum && pos <= axisZ.m_dMaximum)
					{
						// The Z axis is mapped across the view depth.
						zPos = axisZ.PositionToPoint(pos, (float)view.m_dimensions.m_dDepth);

						// Each pair runs left to right at the tick's depth, at the wall's fixed
						// height.
						gridStripVerticesZ[index++] = new Vector3(min_x, y, zPos);
						gridStripVerticesZ[index++] = new Vector3(max_x, y, zPos);

						if (axisZ.m_bCustomTicksEnabled)
						{
							this.UpdateCustomTickIndex(gridStripTickIndicesZ, ref customTickCount, pos, axisZ.m_listCustomAxisTicks);
						}
					}
				}

				// Trims to two vertices per in-range tick.
				if (gridStripVerticesZ.Length >= index)
				{
					Array.Resize(ref gridStripVerticesZ, index);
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

							gridStripVerticesMajorZ[index++] = new Vector3(min_x, y, zPos);
							gridStripVerticesMajorZ[index++] = new Vector3(max_x, y, zPos);
						}
					}

					if (gridStripVerticesMajorZ.Length > index)
					{
						Array.Resize(ref gridStripVerticesMajorZ, index);
					}
				}
			}


			// Hand the local arrays to the out parameters, X first, then Z.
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
				// The new axis takes effect the next time grids are calculated.
				m_xGridAxis = value;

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
		[DefaultValue(WallGridStripXZ.Both)]
		public WallGridStripXZ GridStrips
		{
			// Converts between WallGridStripXZ and WallGridStrip by underlying value, so matching
			// members must share numbers.
			get { return (WallGridStripXZ)m_wallGridStrips; }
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
				// Keeps the Color for the getter and its Vector4 form in m_colorWallGridDim1, the
				// first-dimension color.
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
				this.m_colorWallGridDim2UI = value;
				// Same for the Z color, stored as the second-dimension color.
				m_colorWallGridDim2 = value.ToVector4();

				//Calls the indicator / notification for chart to re-calculate device dependant things...
				this.m_bCalculateGridsOnNextUpdate = true;
				OnChartChanged(this, this, 0, "");
			}
		}
		#endregion

	}
}
