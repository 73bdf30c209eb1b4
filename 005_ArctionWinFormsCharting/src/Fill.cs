/*
 * Holds the settings for filling a rectangle: style, a main and a gradient color, gradient
 * direction and type, a bitmap fill and its smoothing filter. Each color is kept twice: as a
 * System.Drawing.Color that the public properties expose and that is serialized, and as a ColorRD
 * that is marked NonSerialized and rebuilt from the Color after deserialization. The Fill owns a
 * BitmapFill child. It creates one on construction, disposes the old one whenever it is replaced,
 * and passes itself to the child's ParentChanged when its own owner changes. Each public property
 * setter updates its field and then calls OnChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Fill class that can be applied to a rectangle.
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Fill class that can be applied to a rectangle.")]
	public class Fill : ChartNode
	{		
		#region Types and constants
		#region Properties
		//Used private fields
		internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly; 
		internal double m_dGradientDirection = 270.0; 
		internal GradientFill m_enumGradientFillType = GradientFill.Linear;

		/// <summary>
		/// Owned child, created by setUpFields in the constructor and replaced by setBitmap or
		/// cloneFill, each of which disposes the previous instance first.
		/// </summary>
		internal BitmapFill	m_bitmapFill; 
		internal BitmapSmoothing m_bitmapSmoothingFilter = BitmapSmoothing.Linear;

        internal Color m_colorUI;
        internal Color m_colorGradientUI; 

		#endregion

		#region Cache
		//Store the cached color of the fill
        [NonSerialized]
        internal ColorRD m_color = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_colorGradient = ColorRD.FromArgb(255, 140, 140, 140);

		//Cached draw data objects
        [NonSerialized]
        internal DrawData m_DrawDataSolidColor;
        /// <summary>
        /// Draw data for the solid and gradient cases; not serialized, and disposed and nulled by
        /// clearCache and Dispose.
        /// </summary>
        [NonSerialized]
		internal DrawData m_DrawDataGradient;
		#endregion
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public Fill() : this (null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner"></param>
		public Fill(IChartNode owner)
            : base(owner)
		{
            // The Color fields have no initializers, so init first creates the BitmapFill child
            // and then derives m_colorUI and m_colorGradientUI from the ColorRD field defaults.
            init();
		}

        private void init()
		{
			setUpFields();
            //Color changes
            ChartTools.ColorChanged(ref m_color, m_color, ref m_colorUI);
            ChartTools.ColorChanged(ref m_colorGradient, m_colorGradient, ref m_colorGradientUI);
		}
		#endregion

		#region Cloning and disposal

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
            // The draw data cache and the bitmap fill are disposed only when disposing is true;
            // the references are nulled in both cases.
            if(disposing)
            {
                clearCache();

                if (m_bitmapFill != null)
                {
                    m_bitmapFill.Dispose();
                }
            }
			m_bitmapFill = null; 
            m_DrawDataSolidColor = null; 
            m_DrawDataGradient = null;
           
			base.Dispose(disposing);
		}

        internal void clearCache()
		{
            if (m_DrawDataSolidColor != null) { m_DrawDataSolidColor.Dispose(); }
            m_DrawDataSolidColor = null;

            if (m_DrawDataGradient != null) { m_DrawDataGradient.Dispose(); }
            m_DrawDataGradient = null;
		}

		/// <summary>
		/// Disposes any existing bitmap fill before creating a new one bound to this Fill, so
		/// calling this again does not leave the previous child undisposed.
		/// </summary>
		private void setUpFields()
		{
			if (m_bitmapFill != null) m_bitmapFill.Dispose();
			m_bitmapFill = new BitmapFill(this);
		}

		/// <summary>
		/// Returns null for a null source. Otherwise it builds a new Fill with the same owner,
		/// swaps the bitmap made by that constructor for a clone of the source bitmap (passing
		/// flipBmp through), and copies colors, gradient direction, gradient type and style.
		/// </summary>
		internal static Fill cloneFill(Fill source, bool flipBmp)
		{						
			Fill destination = null;
			if(source != null)
			{
				destination = new Fill(source.m_owner);

				if(source.m_bitmapFill != null)
				{
					destination.m_bitmapFill.Dispose(); 
					destination.m_bitmapFill = BitmapFill.cloneBitmapFill(source.m_bitmapFill, flipBmp); 
				}

				// Colors go through setColor and setGradientColor so the ColorRD fields are
				// recomputed from the copied Color values rather than left at their defaults.
				destination.setColor(source.m_colorUI);
				destination.setGradientColor(source.m_colorGradientUI);
				destination.m_dGradientDirection = source.m_dGradientDirection;
				destination.m_enumGradientFillType = source.m_enumGradientFillType;					
				destination.m_enumStyle = source.m_enumStyle;
			}
			return destination;
		}
		/// <summary>
		/// Disposes the current bitmap before taking the new one. A non-null bitmap is re-parented
		/// to this Fill; a null one is replaced by a fresh default, so Bitmap is not null after
		/// this runs.
		/// </summary>
		private void setBitmap(BitmapFill bitmap)
		{
            if (m_bitmapFill != null)
            {
                m_bitmapFill.Dispose(); 
            }
			m_bitmapFill =  bitmap; 
            if (m_bitmapFill != null)
            {
                m_bitmapFill.ParentChanged(this); 
            }
            else
            {
                setUpFields(); 
            }
        }

        /// <summary>
        /// Sets the pair together: m_colorUI is the value the Color property returns, m_color its
        /// ColorRD conversion.
        /// </summary>
        private void setColor(Color value)
        {
            m_colorUI = value; 
            m_color = ExtensionsClass.toColorRD(m_colorUI); 

        }

        private void setGradientColor(Color value)
        {
            m_colorGradientUI = value; 
            m_colorGradient = ExtensionsClass.toColorRD(m_colorGradientUI); 
        }
        #endregion

        #region Inheritance utilities
        /// <summary>
        /// Combines the base result with the bitmap child's: a missing bitmap is created bound to
        /// this Fill, otherwise the existing one is told its parent is this Fill and its resource
        /// flag is ORed in.
        /// </summary>
        internal override bool ParentChanged(IChartNodeInt newOwner)
        {
            bool needResources = base.ParentChanged(newOwner);
            
            if (m_bitmapFill == null)
            {
                m_bitmapFill = new BitmapFill(this);
            }
            else
            {
                needResources |= m_bitmapFill.ParentChanged(this);
            }
            return needResources;      
        }

        #endregion

        #region Serialization
        /// <summary>
        /// The ColorRD fields are NonSerialized, so after deserialization they are rebuilt from the
        /// serialized Color values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            setColor(m_colorUI);
            setGradientColor(m_colorGradientUI);
        }
		#endregion

		#region Properties using user scale coordinates

		/// <summary>
		/// Fill style.
		/// </summary>
        [Description("Fill style.")]
        [DefaultValue(RectFillStyle.ColorOnly)]
		public RectFillStyle Style
        {			
			get
            {							
				return m_enumStyle;
			}
            set
            {
                m_enumStyle = value; 
                OnChanged(this, this, 0, "");    
            }
		}
		/// <summary>
		/// Fill color.
		/// </summary>
        [Description("Fill color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color Color
        {
			get
            {								
				return m_colorUI; 
			}
            set
            {
                // Passes the UI color field, the new value and the ColorRD field to
                // ChartTools.ColorChanged, which takes both fields by reference.
                ChartTools.ColorChanged(ref m_colorUI, value, ref m_color); 
                OnChanged(this, this, 0, "");
            }
		}

       
		/// <summary>
		/// Gradient color.
		/// </summary>
        [Description("Gradient color.")]    
		public Color GradientColor
        {
			get
            {								
				return m_colorGradientUI; 
			}
            set
            {
                ChartTools.ColorChanged(ref m_colorGradientUI, value, ref m_colorGradient); 
                OnChanged(this, this, 0, "");
            }
		}

		/// <summary>
		/// Gradient direction in degrees, angle increases counterclockwise.
		/// </summary>
        [Description("Gradient direction in degrees, angle increases counterclockwise.")]
        [DefaultValue(270.0)]
		public double GradientDirection
        {			
			get
            {								
				return m_dGradientDirection;
			}
            set
            {
				m_dGradientDirection = value; 
                OnChanged(this, this, 0, "");
            }
		}

		/// <summary>
		/// Gradient fill type.
		/// </summary>
        [Description("Gradient fill type.")]
        [DefaultValue(GradientFill.Linear)]
        public GradientFill GradientFill
        {			
			get
            {							
				return m_enumGradientFillType;
			}
            set
            {
                m_enumGradientFillType = value;
                OnChanged(this, this, 0, "");
            }
		}
		#endregion
		
		#region Featured fill effects

		/// <summary>
		/// Bitmap fill options.
		/// </summary>
        [Description("Bitmap fill options.")]
        [DefaultValue(null)]
		public BitmapFill Bitmap
        {		
			get
            {								
				return m_bitmapFill;
			}
            set
            {
                setBitmap(value); 
                OnChanged(this, this, 0, "");
            }
		}

        public BitmapSmoothing BitmapSmoothing
        {
            get
            {
                return m_bitmapSmoothingFilter;
            }
            set
            {
                m_bitmapSmoothingFilter = value;
                OnChanged(this, this, 0, "");
            }
        }
		#endregion

		#region Overridden methods
		public override string ToString() { 
			return ""; 		
		}
        #endregion
    }
    }
