/*
 * A typed ChildObjectCollection of MeshModel items that adds nothing to its base class.
 */
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Managed;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	public class MeshModelCollection : ChildObjectCollection<MeshModel>
	{
		public MeshModelCollection()
			: base()
		{
		}
	}
}
