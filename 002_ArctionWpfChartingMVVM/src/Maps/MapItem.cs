/*
 * Represents one map feature as a chart node carrying a layer type, a name, a key/value info
 * dictionary and a bounding box. Type and Name are dependency properties whose change callbacks
 * copy the new value into internal fields, which internal code reads; only a Type change also
 * reports a rendering change to the owner. The bounds and the internal type are not serialized and
 * are restored to their starting values after deserialization. Freezable cloning copies the
 * dictionary reference, the bounds and the layer id through ClonePrivates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.ComponentModel;

using Arction.RenderingDefinitions.Charting2D;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;
using Arction.Wpf.ChartingMVVM.Maps.MapGeometry;
using Arction.Wpf.ChartingMVVM.Paint;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.Charting.Base;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Map item.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Map item.")]
	public class MapItem : ChartNode, IDDContainer
	{	//data		
		#region Dependency properties

		#region Type

		/// <summary>
		/// Identifies the <see cref="Type"/> dependency property.  
		/// This field is read-only.
		/// </summary>
		public static readonly DependencyProperty TypeProperty =
			DependencyProperty.Register(
			nameof(Type),
			typeof(MapLayer.LayerType),
			typeof(MapItem),
			new PropertyMetadata(
				MapLayer.LayerType.Land,
				OnTypeChanged
				)
			);
		
		/// <summary>
		/// Gets layer type. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets layer type. This is a dependency property.")]
		public MapLayer.LayerType Type
		{
			get
			{
				return (MapLayer.LayerType)GetValue(TypeProperty);
			}
		}

		internal static void OnTypeChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapItem inst = ((MapItem)dp);
			MapLayer.LayerType nV = (MapLayer.LayerType)args.NewValue;
			// Constructors store the type in the field before calling SetCurrentValue, so a City
			// item, for example, reaches this check with equal values and returns without raising
			// a rendering change.
			if (inst.m_layerType == nV) return;
			inst.m_layerType = nV;
			inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
		}
		#endregion

		#region Name

		/// <summary>
		/// Identifies the <see cref="Name"/> dependency property.  This field is read-only.
		/// </summary>
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register(
			nameof(Name),
			typeof(string),
			typeof(MapItem),
			new PropertyMetadata(
				null,
				OnNameChanged
				)
			);

		/// <summary>
		/// Gets or sets name. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets name. This is a dependency property.")]
		public string Name
		{
			get
			{
				return (string)GetValue(NameProperty);
			}
			set
			{
				SetValue(NameProperty, value);
			}
		}


		internal static void OnNameChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapItem inst = ((MapItem)dp);
			string nV = (string)args.NewValue;
			// Name changes only update the field; unlike Type they do not call
			// OnPropertyAffectingRendering.
			if (inst.m_strName == nV) return;
			inst.m_strName = nV;
		}
		#endregion

		#endregion
		internal string m_strName;
		[NonSerialized] internal int m_layer;
		[NonSerialized] internal bool m_bIsBeingRendered;
		/// <summary>
		/// Bounds start inverted, with the minimum at double.MaxValue and the maximum at
		/// double.MinValue, so any real coordinate compared against them with min or max replaces
		/// both.
		/// </summary>
		[NonSerialized] internal double m_x1 = double.MaxValue;
		[NonSerialized] internal double m_x2 = double.MinValue;
		[NonSerialized] internal double m_y1 = double.MaxValue;
		[NonSerialized] internal double m_y2 = double.MinValue;
		[NonSerialized] internal bool m_bVisible = true;
		[NonSerialized] internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;

		internal Dictionary<string, string> m_dictValues;

		/// <summary>
		/// Non-serialized fields come back as 0 or false after deserialization, so this restores
		/// the type and bounds to the same starting values the field declarations give.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{			
			m_layerType = MapLayer.LayerType.Other;
			m_bVisible = true;
			m_x1 = double.MaxValue;
			m_x2 = double.MinValue;
			m_y1 = double.MaxValue;
			m_y2 = double.MinValue;
		}

		public MapItem()
		{
			Construct();
			
        }

		public MapItem(MapLayer owner, MapLayer.LayerType type) 
			: base(owner)
		{
			Construct();
			this.m_layerType = type;
			SetCurrentValue(TypeProperty, this.m_layerType);
		}

		public MapItem(MapLayer owner, MapLayer.LayerType type, int id) 
			: base(owner)
		{
			Construct();
			this.m_layerType = type;
			this.m_layer = id;
			SetCurrentValue(TypeProperty, this.m_layerType);
		}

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
		/// Init object members with default values. The method is called right after default constructor call.
		/// </summary>
		protected virtual void Construct()
		{
			//default values
			m_dictValues = new Dictionary<string, string>();
		}

		/// <summary>
		/// Copies private members from the source object.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
            base.ClonePrivates(sourceFreezable);

			MapItem mi = sourceFreezable as MapItem;

			// The dictionary is assigned by reference, so the clone and the source share one info
			// dictionary and edits made through either GetInfo are seen by both.
			m_dictValues = mi.m_dictValues;
			m_x2 = mi.m_x2;
			m_x1 = mi.m_x1;
			m_y1 = mi.m_y1;
			m_y2 = mi.m_y2;
            m_layer = mi.m_layer;
		}

		/// <summary>
		/// Gets a new object
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new MapItem();
		}

		/// <summary>
		/// Returns the live dictionary, not a copy; callers that add or remove entries change the
		/// item itself.
		/// </summary>
		public Dictionary<string, string> GetInfo()
		{
			return m_dictValues;
		}

	}
}
