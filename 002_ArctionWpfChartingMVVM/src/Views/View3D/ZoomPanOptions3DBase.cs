using System;
using System.ComponentModel;

using System.Windows;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
  /// <summary>
  /// Zoom, pan and rotation options for View3D
  /// </summary>
  [Serializable]
  [TypeConverter( typeof( GeneralTypeConverter ) )]
  [Description( "Zoom, pan and rotation options for View3D" )]
  public class ZoomPanOptions3DBase : ChartNode
  {
    // Parent view.
    [NonSerialized]
    internal View3DBase m_view3DOwner = null;

    /// <summary>
    /// Shared boxed default for ZoomPadding. It is both the registered default of
    /// ZoomPaddingProperty and the initial value of every instance's m_ppZoomPadding, so all
    /// instances start with 30 on each side.
    /// </summary>
    [NonSerialized]
    static System.Windows.Thickness s_zoomPaddingBoxed = new System.Windows.Thickness( 30 );
    #region Dependency properties

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZoomPanOptions3DBase()
      : this( null )
    {
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    public ZoomPanOptions3DBase( View3DBase owner )
      : base( owner )
    {
      // Keeps a typed reference to the owner so the options do not need a cast from Owner on every
      // use. A null owner is allowed and is what the parameterless constructor passes.
      this.m_view3DOwner = owner;
    }

    /// <summary>
    /// Releases resources.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Drops the view reference before base disposal so this node no longer keeps the view
      // reachable.
      this.m_view3DOwner = null;
      base.Dispose( disposing );
    }

    /// <summary>
    /// Runs when the node is moved to another owner. It keeps m_view3DOwner consistent with the
    /// base owner.
    /// </summary>
    internal override bool SetOwner( IChartNodeInt owner )
    {
      bool retVal = base.SetOwner( owner );
      // Owners that are not a View3DBase leave the typed reference null; the base result is still
      // returned unchanged.
      this.m_view3DOwner = owner as View3DBase;
      return retVal;
    }
    /// <summary>
    /// Gets or sets user interactive device primary button double click action. This is a dependency property.
    /// </summary>
    [Description( "User interactive device primary button double click action" )]
    [DefaultValue( DoubleClickAction3D.ZoomToDataAndLabelsArea ), ]
    public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
    {
      // Returns the cached field and not GetValue. The field is only updated by the change
      // callback, so it always matches the last effective value of the dependency property.
      get { return m_leftDoubleClickAction; }
      set { this.SetValue( DevicePrimaryButtonDoubleClickActionProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for DevicePrimaryButtonDoubleClickAction.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DevicePrimaryButtonDoubleClickActionProperty =
        DependencyProperty.Register( "DevicePrimaryButtonDoubleClickAction", typeof( DoubleClickAction3D ), typeof( ZoomPanOptions3DBase ), new PropertyMetadata( DoubleClickAction3D.ZoomToDataAndLabelsArea, DevicePrimaryButtonDoubleClickAction_Changed ) );
    internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;
    /// <summary>
    /// Mirrors the dependency property into m_leftDoubleClickAction so the getter and the input
    /// handling can read a plain field.
    /// </summary>
    internal static void DevicePrimaryButtonDoubleClickAction_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      zpo.m_leftDoubleClickAction = ( DoubleClickAction3D ) e.NewValue;

    }

    /// <summary>
    /// Gets or sets pan sensitivity. 1 = normal sensitivity. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets pan sensitivity. 1 = normal sensitivity. This is a dependency property." )]
    [DefaultValue( typeof( double ), "1" ), ]
    public double PanSensitivity
    {
      get { return ( double ) this.GetValue( PanSensitivityProperty ); }
      set { this.SetValue( PanSensitivityProperty, value ); }
    }
    /// <summary>
    /// The coerce callback clamps negative values to 0, so a sensitivity of 0 disables panning
    /// movement and no negative value can reach the field.
    /// </summary>
    public static readonly DependencyProperty PanSensitivityProperty = ChartNode.CreateDependencyProperty<double, ZoomPanOptions3DBase>( "PanSensitivity", 1, PanSensitivity_Changed, PanSensitivity_Coerce, null );
    internal double m_dPanSensitivity = 1;
    internal static void PanSensitivity_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      double value = ( double ) e.NewValue;
      zpo.m_dPanSensitivity = value;

    }
    /// <summary>
    /// Negative input becomes 0. For example -0.5 is stored as 0 and 2.5 stays 2.5.
    /// </summary>
    internal static object PanSensitivity_Coerce( DependencyObject sender, object value )
    {
      double temp = ( double ) value;
      if( temp < 0 ) temp = 0;
      return temp;
    }

    /// <summary>
    /// Gets or sets rotation sensitivity. 1 = normal sensitivity. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets rotation sensitivity. 1 = normal sensitivity. This is a dependency property." )]
    [DefaultValue( typeof( double ), "1" ), ]
    public double RotationSensitivity
    {
      get { return ( double ) this.GetValue( RotationSensitivityProperty ); }
      set { this.SetValue( RotationSensitivityProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for RotationSensitivity.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty RotationSensitivityProperty = ChartNode.CreateDependencyProperty<double, ZoomPanOptions3DBase>( "RotationSensitivity", 1, RotationSensitivity_Changed, RotationSensitivity_Coerce, null );
    internal double m_dRotationSensitivity = 1;
    internal static void RotationSensitivity_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      double value = ( double ) e.NewValue;
      zpo.m_dRotationSensitivity = value;

    }
    /// <summary>
    /// Same clamp as PanSensitivity: values below 0 become 0.
    /// </summary>
    internal static object RotationSensitivity_Coerce( DependencyObject sender, object value )
    {
      double temp = ( double ) value;
      if( temp < 0 ) temp = 0;
      return temp;
    }



    /// <summary>
    /// Gets or sets user interactive device wheel zoom factor. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets user interactive device wheel zoom factor. This is a dependency property." )]
    [DefaultValue( typeof( double ), "1.1" ), ]
    public double WheelZoomFactor
    {
      get { return ( double ) this.GetValue( WheelZoomFactorProperty ); }
      set { this.SetValue( WheelZoomFactorProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for WheelZoomFactor.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty WheelZoomFactorProperty = ChartNode.CreateDependencyProperty<double, ZoomPanOptions3DBase>( "WheelZoomFactor", 1.1, ZoomFactor_Changed, ZoomFactor_Coerce, null );
    internal double m_dZoomFactor = 1.1;
    internal static void ZoomFactor_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      double value = ( double ) e.NewValue;
      zpo.m_dZoomFactor = value;

    }
    /// <summary>
    /// Lower bound 0.001 keeps the factor positive, so a zoom step never multiplies by zero or by a
    /// negative number. For example 0 becomes 0.001 and 1.1 stays 1.1.
    /// </summary>
    internal static object ZoomFactor_Coerce( DependencyObject sender, object value )
    {
      double temp = ( double ) value;
      if( temp < 0.001 ) temp = 0.001;
      return temp;
    }
    /// <summary>
    /// Clamps to at least 1, so 0.5 becomes 1 and 3 stays 3. No property shown here registers it.
    /// </summary>
    internal static object MinimumOne_Coerce( DependencyObject sender, object value )
    {
      double temp = ( double ) value;
      if( temp < 1 ) temp = 1;
      return temp;
    }

    /// <summary>
    /// Gets or sets if allow zoom in / out with user interactive device wheel. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets if allow zoom in / out with user interactive device wheel. This is a dependency property." )]
    [DefaultValue( true ), ]
    public bool AllowWheelZoom
    {
      get { return ( bool ) this.GetValue( AllowWheelZoomProperty ); }
      set { this.SetValue( AllowWheelZoomProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for AllowWheelZoom.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty AllowWheelZoomProperty =
        DependencyProperty.Register( "AllowWheelZoom", typeof( bool ), typeof( ZoomPanOptions3DBase ), new PropertyMetadata( true, new PropertyChangedCallback( OnAllowZoomPropertyChanged ) ) );
    internal bool m_bAllowZoom = true;
    /// <summary>
    /// Caches the value into m_bAllowZoom for the wheel zoom handling.
    /// </summary>
    internal static void OnAllowZoomPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      zpo.m_bAllowZoom = ( bool ) e.NewValue;

    }




    /// <summary>
    /// Gets or sets if enable multitouch zooming. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets if enable multitouch zooming. This is a dependency property." )]
    [DefaultValue( true ), ]
    public bool MultiTouchZoomEnabled
    {
      get { return ( bool ) this.GetValue( MultiTouchZoomEnabledProperty ); }
      set { this.SetValue( MultiTouchZoomEnabledProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for MultiTouchZoomEnabled.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty MultiTouchZoomEnabledProperty =
        DependencyProperty.Register( "MultiTouchZoomEnabled", typeof( bool ), typeof( ZoomPanOptions3DBase ), new PropertyMetadata( true, new PropertyChangedCallback( MultiTouchZoomEnabled_Changed ) ) );
    internal bool m_bMultiTouchZoomEnabled = true;
    internal static void MultiTouchZoomEnabled_Changed( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      zpo.m_bMultiTouchZoomEnabled = ( bool ) e.NewValue;

    }

    internal double m_dMultiTouchSensitivity = 1.1;

    /// <summary>
    /// Gets or sets if enable multitouch panning. This is a dependency property.
    /// </summary>
    [Description( "Gets or sets if enable multitouch panning. This is a dependency property." )]
    [DefaultValue( true ), ]
    public bool MultiTouchPanEnabled
    {
      get { return ( bool ) this.GetValue( MultiTouchPanEnabledProperty ); }
      set { this.SetValue( MultiTouchPanEnabledProperty, value ); }
    }
    // Using a DependencyProperty as the backing store for MultiTouchPanEnabled.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty MultiTouchPanEnabledProperty =
        DependencyProperty.Register( "MultiTouchPanEnabled", typeof( bool ), typeof( ZoomPanOptions3DBase ), new PropertyMetadata( true, new PropertyChangedCallback( OnMultiTouchPanEnabledPropertyChanged ) ) );
    internal bool m_bMultiTouchPanEnabled = true;
    internal static void OnMultiTouchPanEnabledPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      zpo.m_bMultiTouchPanEnabled = ( bool ) e.NewValue;

    }



    /// <summary>
    /// Padding affecting zooming operations.
    /// The space left between the zoom area and the margins.
    /// </summary>
    [Description( "Padding affecting zooming operations. The space left between the zoom area and the margins." )]
    [DefaultValue( typeof( Thickness ), "30" ), ]
    public Thickness ZoomPadding
    {
      // Like the double click action, reads the cached field that the change callback keeps in
      // step with the dependency property.
      get { return m_ppZoomPadding; }
      set { this.SetValue( ZoomPaddingProperty, value ); }
    }
    public static readonly DependencyProperty ZoomPaddingProperty =
        DependencyProperty.Register( "ZoomPadding", typeof( Thickness ), typeof( ZoomPanOptions3DBase ), new PropertyMetadata( s_zoomPaddingBoxed, new PropertyChangedCallback( OnZoomPaddingPropertyChanged ) ) );
    internal Thickness m_ppZoomPadding = s_zoomPaddingBoxed;
    /// <summary>
    /// Caches the new padding and asks a View3DBase owner to redraw, because padding changes the
    /// zoom area layout.
    /// </summary>
    internal static void OnZoomPaddingPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ZoomPanOptions3DBase zpo = ( ZoomPanOptions3DBase ) sender;
      zpo.m_ppZoomPadding = ( Thickness ) e.NewValue;



      // Owners of any other type, or a null owner, are only updated in the cached field and get no
      // redraw request.
      if( zpo.Owner is View3DBase ) ( zpo.Owner as View3DBase ).InvalidateView();
    }

    /// <summary>
    /// Runs after binary deserialization and replaces the static shared default with a new
    /// Thickness of 30.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
    {
      s_zoomPaddingBoxed = new Thickness( 30 );
    }


    #endregion

    #region Cloning



    /// <summary>
    /// Make a copy of this object.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning creates the instance through this method. The clone starts without an
      // owner until ClonePrivates copies it.
      return new ZoomPanOptions3DBase();
    }
    protected override void ClonePrivates( System.Windows.Freezable sourceFreezable )
    {
      base.ClonePrivates( sourceFreezable );
      // Copies the non-serialized owner reference that dependency property cloning does not carry
      // over, so the clone refers to the same view as the source.
      this.m_view3DOwner = ( ( ZoomPanOptions3DBase ) sourceFreezable ).m_view3DOwner;
    }
    #endregion
  }
}
