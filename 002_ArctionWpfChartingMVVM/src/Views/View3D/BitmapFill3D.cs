/*
 * Describes a bitmap used to fill a 3D surface mesh: the image, its alpha, horizontal and vertical
 * mirroring, and antialiasing. Each of these is a dependency property mirrored into an m_ field by
 * its change callback. A new image is wrapped as IBitmapData, and an image or alpha change
 * releases the attribute tracked by m_bitmapFillID through ExtensionsClass.LCIDisposeNodeAttrib.
 * Alpha and mirror changes report through ChildChanged, which adds flag bits before passing the
 * change up to ChartNode. Image and antialias changes go through
 * ZInvalidateReferredOverrideAttributes instead. Dispose and deserialization both leave
 * m_bitmapFillID at -1.
 */
#pragma warning disable 168

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	using System.Security.Permissions;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media.Imaging;

    using Arction.RenderingDefinitions;

    using Arction.Wpf.ChartingMVVM.TypeConverters;
	using System.Runtime.Serialization;
	using Arction.Wpf.ChartingMVVM.Layouts;

	[Serializable]
	[Description("Bitmap fill for 3D surface mesh.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class BitmapFill3D : ChartNode
	{
		#region Dependency property fields

		/// <summary>
		/// Mirrors of the dependency properties; the initial values match the registered defaults.
		/// </summary>
		internal BitmapFrame m_image;																// A dependency property
		[NonSerialized]
		internal IBitmapData m_imageData;															// An internal value
		internal int m_iImageAlpha = 255;															// A dependency property
		internal bool m_bMirrorHorizontal = false;													// A dependency property
		internal bool m_bMirrorVertical = false;													// A dependency property
		internal bool m_bAntialias = true;															// A dependency property

		/// <summary>
		/// ID of the attribute allocated for this fill, where -1 means none is held. It is excluded
		/// from serialization and reset in OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal int m_bitmapFillID = -1;

		#endregion

		#region Construction and destruction.

		public BitmapFill3D() : base()
		{
			Init();
		}

		#region Description("Constructor.")]

		[Description("Constructor.")]
		public BitmapFill3D(IChartNode owner) : base(owner)
		{
			Init();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// The attribute is released only on an explicit dispose; the fields below are cleared
			// in either case, leaving the ID at -1.
			if (disposing && m_bitmapFillID >= 0)
				ExtensionsClass.LCIDisposeNodeAttrib(m_chartContainer, ref m_bitmapFillID);

			m_image = null;
			m_bitmapFillID = -1;

			base.Dispose(disposing);
		}

		private void Init()
		{
		}

		#endregion

		#region SetProperties

		private void SetImage(BitmapFrame imageSource)
		{
			m_image = imageSource;

			// Any held attribute is released so it no longer reflects the previous bitmap.
			if (m_bitmapFillID >= 0)
				ExtensionsClass.LCIDisposeNodeAttrib(m_chartContainer, ref m_bitmapFillID);

			if (m_image != null)
				m_imageData = new WpfBitmapData(m_image);
		}

		private void SetImageAlpha(int imageAlpha)
		{
			if (imageAlpha != m_iImageAlpha)
			{
				m_iImageAlpha = imageAlpha;

				// Releases the current fill attribute, passing the ID by ref so the call can
				// update it, then reports the change through ChildChanged.
				ExtensionsClass.LCIDisposeNodeAttrib(m_chartContainer, ref m_bitmapFillID);

				ChildChanged(this, this, 0, "");
			}
		}

		private void SetMirrorHorizontal(bool bMirrorHorizontal)
		{
			// Mirroring only reports through ChildChanged; it does not release the fill attribute.
			if (bMirrorHorizontal != m_bMirrorHorizontal)
			{
				m_bMirrorHorizontal = bMirrorHorizontal;

				ChildChanged(this, this, 0, "");
			}
		}

		private void SetMirrorVertical(bool bMirrorVertical)
		{
			if (bMirrorVertical != m_bMirrorVertical)
			{
				m_bMirrorVertical = bMirrorVertical;

				ChildChanged(this, this, 0, "");
			}
		}
		
		internal void DisposeInternalAttributeID()
		{
			// Checks the container as well as the ID, so the call does nothing when
			// m_chartContainer is null or no attribute is held.
			if (m_chartContainer != null && m_bitmapFillID >= 0)
				ExtensionsClass.LCIDisposeNodeAttrib(m_chartContainer, ref m_bitmapFillID);
		}
		#endregion

		#region OnDeserialized

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// A NonSerialized int comes back as 0, which the >= 0 checks would treat as a held
			// attribute; resetting to -1 marks it as absent.
			m_bitmapFillID = -1;
		}

		#endregion

		#region ChildChanged

		internal override void ChildChanged(object sender, object child, uint level, string sAttr)
		{
			// Sets bits 32 and 64 on whatever level arrives and passes this node as sender: level
			// 0 goes up as 96, level 1 as 97.
			level |= 32;
			level |= 64;

			base.ChildChanged(this, child, level, sAttr);
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			string content = "";

			return content;
		}

		#endregion

		#region Properties

		#region Image

		#region ImageProperty

		/// <summary>
		/// Default is null; OnImagePropertyChanged forwards changes to SetImage.
		/// </summary>
		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
			StringTable.Get(14397),
			typeof(BitmapFrame),
			typeof(BitmapFill3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnImagePropertyChanged)));

		internal static void OnImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill3D target = (BitmapFill3D)d;

			BitmapFrame newValue = (BitmapFrame)e.NewValue;

			// This is a reference comparison, so only a different BitmapFrame object causes the
			// wrapper to be rebuilt and the referrers to be invalidated.
			if (target.m_image == newValue)
				return;

			target.SetImage(newValue);
			// Invalidation comes after SetImage so referrers see the new m_imageData.
			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		[Description("Gets or sets image object. This is a dependency property.")]
		[DefaultValue((string)null)]
		public BitmapFrame Image
		{
			get { return (BitmapFrame)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		#endregion

		#region ImageAlpha

		#region ImageAlphaProperty

		public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(
			StringTable.Get(14343),
			typeof(int),
			typeof(BitmapFill3D),
			new PropertyMetadata(255, new PropertyChangedCallback(OnImageAlphaPropertyChanged)));

		internal static void OnImageAlphaPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill3D target = (BitmapFill3D)d;

			int newValue = (int)e.NewValue;

			// No coercion is applied, so values outside 0 to 255 are stored and passed on
			// unchanged.
			if (target.m_iImageAlpha == newValue)
				return;

			target.SetImageAlpha(newValue);
		}

		#endregion

		[Description("Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.")]
		[DefaultValue(typeof(int), "255")]
		public int ImageAlpha
		{
			get { return (int)GetValue(ImageAlphaProperty); }
			set { SetValue(ImageAlphaProperty, value); }
		}

		#endregion

		#region MirrorHorizontal

		#region MirrorHorizontalProperty

		public static readonly DependencyProperty MirrorHorizontalProperty = DependencyProperty.Register(
			StringTable.Get(14348),
			typeof(bool),
			typeof(BitmapFill3D),
			new PropertyMetadata(false, new PropertyChangedCallback(OnMirrorHorizontalPropertyChanged)));

		internal static void OnMirrorHorizontalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill3D target = (BitmapFill3D)d;

			bool newValue = (bool)e.NewValue;

			if (target.m_bMirrorHorizontal == newValue)
				return;

			target.SetMirrorHorizontal(newValue);
		}

		#endregion

		[Description("Gets or sets if flip image horizontally. This is a dependency property.")]
		[DefaultValue(false)]
		public bool MirrorHorizontal
		{
			get { return (bool)GetValue(MirrorHorizontalProperty); }
			set { SetValue(MirrorHorizontalProperty, value); }
		}

		#endregion

        #region MirrorVertical

		#region MirrorVerticalProperty

		public static readonly DependencyProperty MirrorVerticalProperty = DependencyProperty.Register(
			StringTable.Get(14363),
			typeof(bool),
			typeof(BitmapFill3D),
			new PropertyMetadata(false, new PropertyChangedCallback(OnMirrorVerticalPropertyChanged)));

		internal static void OnMirrorVerticalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill3D target = (BitmapFill3D)d;

			bool newValue = (bool)e.NewValue;

			if (target.m_bMirrorVertical == newValue)
				return;

			target.SetMirrorVertical(newValue);
		}

		#endregion

		[Description("Gets or sets if mirror bitmap vertically. This is a dependency property.")]
		[DefaultValue(false)]
		public bool MirrorVertical
		{
			get { return (bool)GetValue(MirrorVerticalProperty); }
			set { SetValue(MirrorVerticalProperty, value); }
		}

		#endregion

		#region Antialias

		#region AntialiasProperty

		public static readonly DependencyProperty AntialiasProperty = DependencyProperty.Register(
			StringTable.Get(14572),
			typeof(bool),
			typeof(BitmapFill3D),
			new PropertyMetadata(true, new PropertyChangedCallback(OnAntialiasPropertyChanged)));

		internal static void OnAntialiasPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill3D target = (BitmapFill3D)d;

			bool newValue = (bool)e.NewValue;

			if (target.m_bAntialias == newValue)
				return;

			// Antialias neither releases the fill attribute nor calls ChildChanged; it only
			// updates the mirror and invalidates referrers.
			target.m_bAntialias = newValue;

			target.ZInvalidateReferredOverrideAttributes(0, null);
		}

		#endregion

		[Description("Gets or sets if antialias. This is a dependency property.")]
		[DefaultValue(true)]
		public bool Antialias
		{
			get { return (bool)GetValue(AntialiasProperty); }
			set { SetValue(AntialiasProperty, value); }
		}

		#endregion

		#endregion

		#region Freezable methods

		/// <summary>
		/// Freezable cloning starts from this instance, built with the parameterless constructor
		/// and therefore without an owner.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BitmapFill3D();
		}

		#endregion
	}
}
