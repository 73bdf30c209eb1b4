using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Media;
using Arction.TypedCollections;
using System.ComponentModel.Composition;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Maps { 	
	
	#region MapBackground

	/// <summary>
	/// Map background.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))] // This line needed to inject customized TypeConverter to Visual Studio forms designer.
	[Description("Map background.")]
	public class MapBackground : ChartNode
	{
		#region Members
		/// <summary>
		/// Runtime caches and the owner reference are not serialized; they are rebuilt after load.
		/// </summary>
		[NonSerialized]
		internal IBitmapData m_imD;
		[NonSerialized]
		internal int m_iImji;
		[NonSerialized]
		internal int m_iImage;
		[NonSerialized]
		internal Map m_map;
		#endregion

		#region Fields
		/// <summary>
		/// These field defaults cover the whole globe, -180..180 by -90..90, matching the dependency
		/// property defaults below. The callbacks fire only on an actual change.
		/// </summary>
		internal BitmapFrame m_image;
		internal double m_dLongitudeMin = -180;
		internal double m_dLongitudeMax = +180;
		internal double m_dLatitudeMin = -90;
		internal double m_dLatitudeMax = +90;
		/// <summary>
		/// Alpha runs from 0, transparent, to 255, opaque; no range check is applied here.
		/// </summary>
		internal int m_iImageAlpha = 255;
		internal bool m_bVisible = true;
		[NonSerialized]
		internal int m_iMapBackgroundBitmapKey = (-1);
		#endregion

		public MapBackground() // This is default constructor needed for serialization.
		{
			// Construct is called.
			this.Construct();
		}

		/// <summary>
		/// Stores the owner right away so it is available before the node tree is initialized.
		/// </summary>
		public MapBackground(Map owner)
			: base(owner)
		{
			m_map = owner;

			// Construct is called.
			this.Construct();
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// A deserialized instance holds no cache entry, so the key is reset to -1 (meaning
			// "nothing cached") instead of keeping a stale index.
			m_iMapBackgroundBitmapKey = (-1);
		}

		protected override void Dispose(bool disposing)
		{
			// The cache entry is released only on explicit disposal and only when a key is held; a
			// negative key means nothing is cached.
			if (disposing && 0 <= m_iMapBackgroundBitmapKey)
			{ // Release image from cache	
				Arction.TypedCollections.ExtensionsClass.ReleaseOverlayImageNode(m_images, ref m_iMapBackgroundBitmapKey);
			}
			// Fields are cleared on both paths so a disposed node keeps no image or owner
			// reference.
			m_image = null;
			m_iMapBackgroundBitmapKey = (-1);
			m_map = null;

			base.Dispose(disposing);
		}

		protected void Construct()
		{
		}

		public override string ToString()
		{
			return "";
		}

		internal override void InvalidateExt(object _sender, object _sender2, uint _iReasons, string _sMemberRef)
		{
			// A background without a parent has no consumers, and the change is dropped.
			if (m_parent != null)
			{
				// The owner is re-read from the parent on every change, so a background moved to
				// another map follows it; if the parent is not a Map, the next line throws.
				m_map = (m_parent as Map);
				// Coordinate conversion is reset before the parent is notified, so the redraw uses
				// the current longitude and latitude range.
				m_map.InitRelativeToRenderingCoords(false);

				// Notify parent that this node changed.
				base.InvalidateExt(this, _sender2, _iReasons, _sMemberRef);				
			}
		}

		internal override bool InitWithIterChartNodeInt(IChartNodeInt _iter)
		{
			bool recursionResult = base.InitWithIterChartNodeInt(_iter);

			// The owner is filled in lazily for backgrounds created with the parameterless
			// constructor or deserialized, and the true result asks for this node's initialization
			// to be repeated.
			if (m_map == null) 
            {
				recursionResult = true;
				m_map = m_parent as Map;
			}
			
			return recursionResult;
		}

		#region Property change handlers
		internal static void OnLongitudeMinChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			double _newValue = (double)args.NewValue;
			// Equal values return early, so resetting the same coordinate never triggers a redraw.
			if (me.m_dLongitudeMin == _newValue)
				return;
			me.m_dLongitudeMin = _newValue;

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		internal static void OnLongitudeMaxChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			double _newValue = (double)args.NewValue;
			if (me.m_dLongitudeMax == _newValue)
				return;
			me.m_dLongitudeMax = _newValue;

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		internal static void OnLatitudeMinChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			double _newValue = (double)args.NewValue;
			if (me.m_dLatitudeMin == _newValue)
				return;
			me.m_dLatitudeMin = _newValue;

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		internal static void OnLatitudeMaxChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			double _newValue = (double)args.NewValue;
			if (me.m_dLatitudeMax == _newValue)
				return;
			me.m_dLatitudeMax = _newValue;

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}

		internal static void OnImageChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			BitmapFrame _newValue = (BitmapFrame)(args.NewValue);
			// Reference comparison: the same frame set again does nothing, while a different frame
			// with equal pixels still releases the cache.
			if (me.m_image == _newValue)
				return;
			me.m_image = _newValue;

			// Update bitmap object.
			me.m_imD = new WpfBitmapData(me.m_image);

			// A new image makes the cached bitmap stale, so the entry is released and rebuilt on
			// the next draw.
			if (me.m_iMapBackgroundBitmapKey != (-1))
				Arction.TypedCollections.ExtensionsClass.ReleaseOverlayImageNode(me.m_images, ref me.m_iMapBackgroundBitmapKey);

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		internal static void OnImageAlphaChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			int newAlpha = (int)args.NewValue;
            if (me.m_iImageAlpha == newAlpha)
                return;
            me.m_iImageAlpha = newAlpha;

            // Alpha is baked into the cached bitmap, so a change releases the entry; the image
            // object itself is kept.
            if (0 <= me.m_iMapBackgroundBitmapKey)
                Arction.TypedCollections.ExtensionsClass.ReleaseOverlayImageNode(me.m_images, ref me.m_iMapBackgroundBitmapKey);

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		internal static void OnVisibleChanged(DependencyObject _dpo, DependencyPropertyChangedEventArgs args)
		{
			MapBackground me = (MapBackground)_dpo;
			bool _newValue = (bool)(args.NewValue);
			if (me.m_bVisible == _newValue)
				return;
			me.m_bVisible = _newValue;

			// Notify change to consumers.
			me.Invalidate(TypedCollections.InvalidateReasons.Grid);
		}
		#endregion

		#region Coerce value handlers
		/// <summary>
		/// Clamps the minimum longitude to the current maximum. For example, with max 120, a
		/// requested min of 150 becomes 120. The handler is not attached to the registered
		/// metadata, so it runs only where it is wired up elsewhere.
		/// </summary>
		internal static object OnLongitudeMinCoerce(DependencyObject _dpo, object value)
		{
			// Trim against max value.
			MapBackground me = (MapBackground)_dpo;
			double _value = (double)value;
			double _valueMax = me.m_dLongitudeMax;
			if (_value > _valueMax)
				_value = _valueMax;

			return _value;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets min longitude. This is a dependency property.
		/// </summary>
		[Description("Gets or sets min longitude. This is a dependency property.")]
		public double LongitudeMin
		{
			get
			{
				return (double)GetValue(LongitudeMinProperty);
			}
			set
			{
				SetValue(LongitudeMinProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets max longitude. This is a dependency property.
		/// </summary>
		[Description("Gets or sets max longitude. This is a dependency property.")]
		public double LongitudeMax
		{
			get
			{
				return (double)GetValue(LongitudeMaxProperty);
			}
			set
			{
				SetValue(LongitudeMaxProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets min latitude. This is a dependency property.
		/// </summary>
		[Description("Gets or sets min latitude. This is a dependency property.")]
		public double LatitudeMin
		{
			get
			{
				return (double)GetValue(LatitudeMinProperty);
			}
			set
			{
				SetValue(LatitudeMinProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets max latitude. This is a dependency property.
		/// </summary>
		[Description("Gets or sets max latitude. This is a dependency property.")]
		public double LatitudeMax
		{
			get
			{
				return (double)GetValue(LatitudeMaxProperty);
			}
			set
			{
				SetValue(LatitudeMaxProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets image object. This is a dependency property.
		/// </summary>
		[Description("Gets or sets image object. This is a dependency property.")]
		public BitmapFrame Image
		{
			get
			{
				return (BitmapFrame)GetValue(ImageProperty);
			}
			set
			{
				SetValue(ImageProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.
		/// </summary>
		[Description("Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.")]
		public int ImageAlpha
		{
			get
			{
				return (int)GetValue(ImageAlphaProperty);
			}
			set
			{
				SetValue(ImageAlphaProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if background is visible. This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
		[Description("Gets or sets if background is visible. This is a dependency property.")]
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
		#endregion

		#region Dependency properties
		/// <summary>
		/// Identifies the <see cref="LongitudeMin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LongitudeMinProperty = DependencyProperty.Register(
			nameof(LongitudeMin), typeof(double), typeof(MapBackground),
			new PropertyMetadata((double)(-180), new PropertyChangedCallback(OnLongitudeMinChanged)));
		/// <summary>
		/// Identifies the <see cref="LongitudeMax"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LongitudeMaxProperty = DependencyProperty.Register(
			nameof(LongitudeMax), typeof(double), typeof(MapBackground),
			new PropertyMetadata((double)180, new PropertyChangedCallback(OnLongitudeMaxChanged)));
		/// <summary>
		/// Identifies the <see cref="LatitudeMin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LatitudeMinProperty = DependencyProperty.Register(
			nameof(LatitudeMin), typeof(double), typeof(MapBackground),
			new PropertyMetadata((double)(-90), new PropertyChangedCallback(OnLatitudeMinChanged)));
		/// <summary>
		/// Identifies the <see cref="LatitudeMax"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LatitudeMaxProperty = DependencyProperty.Register(
			nameof(LatitudeMax), typeof(double), typeof(MapBackground),
			new PropertyMetadata((double)90, new PropertyChangedCallback(OnLatitudeMaxChanged)));

		/// <summary>
		/// Identifies the <see cref="Image"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
			nameof(Image), typeof(BitmapFrame), typeof(MapBackground),
			new PropertyMetadata(null, new PropertyChangedCallback(OnImageChanged)));
		/// <summary>
		/// Identifies the <see cref="ImageAlpha"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(
			nameof(ImageAlpha), typeof(int), typeof(MapBackground),
			new PropertyMetadata((int)255, new PropertyChangedCallback(OnImageAlphaChanged)));
		/// <summary>
		/// Identifies the <see cref="Visible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
			nameof(Visible), typeof(bool), typeof(MapBackground),
			new PropertyMetadata((bool)true, new PropertyChangedCallback(OnVisibleChanged)));
		#endregion

		#region System.Windows.Freezable overrides
		#region CreateInstanceCore
		/// <summary>
		/// Freezable cloning needs a fresh instance of this exact type.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new MapBackground();
		}
		#endregion
		#region ClonePrivates
		/// <summary>
		/// Private, non-dependency state is copied so a clone shares the owner and bitmap keys. The
		/// cache key for the background bitmap is not copied, so the clone builds its own entry.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			MapBackground source = (sourceFreezable as MapBackground);
			// Map
			m_map = source.m_map;
			// Bitmap keys
			m_iImage = source.m_iImage;
			// Cached world image key
			m_iImji = source.m_iImji;
		}
		#endregion
		#endregion
	}
	#endregion

	#region MapBackgroundCollection
	/// <summary>
	/// Holds several backgrounds; only Grid invalidations from children are passed on to the
	/// parent.
	/// </summary>
	public class MapBackgroundCollection : ChildObjectCollection<MapBackground>
	{
		public MapBackgroundCollection()
		{
			this.m_iInvalidateReasonsSubscribedByParent = InvalidateReasons.Grid;
		}
	}
	#endregion
}
