/*
 * Keeps the settings of an image fill (bitmap, tint color, alpha and layout) as WPF dependency
 * properties and mirrors each one into an internal field. Every property-changed callback compares
 * the incoming value with its field and returns early when they match. Otherwise it updates the
 * field through a Set helper and calls ckvgs(0u, null). Changing the image or the alpha gives up
 * the current texture id through ExtensionsClass.jdpcf, and a new image also has its pixels copied
 * into a BitmapFrameData and its pixel size cached. The tint is held twice: as a WPF Color and as
 * a ColorRD converted by ExtensionsClass.jdoza.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingDefinitions;
namespace Arction.Wpf.ChartingMVVM
{

    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Bitmap fill.")]
	public class BitmapFill : ChartNode
	{
        internal BitmapFillLayout m_enumLayout;
        internal BitmapFrame m_image;
        internal Color m_imageTintColorUI;

		/// <summary>
		/// Starts at 255, the same value as the ImageAlphaProperty default, so the field and the
		/// property agree before anything is set.
		/// </summary>
		internal int m_iImageAlpha = 255;

		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it from m_imageTintColorUI, which is serialized.
		/// </summary>
		[NonSerialized]
        internal ColorRD m_imageTintColor = ColorRD.White;
		[NonSerialized]
        internal int m_iImageWidth;
		[NonSerialized]
        internal int m_iImageHeight;
		/// <summary>
		/// -1 means no texture is held; each release path checks 0 &lt;= m_iTextureId before
		/// calling jdpcf.
		/// </summary>
		[NonSerialized]
		internal int m_iTextureId = -1;
		[NonSerialized]
		bool m_bReserved;
		[NonSerialized]
        internal IBitmapData m_bitmapData;

		public BitmapFill()
			: this((IChartNode)null)
		{
		}

		public BitmapFill(IChartNode owner)
			: base(owner)
		{
			InitializeValues();
		}

		/// <summary>
		/// Pushes the current field values into the Image and ImageTintColor properties. Because
		/// the fields already hold those values, the changed callbacks stop at their equality check
		/// and reload nothing.
		/// </summary>
		void InitializeValues()
		{
			m_imageTintColorUI = ExtensionsClass.jdozb(m_imageTintColor);
			this.SetCurrentValue(ImageProperty, m_image);
			this.SetCurrentValue(ImageTintColorProperty, m_imageTintColorUI);
		}

		/// <summary>
		/// The texture is handed back only when disposing is true, but the image reference and the
		/// texture id are cleared in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseTexture();
			}
			m_image = null;
			m_iTextureId = -1;
			base.Dispose(disposing);
		}

		internal void ReleaseTexture()
		{
			if (0 <= m_iTextureId)
			{
                ExtensionsClass.jdpcf(xmhzi, ref m_iTextureId);
			}
		}

		/// <summary>
		/// Works only for a different image. Any held texture id is released first, then the pixel
		/// data and size are rebuilt: a 100 x 50 frame gives m_iImageWidth 100 and m_iImageHeight
		/// 50. A null image resets both sizes to 0 and drops the pixel data.
		/// </summary>
		void SetImage(BitmapFrame image)
		{
			if (m_image != image)
			{
				if (0 <= m_iTextureId)
				{
                    ExtensionsClass.jdpcf(xmhzi, ref m_iTextureId);
				}
				m_image = image;
                if (null != m_image)
                {
                    m_bitmapData = new BitmapFrameData(m_image);
                    m_iImageWidth = m_image.PixelWidth;
                    m_iImageHeight = m_image.PixelHeight;
                }
                else
                {
                    m_iImageWidth = 0;
                    m_iImageHeight = 0;
                    m_bitmapData = null;
                }
			}
		}

		void SetTintColor(Color color)
		{
			m_imageTintColorUI = color;
            m_imageTintColor = ExtensionsClass.jdoza(m_imageTintColorUI);
		}

		/// <summary>
		/// A changed alpha releases the current texture id, but only when xmhzi is non-null; the
		/// other release paths do not test xmhzi.
		/// </summary>
		void SetAlpha(int alpha)
		{
			if (alpha != m_iImageAlpha)
			{
				m_iImageAlpha = alpha;
				if (null != xmhzi && 0 <= m_iTextureId)
				{
                    ExtensionsClass.jdpcf(xmhzi, ref m_iTextureId);
				}
			}
		}

		void SetLayout(BitmapFillLayout layout)
		{
			if (m_enumLayout != layout)
			{
				m_enumLayout = layout;
			}
		}

		/// <summary>
		/// m_iTextureId is not serialized, so after deserialization it would hold 0 and pass the 0
		/// &lt;= id checks as if a texture existed; forcing it to -1 prevents that. SetTintColor
		/// then rebuilds the ColorRD tint from the serialized UI color.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_iTextureId = -1;
			SetTintColor(m_imageTintColorUI);
		}

		/// <summary>
		/// Returns null for a null source. The image and texture id come across only when copyImage
		/// is true; otherwise the copy has no image and id -1, yet still carries the source's width
		/// and height. Fields are set before the SetCurrentValue calls, so the callbacks see equal
		/// values and return early.
		/// </summary>
		static internal BitmapFill Copy(BitmapFill source, bool copyImage)
		{
			if (source == null)
				return null;
			BitmapFill copy = new BitmapFill(source.xmhzh as IChartNode);
			copy.m_enumLayout = source.m_enumLayout;
			copy.m_iImageHeight = source.m_iImageHeight;
			copy.m_iImageWidth = source.m_iImageWidth;
			copy.m_imageTintColor = source.m_imageTintColor;
			copy.m_imageTintColorUI = source.m_imageTintColorUI;
			copy.m_iImageAlpha = source.m_iImageAlpha;
			if (copyImage)
			{
				copy.m_image = source.m_image;
				copy.m_iTextureId = source.m_iTextureId;
			}
			copy.SetCurrentValue(ImageProperty, copy.m_image);
			copy.SetCurrentValue(ImageTintColorProperty, copy.m_imageTintColorUI);
			copy.SetCurrentValue(ImageAlphaProperty, copy.m_iImageAlpha);
			copy.SetCurrentValue(ImageFillLayoutProperty, copy.m_enumLayout);
			return copy;
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// The equality check skips the reload when SetCurrentValue pushes a value the field
		/// already holds. Exceptions from SetImage or ckvgs are caught here and not rethrown.
		/// </summary>
		static internal void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill fill = (BitmapFill)d;
			BitmapFrame newValue = (BitmapFrame)e.NewValue;
			if (fill.m_image == newValue)
				return;
			try
			{
				fill.SetImage(newValue);
				fill.ckvgs(0u, null);
			}
			catch (Exception)
			{
			}
		}

		static internal void OnImageTintColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill fill = (BitmapFill)d;
			Color newValue = (Color)e.NewValue;
			if (fill.m_imageTintColorUI == newValue)
				return;
			fill.SetTintColor(newValue);
			fill.ckvgs(0u, null);
		}

		/// <summary>
		/// No range check or coercion is applied, so any int reaches SetAlpha unchanged.
		/// </summary>
		static internal void OnImageAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill fill = (BitmapFill)d;
			int newValue = (int)e.NewValue;
			if (fill.m_iImageAlpha == newValue)
				return;
			fill.SetAlpha(newValue);
			fill.ckvgs(0u, null);
		}

		static internal void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill fill = (BitmapFill)d;
			BitmapFillLayout newValue = (BitmapFillLayout)e.NewValue;
			if (fill.m_enumLayout == newValue)
				return;
			fill.SetLayout(newValue);
			fill.ckvgs(0u, null);
		}

		#region Public Properties

		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(ryehn.relyo(17295),
			typeof(BitmapFrame), typeof(BitmapFill), new PropertyMetadata(null, OnImageChanged));

		[Description("Image object. This is a dependency property.")]
		[DefaultValue((string)null)]
		public System.Windows.Media.Imaging.BitmapFrame Image
		{
			get { return (BitmapFrame)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		public static readonly DependencyProperty ImageTintColorProperty = DependencyProperty.Register(ryehn.relyo(17289),
			typeof(Color), typeof(BitmapFill), new PropertyMetadata((Color)System.Windows.Media.Colors.White, OnImageTintColorChanged));

		[Description("Image tint color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "White")]
		public System.Windows.Media.Color ImageTintColor
		{
			get { return (Color)GetValue(ImageTintColorProperty); }
			set { SetValue(ImageTintColorProperty, value); }

		}

		public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(ryehn.relyo(17306),
			typeof(int), typeof(BitmapFill), new PropertyMetadata(255, OnImageAlphaChanged));

		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque). This is a dependency property.")]
		[DefaultValue(typeof(int), "255")]
		public int ImageAlpha
		{
			get { return (int)GetValue(ImageAlphaProperty); }
			set { SetValue(ImageAlphaProperty, value); }

		}

		public static readonly DependencyProperty ImageFillLayoutProperty = DependencyProperty.Register(ryehn.relyo(16495),
			typeof(BitmapFillLayout), typeof(BitmapFill), new PropertyMetadata(BitmapFillLayout.Center, OnLayoutChanged));

		[Description("Fill layout.")]
		[DefaultValue(BitmapFillLayout.Center)]
		public BitmapFillLayout Layout
		{
			get { return (BitmapFillLayout)GetValue(ImageFillLayoutProperty); }
			set { SetValue(ImageFillLayoutProperty, value); }
		}

		#endregion

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new BitmapFill();
		}

		/// <summary>
		/// Runs after Freezable cloning and copies the cached pixel size, which has no dependency
		/// property of its own.
		/// </summary>
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			BitmapFill source = sourceFreezable as BitmapFill;
			m_iImageWidth = source.m_iImageWidth;
			m_iImageHeight = source.m_iImageHeight;
		}
    }
}
