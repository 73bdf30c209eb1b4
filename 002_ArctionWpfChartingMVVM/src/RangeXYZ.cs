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
    /// XYZ range.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    public class RangeXYZ : Range<PointDoubleXYZ>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RangeXYZ()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeXYZ( IChartNode owner , PointDoubleXYZ min , PointDoubleXYZ max )
            : base( owner , min, max )
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeXYZ( PointDoubleXYZ min , PointDoubleXYZ max )
            : base( null, min , max)
        {
        }

        #region dependencyProperties

        /// <summary>
        /// Gets or sets maximum value. This is a dependency property.
        /// </summary>
		[Description( "Max value" )]
        [DefaultValue( typeof( PointDoubleXYZ ), "1, 1, 1" )]
        public PointDoubleXYZ Max
        {
            // The getter returns m_max, so a range built without values shows the field's default,
            // not the metadata default of 1,1,1.
            get { return m_max; }
            set { SetValue( MaxProperty, value ); }
        }

        /// <summary>
        /// A single default PointDoubleXYZ instance is shared by every RangeXYZ that has no local
        /// value.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register( ryehn.relyo(6043), typeof( PointDoubleXYZ ), typeof( RangeXYZ ), new PropertyMetadata( new PointDoubleXYZ( 1 , 1 , 1) , RangeMaximumXPropertyChanged ));

        /// <summary>
        /// Gets or sets minimum value. This is a dependency property.
        /// </summary>
		[Description( "Min value" )]
        [DefaultValue( typeof( PointDoubleXYZ ), "0, 0, 0" )]
        public PointDoubleXYZ Min
        {
            // The getter returns m_min, which is kept in step by RangeMinimumXPropertyChanged.
            get { return m_min; }
            set { SetValue( MinProperty, value ); }
        }

        /// <summary>
        /// This property hides the base MinProperty. The new name and type apply only to RangeXYZ.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register( ryehn.relyo(5223), typeof( PointDoubleXYZ ), typeof( RangeXYZ ), new PropertyMetadata( new PointDoubleXYZ( 0 , 0 , 0) , RangeMinimumXPropertyChanged ));

        #endregion
    }
}
