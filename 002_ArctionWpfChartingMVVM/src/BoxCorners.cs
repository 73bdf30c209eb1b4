/*
 * Holds eight SharpDX Vector3 corners, 12 bytes each and 96 bytes in all; each field carries
 * NonSerialized, so serializers that honour the attribute skip every corner.
 */
using System;
using SharpDX;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct BoxCorners
	{
		[NonSerialized]
		internal Vector3 Corner0;
		[NonSerialized]
		internal Vector3 Corner1;
		[NonSerialized]
		internal Vector3 Corner2;
		[NonSerialized]
		internal Vector3 Corner3;
		[NonSerialized]
		internal Vector3 Corner4;
		[NonSerialized]
		internal Vector3 Corner5;
		[NonSerialized]
		internal Vector3 Corner6;
		[NonSerialized]
		internal Vector3 Corner7;
	};
}
