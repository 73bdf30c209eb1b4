namespace Arction.Wpf.ChartingMVVM.Annotations
{
  using System;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using System.Windows;
  using System.Windows.Media;

  using Arction.RenderingDefinitions;
  using Arction.Wpf.ChartingMVVM.TypeConverters;
  using Arction.Wpf.Windows;
  using Arction.Wpf.ChartingMVVM;

  /// <summary>
  /// Annotation text style.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Annotation text style.")]
  public class AnnotationTextStyle : ChartNode
  {
    // DEPENDENCY PROPERTIES
    /// <summary>
    /// Identifies the Visible dependency property.
    /// </summary>
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
      typeof(bool),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(true, OnVisibleChanged));

    /// <summary>
    /// Identifies the FontProperty property.
    /// </summary>
    public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font",
      typeof(WpfFont),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(null, OnFontChanged));

    /// <summary>
    /// Identifies the VerticalAlign dependency property.
    /// </summary>
    public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign",
      typeof(AlignmentVertical),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignChanged));

    /// <summary>
    /// Identifies the HorizAlign dependency property.
    /// </summary>
    public static readonly DependencyProperty HorizAlignProperty = DependencyProperty.Register("HorizAlign",
      typeof(AlignmentHorizontal),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(AlignmentHorizontal.Center, OnHorizAlignChanged));

    /// <summary>
    /// Identifies the ColorProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
      typeof(Color),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(Colors.Black, OnColorChanged));

    /// <summary>
    /// Identifies the ShadowProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow",
      typeof(TextShadow),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(null, OnShadowChanged));

    /// <summary>
    /// Identifies the MultiLineTextHorizontalAlignProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty MultiLineTextHorizontalAlignProperty = DependencyProperty.Register("MultiLineTextHorizontalAlign",
      typeof(AlignmentHorizontal),
      typeof(AnnotationTextStyle),
      new PropertyMetadata(AlignmentHorizontal.Left, OnMultiLineTextHorizontalAlignChanged));




    // PUBLIC PROPERTIES

    /// <summary>
    /// Gets or sets text visibility. This is a dependency property.
    /// </summary>
    [DefaultValue(true)]
    [Description("Gets or sets text visibility. This is a dependency property.")]
    public bool Visible
    {
      get
      {
        return (bool)GetValue(VisibleProperty);
      }
      set
      {
        SetValue(VisibleProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets title font. This is a dependency property.
    /// </summary>
    [Description("Gets or sets title font. This is a dependency property.")]
    public WpfFont Font
    {
      get
      {
        return (WpfFont)GetValue(FontProperty);
      }
      set
      {
        SetValue(FontProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets vertical alignment. This is a dependency property.
    /// </summary>
    [DefaultValue(AlignmentVertical.Center)]
    [Description("Gets or sets vertical alignment. This is a dependency property.")]
    public AlignmentVertical VerticalAlign
    {
      get
      {
        return (AlignmentVertical)GetValue(VerticalAlignProperty);
      }
      set
      {
        SetValue(VerticalAlignProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets horizontal alignment. This is a dependency property.
    /// </summary>
    [DefaultValue(AlignmentHorizontal.Center)]
    [Description("Gets or sets horizontal alignment. This is a dependency property.")]
    public AlignmentHorizontal HorizAlign
    {
      get
      {
        return (AlignmentHorizontal)GetValue(HorizAlignProperty);
      }
      set
      {
        SetValue(HorizAlignProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets color. This is a dependency property.
    /// </summary>
    [DefaultValue(typeof(Color), "Black")]
    [Description("Gets or sets color. This is a dependency property.")]
    public Color Color
    {
      get
      {
        return (Color)GetValue(ColorProperty);
      }
      set
      {
        SetValue(ColorProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets shadow below the text.  This is a dependency property.
    /// </summary>
    [Description("Gets or sets shadow below the text.  This is a dependency property.")]
    public TextShadow Shadow
    {
      get
      {
        return (TextShadow)GetValue(ShadowProperty);
      }
      set
      {
        SetValue(ShadowProperty, value);
      }
    }

    /// <summary>
    /// Multi-line text horizontal alignment.
    /// </summary>
    [DefaultValue(AlignmentHorizontal.Left)]
    [Description("Multi-line text horizontal alignment.")]
    public AlignmentHorizontal MultiLineTextHorizontalAlign
    {
      get
      {
        return (AlignmentHorizontal)GetValue(MultiLineTextHorizontalAlignProperty);
      }
      set
      {
        SetValue(MultiLineTextHorizontalAlignProperty, value);
      }
    }


    // DATA
    internal bool m_bVisible = true;

    /// <summary>Text font.</summary>
    internal WpfFont m_ifontRef = null;
    /// <summary>
    /// Font setter
    /// </summary>
    internal WpfFont WpfFont
    {
      get
      {
        return m_ifontRef;
      }
      set
      {
        m_ifontRef = value;
        if (m_ifontRef != null)
        {
          m_ifontRef.SetChartProp(this);
        }//if
      }
    }

    internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
    internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;

    /// <summary>Text color</summary>
    internal Color m_colorUI;

    /// <summary>Text shadow.</summary>
    internal TextShadow m_shadow = null;

    /// <summary>Text font alignment inside multi-line text.</summary>
    internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;

    [NonSerialized]
    internal SharedFont m_ifont = null;
    [NonSerialized]
    internal ColorRD m_color;
    [NonSerialized]
    internal eFontType m_fontType = eFontType.FontImmutable;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public AnnotationTextStyle()
      : this(null)
    {
    }//constructor

    /// <summary>
    /// Constructor with owner parameter.
    /// </summary>
    /// <param name="owner"></param>
    public AnnotationTextStyle(AnnotationBase owner)
      : this(owner, eFontType.FontImmutable)
    {
    }//constructor

    /// <summary>
    /// Constructor with font type parameter.
    /// </summary>
    internal AnnotationTextStyle(AnnotationBase owner, eFontType fontType)
      : base(owner)
    {
      m_fontType = fontType;
      Init();
    }

    private void Init()
    {
      InitFont();
      InitShadow();
      SetColor(ExtensionsClass.ColorRDToWindowsColor(ColorRD.Black));
      SetCurrentValue(ColorProperty, m_colorUI);
    }//meth

    #region DISPOSE

    ///<summary>
    /// Releases the resources used by an instance of the <see cref="AnnotationTextStyle"/>  class.
    ///</summary>
    ///<param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (WpfFont != null)
        {
          WpfFont.Dispose();
        }//if
        if (m_shadow != null)
        {
          m_shadow.Dispose();
        }//if
      }//if
      // Assigning through the property with null skips SetChartProp, because the setter checks for
      // null.
      WpfFont = null;
      m_ifont = null;
      m_shadow = null;
      base.Dispose(disposing);
    }//meth

    #endregion

    void InitFont()
    {
      // Builds the shared font for the configured font type; the public font wraps this internal
      // reference.
      m_ifont = FontTypeExtensions.GetNewFontOfThisTypeRD(m_fontType);


      if (WpfFont != null)
      {
        WpfFont.Dispose();
      }//if
      // The setter also binds the new font to this style through SetChartProp.
      WpfFont = m_ifont.WpfFontFromInternalRef(this);
      // Setting the property here fires OnFontChanged, which returns early because the field
      // already holds the same instance.
      SetCurrentValue(FontProperty, WpfFont);
    }

    void InitShadow()
    {
      if (m_shadow != null)
      {
        m_shadow.Dispose();
      }//if

      m_shadow = new TextShadow(this);
      SetCurrentValue(ShadowProperty, m_shadow);
    }

    void SetColor(Color color)
    {
      m_colorUI = color;
      m_color = m_colorUI.WindowsColorToColorRD();
    }//meth

    void SetFont(SharedFont font)
    {
      m_ifont = font;
      // The current public font is disposed even when the new shared font is not null, and it is
      // not replaced in that case.
      if (WpfFont != null)
      {
        WpfFont.Dispose();
      }//if
      if (m_ifont == null)
      {
        InitFont();
      }//if
    }

    void SetShadow(TextShadow shadow)
    {
      // Only a different instance causes the old shadow to be disposed; a null shadow is replaced
      // by a new default one.
      if ((m_shadow != null) && (m_shadow != shadow))
      {
        m_shadow.Dispose();
      }//if

      m_shadow = shadow;

      if (m_shadow != null)
      {
        m_shadow.SetChartProp(this);
      }
      else
      {
        InitShadow();
      }//else
    }

    #region DEPENDENCY_PROPERTIES

    static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      bool newValue = (bool)e.NewValue;
      if (wrapper.m_bVisible == newValue)
      {
        return;
      }//if

      wrapper.m_bVisible = newValue;
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnFontChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      WpfFont newValue = (WpfFont)e.NewValue;

      // A font that is not yet bound to its internal object gets bound to this style before it is
      // compared or replaced.
      if ((wrapper.WpfFont != null) && (wrapper.WpfFont.m_InternalFontObject == null))
      {
        // initialize the WpfFont to the existing default 
        wrapper.WpfFont.SetChartProp(wrapper);
      }//if

      // Returns early only when a non-null font is set again. A null value goes on below, where
      // it is replaced by a new default font.
      if ((wrapper.WpfFont == newValue) && (newValue != null))
      {
        return;
      }//if

      if (newValue != null)
      {
        newValue.SetChartProp(wrapper);
      }//if

      wrapper.WpfFont = newValue;
      if (newValue == null)
      {
        wrapper.InitFont();
      }
      else
      {
        wrapper.m_ifont = wrapper.WpfFont.GetInternalFontObject();
      }//else
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      AlignmentVertical newValue = (AlignmentVertical)e.NewValue;

      if (wrapper.m_enumVertAlign == newValue)
      {
        return;
      }//if

      wrapper.m_enumVertAlign = newValue;
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnHorizAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      AlignmentHorizontal newValue = (AlignmentHorizontal)e.NewValue;
      if (wrapper.m_enumHorizAlign == newValue)
      {
        return;
      }//if

      wrapper.m_enumHorizAlign = newValue;
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      Color newValue = (Color)e.NewValue;
      // Setting the same colour again is skipped, so the converted rendering colour is not
      // recomputed.
      if (wrapper.m_colorUI == newValue)
      {
        return;
      }//if

      wrapper.SetColor(newValue);
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnShadowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      TextShadow newValue = (TextShadow)e.NewValue;
      if (wrapper.m_shadow == newValue)
      {
        return;
      }//if

      wrapper.SetShadow(newValue);
      wrapper.PropertyChanged(0, null);
    }//meth

    static void OnMultiLineTextHorizontalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AnnotationTextStyle wrapper = (AnnotationTextStyle)sender;
      AlignmentHorizontal newValue = (AlignmentHorizontal)e.NewValue;
      if (wrapper.m_textAlignmentMultiLine == newValue)
      {
        return;
      }//if

      wrapper.m_textAlignmentMultiLine = newValue;
      wrapper.PropertyChanged(0, null);
    }//meth

    #endregion DEPENDENCY_PROPERTIES

    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      this.m_color = this.m_colorUI.WindowsColorToColorRD();
      // This assumes the font was serialized; a null font would fail here.
      m_ifont = WpfFont.GetInternalFontObject();
    }//meth

    internal override bool SetChartProp(IChartNodeInt chart)
    {
      bool boolDirty = base.SetChartProp(chart);

      if (m_shadow != null)
      {
        // A shadow that is not null is rebound on every chart assignment, so it reports its
        // changes to this style.
        boolDirty |= m_shadow.SetChartProp(this);
      }//if

      return boolDirty;
    }

    /// <summary>
    /// Return string.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "";
    }//meth

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning starts from a default style, which already has its own font and shadow
      // from Init.
      return new AnnotationTextStyle();
    }//meth

  }//class
}//namespace
