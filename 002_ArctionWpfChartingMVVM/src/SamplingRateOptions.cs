using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

//**********************************************
// C#
// Also contains C# GUI and charting source codes.
//**********************************************

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Sampling Rate Manager Options.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( "Sampling Rate Manager Options." )]
    public class SamplingRateOptions : ChartNode
    {
        #region Internals

        internal bool m_enabled;
        internal int m_manualSamplingRate;
        internal int m_inerthness;
        internal int m_targetFPS;
        internal RangeInt m_samplingRateRange;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="owner">The Chart that this object is linked to.</param>
        public SamplingRateOptions( IChartNode owner )
            : base( owner )
        {
            // These field defaults match the metadata defaults: ManualSamplingRate 512
            // and Inerthness 100. The getters return the fields, while
            // GetValue returns the metadata value.
            initDefault();

        }

        /// <summary>
        /// Creates an instance with default fields.
        /// </summary>
        public SamplingRateOptions()
            : base ( null)
        {
            initDefault();
        }

        private void initDefault()
        {
            m_enabled = true;
            m_manualSamplingRate = 512;
            m_targetFPS = 25;
            // This RangeInt is created without an owner. It is only connected when yspxo runs on
            // this object.
            m_samplingRateRange = new RangeInt( 128 , 512);
            m_inerthness = 100;
        }

        #region Dispose
        /// <summary>
        /// Dispose ChartNode native resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // The range is disposed only on explicit disposal, but the reference is cleared
                // either way.
                if ( m_samplingRateRange != null ) m_samplingRateRange.Dispose();

            }
            m_samplingRateRange = null;
            base.Dispose( disposing );
        }

        #endregion Dispose

        #region ChartUnit life cycle connect

        internal override bool yspxo( IChartNodeInt owner )
        {
            bool bChanged = base.yspxo( owner );
            // Ownership reaches the nested range, so its changes notify through this object.
            if ( m_samplingRateRange != null )
                bChanged |= m_samplingRateRange.yspxo( this );
            return bChanged;
        }

        #endregion

        #region ToString

        /// <summary>
        /// string representation of object data
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region dependencyProperties

        #region EnabledProperty

        /// <summary>
        /// Enables sampling rate management.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register( ryehn.relyo(5227), typeof( bool ), typeof( SamplingRateOptions ), new PropertyMetadata( (bool)true, OnEnabledPropertyChanged ));

        /// <summary>
        /// Enabled changed.
        /// </summary>
        internal static void OnEnabledPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            SamplingRateOptions c = ( SamplingRateOptions )obj;
            bool enable = ( bool )e.NewValue;

            if ( c.m_enabled == enable )
                return;

            c.m_enabled = enable;

            c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets whether sampling rate management is enabled. This is a dependency property.
        /// </summary>
        [Description( "Enable sampling rate" )]
        [DefaultValue( typeof( bool ), "0" )]
        public bool Enabled
        {
            get { return m_enabled; }
            set { SetValue( EnabledProperty, value ); }
        }

        #endregion

        #region ManualSamplingRateProperty

        /// <summary>
        /// Manual sampling rate.
        /// </summary>
        public static readonly DependencyProperty ManualSamplingRateProperty =
            DependencyProperty.Register( ryehn.relyo(5235), typeof( int ), typeof( SamplingRateOptions ), new PropertyMetadata( (int)512, OnManualSamplingRatePropertyChanged ));

        /// <summary>
        /// ManualSamplingRate changed.
        /// </summary>
        internal static void OnManualSamplingRatePropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            SamplingRateOptions c = ( SamplingRateOptions )obj;
            int value = ( int )e.NewValue;

            if ( c.m_manualSamplingRate == value )
                return;

            c.m_manualSamplingRate = value;

            c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets manual sampling rate. This is a dependency property.
        /// </summary>
		[Description( "Enable sampling rate" )]
        [DefaultValue( typeof( int ), "512" )]
        public int ManualSamplingRate
        {
            get { return m_manualSamplingRate; }
            set { SetValue( ManualSamplingRateProperty, value ); }
        }

        #endregion

        #region TargetFPSProperty

        /// <summary>
        /// Target FPS.
        /// </summary>
        public static readonly DependencyProperty TargetFPSProperty =
            DependencyProperty.Register( ryehn.relyo(5184), typeof( int ), typeof( SamplingRateOptions ), new PropertyMetadata( (int)25, OnTargetFPSPropertyChanged ));

        /// <summary>
        /// TargetFPS changed.
        /// </summary>
        internal static void OnTargetFPSPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            SamplingRateOptions c = ( SamplingRateOptions )obj;
            int value = ( int )e.NewValue;

            if ( c.m_targetFPS == value )
                return;

            c.m_targetFPS = value;

            c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets target FPS. This is a dependency property.
        /// </summary>
		[Description( "Target FPS the of Volume rendering visualisation" )]
        [DefaultValue( typeof( int ), "25" )]
        public int TargetFPS
        {
            get { return m_targetFPS; }
            set { SetValue( TargetFPSProperty, value ); }
        }

        #endregion

        #region SamplingRateRangeProperty

        /// <summary>
        /// SamplingRateRange.
        /// </summary>
        public static readonly DependencyProperty SamplingRateRangeProperty =
            DependencyProperty.Register( ryehn.relyo(5206), typeof( RangeInt ), typeof( SamplingRateOptions ), new PropertyMetadata( new RangeInt(128 , 512), OnSamplingRateRangePropertyChanged ));

        /// <summary>
        /// SamplingRateRange.
        /// </summary>
        internal static void OnSamplingRateRangePropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
			SamplingRateOptions c = ( SamplingRateOptions )obj;
            RangeInt value = ( RangeInt )e.NewValue;
            
            if ( c.m_samplingRateRange != null )
            {
                // A new range with equal bounds is ignored, so the old instance stays owned. A
                // null value replaces the range without connecting anything.
                if ( value != null && c.m_samplingRateRange.m_min == value.m_min && c.m_samplingRateRange.m_max == value.m_max ) 
                    return;
                // When a range is replaced, the new one is connected to this object, as in
                // the else branch.
                if ( value != null )
                    value.yspxo( c );
                c.m_samplingRateRange = value;
            }
            else
            {
                // Recursion-safe ChartModified event notification
                if ( value != null )
                    value.yspxo( c );
                // This stores the range after connecting it, so its own changes reach this object.
                c.m_samplingRateRange = value;
            }

			// The owner is notified for every change that was not filtered out, whichever branch
			// ran.
			c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets SamplingRateRange. This is a dependency property.
        /// </summary>
		[Description( "Settings for minimal and maximal sampling rate of the volume model" )]
        [DefaultValue( typeof( RangeInt ), "128-512" )]
        public RangeInt SamplingRateRange
        {
            get { return m_samplingRateRange; }
            set { SetValue( SamplingRateRangeProperty, value ); }
        }

        #endregion

        #region InerthnessProperty

        /// <summary>
        /// Inerthness.
        /// </summary>
        public static readonly DependencyProperty InerthnessProperty =
            DependencyProperty.Register( ryehn.relyo(5156), typeof( int ), typeof( SamplingRateOptions ), new PropertyMetadata( (int)100, OnInerthnessPropertyChanged ));

        /// <summary>
        /// Inerthness changed.
        /// </summary>
        internal static void OnInerthnessPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            SamplingRateOptions c = ( SamplingRateOptions )obj;
            int value = ( int )e.NewValue;

            if ( c.m_inerthness == value )
                return;

            c.m_inerthness = value;

            c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets Inerthness. This is a dependency property.
        /// </summary>
		[Description( "Inerthness rate for the sampling rate " )]
        [DefaultValue( typeof( int ), "100" )]
        public int Inerthness
        {
            get { return m_inerthness; }
            set { SetValue( InerthnessProperty, value ); }
        }

        #endregion

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a modifiable clone of this System.Windows.Freezable object, making deep copies of this object's values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's System.Windows.Freezable.IsFrozen property will be false even if the source's System.Windows.Freezable.IsFrozen property was true.</returns>
        protected override Freezable CreateInstanceCore()//no need to have this function hidden from public
        {
            return new SamplingRateOptions();
        }

        #endregion
    }
}
