using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using SharpDX;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Bitmap fill for 3D surface mesh.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Bitmap fill for 3D surface mesh.")]
    public class BitmapFill3D : ChartNode
    {
        #region fields

        /// <summary>
        /// Image in bitmapdata type for RenderingEngine.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData = null;

        /// <summary>
        /// System.Drawing.Image
        /// 
        /// Stays null until Image property is set.
        /// </summary>
        internal System.Drawing.Image m_image = null;

        /// <summary>
        /// Image alpha.
        /// </summary>
        internal int m_iImageAlpha = 255;

        /// <summary>
        /// Mirror image horizontally.
        /// </summary>
        internal bool m_bMirrorHorizontal = false;

        /// <summary>
        /// Mirror image vertically.
        /// </summary>
        internal bool m_bMirrorVertical = false;

        /// <summary>
        /// Antialias.
        /// 
        /// When Antialias true, image is smoothed when not drawn in original size.
        /// </summary>
        internal bool m_bAntialias = true;


        /// <summary>
        /// Rendering process texture index.
        /// </summary>
        [NonSerialized]
        internal int m_iRenderTextureIndex = -1;
        #endregion
        
        #region constructor, destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BitmapFill3D()
        {
            InitObject();
        }


        /// <summary>
        /// Constructor.
        /// 
        /// Called by series, owner.
        /// </summary>
        /// <param name="owner">Owner node.</param>
        public BitmapFill3D(IChartNode owner)
            : base(owner)
        {
            InitObject();
        }
        

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing">Destructor called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {        
            // The texture slot is handed back only on an explicit Dispose; on the finalizer path
            // the index is just reset below.
            if ((disposing) && (0 <= m_iRenderTextureIndex))
            {
                ExtensionsClass.ReleaseTextureIndex(View3D_BaseNode, ref m_iRenderTextureIndex);
            }

            m_image = null;

            // -1 marks "no texture allocated"; every release path checks for 0 or above.
            m_iRenderTextureIndex = -1;

            base.Dispose(disposing);
        }
        #endregion


        #region private methods (02_PrivateMethods)


        /// <summary>
        /// Initializes object.
        /// </summary>
        private void InitObject()
        {
        }

        private void SetImage(System.Drawing.Image value)
        {            
            // Set before the texture is released so that any later rebuild reads the new image.
            m_image = value;

            //Texture index must be mark invalid when bitmaps is updated.
            if (0 <= m_iRenderTextureIndex)
            {
                // The old texture was built from the previous bitmap; freeing the index makes the
                // renderer upload the new one.
                ExtensionsClass.ReleaseTextureIndex(View3D_BaseNode, ref m_iRenderTextureIndex);
            }

            //Update bitmapdata member.
            if (m_image != null)
            {
                // The rendering bitmap data is always built from 32bpp ARGB; other formats go
                // through a temporary copy first.
                if (m_image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                {
                    //Create an intermediate bitmap object.
                    System.Drawing.Image imageTemp = ChartTools.ConvertImageToFormat32bppArgb(m_image);

                    // The temporary is disposed right after this call, so this relies on
                    // BitmapDataWinForms having read the pixels in its constructor.
                    m_bitmapData = new BitmapDataWinForms(imageTemp);
                    imageTemp.Dispose();
                }
                else
                {
                    // The caller's image is used directly, without a copy.
                    m_bitmapData = new BitmapDataWinForms(m_image);
                }
            }
        }

		private void SetImageAlpha(int value)
		{
			// Setting the same alpha again does nothing and keeps the current texture.
			if (value != m_iImageAlpha)
			{
				m_iImageAlpha = value;

				//Free texture index.
				ExtensionsClass.ReleaseTextureIndex(View3D_BaseNode, ref m_iRenderTextureIndex);

				// Alpha appears to be part of the uploaded texture, so the index is freed before
				// the owner is notified and the texture can be rebuilt.
				NotifyOwnerDataChanged(this, this, 0, "");
			}
		}

		private void SetMirrorHorizontal(bool value)
		{
			if (m_bMirrorHorizontal != value)
			{
				m_bMirrorHorizontal = value;

				NotifyOwnerDataChanged(this, this, 0, "");
			}
		}

		private void SetMirrorVertical(bool value)
		{
			if (m_bMirrorVertical != value)
			{
				m_bMirrorVertical = value;

				NotifyOwnerDataChanged(this, this, 0, "");
			}
		}
        #endregion

        #region internal methods (04_InternalMethods)
        
        /// <summary>
        /// Used by: rendering process.
        /// Release allocated texture buffer.
        /// </summary>
        internal void FreeTexture()
        {
            // Without a view node there is no texture slot to give back, so the call does nothing.
            if (View3D_BaseNode != null && 0 <= m_iRenderTextureIndex)
            {
                ExtensionsClass.ReleaseTextureIndex(View3D_BaseNode, ref m_iRenderTextureIndex);
            }
        }
        #endregion

        #region OnDeserialized

        /// <summary>
        /// Resets rendering state after deserialization.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Texture indices are tied to the running renderer and are not serialized, so a
            // restored object starts with none.
            m_iRenderTextureIndex = -1;
        }
        #endregion

        #region override method (0a_OverrideMethods)
        
        /// <summary>
        /// Called by ChartNode.
        /// </summary>
        /// <remarks>
        /// Force update data for super nodes.
        /// </remarks>
        /// <param name="sender">Original node which called this method.</param>
        /// <param name="eventSource">Current node whose value changed.</param>
        /// <param name="frameCount">Current application frame count. Can be zero if not known.</param>
        /// <param name="propertyName">Property name found using member expression.</param>
        internal override void NotifyOwnerDataChanged(object sender, object eventSource, uint frameCount, string propertyName)
        {
            //Force update data for super nodes.
            frameCount |= 32u;
            // Flags 32 and 64 are ORed into every notification from this node so that owners
            // further up also refresh their data.
            frameCount |= 64u;


            //Call base method.
            base.NotifyOwnerDataChanged(this, eventSource, frameCount, propertyName);
        }
        #endregion

        #region public methods (06_PublicMethods)

        /// <summary>
        /// Internal name of object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #endregion


        #region public properties (50-69)

        /// <summary>
        /// Image.
        /// 
        /// Single System.Drawing.Image object which exist under System.Drawing namespace in each .NET implementation.
        /// Caution: Set to null to stop using returning back automatic or gradient fill.
        /// Image is drawn automatically stretched so its full boundaries span across face of bitmap, possibly aspect ratio is not preserved.
        /// </summary>
        [Description("Image object.")]
        [DefaultValue(null)]
        public System.Drawing.Image Image
        {
            get
            {

                return m_image;
            }
            set
            {
                // Converted and stored first, then the owner is notified even when the image is
                // set to null.
                SetImage(value);
                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }


        /// <summary>
        /// Image alpha.
        /// 
        /// Image alpha value between 0 - 255. Value 0 represents fully transparent image value 255 fully visible color (opaque).
        /// When a source image contains sections that are alpha blended but the alpha component is set to zero,
        /// the 3D Surface is not drawn at all for any areas corresponding to these alpha zero areas within the image.
        /// Be sure not to set any parts of item to zero (zero actually means invisible).
        /// Values between 1 - 255 can be used for alpha blending. 
        /// </summary>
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
				// No range check; values outside 0-255 are stored as given.
				SetImageAlpha(value);
			}
		}

		/// <summary>
		/// Mirror image horizontally.
		/// </summary>
        [Description("Flip image horizontally.")]
        [DefaultValue(false)]
		public bool MirrorHorizontal
		{
			get
			{
				return m_bMirrorHorizontal;
			}
			set
			{
				SetMirrorHorizontal(value);
			}
		}

		/// <summary>
		/// Mirror image vertically.
		/// </summary>
        [Description("Flip image vertically.")]
        [DefaultValue(false)]
		public bool MirrorVertical
		{
			get
			{
				return m_bMirrorVertical;
			}
			set
			{
				SetMirrorVertical(value);
			}
		}

        /// <summary>
        /// Antialias.
        /// 
        /// Default value: true.
        /// When Antialias true, image is smoothed when not drawn in original size.
        /// </summary>
        [Description("Antialias.")]
        [DefaultValue(true)]
        public bool Antialias
        {
            get
            {

                return m_bAntialias;
            }
            set
            {
                m_bAntialias = value;

                NotifyOwnerDataChanged(this, this, 0, "");
            }
        }
        #endregion  // public accessors ( get; set; )
    }
}
