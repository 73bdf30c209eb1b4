/*
 * Keeps a 3D material's ambient, diffuse, emissive and specular colours and its specular power in
 * two forms: System.Drawing.Color and double fields that the getters return and serialization
 * stores, and the rendering engine's material in m_material. Every setter writes both forms
 * together, so the two stay in step. The public property setters also call ApplyChangesToChart,
 * while SetSpecularPower and the _internal setters only update the values. After deserialization,
 * m_material is rebuilt from the stored fields because it is not serialized itself.
 */
using System;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;
using System.Drawing;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Material for 3D objects.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Material for 3D objects.")]
    public class Material3D : ChartNode
    {
        /// <summary>
        /// Rendering-side copy of the material. It is not serialized, so OnDeserialized must
        /// recreate it from the UI fields before it is used.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.RenderingEngineBase.Material m_material;

        /// <summary>
        /// Each UI field pairs with one member of m_material. The UI field is what gets serialized
        /// and returned by its getter.
        /// </summary>
        internal System.Drawing.Color m_ambientColorUI;
        internal System.Drawing.Color m_diffuseColorUI;
        internal System.Drawing.Color m_emissiveColorUI;
        internal System.Drawing.Color m_specularColorUI;
        /// <summary>
        /// Kept as a double for the property; the engine copy is a float.
        /// </summary>
        internal double m_dSpecularPowerUI;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Material3D(IChartNode owner)
            : base (owner)
        {
            //First, set the variables to default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Releases all resources used by the ArcObject.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Material3D()
        {
            //First, set the variables to default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Resets to default and initializes all members of Material3D.
        /// </summary>
        void Constructor_ResetAllMembers()
        {
            // Each default is written to m_material first and the UI colour is read back from it,
            // so both copies start equal. The values match the DefaultValue attributes: Black,
            // LightGray, Black, Gray and 5.
            m_material.m_ambientColor = ColorRD.Black;
            m_ambientColorUI = m_material.m_ambientColor.ToDotNetColorStruct();

            m_material.m_diffuseColor = ColorRD.LightGray;
            m_diffuseColorUI = m_material.m_diffuseColor.ToDotNetColorStruct();

            m_material.m_emissiveColor = ColorRD.Black;
            m_emissiveColorUI = m_material.m_emissiveColor.ToDotNetColorStruct();

            m_material.m_specularColor = ColorRD.Gray;
            m_specularColorUI = m_material.m_specularColor.ToDotNetColorStruct();

            // 5 is stored as 5f in the material and becomes 5.0 in m_dSpecularPowerUI.
            m_material.m_fSpecularPower = 5;
            m_dSpecularPowerUI = m_material.m_fSpecularPower;
        }

        /// <summary>
        /// Ambient color of the material.
        /// </summary>
        [System.ComponentModel.Description("Ambient color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color AmbientColor
        {
            get
            {
                // Returns the stored UI colour as set, not a conversion back from the engine
                // colour.
                return m_ambientColorUI;
            }
            set
            {
                // Colour setters request a redraw through ApplyChangesToChart, as SpecularPower
                // does.
                SetAmbientColor(value);
            }
        }

        /// <summary>
        /// Diffuse color of the material.
        /// </summary>
        [System.ComponentModel.Description("Material main color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "LightGray")]
        public System.Drawing.Color DiffuseColor
        {
            get
            {
                return m_diffuseColorUI;
            }
            set
            {
                SetDiffuseColor(value);
            }
        }

        /// <summary>
        /// Emissive color of the material.
        /// </summary>
        [System.ComponentModel.Description("Emissive color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color EmissiveColor
        {
            get
            {
                return m_emissiveColorUI;
            }
            set
            {
                SetEmissiveColor(value);
            }
        }

        /// <summary>
        /// Specular color of the material.
        /// </summary>
        [System.ComponentModel.Description("Specular color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Gray")]
        public System.Drawing.Color SpecularColor
        {
            get
            {
                return m_specularColorUI;
            }
            set
            {
                SetSpecularColor(value);
            }
        }

        /// <summary>
        /// Specular power of the material.
        /// </summary>
        [System.ComponentModel.Description("Specular power.")]
        [System.ComponentModel.DefaultValue(typeof(double), "5")]
        public double SpecularPower
        {
            get
            {
                return m_dSpecularPowerUI;
            }
            set
            {
                m_dSpecularPowerUI = value;

                // The explicit double-to-float cast loses precision. A value beyond the float
                // range becomes infinity, for example 1e300 becomes float.PositiveInfinity.
                m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// The four colour helpers share one pattern: store the UI colour, convert it with As3C3
        /// into m_material, then call ApplyChangesToChart.
        /// </summary>
        void SetAmbientColor(System.Drawing.Color value)
        {
            m_ambientColorUI = value;

            m_material.m_ambientColor = m_ambientColorUI.As3C3();

            ApplyChangesToChart();
        }

        void SetDiffuseColor(System.Drawing.Color value)
        {
            m_diffuseColorUI = value;

            m_material.m_diffuseColor = m_diffuseColorUI.As3C3();

            ApplyChangesToChart();
        }

        void SetEmissiveColor(System.Drawing.Color value)
        {
            m_emissiveColorUI = value;

            m_material.m_emissiveColor = m_emissiveColorUI.As3C3();

            ApplyChangesToChart();
        }

        void SetSpecularColor(System.Drawing.Color value)
        {
            m_specularColorUI = value;

            m_material.m_specularColor = m_specularColorUI.As3C3();

            ApplyChangesToChart();
        }

        /// <summary>
        /// Updates both copies like the SpecularPower setter, with the same float cast, but does
        /// not call ApplyChangesToChart. A caller that needs a redraw must request it itself.
        /// </summary>
        internal void SetSpecularPower(double value)
        {
            m_dSpecularPowerUI = value;

            m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;
        }

        /// <summary>
        /// The _internal setters update both copies without calling ApplyChangesToChart, unlike the
        /// public colour properties.
        /// </summary>
        internal void SetEmissiveColor_internal(System.Drawing.Color value)
        {
            m_emissiveColorUI = value;
            m_material.m_emissiveColor = value.As3C3();
        }

        internal void SetDiffuseColor_internal(System.Drawing.Color value)
        {
            m_diffuseColorUI = value;
            m_material.m_diffuseColor = value.As3C3();
        }

        internal void SetSpecularColor_internal(System.Drawing.Color value)
        {
            m_specularColorUI = value;
            m_material.m_specularColor = value.As3C3();
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Starts from a fresh material because the field was skipped during deserialization.
            // Every member is then set from the deserialized UI fields.
            m_material = new RenderingEngineBase.Material();

            m_material.m_ambientColor = m_ambientColorUI.As3C3();
            m_material.m_diffuseColor = m_diffuseColorUI.As3C3();
            m_material.m_emissiveColor = m_emissiveColorUI.As3C3();
            m_material.m_specularColor = m_specularColorUI.As3C3();
            // The same double-to-float cast as the SpecularPower setter.
            m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;
        }

        /// <summary>
        /// Returns a string that represents the current Material.
        /// </summary>
        /// <returns>A string that represents the current Material.</returns>
        public override string ToString()
        {
            return "";
        }
    }
}
