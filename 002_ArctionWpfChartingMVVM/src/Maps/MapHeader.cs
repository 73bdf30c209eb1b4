/*
 * Holds the description, name and file name of a map, whose getters read internal fields that
 * library code fills; ReadHeader loads the description from a binary stream.
 */
using System;
using System.IO;
using System.ComponentModel;

using System.Windows;

using Arction.RenderingDefinitions.Charting2D;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Map header.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Map header.")]
	public class MapHeader
	{	//data		
		internal string m_strDescription;
		/// <summary>
		/// Map description.
		/// </summary>
		[Description("Map description.")]
		public string Description
		{
			get { return m_strDescription; }
			set { }
		}
		internal string m_strName;
		/// <summary>
		/// Map name.
		/// </summary>
		[Description("Map name.")]
		public string Name
		{
			get { return m_strName; }
			set { }
		}
		internal string m_strFileName;
		/// <summary>
		/// Map file name.
		/// </summary>
		[Description("Map file name.")]
		public string FileName
		{
			get { return m_strFileName; }
			set { }
		}

		/// <summary>
		/// MapHeader.
		/// </summary>
		public MapHeader()
		{
		}

		internal void ReadHeader(BinaryReader os)
		{
			// The header starts with a length-prefixed string that is read only to move the stream
			// past it; the next string is the description, so these two reads must stay in this
			// order.
			os.ReadString();
			this.m_strDescription = os.ReadString();
		}
	}
}
