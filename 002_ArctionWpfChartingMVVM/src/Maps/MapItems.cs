/*
 * Exposes a jagged array of map items, indexed first by layer and then by item, through a
 * read-only Layers property.
 */
using System;

using System.Windows;
using System.ComponentModel;


using Arction.RenderingDefinitions.Charting2D;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;


namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Map items container.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Map items container.")]
	public class MapItems
	{	//data
		/// <summary>
		/// Null until internal code assigns it; Layers returns this same array, not a copy.
		/// </summary>
		internal MapItem[][] m_aLayers;
		/// <summary>
		/// Map layers (areas, lines, points).
		/// </summary>		
		[Description("Map layers (areas, lines, points).")]
		public MapItem[][] Layers
		{
			get { return m_aLayers; }
		}

		public MapItems()
		{
		}
	}	


}
