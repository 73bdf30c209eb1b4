using System;
using Arction.WinForms.Charting.TypeConverters;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Views.View3D;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// LegendBox shows the series names and draw styles in a box.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Legend box shows the series names and draw styles in a box.")]
    public class LegendBox3D : LegendBox3DBase
    {
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
         public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        /// <summary>
        /// Any value other than None makes IsCategorized return true.
        /// </summary>
        internal LegendBox3DCategorization m_enumCategorization;

        /// <summary>
        /// Serialized colour; m_colorCategory is rebuilt from it on deserialization because that
        /// field is not serialized.
        /// </summary>
        internal System.Drawing.Color m_colorCategoryUI;

        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.As3C3();

        [NonSerialized]
        internal string m_sIconTexture = "OpenGL";

        [NonSerialized]
        internal string m_sIconLines = "OpenGL";

        [NonSerialized]
        internal string m_sIconArea = "OpenGL";

        [NonSerialized]
        internal string m_sIconSurface = "OpenGL";

        [NonSerialized]
        internal string m_sIconWaterfall = "OpenGL";

        /// <summary>
        /// Owned by this legend box; replaced by a fresh instance when SurfaceScales is set to
        /// null.
        /// </summary>
        internal LegendBoxSurfaces m_legendBoxSurfaceScale;

        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
        [field: NonSerialized]
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn = null;

        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [field: NonSerialized]
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff = null;

        //------------------------------------------------------------

        [NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont m_fontCategoryUnmanaged = null;

        /// <summary>
        /// Serialized managed font; the unmanaged shared font is recreated from it after
        /// deserialization.
        /// </summary>
        internal System.Drawing.Font m_fontCategoryRef = null;

        /// <summary>
        /// Constructor. 
        /// </summary>
        public LegendBox3D()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="owner">The owner ArcChart object of this LegendBox instance.</param>
        public LegendBox3D(IChartNode owner)
            : base(owner)
        {
            //First, set the variables to default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Resets to default and initializes all members of LegendBox3D.
        /// </summary>
        void Constructor_ResetAllMembers()
        {
            // The font must be created before the other members, since OnDeserialized later
            // depends on m_fontCategoryRef being non-null.
            ResetLegendboxGradientFont();

            ResetSurfaceLegendBoxScale();

            // Keeps the serialized UI colour in step with the default rendering colour.
            m_colorCategoryUI = m_colorCategory.ToDotNetColorStruct();
        }

        /// <summary>
        /// Resets the SurfaceLegendBoxesScaleInt. 
        /// </summary>
        void ResetSurfaceLegendBoxScale()
        {
            m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
        }

        /// <summary>
        /// Returns true if CategorizationInt value != none, i.e. LegendBox has been categorized.
        /// </summary>
        /// <returns>True if LegendBox3D.CategorizationInt != none, i.e. LegendBox3D has been categorized.</returns>
        override internal bool IsCategorized()
        {
            // Compares as int so enum values outside the declared set still count as categorized.
            return (int)m_enumCategorization != (int)LegendBox3DCategorization.None;
        }

        /// <summary>
        /// Releases all resources used by the ArcObject.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both the font and the surface scales are owned by this object and disposed with
                // it.
                if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();

                if (m_legendBoxSurfaceScale != null) m_legendBoxSurfaceScale.Dispose();

            }

            m_legendBoxSurfaceScale = null;

            m_fontCategoryRef = null;
            // The shared font is only dropped, not disposed; it comes from the font cache.
            m_fontCategoryUnmanaged = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Category font. 
        /// </summary>
        [System.ComponentModel.Description("Category font.")]
        public System.Drawing.Font CategoryFont
        {
            get
            {
                return m_fontCategoryRef;
            }
            set
            {
                // A null or unusable font leaves the unmanaged font null, which falls back to the
                // default font below.
                Utils.Assign(value, ref m_fontCategoryRef, ref m_fontCategoryUnmanaged);

                if (m_fontCategoryUnmanaged == null)
                    ResetLegendboxGradientFont();

                //Set changes to be applied
                ApplyChangesToChart(
                    OptimizationFlags.OnlyRefreshImage,
                    "");
            }
        }

        /// <summary>
        /// Category title color. 
        /// </summary>
        [System.ComponentModel.Description("Category title color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color CategoryColor
        {
            get
            {
                return m_colorCategoryUI;
            }
            set
            {
                // Updates both the serialized UI colour and the rendering colour together.
                SetCategoryLegendColor(value);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Categorization.
        /// </summary>
        [System.ComponentModel.Description("Categorization.")]
        [System.ComponentModel.DefaultValue(LegendBox3DCategorization.None)]
        public LegendBox3DCategorization Categorization
        {
            get
            {
                return m_enumCategorization;
            }
            set
            {
                // No same-value check, so every assignment requests a redraw.
                m_enumCategorization = value;

                //Set changes to be applied
                ApplyChangesToChart(
                    OptimizationFlags.OnlyRefreshImage,
                    "");
            }
        }

        /// <summary>
        /// Surface scales.
        /// </summary>
        [System.ComponentModel.Description("Surface scales.")]
        public LegendBoxSurfaces SurfaceScales
        {
            get
            {
                return m_legendBoxSurfaceScale;
            }
            set
            {
                // Null is not stored; it is replaced by a new default LegendBoxSurfaces.
                SetSurfaceLegendBoxScale(value);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        //--------------------------------

        //Category font
        void ResetLegendboxGradientFont()
        {
            // Disposes the previous managed font before replacing it, so a reset does not leak it.
            if (m_fontCategoryRef != null)
                m_fontCategoryRef.Dispose();

            // Default family, flags and size come from the shared cache, so several legend boxes
            // can share one native font.
            m_fontCategoryUnmanaged = Context.FontCache.GetFont(DefaultFont.FAMILY, DefaultFont.FLAGS, DefaultFont.SIZE);

            m_fontCategoryRef = m_fontCategoryUnmanaged.CreateFont(this);
        }

        /// <summary>
        /// Sets the SurfaceLegendBoxesScaleInt.
        /// </summary>
        void SetSurfaceLegendBoxScale(LegendBoxSurfaces value)
        {
            // The assigned object is registered with this legend box through AddRef; the previous
            // instance is not disposed here.
            m_legendBoxSurfaceScale = value;
            if (m_legendBoxSurfaceScale != null)
                m_legendBoxSurfaceScale.AddRef(this);
            else
                ResetSurfaceLegendBoxScale();
        }

        /// <summary>
        /// Sets the category color.
        /// </summary>
        void SetCategoryLegendColor(System.Drawing.Color value)
        {
            m_colorCategoryUI = value;
            // Rendering colour is derived from the UI colour, keeping both in step after each
            // change.
            m_colorCategory = m_colorCategoryUI.As3C3();
        }

        /// <summary>
        /// Call this to notify OnMouseEnter/Leave event.
        /// </summary>
        /// <param name="enter">True if mouse entered the title, false if left.</param>
        /// <param name="series">The series that the title belongs to.</param>
        internal void NotifyOnTitleMouseEnter(bool enter, SeriesBase3D series)
        {
            // Events are raised only when handlers are attached; without them no event args are
            // allocated.
            if (enter==true)
            {
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    e.Series = series;
                    SeriesTitleMouseMoveOverOn(this, e);
                }
            }
            
            else
            {
               if (SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    e.Series = series;
                    SeriesTitleMouseMoveOverOff(this, e);
                }
            }
        }

        /// <summary>
        /// Rebuilds every non-serialized field from its serialized counterpart after binary
        /// deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //colors
            m_colorCategory = m_colorCategoryUI.As3C3();

            m_sIconTexture = "OpenGL";

            m_sIconLines = "OpenGL";

            m_sIconArea = "OpenGL";

            m_sIconSurface = "OpenGL";

            m_sIconWaterfall = "OpenGL";

            // Assumes the serialized font is non-null, which holds for objects built by the
            // constructor since it always sets a default font.
            m_fontCategoryUnmanaged = m_fontCategoryRef.CreateSharedFont();
        }

        //---------------------------------------------------

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }
    }
}
