using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using System.Drawing;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Light in 3D.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Light in 3D.")]
    public class Light3D : ChartNode
    {
        /// <summary>
        /// Field initialisers are the defaults; the DefaultValue attributes on the properties are
        /// not applied at runtime.
        /// </summary>
        internal bool m_bEnabled = true;
        internal LightType m_type = LightType.PointOfLight;

        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_ambientColor = Arction.RenderingDefinitions.ColorRD.Black;

        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_diffuseColor = Arction.RenderingDefinitions.ColorRD.White;

        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_specularColor = Arction.RenderingDefinitions.ColorRD.White;
        /// <summary>
        /// Set only by the internal constructor; the public owner constructor sets
        /// m_bIsCreatedByUserCode instead.
        /// </summary>
        internal bool m_bIsCreatedByContructor;
        internal bool m_bIsCreatedByUserCode;

        internal System.Drawing.Color m_ambientColorUI;
        internal System.Drawing.Color m_diffuseColorUI;
        internal System.Drawing.Color m_specularColorUI;

        internal double m_dSpotlightConeAngle = 45;
        internal double m_dSpotlightDistribution = 50.0;

        internal PointDoubleXYZ m_target;
        internal PointDoubleXYZ m_location;

        internal bool m_bLocationFromCamera = true;
        /// <summary>
        /// Attenuation factors, each clamped to the range 0..1 by their setters.
        /// </summary>
        internal double m_dAttn0 = 0.5;
        internal double m_dAttn1 = 0.1;
        internal double m_dAttn2 = 0.05;

        /// <summary>
        /// Constructor. 
        /// </summary>
        public Light3D()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="owner">The owner ArcChart object of this Light3D instance.</param>
        public Light3D(IChartNode owner)
            : base(owner)
        {
            // Marks lights created from user code, as opposed to the internal constructor path.
            m_bIsCreatedByUserCode = true;

            //First, set the variables to default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="createdByConstructor"></param>
        internal Light3D(IChartNode owner, bool createdByConstructor)
            : base(owner)
        {
            m_bIsCreatedByContructor = createdByConstructor;
            
            //First, set the variables to default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Resets to default and initializes all members of Light3D.
        /// </summary>
        void Constructor_ResetAllMembers()
        {
            // Target and location are owned point objects; the reset disposes any earlier instance
            // before creating new ones.
            ResetTarget();
            ResetLocation();

            // UI colours copy the field-initialised rendering colours so both stay consistent from
            // construction.
            m_ambientColorUI = m_ambientColor.ToDotNetColorStruct();
            m_diffuseColorUI = m_diffuseColor.ToDotNetColorStruct();
            m_specularColorUI = m_specularColor.ToDotNetColorStruct();
        }

        /// <summary>
        /// Releases all resources used by the ArcObject.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_target != null) m_target.Dispose();
                if (m_location != null) m_location.Dispose();
            }

            m_target = null;
            m_location = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets Target to default values.
        /// </summary>
        void ResetTarget()
        {
            if (m_target != null)
                m_target.Dispose();

            m_target = new PointDoubleXYZ(this, 0, 0, 0);
        }

        /// <summary>
        /// Resets Location to default values.
        /// </summary>
        void ResetLocation()
        {
            if (m_location != null)
                m_location.Dispose();

            // Default light position lies in front of and above the scene at (-30, 50, -100).
            m_location = new PointDoubleXYZ(this, -30, 50, -100);
        }

        /// <summary>
        /// Sets the TargetInt.
        /// </summary>
        internal void SetTarget(PointDoubleXYZ value)
        {
            // Assigning the same instance again keeps it alive; only a different previous point is
            // disposed.
            if (m_target != null && m_target != value)
            {
                //Free the old
                m_target.Dispose();
            }

            m_target = value;

            // NaN coordinates throw after the field is already replaced, so the invalid point is
            // left stored.
            if (value != null && (double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z)))
            {
                throw new System.ArgumentException("Light.Target invalid values");
            }

            // Null is never kept; it is replaced with a default target at the origin.
            if (m_target != null)
                m_target.AddRef(this);
            else
                ResetTarget();

        }

        /// <summary>
        /// Sets the Location.
        /// </summary>
        internal void SetLocation(PointDoubleXYZ value)
        {
            // No NaN check here, unlike SetTarget.
            if (m_location != null && m_location != value)
            {
                //Free the old
                m_location.Dispose();
            }

            m_location = value;

            if (m_location != null)
                m_location.AddRef(this);
            else
                ResetLocation();
        }

        /// <summary>
        /// Propagates the new owner to the owned points; the result is true if any of the three
        /// calls returned true.
        /// </summary>
        internal override bool AddRef(IChartNodeInt source)
        {
            bool released = false;
            released |= base.AddRef(source);

            if (m_target != null)
                released |= m_target.AddRef(this);
            if (m_location != null)
                released |= m_location.AddRef(this);
            
            return released;
        }

        /// <summary>
        /// Is the light switched on. 
        /// </summary>
        [System.ComponentModel.Description("Is the light switched on.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                m_bEnabled = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Palette coloring type.
        /// </summary>
        [System.ComponentModel.Description("Palette coloring type.")]
        [System.ComponentModel.DefaultValue(LightType.PointOfLight)]
        public LightType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Ambient color of the light.
        /// </summary>
        [System.ComponentModel.Description("Ambient color of the light.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color AmbientColor
        {
            get
            {
                return m_ambientColor.ToDotNetColorStruct();
            }
            set
            {
                // Keeps the serialized UI colour and the rendering colour in step with a single
                // assignment.
                ChartTools.SetMemberDotNetColor(ref m_ambientColorUI, value, ref m_ambientColor);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Diffuse color of the light.
        /// </summary>
        [System.ComponentModel.Description("Diffuse color of the light.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color DiffuseColor
        {
            get
            {
                return m_diffuseColor.ToDotNetColorStruct();
            }
            set
            {
                ChartTools.SetMemberDotNetColor(ref m_diffuseColorUI, value, ref m_diffuseColor);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Specular color of the light.
        /// </summary>
        [System.ComponentModel.Description("Specular color of the light.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color SpecularColor
        {
            get
            {
                return m_specularColor.ToDotNetColorStruct();
            }
            set
            {
                ChartTools.SetMemberDotNetColor(ref m_specularColorUI, value, ref m_specularColor);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }


        /// <summary>
        /// Target coordinates. Applies to Directional light and Spotlight types.
        /// </summary>
        [System.ComponentModel.Description("Target coordinates. Applies to Directional light and Spotlight types.")]
        public PointDoubleXYZ Target
        {
            get
            {
                return m_target;
            }
            set
            {
                SetTarget(value);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Light location.
        /// </summary>
        [System.ComponentModel.Description("Light location.")]
        public PointDoubleXYZ Location
        {
            get
            {
                return m_location;
            }
            set
            {
                SetLocation(value);

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Use the view camera location as the location of the light.
        /// </summary>
        [System.ComponentModel.Description("Use the view camera location as the location of the light.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LocationFromCamera
        {
            get
            {
                return m_bLocationFromCamera;
            }
            set
            {
                m_bLocationFromCamera = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }
        
        /// <summary>
        /// Lighting attenuation, constant. 
        /// </summary>
        [System.ComponentModel.Description("Lighting attenuation, constant.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0.5")]
        public double AttenuationConstant
        {
            get
            {
                return m_dAttn0;
            }
            set
            {
                // Out-of-range values are clamped, not rejected; e.g. 1.7 is stored as 1 and -0.2
                // as 0.
                if(value<0)
                    value = 0;

                if(value>1)
                    value = 1;

                m_dAttn0 = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Lighting attenuation, linear factor. 
        /// </summary>
        [System.ComponentModel.Description("Lighting attenuation, linear factor.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0.1")]
        public double AttenuationLinear
        {
            get
            {
                return m_dAttn1;
            }
            set
            {
                if(value<0)
                    value = 0;

                if(value>1)
                    value = 1;

                m_dAttn1 = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }
        /// <summary>
        /// Lighting attenuation, quadratic factor. 
        /// </summary>
        [System.ComponentModel.Description("Lighting attenuation, quadratic factor.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0.05")]
        public double AttenuationQuadratic
        {
            get
            {
                return m_dAttn2;
            }
            set
            {
                if(value<0)
                    value = 0;

                if(value>1)
                    value = 1;

                m_dAttn2 = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        //------------------------------------------------------

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The rendering colours are not serialized, so they are rebuilt here from the
            // serialized UI colours.
            m_ambientColor = m_ambientColorUI.As3C3();
            m_diffuseColor = m_diffuseColorUI.As3C3();
            m_specularColor = m_specularColorUI.As3C3();
        }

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
