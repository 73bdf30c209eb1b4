/*
 * Typed collection of Annotation3D objects built on ChildObjectCollection, adding only a
 * parameterless constructor.
 */
#pragma warning disable 168

using System.Windows;

using SharpDX;
using Arction.RenderingDefinitions;

using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Series3D;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// A collection class for Annotation3D-derived objects.
	/// </summary>
	public class Annotation3DCollection : ChildObjectCollection<Annotation3D>
	{
		#region Construction and destruction.

		public Annotation3DCollection() : base()
		{
		}

		#endregion
	}
}
