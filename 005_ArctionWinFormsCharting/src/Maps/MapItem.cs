using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Map item class.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Map item.")]
	public class MapItem : ChartNode, IDDContainer
	{
		#region Private fields

		internal string m_strName;
		[NonSerialized]
		internal int m_iId;
		[NonSerialized]
		internal bool m_bMarked;
		internal Dictionary<string, string> m_dictValues;

		/// <summary>
		/// Bounds start inverted, minimum at MaxValue and maximum at MinValue, so the first
		/// coordinate compared replaces both.
		/// </summary>
		[NonSerialized]
		internal double minXCoord = Double.MaxValue;
		[NonSerialized]
		internal double maxXCoord = Double.MinValue;
		[NonSerialized]
		internal double minYCoord = Double.MaxValue;
		[NonSerialized]
		internal double maxYCoord = Double.MinValue;
		[NonSerialized]
		internal bool m_layerTypeValid = true;
		[NonSerialized]
		internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;

		#endregion

		#region Protected serialization implementation

		/// <summary>
		/// The non-serialized fields come back as type defaults, so this restores the field
		/// initializers: layer type Other, valid flag set and inverted bounds.
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			m_layerType = MapLayer.LayerType.Other;
			m_layerTypeValid = true;
			minXCoord = Double.MaxValue;
			maxXCoord = Double.MinValue;
			minYCoord = Double.MaxValue;
			maxYCoord = Double.MinValue;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets item information.
		/// </summary>
		/// <returns>Hash table containing information.</returns>
		public Dictionary<string, string> GetInfo()
		{
			// Returns the live dictionary, not a copy; changes made by the caller are stored in
			// the item.
			return m_dictValues;
		}

		#endregion

		#region Constructor / destructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapItem()
		{
			Construct();
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner layer.</param>
		/// <param name="type">Layer type.</param>
		public MapItem(MapLayer owner, MapLayer.LayerType type)
			: base(owner)
		{
			// Construct runs before the type is stored, so an override of Construct still sees the
			// default layer type Other.
			Construct();
			m_layerType = type;
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner layer.</param>
		/// <param name="type">Layer type.</param>
		/// <param name="id">Item id.</param>
		public MapItem(MapLayer owner, MapLayer.LayerType type, int id)
			: base(owner)
		{
			Construct();
			m_layerType = type;
			m_iId = id;
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Disposing managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		internal virtual void FreeDrawData()
		{
		}

		/// <summary>
		/// Initializes the item.
		/// </summary>
		protected virtual void Construct()
		{
			// Each item gets its own dictionary; a derived Construct that skips the base call
			// leaves GetInfo returning null.
			m_dictValues = new Dictionary<string, string>();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Item name.
		/// </summary>
		[DescriptionAttribute("Name of item.")]
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
			}
		}

		#endregion
	}
}
