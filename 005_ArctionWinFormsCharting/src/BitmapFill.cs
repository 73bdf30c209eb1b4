/*
 * Holds an image used as a fill together with its tint, alpha and layout, plus the state needed to
 * draw it: bitmap data built from the image in 32bpp ARGB form, the image size and a texture id.
 * Public setters go through private Set methods and then raise NotifyChanged. A texture id of zero
 * or more means a texture is held. Changing the image or alpha, disposing, and FreeTexture pass
 * that id to ExtensionsClass.xcxem together with the chart.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.ComponentModel;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	[Serializable]
	[TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Bitmap fill.")]
	public class BitmapFill : ChartNode
	{
		internal BitmapFillLayout m_enumLayout;
		internal Image m_image;
		internal int m_iImageAlpha = 255;
		internal Color m_imageTintColorUI;
		/// <summary>
		/// Only the Color form of the tint is serialized; this ColorRD form is rebuilt from it in
		/// OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_imageTintColor = ColorRD.White;
		[NonSerialized]
		internal int m_iImageWidth;
		[NonSerialized]
		internal int m_iImageHeight;
		[NonSerialized]
		private bool m_imageDisposed;
		[NonSerialized]
		internal IBitmapData m_dataBitmap;
		[NonSerialized]
		internal int m_iTextureId = -1;

		public BitmapFill() : this(null)
		{
            
		}

		public BitmapFill(IChartNode owner) : base(owner)
		{
			InitTintColor();
		}

		private void InitTintColor()
		{
			m_imageTintColorUI = ExtensionsClass.xcxbi(m_imageTintColor);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The texture is released before base.Dispose, because that call clears the
				// m_chart that is passed to xcxem.
				FreeTexture();
			}
			m_image = null;
			m_iTextureId = -1;
			base.Dispose(disposing);
		}

		internal void FreeTexture()
		{
			if (0 <= m_iTextureId)
			{
				ExtensionsClass.xcxem(m_chart, ref m_iTextureId);
			}
		}

		private void SetImage(Image image)
		{
			// Images are compared by reference, so assigning the same Image again keeps the
			// texture and bitmap data, although the Image setter still notifies.
			if (m_image != image)
			{
				if (0 <= m_iTextureId)
				{
					ExtensionsClass.xcxem(m_chart, ref m_iTextureId);
				}
				m_image = image;
				if (m_image != null)
				{
					// Other pixel formats are converted first, so m_dataBitmap is always built
					// from 32bpp ARGB pixels; the temporary converted image is disposed once
					// m_dataBitmap has been created from it.
					if (m_image.PixelFormat != PixelFormat.Format32bppArgb)
					{
						Image convertedImage = ChartTools.ConvertImageToFormat32bppArgb(m_image);
						m_dataBitmap = new Arction.RenderingEngine.BitmapDataWinForms(convertedImage);
						convertedImage.Dispose();
					}
					else
					{
						m_dataBitmap = new Arction.RenderingEngine.BitmapDataWinForms(m_image);
					}
					m_iImageWidth = m_image.Width;
					m_iImageHeight = m_image.Height;
				}
				else
				{
					m_iImageWidth = 0;
					m_iImageHeight = 0;
					m_dataBitmap = null;
				}
			}
		}

		private void SetImageTintColor(Color color)
		{
			m_imageTintColorUI = color;
			m_imageTintColor = ExtensionsClass.xcxbf(m_imageTintColorUI);
		}

		private void SetImageAlpha(int alpha)
		{
			// Only a real change of alpha releases a held texture; setting the same value leaves
			// it in place.
			if (alpha != m_iImageAlpha)
			{
				m_iImageAlpha = alpha;
				if (m_chart != null && 0 <= m_iTextureId)
				{
					ExtensionsClass.xcxem(m_chart, ref m_iTextureId);
				}
			}
		}

		private void SetLayout(BitmapFillLayout layout)
		{
			if (m_enumLayout != layout)
			{
				m_enumLayout = layout;
			}
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Non-serialized fields come back with default values, so the texture id would read 0
			// and pass the held-texture test; setting -1 restores the no-texture state.
			m_iTextureId = -1;
			SetImageTintColor(m_imageTintColorUI);
		}

		/// <summary>
		/// With shareImage, the copy reuses the source's Image object and texture id; otherwise it
		/// gets a cloned image and keeps id -1. A null source returns null.
		/// </summary>
		internal static BitmapFill CreateCopy(BitmapFill source, bool shareImage)
		{
			if (source == null)
			{
				return null;
			}
			BitmapFill l_BitmapFill = new BitmapFill(source.m_parent as IChartNode);
			l_BitmapFill.m_enumLayout = source.m_enumLayout;
			l_BitmapFill.m_iImageHeight = source.m_iImageHeight;
			l_BitmapFill.m_iImageWidth = source.m_iImageWidth;
			l_BitmapFill.m_imageTintColor = source.m_imageTintColor;
			l_BitmapFill.m_imageTintColorUI = source.m_imageTintColorUI;
			l_BitmapFill.m_iImageAlpha = source.m_iImageAlpha;
			if (shareImage)
			{
				l_BitmapFill.m_image = source.m_image;
				l_BitmapFill.m_iTextureId = source.m_iTextureId;
			}
			else if (source.m_image != null)
			{
				l_BitmapFill.m_image = (Image)source.m_image.Clone();
			}
			return l_BitmapFill;
		}

		public override string ToString()
		{
			return "";
		}

		[DefaultValue((string)null)]
		public Image Image
		{
			get
			{
				return m_image;
			}
			set
			{
				this.SetImage(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Image tint color.")]
		[DefaultValue(typeof(Color), "White")]
		public Color ImageTintColor
		{
			get
			{
				return m_imageTintColorUI;
			}
			set
			{
				this.SetImageTintColor(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		[DefaultValue(typeof(int), "255")]
		public int ImageAlpha
		{
			get
			{
				return m_iImageAlpha;
			}
			set
			{
				this.SetImageAlpha(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Fill layout.")]
		[DefaultValue(BitmapFillLayout.Center)]
		public BitmapFillLayout Layout
		{
			get
			{
				return m_enumLayout;
			}
			set
			{
				this.SetLayout(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}
	}
}
