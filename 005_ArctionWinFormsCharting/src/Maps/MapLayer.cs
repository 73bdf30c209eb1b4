using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Map layer class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Layer.")]
	public class MapLayer : ChartNode, IDDContainer
	{
		#region Private fields

		internal LayerType m_layerType;
		internal string m_strName;
		internal int m_iPriority;
		internal MapItem[] m_aMapItems;
		[NonSerialized]
		internal Map m_ownerMap;
		internal bool m_bVisible = true;

		#endregion

		#region Constructor / destructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapLayer()
		{
			Construct();
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner map.</param>
		public MapLayer(Map owner)
			: base(owner)
		{
			m_ownerMap = owner;
			Construct();
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Disposing managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Item draw data is freed before the items are disposed, while the array still holds
			// them.
			if (disposing)
			{
				FreeDrawData();
				if (m_aMapItems != null)
				{
					object[] items = m_aMapItems;
					ExtensionsClass.DisposeItems(items);
				}
				// The array is left empty rather than null, so code that reads Items after
				// disposal can still loop over it.
				m_aMapItems = new MapItem[0];
			}
			m_ownerMap = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes the layer.
		/// </summary>
		protected virtual void Construct()
		{
		}

		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// Frees draw data of the items.
		/// </summary>
		protected void FreeDrawData()
		{
			ExtensionsClass.FreeDrawData<MapItem>(m_aMapItems);
		}

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Re-attaches every item to this layer after the owner changes, and reports a change if
		/// any item or the layer itself changed owner.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool changed = base.SetOwner(owner);
			m_ownerMap = m_ownerNode as Map;
			if (m_aMapItems != null)
			{
				for (int i = 0; i < m_aMapItems.Length; i++)
				{
					// Assumes every slot is filled; a null entry in the item array throws here.
					changed |= m_aMapItems[i].SetOwner(this);
				}
			}
			return changed;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Layer type.
		/// </summary>
		[Description("Layer type.")]
		public LayerType Type
		{
			get
			{
				return this.m_layerType;
			}
		}

		/// <summary>
		/// Layer name.
		/// </summary>
		[Description("Name of layer.")]
		public string Name
		{
			get
			{
				return this.m_strName;
			}
			set
			{
				this.m_strName = value;
				// Name, Visible and Priority all raise the same general change code with no
				// property name.
				NotifyChange(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Layer Visible.
		/// </summary>
		[Description("Defines if visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return this.m_bVisible;
			}
			set
			{
				this.m_bVisible = value;
				NotifyChange(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Layer Priority.
		/// </summary>
		[Description("Priority. Layers with zero are drawn on top.")]
		[DefaultValue(0)]
		public int Priority
		{
			get
			{
				return this.m_iPriority;
			}
			set
			{
				this.m_iPriority = value;
				NotifyChange(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Map items.
		/// </summary>
		[Description("Layer items.")]
		public MapItem[] Items
		{
			get
			{
				return this.m_aMapItems;
			}
		}

		/// <summary>
		/// Layer types.
		/// </summary>
		[Description("Layer type.")]
		public enum LayerType
		{
			/// <summary>
			/// City layer.
			/// </summary>
			[Description("City.")]
			City = 0,
			/// <summary>
			/// Land layer.
			/// </summary>
			[Description("Land.")]
			Land = 1,
			/// <summary>
			/// Lake layer.
			/// </summary>
			[Description("Lake.")]
			Lake = 2,
			/// <summary>
			/// Road layer.
			/// </summary>
			[Description("Road.")]
			Road = 3,
			/// <summary>
			/// River layer.
			/// </summary>
			[Description("River.")]
			River = 4,
			/// <summary>
			/// Other. May contain lines or regions.
			/// </summary>
			[Description("Other. May contain lines or regions.")]
			Other = 5,
		}
		#endregion
	}
}
