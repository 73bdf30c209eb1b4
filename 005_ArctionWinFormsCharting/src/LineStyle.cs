/*
 * Defines two line settings nodes, LineStyle and LineStyle3D, each with width, pattern, pattern
 * scale, anti-aliasing and color. LineStyle3D adds a line optimization setting and converts
 * implicitly to LineStyle. Color is kept as a serialized System.Drawing.Color plus two
 * NonSerialized caches, a ColorRD and its packed ARGB integer; setColor sets all three together
 * and OnDeserialized rebuilds the caches. Deserialization also resets the cached tessellation info
 * to PolyPartType.Unknown. Most setters notify with property id 48, but
 * LineStyle3D.LineOptimization uses 32.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Line drawing parameters.
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
	public class LineStyle : ChartNode, IComparable
	{
		#region Properties
		//Used private fields
		internal double m_dWidth = 1.0; 
		internal LinePattern m_enumPattern = LinePattern.Solid; 
		internal int m_iPatternScale = 1;

        //Cached colors
        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_color = (ColorRD)DefaultColors.SeriesForBlackBackground[0];
        /// <summary>
        /// Integer form of m_color.Color, refreshed wherever m_color is set in this class.
        /// </summary>
        [NonSerialized]
        internal int m_iColorARGB;

		/// <summary>
		/// No initializer, so it starts at the enum's default value.
		/// </summary>
		internal LineAntialias m_enumAntiAliasing;

		//Cached polygonal tessellation information..
        [NonSerialized]
        internal PolyPartType m_tessellatedPartsInfo;

		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public LineStyle() : this(null)
		{
		}

		/// <summary>
		/// parameterized constructor
		/// </summary>
		/// <param name="owner"></param>
		public LineStyle(IChartNode owner)
            : base(owner)
		{
            // The color fields start as the first default series color in ColorRD form; setColor
            // derives the UI Color from it and refreshes the ARGB cache.
            setColor(ExtensionsClass.toColor(m_color));
			setUpDefaultFields();
		}

		internal void setUpDefaultFields()
		{
		}

        /// <summary>
        /// Sets all three LineStyle color fields in one place; the Color setter, the constructor
        /// and OnDeserialized all go through it.
        /// </summary>
        internal void setColor(Color value)
        {
            m_colorUI = value;             
            m_color = ExtensionsClass.toColorRD(m_colorUI); 
            m_iColorARGB = m_color.Color;           
        }

        #endregion
        #region Cloning and disposal
        #endregion
			
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}				


        #region Serialization
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
		{
            //restore m_color from m_colorUI
            setColor(m_colorUI);        
            
            // The tessellation info is NonSerialized, so it is set to Unknown explicitly after
            // deserialization.
            m_tessellatedPartsInfo = PolyPartType.Unknown;
		}
        #endregion

        #region Properties using user scale coordinates

		/// <summary>
		/// Creates a LineStyle with no owner and copies every field, including the cached
		/// tessellation info and the ARGB value. The colors go through ChartTools.ColorChanged,
		/// with the destination fields passed by reference.
		/// </summary>
		internal LineStyle Clone()
		{
			LineStyle dest = new LineStyle();

            ChartTools.ColorChanged(ref dest.m_color, m_color, ref dest.m_colorUI); 
		
			dest.m_iColorARGB = m_iColorARGB; 

			dest.m_enumAntiAliasing = m_enumAntiAliasing;
            dest.m_tessellatedPartsInfo = m_tessellatedPartsInfo;

			dest.m_enumPattern = m_enumPattern; 
			dest.m_dWidth = m_dWidth;
			dest.m_iPatternScale = m_iPatternScale;
	
			return dest;
		}


		/// <summary>
		/// Width of line.
		/// </summary>
		[Description("Width of line.")]
        [DefaultValue(typeof(float), "1")]
		public double Width
        {
			get
            {
				return m_dWidth;
			}
            set
            {
				// Widths below 1.0 are clamped: Width = 0.5 stores 1.0, while 2.5 stores 2.5.
				if(value < 1.0)
                {
					m_dWidth = 1.0;
				}
                else
                {
					m_dWidth = value;
				}
                OnChanged(this, this, 48, "");
            }
		}	

		/// <summary>
		/// Pattern of line.
		/// </summary>
		[Description("Pattern of line.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
			get
            {
				return m_enumPattern;
			}
            set
            {
				m_enumPattern = value;
                OnChanged(this, this, 48, "");
            }
		}	

		/// <summary>
		/// Pattern scale.
		/// </summary>
		[Description("Pattern scale.")]
        [DefaultValue(1)]
		public int PatternScale
        {		
			get
            {
				return m_iPatternScale;
			}
            set
            {
                m_iPatternScale = value;
				// Clamped after storing: PatternScale = 0 stores 1.
				if(m_iPatternScale < 1) 
					m_iPatternScale = 1;		
                OnChanged(this, this, 48, "");
            }
		}

		/// <summary>
		/// Gets and sets anti-aliased line.
		/// </summary>
        [Description("Gets and sets anti-aliased line.")]
        [DefaultValue(LineAntialias.None)]
        public LineAntialias AntiAliasing
        {
			get
            {
				return m_enumAntiAliasing;
			}
            set
            {
                m_enumAntiAliasing = value;
                OnChanged(this, this, 48, "");
            }
		}

        /// <summary>
        /// Line color.
        /// </summary>
        [Description("Line color.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                setColor(value); 
                OnChanged(this, this, 48, "");
            }
        }
        #endregion

        #region Overridden methods
        public override string ToString() { 
			return ""; 		
		}

        /// <summary>
        /// Returns 0 when the != operator finds the two equal and -1 otherwise, so it never returns
        /// a positive value.
        /// </summary>
        public int CompareTo(LineStyle other)
        {
            if (this != other)
                return -1;
            return 0;
        }

        public int CompareTo(object obj)
        {
            // Any object that is not a LineStyle, including null, compares as -1.
            if (obj is LineStyle)
                return CompareTo(obj as LineStyle);
            else
                return -1;
        }
        #endregion
    }


    /// <summary>
    /// Line drawing parameters.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3D : ChartNode
    {
        #region Properties
        //Used private fields
        internal double m_dWidth = 1.0;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;

        //Cached colors
        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_color = ExtensionsClass.toColorRD(DefaultColors.SeriesForBlackBackground[0]);
        /// <summary>
        /// Initialized directly from the default color's ARGB value; the constructor then
        /// recomputes it from m_color through setColor.
        /// </summary>
        [NonSerialized]
        internal int m_iColorARGB = DefaultColors.SeriesForBlackBackground[0].ToArgb();

        internal LineAntialias m_enumAntiAliasing;

        //Cached polygonal tessellation information..
        [NonSerialized]
        internal PolyPartType m_tessellatedPartsInfo;
        /// <summary>
        /// Exists only on LineStyle3D, so the implicit conversion to LineStyle has no field to copy
        /// it into.
        /// </summary>
        internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;

        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public LineStyle3D() : this(null)
        {
        }

        /// <summary>
        /// parameterized constructor
        /// </summary>
        /// <param name="owner"></param>
        public LineStyle3D(IChartNode owner)
            : base(owner)
        {
            // Same pattern as LineStyle: derives the UI color from the ColorRD default and
            // refreshes the ARGB cache.
            setColor(ExtensionsClass.toColor(m_color));
        }

        private void setColor(Color value)
        {
            m_colorUI = value;
            m_color = ExtensionsClass.toColorRD(m_colorUI);
            m_iColorARGB = m_color.Color;
        }

        #endregion

        #region Serialization / Deserialization
        /// <summary>
        /// Rebuilds the ColorRD and ARGB caches inline rather than through setColor, leaving
        /// m_colorUI as deserialized.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            //restore m_color from m_colorUI
            m_color = ExtensionsClass.toColorRD(m_colorUI); 
            m_iColorARGB = m_color.Color;

            m_tessellatedPartsInfo = PolyPartType.Unknown;
        }
        #endregion

        #region Cloning and disposal
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        #region Inherited methods

        /// <summary>
        /// Builds a new ownerless LineStyle from the 3D style's color, anti-aliasing, tessellation
        /// info, pattern, width and pattern scale. The width is copied as is, so a 3D width below 1
        /// is kept even though the LineStyle Width setter would clamp it to 1.
        /// </summary>
        public static implicit operator LineStyle(LineStyle3D s)
        {
            LineStyle d = new LineStyle();

            ChartTools.ColorChanged(ref d.m_color, s.m_color, ref d.m_colorUI); 

            // The ARGB cache is recomputed from the copied ColorRD instead of being copied from
            // the source.
            d.m_iColorARGB = d.m_color.Color;
            d.m_enumAntiAliasing = s.m_enumAntiAliasing;
            d.m_tessellatedPartsInfo = s.m_tessellatedPartsInfo;
            d.m_enumPattern = s.m_enumPattern;
            d.m_dWidth = s.m_dWidth;
            d.m_iPatternScale = s.m_iPatternScale;

            return d;
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Properties using user scale coordinates
        /// <summary>
        /// Line width.
        /// </summary>
        [Description("Line width.")]
        [DefaultValue(typeof(double), "1.0")]
        public double Width
        {
            get
            {
                return m_dWidth;
            }
            set
            {
                // Unlike LineStyle, the lower limit is 0: Width = -1 stores 0.0, while 0.5 stores
                // 0.5.
                if (value < 0.0) m_dWidth = 0.0;
                else m_dWidth = value;
                OnChanged(this, this, 48, "");
            }
        }

        /// <summary>
        /// Pattern of line.
        /// </summary>
        [Description("Pattern of line.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
            get
            {
                return m_enumPattern;
            }
            set
            {
                m_enumPattern = value;
                OnChanged(this, this, 48, "");
            }
        }

        /// <summary>
        /// Pattern scale.
        /// </summary>
        [Description("Pattern scale.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get
            {
                return m_iPatternScale;
            }
            set
            {
                m_iPatternScale = value;
                // Clamped after storing: PatternScale = -2 stores 1.
                if (m_iPatternScale < 1)
                    m_iPatternScale = 1;
                OnChanged(this, this, 48, "");
            }
        }

        /// <summary>
        /// Gets and sets anti-aliased line.
        /// </summary>
        [Description("Gets and sets anti-aliased line.")]
        [DefaultValue(LineAntialias.None)]
        public LineAntialias AntiAliasing
        {
            get
            {
                return m_enumAntiAliasing;
            }
            set
            {
                m_enumAntiAliasing = value;
                OnChanged(this, this, 48, "");
            }
        }

        /// <summary>
        /// Line color.
        /// </summary>
        [Description("Line color.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                setColor(value);
                OnChanged(this, this, 48, "");
            }
        }

        /// <summary>
        /// Enable line rendering optimization.
        /// </summary>
        [Description("Enable line rendering optimization.")]
        [DefaultValue(typeof(LineOptimization), "Normal")]
        public LineOptimization LineOptimization
        {
            get
            {
                return m_enumLineOptimization;
            }
            set
            {
                m_enumLineOptimization = value;
                // Notifies with property id 32, not the 48 that the other setters use.
                OnChanged(this, this, 32, "");
            }
        }
        #endregion
    }
}
