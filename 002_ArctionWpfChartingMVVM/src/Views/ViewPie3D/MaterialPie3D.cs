/*
 * Lighting material for 3D pie objects, exposing ambient, emissive and specular color and specular
 * power as WPF dependency properties. Each value lives in two places: a private cached field and
 * the rendering material in the non-serialized material field. Diffuse is held at white. A
 * property change converts the WPF Color to ColorRD, returns early if it equals the cached value,
 * otherwise updates the cache and material together and calls FireInvalidateRendering. Create sets
 * the starting values in both places and then in the dependency properties. After deserialization
 * the material is rebuilt from the cached fields, and cloning takes the source's material.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine.RenderingEngineBase;
using Arction.DirectX;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Material for 3D objects.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <summary>
        /// Rendering-side material read by the renderer. It is excluded from serialization and
        /// rebuilt in OnDeserialized from the cached fields below.
        /// </summary>
        [NonSerialized]
        internal Material material;

        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            // Both constructors run Create, so every instance starts with the same material
            // values.
            Create();
        }

        public MaterialPie3D()
        {
            Create();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Create
        /// <summary>
        /// The cached fields give the change callbacks something to compare against and survive
        /// serialization, unlike the material field.
        /// </summary>
        private double m_power = 5.0;
        private ColorRD m_ambientColor;
        private ColorRD m_emissiveColor;
        private ColorRD m_specularColor;

        private void Create()
        {
            // Diffuse is fixed to white. No property exposes it, and only this method and
            // OnDeserialized assign it.
            material.m_diffuseColor = ColorRD.White;
            m_ambientColor = ColorRD.Black;
            material.m_ambientColor = m_ambientColor;
            m_emissiveColor = ColorRD.Black;
            material.m_emissiveColor = m_emissiveColor;
            m_specularColor = ColorRD.LightGray;
            material.m_specularColor = m_specularColor;
            m_power = 5.0;
            // The material keeps the power as float, so the double is narrowed here and in every
            // later update.
            material.m_fSpecularPower = (float)m_power;

            // The effective starting values come from here, not from the metadata defaults.
            // Ambient starts Black rather than LightGray, and specular LightGray rather than Gray.
            // Because the cached fields already match, the change callbacks triggered here return
            // early without invalidating rendering.
            this.SetCurrentValue(AmbientColorProperty, m_ambientColor.ToWpfColor());
            this.SetCurrentValue(EmissiveColorProperty, m_emissiveColor.ToWpfColor());
            this.SetCurrentValue(SpecularColorProperty, m_specularColor.ToWpfColor());
            this.SetCurrentValue(SpecularPowerProperty, m_power);
        }
        #endregion Create

        /// <summary>
        /// Updates the cached color and the material together so the two stay equal. The change
        /// callback compares against the cached copy.
        /// </summary>
        private void SetAmbientColor(ColorRD value)
        {
            m_ambientColor = value;
            material.m_ambientColor = m_ambientColor;
        }

        private void SetEmissiveColor(ColorRD value)
        {
            m_emissiveColor = value;
            material.m_emissiveColor = m_emissiveColor;
        }

        private void SetSpecularColor(ColorRD value)
        {
            m_specularColor = value;
            material.m_specularColor = m_specularColor;
        }

        /// <summary>
        /// Serialization does not store the material struct, so it is rebuilt here from the
        /// restored cached colors and power.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Diffuse is not cached in a field, so it is restored to the same fixed white used by
            // Create.
            material.m_diffuseColor = ColorRD.White;

            material.m_ambientColor = m_ambientColor;
            material.m_emissiveColor = m_emissiveColor;
            material.m_specularColor = m_specularColor;
            material.m_fSpecularPower = (float)m_power;
        }

        /// <summary>
        /// Returns empty text instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="AmbientColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AmbientColorProperty =
            DependencyProperty.Register(
            "AmbientColor",
            typeof(Color),
            typeof(MaterialPie3D),
            new PropertyMetadata(
                Colors.LightGray,
                (sender, e) =>
                {
                    // The new WPF Color is converted to ColorRD before comparing, so a value equal
                    // to the cached one ends here without a rendering invalidation. For example,
                    // setting AmbientColor to Black right after construction does nothing.
                    MaterialPie3D material = (MaterialPie3D)sender;
                    ColorRD color = ((Color)e.NewValue).ToColorRD();
                    if (material.m_ambientColor == color)
                        return;
                    material.SetAmbientColor(color);
                    material.FireInvalidateRendering();
                }
            )
        );

        /// <summary>
        /// Gets or sets ambient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets ambient color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color AmbientColor
        {
            get
            {
                return (Color)GetValue(MaterialPie3D.AmbientColorProperty);
            }
            set
            {
                SetValue(MaterialPie3D.AmbientColorProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="EmissiveColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty EmissiveColorProperty =
            DependencyProperty.Register(
            "EmissiveColor",
            typeof(Color),
            typeof(MaterialPie3D),
            new PropertyMetadata(
                Colors.Black,
                (sender, e) =>
                {
                    // Same steps as the ambient callback, for the emissive color.
                    MaterialPie3D material = (MaterialPie3D)sender;
                    ColorRD color = ((Color)e.NewValue).ToColorRD();
                    if (material.m_emissiveColor == color)
                        return;
                    material.SetEmissiveColor(color);
                    material.FireInvalidateRendering();
                }
            )
        );

        /// <summary>
        /// Gets or sets emissive color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets emissive color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color EmissiveColor
        {
            get
            {
                return (Color)GetValue(MaterialPie3D.EmissiveColorProperty);
            }
            set
            {
                SetValue(MaterialPie3D.EmissiveColorProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SpecularColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SpecularColorProperty =
            DependencyProperty.Register(
            "SpecularColor",
            typeof(Color),
            typeof(MaterialPie3D),
            new PropertyMetadata(
                Colors.Gray,
                (sender, e) =>
                {
                    // Same steps as the ambient callback, for the specular color.
                    MaterialPie3D material = (MaterialPie3D)sender;
                    ColorRD color = ((Color)e.NewValue).ToColorRD();
                    if (material.m_specularColor == color)
                        return;
                    material.SetSpecularColor(color);
                    material.FireInvalidateRendering();
                }
            )
        );

        /// <summary>
        /// Gets or sets specular color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get
            {
                return (Color)GetValue(MaterialPie3D.SpecularColorProperty);
            }
            set
            {
                SetValue(MaterialPie3D.SpecularColorProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SpecularPower" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SpecularPowerProperty =
            DependencyProperty.Register(
            "SpecularPower",
            typeof(double),
            typeof(MaterialPie3D),
            new PropertyMetadata(
                5.0,
                (sender, e) =>
                {
                    // The value is compared exactly and stored without any range check, then
                    // narrowed to float for the material. For example, 5.0 right after
                    // construction returns early, while 20.0 updates both copies and invalidates
                    // rendering.
                    MaterialPie3D material = (MaterialPie3D)sender;
                    double value = (double)e.NewValue;
                    if (material.m_power == value)
                        return;
                    material.m_power = value;
                    material.material.m_fSpecularPower = (float)material.m_power;
                    material.FireInvalidateRendering();
                }
            )
        );

        /// <summary>
        /// Gets or sets specular power. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular power. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double SpecularPower
        {
            get
            {
                return (double)GetValue(MaterialPie3D.SpecularPowerProperty);
            }
            set
            {
                SetValue(MaterialPie3D.SpecularPowerProperty, value);
            }
        }
        #endregion Dependency Properties

        #region CloneProperties

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this fresh instance, whose constructor has already run
            // Create.
            return new MaterialPie3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            MaterialPie3D sourceMaterial = sourceFreezable as MaterialPie3D;
            // Takes the source's material, so the clone renders with the source's lighting values.
            // The cached color and power fields are not assigned here.
            this.material = sourceMaterial.material;
        }
        
        #endregion
    }
}
