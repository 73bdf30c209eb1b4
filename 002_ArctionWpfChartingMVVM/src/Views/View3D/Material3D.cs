/*
 * Describes the surface material of 3D chart objects: ambient, diffuse, emissive and specular
 * colors plus a specular power. The values are exposed as dependency properties and stored twice,
 * as WPF values and inside a rendering-engine Material. Change callbacks convert the new value,
 * compare it with the mirror, apply it to both stores and raise a data change. The internal Set
 * methods write both stores before calling SetCurrentValue, so the callback normally finds the
 * value already applied and raises no change. The Material is not serialized and is rebuilt from
 * the WPF mirrors in OnDeserialized.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Arction.Wpf.ChartingMVVM.ChartingEngines;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Material for 3D objects.")]
  public class Material3D : ChartNode
  {
    /// <summary>
    /// Excluded from serialization; OnDeserialized reconstructs it from the WPF fields below.
    /// </summary>
    [NonSerialized]
    internal RenderingEngine.RenderingEngineBase.Material m_material;
    /// <summary>
    /// These WPF mirrors are serialized and also drive the equality checks in the change callbacks.
    /// </summary>
    internal Color m_ambientColorUI;
    internal Color m_diffuseColorUI;
    internal Color m_emissiveColorUI;
    internal Color m_specularColorUI;
    internal double m_dSpecularPowerUI;

    public Material3D(IChartNode owner)
      : base(owner)
    {
      Initialize();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public Material3D()
    {
      Initialize();
    }

    /// <summary>
    /// Sets the engine material defaults and derives the WPF mirrors from them, for example a
    /// specular power of 5 becomes 5.0. The dependency properties are not pushed here, so they
    /// report their registered metadata defaults until set.
    /// </summary>
    private void Initialize()
    {
      m_material.m_ambientColor = ColorRD.Black;
      m_ambientColorUI = m_material.m_ambientColor.ToColor();

      m_material.m_diffuseColor = ColorRD.LightGray;
      m_diffuseColorUI = m_material.m_diffuseColor.ToColor();

      m_material.m_emissiveColor = ColorRD.Black;
      m_emissiveColorUI = m_material.m_emissiveColor.ToColor();

      m_material.m_specularColor = ColorRD.Gray;
      m_specularColorUI = m_material.m_specularColor.ToColor();

      m_material.m_fSpecularPower = 5;
      m_dSpecularPowerUI = m_material.m_fSpecularPower;
    }

    /// <summary>
    /// These private helpers update the WPF mirror and then the material field from it; they
    /// neither touch the dependency property nor raise a change, since the callbacks do that.
    /// </summary>
    private void ApplyAmbientColor(Color info)
    {
      m_ambientColorUI = info;
      m_material.m_ambientColor = m_ambientColorUI.ToColorRD();
    }
    private void ApplyDiffuseColor(Color info)
    {
      m_diffuseColorUI = info;
      m_material.m_diffuseColor = m_diffuseColorUI.ToColorRD();
    }
    private void ApplyEmissiveColor(Color info)
    {
      m_emissiveColorUI = info;
      m_material.m_emissiveColor = m_emissiveColorUI.ToColorRD();
    }
    //specular
    private void ApplySpecularColor(Color info)
    {
      m_specularColorUI = info;
      m_material.m_specularColor = m_specularColorUI.ToColorRD();
    }

    /// <summary>
    /// Gets or sets ambient color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets ambient color. This is a dependency property.")]
    [DefaultValue(typeof(Color), "LightGray")]
    public Color AmbientColor
    {
      get { return (Color)GetValue(AmbientColorProperty); }
      set { SetValue(AmbientColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets material main color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets material main color. This is a dependency property.")]
    [DefaultValue(typeof(Color), "LightGray")]
    public Color DiffuseColor
    {
      get { return (Color)GetValue(DiffuseColorProperty); }
      set { SetValue(DiffuseColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets emissive color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets emissive color. This is a dependency property.")]
    [DefaultValue(typeof(Color), "Black")]
    public Color EmissiveColor
    {
      get { return (Color)GetValue(EmissiveColorProperty); }
      set { SetValue(EmissiveColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets specular color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets specular color. This is a dependency property.")]
    [DefaultValue(typeof(Color), "Gray")]
    public Color SpecularColor
    {
      get { return (Color)GetValue(SpecularColorProperty); }
      set { SetValue(SpecularColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets specular power. This is a dependency property.
    /// </summary>
    [Description("Gets or sets specular power. This is a dependency property.")]
    [DefaultValue(typeof(double), "5")]
    public double SpecularPower
    {
      get { return (double)GetValue(SpecularPowerProperty); }
      set { SetValue(SpecularPowerProperty, value); }
    }

    #region Dependency properties

    public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register(
        "AmbientColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.LightGray, OnEmissiveColorPropertyChanged));
    /// <summary>
    /// The handler registered for AmbientColorProperty updates the ambient fields. The new color is
    /// round-tripped through ColorRD before the comparison and the store, so the mirror holds the
    /// color as converted for rendering.
    /// </summary>
    internal static void OnEmissiveColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Material3D)d;
      ColorRD colorValue = ((Color)e.NewValue).ToColorRD();
      if (owner.m_ambientColorUI == colorValue.ToColor())
        return;

      owner.ApplyAmbientColor(colorValue.ToColor());
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register(
        "DiffuseColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.LightGray, OnDiffuseColorPropertyChanged));
    internal static void OnDiffuseColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Material3D)d;
      ColorRD colorValue = ((Color)e.NewValue).ToColorRD();
      if (owner.m_diffuseColorUI == colorValue.ToColor())
        return;

      owner.ApplyDiffuseColor(colorValue.ToColor());
      owner.RaiseDataChanged();
    }

    /// <summary>
    /// The callback attached to EmissiveColorProperty updates the emissive mirror and material
    /// fields.
    /// </summary>
    public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register(
        "EmissiveColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.Black, OnAmbientColorPropertyChanged));
    internal static void OnAmbientColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Material3D)d;
      ColorRD colorValue = ((Color)e.NewValue).ToColorRD();
      if (owner.m_emissiveColorUI == colorValue.ToColor())
        return;

      owner.ApplyEmissiveColor(colorValue.ToColor());
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register(
        "SpecularColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.Gray, OnSpecularColorPropertyChanged));
    internal static void OnSpecularColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Material3D)d;
      ColorRD colorValue = ((Color)e.NewValue).ToColorRD();
      if (owner.m_specularColorUI == colorValue.ToColor())
        return;

      owner.ApplySpecularColor(colorValue.ToColor());
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register(
        "SpecularPower", typeof(double), typeof(Material3D), new PropertyMetadata(5d, OnSpecularPowerPropertyChanged));
    /// <summary>
    /// The power is kept as a double for WPF and narrowed to float for the material; for example,
    /// 5.0 becomes 5f. No range limit is applied.
    /// </summary>
    internal static void OnSpecularPowerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Material3D)d;
      double value = (double)e.NewValue;
      if (owner.m_dSpecularPowerUI == value)
        return;

      owner.m_dSpecularPowerUI = value;
      owner.m_material.m_fSpecularPower = (float)owner.m_dSpecularPowerUI;
      owner.RaiseDataChanged();
    }

    #endregion

    /// <summary>
    /// Both stores are written before SetCurrentValue, so OnSpecularPowerPropertyChanged sees an
    /// equal mirror and returns without RaiseDataChanged.
    /// </summary>
    internal void SetSpecularPower(double value)
    {
      m_dSpecularPowerUI = value;
      m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;
      this.SetCurrentValue(SpecularPowerProperty, m_dSpecularPowerUI);
    }
    /// <summary>
    /// The mirror is assigned before SetCurrentValue, so the ambient callback returns early
    /// whenever the ColorRD round trip reproduces the same color.
    /// </summary>
    internal void SetAmbientColor(Color color)
    {
      m_ambientColorUI = color;
      this.SetCurrentValue(AmbientColorProperty, m_ambientColorUI);
      m_material.m_ambientColor = color.ToColorRD();
    }

    internal void SetDiffuseColor(Color color)
    {
      m_diffuseColorUI = color;
      this.SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
      m_material.m_diffuseColor = color.ToColorRD();
    }
    internal void SetSpecularColor(Color color)
    {
      m_specularColorUI = color;
      this.SetCurrentValue(SpecularColorProperty, m_specularColorUI);
      m_material.m_specularColor = color.ToColorRD();
    }

    protected override Freezable CreateInstanceCore()
    {
      return new Material3D();
    }

    /// <summary>
    /// Copies the engine material, which is not a dependency property and so is not carried over by
    /// the base clone. The source is cast with as and used without a null check.
    /// </summary>
    protected override void ClonePrivates(Freezable sourceFreezable)
    {
      base.ClonePrivates(sourceFreezable);

      var src = sourceFreezable as Material3D;
      m_material = src.m_material;
    }

    /// <summary>
    /// A new Material is filled from the serialized WPF mirrors, with the power narrowed to float,
    /// and is then assigned to the field.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      RenderingEngine.RenderingEngineBase.Material material = new RenderingEngine.RenderingEngineBase.Material();
      material.m_ambientColor = m_ambientColorUI.ToColorRD();
      material.m_diffuseColor = m_diffuseColorUI.ToColorRD();
      material.m_emissiveColor = m_emissiveColorUI.ToColorRD();
      material.m_specularColor = m_specularColorUI.ToColorRD();
      material.m_fSpecularPower = (float)m_dSpecularPowerUI;
      this.m_material = material;
    }

    public override string ToString()
    {
      return "";
    }
  }
}
