/*
 * Defines the point and shape-style value types that chart nodes use: RGB triples, XY and XYZ
 * points in double, float and int, an abstract round-chart point, and a point shape style. Each
 * concrete point keeps its coordinates twice, in internal fields and in WPF dependency properties,
 * and keeps the two in step in both directions. Constructors and SetValues write the fields first
 * and then push them into the properties with syncDPs. Changes that arrive through a property (a
 * setter, a binding or a clone) reach the static change callbacks, which copy the value into the
 * field and raise a notification. The equality guard in each callback stops the field-to-property
 * push from echoing back as a second notification.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingDefinitions;
#pragma warning disable 672

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Holds three double channels, each accepted as given with no clamping or range check, so
	/// negative or large values pass through unchanged.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("RGB point.")]
	public class PointRGB : ChartNode
	{		
		// Dependancy properties.

		/// <summary>
		/// Identifies the R-dependency property.
		/// </summary>
		public static readonly DependencyProperty RProperty =
			DependencyProperty.Register("R", typeof(double), typeof(PointRGB),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnRChanged)));
		
		/// <summary>
		/// Identifies the G-dependency property.
		/// </summary>
		public static readonly DependencyProperty GProperty =
			DependencyProperty.Register("G", typeof(double), typeof(PointRGB),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnGChanged)));
		
		/// <summary>
		/// Identifies the B-dependency property.
		/// </summary>
		public static readonly DependencyProperty BProperty =
			DependencyProperty.Register("B", typeof(double), typeof(PointRGB),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnBChanged)));
		
		// Private Fields
		internal double m_dR;
		internal double m_dG;
		internal double m_dB;

		/// <summary>
		/// Fields are written before syncDPs so that each property callback finds the field already
		/// equal to the new value and returns early; with r = 0.5, m_dR becomes 0.5,
		/// SetCurrentValue(R, 0.5) fires OnRChanged, and 0.5 == m_dR ends it without a
		/// notification.
		/// </summary>
		public PointRGB(IChartNode owner,double r,double g,double b): base(owner)
		{
			m_dR = r;
			m_dG = g;
			m_dB = b;
			syncDPs();
		}
		/// <summary>
		/// Same as the owner overload, with a null owner handed to the base.
		/// </summary>
		public PointRGB(double r,double g,double b): base(null)
		{
			m_dR = r;
			m_dG = g;
			m_dB = b;		
			syncDPs();
		}
		/// <summary>
		/// syncDPs is not needed here because zero fields already equal the registered property
		/// defaults of 0.0, so fields and properties start out agreeing.
		/// </summary>
		public PointRGB()
		{
			m_dR = 0;
			m_dG = 0;
			m_dB = 0;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Writing all three fields before syncDPs makes every callback hit its equality guard, so
		/// the per-channel notifications are suppressed and only the single combined call below is
		/// raised.
		/// </summary>
		public void SetValues(double r,double g,double b)
		{
			m_dR = r;
			m_dG = g;
			m_dB = b;
			syncDPs();
			// One notification covers all three channels, whichever of them actually changed, and
			// it is raised even when none did.
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			// Returns an empty string for every instance, so no channel values appear in text
			// output.
			return "";
		}
		#region DPsChanged

		/// <summary>
		/// Property-to-field direction: it runs whenever the effective value of R changes. The
		/// guard returns when the change came from syncDPs, because the field already holds the
		/// value; only outside changes update m_dR and raise the notification.
		/// </summary>
		internal static void OnRChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointRGB p = (PointRGB)d;
			double value = (double)e.NewValue;
			if(p.m_dR == value) return;
			p.m_dR = value;
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnGChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointRGB p = (PointRGB)d;
			double value = (double)e.NewValue;
			if(p.m_dG == value) return;
			p.m_dG = value;
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnBChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointRGB p = (PointRGB)d;
			double value = (double)e.NewValue;
			if(p.m_dB == value) return;
			p.m_dB = value;
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		/// <summary>
		/// SetCurrentValue changes the effective value without replacing the value source, so a
		/// binding set on R, G or B stays in place after the point is updated from code.
		/// </summary>
		internal void syncDPs()
		{
			SetCurrentValue(RProperty,m_dR);
			SetCurrentValue(GProperty,m_dG);
			SetCurrentValue(BProperty,m_dB);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets R value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double R {
			// The getters read the dependency property, not the field. They return the right value
			// only while every field write is followed by syncDPs, as the constructors and
			// SetValues do.
			get{return (double)GetValue(RProperty); }
			set{SetValue(RProperty,value);}
		}
		
		[Description("Gets or sets G value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double G {
			get{return (double)GetValue(GProperty); }
			set{SetValue(GProperty,value);}
		}
		
		[Description("Gets or sets B value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double B {
			get{return (double)GetValue(BProperty); }
			set{SetValue(BProperty,value);}
		}

        #endregion Properties

        #region FreezableStuff
        /// <summary>
        /// Freezable cloning starts from this zeroed instance, whose fields match the default
        /// property values, so it is consistent before any values are copied onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointRGB();
			return freezable;
		}		
		#endregion FreezableStuff
	}

	/// <summary>
	/// Holds protected X and Y fields and leaves the property definitions, syncDPs and SetValues to
	/// derived types.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Round chart point.")]
	public abstract class PointRound : ChartNode, IPointRound
	{
		// Private Fields		
		protected double m_X;
		protected double m_Y;

		abstract public void SetValues(double X,double Y);
		
		/// <summary>
		/// Leaves both coordinates at zero with a null owner and does not call syncDPs.
		/// </summary>
		public PointRound(): base(null)
		{

		}
		public PointRound(IChartNode owner): base(owner)
		{

		}
		/// <summary>
		/// syncDPs is abstract, so this call dispatches to the derived override. That override runs
		/// after the derived type's field initializers but before its constructor body, so it can
		/// rely only on m_X, m_Y and initialized fields.
		/// </summary>
		internal PointRound(double X,double Y,IChartNode owner = null):base(owner)
		{
			m_X = X;
			m_Y = Y;
			syncDPs();
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		internal abstract void syncDPs();
		
		public override string ToString()
		{			
			return "";
		}		

	}
		
	/// <summary>
	/// Double-precision XY point that follows the same field and property mirroring as PointRGB.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("XY point.")]
	public class PointDoubleXY : ChartNode
	{
				
        // Dependancy properties.

        /// <summary>
        /// Identifies the X-dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(double), typeof(PointDoubleXY),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnXChanged)));

        /// <summary>
        /// Identifies the Y-dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(double), typeof(PointDoubleXY),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnYChanged)));
				
		// Private Fields		
		internal double m_dX;
		internal double m_dY;
		
		public PointDoubleXY(IChartNode owner,double x,double y): base(owner)
		{
			m_dX = x;
			m_dY = y;
			syncDPs();
		}
		/// <summary>
		/// Uses the parameterless base constructor instead of passing an owner, as the owner
		/// overload does.
		/// </summary>
		public PointDoubleXY(double x,double y)
		{
			m_dX = x;
			m_dY = y;		
			syncDPs();
		}
		public PointDoubleXY()
		{
			m_dX = 0;
			m_dY = 0;
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Both fields are set before syncDPs, so the X and Y callbacks return at their guards and
		/// only the final call notifies.
		/// </summary>
		public void SetValues(double x,double y)
		{
			m_dX = x;
			m_dY = y;
			syncDPs();
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			return "";
		}
		#region DPsChanged
		
		/// <summary>
		/// Copies an outside change of X into m_dX. When syncDPs sets X to the value m_dX already
		/// holds, the guard stops a duplicate notification.
		/// </summary>
		internal static void OnXChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointDoubleXY p = (PointDoubleXY)d;
			double value = (double)e.NewValue;
			if(value == p.m_dX) return;
			p.m_dX = value;			
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnYChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointDoubleXY p = (PointDoubleXY)d;
			double value = (double)e.NewValue;
			if(value == p.m_dY) return;
			p.m_dY = value;			
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		/// <summary>
		/// SetCurrentValue keeps any existing bindings on X and Y.
		/// </summary>
		internal void syncDPs()
		{
			SetCurrentValue(XProperty,m_dX);
			SetCurrentValue(YProperty,m_dY);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets X value. This is a dependency property.")]
		[DefaultValue(0)]
		public double X {
			get{return (double)GetValue(XProperty); }
			set{SetValue(XProperty,value);}
		}
		
		[Description("Gets or sets Y value. This is a dependency property.")]
		[DefaultValue(0)]
		public double Y {
			get{return (double)GetValue(YProperty); }
			set{SetValue(YProperty,value);}
		}
        #endregion Properties

        #region FreezableStuff
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointDoubleXY();
			return freezable;
		}
		#endregion FreezableStuff
	}
	
	/// <summary>
	/// Double-precision XYZ point with a Z channel added to the XY pattern.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("XYZ point.")]
	public class PointDoubleXYZ : ChartNode
	{

        // Dependancy properties.

        /// <summary>
        /// Identifies the X-dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(double), typeof(PointDoubleXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnXChanged)));

        /// <summary>
        /// Identifies the Y-dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(double), typeof(PointDoubleXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnYChanged)));

        /// <summary>
        /// Identifies the Z-dependency property.
        /// </summary>
        public static readonly DependencyProperty ZProperty =
			DependencyProperty.Register("Z", typeof(double), typeof(PointDoubleXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnZChanged)));
				
				// Private Fields		
		internal double m_dX;
		internal double m_dY;
		internal double m_dZ;

		/// <summary>
		/// Delegates to the owner overload with a null owner, so both paths share one
		/// field-and-sync sequence.
		/// </summary>
		public PointDoubleXYZ(double x,double y,double z): this(null,x,y,z)
		{

		}
		public PointDoubleXYZ(IChartNode owner, double x,double y,double z): base(owner)
		{
			m_dX = x;
			m_dY = y;
			m_dZ = z;
			syncDPs();
		}
		public PointDoubleXYZ()
		{
			m_dX = 0;
			m_dY = 0;
			m_dZ = 0;
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Sets all three fields, then syncs. The callbacks see equal values and return, leaving
		/// one notification for the whole update.
		/// </summary>
		public void SetValues(double x,double y,double z)
		{
			m_dX = x;
			m_dY = y;
			m_dZ = z;
			syncDPs();
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			return "";
		}
		#region DPsChanged
		
		/// <summary>
		/// The same guard pattern as the other callbacks: it updates m_dX and notifies only when X
		/// changed from outside.
		/// </summary>
		internal static void OnXChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointDoubleXYZ p = (PointDoubleXYZ)d;
			double value = (double)e.NewValue;
			if(p.m_dX == value) return;
			p.m_dX = value;			
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnYChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointDoubleXYZ p = (PointDoubleXYZ)d;
			double value = (double)e.NewValue;
			if(p.m_dY == value) return;
			p.m_dY = value;			
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnZChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointDoubleXYZ p = (PointDoubleXYZ)d;
			double value = (double)e.NewValue;
			if(p.m_dZ == value) return;
			p.m_dZ = value;			
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		internal void syncDPs()
		{
			SetCurrentValue(XProperty,m_dX);
			SetCurrentValue(YProperty,m_dY);
			SetCurrentValue(ZProperty,m_dZ);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets X value. This is a dependency property.")]
		[DefaultValue(0)]
		public double X {
			get{return (double)GetValue(XProperty); }
			set{SetValue(XProperty,value);}
		}
		
		[Description("Gets or sets Y value. This is a dependency property.")]
		[DefaultValue(0)]
		public double Y {
			get{return (double)GetValue(YProperty); }
			set{SetValue(YProperty,value);}
		}

		[Description("Gets or sets Z value. This is a dependency property.")]
		[DefaultValue(0)]
		public double Z {
			get{return (double)GetValue(ZProperty); }
			set{SetValue(ZProperty,value);}
		}

        #endregion Properties
        #region FreezableStuff
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointDoubleXYZ();
			return freezable;
		}
		#endregion FreezableStuff
	}
	/// <summary>
	/// Single-precision XY point whose properties are registered as float.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("XY point.")]
	public class PointFloatXY : ChartNode
	{
        // Dependancy properties.

        /// <summary>
        /// Identifies the X-dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(float), typeof(PointFloatXY),
				new PropertyMetadata((float)0.0, new PropertyChangedCallback(OnXChanged)));

        /// <summary>
        /// Identifies the Y-dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(float), typeof(PointFloatXY),
				new PropertyMetadata((float)0.0, new PropertyChangedCallback(OnYChanged)));
		
		// Private Fields		
		internal float m_fX;
		internal float m_fY;

		public PointFloatXY(IChartNode owner,float x,float y): base(owner)
		{
			m_fX = x;
			m_fY = y;
			syncDPs();
		}
		public PointFloatXY()
		{
			m_fX = 0;
			m_fY = 0;
		}
		public PointFloatXY(float x,float y)
		{m_fX = x;
			m_fY = y;
			syncDPs();
		}	
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
				
		public void SetValues(float x,float y)
		{
			m_fX = x;
			m_fY = y;
			syncDPs();
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			return "";
		}
		#region DPsChanged
		
		/// <summary>
		/// Unboxing to float is valid only because X is registered with type float.
		/// </summary>
		internal static void OnXChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{			
			PointFloatXY p = (PointFloatXY)d;
			float value = (float)e.NewValue;
			if(p.m_fX == value) return;
			p.m_fX = value;			
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnYChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointFloatXY p = (PointFloatXY)d;
			float value = (float)e.NewValue;
			if(p.m_fY == value) return;
			p.m_fY = value;			
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		internal void syncDPs()
		{
			// The float fields box as float, which matches the registered property type.
			SetCurrentValue(XProperty,m_fX);
			SetCurrentValue(YProperty,m_fY);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets X value. This is a dependency property.")]
		[DefaultValue(0)]
		public float X {
			get{return (float)GetValue(XProperty); }
			set{SetValue(XProperty,value);}
		}
		
		[Description("Gets or sets Y value. This is a dependency property.")]
		[DefaultValue(0)]
		public float Y {
			get{return (float)GetValue(YProperty); }
			set{SetValue(YProperty,value);}
		}
        #endregion Properties
        #region FreezableStuff
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointFloatXY();
			return freezable;
		}
		#endregion FreezableStuff
	}
	/// <summary>
	/// Stores coordinates as float fields but exposes them through properties registered as double,
	/// so the two sides use different precision.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D point.")]
	public class PointFloatXYZ : ChartNode
	{
		
		// Dependancy properties.

		/// <summary>
		/// Identifies the X-dependency property.
		/// </summary>
		public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(double), typeof(PointFloatXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnXChanged)));

		/// <summary>
		/// Identifies the Y-dependency property.
		/// </summary>
		public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(double), typeof(PointFloatXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnYChanged)));

		/// <summary>
		/// Identifies the Z-dependency property.
		/// </summary>
		public static readonly DependencyProperty ZProperty =
			DependencyProperty.Register("Z", typeof(double), typeof(PointFloatXYZ),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnZChanged)));
		
		// Private Fields	
		internal float m_fX;
		internal float m_fY;
		internal float m_fZ;
		
		public PointFloatXYZ(IChartNode owner,float x,float y, float z): base(owner)
		{
			m_fX = x;
			m_fY = y;
			m_fZ = z;		
			syncDPs();
		}
		public PointFloatXYZ(float x,float y,float z): base(null)
		{
			m_fX = x;
			m_fY = y;
			m_fZ = z;		
			syncDPs();
		}
		public PointFloatXYZ()
		{
			m_fX = 0;
			m_fY = 0;
			m_fZ = 0;
		}	
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
				
		public void SetValues(float x,float y, float z)
		{
			m_fX = x;
			m_fY = y;
			m_fZ = z;
			syncDPs();
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			return "";
		}
		#region DPsChanged
		
		internal static void OnXChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{	
			PointFloatXYZ p = (PointFloatXYZ)d;
			// The float field is widened to double for the comparison. Setting X to 0.1 finds m_fX
			// (0) different, stores (float)0.1 (about 0.10000000149), and leaves the property at
			// 0.1, so the getter and the field then hold different values.
			double value = (double)e.NewValue;
			if(p.m_fX == value) return;
			// The narrowing cast loses precision for doubles with no exact float form and gives
			// infinity for values beyond the float range.
			p.m_fX = (float)value;
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnYChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointFloatXYZ p = (PointFloatXYZ)d;
			double value = (double)e.NewValue;
			if(p.m_fY == value) return;
			p.m_fY = (float)value;
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnZChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{			
			PointFloatXYZ p = (PointFloatXYZ)d;
			double value = (double)e.NewValue;
			if(p.m_fZ == value) return;
			p.m_fZ = (float)value;
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		internal void syncDPs()
		{ 
			// The cast to double is needed because the properties are registered as double, and a
			// boxed float is not accepted for a double property.
			SetCurrentValue(XProperty,(double)m_fX);
			SetCurrentValue(YProperty,(double)m_fY);
			SetCurrentValue(ZProperty,(double)m_fZ);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets X value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double X {
			// Returns the double held by the property, which can be more precise than the float
			// field used internally.
			get{return (double)GetValue(XProperty); }
			set{SetValue(XProperty,value);}
		}
		
		[Description("Gets or sets Y value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double Y {
			get{return (double)GetValue(YProperty); }
			set{SetValue(YProperty,value);}
		}

		[Description("Gets or sets Z value. This is a dependency property.")]
		[DefaultValue(0.0)]
		public double Z {
			get{return (double)GetValue(ZProperty); }
			set{SetValue(ZProperty,value);}
		}

        #endregion Properties
        #region FreezableStuff
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointFloatXYZ();
			return freezable;
		}
		#endregion FreezableStuff
	}
	
	/// <summary>
	/// Integer XY point with integer properties and an integer default of 0.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("XY point, integer.")]
	public class PointIntXY : ChartNode
	{
        // Dependancy properties.

        /// <summary>
        /// Identifies the X-dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
			DependencyProperty.Register("X", typeof(int), typeof(PointIntXY),
				new PropertyMetadata(0, new PropertyChangedCallback(OnXChanged)));

        /// <summary>
        /// Identifies the Y-dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
			DependencyProperty.Register("Y", typeof(int), typeof(PointIntXY),
				new PropertyMetadata(0, new PropertyChangedCallback(OnYChanged)));
		
		// Private Fields
		internal int m_iX;
		internal int m_iY;

		public PointIntXY(IChartNode owner,int x,int y): base(owner)
		{
			m_iX = x;
			m_iY = y;
			syncDPs();
		}
		public PointIntXY()
		{
			m_iX = 0;
			m_iY = 0;
		}
		public PointIntXY(int x,int y)
		{
			m_iX = x;
			m_iY = y;	
			syncDPs();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		public void SetValues(int x,int y)
		{
			m_iX = x;
			m_iY = y;
			syncDPs();
			OnPropertyChanged(this,this,0,"");
		}

		public override string ToString()
		{			
			return "";
		}
		#region DPsChanged 
		internal static void OnXChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointIntXY p = (PointIntXY)d;
			// Unboxing to int matches the registered type; any other boxed numeric type would
			// throw here.
			int value = (int)e.NewValue;
			if(p.m_iX == value) return;
			p.m_iX = value;			
			p.OnPropertyChanged(0,null);
		}
		
		internal static void OnYChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			PointIntXY p = (PointIntXY)d;
			int value = (int)e.NewValue;
			if(p.m_iY == value) return;
			p.m_iY = value;			
			p.OnPropertyChanged(0,null);
		}
		
		#endregion DPsChanged
		#region DP

		internal void syncDPs()
		{
			SetCurrentValue(XProperty,m_iX);
			SetCurrentValue(YProperty,m_iY);
		}
		#endregion DP
		#region Properties
		[Description("Gets or sets X value. This is a dependency property.")]
		[DefaultValue(0)]
		public int X {
			get{return (int)GetValue(XProperty); }
			set{SetValue(XProperty,value);}
		}
		
		[Description("Gets or sets Y value. This is a dependency property.")]
		[DefaultValue(0)]
		public int Y {
			get{return (int)GetValue(YProperty); }
			set{SetValue(YProperty,value);}
		}
        #endregion Properties
        #region FreezableStuff
        protected override Freezable CreateInstanceCore()
		{
			Freezable freezable = new PointIntXY();
			return freezable;
		}
		#endregion FreezableStuff
	}
	/// <summary>
	/// Shape style specialised for the Shape enumeration; the colour, size and bitmap settings are
	/// handled by the generic base.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Shape style.")]
	public class PointShapeStyle : PointShapeStyleBase<Shape>
	{
		static PointShapeStyle()
		{
			// Replaces the shape property's metadata for this type only, making Rectangle the
			// default and keeping the base's change callback.
			ShapeProperty.OverrideMetadata(typeof(PointShapeStyle), new PropertyMetadata(Shape.Rectangle, PointShapeStyleBase<Shape>.OnShapeChanged));
		}


		/// <summary>
		/// Sets the shape back to Rectangle whatever the field held before, and pushes it to the
		/// property without replacing bindings.
		/// </summary>
		void syncDPs()
		{
			m_enumShape = Shape.Rectangle;
			SetCurrentValue(ShapeProperty, m_enumShape);
		}

		/// <summary>
		/// The chained constructor has already run syncDPs, and calling it again here still leaves
		/// the shape as Rectangle.
		/// </summary>
		public PointShapeStyle() : this(null)
		{
			syncDPs();
		}

		public PointShapeStyle(IChartNode parent) : base(parent)
        {
			syncDPs();
		}

		/// <summary>
		/// Passes every setting to the base by name. It then stores the given shape itself and does
		/// not call syncDPs, which would reset the shape to Rectangle.
		/// </summary>
		public PointShapeStyle(IChartNode owner, Shape shape, Color color1, Color color2, Color color3, Color borderColor, double width, double height, double borderWidth, double angle, double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
			: base(
				  owner :owner,
				  shape :shape,
				  color1 :color1,
				  color2 :color2,
				  color3 :color3,
				  borderColor :borderColor,
				  width :width,
				  height :height,
				  borderWidth :borderWidth,
				  angle :angle,
				  bodyThickness :bodyThickness,
				  gradientFill :gradientFill,
				  linearGradientDirection :linearGradientDirection ,
				  bitmapImage :bitmapImage
				)
        {
			m_enumShape = shape;
			// Mirrors the chosen shape into the property so that the field and the property agree
			// after construction.
			SetCurrentValue(ShapeProperty, m_enumShape);
		}
    }
}
