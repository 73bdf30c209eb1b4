/*
 * Represents one light of a 3D chart view as a chart node whose public settings are WPF dependency
 * properties mirrored into plain internal fields. Each change callback compares the new value with
 * its mirror field and returns early if they are equal; otherwise it updates the field and calls
 * RaiseDataChanged. Colors are kept twice: as a WPF Color, which is serialized, and as a ColorRD,
 * which is not serialized and is rebuilt from the Color after deserialization. Target and Location
 * are PointDoubleXYZ children owned by the light; replacing one disposes the old instance and
 * attaches the new one, and a null value is replaced by a fresh default point.
 */
using System;
using System.ComponentModel;

using System.ComponentModel.Composition;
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
  [Description("Light in 3D.")]
  public class Light3D : ChartNode
  {
    /// <summary>
    /// The plain fields below mirror dependency property values so internal code can read them
    /// without GetValue; the change callbacks keep them in step and use them for the equality
    /// checks that suppress redundant notifications.
    /// </summary>
    internal bool m_bEnabled = true;
    internal LightType m_type = LightType.PointOfLight;
    /// <summary>
    /// The rendering colors are excluded from serialization and recomputed in OnDeserialized from
    /// the WPF color mirrors below.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_ambientColor = ColorRD.Black;
    [NonSerialized]
    internal ColorRD m_diffuseColor = ColorRD.White;
    [NonSerialized]
    internal ColorRD m_specularColor = ColorRD.White;
    /// <summary>
    /// These WPF colors are serialized and are the source OnDeserialized uses to rebuild the
    /// rendering colors.
    /// </summary>
    internal Color m_ambientColorUI;
    internal Color m_diffuseColorUI;
    internal Color m_specularColorUI;
    internal double m_dSpotlightConeAngle = 45;
    internal double m_dSpotlightDistribution = 50;

    internal PointDoubleXYZ m_target;
    internal PointDoubleXYZ m_location;
    internal bool m_bLocationFromCamera = true;
    /// <summary>
    /// These defaults match the registered defaults of the three attenuation properties (0.5, 0.1,
    /// 0.05), and the coerce callback keeps each one in 0..1.
    /// </summary>
    internal double m_dAttn0 = 0.5;
    internal double m_dAttn1 = 0.1;
    internal double m_dAttn2 = 0.05;

    /// <summary>
    /// Set by the constructors to record which construction path made the instance; ClonePrivates
    /// copies both flags to clones.
    /// </summary>
    internal bool m_bIsCreatedByContructor;
    internal bool m_bIsCreatedByUserCode;

    /// <summary>
    /// Used by CreateInstanceCore for Freezable cloning, so clones first get m_bIsCreatedByUserCode
    /// = true before ClonePrivates overwrites it from the source.
    /// </summary>
    public Light3D()
      : this((IChartNode)null) { }

    public Light3D(IChartNode owner)
      : base(owner)
    {
      m_bIsCreatedByUserCode = true;
      Initialize();
    }

    /// <summary>
    /// Unlike the public constructors, this one leaves m_bIsCreatedByUserCode false.
    /// </summary>
    internal Light3D(IChartNode owner, bool bIsCreatedByContructor)
      : base(owner)
    {
      m_bIsCreatedByContructor = bIsCreatedByContructor;
      Initialize();
    }

    /// <summary>
    /// Each mirror is assigned before its SetCurrentValue call, so the change callback sees an
    /// equal value and returns without RaiseDataChanged. Example: the DiffuseColor metadata default
    /// is LightGray, but m_diffuseColorUI is already White when SetCurrentValue pushes White, so
    /// OnDiffuseColorPropertyChanged exits at its equality check.
    /// </summary>
    private void Initialize()
    {
      InitializeObjectTarget();
      InitializeObjectLocation();

      m_ambientColorUI = m_ambientColor.ToColor();
      m_diffuseColorUI = m_diffuseColor.ToColor();
      m_specularColorUI = m_specularColor.ToColor();

      // SetCurrentValue changes the effective value without replacing a binding or local value set
      // on the property.
      this.SetCurrentValue(AmbientColorProperty, m_ambientColorUI);
      this.SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
      this.SetCurrentValue(SpecularColorProperty, m_specularColorUI);
    }

    /// <summary>
    /// Owned points are disposed only on the disposing path, but the references are cleared on both
    /// paths.
    /// </summary>
    protected override void Dispose(bool disposing)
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
    /// Gets or sets if the light is switched on. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if the light is switched on. This is a dependency property.")]
    [DefaultValue(true)]
    public bool Enabled
    {
      get { return (bool)GetValue(EnabledProperty); }
      set { SetValue(EnabledProperty, value); }
    }

    /// <summary>
    /// Gets or sets palette coloring type. This is a dependency property.
    /// </summary>
    [Description("Gets or sets palette coloring type. This is a dependency property.")]
    [DefaultValue(LightType.PointOfLight)]
    public LightType Type
    {
      get { return (LightType)GetValue(TypeProperty); }
      set { SetValue(TypeProperty, value); }
    }

    /// <summary>
    /// Gets or sets ambient color of the light. This is a dependency property.
    /// </summary>
    [Description("Gets or sets ambient color of the light. This is a dependency property.")]
    [DefaultValue(typeof(Color), "Black")]
    public Color AmbientColor
    {
      get { return (Color)GetValue(AmbientColorProperty); }
      set { SetValue(AmbientColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets diffuse color of the light. This is a dependency property.
    /// </summary>
    [Description("Gets or sets diffuse color of the light. This is a dependency property.")]
    [DefaultValue(typeof(Color), "LightGray")]
    public Color DiffuseColor
    {
      get { return (Color)GetValue(DiffuseColorProperty); }
      set { SetValue(DiffuseColorProperty, value); }
    }

    /// <summary>
    /// Gets or sets specular color of the light. This is a dependency property.
    /// </summary>
    [Description("Gets or sets specular color of the light. This is a dependency property.")]
    [DefaultValue(typeof(Color), "Gray")]
    public Color SpecularColor
    {
      get { return (Color)GetValue(SpecularColorProperty); }
      set { SetValue(SpecularColorProperty, value); }
    }
    /// <summary>
    /// Target coordinates. Applies to Directional light and Spotlight types.
    /// </summary>
    [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
    public PointDoubleXYZ Target
    {
      get { return (PointDoubleXYZ)GetValue(TargetProperty); }
      set { SetValue(TargetProperty, value); }
    }

    /// <summary>
    /// Creates the default target at the origin with this light as owner. SetCurrentValue calls
    /// OnTargetPropertyChanged with the same instance, which returns early on reference equality.
    /// </summary>
    private void InitializeObjectTarget()
    {
      if (m_target != null) m_target.Dispose();

      m_target = new PointDoubleXYZ(this, 0f, 0f, 0f);
      this.SetCurrentValue(TargetProperty, m_target);
    }

    /// <summary>
    /// Disposes the previous target unless the same instance is passed again. A point with any NaN
    /// coordinate raises ArgumentException. A non-null point is reattached to this light, and null
    /// is replaced by a fresh origin point.
    /// </summary>
    private void SetObjectTarget(PointDoubleXYZ pt)
    {
      if (m_target != null && m_target != pt) m_target.Dispose();
      m_target = pt;

      if (pt != null && (double.IsNaN(pt.X) || double.IsNaN(pt.Y) || double.IsNaN(pt.Z)))
      {
        throw new ArgumentException("X,Y,Z cannot be NaN");
      }

      // Trace for setting Target to null: OnTargetPropertyChanged calls this method, the old point
      // is disposed, and InitializeObjectTarget stores a new (0, 0, 0) point and pushes it back.
      // The nested callback returns early, and the outer callback then raises the change once.
      if (m_target != null) m_target.SetOwner(this);
      else InitializeObjectTarget();
    }

    /// <summary>
    /// Light location.
    /// </summary>
    [Description("Light location.")]
    public PointDoubleXYZ Location
    {
      get { return (PointDoubleXYZ)GetValue(LocationProperty); }
      set { SetValue(LocationProperty, value); }
    }

    /// <summary>
    /// The default location is (-30, 50, -100), owned by this light.
    /// </summary>
    private void InitializeObjectLocation()
    {
      if (m_location != null) m_location.Dispose();

      m_location = new PointDoubleXYZ(this, -30f, 50f, -100f);
      this.SetCurrentValue(LocationProperty, m_location);
    }

    /// <summary>
    /// Follows the same dispose, attach or fallback steps as SetObjectTarget, without the
    /// coordinate validation.
    /// </summary>
    private void SetObjectLocation(PointDoubleXYZ pt)
    {
      if (m_location != null && m_location != pt) m_location.Dispose();
      m_location = pt;

      if (m_location != null) m_location.SetOwner(this);
      else InitializeObjectLocation();
    }

    /// <summary>
    /// Use the view camera location as the location of the light.
    /// </summary>
    [Description("Use the view camera location as the location of the light.")]
    [DefaultValue(true)]
    public bool LocationFromCamera
    {
      get { return (bool)GetValue(LocationFromCameraProperty); }
      set { SetValue(LocationFromCameraProperty, value); }
    }

    /// <summary>
    /// Lighting attenuation, constant.
    /// </summary>
    [Description("Lighting attenuation, constant.")]
    [DefaultValue(typeof(double), "0.5")]
    public double AttenuationConstant
    {
      get { return (double)GetValue(AttenuationConstantProperty); }
      set { SetValue(AttenuationConstantProperty, value); }
    }
    /// <summary>
    /// Lighting attenuation, linear factor.
    /// </summary>
    [Description("Lighting attenuation, linear factor.")]
    [DefaultValue(typeof(double), "0.1")]
    public double AttenuationLinear
    {
      get { return (double)GetValue(AttenuationLinearProperty); }
      set { SetValue(AttenuationLinearProperty, value); }
    }
    /// <summary>
    /// Lighting attenuation, quadratic factor.
    /// </summary>
    [Description("Lighting attenuation, quadratic factor.")]
    [DefaultValue(typeof(double), "0.05")]
    public double AttenuationQuadratic
    {
      get { return (double)GetValue(AttenuationQuadraticProperty); }
      set { SetValue(AttenuationQuadraticProperty, value); }
    }

    #region Dependency properties
    public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
            "Enabled", typeof(bool), typeof(Light3D), new PropertyMetadata(true, OnEnabledPropertyChanged));
    internal static void OnEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      bool value = (bool)e.NewValue;
      // Returning on an unchanged value prevents a second RaiseDataChanged when the property is
      // set to the value the field already holds.
      if (owner.m_bEnabled == value) return;
      owner.m_bEnabled = value;

      owner.RaiseDataChanged(0);
    }

    public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
        "Type", typeof(LightType), typeof(Light3D), new PropertyMetadata(LightType.PointOfLight, OnTypePropertyChanged));
    internal static void OnTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      var value = (LightType)e.NewValue;
      if (owner.m_type == value) return;
      owner.m_type = value;
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register(
        "AmbientColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.Black, OnAmbientColorPropertyChanged));
    internal static void OnAmbientColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      Color colorValue = (Color)e.NewValue;
      // The incoming color is compared with the WPF mirror. The helper receives both mirrors by
      // reference, together with the new color.
      if (owner.m_ambientColorUI == colorValue)
        return;

      ChartTools.ColorToColorRD(ref owner.m_ambientColorUI, colorValue, ref owner.m_ambientColor);
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register(
        "DiffuseColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.LightGray, OnDiffuseColorPropertyChanged));
    internal static void OnDiffuseColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      Color colorValue = (Color)e.NewValue;
      if (owner.m_diffuseColorUI == colorValue)
        return;

      ChartTools.ColorToColorRD(ref owner.m_diffuseColorUI, colorValue, ref owner.m_diffuseColor);
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register(
        "SpecularColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.Gray, OnSpecularColorPropertyChanged));
    internal static void OnSpecularColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      Color colorValue = (Color)e.NewValue;
      if (owner.m_specularColorUI == colorValue)
        return;

      ChartTools.ColorToColorRD(ref owner.m_specularColorUI, colorValue, ref owner.m_specularColor);
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
        "Target", typeof(PointDoubleXYZ), typeof(Light3D), new PropertyMetadata(null, OnTargetPropertyChanged));
    internal static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      PointDoubleXYZ v = (PointDoubleXYZ)e.NewValue;
      // This is a reference comparison, so reassigning the same point instance does nothing, even
      // if its coordinates have changed since.
      if (owner.m_target == v) return;

      owner.SetObjectTarget(v);
      owner.RaiseDataChanged();
    }
    

    public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
        "Location", typeof(PointDoubleXYZ), typeof(Light3D), new PropertyMetadata(null, OnLocationPropertyChanged));
    internal static void OnLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      PointDoubleXYZ v = (PointDoubleXYZ)e.NewValue;
      if (owner.m_location == v) return;

      owner.SetObjectLocation(v);
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty LocationFromCameraProperty = DependencyProperty.Register(
        "LocationFromCamera", typeof(bool), typeof(Light3D), new PropertyMetadata(true, OnLocationFromCameraChanged));
    internal static void OnLocationFromCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      bool v = (bool)e.NewValue;
      if (owner.m_bLocationFromCamera == v) return;
      owner.m_bLocationFromCamera = v;
      owner.RaiseDataChanged();
    }

    /// <summary>
    /// The three attenuation properties are registered with CoerceDoubleBetween0and1, so their
    /// change callbacks see clamped values.
    /// </summary>
    public static readonly DependencyProperty AttenuationConstantProperty = RegisterProperty<double, Light3D>("AttenuationConstant", 0.5, OnAttenuationConstantChanged, CoerceDoubleBetween0and1);
    internal static void OnAttenuationConstantChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      double v = (double)e.NewValue;
      if (owner.m_dAttn0 == v) return;
      owner.m_dAttn0 = v;
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty AttenuationLinearProperty = RegisterProperty<double, Light3D>("AttenuationLinear", 0.1, OnAttenuationLinearChanged, CoerceDoubleBetween0and1);
    internal static void OnAttenuationLinearChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      double v = (double)e.NewValue;
      if (owner.m_dAttn1 == v) return;
      owner.m_dAttn1 = v;
      owner.RaiseDataChanged();
    }

    public static readonly DependencyProperty AttenuationQuadraticProperty = RegisterProperty<double, Light3D>("AttenuationQuadratic", 0.05, OnAttenuationQuadraticChanged, CoerceDoubleBetween0and1);
    internal static void OnAttenuationQuadraticChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (Light3D)d;
      double v = (double)e.NewValue;
      if (owner.m_dAttn2 == v) return;
      owner.m_dAttn2 = v;
      owner.RaiseDataChanged();
    }

    /// <summary>
    /// Clamps to the closed range 0..1. For example, 1.5 becomes 1 and -0.2 becomes 0. NaN passes
    /// through unchanged because both comparisons are false for it.
    /// </summary>
    internal static object CoerceDoubleBetween0and1(DependencyObject d, object baseValue)
    {
      double v = (double)baseValue;
      if (v < 0f) v = 0f;
      else if (v > 1f) v = 1f;
      return v;
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Freezable cloning creates the blank instance through the public parameterless constructor.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new Light3D();
    }

    /// <summary>
    /// Copies the construction flags, which are not dependency properties and so are not carried
    /// over by the base clone. The source is cast with as and used without a null check, so it must
    /// be a Light3D.
    /// </summary>
    protected override void ClonePrivates(Freezable sourceFreezable)
    {
      base.ClonePrivates(sourceFreezable);

      var src = sourceFreezable as Light3D;
      m_bIsCreatedByContructor = src.m_bIsCreatedByContructor;
      m_bIsCreatedByUserCode = src.m_bIsCreatedByUserCode;
    }

    /// <summary>
    /// Rebuilds the non-serialized rendering colors from the serialized WPF colors, which keeps
    /// both representations consistent after loading.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      m_ambientColor = m_ambientColorUI.ToColorRD();
      m_diffuseColor = m_diffuseColorUI.ToColorRD();
      m_specularColor = m_specularColorUI.ToColorRD();
    }

    #endregion

    /// <summary>
    /// Propagates the owner change to the owned points. The result is true if the base call or
    /// either child call reports true.
    /// </summary>
    internal override bool SetOwner(IChartNodeInt owner)
    {
      bool result = base.SetOwner(owner);

      if (m_target != null) result |= m_target.SetOwner(this);
      if (m_location != null) result |= m_location.SetOwner(this);

      return result;
    }

    public override string ToString()
    {
      return "";
    }
  }

  /// <summary>
  /// Collection of Lights.
  /// </summary>
  public class Light3DCollection : ChildObjectCollection<Light3D>
  {
    public Light3DCollection()
    {
    }
  }
}
