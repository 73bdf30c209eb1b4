/*
 * Models one map layer as a chart node holding its items together with type, name, visibility and
 * drawing priority. Each dependency property has a change callback that compares the new value
 * with a mirrored internal field, stores it and calls OnPropertyAffectingRendering, so internal
 * code reads the fields and only real changes raise notifications. The layer owns its items:
 * OnDataBindingResolve picks up the owning Map and resolves each item with this layer as owner,
 * and Dispose frees draw data, disposes the items and drops the map reference. Type and Items have
 * no public setters.
 */
using System;

using System.Windows;
using System.ComponentModel;

using Arction.RenderingDefinitions.Charting2D;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;
using Arction.Wpf.ChartingMVVM.Charting.Base;
using Arction.RenderingDefinitions.Charting;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Layer.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Layer.")]
	public class MapLayer : ChartNode, IDDContainer
	{   //data
		#region Dependency properties

		#region Type

		/// <summary>
		/// Identifies the <see cref="Type"/> dependency property.  
		/// This field is read-only.
		/// </summary>
		public static readonly DependencyProperty TypeProperty =
			DependencyProperty.Register(
			nameof(Type),
			typeof(LayerType),
			typeof(MapLayer),
			new PropertyMetadata(
				LayerType.Land,
				OnTypeChanged
				)
			);

		/// <summary>
		/// Layer type.
		/// </summary>
		[Description("Layer type.")]
		public enum LayerType
		{
			/// <summary>
			/// Members take their integer values from this order, City as 0 through Other as 5, so
			/// reordering changes any stored or compared numeric value.
			/// </summary>
			[Description("City.")]
			City,
			[Description("Land.")]
			Land,
			[Description("Lake.")]
			Lake,
			[Description("Road.")]
			Road,
			[Description("River.")]
			River,
			[Description("Other. May contain lines or regions.")]
			Other
		};

		/// <summary>
		/// Gets layer type. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets layer type. This is a dependency property.")]
		public LayerType Type
		{
			get
			{
				return (LayerType)GetValue(TypeProperty);
			}
		}

		internal static void OnTypeChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapLayer inst = ((MapLayer)dp);
			LayerType nV = (LayerType)args.NewValue;
			// Returns early when the field already holds the value, so code that writes the field
			// before setting the property raises no rendering change.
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
			typeof(MapLayer),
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
			MapLayer inst = ((MapLayer)dp);
			string nV = (string)args.NewValue;
			if (inst.m_strName == nV) return;
			inst.m_strName = nV;
			inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
		}
		#endregion

		#region Visible

		/// <summary>
		/// Identifies the <see cref="Visible"/> dependency property.  This field is read-only.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register(
			nameof(Visible),
			typeof(bool),
			typeof(MapLayer),
			new PropertyMetadata(
				true,
				OnVisibleChanged
				)
			);

		/// <summary>
		/// Gets or sets visibility. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets visibility. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}


		internal static void OnVisibleChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapLayer inst = ((MapLayer)dp);
			bool nV = (bool)args.NewValue;
			if (inst.m_bVisible == nV) return;
			inst.m_bVisible = nV;
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
        }
		#endregion

		#region Priority

		/// <summary>
		/// Identifies the <see cref="Priority"/> dependency property.  This field is read-only.
		/// </summary>
		public static readonly DependencyProperty PriorityProperty =
			DependencyProperty.Register(
			nameof(Priority),
			typeof(int),
			typeof(MapLayer),
			new PropertyMetadata(
				0,
				OnPriorityChanged
				)
			);

		/// <summary>
		/// Gets or sets priority. 
		/// Layers with zero are drawn on top. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets priority. Layers with zero are drawn on top. This is a dependency property.")]
		public int Priority
		{
			get
			{
				return (int)GetValue(PriorityProperty);
			}
			set
			{
				SetValue(PriorityProperty, value);
			}
		}


		internal static void OnPriorityChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapLayer inst = ((MapLayer)dp);
			int nV = (int)args.NewValue;
			if (inst.m_iPriority == nV) return;
			inst.m_iPriority = nV;
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
        }
		#endregion

		#region Items

		/// <summary>
		/// Identifies the <see cref="Items"/> dependency property.  This field is read-only.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register(
			nameof(Items),
			typeof(MapItem[]),
			typeof(MapLayer),
			new PropertyMetadata(
				null,
				OnItemsChanged
				)
			);

		/// <summary>
		/// Gets layer items. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets layer items. This is a dependency property.")]
		public MapItem[] Items
		{
			get
			{
				return (MapItem[])GetValue(ItemsProperty);
			}
		}


		internal static void OnItemsChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
		{
			MapLayer inst = ((MapLayer)dp);
			MapItem[] nV = (MapItem[])args.NewValue;
			// Compares array references, not contents: assigning a new array with the same items
			// still triggers a rendering change, while editing elements of the current array
			// triggers none.
			if (inst.m_aMapItems == nV) return;

			inst.m_aMapItems = nV;
            
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
        }
		#endregion

        #endregion
        internal LayerType m_layerType;
		internal string m_strName;
		/// <summary>
		/// Not serialized; it is set by the owner-taking constructor or recovered from the owner in
		/// OnDataBindingResolve.
		/// </summary>
		[NonSerialized] internal Map m_map;
		internal int m_iPriority = 0;		
		internal MapItem[] m_aMapItems;
		internal bool m_bVisible = true;
		/// <summary>
		/// MapLayer
		/// </summary>
		public MapLayer()
		{
			Construct();
		}
		public MapLayer(Map owner)
			: base(owner)
		{
			// The map is stored before Construct runs, so an override of Construct can already
			// reach it.
			this.m_map = owner;
			Construct();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Draw data is freed while the items are still alive, before they are disposed
				// below.
				FreeDrawData();

				if (m_aMapItems != null)
				{
					((Object[])m_aMapItems).DisposeObjects();

				}
				// An empty array replaces the disposed items, so later code that walks Items finds
				// nothing instead of disposed objects.
				m_aMapItems = new MapItem[0];
			}
			// Cleared on both the disposing and the finalizer path, unlike the items.
			m_map = null;
			base.Dispose(disposing);
		}
		protected virtual void Construct()
		{
		}



		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}
		protected void FreeDrawData()
		{
			m_aMapItems.FreeDrawDataOfObjects();
		}





		public override string ToString()
		{
			// Returns an empty string instead of the type name that object.ToString would give.
			return String.Empty;
		}
		internal override bool OnDataBindingResolve(IChartNodeInt owner)
		{
			bool bRet = base.OnDataBindingResolve(owner);
			m_map = this.m_owner as Map;

			if (this.m_aMapItems != null)
			{
				for (int i = 0; i < this.m_aMapItems.Length; i++)
				{
					// The compound OR evaluates every item's call, so all items are resolved even
					// after one returns true; the result is true if the base or any item reported
					// true. With null Items only the base result is returned.
					bRet |= m_aMapItems[i].OnDataBindingResolve(this);
				}
			}
			return bRet;
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{	
			base.ClonePrivates(sourceFreezable);
			
			MapLayer tem_ml = (sourceFreezable as MapLayer);

			// m_map is a plain field, so it is carried over here; the clone points to the same map
			// as the source.
			m_map = tem_ml.m_map;
		}

		/// <summary>
		/// Gets a new object
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning creates the copy through this method, so a derived layer that does
			// not override it would be cloned as a plain MapLayer.
			return new MapLayer();
		}
	}
}
