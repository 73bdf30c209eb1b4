#nullable enable

using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

//**********************************************
// C#
// Also contains C# GUI and charting source codes.
//**********************************************

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Integer range.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    public class RangeInt : Range<int>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RangeInt()
            : base()
        {
            m_max = 1;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeInt( IChartNode owner , int min , int max )
            : base( owner , min, max )
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeInt( int min , int max )
            : base( null, min , max)
        {
            Min = min;
            Max = max;
        }

        #region dependencyProperties

        /// <summary>
        /// Gets or sets maximum value. This is a dependency property.
        /// </summary>
        [Description( "Max value" )]
        [DefaultValue( typeof( int ), "1, 1, 1" )]
        public int Max
        {
            // The getter reads the field, not the dependency property, so it returns the
            // constructor's values even before SyncDependencyProperties runs.
            get { return m_max; }
            set { SetValue( MaxProperty, value ); }
        }

        /// <summary>
        /// This hides the base Range&lt;int&gt;.MaxProperty. The shared base callback still updates
        /// m_max, but only for this registration.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register( ryehn.relyo(6027), typeof( int ), typeof( RangeInt ), new PropertyMetadata( (int)1, RangeMaximumXPropertyChanged ));

        /// <summary>
        /// Gets or sets minimum value. This is a dependency property.
        /// </summary>
        [Description( "Min value" )]
        [DefaultValue( typeof( int ), "0, 0, 0" )]
        public int Min
        {
            // The getter returns m_min directly, so a value that was set but not yet synced still
            // shows.
            get { return m_min; }
            set { SetValue( MinProperty, value ); }
        }

        /// <summary>
        /// The default of 0 matches the base field's default(int), so the getter and GetValue agree
        /// on a fresh instance.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register( ryehn.relyo(6039), typeof( int ), typeof( RangeInt ), new PropertyMetadata( (int)0 , RangeMinimumXPropertyChanged));

        #endregion
    }
}
