using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Button click on map item event arguments.
	/// </summary>
	[Description("Button click on map item event arguments.")]
	public class ButtonClickOnMapItemEventArgs : EventArgs
	{
		private MapItem m_mapItem = null;
		private int m_layer = -1;

		/// <summary>
		/// Both values are stored exactly as given. There is no check for a null item or for the
		/// layer's range.
		/// </summary>
		public ButtonClickOnMapItemEventArgs(MapItem mapItem, int layer)
		{
			m_mapItem = mapItem;
			m_layer = layer;
		}

		/// <summary>
		/// Map item.
		/// </summary>
		[Description("Map item.")]
		public MapItem MapItem
		{
			get { return m_mapItem; }
		}

		/// <summary>
		/// Layer.
		/// </summary>
		[Description("Layer.")]
		public int Layer
		{
			get { return m_layer; }
		}
	}
}
