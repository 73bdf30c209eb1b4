/*
 * Describes how a point marker is drawn: shape, three fill colors, border, size, rotation,
 * gradient and an optional bitmap image. Each color is kept twice. A WinForms Color is serialized
 * and exposed, and a rendering color is not serialized. Helper methods copy one set into the
 * other, and deserialization rebuilds the rendering set. Width and height are held both as an
 * effective size and as a stored user size. A bitmap shape can take the image's dimensions, while
 * any other shape, or turning UseImageSize off, brings the user size back. The Shape and bitmap
 * setters route through SetShape and SetBitmapImage to apply this.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using Arction.WinForms.Charting.TypeConverters;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting
{
	/// <summary> Shape style.
	///  
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Shape style.")]
	public class PointShapeStyleBase<SHAPE> : ChartNode
	{
		#region -- Members --
		/// <summary>
		/// Rendering colors. In the owner constructor these defaults also seed the UI colors:
		/// White, Gray, Black, a black border at alpha 128 and a White tint.
		/// </summary>
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_colorBorder = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.Black);
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_color1 = Arction.RenderingDefinitions.ColorRD.White;
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_color2 = Arction.RenderingDefinitions.ColorRD.Gray;
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_color3 = Arction.RenderingDefinitions.ColorRD.Black;
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_colorBitmapImageTint = Arction.RenderingDefinitions.ColorRD.White;

		/// <summary>
		/// UI counterparts of the rendering colors; these are the ones that get serialized.
		/// </summary>
		internal Color m_color1UI;
		internal Color m_color2UI;
		internal Color m_color3UI;
		internal Color m_colorBorderUI;
		internal Color m_colorBitmapImageTintUI;

		internal double m_dWidth = 5;
		internal double m_dHeight = 5;
		internal double m_dAngle = 0;
		internal Direction m_enumLinearGradientDirection = Direction.Down;
		internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
		internal double m_dBorderWidth = 0;
		internal double m_dBodyThickness = 1;
		internal int m_iBitmapAlphaLevel = 255;
		internal bool m_bUseImageSize = true;
		internal bool m_bAntialiasing = true;
		internal SHAPE m_enumShape;

		/// <summary>
		/// The user-chosen size, put back into m_dWidth and m_dHeight whenever bitmap sizing does
		/// not apply.
		/// </summary>
		internal double m_dSettedWidth = 5;
		internal double m_dSettedHeight = 5;
		[NonSerialized]
		internal bool m_bInternalCachedValuesEnabled = true;
		/// <summary>
		/// Ids of cached palette image attribute entries; -1 means no entry is held.
		/// </summary>
		[NonSerialized]
		internal int m_iPaletteImageAttrID = -1;
		[NonSerialized]
		internal int m_iPaletteImageAttrIDMirror = -1;
		[NonSerialized]
		internal int m_iHandle_bitmapWidth;
		[NonSerialized]
		internal int m_iHandle_bitmapHeight;
		[NonSerialized]
		internal Arction.RenderingDefinitions.IBitmapData m_bitmapData;
		internal System.Drawing.Image m_bitmapImage;

		/// <summary>
		/// Because the field is static in a generic class, each closed type such as
		/// PointShapeStyleBase&lt;Shape&gt; keeps its own counter.
		/// </summary>
		internal static int m_iItemCount;
		internal int m_iItemIndex;
		#endregion

		#region public PointShapeStyleBase()
		/// <summary> Constructor.
		/// 
		///  
		/// </summary>
		public PointShapeStyleBase()
			: this(null)
		{
		}
		#endregion

		#region public PointShapeStyleBase(owner)

		/// <summary> Constructor.
		/// 
		///  
		/// </summary>
		public PointShapeStyleBase(IChartNode owner)
			: base(owner)
		{
			// The UI color fields have no initializers, so they are derived here from the
			// rendering defaults.
			UpdateColorUIValues();
			// Numbers instances in creation order within each closed type. The full constructor
			// assigns no index, so there it stays 0.
			m_iItemIndex = m_iItemCount++;
		}
		#endregion

		#region public PointShapeStyleBase(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
		/// <summary> Constructor.
		/// 
		///  
		/// </summary>
		public PointShapeStyleBase(IChartNode owner, SHAPE shape, Color color1, Color color2, Color color3, Color borderColor,
			double width, double height, double borderWidth, double angle,
			double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection,
			System.Drawing.Image bitmapImage)
			: base(owner)
		{
			// SetValues ends by recomputing the UI colors from the converted rendering colors, so
			// these assignments are replaced by the round-tripped values; the tint keeps its
			// default.
			m_colorBorderUI = borderColor;
			m_color1UI = color1;
			m_color2UI = color2;
			m_color3UI = color3;
			SetValues(shape, color1.ToArctionColor(), color2.ToArctionColor(), color3.ToArctionColor(), borderColor.ToArctionColor(),
				width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage);
		}
		#endregion

		#region internal void SetValues()
		internal void SetValues(SHAPE shapeType, Arction.RenderingDefinitions.ColorRD col1, Arction.RenderingDefinitions.ColorRD col2, Arction.RenderingDefinitions.ColorRD col3, Arction.RenderingDefinitions.ColorRD borderColor,
			double width, double height, double borderWidth, double dAngle,
			double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection,
			System.Drawing.Image bitmapImage)
		{
			m_enumShape = shapeType;
			m_color1 = col1;
			m_color2 = col2;
			m_color3 = col3;
			m_dWidth = width;
			m_dHeight = height;
			// Records the new size as the user size too, so a later restore returns to it.
			StoreSettedWidthAndHeightValues();
			m_dAngle = dAngle;
			m_dBodyThickness = bodyThickness;
			m_enumGradientFill = gradientFill;
			m_enumLinearGradientDirection = linearGradientDirection;
			m_colorBorder = borderColor;
			m_dBorderWidth = borderWidth;
			UpdateColorUIValues();

			// The previous image is disposed here. Unlike SetBitmapImage, this path stores the
			// image and its dimensions but builds no bitmap data.
			if (m_bitmapImage != null)
			{
				m_bitmapImage.Dispose();
			}
			m_bitmapImage = bitmapImage;
			if (m_bitmapImage != null)
			{
				m_iHandle_bitmapWidth = m_bitmapImage.Width;
				m_iHandle_bitmapHeight = m_bitmapImage.Height;
			}
		}
		#endregion

		#region void UpdateColors()
		/// <summary>
		/// Copies all five rendering colors into their UI counterparts; UpdateColorRDValues does
		/// the reverse.
		/// </summary>
		void UpdateColorUIValues()
		{
			m_color1UI = m_color1.ToWinFormsColor();
			m_color2UI = m_color2.ToWinFormsColor();
			m_color3UI = m_color3.ToWinFormsColor();
			m_colorBitmapImageTintUI = m_colorBitmapImageTint.ToWinFormsColor();
			m_colorBorderUI = m_colorBorder.ToWinFormsColor();
		}
		#endregion

		#region void UpdateColors()
		internal void UpdateColorRDValues()
		{
			m_color1 = m_color1UI.ToArctionColor();
			m_color2 = m_color2UI.ToArctionColor();
			m_color3 = m_color3UI.ToArctionColor();
			m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToArctionColor();
			m_colorBorder = m_colorBorderUI.ToArctionColor();
		}
		#endregion

		/// <summary>
		/// With bInvoke false, the current size is saved as the user size; with true, the saved
		/// user size is put back. Width and height are always saved together, so setting Width
		/// while a bitmap dictates the height also stores that bitmap height.
		/// </summary>
		internal void StoreSettedWidthAndHeightValues(bool bInvoke = false)
		{
			if (bInvoke)
			{
				m_dWidth = m_dSettedWidth;
				m_dHeight = m_dSettedHeight;
			}
			else
			{
				m_dSettedHeight = m_dHeight;
				m_dSettedWidth = m_dWidth;
			}
		}

		/// <summary>
		/// Only the Bitmap member of Shape or SeriesMarkerPointShape counts. For any other SHAPE
		/// type this returns false, so bitmap sizing never applies.
		/// </summary>
		bool ShapeIsBitmapType(SHAPE shape)
		{
			if (typeof(SHAPE) == typeof(Shape))
				return (Shape)Enum.ToObject(typeof(Shape), shape) == Arction.WinForms.Charting.Shape.Bitmap;
			else
				return typeof(SHAPE) == typeof(SeriesMarkerPointShape) &&
					(SeriesMarkerPointShape)Enum.ToObject(typeof(SeriesMarkerPointShape), shape) == SeriesMarkerPointShape.Bitmap;
		}

		internal void SetShape(SHAPE shape)
		{
			m_enumShape = shape;
			// Example: a user size of 10 x 8 and a 32 x 16 image. Choosing Bitmap makes the size
			// 32 x 16, and going back to Rectangle restores 10 x 8. With Bitmap chosen but no
			// image, the size is left as it was.
			if (ShapeIsBitmapType(m_enumShape) && m_bUseImageSize)
			{
				if (m_bitmapImage != null)
				{
					m_dHeight = m_iHandle_bitmapHeight;
					m_dWidth = m_iHandle_bitmapWidth;
				}
			}
			else
			{
				StoreSettedWidthAndHeightValues(true);
			}
		}
		internal bool SetBitmapImage(System.Drawing.Image image)
		{
			m_bitmapImage = image;
			ClearPaletteImageAttributesCache();
			if (m_bitmapImage != null)
			{
				// An image in another format is converted to a temporary 32bppArgb copy, which is
				// disposed once the bitmap data has been built from it.
				if (m_bitmapImage.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				{
					System.Drawing.Image tmpImage = ChartTools.ConvertImageToFormat32bppArgb(m_bitmapImage);
					m_bitmapData = new Arction.RenderingEngine.BitmapDataWinForms(tmpImage);
					tmpImage.Dispose();
				}
				else
				{
					m_bitmapData = new Arction.RenderingEngine.BitmapDataWinForms(m_bitmapImage);
				}

				// Dimensions are read from the bitmap data rather than from the image as given.
				var size = m_bitmapData.GetSize();
				m_iHandle_bitmapWidth = (int)size.Width;
				m_iHandle_bitmapHeight = (int)size.Height;

				if (ShapeIsBitmapType(m_enumShape) && m_bUseImageSize)
				{

					m_dWidth = m_iHandle_bitmapWidth;
					m_dHeight = m_iHandle_bitmapHeight;
				}
			}
			else
			{
				m_bitmapData = null;
			}

			// True exactly when a non-null image was given.
			return m_bitmapData != null;
		}

		internal void ClearPaletteImageAttributesCache()
		{
			// Nothing is released while caching is disabled, and an id below 0 means there is no
			// entry to destroy.
			if (m_bInternalCachedValuesEnabled)
			{
				if (0 <= m_iPaletteImageAttrID)
					ExtensionsClass.DestroyImgAttrListItem(m_paletteImgAttrList, ref m_iPaletteImageAttrID);
				if (0 <= m_iPaletteImageAttrIDMirror)
					ExtensionsClass.DestroyImgAttrListItem(m_paletteImgAttrList, ref m_iPaletteImageAttrIDMirror);
			}
		}

		internal void SetUseImageSize(bool value)
		{
			m_bUseImageSize = value;
			if (m_bitmapImage != null)
			{
				// The image size is used only when there is an image, a bitmap shape and the flag
				// on; every other case falls through to restoring the user size.
				if (value && ShapeIsBitmapType(m_enumShape))
				{
					m_dHeight = m_iHandle_bitmapHeight;
					m_dWidth = m_iHandle_bitmapWidth;
					return;
				}
			}
			StoreSettedWidthAndHeightValues(true);
		}

		#region protected override void Dispose(bool disposing)
		/// <summary> Dispose.
		/// 
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Cache entries are released only on explicit disposal.
				ClearPaletteImageAttributesCache();
			}

			// The image reference is dropped without disposing the image.
			m_bitmapImage = null;
			m_iPaletteImageAttrID = -1;
			m_iPaletteImageAttrIDMirror = -1;
			m_bitmapData = null;
			base.Dispose(disposing);
		}
		#endregion

		#region -- [Serialization] --
		/// <inheritdoc/>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Update rendering colors from the deserialized UI colors.
			m_colorBorder = m_colorBorderUI.ToArctionColor();
			m_color1 = m_color1UI.ToArctionColor();
			m_color2 = m_color2UI.ToArctionColor();
			m_color3 = m_color3UI.ToArctionColor();
			m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToArctionColor();
			// Non-serialized fields come back with default values rather than their initializers,
			// so caching must be switched on again and the ids set back to -1 instead of 0.
			m_bInternalCachedValuesEnabled = true;
			m_iPaletteImageAttrID = -1;
			m_iPaletteImageAttrIDMirror = -1;
		}
		#endregion

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region public properties
		#region Width
		/// <summary> Width.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(double), "5")]
		[Description("Width.")]
		public double Width
		{
			set
			{
				m_dWidth = value;
				// Also saves the new value, together with the current height, as the user size.
				StoreSettedWidthAndHeightValues();
				OnPropertyChanged(this);
			}
			get
			{
				return m_dWidth;
			}
		}
		#endregion
		#region Height
		/// <summary> Height.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(double), "5")]
		[Description("Height.")]
		public double Height
		{
			set
			{
				m_dHeight = value;
				StoreSettedWidthAndHeightValues();
				OnPropertyChanged(this);
			}
			get
			{
				return m_dHeight;
			}
		}
		#endregion
		#region Color1
		/// <summary> Color 1.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(Color), "White")]
		[Description("Color 1.")]
		public Color Color1
		{
			set
			{
				// Passes both the UI field and its rendering counterpart by reference so the pair
				// changes together.
				ChartTools.SetColorPropertyValue(ref m_color1UI, value, ref m_color1);
				OnPropertyChanged(this);
			}
			get
			{
				return m_color1UI;
			}
		}
		#endregion
		#region Color2
		/// <summary> Color 2.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(Color), "Gray")]
		[Description("Color 2.")]
		public Color Color2
		{
			set
			{
				ChartTools.SetColorPropertyValue(ref m_color2UI, value, ref m_color2);
				OnPropertyChanged(this);
			}
			get
			{
				return m_color2UI;
			}
		}
		#endregion
		#region Color3
		/// <summary> Color 3.
		/// 
		/// Not used in all shapes
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Description("Color 3. Not used in all shapes.")]
		public Color Color3
		{
			set
			{
				ChartTools.SetColorPropertyValue(ref m_color3UI, value, ref m_color3);
				OnPropertyChanged(this);
			}
			get
			{
				return m_color3UI;
			}
		}
		#endregion
		#region Angle
		/// <summary> Point rotation angle in degrees.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Point rotation angle in degrees.")]
		public double Angle
		{
			set
			{
				m_dAngle = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_dAngle;
			}
		}
		#endregion
		#region LinearGradientDirection
		/// <summary> Gradient direction.
		/// 
		///  
		/// </summary>
		[DefaultValue(Direction.Down)]
		[Description("Gradient direction.")]
		public Direction LinearGradientDirection
		{
			set
			{
				m_enumLinearGradientDirection = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_enumLinearGradientDirection;
			}
		}
		#endregion
		#region GradientFill
		/// <summary> Gradient fill.
		/// 
		///  
		/// </summary>
		[DefaultValue(GradientFillPoint.Edge)]
		[Description("Gradient fill.")]
		public GradientFillPoint GradientFill
		{
			set
			{
				m_enumGradientFill = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_enumGradientFill;
			}
		}
		#endregion
		#region BorderWidth
		/// <summary> Border width.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Border width.")]
		public double BorderWidth
		{
			set
			{
				// Negative widths are clamped, so -2 becomes 0.
				if (value < 0)
				{
					value = 0;
				}
				m_dBorderWidth = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_dBorderWidth;
			}
		}
		#endregion
		#region BodyThickness
		/// <summary> Body thickness.
		/// 
		/// Applies to Cross and Flag and FlagLightning shapes
		/// </summary>
		[DefaultValue(typeof(double), "1")]
		[Description("Body thickness. Applies to Cross and Flag and FlagLightning shapes.")]
		public double BodyThickness
		{
			set
			{
				// Clamped the same way as BorderWidth.
				if (value < 0)
				{
					value = 0;
				}
				m_dBodyThickness = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_dBodyThickness;
			}
		}
		#endregion
		#region BorderColor
		/// <summary> Border color.
		/// 
		///  
		/// </summary>
		[Description("Border color.")]
		public Color BorderColor
		{
			set
			{
				ChartTools.SetColorPropertyValue(ref m_colorBorderUI, value, ref m_colorBorder);
				OnPropertyChanged(this);
			}
			get
			{
				return m_colorBorderUI;
			}
		}
		#endregion


		#region Shape
		/// <summary> Shape.
		/// 
		///  
		/// </summary>
		[Description("Shape.")]
		public SHAPE Shape
		{
			set
			{
				// May replace the width and height; see SetShape.
				SetShape(value);
				OnPropertyChanged(this);
			}
			get
			{
				return m_enumShape;
			}
		}
		#endregion

		#region BitmapImage
		/// <summary> Bitmap image, which is used when Shape is set to 'Bitmap'.
		/// 
		///  
		/// </summary>
		[Description("Bitmap image, which is used when Shape is set to 'Bitmap'.")]
		public System.Drawing.Image BitmapImage
		{
			set
			{
				// Rebuilds the bitmap data and may take the image's size. The previous image is
				// not disposed here.
				SetBitmapImage(value);
				OnPropertyChanged(this);
			}
			get
			{
				return m_bitmapImage;
			}
		}

		#endregion

		#region BitmapAlphaLevel
		/// <summary> Bitmap alpha level.
		/// 
		///  
		/// </summary>
		[DefaultValue(typeof(int), "255")]
		[Description("Bitmap alpha level.")]
		public int BitmapAlphaLevel
		{
			set
			{
				// Setting the same level does nothing and raises no change. A new level drops the
				// primary cached palette attribute entry but keeps the mirror entry.
				if (value != m_iBitmapAlphaLevel)
				{
					m_iBitmapAlphaLevel = value;
					if (0 <= m_iPaletteImageAttrID)
						ExtensionsClass.DestroyImgAttrListItem(m_paletteImgAttrList, ref m_iPaletteImageAttrID);
					OnPropertyChanged(this);
				}
			}
			get
			{
				return m_iBitmapAlphaLevel;
			}
		}
		#endregion

		#region BitmapImageTintColor
		/// <summary> Bitmap image tint color.
		/// 
		/// Keep it White to display it normally.
		/// </summary>
		[DefaultValue(typeof(Color), "White")]
		[Description("Bitmap image tint color. Keep it White to display it normally.")]
		public Color BitmapImageTintColor
		{
			set
			{
				ChartTools.SetColorPropertyValue(ref m_colorBitmapImageTintUI, value, ref m_colorBitmapImageTint);
				OnPropertyChanged(this);
			}
			get
			{
				return m_colorBitmapImageTintUI;
			}
		}
		#endregion

		#region UseImageSize
		/// <summary> Sets Width and Height properties from bitmap image dimensions.
		/// 
		///  
		/// </summary>
		[DefaultValue(true)]
		[Description("Sets Width and Height properties from bitmap image dimensions.")]
		public bool UseImageSize
		{
			set
			{
				// May switch the size between the image size and the user size at once.
				SetUseImageSize(value);
				OnPropertyChanged(this);
			}
			get
			{
				return m_bUseImageSize;
			}
		}

		#endregion

		#region Antialiasing
		/// <summary> Anti-aliased point.
		/// 
		///  
		/// </summary>
		[DefaultValue(true)]
		[Description("Anti-aliased point.")]
		public bool Antialiasing
		{
			set
			{
				m_bAntialiasing = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_bAntialiasing;
			}
		}
		#endregion


		#endregion


	}
}
