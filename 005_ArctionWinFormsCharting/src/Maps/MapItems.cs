using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Map items holder class.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Map items container.")]
	public class MapItems
	{
		/// <summary>
		/// Exposed as the same jagged array, one inner array per layer; the getter neither copies
		/// nor validates it.
		/// </summary>
		internal MapItem[][] m_aLayers;

		/// <summary>
		/// Map layers.
		/// </summary>
		[DescriptionAttribute("Map layers (areas, lines, points).")]
		public MapItem[][] Layers
		{ 
			get
			{
				return this.m_aLayers;
			}
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapItems()
		{
		}
	}
}
