using System;
using Arction.RenderingDefinitions;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Point with index to source data point.
	/// </summary>
	[Serializable]
	[Description("Point with index to source data point.")]
	internal struct PointWithIndex
	{
		/// <summary>
		///	X coordinate (value).
		///	</summary>
		[Description("X value.")]
		public float X;

		/// <summary>
		///	Y coordinate (value).
		///	</summary>
		[Description("Y value.")]
		public float Y;

		/// <summary>
		/// Index of the source data point.
		/// </summary>
		public int Index;

		/// <summary>
		///	Constructor - Initializes a new instance of Point-structure with specified values. 
		///	</summary>
		public PointWithIndex(float x, float y, int index)
		{
			X = x;
			Y = y;
			Index = index;
		}

		/// <summary>
		///	Returns an empty string.
		///	</summary>
		public override string ToString()
		{
			// Always returns an empty string, not the coordinates.
			return "";
		}
	}
}
